/*
 * [Flags] unit bits, from PosRot 0x1 to RotationAxis1 0x1000; for example, Major|Cuton is 0x180.
 */
using System;

namespace Cam2d2.Sim3d2
{
	[Flags]
	public enum UnitFlags
	{
		None = 0,
		PosRot = 1,
		Minor = 2,
		Minor2 = 4,
		Minor3 = 8,
		Minor4 = 0x10,
		Minor5 = 0x20,
		Minor6 = 0x40,
		Major = 0x80,
		Cuton = 0x100,
		NoCollision = 0x200,
		SubMinor = 0x400,
		LinearAxis1 = 0x800,
		RotationAxis1 = 0x1000
	}
}
