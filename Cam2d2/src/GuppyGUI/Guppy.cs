namespace GuppyGUI
{
    /// <summary>
    /// The program's own window framework, built on Windows Forms: widgets in rows and columns
    /// (CompositeWidget) inside windows, made in code (by the program and by LISP scripts).
    /// </summary>
    public static partial class Guppy
    {
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Pixels between a container's edge and its children, and between two children.
        /// </summary>
        public static int DefaultMargin = 8;
        public static int DefaultGap = 4;

        /// <summary>
        /// Starts the framework; the program calls it once, before any window is made.
        /// </summary>
        public static void Open()
        {
            IsOpen = true;
        }

        /// <summary>
        /// The widget that has the keyboard focus; setting it moves the focus there.
        /// </summary>
        public static Widget Focus
        {
            get { return focus; }
            set
            {
                focus = value;
                if (value != null)
                    value.NativeObject.Focus();
            }
        }
        static Widget focus;

        public static void Message(string title, string message)
        {
            System.Windows.Forms.MessageBox.Show(message, title);
        }
    }
}
