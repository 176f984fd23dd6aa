namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Drawing value names: the keys of a drawing's tables (Drawing.drawingobjects) and the names
    /// of its built-in layer and line types.
    /// </summary>
    public static class DVN
    {
        public const string LINE_TYPE_LIST = "LINE_TYPE_LIST";
        public const string AUX_LINE_TYPE_LIST = "AUX_LINE_TYPE_LIST";
        public const string LAYER_LIST = "LAYER_LIST";
        public const string BLOCK_LIST = "BLOCK_LIST";
        public const string VARIABLES = "VARIABLES";
        public const string LAYER_ZERO = DrawingTables.Layer0Name;
        public const string LINE_TYPE_BYLAYER = "ByLayer";
        public const string LINE_TYPE_BYBLOCK = "ByBlock";
        public const string LINE_TYPE_CONTINUOUS = DrawingTables.ContinuousLineName;
    }
}
