/*
 * Records a line type node added to the drawing. Undo cuts it from drw.LineTypes and clears its
 * Drawing link, and Redo pastes the same node back and points the link at drw again.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class UndoableAddLineType : IUndoable
	{
		private LinkListNode<LineType> ltnode;

		public UndoableAddLineType(LinkListNode<LineType> ln)
		{
			this.ltnode = ln;
		}

		public void Undo(Drawing drw)
		{
			drw.LineTypes.CutNode(ltnode);
			ltnode.Data.Drawing = null;
		}

		public void Redo(Drawing drw)
		{
			drw.LineTypes.PasteNode(ltnode);
			ltnode.Data.Drawing = drw;
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			throw new Exception("Not Implemented");
		}
        #endregion
    }
}
