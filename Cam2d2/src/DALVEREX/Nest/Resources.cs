namespace DALVEREX.Nest
{
    /// <summary>
    /// The 1D nest's texts by key; like Lex, each is empty, as the texts' names are hidden strings.
    /// </summary>
    internal static class Resources
    {
        public static string Get(params long[] key)
        {
            return "";
        }
    }
}
