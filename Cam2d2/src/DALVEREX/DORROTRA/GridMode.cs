/*
 * A grid is drawn either as points or as lines; Points is the default.
 */
namespace DALVEREX.DORROTRA
{
    public enum GridMode { Points, Lines }
}
