/*
 * Closes the current drawing. When prompting is allowed and the drawing has unsaved changes, it
 * first asks whether to save; Cancel, or a save that leaves the drawing still modified, keeps it
 * open.
 */
using System.Windows.Forms;
namespace DALVEREX.DORROTRA
{
  public class CommandClose : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Close;
      unique_id = ad.ajm.xgg();
    }
    public void Execute()
    {
      if (CoreAPI.CurrentDrawing == null)
        return;
      Apply(true);
    }
    public static void Apply(bool allow_prompt)
    {
      Drawing dwg = CoreAPI.CurrentDrawing;
      if (dwg == null)
        return;
      if (allow_prompt && dwg.Modified)
      {
        DialogResult res = MessageBox.Show(LTF.SaveChangesQuery, Application.ProductName, MessageBoxButtons.YesNoCancel);
        if (res == DialogResult.Cancel)
          return;
        else if (res == DialogResult.Yes)
        {
          CommandSave.Apply();
          // If Modified is still set, the save did not finish, so the drawing stays open and its
          // changes are kept.
          if (dwg.Modified)
            return;
        }
      }
      CoreAPI.CloseDrawing(CoreAPI.CurrentDrawing);
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
    }

  }//end class IUserCommand
}
