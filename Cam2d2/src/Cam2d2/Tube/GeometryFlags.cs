/*
 * [Flags] geometry options; for example, CreateLeadIn|OverCut is 5.
 */
using System;

namespace Cam2d2.Tube
{
	[Flags]
	public enum GeometryFlags
	{
		None = 0,
		CreateLeadIn = 1,
		ToolOffset = 2,
		OverCut = 4,
		ReverseChamfer = 8,
		IgnoreNoStraightCutFlag = 0x10
	}
}
