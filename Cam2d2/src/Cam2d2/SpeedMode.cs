/*
 * Serializable speed modes; NoSpeed is 0, and Undefined is last at 6.
 */
using System;

namespace Cam2d2
{
	[Serializable]
	public enum SpeedMode
	{
		NoSpeed,
		FixedSpeed,
		ByCNC,
		ByMachine,
		BySpark,
		Dynamic,
		Undefined
	}
}
