using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Convex hulls of points and outlines (nodes only, so arcs should be flattened first).
	/// </summary>
	public static class ConvexHull2d
	{
		/// <summary>
		/// The hull points, counter clockwise.
		/// </summary>
		public static List<Point2d> GrahamScan(List<Point2d> pts)
		{
			return Calc.ConvexHull(pts);
		}

		public static Poly2d GrahamScan(Poly2d p)
		{
			return Closed(Calc.ConvexHull(p.ToPoints()));
		}

		public static Poly2d GrahamScan(Region2d r)
		{
			return Closed(Calc.ConvexHull(r.GetPoints()));
		}

		/// <summary>
		/// Hull of the two point sets together, as a closed polygon.
		/// </summary>
		public static Poly2d GrahamScanPoly(List<Point2d> a, List<Point2d> b)
		{
			List<Point2d> all = new List<Point2d>(a);
			all.AddRange(b);
			return Closed(Calc.ConvexHull(all));
		}

		static Poly2d Closed(List<Point2d> pts)
		{
			Poly2d p = new Poly2d(pts);
			p.Closed = true;
			return p;
		}

		/// <summary>
		/// The pockets: what the hull covers and the polygon does not.
		/// </summary>
		public static List<Poly2d> ConcaveParts(Poly2d hull, Poly2d p)
		{
			return new Region2d(hull).Difference(new Region2d(p)).Polys;
		}
	}
}
