namespace DALVEREX.Genamo
{
	/// <summary>
	/// Base of the 2D geometry: everything can be transformed in place, has extents and a
	/// distance to a point, and carries a Tag for the caller's own data.
	/// </summary>
	public abstract class Geometry2d : IExtents2d
	{
		public object Tag;

		public abstract void Transform(Matrix2d matrix);

		public abstract Extents2d Extents { get; }

		public abstract double Distance(Point2d p);

		/// <summary>
		/// The geometry as a polygon; kinds without an outline have none.
		/// </summary>
		public virtual Poly2d ToPoly()
		{
			throw new System.NotSupportedException(GetType().Name + " has no polygon form");
		}

		public void Translate(double dx, double dy)
		{
			Transform(Matrix2d.CreateTranslation(dx, dy));
		}

		public void Translate(Vector2d v)
		{
			Transform(Matrix2d.CreateTranslation(v.x, v.y));
		}

		public void Scale(double factor)
		{
			Transform(Matrix2d.CreateScaling(factor));
		}

		public void Scale(double factor, Point2d origo)
		{
			Transform(Matrix2d.CreateScaling(factor, origo));
		}

		public void Rotate(double radians)
		{
			Transform(Matrix2d.CreateRotation(radians));
		}

		public void Rotate(double radians, Point2d origo)
		{
			Transform(Matrix2d.CreateRotation(radians, origo));
		}

		/// <summary>
		/// Mirrors in the line through p1 and p2.
		/// </summary>
		public void Mirror(Point2d p1, Point2d p2)
		{
			Transform(Matrix2d.CreateMirroring(p1, p2));
		}
	}
}
