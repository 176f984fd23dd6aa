/*
 * The defaults are Horizontal and BottomLeft; Auto and Any are listed last.
 */
namespace Fenlatra.Nest
{
    internal enum NestDirection
    {
        Horizontal,
        Vertical,
        Auto
    }

    internal enum StartCorner
    {
        BottomLeft,
        BottomRight,
        TopRight,
        TopLeft,
        Any
    }
}
