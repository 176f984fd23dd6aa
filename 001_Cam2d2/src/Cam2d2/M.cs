namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class M
	{
		public static string dkb() => string.Empty;
		public static string edn() => string.Empty;
		public static string iej() => string.Empty;
		public static string ier() => string.Empty;
		public static string ies() => string.Empty;
		public static string iet() => string.Empty;
		public static string jqa() => string.Empty;
		public static string ksa() => string.Empty;
		public static string ktp() => string.Empty;
		public static string spd() => string.Empty;
		public static string spe() => string.Empty;
		public static string spg() => string.Empty;
		public static string sph() => string.Empty;
	}
}
