/*
 * Grain choices: None 0, Bidirectional 1 and Free 2.
 */
namespace Cam2d2
{
	public enum GrainType
	{
		None,
		Bidirectional,
		Free
	}
}
