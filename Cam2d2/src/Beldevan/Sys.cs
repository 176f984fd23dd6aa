namespace Beldevan
{
    /// <summary>
    /// The extended-data keys the rectangle nest writes on its parts and sheet outlines, and the
    /// values of its yes/no entries.
    /// </summary>
    internal static class Sys
    {
        public const string BtrueS = "true";
        public const string BfalseS = "false";

        public const string RectNestItem = "RectNestItem";
        public const string RectNestOrderNr = "RectNestOrderNr";
        public const string RectNestOrderId = "RectNestOrderId";
        public const string RectNestRack = "RectNestRack";
        public const string RectIsShape = "RectIsShape";
        public const string RectIsPaired = "RectIsPaired";

        public const string RectNestTD = "RectNestTD";
        public const string RectNestNAME = "RectNestNAME";
        public const string RectNestID = "RectNestID";
        public const string RectNestTH = "RectNestTH";
        public const string RectNestSHT = "RectNestSHT";
        public const string RectLOWE = "RectLOWE";
        public const string RectNestAntiCut = "RectNestAntiCut";
    }
}
