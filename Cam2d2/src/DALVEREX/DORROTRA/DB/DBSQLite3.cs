/*
 * Chooses and builds the database backend for two stores, the organizer and the sheets. Each
 * factory returns a subclass behind one abstract API for tables, rows, fields and raw SQL. The
 * choice rests on flags in CoreAPI.SystemVariables: when the store's MySQL flag is set, a
 * MySQL-backed object gets a connection string built from the same settings, and otherwise a
 * SQLite-backed object opens the given file. The connection strings are rebuilt from the current
 * settings on every read, so a settings change affects only objects created afterwards.
 */
using DALVEREX.DORROTRA.DB.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using MySqlConnector;

namespace DALVEREX.DORROTRA.DB
{
	[Serializable]
	public abstract class DBSQLite3
	{
		/// <summary>
		/// Builds a MySqlConnector-style "Key=value;" string from the organizer settings. A null
		/// setting is concatenated as empty text, leaving that key blank.
		/// </summary>
		public static string ConStrOrganizer
		{
			get
			{
				return string.Concat(new string[]
				{
					"Server=",
					CoreAPI.SystemVariables.OrganizerServer,
					";",
					"Database=",
					CoreAPI.SystemVariables.OrganizerDB,
					";",
					"Uid=",
					CoreAPI.SystemVariables.OrganizerUser,
					";",
					"Port=",
					CoreAPI.SystemVariables.OrganizerPort,
					";",
					"Pwd=",
					CoreAPI.SystemVariables.OrganizerPassword,
					";"
				});
			}
		}

		public static string ConStrSheets
		{
			get
			{
				return string.Concat(new string[]
				{
					"Server=",
					CoreAPI.SystemVariables.SheetsServer,
					";",
					"Database=",
					CoreAPI.SystemVariables.SheetsDB,
					";",
					"Uid=",
					CoreAPI.SystemVariables.SheetsUser,
					";",
					"Port=",
					CoreAPI.SystemVariables.SheetsPort,
					";",
					"Pwd=",
					CoreAPI.SystemVariables.SheetsPassword,
					";"
				});
			}
		}

		/// <summary>
		/// Always returns the SQLite-backed implementation, whatever the MySQL flags say.
		/// </summary>
		public static DBSQLite3 CreateFromFile(string databasefile)
		{
			return new DBSQLite3sqlite(databasefile);
		}

		/// <summary>
		/// When OrganizerUseMySQL is set, databasefile is ignored and the organizer server settings
		/// are used.
		/// </summary>
		public static DBSQLite3 Create(string databasefile)
		{
			if (CoreAPI.SystemVariables.OrganizerUseMySQL)
			{
				return new DBSQLite3MYSQL(DBSQLite3.ConStrOrganizer);
			}
			return new DBSQLite3sqlite(databasefile);
		}

		/// <summary>
		/// Same choice as Create, but driven by the sheets flag and connection settings.
		/// </summary>
		public static DBSQLite3 CreateSheet(string databasefile)
		{
			if (CoreAPI.SystemVariables.SheetsUseMySQL)
			{
				return new DBSQLite3MYSQL(DBSQLite3.ConStrSheets);
			}
			return new DBSQLite3sqlite(databasefile);
		}

		public abstract bool TableExists(string table);

		public abstract void CreateTable(string table, params string[] columns);

		public abstract void Update(string table, string where, params object[] fieldvalues);

		public abstract void Update(string table, string where, Row row);

		public abstract List<Row> Select(string query);

		public abstract void Delete(string table, int rowid);

		public abstract List<string> DescribeTable(string table);

		public abstract int Insert(string table, Row row);

		public abstract Result SQL(string query);

		public abstract string ToString(object val);

		public abstract List<string> FieldNames(List<string> fields);

		public abstract void DropField(string table, string todrop);

		public abstract void AddField(string table, string field);

		public abstract void AddFields(string table, List<string> fields);

		public abstract void AddIndex(string table, List<string> columns);

		public abstract bool FieldExists(string table, string field);

		public abstract bool IsKeyword(string name);
	}
}
