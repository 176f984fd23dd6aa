namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the cutoff command (the names it gives its part, lead and cut), the same
	/// kind of holder as ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class VES
	{
		public static string uid() { return string.Empty; }
	}
}
