using System;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Fixed values the program's files share: angle factors, the masks of UniLabel, file format
    /// names, signatures and filters, and the table and field names of the reports.
    /// </summary>
    public static class Constants
    {
        public const double DegreesToRadians = Math.PI / 180.0;
        public const double DEGS2RADS = DegreesToRadians;
        public const double PI_2 = Math.PI / 2.0;
        public const double HalfPI = PI_2;
        public const double HALF_PI = PI_2;
        public const double PiOver2 = PI_2;

        public const string Empty = "";
        public const string Slash = "/";

        // UniLabel: its text is LabelMask with LabelMaskStart replaced by the unit symbol and
        // Mask by the value; F (fixed decimals) and PZeros + '#'s + Dot (trimmed) format the value.
        public const string Mask = "%v";
        public const string LabelMaskStart = "%u";
        public const string LabelMask = Mask + " " + LabelMaskStart;
        public const string F = "{{0:F{0}}}";
        public const string PZeros = "{0:0.";
        public const string Dot = "}";

        public const string DALVEREX_ICDF_SIGNATURE = "ICDF";
        public const string NAMEICDF = "ICDF-files (*.ICDF)";
        public const string ICDF_FILTER = "*.icdf";

        public const string DLLAUTOCAD = "ReadAutodesk.x64.dll";
        public const string DLLAUTOCAD32 = "ReadAutodesk.x86.dll";
        public const string ACADMODEL_FILTER = "*.dxf";

        public const string StandardFont = "Arial";

        // Reports: the main table, its key and the key column of the tables related to it.
        public const string RepMainTable = "Main";
        public const string RepPk = "Id";
        public const string RepFk = "MainId";

        // Report template fields.
        public const string TXMergeField = TXTextControl.DocumentServer.Fields.Constants.TXMergeField;
        public const string TXDateField = TXTextControl.DocumentServer.Fields.Constants.TXDateField;
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Where the plot command keeps its settings and plot styles, and the name a new style starts
    /// with (not a valid name: the user must give another).
    /// </summary>
    internal static class AppSettings
    {
        public const string SettingsFile = "PlotPDF";
        public const string PlotStyleFile = "PlotStyles.xml";
        public const string NoName = "NoName";
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The colour numbers the CAM module draws its objects in (Cam2d2.CAMColors), as the plot
    /// styles name them.
    /// </summary>
    public enum ColorIndex
    {
        Cutting = Cam2d2.CAMColors.RGBCutting,
        Marking = Cam2d2.CAMColors.RGBMarking,
        Sheet = Cam2d2.CAMColors.RGBSheet,
        Rapid = Cam2d2.CAMColors.RGBRapid,
        Lead = Cam2d2.CAMColors.RGBLead,
        Part = Cam2d2.CAMColors.RGBPart,
        Inkjet = Cam2d2.CAMColors.RGBInkjetCut,
        CutOrder = Cam2d2.CAMColors.RGBCutOrder,
        SuppressedPart = Cam2d2.CAMColors.RGBGhostParts
    }
}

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

    internal static class Mesg
    {
        public static string a3k { get { return ""; } }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The kinds of source files the translation texts are collected from.
    /// </summary>
    public enum LTFFileType
    {
        Lisp
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The layer command's id; like Lex, a text without a key here is empty.
    /// </summary>
    internal static class nze
    {
        public static string m { get { return ""; } }
    }
}

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Message texts by number; like Lex, texts without a key here are empty.
    /// </summary>
    internal static class DORROTRAResources
    {
        public static string ResString(int id)
        {
            return "";
        }
    }
}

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
