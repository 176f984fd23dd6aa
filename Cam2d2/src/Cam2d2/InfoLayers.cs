namespace Cam2d2
{
	/// <summary>
	/// The colours of the information outlines that the post-processor draws.
	/// </summary>
	internal static class InfoLayers
	{
		public const int Fixture = 1;
	}
}
