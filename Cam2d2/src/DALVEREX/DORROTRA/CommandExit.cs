/*
 * Quits the program only after CommandCloseAll has closed every drawing, setting
 * Program.Terminated before closing the main form.
 */
using System.Windows.Forms;
namespace DALVEREX.DORROTRA
{
  internal class CommandExit : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Exit;
      unique_id = ad.ajm.xgp();
    }
    public void Execute()
    {
      if (CommandCloseAll.Apply(true))
      {
        DALVEREX.DORROTRA.Program.Terminated = true;
        DALVEREX.DORROTRA.Program.MainForm.Close();
      }
    }

  }//end class IUserCommand
}
