/*
 * Tool position choices; Fixed shows as "Fixed Z" through its Description.
 */
using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	public enum ToolPosType
	{
		[Description("Follow")]
		Follow,
		[Description("Fixed Z")]
		Fixed,
		[Description("Plane")]
		Plane,
		[Description("Stock")]
		Stock
	}
}
