/*
 * Wraps a single-line TextBox as a widget, forwarding every text change to the widget's change
 * event. When EnterSimulateTab is set, Enter moves focus to the next control on the form instead
 * of reaching the box.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// One line of text; with EnterSimulateTab, Enter moves on to the next widget.
    /// </summary>
    public class Edit : Widget
    {
        TextBox box;

        public Edit(CompositeWidget parent) : base(parent, new TextBox())
        {
            box = (TextBox)NativeObject;
            box.Width = 120;
            box.TextChanged += delegate { RaiseChanged(); };
            box.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (EnterSimulateTab && e.KeyCode == Keys.Enter)
                {
                    // Suppressing the key press keeps the Enter from reaching the text box as
                    // input; with no form there is nowhere to move, so the key is simply
                    // swallowed.
                    e.SuppressKeyPress = true;
                    Control f = box.FindForm();
                    // Moves forward to the next tab stop, including nested controls, and wraps to
                    // the first after the last.
                    if (f != null)
                        f.SelectNextControl(box, true, true, true, true);
                }
            };
        }

        public string Text { get { return box.Text; } set { box.Text = value; } }
        /// <summary>
        /// Read on each key press, so it can be switched on or off at any time after construction.
        /// </summary>
        public bool EnterSimulateTab;

        public void SelectAll()
        {
            box.SelectAll();
        }
    }
}
