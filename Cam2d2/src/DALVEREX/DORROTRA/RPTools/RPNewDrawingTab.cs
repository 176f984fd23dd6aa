/*
 * A 24 by 24 tab that shows a plus sign for creating a drawing. It uses the frame of a
 * never-active tab, lights up while hovered and takes its tooltip from LTF.DrawingNew through the
 * tab control's TipProvider.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DALVEREX.DORROTRA.RPTools
{
    public class RPNewDrawingTab : UserControl
    {
        public readonly RPTabControl TabControl;
        public bool crossclicked = false;

        bool highlight = false;

        public RPNewDrawingTab(RPTabControl tabcontrol)
        {
            DoubleBuffered = true;
            TabControl = tabcontrol;
            Height = 24;
            Width = 24;
            Top = 0;

            TabControl.TipProvider.SetToolTip(this, LTF.DrawingNew);
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            var yoffset = 0;
            // Passed as never active, so only the hover state changes the fill.
            RPDrawUtil.DrawTabFrame(e.Graphics, 0, yoffset, Width, Height - yoffset, highlight, false);

            var rect = new System.Drawing.Rectangle(
               e.ClipRectangle.Location.X + 3,
               e.ClipRectangle.Location.Y + 3,
               e.ClipRectangle.Size.Width - 6,
               e.ClipRectangle.Size.Height - 6
               );

            using (Pen sp = new Pen(Color.FromArgb(57, 57, 57), 2f))
            {

                // The plus coordinates come from the clip rectangle. For a full repaint of
                // (0,0,24,24), the vertical bar runs at x=13 from y 6 to 18 and the horizontal bar
                // at y=12 from x 6 to 19.
                int fin = e.ClipRectangle.Location.X,
                y = e.ClipRectangle.Location.Y,
                fin_x = fin + e.ClipRectangle.Width,
                fin_y = y + e.ClipRectangle.Height;

                int fin1 =
                    (e.ClipRectangle.Location.X + e.ClipRectangle.Width) / 2;

                int fin2 =
                    (e.ClipRectangle.Location.Y + e.ClipRectangle.Height) / 2;

                fin += 6;
                fin_x -= 5;

                y += 6;
                fin_y -= 6;

                // DrawTabFrame leaves anti-aliasing on; switching to HighSpeed draws the 2 pixel
                // bars without smoothing.
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                e.Graphics.DrawLine(sp, fin1 + 1, y, fin1 + 1, fin_y);
                e.Graphics.DrawLine(sp, fin, fin2, fin_x, fin2);
            }
            
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            highlight = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            Invalidate();
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {

            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // highlight only drives the frame fill, so leaving clears it and repaints.
            highlight = false;

            Invalidate();
            base.OnMouseLeave(e);
        }
    }
}
