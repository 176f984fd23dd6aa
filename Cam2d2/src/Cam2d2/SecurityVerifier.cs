namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the cost estimate command (the output file name it gives the
	/// post-processor), the same kind of holder as ad.ajm: nothing is decoded, every called
	/// accessor returns an empty string.
	/// </summary>
	internal static class SecurityVerifier
	{
		internal static class Status
		{
			public static string Onl { get { return string.Empty; } }
		}
	}
}
