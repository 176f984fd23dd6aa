/*
 * Wraps an auto-sized check box, optionally drawn as a push button that stays down, with text,
 * checked state and an optional image; changing the text or the image asks for a relayout.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A check box, or a button that stays down (asbutton).
    /// </summary>
    public class Toggle : Widget
    {
        CheckBox box;

        public Toggle(CompositeWidget parent, string caption, bool asbutton) : base(parent, new CheckBox())
        {
            box = (CheckBox)NativeObject;
            box.Text = caption;
            box.AutoSize = true;
            if (asbutton)
                box.Appearance = Appearance.Button;
            box.CheckedChanged += delegate { RaiseChanged(); };
        }

        public string Caption { get { return box.Text; } set { box.Text = value; Relayout(); } }
        public bool Checked { get { return box.Checked; } set { box.Checked = value; } }

        /// <summary>
        /// Keeps the wrapper image so the getter returns what was set; the check box holds only its
        /// native image, and null clears both.
        /// </summary>
        Image image;
        public Image Image
        {
            get { return image; }
            set { image = value; box.Image = value == null ? null : value.NativeImage; Relayout(); }
        }

        /// <summary>
        /// Defaults to the ordinary check-box look.
        /// </summary>
        public Toggle(CompositeWidget parent, string caption) : this(parent, caption, false) { }
    }
}
