namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Common texts; like Lex, each gives an empty string.
	/// </summary>
	public static class General
	{
		public static string EmptyString { get { return string.Empty; } }
	}
}
