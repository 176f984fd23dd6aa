using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using OpenTK.Graphics.OpenGL;

namespace Turtle
{
    /// <summary>
    /// Clipping of paths and curves to the painter's clip box (minx..maxx, miny..maxy). The
    /// curve clippers write the visible pieces to a buffer and return how many numbers they wrote.
    /// </summary>
    public static class Clipper
    {
        const double ClipTol = 0.25;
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
            if (Math.Abs(t.Determinant) < 1e-300)
                return false;
            List<List<double>> contours = new List<List<double>>();
            List<double> cur = null;
            path.TransformFlatten(ClipTol, t, delegate(double x, double y, FlattenPathOp op)
            {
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
            for (int edge = 0; edge < 4 && poly.Count >= 6; edge++)
            {
                List<double> outp = new List<double>();
                int n = poly.Count / 2;
                for (int i = 0; i < n; i++)
                {
                    double ax = poly[2 * ((i + n - 1) % n)], ay = poly[2 * ((i + n - 1) % n) + 1];
                    double bx = poly[2 * i], by = poly[2 * i + 1];
                    bool ain = EdgeInside(edge, ax, ay, minx, miny, maxx, maxy);
                    bool bin = EdgeInside(edge, bx, by, minx, miny, maxx, maxy);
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
                    double a = t0 + (t1 - t0) * (i - 1) / Samples, b = t;
                    for (int k = 0; k < 40; k++)
                    {
                        double m = (a + b) / 2;
                        if (ins(m) == prev) a = m; else b = m;
                    }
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
                r[0] = r[r.Count - 2] - 2 * Math.PI;
                r.RemoveRange(r.Count - 2, 2);
            }
            return WriteArcs(cx, cy, radius, r, buffer);
        }

        static int WriteArcs(double cx, double cy, double radius, List<double> r, double[] buffer)
        {
            int cnt = 0;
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
                buffer[0] = x1 + (x2 - x1) * t0; buffer[1] = y1 + (y2 - y1) * t0;
                buffer[2] = x1 + (x2 - x1) * t1; buffer[3] = y1 + (y2 - y1) * t1;
                buffer[4] = 0;
                return 5;
            }
            bool all;
            List<double> r = VisibleRanges(a => new Point2(cx + Math.Cos(a) * radius, cy + Math.Sin(a) * radius), sa, sa + sweep, minx, miny, maxx, maxy, out all);
            if (all && buffer.Length >= 5)
            {
                buffer[0] = x1; buffer[1] = y1; buffer[2] = x2; buffer[3] = y2; buffer[4] = bulge;
                return 5;
            }
            return WriteArcs(cx, cy, radius, r, buffer);
        }

        /// <summary>Liang-Barsky: narrows [t0,t1] to the part of the segment inside the box.</summary>
        public static bool ClipLine(double x1, double y1, double x2, double y2, double minx, double miny, double maxx, double maxy, ref double t0, ref double t1)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1 - minx, maxx - x1, y1 - miny, maxy - y1 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                        return false;
                    continue;
                }
                double u = q[i] / p[i];
                if (p[i] < 0) { if (u > t1) return false; if (u > t0) t0 = u; }
                else { if (u < t0) return false; if (u < t1) t1 = u; }
            }
            return true;
        }

        /// <summary>0: not visible; 1: wholly visible; else start and end angles of the visible arcs.</summary>
        public static int ClipEllipse(double cx, double cy, double aradius, double bradius, double tilt, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            int n = ClipEllipticArc(cx, cy, aradius, bradius, tilt, 0, 2 * Math.PI, buffer, minx, miny, maxx, maxy);
            if (n == 2 && buffer[0] == 0 && buffer[1] == 2 * Math.PI)
                return 1;
            return n;
        }

        /// <summary>Start and end (polar) angles of the visible pieces of the arc, 2 numbers each.</summary>
        public static int ClipEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle, double[] buffer, double minx, double miny, double maxx, double maxy)
        {
            double c = Math.Cos(tilt), s = Math.Sin(tilt);
            Func<double, Point2> p = a =>
            {
                double t = GeomUtil.EllipseAngleToParam(a, aradius, bradius);
                double x = Math.Cos(t) * aradius, y = Math.Sin(t) * bradius;
                return new Point2(cx + x * c - y * s, cy + x * s + y * c);
            };
            bool all;
            List<double> r = VisibleRanges(p, startangle, startangle + sweepangle, minx, miny, maxx, maxy, out all);
            int cnt = 0;
            for (int i = 0; i + 1 < r.Count && cnt + 2 <= buffer.Length; i += 2)
            {
                buffer[cnt++] = r[i];
                buffer[cnt++] = r[i + 1];
            }
            return cnt;
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// A painter path: a list of commands (MoveTo, LineTo, ArcTo, BezierTo, CloseSubPath), each
    /// ending at its own point. Flatten turns it into points for the painters.
    /// </summary>
    public class GFXPath
    {
        private List<GFXPathMoveTo> nodes = new List<GFXPathMoveTo>();
        private double penx, peny;

        public GFXPath()
        {
        }

        private void Add(GFXPathMoveTo node)
        {
            nodes.Add(node);
            penx = node.X;
            peny = node.Y;
        }

        private static void Apply(Transform2 t, ref double x, ref double y)
        {
            if (t != null)
                t.Apply(x, y, out x, out y, true);
        }

        public void MoveTo(double x, double y)
        {
            Add(new GFXPathMoveTo(x, y));
        }

        public void MoveTo(double x, double y, Transform2 t)
        {
            Apply(t, ref x, ref y);
            MoveTo(x, y);
        }

        public void LineTo(double x, double y)
        {
            Add(new GFXPathLineTo(x, y));
        }

        public void LineTo(double x, double y, Transform2 t)
        {
            Apply(t, ref x, ref y);
            LineTo(x, y);
        }

        public void ArcTo(double x, double y, double bulge)
        {
            Add(new GFXPathArcTo(x, y, bulge));
        }

        /// <summary>A mirroring transform turns the arc the other way.</summary>
        public void ArcTo(double x, double y, double bulge, Transform2 t)
        {
            Apply(t, ref x, ref y);
            if (t != null && t.Determinant < 0)
                bulge = -bulge;
            ArcTo(x, y, bulge);
        }

        public void BezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            Add(new GFXPathBezierTo(x1, y1, x2, y2, x3, y3));
        }

        /// <summary>Closes back to the start of the current subpath.</summary>
        public void CloseSubPath()
        {
            double sx = penx, sy = peny;
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodes[i].GetType() == typeof(GFXPathMoveTo))
                {
                    sx = nodes[i].X;
                    sy = nodes[i].Y;
                    break;
                }
            }
            Add(new GFXPathCloseSubPath(sx, sy));
        }

        public void AppendPath(GFXPath path)
        {
            foreach (GFXPathMoveTo node in path.nodes)
                Add(node);
        }

        public void Clear()
        {
            nodes.Clear();
            penx = peny = 0;
        }

        /// <summary>Transforms every command in place.</summary>
        public void Transform(Transform2 t)
        {
            List<GFXPathMoveTo> old = nodes;
            nodes = new List<GFXPathMoveTo>(old.Count);
            foreach (GFXPathMoveTo node in old)
                Add(Transformed(node, t));
        }

        private static GFXPathMoveTo Transformed(GFXPathMoveTo node, Transform2 t)
        {
            if (node is GFXPathArcTo)
                return ((GFXPathArcTo)node).Transformed(t);
            if (node is GFXPathBezierTo)
                return ((GFXPathBezierTo)node).Transformed(t);
            double x, y;
            t.Apply(node.X, node.Y, out x, out y, true);
            if (node is GFXPathCloseSubPath)
                return new GFXPathCloseSubPath(x, y);
            if (node is GFXPathLineTo)
                return new GFXPathLineTo(x, y);
            return new GFXPathMoveTo(x, y);
        }

        public void Flatten(double tol, FlattenCallback lcb)
        {
            double px = 0, py = 0;
            foreach (GFXPathMoveTo node in nodes)
                node.Flatten(ref px, ref py, tol, lcb);
        }

        public void TransformFlatten(double tol, Transform2 t, FlattenCallback lcb)
        {
            if (t == null)
                t = Transform2.Identity;
            double px = 0, py = 0;
            foreach (GFXPathMoveTo node in nodes)
                node.TransformFlatten(ref px, ref py, tol, t, lcb);
        }

        /// <summary>Box of the flattened path.</summary>
        public Rectangle2 Extents
        {
            get { return GetTransformedExtents(Transform2.Identity); }
        }

        public Rectangle2 GetTransformedExtents(Transform2 t)
        {
            Rectangle2 r = new Rectangle2();
            TransformFlatten(0.01, t, delegate(double x, double y, FlattenPathOp op) { r.Append(x, y); });
            return r;
        }

        public override string ToString()
        {
            return string.Join(" ", nodes.ConvertAll(n => n.ToString()).ToArray());
        }

        /// <summary>The path's nodes in order (move-to, line-to, arc-to, bezier-to).</summary>
        public IList<GFXPathMoveTo> PathPoints
        {
            get { return nodes.AsReadOnly(); }
        }
    }
}

namespace Turtle
{
    /// <summary>Arc from the pen to (X,Y) with the given bulge.</summary>
    public class GFXPathArcTo : GFXPathMoveTo
    {
        public readonly double Bulge;

        public GFXPathArcTo(double x, double y, double bulge) : base(x, y)
        {
            Bulge = bulge;
        }

        internal override void Flatten(ref double penx, ref double peny,
            double tol, FlattenCallback lcb)
        {
            GeomUtil.FlattenArc(penx, peny, X, Y, Bulge, false, tol, lcb);
            penx = X;
            peny = Y;
        }

        /// <summary>Flattened in path coordinates, to a tolerance scaled by the transform.</summary>
        internal override void TransformFlatten(ref double penx, ref double peny,
            double tol, Transform2 t, FlattenCallback lcb)
        {
            double scale = System.Math.Sqrt(System.Math.Abs(t.Determinant));
            GeomUtil.FlattenArc(penx, peny, X, Y, Bulge, false, scale > 0 ? tol / scale : tol,
                delegate(double x, double y, FlattenPathOp op)
                {
                    double xp, yp;
                    t.Apply(x, y, out xp, out yp, true);
                    lcb(xp, yp, op);
                });
            penx = X;
            peny = Y;
        }

        internal GFXPathMoveTo Transformed(Transform2 t)
        {
            double xp, yp;
            t.Apply(X, Y, out xp, out yp, true);
            return new GFXPathArcTo(xp, yp, t.Determinant < 0 ? -Bulge : Bulge);
        }

        public override string ToString()
        {
            return "ARCTO " + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture) +
                " " + Bulge.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Turtle
{
    /// <summary>Cubic Bezier from the pen through control points 1 and 2 to (X,Y).</summary>
    public class GFXPathBezierTo : GFXPathMoveTo
    {
        public readonly double X1, Y1, X2, Y2;

        public GFXPathBezierTo(double x1, double y1, double x2, double y2, double x3, double y3) : base(x3, y3)
        {
            X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
        }

        private void Emit(double px, double py, double tol, Transform2 t, FlattenCallback lcb)
        {
            double len = GeomUtil.Distance(px, py, X1, Y1) + GeomUtil.Distance(X1, Y1, X2, Y2) + GeomUtil.Distance(X2, Y2, X, Y);
            if (t != null)
                len *= Math.Sqrt(Math.Abs(t.Determinant));
            int n = Math.Max(1, Math.Min(1000, (int)Math.Ceiling(Math.Sqrt(len / Math.Max(tol, 1e-6)))));
            for (int i = 1; i <= n; i++)
            {
                double u = (double)i / n, v = 1 - u;
                double x = v * v * v * px + 3 * v * v * u * X1 + 3 * v * u * u * X2 + u * u * u * X;
                double y = v * v * v * py + 3 * v * v * u * Y1 + 3 * v * u * u * Y2 + u * u * u * Y;
                if (t != null)
                    t.Apply(x, y, out x, out y, true);
                lcb(x, y, FlattenPathOp.LineTo);
            }
        }

        internal override void Flatten(ref double penx, ref double peny, double tol, FlattenCallback lcb)
        {
            Emit(penx, peny, tol, null, lcb);
            penx = X;
            peny = Y;
        }

        internal override void TransformFlatten(ref double penx, ref double peny, double tol, Transform2 t, FlattenCallback lcb)
        {
            Emit(penx, peny, tol, t, lcb);
            penx = X;
            peny = Y;
        }

        internal GFXPathMoveTo Transformed(Transform2 t)
        {
            double x1, y1, x2, y2, x3, y3;
            t.Apply(X1, Y1, out x1, out y1, true);
            t.Apply(X2, Y2, out x2, out y2, true);
            t.Apply(X, Y, out x3, out y3, true);
            return new GFXPathBezierTo(x1, y1, x2, y2, x3, y3);
        }

        public override string ToString()
        {
            return "BEZIERTO " + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Colour and pixel helpers. Colours are 0xRRGGBB ints; the top byte, where used, is an
    /// inverted alpha (0 opaque, 255 transparent).
    /// </summary>
    public static class GFXUtil
    {
        public static int EncodeRGB(byte r, byte g, byte b)
        {
            return (r << 16) | (g << 8) | b;
        }

        public static void DecodeRGB(int rgb, out byte r, out byte g, out byte b)
        {
            r = (byte)(rgb >> 16);
            g = (byte)(rgb >> 8);
            b = (byte)rgb;
        }

        public static void DecodeARGB(int argb, out byte a, out byte r, out byte g, out byte b)
        {
            a = (byte)(argb >> 24);
            DecodeRGB(argb, out r, out g, out b);
        }

        public static byte Red(int rgb) { return (byte)(rgb >> 16); }
        public static byte Green(int rgb) { return (byte)(rgb >> 8); }
        public static byte Blue(int rgb) { return (byte)rgb; }

        /// <summary>Flips the alpha byte between the .NET meaning (255 opaque) and Turtle's.</summary>
        public static int InvertAlpha(int argb)
        {
            return argb ^ unchecked((int)0xFF000000);
        }

        public static int ColorToGray(int rgb)
        {
            int g = (Red(rgb) * 30 + Green(rgb) * 59 + Blue(rgb) * 11) / 100;
            return EncodeRGB((byte)g, (byte)g, (byte)g);
        }

        public static int RealToInt(double d)
        {
            return (int)Math.Floor(d + 0.5);
        }

        /// <summary>Orders a and b ascending; true when they were swapped.</summary>
        public static bool Sort(ref double a, ref double b)
        {
            if (a <= b)
                return false;
            double t = a;
            a = b;
            b = t;
            return true;
        }

        public static bool Sort(ref int a, ref int b)
        {
            if (a <= b)
                return false;
            int t = a;
            a = b;
            b = t;
            return true;
        }

        /// <summary>Moves (x2,y2) one unit further along the line from (x1,y1).</summary>
        public static void ExtendByOne(double x1, double y1, ref double x2, ref double y2)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len <= 0)
                return;
            x2 += dx / len;
            y2 += dy / len;
        }
    }
}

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

namespace Turtle
{
    public static partial class GeomUtil
    {
        /// <summary>The region's polys as closed subpaths, arcs kept as arcs.</summary>
        public static GFXPath RegionToPath(DALVEREX.Genamo.Region2d region)
        {
            GFXPath path = new GFXPath();
            foreach (DALVEREX.Genamo.Poly2d ply in region)
            {
                if (ply.NodeCount < 1)
                    continue;
                path.MoveTo(ply.Start.X, ply.Start.Y);
                foreach (DALVEREX.Genamo.Arc2d arc in ply)
                {
                    if (arc.Linear)
                        path.LineTo(arc.End.X, arc.End.Y);
                    else
                        path.ArcTo(arc.End.X, arc.End.Y, arc.Bulge);
                }
                if (ply.Closed)
                    path.CloseSubPath();
            }
            return path;
        }

        /// <summary>The bulge (the tangent of a quarter of the sweep) of an arc of the given sweep (radians, positive counter clockwise).</summary>
        public static double GetArcBulgeFromSweepAngle(double sweep)
        {
            return Math.Tan(sweep / 4);
        }
    }
}

namespace Turtle
{
    public static class MathUtil
    {
        public static bool Equals(double a, double b, double tol)
        {
            return Math.Abs(a - b) <= tol;
        }

        public static bool IsZero(double a, double tol)
        {
            return Math.Abs(a) <= tol;
        }

        /// <summary>Maps v linearly from [min1,max1] to [min2,max2].</summary>
        public static double Map(double v, double min1, double max1, double min2, double max2)
        {
            return min2 + (v - min1) * (max2 - min2) / (max1 - min1);
        }

        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double Clamp(double v, double min, double max)
        {
            return v < min ? min : (v > max ? max : v);
        }

        /// <summary>Direction from (x1,y1) to (x2,y2) in radians.</summary>
        public static double Angle(double x1, double y1, double x2, double y2)
        {
            return Math.Atan2(y2 - y1, x2 - x1);
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// One numbered object of the PDF file PainterPDF writes. Creating it registers it with the
    /// writer, which numbers objects from 1 in creation order; FinalOutput gives its bytes
    /// ("N 0 obj ... endobj") when the file is written.
    /// </summary>
    abstract class PDFObject
    {
        protected PainterPDF writer;
        public readonly int ID;
        /// <summary>Stream content, for objects that have a stream.</summary>
        internal List<byte> data = new List<byte>();

        protected PDFObject(PainterPDF writer)
        {
            this.writer = writer;
            writer.AllObjects.Add(this);
            ID = writer.AllObjects.Count;
        }

        /// <summary>The indirect reference to this object, "N 0 R".</summary>
        public string RefString
        {
            get { return StrUtil.Format(ID) + " 0 R"; }
        }

        /// <summary>Appends the line as ASCII bytes and a newline.</summary>
        public static void AppendLine(List<byte> output, string line)
        {
            foreach (char c in line)
                output.Add((byte)c);
            output.Add((byte)'\n');
        }

        public abstract List<byte> FinalOutput();
    }
}

namespace Turtle
{
    /// <summary>
    /// Base of every painter (screen, OpenGL, PDF). It keeps the drawing state and draws the
    /// curves, polylines, paths and text through the few primitives a backend must provide:
    /// DrawLine, FillPath, pixels and pictures. Coordinates are pixels, y up; the *T methods
    /// apply Transform first.
    /// </summary>
    public abstract partial class Painter : IDisposable
    {
        /// <summary>The dash array a Custom line style starts with: 9 on, 3 off.</summary>
        public static readonly double[] DefaultLineStyleDashes = { 9, 3 };

        private int color = 0;
        private double opacity = 1;
        private double linewidth = 0;
        private bool antigrain = false;
        private Rectangle2i clip = null;
        private Picture pattern = null;
        private Hatch hatch = Hatch.Cross;
        private double[] linestyledashes = DefaultLineStyleDashes;
        private LineStyle linestyle = LineStyle.Continuous;
        private FillStyle fillstyle = FillStyle.Solid;
        private EndCap endcaps = EndCap.Flat;
        private LineJoin linejoin = LineJoin.Bevel;
        private Transform2 transform = Transform2.Identity;
        private Transform2 patterntransform = Transform2.Identity;
        private FillMode fillmode = FillMode.EvenOdd;
        private string font = null;

        /// <summary>Buffer the curve clippers write visible pieces to (Clipper.ClipCircle ...).</summary>
        protected double[] clipbuffer = new double[1000];

        /// <summary>Filled regions brighten from left to right where the backend supports it.</summary>
        public bool SimpleGradient = false;

        /// <summary>Flattening tolerance in pixels for curves drawn by the base class.</summary>
        protected double FlattenTolerance = 0.25;

        #region Attributes
        public virtual string Info
        {
            get { return GetType().Name; }
        }

        public virtual int Color { get { return color; } set { color = value; } }
        public virtual double Opacity { get { return opacity; } set { opacity = value; } }
        public virtual double LineWidth { get { return linewidth; } set { linewidth = value; } }
        public virtual bool AntiGrain { get { return antigrain; } set { antigrain = value; } }

        /// <summary>The clip box; with no clip set it reads as the whole surface.</summary>
        public virtual Rectangle2i Clip
        {
            get { return clip ?? new Rectangle2i(0, 0, Width, Height); }
            set { clip = value == Rectangle2i.Empty ? null : value; }
        }

        // A picture or hatch set is the fill from then on (the program sets FillStyle back itself).
        public virtual Picture Pattern { get { return pattern; } set { pattern = value; if (value != null) fillstyle = FillStyle.Pattern; } }
        public virtual Hatch Hatch { get { return hatch; } set { hatch = value; fillstyle = FillStyle.Hatch; } }
        public virtual double[] LineStyleDashes { get { return linestyledashes; } set { linestyledashes = value; } }
        public virtual LineStyle LineStyle { get { return linestyle; } set { linestyle = value; } }
        public virtual FillStyle FillStyle { get { return fillstyle; } set { fillstyle = value; } }
        public virtual EndCap EndCaps { get { return endcaps; } set { endcaps = value; } }
        public virtual LineJoin LineJoin { get { return linejoin; } set { linejoin = value; } }
        public virtual Transform2 Transform { get { return transform; } set { transform = value ?? Transform2.Identity; } }
        public virtual Transform2 PatternTransform { get { return patterntransform; } set { patterntransform = value ?? Transform2.Identity; } }
        public virtual FillMode FillMode { get { return fillmode; } set { fillmode = value; } }
        public virtual string Font { get { return font; } set { font = value; } }

        /// <summary>The dash array of the current line style, null for continuous lines.</summary>
        protected double[] CurrentDashes
        {
            get
            {
                switch (LineStyle)
                {
                    case LineStyle.Dot: return new double[] { 3, 3 };
                    case LineStyle.Dash: return new double[] { 9, 3 };
                    case LineStyle.DashDot: return new double[] { 9, 3, 3, 3 };
                    case LineStyle.DashDotDot: return new double[] { 9, 3, 3, 3, 3, 3 };
                    case LineStyle.Custom: return LineStyleDashes;
                    default: return null;
                }
            }
        }
        #endregion

        #region Surface
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract void SetPixel(int x, int y, int rgb);
        public abstract int GetPixel(int x, int y);
        public abstract void Clear(int rgb);

        /// <summary>96 pixels per inch unless the backend knows better.</summary>
        public virtual void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
        {
            pixx = mmx / 25.4 * 96.0;
            pixy = mmy / 25.4 * 96.0;
        }

        public virtual void Flush()
        {
        }

        public abstract void Dispose();
        #endregion

        #region Lines and curves
        public abstract void DrawLine(double x1, double y1, double x2, double y2);

        public virtual void DrawLineT(double x1, double y1, double x2, double y2)
        {
            Transform.Apply(x1, y1, out x1, out y1, true);
            Transform.Apply(x2, y2, out x2, out y2, true);
            DrawLine(x1, y1, x2, y2);
        }

        /// <summary>A transformed line shaded from rgb1 to rgb2; this base draws it in rgb1.</summary>
        public virtual void DrawLineT(double x1, double y1, double x2, double y2, int rgb1, int rgb2)
        {
            int old = Color;
            Color = rgb1;
            DrawLineT(x1, y1, x2, y2);
            Color = old;
        }

        /// <summary>xy holds x,y pairs; dashes run on along the whole line.</summary>
        public virtual void DrawPolyLine(bool close, params double[] xy)
        {
            if (xy == null || xy.Length < 4)
                return;
            double[] dashes = CurrentDashes;
            if (dashes != null)
            {
                List<List<double>> parts;
                DashGenerator.MakePoly(close, xy, Math.Max(1, LineWidth), dashes, out parts);
                foreach (List<double> part in parts)
                    for (int i = 0; i + 3 < part.Count; i += 2)
                        DrawLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
                return;
            }
            for (int i = 0; i + 3 < xy.Length; i += 2)
                DrawLine(xy[i], xy[i + 1], xy[i + 2], xy[i + 3]);
            if (close)
                DrawLine(xy[xy.Length - 2], xy[xy.Length - 1], xy[0], xy[1]);
        }

        public virtual void DrawPolyLineT(bool close, params double[] xy)
        {
            DrawPolyLine(close, TransformXY(Transform, xy));
        }

        protected static double[] TransformXY(Transform2 t, double[] xy)
        {
            double[] r = new double[xy.Length];
            for (int i = 0; i + 1 < xy.Length; i += 2)
                t.Apply(xy[i], xy[i + 1], out r[i], out r[i + 1], true);
            return r;
        }

        private void DrawFlattened(Action<FlattenCallback> flatten, bool close)
        {
            List<double> pts = new List<double>();
            flatten(delegate(double x, double y, FlattenPathOp op) { pts.Add(x); pts.Add(y); });
            DrawPolyLine(close, pts.ToArray());
        }

        public virtual void DrawCircle(double cx, double cy, double radius)
        {
            DrawFlattened(cb =>
            {
                GeomUtil.FlattenArc(cx + radius, cy, cx - radius, cy, 1, true, FlattenTolerance, cb);
                GeomUtil.FlattenArc(cx - radius, cy, cx + radius, cy, 1, false, FlattenTolerance, cb);
            }, false);
        }

        public virtual void DrawArc(double x1, double y1, double x2, double y2, double bulge)
        {
            DrawFlattened(cb => GeomUtil.FlattenArc(x1, y1, x2, y2, bulge, true, FlattenTolerance, cb), false);
        }

        public virtual void DrawEllipse(double cx, double cy, double aradius, double bradius, double tilt)
        {
            DrawFlattened(cb => GeomUtil.FlattenEllipse(cx, cy, aradius, bradius, tilt, FlattenTolerance, true, cb), false);
        }

        public virtual void DrawEllipticArc(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
        {
            DrawFlattened(cb => GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, FlattenTolerance, true, cb), false);
        }
        #endregion

        #region Paths
        /// <summary>Strokes each subpath as a polyline; a Close op closes it.</summary>
        public virtual void DrawPath(GFXPath path)
        {
            StrokeFlattened(cb => path.Flatten(FlattenTolerance, cb));
        }

        public virtual void DrawPathT(GFXPath path)
        {
            StrokeFlattened(cb => path.TransformFlatten(FlattenTolerance, Transform, cb));
        }

        private void StrokeFlattened(Action<FlattenCallback> flatten)
        {
            List<double> pts = new List<double>();
            flatten(delegate(double x, double y, FlattenPathOp op)
            {
                if (op == FlattenPathOp.MoveTo)
                {
                    if (pts.Count >= 4)
                        DrawPolyLine(false, pts.ToArray());
                    pts.Clear();
                    pts.Add(x);
                    pts.Add(y);
                }
                else if (op == FlattenPathOp.Close)
                {
                    if (pts.Count >= 4)
                        DrawPolyLine(true, pts.ToArray());
                    pts.Clear();
                    pts.Add(x);
                    pts.Add(y);
                }
                else
                {
                    pts.Add(x);
                    pts.Add(y);
                }
            });
            if (pts.Count >= 4)
                DrawPolyLine(false, pts.ToArray());
        }

        /// <summary>Fills the path in pixel coordinates by the current FillMode.</summary>
        public abstract void FillPath(GFXPath path);

        public virtual void FillPathT(GFXPath path)
        {
            GFXPath p = new GFXPath();
            p.AppendPath(path);
            p.Transform(Transform);
            // A picture fill's pixels are units of the path's space, as the path is.
            Transform2 pt = PatternTransform;
            PatternTransform = pt * Transform;
            FillPath(p);
            PatternTransform = pt;
        }

        protected static GFXPath RectanglePath(double x1, double y1, double x2, double y2)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.LineTo(x2, y1);
            p.LineTo(x2, y2);
            p.LineTo(x1, y2);
            p.CloseSubPath();
            return p;
        }

        /// <summary>The corners are inclusive: x2 and y2 are filled too.</summary>
        public virtual void FillRectangle(double x1, double y1, double x2, double y2)
        {
            GFXUtil.Sort(ref x1, ref x2);
            GFXUtil.Sort(ref y1, ref y2);
            FillPath(RectanglePath(x1, y1, x2 + 1, y2 + 1));
        }

        public virtual void FillRectangleT(double x1, double y1, double x2, double y2)
        {
            FillPathT(RectanglePath(x1, y1, x2, y2));
        }

        /// <summary>Rows shade from y1color at y1 to y2color at y2.</summary>
        public virtual void FillGradientRectangle(double x1, double y1, double x2, double y2, int y1color, int y2color)
        {
            if (GFXUtil.Sort(ref y1, ref y2))
            {
                int t = y1color;
                y1color = y2color;
                y2color = t;
            }
            int old = Color;
            int n = Math.Max(1, (int)Math.Ceiling(y2 - y1));
            for (int i = 0; i <= n; i++)
            {
                double f = (double)i / n;
                Color = GFXUtil.EncodeRGB(
                    (byte)(GFXUtil.Red(y1color) + (GFXUtil.Red(y2color) - GFXUtil.Red(y1color)) * f),
                    (byte)(GFXUtil.Green(y1color) + (GFXUtil.Green(y2color) - GFXUtil.Green(y1color)) * f),
                    (byte)(GFXUtil.Blue(y1color) + (GFXUtil.Blue(y2color) - GFXUtil.Blue(y1color)) * f));
                FillRectangle(x1, y1 + i, x2, y1 + i);
            }
            Color = old;
        }

        public virtual void FillTriangle(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.LineTo(x2, y2);
            p.LineTo(x3, y3);
            p.CloseSubPath();
            FillPath(p);
        }

        public virtual void FillTriangleT(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            Transform.Apply(x1, y1, out x1, out y1, true);
            Transform.Apply(x2, y2, out x2, out y2, true);
            Transform.Apply(x3, y3, out x3, out y3, true);
            FillTriangle(x1, y1, x2, y2, x3, y3);
        }
        #endregion

        #region Compiled regions
        /// <summary>Draws a path made by CompileRegion: filled or outlined as it was compiled.</summary>
        public virtual void RenderCompiledRegion(CompiledGFXPath path)
        {
            if (path.Filled)
                FillPath(path.OriginalPath);
            else
                DrawPath(path.OriginalPath);
        }

        public virtual void RenderCompiledRegionT(CompiledGFXPath path)
        {
            if (path.Filled)
                FillPathT(path.OriginalPath);
            else
                DrawPathT(path.OriginalPath);
        }
        #endregion

        #region Pictures
        public abstract void DrawPicture(Picture p, double x, double y);

        /// <summary>
        /// Draws the picture into the box its corners are transformed to (scaled with the view); a
        /// turned or mirrored picture pixel by pixel, each taking the picture pixel it falls on.
        /// </summary>
        public virtual void DrawPictureT(Picture p, double x, double y)
        {
            Transform2 t = Transform;
            if (t.ay != 0 || t.bx != 0 || t.ax < 0 || t.by < 0)
            {
                SoftPicture sp = p.ToSoftPicture();
                Rectangle2 box = new Rectangle2();
                foreach (double[] c in new[] { new[] { x, y }, new[] { x + p.Width, y }, new[] { x, y + p.Height }, new[] { x + p.Width, y + p.Height } })
                {
                    double cx, cy;
                    t.Apply(c[0], c[1], out cx, out cy, true);
                    box.Append(cx, cy);
                }
                Rectangle2i clip = Clip;
                for (int j = (int)Math.Max(clip.YMin, Math.Floor(box.YMin)); j < Math.Min(clip.YMax, box.YMax); j++)
                    for (int i = (int)Math.Max(clip.XMin, Math.Floor(box.XMin)); i < Math.Min(clip.XMax, box.XMax); i++)
                    {
                        double u, v;
                        t.ApplyInverse(i + 0.5, j + 0.5, out u, out v, true);
                        if (u >= x && v >= y && u < x + p.Width && v < y + p.Height)
                            SetPixel(i, j, sp.GetPixel((int)(u - x), (int)(v - y)));
                    }
                return;
            }
            double x2, y2;
            Transform.Apply(x + p.Width, y + p.Height, out x2, out y2, true);
            Transform.Apply(x, y, out x, out y, true);
            Blit(p, (int)Math.Round(Math.Min(x, x2)), (int)Math.Round(Math.Min(y, y2)), (int)Math.Round(Math.Abs(x2 - x)), (int)Math.Round(Math.Abs(y2 - y)), 0, 0, p.Width, p.Height);
        }

        public abstract void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h);
        public abstract Picture CreatePictureFromSize(int width, int height);

        public virtual Picture CreatePictureFromStream(Stream str)
        {
            return CreatePictureFromSoftPicture(SoftPicture.FromStream(str));
        }

        public abstract Picture CreatePictureFromSoftPicture(SoftPicture img);

        public virtual Picture MakeCompatiblePicture(Picture p)
        {
            return CreatePictureFromSoftPicture(p.ToSoftPicture());
        }

        /// <summary>Copies the pixels of the box (x1,y1)-(x2,y2), inclusive, into pic.</summary>
        public virtual void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2)
        {
            GFXUtil.Sort(ref x1, ref x2);
            GFXUtil.Sort(ref y1, ref y2);
            SoftPicture sp = new SoftPicture(x2 - x1 + 1, y2 - y1 + 1);
            for (int y = y1; y <= y2; y++)
                for (int x = x1; x <= x2; x++)
                    sp.SetPixel(x - x1, y - y1, GetPixel(x, y));
            if (pic != null)
                pic.Dispose();
            pic = CreatePictureFromSoftPicture(sp);
        }
        #endregion
    }
}

namespace Turtle
{
    /// <summary>
    /// Paints through two painters at once (a screen painter and an extents recorder, say):
    /// attributes and drawing calls go to both; reads and pictures come from the first. The two
    /// painters stay the caller's to dispose.
    /// </summary>
    public class PainterAggregate : Painter
    {
        private readonly Painter a, b;

        public PainterAggregate(Painter a, Painter b)
        {
            this.a = a;
            // A plotter aggregate hands on to one painter: the second then only records extents.
            this.b = b ?? new PainterExtentsRecorder();
            // b takes a's state; a derived painter's overrides are not called before it is made.
            base.Color = this.b.Color = a.Color;
            base.LineWidth = this.b.LineWidth = a.LineWidth;
            base.Transform = this.b.Transform = a.Transform;
        }

        public override string Info { get { return a.Info; } }
        public override int Color { get { return base.Color; } set { base.Color = a.Color = b.Color = value; } }
        public override double Opacity { get { return base.Opacity; } set { base.Opacity = a.Opacity = b.Opacity = value; } }
        public override double LineWidth { get { return base.LineWidth; } set { base.LineWidth = a.LineWidth = b.LineWidth = value; } }
        public override bool AntiGrain { get { return base.AntiGrain; } set { base.AntiGrain = a.AntiGrain = b.AntiGrain = value; } }
        public override Rectangle2i Clip { get { return a.Clip; } set { base.Clip = a.Clip = b.Clip = value; } }
        public override Picture Pattern { get { return base.Pattern; } set { base.Pattern = a.Pattern = b.Pattern = value; } }
        public override Hatch Hatch { get { return base.Hatch; } set { base.Hatch = a.Hatch = b.Hatch = value; } }
        public override double[] LineStyleDashes { get { return base.LineStyleDashes; } set { base.LineStyleDashes = a.LineStyleDashes = b.LineStyleDashes = value; } }
        public override LineStyle LineStyle { get { return base.LineStyle; } set { base.LineStyle = a.LineStyle = b.LineStyle = value; } }
        public override FillStyle FillStyle { get { return base.FillStyle; } set { base.FillStyle = a.FillStyle = b.FillStyle = value; } }
        public override EndCap EndCaps { get { return base.EndCaps; } set { base.EndCaps = a.EndCaps = b.EndCaps = value; } }
        public override LineJoin LineJoin { get { return base.LineJoin; } set { base.LineJoin = a.LineJoin = b.LineJoin = value; } }
        public override Transform2 Transform { get { return base.Transform; } set { base.Transform = a.Transform = b.Transform = value; } }
        public override Transform2 PatternTransform { get { return base.PatternTransform; } set { base.PatternTransform = a.PatternTransform = b.PatternTransform = value; } }
        public override FillMode FillMode { get { return base.FillMode; } set { base.FillMode = a.FillMode = b.FillMode = value; } }
        public override string Font { get { return base.Font; } set { base.Font = a.Font = b.Font = value; } }

        public override int Width { get { return a.Width; } }
        public override int Height { get { return a.Height; } }
        public override void SetPixel(int x, int y, int rgb) { a.SetPixel(x, y, rgb); b.SetPixel(x, y, rgb); }
        public override int GetPixel(int x, int y) { return a.GetPixel(x, y); }
        public override void Clear(int rgb) { a.Clear(rgb); b.Clear(rgb); }
        public override void DrawLine(double x1, double y1, double x2, double y2) { a.DrawLine(x1, y1, x2, y2); b.DrawLine(x1, y1, x2, y2); }
        public override void DrawLineT(double x1, double y1, double x2, double y2) { a.DrawLineT(x1, y1, x2, y2); b.DrawLineT(x1, y1, x2, y2); }
        public override void DrawPolyLine(bool close, params double[] xy) { a.DrawPolyLine(close, xy); b.DrawPolyLine(close, xy); }
        public override void DrawPolyLineT(bool close, params double[] xy) { a.DrawPolyLineT(close, xy); b.DrawPolyLineT(close, xy); }
        public override void DrawCircle(double cx, double cy, double r) { a.DrawCircle(cx, cy, r); b.DrawCircle(cx, cy, r); }
        public override void DrawArc(double x1, double y1, double x2, double y2, double bulge) { a.DrawArc(x1, y1, x2, y2, bulge); b.DrawArc(x1, y1, x2, y2, bulge); }
        public override void DrawPath(GFXPath path) { a.DrawPath(path); b.DrawPath(path); }
        public override void DrawPathT(GFXPath path) { a.DrawPathT(path); b.DrawPathT(path); }
        public override void FillPath(GFXPath path) { a.FillPath(path); b.FillPath(path); }
        public override void FillPathT(GFXPath path) { a.FillPathT(path); b.FillPathT(path); }
        public override void FillRectangle(double x1, double y1, double x2, double y2) { a.FillRectangle(x1, y1, x2, y2); b.FillRectangle(x1, y1, x2, y2); }
        public override void RenderCompiledRegionT(CompiledGFXPath path) { a.RenderCompiledRegionT(path); b.RenderCompiledRegionT(path); }
        public override void DrawText(string txt, double x, double y, double size, double angle, TextAlign align) { a.DrawText(txt, x, y, size, angle, align); b.DrawText(txt, x, y, size, angle, align); }
        public override void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align) { a.DrawTextT(txt, x, y, size, angle, align); b.DrawTextT(txt, x, y, size, angle, align); }
        public override void DrawPicture(Picture p, double x, double y) { a.DrawPicture(p, x, y); b.DrawPicture(p, x, y); }
        public override void DrawPictureT(Picture p, double x, double y) { a.DrawPictureT(p, x, y); b.DrawPictureT(p, x, y); }
        public override void Blit(Picture p, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh) { a.Blit(p, dx, dy, dw, dh, sx, sy, sw, sh); b.Blit(p, dx, dy, dw, dh, sx, sy, sw, sh); }
        public override Picture CreatePictureFromSize(int width, int height) { return a.CreatePictureFromSize(width, height); }
        public override Picture CreatePictureFromStream(Stream str) { return a.CreatePictureFromStream(str); }
        public override Picture CreatePictureFromSoftPicture(SoftPicture img) { return a.CreatePictureFromSoftPicture(img); }
        public override Picture MakeCompatiblePicture(Picture p) { return a.MakeCompatiblePicture(p); }
        public override void CopyPicture(ref Picture pic, int x1, int y1, int x2, int y2) { a.CopyPicture(ref pic, x1, y1, x2, y2); }
        public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy) { a.MillimetersToPixels(mmx, mmy, out pixx, out pixy); }
        public override void Flush() { a.Flush(); b.Flush(); }
        public override void Dispose() { }
    }
}

namespace Turtle
{
    /// <summary>
    /// A painter without a surface: it only records the box, in pixel coordinates, that all it
    /// is asked to draw would cover (RecordedExtents). Nothing is clipped.
    /// </summary>
    public class PainterExtentsRecorder : Painter
    {
        public readonly Rectangle2 RecordedExtents = new Rectangle2();

        public override int Width { get { return 0; } }
        public override int Height { get { return 0; } }

        private void Record(double x, double y, double grow)
        {
            RecordedExtents.Append(x - grow, y - grow, x + grow, y + grow);
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            Record(x, y, 0);
            Record(x + 1, y + 1, 0);
        }

        public override int GetPixel(int x, int y)
        {
            return 0;
        }

        public override void Clear(int rgb)
        {
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            Record(x1, y1, LineWidth / 2);
            Record(x2, y2, LineWidth / 2);
        }

        public override void FillPath(GFXPath path)
        {
            Rectangle2 r = path.Extents;
            if (!r.Empty)
                RecordedExtents.Append(r.XMin, r.YMin, r.XMax, r.YMax);
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            RecordedExtents.Append(x, y, x + p.Width, y + p.Height);
        }

        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            RecordedExtents.Append(dst_x, dst_y, dst_x + dst_w, dst_y + dst_h);
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new SoftPicture(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return img;
        }

        public override void Dispose()
        {
        }
    }
}

namespace Turtle
{
    /// <summary>State helpers, marks and the transformed forms of the curve calls.</summary>
    public abstract partial class Painter
    {
        /// <summary>Free slot for the caller (the entity being drawn, for instance).</summary>
        public object Tag;

        public GraphicAttributes Save()
        {
            return new GraphicAttributes(this);
        }

        public void Restore(GraphicAttributes ga)
        {
            ga.Restore(this);
        }

        /// <summary>Back to the default attributes: black, opaque, thin, continuous, no transform, no clip.</summary>
        public void ResetAttributes()
        {
            GraphicAttributes.DefaultAttributes.Restore(this);
        }

        /// <summary>Puts t in front of the current transform, as a local transform.</summary>
        public void TransformBy(Transform2 t)
        {
            Transform = t * Transform;
        }

        public virtual Picture CreatePictureFromFile(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
                return CreatePictureFromStream(fs);
        }

        public virtual void DrawArcT(double x1, double y1, double x2, double y2, double bulge)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(x1, y1);
            p.ArcTo(x2, y2, bulge);
            DrawPathT(p);
        }

        public virtual void DrawCircleT(double cx, double cy, double radius)
        {
            GFXPath p = new GFXPath();
            p.MoveTo(cx + radius, cy);
            p.ArcTo(cx - radius, cy, 1);
            p.ArcTo(cx + radius, cy, 1);
            p.CloseSubPath();
            DrawPathT(p);
        }

        public virtual void DrawEllipseT(double cx, double cy, double aradius, double bradius, double tilt)
        {
            DrawEllipticArcT(cx, cy, aradius, bradius, tilt, 0, 2 * Math.PI);
        }

        public virtual void DrawEllipticArcT(double cx, double cy, double aradius, double bradius, double tilt, double startangle, double sweepangle)
        {
            GFXPath p = new GFXPath();
            bool first = true;
            GeomUtil.FlattenEllipticArc(cx, cy, aradius, bradius, tilt, startangle, sweepangle, FlattenTolerance / Math.Sqrt(Math.Abs(Transform.Determinant)), true,
                delegate(double x, double y, FlattenPathOp op)
                {
                    if (first) p.MoveTo(x, y); else p.LineTo(x, y);
                    first = false;
                });
            DrawPathT(p);
        }

        public virtual void DrawRectangleT(double x1, double y1, double x2, double y2)
        {
            DrawPathT(RectanglePath(x1, y1, x2, y2));
        }

        /// <summary>A mark of the given pixel size centred on (x,y); flags combine.</summary>
        public virtual void DrawMark(double x, double y, MarkType mark, double size)
        {
            double h = size / 2;
            if ((mark & MarkType.Pixel) != 0)
                SetPixel(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y), Color);
            if ((mark & MarkType.LargeCross) != 0)
            {
                DrawLine(0, y, Width, y);
                DrawLine(x, 0, x, Height);
            }
            if ((mark & MarkType.Cross) != 0)
            {
                DrawLine(x - h, y, x + h, y);
                DrawLine(x, y - h, x, y + h);
            }
            if ((mark & MarkType.DiagonalCross) != 0)
            {
                DrawLine(x - h, y - h, x + h, y + h);
                DrawLine(x - h, y + h, x + h, y - h);
            }
            if ((mark & MarkType.Slit) != 0)
                DrawLine(x, y - h, x, y + h);
            if ((mark & MarkType.Circle) != 0)
                DrawCircle(x, y, h);
            if ((mark & MarkType.Ellipsis) != 0)
                DrawEllipse(x, y, h, h / 2, 0);
            if ((mark & MarkType.Triangle) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x, y + h);
            if ((mark & MarkType.Diamond) != 0)
                DrawPolyLine(true, x - h, y, x, y - h, x + h, y, x, y + h);
            if ((mark & MarkType.Rectangle) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x + h, y + h, x - h, y + h);
            if ((mark & MarkType.FilledRectangle) != 0)
                FillRectangle(x - h, y - h, x + h, y + h);
            if ((mark & MarkType.Roof) != 0)
                DrawPolyLine(false, x - h, y, x, y + h, x + h, y);
            if ((mark & MarkType.Floor) != 0)
                DrawPolyLine(false, x - h, y, x, y - h, x + h, y);
            if ((mark & MarkType.Perpendicular) != 0)
            {
                DrawLine(x - h, y - h, x + h, y - h);
                DrawLine(x, y - h, x, y + h);
            }
            // the snap markers: endpoint, intersection, midpoint, ... of the point input
            if ((mark & (MarkType.SquareCorners | MarkType.SquareMidpoints)) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x + h, y + h, x - h, y + h);
            if ((mark & MarkType.SquareMidpoints) != 0)
            {
                DrawLine(x - h, y, x + h, y);
                DrawLine(x, y - h, x, y + h);
            }
            if ((mark & MarkType.LShapedCorners) != 0)
            {
                double q = h / 2;
                DrawPolyLine(false, x - h, y - q, x - h, y - h, x - q, y - h);
                DrawPolyLine(false, x + q, y - h, x + h, y - h, x + h, y - q);
                DrawPolyLine(false, x + h, y + q, x + h, y + h, x + q, y + h);
                DrawPolyLine(false, x - q, y + h, x - h, y + h, x - h, y + q);
            }
            if ((mark & MarkType.TriangleMidpoint) != 0)
                DrawPolyLine(true, x - h, y - h, x + h, y - h, x, y + h);
            if ((mark & MarkType.NSEWMidpoints) != 0)
            {
                DrawLine(x - h, y, x - h / 2, y);
                DrawLine(x + h / 2, y, x + h, y);
                DrawLine(x, y - h, x, y - h / 2);
                DrawLine(x, y + h / 2, x, y + h);
            }
            if ((mark & MarkType.DiamondMidpoint) != 0)
                DrawPolyLine(true, x - h, y, x, y - h, x + h, y, x, y + h);
            if ((mark & MarkType.Diagonals) != 0)
            {
                DrawLine(x - h, y - h, x + h, y + h);
                DrawLine(x - h, y + h, x + h, y - h);
            }
            if ((mark & (MarkType.CircleCorners | MarkType.CrossCenter)) != 0)
                DrawCircle(x, y, h);
            if ((mark & MarkType.CrossCenter) != 0)
            {
                DrawLine(x - h / 2, y, x + h / 2, y);
                DrawLine(x, y - h / 2, x, y + h / 2);
            }
            if ((mark & MarkType.HalfCircleWithCorner) != 0)
            {
                DrawArc(x - h, y, x + h, y, 1);
                DrawLine(x - h, y - h, x + h, y - h);
            }
            if ((mark & MarkType.WarningMark) != 0)
            {
                DrawLine(x, y - h / 2, x, y + h);
                DrawLine(x, y - h, x, y - h * 0.8);
            }
            if ((mark & MarkType.Annulus) != 0)
            {
                DrawCircle(x, y, h);
                DrawCircle(x, y, h / 2);
            }
            if ((mark & MarkType.Star5) != 0)
                DrawStar(x, y, h, 5);
            if ((mark & MarkType.Star6) != 0)
                DrawStar(x, y, h, 6);
        }

        /// <summary>A star of n points around x, y: a line from each point to the next but one.</summary>
        void DrawStar(double x, double y, double r, int n)
        {
            for (int i = 0; i < n; i++)
            {
                double a1 = Math.PI / 2 + 2 * Math.PI * i / n, a2 = Math.PI / 2 + 2 * Math.PI * (i + 2) / n;
                DrawLine(x + r * Math.Cos(a1), y + r * Math.Sin(a1), x + r * Math.Cos(a2), y + r * Math.Sin(a2));
            }
        }

        /// <summary>The mark at the transformed point; its size stays in pixels.</summary>
        public virtual void DrawMarkT(double x, double y, MarkType mark, double size)
        {
            Transform.Apply(x, y, out x, out y, true);
            DrawMark(x, y, mark, size);
        }

        /// <summary>The axis-aligned box of the text: xmin, ymin, xmax, ymax.</summary>
        public virtual double[] GetTextBox(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            double[] b = GetTextBounds(txt, x, y, size, angle, align);
            Rectangle2 r = new Rectangle2();
            for (int i = 0; i < 8; i += 2)
                r.Append(b[i], b[i + 1]);
            return new double[] { r.XMin, r.YMin, r.XMax, r.YMax };
        }

        /// <summary>The colour of the given red, green and blue (0..255), as a 0xRRGGBB int.</summary>
        public static int RGB(int r, int g, int b)
        {
            return GFXUtil.EncodeRGB((byte)r, (byte)g, (byte)b);
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Painter drawing on a PictureGDIPlus through GDI+. Painter coordinates are y up, so the
    /// picture's rows are flipped: pixel row y is image row Height - 1 - y. Also holds the
    /// conversions between GFXPath and GDI+ paths that the other painters use for text.
    /// </summary>
    public class PainterGDIPlus : Painter
    {
        private readonly Bitmap bitmap;
        private readonly Graphics gfx;
        private readonly bool ownsgfx;
        private readonly int width, height;

        public PainterGDIPlus(PictureGDIPlus pic)
            : this(Graphics.FromImage(pic.Image), true, pic.Width, pic.Height)
        {
            bitmap = pic.Image as Bitmap;
        }

        /// <summary>Paints on the caller's Graphics, which stays the caller's.</summary>
        public PainterGDIPlus(Graphics g)
            : this(g, false, (int)g.VisibleClipBounds.Width, (int)g.VisibleClipBounds.Height)
        {
        }

        /// <summary>Paints on the control's client area.</summary>
        public PainterGDIPlus(System.Windows.Forms.Control control)
            : this(control.CreateGraphics(), true, control.ClientSize.Width, control.ClientSize.Height)
        {
        }

        /// <summary>A painter on a one-pixel bitmap, for measuring text and fonts.</summary>
        public PainterGDIPlus(bool offscreen)
            : this(new PictureGDIPlus(1, 1))
        {
        }

        private PainterGDIPlus(Graphics g, bool ownsgfx, int width, int height)
        {
            gfx = g;
            this.ownsgfx = ownsgfx;
            this.width = width;
            this.height = height;
            gfx.Transform = new Matrix(1, 0, 0, -1, 0, height);
        }

        public static Matrix TransformToMatrix(Transform2 tm)
        {
            return new Matrix((float)tm.ax, (float)tm.ay, (float)tm.bx, (float)tm.by, (float)tm.tx, (float)tm.ty);
        }

        /// <summary>The GDI+ path as a GFXPath: lines, cubic Beziers, closed figures.</summary>
        public static GFXPath GetGFXPath(GraphicsPath gp)
        {
            GFXPath path = new GFXPath();
            if (gp.PointCount == 0)
                return path;
            PointF[] pts = gp.PathPoints;
            byte[] types = gp.PathTypes;
            for (int i = 0; i < pts.Length; i++)
            {
                int t = types[i] & (int)PathPointType.PathTypeMask;
                if (t == (int)PathPointType.Start)
                    path.MoveTo(pts[i].X, pts[i].Y);
                else if (t == (int)PathPointType.Bezier3 && i + 2 < pts.Length)
                {
                    path.BezierTo(pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, pts[i + 2].X, pts[i + 2].Y);
                    i += 2;
                }
                else
                    path.LineTo(pts[i].X, pts[i].Y);
                if ((types[i] & (int)PathPointType.CloseSubpath) != 0)
                    path.CloseSubPath();
            }
            return path;
        }

        /// <summary>The GFXPath flattened into a GDI+ path.</summary>
        public static GraphicsPath GetGraphicsPath(GFXPath path)
        {
            GraphicsPath gp = new GraphicsPath();
            PointF last = PointF.Empty;
            bool open = false;
            path.Flatten(0.25, delegate(double x, double y, FlattenPathOp op)
            {
                PointF p = new PointF((float)x, (float)y);
                if (op == FlattenPathOp.MoveTo)
                {
                    gp.StartFigure();
                    open = false;
                }
                else
                {
                    gp.AddLine(last, p);
                    open = true;
                    if (op == FlattenPathOp.Close)
                    {
                        gp.CloseFigure();
                        open = false;
                    }
                }
                last = p;
            });
            return gp;
        }

        System.Drawing.Color DrawColor
        {
            get { return System.Drawing.Color.FromArgb((int)(Math.Max(0, Math.Min(1, Opacity)) * 255), System.Drawing.Color.FromArgb(Color & 0xFFFFFF)); }
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override Rectangle2i Clip
        {
            get { return base.Clip; }
            set
            {
                base.Clip = value;
                Rectangle2i c = Clip;
                gfx.SetClip(new RectangleF(c.XMin, c.YMin, c.Width, c.Height));
            }
        }

        public override bool AntiGrain
        {
            get { return base.AntiGrain; }
            set
            {
                base.AntiGrain = value;
                gfx.SmoothingMode = value ? SmoothingMode.AntiAlias : SmoothingMode.None;
            }
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            if (bitmap == null)
            {
                using (Brush b = new SolidBrush(System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb)))
                    gfx.FillRectangle(b, x, y, 1, 1);
            }
            else if (x >= 0 && y >= 0 && x < Width && y < Height)
                bitmap.SetPixel(x, Height - 1 - y, System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb));
        }

        public override int GetPixel(int x, int y)
        {
            // Only a bitmap can be read back.
            if (bitmap == null)
                return 0;
            return bitmap.GetPixel(x, Height - 1 - y).ToArgb() & 0xFFFFFF;
        }

        /// <summary>The colour everywhere; -1 clears to transparent (as the image dumper asks for it).</summary>
        public override void Clear(int rgb)
        {
            gfx.Clear(rgb == -1 ? System.Drawing.Color.Transparent : System.Drawing.Color.FromArgb(unchecked((int)0xFF000000) | rgb));
        }

        /// <summary>A pen of the current colour, width and dashes (GDI+ scales dashes by the width).</summary>
        private Pen CreatePen()
        {
            Pen pen = new Pen(DrawColor, (float)Math.Max(1, LineWidth));
            double[] dashes = CurrentDashes;
            if (dashes != null)
                pen.DashPattern = Array.ConvertAll(dashes, d => (float)Math.Max(d, 0.01));
            return pen;
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            using (Pen pen = CreatePen())
                gfx.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public override void DrawPolyLine(bool close, params double[] xy)
        {
            if (xy == null || xy.Length < 4)
                return;
            PointF[] pts = new PointF[xy.Length / 2];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new PointF((float)xy[2 * i], (float)xy[2 * i + 1]);
            using (Pen pen = CreatePen())
            {
                if (close)
                    gfx.DrawPolygon(pen, pts);
                else
                    gfx.DrawLines(pen, pts);
            }
        }

        /// <summary>A solid, hatch or picture brush for the current fill style.</summary>
        private Brush CreateBrush()
        {
            if (FillStyle == FillStyle.Hatch)
            {
                HatchStyle hs;
                switch (Hatch)
                {
                    case Hatch.Horizontal: hs = HatchStyle.Horizontal; break;
                    case Hatch.Vertical: hs = HatchStyle.Vertical; break;
                    case Hatch.ForwardDiagonal: hs = HatchStyle.ForwardDiagonal; break;
                    case Hatch.BackwardDiagonal: hs = HatchStyle.BackwardDiagonal; break;
                    case Hatch.Cross: hs = HatchStyle.Cross; break;
                    case Hatch.DiagonalCross: hs = HatchStyle.DiagonalCross; break;
                    default: hs = HatchStyle.LargeCheckerBoard; break;
                }
                return new HatchBrush(hs, DrawColor, System.Drawing.Color.Transparent);
            }
            if (FillStyle == FillStyle.Pattern && Pattern != null)
            {
                PictureGDIPlus pp = Pattern as PictureGDIPlus ?? new PictureGDIPlus(Pattern.ToSoftPicture());
                TextureBrush tb = new TextureBrush(pp.Image, WrapMode.Tile);
                // The bitmap is stored top row first; mirrored so its bottom row sits at y = 0.
                Matrix m = new Matrix(1, 0, 0, -1, 0, pp.Height);
                m.Multiply(TransformToMatrix(PatternTransform), MatrixOrder.Append);
                tb.Transform = m;
                return tb;
            }
            return new SolidBrush(DrawColor);
        }

        public override void FillPath(GFXPath path)
        {
            using (GraphicsPath gp = GetGraphicsPath(path))
            using (Brush b = CreateBrush())
            {
                gp.FillMode = FillMode == FillMode.EvenOdd ? System.Drawing.Drawing2D.FillMode.Alternate : System.Drawing.Drawing2D.FillMode.Winding;
                gfx.FillPath(b, gp);
            }
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            Blit(p, (int)x, (int)y, p.Width, p.Height, 0, 0, p.Width, p.Height);
        }

        /// <summary>The picture at (x,y), one unit per picture pixel, through the transform (turned, mirrored).</summary>
        public override void DrawPictureT(Picture p, double x, double y)
        {
            PictureGDIPlus gp = p as PictureGDIPlus ?? new PictureGDIPlus(p.ToSoftPicture());
            // The image's upper left, upper right and lower left corners, on the flipped rows.
            PointF[] pts = new PointF[3];
            double[] c = { x, y + p.Height, x + p.Width, y + p.Height, x, y };
            for (int i = 0; i < 3; i++)
            {
                double px, py;
                Transform.Apply(c[2 * i], c[2 * i + 1], out px, out py, true);
                pts[i] = new PointF((float)px, (float)(Height - py));
            }
            GraphicsState st = gfx.Save();
            gfx.ResetTransform();
            gfx.DrawImage(gp.Image, pts);
            gfx.Restore(st);
            if (gp != p)
                gp.Dispose();
        }

        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            PictureGDIPlus gp = p as PictureGDIPlus ?? new PictureGDIPlus(p.ToSoftPicture());
            // Drawn unflipped: both boxes are given bottom-up, the image is stored top-down.
            GraphicsState st = gfx.Save();
            gfx.ResetTransform();
            gfx.DrawImage(gp.Image, new Rectangle(dst_x, Height - dst_y - dst_h, dst_w, dst_h),
                new Rectangle(src_x, p.Height - src_y - src_h, src_w, src_h), GraphicsUnit.Pixel);
            gfx.Restore(st);
            if (gp != p)
                gp.Dispose();
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new PictureGDIPlus(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return new PictureGDIPlus(img);
        }

        public override void Flush()
        {
            gfx.Flush();
        }

        public override void Dispose()
        {
            if (ownsgfx)
                gfx.Dispose();
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Records what is painted on it into a PictureMetafile: color, opacity, line width and style,
    /// paths (the T calls keep their coordinates, so the target's transform applies when played),
    /// lines and marks. It has no pixels.
    /// </summary>
    public class PainterMetafile : Painter
    {
        private readonly PictureMetafile mf;

        public PainterMetafile(PictureMetafile mf)
        {
            this.mf = mf;
        }

        private void Add(Action<Painter, MetafilePlayFlags> play)
        {
            mf.Records.Add(new MetafileRecord(play));
        }

        public override int Color
        {
            get { return base.Color; }
            set { base.Color = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoColorChange) == 0) p.Color = value; }); }
        }

        public override double Opacity
        {
            get { return base.Opacity; }
            set { base.Opacity = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoOpacityChange) == 0) p.Opacity = value; }); }
        }

        public override double LineWidth
        {
            get { return base.LineWidth; }
            set { base.LineWidth = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoLineStyleChange) == 0) p.LineWidth = value; }); }
        }

        public override LineStyle LineStyle
        {
            get { return base.LineStyle; }
            set { base.LineStyle = value; Add((p, f) => { if ((f & MetafilePlayFlags.NoLineStyleChange) == 0) p.LineStyle = value; }); }
        }

        public override void DrawPathT(GFXPath path) { Add((p, f) => p.DrawPathT(path)); }
        public override void FillPath(GFXPath path) { Add((p, f) => p.FillPath(path)); }
        public override void DrawLine(double x1, double y1, double x2, double y2) { Add((p, f) => p.DrawLine(x1, y1, x2, y2)); }
        public override void DrawMarkT(double x, double y, MarkType mark, double size) { Add((p, f) => p.DrawMarkT(x, y, mark, size)); }

        public override int Width { get { return 0; } }
        public override int Height { get { return 0; } }
        public override void SetPixel(int x, int y, int rgb) { throw new NotSupportedException(); }
        public override int GetPixel(int x, int y) { throw new NotSupportedException(); }
        public override void Clear(int rgb) { throw new NotSupportedException(); }
        public override void DrawPicture(Picture p, double x, double y) { throw new NotSupportedException(); }
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h) { throw new NotSupportedException(); }
        public override Picture CreatePictureFromSize(int width, int height) { throw new NotSupportedException(); }
        public override Picture CreatePictureFromSoftPicture(SoftPicture img) { throw new NotSupportedException(); }
        public override void Dispose() { }
    }
}

namespace Turtle
{
    /// <summary>
    /// Painter that writes one PDF page. A pixel is one PDF point (1/72 inch), origin at the
    /// paper's lower left, so painter coordinates go into the content stream unchanged. The file
    /// is written on Dispose.
    /// </summary>
    public class PainterPDF : Painter
    {
        internal readonly List<PDFObject> AllObjects = new List<PDFObject>();
        public readonly double PaperWidthMM, PaperHeightMM;
        private readonly string filename;
        private readonly PDFObjectCatalog catalog;
        private readonly PDFObjectPage page;
        private bool clipping = false;
        private bool disposed = false;

        public PainterPDF(string filename, PaperSize paper, bool landscape)
        {
            this.filename = filename;
            double w, h;
            PaperSizeMM(paper, out w, out h);
            PaperWidthMM = landscape ? h : w;
            PaperHeightMM = landscape ? w : h;
            PDFObjectPages pages = new PDFObjectPages(this);
            catalog = new PDFObjectCatalog(this, pages);
            page = pages.AddPage();
        }

        /// <summary>Portrait width and height of the paper in millimetres.</summary>
        public static void PaperSizeMM(PaperSize paper, out double w, out double h)
        {
            switch (paper)
            {
                case PaperSize.A0: w = 841; h = 1189; break;
                case PaperSize.A1: w = 594; h = 841; break;
                case PaperSize.A2: w = 420; h = 594; break;
                case PaperSize.A3: w = 297; h = 420; break;
                case PaperSize.A5: w = 148; h = 210; break;
                case PaperSize.Letter: w = 216; h = 279; break;
                case PaperSize.Legal: w = 216; h = 356; break;
                default: w = 210; h = 297; break;
            }
        }

        /// <summary>A number as PDF writes it: invariant culture, at most four decimals.</summary>
        public static string RTOS(double d)
        {
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private void Emit(string s)
        {
            PDFObject.AppendLine(page.Contents.data, s);
        }

        private string ColorString(int rgb)
        {
            return RTOS(GFXUtil.Red(rgb) / 255.0) + " " + RTOS(GFXUtil.Green(rgb) / 255.0) + " " + RTOS(GFXUtil.Blue(rgb) / 255.0);
        }

        /// <summary>Sets colour, width, caps, joins and dashes for a stroke.</summary>
        private void StrokeState()
        {
            Emit(ColorString(Color) + " RG");
            Emit(RTOS(LineWidth) + " w");
            Emit((EndCaps == EndCap.Round ? "1" : EndCaps == EndCap.Square ? "2" : "0") + " J");
            Emit((LineJoin == LineJoin.Round ? "1" : LineJoin == LineJoin.Bevel ? "2" : "0") + " j");
            double[] dashes = CurrentDashes;
            if (dashes == null)
                Emit("[] 0 d");
            else
            {
                double scale = Math.Max(1, LineWidth);
                StringBuilder sb = new StringBuilder("[");
                foreach (double d in dashes)
                    sb.Append(RTOS(d * scale)).Append(' ');
                Emit(sb.ToString().TrimEnd() + "] 0 d");
            }
        }

        public override int Width { get { return (int)Math.Round(PaperWidthMM * 72 / 25.4); } }
        public override int Height { get { return (int)Math.Round(PaperHeightMM * 72 / 25.4); } }

        public override void MillimetersToPixels(double mmx, double mmy, out double pixx, out double pixy)
        {
            pixx = mmx * 72 / 25.4;
            pixy = mmy * 72 / 25.4;
        }

        /// <summary>The clip box is set in a saved graphics state, restored when it changes.</summary>
        public override Rectangle2i Clip
        {
            get { return base.Clip; }
            set
            {
                base.Clip = value;
                if (clipping)
                    Emit("Q");
                clipping = value != null && value != Rectangle2i.Empty;
                if (clipping)
                    Emit("q " + value.XMin + " " + value.YMin + " " + value.Width + " " + value.Height + " re W n");
            }
        }

        public override void SetPixel(int x, int y, int rgb)
        {
            Emit(ColorString(rgb) + " rg " + x + " " + y + " 1 1 re f");
        }

        /// <summary>A PDF page can't be read back; unpainted paper is white.</summary>
        public override int GetPixel(int x, int y)
        {
            return 0xFFFFFF;
        }

        public override void Clear(int rgb)
        {
            Emit(ColorString(rgb) + " rg 0 0 " + Width + " " + Height + " re f");
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            StrokeState();
            Emit(RTOS(x1) + " " + RTOS(y1) + " m " + RTOS(x2) + " " + RTOS(y2) + " l S");
        }

        /// <summary>One stroked PDF path; the dashes run on along it.</summary>
        public override void DrawPolyLine(bool close, params double[] xy)
        {
            if (xy == null || xy.Length < 4)
                return;
            StrokeState();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < xy.Length; i += 2)
                sb.Append(RTOS(xy[i])).Append(' ').Append(RTOS(xy[i + 1])).Append(i == 0 ? " m\n" : " l\n");
            sb.Append(close ? "s" : "S");
            Emit(sb.ToString());
        }

        /// <summary>The flattened path as PDF path operators, closing subpaths with h.</summary>
        private string PathString(GFXPath path)
        {
            StringBuilder sb = new StringBuilder();
            path.Flatten(FlattenTolerance, delegate(double x, double y, FlattenPathOp op)
            {
                if (op == FlattenPathOp.Close)
                    sb.Append("h\n");
                else
                    sb.Append(RTOS(x)).Append(' ').Append(RTOS(y)).Append(op == FlattenPathOp.MoveTo ? " m\n" : " l\n");
            });
            return sb.ToString();
        }

        public override void DrawPath(GFXPath path)
        {
            StrokeState();
            Emit(PathString(path) + "S");
        }

        /// <summary>The tiling pattern for the current hatch, as lines of PDF code in an 8 by 8 cell.</summary>
        private PDFObjectPattern HatchPattern()
        {
            List<string> code = new List<string>();
            code.Add(ColorString(Color) + " RG 0.5 w");
            switch (Hatch)
            {
                case Hatch.Horizontal: code.Add("0 2 m 8 2 l 0 6 m 8 6 l S"); break;
                case Hatch.Vertical: code.Add("2 0 m 2 8 l 6 0 m 6 8 l S"); break;
                case Hatch.ForwardDiagonal: code.Add("0 8 m 8 0 l S"); break;
                case Hatch.BackwardDiagonal: code.Add("0 0 m 8 8 l S"); break;
                case Hatch.Cross: code.Add("0 2 m 8 2 l 0 6 m 8 6 l 2 0 m 2 8 l 6 0 m 6 8 l S"); break;
                case Hatch.DiagonalCross: code.Add("0 8 m 8 0 l 0 0 m 8 8 l S"); break;
                default: code.Add(ColorString(Color) + " rg 0 0 4 4 re 4 4 4 4 re f"); break;
            }
            return PDFObjectPattern.FindOrCreatePattern(this, 8, 8, code.ToArray());
        }

        /// <summary>The tiling pattern that repeats the Pattern picture, one point per pixel.</summary>
        private PDFObjectPattern PicturePattern()
        {
            PDFObjectImage img = new PDFObjectImage(this, Pattern);
            PDFObjectPattern pat = PDFObjectPattern.FindOrCreatePattern(this, Pattern.Width, Pattern.Height,
                "q " + Pattern.Width + " 0 0 " + Pattern.Height + " 0 0 cm /" + img.ResourceName + " Do Q");
            pat.AddResource(img);
            return pat;
        }

        public override void FillPath(GFXPath path)
        {
            PDFObjectPattern pat = null;
            if (FillStyle == FillStyle.Hatch)
                pat = HatchPattern();
            else if (FillStyle == FillStyle.Pattern && Pattern != null)
                pat = PicturePattern();
            if (pat != null)
            {
                page.AddResource(pat);
                Emit("/Pattern cs /" + pat.ResourceName + " scn");
            }
            else
                Emit(ColorString(Color) + " rg");
            Emit(PathString(path) + (FillMode == FillMode.EvenOdd ? "f*" : "f"));
        }

        /// <summary>The picture at (x,y), one point per picture pixel.</summary>
        public override void DrawPicture(Picture p, double x, double y)
        {
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            Emit("q " + p.Width + " 0 0 " + p.Height + " " + RTOS(x) + " " + RTOS(y) + " cm /" + img.ResourceName + " Do Q");
        }

        /// <summary>The picture at (x,y), one unit per picture pixel, through the transform (turned, mirrored).</summary>
        public override void DrawPictureT(Picture p, double x, double y)
        {
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            Transform2 t = Transform2.Stretch(p.Width, p.Height) * Transform2.Translate(x, y) * Transform;
            Emit("q " + RTOS(t.ax) + " " + RTOS(t.ay) + " " + RTOS(t.bx) + " " + RTOS(t.by) + " " + RTOS(t.tx) + " " + RTOS(t.ty) + " cm /" + img.ResourceName + " Do Q");
        }

        /// <summary>The source box of p scaled onto the destination box.</summary>
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            if (src_w <= 0 || src_h <= 0)
                return;
            PDFObjectImage img = new PDFObjectImage(this, p);
            page.AddResource(img);
            double sx = (double)dst_w / src_w, sy = (double)dst_h / src_h;
            Emit("q " + dst_x + " " + dst_y + " " + dst_w + " " + dst_h + " re W n " +
                RTOS(p.Width * sx) + " 0 0 " + RTOS(p.Height * sy) + " " + RTOS(dst_x - src_x * sx) + " " + RTOS(dst_y - src_y * sy) +
                " cm /" + img.ResourceName + " Do Q");
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new SoftPicture(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            return img;
        }

        /// <summary>Writes the file: header, objects, cross-reference table, trailer.</summary>
        public override void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (clipping)
                Emit("Q");
            List<byte> file = new List<byte>();
            PDFObject.AppendLine(file, "%PDF-1.4");
            List<int> offsets = new List<int>();
            // Objects made while writing (none today) would be missed, so iterate a copy.
            foreach (PDFObject obj in AllObjects.ToArray())
            {
                offsets.Add(file.Count);
                file.AddRange(obj.FinalOutput());
            }
            int xref = file.Count;
            PDFObject.AppendLine(file, "xref");
            PDFObject.AppendLine(file, "0 " + StrUtil.Format(offsets.Count + 1));
            PDFObject.AppendLine(file, "0000000000 65535 f ");
            foreach (int off in offsets)
                PDFObject.AppendLine(file, off.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n ");
            PDFObject.AppendLine(file, "trailer");
            PDFObject.AppendLine(file, "<< /Size " + StrUtil.Format(offsets.Count + 1) + " /Root " + catalog.RefString + " >>");
            PDFObject.AppendLine(file, "startxref");
            PDFObject.AppendLine(file, StrUtil.Format(xref));
            PDFObject.AppendLine(file, "%%EOF");
            File.WriteAllBytes(filename, file.ToArray());
        }
    }

    /// <summary>The document catalog, the root the trailer points to.</summary>
    class PDFObjectCatalog : PDFObject
    {
        private readonly PDFObjectPages pages;

        public PDFObjectCatalog(PainterPDF writer, PDFObjectPages pages) : base(writer)
        {
            this.pages = pages;
        }

        public override List<byte> FinalOutput()
        {
            List<byte> output = new List<byte>();
            AppendLine(output, StrUtil.Format(ID) + " 0 obj");
            AppendLine(output, "<< /Type /Catalog /Pages " + pages.RefString + " >>");
            AppendLine(output, "endobj");
            return output;
        }
    }
}

namespace Turtle
{
    public abstract partial class Painter
    {
        /// <summary>
        /// Prepares a region for repeated drawing. The base keeps it as a path; backends may add
        /// their own compiled form.
        /// </summary>
        public virtual CompiledGFXPath CompileRegion(DALVEREX.Genamo.Region2d region, bool filled)
        {
            return new CompiledGFXPath(GeomUtil.RegionToPath(region), null, filled);
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Text for every painter. A TrueType font name ("Arial,bold") is laid out by GDI+ and
    /// filled; an SHX font ("file://path.shx") is built from its stroke glyphs and drawn as
    /// lines. Text size is the height of a capital letter.
    /// </summary>
    public abstract partial class Painter
    {
        static Bitmap measurebitmap;
        static Dictionary<string, SHXFont> shxfonts = new Dictionary<string, SHXFont>();
        static Dictionary<SHXFont, Dictionary<int, GFNGlyph>> shxglyphs = new Dictionary<SHXFont, Dictionary<int, GFNGlyph>>();

        /// <summary>
        /// The TrueType font the name gives, or null for an SHX font (a font name GDI+ doesn't
        /// know may still give a substitute, so SHX names are looked at first). No name (the
        /// default state) is the basic font, Arial, as the program names it.
        /// </summary>
        private CachedFont TrueTypeFont()
        {
            if (FindSHXFont(Font) != null)
                return null;
            string name = string.IsNullOrEmpty(Font) ? "Arial" : Font;
            // The program's font ids carry their style after "::" ("Arial::BI": bold, italic).
            int style = name.IndexOf("::");
            if (style >= 0)
                name = name.Substring(0, style) + "," + (name.IndexOf('B', style) > 0 ? " bold" : "") + (name.IndexOf('I', style) > 0 ? " italic" : "");
            return FontUtils.FindOrCreateFont(name);
        }

        /// <summary>A Graphics to measure text with; disposed by the caller.</summary>
        protected static Graphics CreateMeasureGraphics()
        {
            if (measurebitmap == null)
                measurebitmap = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(measurebitmap);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            return g;
        }

        /// <summary>The SHX font the name points to, or null. Read files are kept.</summary>
        internal static SHXFont FindSHXFont(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string file = name.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? name.Substring(7) : name;
            if (!file.EndsWith(".shx", StringComparison.OrdinalIgnoreCase))
                return null;
            SHXFont f;
            if (shxfonts.TryGetValue(file, out f))
                return f;
            try
            {
                f = SHXFont.Read(file);
            }
            catch (Exception)
            {
                f = null;
            }
            shxfonts[file] = f;
            return f;
        }

        static GFNGlyph GetGlyph(SHXFont f, int rune)
        {
            Dictionary<int, GFNGlyph> glyphs;
            if (!shxglyphs.TryGetValue(f, out glyphs))
                shxglyphs[f] = glyphs = new Dictionary<int, GFNGlyph>();
            GFNGlyph g;
            if (!glyphs.TryGetValue(rune, out g))
            {
                double dx;
                GFXPath path = f.RawGetGlyph(rune, out dx);
                glyphs[rune] = g = new GFNGlyph(path, dx);
            }
            return g;
        }

        /// <summary>Capital height of the SHX font in its own units.</summary>
        static double SHXUnit(SHXFont f)
        {
            return f.BaseUp > 0 ? f.BaseUp : 1;
        }

        static double SHXWidth(SHXFont f, string txt)
        {
            double w = 0;
            foreach (char c in txt)
                w += GetGlyph(f, c).DX;
            return w / SHXUnit(f);
        }

        /// <summary>Text-space to drawing-space transform for SHX text of unit capital height.</summary>
        static Transform2 SHXTextTransform(SHXFont f, string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            double dx = 0, dy;
            if ((align & TextAlign.Baseline) != 0)
                dy = 0;
            else if ((align & TextAlign.Middle) != 0)
                dy = -0.5;
            else if ((align & TextAlign.Top) != 0)
                dy = -1;
            else
                dy = f.BaseDown / SHXUnit(f);
            if ((align & TextAlign.Center) != 0)
                dx = -SHXWidth(f, txt) / 2;
            else if ((align & TextAlign.Right) != 0)
                dx = -SHXWidth(f, txt);
            Transform2 tran = Transform2.Translate(dx, dy) * Transform2.Scale(size) * Transform2.Rotate(angle) * Transform2.Translate(x, y);
            return t != null ? tran * t : tran;
        }

        public GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            return GetTextPath(txt, x, y, size, angle, align, null);
        }

        public virtual GFXPath GetTextPath(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                using (Graphics gfx = CreateMeasureGraphics())
                using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    Transform2 fontt = FontUtils.GetTextTransform(cf, gfx, txt, x, y, size, angle, align, t);
                    gp.AddString(txt, cf.Font.FontFamily, (int)cf.Font.Style, cf.Font.Size,
                        new PointF(0, 0), StringFormat.GenericTypographic);
                    gp.Transform(PainterGDIPlus.TransformToMatrix(fontt));
                    return PainterGDIPlus.GetGFXPath(gp);
                }
            }
            GFXPath path = new GFXPath();
            SHXFont f = FindSHXFont(Font);
            if (f == null || string.IsNullOrEmpty(txt))
                return path;
            Transform2 tt = SHXTextTransform(f, txt, x, y, size, angle, align, t);
            double unit = SHXUnit(f);
            double penx = 0;
            foreach (char c in txt)
            {
                GFNGlyph g = GetGlyph(f, c);
                GFXPath gp = new GFXPath();
                gp.AppendPath(g.Path);
                gp.Transform(Transform2.Translate(penx, 0) * Transform2.Scale(1 / unit) * tt);
                path.AppendPath(gp);
                penx += g.DX;
            }
            return path;
        }

        private void InternalDrawText(string txt, double x, double y, double size, double angle, TextAlign align, Transform2 t)
        {
            GFXPath path = GetTextPath(txt, x, y, size, angle, align, t);
            if (TrueTypeFont() != null)
            {
                FillMode old = FillMode;
                FillMode = FillMode.NonZero;
                FillPath(path);
                FillMode = old;
            }
            else
                DrawPath(path);
        }

        public virtual void DrawText(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, null);
        }

        public virtual void DrawTextT(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            InternalDrawText(txt, x, y, size, angle, align, Transform);
        }

        public virtual void GetTextSize(string txt, double size, out double w, out double h)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                using (Graphics gfx = CreateMeasureGraphics())
                    FontUtils.GetTextSize(cf, gfx, txt, size, out w, out h);
                return;
            }
            SHXFont f = FindSHXFont(Font);
            if (f == null)
            {
                w = h = 0;
                return;
            }
            w = SHXWidth(f, txt) * size;
            h = size;
        }

        /// <summary>The four corners of the text box, x,y pairs, counter-clockwise from the top left.</summary>
        public virtual double[] GetTextBounds(string txt, double x, double y, double size, double angle, TextAlign align)
        {
            CachedFont cf = TrueTypeFont();
            double w, h;
            // In the font's pixels (FontUtils.PathScale to the capital height) for a TrueType font.
            GetTextSize(txt, cf != null ? FontUtils.PathScale : 1, out w, out h);
            double[] box;
            Transform2 tt;
            if (cf != null)
            {
                box = new double[] { 0, h, w, h, w, 0, 0, 0 };
                using (Graphics gfx = CreateMeasureGraphics())
                    tt = FontUtils.GetTextTransform(cf, gfx, txt, x, y, size, angle, align, Transform2.Identity);
            }
            else
            {
                SHXFont f = FindSHXFont(Font);
                if (f == null)
                    return new double[] { x, y, x, y, x, y, x, y };
                box = new double[] { 0, 1, w, 1, w, 0, 0, 0 };
                tt = SHXTextTransform(f, txt, x, y, size, angle, align, null);
            }
            for (int i = 0; i < 8; i += 2)
                tt.Apply(box[i], box[i + 1], out box[i], out box[i + 1], true);
            return box;
        }

        /// <summary>Line spacing, ascent and descent for text of the given size; filled is false for stroke fonts.</summary>
        public virtual void GetFontDim(double size, out double linespace_pixels, out double ascent_pixels, out double descent_pixels, out bool filled)
        {
            CachedFont cf = TrueTypeFont();
            if (cf != null)
            {
                ascent_pixels = cf.AscentPixels * size;
                descent_pixels = cf.DescentPixels * size;
                linespace_pixels = cf.LineSpacingPixels * size;
                filled = true;
                return;
            }
            SHXFont f = FindSHXFont(Font);
            double down = f != null ? f.BaseDown / SHXUnit(f) : 0;
            ascent_pixels = size;
            descent_pixels = size * down;
            linespace_pixels = size * (1 + down);
            filled = false;
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// The software painter: draws into a PictureWinRGB pixel by pixel. Thin lines are
    /// Bresenham lines, thick lines and fills go through FillPoly's scan converter, all clipped
    /// to the clip box. Opacity below 1 blends with the pixels already there.
    /// </summary>
    public class PainterWinRGB : Painter
    {
        private readonly PictureWinRGB pic;

        public PainterWinRGB(PictureWinRGB pic)
        {
            this.pic = pic;
        }

        public override int Width { get { return pic.Width; } }
        public override int Height { get { return pic.Height; } }

        public override void SetPixel(int x, int y, int rgb)
        {
            Rectangle2i c = Clip;
            if (x < c.XMin || y < c.YMin || x >= c.XMax || y >= c.YMax || x >= Width || y >= Height || x < 0 || y < 0)
                return;
            if (Opacity < 1)
            {
                int old = pic.GetPixel(x, y);
                double a = Math.Max(0, Opacity);
                rgb = GFXUtil.EncodeRGB(
                    (byte)(GFXUtil.Red(old) + (GFXUtil.Red(rgb) - GFXUtil.Red(old)) * a),
                    (byte)(GFXUtil.Green(old) + (GFXUtil.Green(rgb) - GFXUtil.Green(old)) * a),
                    (byte)(GFXUtil.Blue(old) + (GFXUtil.Blue(rgb) - GFXUtil.Blue(old)) * a));
            }
            pic.SetPixel(x, y, rgb);
        }

        public override int GetPixel(int x, int y)
        {
            return pic.GetPixel(x, y);
        }

        public override void Clear(int rgb)
        {
            int[] px = pic.Soft.Pixels;
            for (int i = 0; i < px.Length; i++)
                px[i] = rgb;
        }

        public override void DrawLine(double x1, double y1, double x2, double y2)
        {
            double[] dashes = CurrentDashes;
            if (dashes == null)
            {
                SolidLine(x1, y1, x2, y2);
                return;
            }
            List<List<double>> parts;
            DashGenerator.MakeLine(x1, y1, x2, y2, Math.Max(1, LineWidth), dashes, out parts);
            foreach (List<double> part in parts)
                for (int i = 0; i + 3 < part.Count; i += 2)
                    SolidLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
        }

        /// <summary>Dashed polylines are cut into dashes once, along their whole length.</summary>
        public override void DrawPolyLine(bool close, params double[] xy)
        {
            if (xy == null || xy.Length < 4)
                return;
            double[] dashes = CurrentDashes;
            if (dashes == null)
            {
                for (int i = 0; i + 3 < xy.Length; i += 2)
                    SolidLine(xy[i], xy[i + 1], xy[i + 2], xy[i + 3]);
                if (close)
                    SolidLine(xy[xy.Length - 2], xy[xy.Length - 1], xy[0], xy[1]);
                return;
            }
            List<List<double>> parts;
            DashGenerator.MakePoly(close, xy, Math.Max(1, LineWidth), dashes, out parts);
            foreach (List<double> part in parts)
                for (int i = 0; i + 3 < part.Count; i += 2)
                    SolidLine(part[i], part[i + 1], part[i + 2], part[i + 3]);
        }

        private void SolidLine(double x1, double y1, double x2, double y2)
        {
            if (LineWidth > 1.5)
            {
                // A thick line is the rectangle around it, with square ends.
                double len = GeomUtil.Distance(x1, y1, x2, y2);
                if (len <= 0)
                    return;
                double h = LineWidth / 2;
                double nx = -(y2 - y1) / len * h, ny = (x2 - x1) / len * h;
                double ex = EndCaps == EndCap.Flat ? 0 : (x2 - x1) / len * h, ey = EndCaps == EndCap.Flat ? 0 : (y2 - y1) / len * h;
                GFXPath p = new GFXPath();
                p.MoveTo(x1 + nx - ex, y1 + ny - ey);
                p.LineTo(x2 + nx + ex, y2 + ny + ey);
                p.LineTo(x2 - nx + ex, y2 - ny + ey);
                p.LineTo(x1 - nx - ex, y1 - ny - ey);
                p.CloseSubPath();
                FillSolid(p, false);
                return;
            }
            // Segments reaching far outside are cut to the clip box first, so the walk stays short.
            double t0 = 0, t1 = 1;
            Rectangle2i c = Clip;
            if (!Clipper.ClipLine(x1, y1, x2, y2, c.XMin - 1, c.YMin - 1, c.XMax + 1, c.YMax + 1, ref t0, ref t1))
                return;
            int ix1 = GFXUtil.RealToInt(x1 + (x2 - x1) * t0), iy1 = GFXUtil.RealToInt(y1 + (y2 - y1) * t0);
            int ix2 = GFXUtil.RealToInt(x1 + (x2 - x1) * t1), iy2 = GFXUtil.RealToInt(y1 + (y2 - y1) * t1);
            int dx = Math.Abs(ix2 - ix1), dy = -Math.Abs(iy2 - iy1);
            int sx = ix1 < ix2 ? 1 : -1, sy = iy1 < iy2 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                SetPixel(ix1, iy1, Color);
                if (ix1 == ix2 && iy1 == iy2)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; ix1 += sx; }
                if (e2 <= dx) { err += dx; iy1 += sy; }
            }
        }

        public override void FillPath(GFXPath path)
        {
            FillSolid(path, FillMode == FillMode.EvenOdd);
        }

        private void FillSolid(GFXPath path, bool evenodd)
        {
            Rectangle2i c = Clip;
            GFXPath clipped;
            if (!Clipper.ClipPath(path, c.XMin, c.YMin, c.XMax, c.YMax, out clipped))
                return;
            List<List<Point>> polys = new List<List<Point>>();
            List<Point> contour = null;
            clipped.Flatten(FlattenTolerance, delegate(double x, double y, FlattenPathOp op)
            {
                Point pt = new Point(GFXUtil.RealToInt(x), GFXUtil.RealToInt(y));
                if (op == FlattenPathOp.MoveTo || contour == null)
                {
                    contour = new List<Point>();
                    polys.Add(contour);
                }
                if (contour.Count == 0 || contour[contour.Count - 1] != pt)
                    contour.Add(pt);
            });
            int rgb = Color;
            FillStyle style = FillStyle;
            Hatch hatch = Hatch;
            SoftPicture pattern = style == FillStyle.Pattern && Pattern != null ? Pattern.ToSoftPicture() : null;
            Transform2 pt = PatternTransform;
            FillPoly.ScanConvert(polys, delegate(int x1, int y, int x2)
            {
                for (int x = x1; x <= x2; x++)
                {
                    if (pattern != null)
                    {
                        double px, py;
                        pt.ApplyInverse(x, y, out px, out py, true);
                        int ix = (int)Math.Floor(px) % pattern.Width, iy = (int)Math.Floor(py) % pattern.Height;
                        SetPixel(x, y, pattern.GetPixel(ix < 0 ? ix + pattern.Width : ix, iy < 0 ? iy + pattern.Height : iy));
                    }
                    else if (style != FillStyle.Hatch || HatchHit(hatch, x, y))
                        SetPixel(x, y, rgb);
                }
            }, evenodd);
        }

        /// <summary>Whether the hatch paints pixel (x,y): lines 4 pixels apart, diagonals 8.</summary>
        private static bool HatchHit(Hatch hatch, int x, int y)
        {
            int mx = x & 7, my = y & 7;
            switch (hatch)
            {
                case Hatch.Horizontal: return (y & 3) == 2;
                case Hatch.Vertical: return (x & 3) == 2;
                case Hatch.ForwardDiagonal: return ((mx + my) & 7) == 0;
                case Hatch.BackwardDiagonal: return mx == my;
                case Hatch.Cross: return (y & 3) == 2 || (x & 3) == 2;
                case Hatch.DiagonalCross: return ((mx + my) & 7) == 0 || mx == my;
                default: return ((x >> 2) + (y >> 2)) % 2 == 0;
            }
        }

        public override void DrawPicture(Picture p, double x, double y)
        {
            SoftPicture sp = p.ToSoftPicture();
            int ox = GFXUtil.RealToInt(x), oy = GFXUtil.RealToInt(y);
            for (int j = 0; j < sp.Height; j++)
                for (int i = 0; i < sp.Width; i++)
                    SetPixel(ox + i, oy + j, sp.GetPixel(i, j));
        }

        /// <summary>Copies the source box of p scaled onto the destination box, nearest pixel.</summary>
        public override void Blit(Picture p, int dst_x, int dst_y, int dst_w, int dst_h, int src_x, int src_y, int src_w, int src_h)
        {
            if (dst_w <= 0 || dst_h <= 0)
                return;
            SoftPicture sp = p.ToSoftPicture();
            for (int j = 0; j < dst_h; j++)
            {
                int sy = src_y + j * src_h / dst_h;
                for (int i = 0; i < dst_w; i++)
                {
                    int sx = src_x + i * src_w / dst_w;
                    if (sx >= 0 && sy >= 0 && sx < sp.Width && sy < sp.Height)
                        SetPixel(dst_x + i, dst_y + j, sp.GetPixel(sx, sy));
                }
            }
        }

        public override Picture CreatePictureFromSize(int width, int height)
        {
            return new PictureWinRGB(width, height);
        }

        public override Picture CreatePictureFromSoftPicture(SoftPicture img)
        {
            PictureWinRGB p = new PictureWinRGB(img.Width, img.Height);
            Array.Copy(img.Pixels, p.Soft.Pixels, img.Pixels.Length);
            return p;
        }

        public override void Dispose()
        {
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// A recorded drawing: the attribute changes and drawing calls a PainterMetafile took, played
    /// back onto any painter (through its transform, in the order they were made).
    /// </summary>
    public class PictureMetafile
    {
        internal readonly List<IMetafileRecord> Records = new List<IMetafileRecord>();

        public void Play(Painter target, MetafilePlayFlags flags)
        {
            foreach (IMetafileRecord r in Records)
                r.Play(target, flags);
        }
    }

    internal class MetafileRecord : IMetafileRecord
    {
        private readonly Action<Painter, MetafilePlayFlags> play;
        public MetafileRecord(Action<Painter, MetafilePlayFlags> play) { this.play = play; }
        public void Play(Painter target, MetafilePlayFlags flags) { play(target, flags); }
    }
}

namespace Turtle
{
    /// <summary>
    /// A picture held in an OpenGL texture (opengl32 calls), sized up to powers of two; the
    /// picture sits in the texture's lower-left corner. Needs the painter's context current.
    /// </summary>
    public class PictureOpenGL : Picture
    {
        private readonly int width, height;
        public readonly int TextureWidth, TextureHeight;
        public uint TextureID;
        private bool? linear;

        public PictureOpenGL(int width, int height)
            : this(width, height, null, true)
        {
        }

        /// <summary>pixels: 0xRRGGBB, bottom row first, or null for an undefined picture;
        /// upload: make the texture now.</summary>
        public PictureOpenGL(int width, int height, int[] pixels, bool upload)
        {
            this.width = width;
            this.height = height;
            TextureWidth = NextPow2(width);
            TextureHeight = NextPow2(height);
            if (upload)
                Upload(pixels);
        }

        internal static int NextPow2(int v)
        {
            int p = 1;
            while (p < v) p <<= 1;
            return p;
        }

        /// <summary>RGBA bytes of the texture: the pixels in its lower-left corner.</summary>
        internal static byte[] ToTextureBytes(int[] pixels, int width, int height, int tw, int th)
        {
            byte[] data = new byte[tw * th * 4];
            if (pixels == null)
                return data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int c = pixels[y * width + x], i = (y * tw + x) * 4;
                    data[i] = GFXUtil.Red(c);
                    data[i + 1] = GFXUtil.Green(c);
                    data[i + 2] = GFXUtil.Blue(c);
                    data[i + 3] = 255;
                }
            return data;
        }

        private void Upload(int[] pixels)
        {
            byte[] data = ToTextureBytes(pixels, width, height, TextureWidth, TextureHeight);
            TextureID = OpenGL.GL.GenTexture();
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            OpenGL.GL.TexImage2D(OpenGL.GL.GL_TEXTURE_2D, 0, OpenGL.GL.GL_RGBA, TextureWidth, TextureHeight, 0, OpenGL.GL.GL_RGBA, OpenGL.GL.GL_UNSIGNED_BYTE, ref data[0]);
            UpdateFilterMode(false);
        }

        /// <summary>Linear filtering when smooth, else nearest pixel.</summary>
        public void UpdateFilterMode(bool smooth)
        {
            if (linear == smooth)
                return;
            linear = smooth;
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            int mode = smooth ? OpenGL.GL.GL_LINEAR : OpenGL.GL.GL_NEAREST;
            OpenGL.GL.TexParameteri(OpenGL.GL.GL_TEXTURE_2D, OpenGL.GL.GL_TEXTURE_MIN_FILTER, mode);
            OpenGL.GL.TexParameteri(OpenGL.GL.GL_TEXTURE_2D, OpenGL.GL.GL_TEXTURE_MAG_FILTER, mode);
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override SoftPicture ToSoftPicture()
        {
            byte[] data = new byte[TextureWidth * TextureHeight * 4];
            OpenGL.GL.BindTexture(OpenGL.GL.GL_TEXTURE_2D, TextureID);
            OpenGL.GL.GetTexImage(OpenGL.GL.GL_TEXTURE_2D, 0, OpenGL.GL.GL_RGBA, OpenGL.GL.GL_UNSIGNED_BYTE, ref data[0]);
            SoftPicture sp = new SoftPicture(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * TextureWidth + x) * 4;
                    sp.SetPixel(x, y, GFXUtil.EncodeRGB(data[i], data[i + 1], data[i + 2]));
                }
            return sp;
        }

        public override void Dispose()
        {
            if (TextureID != 0)
                OpenGL.GL.DeleteTexture(TextureID);
            TextureID = 0;
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// A picture held in an OpenGL texture through OpenTK, sized up to powers of two with the
    /// picture in the lower-left corner. Needs the painter's context current.
    /// </summary>
    public class PictureOpenTK : Picture
    {
        private readonly int width, height;
        public readonly int TextureWidth, TextureHeight;
        public int TextureID;
        private bool? linear;

        public PictureOpenTK(int width, int height)
            : this(width, height, null, true)
        {
        }

        /// <summary>pixels: 0xRRGGBB, bottom row first, or null; upload: make the texture now.</summary>
        public PictureOpenTK(int width, int height, int[] pixels, bool upload)
        {
            this.width = width;
            this.height = height;
            TextureWidth = PictureOpenGL.NextPow2(width);
            TextureHeight = PictureOpenGL.NextPow2(height);
            if (upload)
            {
                byte[] data = PictureOpenGL.ToTextureBytes(pixels, width, height, TextureWidth, TextureHeight);
                TextureID = GL.GenTexture();
                GL.BindTexture(TextureTarget.Texture2D, TextureID);
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, TextureWidth, TextureHeight, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, data);
                UpdateFilterMode(false);
            }
        }

        public void UpdateFilterMode(bool smooth)
        {
            if (linear == smooth)
                return;
            linear = smooth;
            GL.BindTexture(TextureTarget.Texture2D, TextureID);
            int mode = (int)(smooth ? TextureMinFilter.Linear : TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, mode);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, mode);
        }

        public override int Width { get { return width; } }
        public override int Height { get { return height; } }

        public override SoftPicture ToSoftPicture()
        {
            byte[] data = new byte[TextureWidth * TextureHeight * 4];
            GL.BindTexture(TextureTarget.Texture2D, TextureID);
            GL.GetTexImage(TextureTarget.Texture2D, 0, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, data);
            SoftPicture sp = new SoftPicture(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * TextureWidth + x) * 4;
                    sp.SetPixel(x, y, GFXUtil.EncodeRGB(data[i], data[i + 1], data[i + 2]));
                }
            return sp;
        }

        public override void Dispose()
        {
            if (TextureID != 0)
                GL.DeleteTexture(TextureID);
            TextureID = 0;
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// A 32-bit RGB picture drawn by PainterWinRGB, the software painter. It keeps its pixels
    /// in a SoftPicture, bottom row first.
    /// </summary>
    public class PictureWinRGB : Picture
    {
        internal readonly SoftPicture Soft;

        public PictureWinRGB(int width, int height)
        {
            Soft = new SoftPicture(width, height);
        }

        public override int Width { get { return Soft.Width; } }
        public override int Height { get { return Soft.Height; } }

        public int GetPixel(int x, int y)
        {
            return Soft.GetPixel(x, y);
        }

        public void SetPixel(int x, int y, int rgb)
        {
            Soft.SetPixel(x, y, rgb);
        }

        public override SoftPicture ToSoftPicture()
        {
            return new SoftPicture(Width, Height, (int[])Soft.Pixels.Clone());
        }

        /// <summary>A picture holding a copy of the pixels of sp.</summary>
        public static PictureWinRGB FromSoftPicture(SoftPicture sp)
        {
            PictureWinRGB p = new PictureWinRGB(sp.Width, sp.Height);
            System.Array.Copy(sp.Pixels, p.Soft.Pixels, sp.Pixels.Length);
            return p;
        }

        /// <summary>GetPixel and SetPixel without the background case: x and y must be inside.</summary>
        public int UnsafeGetPixel(int x, int y)
        {
            return Soft.Pixels[y * Soft.Width + x];
        }

        public void UnsafeSetPixel(int x, int y, int rgb)
        {
            Soft.Pixels[y * Soft.Width + x] = rgb;
        }

        public override void Dispose()
        {
        }
    }
}

namespace Turtle
{
    /// <summary>Immutable integer (pixel) point.</summary>
    public class Point2i
    {
        public readonly int X;
        public readonly int Y;

        public Point2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return X + "," + Y;
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Axis-aligned box in drawing coordinates. A new Rectangle2() is empty and grows with
    /// Append; the extents of an empty box are meaningless.
    /// </summary>
    public class Rectangle2
    {
        public double XMin = double.MaxValue, YMin = double.MaxValue;
        public double XMax = double.MinValue, YMax = double.MinValue;

        public Rectangle2()
        {
        }

        public Rectangle2(double xmin, double ymin, double xmax, double ymax)
        {
            Append(xmin, ymin, xmax, ymax);
        }

        public bool Empty
        {
            get { return XMin > XMax || YMin > YMax; }
        }

        public double Width
        {
            get { return Empty ? 0 : XMax - XMin; }
        }

        public double Height
        {
            get { return Empty ? 0 : YMax - YMin; }
        }

        public double Area
        {
            get { return Width * Height; }
        }

        public Point2 Center
        {
            get { return new Point2((XMin + XMax) / 2, (YMin + YMax) / 2); }
        }

        /// <summary>A copy grown by d on every side.</summary>
        public Rectangle2 Offset(double d)
        {
            if (Empty)
                return new Rectangle2();
            return new Rectangle2(XMin - d, YMin - d, XMax + d, YMax + d);
        }

        public void Append(double x, double y)
        {
            if (x < XMin) XMin = x;
            if (x > XMax) XMax = x;
            if (y < YMin) YMin = y;
            if (y > YMax) YMax = y;
        }

        public void Append(double x1, double y1, double x2, double y2)
        {
            Append(x1, y1);
            Append(x2, y2);
        }

        /// <summary>Grows to hold the other rectangle too; an empty one adds nothing.</summary>
        public void Append(Rectangle2 r)
        {
            if (r == null || r.Empty)
                return;
            Append(r.XMin, r.YMin, r.XMax, r.YMax);
        }

        public override string ToString()
        {
            return "[" + XMin + "," + YMin + " - " + XMax + "," + YMax + "]";
        }

        /// <summary>The lower left and the upper right corner.</summary>
        public Point2 CornerMin
        {
            get { return new Point2(XMin, YMin); }
        }

        public Point2 CornerMax
        {
            get { return new Point2(XMax, YMax); }
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Immutable pixel rectangle from (XMin,YMin) to (XMax,YMax), the max edge exclusive, so
    /// Width is XMax - XMin.
    /// </summary>
    public class Rectangle2i
    {
        public static readonly Rectangle2i Empty = new Rectangle2i(0, 0, 0, 0);

        public readonly int XMin, YMin, XMax, YMax;

        public Rectangle2i(int xmin, int ymin, int xmax, int ymax)
        {
            XMin = xmin;
            YMin = ymin;
            XMax = xmax;
            YMax = ymax;
        }

        public int Width
        {
            get { return XMax - XMin; }
        }

        public int Height
        {
            get { return YMax - YMin; }
        }

        public override string ToString()
        {
            return "[" + XMin + "," + YMin + " - " + XMax + "," + YMax + "]";
        }
    }
}

namespace Turtle
{
    /// <summary>The three kinds of SHX file, named by the second word of the file header.</summary>
    public enum SHXFontType
    {
        Shapes,
        BigFont,
        UniFont,
    }
}

namespace Turtle
{
    /// <summary>The orientation byte of an SHX font's info record: 0 horizontal, 2 both.</summary>
    public enum SHXOrientation : byte
    {
        Horizontal = 0,
        Vertical = 1,
        Both = 2,
    }
}

namespace Turtle
{
    /// <summary>Culture-independent number formatting, as PDF and other file output needs.</summary>
    internal static class StrUtil
    {
        public static string Format(int i)
        {
            return i.ToString(CultureInfo.InvariantCulture);
        }

        public static string Format(double d)
        {
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string Format(double[] values)
        {
            return string.Join(",", System.Array.ConvertAll(values, Format));
        }
    }
}

namespace Turtle
{
    /// <summary>
    /// Where the text's origin point sits on the text: one horizontal and one vertical flag.
    /// Without a vertical flag the origin is at the bottom of the line. The combined names are
    /// the ones the callers use ("Mit" is the middle).
    /// </summary>
    [Flags]
    public enum TextAlign
    {
        Left = 1 << 0,
        Center = 1 << 1,
        Right = 1 << 2,
        Top = 1 << 3,
        Middle = 1 << 4,
        Baseline = 1 << 5,
        Bottom = 1 << 6,
        TopLeft = Top | Left,
        LeftTop = Top | Left,
        TopCenter = Top | Center,
        TopRight = Top | Right,
        MitLeft = Middle | Left,
        MitCenter = Middle | Center,
        MiddleCenter = Middle | Center,
        MitRight = Middle | Right,
        BaseLeft = Baseline | Left,
        BaseCenter = Baseline | Center,
        BaseRight = Baseline | Right,
        BottomLeft = Bottom | Left,
        BottomCenter = Bottom | Center,
        CenterBottom = Bottom | Center,
        CENTER_BOTTOM = Bottom | Center,
    }
}

namespace Turtle
{
    /// <summary>Immutable 2D vector, the difference of two Point2.</summary>
    public class Vector2
    {
        public readonly double X;
        public readonly double Y;

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
