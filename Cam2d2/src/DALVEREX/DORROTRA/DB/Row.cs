using System;
using System.Collections.Generic;
using System.Globalization;

namespace DALVEREX.DORROTRA.DB
{
    /// <summary>
    /// One database record: column name to value. Rows read back (Result.ToRows) hold every value
    /// as text; rows built for Insert/Update hold the caller's values. Column names are matched
    /// without regard to case, as the databases match them.
    /// </summary>
    [Serializable]
    public class Row : Dictionary<string, object>
    {
        public Row() : base(StringComparer.OrdinalIgnoreCase) { }

        public bool HasColumn(string column)
        {
            return ContainsKey(column);
        }

        /// <summary>
        /// A missing column or NULL reads as "".
        /// </summary>
        public string AsString(string column)
        {
            object val;
            if (!TryGetValue(column, out val) || val == null || val is DBNull)
                return "";
            return Convert.ToString(val, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A missing or empty value reads as 0.
        /// </summary>
        public int AsInt(string column)
        {
            string s = AsString(column);
            if (s.Length == 0)
                return 0;
            int i;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            return (int)AsDouble(column);
        }

        /// <summary>
        /// A missing or empty value reads as 0.
        /// </summary>
        public double AsDouble(string column)
        {
            string s = AsString(column);
            if (s.Length == 0)
                return 0;
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The row as the name/value pairs QueryBuilder takes: name0, value0, name1, value1, ...
        /// </summary>
        internal object[] ToFieldValues()
        {
            var fv = new List<object>();
            foreach (var kv in this)
            {
                fv.Add(kv.Key);
                fv.Add(kv.Value);
            }
            return fv.ToArray();
        }
    }
}
