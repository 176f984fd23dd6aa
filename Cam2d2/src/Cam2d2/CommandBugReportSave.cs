/*
 * Two commands share the support name. The save command fetches the current material and machine,
 * then has a temporary bug report form save the support data. The restore command clears the core
 * bug report path and refreshes the display name, which ends the restored-report state.
 */
using System.Windows.Forms;

namespace Cam2d2
{
    class CommandBugReportSave : DALVEREX.DORROTRA.IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
        {
            name = DALVEREX.DORROTRA.LTF.Support;
            unique_id = "8D2D6B75-E631-440A-A3FF-57F7CC70F939";
        }

        public void Execute()
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMac(out mat, out mac);

            // The form is only a vehicle for SaveSupport and is disposed as soon as that call
            // returns.
            using (BugReportForm brf = new BugReportForm())
                brf.SaveSupport();
        }
    }

    class CommandBugReportRestore : DALVEREX.DORROTRA.IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
        {
            name = DALVEREX.DORROTRA.LTF.Support;
            unique_id = "1D2E6E77-F50E-48BA-96DA-1F06A4C90FE5";
        }

        public void Execute()
        {
            // The path is cleared before UpdateDisplayName so the refreshed name no longer
            // reflects a loaded report.
            DALVEREX.DORROTRA.CoreAPI.BugReportPath = "";
            DALVEREX.DORROTRA.CoreAPI.UpdateDisplayName();
        }
    }
}
