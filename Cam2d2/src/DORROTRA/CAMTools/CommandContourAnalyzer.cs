/*
 * Checks selected curves for contour defects and shows the results as coloured point markers. Each
 * run toggles. If the marker insert from the previous run is still in the drawing, it is erased
 * and the command ends. Otherwise GetArcs breaks the curves into Arc2d segments, a spatial grid
 * indexes them, and each segment is compared with its near neighbours. Endpoints not shared with
 * exactly one other endpoint become red points, and crossings or touches away from a segment's own
 * ends become yellow points. The points go into a new block inserted at the origin, whose node
 * ContourInsert keeps for the next run.
 */
using System.Collections.Generic;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    class CommandContourAnalyzer : IUserCommand
    {
        /// <summary>
        /// Static, so it outlives the command object and every instance shares it. When it is not
        /// null, markers from an earlier run may still be shown, and Execute removes them instead
        /// of analysing.
        /// </summary>
        private static LinkListNode<Entity> ContourInsert = null;

        #region IUserCommand Members

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ContourAnalyzer;
            unique_id = ad.ajm.rui();
        }

        public void Execute()
        {
            if (CoreAPI.clu(ad.ajm.jya()))
            {
                 Drawing drw = CoreAPI.GetDrawingOrExcept();

                // A second run removes the markers: when the stored insert is still in the
                // drawing, it is erased, anonymous blocks are purged and the run ends. If the
                // insert is gone or erasing throws, the field is cleared and a fresh analysis
                // follows.
                if (ContourInsert != null)
                {
                    if (drw.Contains(ContourInsert))
                    {
                        try
                        {
                            drw.EraseEntity(ContourInsert);
                            CommandPurge.Apply(drw, PurgeFlags.AnonymousBlocks, true);
                            ContourInsert = null;
                            return;
                        }
                        catch
                        {
                            ContourInsert = null;
                        }
                    }
                    ContourInsert = null;
                }

                InputSelect input_select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.SelectAll);
                input_select.Filter += delegate (Entity e)
                {
                    if (e is EntityPoly || e is EntityArc || e is EntityLine || e is EntityCircle || e is EntityEllipse)
                        return true;
                    return false;
                };
                if (input_select.Activate() == InputResult.OK)
                {
                    if (input_select.SelectedEntites.Count > 0)
                    {
                        List<Arc2d> origarcs = GetArcs(input_select.SelectedEntites);
                        // Above 5000 segments the user is asked to select again with the Reselect
                        // style. Cancelling or an empty selection ends the command, and the new
                        // selection is analysed whatever its segment count.
                        if (origarcs.Count > 5000)
                        {
                            input_select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
                            input_select.Filter += delegate (Entity e)
                            {
                                if (e is EntityPoly || e is EntityArc || e is EntityLine || e is EntityCircle || e is EntityEllipse)
                                    return true;
                                return false;
                            };
                            if (input_select.Activate() != InputResult.OK || input_select.SelectedEntites.Count <= 0)
                                return;
                            origarcs = GetArcs(input_select.SelectedEntites);
                        }
                        Extents2d ext = new Extents2d();
                        foreach (Arc2d a in origarcs)
                        {
                            ext.Append(a.Extents);
                        }
                        // Growing the bounds by 1.0 keeps segments on the border inside the 100 by
                        // 100 cell grid, so each segment below only has to be tested against grid
                        // neighbours.
                        ext.Offset(1.0);
                        GeometryGrid2d<Arc2d> arcgrid = new GeometryGrid2d<Arc2d>(ext, 100, 100);
                        foreach (Arc2d a in origarcs)
                        {
                            arcgrid.Add(a);
                        }

                        int touchcount = 0;
                        // Two points closer than touchtol count as the same point. touchcount is
                        // the number of markers placed and is reported as the error count.
                        double touchtol = 0.0001;

                        List<EntityPoint> eps = new List<EntityPoint>();
                        for (int j = 0; j < origarcs.Count; j++)
                        {
                            // Progress is the fraction of segments done, e.g. 250 of 1000 gives
                            // 0.25; DoEvents keeps the window responsive during a long scan.
                            CoreAPI.SetProgress(j / (double)origarcs.Count);
                            System.Windows.Forms.Application.DoEvents();
                            int startcount = 0;
                            int endcount = 0;
                            Point2d ipt1 = null;
                            Point2d ipt2 = null;
                            Arc2d a1 = origarcs[j];
                            Extents2d ext2 = a1.Extents;
                            // The query box is widened slightly more than touchtol so the grid
                            // still returns a neighbour whose endpoint lies just within tolerance
                            // of a1.
                            ext2.Offset(touchtol*1.001);
                            foreach (Arc2d a2 in arcgrid.Collect(ext2))
                            {
                                if (a2 != a1)
                                {
                                    // startcount and endcount count the other endpoints that
                                    // coincide with a1's start and end. In a clean chain each end
                                    // meets exactly one other end, giving 1. A dangling end gives
                                    // 0 and a junction of three segments gives 2, and both are
                                    // marked red below.
                                    if (a1.Start.Distance(a2.Start) < touchtol)
                                    {
                                        startcount++;
                                    }
                                    if (a1.Start.Distance(a2.End) < touchtol)
                                    {
                                        startcount++;
                                    }
                                    if (a1.End.Distance(a2.Start) < touchtol)
                                    {
                                        endcount++;
                                    }
                                    if (a1.End.Distance(a2.End) < touchtol)
                                    {
                                        endcount++;
                                    }

                                    Point2d p1;
                                    Point2d p2;
                                    // An intersection counts as a crossing only when it lies away
                                    // from both ends of a1, so ordinary joins at endpoints are
                                    // ignored. ipt1 and ipt2 keep only the last such points found
                                    // over all neighbours.
                                    int k = Intersect2d.ArcArc(a2, a1, out p1, out p2);
                                    if (k >= 1)
                                    {
                                        if (a1.Start.Distance(p1) > touchtol && a1.End.Distance(p1) >= touchtol)
                                            ipt1 = p1;
                                        if (k >= 2)
                                        {

                                            if (a1.Start.Distance(p2) > touchtol && a1.End.Distance(p2) >= touchtol)
                                                ipt2 = p2;
                                        }
                                    }
                                    else
                                    {
                                        // Without an intersection, a1's start or end lying on a2
                                        // within tolerance but away from a2's ends is a touch,
                                        // such as a T-joint, and is marked yellow.
                                        if (a2.Distance(a1.Start) < touchtol && a1.Start.Distance(a2.Start) > touchtol && a1.Start.Distance(a2.End) > touchtol)
                                        {
                                            ipt1 = a1.Start;
                                        }
                                        if (a2.Distance(a1.End) < touchtol && a1.End.Distance(a2.Start) > touchtol && a1.End.Distance(a2.End) > touchtol)
                                        {
                                            ipt2 = a1.End;
                                        }
                                    }
                                }
                            }
                            // A lone open line has 0 matches at both ends, so it adds two red
                            // markers and two to touchcount.
                            if (startcount != 1)
                            {
                                EntityPoint ep = new EntityPoint(a1.Start.x, a1.Start.y);
                                ep.Color = CadColor.Red;
                                eps.Add(ep);
                                touchcount++;
                            }
                            if (endcount != 1)
                            {
                                EntityPoint ep = new EntityPoint(a1.End.x, a1.End.y);
                                ep.Color = CadColor.Red;
                                eps.Add(ep);
                                touchcount++;
                            }
                            if (ipt1 != null)
                            {
                                EntityPoint ep = new EntityPoint(ipt1.x, ipt1.y);
                                ep.Color = CadColor.Yellow;
                                eps.Add(ep);
                                touchcount++;
                            }
                            if (ipt2 != null)
                            {
                                EntityPoint ep = new EntityPoint(ipt2.x, ipt2.y);
                                ep.Color = CadColor.Yellow;
                                eps.Add(ep);
                                touchcount++;
                            }
                        }

                        if (touchcount == 0)
                        {
                            CoreAPI.EchoLine(LTF.NoErrorsFound);
                        }
                        else
                        {
                            CoreAPI.EchoLine( touchcount.ToString() + ad.ajm.dne() + LTF.errorsFound);
                            // The markers are gathered in a new block inserted at (0,0) with no
                            // rotation and unit scale, so each point shows at its own world
                            // position and the whole set can be erased as one entity.
                            BlockDefinition bld = new BlockDefinition(ad.ajm.ffg());
                            LinkListNode<BlockDefinition> insertnode = drw.AddBlock(bld);
                            foreach (EntityPoint ep in eps)
                            {
                                drw.AddEntity(insertnode, ep);
                            }
                            EntityInsert ei = new EntityInsert(insertnode, new Point2d(0.0, 0.0), 0.0, 1.0, 1.0);
                            ContourInsert = CoreAPI.AddEntity(drw, ei);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Turns each selected entity into a region with ToRegion(0.001) and returns the segments
        /// of every polygon as one flat list, in selection order and polygon order.
        /// </summary>
        private List<Arc2d> GetArcs(List<LinkListNode<Entity>> sel)
        {
            List<Arc2d> origarcs = new List<Arc2d>();
            foreach (LinkListNode<Entity> n in sel)
            {
                PolyList2d pls = n.Data.ToRegion(0.001).Polys;
                foreach (Poly2d p in pls)
                {
                    foreach (Arc2d a in p)
                    {
                        origarcs.Add(a);
                    }
                }
            }
            return origarcs;
        }
        #endregion
    }
}
