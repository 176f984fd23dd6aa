/*
 * Manual mode steps numbered Rapid 0 through Cancel 8.
 */
namespace Cam2d2
{
	public enum ManualMode
	{
		Rapid,
		Start,
		Line,
		Next,
		FollowTo,
		Events,
		Undo,
		Done,
		Cancel
	}
}
