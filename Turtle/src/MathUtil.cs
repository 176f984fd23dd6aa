/*
 * Small numeric helpers: tolerance comparisons, linear mapping between ranges, degree conversion,
 * clamping and the direction angle between two points.
 */
using System;

namespace Turtle
{
    public static class MathUtil
    {
        public static bool Equals(double a, double b, double tol)
        {
            return Math.Abs(a - b) <= tol;
        }

        public static bool IsZero(double a, double tol)
        {
            return Math.Abs(a) <= tol;
        }

        /// <summary>Maps v linearly from [min1,max1] to [min2,max2].</summary>
        public static double Map(double v, double min1, double max1, double min2, double max2)
        {
            // For example, Map(5, 0, 10, 100, 200) gives 150; min1 equal to max1 divides by zero.
            return min2 + (v - min1) * (max2 - min2) / (max1 - min1);
        }

        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double Clamp(double v, double min, double max)
        {
            return v < min ? min : (v > max ? max : v);
        }

        /// <summary>Direction from (x1,y1) to (x2,y2) in radians.</summary>
        public static double Angle(double x1, double y1, double x2, double y2)
        {
            // Atan2 returns -pi to pi, with 0 pointing along +x.
            return Math.Atan2(y2 - y1, x2 - x1);
        }
    }
}
