/*
 * Rapid move reasons numbered Normal 0 through ThreeDStopPoint 6.
 */
namespace Cam2d2.PostProcess
{
	public enum RapidReason
	{
		Normal,
		ManualInPart,
		ManualInOrder,
		ToDrilling,
		ThreeD,
		ThreeDLast,
		ThreeDStopPoint
	}
}
