/*
 * Cut bevel form actions numbered Bevel 0 through Closing 4.
 */
namespace Cam2d2
{
	public enum CutBevelFormAction
	{
		Bevel,
		Advanced,
		Undo,
		Clone,
		Closing
	}
}
