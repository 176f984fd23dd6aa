/*
 * Wraps a tab control whose pages are TabPage containers. Each page adds itself through AddPage,
 * which keeps the Pages list and the native tab collection in the same order. Measure sizes the
 * control to fit its largest page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GuppyGUI
{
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
            // Width and height are maxed independently, so the result can be wider than one page
            // and taller than another.
            foreach (TabPage p in Pages)
            {
                System.Drawing.Size s = p.Measure();
                w = Math.Max(w, s.Width);
                h = Math.Max(h, s.Height);
            }
            // Adds 8 pixels on each axis plus the tab strip's height; example: pages of 100x50 and
            // 80x70 with 20-pixel tabs give 108x98.
            System.Drawing.Size own = new System.Drawing.Size(w + 8, h + tabs.ItemSize.Height + 8);
            // A positive size set on the widget overrides the measured one, axis by axis.
            return new System.Drawing.Size(Size.Width > 0 ? Size.Width : own.Width, Size.Height > 0 ? Size.Height : own.Height);
        }
    }
}
