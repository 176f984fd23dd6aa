namespace DALVEREX.DORROTRA.CAD
{
    public static class G
    {
        public static readonly string AA = "";
        public static readonly string AC = "";
        public static readonly string AL = "";
        public static readonly string AP = "";
        public static readonly string CC = "";
        public static readonly string CL = "";
        public static readonly string CP = "";
        public static readonly string DefaultText = "";
        public static readonly string LL = "";
        public static readonly string LP = "";
        public static readonly string PP = "";
        public static readonly string SmartDimension = "";
        public static readonly string aligned = "";
        public static readonly string auto_alignment = "";
        public static readonly string undo = "";
        public static readonly string vertical_alignment = "";
    }
}
