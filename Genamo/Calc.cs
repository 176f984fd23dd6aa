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
