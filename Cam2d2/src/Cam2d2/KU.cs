namespace Cam2d2
{
	// Holders of hidden strings of the machine form (the settings names), of the same kind as
	// ad.ajm and Lex; not in the sources, so empty.
	internal static class KU
	{
		public static string DORROTRAKey() => "";
	}
}
