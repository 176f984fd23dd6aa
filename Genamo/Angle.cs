/*
 * Holds radian-based angle constants and converts radians to degrees; ToDegrees multiplies by
 * RAD2DEG, so passing Pi returns 180.
 */
using System;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Angle constants and conversions (radians, counter-clockwise).
    /// </summary>
    public static class Angle
    {
        public const double Pi = Math.PI;
        public const double TwoPi = Math.PI * 2;
        public const double DEG2RAD = Math.PI / 180;
        public const double RAD2DEG = 180 / Math.PI;

        public static double ToDegrees(double radians)
        {
            return radians * RAD2DEG;
        }
    }
}
