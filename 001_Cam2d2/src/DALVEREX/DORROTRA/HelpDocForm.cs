using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The online help/handbook window: it shows the help page of a help id (the address the
    /// toolbar script gave the id, at the tag it gave it).
    /// </summary>
    public class HelpDocForm : Form
    {
        WebBrowser browser;

        public HelpDocForm()
        {
            Text = Languages.MultilingualResource.GetMultilingualString("Onlinehelp/Handbook");
            Width = 900;
            Height = 700;
            browser = new WebBrowser();
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            // Closing only hides the window, so the next help request shows it again.
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        /// <summary>
        /// Shows the page of the help id; an id without an address leaves the page as it is.
        /// </summary>
        public void TryJumpTo(string helpid)
        {
            string url, tag;
            if (helpid == null || Program.MainForm == null || !Program.MainForm.TryGetHelpUrl(helpid, out url))
                return;
            if (Program.MainForm.TryGetHelpTag(helpid, out tag) && !string.IsNullOrEmpty(tag))
                url += "#" + tag;
            browser.Navigate(url);
        }
    }
}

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

    /// <summary>
    /// Sets the linear units of the current drawing: millimetres or inches.
    /// </summary>
    public class UnitsForm : Form
    {
        public UnitsForm()
        {
            Text = LTFUnits.UnitMillimeters + " / " + LTFUnits.UnitInches;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            Width = 260;
            Height = 150;
            var mm = new RadioButton { Text = LTFUnits.UnitMillimeters, Left = 20, Top = 15, Width = 200 };
            var inch = new RadioButton { Text = LTFUnits.UnitInches, Left = 20, Top = 40, Width = 200 };
            var ok = new Button { Text = "OK", Left = 140, Top = 75, DialogResult = DialogResult.OK };
            Drawing d = CoreAPI.CurrentDrawing;
            mm.Checked = d == null || d.Variables.LinearUnits != UnitType.Inch;
            inch.Checked = !mm.Checked;
            mm.Enabled = inch.Enabled = d != null;
            Controls.AddRange(new Control[] { mm, inch, ok });
            AcceptButton = ok;
            FormClosed += (s, e) =>
            {
                if (DialogResult == DialogResult.OK && d != null)
                {
                    d.Variables.LinearUnits = inch.Checked ? UnitType.Inch : UnitType.Millimeter;
                    CoreAPI.Redraw();
                }
            };
        }
    }

    /// <summary>
    /// Tells that a newer version of the program is out.
    /// </summary>
    public class AutoUpdateForm : Form
    {
        /// <summary>
        /// Whether the version string newer ("a.b.c...") is above current, compared number by number.
        /// </summary>
        public static bool IsNewer(string current, string newer)
        {
            string[] a = current.Split('.'), b = newer.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x, y;
                int.TryParse(i < a.Length ? a[i] : "0", out x);
                int.TryParse(i < b.Length ? b[i] : "0", out y);
                if (x != y)
                    return y > x;
            }
            return false;
        }

        public static void Apply()
        {
            MessageBox.Show(Program.MainForm, CoreAPI.VersionString + " -> " + CoreAPI.NewVersionString, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Language choices: Auto is the code of no chosen language (Translator's initial one); the
    /// system's language is used then.
    /// </summary>
    public static class ApplicationLanguages
    {
        public const string Auto = "XX";
    }
}
