namespace Cam2d2
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm) of the inlay form: its strings are not in the sources;
    /// each accessor gives an empty string.
    /// </summary>
    public static class cm
    {
        public static string AE { get { return ""; } }
        public static string AM { get { return ""; } }
        public static string Ax { get { return ""; } }
        public static string COLOR_AREA { get { return ""; } }
        public static string COLOR_NAME { get { return ""; } }
        public static string Cx { get { return ""; } }
        public static string Dx { get { return ""; } }
        public static string Hx { get { return ""; } }
        public static string Ix { get { return ""; } }
        public static string JN { get { return ""; } }
        public static string Jx { get { return ""; } }
        public static string Kx { get { return ""; } }
        public static string Lx { get { return ""; } }
        public static string Nt { get { return ""; } }
        public static string Nx { get { return ""; } }
        public static string Um { get { return ""; } }
        public static string bx { get { return ""; } }
        public static string cF { get { return ""; } }
        public static string dUi { get { return ""; } }
        public static string dkr { get { return ""; } }
        public static string dks { get { return ""; } }
        public static string dkt { get { return ""; } }
        public static string dku { get { return ""; } }
        public static string dkv { get { return ""; } }
        public static string dkw { get { return ""; } }
        public static string dky { get { return ""; } }
        public static string dla { get { return ""; } }
        public static string dlb { get { return ""; } }
        public static string dlc { get { return ""; } }
        public static string dle { get { return ""; } }
        public static string dlf { get { return ""; } }
        public static string dtb { get { return ""; } }
        public static string dtc { get { return ""; } }
        public static string dti { get { return ""; } }
        public static string dux { get { return ""; } }
        public static string dx { get { return ""; } }
        public static string dxj { get { return ""; } }
        public static string dxm { get { return ""; } }
        public static string dxp { get { return ""; } }
        public static string dxv { get { return ""; } }
        public static string dxw { get { return ""; } }
        public static string dxx { get { return ""; } }
        public static string dy { get { return ""; } }
        public static string dyr { get { return ""; } }
        public static string dzv { get { return ""; } }
        public static string eQU { get { return ""; } }
        public static string edp { get { return ""; } }
        public static string eme { get { return ""; } }
        public static string fM { get { return ""; } }
        public static string fg { get { return ""; } }
        public static string flm { get { return ""; } }
        public static string fx { get { return ""; } }
        public static string fyr { get { return ""; } }
        public static string gdM { get { return ""; } }
        public static string gdO { get { return ""; } }
        public static string gdP { get { return ""; } }
        public static string gdQ { get { return ""; } }
        public static string gdR { get { return ""; } }
        public static string gdS { get { return ""; } }
        public static string gdT { get { return ""; } }
        public static string gdU { get { return ""; } }
        public static string gdV { get { return ""; } }
        public static string ghs { get { return ""; } }
        public static string gkh { get { return ""; } }
        public static string gyc { get { return ""; } }
        public static string hil { get { return ""; } }
        public static string him { get { return ""; } }
        public static string hin { get { return ""; } }
        public static string hio { get { return ""; } }
        public static string htr { get { return ""; } }
        public static string hts { get { return ""; } }
        public static string ici { get { return ""; } }
        public static string icj { get { return ""; } }
        public static string ick { get { return ""; } }
        public static string ido { get { return ""; } }
        public static string iea { get { return ""; } }
        public static string ieb { get { return ""; } }
        public static string iec { get { return ""; } }
        public static string ied { get { return ""; } }
        public static string ix { get { return ""; } }
        public static string jx { get { return ""; } }
        public static string kx { get { return ""; } }
        public static string lx { get { return ""; } }
        public static string mx { get { return ""; } }
        public static string nd { get { return ""; } }
        public static string nn { get { return ""; } }
        public static string nx { get { return ""; } }
        public static string oE { get { return ""; } }
        public static string pro { get { return ""; } }
        public static string qj { get { return ""; } }
        public static string tM { get { return ""; } }
        public static string userAREATOT { get { return ""; } }
        public static string xPN { get { return ""; } }
        public static string yx { get { return ""; } }
        public static string @is { get { return ""; } }
    }
}
