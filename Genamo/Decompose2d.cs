using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Splits a region into simple pieces. Triangulate: the region's area as triangles (arcs
	/// flattened), each outline with the holes inside it; a region it can't cut throws.
	/// </summary>
	public class Decompose2d
	{
		/// <summary>
		/// The tolerance arcs are flattened to.
		/// </summary>
		public double FlattenTolerance = 0.01;

		public Region2d Triangulate(Region2d r)
		{
			List<List<Point2d>> rings = new List<List<Point2d>>();
			foreach (Poly2d p in r.Polys)
			{
				List<Point2d> pts = Ring(p);
				if (pts.Count >= 3)
					rings.Add(pts);
			}

			// a ring inside an odd number of others is a hole of the smallest ring holding it
			int n = rings.Count;
			int[] depth = new int[n];
			int[] owner = new int[n];
			for (int i = 0; i < n; i++)
			{
				owner[i] = -1;
				for (int j = 0; j < n; j++)
				{
					if (i == j || !Inside(rings[i][0], rings[j]))
						continue;
					depth[i]++;
					if (owner[i] < 0 || Math.Abs(Area(rings[j])) < Math.Abs(Area(rings[owner[i]])))
						owner[i] = j;
				}
			}

			Region2d res = new Region2d();
			for (int i = 0; i < n; i++)
			{
				if (depth[i] % 2 == 1)
					continue;
				List<Point2d> outer = new List<Point2d>(rings[i]);
				if (Area(outer) < 0)
					outer.Reverse();
				List<List<Point2d>> holes = new List<List<Point2d>>();
				for (int h = 0; h < n; h++)
				{
					if (owner[h] != i || depth[h] % 2 == 0)
						continue;
					List<Point2d> hole = new List<Point2d>(rings[h]);
					if (Area(hole) > 0)
						hole.Reverse();
					holes.Add(hole);
				}
				// holes are joined from the one reaching furthest right, each to an outline point
				// that the joining segment reaches without crossing an edge
				holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
				foreach (List<Point2d> hole in holes)
					Bridge(outer, hole, holes);
				foreach (Poly2d t in EarClip(outer))
					res.Polys.Add(t);
			}
			return res;
		}

		/// <summary>
		/// The region's area as convex (so y-monotone) counter clockwise pieces: the triangles of
		/// Triangulate joined across shared edges while the joined piece stays convex.
		/// </summary>
		public Region2d YMonotonePieces(Region2d r)
		{
			List<List<Point2d>> pieces = new List<List<Point2d>>();
			foreach (Poly2d t in Triangulate(r).Polys)
				pieces.Add(new List<Point2d>(t.ToPoints()));
			bool merged = true;
			while (merged)
			{
				merged = false;
				for (int a = 0; a < pieces.Count && !merged; a++)
					for (int b = a + 1; b < pieces.Count && !merged; b++)
					{
						List<Point2d> m = Join(pieces[a], pieces[b]);
						if (m == null)
							continue;
						pieces[a] = m;
						pieces.RemoveAt(b);
						merged = true;
					}
			}
			Region2d res = new Region2d();
			foreach (List<Point2d> pc in pieces)
			{
				Poly2d p = new Poly2d();
				foreach (Point2d q in pc)
					p.Add(q.x, q.y);
				p.Closed = true;
				res.Polys.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The two counter clockwise pieces joined across an edge they share (walked one way in
		/// each), or null when they share none or the joined piece is not convex.
		/// </summary>
		static List<Point2d> Join(List<Point2d> pa, List<Point2d> pb)
		{
			int na = pa.Count, nb = pb.Count;
			for (int i = 0; i < na; i++)
			{
				Point2d u = pa[i], v = pa[(i + 1) % na];
				for (int j = 0; j < nb; j++)
				{
					if (pb[j].Distance(v) > 1e-12 || pb[(j + 1) % nb].Distance(u) > 1e-12)
						continue;
					List<Point2d> m = new List<Point2d>();
					for (int k = 1; k <= na; k++)
						m.Add(pa[(i + k) % na]);
					for (int k = 2; k < nb; k++)
						m.Add(pb[(j + k) % nb]);
					for (int k = 0; k < m.Count; k++)
						if (Cross(m[(k + m.Count - 1) % m.Count], m[k], m[(k + 1) % m.Count]) < -1e-12)
							return null;
					return m;
				}
			}
			return null;
		}

		List<Point2d> Ring(Poly2d p)
		{
			List<Point2d> pts = new List<Point2d>();
			foreach (Point2d q in p.Flatten(FlattenTolerance, FlattenMode.Arc).ToPoints())
			{
				if (pts.Count == 0 || pts[pts.Count - 1].Distance(q) > 1e-9)
					pts.Add(new Point2d(q.x, q.y));
			}
			if (pts.Count > 1 && pts[0].Distance(pts[pts.Count - 1]) <= 1e-9)
				pts.RemoveAt(pts.Count - 1);
			return pts;
		}

		static double Area(List<Point2d> pts)
		{
			double a = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				Point2d p = pts[i], q = pts[(i + 1) % pts.Count];
				a += p.x * q.y - q.x * p.y;
			}
			return a / 2;
		}

		static double MaxX(List<Point2d> pts)
		{
			double m = double.MinValue;
			foreach (Point2d p in pts)
				m = Math.Max(m, p.x);
			return m;
		}

		static bool Inside(Point2d p, List<Point2d> ring)
		{
			bool inside = false;
			for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
			{
				Point2d a = ring[i], b = ring[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
					inside = !inside;
			}
			return inside;
		}

		static double Cross(Point2d o, Point2d a, Point2d b)
		{
			return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
		}

		static bool SegmentsCross(Point2d a, Point2d b, Point2d c, Point2d d)
		{
			double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
			return ((d1 > 1e-12 && d2 < -1e-12) || (d1 < -1e-12 && d2 > 1e-12)) &&
				((d3 > 1e-12 && d4 < -1e-12) || (d3 < -1e-12 && d4 > 1e-12));
		}

		// p lies on the segment a-b between its ends (where a cut would touch a corner it passes)
		static bool Through(Point2d a, Point2d b, Point2d p)
		{
			return Math.Abs(Cross(a, b, p)) <= 1e-12 && (p - a).Dot(b - a) > 1e-12 && (p - b).Dot(a - b) > 1e-12;
		}

		static bool CrossesAny(Point2d a, Point2d b, List<Point2d> ring)
		{
			for (int i = 0; i < ring.Count; i++)
				if (SegmentsCross(a, b, ring[i], ring[(i + 1) % ring.Count]) || Through(a, b, ring[i]))
					return true;
			return false;
		}

		/// <summary>
		/// Joins the hole into the outline by a cut from the hole's rightmost point to the nearest
		/// outline point it sees, walked there and back.
		/// </summary>
		static void Bridge(List<Point2d> outer, List<Point2d> hole, List<List<Point2d>> holes)
		{
			int hi = 0;
			for (int i = 1; i < hole.Count; i++)
				if (hole[i].x > hole[hi].x)
					hi = i;
			Point2d hp = hole[hi];
			int best = -1;
			double bestd = double.MaxValue;
			for (int i = 0; i < outer.Count; i++)
			{
				double d = outer[i].Distance(hp);
				// nor may it set out through the hole itself (along a diagonal of it), nor reach a
				// point that an earlier cut doubled from the side where it doesn't belong
				if (d >= bestd || CrossesAny(hp, outer[i], outer) || Inside(hp + (outer[i] - hp) * 1e-6, hole) || !InWedge(outer, i, hp))
					continue;
				bool blocked = false;
				foreach (List<Point2d> h in holes)
					if (CrossesAny(hp, outer[i], h))
					{
						blocked = true;
						break;
					}
				if (blocked)
					continue;
				best = i;
				bestd = d;
			}
			if (best < 0)
				throw new InvalidOperationException("Decompose2d: a hole can't be joined to its outline");
			List<Point2d> merged = new List<Point2d>();
			for (int i = 0; i <= best; i++)
				merged.Add(outer[i]);
			for (int k = 0; k <= hole.Count; k++)
				merged.Add(new Point2d(hole[(hi + k) % hole.Count].x, hole[(hi + k) % hole.Count].y));
			merged.Add(new Point2d(outer[best].x, outer[best].y));
			for (int i = best + 1; i < outer.Count; i++)
				merged.Add(outer[i]);
			outer.Clear();
			outer.AddRange(merged);
		}

		/// <summary>
		/// True when p lies within the inside corner of the counter clockwise outline at node i.
		/// </summary>
		static bool InWedge(List<Point2d> ring, int i, Point2d p)
		{
			Point2d a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
			if (Cross(a, b, c) >= 0)
				return Cross(b, c, p) > 0 && Cross(b, p, a) > 0;
			return !(Cross(b, a, p) >= 0 && Cross(b, p, c) >= 0);
		}

		static bool InTriangle(Point2d p, Point2d a, Point2d b, Point2d c)
		{
			return Cross(a, b, p) >= -1e-12 && Cross(b, c, p) >= -1e-12 && Cross(c, a, p) >= -1e-12;
		}

		/// <summary>
		/// Cuts a counter clockwise outline into triangles, one convex corner holding no other
		/// point at a time.
		/// </summary>
		static List<Poly2d> EarClip(List<Point2d> ring)
		{
			List<Poly2d> res = new List<Poly2d>();
			List<Point2d> v = new List<Point2d>(ring);
			int guard = v.Count * v.Count + 10;
			int i = 0;
			while (v.Count > 3 && guard-- > 0)
			{
				int n = v.Count;
				Point2d a = v[(i + n - 1) % n], b = v[i % n], c = v[(i + 1) % n];
				bool ear = Cross(a, b, c) > 1e-12;
				if (ear)
				{
					foreach (Point2d p in v)
					{
						if (p == a || p == b || p == c || p.Distance(a) < 1e-12 || p.Distance(b) < 1e-12 || p.Distance(c) < 1e-12)
							continue;
						if (InTriangle(p, a, b, c))
						{
							ear = false;
							break;
						}
					}
				}
				if (ear)
				{
					res.Add(Triangle(a, b, c));
					v.RemoveAt(i % n);
					i = Math.Max(0, (i % n) - 1);
				}
				else
				{
					// a corner of no area is dropped, other corners wait
					if (Math.Abs(Cross(a, b, c)) <= 1e-12)
						v.RemoveAt(i % n);
					else
						i++;
				}
			}
			if (v.Count == 3)
			{
				if (Math.Abs(Cross(v[0], v[1], v[2])) > 1e-12)
					res.Add(Triangle(v[0], v[1], v[2]));
			}
			else if (v.Count > 3)
				throw new InvalidOperationException("Decompose2d: the outline can't be cut into triangles");
			return res;
		}

		static Poly2d Triangle(Point2d a, Point2d b, Point2d c)
		{
			Poly2d t = new Poly2d();
			t.Add(a.x, a.y);
			t.Add(b.x, b.y);
			t.Add(c.x, c.y);
			t.Closed = true;
			return t;
		}
	}
}
