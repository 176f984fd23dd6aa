using System;

namespace DALVEREX.Genamo
{
	public class Line2d : Geometry2d
	{
		public Point2d Start;
		public Point2d End;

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

		public double Length
		{
			get { return Start.Distance(End); }
		}

		/// <summary>
		/// The line as a region of one open polygon; a line needs no flattening, so acc is unused.
		/// </summary>
		public Region2d ToRegion(double acc)
		{
			Poly2d p = new Poly2d();
			p.Add(Start);
			p.Add(End);
			return new Region2d(p);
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
