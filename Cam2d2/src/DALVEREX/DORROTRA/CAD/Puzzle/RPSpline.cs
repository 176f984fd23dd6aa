/*
 * Samples a Catmull-Rom curve into a polyline of straight nodes. Each span between two inner
 * points is shaped by the four points around it, and nodesPerSegment sets how many samples each
 * span gets.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
namespace Internal
    {
        /// <summary>
        /// Catmull-Rom spline through the points; the first and last points only steer the ends.
        /// </summary>
        public class RPSpline
        {
            List<Point2d> points;

            public RPSpline(IEnumerable<Point2d> points)
            {
                this.points = new List<Point2d>(points);
            }

            public Poly2d ToPoly(int nodesPerSegment)
            {
                Poly2d pl = new Poly2d();
                // A span needs four points. With exactly three points the loop never runs and only
                // points[1] is added; with fewer, the polyline is empty.
                for (int i = 1; i < points.Count - 2; i++)
                {
                    Point2d p0 = points[i - 1], p1 = points[i], p2 = points[i + 1], p3 = points[i + 2];
                    for (int j = 0; j < nodesPerSegment; j++)
                    {
                        // t runs from 0 to (n-1)/n, so each span's end point comes from the next
                        // span's t=0 or from the final Add. For example, 4 points with n=2 give
                        // p1, the sample at t=0.5, then p2.
                        double t = (double)j / nodesPerSegment, t2 = t * t, t3 = t2 * t;
                        pl.Add(0.5 * (2 * p1.x + (p2.x - p0.x) * t + (2 * p0.x - 5 * p1.x + 4 * p2.x - p3.x) * t2 + (3 * p1.x - p0.x - 3 * p2.x + p3.x) * t3),
                               0.5 * (2 * p1.y + (p2.y - p0.y) * t + (2 * p0.y - 5 * p1.y + 4 * p2.y - p3.y) * t2 + (3 * p1.y - p0.y - 3 * p2.y + p3.y) * t3));
                    }
                }
                if (points.Count >= 3) pl.Add(points[points.Count - 2].x, points[points.Count - 2].y);
                return pl;
            }
        }
    }
}
