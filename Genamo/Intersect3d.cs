using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Intersections in space. Line parameters run 0 at Start to 1 at End; "Line" means the
    /// infinite line, "Segment" the piece between the ends. A quad is taken as its two triangles
    /// 0-1-2 and 0-2-3.
    /// </summary>
    public static class Intersect3d
    {
        const double Eps = 1e-12;

        public static bool PlaneLine(Plane3d pl, Line3d l, out Point3d pt)
        {
            double t;
            pt = null;
            if (!pl.ParametricIntersect(l.Start, l.End, out t))
                return false;
            pt = l.Eval(t);
            return true;
        }

        /// <summary>The common line of two planes (Start on both, along n1 x n2); false when the normals are parallel within tol.</summary>
        public static bool PlanePlane(Plane3d a, Plane3d b, out Line3d l, double tol)
        {
            l = null;
            Vector3d d = a.Normal.Cross(b.Normal);
            if (d.Length <= tol)
                return false;
            double h1 = a.Normal.Dot(a.Origo.ToVector()), h2 = b.Normal.Dot(b.Origo.ToVector());
            Vector3d p = (b.Normal * h1 - a.Normal * h2).Cross(d) * (1.0 / d.SquaredLength);
            Point3d s = p.ToPoint();
            l = new Line3d(s, s + d.GetNormalized());
            return true;
        }

        public static bool PlaneTriangle(Triangle3d t, Plane3d pl, out Line3d l)
        {
            return PlaneTriangle(t, pl, out l, 1e-9);
        }

        /// <summary>The piece of the plane inside the triangle; corners within tol of the plane count as on it.</summary>
        public static bool PlaneTriangle(Triangle3d t, Plane3d pl, out Line3d l, double tol)
        {
            l = null;
            List<Point3d> pts = CutPolygon(new[] { t.p1, t.p2, t.p3 }, pl, tol);
            if (pts.Count < 2)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Points where the plane meets the closed polygon's edges.</summary>
        private static List<Point3d> CutPolygon(Point3d[] poly, Plane3d pl, double tol)
        {
            List<Point3d> pts = new List<Point3d>();
            int n = poly.Length;
            for (int i = 0; i < n; i++)
            {
                Point3d a = poly[i], b = poly[(i + 1) % n];
                double da = pl.SignedDistance(a), db = pl.SignedDistance(b);
                if (Math.Abs(da) <= tol)
                    pts.Add(new Point3d(a));
                else if (Math.Abs(db) > tol && (da < 0) != (db < 0))
                    pts.Add(a.Interpolate(b, da / (da - db)));
            }
            return pts;
        }

        /// <summary>The pair of points furthest apart, as a line (zero length for fewer than two).</summary>
        public static Line3d FurthestPoints(List<Point3d> pts)
        {
            Line3d best = new Line3d(pts[0], pts[0]);
            double bd = -1;
            for (int i = 0; i < pts.Count; i++)
                for (int j = i + 1; j < pts.Count; j++)
                {
                    double d = pts[i].SquaredDistance(pts[j]);
                    if (d > bd)
                    {
                        bd = d;
                        best = new Line3d(pts[i], pts[j]);
                    }
                }
            return best;
        }

        /// <summary>Where the infinite line passes through the triangle (edges included): t on the line.</summary>
        public static bool TriangleLineParametric(Triangle3d tri, Line3d l, out double t)
        {
            t = 0;
            Vector3d d = l.Direction, e1 = tri.p2 - tri.p1, e2 = tri.p3 - tri.p1;
            Vector3d p = d.Cross(e2);
            double det = e1.Dot(p);
            if (Math.Abs(det) < Eps * e1.Length * e2.Length * d.Length)
                return false;
            Vector3d s = l.Start - tri.p1;
            double u = s.Dot(p) / det;
            if (u < -1e-12 || u > 1 + 1e-12)
                return false;
            Vector3d q = s.Cross(e1);
            double v = d.Dot(q) / det;
            if (v < -1e-12 || u + v > 1 + 1e-12)
                return false;
            t = e2.Dot(q) / det;
            return true;
        }

        public static bool TriangleSegment(Triangle3d tri, Line3d l, ref Point3d pt)
        {
            double t;
            if (!TriangleLineParametric(tri, l, out t) || t < 0 || t > 1)
                return false;
            pt = l.Eval(t);
            return true;
        }

        public static bool TriangleTriangle(Triangle3d a, Triangle3d b)
        {
            Line3d l = null;
            return TriangleTriangle(a, b, ref l);
        }

        /// <summary>True when an edge of one triangle passes through the other; l gets the span of those crossings.</summary>
        public static bool TriangleTriangle(Triangle3d a, Triangle3d b, ref Line3d l)
        {
            List<Point3d> pts = new List<Point3d>();
            EdgeHits(a, b, pts);
            EdgeHits(b, a, pts);
            if (pts.Count == 0)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        private static void EdgeHits(Triangle3d tri, Triangle3d other, List<Point3d> pts)
        {
            Point3d p = null;
            foreach (Line3d e in new[] { new Line3d(other.p1, other.p2), new Line3d(other.p2, other.p3), new Line3d(other.p3, other.p1) })
                if (TriangleSegment(tri, e, ref p))
                    pts.Add(p);
        }

        /// <summary>Where two segments meet (closest points within tol); pt is the middle of the closest points.</summary>
        public static bool SegmentSegment(Line3d a, Line3d b, out Point3d pt, double tol)
        {
            pt = null;
            double t1, t2;
            a.ClosestParams(b, out t1, out t2);
            if (t1 < 0 || t1 > 1 || t2 < 0 || t2 > 1)
                return false;
            Point3d p1 = a.Eval(t1), p2 = b.Eval(t2);
            if (p1.Distance(p2) > tol)
                return false;
            pt = p1.Interpolate(p2, 0.5);
            return true;
        }

        /// <summary>Where the two lines meet (closest points within 1e-6): t1 on seg, t2 on line; false when parallel or apart.</summary>
        public static bool SegmentLineParametric(Line3d seg, Line3d line, ref double t1, ref double t2)
        {
            if (seg.Direction.Cross(line.Direction).Length <= Eps * seg.Length * line.Length)
                return false;
            double a, b;
            seg.ClosestParams(line, out a, out b);
            if (seg.Eval(a).Distance(line.Eval(b)) > 1e-6)
                return false;
            t1 = a;
            t2 = b;
            return true;
        }

        /// <summary>The first point (smallest t) where the infinite line meets the sphere.</summary>
        public static bool LineSphereParametric(Line3d l, Point3d c, double r, out double t)
        {
            t = 0;
            Vector3d d = l.Direction, m = l.Start - c;
            double a = d.Dot(d), b = 2 * m.Dot(d), cc = m.Dot(m) - r * r;
            double disc = b * b - 4 * a * cc;
            if (a == 0 || disc < 0)
                return false;
            t = (-b - Math.Sqrt(disc)) / (2 * a);
            return true;
        }

        /// <summary>Where the infinite line meets the infinite cylinder of radius r about the axis p1-p2 (t1 &lt;= t2).</summary>
        public static bool LineCylinderParametric(Line3d l, Point3d p1, Point3d p2, double r, out double t1, out double t2)
        {
            t1 = t2 = 0;
            Vector3d ax = (p2 - p1).GetNormalized();
            Vector3d d = l.Direction, m = l.Start - p1;
            Vector3d dp = d - ax * d.Dot(ax), mp = m - ax * m.Dot(ax);
            double a = dp.Dot(dp), b = 2 * dp.Dot(mp), c = mp.Dot(mp) - r * r;
            double disc = b * b - 4 * a * c;
            if (a < Eps || disc < 0)
                return false;
            double sq = Math.Sqrt(disc);
            t1 = (-b - sq) / (2 * a);
            t2 = (-b + sq) / (2 * a);
            return true;
        }

        /// <summary>
        /// First parameter in 0..1 where the segment enters the capped cone from p1 (radius r1) to p2
        /// (radius r2), flat ends; -1 when it stays outside.
        /// </summary>
        public static double RayCappedCone(Line3d l, Point3d p1, Point3d p2, double r1, double r2)
        {
            Line3d axis = new Line3d(p1, p2);
            return FirstInside(l, p =>
            {
                double s = axis.Param(p);
                if (s < 0 || s > 1)
                    return 1;
                return axis.Eval(s).Distance(p) - (r1 + (r2 - r1) * s);
            });
        }

        /// <summary>As RayCappedCone with round ends: spheres of r1 and r2 at p1 and p2.</summary>
        public static double LineRoundedCone(Line3d l, Point3d p1, Point3d p2, double r1, double r2)
        {
            Line3d axis = new Line3d(p1, p2);
            return FirstInside(l, p =>
            {
                double s = Math.Max(0, Math.Min(1, axis.Param(p)));
                return axis.Eval(s).Distance(p) - (r1 + (r2 - r1) * s);
            });
        }

        /// <summary>First t in 0..1 where f(Eval(t)) &lt;= 0: sampled, then narrowed by bisection; -1 when none.</summary>
        private static double FirstInside(Line3d l, Func<Point3d, double> f)
        {
            const int n = 256;
            if (f(l.Start) <= 0)
                return 0;
            double prev = 0;
            for (int i = 1; i <= n; i++)
            {
                double t = (double)i / n;
                if (f(l.Eval(t)) <= 0)
                {
                    double lo = prev, hi = t;
                    for (int k = 0; k < 50; k++)
                    {
                        double mid = (lo + hi) / 2;
                        if (f(l.Eval(mid)) <= 0) hi = mid; else lo = mid;
                    }
                    return hi;
                }
                prev = t;
            }
            return -1;
        }

        private static Triangle3d[] Halves(Quad3d q)
        {
            return new[] { new Triangle3d(q[0], q[1], q[2]), new Triangle3d(q[0], q[2], q[3]) };
        }

        /// <summary>Where the infinite line passes through the quad, or null.</summary>
        public static Point3d QuadLine(Quad3d q, Line3d l)
        {
            double t;
            return QuadLineParametric(q, l, out t) ? l.Eval(t) : null;
        }

        public static bool QuadLineParametric(Quad3d q, Line3d l, out double t)
        {
            t = 0;
            foreach (Triangle3d tri in Halves(q))
                if (TriangleLineParametric(tri, l, out t))
                    return true;
            return false;
        }

        /// <summary>As QuadLineParametric, but of the two halves the hit nearest the line start (smallest t) wins.</summary>
        public static bool QuadLineParametric2(Quad3d q, Line3d l, out double t)
        {
            t = double.MaxValue;
            bool hit = false;
            foreach (Triangle3d tri in Halves(q))
            {
                double tt;
                if (TriangleLineParametric(tri, l, out tt) && tt < t)
                {
                    t = tt;
                    hit = true;
                }
            }
            if (!hit)
                t = 0;
            return hit;
        }

        /// <summary>Where the segment passes through the quad.</summary>
        public static bool QuadSegment2(Quad3d q, Line3d l, out Point3d pt)
        {
            pt = null;
            foreach (Triangle3d tri in Halves(q))
                if (TriangleSegment(tri, l, ref pt))
                    return true;
            return false;
        }

        /// <summary>As QuadSegment2; when the segment misses, pt is the quad point closest to it.</summary>
        public static bool QuadSegment3(Quad3d q, Line3d l, out Point3d pt)
        {
            if (QuadSegment2(q, l, out pt))
                return true;
            Point3d best = null;
            for (int i = 0; i <= 16; i++)
            {
                Point3d lp = l.Eval(i / 16.0);
                int edge;
                Point3d np;
                q.Distance2(lp, out np, out edge);
                if (best == null || np.SquaredDistance(lp) < best.SquaredDistance(l.ClosestPoint(best)))
                    best = np;
            }
            pt = best;
            return false;
        }

        /// <summary>The piece of the plane inside the quad.</summary>
        public static bool QuadPlane(Quad3d q, Plane3d pl, ref Line3d l)
        {
            List<Point3d> pts = CutPolygon(new[] { q[0], q[1], q[2], q[3] }, pl, 1e-9);
            if (pts.Count < 2)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Where the quads cross: l spans every crossing of their triangles.</summary>
        public static bool QuadQuad(Quad3d a, Quad3d b, out Line3d l)
        {
            l = null;
            List<Line3d> lines = new List<Line3d>();
            if (!QuadQuad2(a, b, lines))
                return false;
            List<Point3d> pts = new List<Point3d>();
            foreach (Line3d s in lines)
            {
                pts.Add(s.Start);
                pts.Add(s.End);
            }
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Adds one crossing segment for each pair of their triangles that meet.</summary>
        public static bool QuadQuad2(Quad3d a, Quad3d b, List<Line3d> res)
        {
            bool hit = false;
            foreach (Triangle3d ta in Halves(a))
                foreach (Triangle3d tb in Halves(b))
                {
                    Line3d l = null;
                    if (TriangleTriangle(ta, tb, ref l))
                    {
                        res.Add(l);
                        hit = true;
                    }
                }
            return hit;
        }
    }
}
