using System;

namespace GuppyGUI
{
    public delegate void GuppyEventHandler(GuppyEventArgs e);
    public delegate void GuppyKeyEventHandler(GuppyKeyArgs e);

    /// <summary>
    /// An event of a widget; a handler of a validating event sets Block to keep the focus.
    /// </summary>
    public class GuppyEventArgs
    {
        public GuppyEventArgs(object sender)
        {
            Sender = sender;
        }

        public object Sender;
        public bool Block;
    }

    public class GuppyKeyArgs : GuppyEventArgs
    {
        public GuppyKeyArgs(object sender, KeyCode code) : base(sender)
        {
            Key = new GuppyKey(code);
        }

        public GuppyKey Key;
    }

    public struct GuppyKey
    {
        public GuppyKey(KeyCode code)
        {
            KeyCode = code;
        }

        public KeyCode KeyCode;
    }

    /// <summary>
    /// Key codes, with the numbers of the Windows virtual keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40, Delete = 46
    }

    [Flags]
    public enum DecorationFlags
    {
        None = 0, TitleBar = 1, Close = 2, CloseButton = Close, Minimize = 4, Maximize = 8, ResizeDecoration = 16
    }

    /// <summary>
    /// Where a widget sits in the room its row or column gives it: left/top unless centred or
    /// pushed right/bottom (the codes a LISP script gives: 0, 1, 2, 4, 8).
    /// </summary>
    [Flags]
    public enum LayoutAlign
    {
        Left = 0, Top = 0, CenterX = 1, CenterY = 2, Right = 4, Bottom = 8
    }

    public struct Size2i
    {
        public Size2i(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;
        public int Height;
    }

    public struct Point2i
    {
        public Point2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;
    }

    public class Margin
    {
        public Margin(int all)
        {
            Left = Top = Right = Bottom = all;
        }

        public int Left, Top, Right, Bottom;
    }

    /// <summary>
    /// A picture shown on a button or toggle.
    /// </summary>
    public class Image
    {
        public System.Drawing.Image NativeImage;

        public static Image FromImage(System.Drawing.Image img)
        {
            if (img == null)
                return null;
            return new Image { NativeImage = img };
        }
    }
}
