/*
 * Plain pair of integer coordinates, used for window positions.
 */
namespace GuppyGUI
{
    public struct Point2i
    {
        public Point2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;
    }
}
