/*
 * Values are set explicitly rather than in listed order: OnContour is 0 and the default, while
 * AirStart, listed last, is 5.
 */
using System.ComponentModel;

namespace Cam2d2
{
	public enum PiercingType
	{
		[Description("Stationary")]
		Stationary = 2,
		[Description("Direct")]
		Direct = 1,
		[Description("Circular")]
		Circular = 3,
		[Description("On contour")]
		OnContour = 0,
		[Description("Drilling")]
		Drilling = 4,
		[Description("User")]
		User = 6,
		[Description("Air start")]
		AirStart = 5
	}
}
