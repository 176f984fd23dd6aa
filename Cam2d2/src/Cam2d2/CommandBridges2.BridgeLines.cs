/*
 * Joins one closed contour onto a growing base contour through a bridge of a given width, or
 * computes the four bridge corners for a manual pick. In the automatic path, ComputeClosestPoints
 * finds near-shortest connecting lines between the new contour and arcs held in the distance
 * lookup. Each line gets a second edge from FindSecondBridgeLine (a parallel offset) or
 * FindSecondBridgeLineCrossed (a rotation). FindBestFitBridge keeps the pair with the most equal
 * edge lengths, and JoinPolysWithBridge merges the contours and records the new geometry in the
 * lookup for the next search.
 */
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    public partial class CommandBridges2
    {
        /// <summary>
        /// Returns the merged contour or null. Null comes after a message when no candidate pair
        /// exists. It also comes when an edge of the chosen pair is shorter than 1.001 times the
        /// largest tool diameter, which increments toCloseErrorCount for the caller's summary.
        /// distanceToBasePoly widens the lookup search window in ComputeClosestPoints.
        /// </summary>
        public DALVEREX.Genamo.Poly2d FindAutoBridgePosition(DALVEREX.Genamo.Poly2d ply1, Bridge2Geometry toMerge, double bridgeWidth, double distanceToBasePoly, BridgePolyDistanceLookup distLookup, double bridgeRadius, bool toolOptimization,ref int toCloseErrorCount)
        {

            DALVEREX.Genamo.Poly2d ply2 = toMerge.Poly;
            List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point2d, DALVEREX.Genamo.Point2d>> idxs = new List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point2d, DALVEREX.Genamo.Point2d>>();
            // Each returned line starts on a lookup arc on the base side and ends on ply2, and
            // serves as the first edge of candidate bridges.
            var lines = ComputeClosestPoints(toMerge, distLookup, distanceToBasePoly);

            var geomIter = new List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d>>();
            foreach (var line in lines)
            {
                // Both sides are tried and both results are kept, so one base line can give two
                // candidates.
                var part1 = FindSecondBridgeLine(line, ply1, ply2, bridgeWidth, true);
                var part2 = FindSecondBridgeLine(line, ply1, ply2, bridgeWidth, false);
                if (part1 != null)
                    geomIter.Add(new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d>(line, part1));
                if (part2 != null)
                    geomIter.Add(new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d>(line, part2));

                // The rotated construction is used only when no parallel edge meets both contours.
                // It tries the alternate side first and the other side only when that fails.
                if (part1 == null && part2 == null)
                {
                    var cross1 = FindSecondBridgeLineCrossed(line, ply1, ply2, bridgeWidth, true);
                    if (cross1 != null)
                        geomIter.Add(cross1);
                    else
                    {
                        cross1 = FindSecondBridgeLineCrossed(line, ply1, ply2, bridgeWidth, false);
                        if (cross1 != null)
                            geomIter.Add(cross1);
                    }
                }
            }

            var best = FindBestFitBridge(geomIter);
            if (best == null)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.rwg());
                return null;
            }

            // Some geometries are too close together
            if (best.First.Length < mac.MaxToolDiameter * 1.001 || best.Second.Length < mac.MaxToolDiameter * 1.001)
            {
                toCloseErrorCount += 1;
                return null;
            }

            // Order points
            bool cross = best.First.Side(best.Second.MidPoint, 0) == DALVEREX.Genamo.Side.Right;
            // A Right result with a non-negative width, or any other result with a negative width,
            // keeps the order; otherwise the edges are swapped. Both edges start on the base side
            // and end on ply2, so their starts become p1_1 and p1_2 and their ends p2_1 and p2_2.
            if (bridgeWidth < 0)
                cross = !cross;
            if (!cross)
                DALVEREX.Genamo.Calc.Swap(ref best.First, ref best.Second);

            // Passing distLookup makes the join record the kept ply2 piece, the fillets and the
            // bridge sides, so later searches measure against the grown contour.
            var joined = JoinPolysWithBridge(ply1, ply2, best.First.Start, best.Second.Start, best.First.End, best.Second.End, toolOptimization, bridgeWidth, true, distLookup);

            return joined;


        }

        /// <summary>
        /// Returns the part of ply kept after cutting out the bridge gap, starting at pt1 or pt2 as
        /// pt1IsStart says. The split pieces are ordered longest first and turned into fractions of
        /// the total length. A non-negative width keeps the longer fraction, while a negative width
        /// asks for 1 plus the shorter one. For example, pieces of 70 and 30 on a 100-long contour
        /// give 0.7 for a positive width and 1.3 for a negative one.
        /// </summary>
        DALVEREX.Genamo.Poly2d SplitPolyForBridge(DALVEREX.Genamo.Poly2d ply, DALVEREX.Genamo.Point2d pt1, DALVEREX.Genamo.Point2d pt2, double bridgeWidth, bool pt1IsStart)
        {
            var split = ply.Split(pt1, pt2);
            var c1 = split[0];
            var c2 = split[1];
            if (c1.Length < c2.Length)
                DALVEREX.Genamo.Calc.Swap(ref c1, ref c2);

            double totpoly = ply.Length;
            double len1 = c1.Length / totpoly;
            double len2 = c2.Length / totpoly;

            double dist = bridgeWidth < 0 ? (1 + len2) : len1;
            DALVEREX.Genamo.Poly2d toKeep;
            if (pt1IsStart)
            {
                double s = ply.Param(pt1);
                toKeep = ply.SubPoly(s, dist);
            }
            else
            {
                double s = ply.Param(pt2);
                toKeep = ply.SubPoly(s, dist);
            }

            // numerically unstable
            if (toKeep.End.Distance(pt2) > 0.0001 && bridgeWidth < 0)
            {
                // The retry runs only for negative widths whose result does not end within 0.0001
                // of pt2. It uses 1 minus the shorter fraction (0.7 in the example above) and is
                // returned without a second check.
                dist = 1 - len2;
                if (pt1IsStart)
                {
                    double s = ply.Param(pt1);
                    toKeep = ply.SubPoly(s, dist);
                }
                else
                {
                    double s = ply.Param(pt2);
                    toKeep = ply.SubPoly(s, dist);
                }
            }
            return toKeep;
        }

        /// <summary>
        /// Picks the pair whose two edges differ least in length. Differences that Calc.Equals
        /// treats as equal are decided by the shorter first edge, and an empty list gives null. For
        /// example, pairs of (10, 12) and (11, 11) differ by 2 and 0, so the second wins.
        /// </summary>
        DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d> FindBestFitBridge(List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d>> candidateBridges)
        {
            int count = candidateBridges.Count;
            if (count == 0)
                return null;

            if (count == 1)
                return candidateBridges[0];

            var minBridge = candidateBridges[0];
            double minDiff = Math.Abs(minBridge.First.Length - minBridge.Second.Length);


            for (int i = 1; i < count; i++)
            {
                var bridge = candidateBridges[i];
                double diff = Math.Abs(bridge.First.Length - bridge.Second.Length);
                if (DALVEREX.Genamo.Calc.Equals(diff, minDiff))
                {
                    if (bridge.First.Length < minBridge.First.Length)
                    {
                        minBridge = bridge;
                        minDiff = diff;
                    }
                }
                else
                    if (diff < minDiff)
                {
                    minBridge = bridge;
                    minDiff = diff;
                }
            }

            return minBridge;
        }

        /// <summary>
        /// Builds two non-parallel edges from bridgeBase. One copy is rotated about its start and
        /// one about its end by asin(width / len), which moves each free end sideways by exactly
        /// width; a base 10 long with width 5 turns by 30 degrees. A base no longer than width
        /// gives null, and alternateSide picks the turning direction.
        /// </summary>
        public DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d> FindSecondBridgeLineCrossed(DALVEREX.Genamo.Line2d bridgeBase, DALVEREX.Genamo.Poly2d ply1, DALVEREX.Genamo.Poly2d ply2, double width, bool alternateSide)
        {
            // 1) Sidestep shift
            var len = bridgeBase.Length;
            if (len <= width)
                return null;
            var angl = Math.Asin(width / len);
            if (!alternateSide)
                angl = -angl;

            var mods = new DALVEREX.Genamo.Line2d(bridgeBase);
            var modEnd = new DALVEREX.Genamo.Line2d(bridgeBase);
            mods.Rotate(angl, mods.Start);
            modEnd.Rotate(angl, modEnd.End);

            // 2) Intersect opposite curve
            List<DALVEREX.Genamo.Point2d> inters = new List<DALVEREX.Genamo.Point2d>();
            // The copy turned about its start is cut back to end on ply2, at the crossing nearest
            // the midpoint of the other copy.
            DALVEREX.Genamo.Intersect2d.PolyLine(ply2, mods, inters);
            if (inters.Count == 0)
                return null;
            var intClosest = modEnd.MidPoint.ClosestPoint(inters);

            mods.End = intClosest;

            //3) Intersect seconds bridge end
            inters.Clear();
            // The copy turned about its end gets its start on ply1, so both edges run from ply1 to
            // ply2. Missing either contour gives null.
            DALVEREX.Genamo.Intersect2d.PolyLine(ply1, modEnd, inters);
            if (inters.Count == 0)
                return null;

            var intClosestMod = modEnd.MidPoint.ClosestPoint(inters);

            modEnd.Start = intClosestMod;

            return new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Line2d, DALVEREX.Genamo.Line2d>(mods, modEnd);
        }

        public DALVEREX.Genamo.Line2d FindSecondBridgeLine(DALVEREX.Genamo.Line2d bridgeBase, DALVEREX.Genamo.Poly2d ply1, DALVEREX.Genamo.Poly2d ply2, double width, bool posetiveSide)
        {
            // The offset is negated when posetiveSide is false. The result joins the crossings
            // with ply1 and ply2 nearest the offset line's midpoint, and is null when either
            // contour is missed.
            var offbridge = bridgeBase.Offset(width * (posetiveSide ? 1 : -1));

            var ess = new List<DALVEREX.Genamo.Point2d>();
            DALVEREX.Genamo.Intersect2d.PolyLine(ply1, offbridge, ess);
            if (ess.Count == 0)
                return null;
            var intClosest = offbridge.MidPoint.ClosestPoint(ess);
            ess.Clear();
            DALVEREX.Genamo.Intersect2d.PolyLine(ply2, offbridge, ess);
            if (ess.Count == 0)
                return null;
            var intClosestMod = offbridge.MidPoint.ClosestPoint(ess);

            return new DALVEREX.Genamo.Line2d(intClosest, intClosestMod);
        }

        /// <summary>
        /// Collects connecting lines from lookup arcs to toMerge's arcs that lie within fuzzDist of
        /// the shortest one seen. Lookup arcs come from toMerge's extents grown by
        /// distanceToBasePoly + fuzzDist + 0.1. Arc pairs whose extents are farther apart than the
        /// current minimum plus that margin are skipped. For example, with fuzzDist 1 and a minimum
        /// of 5, a line of 3.5 clears the list and becomes the minimum; then 4.2 is added and 4.6
        /// is not.
        /// </summary>
        private static List<DALVEREX.Genamo.Line2d> ComputeClosestPoints(Bridge2Geometry toMerge, BridgePolyDistanceLookup distLookup, double distanceToBasePoly, double fuzzDist = 1)
        {
            var closestPoints = new List<DALVEREX.Genamo.Line2d>();

            double minDist = double.MaxValue;

            DALVEREX.Genamo.Extents2d ext = new DALVEREX.Genamo.Extents2d(toMerge.Extents);
            ext.Offset(distanceToBasePoly + fuzzDist + 0.1);
            var collected = distLookup.CollectArcs(ext);
            foreach (var distarc in collected)
            {
                var distAext = distarc.Extents;
                foreach (var myarc in toMerge.Poly)
                {
                    // No pair is skipped until a first line has been accepted.
                    if (minDist == double.MaxValue ||
                        DALVEREX.Genamo.Distance2d.ExtentsExtents(distAext, myarc.Extents) <= minDist + fuzzDist + 0.1)
                    {
                        var line = DALVEREX.Genamo.ClosestPoints2d.ArcArc(distarc, myarc, false);
                        // The line's start lies on the lookup arc and its end on toMerge's arc,
                        // and each end is tested against its own arc.
                        if (CheckExitDirection(distarc, line.Start, line.End) &&
                            CheckExitDirection(myarc, line.End, line.Start))
                        {
                            double curLength = line.Length;
                            if (curLength < minDist - fuzzDist)
                            {
                                closestPoints.Clear();
                                AddLineUnlessDuplicate(closestPoints, line);
                                minDist = curLength;
                            }
                            else if (curLength < minDist + fuzzDist)
                            {
                                AddLineUnlessDuplicate(closestPoints, line);
                            }
                        }
                    }
                }
            }

            return closestPoints;
        }

        private static bool CheckExitDirection(DALVEREX.Genamo.Arc2d oarc, DALVEREX.Genamo.Point2d onArc, DALVEREX.Genamo.Point2d opposite)
        {
            // The test accepts only a strictly positive perpendicular dot product between the
            // direction toward the opposite point and the tangent at onArc. The opposite point
            // must therefore lie on one fixed side of the arc's direction, and collinear or
            // coincident points are rejected.
            var opmy = opposite - onArc;
            var myDirVec = DALVEREX.Genamo.Vector2d.CreateFromAngle(oarc.Tangent(onArc));
            double perpdot = opmy.PerpendicularDotProduct(myDirVec);
            if (perpdot <= 0)
                return false;
            return true;
        }

        private static void AddLineUnlessDuplicate(List<DALVEREX.Genamo.Line2d> closestPoints, DALVEREX.Genamo.Line2d lin)
        {
            // A line is compared only with the last entry and, once two or more are held, with the
            // first.
            int lineCount = closestPoints.Count;
            if (lineCount > 0 && LinesEqual(lin, closestPoints[lineCount - 1]))
                return;
            if (lineCount > 1)
            {
                if (closestPoints.Count < 2)
                    return;
                if (LinesEqual(lin, closestPoints[0]))
                    return;
            }

            closestPoints.Add(lin);
        }

        private static bool LinesEqual(DALVEREX.Genamo.Line2d l1, DALVEREX.Genamo.Line2d l2)
        {
            // Squared distances below 0.01 mean both endpoints lie within 0.1 of their
            // counterparts; a reversed line does not count as equal.
            if (l1.Start.SquaredDistance(l2.Start) < 0.01 && l1.End.SquaredDistance(l2.End) < 0.01)
                return true;
            return false;
        }

        DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> MakePart(DALVEREX.Genamo.Poly2d ply, DALVEREX.Genamo.Point2d leadpt, Compensation comp, Lead lead,out PartPoly generatedPartPoly)
        {
            // The part gets an identity matrix and is marked void. It carries one contour cut that
            // starts at leadpt's parameter, with parametric length -1 for ToolOnLeft and +1
            // otherwise. generatedPartPoly is the contour as stored in the part, which DoSingle
            // keeps as its current contour.
            EntityPart pt = new EntityPart(new PartDef(new DALVEREX.Genamo.Region2d(new DALVEREX.Genamo.Poly2d[] { ply }), ad.ajm.rwh(), 1, 0, ContourFlags.TaperOn), new DALVEREX.Genamo.Matrix2d());
            generatedPartPoly = pt.Part.Part.Geometry[0];
            double p = generatedPartPoly.Param(leadpt);

            pt.Part.Part.VoidPart = true;
            pt.Part.Part.OptimizeDiameter = CamAPI.MaxToolDiameter();

            if (comp == Compensation.ToolOnLeft)
                pt.Part.OperationsAdd(new PrepCut(pt.Part.Part, CuttingSource.Contour, 0, p, -1, lead, comp, ad.ajm.rwh()));
            else
                pt.Part.OperationsAdd(new PrepCut(pt.Part.Part, CuttingSource.Contour, 0, p, 1, lead, comp, ad.ajm.rwh()));

            return DALVEREX.DORROTRA.CoreAPI.AddEntity(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, pt);
        }

        internal static bool ComputeBridgePoints(DALVEREX.Genamo.Poly2d pl1, DALVEREX.Genamo.Poly2d pl2, DALVEREX.Genamo.Point2d cursorpt, double bridgewidth, out DALVEREX.Genamo.Point2d p1_1, out DALVEREX.Genamo.Point2d p1_2, out DALVEREX.Genamo.Point2d p2_1, out DALVEREX.Genamo.Point2d p2_2)
        {
            // Corners lie half a width either side of each contour's point nearest cursorpt. The
            // half width becomes a parameter step through division by the contour's length, and
            // results are wrapped into 0..1. The step runs forward for p1_1 and backward on pl2
            // for p2_1. For example, a 200-long pl1 with width 10 and a nearest point at 0.99 puts
            // p1_1 at 0.015 and p1_2 at 0.965.
            var p1_gpt = pl1.ClosestPoint(cursorpt);
            var p2_gpt = pl2.ClosestPoint(cursorpt);

            double halfW = bridgewidth / 2;

            double param;
            double paramPos, paramNeg;
            p1_1 = p1_2 = p2_1 = p2_2 = null;

            // A width this close to zero makes each pair of corners meet at the nearest point;
            // this method always returns true.
            if (Math.Abs(halfW) < 0.000001)
            {
                p1_1 = p1_gpt;
                p1_2 = p1_gpt;
                p2_1 = p2_gpt;
                p2_2 = p2_gpt;
                return true;
            }

            param = halfW / pl1.Length;
            {
                double paramv = pl1.Param(p1_gpt);
                paramPos = paramv + param;
                paramNeg = paramv - param;
                if (paramNeg < 0)
                    paramNeg++;
                if (paramPos > 1)
                    paramPos--;
            }

            p1_1 = pl1.Eval(paramPos);
            p1_2 = pl1.Eval(paramNeg);

            param = halfW / pl2.Length;
            {
                double paramv = pl2.Param(p2_gpt);
                paramPos = paramv - param;
                paramNeg = paramv + param;
                if (paramPos < 0)
                    paramPos++;
                if (paramNeg > 1)
                    paramNeg--;
            }

            p2_1 = pl2.Eval(paramPos);
            p2_2 = pl2.Eval(paramNeg);

            return true;
        }
    }
}
