/*
 * Each snap mode uses its own bit, 1 through 0x80; None is 0.
 */
namespace Cam2d2.Bev5xV2
{
	public enum SnapEnum
	{
		None = 0,
		Endpoint = 1,
		Midpoint = 2,
		Center = 4,
		Intersection = 8,
		Nearest = 0x10,
		Projected = 0x20,
		Quadrant = 0x40,
		Tangent = 0x80
	}
}
