namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Language choices: Auto is the code of no chosen language (Translator's initial one); the
    /// system's language is used then.
    /// </summary>
    public static class ApplicationLanguages
    {
        public const string Auto = "XX";
    }
}
