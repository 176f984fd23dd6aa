using System;
using System.Collections.Generic;
using System.Drawing;
using DSize = System.Drawing.Size;
using System.Windows.Forms;
using System.Diagnostics;

namespace GuppyGUI
{
    /// <summary>
    /// The program's own window framework, built on Windows Forms: widgets in rows and columns
    /// (CompositeWidget) inside windows, made in code (by the program and by LISP scripts).
    /// </summary>
    public static partial class Guppy
    {
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Pixels between a container's edge and its children, and between two children.
        /// </summary>
        public static int DefaultMargin = 8;
        public static int DefaultGap = 4;

        /// <summary>
        /// Starts the framework; the program calls it once, before any window is made.
        /// </summary>
        public static void Open()
        {
            IsOpen = true;
        }

        /// <summary>
        /// The widget that has the keyboard focus; setting it moves the focus there.
        /// </summary>
        public static Widget Focus
        {
            get { return focus; }
            set
            {
                focus = value;
                if (value != null)
                    value.NativeObject.Focus();
            }
        }
        static Widget focus;

        public static void Message(string title, string message)
        {
            System.Windows.Forms.MessageBox.Show(message, title);
        }
    }
}

namespace GuppyGUI
{
    public delegate void GuppyEventHandler(GuppyEventArgs e);
    public delegate void GuppyKeyEventHandler(GuppyKeyArgs e);

    /// <summary>
    /// An event of a widget; a handler of a validating event sets Block to keep the focus.
    /// </summary>
    public class GuppyEventArgs
    {
        public GuppyEventArgs(object sender)
        {
            Sender = sender;
        }

        public object Sender;
        public bool Block;
    }

    public class GuppyKeyArgs : GuppyEventArgs
    {
        public GuppyKeyArgs(object sender, KeyCode code) : base(sender)
        {
            Key = new GuppyKey(code);
        }

        public GuppyKey Key;
    }

    public struct GuppyKey
    {
        public GuppyKey(KeyCode code)
        {
            KeyCode = code;
        }

        public KeyCode KeyCode;
    }

    /// <summary>
    /// Key codes, with the numbers of the Windows virtual keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32,
        Left = 37, Up = 38, Right = 39, Down = 40, Delete = 46,
        KC_Escape = Escape
    }

    [Flags]
    public enum DecorationFlags
    {
        None = 0, TitleBar = 1, Close = 2, CloseButton = Close, Minimize = 4, Maximize = 8, ResizeDecoration = 16
    }

    /// <summary>
    /// Where a widget sits in the room its row or column gives it: left/top unless centred or
    /// pushed right/bottom (the codes a LISP script gives: 0, 1, 2, 4, 8).
    /// </summary>
    [Flags]
    public enum LayoutAlign
    {
        Left = 0, Top = 0, CenterX = 1, CenterY = 2, Right = 4, Bottom = 8,
        West = Left, East = Right, Center = CenterX | CenterY
    }

    public struct Size2i
    {
        public Size2i(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width;
        public int Height;
    }

    public struct Point2i
    {
        public Point2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;
    }

    public class Margin
    {
        public Margin(int all)
        {
            Left = Top = Right = Bottom = all;
        }

        public int Left, Top, Right, Bottom;
    }

    /// <summary>
    /// A picture shown on a button or toggle.
    /// </summary>
    public class Image
    {
        public System.Drawing.Image NativeImage;

        public static Image FromImage(System.Drawing.Image img)
        {
            if (img == null)
                return null;
            return new Image { NativeImage = img };
        }
    }
}

namespace GuppyGUI
{
    /// <summary>
    /// A widget: a Windows Forms control placed by the row or column (CompositeWidget) it is
    /// made in. Size holds a fixed size (0 = the control's own size); ExpandX/ExpandY let it
    /// take the room left over in its row or column.
    /// </summary>
    public abstract class Widget : IDisposable
    {
        protected Widget(CompositeWidget parent, Control control)
        {
            NativeObject = control;
            Parent = parent;
            Owner = parent;
            control.Enter += delegate { Raise(EvEnter); };
            control.Leave += delegate { Raise(EvLeave); };
            control.Validating += delegate(object s, System.ComponentModel.CancelEventArgs e)
            {
                GuppyEventArgs a = new GuppyEventArgs(this);
                if (EvValidating != null)
                    EvValidating(a);
                e.Cancel = a.Block;
            };
            control.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (EvRawKeyDown != null)
                    EvRawKeyDown(new GuppyKeyArgs(this, (KeyCode)(int)e.KeyCode));
            };
            if (parent != null)
                parent.AddChild(this);
        }

        public Control NativeObject { get; private set; }
        public CompositeWidget Parent { get; private set; }

        /// <summary>
        /// The widget this one belongs to (its container, or the tabs of a tab page).
        /// </summary>
        protected internal Widget Owner;

        public object Tag;

        bool expandx, expandy, uniformwidth, uniformheight, visible = true;
        LayoutAlign? align;
        Size2i size;

        public bool ExpandX { get { return expandx; } set { expandx = value; Relayout(); } }
        public bool ExpandY { get { return expandy; } set { expandy = value; Relayout(); } }
        public bool UniformWidth { get { return uniformwidth; } set { uniformwidth = value; Relayout(); } }
        public bool UniformHeight { get { return uniformheight; } set { uniformheight = value; Relayout(); } }
        public LayoutAlign? Align { get { return align; } set { align = value; Relayout(); } }
        public Size2i Size { get { return size; } set { size = value; Relayout(); } }

        public bool Enabled
        {
            get { return NativeObject.Enabled; }
            set { NativeObject.Enabled = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; NativeObject.Visible = value; Relayout(); }
        }

        string tip;
        static ToolTip tooltip = new ToolTip();

        public string Tip
        {
            get { return tip; }
            set { tip = value; tooltip.SetToolTip(NativeObject, value); }
        }

        /// <summary>
        /// The window the widget is in.
        /// </summary>
        public Window Window
        {
            get
            {
                for (Widget w = this; w != null; w = w.Owner)
                {
                    if (w is Window)
                        return (Window)w;
                }
                return null;
            }
        }

        public event GuppyEventHandler EvEnter;
        public event GuppyEventHandler EvLeave;
        public event GuppyEventHandler EvChanged;
        public event GuppyEventHandler EvClicked;
        public event GuppyEventHandler EvValidating;
        public event GuppyKeyEventHandler EvRawKeyDown;

        void Raise(GuppyEventHandler h)
        {
            if (h != null)
                h(new GuppyEventArgs(this));
        }

        protected void RaiseChanged() { Raise(EvChanged); }
        protected void RaiseClicked() { Raise(EvClicked); }

        protected void Relayout()
        {
            if (Parent != null)
                Parent.NativeObject.PerformLayout();
        }

        /// <summary>
        /// The size the widget asks for: its fixed size where set, else its control's.
        /// </summary>
        internal virtual DSize Measure()
        {
            DSize pref = NativeObject.GetPreferredSize(DSize.Empty);
            return new DSize(size.Width > 0 ? size.Width : pref.Width, size.Height > 0 ? size.Height : pref.Height);
        }

        public virtual void Dispose()
        {
            NativeObject.Dispose();
        }
    }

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

        List<Widget> children = new List<Widget>();
        public Margin Margin = new Margin(0);
        bool vertical, childrenexpandx, childrenexpandy, childrenuniformwidth, childrenuniformheight;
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
            Container.Controls.Add(w.NativeObject);
            NativeObject.PerformLayout();
        }

        /// <summary>
        /// Room taken by the container's own frame (a caption).
        /// </summary>
        protected virtual DSize Chrome { get { return DSize.Empty; } }

        List<List<Widget>> Lines(out List<DSize> sizes)
        {
            List<Widget> kids = children.FindAll(w => w.Visible);
            sizes = new List<DSize>();
            int uw = 0, uh = 0;
            foreach (Widget w in kids)
            {
                DSize s = w.Measure();
                sizes.Add(s);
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
            DSize own = new DSize(inner.Width + Margin.Left + Margin.Right + Chrome.Width, inner.Height + Margin.Top + Margin.Bottom + Chrome.Height);
            Size2i fixedsize = Size;
            return new DSize(fixedsize.Width > 0 ? fixedsize.Width : own.Width, fixedsize.Height > 0 ? fixedsize.Height : own.Height);
        }

        void DoLayout()
        {
            List<DSize> sizes;
            List<List<Widget>> lines = Lines(out sizes);
            if (lines.Count == 0)
                return;
            Rectangle area = Container.DisplayRectangle;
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
                    LayoutAlign a = w.Align ?? childrenalign;
                    if (ExpandsCross(w))
                        c = linecross[li];
                    else if ((a & (vertical ? LayoutAlign.CenterX : LayoutAlign.CenterY)) != 0)
                        cpos += (linecross[li] - c) / 2;
                    else if ((a & (vertical ? LayoutAlign.Right : LayoutAlign.Bottom)) != 0)
                        cpos += linecross[li] - c;
                    w.NativeObject.Bounds = vertical ? new Rectangle(cpos, mainpos, c, m) : new Rectangle(mainpos, cpos, m, c);
                    mainpos += m + gap;
                }
                crosspos += linecross[li] + gap;
            }
        }

        bool ExpandsMain(Widget w)
        {
            return vertical ? (w.ExpandY || childrenexpandy) : (w.ExpandX || childrenexpandx);
        }

        bool ExpandsCross(Widget w)
        {
            return vertical ? (w.ExpandX || childrenexpandx) : (w.ExpandY || childrenexpandy);
        }
    }
}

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

        public int Width { get { return Size.Width; } set { Size = new Size2i(value, Size.Height); } }
    }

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

    /// <summary>
    /// A text that opens its URL when clicked.
    /// </summary>
    public class LinkLabel : Widget
    {
        public LinkLabel(CompositeWidget parent, string caption, string url) : base(parent, new System.Windows.Forms.LinkLabel())
        {
            NativeObject.Text = caption;
            URL = url;
            ((System.Windows.Forms.LinkLabel)NativeObject).AutoSize = true;
            ((System.Windows.Forms.LinkLabel)NativeObject).LinkClicked += delegate
            {
                if (!string.IsNullOrEmpty(URL))
                    Process.Start(URL);
            };
        }

        public string Caption { get { return NativeObject.Text; } set { NativeObject.Text = value; Relayout(); } }
        public string URL;
    }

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
                    e.SuppressKeyPress = true;
                    Control f = box.FindForm();
                    if (f != null)
                        f.SelectNextControl(box, true, true, true, true);
                }
            };
        }

        public string Text { get { return box.Text; } set { box.Text = value; } }
        public bool EnterSimulateTab;

        public void SelectAll()
        {
            box.SelectAll();
        }
    }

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
            set { box.ScrollBars = value ? (box.ScrollBars | ScrollBars.Vertical) : (box.ScrollBars & ~ScrollBars.Vertical); }
        }

        public bool HScroll
        {
            get { return (box.ScrollBars & ScrollBars.Horizontal) != 0; }
            set
            {
                box.ScrollBars = value ? (box.ScrollBars | ScrollBars.Horizontal) : (box.ScrollBars & ~ScrollBars.Horizontal);
                box.WordWrap = !value;
            }
        }

        public int Width { get { return Size.Width; } set { Size = new Size2i(value, Size.Height); } }
        public int Height { get { return Size.Height; } set { Size = new Size2i(Size.Width, value); } }

        public void SetFont(string name, float size)
        {
            box.Font = new Font(name, size);
        }

        public void SelectNone()
        {
            box.Select(0, 0);
        }
    }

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

        Image image;
        public Image Image
        {
            get { return image; }
            set { image = value; box.Image = value == null ? null : value.NativeImage; Relayout(); }
        }

        public Toggle(CompositeWidget parent, string caption) : this(parent, caption, false) { }
    }

    public class RadioButton : Widget
    {
        System.Windows.Forms.RadioButton radio;

        public RadioButton(CompositeWidget parent, string caption) : base(parent, new System.Windows.Forms.RadioButton())
        {
            radio = (System.Windows.Forms.RadioButton)NativeObject;
            radio.Text = caption;
            radio.AutoSize = true;
            radio.CheckedChanged += delegate { RaiseChanged(); };
        }

        public string Caption { get { return radio.Text; } set { radio.Text = value; Relayout(); } }
        public bool Checked { get { return radio.Checked; } set { radio.Checked = value; } }

        public bool Button
        {
            get { return radio.Appearance == Appearance.Button; }
            set { radio.Appearance = value ? Appearance.Button : Appearance.Normal; }
        }
    }

    /// <summary>
    /// A drop-down list of texts.
    /// </summary>
    public class Choice : Widget
    {
        ComboBox combo;

        public Choice(CompositeWidget parent) : base(parent, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 })
        {
            combo = (ComboBox)NativeObject;
            combo.SelectedIndexChanged += delegate { RaiseChanged(); };
        }

        public void Append(string s) { combo.Items.Add(s); }
        public void Clear() { combo.Items.Clear(); }
        public void RemoveIndex(int i) { if (i >= 0 && i < combo.Items.Count) combo.Items.RemoveAt(i); }
        public int Count { get { return combo.Items.Count; } }
        public string this[int i] { get { return combo.Items[i] as string; } }
        public int SelectedIndex { get { return combo.SelectedIndex; } set { combo.SelectedIndex = value; } }
    }

    public class ListBox : Widget
    {
        System.Windows.Forms.ListBox list;

        public ListBox(CompositeWidget parent) : base(parent, new System.Windows.Forms.ListBox { Width = 120, Height = 100 })
        {
            list = (System.Windows.Forms.ListBox)NativeObject;
            list.SelectedIndexChanged += delegate { RaiseChanged(); };
        }

        public void Append(string s) { list.Items.Add(s); }
        public void Clear() { list.Items.Clear(); }
        public void RemoveIndex(int i) { if (i >= 0 && i < list.Items.Count) list.Items.RemoveAt(i); }
        public int SelectedIndex { get { return list.SelectedIndex; } set { list.SelectedIndex = value; } }

        public List<int> SelectedIndices
        {
            get
            {
                List<int> res = new List<int>();
                foreach (int i in list.SelectedIndices)
                    res.Add(i);
                return res;
            }
        }

        public bool MultiSelect
        {
            get { return list.SelectionMode == SelectionMode.MultiExtended; }
            set { list.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }
    }

    /// <summary>
    /// A slider over a range of numbers.
    /// </summary>
    public class Valuator : Widget
    {
        TrackBar bar;
        const int Steps = 1000;
        double min = 0, max = 1;

        public Valuator(CompositeWidget parent, bool vertical) : base(parent, new TrackBar { Minimum = 0, Maximum = Steps, TickStyle = TickStyle.None })
        {
            bar = (TrackBar)NativeObject;
            if (vertical)
                bar.Orientation = Orientation.Vertical;
            bar.ValueChanged += delegate { RaiseChanged(); };
        }

        public double Min { get { return min; } set { double v = Value; min = value; Value = v; } }
        public double Max { get { return max; } set { double v = Value; max = value; Value = v; } }

        public double Value
        {
            get { return min + (max - min) * bar.Value / Steps; }
            set
            {
                double f = max > min ? (value - min) / (max - min) : 0;
                bar.Value = (int)Math.Round(Math.Max(0, Math.Min(1, f)) * Steps);
            }
        }
    }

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

    /// <summary>
    /// A row or column of widgets, framed with a caption when bordered.
    /// </summary>
    public class Frame : CompositeWidget
    {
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
            get { return border ? new System.Drawing.Size(6, NativeObject.Font.Height + 6) : System.Drawing.Size.Empty; }
        }

        public Frame(CompositeWidget parent, string caption) : this(parent, caption, true) { }
    }

    /// <summary>
    /// Pages shown one at a time, chosen by their tabs.
    /// </summary>
    public class Tabs : Widget
    {
        TabControl tabs;

        public Tabs(CompositeWidget parent) : base(parent, new TabControl())
        {
            tabs = (TabControl)NativeObject;
            tabs.SelectedIndexChanged += delegate { RaiseChanged(); };
        }

        internal List<TabPage> Pages = new List<TabPage>();

        public int SelectedIndex { get { return tabs.SelectedIndex; } set { tabs.SelectedIndex = value; } }

        internal void AddPage(TabPage page)
        {
            Pages.Add(page);
            tabs.TabPages.Add((System.Windows.Forms.TabPage)page.NativeObject);
        }

        internal override System.Drawing.Size Measure()
        {
            int w = 0, h = 0;
            foreach (TabPage p in Pages)
            {
                System.Drawing.Size s = p.Measure();
                w = Math.Max(w, s.Width);
                h = Math.Max(h, s.Height);
            }
            System.Drawing.Size own = new System.Drawing.Size(w + 8, h + tabs.ItemSize.Height + 8);
            return new System.Drawing.Size(Size.Width > 0 ? Size.Width : own.Width, Size.Height > 0 ? Size.Height : own.Height);
        }
    }

    public class TabPage : CompositeWidget
    {
        public TabPage(Tabs tabs, string caption) : base(null, new System.Windows.Forms.TabPage(caption))
        {
            Owner = tabs;
            tabs.AddPage(this);
            Vertical = true;
        }
    }
}

namespace GuppyGUI
{
    /// <summary>
    /// The native window behind a Guppy window.
    /// </summary>
    public class DriverWindow
    {
        public DriverWindow(object nativeobject)
        {
            NativeObject = nativeobject;
        }

        public object NativeObject { get; private set; }
    }

    /// <summary>
    /// A top-level window: a column of widgets in a form. ShowModal returns the response it
    /// was closed with (a button's Response, or Close's argument; null when closed otherwise).
    /// With AutoDispose, a modal window is disposed when it closes.
    /// </summary>
    public class Window : CompositeWidget
    {
        Form form;
        object response;

        public Window(string caption) : base(null, new Form())
        {
            form = (Form)NativeObject;
            form.Text = caption;
            form.KeyPreview = true;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            Vertical = true;
            Margin = new Margin(Guppy.DefaultMargin);
            DecorationFlags = DecorationFlags.TitleBar | DecorationFlags.Close;
            form.FormClosed += delegate
            {
                if (EvClosed != null)
                    EvClosed(new GuppyEventArgs(this));
            };
        }

        public bool AutoDispose = true;
        public event GuppyEventHandler EvClosed;

        public string Caption { get { return form.Text; } set { form.Text = value; } }

        /// <summary>Repaints the window now (its caption and contents).</summary>
        public void Refresh() { form.Refresh(); }

        DecorationFlags decoration;
        public DecorationFlags DecorationFlags
        {
            get { return decoration; }
            set
            {
                decoration = value;
                form.ControlBox = (value & (DecorationFlags.Close | DecorationFlags.Minimize | DecorationFlags.Maximize)) != 0;
                form.MinimizeBox = (value & DecorationFlags.Minimize) != 0;
                form.MaximizeBox = (value & DecorationFlags.Maximize) != 0;
                form.FormBorderStyle = (value & DecorationFlags.ResizeDecoration) != 0 ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
            }
        }

        public Point2i Position
        {
            get { return new Point2i(form.Left, form.Top); }
            set
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(value.X, value.Y);
            }
        }

        bool sized;
        public int Width { get { return form.Width; } set { form.Width = value; sized = true; } }
        public int Height { get { return form.Height; } set { form.Height = value; sized = true; } }

        public DriverWindow DriverWindow
        {
            get { return new DriverWindow(form); }
        }

        void Fit()
        {
            if (!sized)
                form.ClientSize = Measure();
            form.PerformLayout();
        }

        public object ShowModal()
        {
            response = null;
            Fit();
            form.ShowDialog();
            object r = response;
            if (AutoDispose)
                form.Dispose();
            return r;
        }

        public void Show()
        {
            Fit();
            form.Show();
        }

        public void Close(object response)
        {
            this.response = response;
            form.Close();
        }

        Dictionary<GuppyEventHandler, EventHandler> showed = new Dictionary<GuppyEventHandler, EventHandler>();

        /// <summary>
        /// Raised when the window is first shown.
        /// </summary>
        public event GuppyEventHandler EvShowed
        {
            add
            {
                EventHandler h = delegate { value(new GuppyEventArgs(this)); };
                showed[value] = h;
                form.Shown += h;
            }
            remove
            {
                EventHandler h;
                if (showed.TryGetValue(value, out h))
                {
                    form.Shown -= h;
                    showed.Remove(value);
                }
            }
        }
    }

    /// <summary>
    /// A row or column of widgets without a frame.
    /// </summary>
    public class TableLayout : Frame
    {
        public TableLayout(CompositeWidget parent) : base(parent, null, false)
        {
        }
    }
}
