namespace DALVEREX.Genamo
{
	/// <summary>
	/// Base of the 2D geometry: everything can be transformed in place and has extents.
	/// </summary>
	public abstract class Geometry2d
	{
		public abstract void Transform(Matrix2d matrix);

		public abstract Extents2d Extents { get; }

		public void Translate(double dx, double dy)
		{
			Transform(Matrix2d.CreateTranslation(dx, dy));
		}

		public void Scale(double factor)
		{
			Transform(Matrix2d.CreateScaling(factor));
		}

		public void Rotate(double radians, Point2d origo)
		{
			Transform(Matrix2d.CreateRotation(radians, origo));
		}
	}
}
