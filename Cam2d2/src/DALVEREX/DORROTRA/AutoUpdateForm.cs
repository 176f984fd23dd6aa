using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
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
}
