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
