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
