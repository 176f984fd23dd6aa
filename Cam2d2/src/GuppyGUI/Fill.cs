using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// Empty room; it takes what is left over in its row or column.
    /// </summary>
    public class Fill : Widget
    {
        public Fill(CompositeWidget parent) : base(parent, new Panel { Width = 0, Height = 0 })
        {
            if (parent != null && parent.Vertical)
                ExpandY = true;
            else
                ExpandX = true;
        }

        internal override System.Drawing.Size Measure()
        {
            return new System.Drawing.Size(Size.Width, Size.Height);
        }

        public int Height { get { return Size.Height; } set { Size = new Size2i(Size.Width, value); } }
    }
}
