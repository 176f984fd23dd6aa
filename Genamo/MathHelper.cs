namespace DALVEREX.Genamo
{
	/// <summary>
	/// Degree and radian conversion.
	/// </summary>
	public static class MathHelper
	{
		public const double DegToRad = System.Math.PI / 180;
		public const double RadToDeg = 180 / System.Math.PI;

		public static double ToRad(double degrees)
		{
			return degrees * DegToRad;
		}
	}
}
