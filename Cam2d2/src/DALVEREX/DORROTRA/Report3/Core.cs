namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The report generator's fixed names: the empty "no value", unit and path separators, where
    /// report templates are kept (Shared/reports/NAME/NAME.igtxd, as Report3Form's default
    /// template), the organizer database the extra part columns come from, and the user settings'
    /// sections and keys.
    /// </summary>
    internal static class Core
    {
        public const string Ignore = "";
        public const string Sep = "/";
        public const string SepLength = " ";
        public const string DrSep = @"\";
        public const string PathReport = @"reports\";
        public const string PathDefExt = ".igtxd";
        public const string PathJobImages = @"reports\jobimages\";
        public const string ReportName = "report" + PathDefExt;
        public const string FileProject = "organizer.mdb";
        public const string Toolset = "Toolset";
        public const string DefaultPlotstyle = "DEFAULT";

        public const string RegSection = "Report3";
        public const string SetupReports = "Report3.Templates";
        public const string RegPlotName = "PlotStyle";
        public const string RegTileSection = "Report3.Tiles";
        public const string RegTileRows = "Rows";
        public const string RegTileCount = "Count";
        public const string RegTileWidth = "Width";
        public const string RegTileHeight = "Height";
        public const string RegTileX = "X";
        public const string RegTileY = "Y";
    }
}
