/*
 * Stop reasons numbered 1 to 7; the value 0 has no name.
 */
namespace Cam2d2.PostProcess
{
	public enum StopReason
	{
		PartStop = 1,
		CutorderStop = 2,
		AfterFirstCut = 3,
		AfterFirstPart = 4,
		PrePiercing = 5,
		NoCleanOrPressure = 6,
		ThreeDFiveX = 7
	}
}
