namespace Cam2d2
{
	// Holders of hidden strings, of the same kind as ad.ajm and Lex (IGLOGIC beside IGFORMAT);
	// their strings are not in the sources, so each one that the callers name is empty.
	internal static class IGLOGIC
	{
		public const string CLOSEPARENS = "";
		public const string LISTS = "";
		public const string OPENPARENS = "";
	}
}
