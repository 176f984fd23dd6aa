/*
 * Generates the NC Lisp output for Z-height measurement points, drilling, inkjet label marking and
 * special marking, and writes the commands into a StringWriter. Every point goes through the
 * part's placement matrix and each ghost-copy transform, and most paths then apply a translation
 * that makes the cut order's zero point the origin. The shared field lastmode holds the mode of
 * the last LW command written, so a mode switch (0 measure, 1 drilling, 5 inkjet, 6 special) is
 * emitted only when the mode changes. The pdefs and pinst dictionaries map part definitions and
 * instances to ids; CutInkjet adds missing entries, while drilling and special marking read them
 * directly and expect them to be present already.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public partial class NCLisp2 : DORROTRALispEngine
    {
        /// <summary>
        /// Returns probe points for one operation in part coordinates: the start of each path plus
        /// the end of every piece that Measure yields for a step of one tenth of ZMeasureDist.
        /// Special marks and unrecognised operation types give an empty list, and a point operation
        /// gives only its position.
        /// </summary>
        List<Point2d> GetMeasurePoints(PrepBase pb)
        {
            List<Point2d> points = new List<Point2d>();
            if (pb is PrepCut)
            {
                var pc = pb as PrepCut;
                Poly2d cut , lead_in, lead_out;
                cut = pc.Cutting(out lead_in, out lead_out, 0, 0, true).ToPoly();
                // On air-start cuts whose ParametricLength is below 1, the path is trimmed by
                // ZMeasureStartDistance before probing. The trim is skipped when the distance
                // would cover half the path or more.
                if (mac.ZMeasureStartDistance > 0 && pc.Lead.Piercing == PiercingType.AirStart && pc.ParametricLength < 1.0)
                {

                    // Converts the distance to a fraction of the path, e.g. 5 on a 100-long cut
                    // gives starta 0.05 and SubPoly(0.05, 0.9), so the same share is removed at
                    // each end.
                    var starta = mac.ZMeasureStartDistance / cut.Length;
                    if (starta < 0.5)
                    {
                        cut = cut.SubPoly(starta, 1 - 2 * starta);
                    }
                }
                points.Add(cut.Start);
                // Example: ZMeasureDist 50 gives a step of 5. The final thinning in Measure then
                // keeps only points that are at least 50 apart.
                foreach (var e in cut.Measure(mac.ZMeasureDist * .1))
                    points.Add(e.End);
            }
            else if (pb is PrepCut4)
            {
                var pc4 = pb as PrepCut4;
                foreach (var cutting in pb.ToRegion())
                {
                    var cut = new Poly2d(cutting);
                    // The same air-start trim as for PrepCut, applied to each region path
                    // separately, but without the ParametricLength condition.
                    if (mac.ZMeasureStartDistance > 0 && pc4.piercing == PiercingType.AirStart)
                    {
                        var starta = mac.ZMeasureStartDistance / cut.Length;
                        if (starta < 0.5)
                        {
                            cut = cut.SubPoly(starta, 1 - 2 * starta);
                        }
                    }
                    points.Add(cut.Start);
                    foreach (var e in cut.Measure(mac.ZMeasureDist * .1))
                        points.Add(e.End);
                }
            }
            else if (pb is PrepMark)
            {
                var pm = pb as PrepMark;
                // Special marks are probed through CollectSpecialMarkingPoints by their start
                // point only, so here they contribute nothing.
                if (pm.IsSpecial)
                    return points;
                foreach (var cutting in pb.ToRegion())
                {
                    points.Add(cutting.Start);
                    foreach (var e in cutting.Measure(mac.ZMeasureDist * .1))
                        points.Add(e.End);
                }
            }
            else if (pb is PrepPoint)
            {
                points.Add((pb as PrepPoint).Pos);
            }
            return points;
        }
        /// <summary>
        /// Per-part probing, active only when ZAxisOption is 3, measuring is on and ZMeasureType is
        /// 1. It collects the points of every operation of one part, over every ghost copy, and
        /// writes them through Measure.
        /// </summary>
        void MeasureByPart(StringWriter sw, EntityPart ecp, EntityCutOrder cutorder)
        {
            if (mac.ZAxisOption != 3 || !mac.ZMeasure || mac.ZMeasureType != 1)
                return;


            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;
            // Applied last, after the part placement and the ghost transform, so that points are
            // relative to the cut order zero point, as the emitted coordinates require.
            var zerofix = Matrix2d.CreateTranslation(-offsetx, -offsety);
            var allpoints = new List<Point2d>();
            var box = new Extents2d();

            PartInstance pi = ecp.Part;
            {
                // The ghost loop is outermost, so each ghost copy contributes the full set of
                // operation points.
                foreach (var matrix in ecp.Tools.ComputeGhostTransforms())
                    for (int i = 0; i < pi.OperationsCount; i++)
                    {
                        var pb = pi.OperationsGet(i);
                        var points = GetMeasurePoints(pb);
                        foreach (var point in points)
                        {
                            // Transform is applied to the point in place, so the transformed value
                            // is both stored in the list and added to the bounding box that sizes
                            // the grid in Measure.
                            point.Transform(ecp.Matrix * matrix * zerofix);
                            allpoints.Add(point);
                            box.Append(point);
                        }
                    }
            }
            Measure(sw, box, allpoints);
        }
        /// <summary>
        /// Probes inkjet label positions and special-mark starts when ZMeasureType is not 0. With
        /// type 0, MeasureBySheet takes these points into its single sheet-wide pass instead.
        /// </summary>
        void MeasureInkjetSpecialMarking(StringWriter sw, EntityCutOrder cutorder)
        {
            if (mac.ZAxisOption != 3 || !mac.ZMeasure || mac.ZMeasureType == 0)
                return;

            var points = new List<Point2d>();
            points.AddRange(CollectInkjetPoints(cutorder));
            points.AddRange(CollectSpecialMarkingPoints(cutorder));
            // Orders the points with PointSortClosest starting from the origin. The order matters
            // because Measure keeps the first point of any close group.
            points = PointSortClosest.Sort(points, new Point2d(0, 0));
            var box = new Extents2d();
            foreach (Point2d pt in points)
                box.Append(pt);
            // Nothing is written when there are no points, which also leaves lastmode unchanged.
            if (points.Count > 0)
                Measure(sw, box, points);
        }
        /// <summary>
        /// Sheet-wide probing for ZMeasureType 0. It gathers marking points and every part's
        /// operation points into one list, so that a single Measure pass thins them all against
        /// each other.
        /// </summary>
        void MeasureBySheet(StringWriter sw, EntityCutOrder cutorder)
        {
            if (mac.ZAxisOption != 3 || !mac.ZMeasure || mac.ZMeasureType != 0)
                return;

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;
            var zerofix = Matrix2d.CreateTranslation(-offsetx, -offsety);
            var allpoints = new List<Point2d>();



            // Inkjet and special-mark points are already shifted to the zero point by their
            // collectors; only these are sorted, and part points are appended after them in node
            // order.
            allpoints.AddRange(CollectInkjetPoints(cutorder));
            allpoints.AddRange(CollectSpecialMarkingPoints(cutorder));
            allpoints = PointSortClosest.Sort(allpoints, new Point2d(0, 0));
            var box = new Extents2d();
            foreach (Point2d pt in allpoints)
                box.Append(pt);


            // Nodes without a part node or whose data is not an EntityPart are skipped.
            for (var k = 0; k < cutorder.Nodes.Count; k++)
            {
                var ecpn = cutorder.Nodes[k].PartNode;
                if (ecpn == null)
                    continue;
                var ecp = ecpn.Data as EntityPart;
                if (ecp == null)
                    continue;


                PartInstance pi = ecp.Part;
                {
                    foreach (var matrix in ecp.Tools.ComputeGhostTransforms())
                        for (int i = 0; i < pi.OperationsCount; i++)
                        {
                            var pb = pi.OperationsGet(i);
                            var points = GetMeasurePoints(pb);
                            foreach (var point in points)
                            {
                                point.Transform(ecp.Matrix * matrix * zerofix);
                                allpoints.Add(point);
                                box.Append(point);
                            }

                        }
                }
            }
            Measure(sw, box, allpoints);
        }

        /// <summary>
        /// Thins the points greedily in list order: a point is written only if no already accepted
        /// point lies closer than ZMeasureDist. Each accepted point gets an LWYZ command with a
        /// serial number that starts at 1 on every call.
        /// </summary>
        private void Measure(StringWriter sw, Extents2d box, List<Point2d> allpoints)
        {
            var serial = 1;
            var min = mac.ZMeasureDist;//min distance between points
            // A 40 by 40 bucket grid over the box, so each distance check only looks at nearby
            // accepted points instead of all of them.
            var gg = new GeometryGrid2d<Point2d>(box, 40, 40);
            if (allpoints.Count > 0)
            {
                // Switches to mode 0 once, before the first probe, and only when there is
                // something to probe.
                if (lastmode != 0)
                {
                    ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LW, 0);
                    lastmode = 0;
                }
            }
            foreach (Point2d pt in allpoints)
            {
                // The query square reaches min in each direction, and any accepted point outside
                // it is more than min away on one axis, so it could not cause a rejection. Example
                // with min 20: (0,0) is kept, (10,0) is dropped at distance 10, and (25,0) is kept
                // at distance 25.
                Extents2d ext = new Extents2d(pt, pt);
                ext.Offset(min);
                var range = gg.Collect(ext);
                var mind = GetMinDist(pt, range);
                // An empty range gives Double.MaxValue from GetMinDist, so the first point is
                // always kept. A ZMeasureDist of 0 or less keeps every point.
                if (mind >= min)
                {
                    gg.Add(pt);

                    ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LWYZ, new Point2d(pt.x, pt.y), serial++);
                }
            }
        }
        /// <summary>
        /// Linear scan for the smallest distance from pt to any point in range; returns
        /// Double.MaxValue for an empty range.
        /// </summary>
        private double GetMinDist(Point2d pt, List<Point2d> range)
        {
            var mind = Double.MaxValue;
            foreach (var point2 in range)
            {
                var dist = pt.Distance(point2);
                if (dist < mind)
                    mind = dist;
            }
            return mind;
        }
        /// <summary>
        /// Writes drilling for the whole cut order: it gathers every drill point of every part,
        /// optionally sorts them by position, then emits them. partData is indexed by node position
        /// j, so it must hold at least as many entries as cutorder.Nodes.
        /// </summary>
        void PerformDrillingBySheet(StringWriter sw, EntityCutOrder cutorder, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst, ref int pdcnt, ref int picnt, List<CutPartData> partData, ref int partidx)
        {
            if (!mac.HasDrillingTools)
                return;

            var pair = new List<Pair<DrillData, String>>();

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;

            // Parts must already be registered in pdefs and pinst; a missing key throws
            // KeyNotFoundException from the indexer.
            for (var j = 0; j < cutorder.Nodes.Count; j++)
            {
                var cpd = partData[j];

                var f = cpd.Part;


                if (f == null)
                    continue;

                var pdef = pdefs[f.Part.Part.Partid];
                var pinst_ = pinst[f.Part];

                var pi = f.Part;
                var ext = pi.Extents;
                // Part extents are shifted by the part's own zero point, matching the origin used
                // for rot_zero below.
                ext.Translate(-pi.Part.ZeroPoint.x, -pi.Part.ZeroPoint.y);

                var x_axis = new Vector2d(Vector2d.XAxis);
                var rot_zero = new Point2d(0, 0);

                // Maps the part zero point and the X axis through placement, which gives the
                // position and rotation angle written into the part header.
                var m = Matrix2d.CreateTranslation(f.Part.Part.ZeroPoint.x, f.Part.Part.ZeroPoint.y) * f.Matrix;

                x_axis.Transform(m);

                rot_zero.Transform(m);

                foreach (var dd in cpd.DrillData)
                {

                    // With a null writer the header command is built as a string and kept with
                    // each drill. In DrillingOnFirst mode it is written again whenever the part
                    // changes between consecutive drills.
                    var prt = ProcessForm2.WriteCommand(null,
                                                    (int)LispConstant.CONF_GENERIC_PART,
                                                    Transform2.Dimension3DDrillRect,
                                                    pi.Part.Name,
                                                    pi.Part.Customer,
                                                    pi.Part.Date.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                    pi.Part.Quantity,
                                                    pi.Part.VoidPart,
                                                    ext,
                                                    rot_zero.X - offsetx,
                                                    rot_zero.Y - offsety,
                                                    x_axis.Angle,
                                                    pdef,
                                                    pinst_,
                                                    j,
                                                    f.Is3D5XMaxZ(),
                                                    Condition2.SpardaLightAluminum5mm,
                                                    pi.Part.PartColorRGB
                          );
					WPart(null,
                                                    (int)LispConstant.CONF_GENERIC_PART,
                                                    pi.Part.Name,
                                                    pi.Part.Customer,
                                                    pi.Part.Date.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                    pi.Part.Quantity,
                                                    pi.Part.VoidPart,
                                                    ext,
                                                    rot_zero.X - offsetx,
                                                    rot_zero.Y - offsety,
                                                    x_axis.Angle,
                                                    pdef,
                                                    pinst_,
                                                    j,
                                                    f.Is3D5XMaxZ(),
                                                    Condition2.SpardaLightAluminum5mm,
                                                    pi.Part.PartColorRGB
                          );

                    // Only the ghost transform is applied to the drill coordinates. Without
                    // DrillingOnFirst the loop stops after the first ghost copy.
                    foreach (var ghostm in cpd.Part.Tools.ComputeGhostTransforms())
                    {
                        var p = new Point2d(dd.X, dd.Y);
                        p.Transform(ghostm);
                        pair.Add(new Pair<DrillData, String>(new DrillData(p.x, p.y, dd.Z, dd.Diameter, dd.Attrib, dd.Depth, f, j, dd.TPToolSet, dd.ABC), prt));
                        if (!mac.DrillingOnFirst)
                            break;
                    }
                }
            }

            var pcs = new PointSortClosest();

            var points = new List<Point2d>();
            // Keyed by point so the sorted points can be mapped back to their drill. A later pair
            // replaces an earlier one that has an equal key.
            var dict = new Dictionary<Point2d, Pair<DrillData, String>>();
            foreach (var p in pair)
            {
                var pt = new Point2d(p.First.X, p.First.Y);
                dict[pt] = p;
                points.Add(pt);
            }

            var points_sorted = points;
            // When sorting is off, drills stay in part order and then in drill order.
            if (mac.DrillingSortPos)
                points_sorted = PointSortClosest.Sort(points, new Point2d(offsetx, offsety));
            string last_tps = ToolStrings.UnitialisedValue();
            {
                foreach (Point2d pt in points_sorted)
                {
                    var p = dict[pt];

                    // Without DrillingOnFirst each drill gets its own part block from WritePart,
                    // using the node index stored in the drill.
                    if (!mac.DrillingOnFirst)
                    {
                        WritePart(sw, p.First.cidx, ref partidx, p.First.prt, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, 1, pdefs, pinst, 0);

                    }
                    else
                    {
                        // The header and tool selection are written only when the part header
                        // string differs from the previous one. After sorting, parts can
                        // interleave, and the header is then repeated at each change.
                        if (p.Second != last_tps)
                        {
                            if (p.Second != ToolStrings.UnitialisedValue())
                                sw.WriteLine(p.Second);
                            // Tool numbers become a bit mask, e.g. DrillingOnTool 3 gives 2^2 = 4.
                            int tool = (Int32)Math.Pow(2, (mac.DrillingOnTool) - 1);
                            if (p.First.prt != null)
                                WToolSet(sw, (int)LispConstant.CONF_GENERIC_TOOL, tool, p.First.prt.Tools.Distance, p.First.prt.Tools.Dir);
                            else
                                WToolSet(sw, (int)LispConstant.CONF_GENERIC_TOOL, tool, mac.ToolDistance, mac.ToolDirection);
                            if (1 != lastmode)
                            {
                                ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LW, 1);
                                lastmode = 1;
                            }
                            last_tps = p.Second;
                        }
                    }
                    // An optional per-drill tool setting line is written before the drill command.
                    // A missing ABC vector is written as zero.
                    if (p.First.TPToolSet != ToolStrings.UnitialisedValue())
                        sw.WriteLine(p.First.TPToolSet);
                    ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LWDXYZEOABC, new Point3d(p.First.X, p.First.Y, p.First.Z), p.First.ABC == null ? new Vector3d(0, 0, 0) : p.First.ABC, p.First.Diameter, p.First.Attrib, p.First.Depth);
                }
            }
        }

        /// <summary>
        /// Per-part drilling, used only with DrillingOnFirst. It writes the drill commands for
        /// every ghost copy of one part and applies no part header, tool selection or mode change
        /// here.
        /// </summary>
        void PerformDrillingByPart(StringWriter sw, EntityCutOrder cutorder, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst, ref int pdcnt, ref int picnt, CutPartData pd)
        {
            if (!mac.HasDrillingTools)
                return;

            if (!mac.DrillingOnFirst)
                return;

            // The ghost loop is outermost, so each ghost copy's drills are written as a group.
            foreach (var ghostm in pd.Part.Tools.ComputeGhostTransforms())
            {
                foreach (var dd in pd.DrillData)
                {
                    var p = new Point2d(dd.X, dd.Y);
                    p.Transform(ghostm);
                    if (dd.TPToolSet != ToolStrings.UnitialisedValue())
                        sw.WriteLine(dd.TPToolSet);
                    ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LWDXYZEOABC, new Point3d(p.x, p.y, dd.Z), dd.ABC == null ? new Vector3d(0, 0, 0) : dd.ABC, dd.Diameter, dd.Attrib, dd.Depth);
                }
            }
        }

        /// <summary>
        /// Returns the positions of labels with non-blank names on all associated parts and all
        /// ghost copies, relative to the cut order zero point. It returns an empty list when the
        /// machine has no inkjet.
        /// </summary>
        List<Point2d> CollectInkjetPoints(EntityCutOrder cutorder)
        {
            var points = new List<Point2d>();

            if (!mac.HasInkJet)
                return points;

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;

            var assocparts = cutorder.GetAssociatedParts();
            // Uses the same part order as CutInkjet, so probe collection follows the marking
            // order.
            assocparts = SortInkjetParts(assocparts, cutorder.ZeroPoint.As2dPoint());

            foreach (var asp in assocparts)
            {
                var f = asp.Data as EntityPart;
                if (f == null)
                    continue;

                var validlabels = new List<PartLabel>();

                foreach (var label in f.Labels)
                {
                    if (!String.IsNullOrWhiteSpace(label.LabelName))
                        validlabels.Add(label);
                }
                if (validlabels.Count > 0)
                {
                    foreach (var gm in f.Tools.ComputeGhostTransforms())
                    {
                        foreach (var label in validlabels)
                        {
                            if (!String.IsNullOrWhiteSpace(label.LabelName))
                            {
                                var pt = new Point2d(label.LabelPos);

                                pt.Transform(f.Matrix * gm * Matrix2d.CreateTranslation(-offsetx, -offsety));
                                points.Add(pt);

                            }
                        }
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Returns the cut start of every special PrepMark across all node parts and ghost copies,
        /// shifted to the zero point. It returns an empty list when special marking is off.
        /// </summary>
        List<Point2d> CollectSpecialMarkingPoints(EntityCutOrder cutorder)
        {
            var points = new List<Point2d>();

            if (!mac.MarkingSpecial)
                return points;

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;

            for (var j = 0; j < cutorder.Nodes.Count; j++)
            {
                var ecpn = cutorder.Nodes[j].PartNode;
                if (ecpn == null)
                    continue;
                var ecp = ecpn.Data as EntityPart;
                if (ecp == null)
                    continue;

                PartInstance pi = ecp.Part;
                {
                    foreach (var matrix in ecp.Tools.ComputeGhostTransforms())
                    {


                        for (int i = 0; i < pi.OperationsCount; i++)
                        {
                            var pb = pi.OperationsGet(i);
                            if (pb is PrepMark)
                            {
                                var pm = pb as PrepMark;
                                if (pm.IsSpecial)
                                {
                                    var pt = new Point2d(pm.CutStart);

                                    pt.Transform(ecp.Matrix * matrix * Matrix2d.CreateTranslation(-offsetx, -offsety));
                                    points.Add(pt);
                                }
                            }
                        }
                    }
                }
            }
            return points;
        }
        /// <summary>
        /// Writes inkjet label text for each associated part that has at least one non-blank label.
        /// Each such part gets one header, tool setting and mode 5 switch, then one text operation
        /// per label per ghost copy.
        /// </summary>
        void CutInkjet(StringWriter sw, EntityCutOrder cutorder, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst, ref int pdcnt, ref int picnt)
        {
            if (!mac.HasInkJet)
                return;

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;

            var assocparts = cutorder.GetAssociatedParts();
            assocparts = SortInkjetParts(assocparts, cutorder.ZeroPoint.As2dPoint());

            foreach (var asp in assocparts)
            {
                var f = asp.Data as EntityPart;
                if (f == null)
                    continue;

                // Registers unseen definitions and instances with the current counter value and
                // then advances the counter. Later passes such as CutSpecial and drilling read
                // these entries without checking.
                if (!pdefs.ContainsKey(f.Part.Part.Partid))
                    pdefs[f.Part.Part.Partid] = pdcnt++;

                if (!pinst.ContainsKey(f.Part))
                    pinst[f.Part] = picnt++;


                // Gives -1 when the part is not one of the cut order's nodes.
                var cidx = GetCIdx(asp, cutorder);
                var pdef = pdefs[f.Part.Part.Partid];
                var pinst_ = pinst[f.Part];

                var pi = f.Part;
                var ext = pi.Extents;
                ext.Translate(-pi.Part.ZeroPoint.x, -pi.Part.ZeroPoint.y);
                var x_axis = new Vector2d(Vector2d.XAxis);
                var point2d = new Point2d(0, 0);
                var m = Matrix2d.CreateTranslation(f.Part.Part.ZeroPoint.x, f.Part.Part.ZeroPoint.y) * f.Matrix;
                x_axis.Transform(m);
                point2d.Transform(m);

                var validlabels = new List<PartLabel>();

                foreach (var label in f.Labels)
                {
                    if (!String.IsNullOrWhiteSpace(label.LabelName))
                        validlabels.Add(label);
                }

                if (validlabels.Count > 0)
                {
                    {
                        WPart(sw, (int)LispConstant.CONF_GENERIC_PART,
                                                        pi.Part.Name,
                                                        pi.Part.Customer,
                                                        pi.Part.Date.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                        pi.Part.Quantity,
                                                        pi.Part.VoidPart,
                                                        ext,
                                                        point2d.X - offsetx,
                                                        point2d.Y - offsety,
                                                        x_axis.Angle,
                                                        pdef,
                                                        pinst_,
                                                        cidx,
                                                        f.Is3D5XMaxZ(),
                                                        Condition2.Generic,
                                                        pi.Part.PartColorRGB
                                          );
                        WToolSet(sw, (int)LispConstant.CONF_GENERIC_TOOL, mac.InkjetOnTool, mac.ToolDistance, mac.ToolDirection);
                        if (5 != lastmode)
                        {
                            ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LW, 5);
                            lastmode = 5;
                        }
                    }
                    // A scratch part with an empty definition holds the generated text entities,
                    // so label text can go through the normal PrepText writer without changing the
                    // real part.
                    var ps = new EntityPart(new PartDef(), new Matrix2d());
                    foreach (var gm in f.Tools.ComputeGhostTransforms())
                    {
                        foreach (var label in validlabels)
                        {
                            if (!String.IsNullOrWhiteSpace(label.LabelName))
                            {

                                // The attached object count is read before the entity is added, so
                                // this index points at the entity appended three lines below. The
                                // scratch part keeps gaining operations and entities across
                                // labels, but each call writes only the new one.
                                var perf = new Cam2d2.PrepText(ps.Part.Part, CuttingSource.AttachedObject, ps.Part.Part.AttachedObjects.Count, Extensions.jiv(), false);
                                ps.Part.OperationsAdd(perf);
                                var entt = f.GetLabelTextEntity(label, mac, f.Matrix * gm);
                                entt.Height = label.GetHeight(mac.LabelHeight);
                                ps.Part.Part.AttachedObjects.Add(entt);
                                var len = 0.0;
                                perf.WriteLispData(sw, (int)LispConstant.CONF_GENERIC_PART, mac, mat, out len, procSet, ps.Matrix * Matrix2d.CreateTranslation(-offsetx, -offsety));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes special marks and special-marking texts for each node part. A part header, tool
        /// setting and mode 6 switch are written once, just before the first special item of a
        /// part; parts without special items get no header.
        /// </summary>
        void CutSpecial(StringWriter sw, EntityCutOrder cutorder, Dictionary<PartID, int> pdefs, Dictionary<PartInstance, int> pinst, ref int pdcnt, ref int picnt)
        {
            if (!mac.MarkingSpecial)
                return;

            var offsetx = cutorder.ZeroPoint.x;
            var offsety = cutorder.ZeroPoint.y;

            for (var j = 0; j < cutorder.Nodes.Count; j++)
            {
                var ecpn = cutorder.Nodes[j].PartNode;
                if (ecpn == null)
                    continue;
                var ecp = ecpn.Data as EntityPart;
                if (ecp == null)
                    continue;

                // Both ids must already exist, for example from CutInkjet, or the indexer throws.
                var pdef = pdefs[ecp.Part.Part.Partid];
                var pinst_ = pinst[ecp.Part];

                var pi = ecp.Part;
                var ext = pi.Extents;
                ext.Translate(-pi.Part.ZeroPoint.x, -pi.Part.ZeroPoint.y);
                var x_axis = new Vector2d(Vector2d.XAxis);
                var point2d = new Point2d(0, 0);
                var m = Matrix2d.CreateTranslation(ecp.Part.Part.ZeroPoint.x, ecp.Part.Part.ZeroPoint.y) * ecp.Matrix;
                x_axis.Transform(m);
                point2d.Transform(m);
                // Stays true until the header for this part has been written, so the header is
                // written once even across several ghost copies.
                var written = true;
                foreach (var gm in ecp.Tools.ComputeGhostTransforms())
                    for (int i = 0; i < pi.OperationsCount; i++)
                    {
                        var pb = pi.OperationsGet(i);
                        if (pb is PrepMark)
                        {
                            var pm = pb as PrepMark;
                            if (pm.IsSpecial)
                            {
                                if (written)
                                {
                                    WPart(sw, (int)LispConstant.CONF_GENERIC_PART,
                                                    pi.Part.Name,
                                                    pi.Part.Customer,
                                                    pi.Part.Date.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                    pi.Part.Quantity,
                                                    pi.Part.VoidPart,
                                                    ext,
                                                    point2d.X - offsetx,
                                                    point2d.Y - offsety,
                                                    x_axis.Angle,
                                                    pdef,
                                                    pinst_,
                                                    j,
                                                    ecp.Is3D5XMaxZ(),
                                                    Condition2.Generic,
                                                    pi.Part.PartColorRGB
                                        );
                                    WToolSet(sw, (int)LispConstant.CONF_GENERIC_TOOL, mac.SpecialOnTool, mac.ToolDistance, mac.ToolDirection);
                                    if (6 != lastmode)
                                    {
                                        ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LW, 6);
                                        lastmode = 6;
                                    }
                                    written = false;
                                }
                                double len;
                                // Mark paths go through placement, then the ghost copy, then the
                                // shift to the cut order zero point.
                                pm.WriteLispData(sw, (int)LispConstant.CONF_GENERIC_PART, mac, mat, out len, procSet, ecp.Matrix * gm * Matrix2d.CreateTranslation(-offsetx, -offsety));

                            }
                        }
                        else if (pb is PrepText)
                        {
                            var pm = pb as PrepText;
                            if (pm.SpecialMarking)
                            {
                                if (written)
                                {
                                    WPart(sw, (int)LispConstant.CONF_GENERIC_PART,
                                                    pi.Part.Name,
                                                    pi.Part.Customer,
                                                    pi.Part.Date.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                    pi.Part.Quantity,
                                                    pi.Part.VoidPart,
                                                    ext,
                                                    point2d.X - offsetx,
                                                    point2d.Y - offsety,
                                                    x_axis.Angle,
                                                    pdef,
                                                    pinst_,
                                                    j,
                                                    ecp.Is3D5XMaxZ(),
                                                    Condition2.Generic,
                                                    pi.Part.PartColorRGB
                                                );
                                    WToolSet(sw, (int)LispConstant.CONF_GENERIC_TOOL, mac.SpecialOnTool, mac.ToolDistance, mac.ToolDirection);
                                    if (6 != lastmode)
                                    {
                                        ProcessForm2.WriteCommand(sw, (int)LispConstant.CONF_GENERIC_PART, Transform2.LW, 6);
                                        lastmode = 6;
                                    }
                                    written = false;
                                }
                                double len;
                                pm.WriteLispData(sw, (int)LispConstant.CONF_GENERIC_PART, mac, mat, out len, procSet, ecp.Matrix * gm * Matrix2d.CreateTranslation(-offsetx, -offsety));

                            }
                        }
                    }
            }
        }
        /// <summary>
        /// Returns the index of the first node whose PartNode equals the given node using ==, or -1
        /// if there is none.
        /// </summary>
        private int GetCIdx(LinkListNode<DALVEREX.DORROTRA.Entity> entit, EntityCutOrder cutorder)
        {
            for (var j = 0; j < cutorder.Nodes.Count; j++)
            {
                if (cutorder.Nodes[j].PartNode == entit)
                    return j;
            }
            return -1;
        }
    }
}
