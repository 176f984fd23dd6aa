/*
 * Bevel type codes numbered VDS 0 through Advanced 8.
 */
namespace Cam2d2
{
	public enum BevelType
	{
		VDS,
		VAS,
		YDS,
		YAS,
		X,
		K,
		Straight,
		Directional,
		Advanced
	}
}
