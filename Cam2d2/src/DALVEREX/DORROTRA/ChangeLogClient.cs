/*
 * Reads and writes the change log in a MySQL database through MySqlConnector. Each public call
 * opens its own connection with Open, uses it for one command or reader and disposes it, so no
 * connection is shared between calls. The reads return lists in the order given by their SQL ORDER
 * BY and let exceptions reach the caller. WriteDatabase instead turns any failure into -1.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The change log's store: the changelog and changelog_version tables of the database the
    /// organizer settings name (server, port, database), opened with the given user and password.
    /// </summary>
    public class ChangeLogClient
    {
        MySqlConnection Open(string user, string password)
        {
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
            b.Server = CoreAPI.SystemVariables.OrganizerServer;
            uint port;
            // A port that doesn't parse as uint is ignored, and the connector's default port is
            // used.
            if (uint.TryParse(CoreAPI.SystemVariables.OrganizerPort, out port))
                b.Port = port;
            b.Database = CoreAPI.SystemVariables.OrganizerDB;
            b.UserID = user;
            b.Password = password;
            MySqlConnection con = new MySqlConnection(b.ConnectionString);
            // Opening happens right away, so bad settings or credentials throw here. The caller
            // owns the returned connection and must dispose it.
            con.Open();
            return con;
        }

        /// <summary>
        /// Runs the statement; the rows it changed, or -1 when it fails.
        /// </summary>
        public int WriteDatabase(string user, string password, MySqlCommand command)
        {
            try
            {
                using (MySqlConnection con = Open(user, password))
                {
                    command.Connection = con;
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public List<LogVersion> ReadVersions(string user, string password)
        {
            List<LogVersion> res = new List<LogVersion>();
            using (MySqlConnection con = Open(user, password))
            using (MySqlCommand cmd = new MySqlCommand("SELECT id, version FROM changelog_version ORDER BY id", con))
            using (MySqlDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                    res.Add(new LogVersion(rd.GetInt32(0), rd.GetString(1)));
            return res;
        }

        public List<LogRow> ReadRows(string user, string password)
        {
            List<LogRow> res = new List<LogRow>();
            using (MySqlConnection con = Open(user, password))
            using (MySqlCommand cmd = new MySqlCommand("SELECT id, version, type, important, isprivate, info, tags FROM changelog ORDER BY version DESC, id", con))
            using (MySqlDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    LogRow r = new LogRow();
                    r.id = rd.GetInt32(0);
                    r.version = rd.GetInt32(1);
                    // The cast keeps a number outside LogType's named values as it is; it does not
                    // reject it.
                    r.type = (LogType)rd.GetInt32(2);
                    r.important = rd.GetInt32(3);
                    r.isprivate = rd.GetInt32(4);
                    // Only info and tags may be NULL. A NULL in any other column makes GetInt32
                    // throw, and the whole read fails.
                    r.info = rd.IsDBNull(5) ? string.Empty : rd.GetString(5);
                    r.tags = rd.IsDBNull(6) ? string.Empty : rd.GetString(6);
                    res.Add(r);
                }
            return res;
        }
    }
}
