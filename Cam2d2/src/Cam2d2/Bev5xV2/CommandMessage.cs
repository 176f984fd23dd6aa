namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Prompts and option ids of the sketch and toolpath events. Their texts are not in the
	/// sources: like Lex, every called accessor returns an empty string.
	/// </summary>
	public static class CommandMessage
	{
		public static string Or { get { return string.Empty; } }
		public static string Ready { get { return string.Empty; } }
		public static string Sketch_NewVector { get { return string.Empty; } }
		public static string Sketch5X_AutoSelectPlane { get { return string.Empty; } }
		public static string Sketch5X_FlipPlane { get { return string.Empty; } }
		public static string Sketch5X_NewLeadVector { get { return string.Empty; } }
		public static string Sketch5X_SelectNormal { get { return string.Empty; } }
		public static string Sketch5X_SelectPlane { get { return string.Empty; } }
	}
}
