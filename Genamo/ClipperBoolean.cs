using System;
using System.Collections.Generic;
using Clipper;
using Clipper2Lib;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Boolean operations on regions with the nonzero rule (overlapping parts merge, holes run
	/// against their outline), done by Clipper2 in integer coordinates: a point is its coordinates
	/// times scale, rounded.
	/// </summary>
	public static class ClipperBoolean
	{
		public static double scale = 1e6;

		const double FlattenTolerance = 0.001;

		static Paths64 ToPaths(Region2d r)
		{
			Paths64 res = new Paths64();
			foreach (Poly2d p in r)
				res.Add(ToPath(p));
			return res;
		}

		static Path64 ToPath(Poly2d p)
		{
			Poly2d f = p.Flatten(FlattenTolerance, FlattenMode.Arc);
			Path64 path = new Path64(f.NodeCount);
			foreach (PolyPoint2d pp in f.Points)
				path.Add(new Point64(Math.Round(pp.x * scale), Math.Round(pp.y * scale)));
			return path;
		}

		static Region2d FromPaths(Paths64 paths)
		{
			Region2d res = new Region2d();
			foreach (Path64 path in paths)
			{
				Poly2d p = new Poly2d();
				foreach (Point64 pt in path)
					p.Add(pt.X / scale, pt.Y / scale);
				p.Closed = true;
				res.Add(p);
			}
			return res;
		}

		public static Region2d Union(Region2d r)
		{
			return FromPaths(Clipper2Lib.Clipper.Union(ToPaths(r), FillRule.NonZero));
		}

		/// <summary>
		/// What is in a and not in b.
		/// </summary>
		public static Region2d Subtract(Region2d a, Region2d b)
		{
			return FromPaths(Clipper2Lib.Clipper.Difference(ToPaths(a), ToPaths(b), FillRule.NonZero));
		}

		public static Region2d Intersect(Region2d a, Region2d b)
		{
			return FromPaths(Clipper2Lib.Clipper.Intersect(ToPaths(a), ToPaths(b), FillRule.NonZero));
		}

		static List<IntPoint> ToInt(Path64 path)
		{
			List<IntPoint> res = new List<IntPoint>(path.Count);
			foreach (Point64 p in path)
				res.Add(new IntPoint(p.X, p.Y));
			return res;
		}

		static Path64 FromInt(List<IntPoint> path)
		{
			Path64 res = new Path64(path.Count);
			foreach (IntPoint p in path)
				res.Add(new Point64(p.X, p.Y));
			return res;
		}

		static List<List<IntPoint>> ToInt(Paths64 paths)
		{
			List<List<IntPoint>> res = new List<List<IntPoint>>();
			foreach (Path64 p in paths)
				res.Add(ToInt(p));
			return res;
		}

		static Paths64 FromInt(List<List<IntPoint>> paths)
		{
			Paths64 res = new Paths64();
			foreach (List<IntPoint> p in paths)
				res.Add(FromInt(p));
			return res;
		}

		/// <summary>
		/// The polygon in integer coordinates, as a list of one path.
		/// </summary>
		public static List<List<IntPoint>> Convert(Poly2d p)
		{
			List<List<IntPoint>> res = new List<List<IntPoint>>();
			res.Add(ToInt(ToPath(p)));
			return res;
		}

		public static List<List<IntPoint>> Union2(List<List<IntPoint>> paths)
		{
			return ToInt(Clipper2Lib.Clipper.Union(FromInt(paths), FillRule.NonZero));
		}

		/// <summary>
		/// The paths without repeated and in-line points (within about a unit).
		/// </summary>
		public static List<List<IntPoint>> Clean(List<List<IntPoint>> paths)
		{
			List<List<IntPoint>> res = new List<List<IntPoint>>();
			foreach (List<IntPoint> p in paths)
			{
				List<IntPoint> c = Clean(p);
				if (c.Count > 2)
					res.Add(c);
			}
			return res;
		}

		public static List<IntPoint> Clean(List<IntPoint> path)
		{
			return ToInt(Clipper2Lib.Clipper.SimplifyPath(FromInt(path), 1.415, true));
		}

		public static Region2d ToRegion(List<List<IntPoint>> paths)
		{
			return FromPaths(FromInt(paths));
		}
	}
}
