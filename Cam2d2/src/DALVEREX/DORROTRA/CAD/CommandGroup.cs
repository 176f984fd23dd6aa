/*
 * Moves the selected entities into a new block whose origin is the lower-left corner of their
 * combined extents, then erases the originals. The block is inserted with the inverse shift, so
 * the contents appear where the entities were.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandGroup : IUserCommand
	{
		public void GetCommandInfo(out System.String name, out System.String unique_id, ref ShortCutEx shortkey)
		{
			unique_id = CoreAPI.UID_COMMAND_GROUP;
			name = LTF.Group;
		}

		public void Execute()
		{
			InputSelect input = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			if (input.Activate() != InputResult.OK) return;
			Extents2d extent = new Extents2d();
			foreach (LinkListNode<Entity> e in input.SelectedEntites) extent.Append(e.Data.Extents);
			// Extents starting at (10,20) give a shift of (-10,-20), and the insert's inverse
			// moves the contents back.
			Matrix2d m = Matrix2d.CreateTranslation(-extent.Left, -extent.Bottom);
			BlockDefinition d = new BlockDefinition(CoreAPI.GenerateBlockName(CoreAPI.CurrentDrawing, "new nested block"));
			LinkListNode<BlockDefinition> block = CoreAPI.CurrentDrawing.AddBlock(d);
			foreach (LinkListNode<Entity> e in input.SelectedEntites)
			{
				Entity copy = e.Data.Copy();
				copy.Transform(m);
				CoreAPI.CurrentDrawing.AddEntity(block, copy);
			}			
			CoreAPI.CurrentDrawing.EraseEntities(input.SelectedEntites);
			Entity eir = new EntityInsert(block, m.Inverse);
			CoreAPI.CurrentDrawing.AddEntity(eir);
		}
	}
}
