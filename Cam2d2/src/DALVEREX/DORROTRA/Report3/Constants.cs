namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The report designer's names: the main table of the report's data set and the key columns
    /// that link the other tables to it (those that RunReport3 makes), and the font of the table
    /// format previews.
    /// </summary>
    internal static class Constants
    {
        public const string RepMainTable = DataStruct2.TableReport;
        public const string RepPk = DataStruct2.IdField;
        public const string RepFk = DataStruct2.IdReportDB;
        public const string StandardFont = "Arial";
    }
}
