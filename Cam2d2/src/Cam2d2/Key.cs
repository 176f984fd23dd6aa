namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the tool setup commands (their ids), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class Key
	{
		public static string PartToolSetup { get { return string.Empty; } }
		public static string PartToolSetupExplode { get { return string.Empty; } }
	}
}
