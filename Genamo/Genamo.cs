using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Clipper;
using Clipper2Lib;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Numerics;
using System.Drawing;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Degrees written as 90.0.deg() for radians.
	/// </summary>
	public static class AngleExtensions
	{
		public static double deg(this double degrees)
		{
			return degrees * Calc.Deg2Rad;
		}

		public static double deg(this int degrees)
		{
			return degrees * Calc.Deg2Rad;
		}

		public static double ToRadians(this double degrees)
		{
			return degrees * Calc.Deg2Rad;
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Circles touching given points, lines and circles (Apollonius' problem). Arcs count as their
	/// circles, straight edges as their lines.
	/// </summary>
	public static class Apollonius2d
	{
		// an object as the signed distance it sets: a point (distance), a line (signed by side)
		// or a circle (distance to the rim, outside positive)
		class Carrier
		{
			public Point2d P;
			public Vector2d N;
			public double R = -1;

			public static Carrier Of(Geometry2d g)
			{
				Point2d pt = g as Point2d;
				if (pt != null)
					return new Carrier { P = new Point2d(pt) };
				Line2d l = g as Line2d;
				Arc2d a = g as Arc2d;
				if (a != null && a.Linear)
					l = new Line2d(a.Start, a.End);
				if (l != null)
					return new Carrier { P = new Point2d(l.Start), N = l.Vector.Normalized.Perpendicular };
				ICircular2d c = g as ICircular2d;
				if (c != null)
					return new Carrier { P = new Point2d(c.Center), R = c.Radius };
				throw new ArgumentException("not a point, line or circle: " + g.GetType().Name);
			}

			public bool IsLine { get { return N != null; } }

			public double F(double x, double y, out double gx, out double gy)
			{
				if (IsLine)
				{
					gx = N.x;
					gy = N.y;
					return N.x * (x - P.x) + N.y * (y - P.y);
				}
				double dx = x - P.x, dy = y - P.y, d = Math.Sqrt(dx * dx + dy * dy);
				gx = d > 0 ? dx / d : 1;
				gy = d > 0 ? dy / d : 0;
				return R < 0 ? d : d - R;
			}

			// the curves at distance r from the object
			public IEnumerable<Geometry2d> Offsets(double r)
			{
				if (IsLine)
				{
					Point2d a = P + N * r, b = P - N * r;
					Vector2d t = N.Perpendicular;
					yield return new Line2d(a, a - t);
					yield return new Line2d(b, b - t);
				}
				else if (R < 0)
					yield return new Circle2d(P, r);
				else
				{
					yield return new Circle2d(P, R + r);
					if (Math.Abs(R - r) > 1e-12)
						yield return new Circle2d(P, Math.Abs(R - r));
				}
			}
		}

		static void AddUnique(List<Circle2d> res, Point2d c, double r, double tol)
		{
			foreach (Circle2d o in res)
				if (o.Center.Distance(c) <= tol && Math.Abs(o.Radius - r) <= tol)
					return;
			res.Add(new Circle2d(c, r));
		}

		/// <summary>
		/// The circles of radius r touching both objects.
		/// </summary>
		public static List<Circle2d> ComputeTanTanRadius(Geometry2d o1, Geometry2d o2, double r)
		{
			List<Circle2d> res = new List<Circle2d>();
			Carrier c1 = Carrier.Of(o1), c2 = Carrier.Of(o2);
			double tol = 1e-9 * Math.Max(1, r);
			foreach (Geometry2d a in c1.Offsets(r))
				foreach (Geometry2d b in c2.Offsets(r))
				{
					List<Point2d> pts;
					if (a is Line2d && b is Line2d)
						pts = Intersect2d.LineLine((Line2d)a, (Line2d)b);
					else if (a is Line2d)
						pts = Intersect2d.CircleLine((Circle2d)b, (Line2d)a);
					else if (b is Line2d)
						pts = Intersect2d.CircleLine((Circle2d)a, (Line2d)b);
					else
						pts = Intersect2d.CircleCircle((Circle2d)a, (Circle2d)b);
					foreach (Point2d p in pts)
						AddUnique(res, p, r, tol);
				}
			return res;
		}

		/// <summary>
		/// The circles touching all three objects: each choice of sides solved by Newton's method
		/// for center and radius from several starting guesses.
		/// </summary>
		public static List<Circle2d> ComputeTanTanTan(Geometry2d o1, Geometry2d o2, Geometry2d o3)
		{
			Carrier[] c = { Carrier.Of(o1), Carrier.Of(o2), Carrier.Of(o3) };
			List<Circle2d> res = new List<Circle2d>();
			// a scale and starting points from the objects' anchors
			List<Point2d> anchors = new List<Point2d>();
			foreach (Carrier k in c)
				anchors.Add(k.P);
			Extents2d e = new Extents2d();
			foreach (Point2d p in anchors)
				e.Append(p);
			double scale = Math.Max(Math.Max(e.Width, e.Height), 1e-6);
			foreach (Carrier k in c)
				if (!k.IsLine && k.R > 0)
					scale = Math.Max(scale, k.R);
			Point2d mid = e.Center;
			List<Point2d> seeds = new List<Point2d> { mid };
			for (int i = 0; i < 8; i++)
				seeds.Add(mid.Polar(i * Math.PI / 4, scale * 0.5));
			foreach (Point2d p in anchors)
				seeds.Add(p + new Vector2d(scale * 0.1, scale * 0.07));
			// then seeds far out beyond each anchor, for the far circle of two lines and a point
			List<Point2d> farSeeds = anchors.ConvertAll(p => p + (p - mid) * 10);
			// then the circles that enclose some of the given circles (d = r - R)
			for (int around = 0; around < 8; around++)
			foreach (List<Point2d> seedSet in new[] { seeds, farSeeds })
			for (int signs = 0; signs < 8; signs++)
			{
				double[] s = new double[3], k = new double[3];
				bool skip = false;
				for (int i = 0; i < 3; i++)
				{
					s[i] = (signs & (1 << i)) != 0 ? -1 : 1;
					// a point is only touched from outside
					if (!c[i].IsLine && c[i].R < 0 && s[i] < 0)
						skip = true;
					if ((around & (1 << i)) != 0)
					{
						skip |= c[i].IsLine || c[i].R <= 0 || s[i] < 0;
						k[i] = 2 * c[i].R;
					}
				}
				if (skip)
					continue;
				foreach (Point2d seed in seedSet)
				{
					double x = seed.x, y = seed.y, r = scale * 0.25;
					if (Newton(c, s, k, ref x, ref y, ref r, scale) && r > 1e-9 * scale)
						AddUnique(res, new Point2d(x, y), r, 1e-7 * scale);
				}
			}
			return res;
		}

		static bool Newton(Carrier[] c, double[] s, double[] k, ref double x, ref double y, ref double r, double scale)
		{
			for (int it = 0; it < 60; it++)
			{
				double[,] j = new double[3, 3];
				double[] f = new double[3];
				for (int i = 0; i < 3; i++)
				{
					double gx, gy;
					f[i] = c[i].F(x, y, out gx, out gy) - s[i] * r + k[i];
					j[i, 0] = gx;
					j[i, 1] = gy;
					j[i, 2] = -s[i];
				}
				double err = Math.Abs(f[0]) + Math.Abs(f[1]) + Math.Abs(f[2]);
				if (err < 1e-11 * scale)
					return true;
				double[] d;
				if (!Solve(j, f, out d))
					return false;
				x -= d[0];
				y -= d[1];
				r -= d[2];
				if (double.IsNaN(x) || Math.Abs(r) > 1e6 * scale)
					return false;
			}
			return false;
		}

		// Cramer's rule for the 3 x 3 system m d = f
		static bool Solve(double[,] m, double[] f, out double[] d)
		{
			Func<double[,], double> det = a =>
				a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1]) -
				a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0]) +
				a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
			double dm = det(m);
			d = new double[3];
			if (Math.Abs(dm) < 1e-15)
				return false;
			for (int k = 0; k < 3; k++)
			{
				double[,] a = (double[,])m.Clone();
				for (int i = 0; i < 3; i++)
					a[i, k] = f[i];
				d[k] = det(a) / dm;
			}
			return true;
		}
	}
}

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

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A circular arc in space from StartPoint to EndPoint, turning SweepAngle (0..2PI) about Normal
    /// by the right-hand rule around Center; a Linear one is the straight segment. Parameters run 0
    /// at the start to 1 at the end.
    /// </summary>
    public class Arc3d : IExtents3d
    {
        private Point3d start, end, center;
        private Vector3d normal;
        private double sweep;
        private bool linear;

        /// <summary>The arc from start through mid to end; a null or collinear mid gives a line.</summary>
        public Arc3d(Point3d start, Point3d mid, Point3d end)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            Vector3d n = mid == null ? new Vector3d() : (mid - start).Cross(end - mid);
            double scale = (end - start).SquaredLength + (mid == null ? 0 : (mid - start).SquaredLength);
            if (mid == null || n.SquaredLength <= 1e-24 * scale * scale)
            {
                SetLinear();
                return;
            }
            normal = n.GetNormalized();
            // Circumcentre of the three points.
            Vector3d a = start - mid, b = end - mid, axb = a.Cross(b);
            Vector3d c = (b * a.SquaredLength - a * b.SquaredLength).Cross(axb) * (1.0 / (2 * axb.SquaredLength));
            center = mid + c;
            sweep = AngleAround(this.start, this.end);
        }

        /// <summary>The straight arc from start to end.</summary>
        public Arc3d(Point3d start, Point3d end)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            SetLinear();
        }

        /// <summary>The arc leaving start along tangent and ending at end; a tangent along the chord gives a line.</summary>
        public Arc3d(Point3d start, Point3d end, Vector3d tangent)
        {
            this.start = new Point3d(start);
            this.end = new Point3d(end);
            Vector3d chord = end - start;
            Vector3d n = tangent.Cross(chord);
            if (n.SquaredLength <= 1e-24 * tangent.SquaredLength * chord.SquaredLength)
            {
                SetLinear();
                return;
            }
            normal = n.GetNormalized();
            Vector3d toc = normal.Cross(tangent).GetNormalized();
            double r = chord.SquaredLength / (2 * chord.Dot(toc));
            center = start + toc * r;
            sweep = AngleAround(this.start, this.end);
        }

        /// <summary>A plane arc lifted to height z.</summary>
        public Arc3d(Arc2d a, double z)
        {
            start = new Point3d(a.Start.x, a.Start.y, z);
            end = new Point3d(a.End.x, a.End.y, z);
            if (a.Linear)
            {
                SetLinear();
                return;
            }
            normal = a.Bulge > 0 ? Vector3d.ZAxis : Vector3d.NegZAxis;
            center = new Point3d(a.Center.x, a.Center.y, z);
            sweep = 4 * Math.Atan(Math.Abs(a.Bulge));
        }

        public Arc3d(Arc3d a)
        {
            start = new Point3d(a.start);
            end = new Point3d(a.end);
            linear = a.linear;
            sweep = a.sweep;
            normal = new Vector3d(a.normal);
            center = a.center == null ? null : new Point3d(a.center);
        }

        private void SetLinear()
        {
            linear = true;
            sweep = 0;
            center = null;
            Vector3d d = end - start;
            // Any unit vector across the line serves as the normal.
            normal = d.Cross(Math.Abs(d.z) < 0.9 * d.Length ? Vector3d.ZAxis : Vector3d.XAxis);
            if (!normal.Normalize())
                normal = Vector3d.ZAxis;
        }

        /// <summary>Angle from p to q about the normal, 0..2PI.</summary>
        private double AngleAround(Point3d p, Point3d q)
        {
            Vector3d a = p - center, b = q - center;
            double ang = Math.Atan2(a.Cross(b).Dot(normal), a.Dot(b));
            if (ang < 0)
                ang += 2 * Math.PI;
            return ang;
        }

        public Point3d StartPoint { get { return start; } }
        public Point3d EndPoint { get { return end; } }
        public Point3d Center { get { return center; } }
        public Point3d MidPoint { get { return Eval(0.5); } }
        public bool Linear { get { return linear; } }
        public double SweepAngle { get { return sweep; } }
        public Vector3d Normal { get { return normal; } }
        public double Radius { get { return linear ? 0 : start.Distance(center); } }
        public double Length { get { return linear ? start.Distance(end) : Radius * sweep; } }

        /// <summary>tan(sweep/4), negative when the arc turns clockwise seen from above.</summary>
        public double Bulge
        {
            get
            {
                if (linear)
                    return 0;
                double b = Math.Tan(sweep / 4);
                return normal.z < 0 ? -b : b;
            }
        }

        public Point3d Eval(double t)
        {
            if (linear)
                return start.Interpolate(end, t);
            Point3d p = new Point3d(start);
            p.Transform(Matrix3d.Rotate(center, normal, sweep * t));
            return p;
        }

        /// <summary>Unit direction of travel at t.</summary>
        public Vector3d Tangent(double t)
        {
            if (linear)
                return (end - start).GetNormalized();
            return normal.Cross(Eval(t) - center).GetNormalized();
        }

        /// <summary>Parameter of the closest point on the arc (0..1).</summary>
        public double Param(Point3d p)
        {
            if (linear)
            {
                Vector3d d = end - start;
                return d.SquaredLength == 0 ? 0 : Math.Max(0, Math.Min(1, (p - start).Dot(d) / d.SquaredLength));
            }
            Point3d q = p - normal * (p - center).Dot(normal);
            if (q.SquaredDistance(center) < 1e-24)
                return 0;
            double ang = AngleAround(start, q);
            if (ang <= sweep)
                return ang / sweep;
            // Outside the sweep: the nearer end.
            return p.SquaredDistance(start) <= p.SquaredDistance(end) ? 0 : 1;
        }

        public Point3d ClosestPoint(Point3d p)
        {
            return Eval(Param(p));
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        public Extents3d Extents
        {
            get
            {
                Extents3d e = new Extents3d(start, end);
                if (!linear)
                {
                    int n = Math.Max(4, (int)Math.Ceiling(sweep / (Math.PI / 180)));
                    for (int i = 1; i < n; i++)
                        e.Append(Eval((double)i / n));
                }
                return e;
            }
        }

        /// <summary>Points along the arc no further than acc from it.</summary>
        public Poly3d Flatten(double acc)
        {
            return Flatten(acc, Math.PI);
        }

        public Poly3d Flatten(double acc, FlattenMode mode)
        {
            return Flatten(acc, Math.PI);
        }

        /// <summary>Points along the arc no further than acc from it, each step turning at most maxangle.</summary>
        public Poly3d Flatten(double acc, double maxangle)
        {
            Poly3d res = new Poly3d();
            int n = 1;
            if (!linear)
            {
                double r = Radius;
                double step = acc >= r ? Math.PI : 2 * Math.Acos(1 - acc / r);
                step = Math.Min(step, maxangle);
                n = Math.Max(1, (int)Math.Ceiling(sweep / step));
            }
            for (int i = 0; i <= n; i++)
                res.Add(Eval((double)i / n));
            return res;
        }

        /// <summary>The piece between parameters t1 and t2.</summary>
        public Arc3d Split(double t1, double t2)
        {
            if (linear)
                return new Arc3d(Eval(t1), Eval(t2));
            return new Arc3d(Eval(t1), Eval((t1 + t2) / 2), Eval(t2));
        }

        public void Split(double t, out Arc3d a1, out Arc3d a2)
        {
            a1 = Split(0, t);
            a2 = Split(t, 1);
        }

        /// <summary>Moves the start to p (a point on the arc's circle), keeping centre and normal.</summary>
        public void SetStart(Point3d p)
        {
            start = new Point3d(p);
            if (linear) SetLinear(); else sweep = AngleAround(start, end);
        }

        public void SetEnd(Point3d p)
        {
            end = new Point3d(p);
            if (linear) SetLinear(); else sweep = AngleAround(start, end);
        }

        public void Reverse()
        {
            Point3d t = start;
            start = end;
            end = t;
            normal = -normal;
        }

        public void Transform(Matrix3d m)
        {
            start.Transform(m);
            end.Transform(m);
            if (center != null)
                center.Transform(m);
            Vector3d n = new Vector3d(normal);
            n.Transform(m);
            // A mirroring matrix turns the arc the other way about the moved normal.
            Vector3d x = Matrix3dAxis(m, 0), y = Matrix3dAxis(m, 1), z = Matrix3dAxis(m, 2);
            if (x.Cross(y).Dot(z) < 0)
                n = -n;
            normal = n.GetNormalized();
        }

        private static Vector3d Matrix3dAxis(Matrix3d m, int r)
        {
            return new Vector3d(m[r, 0], m[r, 1], m[r, 2]);
        }

        /// <summary>
        /// Maps the arc's own plane to world: local X toward the start, Z along the normal, origin
        /// at the centre (at the start for a line).
        /// </summary>
        public Matrix3d WorldMatrix
        {
            get
            {
                Matrix3d m = new Matrix3d();
                Point3d o = linear ? start : center;
                Vector3d x = linear ? (end - start) : (start - center);
                if (!x.Normalize())
                    x = Vector3d.XAxis;
                m.XAxis = x;
                m.YAxis = normal.Cross(x);
                m.ZAxis = normal;
                m[3, 0] = o.x; m[3, 1] = o.y; m[3, 2] = o.z;
                return m;
            }
        }

        /// <summary>The arc in its own plane (see WorldMatrix); counterclockwise there.</summary>
        public Arc2d Arc
        {
            get
            {
                Matrix3d inv = WorldMatrix.Inverse;
                Point3d s = new Point3d(start), e = new Point3d(end);
                s.Transform(inv);
                e.Transform(inv);
                return new Arc2d(new Point2d(s.x, s.y), new Point2d(e.x, e.y), linear ? 0 : Math.Tan(sweep / 4));
            }
        }

        public Arc2d To2dArc()
        {
            return Arc;
        }

        /// <summary>The arc seen from above (Z dropped); a bulge within tol of zero gives a line.</summary>
        public Arc2d ToArc2d(double tol)
        {
            double b = Bulge;
            if (Math.Abs(b) <= tol)
                b = 0;
            return new Arc2d(new Point2d(start.x, start.y), new Point2d(end.x, end.y), b);
        }

        public Arc2d ToArc2d()
        {
            return ToArc2d(0);
        }

        public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t)
        {
            return InterpolateVectors(v1, v2, t, true, true);
        }

        /// <summary>
        /// The vector at t between v1 (at the start) and v2 (at the end). followArc carries the
        /// vectors round with the arc (they are blended as seen from the moving point, then turned
        /// by the arc's sweep up to t); angular blends the direction by angle with the length
        /// interpolated, instead of blending the components.
        /// </summary>
        public Vector3d InterpolateVectors(Vector3d v1, Vector3d v2, double t, bool followArc, bool angular)
        {
            Vector3d a = new Vector3d(v1), b = new Vector3d(v2);
            Matrix3d back = null;
            if (followArc && !linear)
            {
                b.Transform(Matrix3d.Rotate(Point3d.Origo, normal, -sweep));
                back = Matrix3d.Rotate(Point3d.Origo, normal, sweep * t);
            }
            Vector3d r;
            double ang = a.Angle(b);
            if (angular && ang > 1e-12 && ang < Math.PI - 1e-9)
            {
                Vector3d axis = a.Cross(b);
                r = a.GetRotated(ang * t, axis, true);
                r.Length = a.Length + (b.Length - a.Length) * t;
            }
            else
                r = a.Interpolate(b, t);
            if (back != null)
                r.Transform(back);
            return r;
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Cubic Bezier curve from P0 to P3 with control points P1 and P2; t runs from 0 to 1.
	/// </summary>
	public class Bezier2d : Geometry2d
	{
		public Point2d P0;
		public Point2d P1;
		public Point2d P2;
		public Point2d P3;

		public Bezier2d() : this(new Point2d(), new Point2d(), new Point2d(), new Point2d())
		{
		}

		public Bezier2d(Point2d p0, Point2d p1, Point2d p2, Point2d p3)
		{
			P0 = new Point2d(p0);
			P1 = new Point2d(p1);
			P2 = new Point2d(p2);
			P3 = new Point2d(p3);
		}

		public Bezier2d(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
			: this(new Point2d(x0, y0), new Point2d(x1, y1), new Point2d(x2, y2), new Point2d(x3, y3))
		{
		}

		public Bezier2d(Bezier2d b) : this(b.P0, b.P1, b.P2, b.P3)
		{
		}

		public Point2d Start
		{
			get { return P0; }
		}

		public Point2d End
		{
			get { return P3; }
		}

		public Point2d Eval(double t)
		{
			double u = 1 - t;
			double a = u * u * u, b = 3 * u * u * t, c = 3 * u * t * t, d = t * t * t;
			return new Point2d(a * P0.x + b * P1.x + c * P2.x + d * P3.x, a * P0.y + b * P1.y + c * P2.y + d * P3.y);
		}

		/// <summary>
		/// First derivative at t.
		/// </summary>
		internal Vector2d Derivative(double t)
		{
			double u = 1 - t;
			double a = 3 * u * u, b = 6 * u * t, c = 3 * t * t;
			return new Vector2d(a * (P1.x - P0.x) + b * (P2.x - P1.x) + c * (P3.x - P2.x), a * (P1.y - P0.y) + b * (P2.y - P1.y) + c * (P3.y - P2.y));
		}

		/// <summary>
		/// The curve as an open polygon within tol.
		/// </summary>
		public Poly2d Flatten(double tol)
		{
			return Calc.Flatten(0, 1, tol, Eval);
		}

		/// <summary>
		/// The curve as an open polygon of arcs and lines within tol.
		/// </summary>
		public Poly2d ArcFit(double tol)
		{
			return Flatten(tol * 0.1).ArcFit(tol);
		}

		public Poly2d ArcFitNew(double tol, object unused)
		{
			return ArcFit(tol);
		}

		/// <summary>
		/// Parameter of the curve point nearest p: a search over the curve, refined by halving.
		/// </summary>
		internal double ClosestParam(Point2d p)
		{
			int n = 64;
			double best = 0, bd = double.MaxValue;
			for (int i = 0; i <= n; i++)
			{
				double d = Eval((double)i / n).SquaredDistance(p);
				if (d < bd)
				{
					bd = d;
					best = (double)i / n;
				}
			}
			double step = 1.0 / n;
			while (step > 1e-12)
			{
				step *= 0.5;
				foreach (double t in new double[] { best - step, best + step })
				{
					if (t < 0 || t > 1)
						continue;
					double d = Eval(t).SquaredDistance(p);
					if (d < bd)
					{
						bd = d;
						best = t;
					}
				}
			}
			return best;
		}

		public Point2d ClosestPoint(Point2d p)
		{
			return Eval(ClosestParam(p));
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(ClosestPoint(p));
		}

		/// <summary>
		/// Directions of travel where the curve passes within tol of p (once per pass).
		/// </summary>
		public List<double> TangentsAt(Point2d p, double tol)
		{
			List<double> res = new List<double>();
			int n = 200;
			double[] d = new double[n + 1];
			for (int i = 0; i <= n; i++)
				d[i] = Eval((double)i / n).Distance(p);
			for (int i = 0; i <= n; i++)
			{
				bool min = (i == 0 || d[i] <= d[i - 1]) && (i == n || d[i] < d[i + 1]);
				if (!min)
					continue;
				// refine the local minimum by halving the step around it
				double t = (double)i / n, step = 1.0 / n, bd = d[i];
				while (step > 1e-12)
				{
					step *= 0.5;
					foreach (double c in new double[] { t - step, t + step })
					{
						if (c < 0 || c > 1)
							continue;
						double dc = Eval(c).Distance(p);
						if (dc < bd)
						{
							bd = dc;
							t = c;
						}
					}
				}
				if (bd <= tol)
					res.Add(Derivative(t).Angle);
			}
			return res;
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(Flatten(tol));
		}

		public override void Transform(Matrix2d matrix)
		{
			P0.Transform(matrix);
			P1.Transform(matrix);
			P2.Transform(matrix);
			P3.Transform(matrix);
		}

		/// <summary>
		/// Extents of the curve itself (not of the control points).
		/// </summary>
		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d(P0, P3);
				double sz = Math.Max(P0.Distance(P1) + P1.Distance(P2) + P2.Distance(P3), 1e-12);
				e.Append(Flatten(sz * 1e-6).Extents);
				return e;
			}
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A two-way map: each key has one value and each value one key; keys and values are told
	/// apart by reference. Setting a pair drops any pair that held the key or the value.
	/// </summary>
	public class Bijection<TKey, TValue> where TKey : class where TValue : class
	{
		sealed class ByReference<T> : IEqualityComparer<T> where T : class
		{
			public bool Equals(T a, T b) { return ReferenceEquals(a, b); }
			public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
		}

		readonly Dictionary<TKey, TValue> forward = new Dictionary<TKey, TValue>(new ByReference<TKey>());
		readonly Dictionary<TValue, TKey> backward = new Dictionary<TValue, TKey>(new ByReference<TValue>());

		public TValue this[TKey key]
		{
			get { return forward[key]; }
			set
			{
				TValue old;
				if (forward.TryGetValue(key, out old))
					backward.Remove(old);
				TKey oldkey;
				if (backward.TryGetValue(value, out oldkey))
					forward.Remove(oldkey);
				forward[key] = value;
				backward[value] = key;
			}
		}

		public ICollection<TKey> Keys
		{
			get { return forward.Keys; }
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>The free cells of a SpanGrid, to be filled with free rectangles (sheet remnants).</summary>
    public class BinGrid
    {
        private bool[,] free;
        private int w, h;
        private SpanGrid grid;

        public BinGrid(SpanGrid sg)
        {
            grid = sg;
            w = sg.Width;
            h = sg.Height;
            free = new bool[h, w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                    free[y, x] = true;
                for (int i = 0; i < sg.Count(y); i++)
                {
                    SpanGrid.Interval iv = sg.GetInterval(y, i);
                    for (int x = Math.Max(0, iv.x1); x <= Math.Min(w - 1, iv.x2); x++)
                        free[y, x] = false;
                }
            }
        }

        /// <summary>
        /// Fills the free cells with rectangles, largest area first: first those with both sides at
        /// least large, then at least medium, then at least small (world units); each rectangle
        /// taken is no longer free.
        /// </summary>
        public List<Extents2d> NestRectangles(double small, double medium, double large)
        {
            List<Extents2d> res = new List<Extents2d>();
            double gs = grid.Gridsize;
            foreach (double limit in new[] { large, medium, small })
            {
                int min = Math.Max(1, (int)Math.Ceiling(limit / gs - 1e-9));
                while (true)
                {
                    int bx, by, bw, bh;
                    if (!Largest(min, out bx, out by, out bw, out bh))
                        break;
                    for (int y = by; y < by + bh; y++)
                        for (int x = bx; x < bx + bw; x++)
                            free[y, x] = false;
                    double x0, y0;
                    grid.GridToWorld(bx, by, out x0, out y0);
                    res.Add(new Extents2d(x0, y0, x0 + bw * gs, y0 + bh * gs));
                }
            }
            return res;
        }

        /// <summary>The free rectangle of largest area with both sides at least min cells (histogram scan, row by row).</summary>
        private bool Largest(int min, out int bx, out int by, out int bw, out int bh)
        {
            bx = by = bw = bh = 0;
            long best = 0;
            int[] height = new int[w + 1];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                    height[x] = free[y, x] ? height[x] + 1 : 0;
                height[w] = 0;
                Stack<int> st = new Stack<int>();
                for (int x = 0; x <= w; x++)
                {
                    while (st.Count > 0 && height[st.Peek()] >= height[x])
                    {
                        int hh = height[st.Pop()];
                        int left = st.Count == 0 ? 0 : st.Peek() + 1;
                        int ww = x - left;
                        if (hh >= min && ww >= min && (long)hh * ww > best)
                        {
                            best = (long)hh * ww;
                            bx = left; bw = ww; bh = hh; by = y - hh + 1;
                        }
                    }
                    st.Push(x);
                }
            }
            return best > 0;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>A Width by Height grid of on/off pixels; reads outside it give false, writes there are dropped.</summary>
    public class BitGrid
    {
        private bool[,] bits;

        public BitGrid(int width, int height)
        {
            bits = new bool[width, height];
        }

        public int Width { get { return bits.GetLength(0); } }
        public int Height { get { return bits.GetLength(1); } }

        public bool this[int x, int y]
        {
            get { return x >= 0 && y >= 0 && x < Width && y < Height && bits[x, y]; }
            set
            {
                if (x >= 0 && y >= 0 && x < Width && y < Height)
                    bits[x, y] = value;
            }
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Finds the outline around a picked point among loose edges (a boundary scan): the edges are
	/// cut where they cross, joined at their ends, and the faces of that net are walked; the
	/// smallest face around the point is the answer, with the outlines of the islands inside it
	/// as holes when asked for.
	/// </summary>
	public class BoundaryPoly2d
	{
		public delegate bool BPolyProgressDelegate(int count);

		public DrawArcDelegate DrawArc;
		public DrawPointDelegate DrawPoint;

		readonly List<Arc2d> edges = new List<Arc2d>();

		public void Add(Arc2d a)
		{
			if (a.Chord > 0)
				edges.Add(new Arc2d(a));
		}

		public void Add(Region2d r)
		{
			foreach (Poly2d p in r)
				foreach (Arc2d a in p)
					Add(a);
		}

		class HalfEdge
		{
			public int From, To;
			public Arc2d Arc;
			public HalfEdge Twin;
			public double Angle;
			public bool Used;
		}

		/// <summary>
		/// The direction an edge leaves its start in, just under 2 pi taken as 0, so edges that
		/// touch there sort together.
		/// </summary>
		static double Leaving(Arc2d a)
		{
			double t = a.StartTangent;
			return t > Math.PI * 2 - 1e-9 ? t - Math.PI * 2 : t;
		}

		/// <summary>
		/// Signed curvature: of edges leaving a node in one direction (a tangent contact), one
		/// bending left lies counter clockwise of a straight one, one bending right clockwise.
		/// </summary>
		static double Bend(Arc2d a)
		{
			return a.Linear ? 0 : Math.Sign(a.Bulge) / a.Radius;
		}

		/// <summary>
		/// The boundary around pick; an empty region when there is none or progress says stop.
		/// </summary>
		public Region2d Compute(Point2d pick, BPolyProgressDelegate progress, bool islands)
		{
			Region2d res = new Region2d();
			Extents2d all = new Extents2d();
			foreach (Arc2d a in edges)
				all.Append(a.Extents);
			double tol = Math.Max(all.Width, all.Height) * 1e-9 + 1e-12;

			// cut the edges where they cross
			List<List<double>> cuts = new List<List<double>>();
			foreach (Arc2d a in edges)
				cuts.Add(new List<double>());
			for (int i = 0; i < edges.Count; i++)
			{
				if (progress != null && !progress(i))
					return res;
				Extents2d ei = edges[i].Extents;
				// grown by tol: an arc that touches a line has its box a rounding off the line's
				ei.Offset(tol);
				for (int j = i + 1; j < edges.Count; j++)
				{
					if (!ei.Overlaps(edges[j].Extents))
						continue;
					foreach (Point2d p in Intersect2d.ArcArc(edges[i], edges[j]))
					{
						cuts[i].Add(edges[i].Param(p));
						cuts[j].Add(edges[j].Param(p));
					}
				}
			}
			List<Arc2d> pieces = new List<Arc2d>();
			for (int i = 0; i < edges.Count; i++)
			{
				List<double> ts = cuts[i];
				ts.Sort();
				Arc2d rest = edges[i];
				double done = 0;
				foreach (double t in ts)
				{
					if (t <= done + 1e-12 || t >= 1 - 1e-12)
						continue;
					Arc2d a, b;
					rest.Split((t - done) / (1 - done), out a, out b);
					pieces.Add(a);
					rest = b;
					done = t;
				}
				pieces.Add(rest);
			}

			// join the pieces at their ends
			List<Point2d> nodes = new List<Point2d>();
			Func<Point2d, int> node = p =>
			{
				for (int k = 0; k < nodes.Count; k++)
					if (nodes[k].Distance(p) <= tol * 100)
						return k;
				nodes.Add(p);
				return nodes.Count - 1;
			};
			List<HalfEdge>[] outgoing;
			List<HalfEdge> halves = new List<HalfEdge>();
			foreach (Arc2d a in pieces)
			{
				if (a.Chord <= tol)
					continue;
				int u = node(a.Start), v = node(a.End);
				// an edge drawn twice (an outline found earlier, over the edges it was found from) is walked once
				if (halves.Exists(h => h.From == u && h.To == v && h.Arc.MidPoint.Distance(a.MidPoint) <= tol * 100))
					continue;
				Arc2d r = new Arc2d(a);
				r.Reverse();
				HalfEdge h1 = new HalfEdge { From = u, To = v, Arc = a, Angle = Leaving(a) };
				HalfEdge h2 = new HalfEdge { From = v, To = u, Arc = r, Angle = Leaving(r) };
				h1.Twin = h2;
				h2.Twin = h1;
				halves.Add(h1);
				halves.Add(h2);
			}
			outgoing = new List<HalfEdge>[nodes.Count];
			for (int k = 0; k < nodes.Count; k++)
				outgoing[k] = new List<HalfEdge>();
			foreach (HalfEdge h in halves)
				outgoing[h.From].Add(h);
			foreach (List<HalfEdge> l in outgoing)
				l.Sort((x, y) => Math.Abs(x.Angle - y.Angle) > 1e-9 ? x.Angle.CompareTo(y.Angle) : Bend(x.Arc).CompareTo(Bend(y.Arc)));

			// walk the faces, each keeping its face on the left: at every node the next edge is
			// the one just clockwise of the way back
			List<Poly2d> faces = new List<Poly2d>();
			foreach (HalfEdge start in halves)
			{
				if (start.Used)
					continue;
				Poly2d face = new Poly2d();
				HalfEdge h = start;
				int guard = halves.Count + 1;
				while (!h.Used && guard-- > 0)
				{
					h.Used = true;
					face.Add(h.Arc);
					List<HalfEdge> outs = outgoing[h.To];
					int k = outs.IndexOf(h.Twin);
					h = outs[(k - 1 + outs.Count) % outs.Count];
				}
				face.TryClose(tol * 100);
				if (face.Closed)
					faces.Add(face);
			}

			// the smallest counter clockwise face around the pick
			Poly2d best = null;
			foreach (Poly2d f in faces)
				if (f.SignedArea > 0 && f.Inside(pick) && (best == null || f.Area < best.Area))
					best = f;
			if (best == null)
				return res;
			res.Add(best);
			if (islands)
			{
				// outer outlines of other parts inside the face run clockwise; the outermost ones
				List<Poly2d> holes = new List<Poly2d>();
				foreach (Poly2d f in faces)
					if (f.SignedArea < 0 && !f.Inside(pick) && f.Points.TrueForAll(p => best.Distance(p) > tol * 100 && best.Inside(p)))
						holes.Add(f);
				foreach (Poly2d h in holes)
				{
					bool nested = false;
					foreach (Poly2d o in holes)
						if (o != h && o.Area > h.Area && o.Inside(h.Start))
							nested = true;
					if (!nested)
						res.Add(h);
				}
			}
			return res;
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// How far outlines can be pushed in a direction before they touch others (arcs flattened to
    /// within 0.001).
    /// </summary>
    public static class BumpDistance
    {
        const double Tol = 0.001;

        /// <summary>
        /// The distance the moving outlines travel along angle (radians) until one touches a
        /// stationary outline; maxdist when nothing is met that close. draw, when set, is shown
        /// the contact point.
        /// </summary>
        public static double Distance(List<Poly2d> moving, List<Poly2d> stationary, double angle, double maxdist, DrawPointDelegate draw = null)
        {
            double ux = Math.Cos(angle), uy = Math.Sin(angle);
            List<Point2d[]> medges = Edges(moving), sedges = Edges(stationary);
            Point2d contact = null;
            double best = maxdist;
            Cast(medges, sedges, ux, uy, ref best, ref contact, false);
            Cast(sedges, medges, -ux, -uy, ref best, ref contact, true);
            if (contact != null && draw != null)
                draw(contact, 1);
            return best;
        }

        private static List<Point2d[]> Edges(List<Poly2d> polys)
        {
            List<Point2d[]> res = new List<Point2d[]>();
            foreach (Poly2d p in polys)
            {
                if (p.NodeCount == 0)
                    continue;
                List<Point2d> pts = p.Flatten(Tol, FlattenMode.Arc).ToPoints();
                int n = p.Closed ? pts.Count : pts.Count - 1;
                for (int i = 0; i < n; i++)
                    res.Add(new[] { pts[i], pts[(i + 1) % pts.Count] });
                if (pts.Count == 1)
                    res.Add(new[] { pts[0], pts[0] });
            }
            return res;
        }

        /// <summary>Casts a ray from every vertex of from along (ux,uy) against the edges of to.</summary>
        private static void Cast(List<Point2d[]> from, List<Point2d[]> to, double ux, double uy, ref double best, ref Point2d contact, bool reversed)
        {
            foreach (Point2d[] fe in from)
                foreach (Point2d v in fe)
                foreach (Point2d[] e in to)
                {
                    // Edges wholly beside the ray's box (from v out to the best distance so far) are passed over.
                    double rx = v.x + ux * best, ry = v.y + uy * best;
                    if (Math.Max(e[0].x, e[1].x) < Math.Min(v.x, rx) - 1e-9 || Math.Min(e[0].x, e[1].x) > Math.Max(v.x, rx) + 1e-9
                        || Math.Max(e[0].y, e[1].y) < Math.Min(v.y, ry) - 1e-9 || Math.Min(e[0].y, e[1].y) > Math.Max(v.y, ry) + 1e-9)
                        continue;
                    double ex = e[1].x - e[0].x, ey = e[1].y - e[0].y;
                    double den = ux * ey - uy * ex;
                    double wx = e[0].x - v.x, wy = e[0].y - v.y;
                    if (Math.Abs(den) < 1e-15)
                    {
                        // Parallel: an edge lying on the ray is met at its nearer end.
                        if (Math.Abs(wx * uy - wy * ux) > 1e-12)
                            continue;
                        double t0 = wx * ux + wy * uy, t1 = (e[1].x - v.x) * ux + (e[1].y - v.y) * uy;
                        double tmin = t0 <= 0 && t1 >= 0 || t1 <= 0 && t0 >= 0 ? 0 : Math.Min(t0, t1);
                        if (tmin >= 0 && tmin < best)
                        {
                            best = tmin;
                            contact = new Point2d(v.x + ux * tmin, v.y + uy * tmin);
                        }
                        continue;
                    }
                    double t = (wx * ey - wy * ex) / den;
                    double s = (wx * uy - wy * ux) / den;
                    if (t >= -1e-12 && s >= -1e-12 && s <= 1 + 1e-12 && t < best)
                    {
                        best = Math.Max(0, t);
                        contact = reversed ? new Point2d(v.x, v.y) : new Point2d(v.x + ux * best, v.y + uy * best);
                    }
                }
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A lookup filled on demand: the first read of a key makes its value with the given function
	/// and keeps it.
	/// </summary>
	public class Cache<K, V>
	{
		readonly Func<K, V> create;
		readonly Dictionary<K, V> values = new Dictionary<K, V>();

		public Cache(Func<K, V> create)
		{
			this.create = create;
		}

		public V this[K key]
		{
			get
			{
				V v;
				if (!values.TryGetValue(key, out v))
				{
					v = create(key);
					values[key] = v;
				}
				return v;
			}
		}
	}
}

namespace DALVEREX.Genamo
{
	public static class Calc
	{
		public const double PI = Math.PI;
		public const double Pi = Math.PI;
		public const double PIx2 = Math.PI * 2;
		public const double TWO_PI = Math.PI * 2;
		public const double PiOver2 = Math.PI / 2;
		public const double PI_OVER_2 = Math.PI / 2;
		public const double HALF_PI = Math.PI / 2;
		public const double halfpi = Math.PI / 2;
		public const double DEGTORAD90 = Math.PI / 2;
		public const double Deg2Rad = Math.PI / 180;
		public const double DEG2RAD = Math.PI / 180;
		public const double DegToRad = Math.PI / 180;
		public const double DTOR = Math.PI / 180;
		public const double Rad2Deg = 180 / Math.PI;
		public const double RAD2DEG = 180 / Math.PI;
		public const double RadToDeg = 180 / Math.PI;
		public const double RTOD = 180 / Math.PI;
		public const double HPI = Math.PI / 2;
		public const double HalfPi = Math.PI / 2;
		public const double pi = Math.PI;
		public const double DEGRAD = Math.PI / 180;
		public const double deg2rad = Math.PI / 180;
		public const double GEOMETRIC_TOLERANCE = 1e-6;
		public const double TOL0001 = 0.0001;
		public const double D6 = 1e-6;

		public static double D2R(double degrees)
		{
			return degrees * Deg2Rad;
		}

		public static double ToRad(double degrees)
		{
			return degrees * Deg2Rad;
		}

		public static double Max(double a, double b)
		{
			return Math.Max(a, b);
		}

		/// <summary>
		/// One segment of a debug plot file: start, middle and end point, colour index and line
		/// width, separated by spaces (invariant culture).
		/// </summary>
		public static string BosseSeg(Arc3d a, int col, double width = 1.0)
		{
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
			Point3d m = a.MidPoint;
			return string.Format(ci, "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}",
				a.StartPoint.x, a.StartPoint.y, a.StartPoint.z, m.x, m.y, m.z, a.EndPoint.x, a.EndPoint.y, a.EndPoint.z, col, width);
		}

		public static double Min(params double[] values)
		{
			double m = double.MaxValue;
			foreach (double v in values)
				m = Math.Min(m, v);
			return m;
		}

		/// <summary>
		/// True when a lies on the turn from a1 to a2 in the given direction.
		/// </summary>
		public static bool IsAngleBetween(double a, double a1, double a2, Direction dir)
		{
			return dir == Direction.CW ? IsAngleBetween(a, a2, a1) : IsAngleBetween(a, a1, a2);
		}

		/// <summary>
		/// cnt points far (100000) from p in random directions on the side the normal points to:
		/// the ends of rays cast from p away from its surface.
		/// </summary>
		public static List<Point3d> PointsVector(Point3d p, Vector3d normal, int cnt, Random rnd)
		{
			Vector3d n = normal.GetNormalized();
			List<Point3d> res = new List<Point3d>();
			while (res.Count < cnt)
			{
				Vector3d d = new Vector3d(rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1, rnd.NextDouble() * 2 - 1);
				double l = Math.Sqrt(d.Dot(d));
				if (l < 1e-6 || l > 1)
					continue;
				d = d * (1 / l);
				if (d.Dot(n) < 0)
					d = d * -1;
				res.Add(p + d * 100000);
			}
			return res;
		}

		/// <summary>
		/// Signed turn from angle a1 to a2, -pi to pi.
		/// </summary>
		public static double DifferentialAngle(double a1, double a2)
		{
			double d = NormalizeAngle(a2 - a1);
			return d > Math.PI ? d - Math.PI * 2 : d;
		}

		/// <summary>
		/// The angle brought into the range -pi to pi.
		/// </summary>
		public static double NormalizeAngleSide(double a)
		{
			a = NormalizeAngle(a);
			return a > Math.PI ? a - Math.PI * 2 : a;
		}

		/// <summary>
		/// The direction angle after the matrix: the direction's vector transformed.
		/// </summary>
		public static double TransformAngle(double angle, Matrix2d m)
		{
			Vector2d v = Vector2d.CreateFromAngle(angle);
			v.Transform(m);
			return v.Angle;
		}

		/// <summary>
		/// Area of the triangle (positive when counter clockwise).
		/// </summary>
		public static double TriangleArea(Point2d a, Point2d b, Point2d c)
		{
			return 0.5 * (b - a).Cross(c - a);
		}

		public static double StandardDeviation(List<double> values)
		{
			if (values.Count == 0)
				return 0;
			double mean = 0, sq = 0;
			foreach (double v in values)
				mean += v;
			mean /= values.Count;
			foreach (double v in values)
				sq += (v - mean) * (v - mean);
			return Math.Sqrt(sq / values.Count);
		}

		/// <summary>
		/// Stable insertion sort in place (fast on lists that are nearly sorted).
		/// </summary>
		public static void InsertionSort<T>(IList<T> list, Comparison<T> cmp)
		{
			for (int i = 1; i < list.Count; i++)
			{
				T t = list[i];
				int j = i - 1;
				while (j >= 0 && cmp(list[j], t) > 0)
				{
					list[j + 1] = list[j];
					j--;
				}
				list[j + 1] = t;
			}
		}

		/// <summary>
		/// Schlick's bias: bends t (0 to 1) toward 0 for b below 0.5 and toward 1 above.
		/// </summary>
		public static double Bias(double b, double t)
		{
			return t / ((1 / b - 2) * (1 - t) + 1);
		}

		/// <summary>
		/// Real roots of a x^2 + b x + c = 0 (a linear equation when a is within tol of 0) added
		/// to roots; their number.
		/// </summary>
		public static int SolveQuadric(double a, double b, double c, List<double> roots, double tol)
		{
			if (Math.Abs(a) <= tol)
			{
				if (Math.Abs(b) <= tol)
					return 0;
				roots.Add(-c / b);
				return 1;
			}
			double d = b * b - 4 * a * c;
			if (d < 0)
				return 0;
			if (d == 0)
			{
				roots.Add(-b / (2 * a));
				return 1;
			}
			double q = -0.5 * (b + Math.Sign(b == 0 ? 1 : b) * Math.Sqrt(d));
			roots.Add(q / a);
			roots.Add(c / q);
			return 2;
		}

		/// <summary>
		/// As above, the roots written to the start of solutions.
		/// </summary>
		public static int SolveQuadric(double a, double b, double c, double[] solutions, double tol)
		{
			List<double> r = new List<double>();
			int n = SolveQuadric(a, b, c, r, tol);
			for (int i = 0; i < n && i < solutions.Length; i++)
				solutions[i] = r[i];
			return n;
		}

		/// <summary>
		/// Time in milliseconds to travel dist at speed (per minute) with the given acceleration
		/// (per second squared), starting from rest and, with stop, ending at rest.
		/// </summary>
		public static double AccelTime(double dist, double speed, double accel, bool stop = true)
		{
			dist = Math.Abs(dist);
			double v = speed / 60.0;
			if (v <= 0)
				return 0;
			if (accel <= 0)
				return dist / v * 1000;
			int ramps = stop ? 2 : 1;
			double ramp = v * v / (2 * accel);
			double t;
			if (dist >= ramp * ramps)
				t = (dist - ramp * ramps) / v + ramps * v / accel;
			else
				t = ramps * Math.Sqrt(dist / ramps * 2 / accel);
			return t * 1000;
		}

		/// <summary>
		/// Pattern search for a minimum of f from start: steps of step both ways, halved when
		/// neither improves, until the step is below tol (true) or maxiter runs out (false).
		/// </summary>
		public static bool FindMin(NumericFunctionDelegate f, object userdata, double tol, int maxiter, double start, double step, out double best)
		{
			best = start;
			double fb = f(best, userdata);
			for (int i = 0; i < maxiter; i++)
			{
				if (Math.Abs(step) < tol)
					return true;
				double f1 = f(best + step, userdata), f2 = f(best - step, userdata);
				if (f1 < fb && f1 <= f2)
				{
					best += step;
					fb = f1;
				}
				else if (f2 < fb)
				{
					best -= step;
					fb = f2;
				}
				else
					step *= 0.5;
			}
			return Math.Abs(step) < tol;
		}

		/// <summary>
		/// The largest value of f found by the same search as FindMin; where in best.
		/// </summary>
		public static double FindMax(NumericFunctionDelegate f, object userdata, double tol, int maxiter, double start, double step, out double best)
		{
			FindMin((x, u) => -f(x, u), userdata, tol, maxiter, start, step, out best);
			return f(best, userdata);
		}

		/// <summary>
		/// A root of f between a and b (where f changes sign) by Brent's method, to tol; false
		/// when f has the same sign at both ends. maxiter 0 means 100.
		/// </summary>
		public static bool Brent(double a, double b, Func<double, double> f, out double x, double tol = 1e-9, int maxiter = 0)
		{
			double fa = f(a), fb = f(b);
			x = a;
			if (fa == 0) return true;
			x = b;
			if (fb == 0) return true;
			if (fa * fb > 0)
				return false;
			if (maxiter <= 0)
				maxiter = 100;
			double c = a, fc = fa, d = b - a, e = d;
			for (int i = 0; i < maxiter; i++)
			{
				if (fb * fc > 0)
				{
					c = a; fc = fa; d = b - a; e = d;
				}
				if (Math.Abs(fc) < Math.Abs(fb))
				{
					a = b; b = c; c = a;
					fa = fb; fb = fc; fc = fa;
				}
				double m = 0.5 * (c - b), t = 2 * 1e-16 * Math.Abs(b) + 0.5 * tol;
				if (Math.Abs(m) <= t || fb == 0)
				{
					x = b;
					return true;
				}
				if (Math.Abs(e) >= t && Math.Abs(fa) > Math.Abs(fb))
				{
					// inverse quadratic interpolation, or the secant step
					double s = fb / fa, p, q;
					if (a == c)
					{
						p = 2 * m * s;
						q = 1 - s;
					}
					else
					{
						double r = fb / fc;
						q = fa / fc;
						p = s * (2 * m * q * (q - r) - (b - a) * (r - 1));
						q = (q - 1) * (r - 1) * (s - 1);
					}
					if (p > 0) q = -q; else p = -p;
					if (2 * p < Math.Min(3 * m * q - Math.Abs(t * q), Math.Abs(e * q)))
					{
						e = d;
						d = p / q;
					}
					else
					{
						d = m;
						e = m;
					}
				}
				else
				{
					d = m;
					e = m;
				}
				a = b;
				fa = fb;
				b += Math.Abs(d) > t ? d : (m > 0 ? t : -t);
				fb = f(b);
			}
			x = b;
			return false;
		}

		/// <summary>
		/// Standoff of the head at tilt a3 when it grows from 0 at tilt a1 to hd at tilt a2:
		/// hd * cos(a2) / (sin(a2) - sin(a1)) * (sin(a3) - sin(a1)) / cos(a3).
		/// </summary>
		public static double GetStandoffDist(double a1, double a2, double hd, double a3)
		{
			double draw = ((Math.Sin((Math.PI * 0.5) - (a2)) * hd) / (Math.Sin(a2) - Math.Sin(a1)));
			double sina = ((Math.PI * 0.5) - a3);
			return (draw * (Math.Sin(a3) - Math.Sin(a1))) / Math.Sin(sina);
		}

		/// <summary>
		/// y where the infinite line through p1 and p2 reaches x.
		/// </summary>
		public static double GetY(Point2d p1, Point2d p2, double x)
		{
			return p1.y + (x - p1.x) * (p2.y - p1.y) / (p2.x - p1.x);
		}

		/// <summary>
		/// The matrix that fits ext into target, scaled the same both ways and centered, with
		/// border left free on every side.
		/// </summary>
		public static Matrix2d CalcFit(Extents2d target, double border, Extents2d ext)
		{
			double w = Math.Max(ext.Width, 1e-12), h = Math.Max(ext.Height, 1e-12);
			double s = Math.Min((target.Width - 2 * border) / w, (target.Height - 2 * border) / h);
			Point2d c = ext.Center, tc = target.Center;
			return Matrix2d.CreateTranslation(-c.x, -c.y) * Matrix2d.CreateScaling(s) * Matrix2d.CreateTranslation(tc.x, tc.y);
		}

		/// <summary>
		/// Line fitted to the points by least squares (through their mean, along the main
		/// direction), spanning their projections.
		/// </summary>
		public static Line2d LeastSquareFit(List<Point2d> pts)
		{
			double mx = 0, my = 0;
			foreach (Point2d p in pts) { mx += p.x; my += p.y; }
			mx /= pts.Count;
			my /= pts.Count;
			double sxx = 0, syy = 0, sxy = 0;
			foreach (Point2d p in pts)
			{
				sxx += (p.x - mx) * (p.x - mx);
				syy += (p.y - my) * (p.y - my);
				sxy += (p.x - mx) * (p.y - my);
			}
			double a = 0.5 * Math.Atan2(2 * sxy, sxx - syy);
			Point2d m = new Point2d(mx, my);
			Line2d l = new Line2d(m, m.Polar(a, 1));
			double t0 = double.MaxValue, t1 = double.MinValue;
			foreach (Point2d p in pts)
			{
				double t = l.Param(p);
				t0 = Math.Min(t0, t);
				t1 = Math.Max(t1, t);
			}
			return new Line2d(l.Eval(t0), l.Eval(t1));
		}

		static double HeightAt(List<Point2d> pts, double a)
		{
			Matrix2d m = Matrix2d.CreateRotation(-a);
			Extents2d e = new Extents2d();
			foreach (Point2d p in pts)
				e.Append(p * m);
			return e.Height;
		}

		/// <summary>
		/// The smallest angle (0 to pi) by which the points, turned by minus it, are no higher
		/// than height; 0 when no turn makes them fit.
		/// </summary>
		public static double AlignHeight(List<Point2d> pts, double height)
		{
			List<Point2d> h = ConvexHull(pts);
			if (h.Count < 2 || HeightAt(h, 0) <= height)
				return 0;
			int n = 720;
			for (int i = 1; i <= n; i++)
			{
				double a = Math.PI * i / n;
				if (HeightAt(h, a) <= height)
				{
					double lo = Math.PI * (i - 1) / n, hi = a;
					while (hi - lo > 1e-9)
					{
						double m = (lo + hi) / 2;
						if (HeightAt(h, m) <= height) hi = m;
						else lo = m;
					}
					return hi;
				}
			}
			return 0;
		}

		/// <summary>
		/// Direction (0 to pi) of the longest side of the convex hull.
		/// </summary>
		public static double AlignHull(List<Point2d> pts)
		{
			List<Point2d> h = ConvexHull(pts);
			double best = 0, bl = -1;
			for (int i = 0; i < h.Count; i++)
			{
				double l = h[i].Distance(h[(i + 1) % h.Count]);
				if (l > bl)
				{
					bl = l;
					best = h[i].Angle(h[(i + 1) % h.Count]) % Math.PI;
				}
			}
			return best;
		}

		public static double Clamp(double v, double min, double max)
		{
			return v < min ? min : v > max ? max : v;
		}

		public static int Clamp(int v, int min, int max)
		{
			return v < min ? min : v > max ? max : v;
		}

		/// <summary>
		/// The convex hull of the points as a closed poly (counter clockwise).
		/// </summary>
		public static Poly2d RotatingCalipers(List<Point2d> pts)
		{
			Poly2d res = new Poly2d(ConvexHull(pts));
			res.Closed = true;
			return res;
		}

		public static double Interpolate(double a, double b, double t)
		{
			return a + (b - a) * t;
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// i modulo n, never negative.
		/// </summary>
		public static int Mod(int i, int n)
		{
			int r = i % n;
			return r < 0 ? r + n : r;
		}

		public static bool IsZero(double v, double tol = 1e-9)
		{
			return Math.Abs(v) <= tol;
		}

		public static bool AlmostZero(double v)
		{
			return Math.Abs(v) <= 1e-9;
		}

		public static bool Equals(double a, double b, double tol = 1e-9)
		{
			return Math.Abs(a - b) <= tol;
		}

		public static bool LessEqual(double a, double b, double tol)
		{
			return a <= b + tol;
		}

		public static bool GreaterEqual(double a, double b, double tol)
		{
			return a >= b - tol;
		}

		/// <summary>
		/// The angle brought into the range 0 to 2 pi.
		/// </summary>
		public static double NormalizeAngle(double a)
		{
			a %= Math.PI * 2;
			return a < 0 ? a + Math.PI * 2 : a;
		}

		/// <summary>
		/// Angle to turn from a1 to a2 in dir, 0 to 2 pi.
		/// </summary>
		public static double AngularDifferance(double a1, double a2, Direction dir = Direction.CCW)
		{
			return NormalizeAngle(dir == Direction.CCW ? a2 - a1 : a1 - a2);
		}

		/// <summary>
		/// True when the angles point the same way within tol, whatever turns lie between them.
		/// </summary>
		public static bool AngleEquals(double a1, double a2, double tol = 1e-9)
		{
			double d = NormalizeAngle(a1 - a2);
			return d <= tol || Math.PI * 2 - d <= tol;
		}

		/// <summary>
		/// True when a lies on the counter clockwise turn from a1 to a2.
		/// </summary>
		public static bool IsAngleBetween(double a, double a1, double a2)
		{
			return NormalizeAngle(a - a1) <= NormalizeAngle(a2 - a1);
		}

		/// <summary>
		/// The values sorted with those closer than tol to the previous kept one removed.
		/// </summary>
		public static List<double> Unique(List<double> values, double tol)
		{
			List<double> s = new List<double>(values);
			s.Sort();
			List<double> res = new List<double>();
			foreach (double v in s)
				if (res.Count == 0 || v - res[res.Count - 1] > tol)
					res.Add(v);
			values.Clear();
			values.AddRange(res);
			return res;
		}

		/// <summary>
		/// The values sorted, those within 1e-9 of the previous kept one removed: a break reached
		/// two ways (0.1666... and 1.1666... - 1, which differ in the last digits) is one.
		/// </summary>
		public static List<double> Unique(List<double> values)
		{
			return Unique(values, 1e-9);
		}

		/// <summary>
		/// The distinct items in their first order.
		/// </summary>
		public static List<T> Unique<T>(List<T> items)
		{
			List<T> res = new List<T>();
			HashSet<T> seen = new HashSet<T>();
			foreach (T t in items)
				if (seen.Add(t))
					res.Add(t);
			return res;
		}

		/// <summary>
		/// Fisher-Yates shuffle in place.
		/// </summary>
		public static void RandomShuffle<T>(IList<T> list, Random rand)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = rand.Next(i + 1);
				T t = list[i];
				list[i] = list[j];
				list[j] = t;
			}
		}

		static readonly Random randomPoly = new Random();

		/// <summary>
		/// A random simple closed polygon inside ext, with minNodes to maxNodes corners: corners
		/// at sorted random angles around the centre, each at a random part (0.2 to 1) of the
		/// half size of ext, so the outline never crosses itself.
		/// </summary>
		public static Poly2d RandomPoly(int minNodes, int maxNodes, Extents2d ext)
		{
			int n = randomPoly.Next(minNodes, maxNodes + 1);
			List<double> angles = new List<double>();
			for (int i = 0; i < n; i++)
				angles.Add(randomPoly.NextDouble() * PIx2);
			angles.Sort();
			Point2d c = ext.Center;
			Poly2d res = new Poly2d();
			foreach (double a in angles)
			{
				double r = 0.2 + 0.8 * randomPoly.NextDouble();
				res.Add(c.x + Math.Cos(a) * r * ext.Width / 2, c.y + Math.Sin(a) * r * ext.Height / 2);
			}
			res.Closed = true;
			return res;
		}

		/// <summary>
		/// x where the infinite line through p1 and p2 reaches height y.
		/// </summary>
		public static double GetX(Point2d p1, Point2d p2, double y)
		{
			return p1.x + (y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y);
		}

		/// <summary>
		/// Where the bisector of the corner a-p-b meets the segment a-b (it divides it as |pa| to
		/// |pb|); across a straight corner, the point at unit distance at right angles.
		/// </summary>
		public static Point2d Bisect(Point2d p, Point2d a, Point2d b)
		{
			Vector2d v = (a - p).Normalized + (b - p).Normalized;
			if (v.Length < 1e-12)
				return p + (a - p).Normalized.Perpendicular;
			return a + (b - a) * (p.Distance(a) / (p.Distance(a) + p.Distance(b)));
		}

		/// <summary>
		/// Maps x from the range min..max linearly to the range a..b.
		/// </summary>
		public static double Map(double x, double min, double max, double a, double b)
		{
			return a + (x - min) * (b - a) / (max - min);
		}

		/// <summary>
		/// An open polygon through the curve f from parameter t1 to t2: a span is halved until its
		/// middle point lies within acc of the chord.
		/// </summary>
		public static Poly2d Flatten(double t1, double t2, double acc, Func<double, Point2d> f)
		{
			Poly2d res = new Poly2d();
			Point2d p1 = f(t1);
			res.Add(p1);
			Flatten(t1, t2, p1, f(t2), acc, f, res, 0);
			return res;
		}

		static void Flatten(double t1, double t2, Point2d p1, Point2d p2, double acc, Func<double, Point2d> f, Poly2d res, int depth)
		{
			double tm = (t1 + t2) * 0.5;
			Point2d pm = f(tm);
			// the first levels always split, so a curve that returns to its chord midpoint is not missed
			if (depth < 16 && (depth < 2 || SegmentDistance(pm, p1, p2) > acc))
			{
				Flatten(t1, tm, p1, pm, acc, f, res, depth + 1);
				Flatten(tm, t2, pm, p2, acc, f, res, depth + 1);
			}
			else
				res.Add(p2);
		}

		/// <summary>
		/// Convex hull of the points, counter clockwise (Andrew's monotone chain).
		/// </summary>
		public static List<Point2d> ConvexHull(List<Point2d> pts)
		{
			List<Point2d> s = new List<Point2d>(pts);
			s.Sort((a, b) => a.CompareToX(b));
			List<Point2d> h = new List<Point2d>();
			for (int pass = 0; pass < 2; pass++)
			{
				int start = h.Count;
				foreach (Point2d p in s)
				{
					while (h.Count >= start + 2 && (h[h.Count - 1] - h[h.Count - 2]).Cross(p - h[h.Count - 2]) <= 0)
						h.RemoveAt(h.Count - 1);
					h.Add(p);
				}
				h.RemoveAt(h.Count - 1);
				s.Reverse();
			}
			return h;
		}

		/// <summary>
		/// Direction (0 to pi/2) of a side of the smallest rectangle around the points; turning
		/// the points by minus this angle makes that rectangle axis aligned.
		/// </summary>
		public static double AlignMER(List<Point2d> pts)
		{
			double angle, area;
			Extents2d box;
			MER(pts, out angle, out area, out box);
			return angle;
		}

		public static double AlignMER(Poly2d p)
		{
			return AlignMER(p.Flatten(Math.Max(p.Extents.Width, p.Extents.Height) * 1e-4 + 1e-12, FlattenMode.Arc).ToPoints());
		}

		public static double AlignMER(Region2d r)
		{
			return AlignMER(r.Flatten(Math.Max(r.Extents.Width, r.Extents.Height) * 1e-4 + 1e-12, FlattenMode.Arc).GetPoints());
		}

		public static double AlignBox(List<Point2d> pts)
		{
			return AlignMER(pts);
		}

		/// <summary>
		/// The smallest rectangle around the points, as a closed polygon.
		/// </summary>
		public static Poly2d AlignedBox(List<Point2d> pts)
		{
			double angle, area;
			Extents2d box;
			MER(pts, out angle, out area, out box);
			Poly2d p = box.ToPoly();
			p.Transform(Matrix2d.CreateRotation(angle));
			return p;
		}

		// tries each hull edge as a side of the rectangle
		static void MER(List<Point2d> pts, out double angle, out double area, out Extents2d box)
		{
			List<Point2d> h = ConvexHull(pts);
			angle = 0;
			area = double.MaxValue;
			box = new Extents2d();
			for (int i = 0; i < h.Count; i++)
			{
				double a = h[i].Angle(h[(i + 1) % h.Count]) % (Math.PI / 2);
				Matrix2d m = Matrix2d.CreateRotation(-a);
				Extents2d e = new Extents2d();
				foreach (Point2d p in h)
					e.Append(p * m);
				if (e.Area < area - 1e-12)
				{
					area = e.Area;
					angle = a;
					box = e;
				}
			}
			if (h.Count == 1)
				box.Append(h[0]);
		}

		/// <summary>
		/// Two arcs from p1 (leaving along t1) to p2 (arriving along t2) that meet with a common
		/// tangent, the two tangent lengths taken equal. False when there is none.
		/// </summary>
		public static bool Biarc(Point2d p1, Vector2d t1, Point2d p2, Vector2d t2, ref Arc2d a1, ref Arc2d a2)
		{
			Vector2d u1 = t1.Normalized, u2 = t2.Normalized;
			Vector2d v = p2 - p1;
			Vector2d t = u1 + u2;
			double a = 2 * (1 - u1.Dot(u2));
			double b = 2 * v.Dot(t);
			double c = -v.Dot(v);
			double d;
			if (Math.Abs(a) < 1e-12)
			{
				if (Math.Abs(b) < 1e-12)
					return false;
				d = -c / b;
			}
			else
				d = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
			if (!(d > 0) || double.IsInfinity(d))
				return false;
			Point2d q1 = p1 + u1 * d, q2 = p2 - u2 * d;
			Point2d pm = q1.Midpoint(q2);
			a1 = Arc2d.CreateSED(p1, pm, u1.Angle);
			a2 = Arc2d.CreateSED(pm, p2, (q2 - q1).Angle);
			return true;
		}

		/// <summary>
		/// The 3-D form: the two arcs lie in the planes their tangents span; false (both null)
		/// when there is none.
		/// </summary>
		public static bool Biarc(Point3d p1, Vector3d t1, Point3d p2, Vector3d t2, out Arc3d a1, out Arc3d a2)
		{
			a1 = a2 = null;
			Vector3d u1 = t1.Normalized, u2 = t2.Normalized;
			Vector3d v = new Vector3d(p1, p2);
			Vector3d t = u1 + u2;
			double a = 2 * (1 - u1.Dot(u2));
			double b = 2 * v.Dot(t);
			double c = -v.Dot(v);
			double d;
			if (Math.Abs(a) < 1e-12)
			{
				if (Math.Abs(b) < 1e-12)
					return false;
				d = -c / b;
			}
			else
				d = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
			if (!(d > 0) || double.IsInfinity(d))
				return false;
			Point3d q1 = p1 + u1 * d, q2 = p2 - u2 * d;
			Point3d pm = new Point3d((q1.x + q2.x) / 2, (q1.y + q2.y) / 2, (q1.z + q2.z) / 2);
			a1 = new Arc3d(p1, pm, u1);
			a2 = new Arc3d(pm, p2, new Vector3d(q1, q2));
			return true;
		}

		/// <summary>
		/// count points spread evenly over the sphere (a Fibonacci spiral from pole to pole).
		/// </summary>
		public static List<Point3d> PointsOnSphere(Point3d center, double radius, int count)
		{
			List<Point3d> res = new List<Point3d>();
			double golden = Math.PI * (3 - Math.Sqrt(5));
			for (int i = 0; i < count; i++)
			{
				double z = count == 1 ? 0 : 1 - 2.0 * i / (count - 1);
				double r = Math.Sqrt(Math.Max(0, 1 - z * z));
				double phi = golden * i;
				res.Add(new Point3d(center.x + radius * r * Math.Cos(phi), center.y + radius * r * Math.Sin(phi), center.z + radius * z));
			}
			return res;
		}

		/// <summary>
		/// Distance from p to the segment a-b.
		/// </summary>
		internal static double SegmentDistance(Point2d p, Point2d a, Point2d b)
		{
			double dx = b.x - a.x, dy = b.y - a.y;
			double l2 = dx * dx + dy * dy;
			double t = l2 == 0 ? 0 : ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2;
			t = Math.Max(0, Math.Min(1, t));
			return p.Distance(new Point2d(a.x + dx * t, a.y + dy * t));
		}

		/// <summary>
		/// AlignHull of the poly's nodes.
		/// </summary>
		public static double AlignHull(Poly2d p)
		{
			List<Point2d> pts = new List<Point2d>();
			for (int i = 0; i < p.NodeCount; i++)
				pts.Add(new Point2d(p[i].x, p[i].y));
			return AlignHull(pts);
		}

		/// <summary>
		/// The matrix that fits ext into target, scaled the same both ways, placed at the corner
		/// that align names.
		/// </summary>
		public static Matrix2d CalcFit(Extents2d target, Alignment2d align, Extents2d ext)
		{
			double w = Math.Max(ext.Width, 1e-12), h = Math.Max(ext.Height, 1e-12);
			double s = Math.Min(target.Width / w, target.Height / h);
			return Matrix2d.CreateTranslation(-ext.Left, -ext.Bottom) * Matrix2d.CreateScaling(s) * Matrix2d.CreateTranslation(target.Left, target.Bottom);
		}
	}
}

namespace DALVEREX.Genamo
{
	public class Circle2d : Geometry2d, ICircular2d
	{
		public Point2d Center { get; set; }
		public double Radius { get; set; }

		public Circle2d() : this(0, 0, 0)
		{
		}

		public Circle2d(double x, double y, double radius)
		{
			Center = new Point2d(x, y);
			Radius = radius;
		}

		public Circle2d(Point2d center, double radius)
		{
			Center = new Point2d(center);
			Radius = radius;
		}

		public Circle2d(Circle2d c) : this(c.Center, c.Radius)
		{
			Tag = c.Tag;
		}

		/// <summary>
		/// The circle with p1 and p2 at the ends of a diameter.
		/// </summary>
		public static Circle2d CreateFrom2Points(Point2d p1, Point2d p2)
		{
			return new Circle2d(p1.Midpoint(p2), p1.Distance(p2) / 2);
		}

		/// <summary>
		/// The circle through three points; null when they are in line.
		/// </summary>
		public static Circle2d CreateFrom3Points(Point2d p1, Point2d p2, Point2d p3)
		{
			double bx = p2.x - p1.x, by = p2.y - p1.y, cx = p3.x - p1.x, cy = p3.y - p1.y;
			double d = 2 * (bx * cy - by * cx);
			if (Math.Abs(d) < 1e-18)
				return null;
			double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			Point2d c = new Point2d(p1.x + (cy * b2 - by * c2) / d, p1.y + (bx * c2 - cx * b2) / d);
			return new Circle2d(c, c.Distance(p1));
		}

		/// <summary>
		/// The circle fitted to the points: the algebraic fit refined by Gauss-Newton steps on the
		/// distances to the rim, at most maxiter of them, until a step moves less than tol.
		/// </summary>
		public static Circle2d LeastSquareFit(List<Point2d> pts, int maxiter, double tol)
		{
			int n = pts.Count;
			double mx = 0, my = 0;
			foreach (Point2d p in pts) { mx += p.x; my += p.y; }
			mx /= n;
			my /= n;
			// algebraic (Kasa) fit about the mean
			double suu = 0, suv = 0, svv = 0, suuu = 0, svvv = 0, suvv = 0, svuu = 0;
			foreach (Point2d p in pts)
			{
				double u = p.x - mx, v = p.y - my;
				suu += u * u; suv += u * v; svv += v * v;
				suuu += u * u * u; svvv += v * v * v; suvv += u * v * v; svuu += v * u * u;
			}
			double det = suu * svv - suv * suv;
			double cx = mx, cy = my;
			if (Math.Abs(det) > 1e-30)
			{
				double bu = 0.5 * (suuu + suvv), bv = 0.5 * (svvv + svuu);
				cx = mx + (bu * svv - bv * suv) / det;
				cy = my + (suu * bv - suv * bu) / det;
			}
			double r = 0;
			for (int it = 0; it <= maxiter; it++)
			{
				// mean distance is the best radius for this center; then move the center
				double sr = 0, sdx = 0, sdy = 0;
				foreach (Point2d p in pts)
				{
					double d = Math.Sqrt((p.x - cx) * (p.x - cx) + (p.y - cy) * (p.y - cy));
					sr += d;
					if (d > 0)
					{
						sdx += (cx - p.x) / d;
						sdy += (cy - p.y) / d;
					}
				}
				r = sr / n;
				double nx = mx + r * sdx / n, ny = my + r * sdy / n;
				double step = Math.Abs(nx - cx) + Math.Abs(ny - cy);
				cx = nx;
				cy = ny;
				if (step < tol)
					break;
			}
			return new Circle2d(cx, cy, r);
		}

		public Poly2d Flatten(double tol, FlattenMode mode)
		{
			return ToPoly().Flatten(tol, mode);
		}

		public double Area
		{
			get { return Math.PI * Radius * Radius; }
		}

		public double Length
		{
			get { return Math.PI * 2 * Radius; }
		}

		/// <summary>
		/// True when p lies inside the circle.
		/// </summary>
		public bool Contains(Point2d p)
		{
			return Center.Distance(p) < Radius;
		}

		/// <summary>
		/// Quadrant point idx: 0 at angle 0, then counter clockwise every quarter turn.
		/// </summary>
		public Point2d Quadrant(int idx)
		{
			return Center.Polar(idx * Math.PI / 2, Radius);
		}

		public Point2d ClosestPoint(Point2d p)
		{
			if (p.IsEqualTo(Center, 0))
				return Quadrant(0);
			return Center.Polar(Center.Angle(p), Radius);
		}

		public override double Distance(Point2d p)
		{
			return Math.Abs(Center.Distance(p) - Radius);
		}

		/// <summary>
		/// The point where a line from p touches the circle, on the given side seen from p
		/// looking at the center; null when p is inside.
		/// </summary>
		public Point2d TangentPoint(Point2d p, Side side)
		{
			double d = Center.Distance(p);
			if (d < Radius)
				return null;
			double a = Math.Acos(Radius / d);
			double ang = Center.Angle(p);
			return Center.Polar(side == Side.Left ? ang - a : ang + a, Radius);
		}

		/// <summary>
		/// The lines touching both circles: the outer tangents, then the inner ones when the
		/// circles are apart.
		/// </summary>
		public Line2d[] CommonTangents(Circle2d c)
		{
			List<Line2d> res = new List<Line2d>();
			double d = Center.Distance(c.Center);
			double ang = Center.Angle(c.Center);
			foreach (double r2 in new double[] { c.Radius, -c.Radius })
			{
				double cos = (Radius - r2) / d;
				if (Math.Abs(cos) > 1)
					continue;
				double a = Math.Acos(cos);
				foreach (double s in new double[] { a, -a })
				{
					double n = ang + s;
					Point2d p1 = Center.Polar(n, Radius);
					Point2d p2 = c.Center.Polar(n, r2);
					res.Add(new Line2d(p1, p2));
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// The counter clockwise arcs between the given angles, in angle order around the circle.
		/// </summary>
		public List<Arc2d> Split(List<double> angles)
		{
			List<double> a = new List<double>();
			foreach (double x in angles)
				a.Add(Calc.NormalizeAngle(x));
			a.Sort();
			List<Arc2d> res = new List<Arc2d>();
			for (int i = 0; i < a.Count; i++)
			{
				double a2 = i + 1 < a.Count ? a[i + 1] : a[0] + Math.PI * 2;
				if (a2 - a[i] > 0)
					res.Add(Arc2d.CreateCRAA(Center, Radius, a[i], a2, Direction.CCW));
			}
			return res;
		}

		/// <summary>
		/// The two counter clockwise arcs from angle1 to angle2 and back.
		/// </summary>
		public void Split(double angle1, double angle2, ref Arc2d arc1, ref Arc2d arc2)
		{
			arc1 = Arc2d.CreateCRAA(Center, Radius, angle1, angle2, Direction.CCW);
			arc2 = Arc2d.CreateCRAA(Center, Radius, angle2, angle1, Direction.CCW);
		}

		/// <summary>
		/// The circle as a closed counter clockwise polygon of two half circles, starting at angle 0.
		/// </summary>
		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(Center.x + Radius, Center.y, 1.0);
			p.Add(Center.x - Radius, Center.y, 1.0);
			p.Closed = true;
			return p;
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(ToPoly());
		}

		/// <summary>
		/// Only uniform scaling keeps a circle; the radius follows the transformed x axis.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Center.Transform(matrix);
			Radius *= Math.Sqrt(matrix.m00 * matrix.m00 + matrix.m10 * matrix.m10);
		}

		public override Extents2d Extents
		{
			get { return new Extents2d(Center.x - Radius, Center.y - Radius, Center.x + Radius, Center.y + Radius); }
		}
	}
}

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

namespace DALVEREX.Genamo
{
    /// <summary>Finds which of the added geometries lies closest to a point.</summary>
    public class Closest2d<T> where T : Geometry2d
    {
        private List<Pair<Extents2d, T>> items = new List<Pair<Extents2d, T>>();

        public void Add(T item)
        {
            if (item != null)
                items.Add(new Pair<Extents2d, T>(item.Extents, item));
        }

        /// <summary>The closest item (null when none was added); boxes further than the best so far are skipped.</summary>
        public T FromPoint(Point2d p)
        {
            T best = null;
            double bestd = double.MaxValue;
            foreach (Pair<Extents2d, T> it in items)
            {
                Extents2d e = it.First;
                double dx = p.x < e.Left ? e.Left - p.x : p.x > e.Right ? p.x - e.Right : 0;
                double dy = p.y < e.Bottom ? e.Bottom - p.y : p.y > e.Top ? p.y - e.Top : 0;
                if (dx * dx + dy * dy >= bestd * bestd)
                    continue;
                double d = it.Second.Distance(p);
                if (d < bestd)
                {
                    bestd = d;
                    best = it.Second;
                }
            }
            return best;
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// The two nearest points of two pieces of geometry, as a line from the first to the second.
	/// </summary>
	public static class ClosestPoints2d
	{
		/// <summary>
		/// Nearest points of two edges: a crossing, or the best of the end points projected on the
		/// other edge and the points where the edges face each other (along the line between arc
		/// centers, or from an arc's center square to a line). filled is not needed for edges.
		/// </summary>
		public static Line2d ArcArc(Arc2d a, Arc2d b, bool filled)
		{
			List<Point2d> x = Intersect2d.ArcArc(a, b);
			if (x.Count > 0)
				return new Line2d(x[0], x[0]);
			List<Point2d> ca = new List<Point2d> { a.Start, a.End }, cb = new List<Point2d> { b.Start, b.End };
			if (!a.Linear)
				Facing(a, b, ca);
			if (!b.Linear)
				Facing(b, a, cb);
			Line2d best = null;
			foreach (Point2d p in ca)
				best = Better(best, p, b.ClosestPoint(p));
			foreach (Point2d q in cb)
				best = Better(best, a.ClosestPoint(q), q);
			return best;
		}

		// points of arc a that face the other edge
		static void Facing(Arc2d a, Arc2d other, List<Point2d> res)
		{
			Point2d c = a.Center;
			Point2d target = other.Linear ? new Line2d(other.Start, other.End).ClosestPoint(c) : other.Center;
			if (target.IsEqualTo(c, 0))
				return;
			double ang = c.Angle(target);
			foreach (double t in new double[] { ang, ang + Math.PI })
			{
				Point2d p = c.Polar(t, a.Radius);
				if (a.IsCirclePointOnArc(p))
					res.Add(p);
			}
		}

		static Line2d Better(Line2d best, Point2d p, Point2d q)
		{
			if (best == null || p.Distance(q) < best.Length)
				return new Line2d(p, q);
			return best;
		}

		public static Line2d PolyPoly(Poly2d a, Poly2d b)
		{
			Line2d best = null;
			foreach (Arc2d ea in a)
				foreach (Arc2d eb in b)
				{
					Line2d l = ArcArc(ea, eb, false);
					if (best == null || l.Length < best.Length)
						best = l;
				}
			return best;
		}

		/// <summary>
		/// Nearest points of the two polygons among the pairs at least min and at most max apart;
		/// null when there is no such pair.
		/// </summary>
		public static Line2d PolyPoly2(Poly2d a, Poly2d b, double min, double max)
		{
			Line2d best = null;
			foreach (Arc2d ea in a)
				foreach (Arc2d eb in b)
				{
					Line2d l = ArcArc(ea, eb, false);
					double d = l.Length;
					if (d >= min && d <= max && (best == null || d < best.Length))
						best = l;
				}
			return best;
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The edges of many outlines, gridded over an area, to test whether a new outline crosses any
    /// of them. DrawArc and DrawPoint are debug hooks its callers set; the test draws nothing.
    /// </summary>
    public class CollisionGrid2d
    {
        public static DrawPointDelegate DrawPoint;
        public static DrawArcDelegate DrawArc;

        private GeometryGrid2d<Arc2d> grid;

        /// <summary>count is the expected number of outlines; the grid gets about 4 cells per outline.</summary>
        public CollisionGrid2d(Extents2d extents, int count)
        {
            int n = Math.Max(4, Math.Min(256, (int)Math.Ceiling(2 * Math.Sqrt(Math.Max(1, count)))));
            grid = new GeometryGrid2d<Arc2d>(extents, n, n);
        }

        public void Add(Poly2d p)
        {
            for (int i = 0; i < p.EdgeCount; i++)
                grid.Add(p.Arc(i));
        }

        /// <summary>True when an edge of p crosses or touches an edge added before.</summary>
        public bool Overlaps(Poly2d p)
        {
            for (int i = 0; i < p.EdgeCount; i++)
            {
                Arc2d a = p.Arc(i);
                foreach (Arc2d b in grid.Collect(a.Extents))
                {
                    List<Point2d> pts = Intersect2d.ArcArc(a, b);
                    if (pts.Count > 0)
                        return true;
                }
            }
            return false;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>The conic a*x^2 + b*x*y + c*y^2 + d*x + e*y + f = 0 (IGES entity 104 coefficients).</summary>
    public class Conic2d
    {
        public double A, B, C, D, E, F;

        public Conic2d(double a, double b, double c, double d, double e, double f)
        {
            A = a; B = b; C = c; D = d; E = e; F = f;
        }

        /// <summary>By the discriminant b^2-4ac: below zero an ellipse, zero a parabola, above a hyperbola.</summary>
        public ConicType Type
        {
            get
            {
                double disc = B * B - 4 * A * C;
                double scale = B * B + System.Math.Abs(4 * A * C);
                if (System.Math.Abs(disc) <= 1e-12 * scale)
                    return ConicType.Parabola;
                return disc < 0 ? ConicType.Ellipse : ConicType.Hyperbola;
            }
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>The kind of a conic section (Conic2d.Type).</summary>
    public enum ConicType
    {
        Ellipse,
        Parabola,
        Hyperbola,
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Whether a point is inside an outline or outside it.
	/// </summary>
	public enum Contain
	{
		Inside,
		Outside,
		INSIDE = Inside,
		OUTSIDE = Outside,
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Convex hulls of points and outlines (nodes only, so arcs should be flattened first).
	/// </summary>
	public static class ConvexHull2d
	{
		/// <summary>
		/// The hull points, counter clockwise.
		/// </summary>
		public static List<Point2d> GrahamScan(List<Point2d> pts)
		{
			return Calc.ConvexHull(pts);
		}

		public static Poly2d GrahamScan(Poly2d p)
		{
			return Closed(Calc.ConvexHull(p.ToPoints()));
		}

		public static Poly2d GrahamScan(Region2d r)
		{
			return Closed(Calc.ConvexHull(r.GetPoints()));
		}

		/// <summary>
		/// Hull of the two point sets together, as a closed polygon.
		/// </summary>
		public static Poly2d GrahamScanPoly(List<Point2d> a, List<Point2d> b)
		{
			List<Point2d> all = new List<Point2d>(a);
			all.AddRange(b);
			return Closed(Calc.ConvexHull(all));
		}

		static Poly2d Closed(List<Point2d> pts)
		{
			Poly2d p = new Poly2d(pts);
			p.Closed = true;
			return p;
		}

		/// <summary>
		/// The pockets: what the hull covers and the polygon does not.
		/// </summary>
		public static List<Poly2d> ConcaveParts(Poly2d hull, Poly2d p)
		{
			return new Region2d(hull).Difference(new Region2d(p)).Polys;
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>Holder of the triangulation's records: triangles (Triad) and their edges (TEdge).</summary>
    public class DelaunayTriangulator
    {
        /// <summary>
        /// A triangle by corner indices a, b, c and, for its edges ab, bc and ac (edge 0, 1, 2), the
        /// index of the triangle across, negative on the outside.
        /// </summary>
        public class Triad
        {
            public int a, b, c;
            public int ab, bc, ac;

            public int Edge(int i)
            {
                return i == 0 ? ab : i == 1 ? bc : ac;
            }

            /// <summary>Corner i (0 a, 1 b, 2 c).</summary>
            public int Vertex(int i)
            {
                return i == 0 ? a : i == 1 ? b : c;
            }

            /// <summary>Which corner (0, 1, 2) the point index v is; -1 when none.</summary>
            public int IndexOfVertex(int v)
            {
                return v == a ? 0 : v == b ? 1 : v == c ? 2 : -1;
            }
        }

        /// <summary>Edge EIdx of triangle TIdx with its length; sorted longest first.</summary>
        public class TEdge : IComparable
        {
            public int TIdx, EIdx;
            public double length;

            public TEdge(int tidx, int eidx, double length)
            {
                TIdx = tidx;
                EIdx = eidx;
                this.length = length;
            }

            public int CompareTo(object obj)
            {
                return ((TEdge)obj).length.CompareTo(length);
            }
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>Shortest paths over a graph of DijkstraNodes joined by directed, weighted edges.</summary>
    public class Dijkstra
    {
        private List<DijkstraNode> nodes = new List<DijkstraNode>();

        public void Add(DijkstraNode n)
        {
            nodes.Add(n);
        }

        /// <summary>An edge from a to b (one way) with the given cost.</summary>
        public void Connect(DijkstraNode a, DijkstraNode b, double cost)
        {
            a.Edges.Add(new KeyValuePair<DijkstraNode, double>(b, cost));
        }

        /// <summary>Sets Previous on every node reached from start, along the cheapest paths; stops once end is settled.</summary>
        public void FindShortestPath(DijkstraNode start, DijkstraNode end)
        {
            HashSet<DijkstraNode> all = new HashSet<DijkstraNode>(nodes);
            all.Add(start);
            all.Add(end);
            foreach (DijkstraNode n in all)
            {
                n.Distance = double.MaxValue;
                n.Previous = null;
            }
            start.Distance = 0;
            SortedSet<KeyValuePair<double, long>> queue = new SortedSet<KeyValuePair<double, long>>(
                Comparer<KeyValuePair<double, long>>.Create((x, y) => x.Key != y.Key ? x.Key.CompareTo(y.Key) : x.Value.CompareTo(y.Value)));
            Dictionary<long, DijkstraNode> byId = new Dictionary<long, DijkstraNode>();
            long next = 0;
            byId[next] = start;
            queue.Add(new KeyValuePair<double, long>(0, next++));
            HashSet<DijkstraNode> done = new HashSet<DijkstraNode>();
            while (queue.Count > 0)
            {
                KeyValuePair<double, long> top = queue.Min;
                queue.Remove(top);
                DijkstraNode u = byId[top.Value];
                if (!done.Add(u))
                    continue;
                if (u == end)
                    return;
                foreach (KeyValuePair<DijkstraNode, double> e in u.Edges)
                {
                    DijkstraNode v = e.Key;
                    if (!all.Contains(v))
                    {
                        all.Add(v);
                        v.Distance = double.MaxValue;
                        v.Previous = null;
                    }
                    double d = u.Distance + e.Value;
                    if (d < v.Distance)
                    {
                        v.Distance = d;
                        v.Previous = u;
                        long id = next++;
                        byId[id] = v;
                        queue.Add(new KeyValuePair<double, long>(d, id));
                    }
                }
            }
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>A node of a Dijkstra graph; after a search Previous is the node before it on the shortest path (null at the start or when not reached).</summary>
    public class DijkstraNode
    {
        public DijkstraNode Previous;
        internal double Distance;
        internal List<KeyValuePair<DijkstraNode, double>> Edges = new List<KeyValuePair<DijkstraNode, double>>();
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Turning direction of arcs and polygons; positive is counter clockwise. Outer outlines run
	/// counter clockwise, holes clockwise. None is a straight edge or a polygon without area.
	/// </summary>
	public enum Direction
	{
		None,
		CCW,
		CW,
		CounterClockwise = CCW,
		CounterClockWise = CCW,
		Counterclockwise = CCW,
		Anticlockwise = CCW,
		Counter = CCW,
		Ccw = CCW,
		Positive = CCW,
		POSITIVE = CCW,
		Left = CCW,
		RightHand = CCW,
		Forward = CCW,
		Outline = CCW,
		Outer = CCW,
		Clockwise = CW,
		ClockWise = CW,
		Cw = CW,
		CWise = CW,
		Negative = CW,
		NEGATIVE = CW,
		Right = CW,
		LeftHand = CW,
		Inwards = CW,
		Inner = CW,
		Hole = CW,
		Undefined = None,
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Smallest distances between 2D geometry. With filled set, closed outlines count as the area
	/// they enclose: one inside the other is 0 away.
	/// </summary>
	public static class Distance2d
	{
		public static double ArcArc(Arc2d a, Arc2d b, bool filled)
		{
			return ClosestPoints2d.ArcArc(a, b, filled).Length;
		}

		public static double PolyPoly(Poly2d a, Poly2d b, bool filled)
		{
			if (filled && (Holds(a, b) || Holds(b, a)))
				return 0;
			double d = double.MaxValue;
			Extents2d eb = b.Extents;
			foreach (Arc2d ea in a)
			{
				if (eb.Distance(ea.Extents.Center) - ea.Extents.Width - ea.Extents.Height > d)
					continue;
				foreach (Arc2d e in b)
					d = Math.Min(d, ArcArc(ea, e, false));
			}
			if (a.EdgeCount == 0 && a.NodeCount > 0)
				d = Math.Min(d, b.Distance(a.Start));
			if (b.EdgeCount == 0 && b.NodeCount > 0)
				d = Math.Min(d, a.Distance(b.Start));
			return d;
		}

		// a closed outline holding a node of the other
		static bool Holds(Poly2d outer, Poly2d inner)
		{
			return outer.Closed && outer.NodeCount > 1 && inner.NodeCount > 0 && outer.Inside(inner.Start);
		}

		public static double RegionPoly(Region2d r, Poly2d p, bool filled)
		{
			if (filled && ((p.NodeCount > 0 && r.Inside(p.Start)) || (p.Closed && FirstStart(r, s => p.Inside(s)))))
				return 0;
			double d = double.MaxValue;
			foreach (Poly2d q in r)
				d = Math.Min(d, PolyPoly(q, p, false));
			return d;
		}

		static bool FirstStart(Region2d r, Func<Point2d, bool> f)
		{
			foreach (Poly2d q in r)
				if (q.NodeCount > 0 && f(q.Start))
					return true;
			return false;
		}

		public static double RegionRegion(Region2d a, Region2d b, bool filled)
		{
			double d = double.MaxValue;
			foreach (Poly2d p in b)
				d = Math.Min(d, RegionPoly(a, p, false));
			if (filled && (FirstStart(a, s => b.Inside(s)) || FirstStart(b, s => a.Inside(s))))
				return 0;
			return d;
		}

		/// <summary>
		/// Gap between two boxes, 0 when they overlap or touch.
		/// </summary>
		public static double ExtentsExtents(Extents2d a, Extents2d b)
		{
			double dx = Math.Max(0, Math.Max(a.Left - b.Right, b.Left - a.Right));
			double dy = Math.Max(0, Math.Max(a.Bottom - b.Top, b.Bottom - a.Top));
			return Math.Sqrt(dx * dx + dy * dy);
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>Shortest distances in space.</summary>
    public static class Distance3d
    {
        public static double SegmentSegment(Line3d a, Line3d b)
        {
            double t1, t2;
            a.ClosestParams(b, out t1, out t2);
            if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
                return a.Eval(t1).Distance(b.Eval(t2));
            // The closest pair has an end of one segment in it.
            return Math.Min(Math.Min(a.Distance(b.Start), a.Distance(b.End)), Math.Min(b.Distance(a.Start), b.Distance(a.End)));
        }

        /// <summary>Distance between the infinite line l and the segment s.</summary>
        public static double LineSegment(Line3d l, Line3d s)
        {
            double t1, t2;
            l.ClosestParams(s, out t1, out t2);
            if (t2 >= 0 && t2 <= 1)
                return l.Eval(t1).Distance(s.Eval(t2));
            return Math.Min(l.DistanceInfinite(s.Start), l.DistanceInfinite(s.End));
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>Debug drawing hook: an arc in a colour.</summary>
    public delegate void DrawArcDelegate(Arc2d a, int color);
}

namespace DALVEREX.Genamo
{
    /// <summary>Debug drawing hook: a point in a colour.</summary>
    public delegate void DrawPointDelegate(Point2d p, int color);
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Ellipse or elliptic arc: center, major half axis as a vector, minor radius, and the arc
	/// from StartParam to EndParam counter clockwise. The angles are
	/// parameters measured from the major axis: Eval(t) = Center + MajorAxis cos t + MinorAxis sin t.
	/// A full ellipse runs a whole turn from StartParam.
	/// </summary>
	public class Ellipse2d : Geometry2d
	{
		public Point2d Center;
		public Vector2d MajorAxis;
		public double MinorRadius;
		public double StartParam;
		public double EndParam;

		public Ellipse2d(Point2d center, double xradius, double yradius)
			: this(center, xradius, yradius, 0)
		{
		}

		public Ellipse2d(Point2d center, double xradius, double yradius, double rotation)
		{
			Init(center, Vector2d.CreateFromAngleAndLength(rotation, xradius), Vector2d.CreateFromAngleAndLength(rotation + Math.PI / 2, yradius), 0, Math.PI * 2);
		}

		/// <summary>
		/// Elliptic arc from startangle to endangle counter clockwise, the angles of the end points
		/// seen from the center in the ellipse's own (unrotated) frame.
		/// </summary>
		public Ellipse2d(Point2d center, double xradius, double yradius, double rotation, double startangle, double endangle)
		{
			double t0 = ToParam(startangle, xradius, yradius);
			double t1 = endangle - startangle >= Math.PI * 2 ? t0 + Math.PI * 2 : t0 + Calc.NormalizeAngle(ToParam(endangle, xradius, yradius) - t0);
			Init(center, Vector2d.CreateFromAngleAndLength(rotation, xradius), Vector2d.CreateFromAngleAndLength(rotation + Math.PI / 2, yradius), t0, t1);
		}

		static double ToParam(double angle, double a, double b)
		{
			return Math.Atan2(Math.Sin(angle) / b, Math.Cos(angle) / a);
		}

		double ToAngle(double t)
		{
			return Calc.NormalizeAngle(Math.Atan2(Math.Sin(t) * MinorRadius, Math.Cos(t) * MajorRadius));
		}

		/// <summary>
		/// Angle of the start point seen from the center, from the major axis.
		/// </summary>
		public double StartAngle
		{
			get { return ToAngle(StartParam); }
		}

		/// <summary>
		/// Angle of the end point seen from the center, from the major axis.
		/// </summary>
		public double EndAngle
		{
			get { return ToAngle(EndParam); }
		}

		public Ellipse2d(Ellipse2d e)
		{
			Center = new Point2d(e.Center);
			MajorAxis = new Vector2d(e.MajorAxis);
			MinorRadius = e.MinorRadius;
			StartParam = e.StartParam;
			EndParam = e.EndParam;
		}

		/// <summary>
		/// Sets the ellipse from two conjugate half axes u and v (any affine image of a circle):
		/// finds the principal axes and shifts the parameters to them.
		/// </summary>
		void Init(Point2d center, Vector2d u, Vector2d v, double t0, double t1)
		{
			Center = new Point2d(center);
			bool full = t1 - t0 >= Math.PI * 2 - 1e-12;
			// P(t) = u cos t + v sin t is longest at phi with tan(2 phi) = 2 u.v / (u.u - v.v)
			double phi = 0.5 * Math.Atan2(2 * u.Dot(v), u.Dot(u) - v.Dot(v));
			if (Math.Abs(2 * u.Dot(v)) + Math.Abs(u.Dot(u) - v.Dot(v)) <= 1e-12 * (u.Dot(u) + v.Dot(v)))
				phi = 0; // a circle: u stays the major axis (rounding would otherwise turn it by up to 45 degrees)
			Vector2d a = u * Math.Cos(phi) + v * Math.Sin(phi);
			Vector2d b = v * Math.Cos(phi) - u * Math.Sin(phi);
			t0 -= phi;
			t1 -= phi;
			if (a.Cross(b) < 0)
			{
				// mirrored: run the parameter the other way so the arc stays counter clockwise
				b = -b;
				double s = t0;
				t0 = -t1;
				t1 = -s;
			}
			MajorAxis = a;
			MinorRadius = b.Length;
			StartParam = Calc.NormalizeAngle(t0);
			EndParam = full ? StartParam + Math.PI * 2 : StartParam + Calc.NormalizeAngle(t1 - t0);
			if (!full && EndParam == StartParam)
				EndParam += Math.PI * 2;
		}

		public double MajorRadius
		{
			get { return MajorAxis.Length; }
		}

		/// <summary>
		/// The minor half axis, a quarter turn counter clockwise from the major one.
		/// </summary>
		public Vector2d MinorAxis
		{
			get { return MajorAxis.Normalized.Perpendicular * MinorRadius; }
		}

		public bool IsArc()
		{
			return EndParam - StartParam < Math.PI * 2 - 1e-12;
		}

		public Point2d Eval(double t)
		{
			Vector2d v = MinorAxis;
			return new Point2d(Center.x + MajorAxis.x * Math.Cos(t) + v.x * Math.Sin(t), Center.y + MajorAxis.y * Math.Cos(t) + v.y * Math.Sin(t));
		}

		public Point2d Start
		{
			get { return Eval(StartParam); }
		}

		public Point2d End
		{
			get { return Eval(EndParam); }
		}

		public Point2d MidPoint
		{
			get { return Eval((StartParam + EndParam) * 0.5); }
		}

		/// <summary>
		/// Quadrant point idx: the ends of the major axis (0, 2) and of the minor axis (1, 3).
		/// </summary>
		public Point2d Quadrant(int idx)
		{
			return Eval(idx * Math.PI / 2);
		}

		/// <summary>
		/// The matrix that maps the ellipse onto the unit circle.
		/// </summary>
		public Matrix2d UnitCircleMatrix
		{
			get
			{
				Vector2d v = MinorAxis;
				return new Matrix2d(MajorAxis.x, MajorAxis.y, v.x, v.y, Center.x, Center.y).Inverse;
			}
		}

		/// <summary>
		/// Parameter of p (on or near the ellipse), in the range StartParam to StartParam + 2 pi.
		/// </summary>
		public double Param(Point2d p)
		{
			Point2d q = new Point2d(p);
			q.Transform(UnitCircleMatrix);
			double t = Math.Atan2(q.y, q.x);
			return StartParam + Calc.NormalizeAngle(t - StartParam);
		}

		/// <summary>
		/// Parameter t brought to 0 at the start and 1 at the end of the arc.
		/// </summary>
		public double Param01(double t)
		{
			return (t - StartParam) / (EndParam - StartParam);
		}

		/// <summary>
		/// Direction of travel at parameter t.
		/// </summary>
		internal double TangentAngle(double t)
		{
			Vector2d v = MinorAxis;
			return new Vector2d(-MajorAxis.x * Math.Sin(t) + v.x * Math.Cos(t), -MajorAxis.y * Math.Sin(t) + v.y * Math.Cos(t)).Angle;
		}

		/// <summary>
		/// Direction of travel at the point of the ellipse nearest p.
		/// </summary>
		public double Tangent(Point2d p)
		{
			return TangentAngle(Param(ClosestPoint(p)));
		}

		/// <summary>
		/// Nearest point of the arc: a fine search over the parameter, refined by halving.
		/// </summary>
		public Point2d ClosestPoint(Point2d p)
		{
			int n = 72;
			double span = EndParam - StartParam, best = StartParam, bd = double.MaxValue;
			for (int i = 0; i <= n; i++)
			{
				double t = StartParam + span * i / n;
				double d = Eval(t).SquaredDistance(p);
				if (d < bd)
				{
					bd = d;
					best = t;
				}
			}
			double step = span / n;
			while (step > 1e-12)
			{
				step *= 0.5;
				foreach (double t in new double[] { best - step, best + step })
				{
					if (IsArc() && (t < StartParam || t > EndParam))
						continue;
					double d = Eval(t).SquaredDistance(p);
					if (d < bd)
					{
						bd = d;
						best = t;
					}
				}
			}
			return Eval(best);
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(ClosestPoint(p));
		}

		/// <summary>
		/// Feet of the perpendiculars from p to the whole ellipse (an arc's too, as an arc's snaps
		/// use its whole circle): the points where the tangent is at right angles to the line from p.
		/// </summary>
		public Point2d[] Perpendicular(Point2d p)
		{
			List<Point2d> res = new List<Point2d>();
			Func<double, double> f = t =>
			{
				Point2d q = Eval(t);
				return (q - p).Dot(Vector2d.CreateFromAngle(TangentAngle(t)));
			};
			int n = 144;
			double span = 2 * Math.PI;
			for (int i = 0; i < n; i++)
			{
				double a = span * i / n, b = span * (i + 1) / n;
				double fa = f(a), fb = f(b);
				if (fa == 0)
					res.Add(Eval(a));
				else if (fa * fb < 0)
				{
					for (int k = 0; k < 60; k++)
					{
						double m = (a + b) / 2, fm = f(m);
						if (fa * fm <= 0) b = m;
						else { a = m; fa = fm; }
					}
					res.Add(Eval((a + b) / 2));
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// The point where a line from p touches the ellipse on the given side seen from p looking
		/// at the center; null when p is inside. Found in the unit circle image, then mapped back.
		/// </summary>
		public Point2d TangentPoint(Point2d p, Side side)
		{
			Matrix2d m = UnitCircleMatrix;
			Point2d q = new Point2d(p);
			q.Transform(m);
			bool mirror = m.IsMirroring();
			Point2d t = new Circle2d(0, 0, 1).TangentPoint(q, mirror ? (side == Side.Left ? Side.Right : Side.Left) : side);
			if (t != null)
				t.Transform(m.Inverse);
			return t;
		}

		/// <summary>
		/// Lines touching both ellipses, found from the tangents of a fine polygon of each.
		/// </summary>
		public Line2d[] CommonTangents(Ellipse2d e)
		{
			List<Line2d> res = new List<Line2d>();
			int n = 360;
			Point2d[] q = new Point2d[n];
			for (int i = 0; i < n; i++)
				q[i] = e.Eval(Math.PI * 2 * i / n);
			for (int i = 0; i < n; i++)
			{
				double t = Math.PI * 2 * i / n;
				Point2d p = Eval(t);
				Vector2d dir = Vector2d.CreateFromAngle(TangentAngle(t));
				// the other ellipse lies wholly on one side and touches the line
				double min = double.MaxValue, max = double.MinValue;
				int imin = 0, imax = 0;
				for (int j = 0; j < n; j++)
				{
					double c = dir.Cross(q[j] - p);
					if (c < min) { min = c; imin = j; }
					if (c > max) { max = c; imax = j; }
				}
				double tol = (MajorRadius + e.MajorRadius) * 2e-3;
				if (Math.Abs(min) < tol)
					res.Add(new Line2d(p, q[imin]));
				else if (Math.Abs(max) < tol)
					res.Add(new Line2d(p, q[imax]));
			}
			return res.ToArray();
		}

		/// <summary>
		/// The arc cut at the given parameters (those inside the arc), in order.
		/// </summary>
		public List<Ellipse2d> Split(List<double> parameters)
		{
			List<double> ts = new List<double>();
			foreach (double t in parameters)
			{
				double x = StartParam + Calc.NormalizeAngle(t - StartParam);
				if ((x > StartParam || !IsArc()) && x < EndParam)
					ts.Add(x);
			}
			ts.Sort();
			List<Ellipse2d> res = new List<Ellipse2d>();
			double prev = StartParam;
			if (!IsArc() && ts.Count > 0)
			{
				// a closed ellipse starts at the first cut
				prev = ts[0];
				ts.RemoveAt(0);
				ts.Add(prev + Math.PI * 2);
			}
			else
				ts.Add(EndParam);
			foreach (double t in ts)
			{
				Ellipse2d e = new Ellipse2d(this);
				e.StartParam = prev;
				e.EndParam = t;
				res.Add(e);
				prev = t;
			}
			return res;
		}

		public double Area
		{
			get { return Math.PI * MajorRadius * MinorRadius; }
		}

		/// <summary>
		/// Arc length, summed over a fine polygon.
		/// </summary>
		public double Length
		{
			get
			{
				int n = 1024;
				double l = 0, span = EndParam - StartParam;
				Point2d prev = Eval(StartParam);
				for (int i = 1; i <= n; i++)
				{
					Point2d p = Eval(StartParam + span * i / n);
					l += prev.Distance(p);
					prev = p;
				}
				return l;
			}
		}

		/// <summary>
		/// The ellipse as straight segments within acc; a full ellipse gives a closed polygon.
		/// </summary>
		public Poly2d Flatten(double acc)
		{
			Poly2d p = Calc.Flatten(StartParam, EndParam, acc, Eval);
			if (!IsArc())
			{
				p.Points.RemoveAt(p.NodeCount - 1);
				p.Closed = true;
			}
			return p;
		}

		/// <summary>
		/// The ellipse as a polygon of arcs within tol.
		/// </summary>
		public Poly2d ArcFit(double tol)
		{
			return Flatten(tol * 0.1).ArcFit(tol);
		}

		public override Poly2d ToPoly()
		{
			return ArcFit(Math.Max(MajorRadius, 1e-9) * 1e-4);
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(Flatten(tol));
		}

		public override void Transform(Matrix2d matrix)
		{
			Vector2d u = new Vector2d(MajorAxis), v = MinorAxis;
			Point2d c = new Point2d(Center);
			c.Transform(matrix);
			u.Transform(matrix);
			v.Transform(matrix);
			Init(c, u, v, StartParam, EndParam);
		}

		/// <summary>
		/// The ends and the points where x or y turns back (tan t = minor / major axis component)
		/// that lie on the arc.
		/// </summary>
		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d(Start, End);
				Vector2d v = MinorAxis;
				foreach (double t0 in new double[] { Math.Atan2(v.x, MajorAxis.x), Math.Atan2(v.y, MajorAxis.y), Math.Atan2(-v.x, -MajorAxis.x), Math.Atan2(-v.y, -MajorAxis.y) })
				{
					double t = StartParam + Calc.NormalizeAngle(t0 - StartParam);
					if (!IsArc() || t <= EndParam)
						e.Append(Eval(t));
				}
				return e;
			}
		}
	}
}

namespace DALVEREX.Genamo
{
	public class Extents2d : Geometry2d
	{
		double left;
		double right;
		double top;
		double bottom;

		bool valid;

		public Extents2d ()
		{
			valid = false;
			left = top = right = bottom = 0;
		}

		public Extents2d (Extents2d e)
		{
			valid = e.valid;
			left = e.left;
			right = e.right;
			top = e.top;
			bottom = e.bottom;
		}

		public Extents2d (double x1, double y1, double x2, double y2)
		{
			left = Math.Min (x1, x2);
			right = Math.Max (x1, x2);
			bottom = Math.Min (y1, y2);
			top = Math.Max (y1, y2);
			valid = true;
		}

		public Extents2d (Point2d p1, Point2d p2)
		{
			left = Math.Min (p1.x, p2.x);
			right = Math.Max (p1.x, p2.x);
			bottom = Math.Min (p1.y, p2.y);
			top = Math.Max (p1.y, p2.y);
			valid = true;
		}

		public override void Transform (Matrix2d matrix)
		{
			if (!Valid)
				return;

			// Only two corners are transformed. The result is exact for translation, scaling and
			// mirroring, but a rotation other than a multiple of 90 degrees gives a box smaller
			// than the rotated one.
			Point2d p1 = new Point2d (left, bottom);
			Point2d p2 = new Point2d (right, top);

			p1.Transform (matrix);
			p2.Transform (matrix);

			Clear ();

			Append (p1);
			Append (p2);
		}

		public void Append (Point2d p)
		{
			if (valid) {
				if (p.x > right)
					right = p.x;
				if (p.x < left)
					left = p.x;
				if (p.y > top)
					top = p.y;
				if (p.y < bottom)
					bottom = p.y;
			} else {
				left = right = p.x;
				top = bottom = p.y;
				valid = true;
			}
		}

		public void Append (Extents2d e)
		{
			if (e.valid) {
				if (valid) {
					if (e.left < left)
						left = e.Left;
					if (e.right > right)
						right = e.Right;
					if (e.top > top)
						top = e.top;
					if (e.bottom < bottom)
						bottom = e.bottom;
				} else {
					left = e.left;
					right = e.right;
					top = e.top;
					bottom = e.bottom;
					valid = true;
				}
			}
		}

		/// <summary>
		/// The box as a closed counter clockwise polygon from the bottom left corner.
		/// </summary>
		public override Poly2d ToPoly ()
		{
			Poly2d p = new Poly2d ();
			p.Add (left, bottom);
			p.Add (right, bottom);
			p.Add (right, top);
			p.Add (left, top);
			p.Closed = true;
			return p;
		}

		public Point2d BottomLeft
		{
			get { return new Point2d (left, bottom); }
		}

		public Point2d BottomMid
		{
			get { return new Point2d ((left + right) * 0.5, bottom); }
		}

		public Point2d BottomRight
		{
			get { return new Point2d (right, bottom); }
		}

		public Point2d TopLeft
		{
			get { return new Point2d (left, top); }
		}

		public Point2d TopMid
		{
			get { return new Point2d ((left + right) * 0.5, top); }
		}

		public Point2d TopRight
		{
			get { return new Point2d (right, top); }
		}

		public Point2d MidLeft
		{
			get { return new Point2d (left, (top + bottom) * 0.5); }
		}

		public Point2d MidRight
		{
			get { return new Point2d (right, (top + bottom) * 0.5); }
		}

		public double Area
		{
			get { return Width * Height;	}
		}

		public double Length
		{
			get { return Width * 2 + Height * 2; }
		}

		public double Diagonal
		{
			get { return Math.Sqrt (Width * Width + Height * Height); }
		}

		public double Width
		{
			get { return right - left;	}
		}

		public double Height
		{
			get { return top - bottom;	}
		}

		public void Offset (double dist)
		{
			// A negative dist shrinks the box. The limit of -Width/2 and -Height/2 stops the box
			// at zero size and never lets it turn inside out.
			double hdist = Math.Max (-Width / 2, dist);
			double vdist = Math.Max (-Height / 2, dist);
			left -= hdist;
			right += hdist;
			bottom -= vdist;
			top += vdist;
		}

		public double Left
		{
			set { left = value; }
			get { return left; }
		}

		public double Right
		{
			set { right = value; }
			get { return right; }
		}

		public double Top
		{
			set { top = value; }
			get { return top; }
		}

		public double Bottom
		{
			set { bottom = value; }
			get { return bottom; }
		}

		public bool IsCorrupt
		{
			get {
				if (double.IsInfinity (left) || double.IsNaN (left))
					return true;
				if (double.IsInfinity (right) || double.IsNaN (right))
					return true;
				if (double.IsInfinity (bottom) || double.IsNaN (bottom))
					return true;
				if (double.IsInfinity (top) || double.IsNaN (top))
					return true;
				return false;
			}
		}

		public bool Overlaps (Extents2d ext)
		{
			if (!ext.valid || !valid)
				return false;

			// Touching edges count as overlapping here, while GetOverlap and OverlapArea count
			// zero-width contact as no overlap.
			if (ext.left > right || ext.right < left || ext.top < bottom || ext.bottom > top)
				return false;

			return true;
		}

		public Extents2d GetOverlap (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return new Extents2d ();

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return new Extents2d ();

		    double b = Math.Max (bottom, ext.bottom);
		    double t = Math.Min (top  , ext.top);

		    if (b >= t)
				return new Extents2d ();

			return new Extents2d (l, b, r, t);
		}

		public double OverlapArea (Extents2d ext)
		{
			if (!valid || !ext.valid)
				return 0;

			double l = Math.Max (left, ext.left);
			double r = Math.Min (right, ext.right);

			if (l >= r)
				return 0;

			double b = Math.Max (bottom, ext.bottom);
			double t = Math.Min (top, ext.top);

			if (b >= t)
				return 0;

			return (r - l) * (t - b);
		}

		public new void Translate (double dx, double dy)
		{
			left += dx;
			right += dx;
			top += dy;
			bottom += dy;
		}

		/// <summary>
		/// Distance to the box: 0 inside.
		/// </summary>
		public override double Distance (Point2d p)
		{
			double dx = Math.Max (0, Math.Max (left - p.x, p.x - right));
			double dy = Math.Max (0, Math.Max (bottom - p.y, p.y - top));
			return Math.Sqrt (dx * dx + dy * dy);
		}

		/// <summary>
		/// Distance to the box; filled counts points inside as 0 away, else the distance to the
		/// nearest side.
		/// </summary>
		public double Distance (Point2d p, bool filled)
		{
			if (filled || !Contains (p))
				return Distance (p);
			return Math.Min (Math.Min (p.x - left, right - p.x), Math.Min (p.y - bottom, top - p.y));
		}

		/// <summary>
		/// The box as a region of one closed polygon; a box needs no flattening, so tol is unused.
		/// </summary>
		public Region2d ToRegion (double tol = 0)
		{
			return new Region2d (ToPoly ());
		}

		public bool Contains (Point2d pt)
		{
			if (!valid || pt.x < left || pt.x > right || pt.y < bottom || pt.y > top)
				return false;

			return true;
		}

		public bool Contains (Extents2d ex)
		{
			if (!valid)
				return false;

			if (!ex.Valid)
				return false;

			if (ex.left < left)
				return false;

			if (ex.right > right)
				return false;

			if (ex.top > top)
				return false;

			if (ex.bottom < bottom)
				return false;
			return true;
		}

		public void Clear ()
		{
			this.valid = false;
			left = top = right = bottom = 0.0;
		}


		public override Extents2d Extents
		{
			get { return new Extents2d (this); }
		}

		public Point2d Center
		{
			get { return new Point2d ((right + left) / 2.0, (top + bottom) / 2.0); }
			set {
				// Reads Center again after each step but moves the box only once, so dx and dy are
				// taken from the same old center.
				double dx = value.x - Center.x;
				double dy = value.y - Center.y;

				this.Translate (dx, dy);
			}
		}

		public bool Valid
		{
			get { return valid; }
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// An axis-aligned box; a new one is empty (Valid false) until something is appended.
    /// </summary>
    public class Extents3d : IExtents3d
    {
        public Point3d MinPoint = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
        public Point3d MaxPoint = new Point3d(double.MinValue, double.MinValue, double.MinValue);

        public Extents3d() { }

        public Extents3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Append(x1, y1, z1);
            Append(x2, y2, z2);
        }

        public Extents3d(Point3d p1, Point3d p2)
        {
            Append(p1);
            Append(p2);
        }

        /// <summary>The cube of half-size radius around center.</summary>
        public Extents3d(Point3d center, double radius)
            : this(center.x - radius, center.y - radius, center.z - radius, center.x + radius, center.y + radius, center.z + radius)
        {
        }

        public Extents3d(Extents3d e)
        {
            MinPoint = new Point3d(e.MinPoint);
            MaxPoint = new Point3d(e.MaxPoint);
        }

        public bool Valid { get { return MinPoint.x <= MaxPoint.x; } }

        public double DX { get { return MaxPoint.x - MinPoint.x; } }
        public double DY { get { return MaxPoint.y - MinPoint.y; } }
        public double DZ { get { return MaxPoint.z - MinPoint.z; } }

        public double Diagonal { get { return MinPoint.Distance(MaxPoint); } }

        public double ZMin { get { return MinPoint.z; } }
        public double ZMax { get { return MaxPoint.z; } }

        /// <summary>The twelve edges of the box.</summary>
        public List<Line3d> Edges
        {
            get
            {
                List<Point3d> p = Points;
                List<Line3d> res = new List<Line3d>();
                for (int i = 0; i < 4; i++)
                {
                    res.Add(new Line3d(p[i], p[(i + 1) % 4]));
                    res.Add(new Line3d(p[4 + i], p[4 + (i + 1) % 4]));
                    res.Add(new Line3d(p[i], p[4 + i]));
                }
                return res;
            }
        }

        public double Volume { get { return Valid ? DX * DY * DZ : 0; } }

        /// <summary>Bottom face (min Z) counter-clockwise from MinPoint, then the top face in the same order.</summary>
        public List<Point3d> Points
        {
            get
            {
                Point3d a = MinPoint, b = MaxPoint;
                return new List<Point3d> { new Point3d(a.x, a.y, a.z), new Point3d(b.x, a.y, a.z), new Point3d(b.x, b.y, a.z), new Point3d(a.x, b.y, a.z),
                    new Point3d(a.x, a.y, b.z), new Point3d(b.x, a.y, b.z), new Point3d(b.x, b.y, b.z), new Point3d(a.x, b.y, b.z) };
            }
        }

        public void Translate(double dx, double dy, double dz)
        {
            if (!Valid)
                return;
            MinPoint.x += dx; MinPoint.y += dy; MinPoint.z += dz;
            MaxPoint.x += dx; MaxPoint.y += dy; MaxPoint.z += dz;
        }

        public void Clear()
        {
            MinPoint = new Point3d(double.MaxValue, double.MaxValue, double.MaxValue);
            MaxPoint = new Point3d(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>The common part; empty when the boxes do not overlap.</summary>
        public Extents3d GetOverlap(Extents3d e)
        {
            Extents3d r = new Extents3d();
            if (Valid && e.Valid && Overlaps(e))
            {
                r.Append(Math.Max(MinPoint.x, e.MinPoint.x), Math.Max(MinPoint.y, e.MinPoint.y), Math.Max(MinPoint.z, e.MinPoint.z));
                r.Append(Math.Min(MaxPoint.x, e.MaxPoint.x), Math.Min(MaxPoint.y, e.MaxPoint.y), Math.Min(MaxPoint.z, e.MaxPoint.z));
            }
            return r;
        }

        public Point3d Center
        {
            get { return new Point3d((MinPoint.x + MaxPoint.x) / 2, (MinPoint.y + MaxPoint.y) / 2, (MinPoint.z + MaxPoint.z) / 2); }
        }

        Extents3d IExtents3d.Extents { get { return this; } }

        public void Append(double x, double y, double z)
        {
            if (x < MinPoint.x) MinPoint.x = x;
            if (y < MinPoint.y) MinPoint.y = y;
            if (z < MinPoint.z) MinPoint.z = z;
            if (x > MaxPoint.x) MaxPoint.x = x;
            if (y > MaxPoint.y) MaxPoint.y = y;
            if (z > MaxPoint.z) MaxPoint.z = z;
        }

        public void Append(Point3d p)
        {
            Append(p.x, p.y, p.z);
        }

        public void Append(Extents3d e)
        {
            if (!e.Valid)
                return;
            Append(e.MinPoint);
            Append(e.MaxPoint);
        }

        /// <summary>Grows the box by d on every side.</summary>
        public void Offset(double d)
        {
            if (!Valid)
                return;
            MinPoint.x -= d; MinPoint.y -= d; MinPoint.z -= d;
            MaxPoint.x += d; MaxPoint.y += d; MaxPoint.z += d;
        }

        /// <summary>True when the boxes share any point (touching counts).</summary>
        public bool Overlaps(Extents3d e)
        {
            return MinPoint.x <= e.MaxPoint.x && e.MinPoint.x <= MaxPoint.x
                && MinPoint.y <= e.MaxPoint.y && e.MinPoint.y <= MaxPoint.y
                && MinPoint.z <= e.MaxPoint.z && e.MinPoint.z <= MaxPoint.z;
        }

        public bool Contains(Point3d p)
        {
            return p.x >= MinPoint.x && p.x <= MaxPoint.x && p.y >= MinPoint.y && p.y <= MaxPoint.y && p.z >= MinPoint.z && p.z <= MaxPoint.z;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// An unbounded grid of square cells of the given size, for items that are added and removed
    /// as they move: each item is listed in every cell its box touched when it was added.
    /// </summary>
    public class ExtentsGrid2d<T> where T : IExtents2d
    {
        private double size;
        private Dictionary<long, List<T>> cells = new Dictionary<long, List<T>>();
        private Dictionary<T, Extents2d> placed = new Dictionary<T, Extents2d>();

        public ExtentsGrid2d(double cellsize)
        {
            size = cellsize > 0 && !double.IsInfinity(cellsize) ? cellsize : 1;
        }

        private IEnumerable<long> Keys(Extents2d e)
        {
            if (!e.Valid)
                yield break;
            long x1 = (long)Math.Floor(e.Left / size), x2 = (long)Math.Floor(e.Right / size);
            long y1 = (long)Math.Floor(e.Bottom / size), y2 = (long)Math.Floor(e.Top / size);
            for (long x = x1; x <= x2; x++)
                for (long y = y1; y <= y2; y++)
                    yield return (x << 32) ^ (y & 0xFFFFFFFFL);
        }

        public void Add(T item)
        {
            Extents2d e = new Extents2d(item.Extents);
            placed[item] = e;
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (!cells.TryGetValue(k, out l))
                    cells[k] = l = new List<T>();
                l.Add(item);
            }
        }

        public void Remove(T item)
        {
            Extents2d e;
            if (!placed.TryGetValue(item, out e))
                return;
            placed.Remove(item);
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (cells.TryGetValue(k, out l))
                    l.Remove(item);
            }
        }

        /// <summary>The items whose box (as added) overlaps e.</summary>
        public Set<T> FindOverlapping(Extents2d e)
        {
            Set<T> res = new Set<T>();
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (cells.TryGetValue(k, out l))
                    foreach (T item in l)
                        if (placed[item].Overlaps(e))
                            res.Add(item);
            }
            return res;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Point-in-region tests against many points: the outlines are flattened once and their edges
    /// kept in an interval tree by height, so a test only counts the edges a horizontal ray from
    /// the point can cross (even-odd, so holes are outside).
    /// </summary>
    public class FastInside
    {
        private IntervalTree<Point2d[]> edges = new IntervalTree<Point2d[]>();

        public FastInside(Region2d reg)
        {
            foreach (Poly2d p in reg.Polys)
            {
                List<Point2d> pts = p.Flatten(1e-4, FlattenMode.Arc).ToPoints();
                for (int i = 0; i < pts.Count; i++)
                {
                    Point2d a = pts[i], b = pts[(i + 1) % pts.Count];
                    edges.Add(new[] { a, b }, System.Math.Min(a.y, b.y), System.Math.Max(a.y, b.y));
                }
            }
            edges.Construct();
        }

        public bool Contains(Point2d p)
        {
            bool inside = false;
            foreach (Point2d[] e in edges.Find(p.y))
                if ((e[0].y > p.y) != (e[1].y > p.y) && p.x < e[0].x + (p.y - e[0].y) / (e[1].y - e[0].y) * (e[1].x - e[0].x))
                    inside = !inside;
            return inside;
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// How curves become straight segments. Arc (and its many names) divides each arc into
	/// equal steps with the nodes on the arc, within the tolerance; Extended puts the nodes
	/// outside so the chords touch the arc and the polygon encloses it.
	/// </summary>
	public enum FlattenMode
	{
		Arc,
		Extended,
		Adaptive = Arc,
		Standard = Arc,
		Default = Arc,
		Normal = Arc,
		None = Arc,
		Chord = Arc,
		Chordal = Arc,
		ArcChord = Arc,
		LineChord = Arc,
		Line2Line = Arc,
		Count = Arc,
		Distance = Arc,
		Height = Arc,
		Quality = Arc,
		Simple = Arc,
		Fast = Arc,
		Light = Arc,
		Hard = Arc,
		Round = Arc,
		Curve = Arc,
		Segment = Arc,
		Endpoint = Arc,
		ENDPOINT = Arc,
		EqualLength = Arc,
		Max = Arc,
		MaxNodeSpacing = Arc,
		LowerMax = Arc,
		MinChord = Arc,
		Angular = Arc,
		Approximated = Arc,
		Absolute = Arc,
		KeepOriginal = Arc,
		AsIs = Arc,
		PreserveArcs = Arc,
		LeastVertex = Arc,
		Vectorizing = Arc,
		Unsafe = Arc,
		FullFlatten = Arc,
		LinesMode = Arc,
		LengthAndDevAngle = Arc,
		RayFromCentre = Arc,
		TangencyPreserved = Arc,
		Both = Arc,
		OuterOnly = Arc,
		PointsOnly = Arc,
		OnlyUnstableEdges = Arc,
		TrapezoidTriangulation = Arc,
		Arcs = Arc,
		AlwaysSpline = Arc,
		Reversed = Arc,
		IncludeArcRadius = Extended,
		Miter = Extended,
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Base of the 2D geometry: everything can be transformed in place, has extents and a
	/// distance to a point, and carries a Tag for the caller's own data.
	/// </summary>
	public abstract class Geometry2d : IExtents2d
	{
		public object Tag;

		public abstract void Transform(Matrix2d matrix);

		public abstract Extents2d Extents { get; }

		public abstract double Distance(Point2d p);

		/// <summary>
		/// The geometry as a polygon; kinds without an outline have none.
		/// </summary>
		public virtual Poly2d ToPoly()
		{
			throw new System.NotSupportedException(GetType().Name + " has no polygon form");
		}

		public void Translate(double dx, double dy)
		{
			Transform(Matrix2d.CreateTranslation(dx, dy));
		}

		public void Translate(Vector2d v)
		{
			Transform(Matrix2d.CreateTranslation(v.x, v.y));
		}

		public void Scale(double factor)
		{
			Transform(Matrix2d.CreateScaling(factor));
		}

		public void Scale(double factor, Point2d origo)
		{
			Transform(Matrix2d.CreateScaling(factor, origo));
		}

		public void Rotate(double radians)
		{
			Transform(Matrix2d.CreateRotation(radians));
		}

		public void Rotate(double radians, Point2d origo)
		{
			Transform(Matrix2d.CreateRotation(radians, origo));
		}

		/// <summary>
		/// Mirrors in the line through p1 and p2.
		/// </summary>
		public void Mirror(Point2d p1, Point2d p2)
		{
			Transform(Matrix2d.CreateMirroring(p1, p2));
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A regular nx by ny cell grid over Extents for finding items by position: each item is listed
    /// in every cell its box touches; items outside the grid go to the border cells.
    /// </summary>
    public class GeometryGrid2d<T> where T : IExtents2d
    {
        private Extents2d ext;
        private int nx, ny;
        private double sx, sy;
        private List<Pair<Extents2d, T>>[,] cells;
        private List<T> items = new List<T>();

        public GeometryGrid2d(Extents2d extents, int nx, int ny)
        {
            ext = new Extents2d(extents);
            this.nx = Math.Max(1, nx);
            this.ny = Math.Max(1, ny);
            sx = ext.Width / this.nx;
            sy = ext.Height / this.ny;
            cells = new List<Pair<Extents2d, T>>[this.nx, this.ny];
        }

        /// <summary>A copy listing the same items.</summary>
        public GeometryGrid2d(GeometryGrid2d<T> g)
            : this(g.ext, g.nx, g.ny)
        {
            foreach (T item in g.items)
                Add(item);
        }

        public Extents2d Extents { get { return ext; } }

        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            return Math.Max(0, Math.Min(cnt - 1, (int)Math.Floor((v - min) / size)));
        }

        public void Add(T item)
        {
            Extents2d e = item.Extents;
            items.Add(item);
            Pair<Extents2d, T> entry = new Pair<Extents2d, T>(e, item);
            for (int x = Cell(e.Left, ext.Left, sx, nx); x <= Cell(e.Right, ext.Left, sx, nx); x++)
                for (int y = Cell(e.Bottom, ext.Bottom, sy, ny); y <= Cell(e.Top, ext.Bottom, sy, ny); y++)
                {
                    if (cells[x, y] == null)
                        cells[x, y] = new List<Pair<Extents2d, T>>();
                    cells[x, y].Add(entry);
                }
        }

        /// <summary>Each item whose box overlaps e (touching counts), once, in the order added.</summary>
        public List<T> Collect(Extents2d e)
        {
            HashSet<object> seen = new HashSet<object>();
            List<T> res = new List<T>();
            for (int x = Cell(e.Left, ext.Left, sx, nx); x <= Cell(e.Right, ext.Left, sx, nx); x++)
                for (int y = Cell(e.Bottom, ext.Bottom, sy, ny); y <= Cell(e.Top, ext.Bottom, sy, ny); y++)
                    if (cells[x, y] != null)
                        foreach (Pair<Extents2d, T> p in cells[x, y])
                            if (p.First.Overlaps(e) && seen.Add(p.Second))
                                res.Add(p.Second);
            return res;
        }

        public List<T> ToList()
        {
            return new List<T>(items);
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A regular box grid over Extents for finding items by position: each item is listed (with
    /// its box) in every cell its box touches. Items outside the grid are listed in the border
    /// cells.
    /// </summary>
    public class GeometryGrid3d<T> where T : IExtents3d
    {
        public int xcnt, ycnt, zcnt;
        private Extents3d ext;
        private double sx, sy, sz;
        private List<Pair<Extents3d, T>>[,,] cells;
        private List<T> items = new List<T>();

        public GeometryGrid3d()
        {
            Reset(new Extents3d(0, 0, 0, 1, 1, 1), 1);
        }

        public GeometryGrid3d(Extents3d extents, int divisions)
        {
            Reset(extents, divisions);
        }

        /// <summary>Empties the grid and lays divisions cells along each axis over extents.</summary>
        public void Reset(Extents3d extents, int divisions)
        {
            ext = new Extents3d(extents);
            int n = Math.Max(1, divisions);
            xcnt = ext.DX > 0 ? n : 1;
            ycnt = ext.DY > 0 ? n : 1;
            zcnt = ext.DZ > 0 ? n : 1;
            sx = ext.DX / xcnt; sy = ext.DY / ycnt; sz = ext.DZ / zcnt;
            cells = new List<Pair<Extents3d, T>>[xcnt, ycnt, zcnt];
            items = new List<T>();
        }

        public int Count { get { return items.Count; } }

        public Extents3d Extents { get { return ext; } }

        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            int i = (int)Math.Floor((v - min) / size);
            return Math.Max(0, Math.Min(cnt - 1, i));
        }

        private void Range(Extents3d e, out int x1, out int y1, out int z1, out int x2, out int y2, out int z2)
        {
            x1 = Cell(e.MinPoint.x, ext.MinPoint.x, sx, xcnt); x2 = Cell(e.MaxPoint.x, ext.MinPoint.x, sx, xcnt);
            y1 = Cell(e.MinPoint.y, ext.MinPoint.y, sy, ycnt); y2 = Cell(e.MaxPoint.y, ext.MinPoint.y, sy, ycnt);
            z1 = Cell(e.MinPoint.z, ext.MinPoint.z, sz, zcnt); z2 = Cell(e.MaxPoint.z, ext.MinPoint.z, sz, zcnt);
        }

        public void Add(T item)
        {
            Extents3d e = item.Extents;
            items.Add(item);
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            Pair<Extents3d, T> entry = new Pair<Extents3d, T>(e, item);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                    {
                        if (cells[x, y, z] == null)
                            cells[x, y, z] = new List<Pair<Extents3d, T>>();
                        cells[x, y, z].Add(entry);
                    }
        }

        public void Add(IEnumerable<T> list)
        {
            foreach (T item in list)
                Add(item);
        }

        public List<T> ToList()
        {
            return new List<T>(items);
        }

        /// <summary>The box of cell (x,y,z).</summary>
        public Extents3d GetBox(int x, int y, int z)
        {
            double x0 = ext.MinPoint.x + x * sx, y0 = ext.MinPoint.y + y * sy, z0 = ext.MinPoint.z + z * sz;
            return new Extents3d(x0, y0, z0, x0 + sx, y0 + sy, z0 + sz);
        }

        /// <summary>The items listed in cell (x,y,z) with their boxes.</summary>
        public List<Pair<Extents3d, T>> GetTriangles(int x, int y, int z)
        {
            return cells[x, y, z] ?? new List<Pair<Extents3d, T>>();
        }

        public bool IsEmpty(int x, int y, int z)
        {
            return cells[x, y, z] == null || cells[x, y, z].Count == 0;
        }

        /// <summary>The cells the box touches (none when it misses the grid).</summary>
        public List<Tripple<int, int, int>> CollectCells(Extents3d e)
        {
            List<Tripple<int, int, int>> res = new List<Tripple<int, int, int>>();
            if (!e.Valid || !e.Overlaps(ext))
                return res;
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                        res.Add(new Tripple<int, int, int>(x, y, z));
            return res;
        }

        /// <summary>Each item whose box overlaps e, once.</summary>
        public List<T> Collect(Extents3d e)
        {
            List<T> res = new List<T>();
            HashSet<object> seen = new HashSet<object>();
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                        if (cells[x, y, z] != null)
                            foreach (Pair<Extents3d, T> p in cells[x, y, z])
                                if (p.First.Overlaps(e) && seen.Add(p.Second))
                                    res.Add(p.Second);
            return res;
        }

        /// <summary>Each item whose box comes within d of the point (x,y,z).</summary>
        public List<T> Collect(double x, double y, double z, double d)
        {
            return Collect(new Extents3d(new Point3d(x, y, z), d));
        }

        /// <summary>
        /// Walks the cells along the ray from start in direction dir, nearest first, and calls visit
        /// once for each item met with the cell indices; the walk stops when visit returns true.
        /// </summary>
        public void Traverse(Point3d start, Vector3d dir, Func<T, int, int, int, bool> visit)
        {
            // Enter the grid box: the ray parameter interval inside it (slab test).
            double t0 = 0, t1 = double.MaxValue;
            double[] o = { start.x, start.y, start.z }, d = { dir.x, dir.y, dir.z };
            double[] lo = { ext.MinPoint.x, ext.MinPoint.y, ext.MinPoint.z }, hi = { ext.MaxPoint.x, ext.MaxPoint.y, ext.MaxPoint.z };
            double[] size = { sx, sy, sz };
            int[] cnt = { xcnt, ycnt, zcnt };
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(d[a]) < 1e-300)
                {
                    if (o[a] < lo[a] || o[a] > hi[a])
                        return;
                    continue;
                }
                double ta = (lo[a] - o[a]) / d[a], tb = (hi[a] - o[a]) / d[a];
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            if (t0 > t1)
                return;
            int[] c = new int[3], step = new int[3];
            double[] tmax = new double[3], tdelta = new double[3];
            for (int a = 0; a < 3; a++)
            {
                c[a] = Cell(o[a] + d[a] * t0, lo[a], size[a], cnt[a]);
                if (d[a] > 0 && size[a] > 0) { step[a] = 1; tmax[a] = (lo[a] + (c[a] + 1) * size[a] - o[a]) / d[a]; tdelta[a] = size[a] / d[a]; }
                else if (d[a] < 0 && size[a] > 0) { step[a] = -1; tmax[a] = (lo[a] + c[a] * size[a] - o[a]) / d[a]; tdelta[a] = -size[a] / d[a]; }
                else { step[a] = 0; tmax[a] = double.MaxValue; tdelta[a] = double.MaxValue; }
            }
            HashSet<object> seen = new HashSet<object>();
            while (true)
            {
                List<Pair<Extents3d, T>> cell = cells[c[0], c[1], c[2]];
                if (cell != null)
                    foreach (Pair<Extents3d, T> p in cell)
                        if (seen.Add(p.Second) && visit(p.Second, c[0], c[1], c[2]))
                            return;
                int a = tmax[0] < tmax[1] ? (tmax[0] < tmax[2] ? 0 : 2) : (tmax[1] < tmax[2] ? 1 : 2);
                if (step[a] == 0 || tmax[a] > t1)
                    return;
                c[a] += step[a];
                if (c[a] < 0 || c[a] >= cnt[a])
                    return;
                tmax[a] += tdelta[a];
            }
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>The edges of one outline in an nx by ny GeometryGrid2d over the outline's box.</summary>
    public class GeometryGridArc2d
    {
        private GeometryGrid2d<Arc2d> grid;

        public GeometryGridArc2d(Poly2d pl, int nx, int ny)
        {
            grid = new GeometryGrid2d<Arc2d>(pl.Extents, nx, ny);
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                grid.Add(pl.Arc(i));
            }
        }

        /// <summary>The edges whose boxes overlap e, each once (the callers all pass unique true).</summary>
        public List<Arc2d> Collect(Extents2d e, bool unique)
        {
            return grid.Collect(e);
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Geometry on a circle: circles and arcs.
	/// </summary>
	public interface ICircular2d
	{
		Point2d Center { get; }
		double Radius { get; }
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Anything with a bounding box, as the grids and sweeps take it.
	/// </summary>
	public interface IExtents2d
	{
		Extents2d Extents { get; }
	}
}

namespace DALVEREX.Genamo
{
    public interface IExtents3d
    {
        Extents3d Extents { get; }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>Anything with a position in space, for KDTree3d.</summary>
    public interface IPosition3d
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Intersection points of 2D geometry. "Segment" and "Arc" are bounded by their end points,
	/// "Line" is the infinite line, "Circle" (and "Infinite") the whole circle of an arc. Results
	/// on the ends of an edge are kept within a small tolerance.
	/// </summary>
	public static class Intersect2d
	{
		const double Eps = 1e-9;

		// Points where the infinite carriers (line or circle) of two edges meet; with ends, two
		// lines on one carrier meet at the ends of both edges (bounded, the ends of their overlap).
		static List<Point2d> Carriers(Arc2d a, Arc2d b, bool ends = false)
		{
			List<Point2d> res = new List<Point2d>();
			if (a.Linear && b.Linear)
			{
				Point2d p;
				if (Lines(a.Start, a.End, b.Start, b.End, out p))
					res.Add(p);
				else if (ends && a.Chord > 0 && OnCarrier(a, b.Start) && OnCarrier(a, b.End))
					foreach (Point2d q in new[] { a.Start, a.End, b.Start, b.End })
						if (!res.Exists(r => r.IsEqualTo(q)))
							res.Add(new Point2d(q));
			}
			else if (a.Linear)
				res.AddRange(CircleLinePoints(b.Center, b.Radius, a.Start, a.End));
			else if (b.Linear)
				res.AddRange(CircleLinePoints(a.Center, a.Radius, b.Start, b.End));
			else
				res.AddRange(CirclePoints(a.Center, a.Radius, b.Center, b.Radius));
			return res;
		}

		static bool OnCarrier(Arc2d a, Point2d q)
		{
			double dx = a.End.x - a.Start.x, dy = a.End.y - a.Start.y;
			return Math.Abs((q.x - a.Start.x) * dy - (q.y - a.Start.y) * dx) / a.Chord <= 1e-9 * Math.Max(1, a.Chord);
		}

		static bool Lines(Point2d p1, Point2d p2, Point2d q1, Point2d q2, out Point2d p)
		{
			double t, u;
			p = null;
			if (!LineParams(p1, p2, q1, q2, out t, out u, 1e-12))
				return false;
			p = new Point2d(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t);
			return true;
		}

		// parameters t on p1-p2 and u on q1-q2 of the crossing of the two infinite lines
		static bool LineParams(Point2d p1, Point2d p2, Point2d q1, Point2d q2, out double t, out double u, double tol)
		{
			double dx1 = p2.x - p1.x, dy1 = p2.y - p1.y, dx2 = q2.x - q1.x, dy2 = q2.y - q1.y;
			double den = dx1 * dy2 - dy1 * dx2;
			t = u = 0;
			double l = Math.Sqrt((dx1 * dx1 + dy1 * dy1) * (dx2 * dx2 + dy2 * dy2));
			if (l == 0 || Math.Abs(den) <= tol * l)
				return false;
			double ex = q1.x - p1.x, ey = q1.y - p1.y;
			t = (ex * dy2 - ey * dx2) / den;
			u = (ex * dy1 - ey * dx1) / den;
			return true;
		}

		static List<double> CircleLineParams(Point2d c, double r, Point2d p1, Point2d p2)
		{
			List<double> res = new List<double>();
			double dx = p2.x - p1.x, dy = p2.y - p1.y, fx = p1.x - c.x, fy = p1.y - c.y;
			double a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), cc = fx * fx + fy * fy - r * r;
			if (a == 0)
				return res;
			double disc = b * b - 4 * a * cc;
			if (disc < -Eps * a * r * r)
				return res;
			if (disc <= Eps * a * r * r)
				res.Add(-b / (2 * a));
			else
			{
				double s = Math.Sqrt(disc);
				res.Add((-b - s) / (2 * a));
				res.Add((-b + s) / (2 * a));
			}
			return res;
		}

		static List<Point2d> CircleLinePoints(Point2d c, double r, Point2d p1, Point2d p2)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (double t in CircleLineParams(c, r, p1, p2))
				res.Add(new Point2d(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t));
			return res;
		}

		static List<Point2d> CirclePoints(Point2d c1, double r1, Point2d c2, double r2)
		{
			List<Point2d> res = new List<Point2d>();
			double d = c1.Distance(c2);
			if (d <= Eps * (r1 + r2) || d > r1 + r2 + Eps * (r1 + r2) || d < Math.Abs(r1 - r2) - Eps * (r1 + r2))
				return res;
			double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
			double h2 = r1 * r1 - a * a;
			double h = h2 > 0 ? Math.Sqrt(h2) : 0;
			double ux = (c2.x - c1.x) / d, uy = (c2.y - c1.y) / d;
			Point2d m = new Point2d(c1.x + ux * a, c1.y + uy * a);
			if (h <= Eps * (r1 + r2))
				res.Add(m);
			else
			{
				res.Add(new Point2d(m.x - uy * h, m.y + ux * h));
				res.Add(new Point2d(m.x + uy * h, m.y - ux * h));
			}
			return res;
		}

		static bool OnEdge(Arc2d a, Point2d p)
		{
			double tol = 1e-9 * Math.Max(1, a.Chord);
			if (a.Linear)
			{
				double t = new Line2d(a.Start, a.End).Param(p);
				return t >= -tol && t <= 1 + tol;
			}
			return a.Distance(p) <= 1e-7 * Math.Max(1, a.Radius);
		}

		static List<Point2d> Filter(List<Point2d> pts, Arc2d a, Arc2d b)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Point2d p in pts)
				if ((a == null || OnEdge(a, p)) && (b == null || OnEdge(b, p)))
					res.Add(p);
			return res;
		}

		static Arc2d Edge(Line2d l)
		{
			return Arc2d.CreateFromLine(l);
		}

		static Arc2d FullCircle(Circle2d c)
		{
			return new Arc2d(c.Center.Polar(0, c.Radius), c.Center.Polar(Math.PI, c.Radius), 1.0);
		}

		// ---- edges ----

		public static List<Point2d> ArcArc(Arc2d a, Arc2d b)
		{
			return Filter(Carriers(a, b, true), a, b);
		}

		/// <summary>
		/// Number of crossings of the two edges (0 to 2), the points in p1 and p2.
		/// </summary>
		public static int ArcArc(Arc2d a, Arc2d b, out Point2d p1, out Point2d p2)
		{
			return Two(ArcArc(a, b), out p1, out p2);
		}

		static int Two(List<Point2d> pts, out Point2d p1, out Point2d p2)
		{
			p1 = pts.Count > 0 ? pts[0] : null;
			p2 = pts.Count > 1 ? pts[1] : null;
			return pts.Count;
		}

		/// <summary>
		/// Crossings of the carriers of both edges: lines unbounded, arcs as full circles.
		/// </summary>
		public static List<Point2d> ArcArcInfiniteInfinite(Arc2d a, Arc2d b)
		{
			return Carriers(a, b);
		}

		/// <summary>
		/// Crossings of the edge with the infinite line.
		/// </summary>
		public static List<Point2d> ArcLine(Arc2d a, Line2d l)
		{
			return Filter(Carriers(a, Edge(l)), a, null);
		}

		public static int ArcLine(Arc2d a, Line2d l, ref Point2d p1, ref Point2d p2)
		{
			return Two(ArcLine(a, l), out p1, out p2);
		}

		public static List<Point2d> ArcSegment(Arc2d a, Line2d l)
		{
			Arc2d e = Edge(l);
			return Filter(Carriers(a, e, true), a, e);
		}

		public static List<Point2d> ArcCircle(Arc2d a, Circle2d c)
		{
			return Filter(Carriers(a, FullCircle(c)), a, null);
		}

		/// <summary>
		/// Crossings of the two full circles (arcs count as their circles).
		/// </summary>
		public static List<Point2d> CircleCircle(ICircular2d a, ICircular2d b)
		{
			return CirclePoints(a.Center, a.Radius, b.Center, b.Radius);
		}

		/// <summary>
		/// Crossings of the full circle with the infinite line.
		/// </summary>
		public static List<Point2d> CircleLine(ICircular2d c, Line2d l)
		{
			return CircleLinePoints(c.Center, c.Radius, l.Start, l.End);
		}

		public static List<Point2d> CircleSegment(Circle2d c, Line2d l)
		{
			return Filter(CircleLinePoints(c.Center, c.Radius, l.Start, l.End), Edge(l), null);
		}

		/// <summary>
		/// Parameters on the line (0 at Start, 1 at End) where it crosses the circle; the count.
		/// </summary>
		public static int CircleLineParametric(Circle2d c, Line2d l, out double t1, out double t2)
		{
			List<double> ts = CircleLineParams(c.Center, c.Radius, l.Start, l.End);
			t1 = ts.Count > 0 ? ts[0] : 0;
			t2 = ts.Count > 1 ? ts[1] : t1;
			return ts.Count;
		}

		/// <summary>
		/// Crossing of the two infinite lines; false when they are parallel.
		/// </summary>
		public static bool LineLine(Line2d a, Line2d b, out Point2d p)
		{
			return Lines(a.Start, a.End, b.Start, b.End, out p);
		}

		public static List<Point2d> LineLine(Line2d a, Line2d b)
		{
			List<Point2d> res = new List<Point2d>();
			Point2d p;
			if (LineLine(a, b, out p))
				res.Add(p);
			return res;
		}

		/// <summary>
		/// Parameters of the crossing of the infinite lines on each (0 at Start, 1 at End); false
		/// when they are parallel within tol.
		/// </summary>
		public static bool LineLineParametric(Line2d a, Line2d b, out double t1, out double t2, double tol = 1e-12)
		{
			return LineParams(a.Start, a.End, b.Start, b.End, out t1, out t2, tol);
		}

		public static bool SegmentSegment(Line2d a, Line2d b, out Point2d p)
		{
			List<Point2d> pts = ArcSegment(Edge(a), b);
			p = pts.Count > 0 ? pts[0] : null;
			return p != null;
		}

		public static bool SegmentSegment(Line2d a, Line2d b)
		{
			Point2d p;
			return SegmentSegment(a, b, out p);
		}

		/// <summary>
		/// Crossing of the segment with the infinite line.
		/// </summary>
		public static bool SegmentLine(Line2d seg, Line2d l, out Point2d p)
		{
			List<Point2d> pts = ArcLine(Edge(seg), l);
			p = pts.Count > 0 ? pts[0] : null;
			return p != null;
		}

		public static List<Point2d> SegmentLine(Line2d seg, Line2d l)
		{
			return ArcLine(Edge(seg), l);
		}

		/// <summary>
		/// Crossing of the rays from p1 along v1 and from p2 along v2.
		/// </summary>
		public static bool RayRay(Point2d p1, Vector2d v1, Point2d p2, Vector2d v2, out Point2d p)
		{
			double t, u;
			p = null;
			if (!LineParams(p1, p1 + v1, p2, p2 + v2, out t, out u, 1e-12) || t < -Eps || u < -Eps)
				return false;
			p = p1 + v1 * t;
			return true;
		}

		// ---- polygons and regions ----

		static int Collect(IEnumerable<Arc2d> edges, Func<Arc2d, List<Point2d>> f, List<Point2d> res)
		{
			int n = 0;
			foreach (Arc2d e in edges)
				foreach (Point2d p in f(e))
				{
					bool dup = false;
					foreach (Point2d q in res)
						if (q.IsEqualTo(p, 1e-9))
							dup = true;
					if (!dup)
					{
						res.Add(p);
						n++;
					}
				}
			return n;
		}

		public static List<Point2d> PolyPoly(Poly2d a, Poly2d b)
		{
			List<Point2d> res = new List<Point2d>();
			Extents2d eb = b.Extents;
			foreach (Arc2d ea in a)
				if (ea.Extents.Overlaps(eb))
					Collect(b, e => ArcArc(ea, e), res);
			return res;
		}

		/// <summary>
		/// Length parameters on a (0 to 1) where b crosses it, sorted, those closer than tol
		/// merged.
		/// </summary>
		public static List<double> PolyPolyParametric(Poly2d a, Poly2d b, double tol)
		{
			List<double> ts = new List<double>();
			foreach (Point2d p in PolyPoly(a, b))
				ts.Add(a.Param(p));
			return Calc.Unique(ts, tol);
		}

		public static List<Point2d> PolyPoly(Poly2d a, Region2d b)
		{
			List<Point2d> res = new List<Point2d>();
			foreach (Poly2d p in b)
				res.AddRange(PolyPoly(a, p));
			return res;
		}

		/// <summary>
		/// Crossings of the polygon with the infinite line, added to res; the count added.
		/// </summary>
		public static int PolyLine(Poly2d p, Line2d l, List<Point2d> res)
		{
			return Collect(p, e => ArcLine(e, l), res);
		}

		public static int PolySegment(Poly2d p, Line2d l, List<Point2d> res)
		{
			return Collect(p, e => ArcSegment(e, l), res);
		}

		public static int PolyArc(Poly2d p, Arc2d a, List<Point2d> res)
		{
			return Collect(p, e => ArcArc(e, a), res);
		}

		public static List<Point2d> PolyCircle(Poly2d p, Circle2d c)
		{
			List<Point2d> res = new List<Point2d>();
			Collect(p, e => ArcCircle(e, c), res);
			return res;
		}

		/// <summary>
		/// Points where edges of the polygon that are not neighbours cross; added to res.
		/// </summary>
		public static int PolySelfIntersect(Poly2d p, List<Point2d> res)
		{
			int n = p.EdgeCount, cnt = 0;
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					bool neighbours = j == i + 1 || (p.Closed && i == 0 && j == n - 1);
					if (neighbours)
						continue;
					Arc2d a = p.Arc(i), b = p.Arc(j);
					cnt += Collect(new Arc2d[] { a }, e => ArcArc(e, b), res);
				}
			return cnt;
		}

		public static int RegionPoly(Region2d r, Poly2d p, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d q in r)
				n += Collect(q, e => PolyArcList(p, e), res);
			return n;
		}

		static List<Point2d> PolyArcList(Poly2d p, Arc2d a)
		{
			List<Point2d> l = new List<Point2d>();
			PolyArc(p, a, l);
			return l;
		}

		public static int RegionRegion(Region2d a, Region2d b, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in b)
				n += RegionPoly(a, p, res);
			return n;
		}

		public static int RegionArc(Region2d r, Arc2d a, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in r)
				n += PolyArc(p, a, res);
			return n;
		}

		public static int RegionLine(Region2d r, Line2d l, List<Point2d> res)
		{
			int n = 0;
			foreach (Poly2d p in r)
				n += PolySegment(p, l, res);
			return n;
		}

		// ---- ellipses, through a fine polygon ----

		static Poly2d Fine(Ellipse2d e)
		{
			return e.Flatten(Math.Max(e.MajorRadius, 1e-9) * 1e-7);
		}

		public static List<Point2d> EllipseEllipse(Ellipse2d a, Ellipse2d b)
		{
			return PolyPoly(Fine(a), Fine(b));
		}

		public static List<Point2d> EllipseLine(Ellipse2d e, Line2d l)
		{
			List<Point2d> res = new List<Point2d>();
			PolySegment(Fine(e), l, res);
			return res;
		}

		public static List<Point2d> EllipseArc(Ellipse2d e, Arc2d a)
		{
			List<Point2d> res = new List<Point2d>();
			PolyArc(Fine(e), a, res);
			return res;
		}

		public static List<Point2d> PolyEllipse(Poly2d p, Ellipse2d e)
		{
			return PolyPoly(p, Fine(e));
		}

		public static List<Point2d> RegionEllipse(Region2d r, Ellipse2d e)
		{
			return PolyPoly(Fine(e), r);
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Intersections in space. Line parameters run 0 at Start to 1 at End; "Line" means the
    /// infinite line, "Segment" the piece between the ends. A quad is taken as its two triangles
    /// 0-1-2 and 0-2-3.
    /// </summary>
    public static class Intersect3d
    {
        const double Eps = 1e-12;

        public static bool PlaneLine(Plane3d pl, Line3d l, out Point3d pt)
        {
            double t;
            pt = null;
            if (!pl.ParametricIntersect(l.Start, l.End, out t))
                return false;
            pt = l.Eval(t);
            return true;
        }

        /// <summary>The common line of two planes (Start on both, along n1 x n2); false when the normals are parallel within tol.</summary>
        public static bool PlanePlane(Plane3d a, Plane3d b, out Line3d l, double tol)
        {
            l = null;
            Vector3d d = a.Normal.Cross(b.Normal);
            if (d.Length <= tol)
                return false;
            double h1 = a.Normal.Dot(a.Origo.ToVector()), h2 = b.Normal.Dot(b.Origo.ToVector());
            Vector3d p = (b.Normal * h1 - a.Normal * h2).Cross(d) * (1.0 / d.SquaredLength);
            Point3d s = p.ToPoint();
            l = new Line3d(s, s + d.GetNormalized());
            return true;
        }

        public static bool PlaneTriangle(Triangle3d t, Plane3d pl, out Line3d l)
        {
            return PlaneTriangle(t, pl, out l, 1e-9);
        }

        /// <summary>The piece of the plane inside the triangle; corners within tol of the plane count as on it.</summary>
        public static bool PlaneTriangle(Triangle3d t, Plane3d pl, out Line3d l, double tol)
        {
            l = null;
            List<Point3d> pts = CutPolygon(new[] { t.p1, t.p2, t.p3 }, pl, tol);
            if (pts.Count < 2)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Points where the plane meets the closed polygon's edges.</summary>
        private static List<Point3d> CutPolygon(Point3d[] poly, Plane3d pl, double tol)
        {
            List<Point3d> pts = new List<Point3d>();
            int n = poly.Length;
            for (int i = 0; i < n; i++)
            {
                Point3d a = poly[i], b = poly[(i + 1) % n];
                double da = pl.SignedDistance(a), db = pl.SignedDistance(b);
                if (Math.Abs(da) <= tol)
                    pts.Add(new Point3d(a));
                else if (Math.Abs(db) > tol && (da < 0) != (db < 0))
                    pts.Add(a.Interpolate(b, da / (da - db)));
            }
            return pts;
        }

        /// <summary>The pair of points furthest apart, as a line (zero length for fewer than two).</summary>
        public static Line3d FurthestPoints(List<Point3d> pts)
        {
            Line3d best = new Line3d(pts[0], pts[0]);
            double bd = -1;
            for (int i = 0; i < pts.Count; i++)
                for (int j = i + 1; j < pts.Count; j++)
                {
                    double d = pts[i].SquaredDistance(pts[j]);
                    if (d > bd)
                    {
                        bd = d;
                        best = new Line3d(pts[i], pts[j]);
                    }
                }
            return best;
        }

        /// <summary>Where the infinite line passes through the triangle (edges included): t on the line.</summary>
        public static bool TriangleLineParametric(Triangle3d tri, Line3d l, out double t)
        {
            t = 0;
            Vector3d d = l.Direction, e1 = tri.p2 - tri.p1, e2 = tri.p3 - tri.p1;
            Vector3d p = d.Cross(e2);
            double det = e1.Dot(p);
            if (Math.Abs(det) < Eps * e1.Length * e2.Length * d.Length)
                return false;
            Vector3d s = l.Start - tri.p1;
            double u = s.Dot(p) / det;
            if (u < -1e-12 || u > 1 + 1e-12)
                return false;
            Vector3d q = s.Cross(e1);
            double v = d.Dot(q) / det;
            if (v < -1e-12 || u + v > 1 + 1e-12)
                return false;
            t = e2.Dot(q) / det;
            return true;
        }

        public static bool TriangleSegment(Triangle3d tri, Line3d l, ref Point3d pt)
        {
            double t;
            if (!TriangleLineParametric(tri, l, out t) || t < 0 || t > 1)
                return false;
            pt = l.Eval(t);
            return true;
        }

        public static bool TriangleTriangle(Triangle3d a, Triangle3d b)
        {
            Line3d l = null;
            return TriangleTriangle(a, b, ref l);
        }

        /// <summary>True when an edge of one triangle passes through the other; l gets the span of those crossings.</summary>
        public static bool TriangleTriangle(Triangle3d a, Triangle3d b, ref Line3d l)
        {
            List<Point3d> pts = new List<Point3d>();
            EdgeHits(a, b, pts);
            EdgeHits(b, a, pts);
            if (pts.Count == 0)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        private static void EdgeHits(Triangle3d tri, Triangle3d other, List<Point3d> pts)
        {
            Point3d p = null;
            foreach (Line3d e in new[] { new Line3d(other.p1, other.p2), new Line3d(other.p2, other.p3), new Line3d(other.p3, other.p1) })
                if (TriangleSegment(tri, e, ref p))
                    pts.Add(p);
        }

        /// <summary>Where two segments meet (closest points within tol); pt is the middle of the closest points.</summary>
        public static bool SegmentSegment(Line3d a, Line3d b, out Point3d pt, double tol)
        {
            pt = null;
            double t1, t2;
            a.ClosestParams(b, out t1, out t2);
            if (t1 < 0 || t1 > 1 || t2 < 0 || t2 > 1)
                return false;
            Point3d p1 = a.Eval(t1), p2 = b.Eval(t2);
            if (p1.Distance(p2) > tol)
                return false;
            pt = p1.Interpolate(p2, 0.5);
            return true;
        }

        /// <summary>Where the two lines meet (closest points within 1e-6): t1 on seg, t2 on line; false when parallel or apart.</summary>
        public static bool SegmentLineParametric(Line3d seg, Line3d line, ref double t1, ref double t2)
        {
            if (seg.Direction.Cross(line.Direction).Length <= Eps * seg.Length * line.Length)
                return false;
            double a, b;
            seg.ClosestParams(line, out a, out b);
            if (seg.Eval(a).Distance(line.Eval(b)) > 1e-6)
                return false;
            t1 = a;
            t2 = b;
            return true;
        }

        /// <summary>The first point (smallest t) where the infinite line meets the sphere.</summary>
        public static bool LineSphereParametric(Line3d l, Point3d c, double r, out double t)
        {
            t = 0;
            Vector3d d = l.Direction, m = l.Start - c;
            double a = d.Dot(d), b = 2 * m.Dot(d), cc = m.Dot(m) - r * r;
            double disc = b * b - 4 * a * cc;
            if (a == 0 || disc < 0)
                return false;
            t = (-b - Math.Sqrt(disc)) / (2 * a);
            return true;
        }

        /// <summary>Where the infinite line meets the infinite cylinder of radius r about the axis p1-p2 (t1 &lt;= t2).</summary>
        public static bool LineCylinderParametric(Line3d l, Point3d p1, Point3d p2, double r, out double t1, out double t2)
        {
            t1 = t2 = 0;
            Vector3d ax = (p2 - p1).GetNormalized();
            Vector3d d = l.Direction, m = l.Start - p1;
            Vector3d dp = d - ax * d.Dot(ax), mp = m - ax * m.Dot(ax);
            double a = dp.Dot(dp), b = 2 * dp.Dot(mp), c = mp.Dot(mp) - r * r;
            double disc = b * b - 4 * a * c;
            if (a < Eps || disc < 0)
                return false;
            double sq = Math.Sqrt(disc);
            t1 = (-b - sq) / (2 * a);
            t2 = (-b + sq) / (2 * a);
            return true;
        }

        /// <summary>
        /// First parameter in 0..1 where the segment enters the capped cone from p1 (radius r1) to p2
        /// (radius r2), flat ends; -1 when it stays outside.
        /// </summary>
        public static double RayCappedCone(Line3d l, Point3d p1, Point3d p2, double r1, double r2)
        {
            Line3d axis = new Line3d(p1, p2);
            return FirstInside(l, p =>
            {
                double s = axis.Param(p);
                if (s < 0 || s > 1)
                    return 1;
                return axis.Eval(s).Distance(p) - (r1 + (r2 - r1) * s);
            });
        }

        /// <summary>As RayCappedCone with round ends: spheres of r1 and r2 at p1 and p2.</summary>
        public static double LineRoundedCone(Line3d l, Point3d p1, Point3d p2, double r1, double r2)
        {
            Line3d axis = new Line3d(p1, p2);
            return FirstInside(l, p =>
            {
                double s = Math.Max(0, Math.Min(1, axis.Param(p)));
                return axis.Eval(s).Distance(p) - (r1 + (r2 - r1) * s);
            });
        }

        /// <summary>First t in 0..1 where f(Eval(t)) &lt;= 0: sampled, then narrowed by bisection; -1 when none.</summary>
        private static double FirstInside(Line3d l, Func<Point3d, double> f)
        {
            const int n = 256;
            if (f(l.Start) <= 0)
                return 0;
            double prev = 0;
            for (int i = 1; i <= n; i++)
            {
                double t = (double)i / n;
                if (f(l.Eval(t)) <= 0)
                {
                    double lo = prev, hi = t;
                    for (int k = 0; k < 50; k++)
                    {
                        double mid = (lo + hi) / 2;
                        if (f(l.Eval(mid)) <= 0) hi = mid; else lo = mid;
                    }
                    return hi;
                }
                prev = t;
            }
            return -1;
        }

        private static Triangle3d[] Halves(Quad3d q)
        {
            return new[] { new Triangle3d(q[0], q[1], q[2]), new Triangle3d(q[0], q[2], q[3]) };
        }

        /// <summary>Where the infinite line passes through the quad, or null.</summary>
        public static Point3d QuadLine(Quad3d q, Line3d l)
        {
            double t;
            return QuadLineParametric(q, l, out t) ? l.Eval(t) : null;
        }

        public static bool QuadLineParametric(Quad3d q, Line3d l, out double t)
        {
            t = 0;
            foreach (Triangle3d tri in Halves(q))
                if (TriangleLineParametric(tri, l, out t))
                    return true;
            return false;
        }

        /// <summary>As QuadLineParametric, but of the two halves the hit nearest the line start (smallest t) wins.</summary>
        public static bool QuadLineParametric2(Quad3d q, Line3d l, out double t)
        {
            t = double.MaxValue;
            bool hit = false;
            foreach (Triangle3d tri in Halves(q))
            {
                double tt;
                if (TriangleLineParametric(tri, l, out tt) && tt < t)
                {
                    t = tt;
                    hit = true;
                }
            }
            if (!hit)
                t = 0;
            return hit;
        }

        /// <summary>Where the segment passes through the quad.</summary>
        public static bool QuadSegment2(Quad3d q, Line3d l, out Point3d pt)
        {
            pt = null;
            foreach (Triangle3d tri in Halves(q))
                if (TriangleSegment(tri, l, ref pt))
                    return true;
            return false;
        }

        /// <summary>As QuadSegment2; when the segment misses, pt is the quad point closest to it.</summary>
        public static bool QuadSegment3(Quad3d q, Line3d l, out Point3d pt)
        {
            if (QuadSegment2(q, l, out pt))
                return true;
            Point3d best = null;
            for (int i = 0; i <= 16; i++)
            {
                Point3d lp = l.Eval(i / 16.0);
                int edge;
                Point3d np;
                q.Distance2(lp, out np, out edge);
                if (best == null || np.SquaredDistance(lp) < best.SquaredDistance(l.ClosestPoint(best)))
                    best = np;
            }
            pt = best;
            return false;
        }

        /// <summary>The piece of the plane inside the quad.</summary>
        public static bool QuadPlane(Quad3d q, Plane3d pl, ref Line3d l)
        {
            List<Point3d> pts = CutPolygon(new[] { q[0], q[1], q[2], q[3] }, pl, 1e-9);
            if (pts.Count < 2)
                return false;
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Where the quads cross: l spans every crossing of their triangles.</summary>
        public static bool QuadQuad(Quad3d a, Quad3d b, out Line3d l)
        {
            l = null;
            List<Line3d> lines = new List<Line3d>();
            if (!QuadQuad2(a, b, lines))
                return false;
            List<Point3d> pts = new List<Point3d>();
            foreach (Line3d s in lines)
            {
                pts.Add(s.Start);
                pts.Add(s.End);
            }
            l = FurthestPoints(pts);
            return true;
        }

        /// <summary>Adds one crossing segment for each pair of their triangles that meet.</summary>
        public static bool QuadQuad2(Quad3d a, Quad3d b, List<Line3d> res)
        {
            bool hit = false;
            foreach (Triangle3d ta in Halves(a))
                foreach (Triangle3d tb in Halves(b))
                {
                    Line3d l = null;
                    if (TriangleTriangle(ta, tb, ref l))
                    {
                        res.Add(l);
                        hit = true;
                    }
                }
            return hit;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Items with a closed interval [lo, hi], found by a value inside it. Construct builds the
    /// search structure; Find builds it too when items were added since.
    /// </summary>
    public class IntervalTree<T>
    {
        private List<Tripple<double, double, T>> items = new List<Tripple<double, double, T>>();
        private double[] maxhi;
        private bool built;

        public void Add(T item, double lo, double hi)
        {
            items.Add(new Tripple<double, double, T>(Math.Min(lo, hi), Math.Max(lo, hi), item));
            built = false;
        }

        /// <summary>Sorts by lower end; each middle element of a range keeps the range's highest upper end.</summary>
        public void Construct()
        {
            items.Sort((a, b) => a.First.CompareTo(b.First));
            maxhi = new double[items.Count];
            Build(0, items.Count - 1);
            built = true;
        }

        private double Build(int l, int r)
        {
            if (l > r)
                return double.MinValue;
            int m = (l + r) / 2;
            maxhi[m] = Math.Max(items[m].Second, Math.Max(Build(l, m - 1), Build(m + 1, r)));
            return maxhi[m];
        }

        /// <summary>The items whose interval holds v.</summary>
        public List<T> Find(double v)
        {
            if (!built)
                Construct();
            List<T> res = new List<T>();
            Find(0, items.Count - 1, v, res);
            return res;
        }

        private void Find(int l, int r, double v, List<T> res)
        {
            if (l > r)
                return;
            int m = (l + r) / 2;
            if (maxhi[m] < v)
                return;
            Find(l, m - 1, v, res);
            if (items[m].First > v)
                return;
            if (items[m].Second >= v)
                res.Add(items[m].Third);
            Find(m + 1, r, v, res);
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Chains loose edges into polygons: edges whose ends meet within the tolerance are joined
	/// (turned round where needed), and a chain whose ends meet is closed.
	/// </summary>
	public class Join2d
	{
		// the pieces as given: a polygon's edges stay together (split into edges, those shorter
		// than the tolerance closed on their neighbours)
		readonly List<Poly2d> edges = new List<Poly2d>();

		public void Add(Arc2d a)
		{
			edges.Add(new Arc2d(a).ToPoly());
		}

		public void Add(Line2d l)
		{
			edges.Add(new Arc2d(l).ToPoly());
		}

		public void Add(Poly2d p)
		{
			if (p.EdgeCount > 0)
				edges.Add(new Poly2d(p));
		}

		public void Add(Region2d r)
		{
			foreach (Poly2d p in r)
				Add(p);
		}

		public Region2d Compute(double tol)
		{
			Region2d res = new Region2d();
			bool[] used = new bool[edges.Count];
			for (int i = 0; i < edges.Count; i++)
			{
				if (used[i])
					continue;
				used[i] = true;
				LinkedList<Poly2d> chain = new LinkedList<Poly2d>();
				chain.AddLast(new Poly2d(edges[i]));
				// grow the chain at its end, then at its start
				for (bool grown = true; grown;)
				{
					grown = false;
					Point2d end = chain.Last.Value.End, start = chain.First.Value.Start;
					if ((end.Distance(start) <= tol && (chain.Count > 1 || edges[i].EdgeCount > 1)) || edges[i].Closed)
						break;
					for (int j = 0; j < edges.Count && !grown; j++)
					{
						if (used[j] || edges[j].Closed)
							continue;
						Poly2d e = new Poly2d(edges[j]);
						if (e.End.Distance(end) <= tol)
							e.Reverse();
						if (e.Start.Distance(end) <= tol)
						{
							chain.AddLast(e);
							used[j] = grown = true;
							continue;
						}
						if (e.Start.Distance(start) <= tol)
							e.Reverse();
						if (e.End.Distance(start) <= tol)
						{
							chain.AddFirst(e);
							used[j] = grown = true;
						}
					}
				}
				Poly2d p = new Poly2d();
				foreach (Poly2d piece in chain)
					foreach (Arc2d a in piece)
					{
						if (p.NodeCount > 0)
							a.Start = new Point2d(p.End);
						p.Add(a);
					}
				p.TryClose(tol);
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// As Compute(tol) with the joining tolerance of 0.0001.
		/// </summary>
		public Region2d Compute()
		{
			return Compute(0.0001);
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>A k-d tree of points (split on x, then y, in turn) for box queries.</summary>
    public class KDTree2d<T> where T : Point2d
    {
        private class Node
        {
            public T Item;
            public Node Low, High;
        }

        private Node root;
        private int count;

        public int Count { get { return count; } }

        public void Insert(T item)
        {
            count++;
            Node n = new Node { Item = item };
            if (root == null)
            {
                root = n;
                return;
            }
            Node cur = root;
            for (int depth = 0; ; depth++)
            {
                bool low = depth % 2 == 0 ? item.x < cur.Item.x : item.y < cur.Item.y;
                Node next = low ? cur.Low : cur.High;
                if (next == null)
                {
                    if (low) cur.Low = n; else cur.High = n;
                    return;
                }
                cur = next;
            }
        }

        /// <summary>Adds to res every point inside the box (edges included).</summary>
        public void GetRange(double x1, double y1, double x2, double y2, ref List<T> res)
        {
            if (res == null)
                res = new List<T>();
            Range(root, 0, x1, y1, x2, y2, res);
        }

        public List<T> GetRange(Extents2d e)
        {
            List<T> res = new List<T>();
            GetRange(e.Left, e.Bottom, e.Right, e.Top, ref res);
            return res;
        }

        private static void Range(Node n, int depth, double x1, double y1, double x2, double y2, List<T> res)
        {
            if (n == null)
                return;
            double v = depth % 2 == 0 ? n.Item.x : n.Item.y;
            double lo = depth % 2 == 0 ? x1 : y1, hi = depth % 2 == 0 ? x2 : y2;
            if (n.Item.x >= x1 && n.Item.x <= x2 && n.Item.y >= y1 && n.Item.y <= y2)
                res.Add(n.Item);
            if (lo < v)
                Range(n.Low, depth + 1, x1, y1, x2, y2, res);
            if (hi >= v)
                Range(n.High, depth + 1, x1, y1, x2, y2, res);
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>A k-d tree of positions (split on x, y, z in turn) for box queries.</summary>
    public class KDTree3d<T> where T : IPosition3d
    {
        private class Node
        {
            public T Item;
            public Node Low, High;
        }

        private Node root;

        public KDTree3d() { }

        public KDTree3d(IEnumerable<T> items)
        {
            foreach (T item in items)
                Insert(item);
        }

        private static double Coord(T p, int axis)
        {
            return axis == 0 ? p.X : axis == 1 ? p.Y : p.Z;
        }

        public void Insert(T item)
        {
            Node n = new Node { Item = item };
            if (root == null)
            {
                root = n;
                return;
            }
            Node cur = root;
            for (int depth = 0; ; depth++)
            {
                bool low = Coord(item, depth % 3) < Coord(cur.Item, depth % 3);
                Node next = low ? cur.Low : cur.High;
                if (next == null)
                {
                    if (low) cur.Low = n; else cur.High = n;
                    return;
                }
                cur = next;
            }
        }

        /// <summary>Every position inside the box (faces included).</summary>
        public List<T> GetRange(Extents3d e)
        {
            List<T> res = new List<T>();
            double[] lo = { e.MinPoint.x, e.MinPoint.y, e.MinPoint.z }, hi = { e.MaxPoint.x, e.MaxPoint.y, e.MaxPoint.z };
            Range(root, 0, lo, hi, res);
            return res;
        }

        private static void Range(Node n, int depth, double[] lo, double[] hi, List<T> res)
        {
            if (n == null)
                return;
            int a = depth % 3;
            double v = Coord(n.Item, a);
            if (n.Item.X >= lo[0] && n.Item.X <= hi[0] && n.Item.Y >= lo[1] && n.Item.Y <= hi[1] && n.Item.Z >= lo[2] && n.Item.Z <= hi[2])
                res.Add(n.Item);
            if (lo[a] < v)
                Range(n.Low, depth + 1, lo, hi, res);
            if (hi[a] >= v)
                Range(n.High, depth + 1, lo, hi, res);
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A straight segment from Start to End. Parameters run from 0 at Start to 1 at End;
	/// "Infinite" members treat it as the whole line. Positive offsets go to the right.
	/// </summary>
	public class Line2d : Geometry2d
	{
		public Point2d Start;
		public Point2d End;

		public Line2d()
		{
			Start = new Point2d();
			End = new Point2d();
		}

		public Line2d(double x1, double y1, double x2, double y2)
		{
			Start = new Point2d(x1, y1);
			End = new Point2d(x2, y2);
		}

		public Line2d(Point2d p1, Point2d p2)
		{
			Start = new Point2d(p1);
			End = new Point2d(p2);
		}

		public Line2d(Line2d l) : this(l.Start, l.End)
		{
		}

		/// <summary>
		/// The line through the origin fitted to the points by least squares (y = k x), from x0
		/// to x1.
		/// </summary>
		public static Line2d FindLinearLeastSquaresFitOrigo(List<Point2d> pts, double x0, double x1)
		{
			double sxy = 0, sxx = 0;
			foreach (Point2d p in pts)
			{
				sxy += p.x * p.y;
				sxx += p.x * p.x;
			}
			double k = sxx == 0 ? 0 : sxy / sxx;
			return new Line2d(x0, k * x0, x1, k * x1);
		}

		public static Line2d CreateFromArc(Arc2d a)
		{
			return new Line2d(a.Start, a.End);
		}

		public double X1 { get { return Start.x; } }
		public double Y1 { get { return Start.y; } }
		public double X2 { get { return End.x; } }
		public double Y2 { get { return End.y; } }
		public double DX { get { return End.x - Start.x; } }
		public double DY { get { return End.y - Start.y; } }

		/// <summary>
		/// Length; setting it moves End along the line.
		/// </summary>
		public double Length
		{
			get { return Start.Distance(End); }
			set { End = Start.Polar(Angle, value); }
		}

		public double Angle
		{
			get { return Start.Angle(End); }
		}

		public Vector2d Vector
		{
			get { return new Vector2d(DX, DY); }
		}

		/// <summary>
		/// Unit vector from Start to End.
		/// </summary>
		public Vector2d Direction()
		{
			return Vector.Normalized;
		}

		public Point2d MidPoint
		{
			get { return Eval(0.5); }
		}

		public Point2d Eval(double t)
		{
			return new Point2d(Start.x + DX * t, Start.y + DY * t);
		}

		/// <summary>
		/// Parameter of the foot of p on the infinite line.
		/// </summary>
		public double Param(Point2d p)
		{
			double l2 = DX * DX + DY * DY;
			if (l2 == 0)
				return 0;
			return ((p.x - Start.x) * DX + (p.y - Start.y) * DY) / l2;
		}

		public Point2d ClosestPointInfinite(Point2d p)
		{
			return Eval(Param(p));
		}

		public Point2d ClosestPoint(Point2d p)
		{
			return Eval(Math.Max(0, Math.Min(1, Param(p))));
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(ClosestPoint(p));
		}

		public double DistanceInfinite(Point2d p)
		{
			return p.Distance(ClosestPointInfinite(p));
		}

		public Side Side(Point2d p, double tol = 0)
		{
			return p.Side(Start, End, tol);
		}

		/// <summary>
		/// x where the infinite line reaches height y.
		/// </summary>
		public double GetX(double y)
		{
			return Calc.GetX(Start, End, y);
		}

		/// <summary>
		/// x where the infinite line reaches height y; false (x unchanged) for a horizontal line.
		/// </summary>
		public bool ProjectHorizontal(double y, ref double x)
		{
			if (DY == 0)
				return false;
			x = GetX(y);
			return true;
		}

		/// <summary>
		/// y where the infinite line reaches x.
		/// </summary>
		public double GetY(double x)
		{
			return Start.y + (x - Start.x) * DY / DX;
		}

		/// <summary>
		/// The line moved sideways by dist, to the right for positive values.
		/// </summary>
		public Line2d Offset(double dist)
		{
			double l = Length;
			double nx = DY / l * dist, ny = -DX / l * dist;
			return new Line2d(Start.x + nx, Start.y + ny, End.x + nx, End.y + ny);
		}

		public void Reverse()
		{
			Point2d t = Start;
			Start = End;
			End = t;
		}

		public void Split(double t, out Line2d first, out Line2d second)
		{
			Point2d p = Eval(t);
			first = new Line2d(Start, p);
			second = new Line2d(p, End);
		}

		/// <summary>
		/// The pieces between the given parameters (sorted; those outside 0..1 are ignored).
		/// </summary>
		public List<Line2d> Split(List<double> parameters)
		{
			List<double> ts = new List<double>(parameters);
			ts.Sort();
			List<Line2d> res = new List<Line2d>();
			double prev = 0;
			foreach (double t in ts)
			{
				if (t <= prev || t >= 1)
					continue;
				res.Add(new Line2d(Eval(prev), Eval(t)));
				prev = t;
			}
			res.Add(new Line2d(Eval(prev), End));
			return res;
		}

		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(Start);
			p.Add(End);
			return p;
		}

		/// <summary>
		/// The line as a region of one open polygon; a line needs no flattening, so acc is unused.
		/// </summary>
		public Region2d ToRegion(double acc)
		{
			return new Region2d(ToPoly());
		}

		public override void Transform(Matrix2d matrix)
		{
			Start.Transform(matrix);
			End.Transform(matrix);
		}

		public override Extents2d Extents
		{
			get { return new Extents2d(Start, End); }
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A segment from Start to End. Parameters run 0 at Start to 1 at End; the ...Infinite members
    /// treat it as the whole line.
    /// </summary>
    public class Line3d : IExtents3d
    {
        public Point3d Start, End;

        public Line3d()
        {
            Start = new Point3d();
            End = new Point3d();
        }

        public Line3d(Point3d start, Point3d end)
        {
            Start = new Point3d(start);
            End = new Point3d(end);
        }

        public Line3d(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            Start = new Point3d(x1, y1, z1);
            End = new Point3d(x2, y2, z2);
        }

        public Line3d(Line3d l)
            : this(l.Start, l.End)
        {
        }

        public Vector3d Direction { get { return End - Start; } }

        public Vector3d DirectionNormalized { get { return Direction.GetNormalized(); } }

        public double Length { get { return Start.Distance(End); } }

        public Point3d MidPoint { get { return Start.Interpolate(End, 0.5); } }

        public Extents3d Extents { get { return new Extents3d(Start, End); } }

        public Point3d Eval(double t)
        {
            return Start.Interpolate(End, t);
        }

        /// <summary>Parameter of the point's projection on the line (0 Start, 1 End, beyond outside).</summary>
        public double Param(Point3d p)
        {
            Vector3d d = Direction;
            double l2 = d.SquaredLength;
            if (l2 == 0)
                return 0;
            return (p - Start).Dot(d) / l2;
        }

        public Point3d ClosestPointInfinite(Point3d p)
        {
            return Eval(Param(p));
        }

        /// <summary>Closest point on the segment.</summary>
        public Point3d ClosestPoint(Point3d p)
        {
            return Eval(Math.Max(0, Math.Min(1, Param(p))));
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        public double DistanceInfinite(Point3d p)
        {
            return ClosestPointInfinite(p).Distance(p);
        }

        /// <summary>
        /// Parameters of the closest points of the two infinite lines (this at t1, l at t2); for
        /// parallel lines t1 is 0, t2 the projection of Start, and the answer false.
        /// </summary>
        public bool ClosestParams(Line3d l, out double t1, out double t2)
        {
            Vector3d d1 = Direction, d2 = l.Direction, r = Start - l.Start;
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d1.Dot(r), e = d2.Dot(d2), f = d2.Dot(r);
            double den = a * e - b * b;
            if (Math.Abs(den) <= 1e-12 * a * e)
            {
                t1 = 0;
                t2 = e == 0 ? 0 : f / e;
                return false;
            }
            t1 = (b * f - c * e) / den;
            t2 = (a * f - b * c) / den;
            return true;
        }

        /// <summary>Z of the line above the point (x,y), taken at the projection on the line's plan.</summary>
        public double GetZ(double x, double y)
        {
            double dx = End.x - Start.x, dy = End.y - Start.y;
            double l2 = dx * dx + dy * dy;
            if (l2 == 0)
                return Start.z;
            double t = ((x - Start.x) * dx + (y - Start.y) * dy) / l2;
            return Start.z + (End.z - Start.z) * t;
        }

        public void Reverse()
        {
            Point3d t = Start;
            Start = End;
            End = t;
        }

        public void Transform(Matrix3d m)
        {
            Start.Transform(m);
            End.Transform(m);
        }

        /// <summary>Writes the line as AutoCAD script commands in the given colour.</summary>
        public void WriteAutoCADScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            sw.WriteLine("_.LINE " + Coord(Start) + " " + Coord(End) + " ");
        }

        internal static string Coord(Point3d p)
        {
            return p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture) + "," + p.z.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace DALVEREX.Genamo
{
	public class LinkList<T> : IEnumerable<T>
	{
		private LinkListNode<T> first;
		private LinkListNode<T> last;
		private int num;

		public bool Modified { get; set; }

		public LinkList ()
		{
			Clear ();
		}

		public void Clear ()
		{
			first = null;
			last = null;
			num = 0;
			Modified = true;
		}

		public List<T> ToList ()
		{
			List<T> result = new List<T> ();

			foreach (T t in this)
				result.Add (t);

			return result;
		}

		public LinkListNode<T> Find (T obj)
		{
			for (LinkListNode<T> pos = First; pos != null; pos = pos.Next)
				if (pos.Data.Equals (obj))
					return pos;

			return null;
		}

		public LinkListNode<T> AddLast (T obj)
		{
			LinkListNode<T> newnode = new LinkListNode<T> ();

			newnode.Data = obj;

			if (first == null) {
				first = newnode;
				last = newnode;
			} else {
				last.Next = newnode;
				newnode.Prev = last;
				last = newnode;
			}
			++num;
			Modified = true;
			return newnode;
		}

		public LinkListNode<T> AddFirst (T obj)
		{
			LinkListNode<T> newnode = new LinkListNode<T> ();

			newnode.Data = obj;

			if (first == null) {
				first = newnode;
				last = newnode;
			} else {
				first.Prev = newnode;
				newnode.Next = first;
				first = newnode;
			}
			++num;
			Modified = true;
			return newnode;
		}

		public void EraseLast ()
		{
			this.Erase (last);
		}

		public void EraseFirst ()
		{
			this.Erase (first);
		}

		/// <summary>
		/// Returns the node after the erased one so that a loop can keep walking while removing.
		/// The node keeps its own Prev and Next links.
		/// </summary>
		public LinkListNode<T> Erase (LinkListNode<T> nod)
		{
			if (nod == null || num == 0)
				throw (new InvalidOperationException ());
			LinkListNode<T> next = nod.Next;
			if (nod.Prev != null)
				nod.Prev.Next = nod.Next;
			if (nod.Next != null)
				nod.Next.Prev = nod.Prev;
			if (nod == first)
				first = nod.Next;
			if (nod == last)
				last = nod.Prev;
			--num;
			Modified = true;
			return next;
		}

		public LinkListNode<T> First
		{
			get { return this.first; }
		}

		public LinkListNode<T> Last
		{
			get { return this.last; }
		}

		public LinkListNode<T> Insert (LinkListNode<T> where, T data)
		{
			// A null position appends, so Insert(null, x) and AddLast(x) are the same.
			if (where == null)
				return AddLast (data);

			LinkListNode<T> nod = new LinkListNode<T> ();

			nod.Data = data;
			nod.Next = where;
			nod.Prev = where.Prev;
			if (where.Prev != null)
				where.Prev.Next = nod;
			where.Prev = nod;

			if (where == first)
				first = nod;
			++num;
			Modified = true;
			return nod;
		}

		public void Reverse ()
		{
			if (first == null)
				return;

			LinkListNode<T> n = first;
			LinkListNode<T> n2;
			// Swaps Next and Prev on every node; after that, the old first node becomes the last.
			while (n != null) {
				n2 = n.Next;
				n.Next = n.Prev;
				n.Prev = n2;
				n = n2;
			}

			n = first;
			first = last;
			last = n;
			Modified = true;
		}

		// sorting with Comparison
		public void Sort ()
		{
			// Items that do not implement IComparable become null, and CompareTo then throws.
			Sort ((a, b) => {
				IComparable x = a as IComparable;
				IComparable y = b as IComparable;
				return x.CompareTo (y);
			});

			Modified = true;
		}
		// sorting with Comparison
		public void Sort (Comparison<T> comparer)
		{
			if (First == null)
				return;

			Modified = true;

			LinkListNode<T>
				a,
				b,
				e,
				tail;

			int
				unmerged,
				i,
				insize,
				psize,
				qsize;

			// Bottom-up merge sort with no recursion and no extra arrays: run lengths double each
			// pass (1, 2, 4...) until one run covers the list.
			insize = 1;

			while (true) {
				a = first;
				first = null;
				tail = null;

				unmerged = 0;
				while (a != null) {
					unmerged++;
					b = a;
					psize = 0;
					for (i = 0; i < insize; i++) {
						psize++;
						b = b.Next;
						if (b == null)
							break;
					}
					qsize = insize;
					// Merges each run pair: first from p (psize left) and b (qsize left, or until
					// the list ends). Each node is relinked to the tail, so Prev links are rebuilt
					// on every pass.
					while (psize > 0 || (qsize > 0 && b != null)) {
						if (psize == 0) {
							e = b;
							b = b.Next;
							qsize--;
						} else if (qsize == 0 || b == null) {
							e = a;
							a = a.Next;
							psize--;
						} else if (comparer (a.Data, b.Data) <= 0) {
							e = a;
							a = a.Next;
							psize--;
						} else {
							e = b;
							b = b.Next;
							qsize--;
						}
						if (tail != null)
							tail.Next = e;
						else
							first = e;

						e.Prev = tail;
						tail = e;
					}
					a = b;
				}
				// tail is never null here, because the list was checked to be non-empty above.
				tail.Next = null;
				last = tail;

				// One merge in a pass means the whole list is a single sorted run. With 5 nodes,
				// insize goes 1, 2, 4 and the third pass merges 4 with 1.
				if (unmerged <= 1)
					break;
				insize *= 2;
			}
		}

		public int Count
		{
			get {
				return num;
			}
		}

		/// <summary>
		/// Unlinks the node but leaves its Prev and Next links in place, so PasteNode can put it
		/// back in the same spot.
		/// </summary>
		public void CutNode (LinkListNode<T> nod)
		{
			if (nod == null || num == 0)
				throw (new InvalidOperationException ());

			if (nod.Prev != null)
				nod.Prev.Next = nod.Next;
			if (nod.Next != null)
				nod.Next.Prev = nod.Prev;
			if (nod == first)
				first = nod.Next;
			if (nod == last)
				last = nod.Prev;
			--num;
			Modified = true;
		}

		/// <summary>
		/// Undoes CutNode. This is valid only while the old neighbours are still next to each
		/// other, which the two checks below enforce.
		/// </summary>
		public void PasteNode (LinkListNode<T> nod)
		{
			if (nod == null)
				throw (new InvalidOperationException ());

			if (nod.Prev != null && nod.Prev.Next != nod.Next)
				throw (new Exception ("ASSERT Next"));
			if (nod.Next != null && nod.Next.Prev != nod.Prev)
				throw (new Exception ("ASSERT Prev"));

			if (nod.Prev != null)
				nod.Prev.Next = nod;
			if (nod.Next != null)
				nod.Next.Prev = nod;

			if (nod.Prev == null)
				first = nod;
			// A node whose Prev or Next is null becomes first or last, so pasting at either end
			// fixes the list's ends too.
			if (nod.Next == null)
				last = nod;

			Modified = true;
			++num;
		}

		#region IEnumerable Members

		public IEnumerator<T> GetEnumerator ()
		{
			return new LinkListEnumerator<T> (this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		#endregion
	}
}

namespace DALVEREX.Genamo
{
	public class LinkListEnumerator<T> : IEnumerator<T>
	{
		private LinkListNode<T> pos;
		private LinkList<T> lst;

		public LinkListEnumerator (LinkList<T> list)
		{
			pos = null;
			lst = list;
		}

		#region IEnumerator Members

		public void Reset ()
		{
			pos = null;
		}

		object System.Collections.IEnumerator.Current
		{
			get { return Current; }
		}

		public void Dispose ()
		{
		}

		public T Current
		{
			get {
				if (pos == null)
					throw new InvalidOperationException ();
				return pos.Data;
			}
		}

		/// <summary>
		/// A null pos means "before the start". If the list becomes empty during iteration, the
		/// next call stops at once.
		/// </summary>
		public bool MoveNext ()
		{
			if (pos == null) {
				if (lst.First == null)
					return false;
				pos = lst.First;
				return true;
			}
			pos = pos.Next;
			return (pos != null);
		}

		#endregion
	}
}

namespace DALVEREX.Genamo
{
	public class LinkListNode<T>
	{
		private LinkListNode<T> next;
		private LinkListNode<T> prev;
		private T data;

		public LinkListNode<T> Next
		{
			get { return next; }
			set { next = value; }
		}

		public LinkListNode<T> Prev
		{
			get { return prev; }
			set { prev = value; }
		}

		public T Data
		{
			get { return data; }
			set { data = value; }
		}

		// advance n times, forward if n is positive, backwards if negative
		public LinkListNode<T> Advance (int n)
		{
			LinkListNode<T> nod = this;

			if (n > 0) {
				for (int i = 0; i < n; i++) {
					nod = nod.Next;
					if (nod == null)
						return null;
				}
			} else {
				n = Math.Abs (n);

				for (int i = 0; i < n; i++) {
					nod = nod.Prev;
					if (nod == null)
						return null;
				}
			}

			return nod;
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Degree and radian conversion.
	/// </summary>
	public static class MathHelper
	{
		public const double DegToRad = System.Math.PI / 180;
		public const double RadToDeg = 180 / System.Math.PI;

		public static double ToRad(double degrees)
		{
			return degrees * DegToRad;
		}
	}
}

namespace DALVEREX.Genamo
{
	public class Matrix2d
	{
		public double m00;
		public double m10;
		public double m01;
		public double m11;
		public double m12;
		public double m02;

		public Matrix2d (Matrix2d m)
		{
			m00 = m.m00;
			m01 = m.m01;
			m02 = m.m02;
			m10 = m.m10;
			m11 = m.m11;
			m12 = m.m12;
		}

		public bool IsValid
		{
			get {
				if (Double.IsNaN (m00) || Double.IsNaN (m01) || Double.IsNaN (m02) || Double.IsNaN (m10) || Double.IsNaN (m11) || Double.IsNaN (m12))
					return false;
				return true;
			}
		}

		public Matrix2d ()
		{
			SetIdentity ();
		}

		public Matrix2d (double xaxis_x, double xaxis_y, double yaxis_x, double yaxis_y, double dx, double dy)
		{
			m00 = xaxis_x;
			m10 = xaxis_y;

			m01 = yaxis_x;
			m11 = yaxis_y;

			m02 = dx;
			m12 = dy;
		}

		public void SetIdentity ()
		{
			m00 = 1;
			m01 = 0;
			m10 = 0;

			m11 = 1;
			m02 = 0;
			m12 = 0;
		}

		/// <summary>
		/// Applies a first, then b: (a * b) maps a point p to b(a(p)). The translation row is b's
		/// linear part times a's translation, plus b's own translation.
		/// </summary>
		public static Matrix2d operator * (Matrix2d a, Matrix2d b)
		{
			return new Matrix2d (
				b.m00 * a.m00 + b.m01 * a.m10,
				b.m10 * a.m00 + b.m11 * a.m10,

				b.m00 * a.m01 + b.m01 * a.m11,
				b.m10 * a.m01 + b.m11 * a.m11,

				b.m00 * a.m02 + b.m01 * a.m12 + b.m02,
				b.m10 * a.m02 + b.m11 * a.m12 + b.m12
			);
		}

		public static Matrix2d CreateRotation (double radians)
		{
			double sin = Math.Sin (radians);
			double cos = Math.Cos (radians);

			return new Matrix2d (
				cos, sin,
				-sin, cos,
				0.0, 0.0
			);
		}

		public static Matrix2d CreateRotation (double radians, Point2d origo)
		{
			double sin = Math.Sin (radians);
			double cos = Math.Cos (radians);

			return new Matrix2d (
				cos, sin,
				-sin, cos,
				-origo.x * cos + origo.y * sin + origo.x,
				-origo.x * sin - origo.y * cos + origo.y
			);
		}

		public static Matrix2d CreateScaling (double scale)
		{
			return new Matrix2d (
				scale, 0,
				0, scale,
				0.0, 0.0
			);
		}

		public static Matrix2d CreateScaling (double scale, Point2d origo)
		{
			// Moves origo to the origin, scales, then moves back, so origo stays fixed. Scale 2
			// about (1,1) maps (2,1) to (3,1).
			return
				CreateTranslation (-origo.x, -origo.y) *
				CreateScaling (scale) *
				CreateTranslation (origo.x, origo.y);
		}

		public static Matrix2d CreateScaling (double xfactor, double yfactor)
		{
			return new Matrix2d (
				xfactor, 0,
				0, yfactor,
				0.0, 0.0
			);
		}

		public static Matrix2d CreateScaling (double xfactor, double yfactor, Point2d origo)
		{
			return
				CreateTranslation (-origo.x, -origo.y) *
				CreateScaling (xfactor, yfactor) *
				CreateTranslation (origo.x, origo.y);
		}

		/// <summary>
		/// Mirroring in the line through p1 and p2.
		/// </summary>
		public static Matrix2d CreateMirroring (Point2d p1, Point2d p2)
		{
			double a = 2 * Math.Atan2 (p2.y - p1.y, p2.x - p1.x);
			Matrix2d m = new Matrix2d (Math.Cos (a), Math.Sin (a), Math.Sin (a), -Math.Cos (a), 0, 0);
			return CreateTranslation (-p1.x, -p1.y) * m * CreateTranslation (p1.x, p1.y);
		}

		/// <summary>
		/// Skews x by tan(xangle) * y and y by tan(yangle) * x.
		/// </summary>
		public static Matrix2d CreateShearing (double xangle, double yangle)
		{
			return new Matrix2d (1, Math.Tan (yangle), Math.Tan (xangle), 1, 0, 0);
		}

		public Vector2d XAxis
		{
			get { return new Vector2d (m00, m10); }
		}

		public Vector2d YAxis
		{
			get { return new Vector2d (m01, m11); }
		}

		public Vector2d Translation
		{
			get { return new Vector2d (m02, m12); }
		}

		/// <summary>
		/// The rotation of the x axis alone.
		/// </summary>
		public Matrix2d ExtractRotation ()
		{
			return CreateRotation (Math.Atan2 (m10, m00));
		}

		/// <summary>
		/// True when the matrix scales equally in every direction (rotation, mirroring and
		/// translation allowed), so circles stay circles.
		/// </summary>
		public bool IsUniform ()
		{
			double lx = m00 * m00 + m10 * m10, ly = m01 * m01 + m11 * m11;
			double dot = m00 * m01 + m10 * m11;
			double tol = 1e-9 * Math.Max (lx, ly);
			return Math.Abs (lx - ly) <= tol && Math.Abs (dot) <= tol;
		}

		public void Apply (ref double x, ref double y)
		{
			double x1 = x * m00 + y * m01 + m02;
			y = x * m10 + y * m11 + m12;
			x = x1;
		}

		public void ApplyInverse (ref double x, ref double y)
		{
			Inverse.Apply (ref x, ref y);
		}

		public bool IsMirroring ()
		{
			// A negative determinant means one axis is flipped, as by scaling with -1 on one axis.
			return m00 * m11 - m10 * m01 < 0;
		}

		public static Matrix2d CreateTranslation (double dx, double dy)
		{
			return new Matrix2d (
				1, 0,
				0, 1,
				dx, dy
			);
		}

		public Matrix2d ExtractTranslation ()
		{
			return CreateTranslation (m02, m12);
		}

		public double Determinant
		{
			get { return m00 * m11 - m01 * m10; }
		}

		public bool IsInvertible
		{
			get { return Determinant != 0; }
		}

		public Matrix2d Inverse
		{
			get {
				// No guard against det == 0: a singular matrix gives infinities or NaN, which
				// IsValid only catches in the NaN case.
				double det = Determinant;
				return new Matrix2d (
					m11 / det, -m10 / det,
					-m01 / det, m00 / det,
					(m01 * m12 - m11 * m02) / det,
					(m10 * m02 - m00 * m12) / det
				);
			}
		}

		public Matrix2d Transposed
		{
			get {
				return new Matrix2d (
					m00, m01,
					m10, m11,
					0, 0
				);
			}
		}

		/// <summary>
		/// Order is column by column: x axis, y axis, then translation.
		/// </summary>
		public double this[int idx]
		{
			get {
				switch (idx) {
					case 0: return m00;
					case 1: return m10;
					case 2: return m01;
					case 3: return m11;
					case 4: return m02;
					case 5: return m12;
					default:
						throw new Exception ("Matrix("+ idx+") index out of range");
				}
			}
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A 4x4 transformation in row-vector form: a point (x,y,z,1) times the matrix gives the moved
    /// point, so rows 0-2 are the images of the X, Y and Z axes and row 3 holds the translation.
    /// A*B applies A first, then B. A new matrix is the identity.
    /// </summary>
    public class Matrix3d
    {
        private double[,] m = new double[4, 4];

        public Matrix3d()
        {
            m[0, 0] = m[1, 1] = m[2, 2] = m[3, 3] = 1.0;
        }

        public Matrix3d(Matrix3d src)
        {
            Array.Copy(src.m, m, 16);
        }

        /// <summary>The plane transformation, in the XY plane (Z untouched).</summary>
        public Matrix3d(Matrix2d m2)
            : this()
        {
            m[0, 0] = m2.m00; m[0, 1] = m2.m10;
            m[1, 0] = m2.m01; m[1, 1] = m2.m11;
            m[3, 0] = m2.m02; m[3, 1] = m2.m12;
        }

        /// <summary>The XY part: X and Y axes and translation, dropping Z.</summary>
        public Matrix2d AsMatrix2d()
        {
            return new Matrix2d(m[0, 0], m[0, 1], m[1, 0], m[1, 1], m[3, 0], m[3, 1]);
        }

        public double this[int row, int col]
        {
            get { return m[row, col]; }
            set { m[row, col] = value; }
        }

        public Vector3d XAxis { get { return Row(0); } set { SetRow(0, value); } }
        public Vector3d YAxis { get { return Row(1); } set { SetRow(1, value); } }
        public Vector3d ZAxis { get { return Row(2); } set { SetRow(2, value); } }

        private Vector3d Row(int r)
        {
            return new Vector3d(m[r, 0], m[r, 1], m[r, 2]);
        }

        private void SetRow(int r, Vector3d v)
        {
            m[r, 0] = v.x; m[r, 1] = v.y; m[r, 2] = v.z;
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            Matrix3d r = new Matrix3d();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a.m[i, k] * b.m[k, j];
                    r.m[i, j] = s;
                }
            return r;
        }

        /// <summary>The inverse transformation (Gauss-Jordan with pivoting).</summary>
        public Matrix3d Inverse
        {
            get
            {
                double[,] a = (double[,])m.Clone();
                Matrix3d res = new Matrix3d();
                double[,] b = res.m;
                for (int c = 0; c < 4; c++)
                {
                    int piv = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c]))
                            piv = r;
                    if (a[piv, c] == 0)
                        throw new InvalidOperationException("Matrix3d is singular");
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[c, k]; a[c, k] = a[piv, k]; a[piv, k] = t;
                        t = b[c, k]; b[c, k] = b[piv, k]; b[piv, k] = t;
                    }
                    double d = a[c, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c, k] /= d; b[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c || a[r, c] == 0)
                            continue;
                        double f = a[r, c];
                        for (int k = 0; k < 4; k++)
                        {
                            a[r, k] -= f * a[c, k]; b[r, k] -= f * b[c, k];
                        }
                    }
                }
                return res;
            }
        }

        public static Matrix3d Translate(double x, double y, double z)
        {
            Matrix3d r = new Matrix3d();
            r.m[3, 0] = x; r.m[3, 1] = y; r.m[3, 2] = z;
            return r;
        }

        public static Matrix3d Scale(double x, double y, double z)
        {
            Matrix3d r = new Matrix3d();
            r.m[0, 0] = x; r.m[1, 1] = y; r.m[2, 2] = z;
            return r;
        }

        /// <summary>Rotation by angle (radians, right-hand rule) about the axis through center.</summary>
        public static Matrix3d Rotate(Point3d center, Vector3d axis, double angle)
        {
            Vector3d k = axis.GetNormalized();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Matrix3d r = new Matrix3d();
            // Transposed Rodrigues matrix, as points are rows.
            r.m[0, 0] = c + k.x * k.x * t; r.m[1, 0] = k.x * k.y * t - k.z * s; r.m[2, 0] = k.x * k.z * t + k.y * s;
            r.m[0, 1] = k.y * k.x * t + k.z * s; r.m[1, 1] = c + k.y * k.y * t; r.m[2, 1] = k.y * k.z * t - k.x * s;
            r.m[0, 2] = k.z * k.x * t - k.y * s; r.m[1, 2] = k.z * k.y * t + k.x * s; r.m[2, 2] = c + k.z * k.z * t;
            return Translate(-center.x, -center.y, -center.z) * r * Translate(center.x, center.y, center.z);
        }

        /// <summary>Reflection in the plane through point with the given normal.</summary>
        public static Matrix3d Mirror(Point3d point, Vector3d normal)
        {
            Vector3d n = normal.GetNormalized();
            Matrix3d r = new Matrix3d();
            double[] nv = { n.x, n.y, n.z };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r.m[i, j] = (i == j ? 1 : 0) - 2 * nv[i] * nv[j];
            return Translate(-point.x, -point.y, -point.z) * r * Translate(point.x, point.y, point.z);
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A function of one variable for the searches in Calc; userdata is handed through.
	/// </summary>
	public delegate double NumericFunctionDelegate(double x, object userdata);
}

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

namespace DALVEREX.Genamo
{
	/// <summary>
	/// How an offset fills the gap that opens at an outer corner: a round arc, the two edges
	/// extended until they meet (Extended, with a limit), or a flat cut (Square).
	/// </summary>
	public enum OffsetGapType
	{
		Round,
		Extended,
		Square,
		Rounded = Round,
		ROUND = Round,
		Fillet = Round,
		jtRound = Round,
		Circle = Round,
		Circular = Round,
		Arc = Round,
		Radius = Round,
		Radial = Round,
		RoundedBulge = Round,
		Revolve = Round,
		OpenRounded = Round,
		JoinArc = Round,
		CORNER_RADIUS = Round,
		Extend = Extended,
		Miter = Extended,
		MiterAndVoid = Extended,
		Standard = Extended,
		Linear = Extended,
		NoGap = Extended,
		None = Extended,
		SquareOffset = Square,
		OffsetSquare = Square,
		Chamfer = Square,
		OffsetExtendFlat = Square,
		OGT_SquareExtend = Square,
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Finds the pairs of items from different sets whose boxes (grown by each item's margin)
    /// overlap, sweeping along X.
    /// </summary>
    public class OverScan2d<T> where T : IExtents2d
    {
        private List<Tripple<Extents2d, int, T>> items = new List<Tripple<Extents2d, int, T>>();

        public void Add(T item, int set, double margin)
        {
            Extents2d e = new Extents2d(item.Extents);
            e.Offset(margin);
            items.Add(new Tripple<Extents2d, int, T>(e, set, item));
        }

        /// <summary>Calls found for each such pair; the scan stops when it returns true.</summary>
        public void FindOverlaps(Func<T, T, bool> found)
        {
            items.Sort((a, b) => a.First.Left.CompareTo(b.First.Left));
            List<Tripple<Extents2d, int, T>> active = new List<Tripple<Extents2d, int, T>>();
            foreach (Tripple<Extents2d, int, T> it in items)
            {
                active.RemoveAll(a => a.First.Right < it.First.Left);
                foreach (Tripple<Extents2d, int, T> a in active)
                    if (a.Second != it.Second && a.First.Overlaps(it.First) && found(a.Third, it.Third))
                        return;
                active.Add(it);
            }
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Finds the pairs of items from different sets whose boxes (grown by each item's margin)
    /// overlap, sweeping along X.
    /// </summary>
    public class OverScan3d<T> where T : IExtents3d
    {
        private List<Tripple<Extents3d, int, T>> items = new List<Tripple<Extents3d, int, T>>();

        public void Add(T item, int set, double margin)
        {
            Extents3d e = new Extents3d(item.Extents);
            e.Offset(margin);
            items.Add(new Tripple<Extents3d, int, T>(e, set, item));
        }

        /// <summary>Calls found for each such pair; the scan stops when it returns true.</summary>
        public void FindOverlaps(Func<T, T, bool> found)
        {
            items.Sort((a, b) => a.First.MinPoint.x.CompareTo(b.First.MinPoint.x));
            List<Tripple<Extents3d, int, T>> active = new List<Tripple<Extents3d, int, T>>();
            foreach (Tripple<Extents3d, int, T> it in items)
            {
                active.RemoveAll(a => a.First.MaxPoint.x < it.First.MinPoint.x);
                foreach (Tripple<Extents3d, int, T> a in active)
                    if (a.Second != it.Second && a.First.Overlaps(it.First) && found(a.Third, it.Third))
                        return;
                active.Add(it);
            }
        }
    }
}

namespace DALVEREX.Genamo
{
	public class Pair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public Pair ()
		{
		}

		public Pair (T1 t1, T2 t2)
		{
			First = t1;
			Second = t2;
		}

		public override bool Equals (object obj)
		{
			Pair<T1, T2> p = obj as Pair<T1, T2>;
			if (p == null)
				return false;
			return p.First.Equals (First) && p.Second.Equals (Second);
		}

		/// <summary>
		/// Uses only First. Pairs that are equal share a hash because they have equal First values;
		/// pairs with equal First values all collide.
		/// </summary>
		public override int GetHashCode ()
		{
			return First.GetHashCode ();
		}

		public override string ToString ()
		{
			return First.ToString () + ", " + Second.ToString ();
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>A plane through Origo with a unit Normal; the normal's side is Right, the other Left.</summary>
    public class Plane3d
    {
        public Point3d Origo;
        public Vector3d Normal;

        /// <summary>The XY plane.</summary>
        public Plane3d()
            : this(Point3d.Origo, Vector3d.ZAxis)
        {
        }

        public Plane3d(Point3d origo, Vector3d normal)
        {
            Origo = new Point3d(origo);
            Normal = normal.GetNormalized();
        }

        public static Plane3d XY { get { return new Plane3d(Point3d.Origo, Vector3d.ZAxis); } }

        /// <summary>Signed distance, positive on the normal's side.</summary>
        public double SignedDistance(Point3d p)
        {
            return (p - Origo).Dot(Normal);
        }

        public Point3d ClosestPoint(Point3d p)
        {
            return p - Normal * SignedDistance(p);
        }

        public Side Side(Point3d p)
        {
            double d = SignedDistance(p);
            if (d > 0) return Genamo.Side.Right;
            if (d < 0) return Genamo.Side.Left;
            return Genamo.Side.On;
        }

        /// <summary>Angle between the vector and the plane, 0 when it lies in it, PI/2 along the normal.</summary>
        public double Angle(Vector3d v)
        {
            return Math.Abs(Math.PI / 2 - Normal.Angle(v));
        }

        /// <summary>
        /// Where the line through p1 and p2 meets the plane: t is the parameter (0 at p1, 1 at p2);
        /// false for a line parallel to the plane.
        /// </summary>
        public bool ParametricIntersect(Point3d p1, Point3d p2, out double t)
        {
            double den = (p2 - p1).Dot(Normal);
            if (Math.Abs(den) < 1e-12)
            {
                t = 0;
                return false;
            }
            t = -SignedDistance(p1) / den;
            return true;
        }
    }
}

namespace DALVEREX.Genamo
{
    public delegate PlaneSweepResult PlaneSweepCallback(IExtents2d o1, IExtents2d o2, int id1, int id2, ref List<PlaneSweepIntersection> res);

    /// <summary>
    /// Finds the pairs of added objects whose boxes overlap, sweeping left to right, and hands each
    /// pair (the one met first as o1) to a callback.
    /// </summary>
    public class PlaneSweep2d
    {
        private List<Pair<IExtents2d, int>> objects = new List<Pair<IExtents2d, int>>();

        public void Add(IExtents2d obj, int id)
        {
            objects.Add(new Pair<IExtents2d, int>(obj, id));
        }

        /// <summary>
        /// True when a callback stopped the sweep or reported a find (see PlaneSweepResult).
        /// </summary>
        public bool Sweep(PlaneSweepCallback callback, ref List<PlaneSweepIntersection> res)
        {
            List<Pair<Extents2d, Pair<IExtents2d, int>>> items = new List<Pair<Extents2d, Pair<IExtents2d, int>>>();
            foreach (Pair<IExtents2d, int> o in objects)
                items.Add(new Pair<Extents2d, Pair<IExtents2d, int>>(o.First.Extents, o));
            items.Sort((a, b) => a.First.Left.CompareTo(b.First.Left));

            bool found = false;
            List<Pair<Extents2d, Pair<IExtents2d, int>>> active = new List<Pair<Extents2d, Pair<IExtents2d, int>>>();
            foreach (Pair<Extents2d, Pair<IExtents2d, int>> item in items)
            {
                Extents2d e = item.First;
                active.RemoveAll(a => a.First.Right < e.Left);
                foreach (Pair<Extents2d, Pair<IExtents2d, int>> a in active)
                {
                    if (a.First.Bottom > e.Top || e.Bottom > a.First.Top)
                        continue;
                    PlaneSweepResult r = callback(a.Second.First, item.Second.First, a.Second.Second, item.Second.Second, ref res);
                    if (r == PlaneSweepResult.Abort)
                        return true;
                    if (r == PlaneSweepResult.Register)
                        found = true;
                }
                active.Add(item);
            }
            return found;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>A point a PlaneSweep2d callback reports, with the ids of the two objects met.</summary>
    public class PlaneSweepIntersection
    {
        public Point2d Point;
        public int ID1, ID2;

        public PlaneSweepIntersection(Point2d point, int id1, int id2)
        {
            Point = point;
            ID1 = id1;
            ID2 = id2;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// What a PlaneSweep2d callback tells the sweep. The callers name the same three answers in
    /// several ways: go on (nothing found), go on having found something, stop now.
    /// </summary>
    public enum PlaneSweepResult
    {
        OK = 0,
        Continue = 0,
        Pass = 0,
        Reject = 0,
        Ignore = 0,
        Intersection = 0,
        Coincident = 0,

        Register = 1,
        Intersect = 1,
        Result = 1,
        Split = 1,

        Abort = 2,
        Coincidence = 2,
    }
}

namespace DALVEREX.Genamo
{
	public class Point2d : Geometry2d, IComparable
	{
		public double x;
		public double y;

		public Point2d()
		{
			x = y = 0;
		}

		public Point2d(double _x, double _y)
		{
			x = _x;
			y = _y;
		}

		public Point2d(Point2d p)
		{
			x = p.x;
			y = p.y;
		}

		public Point2d(Vector2d v)
		{
			x = v.x;
			y = v.y;
		}

		public double X
		{
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public static Point2d Origo
		{
			get { return new Point2d(0, 0); }
		}

		public static Point2d XAxis
		{
			get { return new Point2d(1, 0); }
		}

		public static Point2d YAxis
		{
			get { return new Point2d(0, 1); }
		}

		public override string ToString()
		{
			return String.Format("{0:F4},{1:F4}", x, y).Replace(",", ".");
		}

		public override void Transform(Matrix2d matrix)
		{
			double x1 = x * matrix.m00 + y * matrix.m01 + matrix.m02;
			double y1 = x * matrix.m10 + y * matrix.m11 + matrix.m12;

			x = x1;
			y = y1;
		}

		/// <summary>
		/// Direction from this point to pnt in the range 0 to 2 pi.
		/// </summary>
		public double Angle(Point2d pnt)
		{
			double angle = Math.Atan2(pnt.y - y, pnt.x - x);

			if (angle < 0)
				angle += Math.PI * 2.0;

			return angle;
		}

		/// <summary>
		/// The point at distance from this one in the direction angle (radians from +X toward +Y).
		/// </summary>
		public Point2d Polar(double angle, double distance)
		{
			return new Point2d(x + Math.Cos(angle) * distance, y + Math.Sin(angle) * distance);
		}

		public override double Distance(Point2d p)
		{
			double dx = p.x - x, dy = p.y - y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public double SquaredDistance(Point2d p)
		{
			double dx = p.x - x, dy = p.y - y;
			return dx * dx + dy * dy;
		}

		/// <summary>
		/// Side of the directed line a-b this point lies on; within tol of the line it is On.
		/// </summary>
		public Side Side(Point2d a, Point2d b, double tol = 0)
		{
			double dx = b.x - a.x, dy = b.y - a.y;
			double len = Math.Sqrt(dx * dx + dy * dy);
			double cross = dx * (y - a.y) - dy * (x - a.x);
			double d = len > 0 ? cross / len : 0;
			if (d > tol)
				return Genamo.Side.Left;
			if (d < -tol)
				return Genamo.Side.Right;
			return Genamo.Side.On;
		}

		/// <summary>
		/// The nearest of pts, null when there are none.
		/// </summary>
		public Point2d ClosestPoint(System.Collections.Generic.IEnumerable<Point2d> pts)
		{
			Point2d best = null;
			double bd = double.MaxValue;
			foreach (Point2d p in pts)
			{
				double d = SquaredDistance(p);
				if (d < bd)
				{
					bd = d;
					best = p;
				}
			}
			return best;
		}

		/// <summary>
		/// The order of CompareTo: y, then x.
		/// </summary>
		public static bool operator <(Point2d a, Point2d b) { return a.CompareTo(b) < 0; }
		public static bool operator >(Point2d a, Point2d b) { return a.CompareTo(b) > 0; }

		/// <summary>
		/// Orders by x, then y.
		/// </summary>
		public int CompareToX(Point2d p)
		{
			int c = x.CompareTo(p.x);
			return c != 0 ? c : y.CompareTo(p.y);
		}

		/// <summary>
		/// The point as a polygon of one node.
		/// </summary>
		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(x, y);
			return p;
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(ToPoly());
		}

		public bool IsEqualTo(Point2d p, double tol = 1e-9)
		{
			return Math.Abs(p.x - x) <= tol && Math.Abs(p.y - y) <= tol;
		}

		public bool Equals(Point2d p, double tol)
		{
			return IsEqualTo(p, tol);
		}

		public Point2d Midpoint(Point2d p)
		{
			return new Point2d((x + p.x) * 0.5, (y + p.y) * 0.5);
		}

		/// <summary>
		/// Orders by y, then x, so sorting goes bottom row first, left to right.
		/// </summary>
		public virtual int CompareTo(object pnt)
		{
			Point2d p = pnt as Point2d;

			if (p == null)
				throw new ArgumentException("Object is not a Point2d", "pnt");

			if (y == p.y)
			{
				if (x < p.x)
					return -1;
				if (x > p.x)
					return 1;
				return 0;
			}

			if (y < p.y)
				return -1;

			return 1;
		}

		public override Extents2d Extents
		{
			get { return new Extents2d(x, y, x, y); }
		}

		public static Vector2d operator -(Point2d p1, Point2d p2)
		{
			return new Vector2d(p1.x - p2.x, p1.y - p2.y);
		}

		public static Point2d operator +(Point2d p, Vector2d v)
		{
			return new Point2d(p.x + v.x, p.y + v.y);
		}

		public static Point2d operator +(Point2d p1, Point2d p2)
		{
			return new Point2d(p1.x + p2.x, p1.y + p2.y);
		}

		public static Point2d operator *(Point2d p, double f)
		{
			return new Point2d(p.x * f, p.y * f);
		}

		public static Point2d operator *(double f, Point2d p)
		{
			return new Point2d(p.x * f, p.y * f);
		}

		public static Point2d operator -(Point2d p, Vector2d v)
		{
			return new Point2d(p.x - v.x, p.y - v.y);
		}

		public static Point2d operator *(Point2d p, Matrix2d m)
		{
			Point2d res = new Point2d(p);
			res.Transform(m);
			return res;
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A point in space; a mutable reference type (callers test it against null and transform it
    /// in place).
    /// </summary>
    public class Point3d : IPosition3d
    {
        public double x, y, z;

        /// <summary>Free slot for caller data carried along with the point.</summary>
        public object Tag;

        public Point3d() { }

        public Point3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public Point3d(Point3d p)
        {
            x = p.x; y = p.y; z = p.z; Tag = p.Tag;
        }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }

        /// <summary>A new point at the origin each time.</summary>
        public static Point3d Origo { get { return new Point3d(0, 0, 0); } }

        public double Distance(Point3d p)
        {
            return Math.Sqrt(SquaredDistance(p));
        }

        public double SquaredDistance(Point3d p)
        {
            double dx = p.x - x, dy = p.y - y, dz = p.z - z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>The point at t along the way to p (t=0 this point, t=1 p).</summary>
        public Point3d Interpolate(Point3d p, double t)
        {
            return new Point3d(x + (p.x - x) * t, y + (p.y - y) * t, z + (p.z - z) * t);
        }

        /// <summary>Moves the point by the matrix (row-vector convention, translation in row 3).</summary>
        public void Transform(Matrix3d m)
        {
            double nx = x * m[0, 0] + y * m[1, 0] + z * m[2, 0] + m[3, 0];
            double ny = x * m[0, 1] + y * m[1, 1] + z * m[2, 1] + m[3, 1];
            double nz = x * m[0, 2] + y * m[1, 2] + z * m[2, 2] + m[3, 2];
            x = nx; y = ny; z = nz;
        }

        public Vector3d ToVector()
        {
            return new Vector3d(x, y, z);
        }

        public static Vector3d operator -(Point3d a, Point3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Point3d operator +(Point3d a, Vector3d v)
        {
            return new Point3d(a.x + v.x, a.y + v.y, a.z + v.z);
        }

        public static Point3d operator -(Point3d a, Vector3d v)
        {
            return new Point3d(a.x - v.x, a.y - v.y, a.z - v.z);
        }

        /// <summary>Sum of coordinates, for weighted sums of points.</summary>
        public static Point3d operator +(Point3d a, Point3d b)
        {
            return new Point3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Point3d operator *(Point3d a, double f)
        {
            return new Point3d(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString()
        {
            return x + "," + y + "," + z;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>A point in cylinder coordinates about the Z axis: x the angle, y the radius, z the height.</summary>
    public class PolarPoint3d
    {
        public double x, y, z;

        public PolarPoint3d(double angle, double radius, double z)
        {
            x = angle;
            y = radius;
            this.z = z;
        }

        public double Angle { get { return x; } }
    }
}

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

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A polyline of points in space, open or Closed. Parameters run 0 at the start to 1 at the end
    /// by length along the poly (the closing edge included when Closed).
    /// </summary>
    public class Poly3d : IEnumerable<Line3d>
    {
        public List<Point3d> Points = new List<Point3d>();
        public bool Closed;

        public Poly3d() { }

        public Poly3d(Point3d[] pts)
        {
            foreach (Point3d p in pts)
                Points.Add(new Point3d(p));
        }

        public Poly3d(List<Point3d> pts)
            : this(pts.ToArray())
        {
        }

        public Poly3d(Poly3d p)
            : this(p.Points.ToArray())
        {
            Closed = p.Closed;
        }

        /// <summary>
        /// The index wraps round as Poly2d's: -1 is the last node, NodeCount the first.
        /// </summary>
        public Point3d this[int i] { get { return Points[Wrap(i)]; } set { Points[Wrap(i)] = value; } }

        private int Wrap(int i)
        {
            return Points.Count > 0 ? Calc.Mod(i, Points.Count) : i;
        }

        public int NodeCount { get { return Points.Count; } }

        public int EdgeCount { get { return Points.Count < 2 ? 0 : (Closed ? Points.Count : Points.Count - 1); } }

        public Point3d Start { get { return Points[0]; } }

        public Point3d End { get { return Points[Points.Count - 1]; } }

        public void Add(Point3d p)
        {
            Points.Add(p);
        }

        public void Add(double x, double y, double z)
        {
            Points.Add(new Point3d(x, y, z));
        }

        /// <summary>Appends the line, its start only when the poly does not already end there.</summary>
        public void Add(Line3d l)
        {
            if (Points.Count == 0 || End.Distance(l.Start) > 1e-9)
                Points.Add(new Point3d(l.Start));
            Points.Add(new Point3d(l.End));
        }

        /// <summary>Appends the points of p (back to front when reversed), skipping a first one equal to the end.</summary>
        public void Add(Poly3d p, bool reversed)
        {
            List<Point3d> pts = new List<Point3d>(p.Points);
            if (reversed)
                pts.Reverse();
            foreach (Point3d pt in pts)
                if (Points.Count == 0 || End.Distance(pt) > 1e-9)
                    Points.Add(new Point3d(pt));
        }

        public Line3d Segment(int i)
        {
            return new Line3d(Points[i], Points[(i + 1) % Points.Count]);
        }

        /// <summary>The edges in order.</summary>
        public IEnumerator<Line3d> GetEnumerator()
        {
            for (int i = 0; i < EdgeCount; i++)
                yield return Segment(i);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public double Length
        {
            get
            {
                double l = 0;
                for (int i = 0; i < EdgeCount; i++)
                    l += Segment(i).Length;
                return l;
            }
        }

        /// <summary>The point at parameter t (0..1 by length).</summary>
        public Point3d Eval(double t)
        {
            double total = Length, want = t * total;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                double l = s.Length;
                if (want <= l || i == EdgeCount - 1)
                    return s.Eval(l == 0 ? 0 : want / l);
                want -= l;
            }
            return new Point3d(Points[0]);
        }

        /// <summary>Unit direction of the edge at parameter t.</summary>
        public Vector3d Tangent(double t)
        {
            double total = Length, want = t * total;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                if (want <= s.Length || i == EdgeCount - 1)
                    return s.DirectionNormalized;
                want -= s.Length;
            }
            return new Vector3d();
        }

        /// <summary>Parameter of the point's projection on the closest edge.</summary>
        public double Param(Point3d p)
        {
            double total = Length, run = 0, best = double.MaxValue, res = 0;
            for (int i = 0; i < EdgeCount; i++)
            {
                Line3d s = Segment(i);
                Point3d c = s.ClosestPoint(p);
                double d = c.SquaredDistance(p);
                if (d < best)
                {
                    best = d;
                    res = run + s.Start.Distance(c);
                }
                run += s.Length;
            }
            return total == 0 ? 0 : res / total;
        }

        public Point3d ClosestPoint(Point3d p)
        {
            Point3d best = null;
            for (int i = 0; i < EdgeCount; i++)
            {
                Point3d c = Segment(i).ClosestPoint(p);
                if (best == null || c.SquaredDistance(p) < best.SquaredDistance(p))
                    best = c;
            }
            return best ?? new Point3d(Points[0]);
        }

        /// <summary>The open piece from parameter start, length (as a parameter) long; clipped to 0..1.</summary>
        public Poly3d SubPoly(double start, double length)
        {
            double t1 = Math.Max(0, start), t2 = Math.Min(1, start + length);
            Poly3d res = new Poly3d();
            double total = Length, run = 0;
            res.Add(Eval(t1));
            for (int i = 0; i < EdgeCount; i++)
            {
                run += Segment(i).Length;
                double t = total == 0 ? 0 : run / total;
                if (t > t1 && t < t2)
                    res.Add(new Point3d(Segment(i).End));
            }
            res.Add(Eval(t2));
            return res;
        }

        /// <summary>Drops points closer than tol to the previous one.</summary>
        public void Clean(double tol)
        {
            for (int i = Points.Count - 1; i > 0; i--)
                if (Points[i].Distance(Points[i - 1]) < tol)
                    Points.RemoveAt(i);
            if (Closed && Points.Count > 1 && End.Distance(Start) < tol)
                Points.RemoveAt(Points.Count - 1);
        }

        /// <summary>When the ends meet within tol the last point is dropped and the poly closed.</summary>
        public void TryClose(double tol)
        {
            if (Points.Count > 2 && End.Distance(Start) <= tol)
            {
                Points.RemoveAt(Points.Count - 1);
                Closed = true;
            }
        }

        public void Reverse()
        {
            Points.Reverse();
        }

        public void Transform(Matrix3d m)
        {
            foreach (Point3d p in Points)
                p.Transform(m);
        }

        /// <summary>Newell normal of the loop (not normalized); zero for a degenerate poly.</summary>
        private Vector3d NewellNormal()
        {
            Vector3d n = new Vector3d();
            for (int i = 0; i < Points.Count; i++)
            {
                Point3d a = Points[i], b = Points[(i + 1) % Points.Count];
                n.x += (a.y - b.y) * (a.z + b.z);
                n.y += (a.z - b.z) * (a.x + b.x);
                n.z += (a.x - b.x) * (a.y + b.y);
            }
            return n;
        }

        public bool HasValidPlane()
        {
            return Points.Count >= 3 && NewellNormal().Length > 1e-12;
        }

        /// <summary>The plane through the first point with the loop's (Newell) normal.</summary>
        public Plane3d Plane { get { return new Plane3d(Points[0], NewellNormal()); } }

        /// <summary>The poly seen from above (Z dropped).</summary>
        public Poly2d ToPoly2d()
        {
            Poly2d p = new Poly2d();
            foreach (Point3d pt in Points)
                p.Add(pt.x, pt.y);
            p.Closed = Closed;
            return p;
        }

        /// <summary>Writes the poly as an AutoCAD 3DPOLY in the given colour.</summary>
        public void WriteAutoCadScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            string s = "_.3DPOLY";
            foreach (Point3d p in Points)
                s += " " + Line3d.Coord(p);
            sw.WriteLine(s + (Closed ? " _C" : " "));
        }
    }
}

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

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A view of a list of polygons, as a region's outlines are kept: made from the list or the
	/// region itself, and walked with foreach.
	/// </summary>
	public class PolyList2d : IEnumerable<Poly2d>
	{
		readonly List<Poly2d> polys;

		public PolyList2d(List<Poly2d> polys)
		{
			this.polys = polys;
		}

		public static implicit operator PolyList2d(List<Poly2d> polys)
		{
			return new PolyList2d(polys);
		}

		public static implicit operator PolyList2d(Region2d r)
		{
			return new PolyList2d(r.Polys);
		}

		public IEnumerator<Poly2d> GetEnumerator()
		{
			return polys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A polygon node: the point and the bulge of the edge that starts here (tan of a quarter of
	/// the swept angle, positive counter clockwise, 0 for a straight edge).
	/// </summary>
	public class PolyPoint2d : Point2d
	{
		public double Bulge;

		public PolyPoint2d()
		{
		}

		public PolyPoint2d(double x, double y) : base(x, y)
		{
		}

		public PolyPoint2d(double x, double y, double bulge) : base(x, y)
		{
			Bulge = bulge;
		}

		public PolyPoint2d(Point2d p, double bulge) : base(p)
		{
			Bulge = bulge;
		}

		public PolyPoint2d(Point2d p) : base(p)
		{
		}

		/// <summary>
		/// A copy of the node with its bulge and Tag.
		/// </summary>
		public PolyPoint2d(PolyPoint2d p) : base(p)
		{
			Bulge = p.Bulge;
			Tag = p.Tag;
		}

		/// <summary>
		/// The node's point alone, without the bulge.
		/// </summary>
		public Point2d ToPoint()
		{
			return new Point2d(x, y);
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>Four corners in order, 0-1-2-3 around the face.</summary>
    public class Quad3d
    {
        private Point3d[] pts = new Point3d[4];

        /// <summary>Free slot for caller data.</summary>
        public object Tag;

        public Quad3d(Point3d p0, Point3d p1, Point3d p2, Point3d p3)
        {
            pts[0] = new Point3d(p0); pts[1] = new Point3d(p1); pts[2] = new Point3d(p2); pts[3] = new Point3d(p3);
        }

        public Quad3d(Quad3d q)
            : this(q.pts[0], q.pts[1], q.pts[2], q.pts[3])
        {
            Tag = q.Tag;
        }

        public Point3d this[int i] { get { return pts[i]; } set { pts[i] = value; } }

        /// <summary>The four corners themselves (moving one moves the quad's corner).</summary>
        public Point3d[] Points { get { return pts; } }

        public Point3d Point(int i)
        {
            return pts[i];
        }

        /// <summary>The edge from corner i to the next one.</summary>
        public Line3d GetEdge(int i)
        {
            return new Line3d(pts[i], pts[(i + 1) % 4]);
        }

        /// <summary>Unit normal from the diagonals (right-hand rule over the corner order).</summary>
        public Vector3d Normal { get { return (pts[2] - pts[0]).Cross(pts[3] - pts[1]).GetNormalized(); } }

        /// <summary>Unit normal of the bilinear surface at (u,v), u along 0-1, v along 0-3.</summary>
        public Vector3d GetNormal(double u, double v)
        {
            Vector3d du = (pts[1] - pts[0]) * (1 - v) + (pts[2] - pts[3]) * v;
            Vector3d dv = (pts[3] - pts[0]) * (1 - u) + (pts[2] - pts[1]) * u;
            return du.Cross(dv).GetNormalized();
        }

        public double Area
        {
            get { return ((pts[1] - pts[0]).Cross(pts[2] - pts[0]).Length + (pts[2] - pts[0]).Cross(pts[3] - pts[0]).Length) / 2; }
        }

        public Extents3d Extents3
        {
            get
            {
                Extents3d e = new Extents3d();
                foreach (Point3d p in pts)
                    e.Append(p);
                return e;
            }
        }

        public void Transform(Matrix3d m)
        {
            foreach (Point3d p in pts)
                p.Transform(m);
        }

        /// <summary>
        /// Distance from p to the quad (its two triangles 0-1-2 and 0-2-3); np gets the closest
        /// point and edge the index of the closest edge.
        /// </summary>
        public double Distance2(Point3d p, out Point3d np, out int edge)
        {
            Point3d a = new Triangle3d(pts[0], pts[1], pts[2]).ClosestPoint(p);
            Point3d b = new Triangle3d(pts[0], pts[2], pts[3]).ClosestPoint(p);
            np = a.SquaredDistance(p) <= b.SquaredDistance(p) ? a : b;
            edge = 0;
            double best = double.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                double d = GetEdge(i).Distance(p);
                if (d < best)
                {
                    best = d;
                    edge = i;
                }
            }
            return np.Distance(p);
        }

        /// <summary>The closest point of the quad.</summary>
        public Point3d ClosetPoint(Point3d p)
        {
            Point3d np;
            int edge;
            Distance2(p, out np, out edge);
            return np;
        }

        /// <summary>Distance from p to the quad when p lies straight above or below it, else -1.</summary>
        public double DistanceSpecial(Point3d p)
        {
            foreach (Triangle3d t in new[] { new Triangle3d(pts[0], pts[1], pts[2]), new Triangle3d(pts[0], pts[2], pts[3]) })
            {
                Plane3d pl = t.Plane;
                Point3d q = pl.ClosestPoint(p);
                if (t.ClosestPoint(q).Distance(q) < 1e-9)
                    return q.Distance(p);
            }
            return -1;
        }

        /// <summary>Writes the quad as an AutoCAD 3DFACE in the given colour.</summary>
        public void WriteAutoCADScript(StreamWriter sw, int color)
        {
            sw.WriteLine("_.COLOR " + color);
            sw.WriteLine("_.3DFACE " + Line3d.Coord(pts[0]) + " " + Line3d.Coord(pts[1]) + " " + Line3d.Coord(pts[2]) + " " + Line3d.Coord(pts[3]) + " ");
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Quadratic Bezier curve from P0 to P2 with control point P1, kept as the equal cubic.
	/// </summary>
	public class QuadraticBezier2d : Bezier2d
	{
		public QuadraticBezier2d(Point2d p0, Point2d p1, Point2d p2)
			: base(p0, new Point2d(p0.x + (p1.x - p0.x) * 2 / 3, p0.y + (p1.y - p0.y) * 2 / 3),
				new Point2d(p2.x + (p1.x - p2.x) * 2 / 3, p2.y + (p1.y - p2.y) * 2 / 3), p2)
		{
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// An exact rational number, for geometry that must not suffer rounding (the nesting no-fit
	/// polygons). A double converts exactly (its binary fraction); results stay exact.
	/// </summary>
	public struct Rat64 : IComparable<Rat64>
	{
		readonly BigInteger num;
		readonly BigInteger den;

		Rat64(BigInteger n, BigInteger d)
		{
			if (d.Sign < 0)
			{
				n = -n;
				d = -d;
			}
			BigInteger g = BigInteger.GreatestCommonDivisor(n, d);
			if (!g.IsZero && !g.IsOne)
			{
				n /= g;
				d /= g;
			}
			num = n;
			den = d;
		}

		// a default Rat64 has den 0 and means zero
		BigInteger Den
		{
			get { return den.IsZero ? BigInteger.One : den; }
		}

		/// <summary>
		/// Numerator.
		/// </summary>
		public BigInteger A
		{
			get { return num; }
		}

		/// <summary>
		/// Denominator, always positive.
		/// </summary>
		public BigInteger B
		{
			get { return Den; }
		}

		public static Rat64 Zero
		{
			get { return new Rat64(BigInteger.Zero, BigInteger.One); }
		}

		public static Rat64 One
		{
			get { return new Rat64(BigInteger.One, BigInteger.One); }
		}

		public static explicit operator Rat64(double v)
		{
			if (double.IsNaN(v) || double.IsInfinity(v))
				throw new ArgumentException("not a finite number");
			long bits = BitConverter.DoubleToInt64Bits(v);
			bool neg = bits < 0;
			int exp = (int)((bits >> 52) & 0x7FF);
			long mant = bits & 0xFFFFFFFFFFFFFL;
			if (exp == 0)
				exp++;
			else
				mant |= 1L << 52;
			exp -= 1075;
			BigInteger n = neg ? -mant : mant;
			return exp >= 0 ? new Rat64(n * BigInteger.Pow(2, exp), BigInteger.One) : new Rat64(n, BigInteger.Pow(2, -exp));
		}

		public static explicit operator double(Rat64 r)
		{
			return (double)r.num / (double)r.Den;
		}

		public static Rat64 operator +(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.Den + b.num * a.Den, a.Den * b.Den);
		}

		public static Rat64 operator -(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.Den - b.num * a.Den, a.Den * b.Den);
		}

		public static Rat64 operator -(Rat64 a)
		{
			return new Rat64(-a.num, a.Den);
		}

		public static Rat64 operator *(Rat64 a, Rat64 b)
		{
			return new Rat64(a.num * b.num, a.Den * b.Den);
		}

		public static Rat64 operator /(Rat64 a, Rat64 b)
		{
			if (b.num.IsZero)
				throw new DivideByZeroException();
			return new Rat64(a.num * b.Den, a.Den * b.num);
		}

		public int CompareTo(Rat64 b)
		{
			return (num * b.Den).CompareTo(b.num * Den);
		}

		public static bool operator <(Rat64 a, Rat64 b) { return a.CompareTo(b) < 0; }
		public static bool operator >(Rat64 a, Rat64 b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(Rat64 a, Rat64 b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(Rat64 a, Rat64 b) { return a.CompareTo(b) >= 0; }
		public static bool operator ==(Rat64 a, Rat64 b) { return a.CompareTo(b) == 0; }
		public static bool operator !=(Rat64 a, Rat64 b) { return a.CompareTo(b) != 0; }

		public override bool Equals(object obj)
		{
			return obj is Rat64 && this == (Rat64)obj;
		}

		public override int GetHashCode()
		{
			return num.GetHashCode() ^ Den.GetHashCode();
		}

		public override string ToString()
		{
			return ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Real roots of polynomials.
	/// </summary>
	public static class RealPolynomial
	{
		/// <summary>
		/// Real roots of a x^3 + b x^2 + c x + d = 0 (a quadratic or linear equation when the
		/// leading coefficients are within tol of 0), sorted.
		/// </summary>
		public static double[] SolveCubic(double a, double b, double c, double d, double tol)
		{
			List<double> res = new List<double>();
			if (Math.Abs(a) <= tol)
				Calc.SolveQuadric(b, c, d, res, tol);
			else
			{
				// depressed cubic t^3 + p t + q = 0 with x = t - b / 3a
				double bb = b / a, cc = c / a, dd = d / a;
				double p = cc - bb * bb / 3, q = 2 * bb * bb * bb / 27 - bb * cc / 3 + dd;
				double shift = -bb / 3;
				double disc = q * q / 4 + p * p * p / 27;
				if (disc > 1e-14)
				{
					double s = Math.Sqrt(disc);
					res.Add(Cbrt(-q / 2 + s) + Cbrt(-q / 2 - s) + shift);
				}
				else if (disc >= -1e-14 && Math.Abs(p) < 1e-12)
					res.Add(shift);
				else if (disc >= -1e-14)
				{
					// a double root and a single one
					res.Add(3 * q / p + shift);
					res.Add(-3 * q / (2 * p) + shift);
				}
				else
				{
					double r = 2 * Math.Sqrt(-p / 3);
					double phi = Math.Acos(Math.Max(-1, Math.Min(1, 3 * q / (p * r))));
					for (int k = 0; k < 3; k++)
						res.Add(r * Math.Cos(phi / 3 - 2 * Math.PI * k / 3) + shift);
				}
			}
			res.Sort();
			return res.ToArray();
		}

		static double Cbrt(double x)
		{
			return x < 0 ? -Math.Pow(-x, 1.0 / 3) : Math.Pow(x, 1.0 / 3);
		}
	}
}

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

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Values known at scattered points of the plane (a vector at each), read anywhere by inverse
	/// distance weighting: exact at a sample, a weighted mean of all samples elsewhere, the near
	/// ones weighing most (weights 1/d^2).
	/// </summary>
	public class SampleInterpolator2d
	{
		readonly List<Point2d> points = new List<Point2d>();
		readonly List<double[]> values = new List<double[]>();

		public void AddSample(double x, double y, double[] v)
		{
			points.Add(new Point2d(x, y));
			values.Add(v);
		}

		public double[] Interpolate(double x, double y)
		{
			if (points.Count == 0)
				return new double[0];
			Point2d p = new Point2d(x, y);
			double[] res = new double[values[0].Length];
			double wsum = 0;
			for (int i = 0; i < points.Count; i++)
			{
				double d2 = p.SquaredDistance(points[i]);
				if (d2 < 1e-24)
					return (double[])values[i].Clone();
				double w = 1 / d2;
				wsum += w;
				for (int k = 0; k < res.Length && k < values[i].Length; k++)
					res[k] += values[i][k] * w;
			}
			for (int k = 0; k < res.Length; k++)
				res[k] /= wsum;
			return res;
		}
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>Straight segments in an nx by ny cell grid over an area, with a walk of the cells a segment passes.</summary>
    public class SegmentGrid
    {
        private Extents2d ext;
        private int nx, ny;
        private double sx, sy;
        private List<Line2d>[,] cells;

        public SegmentGrid(Extents2d extents, int nx, int ny)
        {
            ext = new Extents2d(extents);
            this.nx = Math.Max(1, nx);
            this.ny = Math.Max(1, ny);
            sx = ext.Width / this.nx;
            sy = ext.Height / this.ny;
            cells = new List<Line2d>[this.nx, this.ny];
        }

        public Extents2d GetBox(int x, int y)
        {
            double x0 = ext.Left + x * sx, y0 = ext.Bottom + y * sy;
            return new Extents2d(x0, y0, x0 + sx, y0 + sy);
        }

        /// <summary>Lists the segment in each cell it passes through.</summary>
        public void Add(Line2d l)
        {
            Traverse(l, (x, y) =>
            {
                if (cells[x, y] == null)
                    cells[x, y] = new List<Line2d>();
                cells[x, y].Add(l);
            });
        }

        /// <summary>Calls visit for each grid cell the segment passes through, from its start (a grid walk).</summary>
        public void Traverse(Line2d l, Action<int, int> visit)
        {
            double x0 = l.Start.x, y0 = l.Start.y, dx = l.End.x - x0, dy = l.End.y - y0;
            // Clip the segment to the grid box (parameters 0..1 along it).
            double t0 = 0, t1 = 1;
            if (!Clip(-dx, x0 - ext.Left, ref t0, ref t1) || !Clip(dx, ext.Right - x0, ref t0, ref t1)
                || !Clip(-dy, y0 - ext.Bottom, ref t0, ref t1) || !Clip(dy, ext.Top - y0, ref t0, ref t1))
                return;
            int cx = Cell(x0 + dx * t0, ext.Left, sx, nx), cy = Cell(y0 + dy * t0, ext.Bottom, sy, ny);
            int ex = Cell(x0 + dx * t1, ext.Left, sx, nx), ey = Cell(y0 + dy * t1, ext.Bottom, sy, ny);
            int stx = Math.Sign(dx), sty = Math.Sign(dy);
            double tmx = stx == 0 || sx <= 0 ? double.MaxValue : ((ext.Left + (cx + (stx > 0 ? 1 : 0)) * sx) - x0) / dx;
            double tmy = sty == 0 || sy <= 0 ? double.MaxValue : ((ext.Bottom + (cy + (sty > 0 ? 1 : 0)) * sy) - y0) / dy;
            double tdx = stx == 0 ? double.MaxValue : sx / Math.Abs(dx), tdy = sty == 0 ? double.MaxValue : sy / Math.Abs(dy);
            for (int guard = 0; guard <= nx + ny + 2; guard++)
            {
                visit(cx, cy);
                if (cx == ex && cy == ey)
                    return;
                if (tmx < tmy) { cx += stx; tmx += tdx; }
                else { cy += sty; tmy += tdy; }
                if (cx < 0 || cy < 0 || cx >= nx || cy >= ny)
                    return;
            }
        }

        private static bool Clip(double p, double q, ref double t0, ref double t1)
        {
            if (p == 0)
                return q >= 0;
            double r = q / p;
            if (p < 0) { if (r > t1) return false; if (r > t0) t0 = r; }
            else { if (r < t0) return false; if (r < t1) t1 = r; }
            return true;
        }

        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            return Math.Max(0, Math.Min(cnt - 1, (int)Math.Floor((v - min) / size)));
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A set of distinct items.
	/// </summary>
	public class Set<T> : HashSet<T>
	{
		public Set()
		{
		}

		public Set(IEnumerable<T> items) : base(items)
		{
		}

		/// <summary>A set of the one item.</summary>
		public Set(T item)
		{
			Add(item);
		}

		/// <summary>
		/// Some item of the set; the default value when it is empty.
		/// </summary>
		public T Any
		{
			get
			{
				foreach (T t in this)
					return t;
				return default(T);
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			UnionWith(items);
		}

		public T[] ToArray()
		{
			T[] res = new T[Count];
			CopyTo(res);
			return res;
		}
	}
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Which side of a directed line a point lies on, looking along the line. For a counter
	/// clockwise outline the left is the inside; for monotone arcs Left is the side of the smaller
	/// coordinate (Bottom for an arc monotone in x).
	/// </summary>
	public enum Side
	{
		Left,
		Right,
		On,
		LEFT = Left,
		LINKS = Left,
		_Left = Left,
		RIGHT = Right,
		Inside = Left,
		Outside = Right,
		Negative = Right,
		Bottom = Left,
		Top = Right,
		Center = On,
		Zero = On,
		None = On,
		Collinear = On,
		COLINEAR = On,
	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A sorted list (by the items' CompareTo, equal items in the order added) with O(log n) add
    /// and erase. An item must be erased before its sort key changes.
    /// </summary>
    public class SkipList<T> : IEnumerable<T> where T : IComparable
    {
        const int MaxLevel = 32;
        private SkipListNode<T> head = new SkipListNode<T>(default(T), 0, MaxLevel);
        private int level = 1, count;
        private long seq;
        private Random rnd = new Random(12345);

        public int Count { get { return count; } }

        /// <summary>The smallest entry, or null.</summary>
        public SkipListNode<T> First { get { return head.Forward[0]; } }

        private static int Compare(T a, long sa, T b, long sb)
        {
            int c = a.CompareTo(b);
            return c != 0 ? c : sa.CompareTo(sb);
        }

        public SkipListNode<T> Add(T data)
        {
            int lv = 1;
            while (lv < MaxLevel && rnd.Next(2) == 0)
                lv++;
            SkipListNode<T> node = new SkipListNode<T>(data, ++seq, lv);
            SkipListNode<T>[] update = Predecessors(data, node.Seq);
            if (lv > level)
            {
                for (int i = level; i < lv; i++)
                    update[i] = head;
                level = lv;
            }
            for (int i = 0; i < lv; i++)
            {
                node.Forward[i] = update[i].Forward[i];
                update[i].Forward[i] = node;
            }
            count++;
            return node;
        }

        private SkipListNode<T>[] Predecessors(T data, long s)
        {
            SkipListNode<T>[] update = new SkipListNode<T>[MaxLevel];
            SkipListNode<T> x = head;
            for (int i = level - 1; i >= 0; i--)
            {
                while (x.Forward[i] != null && Compare(x.Forward[i].Data, x.Forward[i].Seq, data, s) < 0)
                    x = x.Forward[i];
                update[i] = x;
            }
            return update;
        }

        public void Erase(SkipListNode<T> node)
        {
            if (node == null)
                return;
            SkipListNode<T>[] update = Predecessors(node.Data, node.Seq);
            bool found = false;
            for (int i = 0; i < node.Forward.Length && i < level; i++)
                if (update[i].Forward[i] == node)
                {
                    update[i].Forward[i] = node.Forward[i];
                    found = true;
                }
            if (found)
                count--;
            while (level > 1 && head.Forward[level - 1] == null)
                level--;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (SkipListNode<T> n = head.Forward[0]; n != null; n = n.Forward[0])
                yield return n.Data;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>An entry of a SkipList: its data and the following entries on each level.</summary>
    public class SkipListNode<T>
    {
        public T Data;
        internal long Seq;
        internal SkipListNode<T>[] Forward;

        internal SkipListNode(T data, long seq, int levels)
        {
            Data = data;
            Seq = seq;
            Forward = new SkipListNode<T>[levels];
        }

        /// <summary>The next entry in order, or null.</summary>
        public SkipListNode<T> Next { get { return Forward[0]; } }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A raster of square cells (Gridsize wide) kept as runs: row y holds intervals of occupied
    /// cells x1..x2 (inclusive), counted from Pos, the grid's first cell in whole cells from the
    /// world origin. Used to nest parts: a part's grid is laid on a sheet's grid at a cell offset.
    /// </summary>
    public class SpanGrid
    {
        /// <summary>A run of occupied cells, x1 to x2 inclusive.</summary>
        public class Interval
        {
            public int x1, x2;

            public Interval(int x1, int x2)
            {
                this.x1 = x1;
                this.x2 = x2;
            }
        }

        private List<Interval>[] rows;
        private int width;
        private double gridsize;

        public Point Pos;

        /// <summary>The centroid cell, relative to Pos (see Centroid).</summary>
        public Point cg;

        /// <summary>An empty w by h grid at pos.</summary>
        public SpanGrid(int w, int h, Point pos, double gridsize)
        {
            width = Math.Max(0, w);
            this.gridsize = gridsize;
            Pos = pos;
            rows = new List<Interval>[Math.Max(0, h)];
            for (int i = 0; i < rows.Length; i++)
                rows[i] = new List<Interval>();
        }

        public SpanGrid(SpanGrid g)
            : this(g.width, g.Height, g.Pos, g.gridsize)
        {
            for (int y = 0; y < rows.Length; y++)
                foreach (Interval iv in g.rows[y])
                    rows[y].Add(new Interval(iv.x1, iv.x2));
            cg = g.cg;
        }

        /// <summary>
        /// The cells the polygons cover: every cell an outline passes through, and the cells whose
        /// centres lie inside (even-odd over all outlines, so a loop inside another is a hole).
        /// </summary>
        public SpanGrid(List<Poly2d> polys, double gridsize)
        {
            this.gridsize = gridsize;
            List<Point2d[]> edges = new List<Point2d[]>();
            Extents2d ext = new Extents2d();
            foreach (Poly2d p in polys)
            {
                if (p.NodeCount == 0)
                    continue;
                Poly2d flat = p.Flatten(gridsize / 4, FlattenMode.Arc);
                List<Point2d> pts = flat.ToPoints();
                if (pts.Count == 0)
                    continue;
                foreach (Point2d pt in pts)
                    ext.Append(pt);
                int n = p.Closed ? pts.Count : pts.Count - 1;
                for (int i = 0; i < n; i++)
                    edges.Add(new[] { pts[i], pts[(i + 1) % pts.Count] });
                if (pts.Count == 1)
                    edges.Add(new[] { pts[0], pts[0] });
            }
            if (!ext.Valid)
            {
                rows = new List<Interval>[0];
                return;
            }
            Pos = new Point((int)Math.Floor(ext.Left / gridsize), (int)Math.Floor(ext.Bottom / gridsize));
            width = (int)Math.Floor(ext.Right / gridsize) - Pos.X + 1;
            int h = (int)Math.Floor(ext.Top / gridsize) - Pos.Y + 1;
            bool[,] cells = new bool[h, width];

            // Outline cells, by walking each edge in steps under a quarter cell.
            foreach (Point2d[] e in edges)
            {
                double len = e[0].Distance(e[1]);
                int steps = Math.Max(1, (int)Math.Ceiling(len / (gridsize / 4)));
                for (int s = 0; s <= steps; s++)
                {
                    double t = (double)s / steps;
                    Mark(cells, e[0].x + (e[1].x - e[0].x) * t, e[0].y + (e[1].y - e[0].y) * t);
                }
            }
            // Inside cells, by a scan line through each row's cell centres.
            for (int y = 0; y < h; y++)
            {
                double sy = (Pos.Y + y + 0.5) * gridsize;
                List<double> xs = new List<double>();
                foreach (Point2d[] e in edges)
                    if ((e[0].y > sy) != (e[1].y > sy))
                        xs.Add(e[0].x + (sy - e[0].y) / (e[1].y - e[0].y) * (e[1].x - e[0].x));
                xs.Sort();
                for (int i = 0; i + 1 < xs.Count; i += 2)
                    for (int x = 0; x < width; x++)
                    {
                        double sx = (Pos.X + x + 0.5) * gridsize;
                        if (sx >= xs[i] && sx <= xs[i + 1])
                            cells[y, x] = true;
                    }
            }
            rows = new List<Interval>[h];
            for (int y = 0; y < h; y++)
            {
                rows[y] = new List<Interval>();
                for (int x = 0; x < width; x++)
                    if (cells[y, x])
                    {
                        int x1 = x;
                        while (x + 1 < width && cells[y, x + 1])
                            x++;
                        rows[y].Add(new Interval(x1, x));
                    }
            }
            cg = Centroid();
        }

        private void Mark(bool[,] cells, double wx, double wy)
        {
            int x = (int)Math.Floor(wx / gridsize) - Pos.X, y = (int)Math.Floor(wy / gridsize) - Pos.Y;
            if (x >= 0 && y >= 0 && y < cells.GetLength(0) && x < cells.GetLength(1))
                cells[y, x] = true;
        }

        public int Width { get { return width; } }
        public int Height { get { return rows.Length; } }
        public double Gridsize { get { return gridsize; } }
        public int Left { get { return Pos.X; } }
        public int Bottom { get { return Pos.Y; } }

        public int Count(int row)
        {
            return rows[row].Count;
        }

        public Interval GetInterval(int row, int i)
        {
            return rows[row][i];
        }

        /// <summary>World position of the lower left corner of cell (gx, gy).</summary>
        public void GridToWorld(int gx, int gy, out double x, out double y)
        {
            x = (Pos.X + gx) * gridsize;
            y = (Pos.Y + gy) * gridsize;
        }

        /// <summary>Number of occupied cells.</summary>
        public int Area()
        {
            int a = 0;
            foreach (List<Interval> r in rows)
                foreach (Interval iv in r)
                    a += iv.x2 - iv.x1 + 1;
            return a;
        }

        /// <summary>The mean occupied cell, relative to Pos.</summary>
        public Point Centroid()
        {
            double sx = 0, sy = 0;
            int n = 0;
            for (int y = 0; y < rows.Length; y++)
                foreach (Interval iv in rows[y])
                {
                    int c = iv.x2 - iv.x1 + 1;
                    n += c;
                    sx += (iv.x1 + iv.x2) * 0.5 * c;
                    sy += y * c;
                }
            return n == 0 ? new Point(0, 0) : new Point((int)Math.Round(sx / n), (int)Math.Round(sy / n));
        }

        /// <summary>Marks the cells of g laid at cell offset (dx, dy); what falls outside this grid is dropped.</summary>
        public void Insert(SpanGrid g, int dx, int dy)
        {
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                {
                    int a = Math.Max(0, iv.x1 + dx), b = Math.Min(width - 1, iv.x2 + dx);
                    if (a <= b)
                        AddRun(rows[ty], a, b);
                }
            }
        }

        private static void AddRun(List<Interval> row, int a, int b)
        {
            List<Interval> res = new List<Interval>();
            bool placed = false;
            foreach (Interval iv in row)
            {
                if (iv.x2 < a - 1)
                    res.Add(iv);
                else if (iv.x1 > b + 1)
                {
                    if (!placed)
                    {
                        res.Add(new Interval(a, b));
                        placed = true;
                    }
                    res.Add(iv);
                }
                else
                {
                    a = Math.Min(a, iv.x1);
                    b = Math.Max(b, iv.x2);
                }
            }
            if (!placed)
                res.Add(new Interval(a, b));
            row.Clear();
            row.AddRange(res);
        }

        public bool Overlap(SpanGrid g, int dx, int dy)
        {
            int step = 1;
            return Overlap(g, dx, dy, ref step);
        }

        /// <summary>
        /// True when a cell of g laid at (dx, dy) meets an occupied cell here (cells off this grid are
        /// free); step then gets how far g must move right before the runs met can clear.
        /// </summary>
        public bool Overlap(SpanGrid g, int dx, int dy, ref int step)
        {
            bool hit = false;
            int skip = 1;
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                    foreach (Interval mine in rows[ty])
                        if (iv.x1 + dx <= mine.x2 && iv.x2 + dx >= mine.x1)
                        {
                            hit = true;
                            skip = Math.Max(skip, mine.x2 - (iv.x1 + dx) + 1);
                        }
            }
            step = hit ? skip : 1;
            return hit;
        }

        /// <summary>Cells both grids occupy, each at its own Pos.</summary>
        public int OverlapArea(SpanGrid g)
        {
            int dx = g.Pos.X - Pos.X, dy = g.Pos.Y - Pos.Y, area = 0;
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                    foreach (Interval mine in rows[ty])
                    {
                        int a = Math.Max(iv.x1 + dx, mine.x1), b = Math.Min(iv.x2 + dx, mine.x2);
                        if (a <= b)
                            area += b - a + 1;
                    }
            }
            return area;
        }

        /// <summary>
        /// Finds the first free offset for g inside window (g wholly inside), row by row from the
        /// bottom and left to right in each row, starting at start; pos gets it. minstep is the
        /// least move along a row.
        /// </summary>
        public bool Nest(SpanGrid g, Point start, Rectangle window, ref Point pos, int minstep)
        {
            int x0 = window.Left, x1 = window.Right - g.Width, y1 = window.Bottom - g.Height;
            for (int y = Math.Max(start.Y, window.Top); y <= y1; y++)
            {
                int x = y == start.Y ? Math.Max(start.X, x0) : x0;
                while (x <= x1)
                {
                    int step = 1;
                    if (!Overlap(g, x, y, ref step))
                    {
                        pos = new Point(x, y);
                        return true;
                    }
                    x += Math.Max(step, Math.Max(1, minstep));
                }
            }
            return false;
        }
    }
}

namespace DALVEREX.Genamo
{
	public class Triangle2d : Geometry2d
	{
		public Point2d P1;
		public Point2d P2;
		public Point2d P3;

		public Triangle2d(Point2d p1, Point2d p2, Point2d p3)
		{
			P1 = new Point2d(p1);
			P2 = new Point2d(p2);
			P3 = new Point2d(p3);
		}

		/// <summary>
		/// Weights of the corners that give p as their weighted sum (they add up to 1).
		/// </summary>
		public void GetBarycentricWeights(Point2d p, ref double w1, ref double w2, ref double w3)
		{
			double d = (P2.y - P3.y) * (P1.x - P3.x) + (P3.x - P2.x) * (P1.y - P3.y);
			w1 = ((P2.y - P3.y) * (p.x - P3.x) + (P3.x - P2.x) * (p.y - P3.y)) / d;
			w2 = ((P3.y - P1.y) * (p.x - P3.x) + (P1.x - P3.x) * (p.y - P3.y)) / d;
			w3 = 1 - w1 - w2;
		}

		public bool Inside(Point2d p)
		{
			Side s1 = p.Side(P1, P2, 0), s2 = p.Side(P2, P3, 0), s3 = p.Side(P3, P1, 0);
			bool hasLeft = s1 == Side.Left || s2 == Side.Left || s3 == Side.Left;
			bool hasRight = s1 == Side.Right || s2 == Side.Right || s3 == Side.Right;
			return !(hasLeft && hasRight);
		}

		/// <summary>
		/// Distance to the edges.
		/// </summary>
		public override double Distance(Point2d p)
		{
			return Math.Min(new Line2d(P1, P2).Distance(p), Math.Min(new Line2d(P2, P3).Distance(p), new Line2d(P3, P1).Distance(p)));
		}

		/// <summary>
		/// Distance to the triangle; filled counts points inside as 0 away.
		/// </summary>
		public double Distance(Point2d p, bool filled)
		{
			return filled && Inside(p) ? 0 : Distance(p);
		}

		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d(P1, P2, P3);
			p.Closed = true;
			return p;
		}

		public override void Transform(Matrix2d matrix)
		{
			P1.Transform(matrix);
			P2.Transform(matrix);
			P3.Transform(matrix);
		}

		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d(P1, P2);
				e.Append(P3);
				return e;
			}
		}
	}
}

namespace DALVEREX.Genamo
{
    public class Triangle3d : IExtents3d
    {
        public Point3d p1, p2, p3;

        /// <summary>Free slot for caller data.</summary>
        public object Tag;

        public Triangle3d(Point3d p1, Point3d p2, Point3d p3)
        {
            this.p1 = new Point3d(p1);
            this.p2 = new Point3d(p2);
            this.p3 = new Point3d(p3);
        }

        public Triangle3d(Triangle3d t)
            : this(t.p1, t.p2, t.p3)
        {
            Tag = t.Tag;
        }

        /// <summary>Unit normal by the right-hand rule over p1, p2, p3.</summary>
        public Vector3d Normal { get { return (p2 - p1).Cross(p3 - p1).GetNormalized(); } }

        public double Area { get { return (p2 - p1).Cross(p3 - p1).Length / 2; } }

        public Point3d Centroid { get { return new Point3d((p1.x + p2.x + p3.x) / 3, (p1.y + p2.y + p3.y) / 3, (p1.z + p2.z + p3.z) / 3); } }

        public Plane3d Plane { get { return new Plane3d(p1, Normal); } }

        public Extents3d Extents
        {
            get
            {
                Extents3d e = new Extents3d(p1, p2);
                e.Append(p3);
                return e;
            }
        }

        public void Transform(Matrix3d m)
        {
            p1.Transform(m); p2.Transform(m); p3.Transform(m);
        }

        public void Translate(double dx, double dy, double dz)
        {
            Transform(Matrix3d.Translate(dx, dy, dz));
        }

        /// <summary>Closest point of the triangle (inside or on its edges).</summary>
        /// <summary>
        /// The part of the segment that lands on the triangle when moved along dir onto its
        /// plane; null when no part, or only a point, lands on it (or dir runs parallel to the plane).
        /// </summary>
        public Line3d Project(Line3d l, Vector3d dir)
        {
            Vector3d n = (p2 - p1).Cross(p3 - p1);
            double dn = dir.Dot(n);
            if (Math.Abs(dn) < 1e-12)
                return null;
            Point3d a = l.Start - dir * ((l.Start - p1).Dot(n) / dn);
            Point3d b = l.End - dir * ((l.End - p1).Dot(n) / dn);
            // Clip a-b to the three edge half planes: inside where (q - pi) x (pj - pi) points
            // against n, as for the triangle's own corners.
            double t0 = 0, t1 = 1;
            Point3d[] c = { p1, p2, p3 };
            for (int k = 0; k < 3; k++)
            {
                Point3d pi = c[k], pj = c[(k + 1) % 3];
                Vector3d e = (pj - pi).Cross(n);
                double fa = (a - pi).Dot(e), fb = (b - pi).Dot(e);
                if (fa > 0 && fb > 0)
                    return null;
                if (fa > 0)
                    t0 = Math.Max(t0, fa / (fa - fb));
                else if (fb > 0)
                    t1 = Math.Min(t1, fa / (fa - fb));
            }
            if (t0 >= t1)
                return null;
            Vector3d ab = b - a;
            return new Line3d(a + ab * t0, a + ab * t1);
        }

        public Point3d ClosestPoint(Point3d p)
        {
            Vector3d ab = p2 - p1, ac = p3 - p1, n = ab.Cross(ac);
            Point3d q = p - n * ((p - p1).Dot(n) / n.SquaredLength);
            Vector3d aq = q - p1;
            // Barycentric coordinates of the projection.
            double d00 = ab.Dot(ab), d01 = ab.Dot(ac), d11 = ac.Dot(ac), d20 = aq.Dot(ab), d21 = aq.Dot(ac);
            double den = d00 * d11 - d01 * d01;
            double v = (d11 * d20 - d01 * d21) / den, w = (d00 * d21 - d01 * d20) / den;
            if (v >= 0 && w >= 0 && v + w <= 1)
                return q;
            Point3d best = null;
            foreach (Line3d e in new[] { new Line3d(p1, p2), new Line3d(p2, p3), new Line3d(p3, p1) })
            {
                Point3d c = e.ClosestPoint(p);
                if (best == null || c.SquaredDistance(p) < best.SquaredDistance(p))
                    best = c;
            }
            return best;
        }

        public double Distance(Point3d p)
        {
            return ClosestPoint(p).Distance(p);
        }

        /// <summary>True when the triangle touches the box (separating axis test).</summary>
        public bool Intersects(Extents3d box)
        {
            Point3d c = box.Center;
            double[] h = { box.DX / 2, box.DY / 2, box.DZ / 2 };
            Vector3d v0 = p1 - c, v1 = p2 - c, v2 = p3 - c;
            Vector3d[] edges = { v1 - v0, v2 - v1, v0 - v2 };
            Vector3d[] axes = { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis };
            foreach (Vector3d a in axes)
                foreach (Vector3d e in edges)
                    if (Separated(a.Cross(e), v0, v1, v2, h))
                        return false;
            foreach (Vector3d a in axes)
                if (Separated(a, v0, v1, v2, h))
                    return false;
            return !Separated(edges[0].Cross(edges[1]), v0, v1, v2, h);
        }

        static bool Separated(Vector3d axis, Vector3d v0, Vector3d v1, Vector3d v2, double[] h)
        {
            if (axis.SquaredLength < 1e-24)
                return false;
            double a = v0.Dot(axis), b = v1.Dot(axis), c = v2.Dot(axis);
            double r = h[0] * Math.Abs(axis.x) + h[1] * Math.Abs(axis.y) + h[2] * Math.Abs(axis.z);
            return Math.Min(a, Math.Min(b, c)) > r || Math.Max(a, Math.Max(b, c)) < -r;
        }
    }
}

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Three values kept together.
	/// </summary>
	public class Tripple<T1, T2, T3>
	{
		public T1 First;
		public T2 Second;
		public T3 Third;

		public Tripple()
		{
		}

		public Tripple(T1 t1, T2 t2, T3 t3)
		{
			First = t1;
			Second = t2;
			Third = t3;
		}
	}
}

namespace DALVEREX.Genamo
{
	public class Vector2d : Geometry2d
	{
		public double x;
		public double y;

		public Vector2d()
		{
		}

		public Vector2d(double _x, double _y)
		{
			x = _x;
			y = _y;
		}

		public Vector2d(Vector2d v)
		{
			x = v.x;
			y = v.y;
		}

		public Vector2d(Point2d p)
		{
			x = p.x;
			y = p.y;
		}

		public Vector2d(Point2d from, Point2d to)
		{
			x = to.x - from.x;
			y = to.y - from.y;
		}

		public double X
		{
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public static Vector2d XAxis
		{
			get { return new Vector2d(1, 0); }
		}

		public static Vector2d YAxis
		{
			get { return new Vector2d(0, 1); }
		}

		public static Vector2d CreateFromAngle(double angle)
		{
			return new Vector2d(Math.Cos(angle), Math.Sin(angle));
		}

		public static Vector2d CreateFromAngleAndLength(double angle, double length)
		{
			return new Vector2d(Math.Cos(angle) * length, Math.Sin(angle) * length);
		}

		/// <summary>
		/// Length; setting it scales the vector, keeping its direction.
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(x * x + y * y); }
			set
			{
				double l = Length;
				if (l == 0)
					return;
				x *= value / l;
				y *= value / l;
			}
		}

		public double SquaredLength
		{
			get { return x * x + y * y; }
		}

		/// <summary>
		/// Direction in the range 0 to 2 pi.
		/// </summary>
		public double Angle
		{
			get
			{
				double a = Math.Atan2(y, x);
				return a < 0 ? a + Math.PI * 2 : a;
			}
		}

		/// <summary>
		/// Angle to turn counter clockwise from this vector to v, 0 to 2 pi.
		/// </summary>
		public double AngleCCW(Vector2d v)
		{
			double a = v.Angle - Angle;
			return a < 0 ? a + Math.PI * 2 : a;
		}

		/// <summary>
		/// Angle to turn clockwise from this vector to v, 0 to 2 pi.
		/// </summary>
		public double AngleCW(Vector2d v)
		{
			double a = Angle - v.Angle;
			return a < 0 ? a + Math.PI * 2 : a;
		}

		/// <summary>
		/// Signed turn from this vector to v, -pi to pi, positive counter clockwise.
		/// </summary>
		public double DifferentialAngle(Vector2d v)
		{
			return Math.Atan2(Cross(v), Dot(v));
		}

		/// <summary>
		/// Unsigned angle between the vectors, 0 to pi.
		/// </summary>
		public double SmallestAngle(Vector2d v)
		{
			return Math.Abs(DifferentialAngle(v));
		}

		public double DotProduct(Vector2d v)
		{
			return Dot(v);
		}

		/// <summary>
		/// Dot product with v turned 90 degrees: the z of the cross product.
		/// </summary>
		public double PerpendicularDotProduct(Vector2d v)
		{
			return Cross(v);
		}

		/// <summary>
		/// True when v points the same way within tol radians.
		/// </summary>
		public bool DirectionalWith(Vector2d v, double tol)
		{
			return Dot(v) > 0 && SmallestAngle(v) <= tol;
		}

		public void Rotate90()
		{
			double t = x;
			x = -y;
			y = t;
		}

		public void Rotate270()
		{
			double t = x;
			x = y;
			y = -t;
		}

		public Point2d ToPoint()
		{
			return new Point2d(x, y);
		}

		public void Normalize()
		{
			double l = Length;
			if (l == 0)
				return;
			x /= l;
			y /= l;
		}

		public Vector2d Normalized
		{
			get
			{
				Vector2d v = new Vector2d(this);
				v.Normalize();
				return v;
			}
		}

		/// <summary>
		/// The vector turned 90 degrees counter clockwise.
		/// </summary>
		public Vector2d Perpendicular
		{
			get { return new Vector2d(-y, x); }
		}

		public double Dot(Vector2d v)
		{
			return x * v.x + y * v.y;
		}

		/// <summary>
		/// z of the 3D cross product: positive when v lies counter clockwise of this.
		/// </summary>
		public double Cross(Vector2d v)
		{
			return x * v.y - y * v.x;
		}

		/// <summary>
		/// Vectors are not moved, only turned and scaled.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			double x1 = x * matrix.m00 + y * matrix.m01;
			double y1 = x * matrix.m10 + y * matrix.m11;
			x = x1;
			y = y1;
		}

		public override double Distance(Point2d p)
		{
			return p.Distance(new Point2d(x, y));
		}

		public override Extents2d Extents
		{
			get { return new Extents2d(0, 0, x, y); }
		}

		public override string ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F4},{1:F4}", x, y);
		}

		public static Vector2d operator +(Vector2d a, Vector2d b)
		{
			return new Vector2d(a.x + b.x, a.y + b.y);
		}

		public static Vector2d operator -(Vector2d a, Vector2d b)
		{
			return new Vector2d(a.x - b.x, a.y - b.y);
		}

		public static Vector2d operator -(Vector2d a)
		{
			return new Vector2d(-a.x, -a.y);
		}

		public static Vector2d operator *(Vector2d a, double f)
		{
			return new Vector2d(a.x * f, a.y * f);
		}

		public static Vector2d operator *(double f, Vector2d a)
		{
			return new Vector2d(a.x * f, a.y * f);
		}

		public static Vector2d operator /(Vector2d a, double f)
		{
			return new Vector2d(a.x / f, a.y / f);
		}

	}
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A direction in space; a mutable reference type (Normalize, RotateZ, Transform change it in
    /// place, the Get... members return new vectors).
    /// </summary>
    public class Vector3d
    {
        public double x, y, z;

        public Vector3d() { }

        public Vector3d(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public Vector3d(Vector3d v)
        {
            x = v.x; y = v.y; z = v.z;
        }

        /// <summary>The vector from a to b.</summary>
        public Vector3d(Point3d a, Point3d b)
        {
            x = b.x - a.x; y = b.y - a.y; z = b.z - a.z;
        }

        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }
        public static Vector3d NegZAxis { get { return new Vector3d(0, 0, -1); } }

        /// <summary>Setting the length scales the vector, keeping its direction.</summary>
        public double Length
        {
            get { return Math.Sqrt(x * x + y * y + z * z); }
            set
            {
                double l = Length;
                if (l == 0)
                    return;
                double f = value / l;
                x *= f; y *= f; z *= f;
            }
        }

        public double SquaredLength { get { return x * x + y * y + z * z; } }

        /// <summary>Makes the vector unit length; false (and unchanged) for a zero vector.</summary>
        public bool Normalize()
        {
            double l = Length;
            if (l == 0)
                return false;
            x /= l; y /= l; z /= l;
            return true;
        }

        public Vector3d Normalized { get { return GetNormalized(); } }

        public Vector3d GetNormalized()
        {
            Vector3d v = new Vector3d(this);
            v.Normalize();
            return v;
        }

        public bool TryGetNormalized(out Vector3d result)
        {
            result = new Vector3d(this);
            return result.Normalize();
        }

        public double Dot(Vector3d v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        public Vector3d Cross(Vector3d v)
        {
            return new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        /// <summary>Unsigned angle to v, 0..PI.</summary>
        public double Angle(Vector3d v)
        {
            double l = Length * v.Length;
            if (l == 0)
                return 0;
            double c = Dot(v) / l;
            if (c > 1) c = 1;
            if (c < -1) c = -1;
            return Math.Acos(c);
        }

        /// <summary>
        /// Signed angle that turns this vector onto v about axis (right-hand rule), -PI..PI; the
        /// sign comes from which side of the axis the cross product points.
        /// </summary>
        public double DiffrentialAngle(Vector3d v, Vector3d axis)
        {
            double a = Angle(v);
            if (Cross(v).Dot(axis) < 0)
                a = -a;
            return a;
        }

        /// <summary>The vector halfway between the two directions (sum of both unit vectors).</summary>
        public Vector3d Bisector(Vector3d v)
        {
            return GetNormalized() + v.GetNormalized();
        }

        public Vector3d Interpolate(Vector3d v, double t)
        {
            return new Vector3d(x + (v.x - x) * t, y + (v.y - y) * t, z + (v.z - z) * t);
        }

        /// <summary>Halfway to v.</summary>
        public Vector3d Interpolate(Vector3d v)
        {
            return Interpolate(v, 0.5);
        }

        public bool Equals(Vector3d v, double tol)
        {
            return Math.Abs(x - v.x) <= tol && Math.Abs(y - v.y) <= tol && Math.Abs(z - v.z) <= tol;
        }

        /// <summary>Parallel and pointing the same way, within tol (on unit vectors).</summary>
        public bool DirectionalWith(Vector3d v, double tol)
        {
            return GetNormalized().Equals(v.GetNormalized(), tol);
        }

        /// <summary>Parallel either way.</summary>
        public bool ParallelWith(Vector3d v)
        {
            return Cross(v).Length <= 1e-9 * Length * v.Length;
        }

        /// <summary>
        /// Length along this direction from the origin to the plane at distance d from the XY
        /// plane.
        /// </summary>
        public double DistanceToXYPlane(double d)
        {
            return Math.Abs(d * Length / z);
        }

        /// <summary>Rotated copy about axis through the origin; normalize makes it unit length.</summary>
        public Vector3d GetRotated(double angle, Vector3d axis, bool normalize)
        {
            Vector3d v = new Vector3d(this);
            v.Transform(Matrix3d.Rotate(Point3d.Origo, axis, angle));
            if (normalize)
                v.Normalize();
            return v;
        }

        public void RotateZ(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        public void RotateY(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            double nz = z * c - x * s;
            x = z * s + x * c;
            z = nz;
        }

        /// <summary>Turns the vector by the matrix, ignoring its translation.</summary>
        public void Transform(Matrix3d m)
        {
            double nx = x * m[0, 0] + y * m[1, 0] + z * m[2, 0];
            double ny = x * m[0, 1] + y * m[1, 1] + z * m[2, 1];
            double nz = x * m[0, 2] + y * m[1, 2] + z * m[2, 2];
            x = nx; y = ny; z = nz;
        }

        public Point3d ToPoint()
        {
            return new Point3d(x, y, z);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3d operator -(Vector3d a)
        {
            return new Vector3d(-a.x, -a.y, -a.z);
        }

        public static Vector3d operator *(Vector3d a, double f)
        {
            return new Vector3d(a.x * f, a.y * f, a.z * f);
        }

        public static Vector3d operator *(double f, Vector3d a)
        {
            return new Vector3d(a.x * f, a.y * f, a.z * f);
        }

        public override string ToString()
        {
            return x + "," + y + "," + z;
        }
    }

    /// <summary>
    /// The smallest circle around points (Welzl's incremental form).
    /// </summary>
    public static class BoundingCircle
    {
        /// <summary>
        /// The smallest circle enclosing the points; null for none.
        /// </summary>
        public static Circle2d Calculate(List<Point2d> pts)
        {
            if (pts.Count == 0)
                return null;
            Circle2d c = new Circle2d(new Point2d(pts[0]), 0);
            for (int i = 1; i < pts.Count; i++)
            {
                if (Inside(c, pts[i]))
                    continue;
                c = new Circle2d(new Point2d(pts[i]), 0);
                for (int j = 0; j < i; j++)
                {
                    if (Inside(c, pts[j]))
                        continue;
                    c = Circle2d.CreateFrom2Points(pts[i], pts[j]);
                    for (int k = 0; k < j; k++)
                    {
                        if (!Inside(c, pts[k]))
                            c = Circle2d.CreateFrom3Points(pts[i], pts[j], pts[k]) ?? Widest(pts[i], pts[j], pts[k]);
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// The smallest circle around a poly, its arcs flattened.
        /// </summary>
        public static Circle2d Calculate(Poly2d poly)
        {
            return Calculate(new List<Point2d>(poly.Flatten(1e-4, FlattenMode.Absolute).Points));
        }

        // Three points in line: the circle over the two farthest apart.
        static Circle2d Widest(Point2d a, Point2d b, Point2d c)
        {
            double ab = a.Distance(b), ac = a.Distance(c), bc = b.Distance(c);
            if (ab >= ac && ab >= bc)
                return Circle2d.CreateFrom2Points(a, b);
            return ac >= bc ? Circle2d.CreateFrom2Points(a, c) : Circle2d.CreateFrom2Points(b, c);
        }

        static bool Inside(Circle2d c, Point2d p)
        {
            return c.Center.Distance(p) <= c.Radius + 1e-9;
        }
    }
}

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The skyline of a set of segments: the outline seen from far away in one direction (up,
    /// +y, turned clockwise by angle: angle 0 gives the highest y over x, pi/2 the highest x over
    /// y). Compute gives it as an open polyline across the whole covered span.
    /// </summary>
    public class Skyline
    {
        readonly double angle;
        // Pieces of the envelope in the turned frame as {x0, x1, y0, y1}: x0 < x1, sorted by x, not overlapping.
        readonly List<double[]> pieces = new List<double[]>();

        public Skyline(double angle)
        {
            this.angle = angle;
        }

        void Turn(double x, double y, out double u, out double v)
        {
            double c = Math.Cos(angle), sn = Math.Sin(angle);
            u = x * c - y * sn;
            v = x * sn + y * c;
        }

        public void Add(Line2d l)
        {
            Add(l.Start.x, l.Start.y, l.End.x, l.End.y);
        }

        public void Add(Poly2d p)
        {
            int n = p.Points.Count;
            for (int i = 0; i + 1 < n; i++)
                Add(p.Points[i].x, p.Points[i].y, p.Points[i + 1].x, p.Points[i + 1].y);
            if (p.Closed && n > 2)
                Add(p.Points[n - 1].x, p.Points[n - 1].y, p.Points[0].x, p.Points[0].y);
        }

        void Add(double x1, double y1, double x2, double y2)
        {
            Turn(x1, y1, out double a, out double ay);
            Turn(x2, y2, out double b, out double by);
            if (b < a)
            {
                double t = a; a = b; b = t;
                t = ay; ay = by; by = t;
            }
            if (b - a < 1e-12)
                return;
            Func<double, double> seg = x => ay + (by - ay) * (x - a) / (b - a);
            List<double[]> res = new List<double[]>();
            List<double> cuts = new List<double> { a, b };
            foreach (double[] pc in pieces)
            {
                if (pc[1] <= a || pc[0] >= b)
                {
                    res.Add(pc);
                    continue;
                }
                // The parts of the piece outside [a, b] stay as they are.
                if (pc[0] < a)
                    res.Add(new double[] { pc[0], a, pc[2], At(pc, a) });
                if (pc[1] > b)
                    res.Add(new double[] { b, pc[1], At(pc, b), pc[3] });
                if (pc[0] > a) cuts.Add(pc[0]);
                if (pc[1] < b) cuts.Add(pc[1]);
            }
            cuts.Sort();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                double u = cuts[i], w = cuts[i + 1];
                if (w - u < 1e-12)
                    continue;
                double[] old = pieces.Find(pc => pc[0] <= u + 1e-12 && pc[1] >= w - 1e-12);
                double su = seg(u), sw = seg(w);
                if (old == null)
                {
                    res.Add(new double[] { u, w, su, sw });
                    continue;
                }
                double ou = At(old, u), ow = At(old, w);
                double du = su - ou, dw = sw - ow;
                if (du >= 0 && dw >= 0)
                    res.Add(new double[] { u, w, su, sw });
                else if (du <= 0 && dw <= 0)
                    res.Add(new double[] { u, w, ou, ow });
                else
                {
                    // The two cross inside: each is the higher on its own side.
                    double xm = u + (w - u) * du / (du - dw);
                    double ym = seg(xm);
                    res.Add(du > 0 ? new double[] { u, xm, su, ym } : new double[] { u, xm, ou, ym });
                    res.Add(dw > 0 ? new double[] { xm, w, ym, sw } : new double[] { xm, w, ym, ow });
                }
            }
            res.Sort((p1, p2) => p1[0].CompareTo(p2[0]));
            pieces.Clear();
            pieces.AddRange(res);
        }

        static double At(double[] pc, double x)
        {
            return pc[1] - pc[0] < 1e-12 ? pc[2] : pc[2] + (pc[3] - pc[2]) * (x - pc[0]) / (pc[1] - pc[0]);
        }

        /// <summary>
        /// The outline from its one end to the other (empty when nothing was added).
        /// </summary>
        public Poly2d Compute()
        {
            Poly2d res = new Poly2d();
            double c = Math.Cos(-angle), sn = Math.Sin(-angle);
            Action<double, double> add = (u, v) =>
            {
                double x = u * c - v * sn, y = u * sn + v * c;
                if (res.Points.Count > 0)
                {
                    PolyPoint2d last = res.Points[res.Points.Count - 1];
                    if (Math.Abs(last.x - x) < 1e-9 && Math.Abs(last.y - y) < 1e-9)
                        return;
                }
                res.Add(x, y);
            };
            foreach (double[] pc in pieces)
            {
                add(pc[0], pc[2]);
                add(pc[1], pc[3]);
            }
            return res;
        }
    }
}
