using System;

namespace DALVEREX.DORROTRA.DB.Internal
{
    /// <summary>
    /// An open SQLite database file, through the native library (pinvoke). A backslash in the name
    /// parts folders, as in the program's own file calls (MONO_IOMAP), not as part of a file name.
    /// </summary>
    public class Connection : IDisposable
    {
        public Connection(string databasefile)
        {
            IntPtr db;
            if (pinvoke.sqlite3_open(databasefile.Replace('\\', '/'), out db) != 0)
            {
                string msg = pinvoke.sqlite3_errmsg(db);
                pinvoke.sqlite3_close(db);
                throw new Exception(msg);
            }
            DBHandle = db;
        }

        public IntPtr DBHandle { get; private set; }

        public bool Connected
        {
            get { return DBHandle != IntPtr.Zero; }
        }

        public void Dispose()
        {
            if (Connected)
                pinvoke.sqlite3_close(DBHandle);
            DBHandle = IntPtr.Zero;
        }
    }
}
