using System;
using System.Collections.Generic;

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
