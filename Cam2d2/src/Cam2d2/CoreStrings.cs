/*
 * Groups named string constants that other code references by name.
 */
namespace Cam2d2
{
	internal static class CoreStrings
	{
		public const string drqm = "";
		public const string gcgo = "";
	}
}
