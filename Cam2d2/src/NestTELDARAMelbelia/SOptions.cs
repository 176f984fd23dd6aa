namespace NestTELDARAMelbelia
{
    /// <summary>
    /// Where the sheet storage keeps its sheets: a drawing in a folder of the shared folder.
    /// </summary>
    internal static class SOptions
    {
        public const string CodeSheets = "SheetStorage";
        public const string Sheets = CodeSheets + "/Sheets.dig";
    }
}
