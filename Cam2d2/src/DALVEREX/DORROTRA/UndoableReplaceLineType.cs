/*
 * Swaps the line type held by a list node between the one captured at construction and its
 * replacement, and moves the Drawing link with it. The installed line type points to drw and the
 * removed one to null; Do is the same as Redo.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableReplaceLineType : IUndoable
	{
		private LinkListNode<LineType> ltnode;
		private LineType oldlt;
		private LineType newlt;

		public UndoableReplaceLineType(LinkListNode<LineType> ltnode, LineType newlt)
		{
			this.oldlt = ltnode.Data;
			this.newlt = newlt;
			this.ltnode = ltnode;
		}

		public void Undo(Drawing drw)
		{
			ltnode.Data = oldlt;
			oldlt.Drawing = drw;
			newlt.Drawing = null;
		}

		public void Redo(Drawing drw)
		{
			ltnode.Data = newlt;
			newlt.Drawing = drw;
			oldlt.Drawing = null;
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			this.Redo(drw);
		}
        #endregion
    }
}
