/*
 * Copies the selected entities to the clipboard by writing them as a block file in a folder under
 * the data path and placing a data object on the clipboard. Execute runs only when something is
 * already selected, keeps that selection afterwards, and passes id 0. That is the only id for
 * which the data object is filled and the copy event raised.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA
{
  public class CommandCopy : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name =LTF.Copy;
      unique_id = ad.ajm.xgh();
      shortkey = new ShortCutEx(ShortKeys.Copy);
    }
    public void Execute()
    {
      bool canrun = false;
      CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
      {
        if (ent.Data.Selected)
          canrun = true;
      }
      );
      if (!canrun) return;

      InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      sel.DeselectObjectAfter = false;

      if (sel.Activate() == InputResult.OK && sel.SelectedEntites.Count > 0)
      {
        CoreAPI.EchoLine(LTF.ObjectsAffected + ad.ajm.dne()+  sel.SelectedEntites.Count.ToString());
        Apply(sel.SelectedEntites, 0, true);
      }
    }

    public static void Apply(System.Collections.Generic.List<LinkListNode<Entity>>  ents,int id,bool copy_bitmap)
    {
      DataObject dobj = new DataObject();
      Drawing dwg = CoreAPI.GetDrawingOrExcept();

      string dir = CoreAPI.PathData + ad.ajm.xgi();

      if (!System.IO.Directory.Exists(dir))
      {
        System.IO.Directory.CreateDirectory(dir);
      }
      // The file name includes id, so each copy with the same id overwrites the previous file.
      string fn = dir + ad.ajm.xgj() + id.ToString() + ad.ajm.ggr();

      Extents2d ext = new Extents2d();
      foreach (LinkListNode<Entity> ent in ents)
      {
        ext.Append(ent.Data.Extents);
      }
      CoreAPI.WriteBlock(fn, ents, true, ext.BottomLeft, false);
      // For any other id the data object stays empty, yet it still replaces the clipboard contents
      // below.
      if (id == 0)
      {
        int etents, entitiesFiltered, primitivesRec, directedPrimitivesRec, handlesRec;
        CoreAPI.clu(out etents, out entitiesFiltered, out primitivesRec, out directedPrimitivesRec, out handlesRec);

        dobj.SetData(ad.ajm.xgk() + etents.ToString(), fn);
        SystemEvents.TriggerOnCopy(dwg, ents, dobj, copy_bitmap);
      }
      // Passing true keeps the data on the clipboard after the program exits.
      Clipboard.SetDataObject(dobj, true);
    }

  }//end cls
}
