namespace DALVEREX.DORROTRA.Organizer
{
    /// <summary>
    /// The databases whose server settings MySQLSettingsForm edits.
    /// </summary>
    internal static class DefineConstants
    {
        public static class DB
        {
            public static class DORROTRACore
            {
                public const string Organizer = "Organizer";
                public const string Sheets = "Sheets";
            }
        }
    }
}
