using DALVEREX.DORROTRA.Report3;

namespace DALVEREX.Nest
{
    /// <summary>
    /// The report data set's names the nest report fills (RunReport3.CreateDataset): the nest
    /// table and the sheets table, and their count, yield, area and tool-length columns.
    /// </summary>
    internal static class T
    {
        internal static class Id
        {
            public const string LINQ_NET_Query_Builder = DataStruct2.TableNest;
            public const string VseNestReportTemplate = DataStruct2.TableSheet;
            public const string Title_or_Caption = DataStruct2.TableParts;
            public const string TJEngineering1 = DataStruct2.YieldPercentage;
            public const string TJIconV2 = DataStruct2.PartForceYieldPercentage;
            public const string SubCaption = DataStruct2.ScrapTotArea;
            public const string Url = DataStruct2.NestArea;
            public const string text = DataStruct2.UsageScrap;
        }
    }
}
