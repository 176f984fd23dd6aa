// Stand-in for devDept Eyeshot's geometry types (devDept.Geometry): points, vectors, planes,
// transformations and quaternions, with the members the program calls; the arithmetic is real.
using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
    public enum linearUnitsType { Unitless, Inches, Feet, Miles, Millimeters, Centimeters, Meters, Kilometers }
    public enum booleanFailureType { Success, noIntersection, boolFailure }

    public class Point2D : ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point2D() { }
        public Point2D(double x, double y) { X = x; Y = y; }
        public static Point2D Origin => new Point2D(0, 0);
        public double this[int i] { get => i == 0 ? X : Y; set { if (i == 0) X = value; else Y = value; } }
        public double DistanceTo(Point2D p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public static double Distance(Point2D a, Point2D b) => a.DistanceTo(b);
        public static Point2D operator +(Point2D a, Point2D b) => new Point2D(a.X + b.X, a.Y + b.Y);
        public static Point2D operator -(Point2D a, Point2D b) => new Point2D(a.X - b.X, a.Y - b.Y);
        public static Point2D operator *(Point2D a, double s) => new Point2D(a.X * s, a.Y * s);
        public static Point2D operator /(Point2D a, double s) => new Point2D(a.X / s, a.Y / s);
        public virtual object Clone() => new Point2D(X, Y);
        public override string ToString() => X + ", " + Y;
        public static implicit operator Point3D(Point2D p) => new Point3D(p.X, p.Y, 0);
    }

    public class Point3D : ICloneable, IEquatable<Point3D>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Point3D() { }
        public Point3D(double x, double y) { X = x; Y = y; }
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3D(double[] xyz) { X = xyz[0]; Y = xyz[1]; if (xyz.Length > 2) Z = xyz[2]; }
        public static Point3D Origin => new Point3D(0, 0, 0);
        public double this[int i]
        {
            get => i == 0 ? X : i == 1 ? Y : Z;
            set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; }
        }
        public double DistanceTo(Point3D p) => Math.Sqrt(DistanceSquared(this, p));
        public double DistanceTo(Plane p) => Math.Abs(p.DistanceTo(this));
        public double DistanceTo(Segment3D s) => DistanceTo(s.PointAt(s.Project(this)));
        public static implicit operator Point2D(Point3D p) => new Point2D(p.X, p.Y);
        public static double Distance(Point3D a, Point3D b) => a.DistanceTo(b);
        public static double DistanceSquared(Point3D a, Point3D b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return dx * dx + dy * dy + dz * dz;
        }
        public static Point3D MidPoint(Point3D a, Point3D b) => new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        public Vector3D AsVector => new Vector3D(X, Y, Z);
        public double[] ToArray() => new[] { X, Y, Z };
        public virtual void TransformBy(Transformation t)
        {
            Point3D p = t * this;
            X = p.X; Y = p.Y; Z = p.Z;
        }
        public void Negate() { X = -X; Y = -Y; Z = -Z; }
        public virtual object Clone() => new Point3D(X, Y, Z);
        public bool Equals(Point3D p) => !ReferenceEquals(p, null) && X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object obj) => Equals(obj as Point3D);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => X + ", " + Y + ", " + Z;

        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3D operator +(Point3D a, Vector3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3D operator -(Point3D a, Vector3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator -(Point3D a) => new Point3D(-a.X, -a.Y, -a.Z);
        public static Point3D operator *(Point3D a, double s) => new Point3D(a.X * s, a.Y * s, a.Z * s);
        public static Point3D operator *(double s, Point3D a) => new Point3D(a.X * s, a.Y * s, a.Z * s);
        public static Point3D operator /(Point3D a, double s) => new Point3D(a.X / s, a.Y / s, a.Z / s);
        public static bool operator ==(Point3D a, Point3D b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(Point3D a, Point3D b) => !(a == b);
    }

    public class Point4D : Point3D
    {
        public double W { get; set; }
        public Point4D() { }
        public Point4D(double x, double y, double z, double w) : base(x, y, z) { W = w; }
        public override object Clone() => new Point4D(X, Y, Z, W);
    }

    public class Vector3D : Point3D
    {
        public Vector3D() { }
        public Vector3D(double x, double y) : base(x, y, 0) { }
        public Vector3D(double x, double y, double z) : base(x, y, z) { }
        public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }
        public Vector3D(double[] xyz) : base(xyz) { }
        public Vector3D(Vector3D v) : base(v.X, v.Y, v.Z) { }
        /// <summary>The angle of the vector's projection on XY, from the X axis.</summary>
        public double AngleInXY => Math.Atan2(Y, X);
        public double Angle => AngleInXY;
        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool Normalize()
        {
            double l = Length;
            if (l == 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public override void TransformBy(Transformation t)
        {
            Vector3D v = t * this;
            X = v.X; Y = v.Y; Z = v.Z;
        }
        public static Vector3D Cross(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Dot(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            double l = a.Length * b.Length;
            if (l == 0) return 0;
            return Math.Atan2(Cross(a, b).Length, Dot(a, b));
        }
        public static bool AreParallel(Vector3D a, Vector3D b) => AreParallel(a, b, 1e-9);
        public static bool AreParallel(Vector3D a, Vector3D b, double tol)
        {
            double l = a.Length * b.Length;
            return l == 0 || Cross(a, b).Length / l <= tol;
        }
        public static Vector3D Subtract(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D Add(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public override object Clone() => new Vector3D(X, Y, Z);

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static Vector3D operator *(double s, Vector3D a) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static double operator *(Vector3D a, Vector3D b) => Dot(a, b);
        public static Vector3D operator /(Vector3D a, double s) => new Vector3D(a.X / s, a.Y / s, a.Z / s);
    }

    public class Segment3D : ICloneable
    {
        public Point3D P0 { get; set; }
        public Point3D P1 { get; set; }
        public Segment3D(Point3D p0, Point3D p1) { P0 = p0; P1 = p1; }
        public Segment3D(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3D(x0, y0, z0), new Point3D(x1, y1, z1)) { }
        public Point3D PointAt(double t) => P0 + (P1 - P0) * t;
        /// <summary>Parameter of the point's projection on the segment's line (0 at P0, 1 at P1).</summary>
        public double Project(Point3D p)
        {
            Vector3D d = P1 - P0;
            double l2 = Vector3D.Dot(d, d);
            return l2 == 0 ? 0 : Vector3D.Dot(p - P0, d) / l2;
        }
        /// <summary>Crossing with a plane, within the segment unless infinite is true.</summary>
        public bool IntersectWith(Plane plane, bool infinite, out Point3D p)
        {
            if (!plane.Intersection(P0, P1 - P0, out p)) return false;
            double t = Project(p);
            return infinite || (t >= 0 && t <= 1);
        }
        public double Length => P0.DistanceTo(P1);
        public Point3D MidPoint => Point3D.MidPoint(P0, P1);
        public Vector3D Direction { get { var v = P1 - P0; v.Normalize(); return v; } }
        public object Clone() => new Segment3D((Point3D)P0.Clone(), (Point3D)P1.Clone());
    }

    public class IndexTriangle : ICloneable
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }
        public IndexTriangle() { }
        public IndexTriangle(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }
        public virtual object Clone() => new IndexTriangle(V1, V2, V3);
    }

    /// <summary>A triangle that carries a normal index per vertex.</summary>
    public interface ITriangleSupportsNormals
    {
        int N1 { get; set; }
        int N2 { get; set; }
        int N3 { get; set; }
    }

    /// <summary>A triangle with a normal index per vertex.</summary>
    public class SmoothTriangle : IndexTriangle, ITriangleSupportsNormals
    {
        public int N1 { get; set; }
        public int N2 { get; set; }
        public int N3 { get; set; }
        public SmoothTriangle() { }
        public SmoothTriangle(int v1, int v2, int v3) : base(v1, v2, v3) { N1 = v1; N2 = v2; N3 = v3; }
    }

    /// <summary>A triangle with one colour.</summary>
    public class ColorTriangle : IndexTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    /// <summary>A triangle with a texture-coordinate index per vertex.</summary>
    public class RichTriangle : IndexTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }
    }

    public class ColorSmoothTriangle : SmoothTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class RichSmoothTriangle : SmoothTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }
    }

    public class Interval
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public Interval(double min, double max) { Min = min; Max = max; }
        public double Left => Min;
        public double Low => Min;
        public double High => Max;
        public bool Includes(double t, bool closed) => closed ? t >= Min && t <= Max : t > Min && t < Max;
        public double Right => Max;
        public double Length => Max - Min;
        public double Mid => (Min + Max) / 2;
        /// <summary>The parameter at the fraction f (0..1) of the interval.</summary>
        public double ParameterAt(double f) => Min + (Max - Min) * f;
    }

    public class Polygon2D
    {
        public List<Point2D> Points { get; }
        public Polygon2D(IEnumerable<Point2D> points) { Points = new List<Point2D>(points); }
        public int VertexCount => Points.Count;
    }

    public class PolyRegion2D
    {
        public List<Polygon2D> ContourList { get; }
        public PolyRegion2D(IEnumerable<Polygon2D> contours, bool sortAndOrient) { ContourList = new List<Polygon2D>(contours); }
    }

    /// <summary>Named in a using alias (FormulaLabForm.cs); no member is called.</summary>
    public class BoundingBox
    {
    }

    public class Quaternion
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }
        public Quaternion() { W = 1; }
        public Quaternion(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
        /// <summary>Rotation of angleInDegrees around axis.</summary>
        public Quaternion(Vector3D axis, double angleInDegrees)
        {
            Vector3D a = (Vector3D)axis.Clone();
            a.Normalize();
            double h = angleInDegrees * Math.PI / 360.0;
            double s = Math.Sin(h);
            X = a.X * s; Y = a.Y * s; Z = a.Z * s; W = Math.Cos(h);
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        public Vector3D Rotate(Vector3D v)
        {
            var r = this * new Quaternion(v.X, v.Y, v.Z, 0) * new Quaternion(-X, -Y, -Z, W);
            return new Vector3D(r.X, r.Y, r.Z);
        }
    }

    /// <summary>A plane: origin and three orthonormal axes.</summary>
    public class Plane : ICloneable
    {
        public Point3D Origin { get; set; }
        public Vector3D AxisX { get; set; }
        public Vector3D AxisY { get; set; }
        public Vector3D AxisZ { get; set; }
        public Vector3D Normal => AxisZ;
        public double[] Equation => new[] { AxisZ.X, AxisZ.Y, AxisZ.Z, -Vector3D.Dot(AxisZ, Origin.AsVector) };

        public Plane() : this(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY) { }
        public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
        {
            Origin = (Point3D)origin.Clone();
            AxisX = (Vector3D)xAxis.Clone(); AxisX.Normalize();
            AxisZ = Vector3D.Cross(AxisX, yAxis); AxisZ.Normalize();
            AxisY = Vector3D.Cross(AxisZ, AxisX);
        }
        public Plane(Point3D origin, Vector3D normal)
        {
            Origin = (Point3D)origin.Clone();
            AxisZ = (Vector3D)normal.Clone(); AxisZ.Normalize();
            // X axis: the world X projected on the plane, or world Y where the normal is along X.
            Vector3D refAxis = Math.Abs(AxisZ.X) > 0.9 ? Vector3D.AxisY : Vector3D.AxisX;
            AxisX = refAxis - AxisZ * Vector3D.Dot(refAxis, AxisZ); AxisX.Normalize();
            AxisY = Vector3D.Cross(AxisZ, AxisX);
        }
        public Plane(Point3D p1, Point3D p2, Point3D p3) : this(p1, p2 - p1, p3 - p1) { }
        public Plane(Vector3D normal) : this(Point3D.Origin, normal) { }

        public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);
        public static Plane YZ => new Plane(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisZ);
        public static Plane ZX => new Plane(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX);
        public static Plane XZ => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);

        public Point3D PointAt(double u, double v) => Origin + AxisX * u + AxisY * v;
        public Point3D PointAt(Point2D p) => PointAt(p.X, p.Y);
        public Point2D Project(Point3D p)
        {
            Vector3D d = p - Origin;
            return new Point2D(Vector3D.Dot(d, AxisX), Vector3D.Dot(d, AxisY));
        }
        public double DistanceTo(Point3D p) => Vector3D.Dot(p - Origin, AxisZ);
        public void Flip()
        {
            AxisY = -AxisY;
            AxisZ = -AxisZ;
        }
        public void TransformBy(Transformation t)
        {
            Origin = t * Origin;
            AxisX = t * AxisX; AxisX.Normalize();
            AxisY = t * AxisY; AxisY.Normalize();
            AxisZ = Vector3D.Cross(AxisX, AxisY); AxisZ.Normalize();
        }
        /// <summary>Intersection with the line through p along dir; false when parallel.</summary>
        public bool Intersection(Point3D p, Vector3D dir, out Point3D result)
        {
            double den = Vector3D.Dot(dir, AxisZ);
            result = null;
            if (Math.Abs(den) < 1e-12) return false;
            double t = Vector3D.Dot(Origin - p, AxisZ) / den;
            result = p + dir * t;
            return true;
        }
        /// <summary>Intersection line of two planes; false when parallel.</summary>
        public static bool Intersection(Plane a, Plane b, out Segment3D line)
        {
            line = null;
            Vector3D dir = Vector3D.Cross(a.AxisZ, b.AxisZ);
            double d2 = Vector3D.Dot(dir, dir);
            if (d2 < 1e-24) return false;
            double h1 = Vector3D.Dot(a.AxisZ, a.Origin.AsVector), h2 = Vector3D.Dot(b.AxisZ, b.Origin.AsVector);
            Vector3D p = (Vector3D.Cross(b.AxisZ, dir) * h1 + Vector3D.Cross(dir, a.AxisZ) * h2) / d2;
            Point3D p0 = new Point3D(p.X, p.Y, p.Z);
            dir.Normalize();
            line = new Segment3D(p0, p0 + dir);
            return true;
        }
        public void Translate(Vector3D v) { Origin = Origin + v; }
        public void Rotate(double angleInRadians, Vector3D axis, Point3D center) => TransformBy(new Rotation(angleInRadians, axis, center));
        public object Clone() => new Plane((Point3D)Origin.Clone(), (Vector3D)AxisX.Clone(), (Vector3D)AxisY.Clone());
    }

    /// <summary>A 4x4 affine matrix, applied to column vectors.</summary>
    public class Transformation : ICloneable
    {
        public double[,] Matrix = new double[4, 4];

        public Transformation() { Identity(); }
        public Transformation(double[,] m) { Array.Copy(m, Matrix, 16); }
        /// <summary>From 16 values, row by row (byRow) or column by column.</summary>
        public Transformation(double[] values, bool byRow)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) Matrix[r, c] = byRow ? values[4 * r + c] : values[4 * c + r];
        }
        public Transformation(double scale) { Identity(); Matrix[0, 0] = Matrix[1, 1] = Matrix[2, 2] = scale; }
        /// <summary>Maps the world frame to the frame with origin o and axes x, y, z.</summary>
        public Transformation(Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            Identity();
            for (int i = 0; i < 3; i++)
            {
                Matrix[i, 0] = x[i]; Matrix[i, 1] = y[i]; Matrix[i, 2] = z[i]; Matrix[i, 3] = o[i];
            }
        }

        public double this[int r, int c] { get => Matrix[r, c]; set => Matrix[r, c] = value; }

        public void Identity()
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    Matrix[r, c] = r == c ? 1 : 0;
        }
        public bool IsIdentity()
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (Matrix[r, c] != (r == c ? 1 : 0)) return false;
            return true;
        }

        /// <summary>Rotation of angleInRadians around axis through center.</summary>
        public void Rotation(double angleInRadians, Vector3D axis, Point3D center)
        {
            Vector3D a = (Vector3D)axis.Clone(); a.Normalize();
            double c = Math.Cos(angleInRadians), s = Math.Sin(angleInRadians), t = 1 - c;
            double x = a.X, y = a.Y, z = a.Z;
            double[,] r =
            {
                { t*x*x + c,   t*x*y - s*z, t*x*z + s*y },
                { t*x*y + s*z, t*y*y + c,   t*y*z - s*x },
                { t*x*z - s*y, t*y*z + s*x, t*z*z + c   }
            };
            Identity();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) Matrix[i, j] = r[i, j];
                Matrix[i, 3] = center[i] - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
            }
        }
        public void Rotation(double angleInRadians, Vector3D axis) => Rotation(angleInRadians, axis, Point3D.Origin);
        /// <summary>Rotation around the axis through two points.</summary>
        public void Rotation(double angleInRadians, Point3D axisStart, Point3D axisEnd) => Rotation(angleInRadians, axisEnd - axisStart, axisStart);
        /// <summary>The rotation about center that turns direction from into direction to.</summary>
        public void Rotation(Vector3D from, Vector3D to, Point3D center)
        {
            Vector3D axis = Vector3D.Cross(from, to);
            double angle = Vector3D.AngleBetween(from, to);
            if (axis.Length < 1e-12)
            {
                if (angle < 1e-9) { Identity(); return; }
                axis = Vector3D.Cross(from, Math.Abs(from.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY);
            }
            Rotation(angle, axis, center);
        }
        /// <summary>Reflection in a plane.</summary>
        public void Mirror(Plane plane)
        {
            Vector3D n = plane.AxisZ;
            double d = Vector3D.Dot(n, plane.Origin.AsVector);
            Identity();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) Matrix[i, j] = (i == j ? 1 : 0) - 2 * n[i] * n[j];
                Matrix[i, 3] = 2 * d * n[i];
            }
        }
        /// <summary>The 16 entries row by row.</summary>
        public double[] MatrixAsVectorByRow
        {
            get
            {
                var v = new double[16];
                for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) v[4 * r + c] = Matrix[r, c];
                return v;
            }
        }

        public void Translation(double dx, double dy, double dz) { Identity(); Matrix[0, 3] = dx; Matrix[1, 3] = dy; Matrix[2, 3] = dz; }
        public void Translation(Vector3D v) => Translation(v.X, v.Y, v.Z);
        public void Scaling(double s) => Scaling(s, s, s);
        public void Scaling(double sx, double sy, double sz) { Identity(); Matrix[0, 0] = sx; Matrix[1, 1] = sy; Matrix[2, 2] = sz; }

        /// <summary>Changes from the frame of plane from to the frame of plane to.</summary>
        public void ChangeCoordinates(Plane from, Plane to)
        {
            var a = new Transformation(from.Origin, from.AxisX, from.AxisY, from.AxisZ);
            a.Invert();
            var b = new Transformation(to.Origin, to.AxisX, to.AxisY, to.AxisZ);
            Matrix = (b * a).Matrix;
        }

        public void Invert()
        {
            // Gauss-Jordan on the 4x4 matrix.
            double[,] a = (double[,])Matrix.Clone();
            double[,] inv = new double[4, 4];
            for (int i = 0; i < 4; i++) inv[i, i] = 1;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (a[p, c] == 0) throw new InvalidOperationException("Transformation is not invertible.");
                for (int k = 0; k < 4; k++)
                {
                    double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                    t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                }
                double d = a[c, c];
                for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
                }
            }
            Matrix = inv;
        }

        public Point3D Transform(Point3D p) => this * p;
        public Vector3D Transform(Vector3D v) => this * v;

        public static Transformation operator *(Transformation a, Transformation b)
        {
            var m = new double[4, 4];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a.Matrix[r, k] * b.Matrix[k, c];
                    m[r, c] = s;
                }
            return new Transformation(m);
        }
        public static Point3D operator *(Transformation t, Point3D p)
        {
            var m = t.Matrix;
            return new Point3D(
                m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
                m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
                m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
        }
        public static Vector3D operator *(Transformation t, Vector3D v)
        {
            var m = t.Matrix;
            return new Vector3D(
                m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
        }
        public virtual object Clone() => new Transformation(Matrix);
    }

    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz) { Translation(dx, dy, dz); }
        public Translation(double dx, double dy) { Translation(dx, dy, 0); }
        public Translation(Vector3D v) { Translation(v.X, v.Y, v.Z); }
    }

    public class Rotation : Transformation
    {
        public Rotation(double angleInRadians, Vector3D axis) { Rotation(angleInRadians, axis, Point3D.Origin); }
        public Rotation(double angleInRadians, Vector3D axis, Point3D center) { Rotation(angleInRadians, axis, center); }
    }

    public class Scaling : Transformation
    {
        public Scaling(double s) { Scaling(s, s, s); }
        public Scaling(double sx, double sy, double sz) { Scaling(sx, sy, sz); }
        public Scaling(Point3D center, double s)
        {
            Scaling(s, s, s);
            Matrix[0, 3] = center.X * (1 - s); Matrix[1, 3] = center.Y * (1 - s); Matrix[2, 3] = center.Z * (1 - s);
        }
    }

    /// <summary>Maps one plane's frame onto another's.</summary>
    public class Align3D : Transformation
    {
        public Align3D(Plane from, Plane to) { ChangeCoordinates(from, to); }
    }

    public static class Utility
    {
        public static double DegToRad(double deg) => deg * Math.PI / 180.0;
    }
}
