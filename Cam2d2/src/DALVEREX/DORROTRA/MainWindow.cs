namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The stone (slab matching) command's hidden strings, a holder like ad.ajm: each accessor
    /// gives an empty string, as the texts are hidden.
    /// </summary>
    public static class MainWindow
    {
        public static class ui
        {
            public static string StoneLicenseKey() => string.Empty;
            public static string StoneCommandId() => string.Empty;
        }
    }
}
