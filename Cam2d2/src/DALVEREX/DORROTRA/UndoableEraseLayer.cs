/*
 * Removes a layer node from the drawing and puts it back. Do and Redo cut it from drw.Layers and
 * clear its Drawing link, and Undo pastes it back and sets the link to drw.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableEraseLayer : IUndoable
	{
		private LinkListNode<Layer> layer;

		public UndoableEraseLayer(LinkListNode<Layer> l)
		{
			this.layer = l;
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			drw.Layers.CutNode(this.layer);
			this.layer.Data.Drawing = null;
		}

		public void Undo(Drawing drw)
		{
			drw.Layers.PasteNode(this.layer);
			layer.Data.Drawing = drw;
		}

		public void Redo(Drawing drw)
		{
			this.Do(drw);
		}

		#endregion
	}
}
