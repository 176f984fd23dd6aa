namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The layer command's id; like Lex, a text without a key here is empty.
    /// </summary>
    internal static class nze
    {
        public static string m { get { return ""; } }
    }
}
