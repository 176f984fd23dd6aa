/*
 * Static conversions between RGB, HSB, CMYK and gray for components in 0..1, returning results
 * through out parameters.
 */
using System;

namespace PSN
{
	/// <summary>
	/// Conversions between the color models, as the PostScript Language Reference gives them.
	/// </summary>
	internal static class ConvertColor
	{
		internal static void HSB2RGB(double h, double s, double v, out double r, out double g, out double b)
		{
			// Hue wraps to 0..1 by dropping its integer part and is then scaled to six sectors.
			// Example h 0.5, s 1, v 1: sector 3, f 0, giving r 0, g 1, b 1.
			double hh = (h - Math.Floor(h)) * 6;
			int i = (int)Math.Floor(hh);
			double f = hh - i;
			double p = v * (1 - s);
			double q = v * (1 - s * f);
			double t = v * (1 - s * (1 - f));
			switch (i)
			{
				case 0: r = v; g = t; b = p; break;
				case 1: r = q; g = v; b = p; break;
				case 2: r = p; g = v; b = t; break;
				case 3: r = p; g = q; b = v; break;
				case 4: r = t; g = p; b = v; break;
				default: r = v; g = p; b = q; break;
			}
		}

		internal static void RGB2HSB(double r, double g, double b, out double h, out double s, out double v)
		{
			double max = Math.Max(r, Math.Max(g, b));
			double min = Math.Min(r, Math.Min(g, b));
			double d = max - min;
			v = max;
			s = max > 0 ? d / max : 0;
			if (d <= 0) { h = 0; return; }
			// Hue comes from the sector of the largest component, and a negative result wraps by
			// adding 1. Example: r 1, g 0, b 0.5 gives -0.5 / 6 + 1, about 0.917.
			if (max == r) h = (g - b) / d;
			else if (max == g) h = 2 + (b - r) / d;
			else h = 4 + (r - g) / d;
			h /= 6;
			if (h < 0) h += 1;
		}

		internal static void CMYK2RGB(double c, double m, double y, double k, out double r, out double g, out double b)
		{
			// The sum is clamped at 1, so no output drops below 0.
			r = 1 - Math.Min(1, c + k);
			g = 1 - Math.Min(1, m + k);
			b = 1 - Math.Min(1, y + k);
		}

		/// <summary>
		/// Black generation takes the common part; undercolor removal takes it out of c, m and y.
		/// </summary>
		internal static void RGB2CMYK(double r, double g, double b, out double c, out double m, out double y, out double k)
		{
			c = 1 - r;
			m = 1 - g;
			y = 1 - b;
			k = Math.Min(c, Math.Min(m, y));
			// Example: r 0.2, g 0.5, b 0.8 gives c 0.8, m 0.5, y 0.2 and k 0.2, leaving c 0.6, m
			// 0.3, y 0.
			c -= k;
			m -= k;
			y -= k;
		}

		internal static void RGB2Gray(double r, double g, double b, out double gray)
		{
			// The weights add up to 1, so white maps to 1 and black to 0.
			gray = 0.3 * r + 0.59 * g + 0.11 * b;
		}
	}
}
