using System;

namespace Cam2d2
{
	/// <summary>
	/// Degrees to radians, as the toolpath divider takes the machine's angles.
	/// </summary>
	internal static class Kinematics
	{
		public const double DEGTORAD = Math.PI / 180;
	}
}
