/*
 * Holds the LastTab string constant for other code to reference.
 */
namespace Cam2d2
{
	internal static class KS
	{
		public const string LastTab = "";
	}
}
