/*
 * Collects the names used to read and write the .dig file as compile-time constants, grouped by
 * part of the file: the root and its sections, the system variables, the preview image with its
 * time stamp, and the material.
 */
namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Element and attribute names of the .dig drawing file (XML, optionally gzip-compressed).
    /// </summary>
    internal static class dig
    {
        public const string ROOT = "DIG";
        public const string FID = "FID";
        public const string ROOTBLOCK = "RootBlockFID";
        public const string LINETYPES = "Linetypes";
        public const string LAYERS = "Layers";
        public const string BLOCKS = "Blocks";
        public const string ENTITIES = "Entities";
        public const string FIDOBJECTS = "FidObjects";
        public const string VARIABLES = "DrawingVariables";
        public const string VIEW = "View";
        public const string INSBASE = "InsertionBase";

        /// <summary>
        /// The system variables group, with Metric as its one key listed here.
        /// </summary>
        public const string SYSTEMVARIABLES = "SystemVariables";
        public const string METRIC = "Metric";

        /// <summary>
        /// The names from here to Time belong to the preview group, whose element is named Preview
        /// though the constant is called IMAGE.
        /// </summary>
        public const string IMAGE = "Preview";
        public const string IMAGE_DATA = "Data";
        public const string IMAGE_YEAR = "Year";
        public const string IMAGE_MONTH = "Month";
        public const string IMAGE_DAY = "Day";
        public const string IMAGE_WEEKDAY = "Weekday";
        public const string IMAGE_TIME = "Time";

        public const string MATERIAL = "Material";
        public const string MATERIAL_NAME = "Name";
        public const string MATERIAL_STATUS = "Status";
        public const string MATERIAL_THICK = "Thickness";
        public const string MATERIAL_QUALITY = "Quality";

        /// <summary>
        /// The separator between lines of an info string: a single newline character.
        /// </summary>
        public const string INFOSTRING_SEPRATOTR = "\n";
    }
}
