/*
 * Wraps a Windows Forms button as a Guppy widget. A click raises the widget's clicked event, then
 * closes the button's window with Response when both are set. Changing Caption or Image asks the
 * parent to lay out again, since the button sizes itself to its contents.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A push button. A button with a Response closes its window with that response when
    /// clicked; the Default button is the one Enter presses.
    /// </summary>
    public class Button : Widget
    {
        System.Windows.Forms.Button button;

        public Button(CompositeWidget parent, string caption) : base(parent, new System.Windows.Forms.Button())
        {
            button = (System.Windows.Forms.Button)NativeObject;
            button.Text = caption;
            button.AutoSize = true;
            // Clicked handlers run before the window closes, so they still see the dialog open.
            button.Click += delegate
            {
                RaiseClicked();
                if (Response != null && Window != null)
                    Window.Close(Response);
            };
        }

        public string Caption { get { return button.Text; } set { button.Text = value; Relayout(); } }
        public object Response;

        public bool Default
        {
            get { Form f = button.FindForm(); return f != null && f.AcceptButton == button; }
            // Only true is applied; setting false leaves the form's accept button as it is.
            set { Form f = Window == null ? null : Window.NativeObject as Form; if (f != null && value) f.AcceptButton = button; }
        }

        Image image;
        public Image Image
        {
            get { return image; }
            set { image = value; button.Image = value == null ? null : value.NativeImage; Relayout(); }
        }

        public bool Flat
        {
            get { return button.FlatStyle == FlatStyle.Flat; }
            set { button.FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard; }
        }

        /// <summary>
        /// Whether the button is held down now.
        /// </summary>
        public bool Pressed
        {
            get { return button.Capture && (Control.MouseButtons & MouseButtons.Left) != 0; }
        }

        /// <summary>
        /// Keeps the current height; a width of 0 returns to the button's own width, as Measure
        /// shows.
        /// </summary>
        public int Width { get { return Size.Width; } set { Size = new Size2i(value, Size.Height); } }
    }
}
