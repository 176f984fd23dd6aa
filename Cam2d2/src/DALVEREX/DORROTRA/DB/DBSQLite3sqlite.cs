using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.DB.Internal;
using DALVEREX.Genamo.Manufacturing;

namespace DALVEREX.DORROTRA.DB
{
    /// <summary>
    /// A local SQLite database file. Each call opens the file, runs and closes it. Records are
    /// keyed by SQLite's rowid (QueryBuilder.Delete).
    /// </summary>
    [Serializable]
    public class DBSQLite3sqlite : DBSQLite3
    {
        /// <summary>
        /// The file path is the only state, and every call reopens the file.
        /// </summary>
        private readonly string databasefile;

        /// <summary>
        /// These are the keywords FieldNames quotes, compared without regard to case. The list is
        /// shorter than the MySQL one.
        /// </summary>
        private static readonly HashSet<string> keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "add", "all", "alter", "and", "as", "asc", "between", "by", "case", "check", "column", "create", "default",
            "delete", "desc", "distinct", "drop", "else", "exists", "from", "group", "having", "in", "index", "insert",
            "into", "is", "key", "like", "limit", "not", "null", "on", "or", "order", "references", "replace", "select",
            "set", "table", "then", "to", "union", "unique", "update", "using", "values", "when", "where", "with"
        };

        public DBSQLite3sqlite(string databasefile)
        {
            this.databasefile = databasefile;
        }

        /// <summary>
        /// The connection is disposed when f returns, so f must read its results, such as the last
        /// rowid, before returning.
        /// </summary>
        private T Run<T>(Func<Sql, T> f)
        {
            using (var con = new Connection(databasefile))
                return f(new Sql(con));
        }

        /// <summary>
        /// Double quotes inside a name are doubled, so a"b becomes "a""b".
        /// </summary>
        private string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public override bool TableExists(string table)
        {
            return DescribeTable(table).Count > 0;
        }

        /// <summary>
        /// With no columns the table gets only an "id" key (the rowid); AddField(s) adds the rest.
        /// A table that exists is left as it is.
        /// </summary>
        public override void CreateTable(string table, params string[] columns)
        {
            // The existence check runs first, so an existing table is never touched, even when the
            // requested columns differ from its own.
            if (TableExists(table))
                return;
            // An id column is made only when no columns are given; columns that are given are used
            // as they are, with no id added, unlike the MySQL class. Declaring id as INTEGER
            // PRIMARY KEY makes it the same value as SQLite's rowid.
            if (columns.Length == 0)
                columns = new string[] { "id INTEGER PRIMARY KEY" };
            SQL(QueryBuilder.CreateTable(table, columns));
        }

        public override void Update(string table, string where, params object[] fieldvalues)
        {
            SQL(QueryBuilder.Update(table, where, fieldvalues));
        }

        public override void Update(string table, string where, Row row)
        {
            // The Row is turned into the same field/value list that the params overload takes.
            Update(table, where, row.ToFieldValues());
        }

        public override List<Row> Select(string query)
        {
            return SQL(query).ToRows();
        }

        public override void Delete(string table, int rowid)
        {
            // rowid is SQLite's built-in row key. It exists whether or not the table has an id
            // column.
            SQL(QueryBuilder.Delete(table, rowid));
        }

        public override List<string> DescribeTable(string table)
        {
            Result r = SQL("PRAGMA table_info(" + Quote(table) + ")");
            int name = r.Columns.IndexOf("name");
            return r.Values.Select(v => v[name]).ToList();
        }

        /// <summary>
        /// Returns the new record's rowid.
        /// </summary>
        public override int Insert(string table, Row row)
        {
            // The insert and LastInsertId run on the same Sql, because SQLite reports the last
            // rowid per connection.
            return Run(sql =>
            {
                sql.Run(QueryBuilder.Insert(table, row.ToFieldValues()));
                return sql.LastInsertId();
            });
        }

        public override Result SQL(string query)
        {
            // Each query opens and closes the file on its own.
            return Run(sql => sql.Run(query));
        }

        /// <summary>
        /// The value as QueryBuilder writes it into SQL text.
        /// </summary>
        public override string ToString(object val)
        {
            string s = Converter.ToExactString(val);
            // Only an int is left bare. Other values are quoted with single quotes doubled, so
            // it's becomes 'it''s'. Backslashes are not doubled, because SQLite string literals
            // have no backslash escapes.
            if (!(val is int))
                s = "'" + s.Replace("'", "''") + "'";
            return s;
        }

        /// <summary>
        /// The names as they can stand in SQL: keywords quoted.
        /// </summary>
        public override List<string> FieldNames(List<string> fields)
        {
            // Only keyword names are quoted. For example, ["order", "width"] gives order in double
            // quotes and width as it was.
            return fields.Select(f => IsKeyword(f) ? Quote(f) : f).ToList();
        }

        public override void DropField(string table, string todrop)
        {
            SQL("ALTER TABLE " + Quote(table) + " DROP COLUMN " + Quote(todrop));
        }

        public override void AddField(string table, string field)
        {
            // No column type is given. SQLite accepts an untyped column, and existing rows read
            // NULL in it.
            SQL("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Quote(field));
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

        public override void AddIndex(string table, List<string> columns)
        {
            string name = Quote("idx_" + table + "_" + string.Join("_", columns));
            // Because of IF NOT EXISTS, a repeated call with the same table and columns does
            // nothing. Columns are indexed whole, so table parts with columns a and b gives the
            // index "idx_parts_a_b".
            SQL("CREATE INDEX IF NOT EXISTS " + name + " ON " + Quote(table) + " (" + string.Join(", ", columns.Select(Quote)) + ")");
        }

        public override bool FieldExists(string table, string field)
        {
            // The column list is read on every call. A missing table gives false.
            return DescribeTable(table).Contains(field, StringComparer.OrdinalIgnoreCase);
        }

        public override bool IsKeyword(string name)
        {
            return keywords.Contains(name);
        }
    }
}
