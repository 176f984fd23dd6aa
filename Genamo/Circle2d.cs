using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	public class Circle2d : Geometry2d, ICircular2d
	{
		public Point2d Center { get; set; }
		public double Radius { get; set; }

		public Circle2d() : this(0, 0, 0)
		{
		}

		public Circle2d(double x, double y, double radius)
		{
			Center = new Point2d(x, y);
			Radius = radius;
		}

		public Circle2d(Point2d center, double radius)
		{
			Center = new Point2d(center);
			Radius = radius;
		}

		public Circle2d(Circle2d c) : this(c.Center, c.Radius)
		{
			Tag = c.Tag;
		}

		/// <summary>
		/// The circle with p1 and p2 at the ends of a diameter.
		/// </summary>
		public static Circle2d CreateFrom2Points(Point2d p1, Point2d p2)
		{
			return new Circle2d(p1.Midpoint(p2), p1.Distance(p2) / 2);
		}

		/// <summary>
		/// The circle through three points; null when they are in line.
		/// </summary>
		public static Circle2d CreateFrom3Points(Point2d p1, Point2d p2, Point2d p3)
		{
			double bx = p2.x - p1.x, by = p2.y - p1.y, cx = p3.x - p1.x, cy = p3.y - p1.y;
			double d = 2 * (bx * cy - by * cx);
			if (Math.Abs(d) < 1e-18)
				return null;
			double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			Point2d c = new Point2d(p1.x + (cy * b2 - by * c2) / d, p1.y + (bx * c2 - cx * b2) / d);
			return new Circle2d(c, c.Distance(p1));
		}

		/// <summary>
		/// The circle fitted to the points: the algebraic fit refined by Gauss-Newton steps on the
		/// distances to the rim, at most maxiter of them, until a step moves less than tol.
		/// </summary>
		public static Circle2d LeastSquareFit(List<Point2d> pts, int maxiter, double tol)
		{
			int n = pts.Count;
			double mx = 0, my = 0;
			foreach (Point2d p in pts) { mx += p.x; my += p.y; }
			mx /= n;
			my /= n;
			// algebraic (Kasa) fit about the mean
			double suu = 0, suv = 0, svv = 0, suuu = 0, svvv = 0, suvv = 0, svuu = 0;
			foreach (Point2d p in pts)
			{
				double u = p.x - mx, v = p.y - my;
				suu += u * u; suv += u * v; svv += v * v;
				suuu += u * u * u; svvv += v * v * v; suvv += u * v * v; svuu += v * u * u;
			}
			double det = suu * svv - suv * suv;
			double cx = mx, cy = my;
			if (Math.Abs(det) > 1e-30)
			{
				double bu = 0.5 * (suuu + suvv), bv = 0.5 * (svvv + svuu);
				cx = mx + (bu * svv - bv * suv) / det;
				cy = my + (suu * bv - suv * bu) / det;
			}
			double r = 0;
			for (int it = 0; it <= maxiter; it++)
			{
				// mean distance is the best radius for this center; then move the center
				double sr = 0, sdx = 0, sdy = 0;
				foreach (Point2d p in pts)
				{
					double d = Math.Sqrt((p.x - cx) * (p.x - cx) + (p.y - cy) * (p.y - cy));
					sr += d;
					if (d > 0)
					{
						sdx += (cx - p.x) / d;
						sdy += (cy - p.y) / d;
					}
				}
				r = sr / n;
				double nx = mx + r * sdx / n, ny = my + r * sdy / n;
				double step = Math.Abs(nx - cx) + Math.Abs(ny - cy);
				cx = nx;
				cy = ny;
				if (step < tol)
					break;
			}
			return new Circle2d(cx, cy, r);
		}

		public Poly2d Flatten(double tol, FlattenMode mode)
		{
			return ToPoly().Flatten(tol, mode);
		}

		public double Area
		{
			get { return Math.PI * Radius * Radius; }
		}

		public double Length
		{
			get { return Math.PI * 2 * Radius; }
		}

		/// <summary>
		/// True when p lies inside the circle.
		/// </summary>
		public bool Contains(Point2d p)
		{
			return Center.Distance(p) < Radius;
		}

		/// <summary>
		/// Quadrant point idx: 0 at angle 0, then counter clockwise every quarter turn.
		/// </summary>
		public Point2d Quadrant(int idx)
		{
			return Center.Polar(idx * Math.PI / 2, Radius);
		}

		public Point2d ClosestPoint(Point2d p)
		{
			if (p.IsEqualTo(Center, 0))
				return Quadrant(0);
			return Center.Polar(Center.Angle(p), Radius);
		}

		public override double Distance(Point2d p)
		{
			return Math.Abs(Center.Distance(p) - Radius);
		}

		/// <summary>
		/// The point where a line from p touches the circle, on the given side seen from p
		/// looking at the center; null when p is inside.
		/// </summary>
		public Point2d TangentPoint(Point2d p, Side side)
		{
			double d = Center.Distance(p);
			if (d < Radius)
				return null;
			double a = Math.Acos(Radius / d);
			double ang = Center.Angle(p);
			return Center.Polar(side == Side.Left ? ang - a : ang + a, Radius);
		}

		/// <summary>
		/// The lines touching both circles: the outer tangents, then the inner ones when the
		/// circles are apart.
		/// </summary>
		public Line2d[] CommonTangents(Circle2d c)
		{
			List<Line2d> res = new List<Line2d>();
			double d = Center.Distance(c.Center);
			double ang = Center.Angle(c.Center);
			foreach (double r2 in new double[] { c.Radius, -c.Radius })
			{
				double cos = (Radius - r2) / d;
				if (Math.Abs(cos) > 1)
					continue;
				double a = Math.Acos(cos);
				foreach (double s in new double[] { a, -a })
				{
					double n = ang + s;
					Point2d p1 = Center.Polar(n, Radius);
					Point2d p2 = c.Center.Polar(n, r2);
					res.Add(new Line2d(p1, p2));
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// The counter clockwise arcs between the given angles, in angle order around the circle.
		/// </summary>
		public List<Arc2d> Split(List<double> angles)
		{
			List<double> a = new List<double>();
			foreach (double x in angles)
				a.Add(Calc.NormalizeAngle(x));
			a.Sort();
			List<Arc2d> res = new List<Arc2d>();
			for (int i = 0; i < a.Count; i++)
			{
				double a2 = i + 1 < a.Count ? a[i + 1] : a[0] + Math.PI * 2;
				if (a2 - a[i] > 0)
					res.Add(Arc2d.CreateCRAA(Center, Radius, a[i], a2, Direction.CCW));
			}
			return res;
		}

		/// <summary>
		/// The two counter clockwise arcs from angle1 to angle2 and back.
		/// </summary>
		public void Split(double angle1, double angle2, ref Arc2d arc1, ref Arc2d arc2)
		{
			arc1 = Arc2d.CreateCRAA(Center, Radius, angle1, angle2, Direction.CCW);
			arc2 = Arc2d.CreateCRAA(Center, Radius, angle2, angle1, Direction.CCW);
		}

		/// <summary>
		/// The circle as a closed counter clockwise polygon of two half circles, starting at angle 0.
		/// </summary>
		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(Center.x + Radius, Center.y, 1.0);
			p.Add(Center.x - Radius, Center.y, 1.0);
			p.Closed = true;
			return p;
		}

		public Region2d ToRegion(double tol)
		{
			return new Region2d(ToPoly());
		}

		/// <summary>
		/// Only uniform scaling keeps a circle; the radius follows the transformed x axis.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Center.Transform(matrix);
			Radius *= Math.Sqrt(matrix.m00 * matrix.m00 + matrix.m10 * matrix.m10);
		}

		public override Extents2d Extents
		{
			get { return new Extents2d(Center.x - Radius, Center.y - Radius, Center.x + Radius, Center.y + Radius); }
		}
	}
}
