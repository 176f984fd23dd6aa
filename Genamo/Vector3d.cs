using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A direction in space; a mutable reference type (Normalize, RotateZ, Transform change it in
    /// place, the Get... members return new vectors).
    /// </summary>
    public class Vector3d
    {
        public double x, y, z;

        public Vector3d() { }

        public Vector3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public Vector3d(Vector3d v)
        {
            x = v.x; y = v.y; z = v.z;
        }

        /// <summary>The vector from a to b.</summary>
        public Vector3d(Point3d a, Point3d b)
        {
            x = b.x - a.x; y = b.y - a.y; z = b.z - a.z;
        }

        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }
        public static Vector3d NegZAxis { get { return new Vector3d(0, 0, -1); } }

        /// <summary>Setting the length scales the vector, keeping its direction.</summary>
        public double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
            set
            {
                double l = Length;
                if (l == 0)
                    return;
                double f = value / l;
                x *= f; y *= f; z *= f;
            }
        }

        public double SquaredLength { get { return x * x + y * y + z * z; } }

        /// <summary>Makes the vector unit length; false (and unchanged) for a zero vector.</summary>
        public bool Normalize()
        {
            double l = Length;
            if (l == 0)
                return false;
            x /= l; y /= l; z /= l;
            return true;
        }

        public Vector3d Normalized { get { return GetNormalized(); } }

        public Vector3d GetNormalized()
        {
            Vector3d v = new Vector3d(this);
            v.Normalize();
            return v;
        }

        public bool TryGetNormalized(out Vector3d result)
        {
            result = new Vector3d(this);
            return result.Normalize();
        }

        public double Dot(Vector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        public Vector3d Cross(Vector3d v)
        {
            return new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        /// <summary>Unsigned angle to v, 0..PI.</summary>
        public double Angle(Vector3d v)
        {
            double l = Length * v.Length;
            if (l == 0)
                return 0;
            double c = Dot(v) / l;
            if (c > 1) c = 1;
            if (c < -1) c = -1;
            return Math.Acos(c);
        }

        /// <summary>
        /// Signed angle that turns this vector onto v about axis (right-hand rule), -PI..PI; the
        /// sign comes from which side of the axis the cross product points.
        /// </summary>
        public double DiffrentialAngle(Vector3d v, Vector3d axis)
        {
            double a = Angle(v);
            if (Cross(v).Dot(axis) < 0)
                a = -a;
            return a;
        }

        /// <summary>The vector halfway between the two directions (sum of both unit vectors).</summary>
        public Vector3d Bisector(Vector3d v)
        {
            return GetNormalized() + v.GetNormalized();
        }

        public Vector3d Interpolate(Vector3d v, double t)
        {
            return new Vector3d(x + (v.x - x) * t, y + (v.y - y) * t, z + (v.z - z) * t);
        }

        /// <summary>Halfway to v.</summary>
        public Vector3d Interpolate(Vector3d v)
        {
            return Interpolate(v, 0.5);
        }

        public bool Equals(Vector3d v, double tol)
        {
            return Math.Abs(x - v.x) <= tol && Math.Abs(y - v.y) <= tol && Math.Abs(z - v.z) <= tol;
        }

        /// <summary>Parallel and pointing the same way, within tol (on unit vectors).</summary>
        public bool DirectionalWith(Vector3d v, double tol)
        {
            return GetNormalized().Equals(v.GetNormalized(), tol);
        }

        /// <summary>Parallel either way.</summary>
        public bool ParallelWith(Vector3d v)
        {
            return Cross(v).Length <= 1e-9 * Length * v.Length;
        }

        /// <summary>
        /// Length along this direction from the origin to the plane at distance d from the XY
        /// plane.
        /// </summary>
        public double DistanceToXYPlane(double d)
        {
            return Math.Abs(d * Length / z);
        }

        /// <summary>Rotated copy about axis through the origin; normalize makes it unit length.</summary>
        public Vector3d GetRotated(double angle, Vector3d axis, bool normalize)
        {
            Vector3d v = new Vector3d(this);
            v.Transform(Matrix3d.Rotate(Point3d.Origo, axis, angle));
            if (normalize)
                v.Normalize();
            return v;
        }

        public void RotateZ(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        public void RotateY(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double nz = z * c - x * s;
            x = z * s + x * c;
            z = nz;
        }

        /// <summary>Turns the vector by the matrix, ignoring its translation.</summary>
        public void Transform(Matrix3d m)
        {
            double nx = x * m[0, 0] + y * m[1, 0] + z * m[2, 0];
            double ny = x * m[0, 1] + y * m[1, 1] + z * m[2, 1];
            double nz = x * m[0, 2] + y * m[1, 2] + z * m[2, 2];
            x = nx; y = ny; z = nz;
        }

        public Point3d ToPoint()
        {
            return new Point3d(x, y, z);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3d operator -(Vector3d a)
        {
            return new Vector3d(-a.x, -a.y, -a.z);
        }

        public static Vector3d operator *(Vector3d a, double f)
        {
            return new Vector3d(a.x * f, a.y * f, a.z * f);
        }

        public static Vector3d operator *(double f, Vector3d a)
        {
            return new Vector3d(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString()
        {
            return x + "," + y + "," + z;
        }
    }
}
