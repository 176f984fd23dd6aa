using System.Drawing;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Draws the rubber-band graphics of the active input over the view: world geometry goes
    /// through the painter's view transform, screen geometry is drawn in pixels. TrackingPoint is
    /// the world point under the cursor.
    /// </summary>
    public class XORDrawer
    {
        private Painter painter;

        public XORDrawer(Painter painter)
        {
            this.painter = painter;
        }

        /// <summary>
        /// The cursor in world coordinates.
        /// </summary>
        public Point2d TrackingPoint;

        /// <summary>
        /// The cursor in view pixels.
        /// </summary>
        public Point CursorPosition;

        /// <summary>The size in pixels of the cross hair drawn at the cursor (HairCrossPixels).</summary>
        public int TempGraphicsCursorSize
        {
            get { return CoreAPI.SystemVariables.HairCrossPixels; }
        }

        public Painter GetPainter()
        {
            return painter;
        }

        /// <summary>
        /// Pen of the following drawing: dashed or solid, width in pixels, colour as 0xRRGGBB,
        /// and whether it is smoothed.
        /// </summary>
        public void SetPen(bool dashed, double width, int rgb, bool antigrain = false)
        {
            painter.LineStyle = dashed ? LineStyle.Dash : LineStyle.Continuous;
            painter.LineWidth = width;
            painter.Color = rgb;
            painter.AntiGrain = antigrain;
        }

        public Point2d WorldToScreen(Point2d p)
        {
            double x, y;
            painter.Transform.Apply(p.x, p.y, out x, out y, true);
            return new Point2d(x, y);
        }

        public void DrawWorldLine(Point2d p1, Point2d p2)
        {
            if (p1 == null || p2 == null)
                return;
            painter.DrawLineT(p1.x, p1.y, p2.x, p2.y);
        }

        public void DrawWorldLine(double x1, double y1, double x2, double y2)
        {
            painter.DrawLineT(x1, y1, x2, y2);
        }

        public void DrawWorldArc(double x1, double y1, double x2, double y2, double bulge)
        {
            Point2d a = WorldToScreen(new Point2d(x1, y1));
            Point2d b = WorldToScreen(new Point2d(x2, y2));
            painter.DrawArc(a.x, a.y, b.x, b.y, bulge);
        }

        public void DrawWorldPoly(Poly2d poly)
        {
            if (poly == null)
                return;
            foreach (Arc2d a in poly)
                DrawWorldArc(a.Start.x, a.Start.y, a.End.x, a.End.y, a.Bulge);
        }

        public void DrawWorldRegion(Region2d region)
        {
            if (region == null)
                return;
            foreach (Poly2d poly in region)
                DrawWorldPoly(poly);
        }

        public void DrawWorldRectangle(double x1, double y1, double x2, double y2)
        {
            painter.DrawLineT(x1, y1, x2, y1);
            painter.DrawLineT(x2, y1, x2, y2);
            painter.DrawLineT(x2, y2, x1, y2);
            painter.DrawLineT(x1, y2, x1, y1);
        }

        /// <summary>
        /// A circle of a world radius about a world point.
        /// </summary>
        public void DrawWorldBresenCircle(Point2d center, double radius)
        {
            Point2d c = WorldToScreen(center);
            Point2d r = WorldToScreen(new Point2d(center.x + radius, center.y));
            painter.DrawCircle(c.x, c.y, System.Math.Abs(r.x - c.x));
        }

        public void DrawLine(double x1, double y1, double x2, double y2)
        {
            painter.DrawLine(x1, y1, x2, y2);
        }

        public void DrawRectangle(double x1, double y1, double x2, double y2)
        {
            painter.DrawLine(x1, y1, x2, y1);
            painter.DrawLine(x2, y1, x2, y2);
            painter.DrawLine(x2, y2, x1, y2);
            painter.DrawLine(x1, y2, x1, y1);
        }

        public void DrawBresenCircle(int x, int y, int radius)
        {
            painter.DrawCircle(x, y, radius);
        }
    }
}
