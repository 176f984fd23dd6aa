/*
 * [Flags] operations; All is 0xF, which is the OR of the four bits.
 */
using System;

namespace Cam2d2.PostProcess
{
	[Flags]
	public enum ProcessOperations
	{
		None = 0,
		Drilling = 1,
		Etching = 2,
		Piercing = 4,
		Cutting = 8,
		All = 0xF
	}
}
