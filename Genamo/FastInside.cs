using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Point-in-region tests against many points: the outlines are flattened once and their edges
    /// kept in an interval tree by height, so a test only counts the edges a horizontal ray from
    /// the point can cross (even-odd, so holes are outside).
    /// </summary>
    public class FastInside
    {
        private IntervalTree<Point2d[]> edges = new IntervalTree<Point2d[]>();

        public FastInside(Region2d reg)
        {
            foreach (Poly2d p in reg.Polys)
            {
                List<Point2d> pts = p.Flatten(1e-4, FlattenMode.Arc).ToPoints();
                for (int i = 0; i < pts.Count; i++)
                {
                    Point2d a = pts[i], b = pts[(i + 1) % pts.Count];
                    edges.Add(new[] { a, b }, System.Math.Min(a.y, b.y), System.Math.Max(a.y, b.y));
                }
            }
            edges.Construct();
        }

        public bool Contains(Point2d p)
        {
            bool inside = false;
            foreach (Point2d[] e in edges.Find(p.y))
                if ((e[0].y > p.y) != (e[1].y > p.y) && p.x < e[0].x + (p.y - e[0].y) / (e[1].y - e[0].y) * (e[1].x - e[0].x))
                    inside = !inside;
            return inside;
        }
    }
}
