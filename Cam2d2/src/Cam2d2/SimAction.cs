/*
 * Simulation actions; None is 2, so the default is Cutting.
 */
namespace Cam2d2
{
	public enum SimAction
	{
		Cutting,
		Rapid,
		None,
		Up,
		Down
	}
}
