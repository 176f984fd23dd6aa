namespace Cam2d2
{
	// Holders of hidden strings (the name of a cut in the process plan, the file of the IHEAD
	// calibration map), of the same kind as ad.ajm and Lex; not in the sources, so empty (so no
	// map file is found).
	internal static class LanguageDictionary
	{
		public const string PROCESS_PLAN_CUTTING = "";
	}
}
