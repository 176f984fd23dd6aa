/*
 * Bevel parts as [Flags] bits, so Top|Bottom is 5 and Directional is 8.
 */
using System;

namespace Cam2d2
{
	[Flags]
	public enum BevelEnum
	{
		None = 0,
		Top = 1,
		Straight = 2,
		Bottom = 4,
		Directional = 8
	}
}
