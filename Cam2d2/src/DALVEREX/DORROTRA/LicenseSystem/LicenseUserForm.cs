using System.Windows.Forms;
using ae;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    /// <summary>
    /// The licence of a rental user: its description, and a refresh of the rental from the
    /// licence server.
    /// </summary>
    public class LicenseUserForm : Form
    {
        public static void Apply(DorrotraLicense license)
        {
            if (license == null)
                return;
            if (MessageBox.Show(license.GetLicenseDescription(), license.GetRentalButtonText(), MessageBoxButtons.RetryCancel) != DialogResult.Retry)
                return;
            string message;
            bool connectionError;
            license.Refresh(out message, out connectionError);
            license.CheckAndValidateLicense();
            MessageBox.Show(message ?? "", license.GetRentalButtonText());
        }
    }
}
