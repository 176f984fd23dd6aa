/*
 * Runs the license command: it makes sure CoreAPI holds a license, shows the license dialog for
 * it, and then sets CoreAPI.TrialLicense from the result.
 */
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.LicenseSystem;
using ae;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    public class CommandLicense : IUserCommand
    {
        public void Execute()
        {
            // A license is created only when none exists yet, so an existing one keeps its state.
            if (CoreAPI.DALVEREXLicense == null)
            {
                CoreAPI.DALVEREXLicense = DorrotraLicense.Create(true);
            }
            afk.ShowLicenseDialog(CoreAPI.DALVEREXLicense);
            if (CoreAPI.DALVEREXLicense.GetIsValid() && CoreAPI.DALVEREXLicense.GetLicenseType() != MyLicenseType.Trial)
            {
                CoreAPI.TrialLicense = false;
                return;
            }
            // Trial mode is the inverse of what CoreAPI.clu returns.
            CoreAPI.TrialLicense = !CoreAPI.clu(ad.ajm.krz(), false, true, true);
            if (CoreAPI.TrialLicense)
            {
                MessageBox.Show(LTF.DORROTRATrialMode);
            }
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.License;
            unique_id = ad.ajm.xyn();
        }
    }
}
