using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A point in space; a mutable reference type (callers test it against null and transform it
    /// in place).
    /// </summary>
    public class Point3d : IPosition3d
    {
        public double x, y, z;

        /// <summary>Free slot for caller data carried along with the point.</summary>
        public object Tag;

        public Point3d() { }

        public Point3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public Point3d(Point3d p)
        {
            x = p.x; y = p.y; z = p.z; Tag = p.Tag;
        }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }

        /// <summary>A new point at the origin each time.</summary>
        public static Point3d Origo { get { return new Point3d(0, 0, 0); } }

        public double Distance(Point3d p)
        {
            return Math.Sqrt(SquaredDistance(p));
        }

        public double SquaredDistance(Point3d p)
        {
            double dx = p.x - x, dy = p.y - y, dz = p.z - z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>The point at t along the way to p (t=0 this point, t=1 p).</summary>
        public Point3d Interpolate(Point3d p, double t)
        {
            return new Point3d(x + (p.x - x) * t, y + (p.y - y) * t, z + (p.z - z) * t);
        }

        /// <summary>Moves the point by the matrix (row-vector convention, translation in row 3).</summary>
        public void Transform(Matrix3d m)
        {
            double nx = x * m[0, 0] + y * m[1, 0] + z * m[2, 0] + m[3, 0];
            double ny = x * m[0, 1] + y * m[1, 1] + z * m[2, 1] + m[3, 1];
            double nz = x * m[0, 2] + y * m[1, 2] + z * m[2, 2] + m[3, 2];
            x = nx; y = ny; z = nz;
        }

        public Vector3d ToVector()
        {
            return new Vector3d(x, y, z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Point3d operator +(Point3d a, Vector3d v)
        {
            return new Point3d(a.x + v.x, a.y + v.y, a.z + v.z);
        }

        public static Point3d operator -(Point3d a, Vector3d v)
        {
            return new Point3d(a.x - v.x, a.y - v.y, a.z - v.z);
        }

        /// <summary>Sum of coordinates, for weighted sums of points.</summary>
        public static Point3d operator +(Point3d a, Point3d b)
        {
            return new Point3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Point3d operator *(Point3d a, double f)
        {
            return new Point3d(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString()
        {
            return x + "," + y + "," + z;
        }
    }
}
