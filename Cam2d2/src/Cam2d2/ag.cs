namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ag
	{
		public static class abr
		{
			public static string dlk() => string.Empty;
			public static string dvv() => string.Empty;
			public static string dyu() => string.Empty;
			public static string fol() => string.Empty;
			public static string fzq() => string.Empty;
			public static string gki() => string.Empty;
			public static string jld() => string.Empty;
			public static string kwh() => string.Empty;
			public static string kwi() => string.Empty;
			public static string kwj() => string.Empty;
			public static string kwl() => string.Empty;
			public static string kwm() => string.Empty;
			public static string kwn() => string.Empty;
			public static string kwo() => string.Empty;
			public static string kwp() => string.Empty;
			public static string kxy() => string.Empty;
			public static string mle() => string.Empty;
			public static string nuo() => string.Empty;
			public static string rfm() => string.Empty;
			public static string vri() => string.Empty;
			public static string vrj() => string.Empty;
			public static string vrp() => string.Empty;
			public static string wbe() => string.Empty;
			public static string zuw() => string.Empty;
		}
	}
}
