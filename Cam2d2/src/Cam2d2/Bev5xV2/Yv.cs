namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Numbered texts of the bevel editor commands. Their texts are not in the sources: like Lex,
	/// every number gives an empty string.
	/// </summary>
	public static class Yv
	{
		public static string S(int index) { return string.Empty; }
	}
}
