/*
 * An undoable action: Do applies it, Undo reverts it, Redo reapplies it, each on the given
 * drawing.
 */
using DALVEREX;

namespace DALVEREX.DORROTRA
{
    public interface IUndoable
    {
        void Undo(Drawing drw);
        void Redo(Drawing drw);
        void Do(Drawing drw);        
    }
}
