using System;
using System.Collections.Generic;
using Clipper2Lib;
using System.Collections;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A set of outlines read with the even-odd rule: a polygon inside another one is a hole, a
	/// polygon inside a hole is an island again.
	/// </summary>
	public class Region2d : Geometry2d, IEnumerable<Poly2d>
	{
		public List<Poly2d> Polys = new List<Poly2d>();

		// Clipper works in fixed decimals; arcs become chords within this tolerance first.
		internal const int Precision = 6;
		const double FlattenTolerance = 0.001;

		public Region2d()
		{
		}

		public Region2d(Poly2d p)
		{
			Polys.Add(p);
		}

		public Region2d(Region2d r)
		{
			foreach (Poly2d p in r.Polys)
				Polys.Add(new Poly2d(p));
		}

		public Region2d(params Poly2d[] polys)
		{
			Polys.AddRange(polys);
		}

		public Region2d(IEnumerable<Poly2d> polys)
		{
			Polys.AddRange(polys);
		}

		public void Add(Poly2d p)
		{
			Polys.Add(p);
		}

		public void Add(Region2d r)
		{
			Polys.AddRange(r.Polys);
		}

		public void Clear()
		{
			Polys.Clear();
		}

		public int PolyCount
		{
			get { return Polys.Count; }
		}

		public void RemoveEmptyPolys()
		{
			Polys.RemoveAll(p => p.NodeCount == 0);
		}

		public void ReversePolys()
		{
			foreach (Poly2d p in Polys)
				p.Reverse();
		}

		public void Clean(double tol = 1e-6)
		{
			foreach (Poly2d p in Polys)
				p.Clean(tol);
			RemoveEmptyPolys();
		}

		public Region2d Flatten(double tol = FlattenTolerance, FlattenMode mode = FlattenMode.Arc)
		{
			Region2d res = new Region2d();
			foreach (Poly2d p in Polys)
				res.Polys.Add(p.Flatten(tol, mode));
			return res;
		}

		public Region2d ArcFit(double tol = FlattenTolerance)
		{
			Region2d res = new Region2d();
			foreach (Poly2d p in Polys)
				res.Polys.Add(p.ArcFit(tol));
			return res;
		}

		public List<Point2d> GetPoints()
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Poly2d p in Polys)
				res.AddRange(p.ToPoints());
			return res;
		}

		public double Length
		{
			get
			{
				double l = 0;
				foreach (Poly2d p in Polys)
					l += p.Length;
				return l;
			}
		}

		/// <summary>
		/// Index of the outline nearest p and the index of its nearest edge.
		/// </summary>
		public void ClosestSegment(Point2d p, out int polyindex, out int segindex)
		{
			polyindex = -1;
			segindex = -1;
			double bd = double.MaxValue;
			for (int i = 0; i < Polys.Count; i++)
			{
				if (Polys[i].NodeCount == 0)
					continue;
				double d = Polys[i].Distance(p);
				if (d < bd)
				{
					bd = d;
					polyindex = i;
				}
			}
			if (polyindex >= 0)
				segindex = Polys[polyindex].ClosestSegment(p);
		}

		public Poly2d ClosestPoly(Point2d p)
		{
			int pi, si;
			ClosestSegment(p, out pi, out si);
			return pi < 0 ? null : Polys[pi];
		}

		public Point2d ClosestPoint(Point2d p)
		{
			Poly2d ply = ClosestPoly(p);
			return ply == null ? null : ply.ClosestPoint(p);
		}

		/// <summary>
		/// Distance to the nearest outline.
		/// </summary>
		public override double Distance(Point2d p)
		{
			double bd = double.MaxValue;
			foreach (Poly2d ply in Polys)
				if (ply.NodeCount > 0)
					bd = Math.Min(bd, ply.Distance(p));
			return bd;
		}

		/// <summary>
		/// Area of the outer outlines alone, holes not taken away.
		/// </summary>
		public double AreaOuter
		{
			get
			{
				double a = 0;
				foreach (Poly2d p in Polys)
					if (p.Closed && Depth(p) % 2 == 0)
						a += p.Area;
				return a;
			}
		}

		public bool Contains(Point2d p)
		{
			return Inside(p);
		}

		/// <summary>
		/// Number of outlines that hold p.
		/// </summary>
		int Depth(Poly2d p)
		{
			int depth = 0;
			foreach (Poly2d o in Polys)
				if (o != p && o.Closed && o.EdgeCount > 1 && p.NodeCount > 0 && o.Inside(p.Start))
					depth++;
			return depth;
		}

		/// <summary>
		/// Turns the outlines counter clockwise and the holes clockwise.
		/// </summary>
		public void Normalize()
		{
			foreach (Poly2d p in Polys)
				p.Direction = Depth(p) % 2 == 0 ? Direction.CCW : Direction.CW;
		}

		/// <summary>
		/// One region per outline, holding the outline and its own holes, each normalized.
		/// </summary>
		public List<Region2d> NormalizeSplit()
		{
			List<Region2d> res = new List<Region2d>();
			Dictionary<Poly2d, Region2d> outer = new Dictionary<Poly2d, Region2d>();
			List<Poly2d> holes = new List<Poly2d>();
			foreach (Poly2d p in Polys)
			{
				if (Depth(p) % 2 == 0)
				{
					Region2d r = new Region2d(p);
					p.Direction = Direction.CCW;
					outer[p] = r;
					res.Add(r);
				}
				else
					holes.Add(p);
			}
			foreach (Poly2d h in holes)
			{
				// the hole belongs to the smallest outline around it
				Poly2d best = null;
				foreach (Poly2d o in outer.Keys)
					if (o.Inside(h.Start) && (best == null || o.Area < best.Area))
						best = o;
				h.Direction = Direction.CW;
				if (best != null)
					outer[best].Polys.Add(h);
			}
			return res;
		}

		/// <summary>
		/// One region per outline (see NormalizeSplit); without holes, the outlines alone.
		/// </summary>
		public List<Region2d> Split(bool holes)
		{
			List<Region2d> res = NormalizeSplit();
			if (!holes)
				foreach (Region2d r in res)
					r.Polys.RemoveRange(1, r.Polys.Count - 1);
			return res;
		}

		/// <summary>
		/// A point well inside the area: the centroid when it is inside, else the middle of the
		/// widest inside stretch of the horizontal line through it.
		/// </summary>
		public Point2d GetCentralPoint()
		{
			Point2d c = Centroid;
			if (Inside(c))
				return c;
			Extents2d e = Extents;
			Line2d l = new Line2d(e.Left - 1, c.y, e.Right + 1, c.y);
			List<double> xs = new List<double>();
			List<Point2d> hits = new List<Point2d>();
			Intersect2d.RegionLine(this, l, hits);
			foreach (Point2d q in hits)
				xs.Add(q.x);
			xs.Sort();
			Point2d best = c;
			double bw = 0;
			for (int i = 0; i + 1 < xs.Count; i++)
			{
				Point2d m = new Point2d((xs[i] + xs[i + 1]) / 2, c.y);
				if (xs[i + 1] - xs[i] > bw && Inside(m))
				{
					bw = xs[i + 1] - xs[i];
					best = m;
				}
			}
			return best;
		}

		/// <summary>
		/// Centroid of the area, holes taken away.
		/// </summary>
		public Point2d Centroid
		{
			get
			{
				double a = 0, x = 0, y = 0;
				foreach (Poly2d p in Polys)
				{
					if (!p.Closed || p.NodeCount < 2)
						continue;
					double pa = Depth(p) % 2 == 0 ? p.Area : -p.Area;
					Point2d c = p.Centroid;
					a += pa;
					x += c.x * pa;
					y += c.y * pa;
				}
				if (Math.Abs(a) < 1e-18)
					return WireCentroid;
				return new Point2d(x / a, y / a);
			}
		}

		/// <summary>
		/// Centroid of all outlines as wires of even density.
		/// </summary>
		public Point2d WireCentroid
		{
			get
			{
				double l = 0, x = 0, y = 0;
				foreach (Poly2d p in Polys)
				{
					double pl = p.Length;
					Point2d c = p.WireCentroid;
					x += c.x * pl;
					y += c.y * pl;
					l += pl;
				}
				return l == 0 ? new Point2d() : new Point2d(x / l, y / l);
			}
		}

		/// <summary>
		/// Adds the polygon as it is, open or closed.
		/// </summary>
		public void AddRaw(Poly2d p)
		{
			Polys.Add(p);
		}

		public int Count
		{
			get { return Polys.Count; }
		}

		public Poly2d this[int idx]
		{
			get { return Polys[idx]; }
		}

		public IEnumerator<Poly2d> GetEnumerator()
		{
			return Polys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override void Transform(Matrix2d matrix)
		{
			foreach (Poly2d p in Polys)
				p.Transform(matrix);
		}

		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d();
				foreach (Poly2d p in Polys)
					e.Append(p.Extents);
				return e;
			}
		}

		/// <summary>
		/// Even-odd inside test over the closed outlines (open ones enclose nothing).
		/// </summary>
		public bool Inside(Point2d p)
		{
			bool inside = false;
			foreach (Poly2d ply in Polys)
				if (ply.Closed && ply.Inside(p))
					inside = !inside;
			return inside;
		}

		/// <summary>
		/// Area of the region: an outline nested in an odd number of others is a hole and counts
		/// negative.
		/// </summary>
		public double Area
		{
			get
			{
				double a = 0;
				foreach (Poly2d p in Polys)
				{
					if (!p.Closed || p.EdgeCount < 2)
						continue;
					a += Depth(p) % 2 == 0 ? p.Area : -p.Area;
				}
				return a;
			}
		}

		internal PathsD ToPaths()
		{
			PathsD res = new PathsD();
			foreach (Poly2d p in Polys)
			{
				Poly2d f = p.Flatten(FlattenTolerance, FlattenMode.Arc);
				PathD path = new PathD(f.NodeCount);
				foreach (PolyPoint2d pp in f.Points)
					path.Add(new PointD(pp.x, pp.y));
				res.Add(path);
			}
			return res;
		}

		internal static Region2d FromPaths(PathsD paths, bool closed = true)
		{
			Region2d res = new Region2d();
			foreach (PathD path in paths)
			{
				Poly2d p = new Poly2d();
				foreach (PointD pt in path)
					p.Add(pt.x, pt.y);
				p.Closed = closed;
				res.Polys.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The region grown by dist (shrunk when negative), corners filled as gap says; limit caps
		/// an extended corner (a distance from the corner).
		/// </summary>
		public Region2d Offset(double dist, OffsetGapType gap = OffsetGapType.Round, double limit = 0)
		{
			PathsD solid = Clipper2Lib.Clipper.BooleanOp(ClipType.Union, ToPaths(), null, FillRule.EvenOdd, Precision);
			PathsD res = Clipper2Lib.Clipper.InflatePaths(solid, dist, Poly2d.Join(gap), EndType.Polygon, Poly2d.MiterLimit(dist, limit), Precision, FlattenTolerance);
			return FromPaths(res);
		}

		/// <summary>
		/// Each outline's raw offset by dist with round corners (see Offset2d), loops left in for
		/// a winding union to cut away; counter clockwise outlines with clockwise holes grow.
		/// </summary>
		public Region2d PSOffset(double dist)
		{
			Region2d res = new Region2d();
			foreach (Poly2d p in Polys)
				res.Add(p.RawOffset(dist, OffsetGapType.Round, 0));
			return res;
		}

		public Region2d OffsetUnion(double dist, OffsetGapType gap = OffsetGapType.Round, double limit = 0)
		{
			return Offset(dist, gap, limit);
		}

		/// <summary>
		/// The region's own outlines merged: overlaps and crossings resolved (even-odd).
		/// </summary>
		public Region2d Union()
		{
			return FromPaths(Clipper2Lib.Clipper.BooleanOp(ClipType.Union, ToPaths(), null, FillRule.EvenOdd, Precision));
		}

		static Region2d Boolean(ClipType op, Region2d a, Region2d b)
		{
			return FromPaths(Clipper2Lib.Clipper.BooleanOp(op, a.ToPaths(), b.ToPaths(), FillRule.EvenOdd, Precision));
		}

		public Region2d Union(Region2d r)
		{
			return Boolean(ClipType.Union, this, r);
		}

		public Region2d Difference(Region2d r)
		{
			return Boolean(ClipType.Difference, this, r);
		}

		public Region2d Intersection(Region2d r)
		{
			return Boolean(ClipType.Intersection, this, r);
		}
	}
}
