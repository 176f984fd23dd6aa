/*
 * Stores records on a MySQL or MariaDB server behind the DBSQLite3 interface. Run opens a fresh
 * connection for every operation and closes it when the delegate returns. Questions about the
 * schema (TableExists, DescribeTable, FieldExists, AddFields) go to information_schema, with the
 * table name passed as a parameter. Statements that change structure are built as text, with names
 * quoted in backticks. Data statements come from QueryBuilderMYSQL and run through SQL. Insert is
 * the one call that runs two steps on the same connection, so that it can read the generated id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.DB.Internal;
using DALVEREX.Genamo.Manufacturing;
using MySqlConnector;

namespace DALVEREX.DORROTRA.DB
{
    /// <summary>
    /// The database on a MySQL/MariaDB server (OrganizerUseMySQL / SheetsUseMySQL). Each call opens
    /// its own connection from the connection string. Tables made here carry an auto-increment
    /// "id" key, the column QueryBuilderMYSQL.Delete names.
    /// </summary>
    [Serializable]
    public class DBSQLite3MYSQL : DBSQLite3
    {
        /// <summary>
        /// Only the connection string is kept, and no connection outlives a call, so an instance
        /// holds no open resources between calls.
        /// </summary>
        private readonly string connectionstring;

        /// <summary>
        /// These are the words FieldNames wraps in backticks. The set ignores case, so "Order" and
        /// "ORDER" both match.
        /// </summary>
        private static readonly HashSet<string> keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "add", "all", "alter", "and", "as", "asc", "between", "by", "case", "change", "check", "column", "condition",
            "create", "database", "default", "delete", "desc", "describe", "distinct", "drop", "else", "exists", "from",
            "group", "having", "in", "index", "insert", "interval", "into", "is", "key", "keys", "like", "limit", "lines",
            "load", "lock", "match", "not", "null", "on", "option", "or", "order", "range", "read", "references", "rename",
            "replace", "select", "set", "show", "table", "then", "to", "union", "unique", "update", "usage", "use", "using",
            "values", "when", "where", "with", "write"
        };

        /// <summary>
        /// The string is only stored here. Nothing connects until the first call, so a bad
        /// connection string fails at that call and not here.
        /// </summary>
        public DBSQLite3MYSQL(string connectionstring)
        {
            this.connectionstring = connectionstring;
        }

        /// <summary>
        /// All database access passes through here. The connection is disposed as soon as f
        /// returns, so f must read everything it needs (scalars, readers, the last id) before
        /// returning.
        /// </summary>
        private T Run<T>(Func<ConnectionMYSQL, T> f)
        {
            using (var con = new ConnectionMYSQL(connectionstring))
                return f(con);
        }

        /// <summary>
        /// Wraps the name in backticks and doubles any backtick inside it, so a`b becomes `a``b`
        /// and cannot end the quoted name early.
        /// </summary>
        private string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// Only tables in the connection's current database (DATABASE()) are counted, so a table of
        /// the same name in another schema is not seen.
        /// </summary>
        public override bool TableExists(string table)
        {
            return Run(con =>
            {
                using (var cmd = new MySqlCommand("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @table", con.DBHandle))
                {
                    cmd.Parameters.AddWithValue("@table", table);
                    // COUNT(*) comes back boxed, and Convert.ToInt64 reads it whatever integer
                    // type the driver gives.
                    return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
                }
            });
        }

        /// <summary>
        /// With no columns the table gets only its "id" key; AddField(s) adds the rest. Creating a
        /// table that exists changes nothing.
        /// </summary>
        public override void CreateTable(string table, params string[] columns)
        {
            // The id column always comes first and is added even when columns is empty.
            // CreateTable("t") gives a table with only id, and CreateTable("t", "a LONGTEXT")
            // gives id followed by a.
            var cols = new List<string> { "id INT AUTO_INCREMENT PRIMARY KEY" };
            cols.AddRange(columns);
            SQL(QueryBuilderMYSQL.CreateTable(table, cols.ToArray()));
        }

        public override void Update(string table, string where, params object[] fieldvalues)
        {
            // The statement text comes from QueryBuilderMYSQL and runs on its own connection
            // through SQL.
            SQL(QueryBuilderMYSQL.Update(table, where, fieldvalues));
        }

        public override void Update(string table, string where, Row row)
        {
            // The Row is turned into the same field/value list that the params overload takes.
            Update(table, where, row.ToFieldValues());
        }

        public override List<Row> Select(string query)
        {
            // The query runs as written, and ToRows is applied to the Result after the connection
            // has already closed.
            return SQL(query).ToRows();
        }

        public override void Delete(string table, int rowid)
        {
            SQL(QueryBuilderMYSQL.Delete(table, rowid));
        }

        public override List<string> DescribeTable(string table)
        {
            return Run(con =>
            {
                var names = new List<string>();
                // Names come back in table order (ordinal_position). A table that does not exist
                // gives an empty list rather than an error, which TableExists-style checks built
                // on this method rely on.
                using (var cmd = new MySqlCommand("SELECT column_name FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name = @table ORDER BY ordinal_position", con.DBHandle))
                {
                    cmd.Parameters.AddWithValue("@table", table);
                    using (var reader = cmd.ExecuteReader())
                        while (reader.Read())
                            names.Add(reader.GetString(0));
                }
                return names;
            });
        }

        /// <summary>
        /// Returns the new record's id.
        /// </summary>
        public override int Insert(string table, Row row)
        {
            // The insert and LastInsertId must share one connection, because the server reports
            // the last generated id per connection. Reading it through a separate SQL call would
            // ask a fresh connection.
            return Run(con =>
            {
                var sql = new SqlMYSQL(con);
                sql.Run(QueryBuilderMYSQL.Insert(table, row.ToFieldValues()));
                return sql.LastInsertId();
            });
        }

        public override Result SQL(string query)
        {
            // Each query opens and closes its own connection, so nothing here groups several calls
            // on one connection.
            return Run(con => new SqlMYSQL(con).Run(query));
        }

        /// <summary>
        /// The value as QueryBuilderMYSQL writes it into SQL text.
        /// </summary>
        public override string ToString(object val)
        {
            string s = Converter.ToExactString(val);
            // Only an int is left bare; every other type, long and double included, is written as
            // a quoted string. Backslashes are doubled because MySQL reads a backslash in a string
            // literal as an escape by default, and single quotes are doubled. For example, it's\x
            // becomes 'it''s\\x'. A null from the converter gives ''.
            if (!(val is int))
                s = "'" + (s ?? "").Replace("\\", "\\\\").Replace("'", "''") + "'";
            return s;
        }

        /// <summary>
        /// The names as they can stand in SQL: keywords quoted.
        /// </summary>
        public override List<string> FieldNames(List<string> fields)
        {
            // Names that are not keywords pass through unchanged. For example, ["key", "width"]
            // gives [`key`, width].
            return fields.Select(f => IsKeyword(f) ? Quote(f) : f).ToList();
        }

        public override void DropField(string table, string todrop)
        {
            // Both names are always quoted here, whether or not they are keywords.
            SQL("ALTER TABLE " + Quote(table) + " DROP COLUMN " + Quote(todrop));
        }

        public override void AddField(string table, string field)
        {
            // New columns are LONGTEXT with no default, so rows already in the table hold NULL in
            // them.
            SQL("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Quote(field) + " LONGTEXT");
        }

        /// <summary>
        /// Adds the fields the table does not have yet.
        /// </summary>
        public override void AddFields(string table, List<string> fields)
        {
            // The existing columns are read once, before the loop, and compared without regard to
            // case. Asking for "Width" when "width" exists adds nothing.
            List<string> have = DescribeTable(table);
            foreach (string f in fields)
                if (!have.Contains(f, StringComparer.OrdinalIgnoreCase))
                    AddField(table, f);
        }

        /// <summary>
        /// Text columns are indexed on their first 64 characters.
        /// </summary>
        public override void AddIndex(string table, List<string> columns)
        {
            // The index name joins the table and column names with underscores. Table parts with
            // columns a and b gives `idx_parts_a_b`. Each column is indexed on a 64-character
            // prefix, since MySQL needs a prefix length to index TEXT columns such as the LONGTEXT
            // ones AddField makes. Unlike the SQLite class, the statement has no IF NOT EXISTS.
            string name = Quote("idx_" + table + "_" + string.Join("_", columns));
            SQL("CREATE INDEX " + name + " ON " + Quote(table) + " (" + string.Join(", ", columns.Select(c => Quote(c) + "(64)")) + ")");
        }

        public override bool FieldExists(string table, string field)
        {
            // The column list is read on every call and compared without regard to case. A missing
            // table gives false.
            return DescribeTable(table).Contains(field, StringComparer.OrdinalIgnoreCase);
        }

        public override bool IsKeyword(string name)
        {
            return keywords.Contains(name);
        }
    }
}
