namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Settings names and texts of the spiral marking form; like Lex, each gives an empty string.
	/// </summary>
	public static class LocText
	{
		public static string SetGeneral { get { return string.Empty; } }
		public static string SetGeneral2 { get { return string.Empty; } }
		public static string SetGeneral3 { get { return string.Empty; } }
		public static string SetGeneral4 { get { return string.Empty; } }
		public static string SpiralMarking { get { return string.Empty; } }
	}
}
