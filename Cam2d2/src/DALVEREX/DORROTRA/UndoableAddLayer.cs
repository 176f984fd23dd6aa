/*
 * Records a layer node added to the drawing. Undo cuts it from drw.Layers and clears the layer's
 * Drawing link, and Redo pastes the same node back and points the link at drw again.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableAddLayer : IUndoable
	{
		private LinkListNode<Layer> layernode;

		public UndoableAddLayer(LinkListNode<Layer> ln)
		{
			this.layernode = ln;
		}

		public void Undo(Drawing drw)
		{
			drw.Layers.CutNode(layernode);
			layernode.Data.Drawing = null;
		}

		public void Redo(Drawing drw)
		{
			drw.Layers.PasteNode(layernode);
			layernode.Data.Drawing = drw;
		}

		#region IUndoable Members

		public void Do(Drawing drw)
		{
			throw new Exception("Not Implemented");
		}
		#endregion
	}
}
