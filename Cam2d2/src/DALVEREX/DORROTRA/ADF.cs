namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Command names of the bevel editor's inspect and part menus. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class ADF
	{
		public static string Inspect { get { return string.Empty; } }
		public static string PartCutMod { get { return string.Empty; } }
		public static string PartLayerMenu { get { return string.Empty; } }
	}
}
