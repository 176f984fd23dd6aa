namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class CAM
	{
		public static class ap
		{
			public static string tcv() => string.Empty;
		}
	}
}
