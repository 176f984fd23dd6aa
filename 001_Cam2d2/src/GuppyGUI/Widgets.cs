using System;
using System.Collections.Generic;
using System.Diagnostics;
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
