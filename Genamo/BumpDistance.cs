using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// How far outlines can be pushed in a direction before they touch others (arcs flattened to
    /// within 0.001).
    /// </summary>
    public static class BumpDistance
    {
        const double Tol = 0.001;

        /// <summary>
        /// The distance the moving outlines travel along angle (radians) until one touches a
        /// stationary outline; maxdist when nothing is met that close. draw, when set, is shown
        /// the contact point.
        /// </summary>
        public static double Distance(List<Poly2d> moving, List<Poly2d> stationary, double angle, double maxdist, DrawPointDelegate draw = null)
        {
            double ux = Math.Cos(angle), uy = Math.Sin(angle);
            List<Point2d[]> medges = Edges(moving), sedges = Edges(stationary);
            Point2d contact = null;
            double best = maxdist;
            Cast(medges, sedges, ux, uy, ref best, ref contact, false);
            Cast(sedges, medges, -ux, -uy, ref best, ref contact, true);
            if (contact != null && draw != null)
                draw(contact, 1);
            return best;
        }

        private static List<Point2d[]> Edges(List<Poly2d> polys)
        {
            List<Point2d[]> res = new List<Point2d[]>();
            foreach (Poly2d p in polys)
            {
                if (p.NodeCount == 0)
                    continue;
                List<Point2d> pts = p.Flatten(Tol, FlattenMode.Arc).ToPoints();
                int n = p.Closed ? pts.Count : pts.Count - 1;
                for (int i = 0; i < n; i++)
                    res.Add(new[] { pts[i], pts[(i + 1) % pts.Count] });
                if (pts.Count == 1)
                    res.Add(new[] { pts[0], pts[0] });
            }
            return res;
        }

        /// <summary>Casts a ray from every vertex of from along (ux,uy) against the edges of to.</summary>
        private static void Cast(List<Point2d[]> from, List<Point2d[]> to, double ux, double uy, ref double best, ref Point2d contact, bool reversed)
        {
            foreach (Point2d[] fe in from)
                foreach (Point2d v in fe)
                foreach (Point2d[] e in to)
                {
                    // Edges wholly beside the ray's box (from v out to the best distance so far) are passed over.
                    double rx = v.x + ux * best, ry = v.y + uy * best;
                    if (Math.Max(e[0].x, e[1].x) < Math.Min(v.x, rx) - 1e-9 || Math.Min(e[0].x, e[1].x) > Math.Max(v.x, rx) + 1e-9
                        || Math.Max(e[0].y, e[1].y) < Math.Min(v.y, ry) - 1e-9 || Math.Min(e[0].y, e[1].y) > Math.Max(v.y, ry) + 1e-9)
                        continue;
                    double ex = e[1].x - e[0].x, ey = e[1].y - e[0].y;
                    double den = ux * ey - uy * ex;
                    double wx = e[0].x - v.x, wy = e[0].y - v.y;
                    if (Math.Abs(den) < 1e-15)
                    {
                        // Parallel: an edge lying on the ray is met at its nearer end.
                        if (Math.Abs(wx * uy - wy * ux) > 1e-12)
                            continue;
                        double t0 = wx * ux + wy * uy, t1 = (e[1].x - v.x) * ux + (e[1].y - v.y) * uy;
                        double tmin = t0 <= 0 && t1 >= 0 || t1 <= 0 && t0 >= 0 ? 0 : Math.Min(t0, t1);
                        if (tmin >= 0 && tmin < best)
                        {
                            best = tmin;
                            contact = new Point2d(v.x + ux * tmin, v.y + uy * tmin);
                        }
                        continue;
                    }
                    double t = (wx * ey - wy * ex) / den;
                    double s = (wx * uy - wy * ux) / den;
                    if (t >= -1e-12 && s >= -1e-12 && s <= 1 + 1e-12 && t < best)
                    {
                        best = Math.Max(0, t);
                        contact = reversed ? new Point2d(v.x, v.y) : new Point2d(v.x + ux * best, v.y + uy * best);
                    }
                }
        }
    }
}
