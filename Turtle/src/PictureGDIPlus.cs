/*
 * Holds a picture as a GDI+ image, made blank, taken from an existing image, or converted from a
 * SoftPicture, and turns it back into a SoftPicture through a Bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Turtle
{
    /// <summary>A picture held in a GDI+ bitmap (row 0 at the top, as GDI+ keeps it).</summary>
    public class PictureGDIPlus : Picture
    {
        public Image Image;

        /// <summary>The file extensions GDI+ reads pictures from.</summary>
        public static readonly string[] InputFileExtensions = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

        public PictureGDIPlus(int width, int height)
        {
            Image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        }

        public PictureGDIPlus(Image image)
        {
            // The image is kept, not copied, and Dispose disposes it, so the caller hands over
            // ownership.
            Image = image;
        }

        public PictureGDIPlus(SoftPicture sp)
        {
            Image = sp.ToBitmap();
        }

        public override int Width { get { return Image.Width; } }
        public override int Height { get { return Image.Height; } }

        public override SoftPicture ToSoftPicture()
        {
            // A non-Bitmap image, such as a Metafile, is first drawn into a new Bitmap of the same
            // size; FromBitmap then flips the rows and drops alpha.
            return SoftPicture.FromBitmap(Image as Bitmap ?? new Bitmap(Image));
        }

        public override void Dispose()
        {
            if (Image != null)
                Image.Dispose();
            Image = null;
        }
    }
}
