using DALVEREX.Genamo;
using Turtle;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// underlying class for handling command responsible for asking the use for a multi segment poly
    /// that defines a set of points in the drawing area. If the Freeform property is set to true the
    /// user should return a series of finely spaced points otherwise he should return the set up
    /// discrete end points.
    /// The SelectedPoly should be set up with points when ready.
    /// </summary>
    public class InputPoly : EventSink
    {
        /// <summary>
        /// The selected poly os set after successful use.
        /// </summary>
        public Poly2d SelectedPoly = new Poly2d();
        /// <summary>
        /// Kept from the constructor; closepoly is applied only when the input is deactivated.
        /// </summary>
        bool freeform, closepoly, stipplelines;
        int fillcolor;


        public InputPoly(Point2d startpoint, bool freeform, bool closepoly, bool stipplelines, int fillcolor = 0)
        {
            // The start point becomes the first node, so EdgeCount equals the number of added
            // points.
            this.SelectedPoly.Add(startpoint);
            this.freeform = freeform;
            this.closepoly = closepoly;
            this.stipplelines = stipplelines;
            this.fillcolor = fillcolor;
        }


        protected override void OnMouseDown(Point2d pos)
        {
            this.SelectedPoly.Add(pos);
            CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            Painter paint = s.GetPainter();
            this.DrawHairCross(s, true, false);

            if (this.stipplelines)
                s.SetPen(true, 0, 0xFFFFFF);

            if (this.freeform && CoreAPI.IsLeftMouseDown())
            {
                // In freeform mode every repaint while the left button is down appends the
                // tracking point, so the point spacing follows the repaint rate.
                this.SelectedPoly.Add(s.TrackingPoint);
                if (this.SelectedPoly.EdgeCount > 0)
                {
                    Arc2d arc = this.SelectedPoly.Arc(this.SelectedPoly.EdgeCount - 1);
                    s.DrawWorldLine(arc.Start, arc.End);
                }
            }

            int nedges = SelectedPoly.EdgeCount;

            // Line to next position
            if (this.SelectedPoly.NodeCount > 0)
            {
                s.DrawWorldLine(this.SelectedPoly.End, s.TrackingPoint);
                // Draws the closing edge as a preview only once at least one edge exists.
                if (this.closepoly && nedges > 0)
                {
                    s.DrawWorldLine(s.TrackingPoint, this.SelectedPoly.Start);
                }
            }

            // At least two edges, which means three points, are needed before the filled area can
            // be drawn.
            if (nedges >= 2)
            {
                if (fillcolor != 0)
                {
                    GFXPath gp = new GFXPath();
                    bool first = true;
                    foreach (PolyPoint2d sp in SelectedPoly.Points)
                    {
                        if (first)
                            gp.MoveTo(sp.X, sp.Y);
                        else
                            gp.LineTo(sp.X, sp.Y);
                        first = false;
                    }


                    gp.CloseSubPath();
                    paint.Color = fillcolor;
                    paint.FillMode = FillMode.NonZero;
                    // The area is filled at 15 percent opacity, and opacity is reset to 1 so the
                    // edge lines drawn next are opaque.
                    paint.Opacity = 0.15;
                    paint.FillPathT(gp);
                    paint.Opacity = 1;
                }
            }

            paint.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Foreground);
            if (this.stipplelines)
                paint.LineStyle = LineStyle.Dashed;

            for (int i = 0; i < nedges; i++)
            {
                Arc2d arc = this.SelectedPoly.Arc(i);
                paint.DrawLineT(arc.X1, arc.Y1, arc.X2, arc.Y2);
            }

        }

        public override void OnMouseUp()
        {
            if (this.freeform)
            {
                // Releasing the mouse ends a freeform stroke; in discrete mode the mouse button
                // does not end the input.
                this.InputResult = InputResult.OK;
            }
        }

        public override void OnKeyDown(KeyEventArgs ke)
        {
            if (CoreAPI.IsDefaultKey(ke))
            {
                this.InputResult = InputResult.OK;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            else if (ke.KeyCode == Keys.Escape)
            {
                this.InputResult = InputResult.Cancel;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
        }

        public override void OnActivate(bool active)
        {
            if (active)
            {
                // The poly stays open while drawing so the preview does not show a closing edge;
                // the closed state and a positive direction are set only on deactivation.
                this.SelectedPoly.Closed = false; // Open the poly to get correct rendering
            }
            else
            {
                SelectedPoly.Closed = closepoly;
                if (closepoly)
                    SelectedPoly.Direction = Direction.Positive;
            }
            base.OnActivate(active);
        }

        public override void OnRedrawWorld(Turtle.Painter p)
        {
        }
    }
}
