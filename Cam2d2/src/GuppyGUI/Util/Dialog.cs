namespace GuppyGUI.Util
{
    /// <summary>
    /// A dialog: Contents for the caller's widgets, and below them a row of buttons given as
    /// pairs of caption and response; ShowModal returns the response of the button pressed.
    /// </summary>
    public class Dialog : Window
    {
        public Dialog(string caption, DecorationFlags decoration, params string[] buttons) : base(caption)
        {
            DecorationFlags = decoration | DecorationFlags.TitleBar;
            Contents = new Frame(this, "", false);
            Contents.Vertical = true;
            Contents.ExpandX = true;
            Contents.ExpandY = true;
            Frame row = new Frame(this, "", false);
            row.ExpandX = true;
            new Fill(row);
            for (int i = 0; i + 1 < buttons.Length; i += 2)
            {
                Button b = new Button(row, buttons[i]);
                b.Response = buttons[i + 1];
                if (i == 0)
                    b.Default = true;
            }
        }

        public Frame Contents { get; private set; }

        public Dialog(string caption, string[] buttons) : this(caption, DecorationFlags.None, buttons)
        {
        }
    }
}
