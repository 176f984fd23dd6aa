namespace DALVEREX.DORROTRA
{
    /// <summary>The names of the layer and line type every drawing has.</summary>
    public static class DrawingTables
    {
        public const string Layer0Name = "0";
        public const string ContinuousLineName = "Continuous";
    }
}
