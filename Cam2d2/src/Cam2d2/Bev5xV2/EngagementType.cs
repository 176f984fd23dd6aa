/*
 * Engagement choices, each with a readable Description text; Constant is value 0 and is therefore
 * the default.
 */
using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	public enum EngagementType
	{
		[Description("Constant")]
		Constant,
		[Description("Tool to bottom")]
		ToolToBottom,
		[Description("Tool to plane")]
		ToolToPlane,
		[Description("Top to bottom")]
		TopToBottom,
		[Description("Top to plane")]
		TopToPlane,
		[Description("Tool to stock")]
		ToolToStock
	}
}
