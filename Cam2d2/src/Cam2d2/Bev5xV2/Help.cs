namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Help topic ids of the bevel forms; like Lex, each gives an empty string.
	/// </summary>
	public static class Help
	{
		public static class HelpID
		{
			public static string ObjectSnap { get { return string.Empty; } }
		}
	}
}
