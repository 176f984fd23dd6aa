/*
 * Holds two string constants that other code uses as identifiers.
 */
namespace Cam2d2
{
	internal static class QBTerms
	{
		public const string ID_Terms_Marked = "";
		public const string ID_Terms_Griph = "";
	}
}
