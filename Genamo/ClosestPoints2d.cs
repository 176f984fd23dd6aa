using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// The two nearest points of two pieces of geometry, as a line from the first to the second.
	/// </summary>
	public static class ClosestPoints2d
	{
		/// <summary>
		/// Nearest points of two edges: a crossing, or the best of the end points projected on the
		/// other edge and the points where the edges face each other (along the line between arc
		/// centers, or from an arc's center square to a line). filled is not needed for edges.
		/// </summary>
		public static Line2d ArcArc(Arc2d a, Arc2d b, bool filled)
		{
			List<Point2d> x = Intersect2d.ArcArc(a, b);
			if (x.Count > 0)
				return new Line2d(x[0], x[0]);
			List<Point2d> ca = new List<Point2d> { a.Start, a.End }, cb = new List<Point2d> { b.Start, b.End };
			if (!a.Linear)
				Facing(a, b, ca);
			if (!b.Linear)
				Facing(b, a, cb);
			Line2d best = null;
			foreach (Point2d p in ca)
				best = Better(best, p, b.ClosestPoint(p));
			foreach (Point2d q in cb)
				best = Better(best, a.ClosestPoint(q), q);
			return best;
		}

		// points of arc a that face the other edge
		static void Facing(Arc2d a, Arc2d other, List<Point2d> res)
		{
			Point2d c = a.Center;
			Point2d target = other.Linear ? new Line2d(other.Start, other.End).ClosestPoint(c) : other.Center;
			if (target.IsEqualTo(c, 0))
				return;
			double ang = c.Angle(target);
			foreach (double t in new double[] { ang, ang + Math.PI })
			{
				Point2d p = c.Polar(t, a.Radius);
				if (a.IsCirclePointOnArc(p))
					res.Add(p);
			}
		}

		static Line2d Better(Line2d best, Point2d p, Point2d q)
		{
			if (best == null || p.Distance(q) < best.Length)
				return new Line2d(p, q);
			return best;
		}

		public static Line2d PolyPoly(Poly2d a, Poly2d b)
		{
			Line2d best = null;
			foreach (Arc2d ea in a)
				foreach (Arc2d eb in b)
				{
					Line2d l = ArcArc(ea, eb, false);
					if (best == null || l.Length < best.Length)
						best = l;
				}
			return best;
		}

		/// <summary>
		/// Nearest points of the two polygons among the pairs at least min and at most max apart;
		/// null when there is no such pair.
		/// </summary>
		public static Line2d PolyPoly2(Poly2d a, Poly2d b, double min, double max)
		{
			Line2d best = null;
			foreach (Arc2d ea in a)
				foreach (Arc2d eb in b)
				{
					Line2d l = ArcArc(ea, eb, false);
					double d = l.Length;
					if (d >= min && d <= max && (best == null || d < best.Length))
						best = l;
				}
			return best;
		}
	}
}
