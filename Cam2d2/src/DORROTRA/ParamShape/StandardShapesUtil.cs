using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace DORROTRA.ParamShape
{
    /// <summary>
    /// Building blocks of the standard parametric shapes: rectangles with plain, rounded or
    /// chamfered corners, closed polygons from coordinate lists, a filleted corner, and the entity
    /// list a shape's Generate returns.
    /// </summary>
    public static class StandardShapesUtil
    {
        public static List<Entity> EntityList(params Entity[] entities)
        {
            return new List<Entity>(entities);
        }

        /// <summary>
        /// A closed polygon through the points given as x0, y0, x1, y1, ...
        /// </summary>
        public static Poly2d ClosedPoly(params double[] xy)
        {
            Poly2d poly = new Poly2d();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                poly.Add(xy[i], xy[i + 1]);
            poly.Closed = true;
            return poly;
        }

        public static EntityPoly ClosedPolyEnt(params double[] xy)
        {
            return new EntityPoly(ClosedPoly(xy));
        }

        /// <summary>
        /// The closed axis-aligned rectangle with corners (x1, y1) and (x2, y2), counter-clockwise
        /// from (x1, y1).
        /// </summary>
        public static Poly2d Rectangle(double x1, double y1, double x2, double y2)
        {
            return ClosedPoly(x1, y1, x2, y1, x2, y2, x1, y2);
        }

        /// <summary>
        /// The rectangle with every corner rounded with radius r (no rounding when r is 0).
        /// </summary>
        public static Poly2d RoundedRectangle(double x1, double y1, double x2, double y2, double r)
        {
            return RectangleEx(x1, y1, x2, y2, r, true, true);
        }

        /// <summary>
        /// The rectangle with corners treated by size c: rounded with radius c when round is set,
        /// else chamfered by c along both sides; all four corners when allcorners is set, else the
        /// two top corners (at y2) only.
        /// </summary>
        public static Poly2d RectangleEx(double x1, double y1, double x2, double y2, double c, bool round, bool allcorners)
        {
            Point2d[] corners = { new Point2d(x1, y1), new Point2d(x2, y1), new Point2d(x2, y2), new Point2d(x1, y2) };
            bool[] treat = { allcorners, allcorners, true, true };
            Poly2d poly = new Poly2d();
            for (int i = 0; i < 4; i++)
            {
                Point2d prev = corners[(i + 3) % 4], p = corners[i], next = corners[(i + 1) % 4];
                if (!treat[i] || c <= 0)
                    poly.Add(p);
                else if (round)
                    AddFillet(poly, prev, p, next, c);
                else
                {
                    poly.Add(Toward(p, prev, c));
                    poly.Add(Toward(p, next, c));
                }
            }
            poly.Closed = true;
            return poly;
        }

        /// <summary>
        /// The polygon p0, p2, p1 with its corner at p2 rounded by an arc of radius r about p2 (the
        /// shapes' hole centre), met by the tangents from p0 and p1, ending at p1. The caller closes
        /// it or goes on from p1.
        /// </summary>
        public static Poly2d FilletPoly(Point2d p0, Point2d p1, Point2d p2, double r)
        {
            Poly2d poly = new Poly2d();
            poly.Add(p0);
            double s = (p2.x - p0.x) * (p1.y - p2.y) - (p2.y - p0.y) * (p1.x - p2.x) >= 0 ? 1 : -1;
            poly.Add(Arc2d.CreateCSE(p2, p2.Polar(p2.Angle(p0) + s * Math.Acos(r / p2.Distance(p0)), r),
                p2.Polar(p2.Angle(p1) - s * Math.Acos(r / p2.Distance(p1)), r), s > 0 ? Direction.CCW : Direction.CW));
            poly.Add(p1);
            return poly;
        }

        private static Point2d Toward(Point2d from, Point2d to, double dist)
        {
            double len = from.Distance(to);
            return new Point2d(from.x + (to.x - from.x) * dist / len, from.y + (to.y - from.y) * dist / len);
        }

        /// <summary>
        /// Adds the corner p (coming from prev, going on to next) as an arc of radius r tangent to
        /// both sides: its two tangent points, the first carrying the arc's bulge.
        /// </summary>
        private static void AddFillet(Poly2d poly, Point2d prev, Point2d p, Point2d next, double r)
        {
            double ax = prev.x - p.x, ay = prev.y - p.y, bx = next.x - p.x, by = next.y - p.y;
            double angle = Math.Acos(Math.Max(-1, Math.Min(1, (ax * bx + ay * by) / (Math.Sqrt(ax * ax + ay * ay) * Math.Sqrt(bx * bx + by * by)))));
            double t = r / Math.Tan(angle / 2);
            double sweep = Math.PI - angle;
            // A left turn at p (from prev to next) is a counter-clockwise arc: positive bulge.
            double turn = (p.x - prev.x) * (next.y - p.y) - (p.y - prev.y) * (next.x - p.x);
            double bulge = Math.Tan(sweep / 4) * (turn >= 0 ? 1 : -1);
            Point2d t1 = Toward(p, prev, t), t2 = Toward(p, next, t);
            poly.Add(t1.x, t1.y, bulge);
            poly.Add(t2);
        }
    }
}
