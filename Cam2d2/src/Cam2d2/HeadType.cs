namespace Cam2d2
{
	/// <summary>
	/// The machine's head types (Machine2.HeadType, the index in the machine form's list): no
	/// tilting head, the tilting heads (1 to 4, 2 and 4 with RTCP), two heads, an electrode.
	/// </summary>
	internal static class HeadType
	{
		public const int None = 0;
		public const int DualHeads = 3;
		public const int Electrode = 5;
	}
}
