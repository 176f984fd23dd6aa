/*
 * Serializable machine kinds; AWJ is 0 and MECHANICAL is 6.
 */
using System;

namespace Cam2d2
{
	[Serializable]
	public enum MachineType
	{
		AWJ,
		WATER,
		PLASMA,
		GAS,
		LASER,
		MiniCut,
		MECHANICAL
	}
}
