/*
 * Cuts by copying the selection to the clipboard through CommandCopy.Apply with id 0, then erasing
 * the entities from the current drawing and redrawing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
  public class CommandCut : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Cut;
      unique_id = ad.ajm.xgl();
      shortkey = new ShortCutEx(ShortKeys.Cut);
    }
    public void Execute()
    {
      InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

      if (sel.Activate() == InputResult.OK && sel.SelectedEntites.Count > 0)
        Apply(sel.SelectedEntites,true);
    }

    public static void Apply(System.Collections.Generic.List<LinkListNode<Entity>> ents,bool copy_bitmap)
    {
      if (ents.Count > 0)
      {
        // Copy runs first so the file and clipboard are written before the entities are erased; an
        // empty list does neither.
        CommandCopy.Apply(ents,0,copy_bitmap);
        CoreAPI.CurrentDrawing.EraseEntities(ents);
        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
      }
    }

  }//end cls
}
