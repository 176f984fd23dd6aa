/*
 * Line types, with Undefined first so that zero means unset.
 */
namespace DALVEREX.DORROTRA
{
    public enum LineTypeID {Undefined, ByBlock, ByLayer, Continuous, Dashed, DashDot, DashDotDot, Dotted, Hidden }
}
