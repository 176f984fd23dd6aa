using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Turtle
{
    /// <summary>
    /// A picture recorded as an enhanced metafile (EMF+ with an EMF copy). Where GDI+ cannot
    /// record metafiles (libgdiplus), it is a plain stand-in: the picture is painted on a bitmap,
    /// saved as PNG.
    /// </summary>
    public class PictureEMF : Picture
    {
        public Metafile Metafile;
        public Bitmap Bitmap;
        MemoryStream stream;
        readonly int width, height;

        public PictureEMF(int width, int height)
        {
            this.width = width;
            this.height = height;
            try
            {
                // libgdiplus takes the recording but writes no EMF
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    throw new PlatformNotSupportedException();
                stream = new MemoryStream();
                using (Bitmap b = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(b))
                {
                    IntPtr hdc = g.GetHdc();
                    try
                    {
                        Metafile = new Metafile(stream, hdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                    }
                    finally
                    {
                        g.ReleaseHdc(hdc);
                    }
                }
            }
            catch (Exception)
            {
                Metafile = null;
                stream = null;
                Bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            }
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        /// <summary>A Graphics that paints on the picture; the caller disposes it.</summary>
        public Graphics CreateGraphics()
        {
            return Graphics.FromImage(Metafile != null ? (Image)Metafile : Bitmap);
        }

        /// <summary>
        /// Writes the picture (the metafile once its painter is disposed, after which it is closed;
        /// the stand-in's bitmap as PNG).
        /// </summary>
        public void Save(string filename)
        {
            if (Metafile != null)
            {
                Metafile.Dispose();
                Metafile = null;
                File.WriteAllBytes(filename, stream.ToArray());
            }
            else
                Bitmap.Save(filename, ImageFormat.Png);
        }

        public override SoftPicture ToSoftPicture()
        {
            return SoftPicture.FromBitmap(Bitmap ?? new Bitmap(Metafile, width, height));
        }

        public override void Dispose()
        {
            if (Metafile != null)
                Metafile.Dispose();
            if (Bitmap != null)
                Bitmap.Dispose();
            Metafile = null;
            Bitmap = null;
        }
    }
}
