namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel cutting form (keys of its settings, image keys and messages),
	/// the same kind of holder as ad.ajm and Lex: nothing is decoded, every called accessor returns
	/// an empty string.
	/// </summary>
	public static class AdParams
	{
		public static string TolTipCC() { return string.Empty; }
		public static string bitds() { return string.Empty; }
		public static string bitem() { return string.Empty; }
		public static string bitkk() { return string.Empty; }
		public static string bitsn() { return string.Empty; }
		public static string bitva() { return string.Empty; }
		public static string bitvd() { return string.Empty; }
		public static string bitxx() { return string.Empty; }
		public static string bitya() { return string.Empty; }
		public static string bityd() { return string.Empty; }
		public static string costan() { return string.Empty; }
		public static string cuUseQuality() { return string.Empty; }
		public static string cuforover() { return string.Empty; }
		public static string cuover() { return string.Empty; }
		public static string cupiense() { return string.Empty; }
		public static string cuspeed() { return string.Empty; }
		public static string cutoolup() { return string.Empty; }
		public static string cutuser() { return string.Empty; }
		public static string cutype() { return string.Empty; }
		public static string dlab() { return string.Empty; }
		public static string fozlo() { return string.Empty; }
		public static string kyw() { return string.Empty; }
		public static string lealen() { return string.Empty; }
		public static string lealen2() { return string.Empty; }
		public static string qqp() { return string.Empty; }
		public static string qual() { return string.Empty; }
	}
}
