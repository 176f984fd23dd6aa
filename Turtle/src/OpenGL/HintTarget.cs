/*
 * Typed targets for Hint: line or polygon smoothing quality.
 */
namespace Turtle.OpenGL
{
    public enum HintTarget { LineSmoothHint = 0x0C52, PolygonSmoothHint = 0x0C53 }
}
