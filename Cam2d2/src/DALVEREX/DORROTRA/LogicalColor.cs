/*
 * The explicit values 256 to 258 sit just above the byte range 0 to 255.
 */
namespace DALVEREX.DORROTRA
{
    public enum LogicalColor { ByBlock = 257, ByLayer = 256, Undefined = 258 }
}
