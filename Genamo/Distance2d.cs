using System;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Smallest distances between 2D geometry. With filled set, closed outlines count as the area
	/// they enclose: one inside the other is 0 away.
	/// </summary>
	public static class Distance2d
	{
		public static double ArcArc(Arc2d a, Arc2d b, bool filled)
		{
			return ClosestPoints2d.ArcArc(a, b, filled).Length;
		}

		public static double PolyPoly(Poly2d a, Poly2d b, bool filled)
		{
			if (filled && (Holds(a, b) || Holds(b, a)))
				return 0;
			double d = double.MaxValue;
			Extents2d eb = b.Extents;
			foreach (Arc2d ea in a)
			{
				if (eb.Distance(ea.Extents.Center) - ea.Extents.Width - ea.Extents.Height > d)
					continue;
				foreach (Arc2d e in b)
					d = Math.Min(d, ArcArc(ea, e, false));
			}
			if (a.EdgeCount == 0 && a.NodeCount > 0)
				d = Math.Min(d, b.Distance(a.Start));
			if (b.EdgeCount == 0 && b.NodeCount > 0)
				d = Math.Min(d, a.Distance(b.Start));
			return d;
		}

		// a closed outline holding a node of the other
		static bool Holds(Poly2d outer, Poly2d inner)
		{
			return outer.Closed && outer.NodeCount > 1 && inner.NodeCount > 0 && outer.Inside(inner.Start);
		}

		public static double RegionPoly(Region2d r, Poly2d p, bool filled)
		{
			if (filled && ((p.NodeCount > 0 && r.Inside(p.Start)) || (p.Closed && FirstStart(r, s => p.Inside(s)))))
				return 0;
			double d = double.MaxValue;
			foreach (Poly2d q in r)
				d = Math.Min(d, PolyPoly(q, p, false));
			return d;
		}

		static bool FirstStart(Region2d r, Func<Point2d, bool> f)
		{
			foreach (Poly2d q in r)
				if (q.NodeCount > 0 && f(q.Start))
					return true;
			return false;
		}

		public static double RegionRegion(Region2d a, Region2d b, bool filled)
		{
			double d = double.MaxValue;
			foreach (Poly2d p in b)
				d = Math.Min(d, RegionPoly(a, p, false));
			if (filled && (FirstStart(a, s => b.Inside(s)) || FirstStart(b, s => a.Inside(s))))
				return 0;
			return d;
		}

		/// <summary>
		/// Gap between two boxes, 0 when they overlap or touch.
		/// </summary>
		public static double ExtentsExtents(Extents2d a, Extents2d b)
		{
			double dx = Math.Max(0, Math.Max(a.Left - b.Right, b.Left - a.Right));
			double dy = Math.Max(0, Math.Max(a.Bottom - b.Top, b.Bottom - a.Top));
			return Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
