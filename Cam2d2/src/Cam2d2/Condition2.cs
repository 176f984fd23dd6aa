namespace Cam2d2
{
	/// <summary>
	/// The flag that a part header carries: 0 for a plain part, 8 for one written for its drilling
	/// (as WritePart gets it for drilling by part).
	/// </summary>
	internal static class Condition2
	{
		public const int Generic = 0;
		public const int SpardaLightAluminum5mm = 8;
	}
}
