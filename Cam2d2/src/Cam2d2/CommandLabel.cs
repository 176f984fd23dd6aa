/*
 * Edits labels and inkjet flags on parts through a non-modal LabelForm loop. First it gets the
 * material and machine and builds three maps once: each part's world region to its node, each
 * region's extents to the region, and each part node to the name of the sheet that holds it. The
 * form sets res to an action code: 1 and 2 switch inkjet on or off for chosen part objects, and 3
 * to 7 pick, remove, replace, insert, or create labels from existing texts. Each label edit first
 * copies the part entity and replaces it in the drawing, then changes the copy. Label positions
 * and angles are stored in part-local coordinates by applying the inverse of the part matrix.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    class CommandLabel : IUserCommand
    {
        /// <summary>
        /// One label as shown in the drawing. r is its text region in world coordinates and bb is
        /// that region's extents, used as a quick containment check. n is the owning part node and
        /// l is the label itself. FindLabels fills these.
        /// </summary>
        internal class SelLabel
        {
            public Region2d r;
            public Extents2d bb;
            public LinkListNode<Entity> n;
            public PartLabel l;
        }

        #region IUserCommand Members
        private Material2 mat;
        /// <summary>
        /// Filled by GetMatMac in Execute. Its LabelDirection and LabelHeight are read here, and it
        /// is passed to every GetLabelTextEntity call.
        /// </summary>
        private Machine2 mac;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Label;
            unique_id = ad.ajm.spc();
        }

        public void Execute()
        {
            if (!CamAPI.GetMatMac(out mat, out mac))
            {
                return;
            }

            var regs = new Dictionary<Region2d, LinkListNode<Entity>>();
            var boxes = new Dictionary<Extents2d, Region2d>();
            // These maps are built once, before any action, and every loop iteration reuses them.
            var dict = MapPartSheets(ref regs, ref boxes);
            var sp = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            // Only part entities that are not void parts can be selected.
            sp.Filter += delegate(Entity e)
            {
                if (!(e is EntityPart))
                {
                    return false;
                }
                if ((e as EntityPart).Part.Part.VoidPart)
                {
                    return false;
                }
                return true;
            };
            sp.Activate();
            // Each selected part is swapped for a copy of itself before the form opens.
            foreach (var p in sp.SelectedEntites)
            {
                var pp = p.Data as EntityPart;
                pp = (EntityPart)pp.Copy();
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, p, pp);
            }

            using (var d = new LabelForm(sp.SelectedEntites))
            {
                var id = new InputNonModalDialog(d);
                // The loop repeats while the dialog returns OK. Every branch resets res to 0, so
                // an OK with no new action lands in the final else and ends the loop, as does any
                // code outside 1 to 7.
                while (id.Activate() == InputResult.OK)
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    // Code 1 offers only objects that are not inkjet yet and marks the chosen ones
                    // as inkjet. Unlike the label branches, it changes the part in place without
                    // copying it.
                    if (d.res == 1)
                    {
                        //inkjet on
                        var l = SelectMultiplePartObjects(false);

                        foreach (var m in l)
                        {
                            var pp = m.Part.Data as EntityPart;
                            pp.Part.Part.OtherObjects[m.Index].IsInkjet = true;
                            pp.Part.Part.Uncache();
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        d.res = 0;
                    }
                    else if (d.res == 2)
                    {
                        //inkjet select
                        var l = SelectMultiplePartObjects(true);

                        foreach (var m in l)
                        {
                            var pp = m.Part.Data as EntityPart;
                            pp.Part.Part.OtherObjects[m.Index].IsInkjet = false;
                            pp.Part.Part.Uncache();
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        d.res = 0;
                    }
                    else if (d.res == 3)
                    {
                        //pick label
                        var l = FindLabels();
                        PickLabel(l, d);
                        d.res = 0;
                    }
                    else if (d.res == 4)
                    {
                        //remove
                        var l = FindLabels();
                        RemoveLabels(l);
                        d.res = 0;
                    }
                    else if (d.res == 5)
                    {
                        //replace
                        var l = FindLabels();
                        ReplaceLabels(l, dict,d);
                        d.res = 0;
                    }
                    else if (d.res == 6)
                    {
                        //insert
                        InsertLabel(regs, boxes, dict, d);
                        d.res = 0;
                    }
                    else if (d.res == 7)
                    {
                        //insert text
                        InsertTextLabels(regs, boxes, dict, d.XJust, d.YJust);
                        d.res = 0;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects two kinds of text. The first is free text whose base point lies inside a part
        /// region, copied and paired with that part. The second is text attached to non-void parts,
        /// moved into world coordinates by the part matrix. The user selects among the text
        /// regions. Each chosen text becomes a new PartLabel on a copy of its part. The label's
        /// position is the center of the text extents and its angle is the text angle, both mapped
        /// into part-local coordinates.
        /// </summary>
        private void InsertTextLabels(Dictionary<Region2d, LinkListNode<Entity>> regs,
            Dictionary<Extents2d, Region2d> boxes,
            Dictionary<LinkListNode<Entity>, string> dict, TextJustify xJust, TextJustify yJust)
        {
            var tdict = new List<Pair<EntityText, LinkListNode<Entity>>>();
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<Entity> node)
            {
                if (node.Data is EntityText)
                {
                    var p = FindPart(node.Data as EntityText, regs);
                    if (p != null)
                    {
                        // Free text is copied, so the original text entity stays in the drawing
                        // unchanged.
                        tdict.Add(new Pair<EntityText, LinkListNode<Entity>>(new EntityText(node.Data as EntityText), p));
                    }
                }
                var eb = node.Data as EntityPart;
                if (eb != null && !eb.Part.Part.VoidPart)
                {
                    foreach(var e in eb.Part.Part.AttachedObjects)
                    {
                        if (e is EntityText)
                        {
                            var ee = new EntityText(e as EntityText);
                            ee.Transform(eb.Matrix);
                            tdict.Add(new Pair<EntityText, LinkListNode<Entity>>(ee, node));
                        }
                    }
                }
            });

            var tregs = new List<Region2d>();
            // Maps each text region back to its index in tdict, so the regions SelectRegions
            // returns can be traced to their text and part.
            var revmap = new Dictionary<Region2d, int>();
            for (var j = 0; j < tdict.Count; j++)
            {
                var i = tdict[j];
                var r = i.First.ToRegion();

                tregs.Add(r);
                revmap[r] = j;
            }

            System.Collections.Generic.List<Region2d> res;
            if (CamAPI.SelectRegions(tregs, out res, false, LTF.Select, null) != InputResult.OK)
            {
                return;
            }
            foreach (var r in res)
            {
                var si = revmap[r];
                var pair = tdict[si];
                pair.First.ToRegion();
                var ep = pair.Second.Data as EntityPart;
                ep = (EntityPart)ep.Copy();
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, pair.Second, ep);

                // The center of the world text extents is mapped into the part's local frame
                // through the inverse matrix.
                var p = new Point2d(pair.First.Extents.Center);
                p.Transform(ep.Matrix.Inverse);
                var pp = new PartLabel(ad.ajm.dkb(), pair.First.Text, p, pair.First.Height);
                var tt = new EntityText(pair.First);
                tt.Transform(ep.Matrix.Inverse);
                pp.Angle = tt.Angle;
                // When LabelDirection is 2, the label text that would be generated is built and
                // moved into local coordinates. The label is then shifted by AlignTexts so its
                // anchor corner or midpoint lands on the same anchor of the source text.
                if (mac.LabelDirection == 2)
                {

                    var lt = ep.GetLabelTextEntity(pp, mac, ep.Matrix);
                    lt.Transform(ep.Matrix.Inverse);

                    var vv = AlignTexts(tt, lt, xJust, yJust);
                    pp.LabelPos = pp.LabelPos + vv;
                }
                ep.Labels.Add(pp);
            }
        }

        /// <summary>
        /// Returns the vector that moves lt onto t at the anchor chosen by xj and yj. Each text's
        /// bounds come back as 8 numbers, which form four corners as a closed quad. Each quad is
        /// then replaced by the aligned box of the text region, flattened with tolerance 0.1.
        /// SetStartNode rotates that box so it starts at the corner nearest the quad's first
        /// corner, which gives both boxes the same corner order. The result points from lt's anchor
        /// to t's anchor, so adding it to the label position makes the two anchors coincide.
        /// </summary>
        private Vector2d AlignTexts(EntityText t, EntityText lt, TextJustify xj,
            TextJustify yj)
        {
            var dp = CoreAPI.GFX.CreateDisplayPainter();
            dp.Font = t.FontName;
            var ll = dp.GetTextBounds(t.Text, t.BasePoint.x, t.BasePoint.y, t.Height,
                t.Angle, EntityText.GetTurtleTextAlign(t.XJustify, t.YJustify));
            dp.Font = lt.FontName;
            var mm = dp.GetTextBounds(lt.Text, lt.BasePoint.x, lt.BasePoint.y, lt.Height,
            lt.Angle, EntityText.GetTurtleTextAlign(lt.XJustify, lt.YJustify));
            dp.Dispose();
            var pl = new Poly2d();
            pl.Add(ll[0], ll[1]);
            pl.Add(ll[2], ll[3]);
            pl.Add(ll[4], ll[5]);
            pl.Add(ll[6], ll[7]);
            pl.Closed = true;
            var nn = new Poly2d();
            nn.Add(mm[0], mm[1]);
            nn.Add(mm[2], mm[3]);
            nn.Add(mm[4], mm[5]);
            nn.Add(mm[6], mm[7]);
            nn.Closed = true;
            var nplo = t.ToRegion().Flatten(0.1, FlattenMode.Quality);
            var pnlo = lt.ToRegion().Flatten(0.1, FlattenMode.Quality);
            var ab = Calc.AlignedBox(nplo.GetPoints());
            var ba = Calc.AlignedBox(pnlo.GetPoints());
            pl = SetStartNode(ab, pl.Start);
            nn = SetStartNode(ba, nn.Start);
            // These diagonals run from corner 0 to corner 2. Their midpoints are the box centers,
            // which are used when both justifications are Center.
            var bl = new Line2d(pl.Arc(0).Start, pl.Arc(2).Start);
            var bz = new Line2d(nn.Arc(0).Start, nn.Arc(2).Start);
            Vector2d res = new Vector2d(0, 0);
            if (xj == TextJustify.Left)
            {
                if (yj == TextJustify.Left)
                {
                    // For example, with Left/Left the result is the vector from nn's corner 0 to
                    // pl's corner 0. If those corners are at (2,1) and (5,3), the result is (3,2).
                    res = new Vector2d(nn.Arc(0).Start, pl.Arc(0).Start);
                }
                else if (yj == TextJustify.Center)
                {
                    res = new Vector2d(nn.Arc(3).MidPoint, pl.Arc(3).MidPoint);
                }
                else
                {
                    res = new Vector2d(nn.Arc(3).Start, pl.Arc(3).Start);
                }
            }
            else if (xj == TextJustify.Center)
            {
                if (yj == TextJustify.Left)
                {
                    res = new Vector2d(nn.Arc(0).MidPoint, pl.Arc(0).MidPoint);
                }
                else if (yj == TextJustify.Center)
                {
                    res = new Vector2d(bz.MidPoint, bl.MidPoint);
                }
                else
                {
                    res = new Vector2d(nn.Arc(2).MidPoint, pl.Arc(2).MidPoint);
                }
            }
            else
            {
                if (yj == TextJustify.Left)
                {
                    res = new Vector2d(nn.Arc(1).Start, pl.Arc(1).Start);
                }
                else if (yj == TextJustify.Center)
                {
                    res = new Vector2d(nn.Arc(1).MidPoint, pl.Arc(1).MidPoint);
                }
                else
                {
                    res = new Vector2d(nn.Arc(2).Start, pl.Arc(2).Start);
                }
            }

            return res;
        }

        /// <summary>
        /// Finds by linear scan the node of pl nearest to pt and makes it pl's start. With equal
        /// distances the first node wins, and an empty polygon leaves index 0.
        /// </summary>
        private Poly2d SetStartNode(Poly2d pl, PolyPoint2d pt)
        {
            int closest = 0;
            double dist = double.MaxValue;

            for (int i = 0; i < pl.NodeCount; i++)
            {
                double test_dist = pt.Distance(pl[i]);

                if (test_dist < dist)
                {
                    closest = i;
                    dist = test_dist;
                }
            }
            return pl.ChangeStart(closest);
        }

        /// <summary>
        /// Returns the node of the first region, in dictionary enumeration order, that contains the
        /// text's base point. Returns null if none does.
        /// </summary>
        private LinkListNode<Entity> FindPart(EntityText t, Dictionary<Region2d, LinkListNode<Entity>> regs)
        {
            foreach (var r in regs)
            {
                if (r.Key.Contains(t.BasePoint))
                {
                    return r.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// While the cursor is tracked, it takes the labels whose extents contain the cursor and
        /// highlights the one whose region is nearest. On OK it copies that label's string and
        /// height into the form. best holds the result of the last tracking callback, and if no
        /// label was under the cursor the form is left unchanged.
        /// </summary>
        private void PickLabel(List<SelLabel> list, LabelForm f)
        {
            SelLabel best = null;
            Point2d pt;
            if (CoreAPI.GetPoint(out pt, null, LTF.SelectObject, delegate(XORDrawer s)
                {
                    var pp = s.TrackingPoint;
                    best = null;
                    double mindist = double.MaxValue;
                    foreach (var l in list)
                    {
                        if (l.bb.Contains(pp))
                        {
                            var dist = l.r.Distance(pp);
                            if (dist < mindist)
                            {
                                mindist = dist;
                                best = l;
                            }
                        }
                    }
                    if (best != null)
                    {
                        s.SetPen(false, 3, 0xFF0000);
                        s.DrawWorldRegion(best.r);
                    }
                }, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                //found it
                if (best != null)
                {
                    f.textBox1.Text = best.l.LabelString;
                    // The height is read through GetHeight with the machine's LabelHeight passed
                    // in.
                    f.DistanceEdit.Value = best.l.GetHeight(mac.LabelHeight);
                }
            }
        }

        /// <summary>
        /// The user selects label regions. For each one, the owning part is copied and replaced,
        /// and then the first label on the copy that compares equal to the selected label gets the
        /// form's template, a name made from that template, and the form's height.
        /// </summary>
        private void ReplaceLabels(List<SelLabel> list, Dictionary<LinkListNode<Entity>, string> d, LabelForm f)
        {
            var mapping = new Dictionary<Region2d, SelLabel>();
            var regs = new List<Region2d>();
            foreach (var l in list)
            {
                regs.Add(l.r);
                mapping[l.r] = l;
            }
            List<Region2d> res;
            if (CamAPI.SelectRegions(regs, out res, false, LTF.SelectObjects, null) == InputResult.OK)
            {
                foreach (var r in res)
                {
                    var sel = mapping[r];
                    var ep = sel.n.Data as EntityPart;
                    ep = (EntityPart)ep.Copy();
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sel.n, ep);
                    for (int g1 = 0; g1 < ep.Labels.Count; g1++)
                    {
                        if (ep.Labels[g1].CompareTo(sel.l) == 0)
                        {
                            ep.Labels[g1].LabelString = f.template;
                            ep.Labels[g1].LabelName = GetName(f.template, sel.n, d);
                            ep.Labels[g1].Height = f.height;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection and copy steps as ReplaceLabels, but the matching label is removed. The
        /// break stops the scan once one match is removed, so the removal does not shift the
        /// indexes it still walks.
        /// </summary>
        private void RemoveLabels(List<SelLabel> list)
        {
            var mapping = new Dictionary<Region2d, SelLabel>();
            var regs = new List<Region2d>();
            foreach (var l in list)
            {
                regs.Add(l.r);
                mapping[l.r] = l;
            }
            List<Region2d> res;
            if (CamAPI.SelectRegions(regs, out res, false, LTF.SelectObjects, null) == InputResult.OK)
            {
                foreach (var r in res)
                {
                    var sel = mapping[r];
                    var ep = sel.n.Data as EntityPart;
                    ep = (EntityPart)ep.Copy();
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sel.n, ep);
                    for (int g1 = 0; g1 < ep.Labels.Count; g1++)
                    {
                        if (ep.Labels[g1].CompareTo(sel.l) == 0)
                        {
                            ep.Labels.RemoveAt(g1);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places labels one at a time until the point prompt returns something other than OK.
        /// During tracking, the part under the cursor is found with a cheap extents test and then
        /// an exact region test. The part outline is highlighted and a preview of the label text is
        /// drawn at the cursor, circled. On OK, the last tracked position is used rather than pt,
        /// and nothing is added when no part was under the cursor.
        /// </summary>
        private void InsertLabel(Dictionary<Region2d, LinkListNode<Entity>> regs, Dictionary<Extents2d, Region2d> boxes, Dictionary<LinkListNode<Entity>, string> dict, LabelForm f)
        {
            string template = f.template;
            var tdict = new Dictionary<LinkListNode<Entity>, EntityText>();
            Point2d pos = null;
            string lblname = ad.ajm.dkb();

            //insert new labels
            Point2d pt;
            LinkListNode<Entity> sel = null;
            while (CoreAPI.GetPoint(out pt, null, LTF.PlaceObject, delegate(XORDrawer s)
                {
                    var pp = s.TrackingPoint;
                    sel = null;
                    pos = null;
                    Region2d found_reg = null;
                    foreach (var b in boxes.Keys)
                    {
                        if (b.Contains(pp))
                        {
                            var p = boxes[b];
                            if (p.Contains(pp))
                            {
                                found_reg = p;
                                sel = regs[p];
                                break;
                            }
                        }
                    }
                    if (found_reg != null)
                    {
                        s.SetPen(false, 3, 0xFF0000);
                        s.DrawWorldRegion(found_reg);

                        EntityText ll = null;
                        if (tdict.ContainsKey(sel))
                        {
                            ll = tdict[sel];
                        }
                        else
                        {
                            var ep = sel.Data as EntityPart;
                            // The preview label is built at the origin with an identity matrix and
                            // then moved to the cursor, so the preview ignores the part's
                            // rotation.
                            var pl = new PartLabel(template, ad.ajm.dkb(), new Point2d(0, 0), f.height);
                            pl.LabelName = GetName(template, sel, dict);
                            // lblname keeps the name from the latest preview, so the label added
                            // on OK is named for the part last tracked.
                            lblname = pl.LabelName;
                            ll = ep.GetLabelTextEntity(pl, mac, new Matrix2d());
                        }
                        s.SetPen(false, 1, 0x0000FF);
                        var rlll = ll.ToRegion();
                        rlll.Translate(pp.x, pp.y);
                        // The circle's radius is the distance from the text extents' center to
                        // their bottom-left corner, so the circle encloses the preview text.
                        var radius = ll.Extents.Center.Distance(ll.Extents.BottomLeft);
                        s.DrawWorldRegion(rlll);
                        s.SetPen(false, 1, 0xFFFFFF);
                        s.DrawWorldBresenCircle(pp, radius);
                        pos = pp;
                    }
                }, null, GetPointFlags.SetLastPoint) == InputResult.OK)
            {
                if (pos != null)
                {
                    var ep = sel.Data as EntityPart;
                    ep = (EntityPart)ep.Copy();
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sel, ep);
                    // pos is mapped into part-local coordinates before it is stored in the new
                    // label.
                    pos.Transform(ep.Matrix.Inverse);
                    ep.Labels.Add(new PartLabel(template, lblname, pos, f.height));
                }
            }
        }

        /// <summary>
        /// Fills regs and boxes with every part's world region and extents. Returns each part node
        /// mapped to the name of a sheet that holds it, with a default value set first. A test
        /// point on the part is checked against each sheet's extents and then against its exact
        /// geometry. When several sheets match, the last one checked sets the name.
        /// </summary>
        private Dictionary<LinkListNode<Entity>, string> MapPartSheets(ref Dictionary<Region2d, LinkListNode<Entity>> regs,
            ref Dictionary<Extents2d, Region2d> boxes)
        {
            var foo = new List<Pair<EntitySheet, Extents2d>>();
            foreach (var l in CamAPI.FindAllSheets())
            {
                foo.Add(new Pair<EntitySheet, Extents2d>(l, l.Geometry.Extents));
            }
            var dict = new Dictionary<LinkListNode<Entity>, string>();
            foreach (var l in CamAPI.FindAllParts(false))
            {
                var reg = (l.Data as EntityPart).ToRegion();
                regs[reg] = l;
                boxes[reg.Extents] = reg;
                dict[l] = ad.ajm.dkb();
                if (reg.Count > 0)
                {
                    Point2d pt = reg[0].Points[0];
                    if (reg[0].EdgeCount > 0)
                    {
                        // The midpoint of the first edge, offset by 0.001, keeps the test point
                        // off the part's own boundary. A polygon with no edges uses its first
                        // point instead.
                        pt = reg[0].Arc(0).Offset(-0.001).MidPoint;
                    }
                    foreach (var bar in foo)
                    {
                        if (bar.Second.Contains(pt) && bar.First.Geometry.Contains(pt))
                        {
                            dict[l] = bar.First.Name;
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Fills the template by replacing four placeholder tokens: two take the part name and two
        /// take the parent sheet name from dict, and the result is trimmed. p must be a key of
        /// dict, or the lookup throws KeyNotFoundException.
        /// </summary>
        private string GetName(string template, LinkListNode<Entity> p, Dictionary<LinkListNode<Entity>, string> dict)
        {
            var ep = p.Data as EntityPart;
            return template
                .Replace(ad.ajm.ier(), ep.Part.Part.Name)
                .Replace(ad.ajm.ies(), dict[p])//the parent sheet name
                .Replace(ad.ajm.iet(), dict[p])//the parent sheet name
                .Replace(ad.ajm.iej(), ep.Part.Part.Name)
                .Trim();
        }

        /// <summary>
        /// Walks the model space entity list and offers, from every part, only the other-objects
        /// whose inkjet flag equals sel. Each object's polygon becomes a region moved by the part
        /// matrix. The regions the user selects are mapped back to MultiObjects holding the part
        /// node and the object index. If the selection is cancelled, the list comes back empty.
        /// </summary>
        public List<MultiObject> SelectMultiplePartObjects(bool sel)
        {
            var res = new List<MultiObject>();
            var dict = new Dictionary<Region2d, MultiObject>();
            var regs = new List<Region2d>();
            for (var eit1 = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First; eit1 != null; eit1 = eit1.Next)
            {
                if (!(eit1.Data is EntityPart))
                {
                    continue;
                }
                var part_trans = eit1.Data as EntityPart;
                for (int i1 = 0; i1 < part_trans.Part.Part.OtherObjects.Count; i1++)
                {
                    var pl = part_trans.Part.Part.OtherObjects[i1];
                    if (pl.IsInkjet && !sel)
                    {
                        continue;
                    }
                    if (!pl.IsInkjet && sel)
                    {
                        continue;
                    }
                    var mo = new MultiObject(eit1, CuttingSource.OtherObject, i1);
                    var p1 = pl.ToPoly();
                    var reg = new Region2d(new Poly2d[] { p1 });
                    reg.Transform(part_trans.Matrix);
                    regs.Add(reg);
                    dict.Add(reg, mo);
                }
            }
            List<Region2d> results;
            if (CamAPI.SelectRegions(regs, out results, false, LTF.SelectObjects, null) != InputResult.OK)
            {
                return res;
            }
            foreach (var q in results)
            {
                res.Add(dict[q]);
            }
            return res;
        }

        /// <summary>
        /// Builds one SelLabel for every label on every part. The label text is generated with the
        /// part matrix, so r and bb are in world coordinates.
        /// </summary>
        public List<SelLabel> FindLabels()
        {
            var res = new List<SelLabel>();
            foreach (var l in CamAPI.FindAllParts(false))
            {
                var et = l.Data as EntityPart;
                if (et.Labels.Count > 0)
                {
                    foreach (var ba in et.Labels)
                    {
                        var test = new SelLabel();
                        var lt = et.GetLabelTextEntity(ba, mac, et.Matrix);
                        test.r = lt.ToRegion();
                        test.bb = lt.Extents;
                        test.n = l;
                        test.l = ba;
                        res.Add(test);
                    }
                }
            }
            return res;
        }
        #endregion
    }
}
