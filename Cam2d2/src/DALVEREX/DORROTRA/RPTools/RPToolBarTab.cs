/*
 * A header tab for one toolbar page in an RPTabControl. It is sized from its caption, painted with
 * the shared tab frame and centred bold text, and shown as active when it is the control's
 * ActiveTab.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DALVEREX.DORROTRA.RPTools
{
    public class RPToolBarTab : UserControl
    {

        /// <summary>
        /// One bold font shared by every toolbar tab.
        /// </summary>
        static System.Drawing.Font font = new System.Drawing.Font("Segoe UI", 7.5f, FontStyle.Bold);
        string caption;
        bool highlight = false;
        public readonly RPTabControl TabControl;


        public RPToolBarTab(RPTabControl tabcontrol, string caption)
        {
           
            DoubleBuffered = true;
            TabControl = tabcontrol;

            this.caption = caption ?? "";
            Height = 24;

            // The width is measured with the font in effect before the bold one is assigned below,
            // with a floor of 75. For example, a 60 pixel caption gives max(75, 80) = 80.
            var size = TextRenderer.MeasureText(caption, this.Font);
            Width = Math.Max(75, size.Width + 20);
            Font = font;
            
        }


        protected override void OnPaint(PaintEventArgs e)
        {

            var yoffset = 0;
            RPDrawUtil.DrawTabFrame(e.Graphics, 0, yoffset, Width, Height - yoffset, highlight, TabControl.ActiveTab == this);
            var measure = e.Graphics.MeasureString(caption, Font);

            var theBrush = Enabled ? Brushes.Black : Brushes.SlateGray;

            if (TabControl.ActiveTab == this)
                theBrush = Brushes.Black;
            else if (highlight)
                theBrush = RPDrawUtil.BrushHighlight;
            else
                theBrush = RPDrawUtil.BrushInactive;

            if (!Enabled) theBrush = RPDrawUtil.BrushInactive;

            // The caption is centred both ways from its measured size.
            e.Graphics.DrawString(caption, Font, theBrush, Width / 2f - measure.Width / 2f, yoffset + Height / 2f - measure.Height / 2f);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            highlight = true;
            Invalidate();
            base.OnMouseEnter(e);
        }



        protected override void OnMouseLeave(EventArgs e)
        {
            highlight = false;

            Invalidate();
            base.OnMouseLeave(e);
        }

    }
}
