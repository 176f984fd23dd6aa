/*
 * Runs SQL text against an open SQLite handle through the native bindings and returns every row as
 * strings. Run checks the connection and prepares the statement. It then reads the column names
 * and all rows before finalizing the statement. Finalize also reports an error raised while
 * stepping, and that error is thrown as an exception.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.DB.Internal
{
	public class Sql
	{
		public Sql(Connection connection)
		{
			if (connection == null)
				throw new Exception("Connection cannot be null.");
			this.connection = connection;
		}

		#region PublicMethods
		/// <summary>
		/// Run an SQL-statement
		/// </summary>
		/// <param name="sql">SQL-statement</param>
		/// <exception cref="System.Exception">Exception thrown if connection isn't open or the method fails in some other way.</exception>
		public Result Run(string sql)
		{
			EnsureConnected();
			return RunSQL(sql);
		}

		public int LastInsertId()
		{
			return pinvoke.sqlite3_last_insert_rowid(connection.DBHandle);
		}
		#endregion

		#region PrivateMethods
		private Result RunSQL(string sql)
		{
			// Reading happens before finalizing because the column text pointers belong to the
			// statement. PtrToStringUni turns them into managed strings first.
			IntPtr stmt = PerformSql(sql);
			Result result = GetResult(stmt);
			FinalizeStatement(stmt);
			return result;
		}

		private static Result GetResult(IntPtr stmt)
		{
			List<string> columnNames = GetColumnNames(stmt);
			List<List<string>> values = GetRows(stmt, columnNames);
			return new Result(columnNames, values);
		}

		private void EnsureConnected()
		{
			if (!connection.Connected)
				throw new Exception("Not connected.");
		}

		private static void FinalizeStatement(System.IntPtr stmt)
		{
			int rc = pinvoke.sqlite3_finalize(stmt);
			if (rc != 0)
				throw new Exception("SQL statement failed with error code " + rc + ".");
		}

		private static List<List<string>> GetRows(IntPtr stmt, List<string> columnNames)
		{
			var rows = new List<List<string>>();
			// Stepping stops on anything but a row, including an error code. Such an error
			// surfaces through sqlite3_finalize in FinalizeStatement.
			while (pinvoke.sqlite3_step(stmt) == 100) // 100 => STEP_ROW, 101 => STEP_DONE
			{
				var cols = new List<string>();
				for (int i = 0; i < columnNames.Count; i++)
				{
					string val = GetColumnValue(stmt, i);
					cols.Add(val);
				}
				rows.Add(cols);
			}
			return rows;
		}

		private static string GetColumnValue(IntPtr stmt, int i)
		{
			string val = pinvoke.sqlite3_column_text(stmt, i);
			// SQL NULL gives a null pointer, which marshals to null, so NULL and an empty string
			// both read as "".
			if (val == null)
				val = "";
			return val;
		}

		private static List<string> GetColumnNames(IntPtr stmt)
		{
			var columnNames = new List<string>();
			int colcount = pinvoke.sqlite3_column_count(stmt);
			for (int i = 0; i < colcount; i++)
			{
				columnNames.Add(pinvoke.sqlite3_column_name(stmt, i));
			}
			return columnNames;
		}

		private IntPtr PerformSql(string sql)
		{
			IntPtr stmt, unused;
			// The length is in bytes because the UTF-16 entry point is used. Only the first
			// statement in the text is compiled, and the tail pointer is discarded.
			if (pinvoke.sqlite3_prepare_v2(connection.DBHandle, sql, sql.Length * 2, out stmt, out unused) != 0)
				throw new Exception(pinvoke.sqlite3_errmsg(connection.DBHandle));
			return stmt;
		}

		private Connection connection;
		#endregion
	}
}
