/*
 * Models one 3D toolpath segment and the feed rates it is driven at, then cuts it into smaller
 * segments whose entry and exit feeds follow corners and acceleration limits. `CalcCorner` runs
 * first for each segment with its neighbours. It sets turn angles, corner feeds and, through
 * `IntersectDist`, the corner distances both of this segment and of its predecessor (or the
 * lead-in/lead-out segments). `CornerSplit` then cuts off those corner lengths as pieces that may
 * not be split again. `Split` or `Split2` divides a segment where constant acceleration from the
 * entry feed and constant deceleration into the exit feed change over. Each new piece takes its
 * start and end cut directions from `InterpolateVectors` at the cut's parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class NCSeg3D
    {
        /// <summary>
        /// Delegates to the underlying arc, so it always matches `Arc` after any trimming.
        /// </summary>
        public double Length { get { return Arc.Length; } }

        public DALVEREX.Genamo.Arc3d Arc;
        /// <summary>
        /// Offset vectors at the arc's start and end: `GetBottomArc` subtracts them from the arc
        /// ends, their lengths are compared with `SegmentRadius` when feeds are lowered, and split
        /// pieces get values interpolated between them.
        /// </summary>
        public DALVEREX.Genamo.Vector3d CutDir1;
        public DALVEREX.Genamo.Vector3d CutDir2;
        public double Acc;
        public double Dec;
        public double Feed1;
        public double Feed2;
        public double LowFeedOuter1;
        public double LowFeedOuter2;
        public double LowFeed1;
        public double LowFeed2;
        public double EntryFeed;
        public double ExitFeed;
        /// <summary>
        /// Length at the start (`CornerDist1`) or end (`CornerDist2`) of the arc that
        /// `IntersectDist` marks as corner zone; `CornerSplit` cuts these lengths off as separate
        /// pieces.
        /// </summary>
        public double CornerDist1;
        public double CornerDist2;
        public double SegmentRadius;
        /// <summary>
        /// Cleared on pieces produced by `CornerSplit` and when no straight length remains between
        /// the corner zones.
        /// </summary>
        public bool AllowSplit = true;
        public bool Outer1;
        public bool Outer2;
        public double TurnAngle1;
        public double TurnAngle2;
        public Quality Q;
        /// <summary>
        /// A set loop flag zeroes the matching turn angle in `CalcCorner` and skips the corner feed
        /// reduction on that end.
        /// </summary>
        public bool Loop1;
        public bool Loop2;
        public double AccForArc;
        public double DecForArc;
        /// <summary>
        /// Factor applied to `SegmentRadius` in `CalcCorner`; with the default 1.0 the radius is
        /// unchanged.
        /// </summary>
        public double ArcFac = 1.0;
        public bool SplitNode;
        public bool LowSpeed;


        /// <summary>
        /// Static, so it applies to every segment at once; when true, `IntersectDist` draws its
        /// arcs, offsets, intersection and foot lines through `CadAPI`.
        /// </summary>
        public static bool TestPlot;

        /// <summary>
        /// Length left between the two corner zones, floored at zero. For example, Length 10 with
        /// corner distances 2 and 3 gives 5, while distances 6 and 7 give 0.
        /// </summary>
        public double TLength { get { return Math.Max(0, Length - CornerDist1 - CornerDist2); } }
        public override string ToString()
        {
            return "(SegmentRadius:" + SegmentRadius.ToString("0.00") + " Length:" + Length.ToString("0.00") + " EntryFeed:" + EntryFeed.ToString("0.00") + " ExitFeed:" + ExitFeed.ToString("0.00") + " Feed1:" + Feed1.ToString("0.00") + " Feed2:" + Feed2.ToString("0.00") + (Loop1 ? " Loop1" : "") + (Loop2 ? " Loop2" : "");
        }
        /// <summary>
        /// Measures how much of the corner between `prev` and this segment the offset tool path
        /// cuts away, and stores that length as `prev.CornerDist2` and `this.CornerDist1`. Both
        /// arcs are taken to 2D and offset, and the offsets are intersected. The intersection is
        /// then projected back onto each original arc, and the trimmed pieces from those foot
        /// points to the shared corner give the two lengths. Nothing is written when there is no
        /// previous segment, when the corner is not an inner one, or when the offsets already meet
        /// end to start.
        /// </summary>
        private void IntersectDist(NCSeg3D prev, Compensation side, double offset)
        {
            if (prev == null)
                return;
            if (!FormulaLabForm.IsInnerCorner(side, prev.Arc, this.Arc, 3.0))
                return;
            // The offset sign follows the compensation side: negative for tool-on-left, positive
            // otherwise.
            double signedOffset = side == Compensation.ToolOnLeft ? -offset : offset;
            DALVEREX.Genamo.Arc2d arc1 = prev.Arc.ToArc2d(0);
            DALVEREX.Genamo.Arc2d arc2 = this.Arc.ToArc2d(0);

            if (TestPlot)
            {
                CadAPI.AddArc(arc1, DALVEREX.DORROTRA.CadColor.Green);
                CadAPI.AddArc(arc2, DALVEREX.DORROTRA.CadColor.Cyan);
            }

            DALVEREX.Genamo.Arc2d arc1_offset = arc1.Offset(signedOffset);
            DALVEREX.Genamo.Arc2d arc2_offset = arc2.Offset(signedOffset);
            if (TestPlot)
            {
                CadAPI.AddArc(arc1_offset, DALVEREX.DORROTRA.CadColor.Green);
                CadAPI.AddArc(arc2_offset, DALVEREX.DORROTRA.CadColor.Cyan);
            }

            // Offset ends that already coincide within 0.001 mean there is nothing to trim, so
            // both corner distances keep their current values.
            if (arc1_offset.End.Distance(arc2_offset.Start) <= 0.001)
                return;

            List<DALVEREX.Genamo.Point2d> pts = DALVEREX.Genamo.Intersect2d.ArcArc(arc1_offset, arc2_offset);
            if (pts.Count <= 0)
            {
                // With no real intersection, an offset end lying on the other offset (within
                // 0.0001) still counts as the meeting point.
                if (arc1_offset.Distance(arc2_offset.End) < 0.0001) //if its designed to end at 0.5mm from second arc it intersects arc2 at 0
                    pts.Add(arc2_offset.End); //end of arc2 is infact intersection, intersection is just 0
                else if (arc2_offset.Distance(arc1_offset.Start) < 0.0001) //if its designed to end at 0.5mm from second arc it intersects arc2 at 0
                    pts.Add(arc1_offset.Start); //End of arc1 is infact intersection, intersection is just 0
                else
                {
                    // Fallback when the offsets neither cross nor touch: each corner distance
                    // becomes twice the offset, capped at its arc's length. For example, offset
                    // 0.5 gives 1.0 on a 3-long arc but 0.8 on a 0.8-long arc.
                    prev.CornerDist2 = Math.Min(2 * offset, arc1.Length);
                    this.CornerDist1 = Math.Min(2 * offset, arc2.Length);

                    return;
                }
            }
            DALVEREX.Genamo.Point2d intersect;
            if (pts.Count == 1)
                intersect = pts[0];
            else
            {
                // With several intersections, `arc1_offset` is trimmed to the first and to the
                // last point. The point that leaves the longer piece of the first offset is kept,
                // which is the one farther along it.
                DALVEREX.Genamo.Arc2d arc1_offset1 = new DALVEREX.Genamo.Arc2d(arc1_offset);
                DALVEREX.Genamo.Arc2d arc1_offset2 = new DALVEREX.Genamo.Arc2d(arc1_offset);
                arc1_offset1.SetEnd(pts[0]);
                arc1_offset2.SetEnd(pts[pts.Count - 1]);
                intersect = pts[0];
                //if the intersecting arc is shorter than say we intersect closer to third arc and not at our intersection
                if (arc1_offset1.Length < arc1_offset2.Length)
                    intersect = pts[pts.Count - 1];
            }


            DALVEREX.Genamo.Point2d p1;
            DALVEREX.Genamo.Point2d p2;
            // The foot point on the original first arc lies a distance of `offset` back from the
            // intersection, square to the offset direction. For a line that direction is its angle
            // minus 90°; for an arc, the tangent estimate is refined by `CalcCornerPos` between
            // the arc's start and that estimate.
            if (arc1_offset.Linear)
                p1 = intersect.Polar(arc1_offset.Start.Angle(arc1_offset.End) - Math.PI*0.5, -signedOffset);
            else //arc
            {
                p1 = intersect.Polar(arc1_offset.Tangent(intersect) - Math.PI * 0.5, -signedOffset);
                DALVEREX.Genamo.Point2d newp = CalcCornerPos(intersect, arc1.End,arc1, 0, arc1.Param(p1));
                if (!(newp is null))
                    p1 = newp;
            }
            // Same projection for the second arc, but the refinement searches between the
            // estimate's parameter and the arc's end.
            if (arc2_offset.Linear)
                p2 = intersect.Polar(arc2_offset.Start.Angle(arc2_offset.End) - Math.PI*0.5, -signedOffset);
            else //arc             
            {
                p2 = intersect.Polar(arc2_offset.Tangent(intersect) - Math.PI * 0.5, -signedOffset);

                DALVEREX.Genamo.Point2d newp = CalcCornerPos(intersect, arc2.Start, arc2, arc2.Param(p2), 1);
                if (!(newp is null))
                    p2 = newp;
            }

            if (TestPlot)
            {
                CadAPI.AddPoint(intersect, DALVEREX.DORROTRA.CadColor.Red);
                CadAPI.AddLine(intersect, p1, DALVEREX.DORROTRA.CadColor.Blue);
                CadAPI.AddLine(intersect, p2, DALVEREX.DORROTRA.CadColor.Blue);
            }

            // After trimming, `arc1` runs from its foot point to the corner and `arc2` from the
            // corner to its foot point, so their lengths are the corner zones.
            arc1.SetStart(p1);
            arc2.SetEnd(p2);
            
            prev.CornerDist2 = arc1.Length;
            this.CornerDist1 = arc2.Length;
        }
        /// <summary>
        /// Searches the arc `a` between parameters `par1` and `par2` for a point from which `p1`
        /// and `pt` are seen at a right angle, that is, where the dot product of the vectors to
        /// them is zero. Returns that point, or null when `Calc.Brent` reports failure, in which
        /// case the caller keeps its tangent-based estimate.
        /// </summary>
        private DALVEREX.Genamo.Point2d CalcCornerPos(DALVEREX.Genamo.Point2d pt, DALVEREX.Genamo.Point2d p1, DALVEREX.Genamo.Arc2d a, double par1, double par2)
        {
            double result;
            // The bounds are ordered with Min/Max so the search interval is valid whichever
            // parameter is larger; the tolerance is 1e-6.
            if (DALVEREX.Genamo.Calc.Brent(Math.Min(par1, par2), Math.Max(par1, par2), (par) => {
                DALVEREX.Genamo.Point2d middlePoint = a.Eval(par);
                DALVEREX.Genamo.Vector2d v1 = new DALVEREX.Genamo.Vector2d(middlePoint, p1);
                DALVEREX.Genamo.Vector2d v2 = new DALVEREX.Genamo.Vector2d(middlePoint, pt);
                return ((double)v1.DotProduct(v2));
            }, 
                out result, 0.000001, 0))
            {
                return a.Eval(result);
            }
            else
                return null;
        }
        /// <summary>
        /// Prepares this segment's corner data from its neighbours, either of which may be null:
        /// the radius used for slowing down, turn angles at both ends, corner distances, and
        /// finally `EntryFeed` and `ExitFeed`. `hfcorner` and `lfcorner` are angles in degrees that
        /// bound the turn range over which the corner feed is blended. Because `IntersectDist`
        /// writes into `prevseg`, the previous segment's `CornerDist2` is only final after this
        /// call runs on its successor.
        /// </summary>
        internal void CalcCorner(NCSeg3D prevseg, NCSeg3D nextseg, double hfcorner, double lfcorner, Compensation comp, double offset)
        {
            //Determine arc tangent
            DALVEREX.Genamo.Arc3d arc1 = prevseg == null ? null : prevseg.Arc;
            DALVEREX.Genamo.Arc3d arc2 = nextseg == null ? null : nextseg.Arc;
            DALVEREX.Genamo.Arc3d botArc1 = null;
            if (prevseg != null)
                botArc1 = prevseg.GetBottomArc();
            DALVEREX.Genamo.Arc3d botArc2 = null;
            if (nextseg != null)
                botArc2 = nextseg.GetBottomArc();
            // This segment's own bottom arc, compared against the neighbours' bottom arcs; the
            // name `topArc` is only a local label.
            DALVEREX.Genamo.Arc3d topArc = GetBottomArc();


            // A preset radius is scaled by `ArcFac`; otherwise non-linear arcs take their own
            // radius. A linear segment with no preset radius keeps its value, so no radius-based
            // slowdown applies.
            if (SegmentRadius > 0)
                SegmentRadius *= this.ArcFac;
            else if(!Arc.Linear)
                SegmentRadius = Arc.Radius * ArcFac;

            // Turn angles are measured on both the arcs and the bottom arcs, and the larger of
            // each pair is kept, so a sharp turn on either path lowers the corner feed.
            TurnAngle1 = TurnAngle(arc1, Arc);
            TurnAngle2 = TurnAngle(this.Arc, arc2);

            double turnAngleBot1 = TurnAngle(botArc1, topArc);
            double turnAngleBot2 = TurnAngle(topArc, botArc2);
            TurnAngle1 = Math.Max(TurnAngle1, turnAngleBot1);
            TurnAngle2 = Math.Max(TurnAngle2, turnAngleBot2);

            // A loop end is treated as a straight continuation.
            if (Loop1)
                TurnAngle1 = 0;
            if (Loop2)
                TurnAngle2 = 0;

            if (offset > 0.000001)
            {
                IntersectDist(prevseg, comp, offset);
            }
            // At a path end, the lead-in acts as the previous segment, or this segment acts as the
            // lead-out's previous one. The `else` means a segment with neither neighbour only gets
            // the lead-in corner, and these calls do not check the offset threshold.
            if (prevseg == null && FormulaLabForm.LEADIN != null)
            {
                IntersectDist(FormulaLabForm.LEADIN, comp, offset);
            }
            else if (nextseg == null && FormulaLabForm.LEADOUT != null)
            {
                FormulaLabForm.LEADOUT.IntersectDist(this, comp, offset);
            }


            //lessen feedrate in SegmentRadius is small as the tool moves slowly
            if (SegmentRadius > 0)
            {
                // Neither feed may drop below the lower of the two low feeds.
                double minFeed = Math.Min(LowFeed1, LowFeed2);
                if (SegmentRadius < CutDir1.Length)
                {
                    // The limit grows linearly from `LowFeedOuter1` at radius 0 to `Feed1` at a
                    // radius equal to the cut-direction length. For example, outer 100, Feed1
                    // 1000, cut length 10 and radius 5 give 100 + 0.5·900 = 550.
                    double LowFeedLimit = LowFeedOuter1 + (SegmentRadius / CutDir1.Length) * (Feed1 - LowFeedOuter1);
                    Feed1 = Math.Max(Math.Min(Feed1, LowFeedLimit), minFeed);
                }
                if (SegmentRadius < CutDir2.Length)
                {
                    double LowFeedLimit = LowFeedOuter2 + (SegmentRadius / CutDir2.Length) * (Feed2 - LowFeedOuter2);
                    Feed2 = Math.Max(Math.Min(Feed2, LowFeedLimit), minFeed);
                }
            }

            // Corner feeds start at the possibly lowered segment feeds and are reduced below only
            // at sharp enough, non-loop corners.
            EntryFeed = Feed1;
            ExitFeed = Feed2;


            if (Loop1 == false)
            {
                // Above `lfcorner` degrees the corner runs at the full low feed; between
                // `hfcorner` and `lfcorner` the feed is blended from `Feed1` toward `LowFeed1`
                // according to where the angle falls in that range; at or below `hfcorner` it
                // stays at `Feed1`.
                if (TurnAngle1 > lfcorner * DALVEREX.Genamo.Calc.DegToRad)
                {
                    EntryFeed = LowFeed1;
                }
                else if (TurnAngle1 > hfcorner * DALVEREX.Genamo.Calc.DegToRad)
                {
                    // The angle is converted from radians to degrees before mapping, since the
                    // thresholds are in degrees.
                    double par = DALVEREX.Genamo.Calc.Map(TurnAngle1 * (180 / Math.PI), hfcorner, lfcorner, 0, 1);
                    EntryFeed = DALVEREX.Genamo.Calc.Interpolate(Feed1, LowFeed1, par);
                }

            }

            // Exit side, with the same thresholds and blending as the entry side but using
            // `TurnAngle2`, `Feed2` and `LowFeed2`.
            if (Loop2 == false)
            {
                if (TurnAngle2 > lfcorner * DALVEREX.Genamo.Calc.DegToRad)
                {
                    ExitFeed = LowFeed2;
                }
                else if (TurnAngle2 > hfcorner * DALVEREX.Genamo.Calc.DegToRad)
                {
                    double par = DALVEREX.Genamo.Calc.Map(TurnAngle2 * (180 / Math.PI), hfcorner, lfcorner, 0, 1);
                    ExitFeed = DALVEREX.Genamo.Calc.Interpolate(Feed2, LowFeed2, par);
                }
            }
        }
        /// <summary>
        /// Builds the arc through the start, mid and end points, each moved back by its cut
        /// direction; the middle uses the cut direction interpolated halfway along the arc.
        /// </summary>
        public DALVEREX.Genamo.Arc3d GetBottomArc()
        {
            DALVEREX.Genamo.Vector3d mid = Arc.InterpolateVectors(this.CutDir1, this.CutDir2, 0.5, false, true);
            DALVEREX.Genamo.Point3d p1 = Arc.StartPoint - this.CutDir1;
            DALVEREX.Genamo.Point3d pmid = Arc.MidPoint - mid;
            DALVEREX.Genamo.Point3d p2 = Arc.EndPoint - this.CutDir2;
            return new DALVEREX.Genamo.Arc3d(p1, pmid, p2);
        }

        /// <summary>
        /// Angle between the tangent at the end of `a1` and at the start of `a2`. A missing arc
        /// yields 0, so a path end counts as no turn.
        /// </summary>
        double TurnAngle(DALVEREX.Genamo.Arc3d a1, DALVEREX.Genamo.Arc3d a2)
        {
            if (a1 is null || a2 is null)
                return 0;
            DALVEREX.Genamo.Vector3d v1 = a1.Tangent(1.0);
            DALVEREX.Genamo.Vector3d v2 = a2.Tangent(0);
            return v1.Angle(v2);
        }

        private DALVEREX.Genamo.Arc3d CalcCornerArcOLD(DALVEREX.Genamo.Arc3d a13d, DALVEREX.Genamo.Arc3d a23d, double err)
        {
            if (a13d is null || a23d is null)
                return null;

            DALVEREX.Genamo.Vector3d v13d = -a13d.Tangent(1.0);
            DALVEREX.Genamo.Vector3d v23d = a23d.Tangent(0.0);

            //determine arc for 3D to 2D plane - to get a plane circle
            devDept.Geometry.Vector3D p13d = new devDept.Geometry.Vector3D(v13d.x, v13d.y, v13d.z);
            devDept.Geometry.Vector3D p23d = new devDept.Geometry.Vector3D(v23d.x, v23d.y, v23d.z);
            devDept.Geometry.Point3D p3d = new devDept.Geometry.Point3D(a13d.EndPoint.x, a13d.EndPoint.y, a13d.EndPoint.z);
            devDept.Geometry.Plane p = new devDept.Geometry.Plane(p3d, p3d + p13d, p3d + p23d);

            devDept.Geometry.Point2D p13d2 = p.Project(p3d + p13d);
            devDept.Geometry.Point2D p23d2 = p.Project(p3d + p23d);

            DALVEREX.Genamo.Vector2d v13d2 = new DALVEREX.Genamo.Vector2d(p13d2.X, p13d2.Y);
            DALVEREX.Genamo.Vector2d v23d2 = new DALVEREX.Genamo.Vector2d(p23d2.X, p23d2.Y);

            DALVEREX.Genamo.Line2d l13d2 = new DALVEREX.Genamo.Line2d(DALVEREX.Genamo.Point2d.Origo, DALVEREX.Genamo.Point2d.Origo + v13d2);
            DALVEREX.Genamo.Line2d l23d2 = new DALVEREX.Genamo.Line2d(DALVEREX.Genamo.Point2d.Origo, DALVEREX.Genamo.Point2d.Origo + v23d2);

            double maxength = Math.Max(a13d.Length, a23d.Length) * 0.5;
            if (maxength > a13d.Length)
                maxength = a13d.Length;
            if (maxength > a23d.Length)
                maxength = a23d.Length;

            DALVEREX.Genamo.Point2d pagnr = DALVEREX.Genamo.Point2d.Origo;
            DALVEREX.Genamo.Point2d p3 = DALVEREX.Genamo.Calc.Bisect(pagnr, pagnr + v13d2, pagnr + v23d2);
            DALVEREX.Genamo.Vector2d v3 = new DALVEREX.Genamo.Vector2d(pagnr, p3);
            v3.Normalize();
            DALVEREX.Genamo.Point2d p33 = pagnr + v3 * err;
            DALVEREX.Genamo.Circle2d c2d = null;

            foreach (DALVEREX.Genamo.Circle2d c in DALVEREX.Genamo.Apollonius2d.ComputeTanTanTan(l13d2, l23d2, p33))
            {
                if (DALVEREX.Genamo.Calc.Equals(c.Distance(pagnr), err))
                {
                    c2d = c;
                    break;
                }

            }
            if (c2d is null)
                return null;

            double dist2d = Math.Min(pagnr.Distance(l13d2.ClosestPointInfinite(c2d.Center)), maxength);

            //create points on the 3d version of original arc and then third point to identify the circle
            DALVEREX.Genamo.Point2d s2d = pagnr + v13d2 * dist2d;
            DALVEREX.Genamo.Point2d e2d = pagnr + v23d2 * dist2d;
            DALVEREX.Genamo.Arc2d a2d = DALVEREX.Genamo.Arc2d.CreateSED(s2d, e2d, v13d2.Angle + Math.PI);
            devDept.Geometry.Point3D s3d = p.PointAt(new devDept.Geometry.Point2D(a2d.Start.x, a2d.Start.y));
            devDept.Geometry.Point3D p33d = p.PointAt(new devDept.Geometry.Point2D(a2d.MidPoint.x, a2d.MidPoint.y));
            devDept.Geometry.Point3D e3d = p.PointAt(new devDept.Geometry.Point2D(a2d.End.x, a2d.End.y));

            return new DALVEREX.Genamo.Arc3d(new DALVEREX.Genamo.Point3d(s3d.X, s3d.Y, s3d.Z), new DALVEREX.Genamo.Point3d(p33d.X, p33d.Y, p33d.Z), new DALVEREX.Genamo.Point3d(e3d.X, e3d.Y, e3d.Z));
        }

        private DALVEREX.Genamo.Arc3d CornerArc(DALVEREX.Genamo.Arc3d a13d, DALVEREX.Genamo.Arc3d a23d, double err)
        {
            if (a13d is null || a23d is null)
                return null;

            DALVEREX.Genamo.Vector3d v13d = -a13d.Tangent(1.0);
            DALVEREX.Genamo.Vector3d v23d = a23d.Tangent(0.0);
            v13d.Normalize();
            v23d.Normalize();
            double angle = v13d.Angle(v23d);

            DALVEREX.Genamo.Vector2d v13d2 = new DALVEREX.Genamo.Vector2d(1, 0);
            DALVEREX.Genamo.Vector2d v23d2 = DALVEREX.Genamo.Vector2d.CreateFromAngle(angle);

            DALVEREX.Genamo.Line2d l13d2 = new DALVEREX.Genamo.Line2d(DALVEREX.Genamo.Point2d.Origo, DALVEREX.Genamo.Point2d.Origo + v13d2);
            DALVEREX.Genamo.Line2d l23d2 = new DALVEREX.Genamo.Line2d(DALVEREX.Genamo.Point2d.Origo, DALVEREX.Genamo.Point2d.Origo + v23d2);

            double maxength = Math.Max(a13d.Length, a23d.Length) * 0.5;
            if (maxength > a13d.Length)
                maxength = a13d.Length;
            if (maxength > a23d.Length)
                maxength = a23d.Length;

            DALVEREX.Genamo.Point2d pagnr = DALVEREX.Genamo.Point2d.Origo;
            DALVEREX.Genamo.Point2d p3 = DALVEREX.Genamo.Calc.Bisect(pagnr, pagnr + v13d2, pagnr + v23d2);
            DALVEREX.Genamo.Vector2d v3 = new DALVEREX.Genamo.Vector2d(pagnr, p3);
            v3.Normalize();
            DALVEREX.Genamo.Point2d p33 = pagnr + v3 * err;
            DALVEREX.Genamo.Circle2d c2d = null;

            foreach (DALVEREX.Genamo.Circle2d c in DALVEREX.Genamo.Apollonius2d.ComputeTanTanTan(l13d2, l23d2, p33))
            {
                if (DALVEREX.Genamo.Calc.Equals(c.Distance(pagnr), err))
                {
                    c2d = c;
                    break;
                }

            }
            if (c2d is null)
                return null;

            double dist2d = Math.Min(pagnr.Distance(l13d2.ClosestPointInfinite(c2d.Center)), maxength);
            DALVEREX.Genamo.Point3d p1 = a13d.EndPoint + v13d * dist2d;
            DALVEREX.Genamo.Point3d p2 = a13d.EndPoint + v23d * dist2d;
            return new DALVEREX.Genamo.Arc3d(p1, p2, -v13d);
        }

        /// <summary>
        /// Cuts the corner zones off the arc. It returns the start corner piece, the middle
        /// remainder and the end corner piece, in path order, leaving out zones of 0.0001 or less.
        /// Corner pieces run at a constant corner feed (`EntryFeed` or `ExitFeed` at both ends) and
        /// cannot be split again. Only the fields listed in each initializer are copied, so, for
        /// example, `Acc` and `Dec` stay at their defaults on corner pieces. Degenerate or
        /// zone-free segments come back as the single original object.
        /// </summary>
        internal List<NCSeg3D> CornerSplit()
        {
            List<NCSeg3D> retval = new List<NCSeg3D>();
            if (Length < 0.000001)
            {
                retval.Add(this);
                return retval;
            }


            if(CornerDist1 <= 0 && CornerDist2 <= 0)
            {
                retval.Add(this);
                return retval;
            }
            // Corner zones that cover the whole arc leave nothing between them, so the segment
            // stays whole and is barred from later splitting.
            if(TLength < 0.000001)
            {
                this.AllowSplit = false;
                retval.Add(this);
                return retval;
            }
            //                     s1         s2    s3         s4            
            //Segment - Feed1 - CD1 - EntryFeed - Feed1 - ExitFeed - CD2 - Feed2 - Segment
            //                s1         s2
            //Segment - Feed1 - Feed2 - Feed2 - Segment

            NCSeg3D s = this;
            if (CornerDist1 > 0.0001)
            {
                DALVEREX.Genamo.Arc3d after = new DALVEREX.Genamo.Arc3d(this.Arc);
                DALVEREX.Genamo.Arc3d before = new DALVEREX.Genamo.Arc3d(this.Arc);
                double seg1Length = CornerDist1;

                // The cut parameter is the zone length divided by the arc length. For example,
                // `CornerDist1` 2 on a 10-long arc cuts at 0.2.
                double par = seg1Length / Length;
                DALVEREX.Genamo.Point3d p = after.Eval(par);
                DALVEREX.Genamo.Vector3d cv = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par, true, true);
                after.SetEnd(p);
                before.SetStart(p);

                // Start corner piece: the name `after` refers to the arc trimmed to end at the
                // cut, which is the front part.
                retval.Add(new NCSeg3D()
                {
                    Arc = after,
                    CutDir1 = this.CutDir1,
                    CutDir2 = cv,
                    EntryFeed = this.EntryFeed,
                    ExitFeed = this.EntryFeed,
                    Feed1 = this.Feed1,
                    Feed2 = this.Feed1,
                    SegmentRadius = this.SegmentRadius,
                    Q = this.Q,
                    SplitNode = true,
                    AllowSplit = false});
                // The remainder becomes `s`, so the end-zone cut below measures against it rather
                // than the full arc.
                s = new NCSeg3D() {
                    Arc = before,
                    CutDir1 = cv,
                    CutDir2 = this.CutDir2,
                    EntryFeed = this.EntryFeed,
                    ExitFeed = this.ExitFeed,
                    Feed1 = this.Feed1,
                    Feed2 = this.Feed2,
                    Acc = this.Acc,
                    Dec = this.Dec,
                    SplitNode = true,
                    SegmentRadius = this.SegmentRadius,
                    Q = this.Q};
            }
            if (CornerDist2 > 0.0001)
            {
                DALVEREX.Genamo.Arc3d after = new DALVEREX.Genamo.Arc3d(s.Arc);
                DALVEREX.Genamo.Arc3d before = new DALVEREX.Genamo.Arc3d(s.Arc);
                double seg2Dist = CornerDist2;
                // The end zone is measured back from the remainder's end. For example, with a
                // 10-long arc and zones 2 and 3, the remainder is 8 long and the cut parameter is
                // (8 − 3)/8 = 0.625.
                double seg2Length = s.Length - seg2Dist;

                double par = seg2Length / s.Length;
                DALVEREX.Genamo.Point3d p = after.Eval(par);
                DALVEREX.Genamo.Vector3d cv = s.Arc.InterpolateVectors(s.CutDir1, s.CutDir2, par, true, true);
                after.SetEnd(p);
                before.SetStart(p);
                NCSeg3D newSeg = new NCSeg3D()
                {
                    Arc = before,
                    CutDir1 = cv,
                    CutDir2 = s.CutDir2,
                    EntryFeed = s.ExitFeed,
                    ExitFeed = s.ExitFeed,
                    Feed1 = s.Feed2,
                    Feed2 = s.Feed2,
                    SegmentRadius = this.SegmentRadius,
                    Q = this.Q,
                    SplitNode = true,
                    AllowSplit = false
                };
                s = new NCSeg3D()
                {
                    Arc = after,
                    CutDir1 = s.CutDir1,
                    CutDir2 = cv,
                    EntryFeed = s.EntryFeed,
                    ExitFeed = s.ExitFeed,
                    Feed1 = s.Feed1,
                    Feed2 = s.Feed2,
                    Acc = s.Acc,
                    Dec = s.Dec,
                    SplitNode = true,
                    SegmentRadius = s.SegmentRadius,
                    Q = this.Q
                };
                // The middle piece goes before the end corner piece, keeping path order.
                retval.Add(s);
                retval.Add(newSeg);
            }
            else
            {
                retval.Add(s);
            }
            // Only the first piece inherits the original's `SplitNode` flag; the others stay
            // marked as split nodes.
            retval[0].SplitNode = this.SplitNode;
            return retval;
        }

        /// <summary>
        /// Divides the segment where speed stops rising and starts falling, using v² = v0² + 2·a·s
        /// for both the acceleration from `EntryFeed` and the deceleration into `ExitFeed`. It
        /// returns three pieces when the `s1Len`/`s3Len` values pass the range checks, otherwise
        /// two pieces at the meeting point, and otherwise the original alone. Pieces carry only
        /// arc, cut directions, entry/exit feeds, radius and quality.
        /// </summary>
        internal List<NCSeg3D> Split()
        {
            List<NCSeg3D> retval = new List<NCSeg3D>();

            if (Length < 0.000001)
            {
                retval.Add(this);
                return retval;
            }

            //                          s1         s2            s3(between index 3/4 of original)
            //                  Feed1 | Feed2 | Feed2 
            //Segment s1 - Feed1 - EntryFeed - MidFeed - ExitFeed - s3 Segment

            double MidFeed = (Feed2 * Feed2 - Feed1 * Feed1) / (2 * Length);
            // Speed that decelerating at `Dec` over the whole length would start from in order to
            // arrive at `ExitFeed`.
            double EndProbableFeed = Math.Sqrt(ExitFeed*ExitFeed + 2 * Dec * Length);
            // Distance where the acceleration curve from `EntryFeed` meets the deceleration curve
            // into `ExitFeed`. For example, entry 0, exit 0, `Acc` = `Dec` = 1 and length 8 give
            // `EndProbableFeed` 4, a meeting point at 16/4 = 4, and `EndFeedS1` = √8 ≈ 2.83.
            double middleArcLen = (EndProbableFeed* EndProbableFeed - EntryFeed * EntryFeed) / (2*Acc + 2*Dec); //end speed will be replaced by the end speed of first part of middle segment...
            double s1Len = (Feed1 * Feed1 - EntryFeed * EntryFeed) / (2 * Acc - 2 * MidFeed);
            double s3Len = (Feed1 * Feed1 - EndProbableFeed * EndProbableFeed) / (-2 * Dec - 2 * MidFeed);
            double EndFeedS1 = Math.Sqrt(EntryFeed * EntryFeed + 2*Acc*middleArcLen);
            double EndFeedS2 = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * s1Len);
            double EndFeedS3 = Math.Sqrt(EndProbableFeed * EndProbableFeed - 2 * Dec * s3Len);

            // A negative value under a square root produces NaN here, which leaves the segment
            // whole.
            if (Double.IsNaN(EndFeedS1) || Double.IsNaN(EndFeedS2) || Double.IsNaN(EndFeedS3))
            {
                retval.Add(this);
                return retval;
            }
            if (middleArcLen < 0.000000001)
            {
                retval.Add(this);
                return retval;
            }
            // When the three-piece lengths are unusable, the segment is cut once at the meeting
            // point, provided that point lies within the arc.
            if(Double.IsNaN(s1Len) || Double.IsNaN(s3Len) || Double.IsInfinity(s1Len) || Double.IsInfinity(s3Len) || s3Len - s1Len <= 0 || s1Len >= Length || s1Len < 0)
            {
                if (Double.IsNaN(middleArcLen) || Double.IsInfinity(middleArcLen))
                {
                    retval.Add(this);
                    return retval;
                }

                DALVEREX.Genamo.Arc3d s = new DALVEREX.Genamo.Arc3d(this.Arc);
                DALVEREX.Genamo.Arc3d m = new DALVEREX.Genamo.Arc3d(this.Arc);
                double par_s1 = middleArcLen / Length;
                if (par_s1 < 0 || par_s1 > 1)
                {
                    retval.Add(this);
                    return retval;
                }
                DALVEREX.Genamo.Point3d p1 = s.Eval(par_s1);
                DALVEREX.Genamo.Vector3d v1 = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par_s1, true, true);

                s.SetEnd(p1);
                m.SetStart(p1);
                
                // The two pieces meet at `EndFeedS1`, so speed rises to that value and then falls
                // to `ExitFeed`.
                retval.Add(new NCSeg3D() { Arc = s, CutDir1 = this.CutDir1, CutDir2 = v1, EntryFeed = this.EntryFeed, ExitFeed = EndFeedS1, SegmentRadius = this.SegmentRadius, Q = this.Q });
                retval.Add(new NCSeg3D() { Arc = m, CutDir1 = v1, CutDir2 = this.CutDir2, EntryFeed = EndFeedS1, ExitFeed = this.ExitFeed, SegmentRadius = this.SegmentRadius, Q = this.Q });

                return retval;

            }

            DALVEREX.Genamo.Arc3d seg1 = new DALVEREX.Genamo.Arc3d(this.Arc);
            DALVEREX.Genamo.Arc3d seg2 = new DALVEREX.Genamo.Arc3d(this.Arc);
            DALVEREX.Genamo.Arc3d seg3 = new DALVEREX.Genamo.Arc3d(this.Arc);
            // Cut parameters are clamped into 0..1 so `Eval` stays on the arc.
            double par1 = s1Len / Length;
            double par2 = s3Len / Length;
            if (par1 < 0 || par1 > 1)
            {
                par1 = DALVEREX.Genamo.Calc.Clamp(par1, 0, 1);
            }
            if (par2 < 0 || par2 > 1)
            {
                par2 = DALVEREX.Genamo.Calc.Clamp(par2, 0, 1);
            }
            DALVEREX.Genamo.Point3d pt1 = seg1.Eval(par1);
            DALVEREX.Genamo.Point3d pt2 = seg1.Eval(par2);
            DALVEREX.Genamo.Vector3d cv1 = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par1, true, true);
            DALVEREX.Genamo.Vector3d cv2 = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par2, true, true);
            seg1.SetEnd(pt1);
            seg2.SetStart(pt1);
            seg2.SetEnd(pt2);
            seg3.SetStart(pt2);
            
            // Three pieces chained so that each exit feed equals the next piece's entry feed.
            retval.Add(new NCSeg3D() { Arc = seg1, CutDir1 = this.CutDir1, CutDir2 = cv1, EntryFeed = this.EntryFeed, ExitFeed = EndFeedS2, SegmentRadius = this.SegmentRadius, Q = this.Q });
            retval.Add(new NCSeg3D() { Arc = seg2, CutDir1 = cv1, CutDir2 = cv2, EntryFeed = EndFeedS2, ExitFeed = EndFeedS3, SegmentRadius = this.SegmentRadius, Q = this.Q });
            retval.Add(new NCSeg3D() { Arc = seg3, CutDir1 = cv2, CutDir2 = this.CutDir2, EntryFeed = EndFeedS3, ExitFeed = this.ExitFeed, SegmentRadius = this.SegmentRadius, Q = this.Q });

            return retval;

        }
        /// <summary>
        /// Divides the segment into up to three pieces using a `SpeedProfile` built from both
        /// target feeds, the entry and exit feeds, the length and the acceleration limits. Cuts are
        /// made at distances `l0` and `l0 + l1`, and the pieces are joined at speeds `f1` and `f2`.
        /// This call modifies this segment's `EntryFeed`, `ExitFeed`, `Acc` and `Dec` before
        /// building the profile.
        /// </summary>
        internal List<NCSeg3D> Split2()
        {
            List<NCSeg3D> retval = new List<NCSeg3D>();
            if (Length < 0.000001)
            {
                retval.Add(this);
                return retval;
            }

            //                         s1         s2                  s3  s4
            // Segment - Feed1 |  EntryFeed | ??? | ExitFeed - Feed2 | Segment
            // Segment - Feed1 |  ??? |  Feed2 | Segment

            if (this.EntryFeed > this.Feed1)
                this.EntryFeed = this.Feed1;

            // Entry and exit feeds are capped at their target feeds, so the profile never begins
            // or ends above the feed it aims for.
            if (this.ExitFeed > this.Feed2)
                this.ExitFeed = this.Feed2;

            // `Acc` and `Dec` get a floor of 0.001, so the profile always receives positive
            // limits.
            if (this.Acc < 0.001)
                this.Acc = 0.001;
            if (this.Dec < 0.001)
                this.Dec = 0.001;
            SpeedProfile sp = new SpeedProfile(this.Feed1, this.EntryFeed, this.Feed2, this.ExitFeed, this.Length, this.Acc, this.Dec);
            DALVEREX.Genamo.Arc3d s1 = new DALVEREX.Genamo.Arc3d(this.Arc);
            DALVEREX.Genamo.Arc3d s2 = new DALVEREX.Genamo.Arc3d(this.Arc);
            DALVEREX.Genamo.Arc3d s3 = new DALVEREX.Genamo.Arc3d(this.Arc);
            // Cut distances are converted to arc parameters by dividing by the length and clamped
            // into 0..1.
            double par1 = sp.l0/Length;
            double par2 = (sp.l0 + sp.l1) / Length;
            if (par1 < 0 || par1 > 1)
            {
                par1 = DALVEREX.Genamo.Calc.Clamp(par1, 0, 1);
            }
            if (par2 < 0 || par2 > 1)
            {
                par2 = DALVEREX.Genamo.Calc.Clamp(par2, 0, 1);
            }
            // Cuts that coincide or come out reversed after clamping leave the segment whole.
            if (par1 >= par2)
            {
                retval.Add(this);
                return retval;
            }
            DALVEREX.Genamo.Point3d pt1 = s1.Eval(par1);
            DALVEREX.Genamo.Point3d pt2 = s1.Eval(par2);
            DALVEREX.Genamo.Vector3d cv1 = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par1, true, true);
            DALVEREX.Genamo.Vector3d cv2 = this.Arc.InterpolateVectors(this.CutDir1, this.CutDir2, par2, true, true);
            s1.SetEnd(pt1);
            s2.SetStart(pt1);
            s2.SetEnd(pt2);
            s3.SetStart(pt2);

            

            // Pieces of 1e-9 length or less are dropped, so a profile with no middle or end part
            // yields fewer pieces; the feeds of the remaining pieces still come from `f1` and
            // `f2`.
            if(s1.Length > 0.000000001)
                retval.Add(new NCSeg3D() { Arc = s1, CutDir1 = this.CutDir1, CutDir2 = cv1, EntryFeed = this.EntryFeed, ExitFeed = sp.f1, SegmentRadius = this.SegmentRadius, Q = this.Q });
            if(s2.Length > 0.000000001)
                retval.Add(new NCSeg3D() { Arc = s2, CutDir1 = cv1, CutDir2 = cv2, EntryFeed = sp.f1, ExitFeed = sp.f2, SegmentRadius = this.SegmentRadius, Q = this.Q });
            if(s3.Length > 0.000000001)
                retval.Add(new NCSeg3D() { Arc = s3, CutDir1 = cv2, CutDir2 = this.CutDir2, EntryFeed = sp.f2, ExitFeed = this.ExitFeed, SegmentRadius = this.SegmentRadius, Q = this.Q });

            // If every piece was dropped, the original is returned, so the caller always gets at
            // least one segment.
            if (retval.Count <= 0)
                retval.Add(this);
            return retval;
        }


    }
}
