namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Names of undo steps; like Lex, texts without a key here are empty.
    /// </summary>
    internal static class CaptionLib
    {
        public static string UndoMove { get { return ""; } }
    }
}
