namespace Languages
{
    /// <summary>
    /// The program's multilingual strings: a text is looked up in the translation table of the
    /// current language and comes back as it was when the table has no entry for it.
    /// </summary>
    public static class MultilingualResource
    {
        public static string GetMultilingualString(string text)
        {
            return DALVEREX.DORROTRA.Translator.GetString(text);
        }
    }
}

namespace Languages
{
    /// <summary>
    /// The texts of the current language (a resource holder like Lex): their texts are not in the
    /// sources, so every called accessor returns an empty string.
    /// </summary>
    public static class Language
    {
        public static class lang
        {
            public static string newtoolpath { get { return string.Empty; } }
            public static string settings { get { return string.Empty; } }
            public static string toolpath { get { return string.Empty; } }
        }
    }
}
