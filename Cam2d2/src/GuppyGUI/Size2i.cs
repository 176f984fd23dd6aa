/*
 * Plain integer width and height pair, used for widget sizes.
 */
namespace GuppyGUI
{
    public struct Size2i
    {
        public Size2i(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;
        public int Height;
    }
}
