/*
 * Groups named string constants for resources under the nested Loc_Resources class.
 */
namespace Cam2d2
{
	internal static class Cam2d2Utilz
	{
		internal static class Loc_Resources
		{
			public const string BUTTON1 = "";
			public const string LEAD = "";
			public const string LEADCOMBO = "";
			public const string PANEL1 = "";
		}
	}
}
