/*
 * Holds a private copy of a point list that serves as spline control points for one puzzle head.
 * The first and last points act as guide points. Start and End are the second and second-to-last
 * points, and the tangent setters reposition the guide points from them. The constructor shifts
 * the shape so the Start–End span is centred on x=0 and then resets the anchor to the origin.
 * Translate and Scale move the anchor together with the points, while Rotate and Flip change only
 * the points. ToPoly samples a spline through every point, guides included.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD.Puzzle.Internal;

namespace DALVEREX.DORROTRA.CAD.Puzzle
{
    namespace Internal
    {
        public class HeadInsert
        {

            /// <summary>
            /// Each point is copied, so later transforms never touch the caller's points. At least
            /// three points are needed, because points[1], points[2] and points[Count-2] are all
            /// read. The anchor is reset after centering, so the centering shift is not recorded in
            /// it.
            /// </summary>
            public HeadInsert(IEnumerable<Point2d> points)
            {
                this.points = new List<Point2d>();
                foreach (Point2d p in points)
                {
                    this.points.Add(new Point2d(p));
                }
                CenterHorisontally();
                anchor = Point2d.Origo;
            }

            /// <summary>
            /// Shifts x by minus (points[1].x plus half the Start–End width). With Start.x=2 and
            /// End.x=10, newx=6, so they end at -4 and 4.
            /// </summary>
            private void CenterHorisontally()
            {
                Extents2d ext = new Extents2d();
                ext.Append(points[1]);
                ext.Append(points[points.Count - 2]);
                double newx= points[1].x + ext.Width / 2;
                Translate(-newx, 0);
            }

            public Point2d Start
            {
                get { return points[1]; }
            }

            public Point2d End
            {

                get { return points[points.Count-2]; }
            }

            /// <summary>
            /// The spline passes through every point, the guide points included.
            /// </summary>
            public Poly2d ToPoly(int nodesPerSegment)
            {
                RPSpline spline = new RPSpline(points);
                return spline.ToPoly(nodesPerSegment);
            }

            /// <summary>
            /// Write-only. Places points[0] opposite the given heading from points[2], at the
            /// Start-to-points[2] distance. With value 0, points[0] lands that distance to the left
            /// of points[2].
            /// </summary>
            public double TangentStart
            {
                set
                {
                    points[0] = points[2].Polar(Math.PI + value, points[1].Distance(points[2]));
                }
            }

            /// <summary>
            /// Write-only. Unlike TangentStart, no π is added, so the guide lies forward along the
            /// heading.
            /// </summary>
            public double TangentEnd
            {
                set
                {
                    int last = points.Count - 1;
                    // The end guide uses heading value from points[last-2], at End's distance
                    // from it.
                    points[last] = points[last-2].Polar(value, points[last-1].Distance(points[last-2]));
                }
            }

            /// <summary>
            /// The anchor moves with the points, so Anchor keeps tracking the shape.
            /// </summary>
            public void Translate(double dx, double dy)
            {
                foreach (Point2d p in points)
                {
                    p.Translate(dx, dy);
                }
                anchor.x += dx;
                anchor.y += dy;
            }

            /// <summary>
            /// Only the points rotate; the anchor keeps its position.
            /// </summary>
            public void Rotate(double angle)
            {
                foreach (Point2d p in points)
                {
                    p.Rotate(angle);
                }
            }

            /// <summary>
            /// Points and anchor are multiplied by the same factor, so the anchor keeps its
            /// relative place.
            /// </summary>
            public void Scale(double scale)
            {
                foreach (Point2d p in points)
                {
                    p.Scale(scale);
                }
                anchor.x *= scale;
                anchor.y *= scale;
            }

            private List<Point2d> points;
            private Point2d anchor = Point2d.Origo;

            /// <summary>
            /// Anchor point for the puzzle piece
            /// </summary>
            public Point2d Anchor
            {
                // Returns a copy, so callers cannot move the stored anchor.
                get { return new Point2d(anchor); }
            }

            /// <summary>
            /// Mirrors the y values of the points only; the anchor is not mirrored.
            /// </summary>
            public void Flip()
            {
                foreach (Point2d p in points)
                {
                    p.y *= -1;
                }
            }

        }
    }
}
