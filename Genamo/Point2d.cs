using System;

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
