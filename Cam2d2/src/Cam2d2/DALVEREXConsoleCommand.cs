namespace Cam2d2
{
	// Holders of hidden strings, of the same kind as ad.ajm and Lex; their strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class DALVEREXConsoleCommand
	{
		public const string axoemsreport = "";
		public const string ReportFolder = "";
		public const string ReportFolderCost = "";
	}
}
