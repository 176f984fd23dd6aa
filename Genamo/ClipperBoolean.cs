using System;
using System.Collections.Generic;
using Clipper;
using Clipper2Lib;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Booleans of regions and of integer point lists (the classic clipper's IntPoint, coordinates
	/// times scale), done by Clipper2. Outlines count by winding (non-zero), so counter clockwise
	/// outlines with clockwise holes give the solid, and overlapping outlines merge.
	/// </summary>
	public static class ClipperBoolean
	{
		public static double scale = 1000000.0;

		const double FlattenTolerance = 0.001;
		// Points closer than this (in scaled units) to their neighbours' line are dropped by Clean.
		const double CleanDistance = 1.415;

		static Paths64 ToPaths(Region2d r)
		{
			Paths64 res = new Paths64();
			foreach (Poly2d p in r)
				res.Add(ToPath(Convert(p)[0]));
			return res;
		}

		static Path64 ToPath(List<IntPoint> pl)
		{
			Path64 path = new Path64(pl.Count);
			foreach (IntPoint p in pl)
				path.Add(new Point64(p.X, p.Y));
			return path;
		}

		static List<IntPoint> FromPath(Path64 path)
		{
			List<IntPoint> pl = new List<IntPoint>(path.Count);
			foreach (Point64 p in path)
				pl.Add(new IntPoint(p.X, p.Y));
			return pl;
		}

		static List<List<IntPoint>> FromPaths(Paths64 paths)
		{
			List<List<IntPoint>> res = new List<List<IntPoint>>();
			foreach (Path64 path in paths)
				res.Add(FromPath(path));
			return res;
		}

		/// <summary>
		/// The polygon with arcs turned into chords, as one scaled integer point list.
		/// </summary>
		public static List<List<IntPoint>> Convert(Poly2d p)
		{
			Poly2d f = p.Flatten(FlattenTolerance, FlattenMode.Arc);
			List<IntPoint> pl = new List<IntPoint>(f.NodeCount);
			foreach (PolyPoint2d pp in f.Points)
				pl.Add(new IntPoint((long)Math.Round(pp.x * scale), (long)Math.Round(pp.y * scale)));
			return new List<List<IntPoint>> { pl };
		}

		public static Region2d ToRegion(List<List<IntPoint>> pls)
		{
			Region2d res = new Region2d();
			foreach (List<IntPoint> pl in pls)
			{
				Poly2d p = new Poly2d();
				foreach (IntPoint pt in pl)
					p.Add(pt.X / scale, pt.Y / scale);
				p.Closed = true;
				res.Add(p);
			}
			return res;
		}

		public static List<List<IntPoint>> Union2(List<List<IntPoint>> pls)
		{
			Paths64 paths = new Paths64();
			foreach (List<IntPoint> pl in pls)
				if (pl != null)
					paths.Add(ToPath(pl));
			return FromPaths(Clipper2Lib.Clipper.Union(paths, FillRule.NonZero));
		}

		/// <summary>
		/// Drops repeated points and points (nearly) on the line of their neighbours; lists left
		/// with fewer than three points go.
		/// </summary>
		public static List<List<IntPoint>> Clean(List<List<IntPoint>> pls)
		{
			List<List<IntPoint>> res = new List<List<IntPoint>>();
			foreach (List<IntPoint> pl in pls)
			{
				List<IntPoint> c = Clean(pl);
				if (c.Count >= 3)
					res.Add(c);
			}
			return res;
		}

		public static List<IntPoint> Clean(List<IntPoint> pl)
		{
			return FromPath(Clipper2Lib.Clipper.SimplifyPath(ToPath(pl), CleanDistance, true));
		}

		static Region2d ToRegion(Paths64 paths)
		{
			return ToRegion(FromPaths(paths));
		}

		public static Region2d Union(Region2d r)
		{
			return ToRegion(Clipper2Lib.Clipper.Union(ToPaths(r), FillRule.NonZero));
		}

		public static Region2d Subtract(Region2d a, Region2d b)
		{
			return ToRegion(Clipper2Lib.Clipper.BooleanOp(ClipType.Difference, ToPaths(a), ToPaths(b), FillRule.NonZero));
		}

		public static Region2d Intersect(Region2d a, Region2d b)
		{
			return ToRegion(Clipper2Lib.Clipper.BooleanOp(ClipType.Intersection, ToPaths(a), ToPaths(b), FillRule.NonZero));
		}
	}
}
