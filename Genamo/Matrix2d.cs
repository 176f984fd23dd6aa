using System;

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
