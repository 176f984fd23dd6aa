/*
 * Runs the bridge command as a dialog loop. On the first command other than closing, it collects
 * each uncut contour of non-void parts in model space and assigns contours to clusters by nesting
 * level. Later rounds reuse that list, so Used flags carry over. The single mode lets the user
 * pick contours one by one and bridges each to the part being built, with undo. The multi mode
 * selects contours and chains each cluster's members into one contour nearest first; results
 * become void parts whose arcs take the nearest original arc's quality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class CommandBridges2 : DALVEREX.DORROTRA.IUserCommand
    {
        /// <summary>
        /// Both are set by CamAPI.GetMatMac at the start of Execute and cleared at its end. mac
        /// supplies the tool diameters used by joins, lead search and quality transfer, so those
        /// helpers must run inside Execute.
        /// </summary>
        private Material2 mat;
        private Machine2 mac;

        public void Execute()
        {
            // Per-run state left over from an earlier run is dropped before anything reads it.
            leadCollision = null;
            leadOvercut = 0;

            CamAPI.GetMatMac(out mat, out mac);

            List<Bridge2Geometry> geometryCandidates=null;
            List<Bridge2Cluster> clusters=new List<Bridge2Cluster>();

            PartPoly curPoly = null;

            using (Bridges2Form form = new Bridges2Form())
            {
                while (true)
                {
                    form.ShowDialog();
                    if (form.Command == ad.ajm.dkb())
                    {
                        break;
                    }
                    // Geometry is gathered only once, after the first dialog round that is not the
                    // closing command.
                    if (geometryCandidates == null)
                    {
                        var status = Bev5xV2.BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Preparing + ad.ajm.dvf(), ad.ajm.egi());
                        geometryCandidates = ComputeGeometries(form.Compensation);
                        // The return value is not kept. The call matters for the Cluster it
                        // assigns to geometries, which AllGeomsUsed and SplitGeometriesToClusters
                        // read.
                        SplitToClusters(geometryCandidates, form.CutSingleContours);
                        status.Dispose();
                    }
                    if (form.Command == ad.ajm.fjk())
                    {
                        Lead lead = new Lead(form.leadCombo1.SelectedLead);
                        DoSingle(geometryCandidates, form.Compensation, lead, form.GeometryOptimization, form.BridgeWidth);
                    }
                    else if (form.Command == ad.ajm.fjl())
                    {
                        var selected = SelectGeometries(geometryCandidates);
                        // The negated CutSingleContours flag drops clusters with only one selected
                        // geometry unless single contours are to be cut.
                        var cardinalities = SplitGeometriesToClusters(selected, !form.CutSingleContours/*singles*/);

                        // These counters run across all clusters, so one message box reports the
                        // totals.
                        int toCloseErrorCount = 0;
                        int leadPlaceErrorCount = 0;

                        foreach (Bridge2Cluster c in cardinalities.Keys)
                        {
                            Lead lead = new Lead(form.leadCombo1.SelectedLead);
                            AppendMulti(c, cardinalities[c], ref curPoly, form.BridgeWidth, form.Compensation, lead, form.GeometryOptimization, ref toCloseErrorCount, ref leadPlaceErrorCount);
                        }

                        List<string> messages = new List<string>();
                        if (toCloseErrorCount > 0)
                            messages.Add(toCloseErrorCount + ad.ajm.rwb());
                        if (leadPlaceErrorCount > 0)
                            messages.Add(ad.ajm.rwc() + leadPlaceErrorCount + ad.ajm.rwd());
                        if (messages.Count > 0)
                            MessageBox.Show(string.Join(ad.ajm.dqb(), messages));
                    }
                }
            }


            mat = null;
            mac = null;
            leadCollision = null;
        }

        /// <summary>
        /// Records one undo step of DoSingle: the contour before the step, or null when the step
        /// created the part, plus the geometry the step consumed.
        /// </summary>
        public class SingleUndoNode
        {
            public DALVEREX.Genamo.Poly2d PrevPoly;
            public Bridge2Geometry Geometry;

            public SingleUndoNode(DALVEREX.Genamo.Poly2d prevPoly, Bridge2Geometry geom)
            {
                this.PrevPoly = prevPoly;
                this.Geometry = geom;
            }
        }

        /// <summary>
        /// The first pick of a sequence creates a part from the picked contour, with its lead at
        /// the point nearest the pick. Each later pick bridges the picked contour to the current
        /// part at the pick point and replaces the part's contour. Once the last pick's cluster has
        /// no unused geometry, the state resets so the next pick starts a new part. The loop ends
        /// when the jig is cancelled or, with no sequence in progress, when no geometry is unused;
        /// afterwards qualities are transferred to every created part.
        /// </summary>
        void DoSingle(List<Bridge2Geometry> geoms, Compensation comp, Lead lead, bool toolOptimization,double bridgeWidth)
        {
            DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> partNode=null;
            PartPoly curPoly =null;
            DALVEREX.Genamo.Point2d leadPos=null;

            Bridge2Geometry lastGeomUsed = null;

            Stack<SingleUndoNode> undostack = new Stack<SingleUndoNode>();

            var newPartNodes = new List<DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity>>();

            while (true)
            {
                // With no last geometry the cluster argument is null, so every geometry is
                // checked.
                if (AllGeomsUsed(geoms,lastGeomUsed!=null?lastGeomUsed.Cluster:null))
                {
                    if (lastGeomUsed == null)
                        break;
                    undostack.Clear();
                    partNode = null;
                    curPoly = null;
                    leadPos = null;
                    lastGeomUsed = null;
                    continue;
                }
                Bridge2JigClosest bridgeJig = new Bridge2JigClosest(geoms,curPoly,lastGeomUsed!=null?lastGeomUsed.Cluster:null,bridgeWidth,partNode!=null);
                if (bridgeJig.Activate() != DALVEREX.DORROTRA.InputResult.OK)
                    break;

                // Undo restores the previous contour, or erases the part when the popped step
                // created it; an empty stack does nothing. The popped geometry is marked unused
                // either way.
                if (bridgeJig.do_undo)
                {
                    if (undostack.Count>0)
                    {
                        var node=undostack.Pop();
                        node.Geometry.Used = false;
                        if (node.PrevPoly != null)
                        {
                            if (!SingleUpdatePart(partNode, leadPos, node.PrevPoly, comp, lead,ref curPoly))
                            {
                                node.Geometry.Used = false;
                            }
                        }
                        else
                        {
                            DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.EraseEntity(partNode);
                            partNode = null;
                            curPoly = null;
                            leadPos = null;
                            lastGeomUsed = null;
                        }
                    }
                    continue;
                }

                
                lastGeomUsed = geoms[bridgeJig.SelectedIndex];


                if (partNode == null)
                {
                    lastGeomUsed.Used = true;

                    leadPos = lastGeomUsed.Poly.ClosestPoint(bridgeJig.SelectedPoint);
                    // The overcut captured here is used by SingleUpdatePart for every later update
                    // of this part.
                    leadOvercut = lead.Overcut;
                    partNode = MakePart(lastGeomUsed.Poly, leadPos, comp, lead,out curPoly);
                    newPartNodes.Add(partNode);

                    // A null previous contour marks this step as the part's creation for undo.
                    undostack.Push(new SingleUndoNode(null, lastGeomUsed));
                    continue;
                }

                DALVEREX.Genamo.Point2d toMerge1=null;
                DALVEREX.Genamo.Point2d toMerge2=null;
                DALVEREX.Genamo.Point2d other1=null;
                DALVEREX.Genamo.Point2d other2=null;

                // This snapshot is both the base of the join and the contour that undo restores.
                DALVEREX.Genamo.Poly2d currentPolyPoly = curPoly.ToPoly();
                DALVEREX.Genamo.Poly2d iterPolyPoly = lastGeomUsed.Poly;


                // ComputeBridgePoints always returns true, so every later pick produces a join. No
                // lookup is passed because no automatic search follows.
                if (ComputeBridgePoints(currentPolyPoly, iterPolyPoly, bridgeJig.SelectedPoint, bridgeWidth, out toMerge1, out toMerge2, out other1, out other2))
                {
                    var joined = JoinPolysWithBridge(currentPolyPoly, iterPolyPoly, toMerge1, toMerge2, other1, other2, toolOptimization, bridgeWidth, true, null);

                    lastGeomUsed.Used = true;

                    // On failure the geometry is released again, but the undo step is still
                    // pushed.
                    if (!SingleUpdatePart(partNode, leadPos, joined, comp, lead, ref curPoly))
                    {
                        lastGeomUsed.Used = false;
                    }

                    undostack.Push(new SingleUndoNode(currentPolyPoly, lastGeomUsed));
                }
            }

            // A node whose data is not an EntityPart gives null, which TransferQualities ignores.
            foreach (var node in newPartNodes)
            {
                TransferQualities(node?.Data as EntityPart, geoms, mac.ToolDiameter*0.5);
            }
        }

        /// <summary>
        /// Source arcs go into a 50 by 50 grid over the sources' extents grown by 1.1 tool radii.
        /// Each arc is tagged with the quality of the PartPoly element at the same index. Each
        /// target arc's midpoint, moved into drawing coordinates, then takes the quality of the
        /// nearest source arc within 1.1 tool radii in x and y. Target arcs with no source arc
        /// nearby keep their quality.
        /// </summary>
        void TransferQualities(EntityPart target, List<Bridge2Geometry> source, double toolRadius)
        {
            if (target == null || source == null)
                return;

            /////////////////////////////////////  Assemble geometry grid of original geometry
            DALVEREX.Genamo.Extents2d extq = new DALVEREX.Genamo.Extents2d();
            
            foreach(var g in source)
                extq.Append(g.PartPoly.Extents);

            extq.Offset(toolRadius*1.1);

            var grid = new DALVEREX.Genamo.GeometryGrid2d<DALVEREX.Genamo.Arc2d>(extq,50,50);

            foreach (var g in source)
            {
                int id = 0;
                foreach(var pp in g.PartPoly)
                {
                    // Pairing by index relies on Poly and PartPoly listing their arcs in the same
                    // order.
                    var a = g.Poly.Arc(id++);
                    a.Tag = pp.Quality;
                    grid.Add(a);
                }
            }


            ////////////////////////////////////  For each arc in target we collect arcs in source geometry grid and take closest..... such arc's quality is copied to target.

            foreach (var ppt in target.Part.Part.Geometry)
            {
                int id = 0;
                foreach(var ppp in ppt)
                {
                    var a = ppt.Arc(id++);
                    var mid = a.MidPoint;
                    // Source arcs are in drawing coordinates, so the midpoint must be transformed
                    // by the part matrix before the lookup.
                    mid.Transform(target.Matrix);

                    var ext = new DALVEREX.Genamo.Extents2d(mid.X - toolRadius * 1.1, mid.Y - toolRadius * 1.1, mid.X + toolRadius * 1.1, mid.Y + toolRadius * 1.1);
                    var coll = grid.Collect(ext);
                    var closest = ClosestArc(mid, coll);
                    if (closest != null)
                        ppp.Quality = (Quality)closest.Tag;
                }
            }
        }

        /// <summary>
        /// Searches linearly by distance from midp. Ties keep the earlier arc, and an empty list
        /// gives null.
        /// </summary>
        DALVEREX.Genamo.Arc2d ClosestArc(DALVEREX.Genamo.Point2d midp, List<DALVEREX.Genamo.Arc2d> closearcs)
        {
            if (closearcs.Count == 0)
                return null;

            if (closearcs.Count == 1)
                return closearcs[0];

            var closest = closearcs[0];
            double minDist = closearcs[0].Distance(midp);

            for (int i = 1; i < closearcs.Count; i++)
            { 
                double curDist = closearcs[i].Distance(midp);
                if (curDist < minDist)
                {
                    closest = closearcs[i];
                    minDist = curDist;
                }
            }

            return closest;

        }


        /// <summary>
        /// Returns true when no unused geometry remains in cluster, or in the whole list when
        /// cluster is null; an empty list also gives true.
        /// </summary>
        bool AllGeomsUsed(List<Bridge2Geometry> geoms, Bridge2Cluster cluster)
        {
            foreach (Bridge2Geometry g in geoms)
            {
                if (cluster != null)
                {
                    if (g.Cluster != cluster)
                        continue;

                    if (g.Used)
                        continue;
                }
                else
                {
                    if (g.Used)
                        continue;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the part's contour with pl1 and re-anchors its first operation, which must be a
        /// PrepCut, at leadPos. If no parameter can be found for leadPos, it shows a message and
        /// returns false before anything changes. The parametric length keeps its sign and becomes
        /// one lap plus the overcut as a fraction of the new length. For example, an overcut of 2
        /// on a 400-long contour gives 1.005 or -1.005.
        /// </summary>
        bool SingleUpdatePart(DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> partNode, DALVEREX.Genamo.Point2d leadPos, DALVEREX.Genamo.Poly2d pl1, Compensation comp, Lead lead, ref PartPoly curpol)
        {
            var ep = partNode.Data as EntityPart;
            if (ep == null)
                return false;
            PrepCut pc = ep.Part.OperationsGet(0) as PrepCut;
            if (pc == null)
                return false;

            try
            {
                pc.Start = pl1.Param(leadPos);
            }
            catch (Exception)
            {
                MessageBox.Show(ad.ajm.rwe());
                return false;
            }

            double parovercut = leadOvercut/pl1.Length;

            if (pc.ParametricLength>0)
                pc.ParametricLength = 1+parovercut;
            else
                pc.ParametricLength = -1-parovercut;

            PartPoly newpol = new PartPoly(pl1, curpol);
            curpol = newpol;
            ep.Part.Part.Geometry[0] = newpol;
            // Caches are dropped only after the geometry swap, so the part rebuilds and redraws
            // from the new contour.
            ep.Part.OperationsGet(0).InvalidateCache();
            ep.Uncache();
            ep.Part.Uncache();
            DALVEREX.DORROTRA.CoreAPI.UpdateGFX(DALVEREX.DORROTRA.UpdateGFXMode.SoftRedraw);

            return true;
        }

        /// <summary>
        /// Merges pl1 and pl2 into one closed contour through a bridge whose sides run from p1_1 to
        /// p2_1 and from p1_2 to p2_2. With toolOptimization and a nonzero largest tool radius,
        /// fillets of that radius are sought at the four corners, and the corner points move to
        /// where the fillets meet the contours. Fillets on opposite contours that cross each other
        /// are dropped in pairs. The pieces are joined as pl1, fillets 2 and 3, pl2, fillets 4 and
        /// 1.
        /// </summary>
        DALVEREX.Genamo.Poly2d JoinPolysWithBridge(DALVEREX.Genamo.Poly2d pl1, DALVEREX.Genamo.Poly2d pl2, DALVEREX.Genamo.Point2d p1_1, DALVEREX.Genamo.Point2d p1_2, DALVEREX.Genamo.Point2d p2_1, DALVEREX.Genamo.Point2d p2_2,bool toolOptimization,double bridgeWidth,bool p1_1_is_start, BridgePolyDistanceLookup distLookup)
        {
            double maxr = mac.MaxToolDiameter * 0.5;
            DALVEREX.Genamo.Arc2d opt1 = null;
            DALVEREX.Genamo.Arc2d opt2 = null;
            DALVEREX.Genamo.Arc2d opt3 = null;
            DALVEREX.Genamo.Arc2d opt4 = null;

            if (toolOptimization && maxr > 0.0001)
            {
                // The first ComputeBridgeRadiis call moves p1_1 and p1_2. The second call needs
                // the original corners as the far ends of the reversed bridge sides, so copies are
                // taken first.
                DALVEREX.Genamo.Point2d old4 = new DALVEREX.Genamo.Point2d(p1_1);
                DALVEREX.Genamo.Point2d old1 = new DALVEREX.Genamo.Point2d(p1_2);
                ComputeBridgeRadiis(pl1, maxr, ref p1_1, ref p1_2, ref p2_1, ref p2_2, out opt1, out opt2);
                ComputeBridgeRadiis(pl2, maxr, ref p2_2, ref p2_1, ref old1, ref old4, out opt3, out opt4);
                if (opt3 != null && opt2 != null)
                {
                    var intr = DALVEREX.Genamo.Intersect2d.ArcArc(opt3, opt2);
                    if (intr.Count > 0)
                    {
                        opt2 = null;
                        opt3 = null;
                    }
                }
                if (opt4!=null && opt1!=null)
                {
                    var intr = DALVEREX.Genamo.Intersect2d.ArcArc(opt4, opt1);
                    if (intr.Count > 0)
                    {
                        opt1 = null;
                        opt4 = null;
                    }
                }
            }
            pl1=SplitPolyForBridge(pl1, p1_1, p1_2, bridgeWidth,p1_1_is_start);
            pl2=SplitPolyForBridge(pl2, p2_1, p2_2, bridgeWidth,!p1_1_is_start);
            // The lookup receives the kept pl2 piece, the fillets and both bridge sides as arcs
            // built from their endpoints. The next ComputeClosestPoints therefore measures against
            // them.
            if (distLookup != null)
            {
                distLookup.Add(pl2);
                if (opt1!=null)
                distLookup.Add(opt1);
                if (opt2!=null)
                distLookup.Add(opt2);
                if (opt3!=null)
                distLookup.Add(opt3);
                if (opt4!=null)
                distLookup.Add(opt4);
                distLookup.Add(new DALVEREX.Genamo.Arc2d(p1_1, p2_1, 0));
                distLookup.Add(new DALVEREX.Genamo.Arc2d(p1_2, p2_2, 0));
            }

            if (opt2!=null)
                pl1.Add(opt2);
            if (opt3!= null)
                pl1.Add(opt3);
            pl1.Add(pl2, false); // Dont connect - dragging shadow can screw up extents
            if (opt4!=null)
                pl1.Add(opt4);
            if (opt1!=null)
                pl1.Add(opt1);
            
            pl1.TryClose(0.000001);
            if (!pl1.Closed)
                pl1.Closed = true; // Should not happen, but why not
            return pl1;
        }

        /// <summary>
        /// cutpoly and the two bridge sides are offset by offdist, with the sides offset in
        /// opposite directions. A crossing of the offset contour with an offset side becomes the
        /// centre of a clockwise fillet between its feet on the side and on cutpoly. Of several
        /// crossings, the one with the highest parameter on the offset side is used. p1_1 moves to
        /// the left fillet's end and p1_2 to the right fillet's start, both on cutpoly; a side with
        /// no crossing keeps its point and gets a null arc.
        /// </summary>
        void ComputeBridgeRadiis(DALVEREX.Genamo.Poly2d cutpoly, double offdist, ref DALVEREX.Genamo.Point2d p1_1, ref DALVEREX.Genamo.Point2d p1_2, ref DALVEREX.Genamo.Point2d p2_1, ref DALVEREX.Genamo.Point2d p2_2, out DALVEREX.Genamo.Arc2d leftarc, out DALVEREX.Genamo.Arc2d rightarc)
        {
            var left = cutpoly.Offset(offdist, DALVEREX.Genamo.OffsetGapType.MiterAndVoid, 1);
            var mainleft = new DALVEREX.Genamo.Line2d(p1_1, p2_1);
            var mainright = new DALVEREX.Genamo.Line2d(p1_2, p2_2);
            var offleft = mainleft.Offset(-offdist);
            var offright = mainright.Offset(offdist);

            leftarc = null;
            rightarc = null;

            List<DALVEREX.Genamo.Point2d> left_inters = new List<DALVEREX.Genamo.Point2d>();
            var left_inters_cnt = DALVEREX.Genamo.Intersect2d.PolySegment(left, offleft, left_inters);

            List<DALVEREX.Genamo.Point2d> right_inters = new List<DALVEREX.Genamo.Point2d>();
            var right_inters_cnt = DALVEREX.Genamo.Intersect2d.PolySegment(left, offright, right_inters);

            if (left_inters_cnt > 0)
            {
                left_inters.Sort((a,b)=>{return -offleft.Param(a).CompareTo(offleft.Param(b));});
                var mainpt = mainleft.ClosestPoint(left_inters[0]);
                var cutpt = cutpoly.ClosestPoint(left_inters[0]);
                var arc = DALVEREX.Genamo.Arc2d.CreateCSE(left_inters[0], mainpt, cutpt, DALVEREX.Genamo.Direction.Cw);
                leftarc = arc;
                p1_1 = arc.End;
            }
            if (right_inters_cnt>0)
            {
                right_inters.Sort((a, b) => { return -offright.Param(a).CompareTo(offright.Param(b)); });
                var mainpt = mainright.ClosestPoint(right_inters[0]);
                var cutpt = cutpoly.ClosestPoint(right_inters[0]);
                var arc = DALVEREX.Genamo.Arc2d.CreateCSE(right_inters[0], cutpt, mainpt, DALVEREX.Genamo.Direction.Cw);
                rightarc = arc;
                p1_2 = arc.Start;

            }
        }

        /// <summary>
        /// Groups geometries by their Cluster reference and keeps list order inside each group, so
        /// AppendMulti's base is the earliest entry of that cluster in toSort. With
        /// removeSingleGeometryClusters set, groups of one are removed. The keys are copied first
        /// because a dictionary cannot change while it is being enumerated.
        /// </summary>
        Dictionary<Bridge2Cluster, List<Bridge2Geometry>> SplitGeometriesToClusters(List<Bridge2Geometry> toSort, bool removeSingleGeometryClusters)
        {
	        Dictionary<Bridge2Cluster, List<Bridge2Geometry>> sorter = new Dictionary<Bridge2Cluster, List<Bridge2Geometry>>();

	        foreach (var v in toSort)
	        {
		        // Get or create a list for each "cardinality" value
		        List<Bridge2Geometry> bin;
		        if (!sorter.TryGetValue(v.Cluster, out bin))
		        {
			        bin = new List<Bridge2Geometry>();
			        sorter[v.Cluster] = bin;
		        }

		        // Add the item to the correct "bin" list
		        bin.Add(v);
	        }

	        if (removeSingleGeometryClusters)
	        { 
		        var c2r = new List<Bridge2Cluster>(sorter.Keys);
		        foreach (var k in c2r)
		        {
			        if (sorter[k].Count <= 1)
				        sorter.Remove(k);
		        }
	        }

	        return sorter;
        }


        /// <summary>
        /// Offers each unused geometry's contour as a selectable region and maps the picked regions
        /// back through dict. Each returned region must therefore be one of the instances passed
        /// in. Cancelling gives an empty list, which leaves the multi mode with nothing to do.
        /// </summary>
        List<Bridge2Geometry> SelectGeometries(List<Bridge2Geometry> geoms)
        {
            Dictionary<DALVEREX.Genamo.Region2d, Bridge2Geometry> dict = new Dictionary<DALVEREX.Genamo.Region2d, Bridge2Geometry>();;
            List<DALVEREX.Genamo.Region2d> requestedRegions=new List<DALVEREX.Genamo.Region2d>();
            foreach(var e in geoms)
            {
                if (!e.Used)
                {
                    DALVEREX.Genamo.Region2d reg = new DALVEREX.Genamo.Region2d();
                    reg.AddRaw(e.Poly);
                    dict[reg] = e;
                    requestedRegions.Add(reg);
                }
            }

            List<DALVEREX.Genamo.Region2d> selectedRegions;
            List<Bridge2Geometry> selectedGeoms=new List<Bridge2Geometry>();
            var status = CamAPI.SelectRegions(requestedRegions, out selectedRegions, false,DALVEREX.DORROTRA.LTF.SelectParts,null);
            if(status != DALVEREX.DORROTRA.InputResult.OK)
            {
                return selectedGeoms;
            }

            

            foreach (var e in selectedRegions)
            {
                selectedGeoms.Add(dict[e]);
            }

            return selectedGeoms;
        }

        bool SelectClusterFilter(DALVEREX.DORROTRA.Entity ent)
        {
            if (!(ent is EntityPart))
                return false;
            return true;
        }

        /// <summary>
        /// Groups contours by the nesting that LevSort.SortLevels computes. Contours without a
        /// parent share one cluster, and each contour at an odd level starts a cluster with its
        /// children. Every geometry reached gets its Cluster set even when its cluster is not
        /// returned. A cluster is returned only with more than minToAdd members, meaning at least
        /// one when single contours are cut and at least two otherwise.
        /// </summary>
        List<Bridge2Cluster> SplitToClusters(List<Bridge2Geometry> geometriesLeft, bool cutSingleContours)
        {
            var bridgeClusters=new List<Bridge2Cluster>();

            var sorter = new List<LevInfo>();
            int id = 0;
            foreach (var geom in geometriesLeft)
            {
                // The id must be the geometry's index in geometriesLeft, because Children are
                // resolved by that index.
                sorter.Add(new LevInfo(geom.Poly, id++));
            }

            LevSort.SortLevels(sorter);

            var voidCluster = new Bridge2Cluster();

            int minToAdd = cutSingleContours?0:1;

            foreach (var l in sorter)
            {
                if (l.Parent == -1)
                {
                    // The cast requires each contour's Tag to hold its Bridge2Geometry.
                    var geom = (Bridge2Geometry)l.Pl.Tag;
                    voidCluster.geometries.Add(geom);
                    geom.Cluster = voidCluster;
                }
                else if (l.Level %2 == 1)
                {
                    var cluster = new Bridge2Cluster();
                    var geom = (Bridge2Geometry)l.Pl.Tag;
                    cluster.geometries.Add(geom);
                    geom.Cluster = cluster;
                    foreach (var ch in l.Children)
                    {
                        cluster.geometries.Add(geometriesLeft[ch]);
                        geometriesLeft[ch].Cluster = cluster;
                    }
                    // is resulting cluster single geom? if yes  - skip;
                    if (cluster.geometries.Count > minToAdd)
                    {
                        bridgeClusters.Add(cluster);
                    }
                }
            }

            if (voidCluster.geometries.Count > minToAdd)
            {
                bridgeClusters.Add(voidCluster);
            }
            

            return bridgeClusters;
        }

        /// <summary>
        /// A null outer contains everything. Otherwise the extents must overlap and inner's start
        /// point must lie inside outer.
        /// </summary>
        bool GeomContains(Bridge2Geometry outer, Bridge2Geometry inner)
        {
            if (outer == null)
                return true;
            return outer.Extents.Overlaps(inner.Extents) && outer.Poly.Contains(inner.Poly.Start);
        }

        /// <summary>
        /// Collects every contour of non-void parts that has no contour operation yet, moved into
        /// drawing coordinates by its part's matrix, together with its extents and source node.
        /// Void parts, which MakePart creates, are excluded.
        /// </summary>
        private List<Bridge2Geometry> ComputeGeometries(Compensation comp)
        {
            var geo = new List<Bridge2Geometry>();
            DALVEREX.DORROTRA.CoreAPI.TraverseEntities(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.ModelSpace.Data, (e) =>
            {
                if (e.Data is EntityPart)
                {
                    EntityPart ep = e.Data as EntityPart;
                    if (!ep.Part.Part.VoidPart && ep.Part.Part.Geometry.Count > 0)
                    {
                        int i = 0;
                        foreach (var pp in ep.Part.Part.Geometry)
                        {
                            // Check cut lines?
                            if (!HasGeometryCutting(ep.Part, i))
                            {
                                PartPoly wp = new PartPoly(pp, true);
                                wp.Transform(ep.Matrix);
                                var ext = wp.Extents;
                                geo.Add(new Bridge2Geometry(wp, ext,e));
                            }
                            i++;
                        }
                    }
                }
            });


            return geo;
        }

        /// <summary>
        /// Returns true when any operation of the part cuts contour idx.
        /// </summary>
        bool HasGeometryCutting(PartInstance part, int idx)
        {
            foreach (var v in part.Operations)
            {
                if (v.Source == CuttingSource.Contour && v.Index == idx)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Holds the lead overcut of the part DoSingle created last; SingleUpdatePart reads it.
        /// </summary>
        double leadOvercut;

        /// <summary>
        /// Created on first use by CalculateMultiAutoLeadPoint and cleared by Execute.
        /// </summary>
        CollisionLeadDetection leadCollision;

        /// <summary>
        /// Pairs an arc with the range it covers in its contour's parameter, where each arc's share
        /// equals its fraction of the total length.
        /// </summary>
        public class ParamArc
        {
            public double PolyParam1;
            public double PolyParam2;
            public DALVEREX.Genamo.Arc2d Arc;
            public ParamArc()
            {
            }
        }

        /// <summary>
        /// Chains a cluster's selected geometries into one contour. The first becomes the base, and
        /// the lookup, spanning the whole cluster's extents, starts with it. FindClosestUnused then
        /// supplies the nearest unused geometry and its distance until none remain or Escape is
        /// pressed. If no lead point is found, no part is made, the error is counted and every
        /// geometry touched here is released; otherwise the part is made and takes qualities from
        /// these geometries.
        /// </summary>
        void AppendMulti(Bridge2Cluster cluster, List<Bridge2Geometry> toAppend, ref PartPoly cutPoly, double bridgeWidth, Compensation compensation, Lead lead, bool toolOptimization, ref int toCloseErrorCount, ref int leadPlaceErrorCount)
        {
            List<int> toClear = new List<int>();

            DALVEREX.Genamo.Extents2d ext=new DALVEREX.Genamo.Extents2d();
            foreach (Bridge2Geometry g in cluster.geometries)
               ext.Append(g.Extents);

            BridgePolyDistanceLookup distanceLookup = new BridgePolyDistanceLookup(ext);
            DALVEREX.Genamo.Poly2d basePoly = toAppend[0].Poly;
            toAppend[0].Used = true;
            toClear.Add(0);
            distanceLookup.Add(basePoly);

            int iterations = toAppend.Count;
            int iterId = 1;

            int id;
            double distance;
            while (distanceLookup.FindClosestUnused(toAppend, out id, out distance))
            {
                DALVEREX.DORROTRA.CoreAPI.SetProgress(((double)iterId / (double)iterations), iterId + ad.ajm.dox() + iterations);
                ++iterId;
                if (DALVEREX.DORROTRA.CoreAPI.IsEscapeDown())
                    break;

                // The geometry is marked used before the join, so a failed join leaves the base
                // unchanged without offering this geometry again.
                toAppend[id].Used = true;
                toClear.Add(id);
                var merged = FindAutoBridgePosition(basePoly, toAppend[id], bridgeWidth, distance, distanceLookup, mac.MaxToolDiameter * 0.5, toolOptimization, ref toCloseErrorCount);
                if (merged != null)
                {
                    basePoly = merged;
                } 
            }

            DALVEREX.DORROTRA.CoreAPI.SetProgress(0);

            // With testDist 100000 the scan step exceeds half of any arc under 200000 long, so
            // only each arc's middle and ends are tested. The retry with 2 also scans inside each
            // edge in steps of 2 units.
            DALVEREX.Genamo.Point2d lp = CalculateMultiAutoLeadPoint(basePoly, lead, 100000); // Large value. Cut of too large because small radius tool would collide with everything outside when inside open.
            bool dummypart = false;
            if (lp == null )
            {
                lp = CalculateMultiAutoLeadPoint(basePoly, lead, 2);
                if (lp == null)
                {
                    lp = basePoly.Arc(0).MidPoint;
                            dummypart = true;
                            leadPlaceErrorCount += 1;
                            // De invalidate clearable polys
                            foreach (int clr in toClear)
                            {
                                toAppend[clr].Used = false;
                            }
                }
            }

            if (!dummypart)
            {
                PartPoly pp;
                var np=MakePart(basePoly, lp, compensation, lead, out pp);
                TransferQualities(np.Data as EntityPart,toAppend, mac.ToolDiameter*0.5);
            }
        }

        /// <summary>
        /// Returns the first point where the lead does not collide, or null. Arcs are tried longest
        /// first: the middle, the start and the end, then points stepping testDist outward from the
        /// middle alternately toward start and end. Those points stay more than the largest tool
        /// radius from either end. For example, an arc 20 long with tool diameter 4 and testDist 2
        /// has limits 0.1 and 0.9 and is tested at 0.4, 0.6, 0.3, 0.7, 0.2 and 0.8.
        /// </summary>
        private DALVEREX.Genamo.Point2d CalculateMultiAutoLeadPoint(DALVEREX.Genamo.Poly2d basePoly, Lead lead, double testDist)
        {
            if (leadCollision == null)
                leadCollision = new CollisionLeadDetection();
            double totLength = basePoly.Length;

            List<ParamArc> idxs = new List<ParamArc>();
            double start = 0;
            foreach (var c in basePoly)
            {
                double param2 = start + c.Length / totLength;
                ParamArc pa = new ParamArc();
                pa.PolyParam1 = start;
                pa.PolyParam2 = param2;
                pa.Arc = c;
                start = param2;
                idxs.Add(pa);
            }

            idxs.Sort((a, b) => { return -a.Arc.Length.CompareTo(b.Arc.Length); });

            foreach (var ai in idxs)
            {
                double paraline = DALVEREX.Genamo.Calc.Map(0.5, 0, 1, ai.PolyParam1, ai.PolyParam2);
                // test middle first
                if (!leadCollision.Collide(lead, basePoly,paraline))
                    return basePoly.Eval(paraline);
		        // test start and end
		        if (!leadCollision.Collide(lead, basePoly,ai.PolyParam1))
			        return basePoly.Eval(ai.PolyParam1);
		        if (!leadCollision.Collide(lead, basePoly,ai.PolyParam2))
			        return basePoly.Eval(ai.PolyParam2);

                double arclength = ai.Arc.Length;
                // Arcs under 0.01 long get only the middle and end tests.
                double offparam = testDist / arclength;
                // test various places into the edge
                if (arclength < 0.01)
                    continue;

                double startfrac = mac.MaxToolDiameter * 0.5 / arclength;
                double endfrac = 1 - mac.MaxToolDiameter * 0.5 / arclength;
                double increment = offparam;
                for (double d = increment; 0.5 - d > startfrac || 0.5 + d < endfrac; d += increment)
                {
                    
                    double pos = 0.5 -d;
                    double param =DALVEREX.Genamo.Calc.Map(pos, 0, 1, ai.PolyParam1,ai.PolyParam2);
                    if (pos > startfrac && !leadCollision.Collide(lead, basePoly,param))
                        return basePoly.Eval(param);

                    pos = 0.5 + d;
                    param = DALVEREX.Genamo.Calc.Map(pos, 0, 1, ai.PolyParam1, ai.PolyParam2);
                    if (pos < endfrac && !leadCollision.Collide(lead, basePoly, param))
                        return basePoly.Eval(param);
                }
            }

            return null;
        }


        /// <summary>
        /// Scans linearly for the unused geometry with the smallest PolyPoly distance to from. Ties
        /// keep the earlier index, and false means none is unused.
        /// </summary>
        bool FindClosestUnusedPoly(DALVEREX.Genamo.Poly2d from, List<Bridge2Geometry> geometries, out int mergeIndex)
        {
            mergeIndex = -1;
            if (geometries.Count <= 0) return false;
            double mindist = double.MaxValue;
            int minIdx = -1;
            for (int i = 0; i < geometries.Count; i++)
            {
                if (geometries[i].Used)
                    continue;
                double d = DALVEREX.Genamo.Distance2d.PolyPoly(geometries[i].Poly, from, false);
                if (d < mindist)
                {
                    mindist = d;
                    minIdx = i;
                }
            }
            mergeIndex = minIdx;
            return mergeIndex >= 0;
        }

        /// <summary>
        /// Returns the first unused geometry's index, whatever its distance.
        /// </summary>
        bool StupidFindClosestUnusedPoly(DALVEREX.Genamo.Poly2d from, List<Bridge2Geometry> geometries, out int mergeIndex)
        {
            mergeIndex = -1;
            if (geometries.Count <= 0) return false;

            for (int i = 0; i < geometries.Count; i++)
            {
                if (geometries[i].Used)
                    continue;
                mergeIndex = i;
                return true;
            }


            return false;
        }
    }
}
