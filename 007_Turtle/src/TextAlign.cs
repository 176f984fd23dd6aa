using System;

namespace Turtle
{
    /// <summary>
    /// Where the text's origin point sits on the text: one horizontal and one vertical flag.
    /// Without a vertical flag the origin is at the bottom of the line.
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
        TopCenter = Top | Center,
        TopRight = Top | Right,
        MiddleLeft = Middle | Left,
        MiddleCenter = Middle | Center,
        MiddleRight = Middle | Right,
        BaseLeft = Baseline | Left,
        BaseCenter = Baseline | Center,
        BaseRight = Baseline | Right,
        BottomLeft = Bottom | Left,
        BottomCenter = Bottom | Center,
        BottomRight = Bottom | Right,
    }
}
