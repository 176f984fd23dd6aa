namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Extensions
	{
		public static string jiv() => string.Empty;
		public static string vfp() => string.Empty;
		public static string vfr() => string.Empty;
		public static string vfs() => string.Empty;
		public static string vfu() => string.Empty;
		public static string vgb() => string.Empty;
		public static string vgd() => string.Empty;
		public static string zel() => string.Empty;
		public static string zfn() => string.Empty;
		public static string zfo() => string.Empty;
		public static string zfp() => string.Empty;
		public static string zfq() => string.Empty;
		public static string zfr() => string.Empty;
		public static string zfs() => string.Empty;
		public static string zft() => string.Empty;
		public static string zfu() => string.Empty;
		public static string zfv() => string.Empty;
		public static string zfw() => string.Empty;
		public static string zfx() => string.Empty;
		public static string zfy() => string.Empty;
		public static string zfz() => string.Empty;
		public static string zga() => string.Empty;
		public static string zgb() => string.Empty;
		public static string zgc() => string.Empty;
		public static string zgd() => string.Empty;
	}
}
