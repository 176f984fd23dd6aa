/*
 * Taper switch: Off, which is 0 and the default, or On, which is 1.
 */
namespace Cam2d2
{
	public enum TaperMode
	{
		Off,
		On
	}
}
