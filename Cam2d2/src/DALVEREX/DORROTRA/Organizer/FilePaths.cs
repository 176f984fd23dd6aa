namespace DALVEREX.DORROTRA.Organizer
{
    /// <summary>
    /// Where the organizer keeps its data, under CoreAPI.PathShared: the database file (when not
    /// on a MySQL server, see DBSQLite3.Create) and the folder of the registered parts' files.
    /// </summary>
    internal static class FilePaths
    {
        public const string OrganizerDatabase = @"\organizer.mdb";
        public const string OrganizerFiles = @"\Organizer\";
    }
}
