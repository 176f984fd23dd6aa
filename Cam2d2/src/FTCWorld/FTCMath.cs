/*
 * Scalar helpers for shaping, clamping and interpolating values; RidgeFbm uses Clamp. Bias and
 * Gain take the shaping parameter first and the input second, while the Original variants take the
 * input first.
 */
using System;

namespace FTCWorld
{
    public class FTCMath
    {
        public static double Bias(double a, double b)
        {
		    // A shaping parameter near 0 or 1 snaps the result to 0 or 1. With a = 0.5 the factor
		    // 1/a - 2 is zero and b comes back unchanged; with a = 0.25 and b = 0.5 the result is
		    // 0.5 / (2 * 0.5 + 1) = 0.25.
		    if (a < 0.001f) return 0.0;
		    if (a > 0.999f) return 1.0;
            return b / (((1.0 / a - 2) * (1.0 - b)) + 1.0);
        }

		static public double Gain(double a, double b)
		{
			if(a<0.001f) return 0.0;
			if(a>0.999f) return 1.0;
			if(b < 0.5)
			{
				return b / ((1.0 / a - 2) * (1.0 - 2 * b) + 1.0);
			}
			else
			{
				return ((1 / a - 2) * (1 - 2 * b) - b) / ((1 / a - 2) * (1 - 2 * b) - 1);
			}
		}

        //Bias and Gain functions using original constants
        public static double BiasOriginal(double a, double b)
        {
            // With b = 0.5 the exponent is 1, so a is returned unchanged.
            return Math.Pow(a, System.Math.Log(b) / System.Math.Log(0.5));
        }

        static public double GainOriginal(double a, double b)
        {
            double p = System.Math.Log(1.0 - b) / System.Math.Log(0.5);

            if (a < 0.001f)
                return 0;
            else if (a > 0.999f)
                return 1.0;
            if (a < 0.5)
                return Math.Pow(2 * a, p) / 2;
            else
                return 1.0 - System.Math.Pow(2 * (1.0 - a), p) / 2;
        }

        public static double Clamp(double p, double min, double max)
        {
            if (p < min)
                p = min;
            else if (p > max)
                p = max;
            return p;
        }

        public static int Clamp(int p, int min, int max)
        {
            if (p < min)
                p = min;
            else if (p > max)
                p = max;
            return p;
        }

        public static double Lerp(double t, double a, double b)
        {
            return a + t * (b - a);
        }

        /// <summary>
        /// Cubic through four equally spaced samples placed at x = -1, 0, 1 and 2, so x = 0 gives
        /// v1 and x = 1 gives v2. For example, at x = 2 every term but c cancels, giving c + v1 =
        /// v3.
        /// </summary>
        public static double Berp(double v0, double v1, double v2, double v3, double x)
        {
            double a = v0 - v1;
            double b = v2 - v1;
            double c = v3 - v1;

            double q = (-1.0f/3.0f) * a + (1) * b + (-1.0f/6.0f) * c;
            double w = (1.0/2.0) * a + ( 1.0/2.0) * b + 0;
            double e = (-1.0f/6.0f) * a + (-1.0/2.0) * b + (1.0f/6.0f) * c;
            double r = v1;

            return q * x + w * x * x + e * x * x * x + r;
        }
    }
}
