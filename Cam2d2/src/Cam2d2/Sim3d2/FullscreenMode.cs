/*
 * View modes: Normal 0, Fullscreen 1 and FullscreenNoNC 2.
 */
namespace Cam2d2.Sim3d2
{
	public enum FullscreenMode
	{
		Normal,
		Fullscreen,
		FullscreenNoNC
	}
}
