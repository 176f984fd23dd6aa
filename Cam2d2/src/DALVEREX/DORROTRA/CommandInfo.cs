/*
 * Shows an information dialog for the chosen entities, with their combined length and common
 * bounding box. Execute asks for a selection and passes the nodes to Apply. Apply unwraps them
 * into plain entities, computes the totals, and opens InfoForm as a non-modal dialog docked
 * against the right side of the main window.
 */
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.Forms;

namespace DALVEREX.DORROTRA
{
  class CommandInfo : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Info;
      unique_id = ad.ajm.xhu();
    }
    public void Execute()
    {
      CoreAPI.GetDrawingOrExcept();
      InputSelect select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      // Keeps the entities selected after the prompt, so they stay highlighted while the dialog is
      // open.
      select.DeselectObjectAfter = false;
      // Only Cancel stops the command; any other result goes on to Apply.
      if (select.Activate() == InputResult.Cancel) return;
      Apply(select.SelectedEntites);
    }

    public static void Apply(List<LinkListNode<Entity>> entities)
    {
      List<Entity> list = ToEntityList(entities);
      double totlen;
      Extents2d box;
      ComputeBoundingBoxAndTotalLength(list, out totlen, out box);
      using (InfoForm dlg = new InfoForm(totlen, box, list))
      {
        MainForm mf = Program.MainForm;
        // The dialog is 120 pixels shorter than the main form; for example, a 900-pixel main form
        // gives a 780-pixel dialog.
        dlg.Height = mf.Height - 30 - 90;
        // Right-aligns the dialog 16 pixels inside the main form's right edge and 60 pixels below
        // its top.
        dlg.Location = new System.Drawing.Point(mf.Location.X + mf.Width - dlg.Width - 16, mf.Location.Y + 60);
        InputNonModalDialog info = new InputNonModalDialog(dlg);
        info.Activate();
      }
      // Runs after the non-modal dialog's Activate returns and the form is disposed.
      SystemEvents.ClearDrawingEventHandlers();
    }

    private static List<Entity> ToEntityList(List<LinkListNode<Entity>> entities)
    {
      return new List<Entity>(entities.Select(node => node.Data));
    }

    /// <summary>
    /// Each entity adds its region length to the total and its extents to the box; an empty list
    /// yields a length of zero and a default Extents2d.
    /// </summary>
    private static void ComputeBoundingBoxAndTotalLength(IEnumerable<Entity> list, out double totlen, out Extents2d box)
    {
      totlen = 0;
      box = new Extents2d();
      foreach (Entity ent in list)
      {
        Region2d region = ent.ToRegion();
        totlen += region.Length;
        box.Append(ent.Extents);
      }
    }

    /// <summary>
    /// Wraps a single node so one entity goes through the same path as a selection.
    /// </summary>
    public static void Apply(LinkListNode<Entity> node)
    {
      Apply(new List<LinkListNode<Entity>> { node });
    }
  }
}
