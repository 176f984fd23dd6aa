/*
 * Records an entity node added to a block's entity list. Undo cuts that same node out of the block
 * and calls Uncache on its entity, and Redo pastes the node back, so the node and entity objects
 * are reused rather than rebuilt.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableAddEntity : IUndoable
	{
		LinkListNode<Entity> e;
		LinkListNode<BlockDefinition> blk;

		public UndoableAddEntity(LinkListNode<Entity> e, LinkListNode<BlockDefinition> where)
		{
			this.e = e;
			this.blk = where;
		}

		public void Undo(Drawing drw)
		{
			blk.Data.Entities.CutNode(e);
			e.Data.Uncache();
		}

		public void Redo(Drawing drw)
		{
			blk.Data.Entities.PasteNode(e);
		}

		public void Do(Drawing drw)
		{
			throw new Exception("Not Implemented");
		}
	}
}
