/*
 * Piercing options as distinct bits 1, 2 and 4, with None as 0.
 */
namespace Cam2d2.PostProcess
{
	public enum PiercingFlags
	{
		None = 0,
		TiltedPiercing = 1,
		TiltedCutting = 2,
		VerticalPiercing = 4
	}
}
