/*
 * Lets the user edit ruled bevels on a part. After the paid-feature and material/machine checks,
 * it asks for a part entity, or adds a temporary void part when selection isn't OK. It then loops
 * a non-modal RuledBevelForm until input fails or the form is closing. Afterwards it erases an
 * unused temporary part and updates the CAM entities.
 */
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Turtle;
using ST = DALVEREX.DORROTRA.LTF;

namespace Cam2d2
{
  public class CommandRuledBevel : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = DALVEREX.DORROTRA.LTF.AdvancedBevel;
      unique_id = guid.CommandRuledBevel;
    }
    private Material2 mat;
    private Machine2 mac;
    public void Execute()
    {
      if (!CoreAPI.CheckPaidUserFeature(guid.CommandRuledBevel))
        return;
      if (!CamAPI.GetMatMac(out mat, out mac))
        return;
      LinkListNode<Entity> part;
      // Set only when the part is created here, so an unused one can be erased later.
      var tmp_part = false;
      if (CoreAPI.SelectEntity(out part, ST.SelectPart, null,
          new EntityFilterDelegate((n) => n is EntityPart ? true : false)) != InputResult.OK)
      {
        tmp_part = true;

        var p = new PartDef();

        p.VoidPart = true;
        var ent = new EntityPart(p, new DALVEREX.Genamo.Matrix2d());
        part = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent);
      }

      using (var f = new RuledBevelForm(part))
      {
        var ent_inp = new InputRuled(f);

        while (ent_inp.Activate() == InputResult.OK)
        {
          if (f.Action == CutBevelFormAction.Closing)
            break;
        }
      }

      if (tmp_part && ((part.Data as EntityPart).Part.Part.RuledBevels.Count <= 0))
        CoreAPI.CurrentDrawing.EraseEntity(part);


      CamAPI.UpdateCAMEnts(-1);

    }
  }

  class InputRuled : InputNonModalDialog
  {
    public InputRuled(System.Windows.Forms.Form frm) : base(frm) { }

    public override void OnRedrawWorld(Painter p)
    {
      // Draws the base world first, so the form's highlight is painted on top.
      base.OnRedrawWorld(p);
      (frm as RuledBevelForm).Highlight(p);
    }

  }


}
