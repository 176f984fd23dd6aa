namespace Cam2d2
{
	// Holders of hidden strings (the name of the circle lead file, the names of the marking and
	// gripping parts), of the same kind as ad.ajm and Lex; not in the sources, so empty.
	internal static class String_Enum
	{
		public const string File_Circle = "";
	}
}
