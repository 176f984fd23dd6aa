using System;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Ellipse or elliptic arc, kept as center and two conjugate half axes so that any affine
	/// transform keeps it exact: P(t) = Center + XAxis cos t + YAxis sin t, t from StartParam to
	/// EndParam counter clockwise.
	/// </summary>
	public class Ellipse2d : Geometry2d
	{
		public Point2d Center;
		public Vector2d XAxis;
		public Vector2d YAxis;
		public double StartParam;
		public double EndParam;

		public Ellipse2d(Point2d center, double xradius, double yradius, double rotation)
			: this(center, xradius, yradius, rotation, 0, Math.PI * 2)
		{
		}

		/// <summary>
		/// Elliptic arc from startangle to endangle, the angles of the end points seen from the
		/// center in the ellipse's own (unrotated) frame.
		/// </summary>
		public Ellipse2d(Point2d center, double xradius, double yradius, double rotation, double startangle, double endangle)
		{
			Center = new Point2d(center);
			XAxis = Vector2d.CreateFromAngleAndLength(rotation, xradius);
			YAxis = Vector2d.CreateFromAngleAndLength(rotation + Math.PI / 2, yradius);
			StartParam = Math.Atan2(Math.Sin(startangle) / yradius, Math.Cos(startangle) / xradius);
			EndParam = Math.Atan2(Math.Sin(endangle) / yradius, Math.Cos(endangle) / xradius);
			if (endangle - startangle >= Math.PI * 2)
				EndParam = StartParam + Math.PI * 2;
			while (EndParam <= StartParam)
				EndParam += Math.PI * 2;
		}

		public Point2d PointAt(double t)
		{
			return new Point2d(Center.x + XAxis.x * Math.Cos(t) + YAxis.x * Math.Sin(t), Center.y + XAxis.y * Math.Cos(t) + YAxis.y * Math.Sin(t));
		}

		public bool IsFull
		{
			get { return EndParam - StartParam >= Math.PI * 2 - 1e-12; }
		}

		/// <summary>
		/// The ellipse as straight segments within acc; a full ellipse gives a closed polygon.
		/// </summary>
		public Poly2d Flatten(double acc)
		{
			Poly2d p = Calc.Flatten(StartParam, EndParam, acc, PointAt);
			if (IsFull)
			{
				p.Points.RemoveAt(p.NodeCount - 1);
				p.Closed = true;
			}
			return p;
		}

		public override void Transform(Matrix2d matrix)
		{
			Center.Transform(matrix);
			XAxis.Transform(matrix);
			YAxis.Transform(matrix);
			if (matrix.IsMirroring())
			{
				// keep the arc counter clockwise: run the parameter the other way
				YAxis = -YAxis;
				double s = StartParam;
				StartParam = -EndParam;
				EndParam = -s;
			}
		}

		public override Extents2d Extents
		{
			get { return Flatten(Math.Max(XAxis.Length, YAxis.Length) * 1e-4).Extents; }
		}
	}
}
