namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Localized texts looked up by key; the texts are not in the sources: like Lex, each gives an
	/// empty string.
	/// </summary>
	public static class Localization
	{
		public static string GetString(string key) { return string.Empty; }

		public static class Text
		{
			public static string UNTITLED { get { return string.Empty; } }
		}
	}
}
