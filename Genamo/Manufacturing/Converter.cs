using System;
using System.Globalization;

namespace DALVEREX.Genamo.Manufacturing
{
	/// <summary>
	/// Values written as text that reads back to the same value (for the database queries):
	/// numbers in the invariant culture, doubles round-trip exact.
	/// </summary>
	public static class Converter
	{
		public static string ToExactString(object value)
		{
			if (value == null)
				return null;
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? "1" : "0";
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
			IFormattable f = value as IFormattable;
			if (f != null)
				return f.ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}
	}
}
