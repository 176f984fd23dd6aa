/*
 * Resamples raster images. The command replaces each selected image with a copy whose bitmap has
 * the pixel size the image now covers on screen, keeping its corner, rotation, world size, Z and
 * tag attribute. The static EntityImage overload does the same for a size derived from a bounding
 * box fitted to the screen. The Bitmap overload does the high-quality resampling for both.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandRescaleImage : IUserCommand
    {
        public void Execute()
        {
            ResizeImage();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.RescaleImage;
            unique_id = Encryption.RescaleImage;
        }

        void ResizeImage()
        {
            var ss = new InputSelect(LTF.SelectImages, null, InputSelectStyle.UseExisting);
            ss.Filter += (Entity e) => e is EntityImage;
            if (ss.Activate() == InputResult.OK)
            {
                for (int i = 0; i < ss.SelectedEntites.Count; i++)
                {
                    EntityImage ent = ss.SelectedEntites[i].Data as EntityImage;

                    if (ent != null)
                    {
                        Point2d bl, br, tr, tl;
                        ent.GetCorners(out bl, out br, out tr, out tl);

                        // The image's extents in screen pixels set the target bitmap size.
                        Rectangle2i ex = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, ent.Extents);

                        double ang = bl.Angle(br);

                        // World length over new pixel count keeps the world size unchanged; a 200
                        // unit wide image covering 400 screen pixels gets 0.5 units per pixel.
                        double xsize = bl.Distance(br) / ex.Width;
                        double ysize = bl.Distance(tl) / ex.Height;

                        // The current picture is converted for GDI+ access, and that copy is
                        // disposed once the new entity has replaced the old one.
                        using (var p = new Turtle.PictureGDIPlus(ent.Picture.ToSoftPicture()))
                        {
                            EntityImage newent = new EntityImage(ResizeImage(p.Image, ex.Width, ex.Height), bl.x, bl.y, bl.Angle(br), xsize, ysize);
                            newent.Z = ent.Z;
                            var v = ent.GetAttribute(Encryption.EntityTag);
                            if (v != null)
                                newent.SetAttribute(Encryption.EntityTag, v);
                            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ss.SelectedEntites[i], newent);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// factor is the largest scale at which bb fits the screen both ways; a 1000x800 screen and
        /// a 500x200 box give min(4, 2) = 2. The image extents are scaled by it and multiplied by
        /// qfac to get the new pixel size. If that width exceeds the current bitmap width, img
        /// itself is returned.
        /// </summary>
        public static EntityImage ResizeImage(EntityImage img, Extents2d bb, double qfac = 1)
        {
            Rectangle2i paper = DirectDrawUtil.ScreenRect;

            double factor = Math.Min((double)paper.Height / bb.Height, (double)paper.Width / bb.Width);

            Point2d bl, br, tr, tl;
            img.GetCorners(out bl, out br, out tr, out tl);

            Extents2d newext = img.Extents;

            newext.Scale(factor);

            var ext = new Rectangle2i(0, 0, (int)((double)newext.Width * qfac), (int)((double)newext.Height * qfac));

            // Same world-per-pixel sizing as the command above.
            double xsize = bl.Distance(br) / ext.Width;
            double ysize = bl.Distance(tl) / ext.Height;

            using (var p = new Turtle.PictureGDIPlus(img.Picture.ToSoftPicture()))
            {
                if (ext.Width > p.Image.Width)
                    return img;

                EntityImage newent = new EntityImage(ResizeImage(p.Image, ext.Width, ext.Height), bl.x, bl.y, bl.Angle(br), xsize, ysize);

                newent.Z = img.Z;

                var v = img.GetAttribute(Encryption.EntityTag);
                if (v != null)
                    newent.SetAttribute(Encryption.EntityTag, v);

                return newent;
            }
        }

        /// <summary>
        /// Draws image into a new bitmap of the requested size, keeping the source's resolution.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                // SourceCopy writes pixels directly instead of blending them with the empty
                // target.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirrored tiling gives the bicubic filter real pixels to sample past the
                    // borders, which avoids faded edges.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
    }
}
