using System;

namespace DALVEREX.Genamo
{
	public class Circle2d : Geometry2d
	{
		public Point2d Center;
		public double Radius;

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

		/// <summary>
		/// The circle as a closed counter clockwise polygon of two half circles, starting at angle 0.
		/// </summary>
		public Poly2d ToPoly()
		{
			Poly2d p = new Poly2d();
			p.Add(Center.x + Radius, Center.y, 1.0);
			p.Add(Center.x - Radius, Center.y, 1.0);
			p.Closed = true;
			return p;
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
