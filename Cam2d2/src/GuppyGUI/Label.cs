/*
 * Wraps an auto-sized label as a widget. Clicking it raises the widget's click event, and changing
 * the caption asks for a relayout because the label's size follows its text.
 */
namespace GuppyGUI
{
    public class Label : Widget
    {
        public Label(CompositeWidget parent, string caption) : base(parent, new System.Windows.Forms.Label())
        {
            NativeObject.Text = caption;
            ((System.Windows.Forms.Label)NativeObject).AutoSize = true;
            NativeObject.Click += delegate { RaiseClicked(); };
        }

        public string Caption { get { return NativeObject.Text; } set { NativeObject.Text = value; Relayout(); } }
    }
}
