/*
 * Wraps a WinForms form as the top-level vertical container. The decoration flags map onto the
 * form's control box, its buttons and its border style. Before showing, Fit sizes the client area
 * to the measured content unless Width or Height was set. ShowModal clears the stored response,
 * runs the dialog, returns whatever Close stored, and disposes the form when AutoDispose is on.
 * EvShowed handlers are wrapped and remembered so they can also be removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GuppyGUI
{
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
            // KeyPreview lets the form see key events before the focused child control.
            form.KeyPreview = true;
            // The window is centred on its parent until Position is set, which switches it to
            // manual placement.
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            Vertical = true;
            Margin = new Margin(Guppy.DefaultMargin);
            DecorationFlags = DecorationFlags.TitleBar | DecorationFlags.Close;
            // Fires for every way the form closes, including the title-bar close box, and carries
            // no response.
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
                // The TitleBar bit does not change the form here; example: TitleBar|Minimize gives
                // a control box with only minimize and a fixed dialog border.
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

        /// <summary>
        /// Once Width or Height is set, Fit no longer replaces the size with the measured one.
        /// </summary>
        bool sized;
        public int Width { get { return form.Width; } set { form.Width = value; sized = true; } }
        public int Height { get { return form.Height; } set { form.Height = value; sized = true; } }

        /// <summary>
        /// Each read creates a new DriverWindow over the same form.
        /// </summary>
        public DriverWindow DriverWindow
        {
            get { return new DriverWindow(form); }
        }

        void Fit()
        {
            if (!sized)
                form.ClientSize = Measure();
            // Layout is forced in both cases so the children are placed before the form appears.
            form.PerformLayout();
        }

        public object ShowModal()
        {
            // Clearing first means a close by any route other than Close returns null, not an
            // earlier response.
            response = null;
            Fit();
            form.ShowDialog();
            object r = response;
            // The response is copied out before disposal; a disposed form cannot be shown again.
            if (AutoDispose)
                form.Dispose();
            return r;
        }

        public void Show()
        {
            Fit();
            // Show is modeless and never disposes the form.
            form.Show();
        }

        public void Close(object response)
        {
            // The response must be stored before closing, because ShowModal reads it as soon as
            // ShowDialog returns.
            this.response = response;
            form.Close();
        }

        /// <summary>
        /// Maps each handler to its wrapper, so remove can detach the exact delegate that was added
        /// to Shown.
        /// </summary>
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
                // Removing a handler that was never added does nothing.
                if (showed.TryGetValue(value, out h))
                {
                    form.Shown -= h;
                    showed.Remove(value);
                }
            }
        }
    }
}
