/*
 * Wraps a multi-line text box that takes Enter as a newline, exposing its text, scroll bars, size,
 * font and selection; every edit raises the widget's change event.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GuppyGUI
{
    public class Memo : Widget
    {
        TextBox box;

        public Memo(CompositeWidget parent) : base(parent, new TextBox { Multiline = true, AcceptsReturn = true, Width = 200, Height = 80 })
        {
            box = (TextBox)NativeObject;
            box.TextChanged += delegate { RaiseChanged(); };
        }

        public string Value { get { return box.Text; } set { box.Text = value; } }

        public bool VScroll
        {
            get { return (box.ScrollBars & ScrollBars.Vertical) != 0; }
            // Each setter adds or clears only its own scroll bar bit, so turning on vertical keeps
            // an existing horizontal bar (Horizontal becomes Both).
            set { box.ScrollBars = value ? (box.ScrollBars | ScrollBars.Vertical) : (box.ScrollBars & ~ScrollBars.Vertical); }
        }

        public bool HScroll
        {
            get { return (box.ScrollBars & ScrollBars.Horizontal) != 0; }
            set
            {
                box.ScrollBars = value ? (box.ScrollBars | ScrollBars.Horizontal) : (box.ScrollBars & ~ScrollBars.Horizontal);
                // Word wrap is turned off with the horizontal bar, since wrapped lines never grow
                // wide enough to scroll, and back on when the bar is removed.
                box.WordWrap = !value;
            }
        }

        /// <summary>
        /// Width and Height go through the widget's Size, replacing one dimension and keeping the
        /// other.
        /// </summary>
        public int Width { get { return Size.Width; } set { Size = new Size2i(value, Size.Height); } }
        public int Height { get { return Size.Height; } set { Size = new Size2i(Size.Width, value); } }

        public void SetFont(string name, float size)
        {
            box.Font = new Font(name, size);
        }

        public void SelectNone()
        {
            // Puts the caret at the start with nothing selected.
            box.Select(0, 0);
        }
    }
}
