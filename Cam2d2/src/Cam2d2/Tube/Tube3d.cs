using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2.Tube
{
	/// <summary>
	/// The faces of a tube as flat quads: the tube's contour, flattened, swept along z from 0 to
	/// the tube's length (EntityTube.BodyQuads). Each quad is tagged with the index of its contour
	/// segment; quads 0-1 lie at z 0 and 2-3 at the far end.
	/// </summary>
	public class Tube3d
	{
		/// <summary>
		/// The flattening tolerance as a part of the contour's smaller extent: 0.1 for a tube
		/// 100 wide.
		/// </summary>
		private const double FlattenTolerance = 0.001;

		public List<Quad3d> BodyQuads;
		/// <summary>
		/// The ends of the tube's axis, at z 0 and at the tube's length; they move with Transform.
		/// </summary>
		public Point3d Start, End;

		/// <summary>
		/// With splitAtStart the faces start where the ray at angle 0 meets the contour, as the
		/// tube's features measure their angles from there; otherwise they start at the contour's
		/// own start.
		/// </summary>
		public Tube3d(EntityTube tube, bool splitAtStart)
		{
			BodyQuads = tube.BodyQuads(FlattenTolerance, 0.0, splitAtStart);
			Start = new Point3d(0, 0, 0);
			End = new Point3d(0, 0, tube.Length);
		}

		public void Transform(Matrix3d m)
		{
			foreach (Quad3d q in BodyQuads)
			{
				for (int i = 0; i < 4; i++)
					q[i].Transform(m);
			}
			Start.Transform(m);
			End.Transform(m);
		}

		/// <summary>
		/// The flattened contour as a closed poly whose node i carries, in its Tag, the quad of
		/// the segment that starts there.
		/// </summary>
		public Poly2d GetContourPolyTaggedWithQuads()
		{
			Poly2d res = new Poly2d();
			foreach (Quad3d q in BodyQuads)
			{
				res.Add(new Point2d(q[0].x, q[0].y));
				res.Points[res.NodeCount - 1].Tag = q;
			}
			res.Closed = true;
			return res;
		}
	}
}
