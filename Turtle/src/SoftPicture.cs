using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Turtle
{
    /// <summary>
    /// A picture held in memory as 0xRRGGBB ints, row 0 at the bottom (y up, as the painters
    /// draw). Every picture type converts to and from it.
    /// </summary>
    public class SoftPicture : Picture
    {
        private readonly int width, height;
        public readonly int[] Pixels;

        public SoftPicture(int width, int height)
            : this(width, height, new int[width * height])
        {
        }

        /// <summary>pixels is used as it is, width * height ints, bottom row first.</summary>
        public SoftPicture(int width, int height, int[] pixels)
        {
            this.width = width;
            this.height = height;
            Pixels = pixels ?? new int[width * height];
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public int GetPixel(int x, int y)
        {
            return Pixels[y * width + x];
        }

        /// <summary>GetPixel by its other name (no check of x and y either way).</summary>
        public int UnsafeGetPixel(int x, int y)
        {
            return Pixels[y * width + x];
        }

        /// <summary>The mean of the pixels' red, green and blue, as an RGB; black when empty.</summary>
        public int AverageColor()
        {
            if (Pixels.Length == 0)
                return 0;
            long r = 0, g = 0, b = 0;
            foreach (int c in Pixels)
            {
                r += (c >> 16) & 0xff;
                g += (c >> 8) & 0xff;
                b += c & 0xff;
            }
            int n = Pixels.Length;
            return (int)(r / n) << 16 | (int)(g / n) << 8 | (int)(b / n);
        }

        /// <summary>A negative x or y sets the background: every pixel takes the colour.</summary>
        public void SetPixel(int x, int y, int rgb)
        {
            if (x < 0 || y < 0)
            {
                for (int i = 0; i < Pixels.Length; i++)
                    Pixels[i] = rgb;
                return;
            }
            Pixels[y * width + x] = rgb;
        }

        public override SoftPicture ToSoftPicture()
        {
            return this;
        }

        public override void Dispose()
        {
        }

        /// <summary>Reads any image format GDI+ knows (PNG, BMP, JPEG, ...).</summary>
        public static SoftPicture FromStream(Stream str)
        {
            using (Bitmap bmp = new Bitmap(str))
                return FromBitmap(bmp);
        }

        public static SoftPicture FromBitmap(Bitmap bmp)
        {
            SoftPicture sp = new SoftPicture(bmp.Width, bmp.Height);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    sp.SetPixel(x, bmp.Height - 1 - y, bmp.GetPixel(x, y).ToArgb() & 0xFFFFFF);
            return sp;
        }

        public Bitmap ToBitmap()
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            // The screen resolution a new GDI+ bitmap has on Windows (libgdiplus leaves it 0).
            bmp.SetResolution(96, 96);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bmp.SetPixel(x, height - 1 - y, System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | (GetPixel(x, y) & 0xFFFFFF)));
            return bmp;
        }

        /// <summary>A copy in grey: each pixel's luminance (0.299 R + 0.587 G + 0.114 B), alpha kept.</summary>
        public SoftPicture ToGrayScale()
        {
            int[] px = new int[Pixels.Length];
            for (int i = 0; i < px.Length; i++)
            {
                int c = Pixels[i];
                int l = (int)(0.299 * ((c >> 16) & 0xFF) + 0.587 * ((c >> 8) & 0xFF) + 0.114 * (c & 0xFF) + 0.5);
                px[i] = (int)(c & 0xFF000000) | (l << 16) | (l << 8) | l;
            }
            return new SoftPicture(width, height, px);
        }
    }
}
