/*
 * Shows the history dialog for a set of sheets. Execute obtains the sheets from SelectSheets,
 * which falls back to every sheet in model space when the user confirms an empty selection. Apply
 * then groups the locked parts of all those sheets by their Guid and passes the groups, together
 * with the sheets, to a modal HistoryForm.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
  public class CommandHistory : IUserCommand
  {
    #region IUserCommand 成员

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.History;
      unique_id = ad.ajm.sop();
    }

    public void Execute()
    {
      if (!CoreAPI.clu(ad.ajm.ksa())) //License
        return;
      var sheets = SelectSheets();
      if (sheets == null)
        return;
      Apply(sheets);
    }

    #endregion

    public void Apply(List<EntitySheet> sheets)
    {
      // A null or empty list shows no dialog.
      if (sheets == null || sheets.Count <= 0)
        return;

      // Each Guid maps to all its locked-part entries across the given sheets, in sheet order and
      // then in each sheet's own order. A part locked on two sheets yields a list of two.
      Dictionary<System.Guid, List<LockedPartInfo>> p2s = new Dictionary<System.Guid, List<LockedPartInfo>>();
      foreach (EntitySheet sheet in sheets)
      {
        foreach (LockedPartInfo li in sheet.GetLockedParts())
        {
          if (p2s.ContainsKey(li.Guid))
          {
            p2s[li.Guid].Add(li);
          }
          else
          {
            p2s[li.Guid] = new List<LockedPartInfo>();
            p2s[li.Guid].Add(li);
          }
        }
      }

      // The using block disposes the form once the modal dialog closes.
      using (var f = new HistoryForm(p2s, sheets))
      {
        f.ShowDialog();
      }
    }

    public static List<EntitySheet> SelectSheets()
    {
      List<EntitySheet> sheets = new List<EntitySheet>();
      InputSelect sel = new InputSelect(LTF.SelectSheet, LTF.All, InputSelectStyle.Reselect);
      sel.Filter += delegate (Entity ent)
      {
        return ent is EntitySheet;
      };
      // Only Cancel aborts. Any other result goes on, and an empty selection means all sheets.
      if (sel.Activate() == InputResult.Cancel)
        return null;

      if (sel.SelectedEntites.Count == 0)
      {
        // The sheets found are appended to the selection's own list, so the loop below handles
        // both cases the same way.
        CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
          {
            if (ent.Data is EntitySheet)
              sel.SelectedEntites.Add(ent);
          });
      }
      foreach (LinkListNode<Entity> node in sel.SelectedEntites)
      {
        sheets.Add(node.Data as EntitySheet);
      }
      return sheets;
    }
  }
}
