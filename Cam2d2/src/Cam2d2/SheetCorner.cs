/*
 * Serializable sheet corners plus Origo; LowerLeft is 0 and the default.
 */
using System;

namespace Cam2d2
{
	[Serializable]
	public enum SheetCorner
	{
		LowerLeft,
		LowerRight,
		UpperLeft,
		UpperRight,
		Origo
	}
}
