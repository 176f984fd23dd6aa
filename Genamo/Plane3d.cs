using System;

namespace DALVEREX.Genamo
{
    /// <summary>A plane through Origo with a unit Normal; the normal's side is Right, the other Left.</summary>
    public class Plane3d
    {
        public Point3d Origo;
        public Vector3d Normal;

        /// <summary>The XY plane.</summary>
        public Plane3d()
            : this(Point3d.Origo, Vector3d.ZAxis)
        {
        }

        public Plane3d(Point3d origo, Vector3d normal)
        {
            Origo = new Point3d(origo);
            Normal = normal.GetNormalized();
        }

        public static Plane3d XY { get { return new Plane3d(Point3d.Origo, Vector3d.ZAxis); } }

        /// <summary>Signed distance, positive on the normal's side.</summary>
        public double SignedDistance(Point3d p)
        {
            return (p - Origo).Dot(Normal);
        }

        public Point3d ClosestPoint(Point3d p)
        {
            return p - Normal * SignedDistance(p);
        }

        public Side Side(Point3d p)
        {
            double d = SignedDistance(p);
            if (d > 0) return Genamo.Side.Right;
            if (d < 0) return Genamo.Side.Left;
            return Genamo.Side.On;
        }

        /// <summary>Angle between the vector and the plane, 0 when it lies in it, PI/2 along the normal.</summary>
        public double Angle(Vector3d v)
        {
            return Math.Abs(Math.PI / 2 - Normal.Angle(v));
        }

        /// <summary>
        /// Where the line through p1 and p2 meets the plane: t is the parameter (0 at p1, 1 at p2);
        /// false for a line parallel to the plane.
        /// </summary>
        public bool ParametricIntersect(Point3d p1, Point3d p2, out double t)
        {
            double den = (p2 - p1).Dot(Normal);
            if (Math.Abs(den) < 1e-12)
            {
                t = 0;
                return false;
            }
            t = -SignedDistance(p1) / den;
            return true;
        }
    }
}
