/*
 * Opens the user data folder through the shell; any exception from starting it is swallowed, so a
 * failure gives no message.
 */
using System.Diagnostics;

namespace DALVEREX.DORROTRA
{
  class CommandUserDataFolder : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.UserDataFolder;
      unique_id = ad.ajm.xhq();
    }
    public void Execute()
    {
      try
      {
        Process.Start(CoreAPI.PathData);
      }
      catch { }
    }
  }
}
