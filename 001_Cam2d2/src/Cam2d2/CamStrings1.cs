namespace AutoRes
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex (MachineForm2.2.cs names it as
	// `ad`); its strings are not in the sources, so each one that the callers name is empty.
	internal static class CamStrings1
	{
		public const string NoneStr = "";
		public const string defval = "";
		public const string javamac = "";
		public const string layoutfilt = "";
		public const string leadalgfolder = "";
		public const string lsps = "";
		public const string lspsi2 = "";
		public const string muheadfolder = "";
		public const string orgenamac = "";
		public const string ppfolder = "";
		public const string somedirjavamac = "";
		public const string somedirmachine = "";
		public const string somedirorgenamac = "";
		public const string staticheadfile = "";
		public const string staticheadfolder = "";
		public const string thsfilt = "";
		public const string thsnone = "";
		public const string thssheetrequired = "";
		public const string thssheetvaluedir = "";
		public const string unitclose = "";
		public const string unitopen = "";
	}
}
