using System;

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
