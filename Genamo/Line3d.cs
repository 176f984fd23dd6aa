using System;
using System.IO;
using System.Globalization;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A segment from Start to End. Parameters run 0 at Start to 1 at End; the ...Infinite members
    /// treat it as the whole line.
    /// </summary>
    public class Line3d : IExtents3d
    {
        public Point3d Start, End;

        public Line3d()
        {
            Start = new Point3d();
            End = new Point3d();
        }

        public Line3d(Point3d start, Point3d end)
        {
            Start = new Point3d(start);
            End = new Point3d(end);
        }

        public Line3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Start = new Point3d(x1, y1, z1);
            End = new Point3d(x2, y2, z2);
        }

        public Line3d(Line3d l)
            : this(l.Start, l.End)
        {
        }

        public Vector3d Direction { get { return End - Start; } }

        public Vector3d DirectionNormalized { get { return Direction.GetNormalized(); } }

        public double Length { get { return Start.Distance(End); } }

        public Point3d MidPoint { get { return Start.Interpolate(End, 0.5); } }

        public Extents3d Extents { get { return new Extents3d(Start, End); } }

        public Point3d Eval(double t)
        {
            return Start.Interpolate(End, t);
        }

        /// <summary>Parameter of the point's projection on the line (0 Start, 1 End, beyond outside).</summary>
        public double Param(Point3d p)
        {
            Vector3d d = Direction;
            double l2 = d.SquaredLength;
            if (l2 == 0)
                return 0;
            return (p - Start).Dot(d) / l2;
        }

        public Point3d ClosestPointInfinite(Point3d p)
        {
            return Eval(Param(p));
        }

        /// <summary>Closest point on the segment.</summary>
        public Point3d ClosestPoint(Point3d p)
        {
            return Eval(Math.Max(0, Math.Min(1, Param(p))));
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        public double DistanceInfinite(Point3d p)
        {
            return ClosestPointInfinite(p).Distance(p);
        }

        /// <summary>
        /// Parameters of the closest points of the two infinite lines (this at t1, l at t2); for
        /// parallel lines t1 is 0, t2 the projection of Start, and the answer false.
        /// </summary>
        public bool ClosestParams(Line3d l, out double t1, out double t2)
        {
            Vector3d d1 = Direction, d2 = l.Direction, r = Start - l.Start;
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d1.Dot(r), e = d2.Dot(d2), f = d2.Dot(r);
            double den = a * e - b * b;
            if (Math.Abs(den) <= 1e-12 * a * e)
            {
                t1 = 0;
                t2 = e == 0 ? 0 : f / e;
                return false;
            }
            t1 = (b * f - c * e) / den;
            t2 = (a * f - b * c) / den;
            return true;
        }

        /// <summary>Z of the line above the point (x,y), taken at the projection on the line's plan.</summary>
        public double GetZ(double x, double y)
        {
            double dx = End.x - Start.x, dy = End.y - Start.y;
            double l2 = dx * dx + dy * dy;
            if (l2 == 0)
                return Start.z;
            double t = ((x - Start.x) * dx + (y - Start.y) * dy) / l2;
            return Start.z + (End.z - Start.z) * t;
        }

        public void Reverse()
        {
            Point3d t = Start;
            Start = End;
            End = t;
        }

        public void Transform(Matrix3d m)
        {
            Start.Transform(m);
            End.Transform(m);
        }

        /// <summary>Writes the line as AutoCAD script commands in the given colour.</summary>
        public void WriteAutoCADScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            sw.WriteLine("_.LINE " + Coord(Start) + " " + Coord(End) + " ");
        }

        internal static string Coord(Point3d p)
        {
            return p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture) + "," + p.z.ToString(CultureInfo.InvariantCulture);
        }
    }
}
