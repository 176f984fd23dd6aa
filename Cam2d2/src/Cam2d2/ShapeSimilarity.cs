using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// How far two closed outlines are apart in shape, whatever their place and size.
	/// </summary>
	internal static class ShapeSimilarity
	{
		/// <summary>
		/// Both outlines are moved to their centroids and scaled to unit area; a is turned in steps
		/// of a degree and the mean distance of its nodes to b's outline taken at each. Returns the
		/// lowest mean (0 for like shapes); angle is the turn (radians, about a's centroid) that
		/// gives it.
		/// </summary>
		public static double Calculate(Poly2d a, Poly2d b, out double angle)
		{
			List<Point2d> pts = Normalized(a).ToPoints();
			Poly2d nb = Normalized(b);
			double best = double.MaxValue;
			angle = 0;
			for (int deg = 0; deg < 360 && pts.Count > 0; deg++)
			{
				double r = deg * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r), sum = 0;
				foreach (Point2d p in pts)
					sum += nb.Distance(new Point2d(p.x * c - p.y * s, p.x * s + p.y * c));
				if (sum / pts.Count < best)
				{
					best = sum / pts.Count;
					angle = r;
				}
			}
			return best;
		}

		static Poly2d Normalized(Poly2d p)
		{
			Poly2d res = new Poly2d(p);
			Point2d c = res.Centroid;
			double area = Math.Abs(res.Area);
			res.Transform(Matrix2d.CreateTranslation(-c.x, -c.y) * Matrix2d.CreateScaling(area > 0 ? 1 / Math.Sqrt(area) : 1));
			return res;
		}
	}
}
