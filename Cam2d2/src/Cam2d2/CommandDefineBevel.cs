/*
 * Lets the user attach bevel data to one picked part through a non-modal DefineBevelForm. Each
 * time the form's input returns OK, the form's flags choose what to do. An advanced bevel pairs a
 * span of a geometry contour with a span of an other-object contour, using picked connection
 * points. A uniform bevel replaces contours with RuledBevelUniform results built from material
 * thickness and angles. A clone copies chamfer data between contours. Contours are part-local, so
 * picks go through the inverse of the entity matrix and previews through the matrix. Afterwards
 * the form replaces the parts and CAM entities and graphics refresh.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class CommandDefineBevel : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.DefineBevel;
            unique_id = "{DD6F3AC2-CD64-4c36-B417-FD1F46A56E06}";
        }

        /// <summary>
        /// Stops early if CoreAPI.clu refuses, no material and machine are found, or part selection
        /// is not OK. The selection filter only accepts EntityPart entities.
        /// </summary>
        public void Execute()
        {
            if (!CoreAPI.clu(LTF.Clcrc))
                return;

            Machine2 mac;
            Material2 mat;

            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            LinkListNode<Entity> pathtoplace = null;
            LinkListNode<Entity> n;
            if (CoreAPI.SelectEntity(out n, LTF.SelectPart,
                null, (o) => { return o is EntityPart; }) != InputResult.OK)
                return;
            pathtoplace = n;

            using (DefineBevelForm frm = new DefineBevelForm(pathtoplace))
            {
                InputBevelForm bevelinput = new InputBevelForm(frm);

                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                // Loops until the input returns anything but OK or the form reports closed. The
                // flags are separate ifs, so one pass can run more than one action, in the order
                // advanced, uniform, clone.
                while (bevelinput.Activate() == InputResult.OK)
                {
                    if (frm.closed)
                        break;

                    if (frm.addadvanced)
                    {
                        AddAdvancedBevel(frm.part);
                        frm.UpdateBevel();
                    }

                    if (frm.adduniform)
                    {
                        AddUniformBevel(frm.part, frm.ang, frm.maxang);
                        frm.UpdateBevel();
                    }

                    if (frm.clone)
                    {
                        Clone(frm.part, frm.cloneidx);
                        // After a clone the form is re-initialised with Init rather than
                        // UpdateBevel.
                        frm.Init();
                    }
                }

                var ep = frm.part.Data as EntityPart;
                // A part left with a single tool whose first tool is 0 gets the machine's default
                // head, unless that head is 1. The value passed is 2 raised to HeadDefaultTool -
                // 1, so head 3 gives 4.
                if (ep.Tools.Count == 1 && ep.Tools.FirstTool == 0 && mac.HeadDefaultTool != 1)
                    ep.Tools = new ToolConfig((int)Math.Pow(2.0, mac.HeadDefaultTool - 1), mac.ToolDistance, mac.ToolDirection);

                frm.ReplaceParts();
                }

            Program.MainForm.Focus();
            CamAPI.UpdateCAMEnts();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }

        /// <summary>
        /// Builds one world-space region per geometry contour and lets the user select some. For
        /// each selected contour it asks for a start point and computes the bevel. The contour then
        /// becomes the bevel polygon, the middle polygon is appended to OtherObjects, and an
        /// AdvancedBevel links the two. Angles arrive in degrees and are converted to radians, so
        /// 30 becomes about 0.5236.
        /// </summary>
        private void AddUniformBevel(LinkListNode<Entity> e, double ang, double maxang)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            var p = e.Data as EntityPart;
            var pl = p.Part.Part;

            // Maps each region object back to its geometry index, so a selected region leads to
            // its contour.
            Dictionary<Region2d, int> dc = new Dictionary<Region2d, int>();
            List<Region2d> prgns = new List<Region2d>();
            for (int i = 0; i < pl.Geometry.Count; i++)
            {
                var rgn = new Region2d(pl.Geometry[i].ToPoly());
                rgn.Transform(p.Matrix);
                prgns.Add(rgn);
                dc.Add(rgn, i);
            }

            if (prgns.Count <= 0)
                return;

            List<Region2d> regions;
            if (CamAPI.SelectRegions(prgns, out regions, false, LTF.SelectObjects, null) != InputResult.OK)
                return;

            foreach (Region2d rg in regions)
            {
                var ply = pl.Geometry[dc[rg]].ToPoly();
                ply.Transform(p.Matrix);

                ply = (FixStartpoint(ply));
                // Cancelling the start point skips the remaining regions. Contours already
                // processed keep their bevel, and the uncache and redraw below still run.
                if (ply == null)
                    break;
                // FixStartpoint works in world space, so the loop goes back to part-local
                // coordinates before it is cleaned and beveled.
                ply.Transform(p.Matrix.Inverse);

                ply.Clean(0.001);
                Poly2d bevel, middle;
                List<Pair<double, double>> cond;
                RuledBevelUniform.Calculate(ply, mat.Thickness, ang * (Math.PI / 180.0), maxang * (Math.PI / 180.0), out bevel, out middle, out cond);

                pl.FixAdvanced(dc[rg]);
                pl.Geometry[dc[rg]] = new PartPoly(bevel, null);
                pl.OtherObjects.Add(new PartPoly(middle, null));

                // Links contour dc[rg] to the middle polygon just appended (OtherObjects.Count -
                // 1). Both start parameters are 0.0 and both lengths are 1.0, the whole-loop value
                // GetParams also yields. The flag is true here, while AddAdvancedBevel passes
                // false.
                AdvancedBevel a = new AdvancedBevel(dc[rg], pl.OtherObjects.Count - 1, 0.0, 0.0, 1.0, 1.0, true);
                a.con = cond;
                pl.Advanced.Add(a);
                }

            p.Part.Part.Uncache();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }

        /// <summary>
        /// Previews the world-space loop and a line from the cursor to the loop's nearest node, and
        /// returns null if the pick is not OK. Otherwise it splits at the node nearest the pick,
        /// keeps the first piece and marks it closed.
        /// </summary>
        Poly2d FixStartpoint(Poly2d pl)
        {
            Point2d pos;
            var res = CoreAPI.GetPoint(out pos, null,
                LTF.SpecifyStart, s =>
                 {
                     s.SetPen(false, 4, 0xFF0000);
                     s.DrawWorldPoly(pl);

                     int best = pl.ClosestNode(s.TrackingPoint);
                     s.DrawWorldLine(s.TrackingPoint, pl[best]);
                 }, null, GetPointFlags.SetLastPoint);

            if (res != InputResult.OK)
                return null;

            pl = pl.Split(pl[pl.ClosestNode(pos)])[0];
            pl.Closed = true;

            return pl;
        }

        /// <summary>
        /// Copies chamfer data from contour idx onto contours the user selects. Candidates start at
        /// index 1, so contour 0 is never a target, and idx itself is skipped. Nothing changes if
        /// no candidate remains or the selection is not OK.
        /// </summary>
        private void Clone(LinkListNode<Entity> ent, int idx)
        {
            EntityPart p = ent.Data as EntityPart;
            PartDef pl = p.Part.Part;
            var src = pl.Geometry[idx];

            Dictionary<Region2d, int> dc = new Dictionary<Region2d, int>();
            List<Region2d> prgns = new List<Region2d>();
            for (int i = 1; i < pl.Geometry.Count; i++)
            {
                if (i != idx)
                {
                    var rgn = new Region2d(pl.Geometry[i].ToPoly());
                    rgn.Transform(p.Matrix);
                    prgns.Add(rgn);
                    dc.Add(rgn, i);
                }
            }

            if (prgns.Count <= 0)
                return;

            List<Region2d> regions;
            if (CamAPI.SelectRegions(prgns, out regions, false, LTF.SelectObjects, null) != InputResult.OK)
                return;

            foreach (Region2d r in regions)
                CopyBevelInfo(pl, src, dc[r]);

            pl.Uncache();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Copies chamfers edge by edge; extra destination edges each take the source's last
        /// chamfer. With 3 source and 5 destination edges, edges 0 to 2 match and edges 3 and 4
        /// take source edge 2. Extra source edges are ignored.
        /// </summary>
        private void CopyBevelInfo(PartDef pdef, PartPoly pp, int idx)
        {
            PartPoly dest = pdef.Geometry[idx];
            int edges = pp.EdgeCount;
            int otheredges = dest.EdgeCount;

            for (int i = 0; i < Math.Min(edges, otheredges); i++)
                dest[i].Chamfer = new ChamferInfo(pp[i].Chamfer);

            for (int i = edges; i < otheredges; i++)
                dest[i].Chamfer = new ChamferInfo(pp[edges - 1].Chamfer);
        }

        /// <summary>
        /// Needs at least one other object to serve as the second contour, or it shows a message
        /// and stops. The spans from SelectBevelBoth become an AdvancedBevel of the two indices,
        /// the two start parameters and the two signed lengths.
        /// </summary>
        private void AddAdvancedBevel(LinkListNode<Entity> e)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            var p = e.Data as EntityPart;
            if (p.Part.Part.OtherObjects.Count <= 0)
            {
                MessageBox.Show(LTF.NotAllowed + " add bevel to other");
                return;
            }

            double startpartop = 0.0;
            double lengthpartop = 0.0;
            int idxtop = 0;
            double startparbot = 0.0;
            double lengthparbot = 0.0;
            int idxbot = 0;
            CoreAPI.EchoLine(LTF.DefineBevel);
            if (!SelectBevelBoth(p.Matrix, p.Part.Part.Geometry, p.Part.Part.OtherObjects, ref startpartop, ref lengthpartop, ref idxtop, ref startparbot, ref lengthparbot, ref idxbot))
                return;

            AdvancedBevel a = new AdvancedBevel(idxtop, idxbot, startpartop, startparbot, lengthpartop, lengthparbot, false);
            p.Part.Part.Advanced.Add(a);
            p.Part.Part.Uncache();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }

        /// <summary>
        /// Picks, in order, the first connection on a geometry contour and then on an other-object
        /// contour. Then it picks the second connection on the chosen geometry contour and then on
        /// the other-object contour. Each point comes back part-local and is moved to world before
        /// the next prompt. The method fails as soon as any prompt does.
        /// </summary>
        private bool SelectBevelBoth(Matrix2d m, List<PartPoly> top, List<PartPoly> bot,
            ref double startpartop, ref double lengthpartop, ref int idxtop, ref double startparbot, ref double lengthparbot, ref int idxbot)
        {
            Point2d startpt;
            if (!GetFirstConnection(m, top, out startpt, null, ref idxtop))
                return false;
            startpt.Transform(m);

            Point2d startpt2;
            if (!GetFirstConnection(m, bot, out startpt2, startpt, ref idxbot))
                return false;
            startpt2.Transform(m);

            Point2d endpt;
            // Enter may close the top span only when the chosen other-object contour is closed.
            // Closing returns the top start point, so the coincidence test below reuses startpt2
            // as the bottom end.
            if (!GetSecondConnection(m, top[idxtop], startpt, startpt2, null, out endpt, bot[idxbot].Closed))
                return false;
            endpt.Transform(m);

            Point2d endpt2;
            if (startpt.Distance(endpt) < 1e-6)
                endpt2 = new Point2d(startpt2);
            else
            {
                if (!GetSecondConnection(m, bot[idxbot], startpt, startpt2, endpt, out endpt2, false))
                    return false;
                endpt2.Transform(m);
            }

            // Fixes which way the top span runs: the user picks a side on a closed contour, while
            // an open contour follows parameter order.
            Poly2d po = top[idxtop].ToPoly();
            po.Transform(m);
            bool forward;
            if (!SelectSide(po, startpt, endpt, out forward, startpt, startpt2, endpt, endpt2))
                return false;

            startpartop = po.Param(startpt);
            lengthpartop = GetParams(startpartop, forward, po.Param(endpt));

            Poly2d pb = bot[idxbot].ToPoly();
            pb.Transform(m);

            // Matches the bottom direction to the top span. A point a quarter along the chosen top
            // span is compared with bottom points a quarter-length ahead of and behind
            // startparbot, and the nearer sample decides.
            Poly2d sub = top[idxtop].SubPoly(startpartop, lengthpartop).ToPoly();
            sub.Transform(m);
            Point2d mid = sub.Eval(0.25);
            Point2d z = sub.Eval(0.75);

            startparbot = pb.Param(startpt2);
            double t = pb.Param(endpt2);
            double l = t - startparbot;
            // Coinciding ends give a zero difference, which is taken as a full loop of 1.0 so the
            // two samples still differ.
            if (Calc.Equals(l, 0.0))
                l = 1.0;

            forward = l >= 0;
            Point2d pm = pb.Eval(startparbot + l * 0.25);
            Point2d mp = pb.Eval(startparbot - l * 0.25);

            if (mid.Distance(pm) > mid.Distance(mp))
                forward = !forward;

            lengthparbot = GetParams(startparbot, forward, t);

            return true;
        }

        /// <summary>
        /// Turns two parameters on a loop normalised to 0..1 into a signed length: positive
        /// forward, negative backward, wrapping across 1.0. Start 0.2 and end 0.5 give 0.3 forward
        /// or -0.7 backward. Start 0.5 and end 0.2 give 0.7 forward or -0.3 backward. Equal
        /// parameters give 1 or -1, a whole loop.
        /// </summary>
        private static double GetParams(double startpartop, bool forward, double endpartop)
        {
            double result = 1.0;
            if (Calc.Equals(startpartop, endpartop))
                result = forward ? 1 : -1;

            else if (endpartop > startpartop && forward)
                result = (endpartop - startpartop);

            else if (endpartop > startpartop && !forward)
                result = -(1.0 - (endpartop - startpartop));

            else if (endpartop < startpartop && forward)
                result = 1.0 - (startpartop - endpartop);

            else if (endpartop < startpartop && !forward)
                result = -(startpartop - endpartop);

            return result;
        }

        /// <summary>
        /// Previews a line from the cursor to the nearest point on any listed contour, plus a small
        /// circle at old when it is given. The final pick is moved to part-local space and snapped
        /// to the nearest contour, whose index goes to idx. The preview uses its own index, so idx
        /// changes only on the final pick.
        /// </summary>
        private bool GetFirstConnection(Matrix2d m, List<PartPoly> top, out Point2d startpt, Point2d old, ref int idx)
        {
            Matrix2d minv = m.Inverse;
            startpt = new Point2d();
            var res = CoreAPI.GetPoint(out startpt, null,
                LTF.SpecifyFirstConnection, s =>
                {
                    Point2d pos = new Point2d(s.TrackingPoint);
                    pos.Transform(minv);

                    int tidx = 0;
                    Point2d proj = GetClosestPoint(pos, top, ref tidx);
                    proj.Transform(m);
                    s.DrawWorldLine(s.TrackingPoint, proj);

                    if (old != null)
                    {
                        Point2d a = s.WorldToScreen(old);
                        s.DrawBresenCircle((int)a.x, (int)a.y, 4);
                    }
                }, null, GetPointFlags.SetLastPoint);

            if (res != InputResult.OK)
                return false;

            startpt.Transform(minv);
            startpt = GetClosestPoint(startpt, top, ref idx);
            return true;
        }

        /// <summary>
        /// Works like GetFirstConnection but on one contour, and also draws the first connection
        /// line from p1 to p2. Cancel fails. Enter uses p1 as the closing point when canclose is
        /// set; otherwise pos stays null and the method fails. The result is part-local.
        /// </summary>
        private bool GetSecondConnection(Matrix2d m, PartPoly pl, Point2d p1, Point2d p2, Point2d old, out Point2d res, bool canclose)
        {
            Matrix2d minv = m.Inverse;
            int idx = 0;
            List<PartPoly> lp = new List<PartPoly>();
            lp.Add(pl);
            res = new Point2d();
            Point2d pos;
            Point2d closure = null;
            if (canclose)
                closure = new Point2d(p1);

            InputResult i = CoreAPI.GetPoint(out pos, null,
                LTF.SpecifySecondConnection + LTF.OrPressEnter + LTF.Close + LTF.ToCloseShape, s =>
                {
                    s.DrawWorldLine(p1, p2);

                    Point2d localpos = new Point2d(s.TrackingPoint);
                    localpos.Transform(minv);

                    Point2d proj = GetClosestPoint(localpos, lp, ref idx);
                    proj.Transform(m);
                    s.DrawWorldLine(s.TrackingPoint, proj);

                    if (old != null)
                    {
                        Point2d a = s.WorldToScreen(old);
                        s.DrawBresenCircle((int)a.x, (int)a.y, 4);
                    }
                }, null, GetPointFlags.SetLastPoint);

            if (i == InputResult.Cancel)
                return false;

            if (i == InputResult.Default)
                pos = closure;

            if (i != InputResult.OK && closure == null)
                return false;

            pos.Transform(minv);
            res = GetClosestPoint(pos, lp, ref idx);
            return true;
        }

        /// <summary>
        /// Decides whether the span runs forward from startpt. Open loops compare the two
        /// parameters. Closed loops are split at start and end, or at the start and then in half
        /// when the two coincide. The pieces are ordered so the first begins at startpt within
        /// 0.001, and picking that piece means forward. A split that does not yield two pieces
        /// fails.
        /// </summary>
        bool SelectSide(Poly2d ply, Point2d startpt, Point2d endpt, out bool forward, Point2d p1, Point2d p2, Point2d p3, Point2d p4)
        {
            forward = true;
            if (!ply.Closed)
            {
                double s = ply.Param(startpt);
                double e = ply.Param(endpt);
                if (s <= e)
                    forward = true;
                else
                    forward = false;

                return true;
            }

            List<Poly2d> plys;

            if (startpt.Distance(endpt) <= 1e-6)
            {
                plys = ply.Split(new double[] { ply.Param(startpt) });
                plys = plys[0].Split(new double[] { 0.5 });
            }
            else
                plys = ply.Split(new double[] { ply.Param(startpt), ply.Param(endpt) });

            if (plys.Count != 2)
                return false;

            if (startpt.Distance(plys[0].Start) > 0.001)
            {
                var tmp = plys[0];
                plys[0] = plys[1];
                plys[1] = tmp;
            }

            Point2d pos;
            if (CoreAPI.GetPoint(out pos, null,
                LTF.SelectPath, s =>
                {
                    s.SetPen(false, 6, 0xFFFF00, true);
                    if (p1 != null && p2 != null) s.DrawWorldLine(p1, p2);
                    if (p3 != null && p4 != null) s.DrawWorldLine(p3, p4);

                    if (plys[0].Distance(s.TrackingPoint) < plys[1].Distance(s.TrackingPoint))
                        s.DrawWorldPoly(plys[0]);
                    else
                        s.DrawWorldPoly(plys[1]);
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return false;
            }

            if (plys[0].Distance(pos) < plys[1].Distance(pos))
                forward = true;
            else
                forward = false;

            return true;
        }

        /// <summary>
        /// Returns a copy of the vertex nearest cur over all listed contours, writing the contour
        /// index to idx and the vertex index to idxpos. Ties keep the earlier vertex. An empty list
        /// leaves both untouched and returns a new Point2d.
        /// </summary>
        private Point2d GetClosestNode(Point2d cur, List<PartPoly> l, ref int idx, ref int idxpos)
        {
            double best = double.MaxValue;
            Point2d ret = new Point2d();
            for (int i = 0; i < l.Count; i++)
            {
                var poly = l[i];
                for (int j = 0; j < poly.NodeCount; j++)
                {
                    double d = cur.Distance(poly[j]);
                    if (d < best)
                    {
                        best = d;
                        ret = new Point2d(poly[j]);
                        idx = i;
                        idxpos = j;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Searches the same way by distance to each whole contour and returns that contour's
        /// closest point. With no contours idx keeps its value.
        /// </summary>
        private Point2d GetClosestPoint(Point2d cur, List<PartPoly> l, ref int idx)
        {
            double best = double.MaxValue;
            Point2d ret = new Point2d();
            for (int i = 0; i < l.Count; i++)
            {
                var poly = l[i];
                double d = poly.Distance(cur);
                if (d < best)
                {
                    best = d;
                    ret = poly.ClosestPoint(cur);
                    idx = i;
                }
            }
            return ret;
        }


    }
}
