namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (bs, n, r and draj are searched for with
	// String.Replace, which takes no empty string, so each gets one zero char).
	internal static class CamStrings
	{
		public const string C = "";
		public const string CreatingReports = "";
		public const string DQ = "";
		public const string Doesnotexist = "";
		public const string ErrorRunningPreparationSNowResetting = "";
		public const string Filen = "";
		public const string GSQ = "";
		// The master password is hidden too; null, so no entry (an empty one neither) matches it.
		public const string HARDHAT = null;
		public const string I = "";
		public const string LT = "";
		public const string LTGSPSBGT = "";
		public const string N = "";
		public const string Noarrayxmarrayempty = "";
		public const string PreparationFile = "";
		public const string ProducingReportsNow = "";
		public const string RTRT = "";
		public const string RTlb = "";
		public const string RealFormat = "";
		public const string Report = "";
		public const string Report1 = "";
		public const string ReportFolderNotCreated = "";
		public const string SLTN = "";
		public const string TheReportFilename2 = "";
		public const string TheReportFilenameCost = "";
		public const string ThereSProblemWithTheMachine = "";
		public const string bs = "\0";
		public const string bsbs = "";
		public const string bsdd = "";
		public const string bsn = "";
		public const string bsr = "";
		public const string bst = "";
		public const string draj = "\0";
		public const string h6 = "";
		public const string isconly2AndCost = "";
		public const string job = "";
		public const string n = "\0";
		public const string pleaseUseCtrlF5ToCorrectLast = "";
		public const string r = "\0";
		public const string sb = "";
		public const string sc = "";
		public const string sd = "";
		public const string squotelb = "";
		public const string xxx = "";
	}
}
