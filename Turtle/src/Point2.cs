/*
 * Represents a 2D point whose coordinates are fixed once built. Each operation returns a new
 * Point2, or a Vector2 for subtraction, and leaves the original unchanged.
 */
using System;
using System.Globalization;

namespace Turtle
{
    /// <summary>
    /// Immutable 2D point
    /// </summary>
    public class Point2
    {
        public readonly double X;
        public readonly double Y;

        public Point2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Point2 Origo = new Point2(0.0, 0.0);

        /// <summary>
        /// angle is in radians, measured from the +X axis toward +Y.
        /// </summary>
        public Point2 Polar(double angle, double distance)
        {
            return new Point2(X + Math.Cos(angle) * distance, Y + Math.Sin(angle) * distance);
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal mark, so the comma between X and Y stays
            // unambiguous.
            return X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }

        public Point2 Transform(Transform2 t)
        {
            double x1, y1;
            t.Apply(this.X, this.Y, out x1, out y1, true);
            return new Point2(x1, y1);
        }

        public static Vector2 operator -(Point2 p1, Point2 p2)
        {
            return new Vector2(p1.X - p2.X, p1.Y - p2.Y);
        }

        public double Angle(Point2 p)
        {
            // Atan2 gives a value from -π to π; adding 2π to negatives maps it to [0, 2π), so a
            // point straight below in Y gives 3π/2.
            double angle = Math.Atan2(p.Y - this.Y, p.X - this.X);
            if (angle < 0)
                angle += Math.PI * 2;
            return angle;
        }
    }
}
