using System;

namespace DALVEREX.Genamo
{
	public class Triangle2d : Geometry2d
	{
		public Point2d P1;
		public Point2d P2;
		public Point2d P3;

		public Triangle2d(Point2d p1, Point2d p2, Point2d p3)
		{
			P1 = new Point2d(p1);
			P2 = new Point2d(p2);
			P3 = new Point2d(p3);
		}

		/// <summary>
		/// Weights of the corners that give p as their weighted sum (they add up to 1).
		/// </summary>
		public void GetBarycentricWeights(Point2d p, ref double w1, ref double w2, ref double w3)
		{
			double d = (P2.y - P3.y) * (P1.x - P3.x) + (P3.x - P2.x) * (P1.y - P3.y);
			w1 = ((P2.y - P3.y) * (p.x - P3.x) + (P3.x - P2.x) * (p.y - P3.y)) / d;
			w2 = ((P3.y - P1.y) * (p.x - P3.x) + (P1.x - P3.x) * (p.y - P3.y)) / d;
			w3 = 1 - w1 - w2;
		}

		public bool Inside(Point2d p)
		{
			Side s1 = p.Side(P1, P2, 0), s2 = p.Side(P2, P3, 0), s3 = p.Side(P3, P1, 0);
			bool hasLeft = s1 == Side.Left || s2 == Side.Left || s3 == Side.Left;
			bool hasRight = s1 == Side.Right || s2 == Side.Right || s3 == Side.Right;
			return !(hasLeft && hasRight);
		}

		/// <summary>
		/// Distance to the edges.
		/// </summary>
		public override double Distance(Point2d p)
		{
			return Math.Min(new Line2d(P1, P2).Distance(p), Math.Min(new Line2d(P2, P3).Distance(p), new Line2d(P3, P1).Distance(p)));
		}

		/// <summary>
		/// Distance to the triangle; filled counts points inside as 0 away.
		/// </summary>
		public double Distance(Point2d p, bool filled)
		{
			return filled && Inside(p) ? 0 : Distance(p);
		}

		public override Poly2d ToPoly()
		{
			Poly2d p = new Poly2d(P1, P2, P3);
			p.Closed = true;
			return p;
		}

		public override void Transform(Matrix2d matrix)
		{
			P1.Transform(matrix);
			P2.Transform(matrix);
			P3.Transform(matrix);
		}

		public override Extents2d Extents
		{
			get
			{
				Extents2d e = new Extents2d(P1, P2);
				e.Append(P3);
				return e;
			}
		}
	}
}
