/*
 * Turns a polygon of straight edges into a smoothed outline: each corner, together with the
 * midpoints of its two adjacent edges, is handed to FitLines, which appends either a flattened
 * cubic Bezier or the two original half-edges to a shared output polygon. Curves run midpoint to
 * midpoint, so consecutive pieces join at edge midpoints. TracerSettings supplies the flattening
 * tolerance and the AlphaMax sharpness limit.
 */
using DALVEREX.Genamo;
using System;

namespace ImageTracer
{
    public static class CurveFit
    {
        /// <summary>
        /// Fits Cubic Bezier curves to the given polygon
        /// </summary>
        public static Poly2d Compute(Poly2d inpoly, TracerSettings tset)
        {
            Poly2d outpoly = new Poly2d();
            bool open = inpoly.Open;
            // Corner k is the end of edge k. For open polygons the first and last pieces start or
            // end at the real endpoints instead of a midpoint, so the ends of the path are kept.
            for (int k = 0; k < inpoly.EdgeCount; k++)
            {
                Point2d p1;
                if (open && k == 0)
                {
                    p1 = inpoly.Start;
                }
                else
                {
                    p1 = inpoly.Arc(k).MidPoint;
                }

                Point2d p2 = inpoly.Arc(k).End;

                Point2d p3;
                if (open && k == inpoly.EdgeCount - 1)
                {
                    p3 = inpoly.End;
                }
                else
                {
                    p3 = inpoly.Arc(k + 1).MidPoint;
                }

                FitLines(p1, p2, p3, .6, outpoly, tset);
            }

            // Closed input: the last appended point is removed before the output is flagged
            // closed.
            if (!open)
            {
                outpoly.Pop();
                outpoly.Closed = true;
            }

            return outpoly;
        }

        // Calculate control point from
        //  +-p1/
        //  |  /
        // p2 standard
        //  |  \ 
        //  +-p3 bisector
        private static void FitLines(Point2d p1, Point2d p2, Point2d p3, double rad, Poly2d appendto, TracerSettings tset)
        {
            Line2d p1p2 = new Line2d(p1, p2);
            Line2d p3p2 = new Line2d(p3, p2);
            Line2d standard = new Line2d(p1p2.Start, p3p2.Start);
            Point2d ap1, ap3;
            double r1, r2;
            // standard is the chord p1→p3. When the corner lies more than rad from it, the chord
            // is moved parallel so that it passes through a point rad away from the corner.
            if (standard.Distance(p1p2.End) > rad)
            {
                double a = standard.Angle;
                Point2d p1p = p1p2.End.Polar(a - Math.PI / 2, rad);
                Point2d p1n = p1p2.End.Polar(a + Math.PI / 2, rad);
                // Of the two perpendicular offsets from the corner, the one nearer the chord lies
                // on the inner side of the corner, so that one is used.
                if (standard.Distance(p1p) < standard.Distance(p1n))
                {
                    standard.Translate(p1p - standard.MidPoint);
                }
                else
                {
                    standard.Translate(p1n - standard.MidPoint);
                }
            }
            else
            {
                // The corner is within rad of the chord, so the corner is almost flat: both
                // control points sit on the corner and no adaption is made.
                Bezier2d b = new Bezier2d(p1, p2, p2, p3);
                Poly2d lines = b.Flatten(tset.FlattenTol);
                appendto.Add(lines, false);
                return; // no adaption
            }

            if (Intersect2d.LineLine(standard, p1p2, out ap1) && Intersect2d.LineLine(standard, p3p2, out ap3))
            {
                // The parameter where the shifted chord crosses each edge is scaled by 4/3, e.g.
                // 0.75 gives 1.0. Values below 0.6, such as 0.3×4/3=0.4, are raised to 0.6.
                r1 = p1p2.Param(ap1) * 4 / 3;
                r2 = p3p2.Param(ap3) * 4 / 3;
                if (r1 < 0.6)
                    r1 = 0.6;
                if (r2 < 0.6)
                    r2 = 0.6;
            }
            else
            {
                // No intersection gives 1000, which selects the corner branch whenever AlphaMax is
                // below 1000.
                r1 = 1000;
                r2 = 1000;
            }

            // A large ratio marks a sharp corner, which is kept as two straight segments instead
            // of being rounded.
            if (Math.Max(r1, r2) > tset.AlphaMax)
            {
                // Put in dummy corners
                appendto.Add(new Line2d(p1, p2));
                appendto.Add(new Line2d(p2, p3));
            }
            else
            {
                Bezier2d b = new Bezier2d(p1p2.Start, p1p2.Eval(r1), p3p2.Eval(r2), p3p2.Start);
                Poly2d lines = b.Flatten(tset.FlattenTol);
                appendto.Add(lines, false);
            }
        }
    }
}
