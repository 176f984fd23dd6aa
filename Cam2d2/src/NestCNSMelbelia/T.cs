namespace NestCNSMelbelia
{
    /// <summary>
    /// The module's texts by key; like Lex, each is empty, as the texts' names are hidden strings.
    /// </summary>
    internal static class T
    {
        public static string H304(string key)
        {
            return "";
        }
    }
}
