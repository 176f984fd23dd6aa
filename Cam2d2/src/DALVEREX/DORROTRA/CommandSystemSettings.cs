/*
 * Opens the user preferences dialog modally and disposes it when it closes.
 */
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
  class CommandSystemSettings : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.UserSettings;
      unique_id = ad.ajm.xhp();
    }
    public void Execute()
    {
      using (PreferencesForm dlg = new PreferencesForm())
      {
        dlg.ShowDialog();
      }
    }
  }
}
