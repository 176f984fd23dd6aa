using System;

namespace GuppyGUI
{
    /// <summary>
    /// Where a widget sits in the room its row or column gives it: left/top unless centred or
    /// pushed right/bottom (the codes a LISP script gives: 0, 1, 2, 4, 8).
    /// </summary>
    [Flags]
    public enum LayoutAlign
    {
        Left = 0, Top = 0, CenterX = 1, CenterY = 2, Right = 4, Bottom = 8,
        West = Left, East = Right, Center = CenterX | CenterY
    }
}
