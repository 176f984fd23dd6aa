/*
 * Turns numbers into text with a dot as the decimal separator; arrays become comma-separated
 * values such as 1,2.5,3.
 */
using System.Globalization;

namespace Turtle
{
    /// <summary>Culture-independent number formatting, as PDF and other file output needs.</summary>
    internal static class StrUtil
    {
        public static string Format(int i)
        {
            return i.ToString(CultureInfo.InvariantCulture);
        }

        public static string Format(double d)
        {
            // Gives at most four decimals, with no trailing zeros or point: 2.0 gives 2, 1.5 gives
            // 1.5 and 1.23456 gives 1.2346.
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string Format(double[] values)
        {
            return string.Join(",", System.Array.ConvertAll(values, Format));
        }
    }
}
