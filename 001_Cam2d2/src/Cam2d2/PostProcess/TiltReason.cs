namespace Cam2d2.PostProcess
{
	public enum TiltReason
	{
		/// <summary>
		/// Starts at 2: PrepareMajorAxis is 3 and FromFooter is 4.
		/// </summary>
		RotateForTiltedPiercing = 2,
		PrepareMajorAxis,
		FromFooter
	}
}
