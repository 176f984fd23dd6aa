using System;
using System.Collections.Generic;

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
