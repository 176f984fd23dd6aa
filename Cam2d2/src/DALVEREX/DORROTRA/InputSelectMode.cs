/*
 * Selection shapes: box, window or crossing polygon, fence and freeform.
 */
namespace DALVEREX.DORROTRA
{
    public enum InputSelectMode { Box, WindowPoly, CrossingPoly, Fence, Freeform}
}
