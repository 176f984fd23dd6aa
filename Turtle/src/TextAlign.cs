using System;

namespace Turtle
{
    /// <summary>
    /// Where the text's origin point sits on the text: one horizontal and one vertical flag.
    /// Without a vertical flag the origin is at the bottom of the line. The combined names are
    /// the ones the callers use ("Mit" is the middle).
    /// </summary>
    [Flags]
    public enum TextAlign
    {
        Left = 1 << 0,
        Center = 1 << 1,
        Right = 1 << 2,
        Top = 1 << 3,
        Middle = 1 << 4,
        Baseline = 1 << 5,
        Bottom = 1 << 6,
        TopLeft = Top | Left,
        LeftTop = Top | Left,
        TopCenter = Top | Center,
        TopRight = Top | Right,
        MitLeft = Middle | Left,
        MitCenter = Middle | Center,
        MiddleCenter = Middle | Center,
        MitRight = Middle | Right,
        BaseLeft = Baseline | Left,
        BaseCenter = Baseline | Center,
        BaseRight = Baseline | Right,
        BottomLeft = Bottom | Left,
        BottomCenter = Bottom | Center,
        CenterBottom = Bottom | Center,
        CENTER_BOTTOM = Bottom | Center,
    }
}
