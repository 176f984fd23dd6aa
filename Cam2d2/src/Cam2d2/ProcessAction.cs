/*
 * Process actions with explicit values, None 0 through Simulate3d 4.
 */
namespace Cam2d2
{
	public enum ProcessAction
	{
		None = 0,
		Simulate = 1,
		Report = 2,
		CostEstimate = 3,
		Simulate3d = 4
	}
}
