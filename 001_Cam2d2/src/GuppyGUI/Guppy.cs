namespace GuppyGUI
{
    /// <summary>
    /// The program's own window framework, built on Windows Forms.
    /// </summary>
    public static partial class Guppy
    {
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Starts the framework; the program calls it once, before any window is made.
        /// </summary>
        public static void Open()
        {
            IsOpen = true;
        }
    }
}
