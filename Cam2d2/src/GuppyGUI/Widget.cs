using System;
using DSize = System.Drawing.Size;
using System.Windows.Forms;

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
}
