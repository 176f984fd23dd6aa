namespace Cam2d2
{
	/// <summary>
	/// The module's resource strings that the tile forms keep their settings under: the name of
	/// the settings file and of each value (each resource holds its own name).
	/// </summary>
	internal static class Resource1
	{
		internal static string TileFixtureSettings => "TileFixtureSettings";
		internal static string TileFixtureRows => "TileFixtureRows";
		internal static string TileFixtureCols => "TileFixtureCols";
		internal static string TileFixtureDeltaX => "TileFixtureDeltaX";
		internal static string TileFixtureDeltaY => "TileFixtureDeltaY";
		internal static string TileFixtureStopX => "TileFixtureStopX";
		internal static string TileFixtureStopY => "TileFixtureStopY";
		internal static string TipupAvoidanceSettings => "TipupAvoidanceSettings";
		internal static string TipupAvoidanceMinTipupWidth => "TipupAvoidanceMinTipupWidth";
		internal static string TipupAvoidanceMinTipupHeight => "TipupAvoidanceMinTipupHeight";
		internal static string TipupAvoidanceBoxDir => "TipupAvoidanceBoxDir";
	}
}
