/*
 * Parses floating-point numbers with the invariant culture, so '.' is always the decimal
 * separator. A strict parse maps NaN and infinite results to 0, a second variant returns a caller
 * default on any exception, and a scanning variant reads a numeric prefix and hands back the rest
 * of the text.
 */
using System;
using System.Linq;
using System.Text;

namespace Cam2d2.Bev5xV2
{
    public static class Format
    {
        /// <summary>
        /// Only lowercase 'e' counts as an exponent marker, so scanning "1E5" stops before 'E'.
        /// </summary>
        static bool IsFloatChar(char c, bool signallowed)
        {
            if (char.IsDigit(c)) return true;
            if (c == '.') return true;
            if (c == 'e') return true;
            if (signallowed)
            {
                if (c == '-') return true;
                if (c == '+') return true;
            }
            return false;
        }
        public static double ParseReal(string src)
        {
            // Throws on null or malformed text; an input such as "NaN" parses and is then returned
            // as 0.
            var tr = double.Parse(src, System.Globalization.CultureInfo.InvariantCulture);
            if (double.IsNaN(tr) || double.IsInfinity(tr)) return 0;
            return tr;
        }
        /// <summary>
        /// Every exception is swallowed, so "abc" or a null string yields _default.
        /// </summary>
        public static double ParseReal(string src, double _default)
        {
            try
            {
                return ParseReal(src);
            }
            catch
            {
                return _default;
            }
        }
        /// <summary>
        /// Skips leading whitespace, then collects characters while they can belong to a number.
        /// For example, "  -1.5e+3mm" collects "-1.5e+3", returns -1500 and leaves "mm" in
        /// remenant.
        /// </summary>
        public static double ParseReal(string src, out string remenant)
        {
            var i = 0;
            var n = src.Length;
            while ((i < n) && (char.IsWhiteSpace(src[i]))) i++;
            var acc = new StringBuilder();
            var signallowed = true;
            while ((i < n) && (IsFloatChar(src[i], signallowed)))
            {
                var c = src[i];
                acc.Append(c);
                i++;
                // A sign is accepted only as the first character or right after 'e'.
                signallowed = false;
                if (c == 'e') signallowed = true;
            }
            double tr;
            if (double.TryParse(acc.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tr))
            {
                remenant = src.Substring(i);
                return tr;
            }
            // When the collected prefix does not parse, such as "1.2.3" or an empty prefix, the
            // result is 0 and remenant is the whole input, including its leading whitespace.
            remenant = src;
            return 0;
        }
    }
}
