namespace DALVEREX.Nest
{
    /// <summary>
    /// The nest texts by key; like Lex, each is empty, as the texts' names are hidden strings.
    /// </summary>
    internal static class RG
    {
        public static string G(string key)
        {
            return "";
        }
    }
}
