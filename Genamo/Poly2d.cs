using System;
using System.Collections;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A polyline or polygon of straight and arc edges. Each node holds the bulge of the edge
	/// that starts at it; a closed polygon has an edge from the last node back to the first.
	/// Enumerating gives the edges.
	/// </summary>
	public class Poly2d : Geometry2d, IEnumerable<Arc2d>
	{
		public List<PolyPoint2d> Points = new List<PolyPoint2d>();
		public bool Closed;

		public Poly2d()
		{
		}

		public Poly2d(IEnumerable<Point2d> pts)
		{
			foreach (Point2d p in pts)
				Add(p);
		}

		public Poly2d(Poly2d p)
		{
			foreach (PolyPoint2d pp in p.Points)
				Points.Add(new PolyPoint2d(pp));
			Closed = p.Closed;
		}

		public void Add(double x, double y)
		{
			Points.Add(new PolyPoint2d(x, y));
		}

		public void Add(double x, double y, double bulge)
		{
			Points.Add(new PolyPoint2d(x, y, bulge));
		}

		public void Add(Point2d p)
		{
			Points.Add(new PolyPoint2d(p.x, p.y));
		}

		public void Add(PolyPoint2d p)
		{
			Points.Add(p);
		}

		/// <summary>
		/// Removes the last node.
		/// </summary>
		public void Pop()
		{
			Points.RemoveAt(Points.Count - 1);
		}

		public int NodeCount
		{
			get { return Points.Count; }
		}

		public int EdgeCount
		{
			get
			{
				if (Points.Count < 2)
					return 0;
				return Closed ? Points.Count : Points.Count - 1;
			}
		}

		public PolyPoint2d this[int idx]
		{
			get { return Points[idx]; }
		}

		public PolyPoint2d Start
		{
			get { return Points[0]; }
		}

		public PolyPoint2d End
		{
			get { return Points[Points.Count - 1]; }
		}

		public PolyPoint2d Last
		{
			get { return Points[Points.Count - 1]; }
		}

		/// <summary>
		/// Edge idx, from node idx to the next one (the first for the closing edge).
		/// </summary>
		public Arc2d Arc(int idx)
		{
			PolyPoint2d p1 = Points[idx];
			PolyPoint2d p2 = Points[(idx + 1) % Points.Count];
			return new Arc2d(p1, p2, p1.Bulge);
		}

		public IEnumerator<Arc2d> GetEnumerator()
		{
			int n = EdgeCount;
			for (int i = 0; i < n; i++)
				yield return Arc(i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public List<Point2d> ToPoints()
		{
			List<Point2d> res = new List<Point2d>();
			foreach (PolyPoint2d p in Points)
				res.Add(new Point2d(p));
			return res;
		}

		public double Length
		{
			get
			{
				double l = 0;
				foreach (Arc2d a in this)
					l += a.Length;
				return l;
			}
		}

		/// <summary>
		/// Area enclosed by the closed outline, arcs included: positive counter clockwise, negative
		/// clockwise.
		/// </summary>
		public double SignedArea
		{
			get
			{
				int n = Points.Count;
				if (n < 2)
					return 0;
				double a = 0;
				for (int i = 0; i < n; i++)
				{
					PolyPoint2d p1 = Points[i], p2 = Points[(i + 1) % n];
					a += p1.x * p2.y - p2.x * p1.y;
				}
				a *= 0.5;
				for (int i = 0; i < n; i++)
				{
					if (Points[i].Bulge != 0 && (Closed || i < n - 1))
						a -= Arc(i).SegmentArea;
				}
				return a;
			}
		}

		public double Area
		{
			get { return Math.Abs(SignedArea); }
		}

		/// <summary>
		/// Turning direction of the outline; setting it reverses the polygon when it turns the
		/// other way.
		/// </summary>
		public Direction Direction
		{
			get { return SignedArea < 0 ? Direction.CW : Direction.CCW; }
			set
			{
				if (value != Direction)
					Reverse();
			}
		}

		/// <summary>
		/// Runs the same edges backwards: the nodes in reverse order, each bulge moved to the node
		/// that now starts its edge and negated.
		/// </summary>
		public void Reverse()
		{
			int n = Points.Count;
			if (n < 2)
				return;
			double[] bulges = new double[n];
			for (int i = 0; i < n; i++)
				bulges[i] = Points[i].Bulge;
			Points.Reverse();
			for (int j = 0; j < n; j++)
				Points[j].Bulge = -bulges[((n - 2 - j) % n + n) % n];
			if (!Closed)
				Points[n - 1].Bulge = 0;
		}

		/// <summary>
		/// Crossing test for a closed outline: p is inside when it is inside the polygon of the
		/// chords, with each arc's segment between chord and arc toggled.
		/// </summary>
		public bool Inside(Point2d p)
		{
			int n = Points.Count;
			if (n < 2)
				return false;
			bool inside = false;
			for (int i = 0, j = n - 1; i < n; j = i++)
			{
				PolyPoint2d a = Points[i], b = Points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
					inside = !inside;
			}
			for (int i = 0; i < n; i++)
			{
				if (Points[i].Bulge != 0 && Arc(i).InsideSegment(p))
					inside = !inside;
			}
			return inside;
		}

		public Poly2d Flatten(double tol, FlattenMode mode)
		{
			Poly2d res = new Poly2d();
			res.Closed = Closed;
			if (Points.Count == 0)
				return res;
			res.Add(Points[0].x, Points[0].y);
			int n = EdgeCount;
			for (int i = 0; i < n; i++)
			{
				Arc2d a = Arc(i);
				if (a.Linear)
				{
					res.Add(a.End.x, a.End.y);
					continue;
				}
				Poly2d f = a.Flatten(tol, mode);
				for (int k = 1; k < f.NodeCount; k++)
					res.Add(f[k].x, f[k].y);
			}
			// a closed polygon ends where it starts
			if (Closed && n == Points.Count && res.NodeCount > 1)
				res.Points.RemoveAt(res.NodeCount - 1);
			return res;
		}

		public override void Transform(Matrix2d matrix)
		{
			bool mirror = matrix.IsMirroring();
			foreach (PolyPoint2d p in Points)
			{
				p.Transform(matrix);
				if (mirror)
					p.Bulge = -p.Bulge;
			}
		}

		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d();
				foreach (PolyPoint2d p in Points)
					e.Append(p);
				foreach (Arc2d a in this)
					if (!a.Linear)
						e.Append(a.Extents);
				return e;
			}
		}
	}
}
