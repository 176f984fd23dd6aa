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
