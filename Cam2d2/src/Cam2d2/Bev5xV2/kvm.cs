namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel editor, the same kind of holder as ad.ajm and Lex: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	public static class kvm
	{
		public static string _ { get { return string.Empty; } }
		public static string cbsq { get { return string.Empty; } }
		public static string chl { get { return string.Empty; } }
		public static string cqx { get { return string.Empty; } }
		public static string cvy { get { return string.Empty; } }
		public static string dki { get { return string.Empty; } }
		public static string dyr { get { return string.Empty; } }
		public static string ecn { get { return string.Empty; } }
		public static string efj { get { return string.Empty; } }
		public static string fjf { get { return string.Empty; } }
		public static string ije { get { return string.Empty; } }
		public static string ipf { get { return string.Empty; } }
		public static string ipg { get { return string.Empty; } }
		public static string iph { get { return string.Empty; } }
		public static string jiq { get { return string.Empty; } }
		public static string jir { get { return string.Empty; } }
		public static string jis { get { return string.Empty; } }
	}
}
