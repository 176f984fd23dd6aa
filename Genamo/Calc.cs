using System;
using System.Collections.Generic;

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
		public const double TOL0001 = 0.0001;
		public const double D6 = 1e-6;

		public static double D2R(double degrees)
		{
			return degrees * Deg2Rad;
		}

		public static double Clamp(double v, double min, double max)
		{
			return v < min ? min : v > max ? max : v;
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
		public static double AngularDifferance(double a1, double a2, Direction dir)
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

		/// <summary>
		/// x where the infinite line through p1 and p2 reaches height y.
		/// </summary>
		public static double GetX(Point2d p1, Point2d p2, double y)
		{
			return p1.x + (y - p1.y) * (p2.x - p1.x) / (p2.y - p1.y);
		}

		/// <summary>
		/// A point on the bisector of the corner a-p-b, at unit distance from p.
		/// </summary>
		public static Point2d Bisect(Point2d p, Point2d a, Point2d b)
		{
			Vector2d v = (a - p).Normalized + (b - p).Normalized;
			if (v.Length < 1e-12)
				v = (a - p).Normalized.Perpendicular;
			v.Normalize();
			return p + v;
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
		/// Distance from p to the segment a-b.
		/// </summary>
		public static double SegmentDistance(Point2d p, Point2d a, Point2d b)
		{
			double dx = b.x - a.x, dy = b.y - a.y;
			double l2 = dx * dx + dy * dy;
			double t = l2 == 0 ? 0 : ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2;
			t = Math.Max(0, Math.Min(1, t));
			return p.Distance(new Point2d(a.x + dx * t, a.y + dy * t));
		}
	}
}
