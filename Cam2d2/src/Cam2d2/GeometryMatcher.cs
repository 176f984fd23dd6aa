/*
 * Decides whether two shapes, either regions of several polys or single polys, are the same
 * outline once one is rotated by an angle the grain type allows. FindAnglesForRegion and
 * FindAnglesForPoly2 first reject shapes whose counts, areas or lengths differ, then collect
 * candidate rotation angles. MatchWithAngles rotates a new region built from b by each candidate
 * and shifts it so its lower-left extents corner sits on a's. It then tests the result with
 * IdenticalRegion. IdenticalRegion pairs polys one to one through IdenticalPolys, which walks both
 * outlines segment by segment within a tolerance.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public static class GeometryMatcher
    {
        /// <summary>
        /// Returns true only if a candidate angle turns bin onto ain. The matching rotation is
        /// computed but not returned.
        /// </summary>
        public static bool IsSameRegion(Region2d ain, Region2d bin, GrainType grain)
        {
            Region2d a = new Region2d(ain);
            Region2d b = new Region2d(bin);
            List<double> res = new List<double>();
            // A false result here means counts, area or length already rule out a match, so no
            // rotation is tried.
            if (!FindAnglesForRegion(a, b, grain, res))
                return false;
            double rot;
            return MatchWithAngles(a, b, res, out rot);
        }

        /// <summary>
        /// Fills res with rotations of b to try against a. The totals must agree within 0.1% of a's
        /// values: an area of 5000 accepts b between 4995 and 5005.
        /// </summary>
        private static bool FindAnglesForRegion(Region2d a, Region2d b, GrainType grain, List<double> res)
        {
            int count = a.Count;
            if (count != b.Count)
                return false;
            // A one-poly region whose grain allows free turning skips the totals check and goes
            // straight to the per-poly angle search.
            if (count == 1 && grain != GrainType.None && grain != GrainType.Bidirectional)
                return FindAnglesForPoly(a[0], b[0], grain, res);

            double aarea = a.Area;
            double barea = b.Area;
            double alength = a.Length;
            double blength = b.Length;

            if(!Calc.Equals(alength,blength,alength*0.001) || !Calc.Equals(aarea,barea,aarea*0.001))
                return false;

            // No rotation is allowed, so 0 is the only candidate.
            if(grain == GrainType.None)
            {
                res.Add(0);
                return true;
            }

            // Only the original orientation and a half turn are allowed.
            if (grain == GrainType.Bidirectional)
            {
                res.Add(0);
                res.Add(Calc.PI);
                return true;
            }

            //Sort the compared shape, relative to the base position.
            // center of gravity list base shape.
            List<Pair<Poly2d, Point2d>> cogb = new List<Pair<Poly2d, Point2d>>();
            foreach(Poly2d poly in b.Polys)
                cogb.Add(new Pair<Poly2d,Point2d>(poly, poly.Centroid));

            // resort the order of the polys so that the closest is first.
            Pair<Poly2d, Point2d> firstpr = cogb[0];
            // The first poly stays in front. The rest are ordered by centroid distance from it,
            // nearest first, so the last entry holds the farthest centroid.
            cogb.RemoveAt(0);
            cogb.Sort(delegate(Pair<Poly2d, Point2d> ca, Pair<Poly2d, Point2d> cb)
                    {
                        return ca.Second.Distance(firstpr.Second).CompareTo(cb.Second.Distance(firstpr.Second));
                    });
            cogb.Insert(0, firstpr);


            // The span from b's first centroid to its farthest one is a feature that any rotated
            // copy must reproduce in a.
            double sdist = cogb[0].Second.Distance(cogb[cogb.Count-1].Second);
            double sangle = cogb[0].Second.Angle(cogb[cogb.Count-1].Second);
            // Each centroid of a at the same distance (within 0.01) from a's first centroid gives
            // the counterclockwise turn from sangle to that direction. If none qualify, the list
            // stays empty and MatchWithAngles finds nothing.
            if(sdist > 0.0001)
            {
                Point2d apt = a.Polys[0].Centroid;
                for(int i = 1;i<a.Count;i++)
                {
                    Point2d bpt = a.Polys[i].Centroid;
                    if(Calc.Equals(sdist,apt.Distance(bpt),0.01))
                    {
                        res.Add(Calc.AngularDifferance(sangle, apt.Angle(bpt), Direction.CounterClockwise));
                    }
                }
                return true;
            }
            // find the first non circular poly and match it against the polys of b.
            Poly2d firstNonCircularPoly = null;
            foreach(Poly2d poly in a)
            {
                if(!poly.IsCircular(0.97))
                {
                    firstNonCircularPoly = poly;
                    break;
                }
            }
            // Every poly failed the IsCircular(0.97) test, so rotation has no visible effect and 0
            // is enough.
            if(firstNonCircularPoly == null)
            {
                res.Add(0);
                return true;
            }
            aarea = firstNonCircularPoly.Area;
            alength = firstNonCircularPoly.Length;
            bool g = false;
            // Every poly of b whose area and length match within 0.1% adds its own angle
            // candidates. The result is true if at least one did.
            foreach(Poly2d poly in b)
            {
                if (Calc.Equals(poly.Area, aarea, aarea * 0.001) && Calc.Equals(poly.Length, alength, alength * 0.001))
                {
                    FindAnglesForPoly(firstNonCircularPoly, poly, grain, res);
                    g = true;
                }
            }
            return g;
        }

        /// <summary>
        /// Both polys are set counterclockwise so their segment tangents are compared in the same
        /// sense. There is no area or length prefilter here, and rot stays 0 when no angle matches.
        /// </summary>
        public static bool IsSamePoly(Poly2d ain, Poly2d bin, GrainType grain, out double rot)
        {
            Poly2d a = new Poly2d(ain);
            Poly2d b = new Poly2d(bin);
            a.Direction = Direction.CounterClockwise;
            b.Direction = Direction.CounterClockwise;
            List<double> angles = new List<double>();

            FindAnglesForPoly(a, b, grain, angles);
            return MatchWithAngles(new Region2d(new Poly2d[] { a }), new Region2d(new Poly2d[] { b }), angles, out rot);
        }

        /// <summary>
        /// Tries the angles in list order and keeps the first that fits, so the order of candidates
        /// decides which rot is reported. The tolerance is the larger extent over 500: a 1000 by
        /// 400 region allows 2.
        /// </summary>
        private static bool MatchWithAngles(Region2d a, Region2d b, List<double> angles, out double rot)
        {

            int count = 0;
            // its important to get the angle from the match.
            rot = 0;
            Extents2d aex = a.Extents;
            foreach (double nang in angles)
            {
                Region2d c = new Region2d(b);
                c.Rotate(nang);
                Extents2d cex = c.Extents;
                // Aligning the lower-left extents corners removes translation, so only the
                // rotation has to be right.
                c.Translate(aex.Left - cex.Left, aex.Bottom - cex.Bottom);
                if (IdenticalRegion(a, c, Math.Max(aex.Width,aex.Height)/500d))
                {
                    rot = nang;
                    return true;
                }
                else count++;
            }
            return false;

        }

        /// <summary>
        /// Passes each poly of b to CadAPI.AddPoly with p.
        /// </summary>
        private static void AddRegion(Region2d b, int p)
        {
            foreach (Poly2d poly in b.Polys)
                CadAPI.AddPoly(poly,p);
        }

        private static bool FindAnglesForPoly(Poly2d a, Poly2d b, GrainType grain, List<double> res)
        {
            return FindAnglesForPoly2(a, b, res);
        }

        /// <summary>
        /// Always returns true and may add repeated angles. The first source is each arc of b whose
        /// start tangent can be turned onto a's first tangent. That turn is kept only if the
        /// rotated b has a's width and height within a's width/1000, e.g. 0.2 for a width of 200.
        /// </summary>
        private static bool FindAnglesForPoly2(DALVEREX.Genamo.Poly2d a, DALVEREX.Genamo.Poly2d b, List<double> res)
        {
            DALVEREX.Genamo.Arc2d f1 = a.Arc(0);
            double fa1 = f1.StartTangent;
            // for all non circular shapes there is guaranteed to be an arc that lines up perfect.
            // with the first segment of A.
            DALVEREX.Genamo.Extents2d aex = a.Extents;
            double tol = aex.Width / 1000;
            foreach (DALVEREX.Genamo.Arc2d arc in b)
            {
                double fa2 = arc.StartTangent;
                double ang = DALVEREX.Genamo.Calc.AngularDifferance(fa1, fa2, DALVEREX.Genamo.Direction.Clockwise);
                DALVEREX.Genamo.Geometry2d g = new Poly2d(b);
                g.Rotate(ang);
                DALVEREX.Genamo.Extents2d bex = g.Extents;
                if (DALVEREX.Genamo.Calc.Equals(aex.Width, bex.Width, tol) && DALVEREX.Genamo.Calc.Equals(aex.Height, bex.Height, tol))
                {
                    res.Add(ang);
                }
            }

            // get the aligned hull angles.
            double aha = DALVEREX.Genamo.Calc.AlignHull(a);
            double bha = DALVEREX.Genamo.Calc.AlignHull(b);
            double angleh = DALVEREX.Genamo.Calc.AngularDifferance(aha, bha, DALVEREX.Genamo.Direction.Clockwise);
            res.Add(angleh);
            res.Add(angleh + Calc.PI);

            // get the aligned min enclosing rect
            double amr = DALVEREX.Genamo.Calc.AlignMER(a);
            bha = DALVEREX.Genamo.Calc.AlignMER(b);
            double anglem = DALVEREX.Genamo.Calc.AngularDifferance(amr, bha, DALVEREX.Genamo.Direction.Clockwise);
            res.Add(anglem);
            res.Add(anglem + Calc.PI);

            return true;
        }

        /// <summary>
        /// Normalizes every angle, sorts them, and writes back only those not equal by Calc.Equals
        /// to the last one kept. Double.MinValue ensures the first sorted angle is always kept.
        /// </summary>
        private static void UniqueAngles(List<double> inlist)
        {
            double lastang = Double.MinValue;
            List<double> sorted = new List<double>();
            foreach (double d in inlist)
            {
                sorted.Add(Calc.NormalizeAngle(d));
            }
            inlist.Clear();
            sorted.Sort();
            foreach (double d in sorted)
            {
                if (!Calc.Equals(lastang, d))
                {
                    inlist.Add(d);
                    lastang = d;
                }
            }
        }

        /// <summary>
        /// Reads the first three corners of a box. The longer side gives awidth and its direction
        /// gives arot. Above PI, PI is subtracted, so the two opposite directions of the same side
        /// give one value.
        /// </summary>
        private static void GetDimensions(Poly2d abox, out double awidth, out double aheight, out double arot)
        {
            double a = abox[0].Distance(abox[1]);
            double b = abox[1].Distance(abox[2]);
            if (a > b)
            {
                awidth = a;
                aheight = b;
                arot = abox[0].Angle(abox[1]);
            }
            else
            {
                awidth = b;
                aheight = a;
                arot = abox[1].Angle(abox[2]);
            }
            if(arot > Calc.PI)
                arot -= Calc.PI;
        }

        private static List<Point2d> PolyToPoints(Poly2d a)
        {
            List<Point2d> res = new List<Point2d>();
            // Flattens with tolerance 0.01 in AlwaysSpline mode and returns the plain vertex
            // coordinates.
            DALVEREX.Genamo.Poly2d ppol = a.Flatten(0.01, DALVEREX.Genamo.FlattenMode.AlwaysSpline);

            foreach (PolyPoint2d pp in ppol.Points)
            {
                res.Add(new Point2d(pp.x, pp.y));
            }
            return res;
        }


        /// <summary>
        /// Builds a closed rectangle on hull edge bestseg. It starts at the edge's point at
        /// minparam and runs len along the edge, then height at a right angle. Example: edge length
        /// 10, minparam -0.2, maxparam 1.5 gives len 17, starting before hull[bestseg].
        /// </summary>
        private static Poly2d BoxFromHullSeg(List<Point2d> hull, int bestseg, double height, double minparam, double maxparam)
        {
            Poly2d res = new Poly2d();

            Line2d l = new Line2d(hull[bestseg], hull[(bestseg + 1) % hull.Count]);

            double len = l.Length * (maxparam - minparam);
            double ang = l.Angle;
            res.Add(l.Eval(minparam));
            res.Add(res.End.Polar(ang, len));
            res.Add(res.End.Polar(ang + Calc.PI / 2, height));
            res.Add(res.End.Polar(ang + Calc.PI, len));
            res.Closed = true;
            return res;
        }


        /// <summary>
        /// Tests every convex-hull edge as a box base and returns all boxes of smallest area, or
        /// null for empty input. Edges shorter than 1e-12 are skipped.
        /// </summary>
        private static List<Poly2d> AlignedMinBoxes(List<Point2d> pnts)
        {
            List<Poly2d> res = new List<Poly2d>();
            Poly2d minbox = new Poly2d();
            if (pnts.Count < 1)
                return null;

            // build a convex hull.
            List<Point2d> hull = ConvexHull2d.GrahamScan(pnts);
            double minarea = Double.MaxValue;
            for (int i = 0; i < hull.Count; i++)
            {
                Line2d l = new Line2d(hull[i], hull[(i + 1) % hull.Count]);
                if (l.Length < 0.000000000001)
                    continue;
                double maxdist = 0;
                double minparam = 0;
                double maxparam = 1;
                double height;
                double abparam;
                double d;
                // The edge's own ends are skipped. Its span stays at least 0..1 because minparam
                // and maxparam start there.
                for (int k = 0; k < hull.Count; k++)
                {
                    if (k == i || k == (i + 1) % hull.Count)
                        continue;
                    Point2d pt = hull[k];
                    d = l.DistanceInfinite(pt);
                    if (d > maxdist)
                        maxdist = d;
                    abparam = l.Param(pt);
                    if (abparam < minparam)
                        minparam = abparam;
                    if (abparam > maxparam)
                        maxparam = abparam;
                }
                // Despite its name, height holds the box area: edge span times the largest
                // perpendicular distance.
                height = l.Length * (maxparam - minparam) * maxdist;
                // An area within 0.1% of the best so far counts as a tie and is added. With a best
                // of 100, an area of 100.05 is appended, while 99 clears the list.
                if (minarea > 0 && Calc.Equals(height / minarea, 1, 0.001))
                {
                    res.Add(BoxFromHullSeg(hull, i, maxdist, minparam, maxparam));
                    minarea = Math.Min(minarea, height);
                }
                else if (height < minarea)
                {
                    res.Clear();
                    res.Add(BoxFromHullSeg(hull, i, maxdist, minparam, maxparam));
                    minarea = height;
                }
            }
            return res;
        }


        /// <summary>
        /// Greedily pairs each poly of aa with the first unclaimed poly of bb that IdenticalPolys
        /// accepts. Claimed entries are nulled in the list copies so that one poly cannot serve
        /// twice.
        /// </summary>
        public static bool IdenticalRegion(DALVEREX.Genamo.Region2d aa, DALVEREX.Genamo.Region2d bb, double tol)
        {
            if (aa.Count != bb.Count)
                return false;

            List<DALVEREX.Genamo.Poly2d> a = new List<Poly2d>(aa.Polys);
            List<DALVEREX.Genamo.Poly2d> b = new List<Poly2d>(bb.Polys);

            for(int i=0;i<a.Count;i++ )
            {
                DALVEREX.Genamo.Poly2d p = a[i];
                if (p != null)
                {
                    a[i] = null;
                    bool found = false;
                    for (int j = 0; j < b.Count; j++)
                    {
                        DALVEREX.Genamo.Poly2d p2 = b[j];
                        if (p2 != null && IdenticalPolys(p, p2, tol))
                        {
                            b[j] = null;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows both outlines from a's start point, advancing whichever current segment ends
        /// first. Where a segment of one outline ends partway along the other's, the offset carries
        /// forward.
        /// </summary>
        public static bool IdenticalPolys(DALVEREX.Genamo.Poly2d a, DALVEREX.Genamo.Poly2d b, double tol)
        {
            int cacount = a.EdgeCount;
            int cbcount = b.EdgeCount;

            double d;
            int aarc = 0;
            // the start point of A has to map to some point on B.
            int barc = b.ClosestSegment(a.Start, out d);
            
            // start point of a not on b== shape not the same.
            if (d > tol)
                return false;

            // treat the first arc as complete. This gives the greatest
            // chance of finding the match, since the start point of a
            // is on b nothing is lost.
            double aarcdist = 0;
            // Gives the position of a.Start along b's segment. At the very end (param 1 within
            // 1e-9), the walk starts at the next segment instead.
            double barcdist = b.Arc(barc).Param(a.Start);
            if (DALVEREX.Genamo.Calc.Equals(barcdist, 1, 1e-9))
            {
                barc = (barc + 1) % b.EdgeCount;
                barcdist = 0;
            }

            int currarca = a.EdgeCount;
            int currarcb = b.EdgeCount;
            int arcgoal = currarca;

            // compare arc by arc.
            // measure distaance from start point of a to the b
            // measure distaance from start point of b to the a
            // nearest segment must extend to the end of the other,
            
            while (currarcb >= -1 && arcgoal >= -1)
            {
                Arc2d aeval = a.Arc(aarc);
                Arc2d beval = b.Arc(barc);
                
                // the amount that the two arc to make sure closely correlate.
                double abdist = aeval.Distance(beval.End);
                double badist = beval.Distance(aeval.End);

                // Each arc is tested against the midpoint of the other's remaining part. With
                // barcdist 0.4, b is evaluated at 0.7.
                double aefulldist = aeval.Distance(beval.Eval((1 + barcdist) / 2));
                double befulldist = beval.Distance(aeval.Eval((1 + aarcdist) / 2));

                // these checks to make sure that arcs are near lining up
                // need to continue with the next segments.
                if ((abdist > tol && badist > tol) || (aefulldist>tol && befulldist > tol))
                    return false;
                
                // Both segments end together, so both midpoints must fit before both advance with
                // fresh offsets.
                if (DALVEREX.Genamo.Calc.Equals(badist, abdist))
                {
                    if (aefulldist > tol || befulldist > tol)
                        return false;
                    barc = (barc + 1) % cbcount;
                    aarc = (aarc + 1) % cacount;
                    --arcgoal;
                    --currarcb;
                    aarcdist = 0;
                    barcdist = 0;
                }
                else if (badist > abdist)
                {
                    if (aefulldist > tol)
                        return false;
                    aarcdist = aeval.Param(beval.End);
                    barc = (barc + 1) % cbcount;
                    --currarcb;
                    barcdist = 0;
                }
                else
                {
                    // a's arc ends inside b's, which mirrors the case above.
                    if (befulldist > tol)
                        return false;
                    barcdist = beval.Param(aeval.End);
                    aarc = (aarc + 1) % cacount;
                    --arcgoal;
                    aarcdist = 0;
                }

            }
            return true;
        }
    }
}
