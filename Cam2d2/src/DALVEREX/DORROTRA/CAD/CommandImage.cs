/*
 * Imports a raster image file as an image entity. Execute checks the image cursor and clears the
 * selection. It then shows a file dialog that opens in the folder remembered in user config, and
 * saves the chosen file's folder back. The bitmap is loaded, its pixel size comes from its
 * resolution, and the user places it with a rectangle preview.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;
using Turtle;
using DrawingColor = System.Drawing.Color;
using DrawingImage = System.Drawing.Image;
using System.Windows.Forms;
using System.IO;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandImage : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Image;
            unique_id = Encryption.Image;
        }

        public void Execute()
        {
            if (!CoreAPI.IsCursorAllowed(Encryption.ImageCursor))
                return;

            Drawing dr = CoreAPI.GetDrawingOrExcept();

            CoreAPI.UnselectAll();

            OpenFileDialog ofd = new OpenFileDialog();
            // The filter label lists PictureGDIPlus.InputFileExtensions with Encryption.Star
            // between them, and the pattern part is Encryption.StarDotStar.
            ofd.Filter = "image files (*" + string.Join("," + Encryption.Star, PictureGDIPlus.InputFileExtensions)
                       + ")|" + Encryption.StarDotStar;

            string initialDirectory = Encryption.EmpryString;

            using (UserConfig cfg = new UserConfig(Encryption.UserPath_Img, false, false))
            {
                initialDirectory = cfg.String(Encryption.InitialDirectory, Encryption.EmpryString);

                // The remembered folder is used only when DirectoryExists confirms it; otherwise
                // the dialog keeps its default folder.
                if (CoreAPI.DirectoryExists(initialDirectory, 3000))
                    ofd.InitialDirectory = initialDirectory;
            }

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                using (UserConfig cfg = new UserConfig(Encryption.UserPath_Img, false, false))
                {
                    cfg[Encryption.InitialDirectory] = Path.GetDirectoryName(ofd.FileName);
                }

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ofd.FileName);

                // 25.4 millimetres per inch divided by dots per inch gives millimetres per pixel;
                // at 96 dpi that is about 0.2646, so a 960 pixel wide image spans about 254.
                double xsize = 25.4 / bmp.HorizontalResolution;
                double ysize = 25.4 / bmp.VerticalResolution;

                // The entity is built at the origin with zero rotation and moved to the picked
                // point afterwards.
                EntityImage ent = new EntityImage(bmp, 0, 0, 0, xsize, ysize);

                Point2d p;

                // Any result other than Cancel places the image at p.
                if (CoreAPI.GetPoint(out p,
                                     Point2d.Origo,
                                     LTF.SpecifyPoint,
                                     (s) =>
                                     {
                                        // The preview rectangle runs from the cursor to the screen
                                        // position of the tracking point offset by the image's
                                        // world width and height.
                                        int x = s.CursorPosition.X;
                                        int y = s.CursorPosition.Y;

                                        Point2i p2 = DirectDrawUtil.ToScreen(
                                                        CoreAPI.CurrentDrawing,
                                                        new Point2d(s.TrackingPoint.X + bmp.Width * xsize,
                                                                     s.TrackingPoint.Y + bmp.Height * ysize));

                                         s.DrawRectangle(x, y, p2.X, p2.Y);
                                     },
                                     null,
                                     GetPointFlags.SetLastPoint) != InputResult.Cancel)
                {
                    ent.Transform(Matrix2d.CreateTranslation(p.x, p.y));
                    CoreAPI.AddEntity(dr, ent);
                }
            }

        }
    }
}
