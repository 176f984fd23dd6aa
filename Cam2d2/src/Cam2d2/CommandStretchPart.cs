/*
 * Lets the user stretch flat parts by dragging the outline points that fall inside a drawn window.
 * StretchPart shows yellow grip markers on every part that is not 3D5X, then takes a window and
 * part selection. Each chosen part is swapped for a fresh copy, and the grips inside the window
 * are gathered per outline. It then asks for a base point and a target, moves those grips in
 * part-local coordinates, remaps each contour cut's parametric range onto the new outline and
 * moves prep points inside the window. Last it rebuilds Original, bevel info and caches. The
 * offset helpers follow the same copy, replace, edit and refresh sequence.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
    /// <summary>
    /// Command entry point: Execute runs the stretch, and GetCommandInfo reports the menu name and
    /// unique id.
    /// </summary>
    class CommandStretchPart : IUserCommand
    {
        public void Execute()
        {
            // Returns without doing anything unless CoreAPI.clu accepts the value from
            // ad.ajm.ksa().
            if (!CoreAPI.clu(ad.ajm.ksa()))
            {
                return;
            }
            StretchPart();
        }

        /// <summary>
        /// Sets only name and unique_id; shortkey is passed by ref and left as the caller gave it.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.StretchPart;
            unique_id = ad.ajm.sdu();
        }


        /// <summary>
        /// Every exit path erases the temporary grip markers; the early returns after a selection
        /// do so before returning.
        /// </summary>
        private void StretchPart()
        {
            Drawing drawing = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            List<LinkListNode<Entity>> SelectionEntities = new List<LinkListNode<Entity>>();

            // Preview markers are only drawn, never edited; SelectionEntities keeps their nodes so
            // they can be erased later.
            foreach (LinkListNode<Entity> p in CamAPI.FindAllParts(false))
            {
                var part = p.Data as EntityPart;
                if (!part.Is3D5X())
                {
                    var grips = GetGrips(part);
                    foreach (var g in grips)
                    {
                        SelectionEntities.Add(CadAPI.AddPoint(g, CadColor.Yellow));
                    }
                }
            }
            CoreAPI.Redraw();

            var par_select = new StretchPartSelect();

            // Accepts parts that are neither void nor 3D5X, plus any EntityPoint such as the
            // yellow markers added above; all other entities are rejected.
            par_select.Filter += delegate (Entity e)
            {
                if (e is EntityPart)
                {
                    EntityPart p = e as EntityPart;
                    if (p.Part.Part.VoidPart)
                        return false;
                    if (p.Is3D5X())
                        return false;
                    return true;
                }
                if (e is EntityPoint)
                    return true;

                return false;

            };


            par_select.DeselectObjectAfter = true;
            bool any = false;
            Dictionary<EntityPoly, Pair<EntityPart, int>> found_s = new Dictionary<EntityPoly, Pair<EntityPart, int>>();
            Dictionary<EntityPoly, EntityCircle> circlecapably = new Dictionary<EntityPoly, EntityCircle>();
            if (par_select.Activate() == InputResult.OK)
            {
                // No window was drawn, so there is no region in which to pick grips.
                if (par_select.LastGeometry == null)
                {
                    CoreAPI.CurrentDrawing.EraseEntities(SelectionEntities);
                    return;
                }
                var poly = new Poly2d(par_select.LastGeometry);
                poly.Closed = true;
                // The window is closed into a polygon, and one with fewer than two edges cannot
                // enclose any grip.
                if (poly.EdgeCount < 2)
                {
                    CoreAPI.CurrentDrawing.EraseEntities(SelectionEntities);
                    return;
                }

                List<List<Grip>> gl = new List<List<Grip>>();
                List<EntityPoly> edit_polylines = new List<EntityPoly>();
                List<EntityPart> edit_parts = new List<EntityPart>();
                List<Pair<EntityPart, int>> found_p = new List<Pair<EntityPart, int>>();
                // Selected markers are skipped; only parts are processed.
                foreach (var p in par_select.SelectedEntites)
                {
                    if (!(p.Data is EntityPoint))
                    {
                        // The copy replaces the selected node in the drawing, so every later edit,
                        // prep-point lookup and outline index refers to the copy.
                        EntityPart copyp = FullCopyPart(p);
                        CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, p, copyp);
                        found_p.AddRange(FindPrepPoint(copyp));
                        // GetPolys returns outlines in drawing coordinates in Geometry order, so i
                        // is also the geometry index stored in found_s.
                        var polys = GetPolys(copyp);
                        bool partsel = false;
                        for (int i = 0; i < polys.Count; i++)
                        {
                            var poly_e = polys[i];
                            var l = new List<Grip>();
                            // A near-circular outline (tolerance 0.9999) is stretched as an
                            // EntityCircle, so its grips are the circle's grips; the circle is
                            // kept for the preview and for the final recompute.
                            if (poly_e.Poly.IsCircular(out Circle2d cc, 0.9999))
                            {
                                var cd = new EntityCircle(cc);
                                cd.GetGripPoints(l);
                                circlecapably[poly_e] = cd;
                            }
                            else
                            {
                                poly_e.GetGripPoints(l);
                            }
                            var filtered_grips = new List<Grip>();
                            foreach (Grip g in l)
                            {
                                // The tag links each grip back to its outline, and only grips
                                // inside the window are kept.
                                g.Tag = poly_e;
                                if (poly.Contains(g))
                                {
                                    filtered_grips.Add(g);
                                    partsel = true;
                                    any = true;
                                }
                            }
                            // gl and edit_polylines are parallel lists indexed across all selected
                            // parts; an outline with no grip inside still gets an empty entry so
                            // the indices stay aligned.
                            gl.Add(filtered_grips);
                            edit_polylines.Add(poly_e);
                            found_s[poly_e] = new Pair<EntityPart, int>(copyp, i);
                        }
                        // Only parts with at least one grip inside the window are snapshotted and
                        // refreshed at the end.
                        if (partsel)
                        {
                            edit_parts.Add(copyp);
                        }

                    }
                }

                // Snapshot of each edited part's outlines before the stretch; UpdateCutting needs
                // the old shape to translate cut parameters onto the new one.
                Dictionary<EntityPart, List<PartPoly>> old_parts = new Dictionary<EntityPart, List<PartPoly>>();
                foreach (EntityPart p in edit_parts)
                {
                    //save old part
                    old_parts[p] = new List<PartPoly>();
                    foreach (PartPoly pl in p.Part.Part.Geometry)
                        old_parts[p].Add(new PartPoly(pl, true));
                }
                // Markers are removed before the base point prompt, so they do not remain on
                // screen during the drag.
                CoreAPI.CurrentDrawing.EraseEntities(SelectionEntities);
                if (!any)
                {
                    return;
                }

                // The base point also becomes the drawing's last point, for later prompts that use
                // it.
                if (CoreAPI.GetPoint(out Point2d basePoint, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
                {
                    drawing.Variables.LastPoint = basePoint;
                    var sp = new InputStretchPart(edit_polylines, gl, basePoint, circlecapably);
                    if (sp.Activate() == InputResult.OK)
                    {
                        // The drag vector is in drawing coordinates; vv rotates it into each
                        // part's local frame through the inverse of the part matrix.
                        var v = sp.SelectedPoint - basePoint;
                        for (int i = 0; i < edit_polylines.Count; i++)
                        {
                            // Outlines whose grips all lie outside the window keep their geometry
                            // and cuts.
                            if (gl[i].Count > 0)
                            {
                                var t = found_s[edit_polylines[i]];
                                var p = t.First;
                                var vv = new Vector2d(v);
                                vv.Transform(p.Matrix.Inverse);
                                var index = t.Second;
                                var part = p.Part.Part;
                                var parentcircle = (EntityCircle)null;
                                if (circlecapably.ContainsKey(edit_polylines[i]))
                                {
                                    parentcircle = circlecapably[edit_polylines[i]];
                                }

                                // The outline is rebuilt in local coordinates; the inverse matrix
                                // is passed so the circle branch can move between drawing and
                                // local frames.
                                part.Geometry[index] = ComputeStretchPolyFromGrips(part.Geometry[index],
                                gl[i], new Vector2d(vv), parentcircle, p.Matrix.Inverse);
                                UpdateCutting(p, old_parts[p][index], part.Geometry[index], index);
                                // Prep points of this part move by vv only if their drawing-space
                                // position lies inside the window, tested after applying the part
                                // matrix.
                                foreach (var x in found_p)
                                {
                                    if (x.First != p)
                                        continue;
                                    Point2d tmp = new Point2d((x.First.Part.OperationsGet(x.Second) as PrepPoint).Pos);
                                    tmp.Transform(x.First.Matrix);
                                    if (poly.Contains(tmp))
                                    {
                                        Point2d pt = (p.Part.OperationsGet(x.Second) as PrepPoint).Pos;
                                        pt.Translate(vv);
                                        (p.Part.OperationsGet(x.Second) as PrepPoint).Pos = pt;
                                    }
                                }
                                // A part's points move once, however many of its outlines are stretched.
                                found_p.RemoveAll(x => x.First == p);
                            }
                        }
                    }

                }
                // This refresh runs even if the base point or drag was cancelled, so Original,
                // bevel data and all three cache levels match Geometry.
                foreach (EntityPart p in edit_parts)
                {
                    p.Part.Part.Original.Clear();
                    foreach (PartPoly pl in p.Part.Part.Geometry)
                        p.Part.Part.Original.Add(pl.ToPoly());
                    UpdateBevelInfo(p);
                    p.Uncache();
                    p.Part.Uncache();
                    p.Part.Part.Uncache();
                }
            }
            else
                CoreAPI.CurrentDrawing.EraseEntities(SelectionEntities);


            CoreAPI.Redraw();
        }

        /// <summary>
        /// Offsets the outlines chosen by SelectForOffset: each distinct part node is copied and
        /// replaced first, then the outlines are offset using the angles in rects.
        /// </summary>
        private void OffsetRectangles(Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> off, Dictionary<EntityPoly, double> rects, double offset)
        {
            List<EntityPart> edit_parts = new List<EntityPart>();

            //prepare list of indexes of parts, and replace, change the index
            var lines = new Set<LinkListNode<Entity>>();
            // Several outlines can belong to one part; the set makes each part get copied once.
            foreach (var dra in off.Values)
            {
                lines.Add(dra.First);
            }

            foreach (var dra in lines)
            {
                var part = dra;
                EntityPart copyp = FullCopyPart(dra);
                edit_parts.Add(copyp);
                var ret = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, dra, copyp);
                // Pairs that point at the replaced node are redirected to the node that
                // ReplaceEntity returns, so the loop below edits the copy.
                foreach (var two in off.Values)
                {
                    if (two.First == part)
                    {
                        two.First = ret;
                    }
                }
            }

            foreach (var p in off)
            {
                EntityPart part = p.Value.First.Data as EntityPart;
                var index = p.Value.Second;
                var pm = part.Part.Part;
                // Keeps the outline before the offset so UpdateCutting can remap cut parameters
                // from it.
                var old = new PartPoly(pm.Geometry[index], true);
                var poly_e = p.Key;
                var angle = rects[poly_e];
                pm.Geometry[index] = ComputeOffset(pm.Geometry[index], offset,
                                angle, part.Matrix);
                UpdateCutting(part, old, pm.Geometry[index], index);
            }
            foreach (EntityPart p in edit_parts)
            {
                p.Part.Part.Original.Clear();
                foreach (PartPoly pl in p.Part.Part.Geometry)
                    p.Part.Part.Original.Add(pl.ToPoly());
                UpdateBevelInfo(p);
                p.Uncache();
                p.Part.Uncache();
                p.Part.Part.Uncache();
            }
        }
        /// <summary>
        /// Offsets one outline with arc-filled gaps; the third Offset argument is ten times the
        /// distance, e.g. 2.5 for an offset of -0.25.
        /// </summary>
        private PartPoly ComputeOffset(PartPoly pp, double offset, double ang, Matrix2d m)
        {
            var p = pp.ToPoly();

            var pout = p.Offset(offset, OffsetGapType.Arc, Math.Abs(offset * 10));
            // An offset that adds or removes nodes cannot be mapped node by node onto the
            // PartPoly, so the user is told and the outline is returned unchanged.
            if (pp.NodeCount != pout.NodeCount)
            {
                MessageBox.Show(LTF.NotPossible);
                return pp;
            }

            // Only coordinates and bulges are copied into a copy of the original, so the other
            // per-node data of the PartPoly stays as it was.
            var r = new PartPoly(pp, true);
            for (int i = 0; i < r.NodeCount; i++)
            {
                r[i].x = pout[i].x;
                r[i].y = pout[i].y;
                r[i].Bulge = pout[i].Bulge;
            }
            return r;
        }
        /// <summary>
        /// Shows a yellow region for every outline of every part that is not 3D5X and lets the user
        /// pick regions. It fills rects with each outline's AlignMER angle whether or not that
        /// outline is picked. It returns only the picked outlines, each mapped to its part node and
        /// geometry index.
        /// </summary>
        private Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> SelectForOffset(Dictionary<EntityPoly, double> rects)
        {
            Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> inputMap
                = new Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>>();
            Dictionary<Region2d, EntityPoly> selections = new Dictionary<Region2d, EntityPoly>();
            List<Region2d> regions = new List<Region2d>();
            var sampleEntities = new List<LinkListNode<Entity>>();

            foreach (LinkListNode<Entity> p in CamAPI.FindAllParts(false))
            {
                var part = p.Data as EntityPart;
                if (!part.Is3D5X())
                {
                    var polys = GetPolys(part);
                    for (int i = 0; i < polys.Count; i++)
                    {
                        var poly_e = polys[i];
                        var poly = new Poly2d(poly_e.Poly);
                        var alignAngle = Calc.AlignMER(poly);
                        poly.Rotate(-alignAngle);


                        // The region doubles as the dictionary key, so each region picked in
                        // SelectRegions leads back to its outline.
                        Region2d r = new Region2d(new Poly2d[] { poly_e.ToPoly() });
                        sampleEntities.AddRange(CadAPI.AddRegion(r, CadColor.Yellow));
                        selections[r] = poly_e;
                        regions.Add(r);
                        rects[poly_e] = alignAngle;
                        inputMap[poly_e] = new Pair<LinkListNode<Entity>, int>(p, i);
                    }
                }
            }


            Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> ret
                = new Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>>();
            if (CamAPI.SelectRegions(regions, out List<Region2d> polyOut, false, LTF.SelectObjects, null) == InputResult.OK)
            {
                foreach (Region2d r in polyOut)
                {
                    var poly_e = selections[r];
                    ret[poly_e] = inputMap[poly_e];
                }
            }

            // The preview regions are erased whether the selection succeeded or was cancelled.
            CoreAPI.CurrentDrawing.EraseEntities(sampleEntities);



            return ret;
        }
        /// <summary>
        /// Collects the operation indices of every PrepPoint in the part, each paired with the
        /// part; an empty list means none.
        /// </summary>
        private List<Pair<EntityPart, int>> FindPrepPoint(EntityPart prt)
        {
            var ret = new List<Pair<EntityPart, int>>();
            for (int g = 0; g < prt.Part.OperationsCount; g++)
            {
                if (prt.Part.OperationsGet(g) is PrepPoint pp)
                {
                    ret.Add(new Pair<EntityPart, int>(prt, g));
                }
            }
            return ret;
        }
        /// <summary>
        /// Updates the contour cuts that use outline idx so their start and span refer to the same
        /// places on the stretched outline.
        /// </summary>
        private void UpdateCutting(EntityPart prt, PartPoly old, PartPoly pp, int idx)
        {
            var part = prt.Part;
            for (int i = 0; i < part.OperationsCount; i++)
            {
                var op = part.OperationsGet(i);
                if ((op is PrepCut op_cut))
                {
                    if (op_cut.Source == CuttingSource.Contour && op_cut.Index == idx)
                    {
                        var co = op as PrepCut;
                        // The old end is wrapped into 0..1 before remapping, e.g. start 0.9 with
                        // length 0.3 gives 1.2, which becomes 0.2, and start 0.1 with length -0.4
                        // gives 0.7.
                        var end = co.Start + co.ParametricLength;
                        while (end < 0)
                            end += 1;
                        while (end > 1)
                            end -= 1;
                        co.Start = RemapPar(co.Start, old, pp);
                        // A full-loop cut (length exactly 1 or -1) keeps its length, and only its
                        // start moves.
                        if (Math.Abs(co.ParametricLength) != 1)
                        {

                            end = RemapPar(end, old, pp);
                            var par = GetParams(co.Start, co.ParametricLength > 0, end);
                            // GetParams never returns more than one turn, so a cut that spanned
                            // more than a full loop gets that extra turn back, e.g. a remapped 0.3
                            // for an old length of 1.3 becomes 1.3.
                            if (co.ParametricLength > 1 && par < 1)
                                par += 1;
                            else if (co.ParametricLength < -1 && par > -1)
                                par -= 1;
                            co.ParametricLength = par;
                        }



                    }
                }
            }



        }
        /// <summary>
        /// Refreshes each cut's bevelinfo, one entry per edge of the cut's range holding the edge's
        /// start parameter and bevel type.
        /// </summary>
        private void UpdateBevelInfo(EntityPart part)
        {
            for (int i = 0; i < part.Part.OperationsCount; i++)
            {
                var op = part.Part.OperationsGet(i);
                if (op is PrepCut op_cut)
                {

                    // Maps the cut's BevelMode to a BevelEnum; any other mode stays None.
                    var be = BevelEnum.None;
                    if (op_cut.bevel == BevelMode.None)
                    {
                        be = BevelEnum.Straight;
                    }
                    else if (op_cut.bevel == BevelMode.DeprecatedTop)
                    {
                        be = BevelEnum.Top;
                    }
                    else if (op_cut.bevel == BevelMode.DeprecatedBottom)
                    {
                        be = BevelEnum.Bottom;
                    }
                    else if (op_cut.bevel == BevelMode.Directional)
                    {
                        be = BevelEnum.Directional;

                    }
                    // The sub-poly covers only the part of the outline that this cut runs over,
                    // from its start along its parametric length.
                    var poly = op_cut.GetPoly().SubPoly(op_cut.Start, op_cut.ParametricLength);
                    // When the entry count no longer matches the edge count, CalcBevEnum is
                    // applied to the sub-poly and the list is rebuilt from the edges' own
                    // BevelEnum values.
                    if (op_cut.bevelinfo.Count != poly.EdgeCount)
                    {
                        PrepCut.CalcBevEnum(poly, op_cut.bevelinfo);
                        op_cut.bevelinfo.Clear();
                        for (int c = 0; c < poly.EdgeCount; c++)
                        {
                            op_cut.bevelinfo.Add(new Pair<double, BevelEnum>(poly.Param(poly[c]), poly[c].BevelEnum));
                        }
                    }
                    else if (op_cut.bevelinfo.Count != poly.EdgeCount && op_cut.bevelinfo.Count == 1)
                    {
                        var save_bev = op_cut.bevelinfo[0].Second;
                        op_cut.bevelinfo.Clear();
                        for (int c = 0; c < poly.EdgeCount; c++)
                        {
                            op_cut.bevelinfo.Add(new Pair<double, BevelEnum>(poly.Param(poly[c]), save_bev));
                        }
                    }
                    else if (op_cut.bevelinfo.Count != poly.EdgeCount)
                    {

                        op_cut.bevelinfo.Clear();
                        for (int c = 0; c < poly.EdgeCount; c++)
                        {
                            op_cut.bevelinfo.Add(new Pair<double, BevelEnum>(poly.Param(poly[c]), be));
                        }
                    }
                    else if (op_cut.bevelinfo.Count == poly.EdgeCount)
                    {
                        // When the counts match, the bevel types are kept and only each entry's
                        // parameter is moved to its edge's new start.
                        for (int c = 0; c < poly.EdgeCount; c++)
                        {
                            op_cut.bevelinfo[c].First = poly.Param(poly[c]);
                        }
                    }
                }
            }
        }
        #region STRETCH


        /// <summary>
        /// Maps a parameter (a fraction of total length) on old to the same edge and in-edge
        /// fraction on pp. For example, edges of 2, 3 and 5 (total 10) with start 0.35 give edge 1
        /// at 0.5. If no edge reaches start, the end of the last edge is used.
        /// </summary>
        private double RemapPar(double start, PartPoly old, PartPoly pp)
        {
            var l = old.Length;

            var idx = old.EdgeCount - 1;
            var par_idx = 1.0;

            var c = 0.0;
            for (int i = 0; i < old.EdgeCount; i++)
            {
                var arc = old.Arc(i);
                var d = (c + arc.Length) / l;
                if (d >= start)
                {

                    var diff = (d - start) * l;
                    var j = arc.Length - diff;
                    idx = i;
                    par_idx = j / arc.Length;

                    break;
                }
                c += arc.Length;
            }

            // Evaluates the new outline at the same edge index and in-edge fraction, then converts
            // that point back to a whole-outline parameter; pp must have at least as many edges as
            // old.
            var po = pp.Arc(idx).Eval(par_idx);
            return pp.Param(po);
        }
        /// <summary>
        /// Gives a signed span from start to end in the given direction, wrapping through 0.
        /// Forward from 0.8 to 0.2 gives 0.4, and backward from 0.2 to 0.8 gives -0.4. Equal values
        /// give a full turn, 1 or -1.
        /// </summary>
        private static double GetParams(double startpartop, bool forward, double endpartop)
        {
            var ret = 1.0;
            if (Calc.Equals(startpartop, endpartop))
            {
                ret = forward ? 1 : -1;
            }
            else if (endpartop > startpartop & forward)
            {
                ret = endpartop - startpartop;
            }
            else if (endpartop > startpartop && !forward)
            {
                ret = -(1 - (endpartop - startpartop));
            }
            else if (endpartop < startpartop & forward)
            {
                ret = (1 - ((startpartop) - endpartop));
            }
            else if (endpartop < startpartop && !forward)
            {
                ret = -(startpartop - endpartop);
            }

            return ret;
        }


        /// <summary>
        /// Builds a new entity, instance, definition and id from the given part, and a copy of each
        /// of its operations; the caller puts the result into the drawing in place of the original
        /// node.
        /// </summary>
        private EntityPart FullCopyPart(LinkListNode<Entity> workpart)
        {
            EntityPart part = workpart.Data as EntityPart;
            EntityPart ret = new EntityPart(part);
            ret.Part = new PartInstance(part.Part, true);
            ret.Part.Part = new PartDef(part.Part.Part);
            ret.Part.Part.Partid = new PartID(part.Part.Part.Partid);
            // A non-negative DBID is reset to -1 on the copy's id.
            if (ret.Part.Part.Partid.DBID >= 0)
            {
                ret.Part.Part.Partid.DBID = -1;
            }

            ret.Part.OperationsClear();

            foreach (PrepBase op in part.Part.Operations)
            {
                var v = op.Copy();
                ret.Part.OperationsAdd(v);
                // Each copied operation is pointed at the new definition, not the one it was
                // copied from.
                v.Part = ret.Part.Part;
            }
            return ret;
        }

        /// <summary>
        /// Grip IDs are read as edge i having start 2i, midpoint 2i+1 and end 2i+2; the end of one
        /// edge shares its ID with the start of the next.
        /// </summary>
        private PartPoly ComputeStretchPolyFromGrips(PartPoly poly, List<Grip> grips, Vector2d stretch,
            EntityCircle ec, Matrix2d m)
        {

            // With no nodes or no grips, the outline is returned unchanged.
            if (poly.NodeCount <= 0 || grips.Count <= 0) return poly;

            List<int> ids = new List<int>();
            foreach (var g in grips)
            {
                ids.Add(g.ID);
            }
            ids.Sort();
            //now we pick the type of stretch that makes up the arc
            if (ec != null)
            {
                // Here m is the inverse part matrix, so m.Inverse turns the local stretch back
                // into drawing coordinates, where ec lives; after the stretch, ec.Transform(m)
                // brings the circle into local coordinates.
                stretch.Transform(m.Inverse);
                ec.Stretch(grips, stretch);
                ec.Transform(m);
                var prevpoly = poly.ToPoly();
                //now compute the difference 
                var diff = ec.Circle.Center - prevpoly.Centroid;

                // The outline first moves so its centroid sits on the new center; then each edge's
                // start, midpoint and end are projected onto the new radius and the edge is refit
                // as a three-point arc.
                poly.Translate(diff.x, diff.y);

                for (int i = 0; i < poly.EdgeCount; i++)
                {
                    var po = poly.Arc(i);
                    var start = ec.Circle.Center.Polar(ec.Circle.Center.Angle(po.Start), ec.Circle.Radius);
                    var mid = ec.Circle.Center.Polar(ec.Circle.Center.Angle(po.MidPoint), ec.Circle.Radius);
                    var end = ec.Circle.Center.Polar(ec.Circle.Center.Angle(po.End), ec.Circle.Radius);
                    po = Arc2d.Create3p(start, mid, end);
                    poly[i].x = po.Start.x;
                    poly[i].y = po.Start.y;
                    poly[i].Bulge = po.Bulge;

                }

                return poly;
            }

            var arcs_count = poly.EdgeCount;
            var id_point = 0;
            var gripscount = ids.Count;
            for (int i = 0; i < arcs_count; i++)
            {
                //determine numbers of grips for arcs..
                var start = i * 2;
                var mid = start + 1;
                var end = start + 2;
                var po = poly.Arc(i);
                // ids is sorted, and id_point walks it once. A match on an end does not advance
                // id_point, so the same ID also counts as the next edge's start. For example, ids
                // {2, 3} give edge 0 the end flag 4 and edge 1 flags 1 and 2, which make 3.
                if (id_point < gripscount && (ids[id_point] <= end))
                {
                    //is a start one..
                    var stretchflags = 0;
                    if (ids[id_point] == start)
                    {
                        stretchflags |= 1;
                        id_point++;
                    }
                    if (id_point < gripscount && (ids[id_point] == mid))
                    {
                        stretchflags |= 2;
                        id_point++;
                    }
                    if (id_point < gripscount && (ids[id_point] == end))
                    {
                        stretchflags |= 4;
                    }
                    po = CreateStretchedPolyArc(po,
                        stretchflags, stretch
                        );

                }
                // Only the start point and bulge are written to node i; the edge's end position
                // comes from the next node's start.
                poly[i].x = po.Start.x;
                poly[i].y = po.Start.y;
                poly[i].Bulge = po.Bulge;
            }

            return poly;
        }
        /// <summary>
        /// Flag bits 1, 2 and 4 move the start, midpoint and end by the stretch vector; moving all
        /// three shifts the edge without changing its shape.
        /// </summary>
        private Arc2d CreateStretchedPolyArc(
            Arc2d source,
            int stretchflags,
            Vector2d stretch
            )
        {
            stretchflags &= 7;
            Arc2d ret;
            Point2d start_point = new Point2d(source.Start);
            Point2d mid_point = new Point2d(source.MidPoint);
            Point2d end_point = new Point2d(source.End);

            if ((stretchflags & 1) != 0)
            {
                start_point.Translate(stretch);
            }
            if ((stretchflags & 2) != 0)
            {
                mid_point.Translate(stretch);
            }
            if ((stretchflags & 4) != 0)
            {
                end_point.Translate(stretch);
            }

            if (source.Linear)
            {
                // A straight edge is rebuilt from its endpoints with bulge 0, so a moved midpoint
                // has no effect on it.
                ret = new Arc2d(start_point, end_point, 0);
            }
            else
            {
                // A curved edge is refit through the three points, so moving only its midpoint
                // changes its curvature.
                ret = Arc2d.Create3p(start_point, mid_point, end_point);
            }
            return ret;
        }
        /// <summary>
        /// Returns each outline in drawing coordinates, with list index i matching Geometry index
        /// i.
        /// </summary>
        private List<EntityPoly> GetPolys(EntityPart prt)
        {
            List<EntityPoly> ret = new List<EntityPoly>();
            for (int i = 0; i < prt.Part.Part.Geometry.Count; i++)
            {
                Poly2d p = prt.Part.Part.Geometry[i].ToPoly();
                p.Transform(prt.Matrix);
                EntityPoly ep = new EntityPoly(p);
                ret.Add(ep);
            }
            return ret;
        }
        /// <summary>
        /// Builds the preview marker points only: the center and four quadrants for a near-circular
        /// outline, otherwise the midpoint of each curved edge and each edge end, plus the start
        /// point of an open outline.
        /// </summary>
        private List<Point2d> GetGrips(EntityPart prt)
        {
            List<Point2d> l = new List<Point2d>();
            foreach (PartPoly pl in prt.Part.Part.Geometry)
            {
                Poly2d p = pl.ToPoly();
                p.Transform(prt.Matrix);

                if (p.IsCircular(out Circle2d circle, 0.9999))
                {
                    l.Add(circle.Center);
                    l.Add(circle.Quadrant(0));
                    l.Add(circle.Quadrant(1));
                    l.Add(circle.Quadrant(2));
                    l.Add(circle.Quadrant(3));
                    continue;
                }

                foreach (Arc2d a in p)
                {
                    if (!a.Linear)
                        l.Add(a.MidPoint);
                    l.Add(a.End);
                }
                if (!pl.Closed)
                {
                    l.Add(new Point2d(pl.Start));
                }
            }
            return l;

        }
        #endregion



    }






}
