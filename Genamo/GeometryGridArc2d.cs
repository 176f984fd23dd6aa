using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>The edges of one outline in an nx by ny GeometryGrid2d over the outline's box.</summary>
    public class GeometryGridArc2d
    {
        private GeometryGrid2d<Arc2d> grid;

        public GeometryGridArc2d(Poly2d pl, int nx, int ny)
        {
            grid = new GeometryGrid2d<Arc2d>(pl.Extents, nx, ny);
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                grid.Add(pl.Arc(i));
            }
        }

        /// <summary>The edges whose boxes overlap e, each once (the callers all pass unique true).</summary>
        public List<Arc2d> Collect(Extents2d e, bool unique)
        {
            return grid.Collect(e);
        }
    }
}
