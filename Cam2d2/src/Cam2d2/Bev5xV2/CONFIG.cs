namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Settings names of the microjoint form; like Lex, each gives an empty string.
	/// </summary>
	public static class CONFIG
	{
		public static string EIGENSHAPES { get { return string.Empty; } }
		public static string MICROJOINT_LEADIN { get { return string.Empty; } }
		public static string MICROJOINT_LEADOUT { get { return string.Empty; } }
		public static string MICROJOINT_WIDTH { get { return string.Empty; } }
	}
}
