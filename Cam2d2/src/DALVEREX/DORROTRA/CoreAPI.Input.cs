using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The state of keyboard and mouse, and the parts of the main window that input goes to.
    /// </summary>
    public static partial class CoreAPI
    {
        [DllImport("user32.dll")]
        static extern short GetAsyncKeyState(int vKey);

        /// <summary>The colour (0xRRGGBB) of the rubber-band lines an input draws while it waits.</summary>
        public static int DefaultJigRGB = 0x808080;

        /// <summary>
        /// Whether Escape is held now, for long loops that the user may break off. Where the
        /// system cannot tell (no user32), it is never down.
        /// </summary>
        public static bool IsEscapeDown()
        {
            Application.DoEvents();
            try
            {
                return (GetAsyncKeyState((int)Keys.Escape) & 0x8000) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsControlDown()
        {
            return (Control.ModifierKeys & Keys.Control) != 0;
        }

        public static bool IsShiftDown()
        {
            return (Control.ModifierKeys & Keys.Shift) != 0;
        }

        public static bool IsAltDown()
        {
            return (Control.ModifierKeys & Keys.Alt) != 0;
        }

        public static bool IsLeftMouseDown()
        {
            return (Control.MouseButtons & MouseButtons.Left) != 0;
        }

        public static bool IsMiddleMouseDown()
        {
            return (Control.MouseButtons & MouseButtons.Middle) != 0;
        }

        /// <summary>
        /// Enter and Space accept the default of a prompt (a right click sends Enter).
        /// </summary>
        public static bool IsDefaultKey(KeyEventArgs ke)
        {
            return ke.KeyCode == Keys.Enter || ke.KeyCode == Keys.Space;
        }

        /// <summary>
        /// The world position under the cursor in the drawing view.
        /// </summary>
        public static Point2d CursorWorldPosition
        {
            get { return Program.MainForm.MouseWorldPos; }
        }

        /// <summary>
        /// The input that receives the view's mouse and keyboard events now.
        /// </summary>
        public static EventSink ActiveEventSink
        {
            get { return Program.MainForm.ActiveEventSink; }
        }

        public static void FocusDrawingPanel()
        {
            Program.MainForm.FocusViewport();
        }

        /// <summary>
        /// The panel beside the view that docked windows go in.
        /// </summary>
        public static Panel DockPanel()
        {
            return Program.MainForm.DockPanel;
        }
    }
}
