/*
 * Stores an image as a flat row-major array of packed 0xRRGGBB integers, indexed x + y * Width.
 * FromBitmap fills it from a locked 32-bit ARGB view of a bitmap and flips the rows so that y 0 is
 * the bitmap's bottom row. The stream and file loaders go through FromBitmap and dispose their
 * image afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CaldeRo
{
    public class CameraPicture
    {
        public int[] argb;
        int w, h;
        public CameraPicture(int width, int height)
        {
            w = width;
            h = height;
            argb = new int[width * height];
        }
        /// <summary>
        /// Keeps the caller's array instead of copying it, so writes through either reference are
        /// shared.
        /// </summary>
        public CameraPicture(int width, int height, int[] pixels)
        {
            if (pixels.Length != width * height) throw new Exception("Error: SoftImage constructor, pixel array length do not match width*height");
            w = width;
            h = height;
            argb = pixels;
        }
        public int Width { get { return w; } }
        public int Height { get { return h; } }
        /// <summary>
        /// Writes outside the image are ignored.
        /// </summary>
        public void SetPixel(int x, int y, int color)
        {
            if (x < 0 || x >= w || y < 0 || y >= h) return;
            argb[x + y * w] = color;
        }
        /// <summary>
        /// Skips the bounds check, so coordinates must lie inside the image. An out-of-range x can
        /// silently land on another row.
        /// </summary>
        public void UnsafeSetPixel(int x, int y, int color)
        {
            argb[x + y * w] = color;
        }

        /// <summary>
        /// Reads outside the image return 0, which Camera's interpolation treats as a black pixel.
        /// </summary>
        public int GetPixel(int x, int y)
        {
            if (x < 0 || x >= w || y < 0 || y >= h) return 0;
            return argb[x + y * w];
        }

        public int UnsafeGetPixel(int x, int y)
        {
            return argb[x + y * w];
        }

        public int[] Pixels { get { return argb; } }

        public static CameraPicture FromBitmap(Bitmap bmp)
        {
            if (bmp == null) throw new Exception("Invalid bitmap data");
            int w = bmp.Width;
            int h = bmp.Height;
            var p = new CameraPicture(w, h);
            var bits = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // Stride is in bytes and may include row padding, so it is converted to 32-bit pixels
            // per row for indexing.
            int stride = bits.Stride / 4;
            IntPtr y = bits.Scan0;
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    int pgg = Marshal.ReadInt32(y, (j + i * stride) * 4);
                    // The alpha byte is masked off, and rows are stored bottom-up.
                    p.UnsafeSetPixel(j, p.Height - i - 1, pgg & 0xFFFFFF);
                }
            }
            bmp.UnlockBits(bits);
            return p;
        }

        /// <summary>
        /// Throws when the decoded image is not a Bitmap, because FromBitmap rejects null.
        /// </summary>
        public static CameraPicture FromStream(Stream str)
        {
            using (var img = Bitmap.FromStream(str))
            {
                return CameraPicture.FromBitmap(img as Bitmap);
            }
        }
        public static CameraPicture FromFile(string filename)
        {
            using (var img = Bitmap.FromFile(filename))
            {
                return CameraPicture.FromBitmap(img as Bitmap);
            }
        }
    }
}
