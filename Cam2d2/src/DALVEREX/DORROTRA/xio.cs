namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The .dig format as offered by its file reader and writer.
    /// </summary>
    internal static class xio
    {
        public const string BST_FORMAT_NAME = "DIG drawing (*.dig)";
        public const string BST_FORMAT_EXTENSION = "*.dig";
    }
}
