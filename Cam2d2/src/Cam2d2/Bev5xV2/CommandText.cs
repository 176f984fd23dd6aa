/*
 * Implements the Text command. When no sketch plane is active, it sets one picked by the user for
 * the duration of the command. It reads the last used text height from the TXT config, asks for a
 * base point and a height, and saves the height back. It then hands off to TextEvent with both the
 * working plane and the original plane. If point or height input throws, a plane that was set only
 * for this command is cleared again.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using LanguageStrings = DALVEREX.DORROTRA.LanguageStrings;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Text TXT file command
    /// </summary>
    internal class CommandText
    {
        /// <summary>
        /// Text TXT file command
        /// </summary>
        [Command(nameof(Text))]
        public static void Text()
        {
            BevAPI.SetCommand(LTF.Text);

            var plane = BevAPI.Viewport.SketchPlane;

            if (plane == null)
            {
                // Without an active plane the user picks one, and a null result from the pick or
                // from SetSketchPlane ends the command.
                plane = BevAPI.SelectPlane(false);
                plane = B3D5XV2Form.SetSketchPlane(plane);
            }

            if (plane == null)
            {
                return;
            }

            var orgplane = BevAPI.Viewport.SketchPlane;
            // A null orgplane records that no plane was active, so the temporary plane can be
            // cleared on cancel and TextEvent receives the original state.
            if (orgplane == null)
            {
                BevAPI.SetSketchPlane(plane);
            }

            double defvalue = 10;

            using (var config = new UserConfig(DALVEREX.DORROTRA.CalcPath.FileNames.TXTcfg))
            {
                // Falls back to 10 when the config holds no stored height.
                defvalue = config.Real(LanguageStrings.LTF.TextHeight, 10);
            }

            Point3D p = new Point3D();
            double height = defvalue;
            try
            {
                p = BevAPI.GetPoint(LTF.SpecifyBasePoint);
                height = BevAPI.GetDist(LTF.SpecifyTextHeight, p, defvalue);
            }
            catch
            {
                if (orgplane == null)
                {
                    BevAPI.SetSketchPlane(null);
                }
                return;
            }

            using (var config = new UserConfig(DALVEREX.DORROTRA.CalcPath.FileNames.TXTcfg))
            {
                // Storing the entered height makes it the default the next time the command runs.
                config[LanguageStrings.LTF.TextHeight] = height;
            }

            var ad = new TextEvent(LTF.SpecifyText, p, height, plane, orgplane);
            ad.Run();
        }
    }
}
