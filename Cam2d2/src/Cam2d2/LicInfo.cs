/*
 * Holds the MODULE_TOUCH_PROBE string constant for other code to reference.
 */
namespace Cam2d2
{
	internal static class LicInfo
	{
		public const string MODULE_TOUCH_PROBE = "";
	}
}
