namespace Rapido
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ajm
	{
		public const string lhz = "";
		public const string lki = "";
		public const string lkj = "";
		public const string lkk = "";
		public const string lkl = "";
		public const string lkm = "";
		public const string lnd = "";
		public const string msk = "";
		public const string msl = "";
	}
}
