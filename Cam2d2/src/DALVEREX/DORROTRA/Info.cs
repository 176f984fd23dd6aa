namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The point input's hidden strings (its option ids, prompts and the polar flag characters), a
    /// holder of the same kind as Lex: each accessor gives an empty string, as the texts are hidden.
    /// </summary>
    internal static class Info
    {
        public static string ClickSecondObject() => string.Empty;
        public static string GetCenter() => string.Empty;
        public static string GetCentroid() => string.Empty;
        public static string GetEndPoint() => string.Empty;
        public static string GetGrip() => string.Empty;
        public static string GetIntersection() => string.Empty;
        public static string GetMidPoint() => string.Empty;
        public static string GetNearestPoint() => string.Empty;
        public static string GetObjectAnchor() => string.Empty;
        public static string GetPerpend() => string.Empty;
        public static string GetPointFilter() => string.Empty;
        public static string GetPointFilterX() => string.Empty;
        public static string GetPointFilterY() => string.Empty;
        public static string GetPointFilterZ() => string.Empty;
        public static string GetPolarFlags() => string.Empty;
        public static string GetQuadrant() => string.Empty;
        public static string GetSnapFrom() => string.Empty;
        public static string GetSnapOff() => string.Empty;
        public static string GetTangent() => string.Empty;
        public static string GetTracking() => string.Empty;
        public static string RunningSnapDist2Ang() => string.Empty;
    }
}
