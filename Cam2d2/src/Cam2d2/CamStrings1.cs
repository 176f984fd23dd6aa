namespace AutoRes
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex (MachineForm2.LoadMac.cs names it as
	// `ad`); its strings are not in the sources, so each one that the callers name is empty.
	internal static class CamStrings1
	{
		public const string NoneStr = "";
		public const string defval = "";
		public const string javamac = "";
		// The file patterns (layoutfilt, lsps, lspsi2, thsfilt): Mono refuses an empty pattern (Windows
		// finds no file for it), so each hidden pattern is one control character that matches no file.
		public const string layoutfilt = "\u0001";
		public const string leadalgfolder = "";
		public const string lsps = "\u0001";
		public const string lspsi2 = "\u0001";
		public const string muheadfolder = "";
		public const string orgenamac = "";
		public const string ppfolder = "";
		public const string somedirjavamac = "";
		public const string somedirmachine = "";
		public const string somedirorgenamac = "";
		public const string staticheadfile = "";
		public const string staticheadfolder = "";
		public const string thsfilt = "\u0001";
		public const string thsnone = "";
		public const string thssheetrequired = "";
		public const string thssheetvaluedir = "";
		public const string unitclose = "";
		public const string unitopen = "";
	}
}
