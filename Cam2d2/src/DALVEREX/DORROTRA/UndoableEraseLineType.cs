/*
 * Removes a line type node from the drawing and puts it back. Do and Redo cut it from
 * drw.LineTypes and clear its Drawing link, and Undo pastes it back and sets the link to drw.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class UndoableEraseLineType : IUndoable
	{
		private LinkListNode<LineType> linetype;

		public UndoableEraseLineType(LinkListNode<LineType> lt)
		{
			this.linetype = lt;
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			drw.LineTypes.CutNode(this.linetype);
			this.linetype.Data.Drawing = null;
		}

		public void Undo(Drawing drw)
		{
			drw.LineTypes.PasteNode(this.linetype);
			this.linetype.Data.Drawing = drw;
		}

		public void Redo(Drawing drw)
		{
			this.Do(drw);
		}

		#endregion
	}
}
