namespace Cam2d2
{
	/// <summary>
	/// Hidden strings of the vector display (its number formats), the same kind of holder as
	/// ad.ajm: nothing is decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class RTF
	{
		public static string sCoordinateFormat { get { return string.Empty; } }
	}
}
