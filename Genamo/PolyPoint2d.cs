namespace DALVEREX.Genamo
{
	/// <summary>
	/// A polygon node: the point and the bulge of the edge that starts here (tan of a quarter of
	/// the swept angle, positive counter clockwise, 0 for a straight edge).
	/// </summary>
	public class PolyPoint2d : Point2d
	{
		public double Bulge;

		public PolyPoint2d()
		{
		}

		public PolyPoint2d(double x, double y) : base(x, y)
		{
		}

		public PolyPoint2d(double x, double y, double bulge) : base(x, y)
		{
			Bulge = bulge;
		}

		public PolyPoint2d(Point2d p, double bulge) : base(p)
		{
			Bulge = bulge;
		}

		public PolyPoint2d(Point2d p) : base(p)
		{
		}

		/// <summary>
		/// A copy of the node with its bulge and Tag.
		/// </summary>
		public PolyPoint2d(PolyPoint2d p) : base(p)
		{
			Bulge = p.Bulge;
			Tag = p.Tag;
		}

		/// <summary>
		/// The node's point alone, without the bulge.
		/// </summary>
		public Point2d ToPoint()
		{
			return new Point2d(x, y);
		}
	}
}
