using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The edges of many outlines, gridded over an area, to test whether a new outline crosses any
    /// of them. DrawArc and DrawPoint are debug hooks its callers set; the test draws nothing.
    /// </summary>
    public class CollisionGrid2d
    {
        public static DrawPointDelegate DrawPoint;
        public static DrawArcDelegate DrawArc;

        private GeometryGrid2d<Arc2d> grid;

        /// <summary>count is the expected number of outlines; the grid gets about 4 cells per outline.</summary>
        public CollisionGrid2d(Extents2d extents, int count)
        {
            int n = Math.Max(4, Math.Min(256, (int)Math.Ceiling(2 * Math.Sqrt(Math.Max(1, count)))));
            grid = new GeometryGrid2d<Arc2d>(extents, n, n);
        }

        public void Add(Poly2d p)
        {
            for (int i = 0; i < p.EdgeCount; i++)
                grid.Add(p.Arc(i));
        }

        /// <summary>True when an edge of p crosses or touches an edge added before.</summary>
        public bool Overlaps(Poly2d p)
        {
            for (int i = 0; i < p.EdgeCount; i++)
            {
                Arc2d a = p.Arc(i);
                foreach (Arc2d b in grid.Collect(a.Extents))
                {
                    List<Point2d> pts = Intersect2d.ArcArc(a, b);
                    if (pts.Count > 0)
                        return true;
                }
            }
            return false;
        }
    }
}
