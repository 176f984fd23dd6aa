namespace ad
{
	/// <summary>
	/// Hidden strings of the vector selection, the same kind of holder as ad.ajm and Lex: nothing
	/// is decoded, every called accessor returns an empty string.
	/// </summary>
	public static class strings
	{
		public static string CurrentlySpecified { get { return string.Empty; } }
		public static string Default { get { return string.Empty; } }
		public static string SpecifyAngle { get { return string.Empty; } }
		public static string Straight { get { return string.Empty; } }
		public static string TwoPoints { get { return string.Empty; } }
		public static string noFullstop { get { return string.Empty; } }
	}
}
