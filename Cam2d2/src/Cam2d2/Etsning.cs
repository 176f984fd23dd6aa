/*
 * Builds a raster toolpath over a selected heightfield entity, with the feed rate varying with
 * surface height. After reading a minimum and maximum feed, a line spacing as a percentage of tool
 * diameter, and a rectangle, it projects vertical passes onto the heightfield in alternating
 * directions and chains all passes into one polygon. That polygon becomes the only geometry of a
 * new void part with a single uncompensated contour cut, and the part is added to the drawing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class Etsning : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "Etsning";
            unique_id = "ad6b0cd3-2921-49ae-88f6-276dbaa204ac";
        }

        public void Execute()
        {
            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            Double minfeed = 50d;
            Double maxfeed = 200d;
            Double resolution2 = 48d;

            if (CoreAPI.GetDouble(ref minfeed, Rapido.ajm.lki, null, null, Rapido.ajm.lhz) != InputResult.OK)
                return;
            if (CoreAPI.GetDouble(ref maxfeed, Rapido.ajm.lkj, null, null, Rapido.ajm.lhz) != InputResult.OK)
                return;
            // The spacing percentage is limited to 10–60 percent of the tool diameter.
            if (CoreAPI.GetDouble(ref resolution2, Rapido.ajm.lkk, 10d, 60d, Rapido.ajm.lhz) != InputResult.OK)
                return;


            LinkListNode<Entity> node;
            CoreAPI.SelectEntity(out node, Rapido.ajm.lkl, null, null);
            if (node == null)
                return;

            if (!(node.Data is DALVEREX.DORROTRA.CAD.EntityHeightfield hfe))
                return;

            // For example, tool diameter 2 and 48 percent give a spacing of 0.96.
            Double distance = mac.ToolDiameter * (resolution2 * 0.01);

            Extents2d ext = hfe.Extents;

            if (CoreAPI.GetRectangle(out ext, ext, 5000) != InputResult.OK)
                return;


            // Rounding up keeps the actual spacing at or below distance: width 10 gives cnt 11 and
            // dx about 0.909, and since i runs 0..cnt, 12 passes cover both edges.
            int cnt = (int)Math.Ceiling(ext.Width / distance);

            Double dx = ext.Width / cnt;

            PartDef def = new PartDef();

            PartInstance prt_instance = new PartInstance(def);

            double a = hfe.hf.Min;
            double b = hfe.hf.Max - a;


            // Starting true leaves the first pass bottom-to-top; flipping every pass gives
            // back-and-forth passes that join into one continuous polygon.
            bool reverse = true;

            PartPoly pgon = new PartPoly();

            for (int i = 0; i <= cnt; i++)
            {

                CoreAPI.SetProgress((Double)i / (Double)cnt);

                Line2d l = new Line2d(ext.Left + i * dx, ext.Bottom, ext.Left + i * dx, ext.Top);

                if (!reverse)
                    l.Reverse();

                reverse = !reverse;

                // Moved into the heightfield's local coordinates for projection; the basepoint is
                // added back when the points are placed.
                l.Translate(-hfe.basepoint.x, -hfe.basepoint.y);

                var lst = hfe.hf.Project(l, false);

                Poly2d pline = new Poly2d();

                foreach (Pair<Point3d, Vector3d> pr in lst)
                {
                    // Each sample's y (position along the pass) and z (height) form a 2D profile,
                    // so pline's y below is height.
                    Point2d p = new Point2d(pr.First.y, pr.First.z);
                    pline.Add(p);
                }

                pline = pline.LineFit(0.1);

                // Height a maps to minfeed and a+b to maxfeed: with a 0 and b 10, height 5 gives
                // 50 + 0.5·150 = 125 with the default feeds.
                Func<int, double> feedAt = k => minfeed + (pline[k].y - a) / b * (maxfeed - minfeed);

                for (int j = 0; j < pline.NodeCount; j++)
                {
                    // Points lie at the pass's x with the profile position as y and z at 0; the
                    // height only drives the feed.
                    PartPoint p = new PartPoint(l.Start.x + hfe.basepoint.x, pline[j].x + hfe.basepoint.y, 0d);

                    p.Feed = p.Feed2 = feedAt(j);
                    // Feed2 is the next node's feed, so the feed ramps along the edge as the
                    // height does; the last node keeps its own.
                    if (j < pline.NodeCount - 1)
                        p.Feed2 = feedAt(j + 1);

                    pgon.Add(p);
                }
            }

            def.Geometry.Add(pgon);

            // Cuts the polygon just added, which is the last geometry entry, with a zero-size lead
            // piercing on the contour.
            PrepCut pc = new PrepCut(def, CuttingSource.Contour, def.Geometry.Count - 1, 0, 1d,
            new Lead(Rapido.ajm.lkm, 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour),
            Compensation.Off, Rapido.ajm.lnd);

            pc.AWJRamping = false;

            prt_instance.OperationsAdd(pc);

            EntityPart ep = new EntityPart(prt_instance, new Matrix2d());

            def.VoidPart = true;

            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);

            CoreAPI.SetProgress(0d);
        }
    }
}
