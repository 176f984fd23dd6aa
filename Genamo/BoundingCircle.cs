using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// The smallest circle around points (Welzl's incremental form).
    /// </summary>
    public static class BoundingCircle
    {
        /// <summary>
        /// The smallest circle enclosing the points; null for none.
        /// </summary>
        public static Circle2d Calculate(List<Point2d> pts)
        {
            if (pts.Count == 0)
                return null;
            Circle2d c = new Circle2d(new Point2d(pts[0]), 0);
            for (int i = 1; i < pts.Count; i++)
            {
                if (Inside(c, pts[i]))
                    continue;
                c = new Circle2d(new Point2d(pts[i]), 0);
                for (int j = 0; j < i; j++)
                {
                    if (Inside(c, pts[j]))
                        continue;
                    c = Circle2d.CreateFrom2Points(pts[i], pts[j]);
                    for (int k = 0; k < j; k++)
                    {
                        if (!Inside(c, pts[k]))
                            c = Circle2d.CreateFrom3Points(pts[i], pts[j], pts[k]) ?? Widest(pts[i], pts[j], pts[k]);
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// The smallest circle around a poly, its arcs flattened.
        /// </summary>
        public static Circle2d Calculate(Poly2d poly)
        {
            return Calculate(new List<Point2d>(poly.Flatten(1e-4, FlattenMode.Absolute).Points));
        }

        // Three points in line: the circle over the two farthest apart.
        static Circle2d Widest(Point2d a, Point2d b, Point2d c)
        {
            double ab = a.Distance(b), ac = a.Distance(c), bc = b.Distance(c);
            if (ab >= ac && ab >= bc)
                return Circle2d.CreateFrom2Points(a, b);
            return ac >= bc ? Circle2d.CreateFrom2Points(a, c) : Circle2d.CreateFrom2Points(b, c);
        }

        static bool Inside(Circle2d c, Point2d p)
        {
            return c.Center.Distance(p) <= c.Radius + 1e-9;
        }
    }
}
