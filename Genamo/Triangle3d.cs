using System;

namespace DALVEREX.Genamo
{
    public class Triangle3d : IExtents3d
    {
        public Point3d p1, p2, p3;

        /// <summary>Free slot for caller data.</summary>
        public object Tag;

        public Triangle3d(Point3d p1, Point3d p2, Point3d p3)
        {
            this.p1 = new Point3d(p1);
            this.p2 = new Point3d(p2);
            this.p3 = new Point3d(p3);
        }

        public Triangle3d(Triangle3d t)
            : this(t.p1, t.p2, t.p3)
        {
            Tag = t.Tag;
        }

        /// <summary>Unit normal by the right-hand rule over p1, p2, p3.</summary>
        public Vector3d Normal { get { return (p2 - p1).Cross(p3 - p1).GetNormalized(); } }

        public double Area { get { return (p2 - p1).Cross(p3 - p1).Length / 2; } }

        public Point3d Centroid { get { return new Point3d((p1.x + p2.x + p3.x) / 3, (p1.y + p2.y + p3.y) / 3, (p1.z + p2.z + p3.z) / 3); } }

        public Plane3d Plane { get { return new Plane3d(p1, Normal); } }

        public Extents3d Extents
        {
            get
            {
                Extents3d e = new Extents3d(p1, p2);
                e.Append(p3);
                return e;
            }
        }

        public void Transform(Matrix3d m)
        {
            p1.Transform(m); p2.Transform(m); p3.Transform(m);
        }

        public void Translate(double dx, double dy, double dz)
        {
            Transform(Matrix3d.Translate(dx, dy, dz));
        }

        /// <summary>Closest point of the triangle (inside or on its edges).</summary>
        /// <summary>
        /// The part of the segment that lands on the triangle when moved along dir onto its
        /// plane; null when no part, or only a point, lands on it (or dir runs parallel to the plane).
        /// </summary>
        public Line3d Project(Line3d l, Vector3d dir)
        {
            Vector3d n = (p2 - p1).Cross(p3 - p1);
            double dn = dir.Dot(n);
            if (Math.Abs(dn) < 1e-12)
                return null;
            Point3d a = l.Start - dir * ((l.Start - p1).Dot(n) / dn);
            Point3d b = l.End - dir * ((l.End - p1).Dot(n) / dn);
            // Clip a-b to the three edge half planes: inside where (q - pi) x (pj - pi) points
            // against n, as for the triangle's own corners.
            double t0 = 0, t1 = 1;
            Point3d[] c = { p1, p2, p3 };
            for (int k = 0; k < 3; k++)
            {
                Point3d pi = c[k], pj = c[(k + 1) % 3];
                Vector3d e = (pj - pi).Cross(n);
                double fa = (a - pi).Dot(e), fb = (b - pi).Dot(e);
                if (fa > 0 && fb > 0)
                    return null;
                if (fa > 0)
                    t0 = Math.Max(t0, fa / (fa - fb));
                else if (fb > 0)
                    t1 = Math.Min(t1, fa / (fa - fb));
            }
            if (t0 >= t1)
                return null;
            Vector3d ab = b - a;
            return new Line3d(a + ab * t0, a + ab * t1);
        }

        public Point3d ClosestPoint(Point3d p)
        {
            Vector3d ab = p2 - p1, ac = p3 - p1, n = ab.Cross(ac);
            Point3d q = p - n * ((p - p1).Dot(n) / n.SquaredLength);
            Vector3d aq = q - p1;
            // Barycentric coordinates of the projection.
            double d00 = ab.Dot(ab), d01 = ab.Dot(ac), d11 = ac.Dot(ac), d20 = aq.Dot(ab), d21 = aq.Dot(ac);
            double den = d00 * d11 - d01 * d01;
            double v = (d11 * d20 - d01 * d21) / den, w = (d00 * d21 - d01 * d20) / den;
            if (v >= 0 && w >= 0 && v + w <= 1)
                return q;
            Point3d best = null;
            foreach (Line3d e in new[] { new Line3d(p1, p2), new Line3d(p2, p3), new Line3d(p3, p1) })
            {
                Point3d c = e.ClosestPoint(p);
                if (best == null || c.SquaredDistance(p) < best.SquaredDistance(p))
                    best = c;
            }
            return best;
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        /// <summary>True when the triangle touches the box (separating axis test).</summary>
        public bool Intersects(Extents3d box)
        {
            Point3d c = box.Center;
            double[] h = { box.DX / 2, box.DY / 2, box.DZ / 2 };
            Vector3d v0 = p1 - c, v1 = p2 - c, v2 = p3 - c;
            Vector3d[] edges = { v1 - v0, v2 - v1, v0 - v2 };
            Vector3d[] axes = { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis };
            foreach (Vector3d a in axes)
                foreach (Vector3d e in edges)
                    if (Separated(a.Cross(e), v0, v1, v2, h))
                        return false;
            foreach (Vector3d a in axes)
                if (Separated(a, v0, v1, v2, h))
                    return false;
            return !Separated(edges[0].Cross(edges[1]), v0, v1, v2, h);
        }

        static bool Separated(Vector3d axis, Vector3d v0, Vector3d v1, Vector3d v2, double[] h)
        {
            if (axis.SquaredLength < 1e-24)
                return false;
            double a = v0.Dot(axis), b = v1.Dot(axis), c = v2.Dot(axis);
            double r = h[0] * Math.Abs(axis.x) + h[1] * Math.Abs(axis.y) + h[2] * Math.Abs(axis.z);
            return Math.Min(a, Math.Min(b, c)) > r || Math.Max(a, Math.Max(b, c)) < -r;
        }
    }
}
