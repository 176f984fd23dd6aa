/*
 * Holds three string constants, each with a value equal to its own name.
 */
namespace Cam2d2
{
	internal static class UserPrepData
	{
		public const string DATAPOINTOFFSETSDEFS = "DATAPOINTOFFSETSDEFS";
		public const string DATAPOINTOFFSETSNORMALS = "DATAPOINTOFFSETSNORMALS";
		public const string DATAPOINTS = "DATAPOINTS";
	}
}
