namespace DALVEREX.Genamo
{
	/// <summary>
	/// Degrees written as 90.0.deg() for radians.
	/// </summary>
	public static class AngleExtensions
	{
		public static double deg(this double degrees)
		{
			return degrees * Calc.Deg2Rad;
		}

		public static double deg(this int degrees)
		{
			return degrees * Calc.Deg2Rad;
		}

		public static double ToRadians(this double degrees)
		{
			return degrees * Calc.Deg2Rad;
		}
	}
}
