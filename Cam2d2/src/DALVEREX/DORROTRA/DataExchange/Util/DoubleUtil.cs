using System;
using System.Globalization;

namespace DALVEREX.DORROTRA.DataExchange.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// Numbers of the text formats, '.' the decimal point whatever the culture.
    /// </summary>
    public static class DoubleUtil
    {
        public static double ParseDouble(string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The numbers of a row split at the separators (empty items skipped).
        /// </summary>
        public static List<double> ParseLine(string line, char[] separators)
        {
            List<double> res = new List<double>();
            foreach (string item in line.Split(separators, StringSplitOptions.RemoveEmptyEntries))
                if (item.Trim().Length > 0)
                    res.Add(ParseDouble(item));
            return res;
        }
    }
}
