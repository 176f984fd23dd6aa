namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The values of Machine2.AxisDirection (the order of the machine form's axis direction
	/// list): which machine axes run opposite to the drawing's.
	/// </summary>
	public static class MachineAxisDirections
	{
		public const int Standard = 0;
		public const int FlippedX = 1;
		public const int FlippedY = 2;
		public const int FlippedZ = 3;
		public const int FlippedXY = 4;
		public const int FlippedYZ = 5;
		public const int FlippedXYZ = 6;
		public const int Rotated = 7;
	}
}
