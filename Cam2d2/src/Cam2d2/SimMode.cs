/*
 * Simulation modes; Cutting is 0 and the default, and None is last at 4.
 */
namespace Cam2d2
{
	public enum SimMode
	{
		Cutting,
		Marking,
		Drilling,
		Piercing,
		None
	}
}
