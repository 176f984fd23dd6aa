using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Picks a colour: the colour dialog starts at the given colour number and gives back the
    /// number of the chosen colour (a palette index when the palette holds it, else the negated
    /// RGB).
    /// </summary>
    public class ColorForm : Form
    {
        public static bool SelectColor(string title, bool allowbylayer, bool cancancel, ref int color, bool allowbyblock = true)
        {
            using (var dlg = new ColorDialog())
            {
                dlg.FullOpen = true;
                dlg.Color = ColorUtil.DORROTRAIntToColor(color);
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                color = ColorUtil.ColorToDORROTRAInt(dlg.Color, CoreAPI.SystemVariables.RGBGradientTop);
                return true;
            }
        }
    }
}
