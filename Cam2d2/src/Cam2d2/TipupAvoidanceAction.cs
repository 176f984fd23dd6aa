/*
 * Tip-up avoidance actions numbered None 0 through BoxRapids 4.
 */
namespace Cam2d2
{
	public enum TipupAvoidanceAction
	{
		None,
		FindCollisions,
		OK,
		Cancel,
		BoxRapids
	}
}
