/*
 * Bit flags choosing window decorations; CloseButton is the same bit as Close.
 */
using System;

namespace GuppyGUI
{
    [Flags]
    public enum DecorationFlags
    {
        None = 0, TitleBar = 1, Close = 2, CloseButton = Close, Minimize = 4, Maximize = 8, ResizeDecoration = 16
    }
}
