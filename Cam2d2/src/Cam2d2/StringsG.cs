namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty ("dd" is searched for with
	// String.Replace, which takes no empty string, so it gets one zero char).
	internal static class StringsG
	{
		public const string Empty = "";
		public const string dd = "\0";
		public const string docxext = "";
		public const string notepad = "";
		public const string pdfext = "";
	}
}
