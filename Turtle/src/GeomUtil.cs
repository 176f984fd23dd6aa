using System;

namespace Turtle
{
    /// <summary>
    /// Flattening of arcs and ellipses into points for the painters. Arcs are given by their end
    /// points and bulge (tan of a quarter of the sweep, positive counter-clockwise).
    /// </summary>
    public static partial class GeomUtil
    {
        public static double Distance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1, dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double Angle(double x1, double y1, double x2, double y2)
        {
            return Math.Atan2(y2 - y1, x2 - x1);
        }

        /// <summary>Number of segments that keeps the chord error of an arc below tol.</summary>
        internal static int SegmentCount(double radius, double sweep, double tol)
        {
            sweep = Math.Abs(sweep);
            if (radius <= tol || tol <= 0)
                return Math.Max(1, (int)Math.Ceiling(sweep / (Math.PI / 4)));
            double step = 2 * Math.Acos(1 - tol / radius);
            int n = (int)Math.Ceiling(sweep / step);
            return Math.Max(1, Math.Min(n, 10000));
        }

        /// <summary>Center, radius, start angle and sweep of the arc from (x1,y1) to (x2,y2).</summary>
        public static bool ArcFromBulge(double x1, double y1, double x2, double y2, double bulge,
            out double cx, out double cy, out double radius, out double startangle, out double sweep)
        {
            sweep = 4 * Math.Atan(bulge);
            double chord = Distance(x1, y1, x2, y2);
            if (Math.Abs(bulge) < 1e-12 || chord < 1e-12)
            {
                cx = cy = radius = startangle = 0;
                return false;
            }
            radius = chord / (2 * Math.Abs(Math.Sin(sweep / 2)));
            // Distance from the chord midpoint to the center, signed to the left of the chord.
            double h = chord / 2 / Math.Tan(sweep / 2);
            double mx = (x1 + x2) / 2, my = (y1 + y2) / 2;
            double nx = -(y2 - y1) / chord, ny = (x2 - x1) / chord;
            cx = mx + nx * h;
            cy = my + ny * h;
            startangle = Math.Atan2(y1 - cy, x1 - cx);
            return true;
        }

        /// <summary>
        /// Calls lcb with the points of the arc; the first point only when includefirst is set.
        /// A bulge of 0 is a straight line.
        /// </summary>
        public static void FlattenArc(double x1, double y1, double x2, double y2, double bulge, bool includefirst, double tol, FlattenCallback lcb)
        {
            if (includefirst)
                lcb(x1, y1, FlattenPathOp.LineTo);
            double cx, cy, r, sa, sweep;
            if (!ArcFromBulge(x1, y1, x2, y2, bulge, out cx, out cy, out r, out sa, out sweep))
            {
                lcb(x2, y2, FlattenPathOp.LineTo);
                return;
            }
            int n = SegmentCount(r, sweep, tol);
            for (int i = 1; i < n; i++)
            {
                double a = sa + sweep * i / n;
                lcb(cx + Math.Cos(a) * r, cy + Math.Sin(a) * r, FlattenPathOp.LineTo);
            }
            lcb(x2, y2, FlattenPathOp.LineTo);
        }

        /// <summary>Parameter of the ellipse point that lies at the polar angle from the center.</summary>
        public static double EllipseAngleToParam(double angle, double aradius, double bradius)
        {
            return Math.Atan2(aradius * Math.Sin(angle), bradius * Math.Cos(angle));
        }

        public static Point2 EvalEllipseParam(double cx, double cy, double aradius, double bradius, double tilt, double t)
        {
            double x = Math.Cos(t) * aradius, y = Math.Sin(t) * bradius;
            double c = Math.Cos(tilt), s = Math.Sin(tilt);
            return new Point2(cx + x * c - y * s, cy + x * s + y * c);
        }

        public static void FlattenEllipse(double cx, double cy, double aradius, double bradius, double tilt, double tol, bool includefirst, FlattenCallback lcb)
        {
            FlattenEllipseParams(cx, cy, aradius, bradius, tilt, 0, 2 * Math.PI, tol, includefirst, lcb);
        }

        /// <summary>The arc from the polar angle startangle, sweeping sweepangle (counter-clockwise when positive).</summary>
        public static void FlattenEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle, double tol, bool includefirst, FlattenCallback lcb)
        {
            double t0 = EllipseAngleToParam(startangle, aradius, bradius);
            double t1 = EllipseAngleToParam(startangle + sweepangle, aradius, bradius);
            // Keep the parameter sweep in the same direction and turn count as the angle sweep.
            double dt = t1 - t0;
            double turns = Math.Floor(sweepangle / (2 * Math.PI));
            if (sweepangle >= 0) { while (dt < 0) dt += 2 * Math.PI; }
            else { while (dt > 0) dt -= 2 * Math.PI; }
            if (sweepangle > 0 && turns >= 1) dt += turns * 2 * Math.PI;
            FlattenEllipseParams(cx, cy, aradius, bradius, tilt, t0, dt, tol, includefirst, lcb);
        }

        private static void FlattenEllipseParams(double cx, double cy, double aradius, double bradius, double tilt, double t0, double dt, double tol, bool includefirst, FlattenCallback lcb)
        {
            int n = SegmentCount(Math.Max(Math.Abs(aradius), Math.Abs(bradius)), dt, tol);
            for (int i = includefirst ? 0 : 1; i <= n; i++)
            {
                Point2 p = EvalEllipseParam(cx, cy, aradius, bradius, tilt, t0 + dt * i / n);
                lcb(p.X, p.Y, FlattenPathOp.LineTo);
            }
        }
    }
}
