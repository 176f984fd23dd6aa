using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Intersection points of 2D geometry. "Segment" and "Arc" are bounded by their end points,
	/// "Line" is the infinite line, "Circle" (and "Infinite") the whole circle of an arc. Results
	/// on the ends of an edge are kept within a small tolerance.
	/// </summary>
	public static class Intersect2d
	{
		const double Eps = 1e-9;

		// Points where the infinite carriers (line or circle) of two edges meet; with ends, two
		// lines on one carrier meet at the ends of both edges (bounded, the ends of their overlap).
		static List<Point2d> Carriers(Arc2d a, Arc2d b, bool ends = false)
		{
			List<Point2d> res = new List<Point2d>();
			if (a.Linear && b.Linear)
			{
				Point2d p;
				if (Lines(a.Start, a.End, b.Start, b.End, out p))
					res.Add(p);
				else if (ends && a.Chord > 0 && OnCarrier(a, b.Start) && OnCarrier(a, b.End))
					foreach (Point2d q in new[] { a.Start, a.End, b.Start, b.End })
						if (!res.Exists(r => r.IsEqualTo(q)))
							res.Add(new Point2d(q));
			}
			else if (a.Linear)
				res.AddRange(CircleLinePoints(b.Center, b.Radius, a.Start, a.End));
			else if (b.Linear)
				res.AddRange(CircleLinePoints(a.Center, a.Radius, b.Start, b.End));
			else
				res.AddRange(CirclePoints(a.Center, a.Radius, b.Center, b.Radius));
			return res;
		}

		static bool OnCarrier(Arc2d a, Point2d q)
		{
			double dx = a.End.x - a.Start.x, dy = a.End.y - a.Start.y;
			return Math.Abs((q.x - a.Start.x) * dy - (q.y - a.Start.y) * dx) / a.Chord <= 1e-9 * Math.Max(1, a.Chord);
		}

		static bool Lines(Point2d p1, Point2d p2, Point2d q1, Point2d q2, out Point2d p)
		{
			double t, u;
			p = null;
			if (!LineParams(p1, p2, q1, q2, out t, out u, 1e-12))
				return false;
			p = new Point2d(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t);
			return true;
		}

		// parameters t on p1-p2 and u on q1-q2 of the crossing of the two infinite lines
		static bool LineParams(Point2d p1, Point2d p2, Point2d q1, Point2d q2, out double t, out double u, double tol)
		{
			double dx1 = p2.x - p1.x, dy1 = p2.y - p1.y, dx2 = q2.x - q1.x, dy2 = q2.y - q1.y;
			double den = dx1 * dy2 - dy1 * dx2;
			t = u = 0;
			double l = Math.Sqrt((dx1 * dx1 + dy1 * dy1) * (dx2 * dx2 + dy2 * dy2));
			if (l == 0 || Math.Abs(den) <= tol * l)
				return false;
			double ex = q1.x - p1.x, ey = q1.y - p1.y;
			t = (ex * dy2 - ey * dx2) / den;
			u = (ex * dy1 - ey * dx1) / den;
			return true;
		}

		static List<double> CircleLineParams(Point2d c, double r, Point2d p1, Point2d p2)
		{
			List<double> res = new List<double>();
			double dx = p2.x - p1.x, dy = p2.y - p1.y, fx = p1.x - c.x, fy = p1.y - c.y;
			double a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), cc = fx * fx + fy * fy - r * r;
			if (a == 0)
				return res;
			double disc = b * b - 4 * a * cc;
			if (disc < -Eps * a * r * r)
				return res;
			if (disc <= Eps * a * r * r)
				res.Add(-b / (2 * a));
			else
			{
				double s = Math.Sqrt(disc);
				res.Add((-b - s) / (2 * a));
				res.Add((-b + s) / (2 * a));
			}
			return res;
		}

		static List<Point2d> CircleLinePoints(Point2d c, double r, Point2d p1, Point2d p2)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (double t in CircleLineParams(c, r, p1, p2))
				res.Add(new Point2d(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t));
			return res;
		}

		static List<Point2d> CirclePoints(Point2d c1, double r1, Point2d c2, double r2)
		{
			List<Point2d> res = new List<Point2d>();
			double d = c1.Distance(c2);
			if (d <= Eps * (r1 + r2) || d > r1 + r2 + Eps * (r1 + r2) || d < Math.Abs(r1 - r2) - Eps * (r1 + r2))
				return res;
			double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
			double h2 = r1 * r1 - a * a;
			double h = h2 > 0 ? Math.Sqrt(h2) : 0;
			double ux = (c2.x - c1.x) / d, uy = (c2.y - c1.y) / d;
			Point2d m = new Point2d(c1.x + ux * a, c1.y + uy * a);
			if (h <= Eps * (r1 + r2))
				res.Add(m);
			else
			{
				res.Add(new Point2d(m.x - uy * h, m.y + ux * h));
				res.Add(new Point2d(m.x + uy * h, m.y - ux * h));
			}
			return res;
		}

		static bool OnEdge(Arc2d a, Point2d p)
		{
			double tol = 1e-9 * Math.Max(1, a.Chord);
			if (a.Linear)
			{
				double t = new Line2d(a.Start, a.End).Param(p);
				return t >= -tol && t <= 1 + tol;
			}
			return a.Distance(p) <= 1e-7 * Math.Max(1, a.Radius);
		}

		static List<Point2d> Filter(List<Point2d> pts, Arc2d a, Arc2d b)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Point2d p in pts)
				if ((a == null || OnEdge(a, p)) && (b == null || OnEdge(b, p)))
					res.Add(p);
			return res;
		}

		static Arc2d Edge(Line2d l)
		{
			return Arc2d.CreateFromLine(l);
		}

		static Arc2d FullCircle(Circle2d c)
		{
			return new Arc2d(c.Center.Polar(0, c.Radius), c.Center.Polar(Math.PI, c.Radius), 1.0);
		}

		// ---- edges ----

		public static List<Point2d> ArcArc(Arc2d a, Arc2d b)
		{
			return Filter(Carriers(a, b, true), a, b);
		}

		/// <summary>
		/// Number of crossings of the two edges (0 to 2), the points in p1 and p2.
		/// </summary>
		public static int ArcArc(Arc2d a, Arc2d b, out Point2d p1, out Point2d p2)
		{
			return Two(ArcArc(a, b), out p1, out p2);
		}

		static int Two(List<Point2d> pts, out Point2d p1, out Point2d p2)
		{
			p1 = pts.Count > 0 ? pts[0] : null;
			p2 = pts.Count > 1 ? pts[1] : null;
			return pts.Count;
		}

		/// <summary>
		/// Crossings of the carriers of both edges: lines unbounded, arcs as full circles.
		/// </summary>
		public static List<Point2d> ArcArcInfiniteInfinite(Arc2d a, Arc2d b)
		{
			return Carriers(a, b);
		}

		/// <summary>
		/// Crossings of the edge with the infinite line.
		/// </summary>
		public static List<Point2d> ArcLine(Arc2d a, Line2d l)
		{
			return Filter(Carriers(a, Edge(l)), a, null);
		}

		public static int ArcLine(Arc2d a, Line2d l, ref Point2d p1, ref Point2d p2)
		{
			return Two(ArcLine(a, l), out p1, out p2);
		}

		public static List<Point2d> ArcSegment(Arc2d a, Line2d l)
		{
			Arc2d e = Edge(l);
			return Filter(Carriers(a, e, true), a, e);
		}

		public static List<Point2d> ArcCircle(Arc2d a, Circle2d c)
		{
			return Filter(Carriers(a, FullCircle(c)), a, null);
		}

		/// <summary>
		/// Crossings of the two full circles (arcs count as their circles).
		/// </summary>
		public static List<Point2d> CircleCircle(ICircular2d a, ICircular2d b)
		{
			return CirclePoints(a.Center, a.Radius, b.Center, b.Radius);
		}

		/// <summary>
		/// Crossings of the full circle with the infinite line.
		/// </summary>
		public static List<Point2d> CircleLine(ICircular2d c, Line2d l)
		{
			return CircleLinePoints(c.Center, c.Radius, l.Start, l.End);
		}

		public static List<Point2d> CircleSegment(Circle2d c, Line2d l)
		{
			return Filter(CircleLinePoints(c.Center, c.Radius, l.Start, l.End), Edge(l), null);
		}

		/// <summary>
		/// Parameters on the line (0 at Start, 1 at End) where it crosses the circle; the count.
		/// </summary>
		public static int CircleLineParametric(Circle2d c, Line2d l, out double t1, out double t2)
		{
			List<double> ts = CircleLineParams(c.Center, c.Radius, l.Start, l.End);
			t1 = ts.Count > 0 ? ts[0] : 0;
			t2 = ts.Count > 1 ? ts[1] : t1;
			return ts.Count;
		}

		/// <summary>
		/// Crossing of the two infinite lines; false when they are parallel.
		/// </summary>
		public static bool LineLine(Line2d a, Line2d b, out Point2d p)
		{
			return Lines(a.Start, a.End, b.Start, b.End, out p);
		}

		public static List<Point2d> LineLine(Line2d a, Line2d b)
		{
			List<Point2d> res = new List<Point2d>();
			Point2d p;
			if (LineLine(a, b, out p))
				res.Add(p);
			return res;
		}

		/// <summary>
		/// Parameters of the crossing of the infinite lines on each (0 at Start, 1 at End); false
		/// when they are parallel within tol.
		/// </summary>
		public static bool LineLineParametric(Line2d a, Line2d b, out double t1, out double t2, double tol = 1e-12)
		{
			return LineParams(a.Start, a.End, b.Start, b.End, out t1, out t2, tol);
		}

		public static bool SegmentSegment(Line2d a, Line2d b, out Point2d p)
		{
			List<Point2d> pts = ArcSegment(Edge(a), b);
			p = pts.Count > 0 ? pts[0] : null;
			return p != null;
		}

		public static bool SegmentSegment(Line2d a, Line2d b)
		{
			Point2d p;
			return SegmentSegment(a, b, out p);
		}

		/// <summary>
		/// Crossing of the segment with the infinite line.
		/// </summary>
		public static bool SegmentLine(Line2d seg, Line2d l, out Point2d p)
		{
			List<Point2d> pts = ArcLine(Edge(seg), l);
			p = pts.Count > 0 ? pts[0] : null;
			return p != null;
		}

		public static List<Point2d> SegmentLine(Line2d seg, Line2d l)
		{
			return ArcLine(Edge(seg), l);
		}

		/// <summary>
		/// Crossing of the rays from p1 along v1 and from p2 along v2.
		/// </summary>
		public static bool RayRay(Point2d p1, Vector2d v1, Point2d p2, Vector2d v2, out Point2d p)
		{
			double t, u;
			p = null;
			if (!LineParams(p1, p1 + v1, p2, p2 + v2, out t, out u, 1e-12) || t < -Eps || u < -Eps)
				return false;
			p = p1 + v1 * t;
			return true;
		}

		// ---- polygons and regions ----

		static int Collect(IEnumerable<Arc2d> edges, Func<Arc2d, List<Point2d>> f, List<Point2d> res)
		{
			int n = 0;
			foreach (Arc2d e in edges)
				foreach (Point2d p in f(e))
				{
					bool dup = false;
					foreach (Point2d q in res)
						if (q.IsEqualTo(p, 1e-9))
							dup = true;
					if (!dup)
					{
						res.Add(p);
						n++;
					}
				}
			return n;
		}

		public static List<Point2d> PolyPoly(Poly2d a, Poly2d b)
		{
			List<Point2d> res = new List<Point2d>();
			Extents2d eb = b.Extents;
			foreach (Arc2d ea in a)
				if (ea.Extents.Overlaps(eb))
					Collect(b, e => ArcArc(ea, e), res);
			return res;
		}

		/// <summary>
		/// Length parameters on a (0 to 1) where b crosses it, sorted, those closer than tol
		/// merged.
		/// </summary>
		public static List<double> PolyPolyParametric(Poly2d a, Poly2d b, double tol)
		{
			List<double> ts = new List<double>();
			foreach (Point2d p in PolyPoly(a, b))
				ts.Add(a.Param(p));
			return Calc.Unique(ts, tol);
		}

		public static List<Point2d> PolyPoly(Poly2d a, Region2d b)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Poly2d p in b)
				res.AddRange(PolyPoly(a, p));
			return res;
		}

		/// <summary>
		/// Crossings of the polygon with the infinite line, added to res; the count added.
		/// </summary>
		public static int PolyLine(Poly2d p, Line2d l, List<Point2d> res)
		{
			return Collect(p, e => ArcLine(e, l), res);
		}

		public static int PolySegment(Poly2d p, Line2d l, List<Point2d> res)
		{
			return Collect(p, e => ArcSegment(e, l), res);
		}

		public static int PolyArc(Poly2d p, Arc2d a, List<Point2d> res)
		{
			return Collect(p, e => ArcArc(e, a), res);
		}

		public static List<Point2d> PolyCircle(Poly2d p, Circle2d c)
		{
			List<Point2d> res = new List<Point2d>();
			Collect(p, e => ArcCircle(e, c), res);
			return res;
		}

		/// <summary>
		/// Points where edges of the polygon that are not neighbours cross; added to res.
		/// </summary>
		public static int PolySelfIntersect(Poly2d p, List<Point2d> res)
		{
			int n = p.EdgeCount, cnt = 0;
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					bool neighbours = j == i + 1 || (p.Closed && i == 0 && j == n - 1);
					if (neighbours)
						continue;
					Arc2d a = p.Arc(i), b = p.Arc(j);
					cnt += Collect(new Arc2d[] { a }, e => ArcArc(e, b), res);
				}
			return cnt;
		}

		public static int RegionPoly(Region2d r, Poly2d p, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d q in r)
				n += Collect(q, e => PolyArcList(p, e), res);
			return n;
		}

		static List<Point2d> PolyArcList(Poly2d p, Arc2d a)
		{
			List<Point2d> l = new List<Point2d>();
			PolyArc(p, a, l);
			return l;
		}

		public static int RegionRegion(Region2d a, Region2d b, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in b)
				n += RegionPoly(a, p, res);
			return n;
		}

		public static int RegionArc(Region2d r, Arc2d a, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in r)
				n += PolyArc(p, a, res);
			return n;
		}

		public static int RegionLine(Region2d r, Line2d l, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in r)
				n += PolySegment(p, l, res);
			return n;
		}

		// ---- ellipses, through a fine polygon ----

		static Poly2d Fine(Ellipse2d e)
		{
			return e.Flatten(Math.Max(e.MajorRadius, 1e-9) * 1e-7);
		}

		public static List<Point2d> EllipseEllipse(Ellipse2d a, Ellipse2d b)
		{
			return PolyPoly(Fine(a), Fine(b));
		}

		public static List<Point2d> EllipseLine(Ellipse2d e, Line2d l)
		{
			List<Point2d> res = new List<Point2d>();
			PolySegment(Fine(e), l, res);
			return res;
		}

		public static List<Point2d> EllipseArc(Ellipse2d e, Arc2d a)
		{
			List<Point2d> res = new List<Point2d>();
			PolyArc(Fine(e), a, res);
			return res;
		}

		public static List<Point2d> PolyEllipse(Poly2d p, Ellipse2d e)
		{
			return PolyPoly(p, Fine(e));
		}

		public static List<Point2d> RegionEllipse(Region2d r, Ellipse2d e)
		{
			return PolyPoly(Fine(e), r);
		}
	}
}
