/*
 * Serializable drill mark placement modes; BySheet is 0 and the default.
 */
using System;

namespace Cam2d2
{
	[Serializable]
	public enum DrillMarkType
	{
		BySheet,
		ByToolSetup,
		ByPart,
		ByStart
	}
}
