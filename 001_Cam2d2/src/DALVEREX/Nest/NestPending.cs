using DALVEREX.DORROTRA.Report3;

namespace DALVEREX.Nest
{
    /// <summary>
    /// The nest texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class RG
    {
        public static string G(string key)
        {
            return "";
        }
    }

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

namespace DALVEREX.Nest
{
    /// <summary>
    /// The angles the strip nest turns its parts by.
    /// </summary>
    internal static class Constant
    {
        public const double PI = System.Math.PI;
        public const double PIby2 = System.Math.PI / 2;
        public const double TwoPI = System.Math.PI * 2;
    }

    /// <summary>
    /// How a nest result takes its colour: from its layer, its block, or the current colour
    /// (the logical colour numbers of DALVEREX.DORROTRA.LogicalColor).
    /// </summary>
    internal enum ColorMethod
    {
        byLayer = DALVEREX.DORROTRA.LogicalColor.ByLayer,
        byBlock = DALVEREX.DORROTRA.LogicalColor.ByBlock,
        byEntity = DALVEREX.DORROTRA.LogicalColor.Undefined
    }

    /// <summary>
    /// The licence features of the nest commands.
    /// </summary>
    internal enum DD_MODE
    {
        FIGURE_NEST
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The 1D nest's texts by key; like Lex, each is empty (see PLAN.md, hidden strings).
    /// </summary>
    internal static class Resources
    {
        public static string Get(params long[] key)
        {
            return "";
        }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// The single nest dialog's settings: the configuration it is kept in and its key; like Lex,
    /// texts without a key here are empty.
    /// </summary>
    internal static class MST
    {
        public static string f3032 { get { return ""; } }
        public static string f3033 { get { return ""; } }
    }
}

namespace DALVEREX.Nest
{
    /// <summary>
    /// How a part may be turned: only by its own rotations, or freely (every 10 degrees).
    /// </summary>
    internal static class RotationType
    {
        public const int Fixed = 0;
        public const int Free = 1;
    }
}
