/*
 * Lets the user pick a source part and then other placements of the same part definition, and
 * points each of those at the source's part instance. After the licence and material/machine
 * checks, Execute stores the picked node in epart and subscribes the redraw handler, which
 * outlines that part while the second selection runs. The handler is removed as soon as the
 * selection ends, before the result is checked.
 */
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
  public class CommandCloneCutting : IUserCommand
  {
    /// <summary>
    /// Set by Execute before the redraw handler is subscribed, and read by that handler on every
    /// redraw.
    /// </summary>
    LinkListNode<Entity> epart;

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Clone;
      unique_id = ad.ajm.son();
    }

    public void Execute()
    {
      if (!CoreAPI.clu(ad.ajm.ksa())) //License
        return;
      Material2 mat;
      Machine2 mac;
      if (!CamAPI.GetMatMac(out mat, out mac))
        return;

      epart = CamAPI.SelectPart();
      if (epart == null)
        return;

      SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;

      PartInstance pi = (epart.Data as EntityPart).Part;
      PartDef pdef = pi.Part;

      EntityPart sourcepart = epart.Data as EntityPart;
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

      InputSelect input = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
      input.Filter += delegate (Entity e)
      {
        // Accepts only parts that share the source's PartDef, and leaves out the source entity
        // itself.
        if (e is EntityPart && (e as EntityPart).Part.Part == pdef && (e as EntityPart) != sourcepart)
          return true;
        return false;
      };
      InputResult r = input.Activate();
      // Unsubscribing here, before the result check, also clears the outline when the selection is
      // cancelled.
      SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;

      if (r != InputResult.OK)
        return;

      foreach (var entity in input.SelectedEntites)
      {
        EntityPart eprt = entity.Data as EntityPart;
        if (eprt.Part.Part == pdef)
        {
          // The copy replaces the selected entity and keeps its own placement. Only its Part is
          // switched to the source's instance, after the replacement.
          EntityPart newpart = (EntityPart)eprt.Copy();
          CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, entity, newpart);
          newpart.Part = pi;
        }
      }
      CoreAPI.UnselectAll();
      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
    }

    private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
    {
      EntityPart c = epart.Data as EntityPart;
      e.Drawer.SetPen(false, 4, 0xff0000, false);

      // Each original polygon of the part definition is copied, moved to the part's placement by
      // its matrix, and drawn with the width-4 pen.
      foreach (var poly in c.Part.Part.Original)
      {
        Poly2d np = new Poly2d(poly);
        np.Transform(c.Matrix);
        e.Drawer.DrawWorldPoly(np);
      }
    }
  }
}
