using System;
using System.Collections;
using System.Collections.Generic;
using Clipper2Lib;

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
		const int Precision = 6;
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

		public void Add(Poly2d p)
		{
			Polys.Add(p);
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
		/// Even-odd inside test over all outlines.
		/// </summary>
		public bool Inside(Point2d p)
		{
			bool inside = false;
			foreach (Poly2d ply in Polys)
				if (ply.Inside(p))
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
					if (p.NodeCount < 3 && p.EdgeCount < 2)
						continue;
					int depth = 0;
					foreach (Poly2d o in Polys)
						if (o != p && o.Inside(p.Start))
							depth++;
					a += depth % 2 == 0 ? p.Area : -p.Area;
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

		internal static Region2d FromPaths(PathsD paths)
		{
			Region2d res = new Region2d();
			foreach (PathD path in paths)
			{
				Poly2d p = new Poly2d();
				foreach (PointD pt in path)
					p.Add(pt.x, pt.y);
				p.Closed = true;
				res.Polys.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The region grown by dist (shrunk when negative), with round corners.
		/// </summary>
		public Region2d Offset(double dist)
		{
			PathsD solid = Clipper.Union(ToPaths(), FillRule.EvenOdd);
			PathsD res = Clipper.InflatePaths(solid, dist, JoinType.Round, EndType.Polygon, 2.0, Precision, FlattenTolerance);
			return FromPaths(res);
		}

		static Region2d Boolean(ClipType op, Region2d a, Region2d b)
		{
			return FromPaths(Clipper.BooleanOp(op, a.ToPaths(), b.ToPaths(), FillRule.EvenOdd, Precision));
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
