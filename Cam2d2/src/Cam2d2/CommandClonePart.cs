/*
 * Replaces selected parts with copies of a source part, keeping each replaced part's placement.
 * The source node is stored in epart so the redraw handler can outline it during the second
 * selection. That selection accepts any part except the source. After confirmation, each selected
 * entity is erased and a copy of the source, carrying the erased part's matrix, is added to the
 * current drawing.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
  public class CommandClonePart:IUserCommand
  {
    /// <summary>
    /// Written by Execute and read by the redraw handler while the selection is active.
    /// </summary>
    LinkListNode<Entity> epart;

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Clone;
      unique_id = ad.ajm.soo();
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

      LinkListNode<Entity> filterpart = null;
      // Removal at the end works with a new delegate instance because delegates with the same
      // target and method compare equal.
      SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

      EntityPart sourcepart = epart.Data as EntityPart;
      CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

      InputSelect input = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
      input.Filter += delegate (Entity e)
      {
        if (e is EntityPart && ((EntityPart)e != sourcepart))
          if (filterpart != null)
          {
            if ((e as EntityPart).Part.Part.guid == (filterpart.Data as EntityPart).Part.Part.guid)
              return true;
          }
          else
              return true;
        return false;
      };
      InputResult r = input.Activate();
      SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
      
      if (r != InputResult.OK)
        return;

      foreach (var entity in input.SelectedEntites)
      {
        // Extra guard so the source node is never erased even if it ends up in the selection.
        if (entity != epart)
        {
          EntityPart eprt = entity.Data as EntityPart;
          EntityPart newpart = (EntityPart)sourcepart.Copy();
          // The clone takes over the selected part's placement, so the replacement appears where
          // the old part was.
          newpart.Matrix = new Matrix2d(eprt.Matrix);
          // The old entity is erased and the clone is added as a new entity, rather than swapped
          // in place.
          CoreAPI.CurrentDrawing.EraseEntity(entity);
          CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newpart);
        }
      }
      CoreAPI.UnselectAll();
      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
    }

    private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
    {
      EntityPart c = epart.Data as EntityPart;
      e.Drawer.SetPen(false, 4, 0xff0000, false);

      foreach (var poly in c.Part.Part.Original)
      {
        Poly2d np = new Poly2d(poly);
        np.Transform(c.Matrix);
        e.Drawer.DrawWorldPoly(np);
      }
    }
  }
}
