/*
 * Builds SQLite statement text from a table name and a flat array that alternates column name and
 * value. Insert and Update take column names from the even positions and SQL literals from the odd
 * positions, then join them with commas. CreateTable and Delete work from their own arguments.
 * These methods only return strings and execute nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo.Manufacturing;

namespace DALVEREX.DORROTRA.DB.Internal
{
	public static class QueryBuilder
	{
		// i.e. Update("demo", "id=2", "xpos", 20.3, "description", "En ny demo")
		public static string Update(string table, string where, object[] fieldvalues)
		{
			var cols = new Func<object[], string>(fvs =>
			{
				List<string> columns = GetColumns(fieldvalues);
				List<string> strValues = GetValueStrings(fieldvalues);

				var statements = new List<string>();
				// Pairs the i-th column with the i-th value, so fieldvalues must have even length.
				// With an odd length the last column has no value and strValues[i] throws.
				for (int i = 0; i < columns.Count; i++)
				{
					statements.Add(string.Format("{0}={1}", columns[i], strValues[i]));
				}

				return CommaString(statements);
			});
			return string.Format("UPDATE {0} SET {1} WHERE {2}", table, cols(fieldvalues), where);
		}

		#region loan pattern
		private static string ObjectToString(object value)
		{
			string val = Converter.ToExactString(value);
			// Only boxed ints stay bare. Every other value, including longs and doubles, is quoted
			// with its apostrophes doubled, so it's becomes 'it''s'.
			if (!(value is int))
				val = "'" + val.Replace("'", "''") + "'";
			return val;
		}

		private static string SqlList(IEnumerable<string> list)
		{
			return "(" + CommaString(list) + ")";
		}

		private static string CommaString(IEnumerable<string> list)
		{
			return string.Join(", ", list.ToArray());
		}
		#endregion

		#region Create SQL-statements
		public static string CreateTable(string table, params string[] columns)
		{
			return "CREATE TABLE " + table + " " +
				SqlList(columns);
		}
		#endregion

		#region Methods
		public static string Insert(string table, params object[] fieldvalues)
		{
			List<string> columns = GetColumns(fieldvalues);
			List<string> values = GetValueStrings(fieldvalues);
			string sql = "INSERT INTO " +
				table + SqlList(columns) +
				" VALUES " + SqlList(values);

			return sql;
		}
		#endregion

		#region List converters
		private static List<object> EverySecond(object[] os, bool odd)
		{
			var list = new List<object>();
			int begin = odd ? 1 : 0;
			for (int i = begin; i < os.Length; i += 2)
			{
				list.Add(os[i]);
			}
			return list;
		}

		private static List<object> Evens(object[] os)
		{
			return EverySecond(os, false);
		}

		private static List<object> Odds(object[] os)
		{
			return EverySecond(os, true);
		}

		private static List<string> GetColumns(object[] fieldvalues)
		{
			// A column entry that is not a string becomes null, which string.Join writes as an
			// empty name.
			return new List<string>(
				Evens(fieldvalues).Select(col => col as string));
		}

		private static List<string> GetValueStrings(object[] fieldvalues)
		{
			return new List<string>(
				Odds(fieldvalues).Select(val => ObjectToString(val)));
		}
		#endregion

		/// <summary>
		/// we don't use table with different keys for instance TAG so rowid is equal to TAG
		/// </summary>
		/// <param name="table"></param>
		/// <param name="rowid"></param>
		/// <returns></returns>
		public static string Delete(string table, int rowid)
		{
			// Deletes by SQLite's implicit rowid, e.g. Delete("demo", 7) gives DELETE FROM demo
			// WHERE rowid=7.
			return "DELETE FROM " + table + " WHERE rowid=" + rowid.ToString();
		}
	}
}
