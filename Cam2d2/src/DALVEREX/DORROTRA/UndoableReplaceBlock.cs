/*
 * Undo record for swapping the block definition held in a list node. The old definition is
 * captured at construction, and Undo and Redo write the old or new one into the same node, leaving
 * its place in the list unchanged. Do simply applies Redo.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    internal class UndoableReplaceBlock : IUndoable
    {
        private DALVEREX.Genamo.LinkListNode<BlockDefinition> blocknode;
        private BlockDefinition oldblock;
        private BlockDefinition newblock;

        public UndoableReplaceBlock(DALVEREX.Genamo.LinkListNode<BlockDefinition> blocknode, BlockDefinition newblock)
        {
            this.oldblock = blocknode.Data;
            this.newblock = newblock;
            this.blocknode = blocknode;
        }

        public void Undo(Drawing drw)
        {
            blocknode.Data = oldblock;
        }

        public void Redo(Drawing drw)
        {
            blocknode.Data = newblock;
        }

        public void Do(Drawing drw)
        {
            this.Redo(drw);
        }
    }
}
