/*
 * Selects every entity in the model space whose layer is visible and not locked, and deselects all
 * the rest, including entities without a layer. It then redraws and reports how many entities were
 * selected.
 */
namespace DALVEREX.DORROTRA
{
	class CommandSelectAll : IUserCommand
	{
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.SelectAll;
      unique_id = ad.ajm.xhn();
      shortkey = new ShortCutEx(ShortKeys.SelectAll);
    }
    public void Execute()
    {
      Apply(CoreAPI.GetDrawingOrExcept());
    }
    public static void Apply(Drawing drw)
    {
      int counter = 0;
      foreach (Entity ent in drw.ModelSpace.Data.Entities)
      {
        // An entity counts only when it has a layer and that layer is both unlocked and visible.
        if (ent.Layer != null && !ent.Layer.Data.Locked && ent.Layer.Data.Visible)
        {
          ent.Selected = true;
          counter++;
        }
        else
        {
          ent.Selected = false;
        }
      }

      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

      CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.NumberOfObjectsSelected
        + ad.ajm.jbr() + counter.ToString()));
    }
  }
}
