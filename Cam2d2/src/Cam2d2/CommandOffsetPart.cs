/*
 * Lets the user pick contours of placed 2D parts and offsets each picked contour by half of an
 * entered diameter, then rewrites the part so its cutting operations follow the moved geometry.
 * OffsetPart drives the flow. SelectForOffset shows the contours of parts that are not 3D5X as
 * temporary regions and maps the picked ones back to a part node and a contour index.
 * OffsetRectangles replaces each affected part with a deep copy, offsets the chosen contours
 * through ComputeOffset, and remaps cut positions with RemapPar and GetParams. The rects
 * dictionary is filled during selection and read during offsetting, so selection must run first.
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
    class CommandOffsetPart : IUserCommand
    {
        public void Execute()
        {
            if (!CoreAPI.clu(ad.ajm.ksa())) return;
            OffsetPart();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.OffsetPart;
            unique_id = ad.ajm.sdv();
            CommandCustom.Add(unique_id, false);
        }

        private void OffsetPart()
        {
            CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            // For each contour offered for selection, holds the angle from Calc.AlignMER;
            // SelectForOffset fills it and OffsetRectangles reads it.
            Dictionary<EntityPoly, double> rects = new Dictionary<EntityPoly, double>();
            Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> off = SelectForOffset(rects);
            if (off.Count > 0)
            {
                // The value read from UserConfig replaces this initial 10 before the prompt is
                // shown.
                double offset = 10;
                using (UserConfig uc = new UserConfig(ad.ajm.sdw(), false, false))
                    offset = uc.Real(ad.ajm.jco(), 3);
                if (CoreAPI.GetDoubleDist(ref offset, LTF.Diameter, null, null, ad.ajm.dkb()) == InputResult.OK)
                {
                    // The entered value is written back under the same key, so the next run starts
                    // from it.
                    using (UserConfig uc = new UserConfig(ad.ajm.sdw(), false, false))
                        uc[ad.ajm.jco()] = offset;
                    // A zero diameter leaves the parts untouched; otherwise edges move by half the
                    // value, e.g. a diameter of 6 gives an offset of 3.
                    if (offset != 0)
                        OffsetRectangles(off, rects, offset / 2);
                }
            }
            CoreAPI.Redraw();
        }

        private void OffsetRectangles(Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> off, Dictionary<EntityPoly, double> rects,
                double offset)
        {
            List<EntityPart> update = new List<EntityPart>();
            // The set drops duplicate nodes, so a part with several picked contours is copied and
            // replaced only once.
            Set<LinkListNode<Entity>> cache = new Set<LinkListNode<Entity>>();
            foreach (Pair<LinkListNode<Entity>, int> prt in off.Values)
                cache.Add(prt.First);
            foreach (LinkListNode<Entity> node in cache)
            {
                EntityPart part = FullCopyPart(node);
                update.Add(part);
                LinkListNode<Entity> newnode = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, part);
                // Every pair still pointing at the replaced node is redirected to the new one;
                // otherwise the next loop would edit the old part, which is no longer in the
                // drawing.
                foreach (Pair<LinkListNode<Entity>, int> prt in off.Values)
                {
                    if (prt.First == node)
                        prt.First = newnode;
                }
            }
            foreach (KeyValuePair<EntityPoly, Pair<LinkListNode<Entity>, int>> kvp in off)
            {
                EntityPart part = kvp.Value.First.Data as EntityPart;
                int pidx = kvp.Value.Second;
                PartDef def = part.Part.Part;
                // Keeps a copy of the contour before it is overwritten, because UpdateCutting
                // needs the old shape to map cut positions onto the new one.
                PartPoly oldpp = new PartPoly(def.Geometry[pidx], true);
                EntityPoly ep = kvp.Key;
                double ang = rects[ep];
                def.Geometry[pidx] = ComputeOffset(def.Geometry[pidx], offset, ang, part.Matrix);
                UpdateCutting(part, oldpp, def.Geometry[pidx], pidx);
            }
            foreach (EntityPart part in update)
            {
                // Original is rebuilt from the offset Geometry so the two lists agree, before
                // bevel data is refreshed and every cached level is cleared.
                part.Part.Part.Original.Clear();
                foreach (PartPoly pp in part.Part.Part.Geometry)
                    part.Part.Part.Original.Add(pp.ToPoly());
                UpdateBevelInfo(part);
                part.Uncache();
                part.Part.Uncache();
                part.Part.Part.Uncache();
            }
        }

        /// <summary>
        /// Offsets the contour as a Poly2d and copies only the coordinates and bulges back into a
        /// copy of the PartPoly, so each node keeps its other data. Nodes are matched by index, so
        /// the offset result must have the same node count; if it does not, a message is shown and
        /// the input is returned unchanged. The third Offset argument is ten times the offset's
        /// size, e.g. 30 for an offset of -3.
        /// </summary>
        private PartPoly ComputeOffset(PartPoly pp, double offset, double ang, Matrix2d m)
        {
            Poly2d poff = pp.ToPoly().Offset(offset, OffsetGapType.Standard, Math.Abs(offset * 10.0));
            if (pp.NodeCount != poff.NodeCount)
            {
                System.Windows.Forms.MessageBox.Show(LTF.NotPossible);
                return pp;
            }
            PartPoly ppout = new PartPoly(pp, true);
            for (int i = 0; i < ppout.NodeCount; i++)
            {
                ppout[i].x = poff[i].x;
                ppout[i].y = poff[i].y;
                ppout[i].Bulge = poff[i].Bulge;
            }
            return ppout;
        }

        /// <summary>
        /// Turns every contour of each part that is not 3D5X into a temporary yellow region. It
        /// maps each region to its EntityPoly and each EntityPoly to a pair of the part's node and
        /// the contour index. It fills rects with an angle for every contour, then returns only the
        /// contours whose regions the user picked.
        /// </summary>
        private Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> SelectForOffset(
                Dictionary<EntityPoly, double> rects)
        {
            Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> partmap =
                new Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>>();
            Dictionary<Region2d, EntityPoly> map = new Dictionary<Region2d, EntityPoly>();
            List<Region2d> regs = new List<Region2d>();
            List<LinkListNode<Entity>> temps = new List<LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> es in CamAPI.FindAllParts(false))
            {
                EntityPart e = es.Data as EntityPart;
                if (e.Is3D5X())
                    continue;
                List<EntityPoly> ents = GetPolys(e);
                for (int i = 0; i < ents.Count; i++)
                {
                    EntityPoly ent = ents[i];
                    Poly2d poly = new Poly2d(ent.Poly);
                    double ang = Calc.AlignMER(poly);
                    Region2d reg = new Region2d(ent.ToPoly());
                    temps.AddRange(CadAPI.AddRegion(reg, CadColor.Yellow));
                    map[reg] = ent;
                    regs.Add(reg);
                    rects[ent] = ang;
                    partmap[ent] = new Pair<LinkListNode<Entity>, int>(es, i);
                }
            }
            Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>> sel = new Dictionary<EntityPoly, Pair<LinkListNode<Entity>, int>>();
            List<Region2d> res;
            if (CamAPI.SelectRegions(regs, out res, false, LTF.SelectObjects) == InputResult.OK)
            {
                foreach (Region2d r in res)
                {
                    EntityPoly ent = map[r];
                    sel[ent] = partmap[ent];
                }
            }
            // Temporary regions are erased on every path, including a cancelled selection, in
            // which case the result is empty.
            CoreAPI.CurrentDrawing.EraseEntities(temps);
            return sel;
        }

        /// <summary>
        /// Remaps every contour cut on contour idx from the old shape to the new one. Start and
        /// ParametricLength are parameters along the contour, and the sign of the length gives the
        /// direction.
        /// </summary>
        private void UpdateCutting(EntityPart prt, PartPoly old, PartPoly pp, int idx)
        {
            PartInstance part = prt.Part;
            for (int i = 0; i < part.OperationsCount; i++)
            {
                PrepBase b = part.OperationsGet(i);
                if (b is PrepCut && b.Source == CuttingSource.Contour && b.Index == idx)
                {
                    PrepCut pc = b as PrepCut;
                    // The end is wrapped into 0..1, e.g. start 0.8 with length 0.5 gives 1.3,
                    // which becomes 0.3.
                    double end = pc.Start + pc.ParametricLength;
                    while (end < 0) end++;
                    while (end > 1) end--;

                    pc.Start = RemapPar(pc.Start, old, pp);
                    // A cut of exactly one full loop (length ±1) keeps its length; only its start
                    // moves.
                    if (Math.Abs(pc.ParametricLength) != 1)
                    {
                        end = RemapPar(end, old, pp);
                        double length = GetParams(pc.Start, pc.ParametricLength > 0, end);
                        // If the old cut ran past one loop but the recomputed length is under one
                        // loop, a full loop is added back in the same direction.
                        if (pc.ParametricLength > 1 && length < 1)
                            length += 1;
                        else if (pc.ParametricLength < -1 && length > -1)
                            length -= 1;
                        pc.ParametricLength = length;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds each cut's per-edge bevel list against the edges its sub-polygon now covers.
        /// Each entry's First is set to the parameter of that edge's node. The bevel mode gives a
        /// default type, and None is used when no mode matches.
        /// </summary>
        private void UpdateBevelInfo(EntityPart part)
        {
            for (int i = 0; i < part.Part.OperationsCount; i++)
            {
                PrepBase b = part.Part.OperationsGet(i);
                if (b is PrepCut)
                {
                    PrepCut cb = b as PrepCut;
                    BevelEnum be = BevelEnum.None;
                    if (cb.bevel == BevelMode.NormalBevel)
                        be = BevelEnum.Straight;
                    else if (cb.bevel == BevelMode.DeprecatedTop)
                        be = BevelEnum.Top;
                    else if (cb.bevel == BevelMode.DeprecatedBottom)
                        be = BevelEnum.Bottom;
                    else if (cb.bevel == BevelMode.Directional)
                        be = BevelEnum.Directional;
                    PartPoly pp = cb.GetPoly().SubPoly(cb.Start, cb.ParametricLength);
                    // A single entry that does not match the edge count is spread over every edge,
                    // keeping its own bevel type.
                    if (cb.bevelinfo.Count != pp.EdgeCount && cb.bevelinfo.Count == 1)
                    {
                        be = cb.bevelinfo[0].Second;
                        cb.bevelinfo.Clear();
                        for (int j = 0; j < pp.EdgeCount; j++)
                            cb.bevelinfo.Add(new Pair<double, BevelEnum>(pp.Param(pp[j]), be));
                    }
                    else if (cb.bevelinfo.Count != pp.EdgeCount)
                    {
                        // Any other mismatch rebuilds all entries from the type derived from the
                        // bevel mode.
                        cb.bevelinfo.Clear();
                        for (int j = 0; j < pp.EdgeCount; j++)
                            cb.bevelinfo.Add(new Pair<double, BevelEnum>(pp.Param(pp[j]), be));
                    }
                    else if (cb.bevelinfo.Count == pp.EdgeCount)
                    {
                        // When the counts match, only the parameters are refreshed and each edge
                        // keeps its bevel type.
                        for (int j = 0; j < pp.EdgeCount; j++)
                            cb.bevelinfo[j].First = pp.Param(pp[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Finds where parameter start falls on the old contour and returns the parameter of the
        /// same edge index at the same fraction on the new contour. This relies on both contours
        /// having the same edges, which ComputeOffset keeps. For example, with edges of length 2
        /// and 6 (plen 8) and start 0.5, edge 0 ends at 0.25 and edge 1 ends at 1. partlen is 6 -
        /// 0.5*8 = 2, so tt = 1/3 on edge 1.
        /// </summary>
        private double RemapPar(double start, PartPoly old, PartPoly pp)
        {
            double plen = old.Length;
            // If no edge reaches start, the last edge at its end (tt 1) is used.
            int edge = old.EdgeCount - 1;
            double tt = 1;
            double lastpar = 0;
            for (int i = 0; i < old.EdgeCount; i++)
            {
                double len = old.Arc(i).Length;
                double par = (lastpar + len) / plen;
                if (par >= start)
                {
                    double partlen = len - (par - start) * plen;
                    edge = i;
                    tt = partlen / len;
                    break;
                }
                lastpar += len;
            }
            Point2d p = pp.Arc(edge).Eval(tt);
            return pp.Param(p);
        }

        /// <summary>
        /// Returns the signed parameter length from start to end in the given direction, wrapping
        /// through 1. For example, forward from 0.7 to 0.2 gives 0.5, and backward from 0.2 to 0.7
        /// gives -0.5. Equal points give a full loop of ±1.
        /// </summary>
        static double GetParams(double startpartop, bool forward, double endpartop)
        {
            double length = 1;
            if (Calc.Equals(startpartop, endpartop))
                length = forward ? 1 : -1;
            else if (endpartop > startpartop & forward)
                length = endpartop - startpartop;
            else if (endpartop > startpartop && !forward)
                length = -(1 - (endpartop - startpartop));
            else if (endpartop < startpartop & forward)
                length = (1 - (startpartop - endpartop));
            else if (endpartop < startpartop && !forward)
                length = -(startpartop - endpartop);
            return length;
        }

        /// <summary>
        /// Builds a new EntityPart with new PartInstance, PartDef and PartID objects, so offsetting
        /// edits the copy's geometry and not the original's. Every operation is copied and pointed
        /// at the copied PartDef. Whenever the original's DBID is zero or above, the copy gets -1
        /// instead.
        /// </summary>
        private EntityPart FullCopyPart(LinkListNode<Entity> workpart)
        {
            EntityPart prtorg = workpart.Data as EntityPart;
            EntityPart prt = new EntityPart(prtorg);
            prt.Part = new PartInstance(prtorg.Part, true);
            prt.Part.Part = new PartDef(prtorg.Part.Part);
            prt.Part.Part.Partid = new PartID(prtorg.Part.Part.Partid);
            if (prt.Part.Part.Partid.DBID >= 0)
                prt.Part.Part.Partid.DBID = -1;
            prt.Part.OperationsClear();
            foreach (PrepBase b in prtorg.Part.Operations)
            {
                PrepBase c = b.Copy();
                prt.Part.OperationsAdd(c);
                c.Part = prt.Part.Part;
            }
            return prt;
        }

        /// <summary>
        /// Returns each contour transformed by the part matrix into drawing coordinates. A list
        /// index equals the Geometry index, and SelectForOffset stores that index in its pairs.
        /// </summary>
        private List<EntityPoly> GetPolys(EntityPart prt)
        {
            List<EntityPoly> res = new List<EntityPoly>();
            for (int i = 0; i < prt.Part.Part.Geometry.Count; i++)
            {
                Poly2d p = prt.Part.Part.Geometry[i].ToPoly();
                p.Transform(prt.Matrix);
                EntityPoly ent = new EntityPoly(p);
                res.Add(ent);
            }
            return res;
        }
    }
}
