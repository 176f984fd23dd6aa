namespace Cam2d2.PostProcess
{
	/// <summary>
	/// How the drawing's axes lie on the machine table (Machine2.AxisDirection, the index in the
	/// machine form's list): which drawing axis is machine X, which is Y, and their signs.
	/// </summary>
	internal static class AxisDirection
	{
		public const int XY = 0;
		public const int _X_Y = 1;
		public const int X_Y = 2;
		public const int _X__Y = 3;
		public const int YX = 4;
		public const int Y_X = 5;
		public const int _YX = 6;
		public const int _Y_X = 7;
	}
}
