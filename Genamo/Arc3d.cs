using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A circular arc in space from StartPoint to EndPoint, turning SweepAngle (0..2PI) about Normal
    /// by the right-hand rule around Center; a Linear one is the straight segment. Parameters run 0
    /// at the start to 1 at the end.
    /// </summary>
    public class Arc3d : IExtents3d
    {
        private Point3d start, end, center;
        private Vector3d normal;
        private double sweep;
        private bool linear;

        /// <summary>The arc from start through mid to end; a null or collinear mid gives a line.</summary>
        public Arc3d(Point3d start, Point3d mid, Point3d end)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            Vector3d n = mid == null ? new Vector3d() : (mid - start).Cross(end - mid);
            double scale = (end - start).SquaredLength + (mid == null ? 0 : (mid - start).SquaredLength);
            if (mid == null || n.SquaredLength <= 1e-24 * scale * scale)
            {
                SetLinear();
                return;
            }
            normal = n.GetNormalized();
            // Circumcentre of the three points.
            Vector3d a = start - mid, b = end - mid, axb = a.Cross(b);
            Vector3d c = (b * a.SquaredLength - a * b.SquaredLength).Cross(axb) * (1.0 / (2 * axb.SquaredLength));
            center = mid + c;
            sweep = AngleAround(this.start, this.end);
        }

        /// <summary>The straight arc from start to end.</summary>
        public Arc3d(Point3d start, Point3d end)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            SetLinear();
        }

        /// <summary>The arc leaving start along tangent and ending at end; a tangent along the chord gives a line.</summary>
        public Arc3d(Point3d start, Point3d end, Vector3d tangent)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            Vector3d chord = end - start;
            Vector3d n = tangent.Cross(chord);
            if (n.SquaredLength <= 1e-24 * tangent.SquaredLength * chord.SquaredLength)
            {
                SetLinear();
                return;
            }
            normal = n.GetNormalized();
            Vector3d toc = normal.Cross(tangent).GetNormalized();
            double r = chord.SquaredLength / (2 * chord.Dot(toc));
            center = start + toc * r;
            sweep = AngleAround(this.start, this.end);
        }

        /// <summary>A plane arc lifted to height z.</summary>
        public Arc3d(Arc2d a, double z)
        {
            start = new Point3d(a.Start.x, a.Start.y, z);
            end = new Point3d(a.End.x, a.End.y, z);
            if (a.Linear)
            {
                SetLinear();
                return;
            }
            normal = a.Bulge > 0 ? Vector3d.ZAxis : Vector3d.NegZAxis;
            center = new Point3d(a.Center.x, a.Center.y, z);
            sweep = 4 * Math.Atan(Math.Abs(a.Bulge));
        }

        public Arc3d(Arc3d a)
        {
            start = new Point3d(a.start);
            end = new Point3d(a.end);
            linear = a.linear;
            sweep = a.sweep;
            normal = new Vector3d(a.normal);
            center = a.center == null ? null : new Point3d(a.center);
        }

        private void SetLinear()
        {
            linear = true;
            sweep = 0;
            center = null;
            Vector3d d = end - start;
            // Any unit vector across the line serves as the normal.
            normal = d.Cross(Math.Abs(d.z) < 0.9 * d.Length ? Vector3d.ZAxis : Vector3d.XAxis);
            if (!normal.Normalize())
                normal = Vector3d.ZAxis;
        }

        /// <summary>Angle from p to q about the normal, 0..2PI.</summary>
        private double AngleAround(Point3d p, Point3d q)
        {
            Vector3d a = p - center, b = q - center;
            double ang = Math.Atan2(a.Cross(b).Dot(normal), a.Dot(b));
            if (ang < 0)
                ang += 2 * Math.PI;
            return ang;
        }

        public Point3d StartPoint { get { return start; } }
        public Point3d EndPoint { get { return end; } }
        public Point3d Center { get { return center; } }
        public Point3d MidPoint { get { return Eval(0.5); } }
        public bool Linear { get { return linear; } }
        public double SweepAngle { get { return sweep; } }
        public Vector3d Normal { get { return normal; } }
        public double Radius { get { return linear ? 0 : start.Distance(center); } }
        public double Length { get { return linear ? start.Distance(end) : Radius * sweep; } }

        /// <summary>tan(sweep/4), negative when the arc turns clockwise seen from above.</summary>
        public double Bulge
        {
            get
            {
                if (linear)
                    return 0;
                double b = Math.Tan(sweep / 4);
                return normal.z < 0 ? -b : b;
            }
        }

        public Point3d Eval(double t)
        {
            if (linear)
                return start.Interpolate(end, t);
            Point3d p = new Point3d(start);
            p.Transform(Matrix3d.Rotate(center, normal, sweep * t));
            return p;
        }

        /// <summary>Unit direction of travel at t.</summary>
        public Vector3d Tangent(double t)
        {
            if (linear)
                return (end - start).GetNormalized();
            return normal.Cross(Eval(t) - center).GetNormalized();
        }

        /// <summary>Parameter of the closest point on the arc (0..1).</summary>
        public double Param(Point3d p)
        {
            if (linear)
            {
                Vector3d d = end - start;
                return d.SquaredLength == 0 ? 0 : Math.Max(0, Math.Min(1, (p - start).Dot(d) / d.SquaredLength));
            }
            Point3d q = p - normal * (p - center).Dot(normal);
            if (q.SquaredDistance(center) < 1e-24)
                return 0;
            double ang = AngleAround(start, q);
            if (ang <= sweep)
                return ang / sweep;
            // Outside the sweep: the nearer end.
            return p.SquaredDistance(start) <= p.SquaredDistance(end) ? 0 : 1;
        }

        public Point3d ClosestPoint(Point3d p)
        {
            return Eval(Param(p));
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        public Extents3d Extents
        {
            get
            {
                Extents3d e = new Extents3d(start, end);
                if (!linear)
                {
                    int n = Math.Max(4, (int)Math.Ceiling(sweep / (Math.PI / 180)));
                    for (int i = 1; i < n; i++)
                        e.Append(Eval((double)i / n));
                }
                return e;
            }
        }

        /// <summary>Points along the arc no further than acc from it.</summary>
        public Poly3d Flatten(double acc)
        {
            return Flatten(acc, Math.PI);
        }

        public Poly3d Flatten(double acc, FlattenMode mode)
        {
            return Flatten(acc, Math.PI);
        }

        /// <summary>Points along the arc no further than acc from it, each step turning at most maxangle.</summary>
        public Poly3d Flatten(double acc, double maxangle)
        {
            Poly3d res = new Poly3d();
            int n = 1;
            if (!linear)
            {
                double r = Radius;
                double step = acc >= r ? Math.PI : 2 * Math.Acos(1 - acc / r);
                step = Math.Min(step, maxangle);
                n = Math.Max(1, (int)Math.Ceiling(sweep / step));
            }
            for (int i = 0; i <= n; i++)
                res.Add(Eval((double)i / n));
            return res;
        }

        /// <summary>The piece between parameters t1 and t2.</summary>
        public Arc3d Split(double t1, double t2)
        {
            if (linear)
                return new Arc3d(Eval(t1), Eval(t2));
            return new Arc3d(Eval(t1), Eval((t1 + t2) / 2), Eval(t2));
        }

        public void Split(double t, out Arc3d a1, out Arc3d a2)
        {
            a1 = Split(0, t);
            a2 = Split(t, 1);
        }

        /// <summary>Moves the start to p (a point on the arc's circle), keeping centre and normal.</summary>
        public void SetStart(Point3d p)
        {
            start = new Point3d(p);
            if (linear) SetLinear(); else sweep = AngleAround(start, end);
        }

        public void SetEnd(Point3d p)
        {
            end = new Point3d(p);
            if (linear) SetLinear(); else sweep = AngleAround(start, end);
        }

        public void Reverse()
        {
            Point3d t = start;
            start = end;
            end = t;
            normal = -normal;
        }

        public void Transform(Matrix3d m)
        {
            start.Transform(m);
            end.Transform(m);
            if (center != null)
                center.Transform(m);
            Vector3d n = new Vector3d(normal);
            n.Transform(m);
            // A mirroring matrix turns the arc the other way about the moved normal.
            Vector3d x = Matrix3dAxis(m, 0), y = Matrix3dAxis(m, 1), z = Matrix3dAxis(m, 2);
            if (x.Cross(y).Dot(z) < 0)
                n = -n;
            normal = n.GetNormalized();
        }

        private static Vector3d Matrix3dAxis(Matrix3d m, int r)
        {
            return new Vector3d(m[r, 0], m[r, 1], m[r, 2]);
        }

        /// <summary>
        /// Maps the arc's own plane to world: local X toward the start, Z along the normal, origin
        /// at the centre (at the start for a line).
        /// </summary>
        public Matrix3d WorldMatrix
        {
            get
            {
                Matrix3d m = new Matrix3d();
                Point3d o = linear ? start : center;
                Vector3d x = linear ? (end - start) : (start - center);
                if (!x.Normalize())
                    x = Vector3d.XAxis;
                m.XAxis = x;
                m.YAxis = normal.Cross(x);
                m.ZAxis = normal;
                m[3, 0] = o.x; m[3, 1] = o.y; m[3, 2] = o.z;
                return m;
            }
        }

        /// <summary>The arc in its own plane (see WorldMatrix); counterclockwise there.</summary>
        public Arc2d Arc
        {
            get
            {
                Matrix3d inv = WorldMatrix.Inverse;
                Point3d s = new Point3d(start), e = new Point3d(end);
                s.Transform(inv);
                e.Transform(inv);
                return new Arc2d(new Point2d(s.x, s.y), new Point2d(e.x, e.y), linear ? 0 : Math.Tan(sweep / 4));
            }
        }

        public Arc2d To2dArc()
        {
            return Arc;
        }

        /// <summary>The arc seen from above (Z dropped); a bulge within tol of zero gives a line.</summary>
        public Arc2d ToArc2d(double tol)
        {
            double b = Bulge;
            if (Math.Abs(b) <= tol)
                b = 0;
            return new Arc2d(new Point2d(start.x, start.y), new Point2d(end.x, end.y), b);
        }

        public Arc2d ToArc2d()
        {
            return ToArc2d(0);
        }

        public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t)
        {
            return InterpolateVectors(v1, v2, t, true, true);
        }

        /// <summary>
        /// The vector at t between v1 (at the start) and v2 (at the end). followArc carries the
        /// vectors round with the arc (they are blended as seen from the moving point, then turned
        /// by the arc's sweep up to t); angular blends the direction by angle with the length
        /// interpolated, instead of blending the components.
        /// </summary>
        public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t, bool followArc, bool angular)
        {
            Vector3d a = new Vector3d(v1), b = new Vector3d(v2);
            Matrix3d back = null;
            if (followArc && !linear)
            {
                b.Transform(Matrix3d.Rotate(Point3d.Origo, normal, -sweep));
                back = Matrix3d.Rotate(Point3d.Origo, normal, sweep * t);
            }
            Vector3d r;
            double ang = a.Angle(b);
            if (angular && ang > 1e-12 && ang < Math.PI - 1e-9)
            {
                Vector3d axis = a.Cross(b);
                r = a.GetRotated(ang * t, axis, true);
                r.Length = a.Length + (b.Length - a.Length) * t;
            }
            else
                r = a.Interpolate(b, t);
            if (back != null)
                r.Transform(back);
            return r;
        }
    }
}
