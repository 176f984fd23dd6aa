using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	public enum CuttingType
	{
		/// <summary>
		/// Ruled is 0 and the default; descriptions are separate from the names.
		/// </summary>
		[Description("Ruled")]
		Ruled,
		[Description("Fixed")]
		Fixed,
		[Description("Dynamic")]
		Dynamic,
		[Description("Normal")]
		Normal,
		/// <summary>
		/// The tool's own engagement: ToolToBottom and TopToBottom keep the tool's distance to the
		/// vector's end instead of measuring to the bottom curve or plane.
		/// </summary>
		[Description("Square")]
		Square
	}
}
