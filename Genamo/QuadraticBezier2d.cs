namespace DALVEREX.Genamo
{
	/// <summary>
	/// Quadratic Bezier curve from P0 to P2 with control point P1, kept as the equal cubic.
	/// </summary>
	public class QuadraticBezier2d : Bezier2d
	{
		public QuadraticBezier2d(Point2d p0, Point2d p1, Point2d p2)
			: base(p0, new Point2d(p0.x + (p1.x - p0.x) * 2 / 3, p0.y + (p1.y - p0.y) * 2 / 3),
				new Point2d(p2.x + (p1.x - p2.x) * 2 / 3, p2.y + (p1.y - p2.y) * 2 / 3), p2)
		{
		}
	}
}
