/*
 * Swaps the layer object held by a list node between the one present at construction and the given
 * replacement. Do and Redo install the new layer and Undo the old one, while the node itself stays
 * in drw.Layers.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableReplaceLayer : IUndoable
	{
		private LinkListNode<Layer> layernode;
		private Layer oldlayer;
		private Layer newlayer;

		public UndoableReplaceLayer(LinkListNode<Layer> layernode, Layer newlayer)
		{
			this.oldlayer = layernode.Data;
			this.newlayer = newlayer;
			this.layernode = layernode;
		}

		public void Undo(Drawing drw)
		{
			layernode.Data = oldlayer;
		}

		public void Redo(Drawing drw)
		{
			layernode.Data = newlayer;
		}

		#region IUndoable Members
		public void Do(Drawing drw)
		{
			this.Redo(drw);
		}

		#endregion
	}
}
