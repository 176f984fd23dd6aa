/*
 * Moves selected entities in front of every other entity in the model space by giving them a Z one
 * above the current highest Z. Both entry points find that Z by scanning the whole model-space
 * entity list and then hand the work to CommandSendToBack.SetZOnEntities. After that they request
 * a soft redraw.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class CommandBringToFront : IUserCommand
	{
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.BringToFront;
      unique_id = ad.ajm.xhv();
    }

		public void Execute()
		{
      ApplyToSelectedEntities();
		}

    /// <summary>
    /// Takes nodes the caller has already chosen and skips the selection prompt; unlike
    /// ApplyToSelectedEntities, it does not first check whether the model space has entities.
    /// </summary>
    public static void Apply(List<LinkListNode<Entity>> entities)
    {
      double newZ = FindNewZ();
      CommandSendToBack.SetZOnEntities(entities, newZ);
      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
    }

    public static void ApplyToSelectedEntities()
    {
      // With an empty model space there is nothing to reorder, so the selection prompt is never
      // shown.
      if (CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First == null) return;

      InputSelect input = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      if (input.Activate() != InputResult.OK) return;
      double newZ = FindNewZ();
      CommandSendToBack.SetZOnEntities(input.SelectedEntites, newZ);

      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
    }

    private static double FindNewZ()
    {
      // Example: entity Z values 2, 5 and 3 give a maximum of 5, so the selection gets Z 6.
      return FindMaxZ(CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First) + 1.0;
    }

    private static double FindMaxZ(LinkListNode<Entity> curr)
    {
      // Starting at double.MinValue means an empty chain returns double.MinValue itself.
      double maxZ = double.MinValue;
      for (; curr != null; curr = curr.Next)
      {
        Entity ent = curr.Data;
        maxZ = System.Math.Max(maxZ, ent.Z);
      }
      return maxZ;
    }
  }
}
