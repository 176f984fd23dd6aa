/*
 * Opens the bevel editor on a single part that the user picks, after a full-unlock check; void
 * parts are ignored, and parts for which Is3D5X() holds only get a message box.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
  public class Command3D5XBevel : IUserCommand
  {
    public void Execute()
    {
      if (!CoreAPI.IsUnlockedFully(Yv.S(525)))
        return;
      var epart = CamAPI.SelectPart(LTF.SelectPart, true);
      if (epart != null && epart.Data is EntityPart)
      {
        var prt = epart.Data as EntityPart;
        if (prt.Part.Part.VoidPart)
          return;
        if (prt.Is3D5X())
        {
          MessageBox.Show(Yv.S(526));
          return;
        }
        // The part's 2D placement matrix is converted to a 3D transformation so the editor shows
        // the part where it sits in the drawing; the picked EntityPart is passed as bevel_part,
        // with bevel_define set.
        Command3D5XV2.Apply(prt.Part.Part, BevAPI.Matrix2dToTransform(prt.Matrix), null, null, null, true, null, true, false, prt);
      }
    }

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = Yv.S(527);
      unique_id = "883695DF-FFA2-4E5D-98AD-78FD0F7FCB32";
    }
  }
}
