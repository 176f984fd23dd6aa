using System;
using System.Collections.Generic;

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
