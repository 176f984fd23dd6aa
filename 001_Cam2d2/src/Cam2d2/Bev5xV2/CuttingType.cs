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
		Normal
	}
}
