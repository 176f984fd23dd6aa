/*
 * Undo record for adding a block definition. Undo cuts its node out of the drawing's block list
 * and clears the block's drawing link; Redo pastes the node back and relinks it.
 */
namespace DALVEREX.DORROTRA
{
    internal class UndoableAddBlock : IUndoable
    {
        private DALVEREX.Genamo.LinkListNode<BlockDefinition> blocknode;

        public UndoableAddBlock(DALVEREX.Genamo.LinkListNode<BlockDefinition> bn)
        {
            blocknode = bn;
        }

        public void Undo(Drawing drw)
        {
            drw.Blocks.CutNode(blocknode);
            blocknode.Data.Drawing = null;
        }

        public void Redo(Drawing drw)
        {
            drw.Blocks.PasteNode(blocknode);
            blocknode.Data.Drawing = drw;
        }

        public void Do(Drawing drw)
        {
            // Do is not supported; the step is replayed through Redo.
            throw new System.Exception("Use Redo(drw)");
        }
    }
}
