/*
 * Implements a user command for the CAD/CAM host. GetCommandInfo supplies the command's name and
 * unique id and registers that id with CommandCustom; Execute runs only the Monte Carlo routine
 * TestAxelVinklar. The other private methods are interactive routines with a common shape: prompt
 * through CoreAPI for selections, points, angles or distances, compute with Poly2d, Arc2d,
 * Extents2d and Region2d, then add the result to the current drawing through CadAPI or
 * CoreAPI.AddEntity. TestDragLead builds every candidate lead pair once per pick and calls
 * CalcLeadGeometry both in the live preview and for the final result, so preview and output agree.
 * SpiralFill builds inward offset rings and passes them to the level-sorting and spiral-building
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public partial class CommandSelnonia : IUserCommand
    {
        private DockedBrowser dockbrowser;
        private bool stepmode;

        /// <summary>
        /// Both strings come from getters, and the id is registered with CommandCustom before the
        /// host uses it; shortkey is passed by ref but left unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = ad.ajm.rwv();
            unique_id = ad.ajm.rww();

            CommandCustom.Add(unique_id, true);
        }

        public void Execute()
        {
            TestAxelVinklar();
        }

        /// <summary>
        /// Scales the selected entities uniformly about the centre of their combined extents, by
        /// the ratio of a second distance to a first.
        /// </summary>
        private void QuickScale()
        {
            InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

            if (isel.Activate() == InputResult.OK)
            {
                // An empty selection returns here, so the extents below always cover at least one
                // entity.
                if (isel.SelectedEntites.Count <= 0)
                    return;

                Extents2d ext = new Extents2d();

                foreach (LinkListNode<Entity> sel in isel.SelectedEntites)
                    ext.Append(sel.Data.Extents);

                double dist;
                CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance);

                double dist2 = dist;
                // dist2 is seeded with dist, so keeping that value gives a scale of 1.
                CoreAPI.GetDoubleDist(ref dist2, ad.ajm.nhj());

                // Example: first distance 50 and second 100 give scale 2. A first distance of 0
                // makes the scale infinite or NaN.
                double scale = dist2 / dist;

                foreach (LinkListNode<Entity> sel in isel.SelectedEntites)
                {
                    // Each entity is copied and the scaled copy replaces the original at its node,
                    // so the original object is not transformed in place.
                    Entity e1 = sel.Data.Copy();
                    e1.Transform(Matrix2d.CreateScaling(scale, ext.Center));
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sel, e1);
                }
            }
        }

        /// <summary>
        /// Loads the built-in parametric parts and those from a DLL, then opens the edit form for
        /// the first shape only; with no shapes nothing is shown.
        /// </summary>
        private void TestAPI()
        {
            DALVEREX.DORROTRA.CoreAPI.LoadParamParts();

            DALVEREX.DORROTRA.CoreAPI.LoadDLLParamParts(ad.ajm.rwx());

            foreach (ParamShape shp in CoreAPI.ParametricShapes)
            {
                EditParametricPartForm shapeForm = new EditParametricPartForm(shp);
                shapeForm.ShowDialog();
                return;
            }
        }

        /// <summary>
        /// Estimates by Monte Carlo the mean slope of the secant of 1/x between two random points.
        /// Algebraically each sample is -1/(a1*a2); for a1 = 0.5 and a2 = -0.25, b1 = 2 and b2 =
        /// -4, and (-4 - 2) / (-0.75) = 8.
        /// </summary>
        private void TestAxelVinklar()
        {
            Random rnd = new Random();

            int n = 1000000;
            // The default of 1,000,000 samples can be changed by the user at the prompt.
            CoreAPI.GetInt(ref n, ad.ajm.jdk());

            double tot = 0;
            for (int i = 0; i < n; i++)
            {
                // NextDouble lies in [0, 1), so each sample lies in [-1, 1).
                double a1 = rnd.NextDouble() * 2.0 - 1.0;
                double a2 = rnd.NextDouble() * 2.0 - 1.0;

                // A zero sample would make 1/a infinite, so such pairs add nothing to tot.
                if (a1 != 0 && a2 != 0)
                {
                    double b1 = 1.0 / a1;
                    double b2 = 1.0 / a2;

                    // Equal samples would make the denominator zero and are skipped the same way.
                    if (a2 - a1!=0.0)
                        tot += (b2 - b1) / (a2 - a1);
                }
            }

            // Skipped pairs still count in n. With n = 0 this is 0/0 and gives NaN.
            double avg = tot / n;

            MessageBox.Show(ad.ajm.dql() + n.ToString() + ad.ajm.rwy() + avg.ToString());
        }

        private void TestUserShortkeys()
        {
            ShortkeyMappingsForm.Apply();
        }

        private void TestConstraints()
        {
        }

        private void TestDrawingNote()
        {
            CoreAPI.CurrentDrawing.ShowDrawingNote();
        }

        /// <summary>
        /// Deletes the license files, asks for a temporary license with argument 10, reports
        /// success, then always reports the remaining days.
        /// </summary>
        private void TestCNCLicense()
        {
            CNCLicenseModule.CNCLicense cnc = new CNCLicenseModule.CNCLicense();
            cnc.DeleteLicenseFiles();
            if (cnc.CreateTemp(10))
            {
                MessageBox.Show(ad.ajm.rwz());
            }
            MessageBox.Show(ad.ajm.rxa() + cnc.DaysUntilExpire.ToString());
        }

        private void CheckLock()
        {
            ae.afd.cvg(ad.ajm.rxb());
        }

        private void TestSetStartSetEndArc()
        {
            LinkListNode<Entity> en;
            CoreAPI.SelectEntity(out en, ad.ajm.rxc());
            Arc2d arc = (en.Data as EntityArc).Arc;

            // Three copies of the arc are trimmed with SetStart/SetEnd at points taken from Eval.
            // They are shifted right by 10, 20 and 30 units so they do not overlap the source, and
            // drawn in three colours; cyan points mark the start of the source and of each copy.
            Arc2d arc1 = new Arc2d(arc);
            Arc2d arc2 = new Arc2d(arc);
            Arc2d arc3 = new Arc2d(arc);

            Point2d p1 = arc.Eval(1);
            Point2d p2 = arc.Eval(1);

            arc1.SetEnd(p1);
            arc2.SetStart(p1);
            arc2.SetEnd(p2);
            arc3.SetStart(p2);

            arc1.Translate(10, 0);
            arc2.Translate(20, 0);
            arc3.Translate(30, 0);

            CadAPI.AddArc(arc1, CadColor.Red);
            CadAPI.AddArc(arc2, CadColor.Yellow);
            CadAPI.AddArc(arc3, CadColor.Green);

            CadAPI.AddPoint(arc.Start, CadColor.Cyan);
            CadAPI.AddPoint(arc1.Start, CadColor.Cyan);
            CadAPI.AddPoint(arc2.Start, CadColor.Cyan);
            CadAPI.AddPoint(arc3.Start, CadColor.Cyan);
        }

        /// <summary>
        /// Builds an arc from a start point and angle and an end point and angle with
        /// Arc2d.CreateSACA. A 100-unit line drawn from the arc end along endAngle shows whether
        /// the arc leaves in the requested direction.
        /// </summary>
        private void TestArcSACA()
        {
            Point2d start;
            CoreAPI.GetPoint(out start, null, ad.ajm.rxd(), null, null, GetPointFlags.SetLastPoint);

            double startAngle;
            CoreAPI.GetAngle(out startAngle, start, ad.ajm.rxe());

            Point2d end;
            CoreAPI.GetPoint(out end, null, ad.ajm.nvh(), null, null, GetPointFlags.SetLastPoint);

            double endAngle;
            // Unlike the start angle, the end angle is asked for with no base point.
            CoreAPI.GetAngle(out endAngle, null, ad.ajm.rxe());

            Arc2d arc = Arc2d.CreateSACA(start, startAngle, end, endAngle);

            CadAPI.AddArc(arc, CadColor.Red);
            CadAPI.AddLine(arc.End, arc.End.Polar(endAngle, 100), CadColor.Yellow);
        }

        /// <summary>
        /// Builds a void part from a selected poly with a ruled bevel whose bottom edge runs
        /// angleSpan further than the top, so that near the end the cut tilts forward over
        /// angleLength units.
        /// </summary>
        private void TestTiltForwardCut()
        {
            double angleLength = 5;
            double angleSpan = 5;

            Material2 stock;
            Machine2 macine;
            CamAPI.GetMatMacOrDefault(out stock, out macine);

            Poly2d pl1 = SelectPoly(ad.ajm.jmm());
            if (pl1 == null)
                return;
            Poly2d pl2 = new Poly2d(pl1);
            double param;
            // The out value is used as a direction: the next line adds a point angleSpan units
            // beyond pl1's end along it.
            pl2.Eval(1, out param);
            pl2.Add(pl1.End.Polar(param, angleSpan));
            // These are parameter fractions angleLength from the top end and angleLength +
            // angleSpan from the bottom end. For length 100 top, ttt1 = 0.95; the bottom is then
            // 105 long, so ttt2 = 95/105 ≈ 0.905.
            double ttt1 = (pl1.Length - angleLength) / pl1.Length;
            double ttt2 = (pl2.Length - angleLength - angleSpan) / pl2.Length;

            PartDef prt = new PartDef(new PartPoly(pl1), ad.ajm.rxf(), 1);
            prt.VoidPart = true;
            // The top contour sits at height 0 and the extended one at -stock.Thickness, the
            // underside of the sheet.
            RuledBevel rb = new RuledBevel(pl1, pl2, 0, -stock.Thickness);
            // The default correspondence is replaced by three pairs tying start to start, ttt1 to
            // ttt2 and end to end, so only the last stretch of the surface leans.
            rb.con.Clear();
            rb.con.Add(new Pair<double, double>(0, 0));
            rb.con.Add(new Pair<double, double>(ttt1, ttt2));
            rb.con.Add(new Pair<double, double>(1, 1));
            prt.RuledBevels.Add(rb);
            Lead li = new Lead(ad.ajm.fjz(), 2, 0, 0, 0, 0, 0, 0, PiercingType.AirStart);
            // The cut takes its geometry from the ruled bevel with compensation off, and
            // BevelMode.Ruled is set on it.
            PrepCut pc = new PrepCut(prt, CuttingSource.RuledBevel, 0, 0, 1, li, Compensation.Off, ad.ajm.rxf());
            pc.bevel = BevelMode.Ruled;
            EntityPart ep = new EntityPart(prt, new Matrix2d());
            ep.Part.OperationsAdd(pc);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
        }
        /// <summary>
        /// Repeatedly lets the user pick an entity and a point on it, then drag to choose cut
        /// direction and lead side. The original is replaced by one poly of lead-in, path and
        /// lead-out. The loop ends when either prompt is not confirmed.
        /// </summary>
        private void TestDragLead()
        {
            Material2 stock;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out stock, out machine);

            LeadForm lf = new LeadForm(LeadType.External, machine.Type, true, 0);

            if (lf.ShowDialog() != DialogResult.OK)
                return;

            // A dialog closed with OK but with no lead chosen also ends the command.
            if (lf.selectedlead == null)
                return;

            Lead inlead = lf.selectedlead;
            double overcut = inlead.Overcut;

            while (true)
            {
                LinkListNode<Entity> resent;

                if (CoreAPI.SelectEntity(out resent, LTF.SelectObject) != DALVEREX.DORROTRA.InputResult.OK)
                    break;

                Poly2d pl = resent.Data.ToPoly();
                // Closing with tolerance 1e-6 lets near-closed contours be treated as closed
                // below.
                pl.TryClose(1e-6);

                Poly2d other = new Poly2d(pl);
                other.Reverse();

                Point2d mousePoint;
                // The preview draws a line from the cursor to its closest point on the contour.
                CoreAPI.GetPoint(out mousePoint, null, ad.ajm.fnm(), delegate(XORDrawer x)
                {
                    Point2d cp = pl.ClosestPoint(x.TrackingPoint);
                    x.GetPainter().DrawLineT(x.TrackingPoint.x, x.TrackingPoint.y, cp.x, cp.y);
                });

                Point2d start = pl.ClosestPoint(mousePoint);
                // para is the parameter of the picked point, and raa, the out value of Eval, is
                // the tangent direction there. line1 runs along that tangent and line2 at right
                // angles to it; CalcLeadGeometry uses both to classify the cursor.
                double para = pl.Param(start);
                double raa;
                pl.Eval(para, out raa);
                Line2d line1 = new Line2d(start, start.Polar(raa, 1));
                Line2d line2 = new Line2d(start, start.Polar(raa + Math.PI * 0.5, 1));

                // For an open contour, poly1 runs from the pick to the end and poly2 from the pick
                // back to the start, reversed so that it also begins at the pick.
                Poly2d poly1 = pl.SubPoly(para, 1 - para);
                Poly2d poly2 = pl.SubPoly(0, para);
                poly2.Reverse();

                if (pl.Closed)
                {
                    double l = pl.Length;
                    // For a closed contour, each direction covers the whole loop plus the overcut.
                    // Example: length 200 and overcut 2 give p = 1.01, so each path wraps 2 units
                    // past its own start.
                    double p = (l + overcut) / l;

                    poly1 = pl.SubPoly(para, p);
                    poly2 = pl.SubPoly(para, -p);
                }

                // The overcut is already built into poly1 and poly2. Zeroing it keeps GetLeadin
                // and GetLeadout from adding it again; later picks take it from overcut, read
                // before the loop.
                inlead.Overcut = 0;

                Poly2d lin1 = inlead.GetLeadin(poly1);
                Poly2d lin2 = inlead.GetLeadin(poly2);

                Poly2d lout1 = inlead.GetLeadout(poly1,1);
                Poly2d lout2 = inlead.GetLeadout(poly2, 1);

                // The mirrored copies put each lead on the other side. Lead-ins are mirrored
                // across the tangent at the pick, and lead-outs across the end tangent of their
                // path.
                Poly2d lin1m = new Poly2d(lin1);
                Poly2d lin2m = new Poly2d(lin2);

                Poly2d lout1m = new Poly2d(lout1);
                Poly2d lout2m = new Poly2d(lout2);

                lin1m.Mirror(start, line1.End);
                lin2m.Mirror(start, line1.End);
                lout1m.Mirror(poly1.End, poly1.End.Polar(poly1.Arc(poly1.EdgeCount - 1).EndTangent, 1));
                lout2m.Mirror(poly2.End, poly2.End.Polar(poly2.Arc(poly2.EdgeCount - 1).EndTangent, 1));

                // The preview recomputes the chosen combination on every cursor move from the
                // precomputed leads; cancelling here ends the whole loop.
                if (CoreAPI.GetPoint(out mousePoint, null, LTF.Lead, delegate(XORDrawer x)
                {
                    Poly2d previewIn, previewOut, previewPath, previewRes;

                    CalcLeadGeometry(line1, line2, poly1, poly2, lin1, lin2, lin1m, lin2m, lout1, lout2, lout1m, lout2m, x.TrackingPoint, out previewIn, out previewOut, out previewPath, out previewRes);

                    Painter p = x.GetPainter();

                    p.Color = 0xFF0000;
                    p.LineWidth = 2;
                    p.DrawPathT(DirectDrawUtil.ToPath(previewPath));

                    p.Color = 0xFF00FF;
                    p.LineWidth = 3;
                    p.DrawPathT(DirectDrawUtil.ToPath(previewOut));

                    p.Color = 0x008000;
                    p.DrawPathT(DirectDrawUtil.ToPath(previewIn));
                }) != InputResult.OK)
                {
                    break;
                }
                Poly2d lin, lout, cutPath, res;
                CalcLeadGeometry(line1, line2, poly1, poly2, lin1, lin2, lin1m, lin2m, lout1, lout2, lout1m, lout2m, mousePoint, out lin, out lout, out cutPath, out res);
                // An empty result after Clean leaves the original entity untouched. Otherwise the
                // new poly keeps the original's colour and the original is erased.
                res.Clean();

                if (res.EdgeCount > 0)
                {
                    CadAPI.AddPoly(res, resent.Data.Color);
                    CoreAPI.CurrentDrawing.EraseEntity(resent);
                    CoreAPI.Redraw();
                }
            }
        }

        /// <summary>
        /// line2 crosses the path at the pick point. The cursor's side of line2 picks the
        /// direction: left selects poly2 with the second lead set, otherwise poly1 with the first.
        /// The side of line1 then chooses between the plain and mirrored leads, with the mirrored
        /// set used in one diagonal pair of quadrants.
        /// </summary>
        private void CalcLeadGeometry(Line2d line1, Line2d line2, Poly2d poly1, Poly2d poly2, Poly2d lin1, Poly2d lin2, Poly2d lin1m, Poly2d lin2m, Poly2d lout1, Poly2d lout2, Poly2d lout1m, Poly2d lout2m, Point2d tracking, out Poly2d lin, out Poly2d lout, out Poly2d pl, out Poly2d res)
        {
            if (line1.Side(tracking) == Side.Left)
            {
                if (line2.Side(tracking) == Side.Left)
                {
                    lin = lin2;
                    lout = lout2;
                    pl = poly2;
                }
                else
                {
                    lin = lin1m;
                    lout = lout1m;
                    pl = poly1;
                }
            }
            else
            {
                if (line2.Side(tracking) == Side.Left)
                {
                    lin = lin2m;
                    lout = lout2m;
                    pl = poly2;
                }
                else
                {
                    lin = lin1;
                    lout = lout1;
                    pl = poly1;
                }
            }

            // The result chains lead-in, path and lead-out, each added as a copy, so the shared
            // inputs stay unchanged for the next preview call.
            res = new Poly2d(lin);
            res.Add(new Poly2d(pl));
            res.Add(new Poly2d(lout));
        }

        /// <summary>
        /// Previews a stock outline rotated about a picked origin by a cut angle taken from the
        /// cursor, and offset by the standoff that GetStandoffDist gives for that angle.
        /// </summary>
        private void StandoffTest()
        {
            Poly2d stock = SelectPoly(ad.ajm.rxg());
            if (stock == null)
                return;

            double angle1;
            if (CoreAPI.GetAngle(out angle1, null, ad.ajm.nit(), Math.PI * 0.25) == InputResult.Cancel)
                return;

            double angle2;
            if (CoreAPI.GetAngle(out angle2, null, ad.ajm.rxh(), Math.PI * 7.0 / 18.0) == InputResult.Cancel)
                return;

            double dist1;
            if (CoreAPI.GetDist(out dist1, null, ad.ajm.rxi()) == InputResult.Cancel)
                return;

            double mindist = ((Math.Sin((Math.PI * 0.5) - angle2) * dist1) / (Math.Sin(angle2) - Math.Sin(angle1)));

            Point2d origo;
            CoreAPI.GetPoint(out origo, null, ad.ajm.mmg());

            Point2d pos2;
            CoreAPI.GetPoint(out pos2, null, ad.ajm.rxj(), delegate(XORDrawer x)
            {
                Painter p = x.GetPainter();

                // The cut angle is π minus the direction from origo to the cursor.
                double cutAngle = (Math.PI) - origo.Angle(x.TrackingPoint);

                double standoff = GetStandoffDist(angle1, angle2, dist1, cutAngle);
                // Beyond angle2 the standoff is held at dist1, which is also the formula's value
                // at angle2, so the preview does not jump.
                if (cutAngle > angle2)
                    standoff = dist1;

                Vector2d offsetVec = Vector2d.CreateFromAngleAndLength((Math.PI * 0.5) - cutAngle, standoff);

                Poly2d initPos = new Poly2d(stock);
                initPos.Rotate(-cutAngle, origo);
                GFXPath path1 = DirectDrawUtil.ToPath(initPos);
                // Up to angle1 no offset is applied; the first path is drawn before this shift and
                // the second after it, so both positions appear.
                if (cutAngle > angle1)
                    initPos.Translate(offsetVec);

                GFXPath path2 = DirectDrawUtil.ToPath(initPos);

                p.Color = 0xFFFFFF;
                p.DrawPathT(path1);

                p.Color = 0xFF0000;
                p.DrawPathT(path2);

            }, origo);
        }

        /// <summary>
        /// Interpolates the standoff: it is 0 at a3 = a1 and equals hd at a3 = a2, because sin(π/2
        /// - a3) is cos a3. Example: a1 = 45°, a2 = 70°, hd = 10 give draw ≈ 14.70; for a3 = 60°,
        /// 14.70 × 0.159 / 0.5 ≈ 4.67. Near a3 = π/2 the divisor approaches zero.
        /// </summary>
        private double GetStandoffDist(double a1, double a2, double hd, double a3)
        {
            double draw = ((Math.Sin((Math.PI * 0.5) - (a2)) * hd) / (Math.Sin(a2) - Math.Sin(a1)));
            double sina = ((Math.PI * 0.5) - a3);
            return (draw * (Math.Sin(a3) - Math.Sin(a1))) / Math.Sin(sina);
        }

        /// <summary>
        /// Marks each closed piece of a part's difference region with area above 0.1 by its
        /// bounding circle. The circle is grown by 1 and given a radius of at least 3, so small
        /// pieces stay visible.
        /// </summary>
        private void ShowDiffGeoemtryOnPart()
        {
            foreach (LinkListNode<Entity> ent in CamAPI.SelectParts())
            {
                EntityPart ep = ent.Data as EntityPart;

                Region2d diffReg = ep.CalcDiff();

                foreach (Poly2d pl in diffReg)
                {
                    if (pl.Closed && pl.Area > 0.1)
                    {
                        Circle2d ci = BoundingCircle.Calculate(pl);
                        ci.Radius += 1;
                        if (ci.Radius < 3)
                            ci.Radius = 3;
                        CadAPI.AddCircle(ci, CadColor.Red, null, null, LineWeightID.LW1_00);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the area of the part's current geometry that lies outside its original geometry.
        /// Both are moved by the part matrix into drawing coordinates and flattened with tolerance
        /// 0.001 before the Clipper subtraction.
        /// </summary>
        private Region2d CalcDiff(EntityPart prt)
        {
            Region2d g1 = new Region2d();
            Region2d g2 = new Region2d();
            foreach (PartPoly pp in prt.Part.Part.Geometry)
                g1.Add(pp.ToPoly());

            foreach (Poly2d ge2 in prt.Part.Part.Original)
                g2.Add(ge2.ToPoly());

            g1.Transform(prt.Matrix);
            g2.Transform(prt.Matrix);

            g1 = g1.Flatten(0.001, FlattenMode.None);
            g2 = g2.Flatten(0.001, FlattenMode.None);

            return ClipperBoolean.Subtract(g1, g2);
        }

        /// <summary>
        /// Places the selected extents left to right, moving each one's centre to the closest point
        /// of the union of the earlier ones. Those earlier extents are grown by half its width and
        /// height first; for a 4 × 6 rectangle each earlier one grows 2 units left and right and 3
        /// up and down.
        /// </summary>
        private void SeparateRectangles()
        {
            InputSelect isel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);

            if (isel.Activate() == InputResult.Cancel)
                return;

            List<Extents2d> rects = new List<Extents2d>();

            foreach (LinkListNode<Entity> sel in isel.SelectedEntites)
                rects.Add(sel.Data.Extents);

            rects.Sort((a, b) =>
            {
                return a.Left.CompareTo(b.Left);
            });

            for (int i = 0; i < rects.Count; i++)
            {
                Extents2d rect = rects[i];

                Region2d all = new Region2d();

                for (int j = 0; j < i; j++)
                {
                    Extents2d r2 = rects[j].Extents;
                    r2.Left -= rect.Width * 0.50;
                    r2.Right += rect.Width * 0.50;

                    r2.Bottom -= rect.Height * 0.50;
                    r2.Top += rect.Height * 0.50;

                    all.Add(r2.ToPoly());
                }

                // The first rectangle has no predecessors and is drawn where it is.
                if (all.Count > 0)
                {
                    all = ClipperBoolean.Union(all);
                    Point2d closesPoint = all.ClosestPoint(rect.Center);
                    rect.Translate(closesPoint - rect.Center);
                }

                CadAPI.AddExtents(rect, CadColor.Red);
            }
        }
        private void TestMacMultiChange()
        {
            MacMultiChangeForm.Apply();
        }

        /// <summary>
        /// Flattens the selected regions with tolerance 0.01 and draws the aligned box of all their
        /// points.
        /// </summary>
        private void TestAlignedBox()
        {
            CadAPI.AddPoly(Calc.AlignedBox(SelectRegions(ad.ajm.jkm()).Flatten(0.01).GetPoints()), CadColor.Magenta);
        }

        private void TestBoolExtract()
        {
            CoreAPI.RunUserCommand(ad.ajm.rxk());
        }
        /// <summary>
        /// Opens a TCP connection to port 9100 of a fixed address and writes a fixed string as
        /// ASCII. Any failure, including the connect, is shown as a message.
        /// </summary>
        private void TestLaser()
        {
            try
            {
                EndPoint remote = new IPEndPoint(IPAddress.Parse(ad.ajm.rxl()), 9100);

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(remote);

                NetworkStream ns = new NetworkStream(socket);
                string s1 = ad.ajm.rxm();
                byte[] data = Encoding.ASCII.GetBytes(s1);
                ns.Write(data, 0, data.Length);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Parses a hatch-pattern text file into HatchPattern objects and writes each one's
        /// ToCodeString to another file. Lines matched by the two skip tests are ignored. Header
        /// lines start a new pattern, and the rest are hatch lines of the pattern being built.
        /// </summary>
        private void ParsePatFile()
        {
            List<HatchPattern> pats = new List<HatchPattern>();

            HatchPattern current = null;

            foreach (string line in File.ReadAllLines(ad.ajm.rxn()))
            {
                string line2 = line.Trim();

                if (line2.StartsWith(ad.ajm.ejy()) || line2 == ad.ajm.dkb())
                    continue;

                if (line2.StartsWith(ad.ajm.ffg()))
                {
                    // Exactly one leading character is dropped, then the previous pattern, if any,
                    // is stored.
                    line2 = line2.Substring(1);

                    if (current != null)
                        pats.Add(current);

                    int commaPos = line2.IndexOf(',');
                    string name = line2;
                    string name2 = ad.ajm.dkb();

                    // The text is split at the first comma. A comma at position 0 leaves the whole
                    // text as the name.
                    if (commaPos > 0)
                    {
                        name = line2.Substring(0, commaPos);
                        name2 = line2.Substring(commaPos + 1);
                    }

                    current = new HatchPattern(name.Trim(), name2.Trim());
                }
                else
                {
                    if (current == null)
                    {
                        // A data line before any header is reported and skipped.
                        MessageBox.Show(ad.ajm.rxo() + line2);
                        continue;
                    }

                    string[] elems = line2.Split(',');

                    if (elems.Length < 5)
                    {
                        MessageBox.Show(ad.ajm.rxp() + line2);
                        continue;
                    }

                    List<double> doubles = new List<double>();

                    // Every field must parse as an invariant-culture number; one that does not
                    // throws and stops the whole parse.
                    foreach (string elem in elems)
                        doubles.Add(double.Parse(elem, System.Globalization.CultureInfo.InvariantCulture));

                    // The first five numbers go to HatchLine and the rest become its dash list.
                    // For example 45,0,0,0,3.175,2,-1 gives dashes [2, -1].
                    List<double> dashes = new List<double>();
                    for (int t = 5; t < doubles.Count; t++)
                        dashes.Add(doubles[t]);

                    current.Lines.Add(new HatchLine(doubles[0], doubles[1], doubles[2], doubles[3], doubles[4], dashes));
                }
            }

            // The last pattern has no following header, so it is stored here.
            if (current != null)
                pats.Add(current);

            StringBuilder sb = new StringBuilder();

            foreach (HatchPattern hat in pats)
                sb.AppendLine(hat.ToCodeString());

            File.WriteAllText(ad.ajm.rxq(), sb.ToString());
        }

        /// <summary>
        /// Adds a hatch entity over a selected region using a named pattern with the shown numeric
        /// arguments; no region means no change.
        /// </summary>
        private void TestHatch()
        {
            Region2d reg = SelectRegion(ad.ajm.rxr());
            if (reg == null)
                return;
            EntityHatch eh = new EntityHatch(reg, ad.ajm.rlr(), 0, 1, new Point2d());
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, eh);
        }

        /// <summary>
        /// The inner loop runs only for l = 0, so a point is drawn for each j + k = 100 with j and
        /// k below 100: 99 points, from j = 1, k = 99 at (189.1, 70.3) to j = 99, k = 1 at (100.9,
        /// 99.7).
        /// </summary>
        private void TESTPACPOD()
        {
            for (int j = 0; j < 100; j++)
            {
                for (int k = 0; k < 100; k++)
                {
                    for (int l = 0; l < 1; l++)
                    {
                        if (j + k + l == 100)
                            CadAPI.AddPoint(new Point2d(j + k * 1.9 + l * 1.9, j + k * 0.7 + l * 1.7), CadColor.Red);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the text at a fixed address and shows it.
        /// </summary>
        private void PublicIP()
        {
            MessageBox.Show(new WebClient().DownloadString(ad.ajm.rxs()));
        }

        /// <summary>
        /// Collects the region's boundaries and its inward offsets at toolsize, 2×toolsize and so
        /// on until the offset is empty. The rings are sorted into nesting levels and joined into
        /// one spiral poly, which is drawn.
        /// </summary>
        private void SpiralFill()
        {
            Region2d reg = SelectRegion(ad.ajm.rxr());

            if (reg == null || reg.Count <= 0)
                return;

            double toolsize;
            if (CoreAPI.GetDist(out toolsize, null, ad.ajm.rxt(), 10) != InputResult.OK)
                return;

            reg.Normalize();

            List<Poly2d> allSpirals = new List<Poly2d>();
            // The original boundaries are kept as the outermost rings, at index 0 onward.
            allSpirals.AddRange(reg.Polys);

            double currentOffset = toolsize;

            while (true)
            {
                Region2d reg2 = reg.OffsetUnion(-currentOffset, OffsetGapType.SquareOffset);
                
                if (reg2 == null || reg2.Count <= 0)
                    break;

                allSpirals.AddRange(reg2.Polys);
                currentOffset += toolsize;
            }

            List<LevInfo> polys = new List<LevInfo>();

            for (int i = 0; i < allSpirals.Count; i++)
            {
                // Each LevInfo keeps the ring's index, so the level tree can refer back into
                // allSpirals.
                polys.Add(new LevInfo(allSpirals[i], i));
            }

            LevSort.SortLevels(polys);

            Stopwatch sw = Stopwatch.StartNew();

            NTreeNode<List<int>> root = new NTreeNode<List<int>>(new List<int>());

            CalcSpiralLevels(polys, 0, root);

            Poly2d final = new Poly2d();

            CreateSpiral(allSpirals, root, 1, toolsize, ref final);

            sw.Stop();
            CadAPI.AddPoly(final, CadColor.Yellow);
        }

        /// <summary>
        /// Walks the rings from the last back to the first. Each ring is opened with a gap of
        /// length d that starts at the point closest to where the previous piece began. Rings
        /// shorter than d are left out.
        /// </summary>
        private List<Poly2d> SplitSpiral(List<Poly2d> polys, double d)
        {
            List<Poly2d> res = new List<Poly2d>();

            if (polys.Count <= 0)
                return res;

            Point2d startPos = EndOfLongestSeg(polys[polys.Count - 1]);

            for (int i = polys.Count - 1; i >= 0; i--)
            {
                double L = polys[i].Length;
                // t is d as a fraction of the ring's length: L = 200 and d = 10 give t = 0.05, so
                // the piece covers 95% of the ring.
                double t = d / L;

                if (t > 1)
                    continue;

                double paraCP = polys[i].Param(polys[i].ClosestPoint(startPos));
                Poly2d small = polys[i].SubPoly(paraCP + t, 1 - t);
                res.Add(small);

                startPos = small.Start;
            }

            // This second pass splits each piece again near the previous piece's end and draws the
            // parts. Any exception, including an empty res, is ignored, so the returned list does
            // not depend on it.
            try
            {
                List<Poly2d> splits = new List<Poly2d>();
                splits.Add(res[0]);

                for (int i = 1; i < res.Count; i++)
                {
                    startPos = res[i].ClosestPoint(res[i - 1].End);

                    double L = res[i].Length;
                    double t = d / L;

                    if (t > 1)
                        continue;

                    double paraCP = res[i].Param(startPos);
                    double paraCP2 = paraCP + t;

                    List<Poly2d> split = res[i].Split(paraCP, paraCP2);

                    splits.Add(split[0]);

                    if (split.Count > 2)
                    {
                        splits.Add(split[2]);
                    }
                }

                foreach (Poly2d pl in splits)
                    CadAPI.AddPoly(pl, CadColor.Yellow);
            }
            catch
            {
            }

            // The pieces were collected in reverse ring order, so reversing restores the input
            // order.
            res.Reverse();

            return res;
        }

        /// <summary>
        /// Returns the end of the longest segment. Strict comparison keeps the first of
        /// equal-length segments; with no segments of positive length the poly's own end is
        /// returned.
        /// </summary>
        private Point2d EndOfLongestSeg(Poly2d pl)
        {
            Point2d res = pl.End;
            double max = 0;

            foreach (Arc2d arc in pl)
            {
                double dd = arc.Length;

                if (dd > max)
                {
                    max = dd;
                    res = arc.End;
                }
            }

            return res;
        }
    }
}
