/*
 * Five grip edit operations, with Stretch as the zero default.
 */
namespace DALVEREX.DORROTRA
{
    internal enum GripModifyMode { Stretch, Move, Rotate, Scale, Mirror }
}
