/*
 * Records entity nodes erased from the drawing's model space. Do is the same as Redo: it cuts each
 * node from the model space entity list, clears its Block and calls Uncache. Undo pastes the nodes
 * back into model space, sets their Block to drw.ModelSpace and clears Selected, so restored
 * entities come back unselected.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableEraseEntity : IUndoable
	{
		private List<LinkListNode<Entity>> entities;

		public UndoableEraseEntity()
		{
			this.entities = new List<LinkListNode<Entity>>();
		}

		public UndoableEraseEntity(List<LinkListNode<Entity>> entities)
		{
			// The given list is copied, so later changes the caller makes to its own list do not
			// alter what this step restores.
			this.entities = new List<LinkListNode<Entity>>();
			this.entities.AddRange(entities);
		}

		public UndoableEraseEntity(LinkListNode<Entity> ent)
		{
			this.entities = new List<LinkListNode<Entity>>();
			this.entities.Add(ent);
		}

		public void Undo(Drawing drw)
		{
			LinkList<Entity> drwents = drw.ModelSpace.Data.Entities;

            // Nodes are pasted back in the reverse of the order Redo cut them, so the last one cut
            // is restored first.
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                var e = entities[i];
                drwents.PasteNode(e);
                e.Data.Block = drw.ModelSpace;
                e.Data.Selected = false;
            }
        }

		public void Redo(Drawing drw)
		{
            LinkList<Entity> drwents = drw.ModelSpace.Data.Entities;

            foreach (var e in entities)
            {
                drwents.CutNode(e);
                e.Data.Block = null;
                e.Data.Uncache();
            }
        }
		
		#region IUndoable Members

		public void Do(Drawing drw)
		{
			this.Redo(drw);
		}
        #endregion
    }
}
