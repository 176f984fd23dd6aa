using System;

namespace DALVEREX.Genamo
{
	public static class Calc
	{
		/// <summary>
		/// Maps x from the range min..max linearly to the range a..b.
		/// </summary>
		public static double Map(double x, double min, double max, double a, double b)
		{
			return a + (x - min) * (b - a) / (max - min);
		}

		/// <summary>
		/// An open polygon through the curve f from parameter t1 to t2: a span is halved until its
		/// middle point lies within acc of the chord.
		/// </summary>
		public static Poly2d Flatten(double t1, double t2, double acc, Func<double, Point2d> f)
		{
			Poly2d res = new Poly2d();
			Point2d p1 = f(t1);
			res.Add(p1);
			Flatten(t1, t2, p1, f(t2), acc, f, res, 0);
			return res;
		}

		static void Flatten(double t1, double t2, Point2d p1, Point2d p2, double acc, Func<double, Point2d> f, Poly2d res, int depth)
		{
			double tm = (t1 + t2) * 0.5;
			Point2d pm = f(tm);
			// the first levels always split, so a curve that returns to its chord midpoint is not missed
			if (depth < 16 && (depth < 2 || SegmentDistance(pm, p1, p2) > acc))
			{
				Flatten(t1, tm, p1, pm, acc, f, res, depth + 1);
				Flatten(tm, t2, pm, p2, acc, f, res, depth + 1);
			}
			else
				res.Add(p2);
		}

		/// <summary>
		/// Distance from p to the segment a-b.
		/// </summary>
		public static double SegmentDistance(Point2d p, Point2d a, Point2d b)
		{
			double dx = b.x - a.x, dy = b.y - a.y;
			double l2 = dx * dx + dy * dy;
			double t = l2 == 0 ? 0 : ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2;
			t = Math.Max(0, Math.Min(1, t));
			return p.Distance(new Point2d(a.x + dx * t, a.y + dy * t));
		}
	}
}
