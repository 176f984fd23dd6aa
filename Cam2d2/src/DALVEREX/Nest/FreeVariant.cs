/*
 * Builds one rotation of a region: rotates it, moves its bounding box to the origin and rasterizes
 * it into a SpanGrid, keeping the combined matrix, the centroid cell and the resulting box.
 */
using DALVEREX.Genamo;
using System.Drawing;

namespace DALVEREX.Nest
{
	public class FreeVariant
	{
		public SpanGrid g;
		public Point cg = new Point (0, 0);
		// matrix that was applied on the initial grid
		public Matrix2d mat = new Matrix2d();
		// the axis-aligned bounding box
		public Extents2d bbox = new Extents2d();

		public FreeVariant() {}

		public FreeVariant(Region2d geometry, double rot, double gridsize)
		{
			Region2d reg = new Region2d(geometry);

			reg.Rotate(rot);
			Extents2d bb = reg.Extents;
			reg.Translate(-bb.Left, -bb.Bottom);
			mat = Matrix2d.CreateRotation(rot) * Matrix2d.CreateTranslation(-bb.Left, -bb.Bottom);
			g = new SpanGrid(reg.Polys, gridsize);
			cg = g.Centroid();
			bbox = reg.Extents;
		}

		/// <summary>
		/// Converts the centroid cell to world coordinates through the grid.
		/// </summary>
		public Point2d Centroid
		{
			get
			{
				Point2d pt = new Point2d();
				g.GridToWorld(cg.X, cg.Y, out pt.x, out pt.y);
				return pt;
			}
		}
	}
}
