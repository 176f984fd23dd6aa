/*
 * Undo record for removing a block definition, the mirror of the add record. Do and Redo cut the
 * node from the drawing's block list and clear its drawing link, while Undo pastes it back and
 * relinks it.
 */
namespace DALVEREX.DORROTRA
{
    public class UndoableEraseBlock : IUndoable
    {
        private DALVEREX.Genamo.LinkListNode<BlockDefinition> blockdef;

        public UndoableEraseBlock(DALVEREX.Genamo.LinkListNode<BlockDefinition> b)
        {
            blockdef = b;
        }

        public void Do(Drawing drw)
        {
            drw.Blocks.CutNode(blockdef);
            blockdef.Data.Drawing = null;
        }

        public void Undo(Drawing drw)
        {
            drw.Blocks.PasteNode(blockdef);
            blockdef.Data.Drawing = drw;
        }

        public void Redo(Drawing drw)
        {
            Do(drw);
        }
    }
}
