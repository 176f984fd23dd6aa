using System.Collections.Generic;
using Clipper2Lib;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Offsets of a polygon to one side, kept in lines and arcs: raw (loops that cross
	/// themselves left in) or trimmed to the outline that lies dist away.
	/// </summary>
	public static class Offset2d
	{
		/// <summary>
		/// The moved edges joined (see Poly2d.RawOffset): Chamfer extends the edges at outer
		/// corners up to chamfer away from the corner, then cuts; Round fills with arcs.
		/// </summary>
		public static Poly2d GetUntrimmed(Poly2d p, double dist, double chamfer, OffsetGapType gap)
		{
			if (gap == OffsetGapType.Square)
				gap = OffsetGapType.Extended;
			return p.RawOffset(dist, gap, chamfer);
		}

		/// <summary>
		/// The raw offset with its loops cut away: a closed polygon keeps the area that winds as
		/// the polygon does; an open one loses the pieces between its crossings that come nearer
		/// the polygon than dist (the rest joined where it meets).
		/// </summary>
		public static Region2d GetTrimmed(Poly2d p, double dist, double chamfer, OffsetGapType gap)
		{
			return Trim(p, GetUntrimmed(p, dist, chamfer, gap), dist);
		}

		/// <summary>
		/// GetTrimmed of the raw offset raw of p, already made.
		/// </summary>
		internal static Region2d Trim(Poly2d p, Poly2d raw, double dist)
		{
			if (!p.Closed)
				return TrimOpen(p, raw, dist);
			Extents2d e = raw.Extents;
			double tol = System.Math.Min(System.Math.Max(e.Width, e.Height) * 1e-5, 1e-4) + 1e-9;
			PathsD paths = new PathsD();
			paths.Add(raw.ToPath(tol));
			FillRule rule = p.Direction == Direction.CW ? FillRule.Negative : FillRule.Positive;
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, paths, null, rule, Region2d.Precision));
			Region2d fitted = res.ArcFit(tol * 10);
			// a loop nearer the polygon than dist is no offset of it: a circle moved past its
			// centre winds as the circle does, so the winding alone keeps it
			fitted.Polys.RemoveAll(q => p.Distance(q.Eval(0.5)) < System.Math.Abs(dist) - 100 * tol);
			foreach (Poly2d q in fitted)
				q.Direction = p.Direction;
			// where no loop was cut away, the moved edges themselves (the fit splits arcs anywhere)
			if (fitted.Count == 1 && System.Math.Abs(raw.Length - fitted[0].Length) <= 10 * tol)
			{
				// no node in the middle of a straight run (an extended corner leaves them)
				for (int i = raw.NodeCount - 1; i >= 0 && raw.NodeCount > 3; i--)
					if (raw[i - 1].Bulge == 0 && raw[i].Bulge == 0 && new Line2d(raw[i - 1], raw[i + 1]).Distance(raw[i]) <= 10 * tol && (raw[i] - raw[i - 1]).Dot(raw[i + 1] - raw[i]) > 0)
						raw.Points.RemoveAt(i);
				return new Region2d(raw);
			}
			return fitted;
		}

		static Region2d TrimOpen(Poly2d p, Poly2d raw, double dist)
		{
			double[] starts = raw.CumulativeLengths();
			double len = starts[starts.Length - 1];
			if (len == 0)
				return new Region2d(raw);
			List<double> ts = new List<double>();
			for (int i = 0; i < raw.EdgeCount; i++)
				for (int j = i + 2; j < raw.EdgeCount; j++)
					foreach (Point2d x in Intersect2d.ArcArc(raw.Arc(i), raw.Arc(j)))
					{
						ts.Add((starts[i] + raw.Arc(i).Param(x) * raw.Arc(i).Length) / len);
						ts.Add((starts[j] + raw.Arc(j).Param(x) * raw.Arc(j).Length) / len);
					}
			Region2d res = new Region2d();
			Poly2d cur = null;
			foreach (Poly2d piece in raw.Split(ts))
			{
				if (piece.Length <= 1e-9 || p.Distance(piece.Eval(0.5)) < System.Math.Abs(dist) * (1 - 1e-6))
					continue;
				if (cur != null && cur.End.IsEqualTo(piece.Start, 1e-6))
					cur.Add(piece);
				else
					res.Add(cur = new Poly2d(piece));
			}
			return res;
		}

		/// <summary>
		/// The raw offset with its own distance for each edge, corners extended while within
		/// limit of the corner.
		/// </summary>
		public static Poly2d GetRawOffsetExtend(Poly2d p, List<double> dists, double limit)
		{
			return p.RawOffset(dists, OffsetGapType.Extended, limit);
		}

		/// <summary>
		/// The raw offset with round corners.
		/// </summary>
		public static Poly2d GetRawOffsetRound(Poly2d p, double dist)
		{
			return p.RawOffset(dist, OffsetGapType.Round, 0);
		}
	}
}
