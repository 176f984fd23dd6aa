// Stand-in for devDept Eyeshot's entities (devDept.Eyeshot.Entities): the entity classes the program
// builds and reads, with the members it calls. Curves compute their points, tangents, lengths and
// projections for real; the solid-modelling operations (booleans, fillets, lofts) belong to the
// engine this replaces and report failure (null or false).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType { byLayer, byEntity, byParent }
    public enum regenType { RegenAndCompile, RegenOnly, CompileOnly, RegenAlways, FullRegen }

    public abstract class Entity : ICloneable
    {
        public virtual Color Color { get; set; } = Color.Black;
        public colorMethodType ColorMethod { get; set; }
        public string LayerName { get; set; } = "Default";
        public object EntityData { get; set; }
        public colorMethodType LineTypeMethod { get; set; }
        public string LineTypeName { get; set; }
        public float LineWeight { get; set; } = 1;
        public colorMethodType LineWeightMethod { get; set; }
        public string MaterialName { get; set; }
        public bool Selectable { get; set; } = true;
        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
        public regenType RegenMode { get; set; }
        public virtual Point3D[] Vertices { get; set; } = new Point3D[0];

        public virtual Point3D BoxMin
        {
            get
            {
                var v = Vertices;
                if (v == null || v.Length == 0) return null;
                return new Point3D(v.Min(p => p.X), v.Min(p => p.Y), v.Min(p => p.Z));
            }
        }
        public virtual Point3D BoxMax
        {
            get
            {
                var v = Vertices;
                if (v == null || v.Length == 0) return null;
                return new Point3D(v.Max(p => p.X), v.Max(p => p.Y), v.Max(p => p.Z));
            }
        }

        public virtual bool IsValid() => true;
        /// <summary>Visibility tests the viewport makes before drawing; the stand-in draws nothing, so an entity counts as inside when visible.</summary>
        protected virtual bool IsVisibleAndInFrustum(Stack<BlockReference> parents, LayerKeyedCollection layers, attributeReferenceVisibilityType attributeReferenceMode) => Visible;
        protected virtual bool AllVerticesInFrustum(FrustumParams data) => true;
        protected virtual bool InsideOrCrossingFrustum(FrustumParams data) => true;
        public virtual bool IsInFrustum(FrustumParams data, Point3D center, double radius) => true;
        public virtual void Regen(double chordalErr) { }
        protected virtual void Draw(DrawParams data) { }
        protected virtual void Render(RenderParams data) { }
        public void ClearSelectionForAllInstances() { Selected = false; }

        public virtual void TransformBy(Transformation t)
        {
            var v = Vertices;
            if (v == null) return;
            for (int i = 0; i < v.Length; i++) v[i] = t * v[i];
        }
        public virtual void Translate(double dx, double dy, double dz = 0) => TransformBy(new Translation(dx, dy, dz));
        public void Translate(Vector3D v) => Translate(v.X, v.Y, v.Z);
        public void Rotate(double angleInRadians, Vector3D axis) => TransformBy(new Rotation(angleInRadians, axis));
        public void Scale(double sx, double sy, double sz) => TransformBy(new Scaling(sx, sy, sz));
        public void Rotate(double angleInRadians, Vector3D axis, Point3D center) => TransformBy(new Rotation(angleInRadians, axis, center));

        public void CopyAttributes(Entity other)
        {
            Color = other.Color; ColorMethod = other.ColorMethod; LayerName = other.LayerName;
            LineTypeMethod = other.LineTypeMethod; LineTypeName = other.LineTypeName;
            LineWeight = other.LineWeight; LineWeightMethod = other.LineWeightMethod;
            MaterialName = other.MaterialName; EntityData = other.EntityData;
        }

        public virtual object Clone()
        {
            var e = (Entity)MemberwiseClone();
            if (Vertices != null) e.Vertices = Vertices.Select(p => (Point3D)p.Clone()).ToArray();
            return e;
        }

        protected static Point3D[] Copy(IEnumerable<Point3D> pts) => pts.Select(p => (Point3D)p.Clone()).ToArray();
    }

    public interface ICurve
    {
        Interval Domain { get; }
        Point3D StartPoint { get; }
        Point3D EndPoint { get; }
        Vector3D StartTangent { get; }
        Vector3D EndTangent { get; }
        bool IsClosed { get; }
        Color Color { get; set; }
        colorMethodType ColorMethod { get; set; }
        float LineWeight { get; set; }
        colorMethodType LineWeightMethod { get; set; }
        Point3D PointAt(double t);
        Vector3D TangentAt(double t);
        double Length();
        bool Project(Point3D p, out double t);
        bool ClosestPointTo(Point3D p, out double t);
        bool GetParamFromLength(double length, out double t);
        bool GetLengthFromParam(double t, out double length);
        bool SplitAt(double t, out ICurve lower, out ICurve upper);
        bool SubCurve(double t0, double t1, out ICurve sub);
        void Reverse();
        ICurve[] GetIndividualCurves();
        bool IsLinear(double tol, out Segment3D seg);
        bool IsPlanar(double tol, out Plane plane);
        Point3D[] IntersectWith(ICurve other);
        Curve GetNurbsForm();
        Surface[] ExtrudeAsSurface(Vector3D dir);
        Surface[] ExtrudeAsSurface(ICurve rail);
        Solid ExtrudeAsSolid(Vector3D dir, double tol);
        object Clone();
    }

    /// <summary>Shared arithmetic of the curve entities: parametric points, tangents, lengths, projection.</summary>
    public abstract class CurveEntity : Entity, ICurve
    {
        public abstract Interval Domain { get; }
        public abstract Point3D PointAt(double t);
        public Point3D StartPoint => PointAt(Domain.Min);
        public Point3D EndPoint => PointAt(Domain.Max);
        public Point3D MidPoint => PointAt(Domain.Mid);
        public Vector3D StartTangent => TangentAt(Domain.Min);
        public Vector3D EndTangent => TangentAt(Domain.Max);
        public virtual bool IsClosed => StartPoint.DistanceTo(EndPoint) < 1e-9;

        protected virtual int Samples => 256;

        public virtual Vector3D TangentAt(double t)
        {
            double h = Domain.Length * 1e-6;
            double a = Math.Max(Domain.Min, t - h), b = Math.Min(Domain.Max, t + h);
            var v = PointAt(b) - PointAt(a);
            v.Normalize();
            return v;
        }

        public virtual double Length()
        {
            double len = 0;
            Point3D prev = PointAt(Domain.Min);
            for (int i = 1; i <= Samples; i++)
            {
                Point3D p = PointAt(Domain.ParameterAt((double)i / Samples));
                len += prev.DistanceTo(p);
                prev = p;
            }
            return len;
        }

        public virtual bool Project(Point3D p, out double t) => ClosestPointTo(p, out t);

        public virtual bool ClosestPointTo(Point3D p, out double t)
        {
            // Coarse sampling, then a golden-section search around the best sample.
            double best = double.MaxValue; t = Domain.Min;
            int n = Samples;
            for (int i = 0; i <= n; i++)
            {
                double u = Domain.ParameterAt((double)i / n);
                double d = Point3D.DistanceSquared(PointAt(u), p);
                if (d < best) { best = d; t = u; }
            }
            double step = Domain.Length / n;
            double lo = Math.Max(Domain.Min, t - step), hi = Math.Min(Domain.Max, t + step);
            const double g = 0.6180339887498949;
            for (int i = 0; i < 60; i++)
            {
                double m1 = hi - g * (hi - lo), m2 = lo + g * (hi - lo);
                if (Point3D.DistanceSquared(PointAt(m1), p) < Point3D.DistanceSquared(PointAt(m2), p)) hi = m2; else lo = m1;
            }
            t = (lo + hi) / 2;
            return true;
        }
        public Point3D ClosestPointTo(Point3D p) { ClosestPointTo(p, out double t); return PointAt(t); }

        public virtual bool GetLengthFromParam(double t, out double length)
        {
            length = 0;
            if (t < Domain.Min - 1e-12 || t > Domain.Max + 1e-12) return false;
            if (!SubCurve(Domain.Min, t, out ICurve sub)) return t <= Domain.Min;
            length = sub.Length();
            return true;
        }

        public virtual bool GetParamFromLength(double length, out double t)
        {
            t = Domain.Min;
            double total = Length();
            if (length < 0 || length > total + 1e-9) return false;
            double lo = Domain.Min, hi = Domain.Max;
            for (int i = 0; i < 60; i++)
            {
                double mid = (lo + hi) / 2;
                GetLengthFromParam(mid, out double l);
                if (l < length) lo = mid; else hi = mid;
            }
            t = (lo + hi) / 2;
            return true;
        }

        public virtual bool SplitAt(double t, out ICurve lower, out ICurve upper)
        {
            lower = upper = null;
            if (t <= Domain.Min || t >= Domain.Max) return false;
            return SubCurve(Domain.Min, t, out lower) & SubCurve(t, Domain.Max, out upper);
        }

        /// <summary>The part between two parameters, as a polyline where the curve has no exact form.</summary>
        public virtual bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0) return false;
            int n = Math.Max(2, (int)(Samples * (t1 - t0) / Domain.Length));
            var pts = new Point3D[n + 1];
            for (int i = 0; i <= n; i++) pts[i] = PointAt(t0 + (t1 - t0) * i / n);
            var lp = new LinearPath(pts);
            lp.CopyAttributes(this);
            sub = lp;
            return true;
        }

        public abstract void Reverse();
        public virtual ICurve[] GetIndividualCurves() => new ICurve[] { this };

        public virtual bool IsLinear(double tol, out Segment3D seg)
        {
            seg = new Segment3D(StartPoint, EndPoint);
            var line = new Line(StartPoint, EndPoint);
            for (int i = 1; i < 32; i++)
            {
                var p = PointAt(Domain.ParameterAt(i / 32.0));
                line.ClosestPointTo(p, out double u);
                if (line.PointAt(u).DistanceTo(p) > tol) { seg = null; return false; }
            }
            return StartPoint.DistanceTo(EndPoint) > tol;
        }
        public bool IsLinear(double tol, ref Line line)
        {
            if (!IsLinear(tol, out Segment3D s)) return false;
            line = new Line(s.P0, s.P1);
            return true;
        }

        public virtual bool IsPlanar(double tol, out Plane plane)
        {
            plane = null;
            var pts = Enumerable.Range(0, 33).Select(i => PointAt(Domain.ParameterAt(i / 32.0))).ToList();
            Point3D o = pts[0];
            Vector3D n = null;
            for (int i = 1; i < pts.Count && n == null; i++)
                for (int j = i + 1; j < pts.Count; j++)
                {
                    var c = Vector3D.Cross(pts[i] - o, pts[j] - o);
                    if (c.Length > 1e-9) { c.Normalize(); n = c; break; }
                }
            if (n == null) return false;
            var pl = new Plane(o, n);
            if (pts.Any(p => Math.Abs(pl.DistanceTo(p)) > tol)) return false;
            plane = pl;
            return true;
        }

        /// <summary>Crossings with another curve, found on polyline approximations of both.</summary>
        public virtual Point3D[] IntersectWith(ICurve other)
        {
            var a = Polyline(this); var b = Polyline(other);
            var res = new List<Point3D>();
            for (int i = 0; i + 1 < a.Length; i++)
                for (int j = 0; j + 1 < b.Length; j++)
                    if (SegmentIntersect(a[i], a[i + 1], b[j], b[j + 1], out Point3D p) && !res.Any(q => q.DistanceTo(p) < 1e-9))
                        res.Add(p);
            return res.ToArray();
        }

        public virtual Curve GetNurbsForm()
        {
            var pts = Polyline(this);
            return new Curve(1, pts);
        }

        public Surface[] ExtrudeAsSurface(Vector3D dir) => null;
        public Surface[] ExtrudeAsSurface(ICurve rail) => null;
        public Solid ExtrudeAsSolid(Vector3D dir, double tol) => null;
        public Surface[] RevolveAsSurface(double startAngle, double endAngle, Vector3D axis, Point3D center) => null;

        public override void TransformBy(Transformation t) => base.TransformBy(t);

        internal static Point3D[] Polyline(ICurve c, int n = 256)
        {
            if (c is LinearPath lp) return lp.Vertices;
            if (c is Line l) return new[] { l.StartPoint, l.EndPoint };
            var d = c.Domain;
            return Enumerable.Range(0, n + 1).Select(i => c.PointAt(d.ParameterAt((double)i / n))).ToArray();
        }

        static bool SegmentIntersect(Point3D p1, Point3D p2, Point3D q1, Point3D q2, out Point3D p)
        {
            // Closest points of the two segments; a crossing where they meet.
            p = null;
            Vector3D d1 = p2 - p1, d2 = q2 - q1, r = p1 - q1;
            double a = Vector3D.Dot(d1, d1), e = Vector3D.Dot(d2, d2), f = Vector3D.Dot(d2, r);
            if (a < 1e-24 || e < 1e-24) return false;
            double c = Vector3D.Dot(d1, r), b = Vector3D.Dot(d1, d2), den = a * e - b * b;
            if (Math.Abs(den) < 1e-18) return false;
            double s = (b * f - c * e) / den, t = (a * f - b * c) / den;
            if (s < 0 || s > 1 || t < 0 || t > 1) return false;
            Point3D pa = p1 + d1 * s, pb = q1 + d2 * t;
            if (pa.DistanceTo(pb) > 1e-6 * (1 + Math.Sqrt(a) + Math.Sqrt(e))) return false;
            p = pa;
            return true;
        }
    }

    public class Point : Entity
    {
        public Point(Point3D p) { Vertices = new[] { (Point3D)p.Clone() }; }
        public Point(Point3D p, float size) : this(p) { LineWeight = size; }
        public Point(double x, double y, double z = 0) : this(new Point3D(x, y, z)) { }
        public Point(double x, double y, double z, float size) : this(new Point3D(x, y, z), size) { }
        public Point3D Position { get => Vertices[0]; set => Vertices[0] = value; }
        public Point3D StartPoint => Vertices[0];
        public double X => Vertices[0].X;
        public double Y => Vertices[0].Y;
    }

    public class Line : CurveEntity
    {
        public Line(Point3D start, Point3D end) { Vertices = new[] { (Point3D)start.Clone(), (Point3D)end.Clone() }; }
        public Line(double x1, double y1, double z1, double x2, double y2, double z2) : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2)) { }
        public Line(double x1, double y1, double x2, double y2) : this(new Point3D(x1, y1, 0), new Point3D(x2, y2, 0)) { }
        public Line(Plane plane, double x1, double y1, double x2, double y2) : this(plane.PointAt(x1, y1), plane.PointAt(x2, y2)) { }
        public Line(Plane plane, Point2D start, Point2D end) : this(plane.PointAt(start), plane.PointAt(end)) { }
        public Line(Segment3D s) : this(s.P0, s.P1) { }
        public Line(Line another) : this(another.StartPoint, another.EndPoint) { CopyAttributes(another); }

        public new Point3D StartPoint { get => Vertices[0]; set => Vertices[0] = value; }
        public new Point3D EndPoint { get => Vertices[1]; set => Vertices[1] = value; }
        public Vector3D Direction { get { var v = EndPoint - StartPoint; v.Normalize(); return v; } }
        public override Interval Domain => new Interval(0, 1);
        public override Point3D PointAt(double t) => StartPoint + (EndPoint - StartPoint) * t;
        public override Vector3D TangentAt(double t) => Direction;
        public override double Length() => StartPoint.DistanceTo(EndPoint);
        public override bool IsClosed => false;
        public override bool ClosestPointTo(Point3D p, out double t)
        {
            Vector3D d = EndPoint - StartPoint;
            double l2 = Vector3D.Dot(d, d);
            t = l2 == 0 ? 0 : Math.Max(0, Math.Min(1, Vector3D.Dot(p - StartPoint, d) / l2));
            return true;
        }
        public override bool GetLengthFromParam(double t, out double length) { length = t * Length(); return t >= 0 && t <= 1; }
        public override bool GetParamFromLength(double length, out double t)
        {
            double l = Length();
            t = l == 0 ? 0 : length / l;
            return length >= 0 && length <= l + 1e-9;
        }
        public override bool SubCurve(double t0, double t1, out ICurve sub)
        {
            var l = new Line(PointAt(t0), PointAt(t1));
            l.CopyAttributes(this);
            sub = l;
            return t1 > t0;
        }
        public override void Reverse() { Vertices = new[] { Vertices[1], Vertices[0] }; }
    }

    public class Arc : CurveEntity
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        /// <summary>Start and end angles in radians, measured in the plane from its X axis.</summary>
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        protected Arc() { }
        public Arc(Plane plane, Point3D center, double radius, double startAngle, double endAngle)
        {
            Plane = new Plane(center, plane.AxisX, plane.AxisY);
            Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Arc(Point3D center, double radius, double startAngle, double endAngle) : this(Plane.XY, center, radius, startAngle, endAngle) { }
        public Arc(Plane plane, Point3D center, double radius, double angle) : this(plane, center, radius, 0, angle) { }
        /// <summary>Arc through three points in a plane.</summary>
        public Arc(Plane plane, Point2D p1, Point2D p2, Point2D p3, bool flip) : this(plane.PointAt(p1), plane.PointAt(p2), plane.PointAt(p3)) { }
        /// <summary>Arc through three points; flip is not needed to tell the side since the middle point gives it.</summary>
        public Arc(Point3D p1, Point3D p2, Point3D p3, bool flip) : this(p1, p2, p3) { }
        /// <summary>Arc through three points; throws where they are collinear.</summary>
        public Arc(Point3D p1, Point3D p2, Point3D p3)
        {
            if (Vector3D.Cross(p2 - p1, p3 - p1).Length < 1e-12) throw new ArgumentException("The three points are collinear.");
            var pl = new Plane(p1, p2, p3);
            Point2D a = pl.Project(p1), b = pl.Project(p2), c = pl.Project(p3);
            double d = 2 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
            double ux = ((a.X * a.X + a.Y * a.Y) * (b.Y - c.Y) + (b.X * b.X + b.Y * b.Y) * (c.Y - a.Y) + (c.X * c.X + c.Y * c.Y) * (a.Y - b.Y)) / d;
            double uy = ((a.X * a.X + a.Y * a.Y) * (c.X - b.X) + (b.X * b.X + b.Y * b.Y) * (a.X - c.X) + (c.X * c.X + c.Y * c.Y) * (b.X - a.X)) / d;
            Point3D center = pl.PointAt(ux, uy);
            Plane = new Plane(center, pl.AxisX, pl.AxisY);
            Radius = center.DistanceTo(p1);
            StartAngle = Angle(p1);
            double mid = Angle(p2), end = Angle(p3);
            // p2 lies between p1 and p3 going counter-clockwise in the plane of the three points.
            while (mid < StartAngle) mid += 2 * Math.PI;
            while (end < mid) end += 2 * Math.PI;
            EndAngle = end;
        }
        double Angle(Point3D p)
        {
            Point2D q = Plane.Project(p);
            return Math.Atan2(q.Y, q.X);
        }

        public Point3D Center { get => Plane.Origin; set => Plane.Origin = value; }
        public double AngleInRadians => EndAngle - StartAngle;
        public bool IsCircle => AngleInRadians >= 2 * Math.PI - 1e-12;
        public override Interval Domain => new Interval(StartAngle, EndAngle);
        public override Point3D PointAt(double t) => Plane.Origin + Plane.AxisX * (Radius * Math.Cos(t)) + Plane.AxisY * (Radius * Math.Sin(t));
        public override Vector3D TangentAt(double t)
        {
            var v = Plane.AxisX * -Math.Sin(t) + Plane.AxisY * Math.Cos(t);
            v.Normalize();
            return v;
        }
        public override double Length() => Radius * AngleInRadians;
        public override bool IsClosed => IsCircle;
        public override Point3D[] Vertices
        {
            get
            {
                int n = Math.Max(8, (int)(32 * AngleInRadians / Math.PI));
                return Enumerable.Range(0, n + 1).Select(i => PointAt(Domain.ParameterAt((double)i / n))).ToArray();
            }
            set { }
        }
        public override bool GetLengthFromParam(double t, out double length) { length = (t - StartAngle) * Radius; return t >= StartAngle && t <= EndAngle; }
        public override bool GetParamFromLength(double length, out double t)
        {
            t = StartAngle + length / Radius;
            return length >= 0 && length <= Length() + 1e-9;
        }
        public override bool SubCurve(double t0, double t1, out ICurve sub)
        {
            var a = new Arc(Plane, Center, Radius, t0, t1);
            a.CopyAttributes(this);
            sub = a;
            return t1 > t0;
        }
        public override void Reverse()
        {
            // Flip the plane so that the same points run the other way.
            double s = StartAngle, e = EndAngle;
            Plane = new Plane(Center, Plane.AxisX, -Plane.AxisY);
            StartAngle = -e; EndAngle = -s;
        }
        public override bool IsPlanar(double tol, out Plane plane) { plane = (Plane)Plane.Clone(); return true; }
        public override void TransformBy(Transformation t) => Plane.TransformBy(t);
        public override object Clone()
        {
            var a = (Arc)MemberwiseClone();
            a.Plane = (Plane)Plane.Clone();
            return a;
        }
    }

    public class Circle : Arc
    {
        public Circle(Plane plane, Point3D center, double radius) : base(plane, center, radius, 0, 2 * Math.PI) { }
        public Circle(Plane plane, double radius) : this(plane, plane.Origin, radius) { }
        public Circle(Point3D center, double radius) : this(Plane.XY, center, radius) { }
        public Circle(double x, double y, double z, double radius) : this(new Point3D(x, y, z), radius) { }
        /// <summary>The circle through three points.</summary>
        public Circle(Point3D p1, Point3D p2, Point3D p3) : this(Plane.XY, Point3D.Origin, 0)
        {
            var a = new Arc(p1, p2, p3);
            Plane = a.Plane; Radius = a.Radius;
        }
        public bool Contains(Point3D p) => Plane.Project(p) is Point2D q && q.X * q.X + q.Y * q.Y <= Radius * Radius;
    }

    public class Ellipse : CurveEntity
    {
        public Plane Plane { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
        public Ellipse(Plane plane, Point3D center, double radiusX, double radiusY)
        {
            Plane = new Plane(center, plane.AxisX, plane.AxisY);
            RadiusX = radiusX; RadiusY = radiusY;
        }
        public Point3D Center => Plane.Origin;
        public override Interval Domain => new Interval(0, 2 * Math.PI);
        public override Point3D PointAt(double t) => Plane.Origin + Plane.AxisX * (RadiusX * Math.Cos(t)) + Plane.AxisY * (RadiusY * Math.Sin(t));
        public override Point3D[] Vertices
        {
            get => Enumerable.Range(0, 65).Select(i => PointAt(Domain.ParameterAt(i / 64.0))).ToArray();
            set { }
        }
        public override void Reverse() { Plane = new Plane(Center, Plane.AxisX, -Plane.AxisY); }
        public override void TransformBy(Transformation t) => Plane.TransformBy(t);
        public override object Clone()
        {
            var a = (Ellipse)MemberwiseClone();
            a.Plane = (Plane)Plane.Clone();
            return a;
        }
    }

    public class EllipticalArc : Ellipse
    {
        /// <summary>Start and end angles in radians.</summary>
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public EllipticalArc(Plane plane, Point3D center, double radiusX, double radiusY, double startAngle, double endAngle)
            : base(plane, center, radiusX, radiusY)
        {
            StartAngle = startAngle; EndAngle = endAngle;
        }
        public double AngleInDegrees => (EndAngle - StartAngle) * 180 / Math.PI;
        public override Interval Domain => new Interval(StartAngle, EndAngle);
        public override void Reverse()
        {
            double s = StartAngle, e = EndAngle;
            base.Reverse();
            StartAngle = -e; EndAngle = -s;
        }
    }

    /// <summary>A NURBS curve: degree, knots and control points (weights all 1).</summary>
    public class Curve : CurveEntity
    {
        public int Degree { get; set; }
        public double[] KnotVector { get; set; }
        public Point4D[] ControlPoints { get; set; }

        public Curve(int degree, IList<Point3D> controlPoints)
        {
            Degree = Math.Min(degree, controlPoints.Count - 1);
            ControlPoints = controlPoints.Select(p => new Point4D(p.X, p.Y, p.Z, 1)).ToArray();
            int n = ControlPoints.Length, m = n + Degree + 1;
            KnotVector = new double[m];
            for (int i = 0; i < m; i++)
                KnotVector[i] = i <= Degree ? 0 : i >= n ? 1 : (double)(i - Degree) / (n - Degree);
        }
        public Curve(int degree, double[] knots, Point4D[] controlPoints, bool rational) : this(degree, knots, controlPoints) { }
        public Curve(int degree, double[] knots, Point4D[] controlPoints)
        {
            Degree = degree; KnotVector = knots; ControlPoints = controlPoints;
        }

        /// <summary>A curve of the given degree through the points (chord-length parameters).</summary>
        public static Curve GlobalInterpolation(IList<Point3D> points, int degree)
        {
            int n = points.Count;
            degree = Math.Min(degree, n - 1);
            var u = new double[n];
            double total = 0;
            for (int i = 1; i < n; i++) total += points[i].DistanceTo(points[i - 1]);
            for (int i = 1; i < n; i++) u[i] = total == 0 ? (double)i / (n - 1) : u[i - 1] + points[i].DistanceTo(points[i - 1]) / total;
            u[n - 1] = 1;
            var knots = new double[n + degree + 1];
            for (int i = 0; i <= degree; i++) { knots[i] = 0; knots[knots.Length - 1 - i] = 1; }
            for (int j = 1; j < n - degree; j++)
            {
                double s = 0;
                for (int i = j; i < j + degree; i++) s += u[i];
                knots[j + degree] = s / degree;
            }
            // Solve N * P = Q for the control points.
            var a = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++) a[i, j] = Basis(j, degree, u[i], knots);
            var ctrl = new Point4D[n];
            var rhs = new double[3][];
            for (int k = 0; k < 3; k++) rhs[k] = points.Select(p => p[k]).ToArray();
            var sol = Solve(a, rhs);
            for (int i = 0; i < n; i++) ctrl[i] = new Point4D(sol[0][i], sol[1][i], sol[2][i], 1);
            return new Curve(degree, knots, ctrl);
        }

        static double[][] Solve(double[,] a, double[][] rhs)
        {
            int n = a.GetLength(0);
            var m = (double[,])a.Clone();
            var b = rhs.Select(r => (double[])r.Clone()).ToArray();
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(m[r, c]) > Math.Abs(m[p, c])) p = r;
                for (int k = 0; k < n; k++) { var t = m[c, k]; m[c, k] = m[p, k]; m[p, k] = t; }
                foreach (var v in b) { var t = v[c]; v[c] = v[p]; v[p] = t; }
                for (int r = 0; r < n; r++)
                {
                    if (r == c || m[c, c] == 0) continue;
                    double f = m[r, c] / m[c, c];
                    for (int k = 0; k < n; k++) m[r, k] -= f * m[c, k];
                    foreach (var v in b) v[r] -= f * v[c];
                }
            }
            foreach (var v in b) for (int i = 0; i < n; i++) v[i] /= m[i, i];
            return b;
        }

        static double Basis(int i, int p, double u, double[] k)
        {
            if (p == 0)
            {
                if (u == k[k.Length - 1]) return (u > k[i] && u <= k[i + 1]) || (i + 1 < k.Length && k[i + 1] == u && k[i] < u) ? 1 : 0;
                return u >= k[i] && u < k[i + 1] ? 1 : 0;
            }
            double a = k[i + p] == k[i] ? 0 : (u - k[i]) / (k[i + p] - k[i]) * Basis(i, p - 1, u, k);
            double b = k[i + p + 1] == k[i + 1] ? 0 : (k[i + p + 1] - u) / (k[i + p + 1] - k[i + 1]) * Basis(i + 1, p - 1, u, k);
            return a + b;
        }

        public override Interval Domain => new Interval(KnotVector[Degree], KnotVector[KnotVector.Length - Degree - 1]);
        public override Point3D PointAt(double t)
        {
            double x = 0, y = 0, z = 0, w = 0;
            for (int i = 0; i < ControlPoints.Length; i++)
            {
                double b = Basis(i, Degree, t, KnotVector) * ControlPoints[i].W;
                x += b * ControlPoints[i].X; y += b * ControlPoints[i].Y; z += b * ControlPoints[i].Z; w += b;
            }
            return w == 0 ? new Point3D(x, y, z) : new Point3D(x / w, y / w, z / w);
        }
        public override Point3D[] Vertices
        {
            get => Enumerable.Range(0, 65).Select(i => PointAt(Domain.ParameterAt(i / 64.0))).ToArray();
            set { }
        }
        /// <summary>Raises the degree by one; this stand-in gives a copy of the same curve.</summary>
        public Curve Promote() => (Curve)Clone();
        /// <summary>The Bezier pieces; this stand-in gives the curve as one piece.</summary>
        public Curve[] Decompose() => new[] { (Curve)Clone() };
        public override void Reverse()
        {
            Array.Reverse(ControlPoints);
            double a = KnotVector[0], b = KnotVector[KnotVector.Length - 1];
            KnotVector = KnotVector.Reverse().Select(k => a + b - k).ToArray();
        }
        public override void TransformBy(Transformation t)
        {
            for (int i = 0; i < ControlPoints.Length; i++)
            {
                var p = t * ControlPoints[i];
                ControlPoints[i] = new Point4D(p.X, p.Y, p.Z, ControlPoints[i].W);
            }
        }
        public override object Clone()
        {
            var c = (Curve)MemberwiseClone();
            c.KnotVector = (double[])KnotVector.Clone();
            c.ControlPoints = ControlPoints.Select(p => (Point4D)p.Clone()).ToArray();
            return c;
        }
    }

    /// <summary>A polyline through its vertices; the parameter runs 0..n-1 along the segments.</summary>
    public class LinearPath : CurveEntity
    {
        public LinearPath(params Point3D[] points) { Vertices = Copy(points); }
        public LinearPath(IEnumerable<Point3D> points) { Vertices = Copy(points); }
        public LinearPath(Plane plane, params Point2D[] points) { Vertices = points.Select(p => plane.PointAt(p)).ToArray(); }
        public LinearPath(Plane plane, params Point3D[] points) { Vertices = Copy(points); }
        public LinearPath(Line line) : this(line.StartPoint, line.EndPoint) { CopyAttributes(line); }
        public LinearPath(int count) { Vertices = Enumerable.Range(0, count).Select(i => new Point3D()).ToArray(); }

        public override Interval Domain => new Interval(0, Vertices.Length - 1);
        public override Point3D PointAt(double t)
        {
            int i = Math.Max(0, Math.Min(Vertices.Length - 2, (int)Math.Floor(t)));
            double f = t - i;
            return Vertices[i] + (Vertices[i + 1] - Vertices[i]) * f;
        }
        public override Vector3D TangentAt(double t)
        {
            int i = Math.Max(0, Math.Min(Vertices.Length - 2, (int)Math.Floor(t)));
            var v = Vertices[i + 1] - Vertices[i];
            v.Normalize();
            return v;
        }
        public override double Length()
        {
            double l = 0;
            for (int i = 1; i < Vertices.Length; i++) l += Vertices[i].DistanceTo(Vertices[i - 1]);
            return l;
        }
        public override bool ClosestPointTo(Point3D p, out double t)
        {
            double best = double.MaxValue; t = 0;
            for (int i = 0; i + 1 < Vertices.Length; i++)
            {
                new Line(Vertices[i], Vertices[i + 1]).ClosestPointTo(p, out double u);
                double d = Point3D.DistanceSquared(PointAt(i + u), p);
                if (d < best) { best = d; t = i + u; }
            }
            return Vertices.Length > 1;
        }
        public override bool GetLengthFromParam(double t, out double length)
        {
            length = 0;
            for (int i = 0; i + 1 < Vertices.Length && i < t; i++)
                length += Vertices[i].DistanceTo(Vertices[i + 1]) * Math.Min(1, t - i);
            return t >= 0 && t <= Vertices.Length - 1;
        }
        public override bool GetParamFromLength(double length, out double t)
        {
            t = 0;
            if (length < 0) return false;
            for (int i = 0; i + 1 < Vertices.Length; i++)
            {
                double l = Vertices[i].DistanceTo(Vertices[i + 1]);
                if (length <= l) { t = i + (l == 0 ? 0 : length / l); return true; }
                length -= l;
            }
            t = Vertices.Length - 1;
            return length < 1e-9;
        }
        public override bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0) return false;
            var pts = new List<Point3D> { PointAt(t0) };
            for (int i = (int)Math.Floor(t0) + 1; i < t1; i++) pts.Add((Point3D)Vertices[i].Clone());
            pts.Add(PointAt(t1));
            var lp = new LinearPath(pts);
            lp.CopyAttributes(this);
            sub = lp;
            return true;
        }
        public override void Reverse() { Vertices = Vertices.Reverse().ToArray(); }
        public override ICurve[] GetIndividualCurves() =>
            Enumerable.Range(0, Vertices.Length - 1).Select(i => (ICurve)new Line(Vertices[i], Vertices[i + 1])).ToArray();
    }

    /// <summary>Curves joined end to end; the parameter runs through each curve's domain in turn.</summary>
    public class CompositeCurve : CurveEntity
    {
        public List<ICurve> CurveList { get; set; } = new List<ICurve>();

        public CompositeCurve() { }
        public CompositeCurve(params ICurve[] curves) { CurveList.AddRange(curves); }
        public CompositeCurve(IEnumerable<ICurve> curves) { CurveList.AddRange(curves); }
        public CompositeCurve(IEnumerable<ICurve> curves, bool sort) : this(curves) { if (sort) SortCurves(); }
        public CompositeCurve(CompositeCurve another) : this(another.CurveList.Select(c => (ICurve)c.Clone())) { CopyAttributes(another); }

        void SortCurves()
        {
            // Chain the curves end to start, reversing those that run the wrong way.
            var rest = new List<ICurve>(CurveList);
            var chain = new List<ICurve>();
            if (rest.Count == 0) return;
            chain.Add(rest[0]); rest.RemoveAt(0);
            while (rest.Count > 0)
            {
                Point3D end = chain[chain.Count - 1].EndPoint;
                int best = 0; bool rev = false; double bd = double.MaxValue;
                for (int i = 0; i < rest.Count; i++)
                {
                    double d0 = end.DistanceTo(rest[i].StartPoint), d1 = end.DistanceTo(rest[i].EndPoint);
                    if (d0 < bd) { bd = d0; best = i; rev = false; }
                    if (d1 < bd) { bd = d1; best = i; rev = true; }
                }
                if (rev) rest[best].Reverse();
                chain.Add(rest[best]); rest.RemoveAt(best);
            }
            CurveList = chain;
        }

        public override Interval Domain => new Interval(0, CurveList.Count);
        ICurve Locate(double t, out double u)
        {
            int i = Math.Max(0, Math.Min(CurveList.Count - 1, (int)Math.Floor(t)));
            var c = CurveList[i];
            u = c.Domain.ParameterAt(t - i);
            return c;
        }
        public override Point3D PointAt(double t) => Locate(t, out double u).PointAt(u);
        public override Vector3D TangentAt(double t) => Locate(t, out double u).TangentAt(u);
        public override double Length() => CurveList.Sum(c => c.Length());
        public override Point3D[] Vertices
        {
            get => CurveList.SelectMany(c => Polyline(c, 32)).ToArray();
            set { }
        }
        public override bool ClosestPointTo(Point3D p, out double t)
        {
            double best = double.MaxValue; t = 0;
            for (int i = 0; i < CurveList.Count; i++)
            {
                var c = CurveList[i];
                c.ClosestPointTo(p, out double u);
                double d = Point3D.DistanceSquared(c.PointAt(u), p);
                if (d < best) { best = d; t = i + (c.Domain.Length == 0 ? 0 : (u - c.Domain.Min) / c.Domain.Length); }
            }
            return CurveList.Count > 0;
        }
        public override bool GetLengthFromParam(double t, out double length)
        {
            length = 0;
            int i = 0;
            for (; i < CurveList.Count && i + 1 <= t; i++) length += CurveList[i].Length();
            if (i < CurveList.Count && t > i)
            {
                var c = CurveList[i];
                c.GetLengthFromParam(c.Domain.ParameterAt(t - i), out double l);
                length += l;
            }
            return t >= 0 && t <= CurveList.Count;
        }
        public override bool GetParamFromLength(double length, out double t)
        {
            t = 0;
            if (length < 0) return false;
            for (int i = 0; i < CurveList.Count; i++)
            {
                var c = CurveList[i];
                double l = c.Length();
                if (length <= l)
                {
                    c.GetParamFromLength(length, out double u);
                    t = i + (c.Domain.Length == 0 ? 0 : (u - c.Domain.Min) / c.Domain.Length);
                    return true;
                }
                length -= l;
            }
            t = CurveList.Count;
            return length < 1e-9;
        }
        public override bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0) return false;
            var parts = new List<ICurve>();
            for (int i = (int)Math.Floor(t0); i < CurveList.Count && i < t1; i++)
            {
                var c = CurveList[i];
                double a = Math.Max(0, t0 - i), b = Math.Min(1, t1 - i);
                if (b <= a) continue;
                if (a == 0 && b == 1) parts.Add((ICurve)c.Clone());
                else if (c.SubCurve(c.Domain.ParameterAt(a), c.Domain.ParameterAt(b), out ICurve s)) parts.Add(s);
            }
            var cc = new CompositeCurve(parts);
            cc.CopyAttributes(this);
            sub = cc;
            return parts.Count > 0;
        }
        public override void Reverse()
        {
            CurveList.Reverse();
            foreach (var c in CurveList) c.Reverse();
        }
        public override ICurve[] GetIndividualCurves() => CurveList.SelectMany(c => c.GetIndividualCurves()).ToArray();
        public override void TransformBy(Transformation t)
        {
            foreach (var c in CurveList) ((Entity)c).TransformBy(t);
        }
        public override object Clone() => new CompositeCurve(this);
    }

    /// <summary>A trimming curve in a surface's parameter plane, with the model-space edge it stands for.</summary>
    public class TrimCurve : Curve
    {
        public ICurve Edge { get; }
        public TrimCurve(int degree, double[] knots, Point4D[] controlPoints, ICurve edge) : base(degree, knots, controlPoints) { Edge = edge; }
        public TrimCurve(Curve curve2d, ICurve edge) : base(curve2d.Degree, curve2d.KnotVector, curve2d.ControlPoints) { Edge = edge; }
    }

    public class Polyline : LinearPath
    {
        public Polyline(params Point3D[] points) : base(points) { }
    }

}
