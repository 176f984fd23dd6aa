namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Message texts of the drawing writer and of the centripetal calculator (a number format);
    /// like Lex, texts without a key are empty.
    /// </summary>
    internal static class CL
    {
        public static string DIG_WRITE_ERROR { get { return ""; } }
    }
}
