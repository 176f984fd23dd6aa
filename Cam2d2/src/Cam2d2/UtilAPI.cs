namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (text 1350 is searched for with
	// String.Replace, which takes no empty string, so it gets one zero char).
	internal static class UtilAPI
	{
		public const string INSTR_ANGLE = "";
		public const string INSTR_ENDSEQ = "";
		public const string INSTR_FEATURE = "";
		public const string INSTR_STARTSEQ = "";
		public const string RAPID_COMMAND = "";
		public static string TXT(int p0) => p0 == 1350 ? "\0" : string.Empty;
	}
}
