using System;
using System.Collections.Generic;
using Clipper2Lib;
using System.Collections;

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

		public Poly2d(params Point2d[] pts)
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

		public void Add(Point2d p, double bulge)
		{
			Points.Add(new PolyPoint2d(p.x, p.y, bulge));
		}

		public void Add(PolyPoint2d p)
		{
			Points.Add(p);
		}

		public void AddRaw(PolyPoint2d p)
		{
			Points.Add(p);
		}

		/// <summary>
		/// Appends the edge: its start becomes a node unless the polygon already ends there.
		/// </summary>
		public void Add(Arc2d a)
		{
			if (Points.Count == 0 || !End.IsEqualTo(a.Start, 1e-9))
				Points.Add(new PolyPoint2d(a.Start, a.Bulge));
			else
				End.Bulge = a.Bulge;
			End.Tag = a.Tag;
			Points.Add(new PolyPoint2d(a.End, 0));
		}

		public void Add(Line2d l)
		{
			Add(new Arc2d(l.Start, l.End, 0));
		}

		public void Add(Poly2d p)
		{
			Add(p, false);
		}

		/// <summary>
		/// Appends the edges of p (run backwards when reverse is set), each node with its Tag.
		/// </summary>
		public void Add(Poly2d p, bool reverse)
		{
			Poly2d q = new Poly2d(p);
			if (reverse)
				q.Reverse();
			int n = q.EdgeCount;
			if (n == 0)
			{
				foreach (PolyPoint2d pp in q.Points)
					Points.Add(pp);
				return;
			}
			for (int i = 0; i < n; i++)
			{
				Arc2d a = q.Arc(i);
				a.Tag = q.Points[i].Tag;
				Add(a);
			}
			End.Tag = q.Points[n % q.Points.Count].Tag;
		}

		/// <summary>No nodes, and open (its callers add the nodes of an open outline, then close it).</summary>
		public void Clear()
		{
			Points.Clear();
			Closed = false;
		}

		/// <summary>
		/// A copy with each edge cut where it turns back in y (Arc2d.MakeYMonotone).
		/// </summary>
		public Poly2d MakeYMonotone()
		{
			Poly2d res = new Poly2d();
			foreach (Arc2d a in this)
				foreach (Arc2d piece in a.MakeYMonotone())
					res.Add(piece);
			if (Closed)
				res.TryClose();
			return res;
		}

		public bool Open
		{
			get { return !Closed; }
		}

		/// <summary>
		/// Closes the polygon when its ends meet within tol: the repeated end node goes.
		/// </summary>
		public bool TryClose(double tol = 1e-6)
		{
			if (Closed)
				return true;
			if (Points.Count < 3 || !Start.IsEqualTo(End, tol))
				return false;
			Points.RemoveAt(Points.Count - 1);
			Closed = true;
			return true;
		}

		/// <summary>
		/// Removes nodes that repeat the previous one within tol, and the edges of no length.
		/// </summary>
		public void Clean(double tol = 1e-6)
		{
			for (int i = Points.Count - 1; i > 0; i--)
			{
				if (Points[i].Distance(Points[i - 1]) <= tol)
				{
					Points[i - 1].Bulge = Points[i].Bulge;
					Points.RemoveAt(i);
				}
			}
			if (Closed && Points.Count > 1 && End.Distance(Start) <= tol)
				Points.RemoveAt(Points.Count - 1);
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

		/// <summary>
		/// The index wraps round: -1 is the last node, NodeCount the first.
		/// </summary>
		public PolyPoint2d this[int idx]
		{
			get { return Points[Wrap(idx)]; }
			set { Points[Wrap(idx)] = value; }
		}

		private int Wrap(int idx)
		{
			return Points.Count > 0 ? Calc.Mod(idx, Points.Count) : idx;
		}

		public PolyPoint2d First
		{
			get { return Points[0]; }
		}

		public Arc2d FirstEdge
		{
			get { return Arc(0); }
		}

		public Arc2d LastEdge
		{
			get { return Arc(EdgeCount - 1); }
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
			PolyPoint2d p1 = Points[Wrap(idx)];
			PolyPoint2d p2 = Points[(Wrap(idx) + 1) % Points.Count];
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

		public bool IsLongerThan(double len)
		{
			double l = 0;
			foreach (Arc2d a in this)
			{
				l += a.Length;
				if (l > len)
					return true;
			}
			return false;
		}

		internal double[] CumulativeLengths()
		{
			int n = EdgeCount;
			double[] cum = new double[n + 1];
			for (int i = 0; i < n; i++)
				cum[i + 1] = cum[i] + Arc(i).Length;
			return cum;
		}

		/// <summary>
		/// Edge and its own parameter at t, where t runs from 0 at the start to 1 at the end of
		/// the polygon along its length.
		/// </summary>
		void Locate(double t, out int edge, out double local)
		{
			double[] cum = CumulativeLengths();
			int n = cum.Length - 1;
			// A closed polygon goes round: -0.25 is 0.75, 1.25 is 0.25.
			if (Closed && (t < 0 || t > 1))
				t -= Math.Floor(t);
			double l = t * cum[n];
			edge = 0;
			while (edge < n - 1 && cum[edge + 1] < l)
				edge++;
			double el = cum[edge + 1] - cum[edge];
			local = el > 0 ? (l - cum[edge]) / el : 0;
		}

		/// <summary>
		/// Point at t, where t runs from 0 at the start to 1 at the end along the length.
		/// </summary>
		public Point2d Eval(double t)
		{
			double a;
			return Eval(t, out a);
		}

		/// <summary>
		/// Point at t and the direction of travel there.
		/// </summary>
		public Point2d Eval(double t, out double angle)
		{
			if (EdgeCount == 0)
			{
				angle = 0;
				return new Point2d(Points[0]);
			}
			int e;
			double lt;
			Locate(t, out e, out lt);
			Arc2d a = Arc(e);
			Point2d p = a.PointAt(lt);
			angle = a.Tangent(p);
			return p;
		}

		public Point2d Midpoint()
		{
			return Eval(0.5);
		}

		/// <summary>
		/// Index of the edge nearest p.
		/// </summary>
		public int ClosestSegment(Point2d p)
		{
			int best = -1;
			double bd = double.MaxValue;
			int n = EdgeCount;
			for (int i = 0; i < n; i++)
			{
				double d = Arc(i).Distance(p);
				if (d < bd)
				{
					bd = d;
					best = i;
				}
			}
			return best;
		}

		/// <summary>
		/// Index of the node nearest p.
		/// </summary>
		public int ClosestNode(Point2d p)
		{
			int best = -1;
			double bd = double.MaxValue;
			for (int i = 0; i < Points.Count; i++)
			{
				double d = Points[i].SquaredDistance(p);
				if (d < bd)
				{
					bd = d;
					best = i;
				}
			}
			return best;
		}

		public Point2d ClosestPoint(Point2d p)
		{
			if (EdgeCount == 0)
				return new Point2d(Points[0]);
			return Arc(ClosestSegment(p)).ClosestPoint(p);
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(ClosestPoint(p));
		}

		/// <summary>
		/// Length parameter (0 to 1) of the point of the polygon nearest p.
		/// </summary>
		public double Param(Point2d p)
		{
			if (EdgeCount == 0)
				return 0;
			int e = ClosestSegment(p);
			Arc2d a = Arc(e);
			double[] cum = CumulativeLengths();
			double total = cum[cum.Length - 1];
			if (total == 0)
				return 0;
			double lt = a.Param(a.ClosestPoint(p));
			return (cum[e] + Math.Max(0, Math.Min(1, lt)) * (cum[e + 1] - cum[e])) / total;
		}

		/// <summary>
		/// The open polygon from parameter t0 to t1 (0 to 1 along the length, t0 &lt; t1); each node
		/// keeps the Tag of the node that starts its edge here (the end node, of the node it is).
		/// </summary>
		Poly2d Piece(double t0, double t1)
		{
			Poly2d res = new Poly2d();
			int e0, e1;
			double l0, l1;
			Locate(t0, out e0, out l0);
			Locate(t1, out e1, out l1);
			for (int i = e0; i <= e1; i++)
			{
				Arc2d a = Arc(i);
				double s = i == e0 ? l0 : 0, t = i == e1 ? l1 : 1;
				if (t <= s && !(e0 == e1))
					continue;
				Arc2d piece = new Arc2d(a.PointAt(s), a.PointAt(t), a.Linear ? 0 : Math.Tan(a.Sweep * (t - s) / 4));
				res.Add(piece);
				res[-2].Tag = this[i].Tag;
				res[-1].Tag = t >= 1 ? this[i + 1].Tag : this[i].Tag;
			}
			return res;
		}

		/// <summary>
		/// The pieces between the given length parameters, from the start to the end; on a closed
		/// polygon the last piece runs on round to the first split (unless one is at the start).
		/// </summary>
		public List<Poly2d> Split(params double[] parameters)
		{
			return Split(new List<double>(parameters));
		}

		public List<Poly2d> Split(List<double> parameters)
		{
			List<Poly2d> res = Pieces(parameters);
			if (Closed && res.Count > 1 && !parameters.Exists(t => t <= 0 || t >= 1))
			{
				res[res.Count - 1].Add(res[0], false);
				res.RemoveAt(0);
			}
			return res;
		}

		/// <summary>
		/// The pieces between the given length parameters, from the start to the end.
		/// </summary>
		List<Poly2d> Pieces(List<double> parameters)
		{
			List<double> ts = new List<double>();
			foreach (double t in parameters)
				if (t > 0 && t < 1 && !ts.Contains(t))
					ts.Add(t);
			ts.Sort();
			List<Poly2d> res = new List<Poly2d>();
			double prev = 0;
			foreach (double t in ts)
			{
				res.Add(Piece(prev, t));
				prev = t;
			}
			res.Add(Piece(prev, 1));
			return res;
		}

		/// <summary>
		/// The pieces between the points of the polygon nearest the given points, as Split of their
		/// parameters.
		/// </summary>
		public List<Poly2d> Split(List<Point2d> pts)
		{
			return Split(pts.ToArray());
		}

		public List<Poly2d> Split(params Point2d[] pts)
		{
			List<double> ts = new List<double>();
			foreach (Point2d p in pts)
				ts.Add(Param(p));
			List<Poly2d> res = Split(ts);
			// points that all coincide on a closed polygon: the piece from one to the next runs once
			// round, the loop from them, and so does the piece back
			if (Closed && res.Count == 1 && pts.Length > 1)
				res.Add(new Poly2d(res[0]));
			return res;
		}

		/// <summary>
		/// The pieces before and after t; a closed polygon is opened at t instead: first runs from
		/// t round to t, second is empty.
		/// </summary>
		public void Split(double t, out Poly2d first, out Poly2d second)
		{
			if (Closed)
			{
				first = SubPoly(t, 1);
				second = new Poly2d();
				return;
			}
			first = Piece(0, t);
			second = Piece(t, 1);
		}

		/// <summary>
		/// The piece from length parameter start over length len; on a closed polygon it may run
		/// on past the start node. A negative len runs back from start (as PartPoly.SubPoly).
		/// </summary>
		public Poly2d SubPoly(double start, double len)
		{
			if (len < 0)
			{
				double s = start + len;
				Poly2d back = Closed ? SubPoly(s - Math.Floor(s), -len) : Piece(Math.Max(s, 0), start);
				back.Reverse();
				return back;
			}
			double end = start + len;
			if (end <= 1 || !Closed)
				return Piece(start, Math.Min(end, 1));
			Poly2d res = Piece(start, 1);
			res.Add(Piece(0, end - 1), false);
			return res;
		}

		/// <summary>
		/// The closed polygon starting at node idx.
		/// </summary>
		public Poly2d ChangeStart(int idx)
		{
			Poly2d res = new Poly2d();
			res.Closed = Closed;
			for (int i = 0; i < Points.Count; i++)
				res.Points.Add(new PolyPoint2d(Points[(idx + i) % Points.Count]));
			return res;
		}

		/// <summary>
		/// Centroid of the enclosed area (of the wire when the polygon encloses none).
		/// </summary>
		public Point2d Centroid
		{
			get
			{
				Extents2d e = Extents;
				Poly2d f = Flatten(Math.Max(e.Width, e.Height) * 1e-5 + 1e-12, FlattenMode.Arc);
				double a = 0, cx = 0, cy = 0;
				int n = f.NodeCount;
				for (int i = 0; i < n; i++)
				{
					PolyPoint2d p1 = f[i], p2 = f[(i + 1) % n];
					double c = p1.x * p2.y - p2.x * p1.y;
					a += c;
					cx += (p1.x + p2.x) * c;
					cy += (p1.y + p2.y) * c;
				}
				if (Math.Abs(a) < 1e-18)
					return WireCentroid;
				return new Point2d(cx / (3 * a), cy / (3 * a));
			}
		}

		/// <summary>
		/// Centroid of the edges as a wire of even density.
		/// </summary>
		public Point2d WireCentroid
		{
			get
			{
				double l = 0, x = 0, y = 0;
				foreach (Arc2d a in this)
				{
					double al = a.Length;
					Point2d c = a.WireCentroid;
					x += c.x * al;
					y += c.y * al;
					l += al;
				}
				if (l == 0)
					return Points.Count > 0 ? new Point2d(Points[0]) : new Point2d();
				return new Point2d(x / l, y / l);
			}
		}

		/// <summary>
		/// True for a closed polygon whose nodes and edge middles all lie about equally far from
		/// its centroid: the smallest distance is at least ratio times the largest.
		/// </summary>
		public bool IsCircular(out Circle2d circle, double ratio)
		{
			circle = null;
			if (!Closed || EdgeCount < 2)
				return false;
			Point2d c = Centroid;
			double min = double.MaxValue, max = 0, sum = 0;
			int cnt = 0;
			foreach (Arc2d a in this)
			{
				foreach (Point2d p in new Point2d[] { a.Start, a.MidPoint })
				{
					double d = c.Distance(p);
					min = Math.Min(min, d);
					max = Math.Max(max, d);
					sum += d;
					cnt++;
				}
			}
			if (max == 0 || min < ratio * max)
				return false;
			circle = new Circle2d(c, sum / cnt);
			return true;
		}

		public bool IsCircular(double ratio)
		{
			Circle2d c;
			return IsCircular(out c, ratio);
		}

		public bool Contains(Point2d p)
		{
			return Inside(p);
		}

		public override Poly2d ToPoly()
		{
			return new Poly2d(this);
		}

		public int ClosestNode(Point2d p, out double dist)
		{
			int i = ClosestNode(p);
			dist = i < 0 ? double.MaxValue : Points[i].Distance(p);
			return i;
		}

		public double ShortestSeg()
		{
			double m = double.MaxValue;
			foreach (Arc2d a in this)
				m = Math.Min(m, a.Length);
			return m;
		}

		/// <summary>
		/// The polygon with len taken off its end.
		/// </summary>
		public Poly2d Shorten(double len)
		{
			double l = Length;
			return l <= len ? new Poly2d() : Piece(0, (l - len) / l);
		}

		/// <summary>
		/// Signed turn at node idx from the edge that ends there to the edge that starts there,
		/// -pi to pi, positive to the left; 0 at the ends of an open polygon.
		/// </summary>
		internal double Turn(int idx)
		{
			int n = EdgeCount;
			if (n == 0 || (!Closed && (idx <= 0 || idx >= NodeCount - 1)))
				return 0;
			Arc2d prev = Arc((idx - 1 + NodeCount) % NodeCount), next = Arc(idx % NodeCount);
			return Calc.DifferentialAngle(prev.EndTangent, next.StartTangent);
		}

		/// <summary>
		/// True when the polygon turns at node idx by more than angle toward the outside: left for
		/// a counter clockwise outline (ccw), right otherwise.
		/// </summary>
		public bool IsOuterCorner(int idx, double angle, bool ccw = true)
		{
			double t = Turn(idx);
			return ccw ? t > angle : t < -angle;
		}

		/// <summary>
		/// As IsOuterCorner at the node found at length parameter t (false between nodes); the
		/// outside is taken from the polygon's own direction. A closed polygon goes round: 1.25 is 0.25.
		/// </summary>
		public bool IsOuterCornerAtParam(double t, double angle)
		{
			if (Closed)
				t -= Math.Floor(t);
			double[] cum = CumulativeLengths();
			double total = cum[cum.Length - 1], l = t * total;
			for (int i = 0; i < cum.Length; i++)
				if (Math.Abs(cum[i] - l) <= 1e-9 * Math.Max(1, total))
					return IsOuterCorner(i % Math.Max(1, NodeCount), angle, Direction != Direction.CW);
			return false;
		}

		/// <summary>
		/// Index of the outer corner (see IsOuterCorner) nearest p; -1 when there is none.
		/// </summary>
		public int ClosestOuterCorner(Point2d p, double angle, bool ccw)
		{
			int best = -1;
			double bd = double.MaxValue;
			for (int i = 0; i < NodeCount; i++)
			{
				if (!IsOuterCorner(i, angle, ccw))
					continue;
				double d = Points[i].SquaredDistance(p);
				if (d < bd)
				{
					bd = d;
					best = i;
				}
			}
			return best;
		}

		public bool IsConvex()
		{
			bool left = false, right = false;
			for (int i = 0; i < NodeCount; i++)
			{
				double t = Turn(i);
				left |= t > 1e-12;
				right |= t < -1e-12;
			}
			foreach (Arc2d a in this)
			{
				left |= a.Bulge > 0;
				right |= a.Bulge < 0;
			}
			return !(left && right);
		}

		/// <summary>
		/// Joins neighbouring edges that lie on one line or one circle (within tol) into one.
		/// </summary>
		public void MergeArcs(double tol = 1e-6)
		{
			for (int i = 0; i + 1 < EdgeCount;)
			{
				Arc2d a = Arc(i), b = Arc(i + 1);
				if (a.Linear != b.Linear)
				{
					i++;
					continue;
				}
				Arc2d m = a.Linear ? new Arc2d(a.Start, b.End, 0) : Arc2d.CreateCSE(a.Center, a.Start, b.End, a.Direction);
				bool same = m.Distance(a.End) <= tol && m.Distance(a.MidPoint) <= tol && m.Distance(b.MidPoint) <= tol
					&& (m.Linear || Math.Abs(m.SweepAngle - a.SweepAngle - b.SweepAngle) <= 1e-9);
				if (same)
				{
					Points[i].Bulge = m.Bulge;
					Points.RemoveAt(i + 1);
				}
				else
					i++;
			}
		}

		/// <summary>
		/// The polygon with nodes dropped while every dropped node stays within tol of the straight
		/// edge that replaces it (Douglas-Peucker on the flattened outline).
		/// </summary>
		public Poly2d DouglasPeucker(double tol)
		{
			List<Point2d> pts = Flatten(tol * 0.1, FlattenMode.Arc).ToPoints();
			if (Closed && pts.Count > 0)
				pts.Add(new Point2d(pts[0]));
			bool[] keep = new bool[pts.Count];
			if (pts.Count > 0)
			{
				keep[0] = keep[pts.Count - 1] = true;
				Simplify(pts, 0, pts.Count - 1, tol, keep);
			}
			Poly2d res = new Poly2d();
			for (int i = 0; i < pts.Count - (Closed ? 1 : 0); i++)
				if (keep[i])
					res.Add(pts[i]);
			res.Closed = Closed;
			return res;
		}

		static void Simplify(List<Point2d> pts, int i, int j, double tol, bool[] keep)
		{
			double dmax = 0;
			int idx = -1;
			for (int k = i + 1; k < j; k++)
			{
				double d = Calc.SegmentDistance(pts[k], pts[i], pts[j]);
				if (d > dmax)
				{
					dmax = d;
					idx = k;
				}
			}
			if (idx >= 0 && dmax > tol)
			{
				keep[idx] = true;
				Simplify(pts, i, idx, tol, keep);
				Simplify(pts, idx, j, tol, keep);
			}
		}

		public Poly2d LineFit(double tol)
		{
			return DouglasPeucker(tol);
		}

		/// <summary>
		/// The polygon cut into pieces of length dist (the last one shorter).
		/// </summary>
		public List<Poly2d> Measure(double dist)
		{
			double l = Length;
			List<double> ts = new List<double>();
			if (dist > 0)
				for (double d = dist; d < l - 1e-9; d += dist)
					ts.Add(d / l);
			return Pieces(ts);
		}

		/// <summary>
		/// Points along each edge at most dist apart, the nodes included.
		/// </summary>
		public List<Point2d> MeasureEdges(double dist)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Arc2d a in this)
			{
				int n = Math.Max(1, (int)Math.Ceiling(a.Length / dist));
				for (int i = 0; i < n; i++)
					res.Add(a.PointAt((double)i / n));
			}
			if (!Closed && NodeCount > 0)
				res.Add(new Point2d(End));
			return res;
		}

		/// <summary>
		/// y of the polygon read as a graph over x: the first edge spanning x, interpolated.
		/// </summary>
		public double GetY(double x)
		{
			foreach (Arc2d a in this)
				if ((a.Start.x - x) * (a.End.x - x) <= 0 && a.Start.x != a.End.x)
					return a.GetY(x);
			return x <= Start.x ? Start.y : End.y;
		}

		/// <summary>
		/// x of the polygon read as a graph over y: the first edge spanning y, interpolated.
		/// </summary>
		public double GetX(double y)
		{
			foreach (Arc2d a in this)
				if ((a.Start.y - y) * (a.End.y - y) <= 0 && a.Start.y != a.End.y)
					return a.GetX(y);
			return y <= Start.y ? Start.x : End.x;
		}

		/// <summary>
		/// The area the outline encloses, with its self crossings resolved (nonzero winding).
		/// </summary>
		public Region2d Union()
		{
			return ClipperBoolean.Union(new Region2d(this));
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(new Poly2d(this));
		}

		internal PathD ToPath(double tol)
		{
			Poly2d f = Flatten(tol, FlattenMode.Arc);
			PathD path = new PathD(f.NodeCount);
			foreach (PolyPoint2d pp in f.Points)
				path.Add(new PointD(pp.x, pp.y));
			return path;
		}

		/// <summary>
		/// The clipper's miter limit (a multiple of dist) for a corner limit given as a distance.
		/// </summary>
		internal static double MiterLimit(double dist, double limit)
		{
			return limit > 0 ? limit / Math.Abs(dist) : 2.0;
		}

		internal static JoinType Join(OffsetGapType gap)
		{
			switch (gap)
			{
				case OffsetGapType.Extended: return JoinType.Miter;
				case OffsetGapType.Square: return JoinType.Square;
				default: return JoinType.Round;
			}
		}

		/// <summary>
		/// The outline at distance dist on the right side of the direction of travel (left for
		/// negative values), corners filled as gap says; limit caps an extended corner (a
		/// distance from the corner). Several pieces of a closed outline give a region.
		/// </summary>
		public Region2d OffsetUnion(double dist, OffsetGapType gap = OffsetGapType.Round, double limit = 0)
		{
			Extents2d e = Extents;
			double tol = Math.Max(Math.Abs(dist) * 1e-3, Math.Max(e.Width, e.Height) * 1e-6) + 1e-9;
			PathsD paths = new PathsD();
			paths.Add(ToPath(tol));
			PathsD res;
			if (Closed)
			{
				double delta = Direction == Direction.CCW ? dist : -dist;
				res = Clipper2Lib.Clipper.InflatePaths(paths, delta, Join(gap), EndType.Polygon, MiterLimit(dist, limit), Region2d.Precision, tol);
			}
			else
				res = OpenOffset(dist, gap, limit, tol);
			return Region2d.FromPaths(res, Closed);
		}

		/// <summary>
		/// One side of an open polyline, as points within tol (see RawOffset).
		/// </summary>
		PathsD OpenOffset(double dist, OffsetGapType gap, double limit, double tol)
		{
			PathsD paths = new PathsD();
			paths.Add(RawOffset(dist, gap, limit).ToPath(tol));
			return paths;
		}

		/// <summary>
		/// Each edge moved by dist to the right of the direction of travel (left when negative),
		/// kept as lines and arcs; where a gap opens at a corner it is filled as gap says (an arc
		/// around the corner, the edges extended to meet while within limit of it, or a
		/// straight cut), elsewhere the moved edges are joined end to start (two straight ones
		/// where they cross). Loops that cross themselves are left in.
		/// </summary>
		internal Poly2d RawOffset(double dist, OffsetGapType gap, double limit)
		{
			List<double> d = new List<double>();
			for (int i = 0; i < EdgeCount; i++)
				d.Add(dist);
			return RawOffset(d, gap, limit);
		}

		/// <summary>
		/// As RawOffset with its own distance for each edge (dists[i] for edge i).
		/// </summary>
		internal Poly2d RawOffset(IList<double> dists, OffsetGapType gap, double limit)
		{
			List<Arc2d> src = new List<Arc2d>();
			List<double> d = new List<double>();
			for (int i = 0; i < EdgeCount; i++)
			{
				Arc2d a = Arc(i);
				// an arc between two edges of an open polygon moved past its center has no offset:
				// they meet instead (a closed outline's loop there is trimmed away, Offset2d.Trim)
				bool gone = !a.Linear && a.Radius + (a.Bulge > 0 ? dists[i] : -dists[i]) <= 0 && !Closed && i > 0 && i < EdgeCount - 1;
				if (a.Chord > 0 && !gone)
				{
					src.Add(a);
					d.Add(dists[i]);
				}
			}
			Poly2d res = new Poly2d();
			int n = src.Count;
			for (int i = 0; i < n; i++)
			{
				Arc2d a = src[i], o = a.Offset(d[i]);
				if (i > 0)
					Corner(res, src[i - 1], a, d[i], gap, limit);
				// an inner corner joined where the moved edges meet: the next edge starts there
				if (i > 0 && !res.End.IsEqualTo(o.Start, 1e-9) && o.Distance(res.End) <= Math.Abs(d[i]) * 1e-9 + 1e-12)
					o.SetStart(res.End);
				res.Add(o);
			}
			if (Closed && n > 1)
			{
				Corner(res, src[n - 1], src[0], d[0], gap, limit);
				// an inner corner at the start joined where the moved edges meet: the first edge starts there
				Arc2d first = res.Arc(0);
				if (!res.End.IsEqualTo(first.Start, 1e-9) && first.Distance(res.End) <= Math.Abs(d[0]) * 1e-9 + 1e-12)
				{
					first.SetStart(res.End);
					res[0].x = first.Start.x;
					res[0].y = first.Start.y;
					res[0].Bulge = first.Bulge;
				}
				if (!res.TryClose(Math.Abs(d[0]) * 1e-9 + 1e-12))
					res.Closed = true;
			}
			return res;
		}

		static void Corner(Poly2d res, Arc2d prev, Arc2d a, double dist, OffsetGapType gap, double limit)
		{
			Point2d from = res.End, to = a.Offset(dist).Start;
			double tol = Math.Abs(dist) * 1e-9 + 1e-12;
			if (from.IsEqualTo(to, tol))
				return;
			double turn = Calc.NormalizeAngle(a.StartTangent - prev.EndTangent + Math.PI) - Math.PI;
			bool outer = dist > 0 ? turn > 0 : turn < 0;
			Point2d corner = a.Start;
			if (outer && gap == OffsetGapType.Round)
			{
				res.Add(Arc2d.CreateCSE(corner, from, to, turn > 0 ? Direction.CCW : Direction.CW));
				return;
			}
			// an inner corner at an arc: the moved edges cut back to where they cross
			if (!outer && !(prev.Linear && a.Linear) && res.NodeCount > 1)
			{
				Arc2d last = res.LastEdge;
				Point2d x = null;
				foreach (Point2d p in Intersect2d.ArcArc(last, a.Offset(dist)))
					if (x == null || p.Distance(corner) < x.Distance(corner))
						x = p;
				if (x != null)
				{
					last.SetEnd(x);
					res[-2].Bulge = last.Bulge;
					res.Points[res.NodeCount - 1] = new PolyPoint2d(x);
					return;
				}
			}
			Point2d ip = LineIntersect(from, prev.EndTangent, to, a.StartTangent);
			if (!outer && ip != null && prev.Linear && a.Linear && res.NodeCount > 1 && new Line2d(res[res.NodeCount - 2], from).Distance(ip) <= tol && new Line2d(to, a.Offset(dist).End).Distance(ip) <= tol)
			{
				res.Points[res.NodeCount - 1] = new PolyPoint2d(ip);
				return;
			}
			if (!outer)
				ip = null;
			if (ip != null)
			{
				// the edges meet within reach of the corner, else they are cut square to the
				// corner's bisector at that reach
				double reach = gap == OffsetGapType.Extended && limit > 0 ? limit : Math.Abs(dist) * (gap == OffsetGapType.Extended ? 2.0 : 1.0);
				if (ip.Distance(corner) <= reach)
				{
					res.Add(new Arc2d(from, ip, 0));
					res.Add(new Arc2d(ip, to, 0));
					return;
				}
				Vector2d bis = (ip - corner).Normalized;
				Point2d q = corner + bis * reach;
				double across = bis.Perpendicular.Angle;
				Point2d q1 = LineIntersect(from, prev.EndTangent, q, across), q2 = LineIntersect(to, a.StartTangent, q, across);
				if (q1 != null && q2 != null)
				{
					res.Add(new Arc2d(from, q1, 0));
					res.Add(new Arc2d(q1, q2, 0));
					res.Add(new Arc2d(q2, to, 0));
					return;
				}
			}
			res.Add(new Arc2d(from, to, 0));
		}

		/// <summary>
		/// Where the carriers of the two edges (lines, whole circles) meet nearest near, if within
		/// maxdist of it; else null.
		/// </summary>
		public static Point2d CalcOffsetExtendPointSimple(Arc2d prev, Arc2d next, double maxdist, Point2d near)
		{
			Point2d best = null;
			foreach (Point2d p in Intersect2d.ArcArcInfiniteInfinite(prev, next))
				if (p.Distance(near) <= maxdist && (best == null || p.Distance(near) < best.Distance(near)))
					best = p;
			return best;
		}

		/// <summary>
		/// Where two offset edges that no longer meet are extended to: the point where their
		/// carriers meet nearest the corner, if within maxdist of it (pt1, the new end of prev,
		/// and pt2, the new start of next, are both set to it); false, leaving them, if none is.
		/// </summary>
		public static bool CalcOffsetExtendPoint(Arc2d prev, Arc2d next, ref Point2d pt1, ref Point2d pt2, double maxdist, Point2d corner, bool square, double tol)
		{
			Point2d p = CalcOffsetExtendPointSimple(prev, next, maxdist + tol, corner);
			if (p == null)
				return false;
			pt1 = new Point2d(p);
			pt2 = new Point2d(p);
			return true;
		}

		static Point2d LineIntersect(Point2d p1, double a1, Point2d p2, double a2)
		{
			double dx1 = Math.Cos(a1), dy1 = Math.Sin(a1), dx2 = Math.Cos(a2), dy2 = Math.Sin(a2);
			double den = dx1 * dy2 - dy1 * dx2;
			if (Math.Abs(den) < 1e-12)
				return null;
			double t = ((p2.x - p1.x) * dy2 - (p2.y - p1.y) * dx2) / den;
			return new Point2d(p1.x + dx1 * t, p1.y + dy1 * t);
		}

		/// <summary>
		/// The offset outline in lines and arcs, dist to the right of the direction of travel,
		/// corners filled as gap says (limit caps an extended corner, a distance from it): an
		/// open polygon's moved edges joined, a closed one's trimmed of its loops (Offset2d);
		/// where a closed outline falls apart, the longest piece. With keep, each node carries the
		/// Tag of the node that starts the nearest edge of this polygon (see KeepTags).
		/// </summary>
		public Poly2d Offset(double dist, OffsetGapType gap, double limit = 0, bool keep = false)
		{
			if (!Closed)
				return KeepTags(RawOffset(dist, gap, limit), keep);
			double reach = gap == OffsetGapType.Square ? Math.Abs(dist) : (limit > 0 ? limit : 2.0 * Math.Abs(dist));
			Poly2d raw = Offset2d.GetUntrimmed(this, dist, reach, gap);
			Region2d r = Offset2d.Trim(this, raw, dist);
			Poly2d best = null;
			foreach (Poly2d p in r)
				if (best == null || p.Length > best.Length)
					best = p;
			if (best == null)
				return new Poly2d();
			best.Closed = Closed;
			if (Closed && best.Direction != Direction)
				best.Reverse();
			// node i as the moved node i of this polygon (CommandOffsetPart copies node by node):
			// no node in the middle of a straight run, the start the node nearest this start; where
			// no loop was cut away the moved edges themselves (the fit splits arcs anywhere)
			Extents2d be = best.Extents;
			double tol = 10 * (Math.Min(Math.Max(be.Width, be.Height) * 1e-5, 1e-4) + 1e-9);
			if (r.Count == 1 && Math.Abs(raw.Length - best.Length) <= tol)
				best = raw;
			for (int i = best.NodeCount - 1; i >= 0 && best.NodeCount > 3; i--)
			{
				PolyPoint2d a = best[i - 1], b = best[i], c = best[i + 1];
				if (a.Bulge == 0 && b.Bulge == 0 && new Line2d(a, c).Distance(b) <= tol && (b - a).Dot(c - b) > 0)
					best.Points.RemoveAt(i);
			}
			int s = 0;
			for (int i = 1; i < best.NodeCount; i++)
				if (best[i].Distance(Start) < best[s].Distance(Start))
					s = i;
			best.Points.AddRange(best.Points.GetRange(0, s));
			best.Points.RemoveRange(0, s);
			return KeepTags(best, keep);
		}

		/// <summary>
		/// Each node of the offset res gets the Tag of the node of this polygon that starts the edge
		/// nearest to the middle of the offset edge the node starts (a rounded corner takes the
		/// earlier of its two edges).
		/// </summary>
		Poly2d KeepTags(Poly2d res, bool keep)
		{
			if (!keep || EdgeCount == 0)
				return res;
			for (int k = 0; k < res.NodeCount; k++)
			{
				Point2d m = k < res.EdgeCount ? res.Arc(k).MidPoint : res[k];
				int near = 0;
				double best = Arc(0).Distance(m);
				for (int j = 1; j < EdgeCount; j++)
				{
					double d = Arc(j).Distance(m);
					if (d < best)
					{
						best = d;
						near = j;
					}
				}
				res[k].Tag = this[near].Tag;
			}
			return res;
		}

		public Poly2d OffsetRound(double dist)
		{
			return Offset(dist, OffsetGapType.Round);
		}

		/// <summary>
		/// The outline of everything within r of the polygon (of its area when closed): a closed
		/// outline grown by r, an open one turned into a band with round ends.
		/// </summary>
		public Poly2d Swell(double r)
		{
			Extents2d e = Extents;
			double tol = Math.Max(Math.Abs(r) * 1e-3, Math.Max(e.Width, e.Height) * 1e-6) + 1e-9;
			PathsD paths = new PathsD();
			paths.Add(ToPath(tol));
			PathsD res = Clipper2Lib.Clipper.InflatePaths(paths, r, JoinType.Round, Closed ? EndType.Polygon : EndType.Round, 2.0, Region2d.Precision, tol);
			Poly2d best = null;
			Region2d loops = Region2d.FromPaths(res);
			foreach (Poly2d p in loops)
				if (best == null || p.Area > best.Area)
					best = p;
			// An open line that comes back on itself leaves a hole in its band: the hole is joined
			// to the outline by a slit (there and back), so the one outline leaves it out.
			foreach (Poly2d h in loops)
				if (!Closed && h != best && best.Inside(h.Start))
				{
					h.Direction = best.Direction == Direction.CCW ? Direction.CW : Direction.CCW;
					best.Closed = false;
					best.Add(best.Start.x, best.Start.y, 0);
					best.Points.AddRange(h.Points);
					best.Add(h.Start.x, h.Start.y, 0);
					best.Closed = true;
				}
			return best ?? new Poly2d();
		}

		/// <summary>
		/// The polygon rebuilt from arcs and lines: runs of nodes are replaced by one edge through
		/// them where every node lies within tol of it.
		/// </summary>
		public Poly2d ArcFit(double tol)
		{
			Poly2d f = Flatten(tol * 0.1, FlattenMode.Arc);
			List<Point2d> pts = f.ToPoints();
			if (Closed && pts.Count > 0)
				pts.Add(new Point2d(pts[0]));
			Poly2d res = new Poly2d();
			res.Closed = Closed;
			int i = 0, n = pts.Count;
			if (n == 0)
				return res;
			while (i < n - 1)
			{
				// the longest run from i that one edge fits: steps doubled while it fits, then
				// halved back to the last end that fits
				int best = i + 1, step = 1;
				double bulge = 0, b;
				while (best + step < n && Fits(pts, i, best + step, tol, out b))
				{
					best += step;
					bulge = b;
					step *= 2;
				}
				for (step /= 2; step > 0; step /= 2)
					if (best + step < n && Fits(pts, i, best + step, tol, out b))
					{
						best += step;
						bulge = b;
					}
				res.Add(pts[i].x, pts[i].y, bulge);
				i = best;
			}
			if (!Closed)
				res.Add(pts[n - 1]);
			return res;
		}

		static bool Fits(List<Point2d> pts, int i, int j, double tol, out double bulge)
		{
			Arc2d a = Arc2d.Create3p(pts[i], pts[(i + j) / 2], pts[j]);
			bulge = a.Bulge;
			// a tiny bulge is a straight line
			if (Math.Abs(bulge) < 1e-9)
				bulge = 0;
			a.Bulge = bulge;
			if (Math.Abs(a.Sweep) > Math.PI * 1.5)
				return false;
			for (int k = i + 1; k <= j; k++)
			{
				// the nodes and the middles of the chords between them stay near the edge
				if (k < j && a.Distance(pts[k]) > tol)
					return false;
				if (a.Distance(pts[k - 1].Midpoint(pts[k])) > tol)
					return false;
				if (k < j && a.Param(pts[k]) < a.Param(pts[k - 1]) - 1e-9)
					return false;
			}
			return true;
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
						a += Arc(i).SegmentArea;
				}
				return a;
			}
		}

		public double Area
		{
			get { return Math.Abs(SignedArea); }
		}

		/// <summary>
		/// The signed area found another way, from a fine straight-edged copy, to check
		/// SignedArea against.
		/// </summary>
		public double SignedAreaOLD
		{
			get
			{
				Extents2d e = Extents;
				Poly2d f = Flatten(Math.Max(e.Width, e.Height) * 1e-6 + 1e-12, FlattenMode.Arc);
				double a = 0;
				for (int i = 0; i < f.NodeCount; i++)
				{
					PolyPoint2d p1 = f.Points[i], p2 = f.Points[(i + 1) % f.NodeCount];
					a += p1.x * p2.y - p2.x * p1.y;
				}
				return a * 0.5;
			}
		}

		/// <summary>
		/// The part of the closed polygon inside the box (the largest piece when it falls apart);
		/// false when nothing is inside.
		/// </summary>
		public bool Clip(Extents2d box, ref Poly2d result)
		{
			Poly2d best = null;
			foreach (Poly2d p in new Region2d(this).Intersection(box.ToRegion()))
				if (best == null || p.Area > best.Area)
					best = p;
			if (best == null)
				return false;
			result = best;
			return true;
		}

		/// <summary>
		/// Turning direction of the outline (None without area); setting it reverses the polygon
		/// when it turns the other way, setting None changes nothing.
		/// </summary>
		public Direction Direction
		{
			get
			{
				double a = SignedArea;
				return a < 0 ? Direction.CW : a > 0 ? Direction.CCW : Direction.None;
			}
			set
			{
				Direction d = Direction;
				if (value != Direction.None && d != Direction.None && value != d)
					Reverse();
			}
		}

		/// <summary>
		/// Runs the same edges backwards: the nodes in reverse order, each bulge moved to the node
		/// that now starts its edge and negated. A closed polygon keeps its start node, so the point
		/// at length parameter t is the one at 1 - t of the reversed polygon.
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
			else
			{
				PolyPoint2d start = Points[n - 1];
				Points.RemoveAt(n - 1);
				Points.Insert(0, start);
			}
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
				if ((a.y > p.y) != (b.y > p.y) && Arc2d.LeftOf(a, b, p))
					inside = !inside;
			}
			for (int i = 0; i < n; i++)
			{
				if (Points[i].Bulge != 0 && Arc(i).InsideSegment(p))
					inside = !inside;
			}
			return inside;
		}

		public Poly2d Flatten(double tol, FlattenMode mode = FlattenMode.Arc)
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

		/// <summary>
		/// As IsOuterCorner(idx, angle) for any turn toward the outside (angle 0).
		/// </summary>
		public bool IsOuterCorner(int idx)
		{
			return IsOuterCorner(idx, 0);
		}

		/// <summary>
		/// As IsCircular(out circle, ratio) for a true circle (ratio 1 - 1e-6).
		/// </summary>
		public bool IsCircular(out Circle2d circle)
		{
			return IsCircular(out circle, 1 - 1.0e-6);
		}

		/// <summary>
		/// Index of the edge nearest p, and the distance from p to that edge (as the callers read
		/// it: a tolerance test, the nearest of several polys).
		/// </summary>
		public int ClosestSegment(Point2d p, out double dist)
		{
			int i = ClosestSegment(p);
			dist = i < 0 ? 0 : Arc(i).Distance(p);
			return i;
		}

		/// <summary>
		/// The area the closed outline covers when each edge is pushed out by its own distance
		/// (dists[i] for edge i; edges past the list take the last one): the outline's area united
		/// with a band of that width around each edge, with round ends (square when not round).
		/// </summary>
		public Region2d Offset(List<double> dists, double tol, bool round)
		{
			Region2d res = Union();
			for (int i = 0; i < EdgeCount && dists.Count > 0; i++)
			{
				double d = dists[Math.Min(i, dists.Count - 1)];
				if (d <= 0)
					continue;
				Poly2d e = new Poly2d();
				e.Add(Arc(i));
				PathsD paths = new PathsD();
				paths.Add(e.ToPath(tol));
				PathsD band = Clipper2Lib.Clipper.InflatePaths(paths, d, round ? JoinType.Round : JoinType.Miter, round ? EndType.Round : EndType.Square, 2.0, Region2d.Precision, tol);
				res = res.Union(Region2d.FromPaths(band, true));
			}
			return res;
		}
	}
}
