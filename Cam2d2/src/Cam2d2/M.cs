namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (ier, ies, iej and iet are searched for
	// with String.Replace, which takes no empty string, so each gets one zero char, as in ad.ajm).
	internal static class M
	{
		public static string dkb() => string.Empty;
		public static string edn() => string.Empty;
		public static string iej() => "\0";
		public static string ier() => "\0";
		public static string ies() => "\0";
		public static string iet() => "\0";
		public static string jqa() => string.Empty;
		public static string ksa() => string.Empty;
		public static string ktp() => string.Empty;
		public static string spd() => string.Empty;
		public static string spe() => string.Empty;
		public static string spg() => string.Empty;
		public static string sph() => string.Empty;
	}
}
