using System;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// A polygon edge: a straight line (Bulge 0) or a circular arc from Start to End. Bulge is tan
	/// of a quarter of the swept angle; positive turns counter clockwise.
	/// </summary>
	public class Arc2d : Geometry2d
	{
		public Point2d Start;
		public Point2d End;
		public double Bulge;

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
		public static Arc2d CreateCRAA(Point2d center, double radius, double startangle, double endangle, Direction dir)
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
		public static Arc2d CreateCSE(Point2d center, Point2d start, Point2d end, Direction dir)
		{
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
			get { return Bulge < 0 ? Direction.CW : Direction.CCW; }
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

		public Point2d Midpoint
		{
			get { return PointAt(0.5); }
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
		/// Signed area between the chord and the arc, positive when it lies left of the chord
		/// direction (a counter clockwise bulge).
		/// </summary>
		public double SegmentArea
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
		public bool InsideSegment(Point2d p)
		{
			if (Linear)
				return false;
			if (Center.Distance(p) >= Radius)
				return false;
			double cross = (End.x - Start.x) * (p.y - Start.y) - (End.y - Start.y) * (p.x - Start.x);
			// a counter clockwise arc lies right of its chord
			return Bulge > 0 ? cross < 0 : cross > 0;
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
		public Poly2d Flatten(double tol, FlattenMode mode)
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
