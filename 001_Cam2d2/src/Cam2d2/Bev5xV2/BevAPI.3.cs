namespace Cam2d2.Bev5xV2
{
    public static partial class BevAPI
    {
        /// <summary>
        /// Shows a message window that stays open while the caller works; disposing the returned
        /// window closes it.
        /// </summary>
        public static GuppyGUI.Window ShowNonModalInfo(string caption, string text = "")
        {
            return new GuppyGUI.Window(caption, text);
        }
    }
}
