/*
 * Adjusts the tool direction vectors of a cut path for tool acceleration and lag, and lowers feeds
 * after sharp inner corners. Calculate builds one TVNode per input point and marks it as an inner
 * corner, outer corner or part of an arc. It then inserts extra nodes at set distances along the
 * path and collects node pairs whose LagPar is blended by arc length. ApplyTV then tilts each cut
 * direction by Lag times LagPar and by Tac. CalculateInnerFeeds is a separate pass that ramps Feed
 * back up from the feed at each inner corner. CalcForbiddenSplit must fill dist1 on the points
 * before the nodes are built, because the constructor copies it and InsertNodeAfter reads it.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    /// <summary>
    /// A point of the cut path with the state the lag and acceleration passes need. The node list
    /// is ordered along the path, and each node also describes the segment that runs to the next
    /// node.
    /// </summary>
    class TVNode
    {
        /// <summary>
        /// Read by GetLagParam: a straight segment gets lag parameter 1 when set and 0 otherwise.
        /// </summary>
        public static bool TiltForward;
        public Point3d Position;
        /// <summary>
        /// Middle point of the segment from this node to the next. Interpolate and the insert
        /// helpers treat a null value as a straight segment.
        /// </summary>
        public Point3d ArcPos;
        /// <summary>
        /// Vector from the bottom point to Position; ApplyTV writes its tilted form into the
        /// output.
        /// </summary>
        public Vector3d CutDir;
        /// <summary>
        /// Its length is used as the material thickness in GetAccDist and GetLagParam, and Position
        /// minus it gives the bottom path in GetCutDirBottom.
        /// </summary>
        public Vector3d CutDirOriginal;
        /// <summary>
        /// Feed2 holds the feed at the next node; the insert helpers and the write-back in
        /// CalculateInnerFeeds keep it equal to the following node's Feed.
        /// </summary>
        public double Feed = 200,
                      Feed2 = 200;
        /// <summary>
        /// Turn angle at this node in radians, from TurnAngle; 0 at both path ends.
        /// </summary>
        public double ang;
        /// <summary>
        /// False when FormulaLabForm reports an inner corner for this point under the active
        /// compensation.
        /// </summary>
        public bool outer;
        /// <summary>
        /// Fraction of Lag that ApplyTV applies, normally between 0 and 1. CalculateInnerFeeds
        /// starts it at -1 so that untouched nodes are skipped.
        /// </summary>
        public double LagPar;
        /// <summary>
        /// Lag distance from FormulaMaterial.TVL. In CalculateInnerFeeds it instead holds the feed
        /// at the last inner corner.
        /// </summary>
        public double Lag;
        /// <summary>
        /// Sideways tool acceleration offset, applied along the bisector in ApplyTV.
        /// </summary>
        public double Tac;
        public Quality Q = Quality.None;
        /// <summary>
        /// Fixed nodes keep their LagPar and bound the searches done by DistToPrevFixed,
        /// DistToNextFixed, GetPrevFixed and GetNextFixed.
        /// </summary>
        public bool FixedNode;
        public bool OuterCorner;
        public bool InnerCorner;
        public bool ArcAfter = false;
        public bool ArcBefore = false;
        public bool StartOfArc = false;
        public bool EndOfArc = false;
        public bool MidOfArc = false;
        /// <summary>
        /// Length, LagVal and Acc are the segment length, the current lag value and the
        /// acceleration rate used by the ramp and Balance routines. Acc also stores the
        /// acceleration distance in CalculateInnerFeeds.
        /// </summary>
        private double Length;
        private double LagVal;
        private double Acc;
        /// <summary>
        /// Copied from CalcForbiddenSplit. dist1 is the stretch after this point where no node may
        /// be inserted; dist2 is the stretch before the next corner.
        /// </summary>
        private double dist1;
        private double dist2;
        /// <summary>
        /// When true, debug arcs, circles and polylines are drawn into the CAD document.
        /// </summary>
        private static bool plot;
        /// <summary>
        /// Position in the node list, cached by Interpolate(List, List) so that pairs can be
        /// ordered and merged.
        /// </summary>
        private int idx = -1;

        public TVNode() { }
        /// <summary>
        /// Position and CutDir are rebuilt as new objects from the source point, and ArcPos and
        /// CutDirOriginal are rebuilt only when the source has them. The angle, corner side, Tac,
        /// Lag and LagPar come from the caller. dist1 and dist2 come from the source so that
        /// forbidden zones survive into the node list.
        /// </summary>
        public TVNode(PrepCut3d.Point3DVec pv, double ang, bool outer, double tac, double lag, double lagpar)
        {
            this.Position = new Point3d(pv.Position);
            if (pv.ArcPos != null)
                this.ArcPos = new Point3d(pv.ArcPos);
            this.CutDir = new Vector3d(pv.CutDir);
            if (pv.CutDirOriginal != null)
                this.CutDirOriginal = new Vector3d(pv.CutDirOriginal);
            this.Feed = pv.Feed;
            this.Feed2 = pv.Feed2;
            this.Q = pv.Q;
            this.ang = ang;
            this.outer = outer;

            this.Tac = tac;
            this.Lag = lag;
            this.LagPar = lagpar;

            this.dist1 = pv.dist1;
            this.dist2 = pv.dist2;
        }

        /// <summary>
        /// Builds a new node at fraction par of the segment to pt, for example 0.25 of the way.
        /// Every flag stays at its default, ang is 0, and Feed, Feed2, Tac, Lag and LagPar are
        /// blended. With Feed 200 at this node and 100 at pt, par 0.25 gives 175. The caller must
        /// still reshape this node's ArcPos, because this method does not change it.
        /// </summary>
        private TVNode Interpolate(TVNode pt, double par)
        {
            double newlagpar = Calc.Interpolate(LagPar, pt.LagPar, par);
            if (ArcPos != null)
            {
                // Curved case: the point and both direction vectors follow the arc through
                // Position, ArcPos and pt.Position.
                Arc3d a = new Arc3d(Position, ArcPos, pt.Position);
                Vector3d tv = a.InterpolateVectors(this.CutDir, pt.CutDir, par, false, true);
                Vector3d tv2 = a.InterpolateVectors(this.CutDirOriginal, pt.CutDirOriginal, par, false, true);
                Arc3d arc1, arc2;
                // The start of arc2 is the new position and its middle becomes the new ArcPos, so
                // the piece from the new node to pt stays on the same circle.
                a.Split(par, out arc1, out arc2);
                double feed = Feed + (par * (pt.Feed - Feed));
                double feed2 = Feed2 + (par * (pt.Feed2 - Feed2));
                return new TVNode(new PrepCut3d.Point3DVec(arc2.StartPoint, tv, feed, feed2) { CutDirOriginal = tv2, ArcPos = arc2.MidPoint, Q = this.Q }, 0, false, Calc.Interpolate(this.Tac, pt.Tac, par), Calc.Interpolate(Lag, pt.Lag, par), newlagpar);
            }
            else
            {
                // Straight case: the position is blended linearly and the directions with
                // Vector3d.Interpolate. This needs CutDirOriginal to be set on both nodes.
                Vector3d tv = this.CutDir.Interpolate(pt.CutDir, par);
                Vector3d tv2 = this.CutDirOriginal.Interpolate(pt.CutDirOriginal, par);
                Point3d p = this.Position + (par * (pt.Position - this.Position));
                double feed = this.Feed + (par * (pt.Feed - Feed));
                double feed2 = this.Feed2 + (par * (pt.Feed2 - Feed2));
                return new TVNode(new PrepCut3d.Point3DVec(p, tv, feed, feed2) { CutDirOriginal = tv2, Q = this.Q }, 0, false, Calc.Interpolate(this.Tac, pt.Tac, par), Calc.Interpolate(Lag, pt.Lag, par), newlagpar);
            }
        }

        /// <summary>
        /// Arc from this node through ArcPos to the next node; nearly every distance and length in
        /// this class is summed from these arcs.
        /// </summary>
        public Arc3d GetArc(TVNode next)
        {
            return new Arc3d(Position, ArcPos, next.Position);
        }

        /// <summary>
        /// ang is in radians, so the threshold is converted first: 30 degrees compares against
        /// about 0.5236.
        /// </summary>
        public bool IsCorner(double angdeg)
        {
            return ang >= angdeg * Calc.DEG2RAD;
        }

        /// <summary>
        /// Distance over which the feed climbs back after an inner corner. It is thickness times
        /// the quality factor times FormulaMaterial.AccIn, so a thickness of 10, a factor of 0.3
        /// and an AccIn of 2 give 6.
        /// </summary>
        private static double GetAccDist(double thickness, Quality qual)
        {
            FormulaMaterial fm = new FormulaMaterial();
            // The factor list is indexed by quality in the order None, Rough, Medium, Fine, XFine.
            // Any other quality keeps the 0.2 default.
            List<double> factors = Material2.AccDecFactors();
            double factor = 0.2;    //just fos safezone
            if (qual == Quality.None) factor = factors[0];
            if (qual == Quality.Rough) factor = factors[1];
            if (qual == Quality.Medium) factor = factors[2];
            if (qual == Quality.Fine) factor = factors[3];
            if (qual == Quality.XFine) factor = factors[4];

            double d = thickness * factor;
            double cfm = fm.AccIn(thickness, qual);

            //calc distance for trajectory optimization
            return d * cfm;
        }

        /// <summary>
        /// Lowers the feed after each inner corner sharper than 30 degrees and lets it climb back
        /// to its own value over the acceleration distance from GetAccDist. Nodes are built first,
        /// then two nodes are inserted per corner at half and at the whole distance, then the feeds
        /// are blended. The caller's list is cleared and refilled, and the same list is returned.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> CalculateInnerFeeds(List<PrepCut3d.Point3DVec> res, Compensation comp)
        {
            List<TVNode> nodes = new List<TVNode>();

            double dist = 0;
            bool acc = false;
            double matAccDist = 0;
            double matFeed = 0;

            //make tv nodes
            for (int i = 0; i < res.Count; i++)
            {
                PrepCut3d.Point3DVec pv = res[i];
                // Inner corners are judged on the point list by FormulaLabForm; the angle test
                // below is added on top of that.
                bool outer = !FormulaLabForm.IsInnerCorner(res, i, comp);
                bool InnerCorner = false;

                //compute turn angle
                double ang = 0; Arc3d a1 = null, a2 = null;
                // Only interior points have both neighbouring segments, so the end points keep
                // angle 0 and can never be inner corners.
                if (i > 0 && i < res.Count - 1)
                {
                    a1 = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                    a2 = new Arc3d(res[i].Position, res[i].ArcPos, res[i + 1].Position);
                    ang = TurnAngle(a1, a2);
                    if (!outer && ang > 30 * Calc.DEG2RAD)
                    {
                        InnerCorner = true;
                    }
                }
                
                // Each inner corner restarts the ramp: its own feed becomes the low value, and the
                // distance counter goes back to zero.
                if(InnerCorner)
                {
                     matFeed = pv.Feed;
                    dist = 0;
                    acc = true;

                    matAccDist = GetAccDist(pv.CutDirOriginal.Length, pv.Q);
                }
                else
                {
                    // a1 is the segment that ends at this point, so dist is the path length from
                    // the last inner corner. The last point has no a1, so nothing is added for it.
                    if(acc && a1 != null)
                        dist += a1.Length;
                }

                //create node
                TVNode node = new TVNode(pv, ang, outer, 0, InnerCorner ? matFeed : 0, -1);
                // The node was built with Lag holding matFeed at a corner and 0 elsewhere, Tac 0
                // and LagPar -1.
                node.InnerCorner = InnerCorner;
                if (InnerCorner)
                    node.Acc = matAccDist;
                else
                {
                    // Points within the acceleration distance get the fraction covered so far.
                    // With matAccDist 10, a point 4 along gets LagPar 0.4, and a point 12 along
                    // keeps -1.
                    if (dist <= matAccDist && matAccDist > 0)
                    {
                        node.LagPar = dist / matAccDist;
                        node.Lag = matFeed;
                    }
                }

                nodes.Add(node);
            }

            //insert additional nodes
            for (int i = 0; i < nodes.Count; i++)
            {
                // Inserted nodes do not have InnerCorner set, so the loop passes over them as it
                // reaches them.
                if (nodes[i].InnerCorner)
                {
                    // InsertNodeAfter can return an existing node when the distance hits one
                    // within tolerance, and then that node gets the flags and LagPar set here. The
                    // inserted node's Lag is blended from the corner's matFeed.
                    TVNode EnterLead = InsertNodeAfter(nodes, i, nodes[i].Acc * 0.5);
                    if (EnterLead != null)
                    {
                        EnterLead.InnerCorner = false;
                        EnterLead.LagPar = 0.5;
                    }

                    // Measured again from the corner, so the walk passes through the node just
                    // inserted at half the distance.
                    TVNode ExitLead = InsertNodeAfter(nodes, i, nodes[i].Acc);
                    if (ExitLead != null)
                    {
                        ExitLead.InnerCorner = false;
                        ExitLead.LagPar = 1;
                    }
                }
            }

            //calc feeds
            for (int i = 0; i < nodes.Count; i++)
            {
                // Corners keep their own feed, and nodes whose LagPar is 0 or still -1 are outside
                // every ramp.
                if (nodes[i].InnerCorner || nodes[i].LagPar <= 0)
                    continue;

                // The first half of the range is mapped onto 1 down to 0.5 and the second half
                // onto 0.5 up to 1. With a linear map, LagPar 0.2 becomes 0.8 and LagPar 0.5 stays
                // 0.5.
                double lp = nodes[i].LagPar;
                if (lp <= 0.5)
                    lp = Calc.Map(lp, 0, 0.5, 1, 0.5);
                else
                    lp = Calc.Map(lp, 0.5, 1, 0.5, 1);

                // Blend from the corner feed in Lag toward the node's own feed: Lag 100, Feed 300
                // and lp 0.5 give 200.
                nodes[i].Feed = nodes[i].Lag + (nodes[i].Feed - nodes[i].Lag) * lp;
            }

            //write back result
            res.Clear();
            // Each output point is built from the node's fields, so the inserted nodes appear in
            // the output.
            for (int i = 0; i < nodes.Count; i++)
            {
                TVNode node = nodes[i];
                var p3d = new PrepCut3d.Point3DVec(node.Position, node.CutDir, node.Feed, node.Feed2);
                p3d.ArcPos = node.ArcPos;
                p3d.CutDirOriginal = node.CutDirOriginal;
                p3d.Q = node.Q;
                res.Add(p3d);
            }

            // Feed2 of each point becomes the next point's Feed; the last point keeps the Feed2 it
            // had.
            for (int i = 1; i < res.Count; i++)
                res[i - 1].Feed2 = res[i].Feed;

            return res;
        }

        /// <summary>
        /// Returns new points whose CutDir is tilted for lag along the path and for tool
        /// acceleration sideways. The steps are: mark forbidden zones, build nodes with Lag, Tac
        /// and LagPar, classify corners and arcs, insert lead nodes and record pairs, blend LagPar
        /// inside the merged pairs, then run ApplyTV. Without compensation only the lag can be
        /// applied. When neither effect is requested the input list is returned unchanged.
        /// </summary>
        public static List<PrepCut3d.Point3DVec> Calculate(List<PrepCut3d.Point3DVec> pts, Compensation comp,
            bool apply_tac, bool apply_lag, double offset)
        {
            List<TVNode> nodes = new List<TVNode>();
            FormulaMaterial fm = new FormulaMaterial();
            // Side factor for the sideways offset in ApplyTV: -1 for tool on left and 1 otherwise.
            double sign = comp == Compensation.ToolOnLeft ? -1 : 1;
            if (comp == Compensation.Off || comp == Compensation.Unknown)
                apply_tac = false;  //dont apply in no comp

            if (!apply_lag && !apply_tac)
                return pts;

            //when offset is known adjust forbidden split
            if ((comp == Compensation.ToolOnLeft || comp == Compensation.ToolOnRight) && offset > 0)
                CalcForbiddenSplit(pts, comp, offset);

            //make tv nodes
            for (int i = 0; i < pts.Count; i++)
            {
                PrepCut3d.Point3DVec pv = pts[i];

                double Tac = 0, lag = 0, t = 0; //Tool acceleration, acceleration lag, acceleration time

                // TVL turns thickness and feed into the acceleration offset, the acceleration time
                // and the lag distance.
                fm.TVL(pv.CutDir.Length, pv.Feed, out Tac, out t, out lag);

                Tac = -(Tac * 0.5);  //assumption

                Arc3d a1 = null, a2 = null;

                //compute turn angle
                double ang = 0;
                // Both neighbouring segments exist only for interior points, so TurnAngle returns
                // 0 at the ends.
                if (i > 0 && i < pts.Count - 1)
                {
                    a1 = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                    a2 = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                }
                ang = TurnAngle(a1, a2);

                bool outer = !FormulaLabForm.IsInnerCorner(pts, i, comp);

                // LagPar comes from the outgoing segment a2, so the last point, which has no a2,
                // gets 0.
                double lagpar = GetLagParam(a2, lag, 0.01, pv.CutDirOriginal.Length);

                if (plot)
                {
                    if (a1 != null)
                        CadAPI.AddArc(a1.ToArc2d(0), DALVEREX.DORROTRA.CadColor.Yellow).Data.SetXDATA(General.TV_LAG_PAR, lagpar.ToString(Application.MathFormat));
                }

                TVNode node = new TVNode(pv, ang, outer, Tac, lag, lagpar);
                nodes.Add(node);
            }

            // With tac only, no corner or arc handling is needed, and the nodes go straight to
            // ApplyTV.
            if (!apply_lag)
            {
                return ApplyTV(nodes, sign, apply_tac, apply_lag);
            }

            double cornerAngle = 30;
            // determine node types
            for (int i = 0; i < nodes.Count; i++)
            {
                // An inner corner is a fixed node with LagPar 0, which means no lag is applied at
                // that point.
                if (nodes[i].IsCorner(cornerAngle) && nodes[i].outer == false)
                {
                    nodes[i].InnerCorner = true;
                    nodes[i].FixedNode = true;
                    nodes[i].LagPar = 0;
                    if (i > 0)
                    {
                        nodes[i - 1].GetArc(nodes[i]);
                        nodes[i].ArcBefore = true;
                    }
                }
                else if (i == 0 || i == nodes.Count - 1 || nodes[i].IsCorner(cornerAngle) && nodes[i].outer == true)
                {
                    nodes[i].OuterCorner = true;
                    nodes[i].FixedNode = true;
                    nodes[i].LagPar = 0;

                    if (i > 0)
                    {
                        nodes[i - 1].GetArc(nodes[i]);
                        nodes[i].ArcBefore = true;
                    }
                    if (i < nodes.Count - 1)
                    {
                        nodes[i].GetArc(nodes[i + 1]);
                        nodes[i].ArcAfter = true;
                    }
                }
                else if (i > 0 && i < nodes.Count - 1)
                {
                    //test for arc crossings - arc radius auto - update directions
                    var arc = nodes[i - 1].GetArc(nodes[i]);
                    var narc = nodes[i].GetArc(nodes[i + 1]);

                    bool nodeprev = !arc.Linear && nodes[i - 1].LagPar > 0.000001;
                    bool nodenext = !narc.Linear && nodes[i].LagPar > 0.000001;

                    if (Math.Abs(arc.Bulge) < 0.001)
                        nodeprev = false;
                    if (Math.Abs(narc.Bulge) < 0.001)
                        nodenext = false;

                    // A straight segment in followed by a curve out marks the start of an arc, a
                    // curve in followed by a straight segment out marks its end, and curves on
                    // both sides mark the middle.
                    if (!nodeprev && nodenext)
                        nodes[i].StartOfArc = true;
                    else if (nodeprev && !nodenext)
                    {
                        nodes[i].EndOfArc = true;
                        // The node's own LagPar came from its straight outgoing segment, so the
                        // arc's value is carried over from the previous node.
                        nodes[i].LagPar = nodes[i - 1].LagPar;
                    }
                    else if (nodeprev && nodenext)
                        nodes[i].MidOfArc = true;
                }
            }

            nodes[0].FixedNode = true;
            nodes[nodes.Count - 1].FixedNode = true;

            //insert additional nodes
            double FAC1 = 2;    //start of acceleration
            // Distances below are multiples of the node's Lag. Lag 0.5 gives 1 to the start of
            // acceleration, 4 to its end, and 2 for lead-in and lead-out.
            double FAC2 = 6;    //end of acclel.
            double FAC3 = 4;    //enters backwards acc

            // Each pair names two nodes whose LagPar values bound a stretch to be blended by
            // Interpolate(nodes, interp).
            List<Pair<TVNode, TVNode>> interp = new List<Pair<TVNode, TVNode>>();

            // Nodes inserted after i are visited later, but they carry no corner or arc flag, so
            // no branch handles them.
            for (int i = 0; i < nodes.Count; i++)
            {
                double dist = nodes[i].Lag * FAC1;
                double accend = dist;
                double distend = dist + nodes[i].Lag * FAC2;  //adding big distance=accel on parabole
                double distback = nodes[i].Lag * FAC3;
                TVNode n = nodes[i];

                if (n.InnerCorner)
                {
                    //add desired distance - mostly reduced to fill gap
                    double gap = DistToNextCorner(nodes, i);
                    // The last node is an outer corner, so a positive gap always ends at a corner
                    // node.
                    if (gap > 0)   //outer corner in between
                    {
                        TVNode nextOuterCorner = GetNextCorner(nodes, i);

                        // Not enough room for the full acceleration. One fixed node is placed at
                        // most half the gap away, with LagPar in proportion. With Lag 0.5 and gap
                        // 1.6, dist becomes 0.8 and LagPar 0.8.
                        if (distend > gap * 0.5)  //distance exceeds
                        {
                            if (dist > gap * 0.5)    //start of accel limit =0.5
                                dist = gap * 0.5;

                            TVNode add = InsertNodeAfter(nodes, i, dist);
                            if (add != null)
                            {
                                add.FixedNode = true;
                                // accend is the unclamped start distance, so LagPar is 1 unless
                                // dist was cut to half the gap.
                                add.LagPar = dist / accend;
                                interp.Add(new Pair<TVNode, TVNode>(n, add));
                                interp.Add(new Pair<TVNode, TVNode>(add, nextOuterCorner));
                            }
                        }
                        else
                        {
                            // Enough room. The node at the end of acceleration is inserted first,
                            // then the nearer node at full lag. Both are measured from the corner,
                            // so the nearer one falls between them.
                            TVNode add = InsertNodeAfter(nodes, i, distend);
                            if (add != null)
                            {
                                add.FixedNode = true;

                                TVNode add2 = InsertNodeAfter(nodes, i, dist);
                                if (add2 != null)
                                {
                                    add2.FixedNode = true;
                                    add2.LagPar = 1;

                                    interp.Add(new Pair<TVNode, TVNode>(n, add2));
                                    interp.Add(new Pair<TVNode, TVNode>(add2, add));
                                }
                            }
                        }
                    }

                    // If the lead-in does not fit before the corner, the whole stretch from the
                    // previous fixed node is blended instead.
                    if (n.ArcBefore)
                    {
                        gap = DistToPrevFixed(nodes, i);
                        if (gap > 0)   //outer corner in between
                        {
                            if (distback > gap)  //distance exceeds
                            {
                                TVNode p = GetPrevFixed(nodes, i);
                                if (p != null)
                                    interp.Add(new Pair<TVNode, TVNode>(p, n));
                            }
                            else
                            {
                                TVNode add = InsertNodeBefore(nodes, i, distback);
                                if (add != null)
                                {
                                    add.FixedNode = true;
                                    interp.Add(new Pair<TVNode, TVNode>(add, n));
                                    // Inserting before i shifts the current node to i+1, and the
                                    // index follows it.
                                    i++;
                                }
                            }
                        }
                    }
                }
                else if (n.OuterCorner)
                {
                    if (n.ArcAfter)
                    {
                        double gap = DistToNextFixed(nodes, i);
                        if (gap > 0)
                        {
                            double lead_outl = distback;
                            // The lead-out needs at most half the gap to the next fixed node;
                            // otherwise the whole gap is blended.
                            if (distback > gap * 0.5) //not enough distance
                            {
                                TVNode next = GetNextFixed(nodes, i);
                                if (next != null)
                                    interp.Add(new Pair<TVNode, TVNode>(n, next));
                            }
                            else
                            {
                                TVNode add = InsertNodeAfter(nodes, i, lead_outl);
                                if (add != null)
                                {
                                    add.FixedNode = true;
                                    interp.Add(new Pair<TVNode, TVNode>(n, add));
                                }
                            }
                        }
                    }

                    if (nodes[i].ArcBefore)
                    {
                        double gap = DistToPrevFixed(nodes, i);
                        if (gap > 0)   //outer corner in between
                        {
                            if (distback > gap)  //distance exceeds
                            {
                                TVNode p = GetPrevFixed(nodes, i);
                                if (p != null)
                                    interp.Add(new Pair<TVNode, TVNode>(p, n));
                            }
                            else
                            {
                                TVNode add = InsertNodeBefore(nodes, i, distback);
                                if (add != null)
                                {
                                    add.FixedNode = true;
                                    interp.Add(new Pair<TVNode, TVNode>(add, n));
                                    i++;
                                }
                            }
                        }
                    }
                }
                else if(nodes[i].StartOfArc || nodes[i].MidOfArc)
                {
                    //add lead-in    
                    double gap = DistToPrevFixed(nodes, i);
                    if (gap > 0)   //outer corner in between
                    {
                        // The lead-in for an arc uses half the gap, while the inner-corner case
                        // above uses the full gap.
                        if (distback > gap * 0.5)  //distance exceeds
                        {
                            TVNode p = GetPrevFixed(nodes, i);
                            if(p != null)
                                interp.Add(new Pair<TVNode, TVNode>(p, n));
                        }
                        else
                        {
                            TVNode add = InsertNodeBefore(nodes, i, distback);
                            if (add != null)
                            {
                                add.FixedNode = true;
                                interp.Add(new Pair<TVNode, TVNode>(add, n));
                                i++;
                            }
                        }
                    }
                }
                else if(nodes[i].EndOfArc)
                {
                    //add lead-out  
                    double gap = DistToNextFixed(nodes, i);
                    // Lead-out after an arc, handled the same way as the outer-corner lead-out.
                    if (gap > 0)
                    {
                        double lead_outl = distback;
                        if (distback > gap * 0.5) //not enough distance
                        {
                            TVNode next = GetNextFixed(nodes, i);
                            if(next != null)
                                interp.Add(new Pair<TVNode, TVNode>(n, next));
                        }
                        else
                        {
                            TVNode add = InsertNodeAfter(nodes, i, lead_outl);
                            if (add != null)
                            {
                                add.FixedNode = true;
                                interp.Add(new Pair<TVNode, TVNode>(n, add));
                            }
                        }
                    }
                }
            }

            //Multi-path problem solving - choose interpolation to fixed node by distance
            Interpolate(nodes, interp);

            if (plot)
                PlotLagParCircles(nodes);

            // Plotting happens before ApplyTV, so the circles show the blended LagPar values
            // rather than the final positions.
            return ApplyTV(nodes, sign, apply_tac, apply_lag);
        }

        /// <summary>
        /// Decides on the 2D arcs whether the joint between them bends toward the tool side.
        /// Directions within 1e-9 radians of each other are not a corner. For tool on left, the
        /// joint is inner when the counter-clockwise angle from the end tangent to the start
        /// tangent is under pi; otherwise the clockwise angle is used.
        /// </summary>
        static bool IsInnerCorner(Arc2d first, Arc2d second, Compensation comp)
        {
            Vector2d v1 = Vector2d.CreateFromAngle(first.EndTangent);
            Vector2d v2 = Vector2d.CreateFromAngle(second.StartTangent);

            double diff = v1.DifferentialAngle(v2);     // both direction will be the same or in the same group cw or ccw
            if (diff < 1e-9)
                return false;       //collinear =not corner

            if (comp == Compensation.ToolOnLeft)
                return v1.AngleCCW(v2) < Math.PI;
            else
                return v1.AngleCW(v2) < Math.PI;
        }

        /// <summary>
        /// For each inner corner, finds how much of the neighbouring segments the offset tool would
        /// cut twice. It writes the stretch after the point into dist1 and the stretch before it
        /// into dist2 of the previous point. The lead-in and lead-out arcs stand in for the missing
        /// neighbours of the first and last points.
        /// </summary>
        static void CalcForbiddenSplit(List<PrepCut3d.Point3DVec> pts, Compensation comp, double offset)
        {
            // The offset is widened by 0.05 and signed by the side: negative for tool on left.
            double off = comp == Compensation.ToolOnLeft ? -offset - 0.05 : offset + 0.05;

            for (int i = 0; i < pts.Count; i++)
            {
                Arc3d a1 = null, a2 = null;

                if (i > 0)
                    a1 = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                else if (FormulaLabForm.LEADIN != null)
                    a1 = FormulaLabForm.LEADIN.Arc;

                if (i < pts.Count - 1)
                    a2 = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                else if (FormulaLabForm.LEADOUT != null)
                    a2 = FormulaLabForm.LEADOUT.Arc;

                // Points that have no neighbouring segment are skipped.
                if (a2 == null || a1 == null)
                    continue;

                Arc2d arc = a1.ToArc2d(0); Arc2d arc2 = a2.ToArc2d(0);

                if (IsInnerCorner(arc, arc2, comp))
                {
                    Arc2d offa1 = arc.Offset(off);
                    Arc2d offa2 = arc2.Offset(off);

                    // When the offset arcs still meet end to start, nothing is recorded for this
                    // point.
                    if (offa1.End.Distance(offa2.Start) > 0.001)
                    {
                        List<Point2d> isects = Intersect2d.ArcArc(offa1, offa2);
                        if (isects.Count > 0)
                        {
                            Point2d isect;
                            if (isects.Count == 1)
                                isect = isects[0];
                            else
                            {
                                // With several crossings, both copies of the first offset arc are
                                // trimmed to end at the first and the last crossing. The crossing
                                // giving the longer trimmed arc is kept.
                                Arc2d t1 = new Arc2d(offa1), t2 = new Arc2d(offa1);
                                t1.SetEnd(isects[0]);
                                t2.SetEnd(isects[isects.Count - 1]);
                                isect = isects[0];
                                if (t1.Length < t2.Length)
                                    isect = isects[isects.Count - 1];
                            }

                            // The crossing is projected back onto the original arcs. fs1 runs from
                            // there to the corner, and fs2 runs from the corner to there.
                            Arc2d fs1 = new Arc2d(arc), fs2 = new Arc2d(arc2);

                            fs1.SetStart(fs1.ClosestPoint(isect));
                            fs2.SetEnd(fs2.ClosestPoint(isect));

                            pts[i].dist1 = fs2.Length;                          //forbidden after
                            if(i > 0)
                                pts[i - 1].dist2 = fs1.Length;                      //forbidden before
                        }
                        else    //corner in both directons
                        {
                            // When the offset arcs do not cross at all, both whole segments are
                            // marked as forbidden.
                            pts[i].dist1 = arc2.Length;                          //forbidden after
                            if (i > 0)
                                pts[i - 1].dist2 = arc.Length;                      //forbidden before
                        }
                    }



                }
            }
        }

        /// <summary>
        /// Orders every pair by list position, merges pairs that overlap, and blends LagPar once
        /// over each merged stretch. The positions are read here after all insertions, so they
        /// match the final list. A node missing from the list gets position -1.
        /// </summary>
        private static void Interpolate(List<TVNode> nodes, List<Pair<TVNode, TVNode>> interpolationNodes)
        {
            //get all interpolation pairs

            //sort by start point and then by end point
            foreach (Pair<TVNode, TVNode> pair in interpolationNodes)
            {
                pair.First.idx = GetIndex(pair.First, nodes);
                pair.Second.idx = GetIndex(pair.Second, nodes);

                //swap to start-end
                if (pair.First.idx > pair.Second.idx)
                    Calc.Swap(ref pair.First, ref pair.Second);
            }
            // Sorting by start and then by end lets a single forward scan merge the pairs.
            interpolationNodes.Sort((a, b) =>
            {
                if (a.First.idx != b.First.idx)
                    return a.First.idx.CompareTo(b.First.idx);
                else
                    return a.Second.idx.CompareTo(b.Second.idx);
            });

            //thin out contained pairs
            List<Pair<TVNode, TVNode>> FilteredInterpPairs = new List<Pair<TVNode, TVNode>>();

            // The stretch grows while later pairs start before its end. For example, (2,5), (3,8)
            // and (9,12) become (2,8) and (9,12).
            for (int i = 0; i < interpolationNodes.Count; i++)
            {
                TVNode n1 = interpolationNodes[i].First;
                TVNode n2 = interpolationNodes[i].Second;

                for (int j = i + 1; j < interpolationNodes.Count; j++)
                {
                    TVNode s1 = interpolationNodes[j].First;
                    TVNode s2 = interpolationNodes[j].Second;

                    // Setting i to j-1 makes the outer loop continue at pair j after this stretch
                    // is added.
                    if (s1.idx >= n2.idx)
                    {
                        i = j - 1;
                        break;
                    }
                    else if (s2.idx > n2.idx)
                    {
                        i = j - 1;
                        n2 = s2;
                    }
                }
                FilteredInterpPairs.Add(new Pair<TVNode, TVNode>(n1, n2));
            }

            foreach (Pair<TVNode, TVNode> pair in FilteredInterpPairs)
                InterpolateLagPar2(nodes, pair.First, pair.Second);
        }

        /// <summary>
        /// Linear search by reference; returns -1 when the node is absent.
        /// </summary>
        private static int GetIndex(TVNode node, List<TVNode> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] == node)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Inserts fixed nodes after inner corners, fills LagVal, Length and Acc, then balances
        /// each run between consecutive fixed nodes.
        /// </summary>
        private static List<TVNode> TESTLAGBALANCE(List<TVNode> nodes, double sign, bool apply_tac)
        {
            double FAC3 = 4;    //enters backwards acc
            InsertNodeAfterInner(nodes, 2, 6, FAC3);

            //determine lengths and release factors
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].LagVal = nodes[i].Lag * nodes[i].LagPar;
                if (i < nodes.Count - 1)
                    nodes[i].Length = nodes[i].GetArc(nodes[i + 1]).Length;

                // Acc is Lag squared over twice the distance Lag times 4, which reduces to |Lag| /
                // 8: Lag 2 gives 0.25. With Lag 0, sfc falls back to 1 and Acc is 0.
                double sfc = Math.Abs(nodes[i].Lag * FAC3);
                if (sfc <= 0)
                    sfc = 1;
                nodes[i].Acc = nodes[i].Lag * nodes[i].Lag / (2 * sfc);
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                int n1 = i, n2 = i;
                // n2 is the next fixed node after i. When there is none, the loop stops.
                for (int j = n1 + 1; j < nodes.Count; j++)
                {
                    if (nodes[j].FixedNode)
                    {
                        n2 = j;
                        break;
                    }
                }

                if (n1 == n2)
                    break;

                Balance(nodes, n1, n2);
                // The next run starts at n2, so neighbouring runs share their fixed end node.
                i = n2 - 1;
            }

            return nodes;
        }

        /// <summary>
        /// Joins the per-segment results from i1 up to i2. Each result starts with its first node,
        /// so node i2 itself is not included.
        /// </summary>
        static List<TVNode> Split(List<TVNode> nodes, int i1, int i2)
        {
            List<TVNode> res = new List<TVNode>();
            for (int i = i1; i < i2; i++)
            {
                res.AddRange(Split(nodes[i], nodes[i + 1]));
            }
            return res;
        }

        /// <summary>
        /// Solves a ramp on a plane where x is the distance along the segment and y is the lag
        /// value. l1 is a flat line at t1's value, l2 ramps out of t1 and l3 ramps back from t2.
        /// New nodes go where these lines cross, and the arc midpoints are reset so that the pieces
        /// stay on the original arc.
        /// </summary>
        static List<TVNode> Split(TVNode t1, TVNode t2)
        {
            List<TVNode> res = new List<TVNode>();
            res.Add(t1);

            double startval = t1.Lag * t1.LagPar;
            double length = t1.Length;

            Point2d p11 = new Point2d(0, startval);             //begin of ramp
            Point2d p12 = new Point2d(length, startval);

            Point2d p21 = new Point2d(0, t1.LagVal);
            Point2d p22 = new Point2d(length, t2.LagVal);

            // Uses v² = v0² + 2·a·s with t1's Acc for both ends. With LagVal 0, Acc 0.25 and
            // length 2, the result is 1.
            double ds1 = Math.Sqrt(t1.LagVal * t1.LagVal + 2 * t1.Acc * length);
            double ds2 = Math.Sqrt(t2.LagVal * t2.LagVal + 2 * t1.Acc * length);

            // When the flat start sits below the lag value, the ramp is mirrored about that value
            // so that it points down.
            if (startval < t1.LagVal)
                ds1 = (t1.LagVal) - (ds1 - t1.LagVal);

            Point2d p31 = new Point2d(length, ds1);

            if (startval < t2.LagVal)
                ds2 = (t2.LagVal) - (ds2 - t2.LagVal);

            Point2d p32 = new Point2d(0, ds2);

            //forw
            Line2d l1 = new Line2d(p11, p12);
            Line2d l2 = new Line2d(p21, p31);
            Line2d l3 = new Line2d(p22, p32);

            Arc3d arc = t1.GetArc(t2);
            Point2d pi1, pi2, pi3;

            //forward accel
            if (Intersect2d.SegmentSegment(l2, l3, out pi1) && pi1.y >= p11.y)
            {
                // The ramps meet at or above the flat line, so one node is placed at their
                // crossing and carries the crossing's value.
                double t1p = pi1.x / length;
                TVNode add = InsertNode(t1, t2, arc, t1p);
                add.LagVal = pi1.y;
                res.Add(add);
                return res;
            }

            // Otherwise each ramp meets the flat line, and two nodes split the segment into ramp,
            // flat and ramp.
            if (Intersect2d.SegmentSegment(l2, l1, out pi2) &&
                Intersect2d.SegmentSegment(l3, l1, out pi3))
            {
                double t1p = pi2.x / length;
                double t2p = pi3.x / length;

                TVNode add = t1.Interpolate(t2, t1p);
                TVNode add2 = t1.Interpolate(t2, t2p);

                add.LagVal = pi2.y;
                add2.LagVal = pi3.y;

                if (t1.ArcPos != null)
                {
                    // a1 is the middle piece between the two nodes and a3 ends up as the piece
                    // from the second node to t2. Each ArcPos is set to its piece's midpoint.
                    Arc3d a1 = arc.Split(t1p, t2p);
                    Arc3d a2, a3, a4;
                    arc.Split(t1p, out a2, out a3);
                    arc.Split(t2p, out a4, out a3);

                    t1.ArcPos = a2.MidPoint;
                    add.ArcPos = a1.MidPoint;
                    add2.ArcPos = a3.MidPoint;
                }

                res.Add(add);
                res.Add(add2);
            }
            else
            {
                ///paint to check it
                Vector2d v = new Vector2d(arc.StartPoint.x, arc.StartPoint.y);
                // When no crossing is found, the three lines are moved to the segment start and
                // drawn for inspection.
                l1.Translate(v);
                l2.Translate(v);
                l3.Translate(v);

                CadAPI.AddLine(l1, DALVEREX.DORROTRA.CadColor.Green);
                CadAPI.AddLine(l2, DALVEREX.DORROTRA.CadColor.Cyan);
                CadAPI.AddLine(l3, DALVEREX.DORROTRA.CadColor.Blue);
            }

            return res;
        }

        /// <summary>
        /// Inserts a node at fraction par, links Feed2 on both sides to the neighbouring Feed, and
        /// splits the arc so that each half has its own midpoint.
        /// </summary>
        static TVNode InsertNode(TVNode t1, TVNode t2, Arc3d a, double par)
        {
            TVNode add = t1.Interpolate(t2, par);
            add.Feed2 = t2.Feed;

            t1.Feed2 = add.Feed;

            if (t1.ArcPos != null)
            {
                Arc3d a1, a2;
                a.Split(par, out a1, out a2);

                t1.ArcPos = a1.MidPoint;
                add.ArcPos = a2.MidPoint;
            }

            return add;
        }

        private static void PlotLagParCircles(List<TVNode> nodes, int col)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                // The circle radius shows LagVal, and the node's feed, lag and lag parameter are
                // attached as extended data.
                var cr = CadAPI.AddCircle(new Circle2d(nodes[i].Position.x, nodes[i].Position.y, nodes[i].LagVal), col);
                cr.Data.SetXDATA(General.TV_FEED, nodes[i].Feed.ToString(Application.EditorFormat));
                cr.Data.SetXDATA(General.TV_LAG, nodes[i].Lag.ToString(Application.EditorFormat));
                cr.Data.SetXDATA(General.TV_LAG_PAR, nodes[i].LagPar.ToString(Application.EditorFormat));
            }
        }

        //REGION - TEST RAMP ACCEL and BALANCING
        private static void Balance(List<TVNode> segs, int i1, int i2)
        {
            // Backward pass over the inner nodes; both end nodes of the run keep their values. A
            // node may rise above the next by at most what one segment of acceleration allows.
            // With the next at 1, Acc 0.25 and length 6, the root is 2, so the node is capped at
            // 2.
            for(int i = i2 - 1; i > i1; i--)
            {
                if (segs[i].LagVal < segs[i + 1].LagVal)
                {
                    // When the node is below the next, d is how far the value can change over the
                    // segment, and the node is raised to at least next minus d.
                    double d = Math.Sqrt(segs[i + 1].LagVal * segs[i + 1].LagVal + 2 * segs[i].Acc * segs[i].Length) - segs[i + 1].LagVal;
                    segs[i].LagVal = Math.Max(segs[i].LagVal, segs[i + 1].LagVal - d);
                }
                else
                {
                    segs[i].LagVal = Math.Min(segs[i].LagVal, Math.Sqrt(segs[i + 1].LagVal * segs[i + 1].LagVal + 2 * segs[i].Acc * segs[i].Length));
                }
            }

            // Forward pass that applies the same limits toward the previous node, using that
            // node's Acc and Length.
            for (int i = i1 + 1; i < i2; i++)
            {
                if (segs[i].LagVal < segs[i - 1].LagVal)
                {
                    double d = Math.Sqrt(segs[i - 1].LagVal * segs[i - 1].LagVal + 2 * segs[i - 1].Acc * segs[i - 1].Length) - segs[i - 1].LagVal;
                    segs[i].LagVal = Math.Max(segs[i].LagVal, segs[i - 1].LagVal - d);
                }
                else
                {
                    segs[i].LagVal = Math.Min(segs[i].LagVal, Math.Sqrt(segs[i - 1].LagVal * segs[i - 1].LagVal + 2 * segs[i - 1].Acc * segs[i - 1].Length));
                }
            }
        }
        //END OF REGION

        private static void InsertNodeAfterInner(List<TVNode> nodes, double FAC1, double FAC2, double FAC3)
        {
            // Works like the inner-corner step of Calculate, but only places the node at the start
            // of acceleration. Its LagPar is the clamped fraction, or 1 when the full distance
            // fits.
            for (int i = 0; i < nodes.Count; i++)
            {
                double dist = nodes[i].Lag * FAC1;
                double accend = dist;
                double distend = dist + nodes[i].Lag * FAC2;  //adding big distance=accel on parabole
                TVNode n = nodes[i];

                if (n.InnerCorner)
                {
                    //add desired distance - mostly reduced to fill gap
                    double gap = DistToNextCorner(nodes, i);
                    if (gap > 0)   //outer corner in between
                    {
                        if (distend > gap * 0.5)  //distance exceeds
                        {
                            if (dist > gap * 0.5)    //start of accel limit =0.5
                                dist = gap * 0.5;

                            TVNode add = InsertNodeAfter(nodes, i, dist);
                            if (add != null)
                            {
                                add.FixedNode = true;
                                add.LagPar = dist / accend;
                            }
                        }
                        else
                        {
                            TVNode add = InsertNodeAfter(nodes, i, dist);
                            if (add != null)
                            {
                                add.FixedNode = true;
                                add.LagPar = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a circle of radius Lag times LagPar at each node. Zero radius is drawn as a small
        /// red circle, and fixed nodes are magenta whatever their radius.
        /// </summary>
        private static void PlotLagParCircles(List<TVNode> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                int col = DALVEREX.DORROTRA.CadColor.Yellow;
                Circle2d c = new Circle2d(nodes[i].Position.x, nodes[i].Position.y, nodes[i].LagPar * nodes[i].Lag);
                if (c.Radius <= 0.000001)
                {
                    c.Radius = 0.01;
                    col = DALVEREX.DORROTRA.CadColor.Red;
                }

                if (nodes[i].FixedNode)
                    col = DALVEREX.DORROTRA.CadColor.Magenta;

                var cr = CadAPI.AddCircle(c, col);
                cr.Data.SetXDATA(General.TV_FEED, nodes[i].Feed.ToString(Application.EditorFormat));
                cr.Data.SetXDATA(General.TV_LAG, nodes[i].Lag.ToString(Application.EditorFormat));
                cr.Data.SetXDATA(General.TV_LAG_PAR, nodes[i].LagPar.ToString(Application.EditorFormat));
            }
        }

        /// <summary>
        /// Builds the output points. Each new CutDir equals the old one minus the lag along the
        /// incoming bottom tangent and minus Tac along the sideways bisector. The output
        /// CutDirOriginal is the node's CutDir from before the tilt. Position, ArcPos, feeds and
        /// quality pass through unchanged.
        /// </summary>
        private static List<PrepCut3d.Point3DVec> ApplyTV(List<TVNode> nodes, double sign, bool apply_tac, bool apply_lag)
        {
            List<PrepCut3d.Point3DVec> res = new List<PrepCut3d.Point3DVec>();

            double mydist = 0;

            Poly2d apoly = new Poly2d();
            Poly2d td = new Poly2d();
            Poly2d tl = new Poly2d();
            Poly2d tf = new Poly2d();
            Poly2d clp = new Poly2d();

            Point3d prevPos = null;

            //apply g41/42
            for (int i = 0; i < nodes.Count; i++)
            {
                TVNode n = nodes[i];

                Vector3d cd1, cd2;
                // Tangents of the bottom path on each side of the node, normalized so that lag and
                // tac act as distances.
                GetCutDirBottom(nodes, i, out cd1, out cd2);
                cd1.Normalize(); cd2.Normalize();

                // Crossing each tangent with the tool axis gives a sideways direction. sign picks
                // the side, so the bisector points to the same side for either compensation.
                Vector3d v1 = cd1.Cross(n.CutDirOriginal * sign);
                Vector3d v2 = cd2.Cross(n.CutDirOriginal * sign);
                v1.Normalize(); v2.Normalize();

                Vector3d bisector = v1.Bisector(v2);
                bisector.Normalize();

                // Lag 0.4 with LagPar 0.5 gives a 0.2 shift along the path.
                double lag = nodes[i].Lag * nodes[i].LagPar;
                double tac = nodes[i].Tac;

                if (!apply_lag)
                    lag = 0;
                if (!apply_tac)
                    tac = 0;

                // np is the shifted bottom point, and the new direction runs from it back to
                // Position.
                Point3d np = n.Position - n.CutDir + (cd1 * lag) + (bisector * tac);
                
                Vector3d cd = new Vector3d(n.Position, np);

                PrepCut3d.Point3DVec p3d = new PrepCut3d.Point3DVec(n.Position, -cd, n.Feed, n.Feed2) { ArcPos = n.ArcPos, CutDirOriginal = new Vector3d(n.CutDir), Q = n.Q };

                res.Add(p3d);

                double an = p3d.CutDir.Angle(Vector3d.ZAxis);

                // mydist is the path length so far, used as the x value of the debug curves.
                if(prevPos != null)
                {
                    Arc3d a31 = nodes[i - 1].GetArc(nodes[i]);
                    mydist += a31.Length;
                }

                // The y values are scaled only to make them visible. Only the lag curves are
                // drawn, and only when lag is applied.
                apoly.Add(mydist, lag * 30);
                td.Add(mydist, tac * 60);
                tl.Add(mydist, nodes[i].Lag * 30);
                tf.Add(mydist, nodes[i].LagPar * 30);
                clp.Add(mydist, an * 30);

                prevPos = p3d.Position;
            }

            if (plot)
            {
                if (apply_lag)
                {
                    CadAPI.AddPoly(apoly, DALVEREX.DORROTRA.CadColor.Yellow);
                    CadAPI.AddPoly(tl, DALVEREX.DORROTRA.CadColor.Red);
                    CadAPI.AddPoly(tf, DALVEREX.DORROTRA.CadColor.Magenta);
                }
            }

            return res;
        }

        /// <summary>
        /// Blends LagPar linearly by arc length between two nodes for every node strictly between
        /// them. Nothing happens if either node is missing or node1 is not before node2. Segments
        /// of 1 and 3 give the middle node rp 0.25.
        /// </summary>
        private static void InterpolateLagPar2(List<TVNode> nodes, TVNode node1, TVNode node2)
        {
            int idx1 = -1, idx2 = -1;
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] == node1)
                    idx1 = i;
                else if (nodes[i] == node2)
                    idx2 = i;

                if (idx1 >= 0 && idx2 >= 0)
                    break;
            }

            if(idx1 < 0 || idx2 < 0)
                return;

            if (idx1 >= idx2)
                return;

            double total = 0;
            Poly2d path = new Poly2d();   //plot real path between nodes !!!
            for (int i = idx1; i < idx2; i++)
            {
                var arc = nodes[i].GetArc(nodes[i + 1]);
                path.Add(arc.ToArc2d(0));
                total += arc.Length;
            }

            if (plot)
                CadAPI.AddPoly(path, DALVEREX.DORROTRA.CadColor.Green);

            double length = 0;
            // Both end nodes keep their own LagPar, and rp rises from 0 toward 1 as the walk moves
            // toward node2.
            for(int i = idx1 + 1; i < idx2; i++)
            {
                var arc = nodes[i-1].GetArc(nodes[i]);
                length += arc.Length;
                double rp = length / total;

                nodes[i].LagPar = Calc.Interpolate(nodes[idx1].LagPar, nodes[idx2].LagPar, rp);
            }
        }

        //not used from som time
        private static void InterpolateLagPar(List<TVNode> nodes, int n1, int n2)
        {
            // Same blend as InterpolateLagPar2, but it takes the indices directly and does not
            // check them.
            double total = 0;
            for (int i = n1; i < n2; i++)
            {
                var arc = nodes[i].GetArc(nodes[i + 1]);
                total += arc.Length;
            }

            double length = 0;
            for (int i = n1 + 1; i < n2; i++)
            {
                var arc = nodes[i - 1].GetArc(nodes[i]);
                length += arc.Length;
                double rp = length / total;
                nodes[i].LagPar = Calc.Interpolate(nodes[n1].LagPar, nodes[n2].LagPar, rp);
            }
        }

        /// <summary>
        /// Sums segment lengths forward from idx up to and including the first inner or outer
        /// corner, or to the path end. It returns 0 when idx is the last node.
        /// </summary>
        public static double DistToNextCorner(List<TVNode> nodes, int idx)
        {
            double ret = 0;
            for (int i = idx + 1; i < nodes.Count; i++)
            {
                var arc = nodes[i - 1].GetArc(nodes[i]);
                ret += arc.Length;

                if (nodes[i].InnerCorner || nodes[i].OuterCorner)
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Like DistToNextCorner, but it stops at the first fixed node that is not mid-arc.
        /// </summary>
        public static double DistToNextFixed(List<TVNode> nodes, int idx)
        {
            double ret = 0;
            for (int i = idx + 1; i < nodes.Count; i++)
            {
                var arc = nodes[i - 1].GetArc(nodes[i]);
                ret += arc.Length;

                if (nodes[i].FixedNode && !nodes[i].MidOfArc)
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Walks backward; the segment that starts at the fixed node is included in the sum.
        /// </summary>
        public static double DistToPrevFixed(List<TVNode> nodes, int idx)
        {
            double ret = 0;
            for (int i = idx - 1; i >= 0; i--)
            {
                var arc = nodes[i].GetArc(nodes[i + 1]);
                ret += arc.Length;

                if (nodes[i].FixedNode && !nodes[i].MidOfArc)
                    break;
            }

            return ret;
        }

        /// <summary>
        /// First inner or outer corner after idx, or null when there is none.
        /// </summary>
        public static TVNode GetNextCorner(List<TVNode> nodes, int idx)
        {
            for (int i = idx + 1; i < nodes.Count; i++)
            {
                if (nodes[i].InnerCorner || nodes[i].OuterCorner)
                    return nodes[i];
            }

            return null;
        }

        public static TVNode GetPrevCorner(List<TVNode> nodes, int idx)
        {
            for (int i = idx - 1; i >= 0; i--)
            {
                if (nodes[i].InnerCorner || nodes[i].OuterCorner)
                    return nodes[i];
            }

            return null;
        }

        /// <summary>
        /// Uses the same stop rule as DistToNextFixed, so the returned node ends the distance
        /// measured there.
        /// </summary>
        public static TVNode GetNextFixed(List<TVNode> nodes, int idx)
        {
            for (int i = idx + 1; i < nodes.Count; i++)
            {
                if (nodes[i].FixedNode && !nodes[i].MidOfArc)
                    return nodes[i];
            }

            return null;
        }

        public static TVNode GetPrevFixed(List<TVNode> nodes, int idx)
        {
            for (int i = idx - 1; i >= 0; i--)
            {
                if (nodes[i].FixedNode && !nodes[i].MidOfArc)
                    return nodes[i];
            }

            return null;
        }

        /// <summary>
        /// Walks segments forward from idx and inserts a node at path distance dist. With segments
        /// of 2 and 3 and dist 3.5, it lands at par 0.5 of the second segment. If the distance
        /// matches a node within Calc.Equals, that existing node is returned, including nodes[idx]
        /// itself when dist is 0. It returns null when dist passes the path end.
        /// </summary>
        public static TVNode InsertNodeAfter(List<TVNode> nodes, int idx, double dist)
        {
            TVNode add = null;

            //find 2 nodes
            double curdist = 0;
            for (int i = idx; i < nodes.Count - 1; i++)
            {
                TVNode n1 = nodes[i];
                TVNode n2 = nodes[i + 1];
                var arc = n1.GetArc(n2);
                var d = arc.Length;

                if (Calc.Equals(curdist, dist))      //already exist
                    return n1;
                else if (Calc.Equals(curdist + d, dist))
                    return n2;
                else if (curdist + d > dist)    //add node here
                {
                    double locdist = dist - curdist;
                    // The node is pushed out of the forbidden stretch after n1 that
                    // CalcForbiddenSplit recorded.
                    if (locdist < n1.dist1)     //corners between - circle check
                        locdist = n1.dist1;

                    double par = locdist / d;
                    add = n1.Interpolate(n2, par);
                    // Feed2 is relinked so that each node still points to the feed of the node
                    // that now follows it.
                    add.Feed2 = n2.Feed;
                    n1.Feed2 = add.Feed;

                    // n1 and the new node each take the midpoint of their half of the arc, so
                    // GetArc rebuilds the same curve in two pieces.
                    if (n1.ArcPos != null)
                    {
                        Arc3d a1, a2;
                        arc.Split(par, out a1, out a2);

                        n1.ArcPos = a1.MidPoint;
                        add.ArcPos = a2.MidPoint;
                    }

                    // LagPar is worked out for the whole original segment using the new node's
                    // blended Lag. Callers often overwrite it.
                    add.LagPar = GetLagParam(arc, add.Lag, 0.01, add.CutDirOriginal.Length);
                    nodes.Insert(i + 1, add);
                    break;
                }
                else                //continue to next segment
                    curdist += d;
            }

            return add;
        }

        /// <summary>
        /// Mirror image of InsertNodeAfter that walks backward from idx. It inserts the node
        /// between n2 (earlier) and n1 (later), and returns null when dist passes the path start.
        /// </summary>
        public static TVNode InsertNodeBefore(List<TVNode> nodes, int idx, double dist)
        {
            TVNode add = null;

            //find 2 nodes
            double curdist = 0;
            for (int i = idx; i > 0; i--)
            {
                TVNode n1 = nodes[i];
                TVNode n2 = nodes[i - 1];
                var arc = n2.GetArc(n1);
                var d = arc.Length;

                if (Calc.Equals(curdist, dist))      //already exist
                    return n1;
                else if (Calc.Equals(curdist + d, dist))
                    return n2;
                else if (curdist + d > dist)    //add node here
                {
                    // The distance is turned into one measured from the earlier node: a segment of
                    // 3 with dist 1 gives locdist 2 and par 2/3.
                    double locdist = d - (dist - curdist);
                    if (locdist < n2.dist1)     //corners between - circle check - not occured here..
                        locdist = n2.dist1;

                    double par = locdist / d;
                    add = n2.Interpolate(n1, par);
                    add.Feed2 = n1.Feed;
                    n2.Feed2 = add.Feed;

                    if (n2.ArcPos != null)
                    {
                        Arc3d a1, a2;
                        arc.Split(par, out a1, out a2);

                        n2.ArcPos = a1.MidPoint;
                        add.ArcPos = a2.MidPoint;
                    }

                    add.LagPar = GetLagParam(arc, add.Lag, 0.01, add.CutDirOriginal.Length);
                    // Inserting at i places the node just before n1, which moves n1 and every node
                    // after it up by one.
                    nodes.Insert(i, add);
                    break;
                }
                else                //continue to next segment
                    curdist += d;
            }

            return add;
        }

        /// <summary>
        /// Share of the lag to apply on a segment. It is 0 without a segment or lag, and
        /// TiltForward decides for a straight segment. For an arc it is 1 minus the tangent length
        /// from a point at distance R+T from the centre, divided by |lag|, kept between 0 and 1.
        /// With T 0.01, R 2 and lag 0.5 this is about 0.6.
        /// </summary>
        private static double GetLagParam(Arc3d a, double lag, double T, double thickness)
        {
            double lag1 = Math.Abs(lag);
            if (a == null || lag1 <= 0)
                return 0;
            if (a.Linear)
            {
                if (TiltForward)
                    return 1;
                else
                    return 0;
            }
            else
            {
                double s = Math.Sqrt(2 * T * a.Radius + T * T) / lag1;

                s = 1 - s;
                if (s < 0) s = 0;
                if (s > 1) s = 1;

                return s;
            }
        }

        /// <summary>
        /// Angle in radians between the end tangent of the incoming segment and the start tangent
        /// of the outgoing one. A straight run gives 0, a full reversal gives pi, and a missing
        /// segment gives 0.
        /// </summary>
        private static double TurnAngle(Arc3d a1, Arc3d a2)
        {
            if (a1 == null || a2 == null)
                return 0;

            Vector3d v1 = a1.Tangent(1);
            Vector3d v2 = a2.Tangent(0);

            double ang = v1.Angle(v2);
            return ang;
        }

        /// <summary>
        /// Finds tangents on the bottom path, which runs through Position minus CutDirOriginal,
        /// just before and just after node i. Segments whose bottom has zero length are skipped. At
        /// a path end the missing side copies the other side.
        /// </summary>
        private static void GetCutDirBottom(List<TVNode> res, int i, out Vector3d tv1, out Vector3d tv2)
        {
            Arc3d bottom1 = null;

            for (int j = i - 1; j >= 0; j--)
            {
                Arc3d q = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);
                var cutdirmid = q.InterpolateVectors(res[j].CutDirOriginal, res[j + 1].CutDirOriginal, 0.5, false, true);
                // The bottom arc's middle point is the arc midpoint minus the direction vector
                // blended to halfway along the arc.
                Arc3d bott = new Arc3d(res[j].Position - res[j].CutDirOriginal, q.MidPoint - cutdirmid, res[j + 1].Position - res[j + 1].CutDirOriginal);
                if (bott.Length > 0)
                {
                    bottom1 = bott;
                    break;
                }
            }

            Arc3d bottom2 = null;
            for (int j = i; j < res.Count - 1; j++)
            {
                Arc3d q = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);
                var cutdirmid = q.InterpolateVectors(res[j].CutDirOriginal, res[j + 1].CutDirOriginal, 0.5, false, true);

                // Forward search starting with the segment that leaves node i; it matches the
                // backward search but is built from the arc's own end points.
                Arc3d bott = new Arc3d(q.StartPoint - res[j].CutDirOriginal, q.MidPoint - cutdirmid, q.EndPoint - res[j + 1].CutDirOriginal);
                if (bott.Length > 0)
                {
                    bottom2 = bott;
                    break;
                }
            }

            if (bottom1 == null)                
                tv1 = bottom2.Tangent(0);
            else
                tv1 = bottom1.Tangent(1);


            if (bottom2 == null)                
                tv2 = bottom1.Tangent(1);
            else
                tv2 = bottom2.Tangent(0);
        }

        /// <summary>
        /// The names of the values that the plotted nodes carry as extended data.
        /// </summary>
        static class General
        {
            public const string TV_FEED = "TV_FEED";
            public const string TV_LAG = "TV_LAG";
            public const string TV_LAG_PAR = "TV_LAG_PAR";
        }

        /// <summary>
        /// The number formats of those values: as an editor shows them, and exact.
        /// </summary>
        static class Application
        {
            public const string EditorFormat = "0.###";
            public const string MathFormat = "R";
        }
    }
}
