namespace DALVEREX.DORROTRA.CAD
{
    // More hidden-string holders of the same kind as ad.ajm and NY, named by the CAD files: their
    // strings are not in the sources, so each member the callers name holds an empty string.
    public static class Encryption
    {
        public static readonly string AllSpacing = "";
        public static readonly string AutoName = "";
        public static readonly string Colon = "";
        public static readonly string DoText = "";
        public static readonly string EmpryString = "";
        public static readonly string EntityTag = "";
        public static readonly string HatchUnique = "";
        public static readonly string Image = "";
        public static readonly string ImageCursor = "";
        public static readonly string Import = "";
        public static readonly string InitialDirectory = "";
        public static readonly string Join = "";
        public static readonly string Lengthen = "";
        public static readonly string Line = "";
        public static readonly string PatternSolid = "";
        public static readonly string RealTTF = "";
        public static readonly string RescaleImage = "";
        public static readonly string SideBySide = "";
        public static readonly string Star = "";
        public static readonly string StarDotStar = "";
        public static readonly string TextHeight = "";
        public static readonly string UCPath = "";
        public static readonly string UserPath_Img = "";
    }
}
