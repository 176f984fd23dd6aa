namespace Cam2d2.PostProcess
{
	/// <summary>
	/// Abrasive quality as the post-processor header names it; Unknown is what is sent when the
	/// machine gives no abrasive quality.
	/// </summary>
	public enum AbrasiveWAQuality
	{
		Unknown
	}
}
