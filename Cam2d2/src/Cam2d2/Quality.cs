using System.ComponentModel;

namespace Cam2d2
{
	public enum Quality
	{
		/// <summary>
		/// Undefined is -1 and None is last (5), so default(Quality) is XRough, not None.
		/// </summary>
		[Description("Undefined")]
		Undefined = -1,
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
