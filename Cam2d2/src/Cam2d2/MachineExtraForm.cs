/*
 * Shows a block of text in a resizable dialog with a monospaced memo and OK and Cancel buttons,
 * and returns the memo's current contents through Text. The constructor converts line endings and
 * tabs, loads the text, and binds Escape to close the window with "Cancel". Once the window is
 * shown, the memo's selection is cleared.
 */
using GuppyGUI;
using DALVEREX.DORROTRA;


namespace Cam2d2
{
    public class MachineExtraForm : GuppyGUI.Window
    {
        private GuppyGUI.Memo memo;

        public MachineExtraForm(string txt, string caption = "Extra") : base(caption)
        {
            // Turns every \n into \r\n, so "a\nb" becomes "a\r\nb" before it reaches the memo.
            txt = txt.Replace("\n", "\r\n");
            // Each tab becomes exactly two spaces, so indentation stays fixed-width in the Courier
            // New font set below.
            txt = txt.Replace("\t", "  ");

            DecorationFlags = GuppyGUI.DecorationFlags.ResizeDecoration | GuppyGUI.DecorationFlags.TitleBar;

            Margin = new GuppyGUI.Margin(GuppyGUI.Guppy.DefaultMargin);

            memo = new GuppyGUI.Memo(this) {Width = 500, Height = 150};
            memo.ExpandX = true;
            memo.ExpandY = true;

            // A horizontal row with an expanding Fill on each side, which centers the two buttons
            // between the fills.
            TableLayout layout = new GuppyGUI.TableLayout(this);
            layout.Vertical = false;
            layout.ExpandY = false;
            new Fill(layout).ExpandX = true;

            GuppyGUI.Button closeButton = new GuppyGUI.Button(layout, LTF.OK) { Width = 75 };
            closeButton.UniformWidth = true;
            // These Response strings are the values the window closes with. The Escape handler
            // below passes the same "Cancel" string.
            closeButton.Response = "OK";
            closeButton.Default = true;
            GuppyGUI.Button cancelButton = new GuppyGUI.Button(layout, LTF.Cancel) { Width = 75 };
            cancelButton.UniformWidth = true;
            cancelButton.Response = "Cancel";
            new Fill(layout).ExpandX = true;

            memo.SetFont("Courier New", 10);

            // Escape closes the window with the same "Cancel" response as the Cancel button.
            EvRawKeyDown += delegate (GuppyGUI.GuppyKeyArgs e)
            {
                if(e.Key.KeyCode == GuppyGUI.KeyCode.Escape)
                    Close("Cancel");
            };
            memo.Value = txt;
            EvShowed += MachineExtraForm_EvShowed;
        }

        /// <summary>
        /// Runs after the window is shown, so the loaded text does not appear selected.
        /// </summary>
        private void MachineExtraForm_EvShowed(GuppyGUI.GuppyEventArgs e)
        {
            memo.SelectNone();
        }

        private void memo_EvKeyDown(GuppyGUI.GuppyKeyArgs e)
        {
            if(e.Key.KeyCode == GuppyGUI.KeyCode.Escape)
                Close("Cancel");
        }

        /// <summary>
        /// Reads the memo's current value, so any edits made in the dialog are included, along with
        /// the CRLF and tab conversions from the constructor.
        /// </summary>
        public string Text => memo.Value;
    }
}
