namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Command prompt texts (a hidden-string holder like Lex: each accessor returns an empty
    /// string). Code of this namespace that means the framework's Activator names System.Activator.
    /// </summary>
    public static class Activator
    {
        public static string EditLineText { get { return string.Empty; } }
    }
}
