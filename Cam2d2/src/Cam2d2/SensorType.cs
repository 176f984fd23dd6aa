namespace Cam2d2
{
	/// <summary>
	/// The height sensor kinds (Machine2.ZSensorType, the machine form's first three choices).
	/// </summary>
	internal static class SensorType
	{
		public const int Fix = 0;
		public const int Analog = 1;
		public const int Digital = 2;
	}
}
