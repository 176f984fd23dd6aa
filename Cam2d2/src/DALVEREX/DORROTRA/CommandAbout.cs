/*
 * Registers the About command, which shows AboutForm as a modal dialog and disposes of it once the
 * dialog closes.
 */
using System.Windows.Forms;
namespace DALVEREX.DORROTRA
{
  /// <summary>
  /// Summary description for CommandAbout.
  /// </summary>
  internal class CommandAbout : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.About;
      unique_id = ad.ajm.xgc();
    }
    public void Execute()
    {
      using (AboutForm displayform = new AboutForm())
        displayform.ShowDialog();
    }

  }//end class IUserCommand
}
