using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Boolean operations by winding: counter clockwise outlines add, clockwise ones take away
	/// (so a set turned clockwise and added is subtracted). DrawArc and DrawPoint are hooks a caller
	/// may set to watch the work (CommandBoolean's add what they are handed to the drawing); the
	/// result is not handed to them.
	/// </summary>
	public static class PolyClip2d
	{
		public delegate void DrawArcDelegate(Arc2d a, int color, bool halt);
		public delegate void DrawPointDelegate(Point2d p, int color, bool halt);

		public static DrawArcDelegate DrawArc;
		public static DrawPointDelegate DrawPoint;

		/// <summary>
		/// The area where the winding number is positive.
		/// </summary>
		public static Region2d Union(Region2d r, bool unused1, bool unused2)
		{
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, r.ToPaths(), null, FillRule.Positive, Region2d.Precision));
			// a node where the input has a tagged node keeps that node's Tag
			List<PolyPoint2d> tagged = new List<PolyPoint2d>();
			foreach (Poly2d q in r)
				tagged.AddRange(q.Points.FindAll(m => m.Tag != null));
			foreach (Poly2d p in res)
				foreach (PolyPoint2d n in p.Points)
					foreach (PolyPoint2d m in tagged)
						if (n.Tag == null && n.Distance(m) < 1e-6)
							n.Tag = m.Tag;
			// the clipper rounds to Precision decimals: a node the input has keeps its exact place
			Dictionary<(long, long), Point2d> at = new Dictionary<(long, long), Point2d>();
			double scale = Math.Pow(10, Region2d.Precision);
			Func<Point2d, (long, long)> key = m => ((long)Math.Round(m.x * scale, MidpointRounding.AwayFromZero), (long)Math.Round(m.y * scale, MidpointRounding.AwayFromZero));
			foreach (Poly2d q in r)
				foreach (PolyPoint2d m in q.Points)
					at[key(m)] = m;
			foreach (Poly2d p in res)
				foreach (PolyPoint2d n in p.Points)
					if (at.TryGetValue(key(n), out Point2d m))
					{
						n.x = m.x;
						n.y = m.y;
					}
			return WithArcs(res, r);
		}

		public static Region2d Union(Poly2d p, bool unused1, bool unused2)
		{
			Region2d res = Union(new Region2d(p), unused1, unused2);
			// each outline starts at its node nearest the start of p (the clipper starts anywhere)
			foreach (Poly2d q in res)
			{
				int s = p.NodeCount > 0 && q.NodeCount > 0 ? q.ClosestNode(p.Start) : 0;
				q.Points.AddRange(q.Points.GetRange(0, s));
				q.Points.RemoveRange(0, s);
			}
			return res;
		}

		/// <summary>
		/// The area in both regions.
		/// </summary>
		public static Region2d Intersect(Region2d a, Region2d b)
		{
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.Intersect(a.ToPaths(), b.ToPaths(), FillRule.NonZero, Region2d.Precision));
			return WithArcs(res, a, b);
		}

		/// <summary>
		/// The result's runs of chords that lie on one of the sources' arcs (as ToPaths flattened
		/// it) made that arc again; a tagged node stays a node.
		/// </summary>
		static Region2d WithArcs(Region2d res, params Region2d[] src)
		{
			List<Arc2d> arcs = new List<Arc2d>();
			foreach (Region2d r in src)
				foreach (Poly2d q in r)
					foreach (Arc2d a in q)
						if (!a.Linear)
							arcs.Add(a);
			foreach (Poly2d p in res)
			{
				int n = p.NodeCount;
				if (!p.Closed || n < 3)
					continue;
				List<PolyPoint2d> pts = p.Points;
				// the arc each edge's chord lies on, -1 for none
				int[] on = new int[n];
				for (int i = 0; i < n; i++)
				{
					PolyPoint2d s = pts[i], e = pts[(i + 1) % n];
					Point2d mid = new Point2d((s.x + e.x) / 2, (s.y + e.y) / 2);
					on[i] = arcs.FindIndex(a => a.IsOn(s, 0.0011) && a.IsOn(e, 0.0011) && a.IsOn(mid, 0.0011));
				}
				bool circle = Array.TrueForAll(on, k => k == on[0]);
				// a run starts at each node whose edge lies on another arc than the edge before it,
				// and at a tagged node; a whole circle runs from its first and its middle node
				Func<int, bool> starts = i => on[i] < 0 || on[i] != on[(i + n - 1) % n] || pts[i].Tag != null || (circle && (i == 0 || i == n / 2));
				List<PolyPoint2d> kept = new List<PolyPoint2d>();
				for (int i = 0; i < n; i++)
				{
					if (!starts(i))
						continue;
					PolyPoint2d node = pts[i];
					if (on[i] >= 0)
					{
						Point2d c = arcs[on[i]].Center;
						double sweep = 0;
						int j = i;
						do
						{
							sweep += Calc.NormalizeAngle(c.Angle(pts[(j + 1) % n]) - c.Angle(pts[j]) + Math.PI) - Math.PI;
							j = (j + 1) % n;
						} while (!starts(j));
						node.Bulge = Math.Tan(sweep / 4);
					}
					kept.Add(node);
				}
				pts.Clear();
				pts.AddRange(kept);
			}
			return res;
		}
	}
}
