/*
 * Swaps which entity object a list node holds, so the node keeps its place while its content
 * changes. Each switch also swaps GUIDs, so the node's entity keeps one GUID: with old G1 and new
 * G2, Redo leaves new G1 and old G2, and Undo reverses it. The entity taken out loses its Block
 * and is uncached, the one put in takes that Block, and both are deselected.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableReplaceEntity : IUndoable
	{
		private LinkListNode<Entity> node;
		private Entity oldentity;
		private Entity newentity;

		public UndoableReplaceEntity(LinkListNode<Entity> oldent, Entity newent)
		{
			this.node = oldent;
			this.oldentity = oldent.Data;
			this.newentity = newent;
		}

		public void Undo(Drawing drw)
		{
			node.Data = oldentity;
			System.Guid temp = newentity.Guid;
			newentity.Guid = oldentity.Guid;
			oldentity.Guid = temp;
			oldentity.Selected = false;
			newentity.Selected = false;
			oldentity.Block = newentity.Block;
			newentity.Block = null;
			newentity.Uncache();
		}

		public void Redo(Drawing drw)
		{
			node.Data = newentity;
			System.Guid temp = newentity.Guid;
			newentity.Guid = oldentity.Guid;
			oldentity.Guid = temp;
			oldentity.Selected = false;
			newentity.Selected = false;
			newentity.Block = oldentity.Block;
			oldentity.Block = null;
			oldentity.Uncache();
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			this.Redo(drw);
		}
		#endregion
	}
}
