/*
 * Holds a query result as column names plus rows of strings, and converts it into Row objects
 * keyed by column name.
 */
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.DB.Internal
{
	public class Result
	{
		public List<string> Columns = new List<string>();
		public List<List<string>> Values = new List<List<string>>();

		public Result(List<string> columns, List<List<string>> values)
		{
			Columns = columns;
			Values = values;
		}

		public List<Row> ToRows()
		{
			var list = new List<Row>();
			foreach (var row in Values)
			{
				var dbrow = new Row();
				// Each row is indexed by column position, so it needs at least Columns.Count
				// entries.
				for (int i = 0; i < Columns.Count; i++)
				{
					dbrow[Columns[i]] = row[i];
				}
				list.Add(dbrow);
			}
			return list;
		}
	}
}
