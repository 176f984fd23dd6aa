/*
 * Cutting sources; None is 3, not 0, so the default is Contour.
 */
namespace Cam2d2
{
	public enum CuttingSource
	{
		Contour,
		OtherObject,
		AttachedObject,
		None,
		AdvancedBevel,
		RuledBevel
	}
}
