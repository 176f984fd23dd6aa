namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Texts of the catcher rapids dialog. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class ResStrings
	{
		public static string CatcherRapidsFormCaption { get { return string.Empty; } }
		public static string HI_BevCatchRapidsCom { get { return string.Empty; } }
		public static string HI_BevCatchRapidsFormsPage { get { return string.Empty; } }
	}
}
