/*
 * Kerf side choices with Description texts; None is 0 and the default.
 */
using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	public enum KerfType
	{
		[Description("None")]
		None,
		[Description("Left")]
		Left,
		[Description("Right")]
		Right
	}
}
