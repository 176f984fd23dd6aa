/*
 * Bevel modes numbered None 0 through NormalBevel 6, in declaration order.
 */
namespace Cam2d2
{
	public enum BevelMode
	{
		None,
		DeprecatedTop,
		DeprecatedBottom,
		Advanced,
		Directional,
		Ruled,
		NormalBevel
	}
}
