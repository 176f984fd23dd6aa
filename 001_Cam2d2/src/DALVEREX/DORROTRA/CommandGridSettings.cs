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

      // The form starts from the drawing's current grid values; settings change only on OK.
      using (GridForm gf = new GridForm(dwg.Variables.GridDX, dwg.Variables.GridDY, dwg.Variables.GridMode))
        if (gf.ShowDialog() == DialogResult.OK)
        {
          
          dwg.Variables.GridDX = gf.GridDX;
          dwg.Variables.GridDY = gf.GridDY;
          dwg.Variables.GridMode = gf.GridMode;
        }
    }

  }//end cls
}
