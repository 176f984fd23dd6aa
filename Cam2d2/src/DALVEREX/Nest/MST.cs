namespace DALVEREX.Nest
{
    /// <summary>
    /// The single nest dialog's settings: the configuration it is kept in and its key; like Lex,
    /// texts without a key here are empty.
    /// </summary>
    internal static class MST
    {
        public static string f3032 { get { return ""; } }
        public static string f3033 { get { return ""; } }
    }
}
