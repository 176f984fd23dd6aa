/*
 * Point kinds numbered Drilling 0 through PierceHole 6.
 */
namespace Cam2d2
{
	public enum PointType
	{
		Drilling,
		Marking,
		Piercing,
		Cutting,
		Stationary,
		Subroutine,
		PierceHole
	}
}
