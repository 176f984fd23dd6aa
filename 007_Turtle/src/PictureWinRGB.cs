namespace Turtle
{
    /// <summary>
    /// A 32-bit RGB picture drawn by PainterWinRGB, the software painter. It keeps its pixels
    /// in a SoftPicture, bottom row first.
    /// </summary>
    public class PictureWinRGB : Picture
    {
        internal readonly SoftPicture Soft;

        public PictureWinRGB(int width, int height)
        {
            Soft = new SoftPicture(width, height);
        }

        public override int Width { get { return Soft.Width; } }
        public override int Height { get { return Soft.Height; } }

        public int GetPixel(int x, int y)
        {
            return Soft.GetPixel(x, y);
        }

        public void SetPixel(int x, int y, int rgb)
        {
            Soft.SetPixel(x, y, rgb);
        }

        public override SoftPicture ToSoftPicture()
        {
            return new SoftPicture(Width, Height, (int[])Soft.Pixels.Clone());
        }

        public override void Dispose()
        {
        }
    }
}
