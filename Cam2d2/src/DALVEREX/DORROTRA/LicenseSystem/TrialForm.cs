using System.Windows.Forms;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    /// <summary>
    /// Asks whether the program is to run with the trial licence; no means the program ends.
    /// </summary>
    public class TrialForm : Form
    {
        public static bool Apply()
        {
            return MessageBox.Show(LTF.DORROTRATrialMode, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
