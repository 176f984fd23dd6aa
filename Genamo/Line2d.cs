using System;
using System.Collections.Generic;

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
