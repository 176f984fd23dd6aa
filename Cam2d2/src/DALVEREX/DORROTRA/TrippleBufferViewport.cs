/*
 * Shows a 2D world in a Windows Forms control through one world-to-pixel matrix, painting with a
 * GFX display painter. The mouse wheel zooms about the cursor, and a middle drag pans (or a right
 * drag when the RightMenuPan option is set). A left click raises SelectPoint, and other moves
 * raise Tracking. Every view change goes through FlagRedraw, which records how much must be
 * repainted; Target_Paint then draws the world and/or the overlay and resets the flag to None.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using Turtle;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public class TrippleBufferViewport : UserControl
    {
        /// <summary>
        /// Pending repaint level. FlagRedraw only raises it (None to Overlay or All, Overlay to
        /// All), and only Target_Paint lowers it back to None.
        /// </summary>
        public enum RedrawFlags
        {
            None,
            Overlay,        // if we just need to update the overlay from the buffer
            All
        }
        /// <summary>
        /// Copy of the surface taken right after the RedrawWorld pass of a full repaint; an Overlay
        /// repaint draws it back instead of raising RedrawWorld again.
        /// </summary>
        Turtle.Picture backbuffer;

        /// <summary>
        /// The pixel side of this matrix has y growing upward from the bottom row, so PixelToWCS
        /// and WCSToPixel flip y with Height - y - 1.
        /// </summary>
        Matrix2d trans;       // WCS * trans = Pixel
        RedrawFlags redrawFlags;
        /// <summary>
        /// Updated on every mouse move; it is the start of the next pan delta and the cursor handed
        /// to redraw handlers.
        /// </summary>
        int mouseX, mouseY;          // last recorded mouse position

        ViewportOptions options;
        int cnt;

        public event PointEventHandler SelectPoint;
        public event PointEventHandler Tracking;
        public event RedrawEventHandler RedrawWorld;    // raised on full redraw
        public event RedrawEventHandler RedrawOverlay;  // raised on partial redraw if needed

        GFX gfx = new GFX();

        public TrippleBufferViewport()
        {
            options = ViewportOptions.None;

            String gd = CoreAPI.SystemVariables.GraphicDriver;
            // The driver surface is created at the current client size; OnResize keeps it in step
            // afterwards.
            gfx.Init(gd, this.ClientSize.Width, this.ClientSize.Height, this);

            this.SetStyle(ControlStyles.Opaque, true);

            trans = new Matrix2d();

            this.Paint += new PaintEventHandler(Target_Paint);
            this.MouseDown += new MouseEventHandler(Target_MouseDown);
            this.MouseMove += new MouseEventHandler(Target_MouseMove);
            this.MouseWheel += new MouseEventHandler(Target_MouseWheel);
            this.SizeChanged += new EventHandler(Target_SizeChanged);

            BackColor = Color.Black;

            FlagRedraw(false, false);
        }

        [System.ComponentModel.DefaultValue(typeof(Color), "#000000")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                FlagRedraw(false, true);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            gfx.Resize(ClientRectangle.Width, ClientRectangle.Height);
        }
        
        /// <summary>
        /// Fits entbox into the client area using the smaller ratio, so both sides fit: an 800x600
        /// view and a 200x100 box give min(6, 4) = 4.
        /// </summary>
        public void ZoomBox(Extents2d entbox)
        {
            double viewH = ClientRectangle.Height;
            double viewW = ClientRectangle.Width;
            double scale = Math.Min(viewH / entbox.Height, viewW / entbox.Width);
            trans = Matrix2d.CreateScaling(scale);
            // ViewExtents is read while trans is the pure scaling, so its center is the view
            // center in world units (100, 75 in the example above); the translation moves the box
            // center onto it.
            Vector2d center = ViewExtents.Center - entbox.Center;
            trans = Matrix2d.CreateTranslation(center.x, center.y) * trans;

            FlagRedraw(false, false);
        }

        /// <summary>
        /// Maps the pixel corners (0,0) and (Width,Height) of the y-up pixel frame back through the
        /// inverse matrix, giving the visible world rectangle.
        /// </summary>
        public Extents2d ViewExtents
        {
            get
            {
                Point2d lb = Point2d.Origo;
                Point2d tr = new Point2d(ClientSize.Width, ClientSize.Height);
                Matrix2d i = trans.Inverse;
                lb.Transform(i);
                tr.Transform(i);
                return new Extents2d(lb.X, lb.Y, tr.X, tr.Y);
            }
        }

        private void Target_SizeChanged(object sender, System.EventArgs e)
        {
            FlagRedraw(false, false);
        }                
        private void Target_MouseWheel(object sender, MouseEventArgs e)
        {
            double scale = 1.2;
            if (e.Delta < 0) scale = 1.0 / scale;
            ZoomAtPixel(e.X, e.Y, scale);
        }

        public void ZoomAtPixel(int eX, int eY, double scale)
        {
            int x = eX;
            int y = ClientSize.Height - eY - 1;


            // Moves the cursor pixel to the origin, scales, then moves it back, so the world point
            // under the cursor stays put: with x = 100 the pixel goes 100, 0, 0, 100.
            trans = trans * Matrix2d.CreateTranslation(-x, -y) * Matrix2d.CreateScaling(scale) * Matrix2d.CreateTranslation(x, y);
            FlagRedraw(false, true);
        }

        bool RightMenuPan { get { return options.HasFlag(ViewportOptions.RightMenuPan); } }

        private void Target_MouseMove(object sender, MouseEventArgs e)
        {
            if ((RightMenuPan && MouseButtons.HasFlag(MouseButtons.Right)) || MouseButtons.HasFlag(MouseButtons.Middle))
            {
                int dx, dy;
                dx = e.X - mouseX;
                // Reversed compared with dx because screen y grows downward while the matrix's
                // pixel frame grows upward.
                dy = mouseY - e.Y;
                trans *= Matrix2d.CreateTranslation(dx, dy);
                FlagRedraw(false, true);
            }
            else
                OnTracking(new PointEventArgs(PixelToWCS(e.X, e.Y), e.X, e.Y));
            // Stored after both branches so the next pan delta is measured from this event.
            mouseX = e.X; mouseY = e.Y;
        }

        private void OnTracking(PointEventArgs e)
        {
            if (Tracking != null)
                Tracking(this, e);
        }

        private void Target_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                OnSelectpoint(new PointEventArgs(PixelToWCS(e.X, e.Y), e.X, e.Y));
        }

        protected virtual void OnSelectpoint(PointEventArgs e)
        {
            if (SelectPoint != null)
            {
                SelectPoint(this, e);
            }
        }


        public Transform2 Transform
        {
            get
            {
                return DirectDrawUtil.MatrixToTransform(trans);
            }
            set
            {
                trans = DirectDrawUtil.TransformToMatrix(value);
                // Flags a full redraw so that Paint draws the world with the new transform.
                FlagRedraw(false, false);
            }
        }
        
        /// <summary>
        /// A full repaint clears the surface, draws the world and saves it to backbuffer. A second
        /// painter then draws the saved picture back (Overlay only), then the overlay, and flips.
        /// </summary>
        private void Target_Paint(object sender, PaintEventArgs e)
        {
            if (redrawFlags == RedrawFlags.None)
                return;
            try
            {
                Point2d cursor = PixelToWCS(mouseX, mouseY);
                using (Painter painter = gfx.CreateDisplayPainter())
                {
                    if (redrawFlags == RedrawFlags.All)
                    {
                        painter.ResetAttributes();
                        // The mask keeps only the RGB bits of the color and drops alpha.
                        painter.Clear(BackColor.ToArgb() & 0xFFFFFF);
                        painter.Transform = DirectDrawUtil.MatrixToTransform(trans);
                        OnRedrawWorld(new RedrawEventArgsUC(painter, cursor));
                        painter.ResetAttributes();
                        // Passed by ref, so the painter may create or replace the Picture held in
                        // backbuffer.
                        painter.CopyPicture(ref backbuffer, 0, 0, painter.Width-1, painter.Height-1);
                    }
                }
                using (Painter painter = gfx.CreateDisplayPainter())
                {
                    painter.ResetAttributes();
                    if (redrawFlags == RedrawFlags.Overlay)
                        painter.DrawPicture(backbuffer, 0.0, 0.0);
                    painter.Transform = DirectDrawUtil.MatrixToTransform(trans);
                    OnRedrawOverlay(new RedrawEventArgsUC(painter, cursor));
                    painter.ResetAttributes();
                    gfx.Flip(painter, 0, 0, painter.Width - 1, painter.Height - 1);
                }
            }
            finally
            {
                // Runs even when a handler throws; a FlagRedraw made from inside a redraw handler
                // is cleared here too.
                redrawFlags = RedrawFlags.None;
            }
        }

        private void OnRedrawWorld(RedrawEventArgsUC e)
        {
            if (RedrawWorld != null)
            {
                RedrawWorld(this, e);
            }
        }

        private void OnRedrawOverlay(RedrawEventArgsUC e)
        {
            if (RedrawOverlay != null)
                RedrawOverlay(this, e);
        }

        /// <summary>
        /// Raises the pending level only when the request goes beyond it, and invalidates only
        /// then. With Overlay pending, an overlay request does nothing, while a full request turns
        /// it into All. instant paints at once via Refresh; otherwise Invalidate queues the paint.
        /// </summary>
        public void FlagRedraw(bool overlayOnly, bool instant)
        {
            bool dorefesh = false;
            if (overlayOnly && redrawFlags == RedrawFlags.None)
            {
                redrawFlags = RedrawFlags.Overlay; dorefesh = true;
            }
            else if(!overlayOnly && redrawFlags != RedrawFlags.All)
            {
                redrawFlags = RedrawFlags.All; dorefesh = true;
            }
            if (dorefesh)
            {
                if (instant) this.Refresh();
                else this.Invalidate();
            }
        }

        public Point2d PixelToWCS(int px, int py)
        {
            // Flips y into the matrix's y-up pixel frame before inverting: with a 600-pixel-high
            // client, py = 0 becomes y = 599.
            double x = px, y = ClientSize.Height - py - 1;
            trans.ApplyInverse(ref x, ref y);
            return new Point2d(x, y);
        }

        public Point2d WCSToPixel(Point2d wcs)
        {
            return WCSToPixel(wcs.X, wcs.Y);
        }

        public Point2d WCSToPixel(double wcsx, double wcsy)
        {
            trans.Apply(ref wcsx, ref wcsy);
            wcsy = ClientSize.Height - wcsy - 1;
            return new Point2d(wcsx, wcsy);
        }


        /// <summary>
        /// A full redraw, queued.
        /// </summary>
        public void FlagRedraw()
        {
            FlagRedraw(false, false);
        }
    }

    public class PointEventArgs : EventArgs
    {
        public readonly Point2d Position;       // WCS
        public PointEventArgs(Point2d worldpt, int pixelX, int pixelY)
        {
            this.Position = worldpt;
        }
    }

    public class RedrawEventArgsUC : EventArgs
    {
        /// <summary>
        /// Only usable while the handler runs, since Target_Paint disposes the painter right after.
        /// </summary>
        public readonly Painter Painter;        // WCS
        public readonly Point2d Cursor;

        public RedrawEventArgsUC(Painter painter, Point2d cursor)
        {
            this.Painter = painter; this.Cursor = cursor;
        }
    }

}
