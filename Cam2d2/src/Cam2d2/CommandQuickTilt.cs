/*
 * Turns drawing curves into tilted ruled-bevel cuts on a new void part. Execute quits early if
 * CoreAPI.clu rejects its code, if no material and machine are found, or if QuickTiltForm is
 * cancelled. It then has CollectGeometries gather every loose polyline, line, circle, arc and
 * spline, plus each part's other objects, as QuickGeometry items. The multi flag picks
 * PerformSingle, where curves are clicked one at a time, or PerformMulti, where regions are
 * selected at once and cut in nearest-neighbour order. Both paths mark cut curves with the shared
 * used flag and add one PrepCut per curve to the void part.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    public class CommandQuickTilt : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "qtit";
            unique_id = "N7CD8277B70674E";
            CommandCustom.Add(unique_id, true);

        }

        public void Execute()
        {
            if (!CoreAPI.clu("EP9900862"))
                return;

            Material2 mat;
            Machine2 mac;

            if (!CamAPI.GetMatMac(out mat, out mac)) return;

            PiercingType p;
            double pdist;
            double lag;
            Quality q;
            bool multi;
            double leadlength;

            // All cut settings come from the dialog; a false return means the user cancelled, so
            // nothing is collected or created.
            if (!QuickTiltForm.Apply(out p, out pdist, out lag, out q, out multi, out leadlength)) return;

            // Geometry is collected fresh on every run, so every used flag starts false.
            List<QuickGeometry> geoms = CollectGeometries();

            if (multi)
                PerformMulti(geoms, p, pdist, lag, q, leadlength);
            else
                PerformSingle(geoms, p, pdist, lag, q, leadlength);
            
        }

        /// <summary>
        /// Cuts one picked curve per loop pass until the user cancels the pick or no unused curve
        /// is left; all cuts go into one void part created before the loop.
        /// </summary>
        private void PerformSingle(List<QuickGeometry> geoms, PiercingType ptype, double dist, double lag, Quality q, double leadlength)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Lead lead = new Lead("Custom", leadlength, 0, 0, 0, 0, 0, 0, ptype);

            EntityPart part = CreateVoidPart();

            while (true)
            {
                Point2d pick;

                QuickGeometry g = SelectGeometry(geoms, out pick);

                if (g == null) break;

                // Setting used before building the cut removes this curve from later picks and
                // from the hover preview in SelectGeometry.
                g.used = true;
                g.entity = null;

                EntityPart p = part;

                Poly2d a = new Poly2d(g.geom);
                // If the pick lies in the second half of the curve, it is reversed so the tilted
                // tail falls at the end farther from the picked point.
                if (a.Param(pick) > 0.5)
                    a.Reverse();

                Poly2d b = new Poly2d(a);
                double angend;
                b.Eval(1, out angend);
                // b is a copy of a, extended past a's end by a segment of length lag at the angle
                // Eval gives for parameter 1.
                b.Add(a.End.Polar(angend, lag));

                // Both ratios mark the spot dist before a's end, which sits at the same place on a
                // and on b because b matches a up to a.End. Example: a.Length 100, dist 10, lag 5
                // gives p0 = 90/100 = 0.9 and p1 = (105-10-5)/105 ≈ 0.857.
                double p0 = (a.Length - dist) / a.Length;
                double p1 = (b.Length - dist - lag) / b.Length;

                RuledBevel rb = new RuledBevel(a, b, 0, -mat.Thickness);
                rb.con.Clear();
                // The pairs link parameters on a to parameters on b: from 0 to p0 they run in
                // step, and over the last dist of a they stretch over dist plus lag of b, which
                // gives the tilt.
                rb.con.Add(new Pair<double, double>(0, 0));
                rb.con.Add(new Pair<double, double>(p0, p1));
                rb.con.Add(new Pair<double, double>(1, 1));

                // The index is read before Add, so it is the new bevel's position, which the
                // PrepCut uses to refer to it.
                int idx = part.Part.Part.RuledBevels.Count;
                part.Part.Part.RuledBevels.Add(rb);

                part.Part.Part.SetQuality(q, q, q);

                PrepCut c = new PrepCut(p.Part.Part, CuttingSource.RuledBevel, idx, 0, 1, lead, Compensation.Off, "Void");
                c.bevel = BevelMode.Ruled;
                c.QualityOverride = q;
                
                p.Part.OperationsAdd(c);
            }

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Returns null without prompting once all curves are used, and also when the prompt is not
        /// confirmed or nothing unused is near; pick gets the point on the curve closest to the
        /// click.
        /// </summary>
        QuickGeometry SelectGeometry(List<QuickGeometry> geoms, out Point2d pick)
        {
            pick = new Point2d();
            bool notused = true;
            foreach (QuickGeometry g in geoms)
            {
                if (g.used == false)
                {
                    notused = false;
                    break;
                }
            }
            if (notused)
                return null;

            Point2d pt;
            if (CoreAPI.GetPoint(out pt, null, "Select under geometry..",
                (x) =>
                {
                    QuickGeometry q = FindClosest(geoms, x.TrackingPoint);
                    if (q == null) return;
                    Point2d pp = q.geom.ClosestPoint(x.TrackingPoint);
                    Turtle.Painter p = x.GetPainter();
                    p.DrawLineT(x.TrackingPoint.x, x.TrackingPoint.y, pp.x, pp.y);
                    p.Color = 0xFFFF00;
                    p.LineWidth = 3;
                    p.DrawPathT(DirectDrawUtil.ToPath(q.geom));
                },
                null, GetPointFlags.None) == InputResult.OK)
            {
                QuickGeometry g = FindClosest(geoms, pt);
                if (g == null) return null;
                pick = g.geom.ClosestPoint(pt);
                return g;
            }

            return null;
        }

        /// <summary>
        /// Scans only unused curves; the res == null test takes the first one whatever its
        /// distance, and a tie keeps the earlier curve. Returns null if every curve is used.
        /// </summary>
        QuickGeometry FindClosest(List<QuickGeometry> geoms, Point2d pt)
        {
            QuickGeometry res = null;
            double mindist = 0;

            foreach (QuickGeometry g in geoms)
            {
                if (g.used) continue;

                double d = g.geom.Distance(pt);

                if (res == null || d < mindist)
                {
                    mindist = d;
                    res = g;
                }
            }

            return res;
        }

        /// <summary>
        /// The new void part gets an empty PartDef and a default matrix, and it is added to the
        /// current drawing before any cuts are put into it.
        /// </summary>
        EntityPart CreateVoidPart()
        {
            EntityPart part = new EntityPart(new PartDef(), new Matrix2d());
            part.Z = 1;
            part.Part.Part.VoidPart = true;
            part.Part.Part.Name = "Void";

            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part);
            return part;
        }

        /// <summary>
        /// Splits curves into one list of curves that do not belong to a part, placed first, then
        /// one list per EntityPart. Set.Any gives no set order, so order inside a list is not
        /// fixed. Empty input gives an empty result.
        /// </summary>
        List<List<QuickGeometry>> PartitionByPart(List<QuickGeometry> tocut)
        {
            List<QuickGeometry> other = new List<QuickGeometry>();
            Set<QuickGeometry> to = new Set<QuickGeometry>(tocut);
            Dictionary<EntityPart, List<QuickGeometry>> bypart = new Dictionary<EntityPart, List<QuickGeometry>>();

            while (to.Count > 0)
            {
                QuickGeometry g = to.Any;

                if (g.entity != null && g.entity.Data is EntityPart)
                {
                    EntityPart ep = g.entity.Data as EntityPart;

                    if (!bypart.ContainsKey(ep))
                        bypart[ep] = new List<QuickGeometry>();
                    bypart[ep].Add(g);
                }
                else
                    other.Add(g);
                to.Remove(g);
            }

            List<List<QuickGeometry>> res = new List<List<QuickGeometry>>();

            if (other.Count > 0)
                res.Add(new List<QuickGeometry>(other));

            foreach (List<QuickGeometry> ql in bypart.Values)
                res.Add(ql);

            return res;
        }

        /// <summary>
        /// Measures each unused curve by its nearer endpoint to lastcutpoint and keeps the
        /// smallest, with earlier curves winning ties; returns false when no unused curve is left.
        /// </summary>
        bool FindNotUsedPartClosestTo(List<QuickGeometry> partlist, Point2d lastcutpoint,out QuickGeometry res)
        {
            double minlen = double.MaxValue;
            res = null;

            foreach (QuickGeometry g in partlist)
            {
                if (g.used) continue;

                double d = Math.Min(lastcutpoint.Distance(g.geom.Start), lastcutpoint.Distance(g.geom.End));

                if (d < minlen)
                {
                    minlen = d;
                    res = g;
                }
            }

            return res != null;
        }

        /*
         * Group geometry by part, other geoms, then do each group
         */
        void PerformMulti(List<QuickGeometry> geoms, PiercingType ptype, double dist, double lag, Quality q, double leadlength)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // Each curve is wrapped in its own region so the user can select regions, and this map
            // turns each selected region back into its curve.
            Dictionary<Region2d, QuickGeometry> geombyreg = new Dictionary<Region2d, QuickGeometry>();

            List<Region2d> regs = new List<Region2d>();


            List<Region2d> sel; // selected
            List<QuickGeometry> toprocess = new List<QuickGeometry>();


            Lead lead = new Lead("Custom", leadlength, 0, 0, 0, 0, 0, 0, ptype);

            foreach (QuickGeometry g in geoms)
            {
                Region2d reg = new Region2d();
                reg.AddRaw(g.geom);
                geombyreg[reg] = g;
                regs.Add(reg);
            }

            if (CamAPI.SelectRegions(regs, out sel, false, LTF.SelectObjects, null) != InputResult.OK)
                return;

            foreach (Region2d reg in sel)
                toprocess.Add(geombyreg[reg]);

            if (toprocess.Count <= 0)
                return;

            // Remove entity, so that we don't do double sorting
            foreach(QuickGeometry g in toprocess)
                g.entity = null;

            List<List<QuickGeometry>> parts = PartitionByPart(toprocess);

            EntityPart part = CreateVoidPart();

            foreach (List<QuickGeometry> tocut in parts)
            {
                EntityPart p = part;

                Point2d lastcutpoint;
                // The void part is shared by all groups, so once it has operations each group
                // starts from where the last cut ended; before that, the part's bottom-left corner
                // is used.
                if( p.Part.OperationsCount > 0)
                    lastcutpoint = p.CutEnd;
                else
                    lastcutpoint = p.Extents.BottomLeft;

                while (true)
                {
                    QuickGeometry g;
                    if (!FindNotUsedPartClosestTo(tocut, lastcutpoint, out g)) break;

                    Poly2d a = new Poly2d(g.geom);
                    // The curve is reversed when its end is nearer than its start, so the cut
                    // starts at the end closer to the previous cut.
                    if (lastcutpoint.Distance(a.End) < lastcutpoint.Distance(a.Start))
                        a.Reverse();

                    Poly2d b = new Poly2d(a);
                    double angend;
                    b.Eval(1, out angend);
                    b.Add(a.End.Polar(angend, lag));

                    double p0 = (a.Length - dist) / a.Length;
                    double p1 = (b.Length - dist - lag) / b.Length;

                    PartPoly pp = new PartPoly(a,null);

                    RuledBevel rb = new RuledBevel(a, b, 0, -mat.Thickness);
                    rb.con.Clear();
                    rb.con.Add(new Pair<double, double>(0, 0));
                    rb.con.Add(new Pair<double, double>(p0, p1));
                    rb.con.Add(new Pair<double, double>(1, 1));

                    int idx = part.Part.Part.RuledBevels.Count;
                    part.Part.Part.RuledBevels.Add(rb);

                    PrepCut c = new PrepCut(p.Part.Part, CuttingSource.RuledBevel, idx, 0, 1, lead, Compensation.Off, "Void");
                    c.bevel = BevelMode.Ruled;
                    c.QualityOverride = q;

                    p.Part.OperationsAdd(c);

                    // Moving lastcutpoint to the end of this cut chains the next search onto it,
                    // which gives a nearest-neighbour order within the group.
                    lastcutpoint = a.End;

                    g.used = true;
                }

                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
        }

        List<QuickGeometry> CollectGeometries()
        {
            List<QuickGeometry> geoms = new List<QuickGeometry>();

            // Loose curves get index -1; curves from a part get their position in OtherObjects and
            // are moved by the part's matrix into drawing coordinates.
            CoreAPI.TraverseEntities((e) =>
            {
                if( e.Data is EntityPoly ||
                    e.Data is EntityLine ||
                    e.Data is EntityCircle ||
                    e.Data is EntityArc ||
                    e.Data is EntitySpline )
                {
                    QuickGeometry g = new QuickGeometry();
                    g.entity = e;
                    g.geom = e.Data.ToPoly();
                    g.extents = g.geom.Extents;
                    g.source = CuttingSource.OtherObject;
                    g.index = -1;
                    geoms.Add(g);
                }
                else if(e.Data is EntityPart)
                {
                    EntityPart p = e.Data as EntityPart;

                    Region2d preg = new Region2d();

                    int i = 0;

                    i = 0;
                    foreach(PartPoly pp in p.Part.Part.OtherObjects)
                    {
                        Poly2d po = pp.ToPoly();
                        po.Transform(p.Matrix);

                        QuickGeometry g = new QuickGeometry();
                        g.entity = e;
                        g.geom = po;
                        g.source = CuttingSource.OtherObject;
                        g.index = i;
                        g.extents = g.geom.Extents;

                        geoms.Add(g);

                        i++;
                    }
                }
            }
            );

            return geoms;
        }
    }
}
