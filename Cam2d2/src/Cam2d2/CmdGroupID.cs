namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the camera snapshot command (the name of its settings), the same kind of
	/// holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class CmdGroupID
	{
		public static string Biskob { get { return string.Empty; } }
	}
}
