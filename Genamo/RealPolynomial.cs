using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Real roots of polynomials.
	/// </summary>
	public static class RealPolynomial
	{
		/// <summary>
		/// Real roots of a x^3 + b x^2 + c x + d = 0 (a quadratic or linear equation when the
		/// leading coefficients are within tol of 0), sorted.
		/// </summary>
		public static double[] SolveCubic(double a, double b, double c, double d, double tol)
		{
			List<double> res = new List<double>();
			if (Math.Abs(a) <= tol)
				Calc.SolveQuadric(b, c, d, res, tol);
			else
			{
				// depressed cubic t^3 + p t + q = 0 with x = t - b / 3a
				double bb = b / a, cc = c / a, dd = d / a;
				double p = cc - bb * bb / 3, q = 2 * bb * bb * bb / 27 - bb * cc / 3 + dd;
				double shift = -bb / 3;
				double disc = q * q / 4 + p * p * p / 27;
				if (disc > 1e-14)
				{
					double s = Math.Sqrt(disc);
					res.Add(Cbrt(-q / 2 + s) + Cbrt(-q / 2 - s) + shift);
				}
				else if (disc >= -1e-14 && Math.Abs(p) < 1e-12)
					res.Add(shift);
				else if (disc >= -1e-14)
				{
					// a double root and a single one
					res.Add(3 * q / p + shift);
					res.Add(-3 * q / (2 * p) + shift);
				}
				else
				{
					double r = 2 * Math.Sqrt(-p / 3);
					double phi = Math.Acos(Math.Max(-1, Math.Min(1, 3 * q / (p * r))));
					for (int k = 0; k < 3; k++)
						res.Add(r * Math.Cos(phi / 3 - 2 * Math.PI * k / 3) + shift);
				}
			}
			res.Sort();
			return res.ToArray();
		}

		static double Cbrt(double x)
		{
			return x < 0 ? -Math.Pow(-x, 1.0 / 3) : Math.Pow(x, 1.0 / 3);
		}
	}
}
