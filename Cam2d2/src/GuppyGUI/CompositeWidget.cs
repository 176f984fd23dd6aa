/*
 * Lays out its visible children in lines along a main axis, horizontal by default or vertical, and
 * starts a new line after WrapCount children. Measure reports the size those lines need, and a
 * parent uses it for its own layout. DoLayout sets each child's bounds whenever the native control
 * raises Layout. Every property setter and AddChild call PerformLayout, so a change shows at once,
 * and each pass works out the lines and sizes again from the children's own Measure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DSize = System.Drawing.Size;
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A row or column of widgets (Vertical), with a margin around and a gap between them;
    /// WrapCount starts a new row or column after that many children.
    /// </summary>
    public class CompositeWidget : Widget
    {
        public CompositeWidget(CompositeWidget parent, Control control) : base(parent, control)
        {
            control.Layout += delegate { DoLayout(); };
        }

        /// <summary>
        /// All children in the order they were added, hidden ones included; layout skips the
        /// hidden.
        /// </summary>
        List<Widget> children = new List<Widget>();
        public Margin Margin = new Margin(0);
        bool vertical, childrenexpandx, childrenexpandy, childrenuniformwidth, childrenuniformheight;
        /// <summary>
        /// A wrapcount of 0 or less means no wrapping: all children stay in one line.
        /// </summary>
        int wrapcount, gap = Guppy.DefaultGap;
        LayoutAlign childrenalign;

        public bool Vertical { get { return vertical; } set { vertical = value; NativeObject.PerformLayout(); } }
        public bool ChildrenExpandX { get { return childrenexpandx; } set { childrenexpandx = value; NativeObject.PerformLayout(); } }
        public bool ChildrenExpandY { get { return childrenexpandy; } set { childrenexpandy = value; NativeObject.PerformLayout(); } }
        public bool ChildrenUniformWidth { get { return childrenuniformwidth; } set { childrenuniformwidth = value; NativeObject.PerformLayout(); } }
        public bool ChildrenUniformHeight { get { return childrenuniformheight; } set { childrenuniformheight = value; NativeObject.PerformLayout(); } }
        public int WrapCount { get { return wrapcount; } set { wrapcount = value; NativeObject.PerformLayout(); } }
        public LayoutAlign ChildrenAlign { get { return childrenalign; } set { childrenalign = value; NativeObject.PerformLayout(); } }
        public int Gap { get { return gap; } set { gap = value; NativeObject.PerformLayout(); } }

        /// <summary>
        /// The control the children go in.
        /// </summary>
        protected virtual Control Container { get { return NativeObject; } }

        internal void AddChild(Widget w)
        {
            children.Add(w);
            // The native control goes into Container, which a subclass may make differ from
            // NativeObject, while layout always runs on NativeObject.
            Container.Controls.Add(w.NativeObject);
            NativeObject.PerformLayout();
        }

        /// <summary>
        /// Room taken by the container's own frame (a caption).
        /// </summary>
        protected virtual DSize Chrome { get { return DSize.Empty; } }

        List<List<Widget>> Lines(out List<DSize> sizes)
        {
            // Hidden children take neither room nor a gap.
            List<Widget> kids = children.FindAll(w => w.Visible);
            sizes = new List<DSize>();
            int uw = 0, uh = 0;
            foreach (Widget w in kids)
            {
                DSize s = w.Measure();
                sizes.Add(s);
                // The uniform size is the largest among the children that take part, by the
                // container's flag or their own; example: widths 40, 60 and 50 with uniform width
                // all become 60.
                if (childrenuniformwidth || w.UniformWidth) uw = Math.Max(uw, s.Width);
                if (childrenuniformheight || w.UniformHeight) uh = Math.Max(uh, s.Height);
            }
            for (int i = 0; i < kids.Count; i++)
            {
                DSize s = sizes[i];
                if (childrenuniformwidth || kids[i].UniformWidth) s.Width = uw;
                if (childrenuniformheight || kids[i].UniformHeight) s.Height = uh;
                sizes[i] = s;
            }
            List<List<Widget>> lines = new List<List<Widget>>();
            for (int i = 0; i < kids.Count; i++)
            {
                // Example: five children with WrapCount 2 give lines of 2, 2 and 1.
                if (lines.Count == 0 || (wrapcount > 0 && lines[lines.Count - 1].Count >= wrapcount))
                    lines.Add(new List<Widget>());
                lines[lines.Count - 1].Add(kids[i]);
            }
            return lines;
        }

        static int MainOf(DSize s, bool vert) { return vert ? s.Height : s.Width; }
        static int CrossOf(DSize s, bool vert) { return vert ? s.Width : s.Height; }

        internal override DSize Measure()
        {
            List<DSize> sizes;
            List<List<Widget>> lines = Lines(out sizes);
            int k = 0, main = 0, cross = 0;
            foreach (List<Widget> line in lines)
            {
                int lm = 0, lc = 0;
                foreach (Widget w in line)
                {
                    lm += MainOf(sizes[k], vertical);
                    lc = Math.Max(lc, CrossOf(sizes[k], vertical));
                    k++;
                }
                lm += gap * Math.Max(line.Count - 1, 0);
                main = Math.Max(main, lm);
                cross += lc;
            }
            cross += gap * Math.Max(lines.Count - 1, 0);
            DSize inner = vertical ? new DSize(cross, main) : new DSize(main, cross);
            // The margin and the frame's chrome are added around the content.
            DSize own = new DSize(inner.Width + Margin.Left + Margin.Right + Chrome.Width, inner.Height + Margin.Top + Margin.Bottom + Chrome.Height);
            Size2i fixedsize = Size;
            // A fixed Size on either axis wins over the measured one; zero or less on an axis
            // means it is measured.
            return new DSize(fixedsize.Width > 0 ? fixedsize.Width : own.Width, fixedsize.Height > 0 ? fixedsize.Height : own.Height);
        }

        void DoLayout()
        {
            List<DSize> sizes;
            List<List<Widget>> lines = Lines(out sizes);
            // With no visible children, nothing is moved.
            if (lines.Count == 0)
                return;
            Rectangle area = Container.DisplayRectangle;
            // The margin comes off the display area, which never goes below zero.
            area = new Rectangle(area.X + Margin.Left, area.Y + Margin.Top,
                Math.Max(area.Width - Margin.Left - Margin.Right, 0), Math.Max(area.Height - Margin.Top - Margin.Bottom, 0));
            int availmain = vertical ? area.Height : area.Width;
            int availcross = vertical ? area.Width : area.Height;
            // Each line gets its cross size; with one line it gets all the room.
            List<int> linecross = new List<int>();
            int k = 0;
            foreach (List<Widget> line in lines)
            {
                int lc = 0;
                foreach (Widget w in line)
                    lc = Math.Max(lc, CrossOf(sizes[k++], vertical));
                linecross.Add(lc);
            }
            if (lines.Count == 1)
                linecross[0] = availcross;
            k = 0;
            int crosspos = vertical ? area.X : area.Y;
            for (int li = 0; li < lines.Count; li++)
            {
                List<Widget> line = lines[li];
                int total = gap * Math.Max(line.Count - 1, 0), expanders = 0;
                for (int i = 0; i < line.Count; i++)
                {
                    total += MainOf(sizes[k + i], vertical);
                    if (ExpandsMain(line[i])) expanders++;
                }
                // Room left on the line is shared evenly among its expanding children; an
                // overflowing line gets nothing added or taken. Example: 300 available with 40 and
                // 60 and gap 5 leaves 195, so a single expander of 40 becomes 235; with two
                // expanders each gets 97 and one pixel stays unused.
                int extra = Math.Max(availmain - total, 0);
                int mainpos = vertical ? area.Y : area.X;
                foreach (Widget w in line)
                {
                    DSize s = sizes[k++];
                    int m = MainOf(s, vertical);
                    if (ExpandsMain(w) && expanders > 0)
                        m += extra / expanders;
                    int c = CrossOf(s, vertical);
                    int cpos = crosspos;
                    // A child's own alignment, when set, overrides the container's.
                    LayoutAlign a = w.Align ?? childrenalign;
                    // Expanding across fills the line's cross size; otherwise centring or the far
                    // edge moves the child, and any other alignment leaves it at the line's start.
                    if (ExpandsCross(w))
                        c = linecross[li];
                    else if ((a & (vertical ? LayoutAlign.CenterX : LayoutAlign.CenterY)) != 0)
                        cpos += (linecross[li] - c) / 2;
                    else if ((a & (vertical ? LayoutAlign.Right : LayoutAlign.Bottom)) != 0)
                        cpos += linecross[li] - c;
                    // The main and cross values are swapped back to x and y by orientation.
                    w.NativeObject.Bounds = vertical ? new Rectangle(cpos, mainpos, c, m) : new Rectangle(mainpos, cpos, m, c);
                    mainpos += m + gap;
                }
                // The next line starts after this line's cross size and one gap.
                crosspos += linecross[li] + gap;
            }
        }

        bool ExpandsMain(Widget w)
        {
            // Along the main axis, expansion means ExpandY in a column and ExpandX in a row, set
            // on the widget or by the container's flag.
            return vertical ? (w.ExpandY || childrenexpandy) : (w.ExpandX || childrenexpandx);
        }

        bool ExpandsCross(Widget w)
        {
            return vertical ? (w.ExpandX || childrenexpandx) : (w.ExpandY || childrenexpandy);
        }
    }
}
