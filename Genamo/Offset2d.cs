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
		// chamfer is how far a corner may reach out from the original corner
		static double Limit(double dist, double chamfer)
		{
			return dist == 0 ? 0 : System.Math.Abs(chamfer / dist);
		}

		/// <summary>
		/// The moved edges joined (see Poly2d.RawOffset): Chamfer extends the edges at outer
		/// corners up to chamfer away from the corner, then cuts; Round fills with arcs.
		/// </summary>
		public static Poly2d GetUntrimmed(Poly2d p, double dist, double chamfer, OffsetGapType gap)
		{
			if (gap == OffsetGapType.Square)
				gap = OffsetGapType.Extended;
			return p.RawOffset(dist, gap, Limit(dist, chamfer));
		}

		/// <summary>
		/// The raw offset with its loops cut away: a closed polygon keeps the area that winds as
		/// the polygon does; an open one is returned raw.
		/// </summary>
		public static Region2d GetTrimmed(Poly2d p, double dist, double chamfer, OffsetGapType gap)
		{
			Poly2d raw = GetUntrimmed(p, dist, chamfer, gap);
			if (!p.Closed)
				return new Region2d(raw);
			Extents2d e = raw.Extents;
			double tol = System.Math.Min(System.Math.Max(e.Width, e.Height) * 1e-5, 1e-4) + 1e-9;
			PathsD paths = new PathsD();
			paths.Add(raw.ToPath(tol));
			FillRule rule = p.Direction == Direction.CW ? FillRule.Negative : FillRule.Positive;
			Region2d res = Region2d.FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, paths, null, rule, Region2d.Precision));
			Region2d fitted = res.ArcFit(tol * 10);
			foreach (Poly2d q in fitted)
				q.Direction = p.Direction;
			return fitted;
		}

		/// <summary>
		/// The raw offset with its own distance for each edge, corners extended while within
		/// limit times the distance.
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
