using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// Thins a polyline's nodes.
	/// </summary>
	internal static class PolygonSimplification
	{
		/// <summary>
		/// Drops at most numSteps nodes, one at a time: each time the node nearest to the straight
		/// line between its neighbours, while that distance is below dist. Arcs become straight
		/// edges; the ends of an open poly stay.
		/// </summary>
		public static Poly2d Calculate(Poly2d p, int numSteps, double dist)
		{
			List<Point2d> pts = p.ToPoints();
			int min = p.Closed ? 3 : 2;
			for (int step = 0; step < numSteps && pts.Count > min; step++)
			{
				int best = -1;
				double bestd = dist;
				int n = pts.Count;
				for (int i = p.Closed ? 0 : 1; i < (p.Closed ? n : n - 1); i++)
				{
					double d = new Line2d(pts[(i + n - 1) % n], pts[(i + 1) % n]).Distance(pts[i]);
					if (d < bestd)
					{
						bestd = d;
						best = i;
					}
				}
				if (best < 0)
					break;
				pts.RemoveAt(best);
			}
			Poly2d res = new Poly2d();
			foreach (Point2d pt in pts)
				res.Add(pt);
			res.Closed = p.Closed;
			return res;
		}
	}
}
