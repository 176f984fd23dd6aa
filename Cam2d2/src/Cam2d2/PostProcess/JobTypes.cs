/*
 * Job kinds as bit values; 16 is skipped, and HoleCutting is 0x20.
 */
namespace Cam2d2.PostProcess
{
	public enum JobTypes
	{
		None = 0,
		Cutting = 1,
		Marking = 2,
		LowPresurePiercing = 4,
		Drilling = 8,
		HoleCutting = 0x20
	}
}
