/*
 * Closes open drawings one after another, each time taking whatever CoreAPI reports as current
 * next, with the same save prompt as a single close. It returns false when the user cancels or a
 * save leaves a drawing modified, and CommandExit uses that result to decide whether to quit.
 */
using System.Windows.Forms;
namespace DALVEREX.DORROTRA
{
  internal class CommandCloseAll : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.CloseAll;
      unique_id = ad.ajm.xgd();
    }
    public void Execute()
    {
      Apply(true);
    }
    public static bool Apply(bool allow_prompt)
    {
      Drawing dwg = CoreAPI.CurrentDrawing;
      while (dwg != null)
      {
        if (allow_prompt && dwg.Modified)
        {
          CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
          DialogResult res = MessageBox.Show(LTF.SaveChangesQuery, Application.ProductName, MessageBoxButtons.YesNoCancel);
          // Drawings already closed stay closed; only the remaining ones stay open.
          if (res == DialogResult.Cancel)
            return false;
          else if (res == DialogResult.Yes)
          {
            CommandSave.Apply();
            if (dwg.Modified)
              return false;
          }
        }
        CoreAPI.CloseDrawing(dwg);
        dwg = CoreAPI.CurrentDrawing;
      }
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      return true;
    }

  }//end class IUserCommand
}
