
/*
 * Registers a command, labelled with the support text, that shows the bug report form as a modal
 * dialog and disposes it when it closes.
 */
namespace Cam2d2 {
  using DORROTRA = DALVEREX.DORROTRA;

  /// This class implements the "Report a Bug" command
  internal class CommandBugReport : DORROTRA.IUserCommand {
    public void GetCommandInfo(out string name,out string unique_id,ref DORROTRA.ShortCutEx shortkey) {
      name=DORROTRA.LTF.Support;
      unique_id=ad.ajm.slt();
    }

    public void Execute() {
      using(BugReportForm frm=new BugReportForm()) {
        // The dialog result is ignored, so closing the form by any means ends the command the same
        // way.
        frm.ShowDialog();
      }
    }
  }
}
