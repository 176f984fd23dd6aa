namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the ruled bevel command (its id), the same kind of holder as ad.ajm:
	/// nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class guid
	{
		public static string CommandRuledBevel { get { return string.Empty; } }
	}
}
