namespace Cam2d2
{
	/// <summary>
	/// The Z axis kinds (Machine2.ZAxisType, the machine form's three choices).
	/// </summary>
	internal static class ZAxisType
	{
		public const int Fix = 0;
		public const int OnOff = 1;
		public const int Proportional = 2;
	}
}
