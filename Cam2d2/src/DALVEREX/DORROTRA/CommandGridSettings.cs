using System.Windows.Forms;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
  public class CommandGridSettings : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.GridSettings;
      unique_id = ad.ajm.xgt();
    }
    public  void Execute()
    {
      Apply();
    }
    public static void Apply()
    {
      Drawing dwg = CoreAPI.GetDrawingOrExcept();

      // The form starts from the grid values in force (the ones the grid shown and the grid snap
      // read); settings change only on OK.
      using (GridForm gf = new GridForm(CoreAPI.SystemVariables.GridDX, CoreAPI.SystemVariables.GridDY, CoreAPI.SystemVariables.GridMode))
        if (gf.ShowDialog() == DialogResult.OK)
        {
          
          CoreAPI.SystemVariables.GridDX = gf.GridDX;
          CoreAPI.SystemVariables.GridDY = gf.GridDY;
          CoreAPI.SystemVariables.GridMode = gf.GridMode;
        }
    }

  }//end cls
}
