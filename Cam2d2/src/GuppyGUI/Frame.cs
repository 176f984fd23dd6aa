/*
 * Wraps either a captioned GroupBox or a plain Panel as a container widget. Only the bordered kind
 * gets the default margin and a non-zero Chrome size, which reserves room for the box's edges and
 * its caption row.
 */
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A row or column of widgets, framed with a caption when bordered.
    /// </summary>
    public class Frame : CompositeWidget
    {
        /// <summary>
        /// A bordered frame is a GroupBox showing the caption; an unbordered one is a Panel, which
        /// does not draw the caption text.
        /// </summary>
        public Frame(CompositeWidget parent, string caption, bool border)
            : base(parent, border ? (Control)new GroupBox { Text = caption } : new Panel())
        {
            this.border = border;
            if (border)
                Margin = new Margin(Guppy.DefaultMargin);
        }

        bool border;

        public string Caption { get { return NativeObject.Text; } set { NativeObject.Text = value; } }

        protected override System.Drawing.Size Chrome
        {
            // Example: with a 13-pixel font, bordered chrome is 6 by 19; an unbordered frame has
            // none.
            get { return border ? new System.Drawing.Size(6, NativeObject.Font.Height + 6) : System.Drawing.Size.Empty; }
        }

        /// <summary>
        /// Defaults to a bordered frame.
        /// </summary>
        public Frame(CompositeWidget parent, string caption) : this(parent, caption, true) { }
    }
}
