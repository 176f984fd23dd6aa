/*
 * Adds a lead-in and a lead-out to picked contours and merges them with the contour into one new
 * polyline. The user first picks a lead in a form. Then, in a loop, the user selects an entity,
 * picks the start point on it, and picks a marker point whose position relative to the tangent and
 * normal at that point decides direction and side. Apply builds every candidate polyline once per
 * contour, and CalcLeadGeometry only chooses among them, so the live preview and the final result
 * always agree. The loop ends when any pick is cancelled.
 */
using System;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    class CommandPolyLead : IUserCommand
    {
        #region IUserCommand Members

        public void Execute()
        {
            this.Apply();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
        {
            name = DALVEREX.DORROTRA.LTF.PolyLead;
            unique_id = lls.nad.lba();
        }
        #endregion

        public void Apply()
        {
            if (!CoreAPI.clu(lls.nad.lnk())) return;

            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            LeadForm lf = new LeadForm(LeadType.External, mac.Type, true, 0);


            // The lead name saved by an earlier run is read from user config and preselected in
            // the form.
            Lead lead = new Lead();
            using (DALVEREX.DORROTRA.UserConfig cfg = new DALVEREX.DORROTRA.UserConfig(lls.nad._pnd, false, false))
            {
                lead.Name = cfg.String(lls.nad._tsa, lls.nad._cwk);
            }
            lf.selectedlead = lead;

            if (lf.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            if (lf.selectedlead == null) return;

            Lead newlead = lf.selectedlead;
            double overcut = newlead.Overcut;
            // The chosen name is stored back so the next run preselects it; overcut is captured
            // before this point because the lead's own value is zeroed inside the loop.
            using (DALVEREX.DORROTRA.UserConfig cfg = new DALVEREX.DORROTRA.UserConfig(lls.nad._pnd, false, false))
                cfg[lls.nad._tsa] = newlead.Name;
            

            while (true)
            {
                LinkListNode<DALVEREX.DORROTRA.Entity> obj;

                if (CoreAPI.SelectEntity(out obj, DALVEREX.DORROTRA.LTF.SelectObject) != DALVEREX.DORROTRA.InputResult.OK)
                    break;


                Poly2d ctl = obj.Data.ToPoly();
                // Closing with a 1e-6 tolerance lets a nearly closed contour take the closed
                // branch below, which is where the overcut is added.
                ctl.TryClose(0.000001);
                Poly2d oldpoly = new Poly2d(ctl);
                oldpoly.Reverse();

                Point2d insp;
                // The rubber-band line from the cursor to the nearest contour point shows where
                // the start point will snap.
                if (CoreAPI.GetPoint(out insp, null, lls.nad.mje, delegate(DALVEREX.DORROTRA.XORDrawer xd)
                {
                    Point2d pclp = ctl.ClosestPoint(xd.TrackingPoint);
                    xd.GetPainter().DrawLineT(xd.TrackingPoint.x, xd.TrackingPoint.y, pclp.x, pclp.y);
                }, null, DALVEREX.DORROTRA.GetPointFlags.SetLastPoint) != DALVEREX.DORROTRA.InputResult.OK)
                    break;

                Point2d p0 = ctl.ClosestPoint(insp);
                Double t0 = ctl.Param(p0);

                Double tan;
                ctl.Eval(t0, out tan);

                // Unit-length lines through p0 along the tangent and the normal (tangent plus 90
                // degrees); the marker's side of each splits the plane into four quadrants.
                Line2d tanline = new Line2d(p0, p0.Polar(tan, 1d));
                Line2d nrmline = new Line2d(p0, p0.Polar(tan + Math.PI * 0.5, 1d));

                // As used here, SubPoly takes a start parameter and an extent: pl1 runs from p0 to
                // the end, and pl2 runs from the start to p0 and is reversed so both begin at p0.
                Poly2d pl1 = ctl.SubPoly(t0, 1d - t0);
                Poly2d pl2 = ctl.SubPoly(0, t0);
                pl2.Reverse();

                // On a closed contour the extent p covers the whole length plus the overcut:
                // length 100 and overcut 2 give p = 1.02, used forward for pl1 and negated for
                // pl2.
                if (ctl.Closed)
                {
                    Double l = ctl.Length;
                    Double p = (l + overcut) / l;

                    pl1 = ctl.SubPoly(t0, p);
                    pl2 = ctl.SubPoly(t0, -p);
                }


                // The overcut is applied only through the extended sub-polylines, so the lead must
                // not add its own; the value captured before the loop stays intact for later
                // contours.
                newlead.Overcut = 0d;

                Poly2d lead1p = newlead.GetLeadin(pl1, 0, false);
                Poly2d lead2p = newlead.GetLeadin(pl2, 0, false);

                Poly2d exlead1p = newlead.GetLeadout(pl1, 1, false);
                Poly2d exlead2p = newlead.GetLeadout(pl2, 1, false);

                // The copies are mirrored so both sides are ready: lead-ins across the tangent at
                // p0, lead-outs across the end tangent of their own path.
                Poly2d lead1pm = new Poly2d(lead1p);
                Poly2d lead2pm = new Poly2d(lead2p);
                Poly2d exlead1pm = new Poly2d(exlead1p);
                Poly2d exlead2pm = new Poly2d(exlead2p);

                lead1pm.Mirror(p0, tanline.End);
                lead2pm.Mirror(p0, tanline.End);
                exlead1pm.Mirror(pl1.End, pl1.End.Polar(pl1.Arc(pl1.EdgeCount - 1).EndTangent, 1d));
                exlead2pm.Mirror(pl2.End, pl2.End.Polar(pl2.Arc(pl2.EdgeCount - 1).EndTangent, 1d));



                Point2d q = null;
                // Redrawn on each cursor move with the same selection as the final result: the
                // path thinner, the lead-out and lead-in wider.
                PaintDelegate paintMarker = delegate(DALVEREX.DORROTRA.XORDrawer x)
                {
                    Poly2d previewIn, previewOut, previewPath;
                    CalcLeadGeometry(tanline, nrmline, pl1, pl2, lead1p, lead2p, lead1pm, lead2pm, exlead1p, exlead2p, exlead1pm, exlead2pm, x.TrackingPoint, out previewIn, out previewOut, out previewPath, out _);

                    Turtle.Painter pt = x.GetPainter();
                    pt.Color = 0xff0000;
                    pt.LineWidth = 2d;
                    pt.DrawPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(previewPath));

                    pt.Color = 0xff00ff;
                    pt.LineWidth = 3d;
                    pt.DrawPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(previewOut));

                    pt.Color = 0x008000;
                    pt.DrawPathT(DALVEREX.DORROTRA.DirectDrawUtil.ToPath(previewIn));
                };

                if (CoreAPI.GetPoint(out q, null, DALVEREX.DORROTRA.LTF.Lead, paintMarker, null, DALVEREX.DORROTRA.GetPointFlags.SetLastPoint) != DALVEREX.DORROTRA.InputResult.OK)
                    break;

                Poly2d lin, lout, pl, res;

                CalcLeadGeometry(tanline, nrmline, pl1, pl2, lead1p, lead2p, lead1pm, lead2pm, exlead1p, exlead2p, exlead1pm, exlead2pm, q, out lin, out lout, out pl, out res);

                // An empty result leaves the original entity untouched; otherwise the new polyline
                // takes the original's color and replaces it.
                res.Clean();
                if (res.EdgeCount > 0)
                {
                    DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(res, obj.Data.Color);
                    CoreAPI.CurrentDrawing.EraseEntity(obj);

                    CoreAPI.Redraw();
                }

            }

        }
        /// <summary>
        /// Picks the pieces by the marker's side of both lines: left of the normal uses the
        /// backward path pl2, right uses pl1. The lead is unmirrored when the marker is left of
        /// both lines or right of both, and mirrored otherwise. For example, a marker left of the
        /// tangent but right of the normal gives lead1pm, exlead1pm and pl1.
        /// </summary>
        void CalcLeadGeometry(Line2d tanline, Line2d nrmline, Poly2d pl1, Poly2d pl2, Poly2d lead1p, Poly2d lead2p, Poly2d lead1pm, Poly2d lead2pm,
            Poly2d exlead1p, Poly2d exlead2p, Poly2d exlead1pm, Poly2d exlead2pm, Point2d q, out Poly2d lin, out Poly2d lout, out Poly2d pl, out Poly2d res)
        {
            if (tanline.Side(q, 0) == Side.Left)
            {
                if (nrmline.Side(q, 0) == Side.Left)
                {
                    lin = lead2p;
                    lout = exlead2p;
                    pl = pl2;
                }
                else
                {
                    lin = lead1pm;
                    lout = exlead1pm;
                    pl = pl1;
                }
            }
            else
            {
                if (nrmline.Side(q, 0) == Side.Left)
                {
                    lin = lead2pm;
                    lout = exlead2pm;
                    pl = pl2;
                }
                else
                {
                    lin = lead1p;
                    lout = exlead1p;
                    pl = pl1;
                }
            }

            // Joined as lead-in, path, lead-out; copies keep the precomputed polylines, which
            // every preview frame reuses, from being handed to res.
            res = new Poly2d(lin);
            res.Add(new Poly2d(pl), false);
            res.Add(new Poly2d(lout), false);
        }


    }
}
