namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class SCG
	{
		public const string edg = "";
		public const string gcn = "";
		public const string iqv = "";
		public const string iqw = "";
		public const string iqx = "";
		public const string iqy = "";
		public const string irb = "";
		public const string irc = "";
		public const string ird = "";
		public const string ire = "";
		public const string irf = "";
		public const string irg = "";
		public const string irh = "";
		// The file pattern of the start-up scripts: Mono refuses an empty pattern (Windows finds no
		// file for it), so the hidden pattern is one control character that matches no file.
		public const string iri = "\u0001";
		public const string irj = "";
		public const string irk = "";
		public const string irl = "";
		public const string irm = "";
		public const string irn = "";
		public const string iro = "";
		public const string irp = "";
		public const string irq = "";
		public const string irr = "";
		public const string uvb = "";
	}
}
