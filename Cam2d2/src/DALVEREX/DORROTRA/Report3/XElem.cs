namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The marks of a table design saved as text (TableFormat.Save/Load): Sub ends each part (the
    /// name, then each cell format), Separator parts a cell format's values; a Separator in the
    /// name is saved as SeparatorReplacement.
    /// </summary>
    internal static class XElem
    {
        public const string Sub = "\n";
        public const string Separator = ";";
        public const string SeparatorReplacement = ",";
    }
}
