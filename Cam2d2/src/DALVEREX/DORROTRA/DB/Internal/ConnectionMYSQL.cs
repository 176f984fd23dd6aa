using System;
using System.Data;
using MySqlConnector;

namespace DALVEREX.DORROTRA.DB.Internal
{
    /// <summary>
    /// An open connection to a MySQL/MariaDB server, from a connection string such as
    /// DBSQLite3.ConStrOrganizer.
    /// </summary>
    public class ConnectionMYSQL : IDisposable
    {
        public ConnectionMYSQL(string connectionstring)
        {
            DBHandle = new MySqlConnection(connectionstring);
            DBHandle.Open();
        }

        public MySqlConnection DBHandle { get; private set; }

        public bool Connected
        {
            get { return DBHandle != null && DBHandle.State == ConnectionState.Open; }
        }

        public void Dispose()
        {
            if (DBHandle != null)
                DBHandle.Dispose();
            DBHandle = null;
        }
    }
}
