/*
 * Slot axis choices; each Description names the axis, and None is the default.
 */
using System.ComponentModel;

namespace Cam2d2.Bev5xV2
{
	internal enum SlotMode
	{
		[Description("None")]
		None,
		[Description("X axis")]
		XDir,
		[Description("Y axis")]
		YDir
	}
}
