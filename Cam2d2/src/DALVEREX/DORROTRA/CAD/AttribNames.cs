namespace DALVEREX.DORROTRA.CAD
{
    public static class AttribNames
    {
        public static readonly string Area = "";
        public static readonly string BadReferenceToArray = "";
        public static readonly string Bulges = "";
        public static readonly string Clockwise = "";
        public static readonly string Close = "";
        public static readonly string Closed = "";
        public static readonly string EdgeCount = "";
        public static readonly string End = "";
        public static readonly string Points = "";
        public static readonly string Reverse = "";
        public static readonly string Start = "";
    }
}
