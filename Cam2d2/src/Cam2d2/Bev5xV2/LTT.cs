namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The characters a typed point may hold; like Lex, each gives an empty string.
	/// </summary>
	public static class LTT
	{
		public static string Comma { get { return string.Empty; } }
		public static string ValidPointChar { get { return string.Empty; } }
	}
}
