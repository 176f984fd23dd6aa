/*
 * Directions numbered East 0, North 1, West 2 and South 3.
 */
namespace Cam2d2.PostProcess
{
	public enum RotationAxisDirection
	{
		East,
		North,
		West,
		South
	}
}
