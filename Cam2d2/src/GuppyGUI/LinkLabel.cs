/*
 * Wraps an auto-sized link label as a widget; clicking the link hands the public URL field to
 * Process.Start, and caption changes trigger a relayout.
 */
using System.Diagnostics;

namespace GuppyGUI
{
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
                // The field is read at click time, so a URL changed after construction is used; a
                // null or empty URL makes the click do nothing.
                if (!string.IsNullOrEmpty(URL))
                    Process.Start(URL);
            };
        }

        public string Caption { get { return NativeObject.Text; } set { NativeObject.Text = value; Relayout(); } }
        public string URL;
    }
}
