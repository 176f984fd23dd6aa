namespace Cam2d2.Bev5xV2
{
    public static partial class BevAPI
    {
        /// <summary>
        /// Shows a window with the caption and text that stays open while the caller works;
        /// disposing the returned window closes it.
        /// </summary>
        public static GuppyGUI.Window ShowNonModalInfo(string caption, string text = "")
        {
            GuppyGUI.Window w = new GuppyGUI.Window(caption);
            new GuppyGUI.Label(w, text);
            w.Show();
            System.Windows.Forms.Application.DoEvents();
            return w;
        }
    }
}
