/*
 * Builds the text of a Lisp preparation file for a cut order and returns it inside a
 * ProcessSettings object, which is also cached for later calls. CreatePreparationFile4 first
 * gathers per-part data: it numbers part groups, merges speed-up operations and runs CalcCutting
 * on each node to fill a CutPartData with the operation strings and the head and distance totals.
 * It then writes those strings in several ordered passes: tool delays, data points, measuring,
 * inkjet, special cuts, sheet-wide drilling, marking and pre-piercing, and finally a per-part pass
 * that follows the operation order from GetOps. A block of summary commands follows, then the
 * machine, material, thickness and quality names. WriteDataPoints and MeasureByPrep each write one
 * kind of command, and PlotTileFixture draws the tile grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALVEREX;
using DALVEREX.Genamo;
using DORROTRA.ILISP;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using static DALVEREX.DORROTRA.Format;
using System.Globalization;
using static DALVEREX.Genamo.Calc;
using List = System.Collections.Generic.List<object>;
using Microsoft.Win32;
using Cam2d2.Bev5xV2;
using System.Xml.Linq;
using Cam2d2.Tube;
using CommandMove = DALVEREX.DORROTRA.CAD.CommandMove;

namespace Cam2d2
{
    /// <summary>
    /// Write a Lisp preparation file implementing a cut order.
    /// </summary>
    public partial class NCLisp2 : DORROTRALispEngine
    {
        public ProcessSettings CreatePreparationFile4(EntityCutOrder cutorder, string testfile, bool callInitialize, bool editMode)
        {
            // Resets the head-adjust statics and the warning flag so each run starts from zero
            // instead of keeping values from an earlier run.
            HeadAdjustForm.GlobalBestMajor = 0;
            HeadAdjustForm.GlobalBestMinor = 0;
            TVLWarning = false;

            // A cut order with a 3D preparation cut is refused: the user sees a message and the
            // caller receives null.
            if (CutorderContainsPrepCut3D(cutorder))
            {
                MessageBox.Show(ProcessForm2.PREPCUT3DNOTALLOWED);
                return null;
            }
            // Both constructor arguments are half the machine tool diameter, so a diameter of 0.2
            // gives 0.1 for each.
            procSet = new ProcessSettings(mac.ToolDiameter/2d, mac.ToolDiameter / 2d);
            // A swatches cut order is set up as a tile cut on procSet, and the tile fields read
            // later (IsTileCut, TileRows, TileCols, TileDX, TileDY, TileStop) come from that
            // object.
            if (cutorder != null && cutorder.Name == NCMessage.LOCSTR__SWATCHES_2)
            {
                this.InitTileCut(cutorder, procSet);
            }
            if (callInitialize)
            {
                // When initialization fails, no file is built and null goes back to the caller.
                if (!this.CallInit(editMode))
                {
                    return null;
                }
            }
            // When the cached settings match the new ones, the method returns a ProcessSettings
            // built from the cache and builds no new file. The cache is set at the end of every
            // completed run.
            if (ProcessForm2.CachedProcessSettings != null && ProcessForm2.CachedProcessSettings.IsEquivalentWith(procSet))
            {
                procSet = new ProcessSettings(ProcessForm2.CachedProcessSettings);
                return procSet;
            }
            bool noopt = CheckForNoOpt(cutorder);
            // A tile cut always works without optimization, whatever CheckForNoOpt returned.
            if (procSet.IsTileCut)
            {
                noopt = true;
            }
            // GetOps fills two ordered lists of operation pairs. dloops drives the sheet-wide
            // passes further down, and dfloops drives the passes made for each part. The three
            // head flags are passed on to CalcCutting.
            List<Pair<string, int>> dloops = new List<Pair<string, int>>();
            List<Pair<string, int>> dfloops = new List<Pair<string, int>>();
            bool head1d, head2d, head3d;
            GetOps(dloops, dfloops, out head1d, out head2d, out head3d, noopt);

            // Group numbers are given in order of first appearance. For example, nodes with parts
            // A, B, A give A=0 and B=1, and numOfGroups ends at 2. Instances are numbered the same
            // way. Both counters are passed by ref to later writers, which can add groups of their
            // own.
            int numOfGroups = 0;
            int numOfPInstanceGroups = 0;
            Dictionary<PartID, int> pIdGrpId = new Dictionary<PartID, int>();
            Dictionary<PartInstance, int> pInstGrpId = new Dictionary<PartInstance, int>();

            for (int nodeIdx = 0; nodeIdx < cutorder.Nodes.Count; nodeIdx++)
            {
                CutOrderNode n = cutorder.Nodes[nodeIdx];
                if (n.PartNode != null && n.PartNode.Data != null)
                {
                    // The lookup is keyed by node index, not by part, so one part that appears
                    // twice gets two entries.
                    procSet.PartEntityLUT[nodeIdx] = n.PartNode;
                    PartInstance pInst = n.Part.Part;
                    PartID pid = n.Part.Part.Part.Partid;

                    if (!pIdGrpId.ContainsKey(pid))
                    {
                        pIdGrpId[pid] = numOfGroups++;
                    }

                    if (!pInstGrpId.ContainsKey(pInst))
                    {
                        pInstGrpId[pInst] = numOfPInstanceGroups++;
                    }
                }
            }

            // mergedOps gets one entry per node, with null for nodes without a part, so
            // mergedOps[i] lines up with cutorder.Nodes[i] in the CalcCutting call below.
            var mergedOps = new List<List<PrepBase>>();

            foreach (CutOrderNode n in cutorder.Nodes)
            {

                var mergedOpsPB = new List<PrepBase>();

                if (n.PartNode != null && n.PartNode.Data != null)
                {
                    var ep = (EntityPart)n.PartNode.Data;

                    // Check for Speedup operation
                    mergedOpsPB = MergeSpeedupOperations(ep.Part);

                    mergedOps.Add(mergedOpsPB);
                }
                else
                    mergedOps.Add(null);
            }


            // Header lines: a generated-by line stamped with the local date and time, two empty
            // lines, then the file-type marker.
            StringWriter sw = new StringWriter();
            sw.WriteLine(LISPFILEGENERATED + DateTime.Now.ToLongDateString() + COMMA + DateTime.Now.ToLongTimeString());
            sw.WriteLine(NONE);
            sw.WriteLine(NONE);
            sw.WriteLine(MIDLFILE);

            double ZeroX = cutorder.ZeroPoint.x;
            double ZeroY = cutorder.ZeroPoint.y;

            int tileRow = 0;
            int tileCol = 0;
            Extents2d ext = new Extents2d();

            List<EntitySheet> sheets = CommandProcess2.GetSheets(cutorder);

            // These are accumulators shared by ref with CalcCutting. totalDist and headA start at
            // double.MaxValue and headB at double.MinValue, so any real value replaces them.
            // headLY and headUY use the same sentinels, and a later test checks whether they
            // changed.
            double curdist = 0;
            double maxLength = 0;
            double totalDist = double.MaxValue;
            bool gantryOverlap = false;
            double headA = double.MaxValue;
            double headB = double.MinValue;
            double headLY = double.MaxValue;
            double headUY = double.MinValue;

            // Stays true only if every part carries HEADBOXBUFFMAX. A single part without it makes
            // the summary raise the head clearance to at least the material thickness.
            bool headcontrolval = true;
            double headboxbuffmax = 0.0;
            double headdrillbuffmax = 0.0;
            int headdrillsafeheight = 0;
            Point3d drillcoord = new Point3d(0, 0, 0);
            Point3d autotoolcentercoord = null;
            // -1 means no part has been seen yet. After the loop this holds the smallest
            // OptimizeDiameter, or still -1 if the cut order has no parts.
            double mindiam = -1.0;
            List<CutPartData> prts = new List<CutPartData>();
            if (cutorder != null)
            {
                int cnt = 0;
                int total = cutorder.Nodes.Count;
                // The first progress report is guarded so an empty cut order does not divide 0 by
                // 0. Because cnt is increased before each report, the last node reports 1.0.
                if (total > 0)
                {
                    CoreAPI.SetProgress((double)cnt / total, LTF.Working);
                }
                for (int i = 0; i < cutorder.Nodes.Count; i++)
                {
                    cnt++;
                    CoreAPI.SetProgress((double)cnt / total, LTF.Working);
                    // DoEvents keeps the form responsive and lets the Escape check see the key.
                    // Escape cancels the preparation file, like a cancelled initialization.
                    Application.DoEvents();
                    if (CoreAPI.IsEscapeDown())
                    {
                        CoreAPI.SetProgress(0.0);
                        // Cancelling returns null without touching the cache and clears the
                        // progress bar.
                        return null;
                    }
                    // Every node gets a CutPartData, even one without a part (Part stays null), so
                    // prts[i] matches Nodes[i] in all later passes.
                    CutPartData tprt = new CutPartData();
                    CutOrderNode node = cutorder.Nodes[i];
                    if (node.PartNode != null && node.PartNode.Data != null)
                    {
                        EntityPart ep = (EntityPart)node.PartNode.Data;
                        tprt.Part = ep;
                        double tooldiam = ep.Part.Part.OptimizeDiameter;
                        if (mindiam < 0 || tooldiam < mindiam)
                        {
                            mindiam = tooldiam;
                        }
                        Point2d optOffs = new Point2d();
                        // Each part is shifted to its tile cell. With TileCols 3, the fourth part
                        // has tileCol 0 and tileRow 1, so its offset is (0, TileDY). After the
                        // last row the count wraps back to row 0.
                        if (procSet.IsTileCut)
                        {
                            optOffs.x = tileCol * procSet.TileDX;
                            optOffs.y = tileRow * procSet.TileDY;
                        }
                        // CalcCutting receives tprt and the shared accumulators. The Marking,
                        // Drilling, PrePiercing, Cutting and NoOpt fields of tprt are the strings
                        // the later passes write.
                        this.CalcCutting(tprt, mergedOps[i], cutorder, head2d, head3d, head1d, ref curdist, ref totalDist, ref maxLength, ref headB, ref headA, ref gantryOverlap, optOffs, procSet.IsTileCut);

                        if (procSet.IsTileCut)
                        {
                            tileCol++;
                            if (tileCol >= procSet.TileCols)
                            {
                                tileCol = 0;
                                tileRow++;
                                if (tileRow >= procSet.TileRows)
                                {
                                    tileRow = 0;
                                }
                            }
                        }
                        // Get the extents of the cut order geometry
                        ext.Append(ep.Extents);

                        if (ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADBOXBUFFMAX) == null)
                        {
                            headcontrolval = false;
                        }

                        // Determine if there is a max headboxbuff and headdrillbuff
                        Object tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADBOXBUFFMAX);
                        // Head attributes are stored as strings and parsed with the invariant
                        // culture, so a decimal point is expected whatever the locale. Values that
                        // are not strings are ignored. The buffers keep the largest value across
                        // all parts.
                        if (tmpval is string)
                        {
                            headboxbuffmax = Math.Max(headboxbuffmax, Double.Parse((string)tmpval, CultureInfo.InvariantCulture));
                        }
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADDRILLBUFFMAX);
                        if (tmpval is string)
                        {
                            headdrillbuffmax = Math.Max(headdrillbuffmax, Double.Parse((string)tmpval, CultureInfo.InvariantCulture));
                        }

                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADDRILLYPOSMIN);
                        object tmpval1 = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADDRILLYPOSMAX);
                        // The drill Y range counts only parts that have both bounds. For example,
                        // parts with (10, 50) and (5, 40) give headLY 5 and headUY 50, and the
                        // summary later writes 45 as the drill limit.
                        if (tmpval is string && tmpval1 is string)
                        {
                            headLY = Math.Min(headLY, Double.Parse((string)tmpval, CultureInfo.InvariantCulture));
                            headUY = Math.Max(headUY, Double.Parse((string)tmpval1, CultureInfo.InvariantCulture));
                        }

                        // The part processed last that has this attribute sets the value; earlier
                        // parts do not affect it.
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADDRILLSAFEHEIGHTMIN);
                        if (tmpval is string)
                        {
                            headdrillsafeheight = int.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }

                        // Each coordinate of drillcoord takes the value from the last part that
                        // carries that axis.
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADORIGINX);
                        if (tmpval is string)
                        {
                            drillcoord.x = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADORIGINY);
                        if (tmpval is string)
                        {
                            drillcoord.y = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.HEADORIGINZ);
                        if (tmpval is string)
                        {
                            drillcoord.z = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }

                        // Determine if there is a max auto tool center
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.AUTOTOOLCENTERX);
                        // A new point is created each time a part has the X value, so the last
                        // such part decides the point. Its Y and Z values are then set on that
                        // same object.
                        if (tmpval is string)
                        {
                            autotoolcentercoord = new Point3d();
                            autotoolcentercoord.x = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.AUTOTOOLCENTERY);
                        if (tmpval is string)
                        {
                            autotoolcentercoord.y = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }
                        tmpval = ep.Part.Part.GetAttribute(BEVELP3ATTLIST.AUTOTOOLCENTERZ);
                        if (tmpval is string)
                        {
                            autotoolcentercoord.z = Double.Parse((string)tmpval, CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        tprt.Part = null;
                    }
                    prts.Add(tprt);
                }
            }
            else
            {
                sw.WriteLine(CUTORDERNOTINUSE);
            }
            CoreAPI.SetProgress(0.0);

            // curmode is passed by ref through every WritePart call in every pass below, so the
            // current mode carries across passes in the order the text is written. Both values
            // start at -1.
            int curmode = -1;
            lastmode = -1;
            // First pass: only the tool-delay entries from each part's NoOpt list, written before
            // any other operation. The later default pass skips TOOLDELAY, so each one is written
            // once.
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                CutPartData prtData = prts[i];
                if (prtData.Part != null)
                {
                    foreach (Pair<int, string> nodeLisp in prtData.NoOpt)
                    {
                        if (nodeLisp.First == (int)CommandOperation.TOOLDELAY)
                        {
                            this.WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, nodeLisp.First, pIdGrpId, pInstGrpId);
                            sw.Write(nodeLisp.Second);
                        }
                    }
                }
            }

            // The fixed order is data points, sheet measuring, special inkjet marking, inkjet
            // cutting, then special cutting. The last two may extend the group counters.
            WriteDataPoints(sw, cutorder);

            MeasureBySheet(sw, cutorder);

            MeasureInkjetSpecialMarking(sw, cutorder);

            CutInkjet(sw, cutorder, pIdGrpId, pInstGrpId, ref numOfGroups, ref numOfPInstanceGroups);

            CutSpecial(sw, cutorder, pIdGrpId, pInstGrpId, ref numOfGroups, ref numOfPInstanceGroups);

            // Sheet-wide passes follow the order of dloops. DRILLING runs the sheet drilling once
            // per matching pair. INKJET and PREPIERCING write every part's string in node order,
            // so with (INKJET, PREPIERCING) all markings come before all pre-pierces.
            foreach (var pair in dloops)
            {
                if (pair.First == DRILLING)
                {
                    this.PerformDrillingBySheet(sw, cutorder, pIdGrpId, pInstGrpId, ref numOfGroups, ref numOfPInstanceGroups, prts, ref curmode);
                }

                for (int i = 0; i < cutorder.Nodes.Count; i++)
                {
                    CutPartData prtData = prts[i];
                    if (prtData.Part != null)
                    {
                        if (pair.First == INKJET && prtData.Marking != NONE)
                        {
                            this.WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.MARK, pIdGrpId, pInstGrpId);
                            sw.Write(prtData.Marking);
                        }
                        if (pair.First == PREPIERCING && prtData.PrePiercing != NONE)
                        {
                            this.WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.BLOCK, pIdGrpId, pInstGrpId);
                            sw.Write(prtData.PrePiercing);
                        }
                    }
                }
            }

            // The tile counters restart. Here they count parts as they are written, so that a
            // gather stop can be added after each full set of tiles.
            tileRow = tileCol = 0;
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                CutPartData prtData = prts[i];
                CutOrderNode node = cutorder.Nodes[i];

                if (node.Stop)
                {
                    // A stop flagged on the node is written before anything else for that node,
                    // with its conditional flag and message. A null message is written as NONE.
                    ProcessForm2.WriteCommand(sw, 1, IGFORMAT.PROGSTOP, true, (int)CommandInstruction.PROGSTOP, node.ConditionalStop, node.StopMessage ?? NONE);
                }

                // Each rapid point is written as a safe-height move relative to the cut order zero
                // point, at Z equal to the material thickness and with a zero normal.
                if (node.Rapid != null && node.Rapid.NodeCount > 0)
                {
                    foreach (PolyPoint2d p in node.Rapid.Points)
                    {
                        Vector3d normal = new Vector3d(0, 0, 0);
                        ProcessForm2.WriteCommand(sw, 1, IGFORMAT.MOVETOSAFEHEIGHT, new Point3d(p.x - ZeroX, p.y - ZeroY, mat.Thickness), node.RapidAttribute, CommandMove.GOTOXY, normal, false, null);
                    }
                }
                if (prtData.Part != null)
                {
                    // Per-part height measuring is used only on the laser beam well Z axis with
                    // measuring on and measure type 1. Type 2 is handled per preparation in
                    // MeasureByPrep.
                    if (mac.ZAxisOption == (int)ZAxisOption.ArgosLaserBeamWell && mac.ZMeasure && mac.ZMeasureType == 1)
                    {
                        WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, 0, pIdGrpId, pInstGrpId);
                        this.MeasureByPart(sw, prtData.Part, cutorder);
                    }

                    // For each part the operations follow the order of dfloops. With INKJET before
                    // DEFAULT, for example, each part's marking comes directly before its cutting
                    // commands.
                    foreach (var pair in dfloops)
                    {
                        if (pair.First == INKJET && prtData.Marking != NONE)
                        {
                            WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.MARK, pIdGrpId, pInstGrpId);
                            sw.Write(prtData.Marking);
                        }
                        // Drilling needs drilling tools. Without DrillingOnFirst, the drilling
                        // string built earlier is written after a part header with an extra
                        // argument of 8. With DrillingOnFirst, the part's drilling is generated by
                        // PerformDrillingByPart instead.
                        if (pair.First == DRILLING && prtData.Drilling != NONE && mac.HasDrillingTools && !mac.DrillingOnFirst)
                        {
                            WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.DRILL, pIdGrpId, pInstGrpId, 8);
                            sw.Write(prtData.Drilling);
                        }
                        else if (pair.First == DRILLING && prtData.Drilling != NONE && mac.HasDrillingTools && mac.DrillingOnFirst)
                        {
                            WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.DRILL, pIdGrpId, pInstGrpId);
                            this.PerformDrillingByPart(sw, cutorder, pIdGrpId, pInstGrpId, ref numOfGroups, ref numOfPInstanceGroups, prtData);
                        }
                        if (pair.First == PREPIERCING && prtData.PrePiercing != NONE)
                        {
                            WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, (int)CommandOperation.BLOCK, pIdGrpId, pInstGrpId);
                            sw.Write(prtData.PrePiercing);
                        }

                        if (pair.First == DEFAULT)
                        {
                            // The default pass writes the part's NoOpt entries in their stored
                            // order, each after its own part header, skipping the tool delays
                            // written in the first pass.
                            if (prtData.Cutting != NONE || prtData.NoOpt.Count > 0)
                            {
                                foreach (Pair<int, string> p in prtData.NoOpt)
                                {
                                    if (p.First != (int)CommandOperation.TOOLDELAY)
                                    {
                                        WritePart(sw, i, ref curmode, prtData.Part, cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, p.First, pIdGrpId, pInstGrpId);
                                        sw.Write(p.Second);
                                    }
                                }

                                // Add interpart gather commands for tileset
                                if (procSet.IsTileCut)
                                {
                                    tileCol++;
                                    if (tileCol >= procSet.TileCols)
                                    {
                                        tileCol = 0;
                                        tileRow++;
                                        if (tileRow >= procSet.TileRows)
                                        {
                                            Vector3d nv = new Vector3d(0, 0, 0);
                                            ProcessForm2.WriteCommand(sw, 1, IGFORMAT.MOVETOSAFEHEIGHT, new Point3d(procSet.TileStopX, procSet.TileStopY, mat.Thickness), NONE, CommandMove.MOVETO, nv, false, null);
                                            ProcessForm2.WriteCommand(sw, 1, IGFORMAT.PROGSTOP, true, (int)CommandInstruction.PROGSTOP, false, NONE);
                                            tileRow = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // End of the definitions. From here on, level-0 summary commands describe the whole
            // job.
            sw.WriteLine(NDFINITIONSDONE);
            sw.WriteLine(NONE);
            sw.WriteLine(NONE);

            // Writes the smallest optimize diameter found, or -1 when no part was processed.
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.LASEROPTIMIZEDIAMETER, false, mindiam);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.PARTLIST, false, new Symbol(IGLOGIC.LISTS), CoreAPI.PathShared.Replace(PARTSLIST, TXTFILE));
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.IGEMSDATE, false, DateTime.Now.ToString(FORMAT));
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.PFILEDATE, false, DateTime.Now.ToString("d"));

            // Writes true when the drawing uses metric units.
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.UNITSYSTEM, false, CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric);

            if (cutorder != null)
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.ZEROPOINT, false, new Symbol(IGLOGIC.OPENPARENS), cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, cutorder.ZeroPoint.z, new Symbol(IGLOGIC.CLOSEPARENS));
            }

            // The cut order extents are written relative to the zero point, so geometry whose left
            // edge sits at the zero point's x gives a Left of 0.
            Extents2d alignedExt = ext;
            alignedExt.Translate(-cutorder.ZeroPoint.x, -cutorder.ZeroPoint.y);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.CUTORDEREXTENTS, false, new Symbol(IGLOGIC.OPENPARENS), alignedExt.Left, alignedExt.Bottom, alignedExt.Right, alignedExt.Top, new Symbol(IGLOGIC.CLOSEPARENS));
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.XMAXORDER, false, maxLength);
            // If CalcCutting never lowered totalDist below its starting value, it is clamped to
            // curdist. For example, MaxValue with curdist 500 gives 500.
            if (totalDist > curdist) totalDist = curdist;
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.NESTDISTANCE, false, curdist);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.SHTRDISTMIN, false, totalDist);
            if (!headcontrolval)
            {
                headboxbuffmax = Math.Max(headboxbuffmax, mat.Thickness);
            }
            // The drill limit is the span of the drill Y range, or 0 when no part had both bounds.
            if (headLY < double.MaxValue && headUY > double.MinValue)
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADDRILLLIMIT, false, (headUY - headLY));
            }
            else
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADDRILLLIMIT, false, 0);
            }
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.GANTRYOVERLAP, false, gantryOverlap);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADCLEARMAX, false, headboxbuffmax);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADDRILLMAX, false, headdrillbuffmax);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADDRILLSAFEHEIGHTMIN, false, headdrillsafeheight);
            if (autotoolcentercoord != null)
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.AUTOTOOLCENTERPOINT, false, new Symbol(IGLOGIC.OPENPARENS), autotoolcentercoord.x, autotoolcentercoord.y, autotoolcentercoord.z, new Symbol(IGLOGIC.CLOSEPARENS));
            }
            // With gantry overlap, the larger of the two head offsets from the clearance buffer is
            // written, keeping its sign. With headA 120, headB 80 and buffer 100, the offsets are
            // 20 and -20. Their sizes are equal, so the else branch writes -20.
            double deltaA = headA - headboxbuffmax;
            double deltaB = headB - headboxbuffmax;
            if (gantryOverlap)
            {
                if (Math.Abs(deltaA) > Math.Abs(deltaB))
                {
                    ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MINGANTRYCLEARANCE, false, deltaA);
                }
                else
                {
                    ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MINGANTRYCLEARANCE, false, deltaB);
                }
            }
            else
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MINGANTRYCLEARANCE, false, 0);
            }
            // The heads count as together when both head values match headboxbuffmax under
            // Calc.Equals with 0.1.
            bool areHeadsTogether = ((Calc.Equals(headB, headboxbuffmax, 0.1)) && (Calc.Equals(headA, headboxbuffmax, 0.1)));
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MAXGANTRYDIFF, false, headB - headA);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEADTOGETHER, false, areHeadsTogether);

            // Length and width come from the combined extents of all sheets, but the name and
            // quantity come from the first sheet only. With no sheets, NONE and 0 are written.
            Extents2d sheetExtents = ProcessForm2.GetSheetsExtents(sheets);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MATERIALLENGTH, false, sheetExtents.Width);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MATERIALWIDTH, false, sheetExtents.Height);
            string firstMaterialName = NONE;
            int firstMaterialQty = 0;
            if (sheets.Count > 0)
            {
                firstMaterialName = sheets[0].Name;
                firstMaterialQty = sheets[0].Quantity;
            }
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MATERIALNAME, false, firstMaterialName);
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.MATERIALQUANTITY, false, firstMaterialQty);
            List<string> allSheets = new List<string>();
            // Each sheet becomes one bracketed entry: left, bottom, right and top relative to the
            // zero point with three decimals, then a space and the escaped sheet name. All entries
            // are joined with commas inside a single parenthesized symbol.
            foreach (EntitySheet m in sheets)
            {
                Extents2d x = m.Extents;
                x.Translate(-cutorder.ZeroPoint.x, -cutorder.ZeroPoint.y);
                string s = OPENBRACKET + RealToString(x.Left, 3, false) + COMMA + RealToString(x.Bottom, 3, false) + COMMA
                    + RealToString(x.Right, 3, false) + COMMA + RealToString(x.Top, 3, false) + SPACE + CommandProcess2.EscapeString(m.Name) + CLOSEBRACKET;
                allSheets.Add(s);
            }
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.SHARDLIST, false, new Symbol(IGLOGIC.OPENPARENS + string.Join(COMMA, allSheets) + IGLOGIC.CLOSEPARENS));
            // Tube mode is true whenever a tube object is set on this engine.
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.USERTUBEMODE, false, (tube != null));
            ProcessForm2.WriteCommand(sw, 0, IGFORMAT.HEAD6AXIS, false, ContainsSixAxisCutting(cutorder));

            // The tile grid is described only for tile cuts, using the same values that placed and
            // gathered the parts.
            if (procSet.IsTileCut)
            {
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.TILESROWS, false, procSet.TileRows);
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.TILESCOLS, false, procSet.TileCols);
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.TILESDX, false, procSet.TileDX);
                ProcessForm2.WriteCommand(sw, 0, IGFORMAT.TILESDY, false, procSet.TileDY);
            }

            sw.WriteLine();
            sw.WriteLine();
            // The machine, material, selected thickness and selected quality Lisp names follow,
            // each block ended by its own marker line.
            sw.WriteLine(NDFINITIONSDONECD);

            ProcessForm2.TransferLispNames(mac, sw, true);
            sw.WriteLine(COMMANDSDONE);
            ProcessForm2.TransferLispNames(mat, sw, true);

            sw.WriteLine(THICKNESSDONE);
            ProcessForm2.TransferLispNames(mat.SelectedThickness, sw, true);

            sw.WriteLine(QUALITYDONE);
            ProcessForm2.TransferLispNames(mat.SelectedQuality, sw, true);

            // An optional fixture drawing uses the test file path with backslashes turned into
            // forward slashes.
            if (testfile != null)
            {
                sw.WriteLine(NCOMMANDLISTDONE);
                sw.WriteLine(DRAWFIXTURE + testfile.Replace('\\', '/') + CLOSEBRACKET);
            }
            // The finished text is stored in procSet, and procSet becomes the cache that the
            // equivalence check near the start of the next call compares against.
            procSet.PreparationFile = sw.ToString();
            ProcessForm2.CachedProcessSettings = procSet;
            return procSet;
        }

        /// <summary>
        /// Adds one rectangle per tile cell to the fixture layer, starting at the origin. With
        /// TileDX 100, the cell at row 1 and column 2 runs from x 200 to 300 and from y TileDY to
        /// 2×TileDY.
        /// </summary>
        void PlotTileFixture(ProcessSettings procSet)
        {
            for (int r = 0; r < procSet.TileRows; r++)
            {
                for (int c = 0; c < procSet.TileCols; c++)
                {
                    double dx = (double)c * procSet.TileDX;
                    double dy = (double)r * procSet.TileDY;
                    CadAPI.AddExtents(new Extents2d(dx, dy, dx + procSet.TileDX, dy + procSet.TileDY), InfoLayers.Fixture);
                }
            }
        }

        private bool CheckForNoOpt(EntityCutOrder cutorder)
        {
            foreach (CutOrderNode n in cutorder.Nodes)
            {
                if (n.PartNode != null && n.PartNode.Data != null)
                {
                    PartInstance pInst = n.Part.Part;
                    for (int i = 0; i < pInst.OperationsCount; i++)
                    {
                        PrepBase pb = pInst.OperationsGet(i);
                        if (pb != null)
                        {
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes data points in two passes over the nodes. The first pass writes a SETDATAPOINT
        /// command for each defined point, with position and normal. The second pass writes a
        /// BEGINPART command for each name in the part's DATAPOINTS list.
        /// </summary>
        private void WriteDataPoints(StringWriter sw, EntityCutOrder cutorder)
        {
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                var node = cutorder.Nodes[i].PartNode;

                if (node != null)
                {
                    var ep = node.Data as EntityPart;
                    if (ep != null)
                    {
                        var prt = ep.Part;
                        var pb = prt.Part.GetAttribute(UserPrepData.DATAPOINTOFFSETSDEFS);
                        var normals = prt.Part.GetAttribute(UserPrepData.DATAPOINTOFFSETSNORMALS);

                        if (pb != null)
                        {
                            List<double> normalList = new List<double>();

                            if (normals != null)
                            {
                                string normalsStr = (string)normals;

                                if (normalsStr != null && normalsStr != NONE)
                                {
                                    // Normals are read as semicolon-separated triples of x, y and
                                    // z, in the same order as the point definitions.
                                    string[] toks = normalsStr.Split(';');

                                    for (int t = 0; t < toks.Length; t += 3)
                                    {
                                        normalList.Add(ParseReal(toks[t]));
                                        normalList.Add(ParseReal(toks[t + 1]));
                                        normalList.Add(ParseReal(toks[t + 2]));
                                    }
                                }
                            }

                            string pbVal = (string)pb;

                            if (pbVal != null && pbVal != NONE)
                            {
                                string[] toks = pbVal.Split(';');

                                int cnt = 0;

                                // Point definitions come in groups of four tokens: an identifier,
                                // which is passed through unchanged as the last argument, followed
                                // by x, y and z.
                                for (int t = 0; t < toks.Length; t += 4)
                                {
                                    Point3d normal = new Point3d(0, 0, 1);

                                    // Normals are matched to points by position, three values per
                                    // point. Points with no matching triple use (0, 0, 1). For
                                    // example, two points but only one normal triple: the second
                                    // point finds cnt 3 and a list count of 3, so it gets the
                                    // default.
                                    if (normalList.Count > cnt + 2)
                                    {
                                        normal.x = normalList[cnt];
                                        normal.y = normalList[cnt + 1];
                                        normal.z = normalList[cnt + 2];
                                    }

                                    Point3d pt = new Point3d(ParseReal(toks[t + 1]), ParseReal(toks[t + 2]), ParseReal(toks[t + 3]));

                                    Point2d pt2d = new Point2d(pt.x, pt.y);
                                    // Only x and y are moved, first by the part placement matrix
                                    // and then by the shift that makes the zero point the origin.
                                    // z keeps its defined value.
                                    pt2d.Transform(ep.Matrix * Matrix2d.CreateTranslation(-cutorder.ZeroPoint.x, -cutorder.ZeroPoint.y));

                                    pt.x = pt2d.x;
                                    pt.y = pt2d.y;

                                    ProcessForm2.WriteCommand(sw, 1, SETDATAPOINT, pt, normal, toks[t]);

                                    cnt += 3;
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                var node = cutorder.Nodes[i].PartNode;

                if (node != null)
                {
                    var ep = node.Data as EntityPart;
                    if (ep != null)
                    {
                        var prt = ep.Part;
                        var pb = prt.Part.GetAttribute(UserPrepData.DATAPOINTS);

                        if (pb != null)
                        {
                            var pbVal = (string)pb;

                            if (pbVal != null && pbVal != NONE)
                            {
                                string[] toks = pbVal.Split(';');

                                // Each name is written as a symbol, not as a quoted string.
                                foreach (string s in toks)
                                {
                                    ProcessForm2.WriteCommand(sw, 1, BEGINPART, new Symbol(s));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes height measuring for one preparation. It runs only on the laser beam well Z axis
        /// with measuring on and measure type 2; otherwise it returns at once.
        /// </summary>
        void MeasureByPrep(System.IO.StringWriter sw, EntityPart prt, PrepBase pb, EntityCutOrder cutorder)
        {
            if (!(mac.ZAxisOption == (int)ZAxisOption.ArgosLaserBeamWell && mac.ZMeasure && mac.ZMeasureType == 2))
            {
                return;
            }

            double zeroX = cutorder.ZeroPoint.x;
            double zeroY = cutorder.ZeroPoint.y;

            Matrix2d cutOrderTransform = Matrix2d.CreateTranslation(-zeroX, -zeroY);

            List<Point2d> pts = new List<Point2d>();
            Extents2d totalMeasureExt = new Extents2d();

            // The measure points are repeated for every ghost transform of the part's tools. Each
            // point goes through the part matrix, then the ghost transform, then the zero-point
            // shift. All results and their combined extents go to a single Measure call.
            var toolTransforms = prt.Tools.ComputeGhostTransforms();
            foreach (var m in toolTransforms)
            {
                foreach (Point2d pt in GetMeasurePoints(pb))
                {
                    pt.Transform(prt.Matrix * m * cutOrderTransform);
                    pts.Add(pt);
                    totalMeasureExt.Append(pt);
                }
            }

            Measure(sw, totalMeasureExt, pts);
        }

    }
}
