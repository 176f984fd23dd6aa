/*
 * [Flags] segment bits; CustomLine jumps to 0x40, and LeadIn|Marking is 5.
 */
using System;

namespace Cam2d2.PostProcess
{
	[Flags]
	public enum SegmentFlags
	{
		None = 0,
		LeadIn = 1,
		LeadOut = 2,
		Marking = 4,
		CircularPiercing = 8,
		CustomLine = 0x40
	}
}
