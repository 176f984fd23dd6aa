/*
 * Moves selected entities behind every other entity by giving them a Z one below the lowest Z in
 * the model space. It also provides SetZOnEntities, which CommandBringToFront uses as well.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class CommandSendToBack : IUserCommand
	{
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.SendToBack;
      unique_id = ad.ajm.xho();
    }

    public static void Apply(List<LinkListNode<Entity>> ents)
    {
      double newZ = FindNewZ();
      SetZOnEntities(ents, newZ);
      CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
    }

		public void Execute()
		{
      if (CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First == null) return;
      InputSelect input = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
      if (input.Activate() != InputResult.OK) return;
      Apply(input.SelectedEntites);
    }

    private static double FindNewZ()
    {
      // Example: Z values 2, 5 and 3 give a minimum of 2, so the selection gets Z 1; with no
      // entities the minimum stays double.MaxValue.
      return FindMinZ(CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First) - 1.0;
    }

    /// <summary>
    /// Each node's entity is replaced through ReplaceEntity by a copy carrying the new Z, rather
    /// than being changed in place.
    /// </summary>
    public static void SetZOnEntities(List<LinkListNode<Entity>> list, double newZ)
    {
      foreach (LinkListNode<Entity> node in list)
      {
        Entity ent = node.Data.Copy();
        // Z is stored as a float, so the double computed here is narrowed on assignment.
        ent.Z = (float)newZ;
        CoreAPI.CurrentDrawing.ModelSpace.Data.ReplaceEntity(node, ent);
      }
    }

    private static double FindMinZ(LinkListNode<Entity> curr)
    {
      double minZ = double.MaxValue;
      for(; curr != null; curr = curr.Next)
      {
        Entity ent = curr.Data;
        minZ = System.Math.Min(minZ, ent.Z);
      }
      return minZ;
    }
  }
}
