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

        /// <summary>A picture holding a copy of the pixels of sp.</summary>
        public static PictureWinRGB FromSoftPicture(SoftPicture sp)
        {
            PictureWinRGB p = new PictureWinRGB(sp.Width, sp.Height);
            System.Array.Copy(sp.Pixels, p.Soft.Pixels, sp.Pixels.Length);
            return p;
        }

        /// <summary>GetPixel and SetPixel without the background case: x and y must be inside.</summary>
        public int UnsafeGetPixel(int x, int y)
        {
            return Soft.Pixels[y * Soft.Width + x];
        }

        public void UnsafeSetPixel(int x, int y, int rgb)
        {
            Soft.Pixels[y * Soft.Width + x] = rgb;
        }

        public override void Dispose()
        {
        }
    }
}
