using System.ComponentModel;

namespace Cam2d2
{
	public enum Quality
	{
		/// <summary>
		/// None is last (5), so default(Quality) is XRough, not None.
		/// </summary>
		[Description("X-rough")]
		XRough,
		[Description("Rough")]
		Rough,
		[Description("Medium")]
		Medium,
		[Description("Fine")]
		Fine,
		[Description("X-fine")]
		XFine,
		[Description("None")]
		None
	}
}
