namespace Cam2d2.PostProcess
{
	public enum TiltReason
	{
		/// <summary>
		/// The reasons are sent as numbers: VerticalPiercing 0, TiltedCutting 1,
		/// RotateForTiltedPiercing 2, PrepareMajorAxis 3 and FromFooter 4.
		/// </summary>
		VerticalPiercing,
		TiltedCutting,
		RotateForTiltedPiercing,
		PrepareMajorAxis,
		FromFooter
	}
}
