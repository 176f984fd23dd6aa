namespace DALVEREX.DORROTRA
{
    // Translated labels, a string resource like Strings: its table is not in the sources, so
    // each label the callers name is empty.
    internal static class TL
    {
        public static string FileInfo2 => string.Empty;
    }
}
