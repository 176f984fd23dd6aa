namespace NestCNSMelbelia
{
    /// <summary>
    /// The colour-parts command: its name (a text without a key here: empty) and unique id.
    /// </summary>
    internal static class DORROTRACommandInfo
    {
        public static string CmdAutoColorParts { get { return ""; } }
        public const string CmdIdAutoColorParts = "NestCNSMelbelia.AutoColorParts";
    }
}
