namespace DALVEREX.DORROTRA.SignMaker.CurvedText
{
    /// <summary>
    /// The unique ids of the curved-text command (command registry, licence check) and of its
    /// options (their shortcut keys).
    /// </summary>
    internal static class UID
    {
        public const string CurvedText = "DORROTRA.SignMaker.CurvedText";
        public const string CurvedTextCharMap = "DORROTRA.SignMaker.CurvedText.CharMap";
        public const string CurvedTextCharMapToggle = "DORROTRA.SignMaker.CurvedText.CharMapToggle";
        public const string CurvedTextSelectFont = "DORROTRA.SignMaker.CurvedText.SelectFont";
        public const string CurvedTextSelectFontToggle = "DORROTRA.SignMaker.CurvedText.SelectFontToggle";
    }
}
