namespace Cam2d2
{
	/// <summary>
	/// The number format that the module's text exports (the STL facets of a ruled bevel) write
	/// their coordinates with.
	/// </summary>
	internal static class Module
	{
		public const string NumberFormat = "0.000000";
	}
}
