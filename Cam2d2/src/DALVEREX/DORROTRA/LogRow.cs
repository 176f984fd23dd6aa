namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// One change-log entry: the version it belongs to, its kind, flags, text and tags. An id
    /// below 0 marks an entry not yet stored.
    /// </summary>
    public class LogRow
    {
        public int id = -1;

        public int version;

        public LogType type;

        public int important;

        public int isprivate;

        public string info = string.Empty;

        public string tags = string.Empty;

        /// <summary>
        /// The statement that stores the entry (insert when it has no id yet), values as parameters.
        /// </summary>
        public MySqlConnector.MySqlCommand SQLUpdate()
        {
            MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(id < 0
                ? "INSERT INTO changelog (version, type, important, isprivate, info, tags) VALUES (@version, @type, @important, @isprivate, @info, @tags)"
                : "UPDATE changelog SET version = @version, type = @type, important = @important, isprivate = @isprivate, info = @info, tags = @tags WHERE id = @id");
            command.Parameters.AddWithValue("@id", id);
            command.Parameters.AddWithValue("@version", version);
            command.Parameters.AddWithValue("@type", (int)type);
            command.Parameters.AddWithValue("@important", important);
            command.Parameters.AddWithValue("@isprivate", isprivate);
            command.Parameters.AddWithValue("@info", info);
            command.Parameters.AddWithValue("@tags", tags);
            return command;
        }
    }
}
