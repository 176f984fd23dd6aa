namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Message texts by number; like Lex, texts without a key here are empty.
    /// </summary>
    internal static class DORROTRAResources
    {
        public static string ResString(int id)
        {
            return "";
        }
    }
}
