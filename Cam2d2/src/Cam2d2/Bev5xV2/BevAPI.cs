using System;
using System.Collections.Generic;
using devDept.Geometry;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    public static partial class BevAPI
    {
        /// <summary>
        /// Shows a window with the caption and text that stays open while the caller works;
        /// disposing the returned window closes it.
        /// </summary>
        public static GuppyGUI.Window ShowNonModalInfo(string caption, string text = "")
        {
            GuppyGUI.Window w = new GuppyGUI.Window(caption);
            new GuppyGUI.Label(w, text);
            w.Show();
            System.Windows.Forms.Application.DoEvents();
            return w;
        }
        public const double DegToRad = Math.PI / 180.0;
        public const double RadToDeg = 180.0 / Math.PI;

        /// <summary>
        /// a equals b within tol.
        /// </summary>
        public static bool Equals(double a, double b, double tol = 1e-9)
        {
            return Math.Abs(a - b) <= tol;
        }

        /// <summary>
        /// a is greater than b or equals it within 1e-9.
        /// </summary>
        public static bool GreaterEqual(double a, double b)
        {
            return a > b || Equals(a, b);
        }

        public static double Min(params double[] values)
        {
            double m = values[0];
            for (int i = 1; i < values.Length; i++)
                m = Math.Min(m, values[i]);
            return m;
        }

        /// <summary>
        /// Index i wrapped into 0..n-1, also for negative i: Mod(-1, 4) is 3.
        /// </summary>
        public static int Mod(int i, int n)
        {
            int r = i % n;
            return r < 0 ? r + n : r;
        }

        /// <summary>
        /// The sorted values with each run of values closer than tol to the value kept before them
        /// reduced to that first value.
        /// </summary>
        public static List<double> Unique(List<double> values, double tol)
        {
            List<double> res = new List<double>();
            foreach (double v in values)
            {
                if (res.Count == 0 || Math.Abs(v - res[res.Count - 1]) > tol)
                    res.Add(v);
            }
            return res;
        }

        /// <summary>
        /// The direction between v1 (t = 0) and v2 (t = 1), blended linearly and normalized.
        /// </summary>
        public static Vector3D Interpolate(Vector3D v1, Vector3D v2, double t)
        {
            Vector3D v = new Vector3D(v1.X + (v2.X - v1.X) * t, v1.Y + (v2.Y - v1.Y) * t, v1.Z + (v2.Z - v1.Z) * t);
            v.Normalize();
            return v;
        }

        /// <summary>
        /// Distance from pt to the line through p1 and p2 (to p1 when they coincide).
        /// </summary>
        public static double DistanceLinePoint(Point3D p1, Point3D p2, Point3D pt)
        {
            Vector3D d = new Vector3D(p1, p2);
            Vector3D w = new Vector3D(p1, pt);
            double len = d.Length;
            if (len == 0) return w.Length;
            return Vector3D.Cross(d, w).Length / len;
        }

        /// <summary>
        /// par lies in the first half of the interval.
        /// </summary>
        public static bool IntervalFirstHalf(Interval domain, double par)
        {
            return par <= (domain.Min + domain.Max) * 0.5;
        }

        /// <summary>
        /// The closest pair of points between the lines through a and b: P0 on a's line, P1 on
        /// b's. Null when the lines are parallel.
        /// </summary>
        public static Segment3D ClosestSegment(Segment3D a, Segment3D b)
        {
            Vector3D u = new Vector3D(a.P0, a.P1);
            Vector3D v = new Vector3D(b.P0, b.P1);
            Vector3D w = new Vector3D(b.P0, a.P0);
            double uu = Vector3D.Dot(u, u), uv = Vector3D.Dot(u, v), vv = Vector3D.Dot(v, v);
            double uw = Vector3D.Dot(u, w), vw = Vector3D.Dot(v, w);
            double den = uu * vv - uv * uv;
            if (Math.Abs(den) <= 1e-12 * uu * vv) return null;
            double s = (uv * vw - vv * uw) / den;
            double t = (uu * vw - uv * uw) / den;
            return new Segment3D(
                new Point3D(a.P0.X + u.X * s, a.P0.Y + u.Y * s, a.P0.Z + u.Z * s),
                new Point3D(b.P0.X + v.X * t, b.P0.Y + v.Y * t, b.P0.Z + v.Z * t));
        }

        /// <summary>
        /// How far from pt along dir the plane lies (negative when it lies behind), at most
        /// maxval; maxval when dir runs parallel to the plane.
        /// </summary>
        public static double VecDistToPlane(Point3D pt, Vector3D dir, Plane plane, double maxval)
        {
            Vector3D d = new Vector3D(dir);
            d.Normalize();
            Vector3D n = plane.AxisZ;
            double den = Vector3D.Dot(d, n);
            if (Math.Abs(den) < 1e-12) return maxval;
            double t = Vector3D.Dot(new Vector3D(pt, plane.Origin), n) / den;
            return Math.Min(t, maxval);
        }

        /// <summary>
        /// The plane through the points' centre whose normal is the Newell normal of the points
        /// taken as a polygon; the XY plane's normal when they span no area.
        /// </summary>
        public static Plane FindBestPlane(List<Point3D> pts)
        {
            double cx = 0, cy = 0, cz = 0, nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                Point3D a = pts[i];
                Point3D b = pts[(i + 1) % pts.Count];
                cx += a.X; cy += a.Y; cz += a.Z;
                nx += (a.Y - b.Y) * (a.Z + b.Z);
                ny += (a.Z - b.Z) * (a.X + b.X);
                nz += (a.X - b.X) * (a.Y + b.Y);
            }
            Point3D c = new Point3D(cx / pts.Count, cy / pts.Count, cz / pts.Count);
            Vector3D normal = new Vector3D(nx, ny, nz);
            if (normal.Length < 1e-12) normal = new Vector3D(0, 0, 1);
            normal.Normalize();
            return new Plane(c, normal);
        }

        /// <summary>
        /// The point at distance len from p in direction angle (radians).
        /// </summary>
        public static Point2D Polar(Point2D p, double angle, double len)
        {
            return new Point2D(p.X + Math.Cos(angle) * len, p.Y + Math.Sin(angle) * len);
        }

        /// <summary>
        /// Orders start/end pairs left to right by their start point (X, then Y).
        /// </summary>
        public static void SortLeftRight(List<Pair<Point3D, Point3D>> items)
        {
            items.Sort((a, b) =>
            {
                int c = a.First.X.CompareTo(b.First.X);
                return c != 0 ? c : a.First.Y.CompareTo(b.First.Y);
            });
        }

        /// <summary>
        /// The Genamo arc as a model entity: an Arc through its start, middle and end, or a Line
        /// when it is straight.
        /// </summary>
        public static devDept.Eyeshot.Entities.Entity Arc3dToEntity(Arc3d a)
        {
            if (a.Linear)
                return new devDept.Eyeshot.Entities.Line(Point3D(a.StartPoint), Point3D(a.EndPoint));
            return new devDept.Eyeshot.Entities.Arc(Point3D(a.StartPoint), Point3D(a.MidPoint), Point3D(a.EndPoint));
        }

        /// <summary>
        /// The arc entity as a Genamo arc through its start, middle and end points.
        /// </summary>
        public static Arc3d ArcToArc3d(devDept.Eyeshot.Entities.Arc a)
        {
            Point3D mid = a.PointAt((a.Domain.Min + a.Domain.Max) * 0.5);
            return new Arc3d(Point3d(a.StartPoint), Point3d(mid), Point3d(a.EndPoint));
        }

        /// <summary>
        /// One edge of a 2D contour as a Line or Arc entity, its points placed by map.
        /// </summary>
        private static devDept.Eyeshot.Entities.ICurve EdgeToCurve(Arc2d a, Func<Point2d, Point3D> map)
        {
            if (a.Linear)
                return new devDept.Eyeshot.Entities.Line(map(a.Start), map(a.End));
            return new devDept.Eyeshot.Entities.Arc(map(a.Start), map(a.MidPoint), map(a.End));
        }

        private static devDept.Eyeshot.Entities.CompositeCurve PolyToCurve(Poly2d p, Func<Point2d, Point3D> map)
        {
            devDept.Eyeshot.Entities.CompositeCurve cc = new devDept.Eyeshot.Entities.CompositeCurve();
            for (int i = 0; i < p.EdgeCount; i++)
                cc.CurveList.Add(EdgeToCurve(p.Arc(i), map));
            return cc;
        }

        /// <summary>
        /// The 2D contour as a curve at height z.
        /// </summary>
        public static devDept.Eyeshot.Entities.CompositeCurve Poly2dToCurve(Poly2d p, double z)
        {
            return PolyToCurve(p, q => new Point3D(q.x, q.y, z));
        }

        /// <summary>
        /// The 2D contour as a curve in the plane (its X and Y are the plane's coordinates).
        /// </summary>
        public static devDept.Eyeshot.Entities.ICurve Poly2dToICurve(Poly2d p, Plane plane)
        {
            return PolyToCurve(p, q => plane.PointAt(new Point2D(q.x, q.y)));
        }

        /// <summary>
        /// The 2D contour at height z, moved by t.
        /// </summary>
        public static devDept.Eyeshot.Entities.ICurve Poly2dToICurve(Poly2d p, double z, Transformation t)
        {
            devDept.Eyeshot.Entities.CompositeCurve cc = Poly2dToCurve(p, z);
            if (t != null) cc.TransformBy(t);
            return cc;
        }

        /// <summary>
        /// One 2D edge at height z as a Line or Arc entity.
        /// </summary>
        public static devDept.Eyeshot.Entities.Entity Arc2dToEntity(Arc2d a, double z)
        {
            return (devDept.Eyeshot.Entities.Entity)EdgeToCurve(a, q => new Point3D(q.x, q.y, z));
        }

        /// <summary>
        /// The polyline through the path's vertices.
        /// </summary>
        public static Poly3d LinearPathToPoly3d(devDept.Eyeshot.Entities.LinearPath lp)
        {
            Poly3d p = new Poly3d();
            foreach (Point3D v in lp.Vertices)
                p.Add(v.X, v.Y, v.Z);
            return p;
        }

        /// <summary>
        /// The polyline as a path drawn with the given line weight (a closed polyline ends at its
        /// first point again).
        /// </summary>
        public static devDept.Eyeshot.Entities.LinearPath PolyToLinearPath(Poly3d p, float lineweight)
        {
            List<Point3D> pts = new List<Point3D>();
            foreach (DALVEREX.Genamo.Point3d q in p.Points)
                pts.Add(Point3D(q));
            if (p.Closed && pts.Count > 0)
                pts.Add(Point3D(p.Points[0]));
            devDept.Eyeshot.Entities.LinearPath lp = new devDept.Eyeshot.Entities.LinearPath(pts);
            lp.LineWeight = lineweight;
            return lp;
        }

        /// <summary>
        /// The shortest connection between the line through a and the path's segments: P0 on a's
        /// line, P1 on the path; null when the path has no segment off a's direction.
        /// </summary>
        public static Segment3D ClosestSegment(Segment3D a, devDept.Eyeshot.Entities.LinearPath path)
        {
            Segment3D best = null;
            Point3D[] v = path.Vertices;
            for (int i = 1; i < v.Length; i++)
            {
                Segment3D s = ClosestSegment(a, new Segment3D(v[i - 1], v[i]));
                if (s == null) continue;
                // The pair found on the segment's line is kept within the segment.
                Vector3D d = new Vector3D(v[i - 1], v[i]);
                double t = Vector3D.Dot(new Vector3D(v[i - 1], s.P1), d) / Vector3D.Dot(d, d);
                if (t < 0 || t > 1)
                {
                    Point3D end = t < 0 ? v[i - 1] : v[i];
                    Vector3D u = new Vector3D(a.P0, a.P1);
                    double k = Vector3D.Dot(new Vector3D(a.P0, end), u) / Vector3D.Dot(u, u);
                    s = new Segment3D(new Point3D(a.P0.X + u.X * k, a.P0.Y + u.Y * k, a.P0.Z + u.Z * k), end);
                }
                if (best == null || s.Length < best.Length) best = s;
            }
            return best;
        }

        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(params devDept.Eyeshot.Entities.ICurve[] curves)
        {
            return CreateCompositeCurve(curves, 0, false);
        }

        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(IEnumerable<devDept.Eyeshot.Entities.ICurve> curves)
        {
            return CreateCompositeCurve(curves, 0, false);
        }

        /// <summary>
        /// One curve made of the given ones (composite curves among them contribute their
        /// pieces), in the given order or, with sort, chained end to start; a gap up to tol
        /// between two pieces is bridged by a line.
        /// </summary>
        public static devDept.Eyeshot.Entities.CompositeCurve CreateCompositeCurve(IEnumerable<devDept.Eyeshot.Entities.ICurve> curves, double tol, bool sort)
        {
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            foreach (devDept.Eyeshot.Entities.ICurve c in curves)
            {
                if (c is devDept.Eyeshot.Entities.CompositeCurve)
                    pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
                else
                    pieces.Add(c);
            }
            devDept.Eyeshot.Entities.CompositeCurve cc = new devDept.Eyeshot.Entities.CompositeCurve(pieces, sort);
            for (int i = cc.CurveList.Count - 1; i > 0; i--)
            {
                Point3D a = cc.CurveList[i - 1].EndPoint, b = cc.CurveList[i].StartPoint;
                double gap = a.DistanceTo(b);
                if (gap > 1e-9 && gap <= tol)
                    cc.CurveList.Insert(i, new devDept.Eyeshot.Entities.Line(a, b));
            }
            return cc;
        }

        /// <summary>
        /// Closes the curve with a line from its end to its start when they lie apart by no more
        /// than tol.
        /// </summary>
        public static void CloseCurve(devDept.Eyeshot.Entities.CompositeCurve cc, double tol = 0.01)
        {
            if (cc.CurveList.Count == 0) return;
            Point3D s = cc.StartPoint, e = cc.EndPoint;
            double gap = e.DistanceTo(s);
            if (gap > 1e-9 && gap <= tol)
                cc.CurveList.Add(new devDept.Eyeshot.Entities.Line(e, s));
        }

        /// <summary>
        /// Points along the curve for a quick polyline stand-in: the corners of lines and paths,
        /// 16 steps along every other piece.
        /// </summary>
        public static Point3D[] Vertices(devDept.Eyeshot.Entities.ICurve c)
        {
            List<Point3D> pts = new List<Point3D>();
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            if (c is devDept.Eyeshot.Entities.CompositeCurve)
                pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
            else
                pieces.Add(c);
            foreach (devDept.Eyeshot.Entities.ICurve p in pieces)
            {
                if (p is devDept.Eyeshot.Entities.Line || p is devDept.Eyeshot.Entities.LinearPath)
                {
                    Point3D[] v = p is devDept.Eyeshot.Entities.Line
                        ? new[] { p.StartPoint, p.EndPoint }
                        : (p as devDept.Eyeshot.Entities.LinearPath).Vertices;
                    foreach (Point3D q in v)
                        if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
                    continue;
                }
                for (int i = 0; i <= 16; i++)
                {
                    Point3D q = p.PointAt(p.Domain.Min + (p.Domain.Max - p.Domain.Min) * i / 16.0);
                    if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
                }
            }
            return pts.ToArray();
        }

        private static int shortcuts;

        /// <summary>
        /// A new id, different from every one given before, for an event option made on the fly.
        /// </summary>
        public static string AllocateShortCut()
        {
            shortcuts++;
            return "ShortCut" + shortcuts;
        }

        /// <summary>
        /// The point of the curve nearest to the line through ray; null when there is none.
        /// </summary>
        public static Point3D ClosestPointOnCurve(devDept.Eyeshot.Entities.ICurve c, Segment3D ray)
        {
            Segment3D s = ClosestSegment(ray, new devDept.Eyeshot.Entities.LinearPath(Vertices(c)));
            if (s == null) return null;
            if (c.ClosestPointTo(s.P1, out double t)) return c.PointAt(t);
            return s.P1;
        }

        /// <summary>
        /// Points along the curve, close enough that no chord strays more than acc from it:
        /// corners of lines and paths as they are, other pieces divided until each chord's middle
        /// lies within acc of the curve.
        /// </summary>
        public static List<Point3D> FlattenICurve(devDept.Eyeshot.Entities.ICurve c, double acc = 0.1)
        {
            List<Point3D> pts = new List<Point3D>();
            List<devDept.Eyeshot.Entities.ICurve> pieces = new List<devDept.Eyeshot.Entities.ICurve>();
            if (c is devDept.Eyeshot.Entities.CompositeCurve)
                pieces.AddRange((c as devDept.Eyeshot.Entities.CompositeCurve).CurveList);
            else
                pieces.Add(c);
            foreach (devDept.Eyeshot.Entities.ICurve p in pieces)
            {
                if (p is devDept.Eyeshot.Entities.Line || p is devDept.Eyeshot.Entities.LinearPath)
                {
                    foreach (Point3D q in Vertices(p))
                        AddPoint(pts, q);
                    continue;
                }
                double t0 = p.Domain.Min, t1 = p.Domain.Max;
                AddPoint(pts, p.PointAt(t0));
                for (int i = 0; i < 8; i++)
                    Subdivide(p, t0 + (t1 - t0) * i / 8, t0 + (t1 - t0) * (i + 1) / 8, acc, 0, pts);
            }
            return pts;
        }

        private static void AddPoint(List<Point3D> pts, Point3D q)
        {
            if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(q) > 1e-9) pts.Add(q);
        }

        private static void Subdivide(devDept.Eyeshot.Entities.ICurve c, double ta, double tb, double acc, int depth, List<Point3D> pts)
        {
            Point3D a = c.PointAt(ta), b = c.PointAt(tb), m = c.PointAt((ta + tb) * 0.5);
            if (depth < 16 && DistanceLinePoint(a, b, m) > acc && a.DistanceTo(b) > acc)
            {
                Subdivide(c, ta, (ta + tb) * 0.5, acc, depth + 1, pts);
                Subdivide(c, (ta + tb) * 0.5, tb, acc, depth + 1, pts);
                return;
            }
            AddPoint(pts, b);
        }

        public static DALVEREX.Genamo.Point3d Point3d(Point3D p)
        {
            return new DALVEREX.Genamo.Point3d(p.X, p.Y, p.Z);
        }

        public static Point3D Point3D(DALVEREX.Genamo.Point3d p)
        {
            return new Point3D(p.x, p.y, p.z);
        }

        /// <summary>
        /// The Genamo matrix (row vectors, translation in row 3) of a devDept transformation
        /// (column vectors, translation in column 3): one is the transpose of the other.
        /// </summary>
        public static Matrix3d ToMatrix3d(Transformation t)
        {
            Matrix3d m = new Matrix3d();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = t[c, r];
            return m;
        }

        public static Transformation Matrix3dToTransformation(Matrix3d m)
        {
            Transformation t = new Transformation();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[r, c] = m[c, r];
            return t;
        }

        /// <summary>
        /// A part's placement in the sheet as a transformation in the XY plane.
        /// </summary>
        public static Transformation Matrix2dToTransform(Matrix2d m)
        {
            return Matrix3dToTransformation(new Matrix3d(m));
        }
        /// <summary>
        /// The short form: the plane is searched for at most 500 along dir, the default height of
        /// the collision tests.
        /// </summary>
        public static double VecDistToPlane(Point3D pt, Vector3D dir, Plane plane)
        {
            return VecDistToPlane(pt, dir, plane, 500);
        }

        /// <summary>
        /// The point of the polyline through pts nearest to the line through ray.
        /// </summary>
        public static Point3D ClosestPointOnCurve(List<Point3D> pts, Segment3D ray)
        {
            return ClosestPointOnCurve(new devDept.Eyeshot.Entities.LinearPath(pts), ray);
        }
    }
}
