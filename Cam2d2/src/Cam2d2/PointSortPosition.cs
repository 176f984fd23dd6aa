/*
 * Point sorting anchors; Leadin is 0 and Centroid is last at 5.
 */
namespace Cam2d2
{
	public enum PointSortPosition
	{
		Leadin,
		BottomLeft,
		BottomRight,
		TopRight,
		TopLeft,
		Centroid
	}
}
