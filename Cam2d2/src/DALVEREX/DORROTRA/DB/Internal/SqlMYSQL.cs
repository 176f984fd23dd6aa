/*
 * Runs SQL text over the MySqlConnection held by ConnectionMYSQL. It returns either string rows
 * wrapped in a Result or one dictionary per row keyed by column name. Both paths record the
 * command's last inserted id, which LastInsertId returns. Both also swallow any exception and
 * return whatever was read so far, which may be nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace DALVEREX.DORROTRA.DB.Internal
{
	public class SqlMYSQL
	{
		public SqlMYSQL(ConnectionMYSQL connection)
		{
			if (connection == null)
				throw new Exception("Connection cannot be null.");
			this.connection = connection;
		}

		#region PublicMethods
		private MySqlConnection con
		{
			get { return connection.DBHandle; }
		}

		public int LastInsertId()
		{
			// Returns -1 before any command has run. A failed command leaves the previous value in
			// place.
			return (int)lastid;
		}

		/// <summary>
		/// Run an SQL-statement
		/// </summary>
		/// <param name="sql">SQL-statement</param>
		/// <exception cref="System.Exception">Exception thrown if connection isn't open.</exception>
		public Result Run(string sql)
		{
			EnsureConnected();
			return RunSQL(sql);
		}
		#endregion

		#region PrivateMethods
		private Result RunSQL(string sql)
		{
			List<string> columnNames = new List<string>();
			List<List<string>> values = new List<List<string>>();
			try
			{
				using (MySqlCommand command=new MySqlCommand(sql, con))
				{
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						foreach (var column in reader.GetColumnSchema())
						{
							columnNames.Add(column.ColumnName);
						}
						while (reader.Read())
						{
							var cols = new List<string>();
							for (int i = 0;i < reader.FieldCount;i++)
							{
								var val = reader.GetValue(i);
								// DBNull.ToString() is empty, so NULL columns read as "".
								cols.Add(val.ToString());
							}
							values.Add(cols);
						}
					}
					lastid = command.LastInsertedId;
				}
			}
			catch (Exception)
			{
			}
			return new Result(columnNames, values);
		}

		/// <summary>
		/// Unlike Run, this skips the connection check and keeps values as objects, so NULL stays
		/// DBNull.Value.
		/// </summary>
		public List<Dictionary<string, object>> RunSQLOBJ(string sql)
		{
			var r= new List<Dictionary<string, object>>();
			try
			{
				using (MySqlCommand command = new MySqlCommand(sql, con))
				{
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							var cols = new Dictionary<string,object>();
							for (int i = 0; i < reader.FieldCount; i++)
							{
								var k = reader.GetName(i);
								var val = reader.GetValue(i);
								// A repeated column name overwrites the earlier value in the row's
								// dictionary.
								cols[k] = val;
							}
							r.Add(cols);
						}
					}
					lastid = command.LastInsertedId;
				}
			}
			catch (Exception) { }
			return r;
		}

		private void EnsureConnected()
		{
			if (!connection.Connected)
				throw new Exception("Not connected.");
		}

		private ConnectionMYSQL connection;
		private long                       lastid=-1;

		#endregion
	}
}
