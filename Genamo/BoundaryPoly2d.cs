using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Finds the outline around a picked point among loose edges (a boundary scan): the edges are
	/// cut where they cross, joined at their ends, and the faces of that net are walked; the
	/// smallest face around the point is the answer, with the outlines of the islands inside it
	/// as holes when asked for.
	/// </summary>
	public class BoundaryPoly2d
	{
		public delegate bool BPolyProgressDelegate(int count);

		public DrawArcDelegate DrawArc;
		public DrawPointDelegate DrawPoint;

		readonly List<Arc2d> edges = new List<Arc2d>();

		public void Add(Arc2d a)
		{
			if (a.Chord > 0)
				edges.Add(new Arc2d(a));
		}

		public void Add(Region2d r)
		{
			foreach (Poly2d p in r)
				foreach (Arc2d a in p)
					Add(a);
		}

		class HalfEdge
		{
			public int From, To;
			public Arc2d Arc;
			public HalfEdge Twin;
			public double Angle;
			public bool Used;
		}

		/// <summary>
		/// The direction an edge leaves its start in, just under 2 pi taken as 0, so edges that
		/// touch there sort together.
		/// </summary>
		static double Leaving(Arc2d a)
		{
			double t = a.StartTangent;
			return t > Math.PI * 2 - 1e-9 ? t - Math.PI * 2 : t;
		}

		/// <summary>
		/// Signed curvature: of edges leaving a node in one direction (a tangent contact), one
		/// bending left lies counter clockwise of a straight one, one bending right clockwise.
		/// </summary>
		static double Bend(Arc2d a)
		{
			return a.Linear ? 0 : Math.Sign(a.Bulge) / a.Radius;
		}

		/// <summary>
		/// The boundary around pick; an empty region when there is none or progress says stop.
		/// </summary>
		public Region2d Compute(Point2d pick, BPolyProgressDelegate progress, bool islands)
		{
			Region2d res = new Region2d();
			Extents2d all = new Extents2d();
			foreach (Arc2d a in edges)
				all.Append(a.Extents);
			double tol = Math.Max(all.Width, all.Height) * 1e-9 + 1e-12;

			// cut the edges where they cross
			List<List<double>> cuts = new List<List<double>>();
			foreach (Arc2d a in edges)
				cuts.Add(new List<double>());
			for (int i = 0; i < edges.Count; i++)
			{
				if (progress != null && !progress(i))
					return res;
				Extents2d ei = edges[i].Extents;
				// grown by tol: an arc that touches a line has its box a rounding off the line's
				ei.Offset(tol);
				for (int j = i + 1; j < edges.Count; j++)
				{
					if (!ei.Overlaps(edges[j].Extents))
						continue;
					foreach (Point2d p in Intersect2d.ArcArc(edges[i], edges[j]))
					{
						cuts[i].Add(edges[i].Param(p));
						cuts[j].Add(edges[j].Param(p));
					}
				}
			}
			List<Arc2d> pieces = new List<Arc2d>();
			for (int i = 0; i < edges.Count; i++)
			{
				List<double> ts = cuts[i];
				ts.Sort();
				Arc2d rest = edges[i];
				double done = 0;
				foreach (double t in ts)
				{
					if (t <= done + 1e-12 || t >= 1 - 1e-12)
						continue;
					Arc2d a, b;
					rest.Split((t - done) / (1 - done), out a, out b);
					pieces.Add(a);
					rest = b;
					done = t;
				}
				pieces.Add(rest);
			}

			// join the pieces at their ends
			List<Point2d> nodes = new List<Point2d>();
			Func<Point2d, int> node = p =>
			{
				for (int k = 0; k < nodes.Count; k++)
					if (nodes[k].Distance(p) <= tol * 100)
						return k;
				nodes.Add(p);
				return nodes.Count - 1;
			};
			List<HalfEdge>[] outgoing;
			List<HalfEdge> halves = new List<HalfEdge>();
			foreach (Arc2d a in pieces)
			{
				if (a.Chord <= tol)
					continue;
				int u = node(a.Start), v = node(a.End);
				// an edge drawn twice (an outline found earlier, over the edges it was found from) is walked once
				if (halves.Exists(h => h.From == u && h.To == v && h.Arc.MidPoint.Distance(a.MidPoint) <= tol * 100))
					continue;
				Arc2d r = new Arc2d(a);
				r.Reverse();
				HalfEdge h1 = new HalfEdge { From = u, To = v, Arc = a, Angle = Leaving(a) };
				HalfEdge h2 = new HalfEdge { From = v, To = u, Arc = r, Angle = Leaving(r) };
				h1.Twin = h2;
				h2.Twin = h1;
				halves.Add(h1);
				halves.Add(h2);
			}
			outgoing = new List<HalfEdge>[nodes.Count];
			for (int k = 0; k < nodes.Count; k++)
				outgoing[k] = new List<HalfEdge>();
			foreach (HalfEdge h in halves)
				outgoing[h.From].Add(h);
			foreach (List<HalfEdge> l in outgoing)
				l.Sort((x, y) => Math.Abs(x.Angle - y.Angle) > 1e-9 ? x.Angle.CompareTo(y.Angle) : Bend(x.Arc).CompareTo(Bend(y.Arc)));

			// walk the faces, each keeping its face on the left: at every node the next edge is
			// the one just clockwise of the way back
			List<Poly2d> faces = new List<Poly2d>();
			foreach (HalfEdge start in halves)
			{
				if (start.Used)
					continue;
				Poly2d face = new Poly2d();
				HalfEdge h = start;
				int guard = halves.Count + 1;
				while (!h.Used && guard-- > 0)
				{
					h.Used = true;
					face.Add(h.Arc);
					List<HalfEdge> outs = outgoing[h.To];
					int k = outs.IndexOf(h.Twin);
					h = outs[(k - 1 + outs.Count) % outs.Count];
				}
				face.TryClose(tol * 100);
				if (face.Closed)
					faces.Add(face);
			}

			// the smallest counter clockwise face around the pick
			Poly2d best = null;
			foreach (Poly2d f in faces)
				if (f.SignedArea > 0 && f.Inside(pick) && (best == null || f.Area < best.Area))
					best = f;
			if (best == null)
				return res;
			res.Add(best);
			if (islands)
			{
				// outer outlines of other parts inside the face run clockwise; the outermost ones
				List<Poly2d> holes = new List<Poly2d>();
				foreach (Poly2d f in faces)
					if (f.SignedArea < 0 && !f.Inside(pick) && f.Points.TrueForAll(p => best.Distance(p) > tol * 100 && best.Inside(p)))
						holes.Add(f);
				foreach (Poly2d h in holes)
				{
					bool nested = false;
					foreach (Poly2d o in holes)
						if (o != h && o.Area > h.Area && o.Inside(h.Start))
							nested = true;
					if (!nested)
						res.Add(h);
				}
			}
			return res;
		}
	}
}
