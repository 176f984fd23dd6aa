/*
 * Holds one shared string constant, Unnamed, for use across the program.
 */
namespace Cam2d2
{
	internal static class Strings2
	{
		public const string Unnamed = "";
	}
}
