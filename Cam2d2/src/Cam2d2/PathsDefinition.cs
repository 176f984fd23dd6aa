/*
 * Holds the IHEADMapFileName string constant for other code to reference.
 */
namespace Cam2d2
{
	internal static class PathsDefinition
	{
		public const string IHEADMapFileName = "";
	}
}
