/*
 * Computes cutting feed rates along a tool path, slowing the cut at sharp corners and tight arcs
 * and ramping between speeds. The public PartPoly Calculate is the entry point. It either gives
 * every edge a fixed speed, gives every edge one top speed without ramping, or runs the full ramp.
 * The full ramp builds one AbrEdge2 per edge through the static list Calculate, then runs the
 * instance pipeline in order: Speed, FeedFac scaling, Balance, then Split. The pieces come back as
 * a new PartPoly with interpolated tool directions and TAC vectors, and FixTAC may split some
 * edges further. High, Low, Acc, Dec, Feed and Steps are shared instance state that SetFeed
 * rewrites for each edge, so MaxAcc, MaxDec, Distance and their callers depend on SetFeed having
 * just run for the edge in hand. Static formulas for AWJ feed rates and piercing times sit
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cam2d2
{
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using DALVEREX.DORROTRA.CAD;

    /// <summary>
    /// Each instance keeps one working edge list and one set of speed parameters. Every SetFeed
    /// call overwrites those parameters, so they only hold for the edge handled most recently.
    /// </summary>
    public class Abrasive2
    {
        /// <summary>
        /// Arc-fitted copy of the input path. CalcSpeeds puts its true arcs in a grid, so a short
        /// straight edge lying on a fitted arc is slowed like that arc. When this is null, that
        /// lookup is skipped.
        /// </summary>
        public Poly2d arcpoly = null;

        /// <summary>
        /// Cut side read by AngleDir and IntersectDist. Speed switches it to Center for the angle
        /// and speed passes and restores it afterwards.
        /// </summary>
        public Side side = Side.Right;
        /// <summary>
        /// Compensation radius used by IntersectDist. A value at or below 1e-6 makes IntersectDist
        /// return without touching the edges.
        /// </summary>
        public double Offset;
        /// <summary>
        /// When true, ramps are continuous rather than stepped. It selects SplitEdgeAlt over
        /// SplitEdge, one-step SetFeed calls, and the linear branch of MaxAcc, MaxDec and BestDec.
        /// </summary>
        public bool AltMode;

        public Material2 Mat;
        public Machine2 Mac;

        /// <summary>
        /// Edges in path order. Calculate fills it from the caller's list, and Split replaces it
        /// with the split pieces, still in order.
        /// </summary>
        List<AbrEdge2> Nodes = new List<AbrEdge2>();

        /// <summary>
        /// Set per edge by SetFeedHelper. High is the top speed and Low the corner speed, Acc and
        /// Dec are the path length of one ramp step, and Feed is the speed change per step.
        /// </summary>
        double High, Low, Acc, Dec, Feed;
        int Steps;
        /// <summary>
        /// Thickness multiplier per quality, indexed by the quality's integer value in
        /// SetFeedHelper. It has five entries, one per quality from XRough to XFine.
        /// </summary>
        List<double> StepFac;

        /// <summary>
        /// Corner deviation in degrees at or beyond which AngleSpeed returns Low. CalcSpeeds uses
        /// InnerAngle for joints under 180 degrees and OuterAngle for those over.
        /// </summary>
        int InnerAngle = 45;
        int OuterAngle = 45;

        public Abrasive2(Material2 mt, Machine2 mc)
        {
            Mat = mt;
            Mac = mc;

            StepFac = new List<double>();
            StepFac.Add(0.2);
            StepFac.Add(0.175);
            StepFac.Add(0.15);
            StepFac.Add(0.125);
            StepFac.Add(0.1);

            InnerAngle = 45;
            OuterAngle = 45;
        }

        /// <summary>
        /// Builds one AbrEdge2 per input edge, runs the instance pipeline and returns one result
        /// per piece, each tagged with the index of the input edge it came from. The outer
        /// Calculate passes SpeedMode.ByMachine as altmode and half the tool diameter (or zero) as
        /// radius.
        /// </summary>
        public static List<AbrasiveResult> Calculate(PartPoly pl, Side side, double radius, Material2 mat,
            Machine2 mac, bool altmode, BevelMode bevel, bool speedbythickness, Quality QualityOverride, bool reversed)
        {
            Poly2d poly = null;

            // The 0.1 arc fit only feeds arcpoly. The edges themselves come from pl.Arc(i)
            // unchanged.
            poly = pl.ToPoly().ArcFit(0.1);

            Abrasive2 a = new Abrasive2(mat, mac);
            a.side = side;
            a.Offset = radius;
            a.AltMode = altmode;

            List<AbrEdge2> edges = new List<AbrEdge2>();

            for (int i = 0; i < pl.EdgeCount; i++)
            {
                Arc2d arc = pl.Arc(i);
                // A non-None override replaces every edge's own quality.
                Quality qual = (
                    QualityOverride == Quality.None
                    ) ? pl[i].Quality : QualityOverride;
                // Quality values outside XRough..XFine would index past the per-quality
                // tables, so they fall back to Medium.
                if (qual < Quality.XRough || qual > Quality.XFine)
                {
                    qual = Quality.Medium;
                }
                // mtop is always 1.0 here. loop marks edges whose start node carries a loopPoly,
                // and CalcAngles gives those joints a fixed angle.
                double mtop = 1.0;
                bool loop = false;
                if (pl[i].loopPoly != null)
                {
                    loop = true;
                }
                // The bevel-adjusted thickness drives High, Low and the ramp lengths in
                // SetFeedHelper. Start and end thickness get the same value.
                double th = CalcThickness(
                    pl[i].ToolDir,
                    mat.Thickness,
                    bevel,
                    pl[i].Chamfer,
                    speedbythickness);

                AbrEdge2 ae = new AbrEdge2(arc, qual, th, th, i, mtop, loop);
                ae.OrgSeg = i;
                // FeedFac is applied after Speed, scaling start, end and max speed. It is 1.0 for
                // flat bevel modes and short edges, and below 1 where BevelArcFactor finds the far
                // side of a bevelled edge travelling further.
                ae.FeedFac = BevelArcFactor(i, pl, mat, mac, bevel, reversed, speedbythickness);
                edges.Add(ae);
            }

            a.arcpoly = poly;
            // After this call Nodes holds the balanced, split pieces in path order.
            a.Calculate(edges);

            int debugcol = 0;

            Drawing d = CoreAPI.CurrentDrawing;

            // Refreshes the shared High and Low from the first piece's quality and thickness.
            if (a.Nodes.Count > 0)
            {
                a.SetFeed(a.Nodes[0], 0);
            }

            double ha = a.High;
            double lo = a.Low;

            List<AbrasiveResult> res = new List<AbrasiveResult>();
            foreach (AbrEdge2 ed in a.Nodes)
            {
                double start_angle = ed.StartAngle;
                double end_angle = ed.EndAngle;
                double start_dist = ed.StartDist;
                double end_dist = ed.EndDist;

                double length = ed.Length;
                double seg_length = ed.Seg.Length;

                double result_feed_start = ed.StartSpeed;
                double result_feed_end = ed.EndSpeed;

                // Only alt mode keeps a separate end feed. In stepped mode both feeds of the
                // result are the piece's start speed.
                if (altmode == true)
                {
                    res.Add(new AbrasiveResult(new Arc2d(ed.Seg), result_feed_start, result_feed_end, ed.Qual, ed.OrgSeg));
                }
                else
                {
                    res.Add(new AbrasiveResult(new Arc2d(ed.Seg), result_feed_start, result_feed_start, ed.Qual, ed.OrgSeg));
                }

                debugcol++;

                ed.Seg.Tag = result_feed_start;
            }

            return res;
        }

        /// <summary>
        /// Effective cut thickness for the bevel mode. Directional, Advanced and Ruled divide t by
        /// the cosine of the tilt; for example, thickness 10 with a tool direction 60 degrees off Z
        /// gives |10 / cos 60°| = 20. NormalBevel uses the tool-direction vector's length itself,
        /// and None or any other mode returns t.
        /// </summary>
        private static double CalcThickness(Vector3d v, double t, BevelMode bevel, ChamferInfo chamfer, bool speedbythickness)
        {
            if (bevel == BevelMode.Directional)
            {
                return Math.Abs(t / Math.Cos(chamfer.DirectionalAngle));
            }
            if (bevel == BevelMode.None)
            {
                return t;
            }
            if (bevel == BevelMode.NormalBevel)
            {
                return v.Length;
            }
            if (bevel == BevelMode.Advanced || bevel == BevelMode.Ruled)
            {
                double alpha = v.Angle(Vector3d.ZAxis);
                return Math.Abs(t / Math.Cos(alpha));
            }
            return t;
        }

        /// <summary>
        /// Returns a new PartPoly whose edges carry Feed as the start speed and Feed2 as the end
        /// speed. The outcome is one of four: the input unchanged for empty or zero-length paths,
        /// per-edge fixed speeds, one top speed per edge when NoRamping is set, or full corner
        /// ramping with re-split edges. When tacVectors is non-empty on entry, it is replaced with
        /// a list aligned to the new nodes.
        /// </summary>
        public static PartPoly Calculate(PartPoly pp, Side side, bool compensate, Material2 mat, Machine2 mac,
            BevelMode bevel, bool reversed, bool speedbythickness, Quality QualityOverride, ref List<Vector3d> tacVectors, bool NoRamping = false)
        {
            // Degenerate paths come back as the same object, not a copy.
            if(pp.EdgeCount <= 0 || pp.Length < 1e-6)
            {
                return pp;
            }
            // The offset used for corner zones is half the largest tool diameter. Zero makes
            // IntersectDist skip.
            double rad = compensate ? CamAPI.MaxToolDiameter() * 0.5 : 0;

            // Passed to the inner Calculate as altmode, so ByMachine gives continuous ramps and
            // other modes give stepped ones.
            bool finc = mac.SpeedMode == SpeedMode.ByMachine;

            // The full-ramp path below appends pieces to this res, while the other two branches
            // rebuild it with true and then index its existing edges.
            PartPoly res = new PartPoly(pp, false);

            // Fixed speeds apply to laser and gas always, to any machine in FixedSpeed or
            // Undefined mode, and to water or plasma when the selected thickness has corner
            // slowdown switched off.
            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == SpeedMode.Undefined ||
                mac.Type == MachineType.LASER || mac.Type == MachineType.GAS ||
                (mac.Type == MachineType.WATER && mat.SelectedThickness.WaterSlowDownInCorners == false) ||
                (mac.Type == MachineType.PLASMA && mat.SelectedThickness.PlasmaSlowDownInCorners == false)
                )
            {
                res = new PartPoly(pp, true);

                for (int i = 0; i < res.EdgeCount; i++)
                {
                    if (mac.SpeedMode == SpeedMode.Undefined)
                    {
                        // This mutates the shared machine object, and it only happens when the
                        // path has at least one edge.
                        mac.SpeedMode = SpeedMode.FixedSpeed;
                    }
                    // Machine types with no branch here keep the feeds copied from pp.
                    if (mac.Type == MachineType.AWJ)
                    {
                        res[i].Feed = res[i].Feed2 = mat.SelectedThickness.AWJFixedSpeed;
                    }
                    else if (mac.Type == MachineType.WATER)
                    {
                        res[i].Feed = res[i].Feed2 = mat.SelectedThickness.WaterCuttingSpeed;
                    }
                    else if (mac.Type == MachineType.PLASMA)
                    {
                        res[i].Feed = res[i].Feed2 = mat.SelectedThickness.PlasmaCuttingSpeed;
                    }
                    else if (mac.Type == MachineType.GAS)
                    {
                        res[i].Feed = res[i].Feed2 = mat.SelectedThickness.OxyfuelCuttingSpeed;
                    }
                    else if (mac.Type == MachineType.LASER)
                    {
                        // Laser speed follows each copied edge's own quality, not QualityOverride.
                        // A quality matching none of the five keeps its copied feed.
                        if (res[i].Quality == Quality.XRough)
                        {
                            res[i].Feed = res[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedXFast;
                        }
                        else if (res[i].Quality == Quality.Rough)
                        {
                            res[i].Feed = res[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedFast;
                        }
                        else if (res[i].Quality == Quality.Medium)
                        {
                            res[i].Feed = res[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedMedium;
                        }
                        else if (res[i].Quality == Quality.Fine)
                        {
                            res[i].Feed = res[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedSlow;
                        }
                        else if (res[i].Quality == Quality.XFine)
                        {
                            res[i].Feed = res[i].Feed2 = mat.SelectedThickness.LaserCuttingSpeedXSlow;
                        }
                    }
                }
                return res;
            }

            // Every edge gets the single High computed for its quality and thickness, with Feed
            // equal to Feed2. No corner slowdown or splitting happens on this path.
            if (NoRamping == true)
            {
                res = new PartPoly(pp, true);

                Abrasive2 a = new Abrasive2(mat, mac);

                for (int i = 0; i < res.EdgeCount; i++)
                {
                    Arc2d arc = res.Arc(i);
                    Quality qual = (
                        QualityOverride == Quality.None
                        ) ? res[i].Quality : QualityOverride;
                    if (qual < Quality.XRough || qual > Quality.XFine)
                    {
                        qual = Quality.Medium;
                    }
                    double mtop = 1.0;
                    bool loop = false;
                    if (res[i].loopPoly != null)
                    {
                        loop = true;
                    }
                    double th = CalcThickness(
                        res[i].ToolDir,
                        mat.Thickness,
                        bevel,
                        res[i].Chamfer,
                        speedbythickness);

                    AbrEdge2 ae = new AbrEdge2(arc, qual, th, th, i, mtop, loop);
                    ae.OrgSeg = i;

                    // Called only to refresh the instance's High for this edge; the edge object is
                    // not stored. A steps value of 0 uses the configured step count.
                    a.SetFeed(ae, 0);
                    res[i].Feed = res[i].Feed2 = a.High;
                }
                return res;
            }

            double minlength = double.MaxValue;
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                double l = pp.Arc(i).Length;
                if (l < minlength)
                {
                    minlength = l;
                }
            }

            // finc becomes altmode and rad becomes the offset that IntersectDist uses.
            var result = Calculate(pp, side,
                rad,
                mat,
                mac,
                finc, bevel, speedbythickness, QualityOverride, reversed);

            int prev_original = -1;

            var finalTac = new List<Vector3d>();

            // Pieces are appended in order. Any piece with a NaN or infinite length is dropped, so
            // res may have fewer edges than there are results.
            foreach (AbrasiveResult res1 in result)
            {
                double testlength = res1.Seg.Length;
                if (!double.IsNaN(testlength) && !double.IsInfinity(testlength))
                {
                    res.Add(res1.Seg);
                    int ind = res.EdgeCount - 1;
                    res[ind].Feed = res1.Feed;
                    res[ind].Feed2 = res1.Feed2;
                    // Chamfer, bevel and tag come from the original edge, so every piece of one
                    // input edge shares them.
                    res[ind].Quality = (QualityOverride == Quality.None) ? res1.Qual : QualityOverride;
                    res[ind].Chamfer = pp[res1.Original].Chamfer;
                    res[ind].BevelEnum = pp[res1.Original].BevelEnum;
                    res[ind].Tag = pp[res1.Original].Tag;

                    // Only the first piece of each original edge receives its loopPoly, so the
                    // loop sits on one node rather than on each piece.
                    if (res1.Original != prev_original)
                    {
                        res[ind].loopPoly = pp[res1.Original].loopPoly;
                        prev_original = res1.Original;
                    }
                    // Tool directions at the two ends of the original edge. When an end has a
                    // loopPoly, the vector stored in the Tag of that loop's end or start point is
                    // used instead. This needs pp to have a node after Original.
                    Vector3d tdV = new Vector3d(pp[res1.Original].ToolDir);
                    Vector3d tdnextV = new Vector3d(pp[res1.Original + 1].ToolDir);

                    if (pp[res1.Original].loopPoly != null)
                    {
                        tdV = new Vector3d(pp[res1.Original].loopPoly.End.Tag as Vector3d);
                    }
                    if (pp[res1.Original + 1].loopPoly != null)
                    {
                        tdnextV = new Vector3d(pp[res1.Original + 1].loopPoly.Start.Tag as Vector3d);
                    }

                    Arc2d arc = pp.Arc(res1.Original);

                    // parameter is used as the fraction of the original edge at the piece start.
                    // Both end vectors are first rotated about Z by their share of the sweep, so
                    // on an arc the direction turns with the tangent. For a sweep S at 0.5, the
                    // start vector turns by S/2 and the end vector by −S/2 before the halfway
                    // blend.
                    double parameter = arc.Param(res1.Seg.Start);
                    InterpolateVector(arc, parameter, ref tdV, ref tdnextV);
                    res[ind].ToolDir = tdV + (tdnextV - tdV) * parameter;

                    if (tacVectors != null && tacVectors.Count > 0)
                    {
                        finalTac.Add(
                            InterpolateOnArc(arc, parameter, tacVectors[res1.Original], tacVectors[res1.Original + 1])
                            );
                    }
                }
            }

            // The loop only sets each piece's start node, so the final node's direction is copied
            // from the input's last node.
            res[res.NodeCount - 1].ToolDir = new Vector3d(pp[pp.NodeCount - 1].ToolDir);
            if (tacVectors != null && tacVectors.Count > 0)
            {
                finalTac.Add(tacVectors[tacVectors.Count - 1]);
            }

            // FixTAC runs only without bevel and in ByCNC speed mode. It adds a node one Acc
            // length into edges whose feed rises over the previous edge.
            if (bevel == BevelMode.None && mac.SpeedMode == SpeedMode.ByCNC)
            {
                res = FixTAC(res, mat, mac, finalTac);
            }

            if (tacVectors != null && tacVectors.Count > 0)
            {
                // The caller's list is swapped for finalTac, which FixTAC may have rebuilt in
                // place to match its extra nodes.
                tacVectors = finalTac;
            }

            return res;
        }

        /// <summary>
        /// Draws each node's TAC vector projected onto XY, scaled to length fac and drawn in colour
        /// p. It expects one vector per node.
        /// </summary>
        static void PlotVector3d(PartPoly pp, List<Vector3d> tacVectors,
            int p, double fac)
        {
            if (tacVectors == null)
            {
                return;
            }
            for (int i = 0; i < pp.NodeCount; i++)
            {
                PartPoint pt = pp[i];
                Vector2d det = new Vector2d(tacVectors[i].x, tacVectors[i].y);
                det.Length = fac;
                CadAPI.AddLine(pt, pt + det, p);
            }
        }

        /// <summary>
        /// Rotates v1 forward by par of the signed sweep and v2 back by the remaining fraction, in
        /// place through ref, so both point as they would at par. The caller then blends them
        /// linearly. Example: sweep 90 degrees and par 0.25 turns v1 by 22.5 degrees and v2 by
        /// −67.5 degrees.
        /// </summary>
        static void InterpolateVector(Arc2d arc, double par,
            ref Vector3d v1, ref Vector3d v2)
        {
            double a1 = arc.SignedSweepAngle * par;
            double a2 = -(arc.SignedSweepAngle * (1.0 - par));
            Matrix3d m1 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, a1);
            Matrix3d m2 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, a2);
            v1.Transform(m1);
            v2.Transform(m2);
        }

        /// <summary>
        /// Same rotation as InterpolateVector, but applied to copies, and it returns the blend. At
        /// par 0 the result equals va1 because v2's contribution is zero; at par 1 v1 turns through
        /// the full sweep and the result equals va2.
        /// </summary>
        static Vector3d InterpolateOnArc(Arc2d arc, double par, Vector3d va1, Vector3d va2)
        {
            double a1 = arc.SignedSweepAngle * par;
            double a2 = -(arc.SignedSweepAngle * (1.0 - par));
            Matrix3d m1 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, a1);
            Matrix3d m2 = Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, a2);
            Vector3d v1 = new Vector3d(va1);
            Vector3d v2 = new Vector3d(va2);
            v1.Transform(m1);
            v2.Transform(m2);
            Vector3d resVec = v1 + (v2 - v1) * par;
            return resVec;
        }

        /// <summary>
        /// Draws the tool direction from pt as a 2D line, dropping Z.
        /// </summary>
        static void DrawToolDir(Point2d pt, Vector3d v, int col)
        {
            Point3d p1 = new Point3d(pt.x, pt.y, 0);
            Point3d p2 = p1 + v;
            CadAPI.AddLine(new Line2d(
                new Point2d(p1.x, p1.y),
                new Point2d(p2.x, p2.y)),
                col);
        }

        /// <summary>
        /// Rebuilds pp node by node. Where an inner edge's Feed exceeds the previous edge's and its
        /// length is over twice Acc, an extra node is inserted Acc along the edge, and the tool
        /// direction and TAC vector are interpolated there. Example: Acc 2 on an edge 10 long gives
        /// par 0.2, so the new node is 2 units in. A non-empty tacs list is rewritten in place to
        /// match.
        /// </summary>
        private static PartPoly FixTAC(PartPoly pp, Material2 mat, Machine2 mac, List<Vector3d> tacs)
        {
            var newTac = new List<Vector3d>();
            PartPoly res = new PartPoly(pp, false);
            Abrasive2 a = new Abrasive2(mat, mac);

            for (int i = 0; i < pp.NodeCount; i++)
            {
                // The first and last nodes are copied as they are. The first edge is never split
                // because there is no previous feed to compare.
                if (i > 0 && i < pp.NodeCount - 1)
                {
                    Arc2d arc = pp.Arc(i);
                    AbrEdge2 ae1 = new AbrEdge2(arc, pp[i].Quality, mat.Thickness,
                        mat.Thickness, i, 1.0, false);
                    // Called only to set a.Acc for this edge's quality at full material thickness,
                    // not at a bevel-adjusted one.
                    a.SetFeed(ae1, 0);
                    if (arc.Length > 2 * a.Acc && pp[i].Feed > pp[i - 1].Feed)
                    {
                        double par = a.Acc / arc.Length;
                        // e1 and e2 supply the bulges of the two halves. Both new nodes are copies
                        // of pp[i], the second moved to e2's start, so both keep pp[i]'s feeds and
                        // quality.
                        ae1.SplitEdge(out AbrEdge2 e1, out AbrEdge2 e2, par, pp[i].Feed);
                        res.Add(pp[i]);
                        if (tacs.Count > 0)
                        {
                            newTac.Add(tacs[i]);
                        }
                        res[res.NodeCount - 1].Bulge = e1.Seg.Bulge;
                        res.Add(pp[i]);
                        res[res.NodeCount - 1].x = e2.Seg.X1;
                        res[res.NodeCount - 1].y = e2.Seg.Y1;
                        res[res.NodeCount - 1].Bulge = e2.Seg.Bulge;
                        res[res.NodeCount - 1].ToolDir = InterpolateOnArc(arc, par, pp[i].ToolDir, pp[i + 1].ToolDir);
                        if (tacs.Count > 0)
                        {
                            newTac.Add(InterpolateOnArc(arc, par, tacs[i], tacs[i + 1]));
                        }
                    }
                    else
                    {
                        res.Add(pp[i]);
                        if (tacs.Count > 0)
                        {
                            newTac.Add(tacs[i]);
                        }
                    }
                }
                else
                {
                    res.Add(pp[i]);
                    if (tacs.Count > 0)
                    {
                        newTac.Add(tacs[i]);
                    }
                }
            }

            if (tacs.Count > 0)
            {
                tacs.Clear();
                tacs.AddRange(newTac);
            }

            return res;
        }

        /// <summary>
        /// Scales Feed and Feed2 of bevelled edges in place. On a straight edge, when the tool tips
        /// at the two ends (node plus tool direction) lie further apart than the edge is long, the
        /// feed is multiplied by edge length over tip distance. On an arc, the bevel offset x =
        /// tan(angle) × height, weighted by fac1 or fac2, gives the factor r0/(r0 + x), floored at
        /// 0.2. Every changed result is clamped to the machine's cutting range.
        /// </summary>
        public static void BevelArcCompensation(PartPoly pp, Material2 mat, Machine2 mac,
            double fac1, double fac2, BevelMode bevel, bool reversed, bool speedbythickness)
        {
            // Ruled, None and Directional paths are left untouched.
            if (bevel == BevelMode.Ruled ||
                bevel == BevelMode.None ||
                bevel == BevelMode.Directional)
            {
                return;
            }
            fac1 = Calc.Clamp(fac1, 0, 1.0);
            fac2 = Calc.Clamp(fac2, 0, 1.0);

            // well_d stays false except in NormalBevel, where it is true for edges marked Top. It
            // selects the top or the bottom chamfer values.
            bool well_d = false;
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                if (bevel == BevelMode.NormalBevel)
                {
                    well_d = (pp[i].BevelEnum == BevelEnum.Top);
                }
                Arc2d arc = pp.Arc(i);
                // Edges shorter than the machine minimum keep their feeds.
                if (arc.Length < mac.MinLineLength)
                {
                    continue;
                }
                else if (arc.Linear)
                {
                    Vector3d tdVec = pp[i].ToolDir;
                    Vector3d tdVecNext = pp[i + 1].ToolDir;

                    // At loop ends, the tool direction is read from the Tag of the loop's first or
                    // last point.
                    if (pp[i + 1].loopPoly != null)
                    {
                        tdVecNext = (pp[i + 1].loopPoly.First.Tag as Vector3d);
                    }
                    if (pp[i].loopPoly != null)
                    {
                        tdVec = (pp[i].loopPoly.Last.Tag as Vector3d);
                    }

                    Point3d sPt = new Point3d(arc.Start.x, arc.Start.y, 0);
                    Point3d ePt = new Point3d(arc.End.x, arc.End.y, 0);

                    Point3d A = sPt + tdVec;
                    Point3d B = ePt + tdVecNext;

                    Point2d A2 = new Point2d(A.x, A.y);
                    Point2d B2 = new Point2d(B.x, B.y);

                    double dist_tc = arc.Length;
                    double dist_point_tc = A2.Distance(B2);

                    // Example: an edge 10 long whose tips are 12.5 apart has its feeds multiplied
                    // by 0.8.
                    if (dist_point_tc > dist_tc)
                    {
                        double ftf = dist_tc / dist_point_tc;

                        pp[i].Feed *= ftf;
                        pp[i].Feed2 *= ftf;

                        pp[i].Feed = Calc.Clamp(pp[i].Feed, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                        pp[i].Feed2 = Calc.Clamp(pp[i].Feed2, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                    }
                }
                else if (!arc.Linear)
                {
                    double ht = mat.Thickness;
                    // With speedbythickness the full material thickness is the height; otherwise
                    // it is the top or bottom chamfer height.
                    if (well_d && !speedbythickness)
                    {
                        ht = pp[i].Chamfer.HeightTop;
                    }
                    if (!well_d && !speedbythickness)
                    {
                        ht = pp[i].Chamfer.HeightBottom;
                    }

                    double x = Math.Tan(
                            well_d ? pp[i].Chamfer.AngleTop : pp[i].Chamfer.AngleBottom
                        ) * ht;

                    // dir_in is true for a clockwise arc and is flipped when the path is reversed.
                    // The matching combinations use fac1 with positive x; the others use fac2 with
                    // negative x.
                    bool dir_in = (arc.Direction == Direction.CW);
                    if (reversed)
                    {
                        dir_in = !dir_in;
                    }

                    if ((dir_in && well_d) || (!dir_in && !well_d))
                    {
                        x *= fac1;
                    }
                    else
                    {
                        x *= fac2;
                        x *= -1;
                    }

                    if (x == 0)
                    {
                        continue;
                    }

                    // Example: radius 10 with x = 2.5 gives 10/12.5 = 0.8, while x = −2.5 gives
                    // 10/7.5 ≈ 1.33 before the clamp. A zero r1 keeps 1.0.
                    double r0 = arc.Radius; double r1 = arc.Radius + x;

                    double speed_fac = 1.0;
                    if (r1 != 0.0)
                    {
                        speed_fac = r0 / r1;
                    }
                    else
                    {
                        speed_fac = 1.0;
                    }
                    speed_fac = Math.Abs(speed_fac);

                    if (speed_fac < 0.2)
                    {
                        speed_fac = 0.2;
                    }

                    pp[i].Feed *= speed_fac;
                    pp[i].Feed2 *= speed_fac;

                    pp[i].Feed = Calc.Clamp(pp[i].Feed, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                    pp[i].Feed2 = Calc.Clamp(pp[i].Feed2, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                }
            }
        }

        /// <summary>
        /// In-place variant without weights. Straight edges use edge length times tool-vector
        /// length over the area swept between the edge and the tool tips (two triangles), capped at
        /// 1. Arcs change only in the direction-matching case, where the factor comes from the arc
        /// length and the length of its offset, capped at 1. The limits, the clamping and the
        /// skipped cases follow BevelArcCompensation.
        /// </summary>
        public static void BevelArcCompensation2(PartPoly pp, Material2 mat, Machine2 mac,
            BevelMode bevel, bool reversed, bool speedbythickness)
        {
            if (bevel == BevelMode.Ruled ||
                bevel == BevelMode.None ||
                bevel == BevelMode.Directional)
            {
                return;
            }

            bool well_d = false;
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                if (bevel == BevelMode.NormalBevel)
                {
                    well_d = (pp[i].BevelEnum == BevelEnum.Top);
                }
                Arc2d arc = pp.Arc(i);
                if (arc.Length < mac.MinLineLength)
                {
                    continue;
                }
                else if (arc.Linear)
                {
                    Vector3d tdVec = pp[i].ToolDir;
                    Vector3d tdVecNext = pp[i + 1].ToolDir;

                    if (pp[i + 1].loopPoly != null)
                    {
                        tdVecNext = (pp[i + 1].loopPoly.First.Tag as Vector3d);
                    }
                    if (pp[i].loopPoly != null)
                    {
                        tdVec = (pp[i].loopPoly.Last.Tag as Vector3d);
                    }

                    Point3d sPt = new Point3d(arc.Start.x, arc.Start.y, 0);
                    Point3d ePt = new Point3d(arc.End.x, arc.End.y, 0);

                    Point3d A = sPt + tdVec;
                    Point3d B = ePt + tdVecNext;

                    Point2d A2 = new Point2d(A.x, A.y);
                    Point2d B2 = new Point2d(B.x, B.y);

                    double dist_tc = arc.Length;
                    double dist_point_tc = A2.Distance(B2);

                    if (dist_point_tc > dist_tc)
                    {
                        Triangle3d tri1 = new Triangle3d(sPt, A, ePt);
                        Triangle3d tri2 = new Triangle3d(ePt, A, B);
                        double trianglearea = tri1.Area + tri2.Area;
                        // Example: an edge 10 long with a tool vector of length 10 and a swept
                        // area of 125 gives 100/125 = 0.8.
                        double ftf = sPt.Distance(ePt) * tdVec.Length / trianglearea;
                        if (ftf > 1.0)
                        {
                            ftf = 1.0;
                        }

                        pp[i].Feed *= ftf;
                        pp[i].Feed2 *= ftf;

                        pp[i].Feed = Calc.Clamp(pp[i].Feed, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                        pp[i].Feed2 = Calc.Clamp(pp[i].Feed2, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                    }
                }
                else if (!arc.Linear)
                {
                    double ht = mat.Thickness;
                    if (well_d && !speedbythickness)
                    {
                        ht = pp[i].Chamfer.HeightTop;
                    }
                    if (!well_d && !speedbythickness)
                    {
                        ht = pp[i].Chamfer.HeightBottom;
                    }

                    double x = Math.Tan(
                            well_d ? pp[i].Chamfer.AngleTop : pp[i].Chamfer.AngleBottom
                        ) * ht;

                    bool dir_in = (arc.Direction == Direction.CW);
                    if (reversed)
                    {
                        dir_in = !dir_in;
                    }

                    if ((dir_in && well_d) || (!dir_in && !well_d))
                    {
                        if (x == 0)
                        {
                            continue;
                        }

                        double r0 = arc.Radius; double r1 = arc.Radius + x;

                        // The arc is offset by the bevel run x to compare the lengths of the near
                        // and far paths.
                        Arc2d aOff = arc.Offset(x);

                        double l0 = arc.Length;
                        double l1 = aOff.Length;

                        // An offset that does not lengthen the arc leaves the feed as it is.
                        if (l0 >= l1)
                        {
                            continue;
                        }

                        // ht cancels out, so ff is l0 over the mean of l0 and l1. Example: l0 = 10
                        // and l1 = 15 give 10/12.5 = 0.8.
                        double avgL = (l0 + l1) * 0.5 * ht;

                        double ff = l0 * ht / avgL;

                        double speed_fac = 1.0;
                        if (r1 != 0.0)
                        {
                            speed_fac = r0 / r1;
                        }
                        else
                        {
                            speed_fac = 1.0;
                        }
                        speed_fac = Math.Abs(speed_fac);
                        if (speed_fac < 0.2)
                        {
                            speed_fac = 0.2;
                        }

                        speed_fac = ff;

                        if (speed_fac > 1.0)
                        {
                            speed_fac = 1.0;
                        }

                        pp[i].Feed *= speed_fac;
                        pp[i].Feed2 *= speed_fac;

                        pp[i].Feed = Calc.Clamp(pp[i].Feed, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                        pp[i].Feed2 = Calc.Clamp(pp[i].Feed2, mac.SpeedMinCutting, mac.SpeedMaxCutting);
                    }
                    else
                    {
                        continue;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the bevel feed factor for edge i without changing pp; the ramping path stores it
        /// as FeedFac. The cases match BevelArcCompensation2, and every case that applies no
        /// reduction returns 1.0. i must index an edge that has a node after it.
        /// </summary>
        public static double BevelArcFactor(int i, PartPoly pp, Material2 mat, Machine2 mac,
            BevelMode bevel, bool reversed, bool speedbythickness)
        {
            if (bevel == BevelMode.Ruled ||
                bevel == BevelMode.None ||
                bevel == BevelMode.Directional)
            {
                return 1.0;
            }

            bool well_d = false;

            if (bevel == BevelMode.NormalBevel)
            {
                well_d = (pp[i].BevelEnum == BevelEnum.Top);
            }
            Arc2d arc = pp.Arc(i);
            if (arc.Length < mac.MinLineLength)
            {
                return 1.0;
            }
            else if (arc.Linear)
            {
                Vector3d tdVec = pp[i].ToolDir;
                Vector3d tdVecNext = pp[i + 1].ToolDir;

                if (pp[i + 1].loopPoly != null)
                {
                    tdVecNext = (pp[i + 1].loopPoly.First.Tag as Vector3d);
                }
                if (pp[i].loopPoly != null)
                {
                    tdVec = (pp[i].loopPoly.Last.Tag as Vector3d);
                }

                Point3d sPt = new Point3d(arc.Start.x, arc.Start.y, 0);
                Point3d ePt = new Point3d(arc.End.x, arc.End.y, 0);

                Point3d A = sPt + tdVec;
                Point3d B = ePt + tdVecNext;

                Point2d A2 = new Point2d(A.x, A.y);
                Point2d B2 = new Point2d(B.x, B.y);

                double dist_tc = arc.Length;
                double dist_point_tc = A2.Distance(B2);

                // The swept-area factor applies only when the tips spread wider than the edge and
                // the edge is longer than MinLineLength.
                if (dist_point_tc > dist_tc)
                {
                    if (dist_tc > mac.MinLineLength)
                    {
                        Triangle3d tri1 = new Triangle3d(sPt, A, ePt);
                        Triangle3d tri2 = new Triangle3d(ePt, A, B);
                        double trianglearea = tri1.Area + tri2.Area;
                        double ftf = sPt.Distance(ePt) * tdVec.Length / trianglearea;
                        return Math.Min(ftf, 1.0);
                    }
                    else
                    {
                        return 1.0;
                    }
                }
                else
                {
                    return 1.0;
                }
            }
            else if (!arc.Linear)
            {
                double ht = mat.Thickness;
                if (well_d && !speedbythickness)
                {
                    ht = pp[i].Chamfer.HeightTop;
                }
                if (!well_d && !speedbythickness)
                {
                    ht = pp[i].Chamfer.HeightBottom;
                }

                double x = Math.Tan(
                        well_d ? pp[i].Chamfer.AngleTop : pp[i].Chamfer.AngleBottom
                    ) * ht;

                bool dir_in = (arc.Direction == Direction.CW);
                if (reversed)
                {
                    dir_in = !dir_in;
                }

                if ((dir_in && well_d) || (!dir_in && !well_d))
                {
                    if (x == 0)
                    {
                        return 1.0;
                    }

                    Arc2d aOff = arc.Offset(x);

                    double l0 = arc.Length;
                    double l1 = aOff.Length;

                    if (l0 >= l1)
                    {
                        return 1.0;
                    }
                                        
                    double avgL = (l0 + l1) * 0.5 * ht;

                    double ff = l0 * ht / avgL;
                                        
                    // Example: an arc 20 long whose offset is 30 long gives 20/25 = 0.8.
                    return Math.Min(ff, 1.0);     

                }
                else
                {
                    return 1.0;
                }

            }
            return 1.0;
        }

        /// <summary>
        /// Power-law AWJ feed rate used when AWJAutomatic is off. It rises with abrasive quality,
        /// machinability, pressure scaled by 0.1, orifice and abrasive flow, and falls with qual,
        /// thickness and mixing-tube size. A zero denominator is replaced by 1, and a non-positive
        /// ratio returns 1.0.
        /// </summary>
        public static double FeedRateOld(Machine2 mac, Material2 mat, double qual, double thick)
        {
            // Pressure is the machine pressure minus its loss unless the thickness setting
            // overrides it, and it is capped at the pump maximum.
            double pressure = mac.AWJPressure - mac.AWJPressureLoss;
            if (mat.SelectedThickness.AWJCuttingPressureByMachine == false)
            {
                pressure = mat.SelectedThickness.AWJCuttingPressure;
            }
            if (pressure > mac.AWJMaxPumpPressure)
            {
                pressure = mac.AWJMaxPumpPressure;
            }

            double flow = mac.AWJAbrasiveFlow;
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine == false)
            {
                flow = mat.SelectedThickness.AWJCuttingAbrasiveFlow;
            }

            double a1 = mac.AWJAbrasiveQuality.Value * mat.Machinability * Math.Pow(0.1 * pressure, 1.594) *
                Math.Pow(mac.AWJOrifice, 1.374) * Math.Pow(flow, 0.343);

            double a2 = 788 * qual * thick * Math.Pow(mac.AWJMixingTube, 0.618);
            if (a2 == 0)
            {
                a2 = 1.0;
            }
            if (a1 / a2 <= 0)
            {
                return 1.0;
            }

            return Math.Pow(a1 / a2, 1.15);
        }

        /// <summary>
        /// Feed rate used when AWJAutomatic is on. x4 grows with the orifice squared times the root
        /// of the scaled pressure, and x5 is the flow relative to x4; the exponent applied to x5 is
        /// itself quadratic in x5. FF over the thickness term Vl is multiplied by 60.
        /// </summary>
        public static double FeedRate(Machine2 mac, Material2 mat, double qual, double thick)
        {
            double pressure = mac.AWJPressure - mac.AWJPressureLoss;
            if (pressure < 10)
            {
                pressure = 10;
            }
            // The floor of 10 applies only to the machine-derived pressure; an override replaces
            // it as given, and the pump cap still applies.
            if (mat.SelectedThickness.AWJCuttingPressureByMachine == false)
            {
                pressure = mat.SelectedThickness.AWJCuttingPressure;
            }
            if (pressure > mac.AWJMaxPumpPressure)
            {
                pressure = mac.AWJMaxPumpPressure;
            }
            pressure *= 0.1;

            double flow = mac.AWJAbrasiveFlow;
            if (mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine == false)
            {
                flow = mat.SelectedThickness.AWJCuttingAbrasiveFlow;
            }

            var x1 = mat.Machinability;
            var x2 = mac.AWJAbrasiveQuality.Value;
            var x3 = mac.AWJOrifice;
            var x4 = 1.475 * x3 * x3 * Math.Sqrt(pressure);
            var x5 = flow / (x4 * 1000.0);

            double FF = Math.Pow(x1, 1.15) *
                Math.Pow(x2, 1.15) *
                Math.Pow(pressure, 1.25) *
                Math.Pow(x4, 0.842) *
                Math.Pow(x5, (10.406 * x5 * x5) - (4.9 * x5) + 0.5);

            // Vl grows with qual to the power 1.15 and with thickness raised to an exponent that
            // itself rises with thickness. A larger qual therefore gives a lower feed, which is
            // how SetFeedHelper derives Low by adding j.
            double Vl = 6880.0 * Math.Pow(qual, 1.15) * Math.Pow(thick, (0.8817 * Math.Pow(thick, 0.0715)));

            return FF / Vl * 60;
        }

        /// <summary>
        /// In automatic mode (thickness setting or forceautomatic), the time comes from
        /// machinability, piercing pressure minus loss, orifice and 1.1 times the thickness, after
        /// converting bar to kpsi and millimetres to inches. The machine's delay after piercing is
        /// then added and the result is floored at 0.5. Otherwise the stored value is returned.
        /// </summary>
        public static double CircularPiercingTime(Machine2 mac, Material2 mat, bool forceautomatic = false, double thickness = -1)
        {
            if ((mat.SelectedThickness.AWJAutomaticPiercing == true) || forceautomatic == true)
            {
                double y1 = mat.Machinability;

                double p1 = mat.SelectedThickness.AWJPiercingPressure;
                // Pressure precedence: the piercing pressure; if that follows the machine, the
                // cutting pressure; if that also follows the machine, the machine pressure. The
                // loss is subtracted in every case.
                if (mat.SelectedThickness.AWJPiercingPressureByMachine == true)
                {
                    p1 = mat.SelectedThickness.AWJCuttingPressure;
                    if (mat.SelectedThickness.AWJCuttingPressureByMachine == true)
                    {
                        p1 = mac.AWJPressure;
                    }
                }
                p1 = p1 - mac.AWJPressureLoss;

                // A negative thickness argument means the material thickness is used.
                if (thickness < 0)
                {
                    thickness = mat.Thickness;
                }

                double p2 = UnitConverter.Convert(p1, UnitType.Bar, UnitType.KiloPoundsPerSquareInch);
                double d1 = UnitConverter.Convert(mac.AWJOrifice, UnitType.Millimeter, UnitType.Inch);
                double x0 = 54.7;
                double x1 = UnitConverter.Convert(thickness, UnitType.Millimeter, UnitType.Inch);
                x1 = x1 * 1.1;
                double t1 = x0 * Math.Pow(x1, 1.786) / (y1 * Math.Pow(p2, 1.757) * Math.Pow(d1, 2.072));
                t1 = t1 + mac.AWJDelayAfterPiercing;
                if (t1 < 0.5)
                {
                    t1 = 0.5;
                }

                return t1;

            }

            return mat.SelectedThickness.AWJCircularPiercing;
        }

        /// <summary>
        /// Same formula as CircularPiercingTime, except the base time is multiplied by 10 before
        /// the delay and the 0.5 floor are applied.
        /// </summary>
        public static double StationaryPiercingTime(Machine2 mac, Material2 mat, bool forceautomatic = false, double thickness = -1)
        {
            if ((mat.SelectedThickness.AWJAutomaticPiercing == true) || forceautomatic == true)
            {
                double y1 = mat.Machinability;

                double p1 = mat.SelectedThickness.AWJPiercingPressure;
                if (mat.SelectedThickness.AWJPiercingPressureByMachine == true)
                {
                    p1 = mat.SelectedThickness.AWJCuttingPressure;
                    if (mat.SelectedThickness.AWJCuttingPressureByMachine == true)
                    {
                        p1 = mac.AWJPressure;
                    }
                }
                p1 = p1 - mac.AWJPressureLoss;

                if (thickness < 0)
                {
                    thickness = mat.Thickness;
                }

                double p2 = UnitConverter.Convert(p1, UnitType.Bar, UnitType.KiloPoundsPerSquareInch);
                double d1 = UnitConverter.Convert(mac.AWJOrifice, UnitType.Millimeter, UnitType.Inch);
                double x0 = 54.7;
                double x1 = UnitConverter.Convert(thickness, UnitType.Millimeter, UnitType.Inch);
                x1 = x1 * 1.1;
                double t1 = x0 * Math.Pow(x1, 1.786) / (y1 * Math.Pow(p2, 1.757) * Math.Pow(d1, 2.072));
                t1 *= 10;
                t1 = t1 + mac.AWJDelayAfterPiercing;
                if (t1 < 0.5)
                {
                    t1 = 0.5;
                }

                return t1;

            }

            return mat.SelectedThickness.AWJStationaryPiercing;
        }

        /// <summary>
        /// In automatic mode this returns a fixed diameter; otherwise it returns the stored
        /// setting.
        /// </summary>
        public static double CircularPiercingDiamater(Machine2 mac, Material2 mat, bool forceautomatic = false)
        {
            if ((mat.SelectedThickness.AWJAutomaticPiercing == true) || forceautomatic == true)
            {
                return 1.4;
            }

            return mat.SelectedThickness.AWJCircularPiercingDiameter;
        }

        /// <summary>
        /// In automatic mode this returns a fixed speed; otherwise it returns the stored setting.
        /// </summary>
        public static double CircularPiercingSpeed(Machine2 mac, Material2 mat, bool forceautomatic = false)
        {
            if ((mat.SelectedThickness.AWJAutomaticPiercing == true) || forceautomatic == true)
            {
                return 522;
            }

            return mat.SelectedThickness.AWJCircularPiercingSpeed;
        }

        /// <summary>
        /// In automatic mode the distance is 0.15 × thickness, so thickness 20 gives 3; otherwise
        /// it is the stored setting.
        /// </summary>
        public static double LinearPiercingDistance(Machine2 mac, Material2 mat, bool forceautomatic = false, double thickness = -1)
        {
            if (thickness < 0)
            {
                thickness = mat.Thickness;
            }
            if ((mat.SelectedThickness.AWJAutomaticPiercing == true) || forceautomatic == true)
            {
                return 0.15 * thickness;
            }

            return mat.SelectedThickness.AWJLinearPiercingDistance;
        }

        /// <summary>
        /// Replaces Nodes with each edge's pieces concatenated, keeping path order.
        /// </summary>
        void Split()
        {
            List<AbrEdge2> s = new List<AbrEdge2>();
            foreach (AbrEdge2 edge in Nodes)
            {
                List<AbrEdge2> ss = this.AltMode ? this.SplitEdgeAlt(edge) : this.SplitEdge(edge);
                s.AddRange(ss);
            }
            Nodes = s;
        }

        /// <summary>
        /// Continuous ramps. Speed is modelled against distance along the edge as two lines: one
        /// rising from the start speed and one falling to the end speed, each reaching hi over its
        /// ramp length. If the lines meet above hi, the edge splits into ramp-up, cruise-at-hi and
        /// ramp-down pieces; if they meet at or below hi, it splits into up and down pieces joined
        /// at the meeting point. Any split leaving a piece under 0.001 falls back to fewer pieces.
        /// </summary>
        List<AbrEdge2> SplitEdgeAlt(AbrEdge2 edge)
        {
            List<AbrEdge2> s = new List<AbrEdge2>();
            // One step makes Feed the whole High − Low span, except under AWJ where SetFeedHelper
            // raises the step count to at least 2. DistanceExact then scales Acc or Dec by the
            // speed change over Feed.
            SetFeed(edge, 1);

            // The edge's cap is the smaller of High and the MaxSpeed that CalcSpeeds set.
            double hi = Math.Min(High, edge.MaxSpeed);

            // When both ends are already at the cap (within 0.01), the edge is copied once and
            // runs at constant hi.
            if (edge.StartSpeed >= hi - 0.01 && edge.EndSpeed >= hi - 0.01)
            {
                AbrEdge2 a = new AbrEdge2(edge);
                a.StartSpeed = hi;
                a.EndSpeed = hi;
                s.Add(a);
                return s;
            }

            if (edge.StartSpeed > hi)
            {
                edge.StartSpeed = hi;
            }
            if (edge.EndSpeed > hi)
            {
                edge.EndSpeed = hi;
            }

            // Example: Acc 3, Feed 100, start 200 and hi 300 give prefix = 3 × 100/100 = 3 units
            // to reach hi.
            double prefix = this.DistanceExact(edge.StartSpeed, hi);
            double postfix = this.DistanceExact(hi, edge.EndSpeed);
            if (prefix < 0.000001)
            {
                prefix = 0;
            }
            if (postfix < 0.000001)
            {
                postfix = 0;
            }
            double total = edge.Length;

            Line2d l1 = new Line2d(0, edge.StartSpeed, prefix, hi);
            Line2d l2 = new Line2d(total, edge.EndSpeed, total - postfix, hi);
            // A zero-length ramp becomes a one-unit line (flat at the start speed, or from the end
            // speed to hi), so the intersection is still defined.
            if (prefix <= 0.000001)
            {
                l1 = new Line2d(0, edge.StartSpeed, 1, edge.StartSpeed);
            }
            if (postfix <= 0.000001)
            {
                l2 = new Line2d(total, edge.EndSpeed, total - 1, hi);
            }

            if (Intersect2d.LineLine(l1, l2, out Point2d pt))
            {
                double quanta = 0.001;
                if (pt.y > hi)
                {
                    AbrEdge2 h1 = new AbrEdge2(edge);
                    AbrEdge2 h2 = new AbrEdge2(edge);
                    AbrEdge2 h3 = new AbrEdge2(edge);
                    AbrEdge2 h4 = new AbrEdge2(edge);
                    double l = edge.Seg.Length;
                    // The split fraction works out to (StartDist + prefix)/l measured from the
                    // edge start, so the ramp-up begins after the corner zone. Example: l 20,
                    // StartDist 1 and prefix 3 split at 0.2.
                    double sp = l - edge.StartDist - prefix;
                    edge.SplitEdge(out h1, out h2, (l - sp) / l, hi);
                    h1.StartSpeed = edge.StartSpeed;
                    h1.EndSpeed = hi;

                    AbrEdge2 temp = new AbrEdge2(h2);
                    l = temp.Seg.Length;
                    sp = l - edge.EndDist - postfix;
                    // h2 is split at (its length − EndDist − postfix)/its length, leaving the
                    // ramp-down plus the end corner zone as h4.
                    temp.SplitEdge(out h3, out h4, 1.0 - (l - sp) / l, hi);
                    h3.StartSpeed = hi;
                    h3.EndSpeed = hi;
                    h4.StartSpeed = hi;
                    h4.EndSpeed = edge.EndSpeed;

                    // A ramp-up under 0.001 is dropped, and the edge is split once at the
                    // ramp-down point instead; the first part runs from the start speed to hi.
                    if (h1.Length < quanta)
                    {
                        l = edge.Seg.Length;
                        sp = l - edge.EndDist - postfix;
                        edge.SplitEdge(out h3, out h2, 1.0 - (l - sp) / l, hi);
                        h3.StartSpeed = h1.StartSpeed;
                        h3.EndSpeed = hi;
                        h1 = null;
                    }

                    // If the cruise piece vanishes, the edge is either kept whole (when the
                    // ramp-up was also dropped) or split once at the ramp-up point. The ramp-down
                    // case below does the same.
                    if (h3.Length < quanta)
                    {
                        if (h1 == null)
                        {
                            h3 = null;
                            h4 = null;
                            s.Add(edge);
                        }
                        else
                        {
                            l = edge.Seg.Length;
                            sp = l - edge.StartDist - prefix;
                            edge.SplitEdge(out h2, out h4, (l - sp) / l, hi);
                            h4.StartSpeed = hi;
                            h4.EndSpeed = edge.EndSpeed;
                            h3 = null;
                        }
                    }
                    else if (h4.Length < quanta)
                    {
                        if (h1 == null)
                        {
                            h3 = null;
                            h4 = null;
                            s.Add(edge);
                        }
                        else
                        {
                            l = edge.Seg.Length;
                            sp = l - edge.StartDist - prefix;
                            edge.SplitEdge(out h2, out h3, (l - sp) / l, hi);
                            h3.StartSpeed = hi;
                            h3.EndSpeed = edge.EndSpeed;
                            h4 = null;
                        }
                    }
                    if (h1 != null)
                    {
                        s.Add(h1);
                    }
                    if (h3 != null)
                    {
                        s.Add(h3);
                    }
                    if (h4 != null)
                    {
                        s.Add(h4);
                    }
                }
                else
                {
                    AbrEdge2 g1 = new AbrEdge2(edge);
                    AbrEdge2 g2 = new AbrEdge2(edge);
                    double l = edge.Seg.Length;
                    // The peak position is measured from the edge start, including StartDist. An
                    // edge with no length left after both corner zones is kept whole.
                    double prefixC = pt.x + edge.StartDist;

                    if (l - edge.StartDist - edge.EndDist <= 0)
                    {
                        AbrEdge2 g3 = new AbrEdge2(edge);
                        s.Add(g3);
                        return s;
                    }

                    edge.SplitEdge(out g1, out g2, prefixC / l, hi);
                    g1.StartSpeed = edge.StartSpeed;
                    g1.EndSpeed = pt.y;

                    g2.StartSpeed = pt.y;
                    g2.EndSpeed = edge.EndSpeed;

                    // Falls back to the unsplit edge when either half would be under 0.001.
                    if (g1.Length < quanta || g2.Length < quanta)
                    {
                        s.Add(edge);
                    }
                    else
                    {
                        s.Add(g1);
                        s.Add(g2);
                    }
                }
            }
            else
            {
                // Parallel lines have no intersection, so the edge is kept whole.
                s.Add(edge);
            }

            return s;
        }

        /// <summary>
        /// Stepped ramps. Split is called repeatedly on the remaining tail, each head piece is
        /// collected, and the last tail is added once Split declines. Every piece keeps the
        /// original edge index.
        /// </summary>
        List<AbrEdge2> SplitEdge(AbrEdge2 edge)
        {
            List<AbrEdge2> s = new List<AbrEdge2>();
            SetFeed(edge, 0);

            AbrEdge2 e1 = new AbrEdge2(edge);
            AbrEdge2 e2 = new AbrEdge2(edge);

            AbrEdge2 edgeCopy = new AbrEdge2(edge);
            double l = edge.Seg.Length;
            while (this.Split(edgeCopy, ref e1, ref e2) == true)
            {
                double lp = edgeCopy.Seg.Length;
                double l1 = e1.Seg.Length;
                double l2 = e2.Seg.Length;
                // A split whose pieces sum to more than the tail by over 0.001 ends the loop,
                // leaving that tail whole.
                if (l1 + l2 > lp + 0.001)
                {
                    break;
                }
                e1.OrgSeg = edge.OrgSeg;
                s.Add(e1);
                edgeCopy = new AbrEdge2(e2);
            }
            edgeCopy.OrgSeg = edge.OrgSeg;
            s.Add(edgeCopy);
            return s;
        }

        /// <summary>
        /// Tries one split of e. Acceleration is tried first: if the start is below both High and
        /// MaxSpeed, the edge is cut Acc + StartDist from its start and the tail gets one Feed step
        /// more (capped at MaxSpeed), as long as that speed can still reach the end speed in the
        /// remaining length. Otherwise a deceleration split is tried, with the tail one step lower
        /// and as long as the remaining slowdown needs. Returns false when no split applies.
        /// </summary>
        bool Split(AbrEdge2 e, ref AbrEdge2 e1, ref AbrEdge2 e2)
        {
            double l = e.Seg.Length;
            double s = e.StartSpeed;
            double t = e.EndSpeed;
            double x = e.MaxSpeed;
            if (l <= 0)
            {
                return false;
            }
            if (s >= this.High && t >= this.High)
            {
                return false;
            }
            if (s < this.High - 0.0001 && s < x - 0.0001)
            {
                double range = s + this.Feed;
                if (range > x)
                {
                    range = x;
                }

                // Example: l 20, Acc 2 and StartDist 1 give split = 17, so the head is 3 long.
                double split = l - this.Acc - e.StartDist;
                if (split < 0)
                {
                    return false;
                }
                if (this.Reach(range, t, split - e.EndDist) == true)
                {
                    if (Math.Abs(split) <= 0.0001)
                    {
                        return false;
                    }
                    e.SplitEdge(out e1, out e2, (l - split) / l, range);
                    return true;
                }
            }

            if (Math.Abs(s - t) < 0.0001)
            {
                return false;
            }

            // Example: Dec 2, Feed 50, s 300, t 150 and EndDist 0 give Distance = 2 × (3 + 1) = 8,
            // so d2 = 6 and the last 6 units form the tail.
            double d2 = this.Distance(s, t) - this.Dec + e.EndDist;
            if (d2 <= 0.000001)
            {
                return false;
            }

            // The tail speed is one Feed step below the start, but never below the end speed.
            double r2 = s - this.Feed;
            if (r2 < t)
            {
                r2 = t;
            }


            e.SplitEdge(out e1, out e2, (l - d2) / l, r2);
            return true;
        }

        /// <summary>
        /// A single forward pass that makes neighbouring speeds meet and enforces ramp limits. A
        /// start cannot exceed the previous end, and each end is lowered to the next start, which
        /// is then set equal to it. Accelerating edges cap their end at MaxAcc. Decelerating edges
        /// that cannot slow enough lower their start through BestDec and pass that back through
        /// Backtrack.
        /// </summary>
        void Balance()
        {
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                AbrEdge2 edge = this.Nodes[i];

                if (i > 0 && edge.StartSpeed > this.Nodes[i - 1].EndSpeed)
                {
                    edge.StartSpeed = this.Nodes[i - 1].EndSpeed;
                }
                if (i < this.Nodes.Count - 1)
                {
                    edge.EndSpeed = Math.Min(edge.EndSpeed, Nodes[i + 1].StartSpeed);
                    // The next start is set to this end even when the next start was higher, so
                    // joints always agree.
                    Nodes[i + 1].StartSpeed = edge.EndSpeed;
                }

                SetFeed(edge, this.AltMode ? 1 : 0);

                if (edge.StartSpeed < edge.EndSpeed)
                {
                    double maxacc = this.MaxAcc(edge.StartSpeed, edge.Length);
                    if (edge.Seg.Linear == false)
                    {
                        double arcspeedfac = Mat.ArcFac;
                        if (edge.Seg.Radius * arcspeedfac < edge.StartThickness)
                        {
                            if (edge.Seg.SweepAngle > 3.0.deg())
                            {
                                maxacc = Math.Min(maxacc, edge.EndSpeed);
                            }
                        }
                    }

                    if (maxacc < edge.EndSpeed)
                    {
                        edge.EndSpeed = maxacc;
                    }
                }
                else if (edge.StartSpeed > edge.EndSpeed)
                {
                    // MaxDec is the lowest speed reachable from the start over this length. If
                    // that is still above the end, the start is lowered to BestDec(end, length),
                    // the highest start that can still decelerate to the end.
                    double maximu_dec = this.MaxDec(edge.StartSpeed, edge.Length);
                    if (maximu_dec > edge.EndSpeed)
                    {
                        edge.StartSpeed = Math.Min(edge.StartSpeed, this.BestDec(edge.EndSpeed, edge.Length));
                        if (i > 0 && Nodes[i - 1].EndSpeed > this.Low)
                        {
                            this.Backtrack(i - 1, edge.StartSpeed);
                        }
                    }
                }
                else if (i > 0 && this.Nodes[i - 1].EndSpeed > this.Low)
                {
                    // Even with equal start and end speeds, a previous edge ending above Low is
                    // pulled down to this start.
                    this.Backtrack(i - 1, edge.StartSpeed);
                }
            }
        }

        /// <summary>
        /// Lowers the end of edge idx to speed (not below Low), then re-checks that edge. An
        /// accelerating edge caps its end at MaxAcc and stops. A decelerating edge that cannot
        /// reach its end lowers its start through BestDec and recurses to the previous edge while
        /// that edge ends above Low.
        /// </summary>
        void Backtrack(int idx, double speed)
        {
            AbrEdge2 edge = this.Nodes[idx];

            SetFeed(edge, this.AltMode ? 1 : 0);
            if (edge.EndSpeed > speed)
            {
                double oldspeed = speed + this.Feed;
                oldspeed = speed;
                if (oldspeed < this.Low)
                {
                    oldspeed = this.Low;
                }
                edge.EndSpeed = oldspeed;
                if (edge.StartSpeed < edge.EndSpeed)
                {
                    oldspeed = this.MaxAcc(edge.StartSpeed, edge.Length);
                    if (edge.Seg.Linear == false)
                    {
                        double arcspeedfac = Mat.ArcFac;
                        if (edge.Seg.Radius * arcspeedfac < edge.StartThickness)
                        {
                            if (edge.Seg.SweepAngle > 3.0.deg())
                            {
                                oldspeed = Math.Min(oldspeed, edge.EndSpeed);
                            }
                        }
                    }
                    if (oldspeed < edge.EndSpeed)
                    {
                        edge.EndSpeed = oldspeed;
                        return;
                    }
                }
                else if (edge.StartSpeed > edge.EndSpeed)
                {
                    oldspeed = this.MaxDec(edge.StartSpeed, edge.Length);
                    if (oldspeed > edge.EndSpeed)
                    {
                        edge.StartSpeed = Math.Min(edge.StartSpeed, this.BestDec(edge.EndSpeed, edge.Length));
                        if (idx > 0 && this.Nodes[idx - 1].EndSpeed > this.Low)
                        {
                            this.Backtrack(idx - 1, edge.StartSpeed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Corner angles are measured with side Center, so AngleDir takes the smaller turn. Corner
        /// zones use the real side. Speeds are again computed with side Center. side is restored
        /// after each pass.
        /// </summary>
        void Speed()
        {
            if (!(Nodes.Count > 0))
            {
                return;
            }
            Side old_side = this.side;

            if (Mac.Type == MachineType.PLASMA)
            {
                this.side = Side.Center;
            }

            this.side = Side.Center;
            this.CalcAngles();
            this.side = old_side;
            this.CalcIntersectionDist();
            if (Mac.Type == MachineType.PLASMA)
            {
                this.side = Side.Center;
            }
            this.side = Side.Center;
            this.CalcSpeeds();
            this.side = old_side;
        }

        /// <summary>
        /// Sets start and end speeds from each joint angle through AngleSpeed, then caps edges on
        /// small radii. Plasma interpolates between PlasmaLowRadius and PlasmaHighRadius; other
        /// machines scale from Low at radius 0 up to High where radius × ArcFac reaches the
        /// thickness. A capped edge also caps the previous edge's end and can carry its end speed
        /// into the next edge's start.
        /// </summary>
        void CalcSpeeds()
        {
            GeometryGrid2d<Arc2d> gridArcs = null;

            if (this.arcpoly != null)
            {
                // A 100 × 100 grid over the fitted path holding only true arcs, used to find an
                // arc near a straight edge's midpoint.
                gridArcs = new GeometryGrid2d<Arc2d>(this.arcpoly.Extents, 100, 100);
                foreach (Arc2d a in this.arcpoly)
                {
                    if (a.Linear == false)
                    {
                        gridArcs.Add(a);
                    }
                }
            }

            bool shouldUseStartSpeed = false;
            double previousEndSpeed = 0;
            AbrEdge2 prevEdge = null;

            foreach (AbrEdge2 edge in Nodes)
            {
                SetFeed(edge, this.AltMode ? 1 : 0);

                edge.MaxSpeed = this.High;
                double angle = edge.StartAngle;
                // A joint over 180 degrees is an outside corner, slowed by how far past 180 it is,
                // with OuterAngle as the full-slowdown point. Example: 225 degrees gives 45, which
                // equals OuterAngle, so the speed is Low.
                if (angle > 180.0.deg())
                {
                    edge.StartSpeed = this.High;
                    edge.StartSpeed = this.AngleSpeed(angle - 180.0.deg(), this.Low, this.High, 3.0.deg(), this.OuterAngle.deg());
                    edge.OutsideCorner = true;
                }
                else
                {
                    edge.StartSpeed = this.AngleSpeed(180.0.deg() - angle, this.Low, this.High, 3.0.deg(), this.InnerAngle.deg());
                    edge.OutsideCorner = false;
                }

                angle = edge.EndAngle;
                if (angle > 180.0.deg())
                {
                    edge.EndSpeed = this.AngleSpeed(angle - 180.0.deg(), this.Low, this.High, 3.0.deg(), this.OuterAngle.deg());
                }
                else
                {
                    edge.EndSpeed = this.AngleSpeed(180.0.deg() - angle, this.Low, this.High, 3.0.deg(), this.InnerAngle.deg());
                }

                // Carries the end speed of the capped edge before into this edge's start.
                if (shouldUseStartSpeed == true)
                {
                    edge.StartSpeed = Math.Min(edge.StartSpeed, previousEndSpeed);
                }

                Arc2d confirmArc = null;
                // A straight edge whose midpoint lies within 0.11 of a fitted arc is treated as
                // that arc; the first collected item is used.
                if (edge.Seg.Linear && this.arcpoly != null)
                {
                    Point2d minpt = new Point2d(edge.Seg.MidPoint);
                    Point2d maxpt = new Point2d(edge.Seg.MidPoint);

                    Extents2d ext = new Extents2d(minpt, maxpt);
                    ext.Offset(0.11);
                    List<Arc2d> testArcs = gridArcs.Collect(ext);
                    if (testArcs.Count > 0)
                    {
                        confirmArc = testArcs[0];
                        if (confirmArc.Linear)
                        {
                            confirmArc = null;
                        }
                    }
                }

                if (!(edge.Seg.Linear == true && confirmArc == null))
                {
                    double radius = 0;
                    Direction dir_in = Direction.CW;
                    double sweep = 0;

                    if (edge.Seg.Linear == false)
                    {
                        radius = edge.Seg.Radius;
                        dir_in = edge.Seg.Direction;
                        sweep = edge.Seg.SweepAngle;
                    }
                    else
                    {
                        radius = confirmArc.Radius;
                        dir_in = confirmArc.Direction;
                        sweep = confirmArc.SweepAngle;
                    }

                    shouldUseStartSpeed = false;

                    double low = Mat.SelectedThickness.PlasmaLowRadius;
                    double high = Mat.SelectedThickness.PlasmaHighRadius;
                    double diff = high - low;

                    // Example: low 5, high 15 and radius 10 give fac 0.5, so the cap is Low + half
                    // of (High − Low). A radius below low gives Low, and a radius at or above high
                    // adds no cap.
                    if (Mac.Type == MachineType.PLASMA)
                    {
                        double r = radius;
                        double fac;
                        if (r < low)
                        {
                            fac = 0;
                        }
                        else
                        {
                            fac = (r - low) / diff;
                        }

                        if (r < high)
                        {
                            edge.StartSpeed = Math.Min(edge.StartSpeed, this.Low + fac * (this.High - this.Low));
                            edge.EndSpeed = Math.Min(edge.EndSpeed, this.Low + fac * (this.High - this.Low));
                            edge.MaxSpeed = this.Low + fac * (this.High - this.Low);
                            previousEndSpeed = edge.EndSpeed;

                            // The cap carries forward for Left with CW, Right with CCW, or Center.
                            // Speed sets side to Center before calling this, so on that path every
                            // capped edge carries it.
                            if (side == Side.Left && dir_in == Direction.CW)
                            {
                                shouldUseStartSpeed = true;
                            }
                            else if (side == Side.Right && dir_in == Direction.CCW)
                            {
                                shouldUseStartSpeed = true;
                            }
                            if (side == Side.Center)
                            {
                                shouldUseStartSpeed = true;
                            }

                            if (prevEdge != null)
                            {
                                prevEdge.EndSpeed = Math.Min(edge.StartSpeed, prevEdge.EndSpeed);
                            }
                        }
                    }
                    else
                    {
                        // Example: radius 4, ArcFac 1, thickness 10 and a 90-degree sweep cap the
                        // edge at Low + 0.4 × (High − Low). Sweeps of 3 degrees or less are not
                        // capped.
                        double r = radius * Mat.ArcFac;
                        double rt = edge.StartThickness;
                        if (r < rt && sweep > 3.0.deg())
                        {
                            edge.StartSpeed = Math.Min(edge.StartSpeed, this.Low + r / rt * (this.High - this.Low));
                            edge.EndSpeed = Math.Min(edge.EndSpeed, this.Low + r / rt * (this.High - this.Low));
                            edge.MaxSpeed = this.Low + r / rt * (this.High - this.Low);
                            previousEndSpeed = edge.EndSpeed;

                            if (side == Side.Left && dir_in == Direction.CW)
                            {
                                shouldUseStartSpeed = true;
                            }
                            else if (side == Side.Right && dir_in == Direction.CCW)
                            {
                                shouldUseStartSpeed = true;
                            }
                            if (side == Side.Center)
                            {
                                shouldUseStartSpeed = true;
                            }

                            if (prevEdge != null)
                            {
                                prevEdge.EndSpeed = Math.Min(edge.StartSpeed, prevEdge.EndSpeed);
                            }
                        }
                    }
                }
                else
                {
                    shouldUseStartSpeed = false;
                }

                prevEdge = edge;
            }
        }

        /// <summary>
        /// Linear ramp over angle: v at or below v1 gives h, v at or beyond v2 gives l, and values
        /// between are interpolated. Example: v1 3°, v2 45° and v 24° sit halfway, giving (l +
        /// h)/2.
        /// </summary>
        double AngleSpeed(double v, double l, double h, double v1, double v2)
        {
            if (v >= v2)
            {
                return l;
            }
            else if (v <= v1)
            {
                return h;
            }
            else
            {
                return l + (h - l) * (1 - ((v - v1) / (v2 - v1)));
            }
        }

        /// <summary>
        /// Recomputes the shared speed parameters for edge e. A steps value of 0 uses the
        /// configured count; a positive value forces it. When the step is under 0.1 (for example
        /// High equal to Low), Feed becomes this edge's own start-to-end difference divided by
        /// Steps.
        /// </summary>
        void SetFeed(AbrEdge2 e, int steps)
        {
            SetFeedHelper(e, steps);
            if (Feed < 0.1)
            {
                Feed = Math.Abs(e.StartSpeed - e.EndSpeed) / Steps;
            }
        }

        void SetFeedHelper(AbrEdge2 e, int steps)
        {
            // Water: speeds come from the thickness settings, clamped into the machine range, with
            // Low never above High and zeros replaced by 1.
            if (Mac.Type == MachineType.WATER)
            {
                double testhigh = Mat.SelectedThickness.WaterHighSpeed;
                double testlow = Mat.SelectedThickness.WaterLowSpeed;

                this.High = Math.Min(testhigh, Mac.SpeedMaxCutting);
                this.Low = Math.Min(testlow, this.High);
                if (this.Low < Mac.SpeedMinCutting)
                {
                    this.Low = Math.Min(Mac.SpeedMinCutting, this.High);
                }
                if (this.Low == 0)
                {
                    this.Low = 1;
                }
                if (this.High == 0)
                {
                    this.High = 1;
                }

                this.Steps = steps <= 0 ? Math.Max(1, this.Mat.SelectedThickness.WaterSteps) : steps;
                // Non-positive ramp distances are written back as 3 into the shared thickness
                // settings, so the change persists after this call.
                if (this.Mat.SelectedThickness.WaterDecDist <= 0)
                {
                    this.Mat.SelectedThickness.WaterDecDist = 3;
                }
                if (this.Mat.SelectedThickness.WaterAccDist <= 0)
                {
                    this.Mat.SelectedThickness.WaterAccDist = 3;
                }

                // Example: a distance of 3 over 3 steps gives Acc and Dec of 1 each.
                this.Dec = this.Mat.SelectedThickness.WaterDecDist / this.Steps;
                this.Acc = this.Mat.SelectedThickness.WaterAccDist / this.Steps;
                if (this.Dec <= 0)
                {
                    this.Dec = 1;
                }
                if (this.Acc <= 0)
                {
                    this.Acc = 1;
                }
                this.Feed = (this.High - this.Low) / this.Steps;
                return;
            }

            if (Mac.Type == MachineType.PLASMA)
            {
                double testspdsetting = Mat.SelectedThickness.PlasmaCuttingSpeed;
                // Plasma Low is PlasmaSpeedReduction percent of the cutting speed; 2000 with 40
                // gives 800. Neither value is clamped to the machine range.
                double testredsetting = (testspdsetting * Mat.SelectedThickness.PlasmaSpeedReduction) / 100.0;

                this.High = testspdsetting;
                this.Low = testredsetting;

                if (this.Low == 0)
                {
                    this.Low = 1;
                }
                if (this.High == 0)
                {
                    this.High = 1;
                }

                this.Steps = steps <= 0 ? Math.Max(1, this.Mat.SelectedThickness.PlasmaSteps) : steps;
                if (this.Mat.SelectedThickness.PlasmaDecDist <= 0)
                {
                    this.Mat.SelectedThickness.PlasmaDecDist = 3;
                }
                if (this.Mat.SelectedThickness.PlasmaAccDist <= 0)
                {
                    this.Mat.SelectedThickness.PlasmaAccDist = 3;
                }

                this.Dec = this.Mat.SelectedThickness.PlasmaDecDist / this.Steps;
                this.Acc = this.Mat.SelectedThickness.PlasmaAccDist / this.Steps;
                if (this.Dec <= 0)
                {
                    this.Dec = 1;
                }
                if (this.Acc <= 0)
                {
                    this.Acc = 1;
                }
                this.Feed = (this.High - this.Low) / this.Steps;
                return;
            }

            // AWJ: the quality value comes from the edge quality. j is added to it for Low, giving
            // a slower corner speed on thicker cuts.
            double qual = Material2.AWJQuality(e.Qual, this.Mat.SelectedThickness.AWJAutomatic);
            // Feed in cornes
            double sp1 = 15.0;
            double ts1 = 3.0;
            double sp2 = 50.0;
            double ts2 = 8.0;
            // k = 35/5 = 7, so j = 3 − 15/7 + thickness/7 ≈ 0.857 + thickness/7, floored at 0.
            // Thickness 10 gives about 2.29.
            double k = (sp2 - sp1) / (ts2 - ts1);
            double j = ts1 - sp1 / k + e.StartThickness / k;
            if (j < 0)
            {
                j = 0;
            }

            if (this.Mat.SelectedThickness.AWJAutomatic)
            {
                this.High = FeedRate(this.Mac, this.Mat, qual, e.StartThickness);
                this.Low = FeedRate(this.Mac, this.Mat, qual + j, e.StartThickness);
            }
            else
            {
                // Manual mode scales the older formula by the per-quality HighFac and LowFac.
                this.High = Mat.HighFac[(int)e.Qual] * FeedRateOld(this.Mac, this.Mat, qual, e.StartThickness);
                this.Low = Mat.LowFac[(int)e.Qual] * FeedRateOld(this.Mac, this.Mat, qual + j, e.StartThickness);
            }

            // Both speeds are scaled by the machine's AWJ speed factor before the clamps.
            this.High *= Mac.GetAWJSpeedFactor();
            this.Low *= Mac.GetAWJSpeedFactor();

            this.High = Math.Min(this.High, Mac.SpeedMaxCutting);
            this.Low = Math.Min(this.Low, this.High);
            if (this.Low < Mac.SpeedMinCutting)
            {
                this.Low = Math.Min(Mac.SpeedMinCutting, this.High);
            }
            if (this.Low == 0)
            {
                this.Low = 1;
            }
            if (this.High == 0)
            {
                this.High = 1;
            }

            // Automatic: unless forced, steps = ceil(thickness × factor) limited to 2..8, and each
            // step covers thickness × factor / steps, so the whole ramp spans thickness × factor.
            // Example: thickness 20 and factor 0.15 give 3 steps of 1 each. A forced count is
            // still raised to at least 2.
            double newstepfac = this.StepFac[(int)e.Qual];

            if (this.Mat.SelectedThickness.AWJAutomatic)
            {
                if (steps <= 0)
                {
                    this.Steps = (int)Math.Ceiling(e.StartThickness * newstepfac);
                    if (this.Steps < 2)
                    {
                        this.Steps = 2;
                    }
                    if (this.Steps > 8)
                    {
                        this.Steps = 8;
                    }
                }
                else
                {
                    this.Steps = steps;
                }

                this.Steps = Math.Max(this.Steps, 2);

                this.Acc = e.StartThickness * newstepfac / this.Steps;
                this.Dec = e.StartThickness * newstepfac / this.Steps;
            }
            else
            {
                // Manual: the step count and ramp distances come from per-quality tables, with at
                // least 2 steps.
                this.Steps = steps <= 0 ? Math.Max(1, this.Mat.Steps[(int)e.Qual]) : steps;
                this.Steps = Math.Max(this.Steps, 2);
                this.Dec = this.Mat.DecDist[(int)e.Qual] / this.Steps;
                this.Acc = this.Mat.AccDist[(int)e.Qual] / this.Steps;
            }
            if (this.Dec <= 0)
            {
                this.Dec = 1;
            }
            if (this.Acc <= 0)
            {
                this.Acc = 1;
            }
            // Feed is the speed change per step.
            this.Feed = (this.High - this.Low) / this.Steps;
        }

        /// <summary>
        /// Reports the AWJ values the automatic path of SetFeedHelper would use at material
        /// thickness: the same j, always FeedRate, the same clamps and the same step count.
        /// </summary>
        public static void SpeedInfo(Material2 mat, Machine2 mac, Quality q, out double high, out double low, out int steps, out double acc, out double dec)
        {
            List<double> StepFac = new List<double>();
            StepFac.Add(0.2);
            StepFac.Add(0.175);
            StepFac.Add(0.15);
            StepFac.Add(0.125);
            StepFac.Add(0.1);

            double qual = Material2.AWJQuality(q, mat.SelectedThickness.AWJAutomatic);

            // Feed in cornes
            double sp1 = 15.0;
            double ts1 = 3.0;
            double sp2 = 50.0;
            double ts2 = 8.0;
            double k = (sp2 - sp1) / (ts2 - ts1);
            double j = ts1 - sp1 / k + mat.Thickness / k;
            if (j < 0)
            {
                j = 0;
            }

            high = FeedRate(mac, mat, qual, mat.Thickness);
            low = FeedRate(mac, mat, qual + j, mat.Thickness);

            high *= mac.GetAWJSpeedFactor();
            low *= mac.GetAWJSpeedFactor();

            high = Math.Min(high, mac.SpeedMaxCutting);
            low = Math.Min(low, high);
            if (low < mac.SpeedMinCutting)
            {
                low = Math.Min(mac.SpeedMinCutting, high);
            }
            if (low == 0)
            {
                low = 1;
            }
            if (high == 0)
            {
                high = 1;
            }

            double newstepfac = StepFac[(int)q];

            steps = (int)Math.Ceiling(mat.Thickness * newstepfac);
            if (steps < 2)
            {
                steps = 2;
            }
            if (steps > 8)
            {
                steps = 8;
            }

            // Unlike SetFeedHelper, acc and dec here are the whole ramp length, not divided by
            // steps.
            acc = mat.Thickness * newstepfac;
            dec = mat.Thickness * newstepfac;
        }

        /// <summary>
        /// Only when internal tool compensation is on, this finds how much of each edge end is used
        /// up by the offset intersection with the next edge of some length. The outer ends of the
        /// first and last edges get the tool diameter.
        /// </summary>
        void CalcIntersectionDist()
        {
            if (this.Mac.InternalToolCompensationI == 0)
            {
                return;
            }

            // Each non-degenerate edge is paired with the next edge of length at least 1e-6,
            // skipping zero-length edges in between.
            for (int i = 1; i < this.Nodes.Count; i++)
            {
                if (!(Nodes[i - 1].Seg.Length < 0.000001))
                {
                    for (int j = i; j < this.Nodes.Count; j++)
                    {
                        if (this.Nodes[j].Seg.Length >= 0.000001)
                        {
                            this.IntersectDist(this.Nodes[i - 1], this.Nodes[j]);
                            break;
                        }
                    }
                }
            }
            this.Nodes[0].StartDist = CamAPI.MaxToolDiameter();
            this.Nodes[this.Nodes.Count - 1].EndDist = CamAPI.MaxToolDiameter();
        }

        /// <summary>
        /// Offsets both edges to the cut side, intersects the offsets, and steps back from the
        /// intersection along the normal by the offset onto each original edge. The part of e1
        /// after that point becomes its EndDist, and the part of e2 before its point becomes its
        /// StartDist. Returns without change when the offsets already join within 0.001 or do not
        /// intersect.
        /// </summary>
        void IntersectDist(AbrEdge2 e1, AbrEdge2 e2)
        {
            if (this.side == Side.Center || this.Offset <= 1e-6)
            {
                return;
            }

            // Left offsets negatively and Right positively.
            double offset = this.side == Side.Left ? -this.Offset : this.Offset;

            Arc2d start = new Arc2d(e1.Seg);
            Arc2d end = new Arc2d(e2.Seg);
            Arc2d offstart = start.Offset(offset);
            Arc2d offend = end.Offset(offset);

            if (offstart.Length < 1e-6 || offend.Length < 1e-6)
            {
                return;
            }

            if (offstart.End.Distance(offend.Start) <= 0.001)
            {
                return;
            }

            var ints = Intersect2d.ArcArc(offstart, offend);
            if (!(ints.Count > 0))
            {
                return;
            }

            Point2d center;
            // With two or more intersections, the one that leaves the longer piece of offstart
            // from its start is chosen.
            if (ints.Count == 1)
            {
                center = ints[0];
            }
            else
            {
                Arc2d a1 = new Arc2d(offstart);
                Arc2d a2 = new Arc2d(offstart);

                a1.SetEnd(ints[0]);
                a2.SetEnd(ints[ints.Count - 1]);
                center = ints[0];
                if (a1.Length < a2.Length)
                {
                    center = ints[ints.Count - 1];
                }
            }

            Point2d endpt;
            Point2d startpt;
            if (offstart.Linear)
            {
                // Moves perpendicular to the edge direction (or the tangent at the point, for
                // arcs) by the offset, landing back on the original edge.
                endpt = center.Polar(offstart.Start.Angle(offstart.End) - 90.0.deg(), -offset);
            }
            else
            {
                endpt = center.Polar(offstart.Tangent(center) - 90.0.deg(), -offset);
            }
            if (offend.Linear)
            {
                startpt = center.Polar(offend.Start.Angle(offend.End) - 90.0.deg(), -offset);
            }
            else
            {
                startpt = center.Polar(offend.Tangent(center) - 90.0.deg(), -offset);
            }

            // start now runs from the projected point to e1's end, and end from e2's start to its
            // projected point; their lengths are the corner zones.
            start.SetStart(endpt);
            end.SetEnd(startpt);

            e1.EndDist = start.Length;
            e2.StartDist = end.Length;
        }

        /// <summary>
        /// Stores each joint angle as both the previous edge's EndAngle and the next edge's
        /// StartAngle. Zero-length edges are bridged by looking ahead to the next real edge, and
        /// degenerate or loop joints get one fixed value.
        /// </summary>
        void CalcAngles()
        {
            for (int i = 1; i < this.Nodes.Count; i++)
            {
                Arc2d v1 = this.Nodes[i - 1].Seg;
                Arc2d v2 = this.Nodes[i].Seg;

                double a = 0;
                if (v1.Length < 0.000001 && v2.Length < 0.000001)
                {
                    a = 3.1415936535897933;
                }
                else if (v1.Length < 0.000001)
                {
                    a = 3.1415936535897933;
                }
                else if (v2.Length < 0.000001)
                {
                    a = 3.1415936535897933;
                    for (int j = i + 1; j < this.Nodes.Count; j++)
                    {
                        if (this.Nodes[j].Seg.Length > 0.000001)
                        {
                            a = this.AngleDir(this.Nodes[i - 1], this.Nodes[j]);
                            break;
                        }
                    }
                }
                else
                {
                    a = this.AngleDir(this.Nodes[i - 1], this.Nodes[i]);
                }

                // A loop on edge i overrides any measured angle at its start.
                if (Nodes[i].loop)
                {
                    a = 3.1415936535897933;
                }

                this.Nodes[i].StartAngle = a;
                this.Nodes[i - 1].EndAngle = a;
            }

            // The two path ends get angle 0, which CalcSpeeds maps to Low, so the cut starts and
            // finishes at corner speed.
            this.Nodes[0].StartAngle = 0;
            this.Nodes[this.Nodes.Count - 1].EndAngle = 0;
        }

        /// <summary>
        /// Measures the angle from the reversed incoming tangent to the outgoing tangent, clockwise
        /// or counter-clockwise; Center takes the smaller. A straight continuation gives 180
        /// degrees, which CalcSpeeds maps to High.
        /// </summary>
        double AngleDir(AbrEdge2 e1, AbrEdge2 e2)
        {
            double am2 = Calc.AngularDifferance(
                e1.Seg.EndTangent - Math.PI,
                e2.Seg.StartTangent,
                Direction.CW
                );
            double ap2 = Calc.AngularDifferance(
                e1.Seg.EndTangent - Math.PI,
                e2.Seg.StartTangent,
                Direction.CCW
                );

            if (side == Side.Center)
            {
                return Math.Min(am2, ap2);
            }
            else
            {
                var d = side == Side.Left ? Direction.CCW : Direction.CW;
                return Calc.AngularDifferance(e1.Seg.EndTangent - Math.PI, e2.Seg.StartTangent, d);
            }

        }

        /// <summary>
        /// The order matters. Speed needs the full list for angles and corner zones. FeedFac
        /// scaling and the minimum clamp come before Balance, so ramps are planned on the final
        /// speeds. Split runs last.
        /// </summary>
        void Calculate(List<AbrEdge2> pl)
        {
            Nodes.Clear();
            foreach (AbrEdge2 e in pl)
            {
                Nodes.Add(e);
            }
            this.Speed();

            foreach (AbrEdge2 node in Nodes)
            {
                node.StartSpeed *= node.FeedFac;
                node.EndSpeed *= node.FeedFac;
                node.MaxSpeed *= node.FeedFac;

                // Speeds are floored at the machine minimum after scaling.
                if (node.StartSpeed < Mac.SpeedMinCutting)
                    node.StartSpeed = Mac.SpeedMinCutting;

                if (node.EndSpeed < Mac.SpeedMinCutting)
                    node.EndSpeed = Mac.SpeedMinCutting;

                if (node.MaxSpeed < Mac.SpeedMinCutting)
                    node.MaxSpeed = Mac.SpeedMinCutting;
            }

            // Split reads the StartSpeed and EndSpeed that Balance settled.
            this.Balance();
            this.Split();
        }

        /// <summary>
        /// Snaps each edge's start and end speed to the nearest of steps evenly spaced levels
        /// between the lowest speed and the highest speed or MaxSpeed found, echoing the levels and
        /// each mapping. Example: min 100, max 400 and 4 steps give 100, 200, 300 and 400, so 260
        /// becomes 300.
        /// </summary>
        private void ClampFeeds(int steps)
        {
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach(AbrEdge2 ae in Nodes)
            {
                if(ae.MaxSpeed > max)
                {
                    max = ae.MaxSpeed;
                }
                if(ae.StartSpeed < min)
                {
                    min = ae.StartSpeed;
                }
                if(ae.StartSpeed > max)
                {
                    max = ae.StartSpeed;
                }
                if(ae.EndSpeed < min)
                {
                    min = ae.EndSpeed;
                }
                if(ae.EndSpeed > max)
                {
                    max = ae.EndSpeed;
                }
            }

            List<double> feeds = new List<double>();

            double step = (max - min) / (steps - 1);
            for(int i = 0; i < steps; i++)
            {
                feeds.Add(min + (i * step));
            }

            CoreAPI.EchoLine("Original List");
            foreach(double feed in feeds)
            {
                CoreAPI.EchoLine(feed.ToString());
            }
            CoreAPI.EchoLine("Test Values");

            foreach (AbrEdge2 ae in Nodes)
            {
                SetFeed(ae, AltMode ? 1 : 0);

                CoreAPI.EchoLine(ae.StartSpeed.ToString() + " -> " + FindBestFeed(ae.StartSpeed, feeds).ToString());
                CoreAPI.EchoLine(ae.EndSpeed.ToString() + " -> " + FindBestFeed(ae.EndSpeed, feeds).ToString());

                double ss = FindBestFeed(ae.StartSpeed, feeds);
                double se = FindBestFeed(ae.EndSpeed, feeds);

                ae.StartSpeed = ss;
                ae.EndSpeed = se;
            }
        }

        /// <summary>
        /// Returns the nearest level; ties keep the earlier entry. Needs a non-empty list.
        /// </summary>
        private double FindBestFeed(double f, List<double> feeds)
        {
            double res = feeds[0];
            for(int i = 1; i < feeds.Count; i++)
            {
                if(Math.Abs(feeds[i] - f) < Math.Abs(res - f))
                {
                    res = feeds[i];
                }
            }
            return res;
        }

        /// <summary>
        /// Draws each edge and, when col2 is positive, writes its start and end speeds as text at
        /// the edge start.
        /// </summary>
        void PlotDebug(List<AbrEdge2> n, int col1, int col2)
        {
            foreach (AbrEdge2 e in n)
            {
                CadAPI.AddArc(e.Seg, col1);
                if (col2 > 0)
                {
                    CadAPI.AddText(Format.RealToString(e.StartSpeed, 2, true) + " / " + Format.RealToString(e.EndSpeed, 2, true), e.Seg.Start, 0.05, col2);
                }
            }
        }

        /// <summary>
        /// Highest speed reachable from s over length l. In stepped mode it adds one Feed per full
        /// Acc, minus one step; for example Acc 2, Feed 50 and l 7 give floor(3.5) − 1 = 2 steps,
        /// so s + 100. In alt mode, or when l is under Acc, it is linear: s + l/Acc × Feed. The
        /// result is kept within s..High.
        /// </summary>
        double MaxAcc(double s, double l)
        {
            double r = s + (Math.Floor((l + 0.0001) / this.Acc) - 1.0) * this.Feed;
            if (this.AltMode || l < this.Acc)
            {
                r = s + l / this.Acc * this.Feed;
            }

            if (r < s)
            {
                return s;
            }
            if (r > this.High)
            {
                return this.High;
            }
            return r;
        }

        /// <summary>
        /// Lowest speed reachable when slowing from s over l, counted in Dec lengths like MaxAcc.
        /// It is never above s and has no floor at Low.
        /// </summary>
        double MaxDec(double s, double l)
        {
            if (this.Dec == 0)
            {
                this.Dec = 1;
            }
            double r = s - (Math.Floor((l + 0.0001) / this.Dec) - 1.0) * this.Feed;
            if (this.AltMode || l < this.Dec)
            {
                r = s - l / this.Dec * this.Feed;
            }
            if (r > s)
            {
                return s;
            }
            return r;
        }

        /// <summary>
        /// Highest start from which speed s can still be reached when slowing over l. It counts
        /// like MaxAcc but in Dec lengths, and is capped at High.
        /// </summary>
        double BestDec(double s, double l)
        {
            if (this.Dec == 0)
            {
                this.Dec = 1;
            }
            double r = s + (Math.Floor((l + 0.0001) / this.Dec) - 1.0) * this.Feed;
            if (this.AltMode || l < this.Dec)
            {
                r = s + l / this.Dec * this.Feed;
            }
            if (r < s)
            {
                return s;
            }
            if (r > this.High)
            {
                return this.High;
            }
            return r;
        }

        /// <summary>
        /// True when length l allows going from s1 to s2 within 0.0001. Zero or negative length
        /// never does; equal speeds always do.
        /// </summary>
        bool Reach(double s1, double s2, double l)
        {
            if (l <= 0)
            {
                return false;
            }
            if (s1 == s2)
            {
                return true;
            }
            if (s1 < s2)
            {
                if (this.MaxAcc(s1, l) < s2 - 0.0001)
                {
                    return false;
                }
            }
            else if (s1 > s2 && this.MaxDec(s1, l) > s2 + 0.0001)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stepped ramp length: Acc or Dec times the number of Feed steps needed, plus one.
        /// Example: 100 to 220 with Feed 50 and Acc 2 gives 2 × (3 + 1) = 8.
        /// </summary>
        double Distance(double s1, double s2)
        {
            if (Math.Abs(s1 - s2) < 0.0001)
            {
                return 0;
            }
            double d;
            double a;
            if (s1 < s2)
            {
                d = s2 - s1;
                a = this.Acc;
            }
            else
            {
                d = s1 - s2;
                a = this.Dec;
            }
            double fd = this.Feed;
            if (fd <= 0)
            {
                fd = d;
            }
            return a * (Math.Ceiling((d - 0.0001) / fd) + 1.0);
        }

        /// <summary>
        /// Continuous ramp length: Acc or Dec times the fraction of Feed steps. Example: 100 to 220
        /// with Feed 50 and Acc 2 gives 4.8. A zero or negative Feed counts the change as one step.
        /// </summary>
        double DistanceExact(double s1, double s2)
        {
            if (Math.Abs(s1 - s2) < 0.0001)
            {
                return 0;
            }
            double d;
            double a;
            if (s1 < s2)
            {
                d = s2 - s1;
                a = this.Acc;
            }
            else
            {
                d = s1 - s2;
                a = this.Dec;
            }
            double fd = this.Feed;
            if (fd <= 0)
            {
                fd = d;
            }
            return a * (d / fd);
        }
    }

}
