using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A polygon edge: a straight line (Bulge 0) or a circular arc from Start to End. Bulge is tan
	/// of a quarter of the swept angle; positive turns counter clockwise.
	/// </summary>
	public class Arc2d : Geometry2d, ICircular2d
	{
		public Point2d Start;
		public Point2d End;
		public double Bulge;

		public Arc2d()
		{
			Start = new Point2d();
			End = new Point2d();
		}

		public Arc2d(Arc2d a) : this(a.Start, a.End, a.Bulge)
		{
		}

		/// <summary>
		/// A straight edge.
		/// </summary>
		public Arc2d(Point2d start, Point2d end) : this(start, end, 0)
		{
		}

		public Arc2d(Line2d l) : this(l.Start, l.End, 0)
		{
		}

		public static Arc2d CreateFromLine(Line2d l)
		{
			return new Arc2d(l.Start, l.End, 0);
		}

		public static Arc2d CreateFromLine(Point2d start, Point2d end)
		{
			return new Arc2d(start, end, 0);
		}

		/// <summary>
		/// Arc from p1 through p2 to p3; straight when the points are in line.
		/// </summary>
		public static Arc2d Create3p(Point2d p1, Point2d p2, Point2d p3)
		{
			Vector2d a = p1 - p2, b = p3 - p2;
			double cross = (p3.x - p1.x) * (p2.y - p1.y) - (p3.y - p1.y) * (p2.x - p1.x);
			if (Math.Abs(cross) < 1e-12 * (a.SquaredLength + b.SquaredLength))
				return new Arc2d(p1, p3, 0);
			// the angle at p2 is half of the rest of the circle: bulge = cot(angle / 2)
			double alpha = a.SmallestAngle(b);
			double bulge = 1.0 / Math.Tan(alpha / 2);
			// a counter clockwise arc passes right of its chord
			return new Arc2d(p1, p3, cross < 0 ? bulge : -bulge);
		}

		/// <summary>
		/// Arc from start to end leaving start in the direction startangle.
		/// </summary>
		public static Arc2d CreateSED(Point2d start, Point2d end, double startangle)
		{
			double d = start.Angle(end) - startangle;
			d = Math.Atan2(Math.Sin(d), Math.Cos(d));
			return new Arc2d(start, end, Math.Tan(d / 2));
		}

		/// <summary>
		/// Arc from start to end with the given radius, turning in dir; large picks the arc over
		/// half a circle.
		/// </summary>
		public static Arc2d CreateSER(Point2d start, Point2d end, double radius, Direction dir, bool large)
		{
			double half = Math.Min(1.0, start.Distance(end) / (2 * radius));
			double sweep = 2 * Math.Asin(half);
			if (large)
				sweep = Math.PI * 2 - sweep;
			double b = Math.Tan(sweep / 4);
			return new Arc2d(start, end, dir == Direction.CCW ? b : -b);
		}

		/// <summary>
		/// Arc leaving start in the direction startangle and ending where it touches the line
		/// through end in the direction endangle, travelling along it; straight to end when the
		/// directions are the same.
		/// </summary>
		public static Arc2d CreateSACA(Point2d start, double startangle, Point2d end, double endangle)
		{
			Vector2d n = Vector2d.CreateFromAngle(startangle).Perpendicular, n2 = Vector2d.CreateFromAngle(endangle).Perpendicular;
			double den = 1 - n2.Dot(n);
			if (Math.Abs(den) < 1e-12)
				return new Arc2d(start, end, 0);
			// signed radius: the center lies that far left of both lines
			double r = n2.Dot(start - end) / den;
			Point2d c = start + n * r;
			Point2d t = c - n2 * r;
			return CreateCSE(c, start, t, r > 0 ? Direction.CCW : Direction.CW);
		}

		/// <summary>
		/// Arc around center from start, sweeping angle in dir.
		/// </summary>
		public static Arc2d CreateCSA(Point2d center, Point2d start, double angle, Direction dir)
		{
			double sweep = dir == Direction.CCW ? Math.Abs(angle) : -Math.Abs(angle);
			Point2d end = center.Polar(center.Angle(start) + sweep, center.Distance(start));
			return new Arc2d(start, end, Math.Tan(sweep / 4));
		}

		public static Arc2d CreateCSL(Point2d center, Point2d start, double length)
		{
			return CreateCSL(center, start, length, Direction.CCW);
		}

		/// <summary>
		/// Arc around center from start with the given length, turning in dir.
		/// </summary>
		public static Arc2d CreateCSL(Point2d center, Point2d start, double length, Direction dir)
		{
			return CreateCSA(center, start, length / center.Distance(start), dir);
		}

		public Arc2d(double x1, double y1, double x2, double y2, double bulge)
		{
			Start = new Point2d(x1, y1);
			End = new Point2d(x2, y2);
			Bulge = bulge;
		}

		public Arc2d(Point2d start, Point2d end, double bulge)
		{
			Start = new Point2d(start);
			End = new Point2d(end);
			Bulge = bulge;
		}

		/// <summary>
		/// Arc from center, radius, start and end angle, turning in dir.
		/// </summary>
		public static Arc2d CreateCRAA(Point2d center, double radius, double startangle, double endangle, Direction dir = Direction.CCW)
		{
			double sweep = endangle - startangle;
			if (dir == Direction.CCW)
			{
				while (sweep <= 0) sweep += Math.PI * 2;
				while (sweep > Math.PI * 2) sweep -= Math.PI * 2;
			}
			else
			{
				while (sweep >= 0) sweep -= Math.PI * 2;
				while (sweep < -Math.PI * 2) sweep += Math.PI * 2;
			}
			return new Arc2d(center.Polar(startangle, radius), center.Polar(endangle, radius), Math.Tan(sweep / 4));
		}

		/// <summary>
		/// Arc around center from start to end, turning in dir. The radius is the start point's.
		/// </summary>
		public static Arc2d CreateCSE(Point2d center, Point2d start, Point2d end, Direction dir = Direction.CCW)
		{
			// no turning direction: the straight edge (a line's Direction and Center are passed for it)
			if (dir == Direction.None)
				return new Arc2d(start, end, 0);
			double r = center.Distance(start);
			Arc2d a = CreateCRAA(center, r, center.Angle(start), center.Angle(end), dir);
			a.Start = new Point2d(start);
			a.End = new Point2d(end);
			return a;
		}

		public double X1 { get { return Start.x; } }
		public double Y1 { get { return Start.y; } }
		public double X2 { get { return End.x; } }
		public double Y2 { get { return End.y; } }

		public bool Linear
		{
			get { return Bulge == 0.0; }
		}

		public Direction Direction
		{
			get { return Bulge < 0 ? Direction.CW : Bulge > 0 ? Direction.CCW : Direction.None; }
		}

		/// <summary>
		/// Direction of travel at Start, in the range 0 to 2 pi.
		/// </summary>
		public double StartTangent
		{
			get
			{
				if (Linear)
					return Start.Angle(End);
				double a = Center.Angle(Start) + (Bulge > 0 ? Math.PI / 2 : -Math.PI / 2);
				return a < 0 ? a + Math.PI * 2 : a >= Math.PI * 2 ? a - Math.PI * 2 : a;
			}
		}

		/// <summary>
		/// Direction of travel at End, in the range 0 to 2 pi.
		/// </summary>
		public double EndTangent
		{
			get { return Tangent(End); }
		}

		/// <summary>
		/// Direction of travel where the edge passes p (p on the edge's circle), 0 to 2 pi.
		/// </summary>
		public double Tangent(Point2d p)
		{
			if (Linear)
				return Start.Angle(End);
			return Calc.NormalizeAngle(Center.Angle(p) + (Bulge > 0 ? Math.PI / 2 : -Math.PI / 2));
		}

		public double SweepAngle
		{
			get { return Math.Abs(Sweep); }
		}

		public double SignedSweepAngle
		{
			get { return Sweep; }
		}

		public Point2d MidPoint
		{
			get { return PointAt(0.5); }
		}

		public Point2d Eval(double t)
		{
			return PointAt(t);
		}

		/// <summary>
		/// Point at t and the direction of travel there.
		/// </summary>
		public Point2d Eval(double t, out double tangentangle)
		{
			Point2d p = PointAt(t);
			tangentangle = Tangent(p);
			return p;
		}

		/// <summary>
		/// Parameter (0 at Start, 1 at End) of the point of the edge nearest p; points beyond the
		/// ends of an arc give values above 1.
		/// </summary>
		public double Param(Point2d p)
		{
			if (Linear)
				return new Line2d(Start, End).Param(p);
			Point2d c = Center;
			double d = c.Angle(p) - c.Angle(Start);
			if (Bulge < 0)
				d = -d;
			// a point at Start may come out a rounding error short of a full turn
			d = Calc.NormalizeAngle(d);
			return (d > Math.PI * 2 - 1e-9 ? 0 : d) / SweepAngle;
		}

		/// <summary>
		/// True when p, a point on the edge's circle, lies within the arc.
		/// </summary>
		public bool IsCirclePointOnArc(Point2d p)
		{
			double t = Param(p);
			return t <= 1 + 1e-9 || t * SweepAngle >= Math.PI * 2 - 1e-9;
		}

		public Point2d ClosestPointInfinite(Point2d p)
		{
			if (Linear)
				return new Line2d(Start, End).ClosestPointInfinite(p);
			Point2d c = Center;
			return c.Polar(c.Angle(p), Radius);
		}

		public Point2d ClosestPoint(Point2d p)
		{
			if (Linear)
				return new Line2d(Start, End).ClosestPoint(p);
			Point2d c = Center;
			if (p.IsEqualTo(c, 0))
				return new Point2d(Start);
			Point2d q = c.Polar(c.Angle(p), Radius);
			if (IsCirclePointOnArc(q))
				return q;
			return p.SquaredDistance(Start) <= p.SquaredDistance(End) ? new Point2d(Start) : new Point2d(End);
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(ClosestPoint(p));
		}

		/// <summary>
		/// Moves the start to p, keeping the center and the turning direction of an arc.
		/// </summary>
		public void SetStart(Point2d p)
		{
			if (!Linear)
				Bulge = BulgeAround(Center, p, End, Bulge);
			Start = new Point2d(p);
		}

		/// <summary>
		/// Moves the end to p, keeping the center and the turning direction of an arc.
		/// </summary>
		public void SetEnd(Point2d p)
		{
			if (!Linear)
				Bulge = BulgeAround(Center, Start, p, Bulge);
			End = new Point2d(p);
		}

		static double BulgeAround(Point2d c, Point2d s, Point2d e, double bulge)
		{
			double d = c.Angle(e) - c.Angle(s);
			if (bulge < 0)
				d = -d;
			double sweep = Calc.NormalizeAngle(d);
			return bulge < 0 ? -Math.Tan(sweep / 4) : Math.Tan(sweep / 4);
		}

		/// <summary>
		/// The edge moved sideways by dist, to the right of the direction of travel for positive
		/// values: an arc keeps its center and sweep.
		/// </summary>
		public Arc2d Offset(double dist)
		{
			if (Linear)
				return CreateFromLine(new Line2d(Start, End).Offset(dist));
			Point2d c = Center;
			double r = Radius;
			double f = (r + (Bulge > 0 ? dist : -dist)) / r;
			return new Arc2d(new Point2d(c.x + (Start.x - c.x) * f, c.y + (Start.y - c.y) * f),
				new Point2d(c.x + (End.x - c.x) * f, c.y + (End.y - c.y) * f), Bulge);
		}

		/// <summary>
		/// As Offset; an arc moved past its center comes out turned half around.
		/// </summary>
		public Arc2d Offset2(double dist)
		{
			return Offset(dist);
		}

		/// <summary>
		/// As Offset; wasoutside tells that an arc was moved past its center.
		/// </summary>
		public Arc2d Offset2(double dist, out bool wasoutside)
		{
			wasoutside = !Linear && Radius + (Bulge > 0 ? dist : -dist) < 0;
			return Offset(dist);
		}

		/// <summary>
		/// Direction vector at t between v1 (at Start) and v2 (at End) for a tool that turns with
		/// the edge: v1 turned about z with the edge so far, v2 turned back by the rest, and the
		/// two blended; angular blends by angle instead of along the chord between the tips,
		/// normalize makes the result unit length.
		/// </summary>
		public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t, bool angular = false, bool normalize = false)
		{
			double s = Sweep;
			Vector3d a = new Vector3d(v1), b = new Vector3d(v2);
			a.RotateZ(s * t);
			b.RotateZ(-s * (1 - t));
			Vector3d r;
			double ang = a.Angle(b);
			Vector3d axis = a.Cross(b);
			if (angular && ang > 1e-12 && axis.Length > 1e-12)
			{
				r = a.GetRotated(ang * t, axis, true);
				r = r * (a.Length + (b.Length - a.Length) * t);
			}
			else
				r = a + (b - a) * t;
			if (normalize)
				r.Normalize();
			return r;
		}

		public bool IsOn(Point2d p, double tol)
		{
			return Distance(p) <= tol;
		}

		/// <summary>
		/// Unit vector of the direction of travel at Start.
		/// </summary>
		public Vector2d StartVector()
		{
			return Vector2d.CreateFromAngle(StartTangent);
		}

		public Vector2d EndVector()
		{
			return Vector2d.CreateFromAngle(EndTangent);
		}

		/// <summary>
		/// The edge cut where it turns back in y (at the top and bottom of its circle).
		/// </summary>
		public List<Arc2d> MakeYMonotone()
		{
			return SplitAtAngles(Math.PI / 2, Math.PI * 1.5);
		}

		/// <summary>
		/// The edge cut where it turns back in x (at the left and right of its circle).
		/// </summary>
		public List<Arc2d> MakeXMonotone()
		{
			return SplitAtAngles(0, Math.PI);
		}

		List<Arc2d> SplitAtAngles(double a1, double a2)
		{
			List<Arc2d> res = new List<Arc2d>();
			if (Linear)
			{
				res.Add(new Arc2d(this));
				return res;
			}
			Point2d c = Center;
			List<double> ts = new List<double>();
			foreach (double a in new double[] { a1, a2 })
			{
				double t = Param(c.Polar(a, Radius));
				if (t > 1e-12 && t < 1 - 1e-12)
					ts.Add(t);
			}
			ts.Sort();
			Arc2d rest = this;
			double done = 0;
			foreach (double t in ts)
			{
				Arc2d a, b;
				rest.Split((t - done) / (1 - done), out a, out b);
				res.Add(a);
				rest = b;
				done = t;
			}
			res.Add(rest == this ? new Arc2d(this) : rest);
			return res;
		}

		/// <summary>
		/// For an arc monotone in x: Bottom (Left) when it bulges below its chord, else Top.
		/// </summary>
		public Side SideXMonotone()
		{
			if (Linear)
				return Genamo.Side.On;
			return MidPoint.y < (Start.y + End.y) * 0.5 ? Genamo.Side.Bottom : Genamo.Side.Top;
		}

		public void Split(double t, out Arc2d first, out Arc2d second)
		{
			Point2d p = PointAt(t);
			double b1 = Linear ? 0 : Math.Tan(Sweep * t / 4);
			double b2 = Linear ? 0 : Math.Tan(Sweep * (1 - t) / 4);
			first = new Arc2d(Start, p, b1);
			second = new Arc2d(p, End, b2);
		}

		public List<Arc2d> Split(double t)
		{
			Arc2d a, b;
			Split(t, out a, out b);
			return new List<Arc2d> { a, b };
		}

		/// <summary>
		/// The three pieces before t1, between t1 and t2 and after t2 (0 &lt;= t1 &lt; t2 &lt;= 1); a
		/// piece may be of no length.
		/// </summary>
		public List<Arc2d> Split(double t1, double t2)
		{
			Arc2d a, rest, b, c;
			Split(t1, out a, out rest);
			rest.Split((t2 - t1) / (1 - t1), out b, out c);
			return new List<Arc2d> { a, b, c };
		}

		/// <summary>
		/// The pieces between the given parameters (see Split(List&lt;double&gt;)).
		/// </summary>
		public List<Arc2d> Split(IEnumerable<double> ts)
		{
			return Split(new List<double>(ts));
		}

		/// <summary>
		/// The pieces between the given parameters (sorted; those outside 0..1 are ignored).
		/// </summary>
		public List<Arc2d> Split(List<double> parameters)
		{
			List<double> ts = new List<double>(parameters);
			ts.Sort();
			List<Arc2d> res = new List<Arc2d>();
			Arc2d rest = this;
			double done = 0;
			foreach (double t in ts)
			{
				if (t <= done || t >= 1)
					continue;
				Arc2d a, b;
				rest.Split((t - done) / (1 - done), out a, out b);
				res.Add(a);
				rest = b;
				done = t;
			}
			res.Add(rest);
			return res;
		}

		/// <summary>
		/// Whether p lies in the circular segment between the chord and the arc (on the piece
		/// itself for a straight edge), within 1e-6.
		/// </summary>
		public bool SegmentContains(Point2d p)
		{
			if (Linear)
				return new Line2d(Start, End).Distance(p) <= 1e-6;
			if (Center.Distance(p) > Radius + 1e-6)
				return false;
			Side s = p.Side(Start, End, 1e-6);
			return s == Genamo.Side.On || s == MidPoint.Side(Start, End);
		}

		/// <summary>
		/// The rest of the circle: the same end points, turning the other way.
		/// </summary>
		public Arc2d Complement()
		{
			return new Arc2d(Start, End, -1.0 / Bulge);
		}

		/// <summary>
		/// x where an arc that is monotone in y (or the line) reaches height y.
		/// </summary>
		public double GetX(double y)
		{
			if (Linear)
				return Calc.GetX(Start, End, y);
			Point2d c = Center;
			double r = Radius, dy = y - c.y;
			double dx = Math.Sqrt(Math.Max(0, r * r - dy * dy));
			Point2d p1 = new Point2d(c.x + dx, y), p2 = new Point2d(c.x - dx, y);
			return Param(p1) <= Param(p2) ? p1.x : p2.x;
		}

		/// <summary>
		/// y where an arc that is monotone in x (or the line) reaches x.
		/// </summary>
		public double GetY(double x)
		{
			if (Linear)
				return new Line2d(Start, End).GetY(x);
			Point2d c = Center;
			double r = Radius, dx = x - c.x;
			double dy = Math.Sqrt(Math.Max(0, r * r - dx * dx));
			Point2d p1 = new Point2d(x, c.y + dy), p2 = new Point2d(x, c.y - dy);
			return Param(p1) <= Param(p2) ? p1.y : p2.y;
		}

		/// <summary>
		/// For an arc monotone in y: Left when it bulges toward smaller x than its chord.
		/// </summary>
		public Side SideYMonotone()
		{
			if (Linear)
				return Genamo.Side.On;
			return MidPoint.x < (Start.x + End.x) * 0.5 ? Genamo.Side.Left : Genamo.Side.Right;
		}

		/// <summary>
		/// Centroid of the edge as a wire of even density.
		/// </summary>
		public Point2d WireCentroid
		{
			get
			{
				if (Linear)
					return MidPoint;
				Point2d c = Center;
				double h = SweepAngle / 2;
				double d = Radius * Math.Sin(h) / h;
				return c.Polar(c.Angle(MidPoint), d);
			}
		}

		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(Start.x, Start.y, Bulge);
			p.Add(End.x, End.y);
			return p;
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(ToPoly());
		}

		/// <summary>
		/// Signed height of the edge's middle over its chord, positive when it bulges to the left
		/// of Start to End (a clockwise arc); 0 for a line.
		/// </summary>
		public double LeftDeflection
		{
			get { return -Bulge * Chord / 2; }
		}

		public double Chord
		{
			get { return Start.Distance(End); }
		}

		/// <summary>
		/// Signed swept angle, positive counter clockwise.
		/// </summary>
		public double Sweep
		{
			get { return 4.0 * Math.Atan(Bulge); }
		}

		public double Radius
		{
			get
			{
				if (Linear)
					return double.PositiveInfinity;
				return Math.Abs(Chord * (1 + Bulge * Bulge) / (4 * Bulge));
			}
		}

		public Point2d Center
		{
			get
			{
				double h = (1 - Bulge * Bulge) / (4 * Bulge);
				double dx = End.x - Start.x, dy = End.y - Start.y;
				return new Point2d((Start.x + End.x) * 0.5 - dy * h, (Start.y + End.y) * 0.5 + dx * h);
			}
		}

		public double StartAngle
		{
			get { return Center.Angle(Start); }
		}

		public double EndAngle
		{
			get { return Center.Angle(End); }
		}

		/// <summary>
		/// Largest distance between the chord and the arc.
		/// </summary>
		public double SegmentHeight
		{
			get { return Math.Abs(Bulge) * Chord * 0.5; }
		}

		public double Length
		{
			get
			{
				if (Linear)
					return Chord;
				return Math.Abs(Sweep) * Radius;
			}
		}

		/// <summary>
		/// Point at parameter t (0 at Start, 1 at End), evenly spaced along the edge.
		/// </summary>
		public Point2d PointAt(double t)
		{
			if (Linear)
				return new Point2d(Start.x + (End.x - Start.x) * t, Start.y + (End.y - Start.y) * t);
			Point2d c = Center;
			return c.Polar(c.Angle(Start) + Sweep * t, Radius);
		}

		/// <summary>
		/// Signed area between the chord and the arc: positive for a counter clockwise bulge,
		/// which lies right of the chord and so adds to a counter clockwise outline.
		/// </summary>
		internal double SegmentArea
		{
			get
			{
				if (Linear)
					return 0;
				double r = Radius, s = Sweep;
				return 0.5 * r * r * (s - Math.Sin(s));
			}
		}

		/// <summary>
		/// True when p lies between the chord and the arc.
		/// </summary>
		internal bool InsideSegment(Point2d p)
		{
			if (Linear)
				return false;
			if (Center.Distance(p) >= Radius)
				return false;
			// The side is found as Poly2d.Inside's crossing test finds it (LeftOf, the chord
			// taken upward; a point on a level chord counts as above it), so two arcs on one chord
			// (a circle of two arcs) and the chord polygon agree on a point on the chord.
			bool right = Start.y == End.y ? (Start.x < End.x) != (p.y >= Start.y) : (Start.y < End.y) != LeftOf(Start, End, p);
			// a counter clockwise arc lies right of its chord
			return Bulge > 0 ? right : !right;
		}

		/// <summary>
		/// True when p is left of the line through a and b at p's height, worked out from the lower
		/// end so that either order of a and b gives the same answer.
		/// </summary>
		internal static bool LeftOf(Point2d a, Point2d b, Point2d p)
		{
			if (a.y > b.y)
			{
				Point2d t = a;
				a = b;
				b = t;
			}
			return p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x;
		}

		public void Reverse()
		{
			Point2d t = Start;
			Start = End;
			End = t;
			Bulge = -Bulge;
		}

		/// <summary>
		/// The edge as a polygon within tol of the arc. Arc and Adaptive put the nodes on the arc;
		/// Extended puts them outside so the chords touch the arc and the polygon encloses it.
		/// </summary>
		public Poly2d Flatten(double tol, FlattenMode mode = FlattenMode.Arc)
		{
			Poly2d res = new Poly2d();
			res.Add(Start.x, Start.y);
			if (!Linear)
			{
				double r = Radius, sweep = Sweep;
				double step = r > tol ? 2 * Math.Acos(1 - tol / r) : Math.PI / 2;
				int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / step));
				double da = sweep / n;
				Point2d c = Center;
				double a0 = c.Angle(Start);
				if (mode == FlattenMode.Extended)
				{
					double re = r / Math.Cos(da / 2);
					for (int i = 0; i < n; i++)
					{
						Point2d p = c.Polar(a0 + da * (i + 0.5), re);
						res.Add(p.x, p.y);
					}
				}
				else
				{
					for (int i = 1; i < n; i++)
					{
						Point2d p = c.Polar(a0 + da * i, r);
						res.Add(p.x, p.y);
					}
				}
			}
			res.Add(End.x, End.y);
			return res;
		}

		public override void Transform(Matrix2d matrix)
		{
			Start.Transform(matrix);
			End.Transform(matrix);
			if (matrix.IsMirroring())
				Bulge = -Bulge;
		}

		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d(Start, End);
				if (!Linear)
				{
					Point2d c = Center;
					double r = Radius, a0 = c.Angle(Start), sweep = Sweep;
					for (int q = 0; q < 4; q++)
					{
						double a = q * Math.PI / 2;
						double d = sweep > 0 ? a - a0 : a0 - a;
						while (d < 0) d += Math.PI * 2;
						while (d >= Math.PI * 2) d -= Math.PI * 2;
						if (d <= Math.Abs(sweep))
							e.Append(c.Polar(a, r));
					}
				}
				return e;
			}
		}
	}
}
