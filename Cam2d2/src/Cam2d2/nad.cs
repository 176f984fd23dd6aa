namespace lls
{
	/// <summary>
	/// Hidden strings of the poly lead command, the same kind of holder as ad.ajm: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class nad
	{
		public static string lba() { return string.Empty; }
		public static string lnk() { return string.Empty; }
		public static string _cwk { get { return string.Empty; } }
		public static string _pnd { get { return string.Empty; } }
		public static string _tsa { get { return string.Empty; } }
		public static string mje { get { return string.Empty; } }
	}
}
