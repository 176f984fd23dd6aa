/*
 * Clips paths, lines and curves to an axis-aligned box. Paths are flattened into polygons in
 * transformed space, each clipped by Sutherland-Hodgman against the four box sides, and mapped
 * back through the inverse transform. Segments use Liang-Barsky narrowing of the parameter range.
 * Circles and arcs are sampled by VisibleRanges, whose inside/outside switches are refined by
 * bisection into parameter ranges that WriteArcs turns into endpoint and bulge records; elliptic
 * arcs return the angle ranges themselves. Callers supply the output buffer, and writing stops
 * once the next record would not fit.
 */
using System;
using System.Collections.Generic;

namespace Turtle
{
    /// <summary>
    /// Clipping of paths and curves to the painter's clip box (minx..maxx, miny..maxy). The
    /// curve clippers write the visible pieces to a buffer and return how many numbers they wrote.
    /// </summary>
    public static class Clipper
    {
        const double ClipTol = 0.25;
        /// <summary>
        /// Number of equal steps VisibleRanges takes across a parameter range; a visible piece that
        /// starts and ends between two samples is not seen.
        /// </summary>
        const int Samples = 256;

        static bool Inside(double x, double y, double minx, double miny, double maxx, double maxy)
        {
            return x >= minx && x <= maxx && y >= miny && y <= maxy;
        }

        /// <summary>
        /// The path flattened and clipped to the box, subpath by subpath (each taken as closed,
        /// as a fill sees it). False when nothing of it is in the box.
        /// </summary>
        public static bool ClipPath(GFXPath path, double minx, double miny, double maxx, double maxy, out GFXPath clipped)
        {
            return ClipTransformedPath(path, Transform2.Identity, minx, miny, maxx, maxy, out clipped);
        }

        /// <summary>
        /// Clips the path as the transform places it; the result is in the path's own coordinates,
        /// so callers apply the same transform to it.
        /// </summary>
        public static bool ClipTransformedPath(GFXPath path, Transform2 t, double minx, double miny, double maxx, double maxy, out GFXPath clipped)
        {
            clipped = null;
            if (t == null)
                t = Transform2.Identity;
            // A near-singular transform has no usable inverse for mapping clipped points back, so
            // nothing is returned.
            if (Math.Abs(t.Determinant) < 1e-300)
                return false;
            List<List<double>> contours = new List<List<double>>();
            List<double> cur = null;
            path.TransformFlatten(ClipTol, t, delegate(double x, double y, FlattenPathOp op)
            {
                // Each MoveTo, or the first point, opens a new contour; every later point is
                // appended as an x,y pair.
                if (op == FlattenPathOp.MoveTo || cur == null)
                {
                    cur = new List<double>();
                    contours.Add(cur);
                }
                cur.Add(x);
                cur.Add(y);
            });
            clipped = new GFXPath();
            bool any = false;
            foreach (List<double> c in contours)
            {
                List<double> r = ClipPolygon(c, minx, miny, maxx, maxy);
                // Fewer than three points (six numbers) enclose no area, so that contour is
                // dropped.
                if (r.Count < 6)
                    continue;
                any = true;
                for (int i = 0; i < r.Count; i += 2)
                {
                    double x, y;
                    t.ApplyInverse(r[i], r[i + 1], out x, out y, true);
                    if (i == 0)
                        clipped.MoveTo(x, y);
                    else
                        clipped.LineTo(x, y);
                }
                clipped.CloseSubPath();
            }
            if (!any)
                clipped = null;
            return any;
        }

        /// <summary>Sutherland-Hodgman clip of one closed polygon (x,y pairs) to the box.</summary>
        static List<double> ClipPolygon(List<double> poly, double minx, double miny, double maxx, double maxy)
        {
            // One box side per pass, in EdgeInside order: low x, high x, low y, high y; the loop
            // stops early once fewer than three points remain.
            for (int edge = 0; edge < 4 && poly.Count >= 6; edge++)
            {
                List<double> outp = new List<double>();
                int n = poly.Count / 2;
                for (int i = 0; i < n; i++)
                {
                    // Each vertex b is paired with its predecessor a, wrapping so the first pairs
                    // with the last, which treats the polygon as closed.
                    double ax = poly[2 * ((i + n - 1) % n)], ay = poly[2 * ((i + n - 1) % n) + 1];
                    double bx = poly[2 * i], by = poly[2 * i + 1];
                    bool ain = EdgeInside(edge, ax, ay, minx, miny, maxx, maxy);
                    bool bin = EdgeInside(edge, bx, by, minx, miny, maxx, maxy);
                    // In to in keeps b; out to in adds the crossing, then b; in to out adds only
                    // the crossing; out to out adds nothing. Against minx=0, a=(-2,0) and b=(2,4)
                    // add (0,2), then (2,4).
                    if (bin)
                    {
                        if (!ain)
                            Intersect(edge, ax, ay, bx, by, minx, miny, maxx, maxy, outp);
                        outp.Add(bx);
                        outp.Add(by);
                    }
                    else if (ain)
                        Intersect(edge, ax, ay, bx, by, minx, miny, maxx, maxy, outp);
                }
                poly = outp;
            }
            return poly;
        }

        static bool EdgeInside(int edge, double x, double y, double minx, double miny, double maxx, double maxy)
        {
            switch (edge)
            {
                case 0: return x >= minx;
                case 1: return x <= maxx;
                case 2: return y >= miny;
                default: return y <= maxy;
            }
        }

        static void Intersect(int edge, double ax, double ay, double bx, double by, double minx, double miny, double maxx, double maxy, List<double> outp)
        {
            double u;
            // u is the fraction along a to b where the segment meets the side; it is called only
            // when a and b lie on opposite sides, so the divisor is never zero.
            if (edge < 2)
            {
                double ex = edge == 0 ? minx : maxx;
                u = (ex - ax) / (bx - ax);
                outp.Add(ex);
                outp.Add(ay + (by - ay) * u);
            }
            else
            {
                double ey = edge == 2 ? miny : maxy;
                u = (ey - ay) / (by - ay);
                outp.Add(ax + (bx - ax) * u);
                outp.Add(ey);
            }
        }

        /// <summary>
        /// Visible parameter ranges of a curve p(t), t in [t0,t1], found by sampling and refined
        /// by bisection at the box edges. Returns false when all of it is visible.
        /// </summary>
        static List<double> VisibleRanges(Func<double, Point2> p, double t0, double t1, double minx, double miny, double maxx, double maxy, out bool all)
        {
            List<double> ranges = new List<double>();
            Func<double, bool> ins = t => { Point2 q = p(t); return Inside(q.X, q.Y, minx, miny, maxx, maxy); };
            all = true;
            // Parameter where the current visible range began; meaningful only while prev is true.
            double start = 0;
            bool prev = ins(t0);
            if (prev) start = t0;
            for (int i = 1; i <= Samples; i++)
            {
                double t = t0 + (t1 - t0) * i / Samples;
                bool now = ins(t);
                if (now != prev)
                {
                    all = false;
                    // The switch lies between the previous sample and this one; 40 halvings shrink
                    // that interval by about 10^12, keeping a on the prev side and b on the now
                    // side.
                    double a = t0 + (t1 - t0) * (i - 1) / Samples, b = t;
                    for (int k = 0; k < 40; k++)
                    {
                        double m = (a + b) / 2;
                        if (ins(m) == prev) a = m; else b = m;
                    }
                    // Entering starts a range at b and leaving closes it at a, so both ends sit
                    // just on the visible side.
                    if (now)
                        start = b;
                    else
                    {
                        ranges.Add(start);
                        ranges.Add(a);
                    }
                }
                else if (!now)
                    all = false;
                prev = now;
            }
            // A range still open after the last sample is closed at t1.
            if (prev)
            {
                ranges.Add(start);
                ranges.Add(t1);
            }
            return ranges;
        }

        /// <summary>
        /// 0: not visible; 1: wholly visible; else the visible arcs, 5 numbers each
        /// (x1, y1, x2, y2, bulge).
        /// </summary>
        public static int ClipCircle(double cx, double cy, double radius, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            // Bounding-square tests: wholly outside returns 0 and wholly inside returns 1 before
            // any sampling.
            if (cx + radius < minx || cx - radius > maxx || cy + radius < miny || cy - radius > maxy)
                return 0;
            if (cx - radius >= minx && cx + radius <= maxx && cy - radius >= miny && cy + radius <= maxy)
                return 1;
            bool all;
            List<double> r = VisibleRanges(a => new Point2(cx + Math.Cos(a) * radius, cy + Math.Sin(a) * radius), 0, 2 * Math.PI, minx, miny, maxx, maxy, out all);
            if (all)
                return 1;
            // A range ending at 2π joins the one starting at 0.
            if (r.Count >= 4 && r[0] == 0 && r[r.Count - 1] == 2 * Math.PI)
            {
                // Ranges [0,1] and [5,2π] become one range [5-2π, 1], so an arc crossing angle 0
                // is not split; the exact comparisons hold because the ends are the literal t0 and
                // t1 values.
                r[0] = r[r.Count - 2] - 2 * Math.PI;
                r.RemoveRange(r.Count - 2, 2);
            }
            return WriteArcs(cx, cy, radius, r, buffer);
        }

        static int WriteArcs(double cx, double cy, double radius, List<double> r, double[] buffer)
        {
            int cnt = 0;
            // Each range becomes its two endpoints on the circle and a bulge of tan(sweep/4); a
            // quarter circle from 0 to π/2 gives tan(π/8) ≈ 0.414. The count covers only the
            // records that fit.
            for (int i = 0; i + 1 < r.Count && cnt + 5 <= buffer.Length; i += 2)
            {
                double a0 = r[i], a1 = r[i + 1];
                buffer[cnt++] = cx + Math.Cos(a0) * radius;
                buffer[cnt++] = cy + Math.Sin(a0) * radius;
                buffer[cnt++] = cx + Math.Cos(a1) * radius;
                buffer[cnt++] = cy + Math.Sin(a1) * radius;
                buffer[cnt++] = Math.Tan((a1 - a0) / 4);
            }
            return cnt;
        }

        /// <summary>The visible arcs, 5 numbers each (x1, y1, x2, y2, bulge); 0 when none.</summary>
        public static int ClipArc(double x1, double y1, double x2, double y2, double bulge, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            double cx, cy, radius, sa, sweep;
            if (!GeomUtil.ArcFromBulge(x1, y1, x2, y2, bulge, out cx, out cy, out radius, out sa, out sweep))
            {
                // A straight segment: clip it as a line.
                double t0 = 0, t1 = 1;
                if (!ClipLine(x1, y1, x2, y2, minx, miny, maxx, maxy, ref t0, ref t1) || buffer.Length < 5)
                    return 0;
                // Endpoints are interpolated at the narrowed t0 and t1; a bulge of 0 marks a
                // straight piece.
                buffer[0] = x1 + (x2 - x1) * t0; buffer[1] = y1 + (y2 - y1) * t0;
                buffer[2] = x1 + (x2 - x1) * t1; buffer[3] = y1 + (y2 - y1) * t1;
                buffer[4] = 0;
                return 5;
            }
            bool all;
            // Samples from the start angle over the sweep ArcFromBulge reports.
            List<double> r = VisibleRanges(a => new Point2(cx + Math.Cos(a) * radius, cy + Math.Sin(a) * radius), sa, sa + sweep, minx, miny, maxx, maxy, out all);
            if (all && buffer.Length >= 5)
            {
                // A wholly visible arc is returned unchanged, keeping the caller's exact endpoints
                // and bulge.
                buffer[0] = x1; buffer[1] = y1; buffer[2] = x2; buffer[3] = y2; buffer[4] = bulge;
                return 5;
            }
            return WriteArcs(cx, cy, radius, r, buffer);
        }

        /// <summary>Liang-Barsky: narrows [t0,t1] to the part of the segment inside the box.</summary>
        public static bool ClipLine(double x1, double y1, double x2, double y2, double minx, double miny, double maxx, double maxy, ref double t0, ref double t1)
        {
            double dx = x2 - x1, dy = y2 - y1;
            // Side i holds at parameter t when p[i]*t <= q[i]; the sides are listed as low x, high
            // x, low y, high y.
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1 - minx, maxx - x1, y1 - miny, maxy - y1 };
            for (int i = 0; i < 4; i++)
            {
                // A segment parallel to a side is either wholly outside it (q < 0) or not limited
                // by it.
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                        return false;
                    continue;
                }
                double u = q[i] / p[i];
                // Negative p means the segment enters across that side at u, raising t0; positive
                // p means it leaves at u, lowering t1; an empty range returns false. For (-5,0) to
                // (5,0) in a box from 0 to 10, the low-x side gives u=0.5, so t0 becomes 0.5.
                if (p[i] < 0) { if (u > t1) return false; if (u > t0) t0 = u; }
                else { if (u < t0) return false; if (u < t1) t1 = u; }
            }
            return true;
        }

        /// <summary>0: not visible; 1: wholly visible; else start and end angles of the visible arcs.</summary>
        public static int ClipEllipse(double cx, double cy, double aradius, double bradius, double tilt, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            int n = ClipEllipticArc(cx, cy, aradius, bradius, tilt, 0, 2 * Math.PI, buffer, minx, miny, maxx, maxy);
            // A single range from exactly 0 to 2π means the whole ellipse was visible, so it is
            // reported as 1 like a wholly visible circle.
            if (n == 2 && buffer[0] == 0 && buffer[1] == 2 * Math.PI)
                return 1;
            return n;
        }

        /// <summary>Start and end (polar) angles of the visible pieces of the arc, 2 numbers each.</summary>
        public static int ClipEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            double c = Math.Cos(tilt), s = Math.Sin(tilt);
            // Each sampled angle goes through EllipseAngleToParam, the resulting parameter gives a
            // point on the axis-aligned ellipse, and that point is rotated by tilt about the
            // center; the buffer therefore holds sampled angles, not parameters.
            Func<double, Point2> p = a =>
            {
                double t = GeomUtil.EllipseAngleToParam(a, aradius, bradius);
                double x = Math.Cos(t) * aradius, y = Math.Sin(t) * bradius;
                return new Point2(cx + x * c - y * s, cy + x * s + y * c);
            };
            bool all;
            List<double> r = VisibleRanges(p, startangle, startangle + sweepangle, minx, miny, maxx, maxy, out all);
            int cnt = 0;
            // Two numbers per range; ranges that do not fit are left out, and the count covers
            // only those written.
            for (int i = 0; i + 1 < r.Count && cnt + 2 <= buffer.Length; i += 2)
            {
                buffer[cnt++] = r[i];
                buffer[cnt++] = r[i + 1];
            }
            return cnt;
        }
    }
}
