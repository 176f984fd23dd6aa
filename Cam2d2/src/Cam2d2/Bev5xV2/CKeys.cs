namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Keys of the bevel module's settings file.
	/// </summary>
	public static partial class CKeys
	{
		public static string CatcherRapidDefaultHeight { get { return nameof(CatcherRapidDefaultHeight); } }
		public static string CatcherRapidOffset { get { return nameof(CatcherRapidOffset); } }
	}
}
