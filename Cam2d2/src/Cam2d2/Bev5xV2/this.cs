namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Captions of the toolpath dialog's events and its wait window, the same kind of holder as
	/// Lex: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	public static class @this
	{
		public static string ascent2 { get { return string.Empty; } }
		public static string pleasewait { get { return string.Empty; } }
		public static string processcollisions { get { return string.Empty; } }
	}
}
