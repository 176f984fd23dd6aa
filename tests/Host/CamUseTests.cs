using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DataExchange;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The CAM path as a user runs it: a part with a hole made by the part command (toolpath,
    /// leads), microjoints, a sheet, the cut order and the NC text the LISP post-processor writes
    /// with the script below. Steps behind a CAM licence check are run from just behind it.
    /// </summary>
    [Collection("Program")]
    public class CamUseTests
    {
        static Drawing NewCamDrawing()
        {
            Drawing drw = InputDriver.NewCamDrawing();
            CamAPI.Variables.Mac2.Name = "camuse";
            ProgramFixture.FreshSettings("camuse");
            return drw;
        }

        /// <summary>A 200 x 100 part with a round hole (r 20) in its middle, its toolpath made as the part dialog makes it.</summary>
        static LinkListNode<Entity> PartWithHole(Drawing drw) => PartOf(drw, Rect(0, 0, 200, 100), Circle(100, 50, 20));

        /// <summary>A part of the outlines, its toolpath made as the part dialog makes it.</summary>
        static LinkListNode<Entity> PartOf(Drawing drw, params Poly2d[] outlines) => PartOf(drw, null, outlines);

        /// <summary>The same, the part dialog filled further first.</summary>
        static LinkListNode<Entity> PartOf(Drawing drw, Action<CreatePartForm> fill, params Poly2d[] outlines)
        {
            foreach (Poly2d outline in outlines)
                drw.AddEntity(new EntityPoly(outline)).Data.Selected = true;
            Run(Registered("Cam2d2.CommandCreatePart"), Dialog<CreatePartForm>(f =>
            {
                Get<CheckBox>(f, "CreateToolpath").Checked = true;
                Get<CheckBox>(f, "GeometryOptimization").Checked = false;
                fill?.Invoke(f);
                Click(f, "button1_Click");
            }));
            // The dialog keeps its choices for the next part (of any later test): back to their first values.
            var vars = CamAPI.SystemVariables;
            vars.AutoQuantity = vars.UseTextAsName = false;
            vars.PartQuantity = 1;
            if (fill != null) vars.DefaultPartName = "";
            LinkListNode<Entity> node = null;
            CoreAPI.TraverseEntities(e => { if (e.Data is EntityPart) node = e; });
            return node;
        }

        /// <summary>The cuts' paths, as the post-processor gets them (part coordinates), by contour index.</summary>
        static Dictionary<int, Poly2d> Paths(EntityPart part)
        {
            Poly2d li, lo;
            return part.Part.Operations.OfType<PrepCut>().ToDictionary(c => c.Index, c => c.Cutting(out li, out lo).ToPoly());
        }

        [Fact]
        public void ContourCutRunsTheOutlineClockwiseAndTheHoleCounterClockwiseWithTheToolOnTheLeft()
        {
            // The contour cut's defaults (first entries of its lists): outside "tool on left, CW",
            // holes "tool on left, CCW".
            var part = (EntityPart)PartWithHole(NewCamDrawing()).Data;
            Dictionary<int, Poly2d> paths = Paths(part);
            Assert.Equal(Direction.Clockwise, paths[0].Direction);
            Assert.Equal(Direction.CounterClockwise, paths[1].Direction);
            Assert.All(part.Part.Operations.OfType<PrepCut>(), c => Assert.Equal(Compensation.ToolOnLeft, c.Compensation));
        }

        /// <summary>
        /// The NC text of the part on a sheet (zero point at its lower left corner, -50, -50), as
        /// the post-processor writes it with the script.
        /// </summary>
        static List<string> Nc(LinkListNode<Entity> part, Poly2d rapid = null, Poly2d last = null, string script = Script)
        {
            CamAPI.CreateSheet(Rect(-50, -50, 500, 300), 0, "S1");
            var cutorder = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part }).Data;
            cutorder.Nodes[0] = new CutOrderNode(part, rapid);
            if (last != null)
                cutorder.Nodes.Add(new CutOrderNode(null, last));
            string dir = Path.Combine(CoreAPI.PathShared, "PostProcessorFolder");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "PostProcessorFile.lsp"), script);
            Material2 mat;
            Machine2 mac;
            Assert.True(CamAPI.GetMatMac(out mat, out mac));
            EntityCutOrder order;
            Assert.True(Cam2d2.PostProcess.Utils.GetCutOrder(out order, mac));
            var options = new Cam2d2.PostProcess.ProcessUserOptions();
            var post = new Cam2d2.PostProcess.PostProcessorLISP(CoreAPI.CurrentDrawing, mac, mat, options);
            var pre = new Cam2d2.PostProcess.PreProcessor(new Cam2d2.PostProcess.PostProcessorSimTrans(post), new ProcessSettings(mac.ToolDiameter / 2, mac.ToolDiameter * 0.5), options);
            string error;
            Assert.True(pre.RunPostprocessor(order, out error), error);
            return post.Result.ToList();
        }

        [Fact]
        public void WithoutACutOrderTheSelectedPartGetsOneFromTheCornerOfItsSheet()
        {
            // As the running program is used (part, sheet, then the processing command with no cut
            // order drawn): the cut order of the selected part is made, its zero point at the lower
            // left corner of the sheet under it (-50, -50), and kept in the drawing.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = PartWithHole(drw);
            CamAPI.CreateSheet(Rect(-50, -50, 500, 300), 0, "S1");
            node.Data.Selected = true;
            EntityCutOrder order = null;
            Run(new Behind(() => Cam2d2.PostProcess.Utils.GetCutOrder(out order, CamAPI.Variables.Mac2)));
            Assert.Same(node, order.Nodes.Single().PartNode);
            Assert.Equal("-50 -50", order.ZeroPoint.x + " " + order.ZeroPoint.y);
            Assert.Contains(order, All<EntityCutOrder>(drw));
        }

        [Fact]
        public void TheCutOrderCommandOrdersThePickedPartsFromTheCornerOfTheirSheet()
        {
            // The cut order command (just behind its check), the part with the hole picked, then a
            // 50 x 30 part nearer the sheet's corner (-50, -50), Enter, its window closed: one
            // order, its zero point at the corner, the nearer part cut first.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> big = PartWithHole(drw);
            LinkListNode<Entity> small = CamAPI.CreatePart(Rect(-40, -40, 50, 30), 1, "P2");
            ((EntityPart)small.Data).Part.OperationsAdd(new PrepCut(((EntityPart)small.Data).Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            CamAPI.CreateSheet(Rect(-50, -50, 500, 300), 0, "S1");
            foreach (Entity e in drw.ModelSpace.Data.Entities) e.Selected = false;
            ProgramFixture.FreshSettings("camuse"); // the part dialog's settings share the sort method's (hidden) id
            Run(PastCheck("Cam2d2.CommandCutorder"), Pick(0, 50), Pick(-40, -25), Key(Keys.Enter));
            EntityCutOrder order = All<EntityCutOrder>(drw).Single();
            Assert.Equal("-50 -50", order.ZeroPoint.x + " " + order.ZeroPoint.y);
            Assert.Equal(new[] { small.Data, big.Data }, order.Nodes.Where(n => n.Part != null).Select(n => (Entity)n.Part));
        }

        [Fact]
        public void AWasherMadeByThePartCommandIsOnePartWithItsHole()
        {
            // Two circles round one centre (r 60 and r 50; each a closed outline of two half arcs):
            // one part, the inner circle its hole, area pi (60^2 - 50^2).
            Drawing drw = NewCamDrawing();
            PartDef def = ((EntityPart)PartOf(drw, Circle(100, 100, 60), Circle(100, 100, 50)).Data).Part.Part;
            Assert.Single(All<EntityPart>(drw));
            Assert.Equal(Math.PI * 1100, def.Original.Area, 6);
        }

        [Fact]
        public void ThePartsToolpathLeavesNothingInTheDrawingButThePart()
        {
            // A 100 x 50 part with a round hole (r 10): the leads tried against the outlines and
            // found crossing them leave no marks (the kernel's collision test drew each crossing:
            // 210 arcs and 210 points).
            Drawing drw = NewCamDrawing();
            PartOf(drw, Rect(0, 0, 100, 50), Circle(50, 25, 10));
            Assert.IsType<EntityPart>(drw.ModelSpace.Data.Entities.Single());
        }

        /// <summary>
        /// The microjoint command's spread over the selected part's outline (one joint, 2 wide: a lead
        /// with a negative overcut and no length), just behind its licence check and dialog.
        /// </summary>
        static IUserCommand Microjointed(LinkListNode<Entity> node)
        {
            IUserCommand cmd = Registered("Cam2d2.CommandMicrojoints");
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            cmd.GetType().GetField("mac", all).SetValue(cmd, CamAPI.Variables.Mac2);
            cmd.GetType().GetField("mat", all).SetValue(cmd, CamAPI.Variables.Mat2);
            cmd.GetType().GetField("replaced", all).SetValue(cmd, new Set<LinkListNode<Entity>>());
            var joint = new Lead("", 0, 0, 0, 0, 0, 0, -2, PiercingType.OnContour) { Type = LeadType.Microjoint };
            node.Data.Selected = true;
            Run(new Behind(() => cmd.GetType().GetMethod("MultiBridge", all).Invoke(cmd, new object[] { joint, false, 600.0, 1 })));
            return cmd;
        }

        [Fact]
        public void AfterAMicrojointTheCutGoesOnFromWhereTheToolWasPutDown()
        {
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            Microjointed(node);
            CoreAPI.TraverseEntities(e => { if (e.Data is EntityPart) node = e; });
            Assert.Equal(3, ((EntityPart)node.Data).Part.Operations.OfType<PrepCut>().Count());
            List<string> nc = Nc(node);
            // Past the joint the tool is put down at the rapid's point and the cut starts there.
            // Past the joint (the last rapid) the tool is put down at the rapid's point and the cut starts there.
            int at = nc.FindLastIndex(l => l.StartsWith("G0"));
            Assert.Equal("M3", nc[at + 1]);
            Assert.Equal(nc[at].Replace("G0", "G1"), nc[at + 2]);
        }

        [Fact]
        public void CancellingTheRemovalOfMicrojointsErasesTheLinesMarkingThem()
        {
            // A joint spread over the outline as above, then the command's removal, cancelled at
            // its selection: the lines drawn over the joints go with it.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = PartWithHole(drw);
            IUserCommand cmd = Microjointed(node);
            bool removed = true;
            Run(new Behind(() => removed = (bool)cmd.GetType().GetMethod("Remove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)), Key(Keys.Escape));
            Assert.False(removed);
            Assert.Empty(All<EntityLine>(drw));
        }

        [Fact]
        public void OnATableWithMirroredXTheArcCentresAreMirroredWithTheArcs()
        {
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            ((EntityPart)node.Data).Part.OperationsAdd(new PrepPoint(((EntityPart)node.Data).Part.Part) { Pos = new Point2d(30, 30), Type = PointType.Drilling });
            CamAPI.Variables.Mac2.AxisDirection = 1; // -X, Y: the machine form's second entry
            List<string> nc = Nc(node);
            // The drilling at 30, 30 (80, 80 from the zero point) is where its rapid went.
            Assert.Equal("DRILL X-80.00 Y80.00", nc[nc.IndexOf("G0 X-80.00 Y80.00") + 2]);
            // The hole (centre 100, 50; 150, 100 from the zero point) is cut round -150, 100.
            Assert.Contains(nc, l => l.StartsWith("G1 X-1"));
            Assert.Contains(nc, l => l.EndsWith(";C -150.00,100.00"));
            Assert.DoesNotContain(nc, l => l.EndsWith(";C 150.00,100.00"));
        }

        [Fact]
        public void OnATableWithMirroredXTheControllersToolSideIsMirroredWithTheCut()
        {
            // The controller compensates (the machine's third choice): the cuts have the tool on
            // the left (1) in the drawing; on a -X, Y table they run the other way round, so the
            // controller is told right (2), side and kerf, or it cuts into the part and the hole's rim.
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            CamAPI.Variables.Mac2.InternalToolCompensationI = 2;
            CamAPI.Variables.Mac2.AxisDirection = 1;
            List<string> nc = Nc(node, null, null, Script + "(defun on-piercing () (write (strcat \"SIDE \" (itoa pd-pierceside) \" \" (itoa pd-in-kerf))))\n");
            Assert.Equal(new[] { "SIDE 2 2", "SIDE 2 2" }, nc.Where(l => l.StartsWith("SIDE")));
        }

        [Fact]
        public void OnATableWithMirroredXTheToolChangeSetsTheHeadsWhereTheFirstCutStarts()
        {
            // A machine of two heads: the first part's tool change names where its first cut
            // starts, the point its rapid then goes to, in table axes (it was left in drawing axes, X+).
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            CamAPI.Variables.Mac2.ToolQuantity = 2;
            CamAPI.Variables.Mac2.AxisDirection = 1;
            List<string> nc = Nc(node, null, null, Script + "(defun on-change-tool () (write (strcat \"TOOL X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3))))\n");
            Assert.Equal(nc.First(l => l.StartsWith("G0")), nc.Single(l => l.StartsWith("TOOL")).Replace("TOOL", "G0"));
        }

        [Fact]
        public void AManualRapidLeadsToItsPartAndTheDrillingIsWhereItsRapidWent()
        {
            // A drilling at 30, 30 of the part, and a rapid through 250, 200 and 350, 200 (drawing)
            // on the part's node: from the zero point (-50, -50) they are at 80, 80 and 300, 250 and 400, 250.
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            ((EntityPart)node.Data).Part.OperationsAdd(new PrepPoint(((EntityPart)node.Data).Part.Part) { Pos = new Point2d(30, 30), Type = PointType.Drilling });
            var rapid = new Poly2d();
            rapid.Add(new Point2d(250, 200));
            rapid.Add(new Point2d(350, 200));
            List<string> nc = Nc(node, rapid);
            int first = nc.IndexOf("G0 X300.00 Y250.00");
            Assert.True(first >= 0 && nc[first + 1] == "G0 X400.00 Y250.00" && first < nc.FindIndex(l => l.StartsWith("(PART")), string.Join("\n", nc));
            Assert.Equal("DRILL X80.00 Y80.00", nc[nc.IndexOf("G0 X80.00 Y80.00") + 2]);
        }

        [Fact]
        public void LoopsAtTheCornersOfTheOutlineKeepItsCutToTheEnd()
        {
            // The outline's cut starts at the corner 200, 100 (250, 150 from the zero point) and
            // runs clockwise; each other corner gets a loop (r 10, 9.5 for the tool), the last
            // at 0, 100, and the cut ends along the top edge at the start corner (one edge: the
            // cleaned path merges its edges in line).
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            PrepCut outline = ((EntityPart)node.Data).Part.Operations.OfType<PrepCut>().Single(c => c.Index == 0);
            outline.HasLoops = true;
            outline.InvalidateCache();
            List<string> nc = Nc(node);
            int end = nc.FindLastIndex(l => l.StartsWith("G3 X254.50 Y155.00"));
            Assert.Equal(new[] { "G3 X40.00 Y150.50", "G1 X250.00 Y150.50" }, nc.Skip(end - 2).Take(2).Select(l => l.Substring(0, l.IndexOf(" Y") + 8)));
        }

        [Fact]
        public void APartsBoxIsWhereThePartLiesAndARapidAfterTheLastPartEndsTheProgram()
        {
            // The part lies at 100, 20 (150, 70 from the zero point); the cut order's last node is
            // a rapid only (the cut order command's Add rapids), to 400, 200.
            NewCamDrawing();
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(100, 20, 100, 50), 1, "P1");
            PartInstance part = ((EntityPart)node.Data).Part;
            part.OperationsAdd(new PrepCut(part.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            var rapid = new Poly2d();
            rapid.Add(new Point2d(400, 200));
            List<string> nc = Nc(node, null, rapid);
            Assert.Contains("(PART P1 150.00 70.00)", nc);
            Assert.Equal(new[] { "G0 X450.00 Y250.00", "M30" }, nc.Skip(nc.Count - 2));
        }

        [Fact]
        public void AMirroredPartsHoleIsStillCutInsideTheHole()
        {
            // The part mirrored about its own middle (x 100), as a mirror transform converts it: its
            // hole (r 20, centre 150, 100 from the zero point) is cut at r 19.5 (tool diameter 1), in the hole.
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            var mirrored = new List<Entity>();
            node.Data.TransformConvert(Matrix2d.CreateMirroring(new Point2d(100, 0), new Point2d(100, 1)), mirrored);
            CoreAPI.CurrentDrawing.EraseEntity(node);
            List<string> nc = Nc(CoreAPI.CurrentDrawing.AddEntity(mirrored.Single()));
            // the mirror image of the unmirrored part's cut, which starts 30 degrees round from (170, 100)
            Assert.Contains(nc, l => l.StartsWith("G2 X130.50 Y100.00 I16.89 J-9.75 ") && l.EndsWith(";C 150.00,100.00"));
            Assert.DoesNotContain(nc, l => l.EndsWith(";C 150.00,100.00") && l.Contains("20.50"));
        }

        [Fact]
        public void AMirroredPartsCutOfALineInsideItKeepsItsLeadsMirrorImage()
        {
            // A line inside the part cut with an arc lead (r 5, 0.5 rad); the part mirrored about x 100.
            NewCamDrawing();
            var ep = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 200, 100), 1, "P1").Data;
            var line = new Poly2d();
            line.Add(new Point2d(50, 50));
            line.Add(new Point2d(150, 60));
            ep.Part.Part.OtherObjects.Add(new PartPoly(line));
            ep.Part.OperationsAdd(new PrepCut(ep.Part.Part, CuttingSource.OtherObject, 0, 0, 1, new Lead("", 10, 5, 0.5, 10, 5, 0.5, 0, PiercingType.OnContour), Compensation.ToolOnLeft, ""));
            var mirrored = new List<Entity>();
            ep.TransformConvert(Matrix2d.CreateMirroring(new Point2d(100, 0), new Point2d(100, 1)), mirrored);
            Func<EntityPart, Poly2d> leadin = e =>
            {
                Poly2d li, lo;
                e.Part.Operations.OfType<PrepCut>().Single().Cutting(out li, out lo);
                li.Transform(e.Matrix);
                return li;
            };
            Poly2d before = leadin(ep), after = leadin((EntityPart)mirrored.Single());
            Assert.Equal(before.NodeCount, after.NodeCount);
            for (int i = 0; i < before.NodeCount; i++)
            {
                Assert.Equal(200 - before[i].X, after[i].X, 6);
                Assert.Equal(before[i].Y, after[i].Y, 6);
            }
        }

        [Fact]
        public void AtAnInnerCornerTheToolpathTurnsWhereItsTwoEdgesMeet()
        {
            // An L-shaped part (its inner corner at 50, 50: 100, 100 from the zero point), its
            // toolpath made by the part command: the tool (diameter 1) turns at 100.5, 100.5, and
            // never comes onto either edge there (at 100.5, 100 or 100, 100.5).
            Drawing drw = NewCamDrawing();
            var l = new Poly2d();
            foreach (double[] xy in new[] { new[] { 0.0, 0 }, new[] { 200.0, 0 }, new[] { 200.0, 50 }, new[] { 50.0, 50 }, new[] { 50.0, 150 }, new[] { 0.0, 150 } })
                l.Add(new Point2d(xy[0], xy[1]));
            l.Closed = true;
            List<string> nc = Nc(PartOf(drw, l));
            Assert.Contains("G1 X100.50 Y100.50", nc);
            Assert.DoesNotContain(nc, c => c.StartsWith("G1 X100.50 Y100.00") || c.StartsWith("G1 X100.00 Y100.50"));
        }

        [Fact]
        public void APolyLeadsPieceTheOtherWayRoundAClosedContourRunsBackFromThePick()
        {
            // The poly lead's piece of a closed contour against its direction (SubPoly with a
            // negative length, behind its licence check): from the top of a r 50 circle (drawn
            // counter-clockwise) clockwise once round, through 50, 0 first (it was empty).
            Poly2d circle = Circle(0, 0, 50);
            Poly2d back = circle.SubPoly(circle.Param(new Point2d(0, 50)), -1);
            Assert.Equal(Math.PI * 100, back.Length, 6);
            Assert.Equal(Direction.Clockwise, back.Direction);
            Assert.Equal("0 50 50 0", string.Join(" ", new[] { back[0].X, back[0].Y, back[1].X, back[1].Y }.Select(v => Math.Round(v, 6))));
        }

        [Fact]
        public void APolyLeadGivesTheSecondContourPickedTheOvercutToo()
        {
            // Past its licence check: a lead (in and out 5 along the contour, overcut 2), then two
            // 100 x 50 outlines each picked at the middle of their bottom edge: each runs the lead
            // in, once round, 2 on, and the lead out, 5 + 300 + 2 + 5 long (the second was 310).
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 100, 50)));
            drw.AddEntity(new EntityPoly(Rect(200, 0, 100, 50)));
            Run(PastCheck("Cam2d2.CommandPolyLead", "Apply"), Dialog<LeadForm>(f => f.selectedlead = new Lead("", 5, 0, 0, 5, 0, 0, 2, PiercingType.OnContour)),
                Pick(50, 0), Pick(50, 0), Pick(40, -10), Pick(250, 0), Pick(250, 0), Pick(240, -10));
            Assert.Equal(new[] { 312.0, 312 }, All<EntityPoly>(drw).Select(e => Math.Round(e.Poly.Length, 6)));
        }

        [Fact]
        public void APolyLeadEndsWhenThePointOnThePickedContourIsCancelled()
        {
            // The contour picked, Escape at the point on it: the command ends, the outline as it was.
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 100, 50)));
            Run(PastCheck("Cam2d2.CommandPolyLead", "Apply"), Dialog<LeadForm>(f => f.selectedlead = new Lead("", 5, 0, 0, 5, 0, 0, 2, PiercingType.OnContour)),
                Pick(50, 0), Key(Keys.Escape));
            Assert.Equal(300, All<EntityPoly>(drw).Single().Poly.Length, 6);
        }

        [Fact]
        public void TheCostEstimateShowsTheSimulatedTimeInSeconds()
        {
            // A 1000 long cut at 1000 a minute (the simulation's times are milliseconds): one minute.
            var nodes = new List<SimNode> { new SimSetup(0, 0, 0, 3000, 1500, 3000, 1, 0, 0, false, 0, 10000, 0, 0, 0, 0), new SimOn(true, 1000), new SimLine(1000, 0, 0, 1000, 1000, 0, 1000, 0, 0, 1000) };
            using (var form = new CostEstimateForm(nodes, null, null))
                Assert.Equal("00:01:00", form.Controls.OfType<ListView>().Single().Items[0].SubItems[1].Text);
        }

        [Fact]
        public void TheDockedBrowserListsAPartAgainWhenRedoBringsItBack()
        {
            // B added, undone (gone from the list), redone: A and B listed once each (B stayed
            // known to the browser after the undo, so the redo listed only A).
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "A");
            drw.UndoStep("a");
            Run(Registered("Cam2d2.CommandDockedBrowser"));
            DockedBrowser browser = CommandDockedBrowser.dockbrowser;
            try
            {
                CamAPI.CreatePart(Rect(200, 10, 100, 50), 1, "B");
                drw.UndoStep("b");
                drw.Undo();
                drw.Redo();
                Control flow = browser.Controls.Find("flowLayoutPanel1", true).Single();
                Assert.Equal("A 1 B 1", string.Join(" ", flow.Controls.Cast<Control>().Select(p => Get<string>(p, "pname") + " " + p.GetType().GetProperty("Qty").GetValue(p))));
            }
            finally
            {
                CoreAPI.DockPanel().Controls.Remove(browser);
                browser.End();
                browser.Dispose();
                CommandDockedBrowser.dockbrowser = null;
            }
        }

        [Fact]
        public void TheSimulationDrawsItsMovesOverThePartsWhereverTheTableIsPlaced()
        {
            // Zero point 10, 20, the table placed -100, -50 off it: a rapid to 100, 0 and a cut to
            // 100, 40 (from the zero point) end at 110, 20 and 110, 60 (they ended 100, 50 lower left).
            var nodes = new List<SimNode> { new SimRapid(100, 0, 0, 6000, 0, 0), new SimLine(100, 40, 0, 1000, 1000, 0, 100, 40, 0, 40) };
            using (var form = new SimulateForm(nodes, new Point2d(10, 20), new Point2d(-100, -50)))
                Assert.Equal("110,20 110,60", string.Join(" ", Get<List<Arc2d>>(form, "moves").Select(m => m.End.x + "," + m.End.y)));
        }

        [Fact]
        public void TheProcessWindowsSimulationKeepsTheTableWithinItsTravelAndHidesTheRapidsWhileItPlays()
        {
            // The simulation the process window asks for (CommandProcess2 behind its licence
            // check) on a 3000 x 1500 table: dragged 100 right of and 700 below the zero point, the
            // table goes no further right than the zero point (its bar 200 past either end); the
            // moves then play from the zero point with the parts' rapids hidden until it closes.
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 500, 300), 5, "S1");
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { PartOf(drw, Rect(10, 10, 100, 50)) }).Data;
            Point2d zero = order.ZeroPoint.As2dPoint();
            var nodes = new List<SimNode> { new SimSetup(0, 0, 0, 3000, 1500, 3000, 1, 0, 0, false, 0, 10000, 0, 0, 0, 0), new SimRapid(10, 10, 0, 6000, 0, 0), new SimLine(110, 10, 0, 1000, 1000, 0, 0, 0, 0, 100) };
            Func<ProcessAction, Func<bool>> process = action => () =>
            {
                ProcessForm2 f = Application.OpenForms.OfType<ProcessForm2>().FirstOrDefault(x => x.Visible);
                if (f == null) return false;
                f.ProcessResult = new ProcessResult("", nodes);
                f.Action = action;
                f.Close();
                return true;
            };
            string table = null, played = null;
            bool rapids = true;
            Func<bool> hover = () =>
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot") return false;
                var drawn = new global::Turtle.PainterExtentsRecorder();
                sink.TriggerTempGraphics(new XORDrawer(drawn) { TrackingPoint = new Point2d(zero.x + 100, zero.y - 700) });
                var box = drawn.RecordedExtents;
                table = string.Join(" ", new[] { box.XMin - zero.x, box.YMin - zero.y, box.XMax - zero.x, box.YMax - zero.y }.Select(v => Math.Round(v / 10) * 10));
                return true;
            };
            Func<bool> play = () =>
            {
                SimulateForm f = Application.OpenForms.OfType<SimulateForm>().FirstOrDefault(x => x.Visible);
                if (f == null) return false;
                played = string.Join(" ", Get<List<Arc2d>>(f, "moves").Select(m => (m.End.x - zero.x) + "," + (m.End.y - zero.y)));
                rapids = EntityPart.ShowRapids;
                f.Close();
                return true;
            };
            Run(new Behind(() => new CommandProcess2().Apply(order, null, null)), process(ProcessAction.Simulate), hover, Pick(zero.x + 100, zero.y - 700), play, process(ProcessAction.None));
            Assert.Equal("-200 -700 3200 800", table);
            Assert.Equal("10,10 110,10", played);
            Assert.False(rapids);
            Assert.True(EntityPart.ShowRapids);
        }

        [Fact]
        public void TheSimulateCommandAddsThePickedOutlineWithoutItsZeroLengthEdgeOrItsNodeInLine()
        {
            // CommandSimulate behind its licence check: the rectangle picked, with its corner
            // 100, 0 given twice and a node 50, 0 in line, comes back once more without either
            // (the in-line edges were never merged: each node's chamfer is its own copy).
            Drawing drw = NewCamDrawing();
            var outline = new Poly2d();
            foreach (var pt in new[] { new Point2d(0, 0), new Point2d(50, 0), new Point2d(100, 0), new Point2d(100, 0), new Point2d(100, 50), new Point2d(0, 50) })
                outline.Add(pt);
            outline.Closed = true;
            drw.AddEntity(new EntityPoly(outline));
            Run(PastCheck("Cam2d2.CommandSimulate"), Pick(100, 25));
            Poly2d added = All<EntityPoly>(drw).Last().Poly;
            Assert.Equal(2, All<EntityPoly>(drw).Count);
            Assert.True(added.Closed);
            Assert.Equal("0,0 100,0 100,50 0,50", string.Join(" ", added.Points.Select(q => q.x + "," + q.y)));
        }

        [Fact]
        public void TheDockedBrowserListsNoVoidPartAddedWhileItIsOpen()
        {
            // A void part put in the drawing while the browser is open: only A listed, and the
            // count of the parts on the sheets runs (the void part's panel had no count: it threw).
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 500, 300), 0, "S1");
            CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "A");
            Run(Registered("Cam2d2.CommandDockedBrowser"));
            DockedBrowser browser = CommandDockedBrowser.dockbrowser;
            try
            {
                var def = new PartDef(new Region2d(Rect(200, 10, 50, 50)), "V", 1, 0, ContourFlags.None) { VoidPart = true };
                drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(0, 0)));
                browser.GetType().GetMethod("CountParts", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, null);
                Control flow = browser.Controls.Find("flowLayoutPanel1", true).Single();
                Assert.Equal("A 1", string.Join(" ", flow.Controls.Cast<Control>().Select(p => Get<string>(p, "pname") + " " + Get<int>(p, "onsheet"))));
            }
            finally
            {
                CoreAPI.DockPanel().Controls.Remove(browser);
                browser.End();
                browser.Dispose();
                CommandDockedBrowser.dockbrowser = null;
            }
        }

        [Fact]
        public void TheDockedBrowsersPanelDoubleClickedPlacesThePartWherePickedAndCountsItOnTheSheet()
        {
            // Panel A double-clicked (no command running), two picks: A placed centred on each,
            // its panel 3 in the drawing, and 3 on the sheet once counted again.
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 500, 300), 0, "S1");
            CamAPI.CreatePart(Rect(10, 10, 100, 50), 3, "A");
            Run(Registered("Cam2d2.CommandDockedBrowser"));
            DockedBrowser browser = CommandDockedBrowser.dockbrowser;
            try
            {
                Control flow = browser.Controls.Find("flowLayoutPanel1", true).Single();
                Control panel = flow.Controls.Cast<Control>().Single();
                Run(new Behind(() => panel.GetType().GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) })),
                    Pick(300, 150), Pick(300, 250));
                Assert.Equal("10,10 250,125 250,225", string.Join(" ", All<EntityPart>(CoreAPI.CurrentDrawing).Select(p => p.Extents.Left + "," + p.Extents.Bottom)));
                browser.GetType().GetMethod("CountParts", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, null);
                Assert.Equal("3 3", panel.GetType().GetProperty("Qty").GetValue(panel) + " " + Get<int>(panel, "onsheet"));
            }
            finally
            {
                CoreAPI.DockPanel().Controls.Remove(browser);
                browser.End();
                browser.Dispose();
                CommandDockedBrowser.dockbrowser = null;
            }
        }

        /// <summary>The part names the part browser's list shows (each item's tool tip starts with it).</summary>
        static string Listed(PartBrowserForm f, string list) => string.Join(",", Get<ListView>(f, list).Items.Cast<ListViewItem>().Select(i => i.ToolTipText.Split('\n')[0]));

        [Fact]
        public void ThePartBrowserQuickNestsTheDoubleClickedPartWherePickedAndThenListsItNoMore()
        {
            // B (2 ordered, 1 on the sheet) and C (off it) listed; B double-clicked and a copy
            // picked onto the sheet at 400, 200: the list shown again holds C only.
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 500, 300), 0, "S1");
            CamAPI.CreatePart(Rect(200, 100, 50, 50), 2, "B");
            CamAPI.CreatePart(Rect(600, 100, 50, 50), 1, "C");
            string first = null, again = null;
            Func<bool> pick = () =>
            {
                var f = Application.OpenForms.OfType<PartBrowserForm>().FirstOrDefault(x => x.Visible);
                if (f == null) return false;
                first = Listed(f, "ListViewCount");
                Get<ListView>(f, "ListViewCount").Items[0].Selected = true;
                f.GetType().GetMethod("ListViewCount_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, null });
                return true;
            };
            Func<bool> close = () =>
            {
                var f = Application.OpenForms.OfType<PartBrowserForm>().FirstOrDefault(x => x.Visible);
                if (f == null) { Key(Keys.Escape)(); return false; }
                again = Listed(f, "ListViewCount");
                f.DialogResult = DialogResult.Cancel;
                return true;
            };
            Run(Registered("Cam2d2.CommandPartBrowser"), pick, Pick(400, 200), close);
            Assert.Equal("B,C", first);
            Assert.Equal("C", again);
            Assert.Equal("B 375,175", All<EntityPart>(drw).Skip(2).Select(p => p.Part.Part.Name + " " + p.Extents.Left + "," + p.Extents.Bottom).Single());
        }

        [Fact]
        public void ThePartBrowserListsThePartsOfTheOtherDrawingsOfTheMaterialToImport()
        {
            // IX and IY in another drawing of the same material, IB in this one: IX and IY to
            // import, IB not (the other drawings of the run are listed too).
            NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 80, 40), 3, "IX");
            CamAPI.CreatePart(Rect(100, 0, 80, 40), 3, "IY");
            NewCamDrawing();
            CamAPI.CreatePart(Rect(200, 100, 50, 50), 1, "IB");
            using (var f = new PartBrowserForm(new CommandPartBrowser.GeometryVisualizer(), false))
            {
                f.Show();
                Assert.Equal("IX,IY", string.Join(",", Listed(f, "ListViewImport").Split(',').Where(n => n.StartsWith("I") && n.Length == 2)));
            }
        }

        [Fact]
        public void ThePartBrowsersCleanErasesTheCopiesOffTheSheetsOfThePartsWhoseOrderIsFilled()
        {
            // B (1 ordered) on the sheet and a copy off it; C (2 ordered) once on it and twice
            // off: only B's copy off the sheet goes.
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 500, 300), 0, "S1");
            var b = CamAPI.CreatePart(Rect(200, 100, 50, 50), 1, "B");
            drw.AddEntity(b.Data.Copy()).Data.Transform(Matrix2d.CreateTranslation(500, 0));
            var c = CamAPI.CreatePart(Rect(600, 200, 50, 50), 2, "C");
            drw.AddEntity(c.Data.Copy()).Data.Transform(Matrix2d.CreateTranslation(-500, -100));
            drw.AddEntity(c.Data.Copy()).Data.Transform(Matrix2d.CreateTranslation(0, 100));
            using (var f = new PartBrowserForm(new CommandPartBrowser.GeometryVisualizer(), false))
            {
                f.Show();
                Click(f, "button1_Click");
            }
            Assert.Equal("B 200,100 C 600,200 C 100,100 C 600,300", string.Join(" ", All<EntityPart>(drw).Select(p => p.Part.Part.Name + " " + p.Extents.Left + "," + p.Extents.Bottom)));
        }

        /// <summary>A 2000 x 1200 sheet less its 600 x 600 lower right corner.</summary>
        static Region2d LSheet()
        {
            var pl = new Poly2d();
            foreach (var q in new[] { new Point2d(0, 0), new Point2d(1400, 0), new Point2d(1400, 600), new Point2d(2000, 600), new Point2d(2000, 1200), new Point2d(0, 1200) })
                pl.Add(q);
            pl.Closed = true;
            return new Region2d { pl };
        }

        [Fact]
        public void TheSheetInventoryGroupsTheFreeRectanglesByTheirShorterSideAndSavesThemAsOutlines()
        {
            // The L sheet and a 1000 x 400 one (all sheets: none picked), 10 mm at 7850 kg/m³, on
            // a grid of 4 and 2: at the limits 3000/1000/500 the 1396 x 1196 rectangle is medium, the
            // 600 x 596 one small, the 400 high sheet none; set to 1100/550/300 they are large,
            // medium and small (998 x 398), saved in the colours 1, 5 and 4.
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.Variables.Mat2.Density = 7850;
            CamAPI.CreateSheet(LSheet(), 0, "S1");
            CamAPI.CreateSheet(Rect(3000, 0, 1000, 400), 0, "S2");
            CAMSystemVariables sv = CamAPI.SystemVariables;
            string[] edits = { "uniEdit2", "uniEdit3", "uniEdit4", "uniEdit7", "uniEdit6", "uniEdit5", "uniEdit11", "uniEdit10", "uniEdit9", "uniEdit14", "uniEdit13" };
            Func<SheetInventoryForm, string> shown = f => string.Join(" ", edits.Select(n => Math.Round(Get<UniEdit>(f, n).Value, 4)));
            string before = null, after = null;
            try
            {
                Run(PastCheck("Cam2d2.CommandSheetInventory"), Key(Keys.Enter), () =>
                {
                    var f = Application.OpenForms.OfType<SheetInventoryForm>().FirstOrDefault(x => x.Visible);
                    if (f == null || Get<UniEdit>(f, "uniEdit14").Value == 0) return false;
                    before = shown(f);
                    Later(() => { Click(f, "button2_Click"); return true; })();
                    return true;
                }, Dialog<InventorySettingsForm>(f =>
                {
                    Get<UniEdit>(f, "uniEdit1").Value = 1100;
                    Get<UniEdit>(f, "uniEdit2").Value = 550;
                    Get<UniEdit>(f, "uniEdit3").Value = 300;
                    Click(f, "OkBtn_Click");
                }), () =>
                {
                    var f = Application.OpenForms.OfType<SheetInventoryForm>().FirstOrDefault(x => x.Visible);
                    if (f == null) return false;
                    after = shown(f);
                    Click(f, "button3_Click");
                    return true;
                });
            }
            finally
            {
                sv.SheetInventoryLarge = 3000;
                sv.SheetInventoryMedium = 1000;
                sv.SheetInventorySmall = 500;
            }
            Assert.Equal("0 0 0 1 1.6696 131.0649 1 0.3576 28.0716 2.44 191.54", before);
            Assert.Equal("1 1.6696 131.0649 1 0.3576 28.0716 1 0.3972 31.1805 2.44 191.54", after);
            Assert.Equal("1:4,4,1400,1200 5:1400,604,2000,1200 4:3002,2,4000,400", string.Join(" ", All<EntityPoly>(drw).Select(e => e.Color + ":" + e.Extents.Left + "," + e.Extents.Bottom + "," + e.Extents.Right + "," + e.Extents.Top)));
            Assert.Equal(2, All<EntityHatch>(drw).Count + All<EntitySheet>(drw).Count);
        }

        [Fact]
        public void TheSheetValueScriptGetsTheWeightsOfTheSheetsFreeRectanglesSmallMediumLarge()
        {
            // The machine's sheet value script on the L sheet (10 mm, 7850 kg/m³): the medium
            // 1.669616 m² weighs 131.064856 kg, the small 0.3576 m² 28.0716; at the widths given
            // (300 550 1100) the first is large and the second medium.
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.Variables.Mat2.Density = 7850;
            var sheet = (EntitySheet)CamAPI.CreateSheet(LSheet(), 0, "S1").Data;
            Machine2 mac = CamAPI.Variables.Mac2;
            string file = (CoreAPI.PathShared + @"SheetValues\" + mac.SheetValueName + ".LSP").Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            const string weigh = " (+ (car w) (* (car (cdr w)) 10) (* (car (cdr (cdr w))) 100))";
            try
            {
                File.WriteAllText(file, "(setq w (sheet-inventory))" + weigh);
                Assert.Equal(28.0716 + 1310.64856, sheet.RunSheetValueScript(CamAPI.Variables.Mat2, mac), 6);
                File.WriteAllText(file, "(setq w (sheet-inventory 300 550 1100))" + weigh);
                Assert.Equal(280.716 + 13106.4856, sheet.RunSheetValueScript(CamAPI.Variables.Mat2, mac), 6);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void TheJobReportSumsThePartsAreasAndTheSimulatedTimesAndLengthsOfTheCutOrder()
        {
            // The job report (no file: its window) of a cut order of P (200 x 100, an r20 hole)
            // and Q (100 x 50) on a 1000 x 500 sheet, 10 mm at 7850 kg/m³, R off the sheet: P cut
            // 200 and Q 100 at 1000 a minute (18 s, 300), rapids 14.14 + 90; the parts' net areas
            // 0.0237 m² (1.864 kg), outlines 0.025, their box 390 x 100; scrap 0.5 - 0.025.
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.Variables.Mat2.Density = 7850;
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            var p = CamAPI.CreatePart(new Region2d { Rect(10, 10, 200, 100), Circle(110, 60, 20) }, 3, "P")[0];
            var q = CamAPI.CreatePart(Rect(300, 10, 100, 50), 2, "Q");
            CamAPI.CreatePart(Rect(1500, 10, 100, 50), 2, "R");
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { p, q }).Data;
            var nodes = new List<SimNode> { new SimSetup(0, 0, 0, 3000, 1500, 3000, 1, 0, 0, false, 0, 10000, 0, 0, 0, 0),
                new SimPart((EntityPart)p.Data), new SimRapid(10, 10, 0, 6000, 0, 0), new SimOn(true, 1000), new SimLine(210, 10, 0, 1000, 1000, 0, 0, 0, 0, 200),
                new SimPart((EntityPart)q.Data), new SimRapid(300, 10, 0, 6000, 0, 0), new SimOn(true, 1000), new SimLine(400, 10, 0, 1000, 1000, 0, 0, 0, 0, 100) };
            ProcessForm2.CachedProcessSettings = new ProcessSettings(0.6, 0.6); // as the process window leaves it
            System.Data.DataSet ds = null;
            try
            {
                Run(new Behind(() => CommandProcess2.RunReportNewReport(nodes, order, null, null)), () =>
                {
                    var r = Application.OpenForms.OfType<DALVEREX.DORROTRA.Report3.Report3Form>().FirstOrDefault();
                    if (r == null) return false;
                    ds = r.MainDataSet;
                    r.Close();
                    return true;
                });
            }
            finally { ProcessForm2.CachedProcessSettings = null; }
            System.Data.DataRow job = ds.Tables["Job"].Rows[0], sheet = ds.Tables["Sheet"].Rows[0];
            double net = 25000 - Math.PI * 400;
            Assert.Equal(net * 1e-6, (double)job["JobAllCutArea"], 9);
            Assert.Equal(net * 1e-6 * 78.5, (double)job["JobAllCutWeight"], 9);
            Assert.Equal(0.025, (double)job["ProdCutArea"], 9);
            Assert.Equal("0.039 390 100 1.2", string.Join(" ", new[] { "JobAllSizeArea", "AllPartsWidth", "AllPartsHeight", "ToolDiameter" }.Select(c => Math.Round((double)job[c], 6))));
            Assert.Equal(TimeSpan.FromSeconds(18), job["JobCuttingTime"]);
            Assert.Equal(300, (double)job["JobCuttingLength"], 9);
            Assert.Equal(90 + Math.Sqrt(200), (double)job["JobRapidLength"], 9);
            Assert.Equal(1000, (double)job["JobOptFeed"], 9);
            Assert.Equal("P 200, Q 100", string.Join(", ", Enumerable.Range(0, 2).Select(i => ds.Tables["Parts"].Rows[i]["Name"] + " " + ds.Tables["SimInfo"].Rows[i]["JobCuttingLength"])));
            Assert.Equal("2 0.475", sheet["Parts"] + " " + Math.Round((double)sheet["ScrapArea"], 9));
        }

        [Fact]
        public void TheAutomaticJobReportIsWrittenFromTheMachinesTemplateToItsReportFolderAndBackedUp()
        {
            // As the process window ends (CreateJobReport) with the machine's automatic PDF report
            // and backup on: the report of job.nc, from the template in the shared folder, goes to
            // the report folder and is copied to the backup folder (its name's suffix and
            // extension are hidden strings: "job"; the text control writes a file without a
            // known extension as its document text).
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            var p = CamAPI.CreatePart(Rect(10, 10, 200, 100), 1, "P");
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { p }).Data;
            var nodes = new List<SimNode> { new SimSetup(0, 0, 0, 3000, 1500, 3000, 1, 0, 0, false, 0, 10000, 0, 0, 0, 0),
                new SimPart((EntityPart)p.Data), new SimOn(true, 1000), new SimLine(210, 10, 0, 1000, 1000, 0, 0, 0, 0, 200) };
            string root = Path.Combine(Path.GetTempPath(), "camusetests-jobreport");
            if (Directory.Exists(root)) Directory.Delete(root, true);
            string folder = Directory.CreateDirectory(Path.Combine(root, "out")).FullName + "/", backup = Directory.CreateDirectory(Path.Combine(root, "bak")).FullName + "/";
            File.WriteAllText(Path.Combine(root, "job.nc"), "G0 X0");
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.ReportCreateAutomatically = mac.ReportCreatePDF = mac.ReportMakeBackup = true;
            mac.ReportFolder = folder;
            mac.ReportBackupFolder = backup;
            mac.ReportPostTemplate = "camusejob.igtxd";
            string template = (CoreAPI.PathShared + mac.ReportPostTemplate).Replace('\\', '/');
            File.WriteAllText(template, "Job report");
            using (var form = new ProcessForm2(mac, CamAPI.Variables.Mat2, order, null))
            {
                ProcessForm2.CachedProcessSettings = new ProcessSettings(0.5, 0.5);
                form.ProcessResult = new ProcessResult(Path.Combine(root, "job.nc"), nodes);
                try { Run(new Behind(() => typeof(ProcessForm2).GetMethod("CreateJobReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null))); }
                finally { ProcessForm2.CachedProcessSettings = null; File.Delete(template); }
            }
            Assert.Equal("Job report", File.ReadAllText(folder + "job").Trim('\uFEFF'));
            Assert.Equal("Job report", File.ReadAllText(backup + "job").Trim('\uFEFF'));
        }

        [Fact]
        public void TheCostEstimateCountsThePartsOfTheSelectionNotItsSheetNorAPartTwice()
        {
            // As the command collects them: each entity its selection filter accepted, sheets too,
            // and a part again when the filter is asked about it once more.
            NewCamDrawing();
            Entity sheet = CamAPI.CreateSheet(Rect(0, 0, 500, 300), 0, "S1").Data, part = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P").Data;
            using (var form = new CostEstimateForm(new List<SimNode>(), new List<Entity> { sheet, part, part }, null))
                Assert.Equal("1", form.Controls.OfType<ListView>().Single().Items[1].SubItems[1].Text);
        }

        [Fact]
        public void BumpPlacesNoCopyWhereTheWholeSearchWindowIsTaken()
        {
            // A wide part (400 x 10) put down in the middle of a 1000 x 1000 part: every place the
            // search tries round the pick lies in the big part, so no copy is placed.
            NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 1000, 1000), 1, "BIG");
            LinkListNode<Entity> wide = CamAPI.CreatePart(Rect(2000, 0, 400, 10), 5, "WIDE");
            Run(new Behind(() => CommandBump.Apply(new List<LinkListNode<Entity>> { wide }, false)), Pick(500, 500));
            var parts = All<EntityPart>(CoreAPI.CurrentDrawing);
            Assert.Equal(2, parts.Count);
        }

        [Fact]
        public void MarkingAPickedLineOfAPartMarksThatLineWhenAnInkjetLineComesBeforeIt()
        {
            // The part's other objects: an inkjet line at y 20 (never offered), then a line at y 60.
            NewCamDrawing();
            var ep = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 200, 100), 1, "P1").Data;
            foreach (double y in new[] { 20.0, 60 })
            {
                var line = new Poly2d();
                line.Add(new Point2d(20, y));
                line.Add(new Point2d(180, y));
                ep.Part.Part.OtherObjects.Add(new PartPoly(line) { IsInkjet = y == 20 });
            }
            Run(Registered("DALVEREX.DORROTRA.CommandZoomExtents"));
            // The marking command's single pick, joined to the part, just behind its licence check and dialog.
            IUserCommand cmd = Registered("Cam2d2.CommandMarking");
            MethodInfo single = cmd.GetType().GetMethod("CutSingle", BindingFlags.NonPublic | BindingFlags.Instance);
            // The mouse over the line at 100, 60 as it is picked.
            Program.MainForm.MouseWorldPos = new Point2d(100, 60);
            Run(new Behind(() => single.Invoke(cmd, new object[] { new Set<EntityPart>(), true, true, "", false })), Pick(100, 60));
            PrepMark mark = All<EntityPart>(CoreAPI.CurrentDrawing).Single().Part.Operations.OfType<PrepMark>().Single();
            Assert.Equal(CuttingSource.OtherObject, mark.Source);
            Assert.Equal(1, mark.Index);
        }

        /// <summary>On a new drawing, a 200 x 100 part P1 with a text "AB" (angle 0) at 50, 20 of it, marked.</summary>
        static LinkListNode<Entity> PartWithMarkedText(out EntityText text)
        {
            NewCamDrawing();
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 200, 100), 1, "P1");
            var ep = (EntityPart)node.Data;
            text = new EntityText(CamAPI.Variables.Mac2.LabelFont, "AB", new Point2d(50, 20), 0, 10);
            ep.Part.Part.AttachedObjects.Add(text);
            ep.Part.OperationsAdd(new PrepText(ep.Part.Part, CuttingSource.AttachedObject, 0, "M", false));
            return node;
        }

        [Fact]
        public void AMarkedTextOfATurnedPartIsWrittenTurnedWithThePart()
        {
            // A text (angle 0) at 50, 20 of the part, marked; the part turned a quarter turn about
            // 150, 0: its text runs upward (angle pi/2) where the part put it.
            EntityText text;
            LinkListNode<Entity> node = PartWithMarkedText(out text);
            var ep = (EntityPart)node.Data;
            ep.Transform(Matrix2d.CreateRotation(Math.PI / 2, new Point2d(150, 0)));
            Point2d centre = text.Extents.Center;
            centre.Transform(ep.Matrix);
            List<string> nc = Nc(node);
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "TEXT AB X{0:F2} Y{1:F2} A1.57", centre.x + 50, centre.y + 50), nc);
        }

        [Fact]
        public void TheTextInsideTheOutlineNamesThePartWhenTextIsTheName()
        {
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityText("Arial", "ABC", new Point2d(50, 50), 0, 10));
            var part = (EntityPart)PartOf(drw, f => Get<CheckBox>(f, "checkBox1").Checked = true, Rect(0, 0, 200, 100)).Data;
            Assert.Equal("ABC", part.Part.Part.Name);
        }

        [Fact]
        public void AutoQuantityMakesOnePartOfTwoLikeOutlinesAndTheHashNumbersTheNames()
        {
            // Two 100 x 50 outlines and a 60 x 50 one, named "P#": P1 twice, P2 once.
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityPoly(Rect(300, 0, 100, 50))).Data.Selected = true;
            PartOf(drw, f => { Get<CheckBox>(f, "AutoQuantity").Checked = true; Get<TextBox>(f, "PartNameEdit").Text = "P#"; }, Rect(0, 0, 100, 50), Rect(0, 300, 60, 50));
            Assert.Equal("P1 2, P2 1", string.Join(", ", All<EntityPart>(drw).Select(p => p.Part.Part.Name + " " + p.Part.Part.Quantity).OrderBy(n => n)));
        }

        [Fact]
        public void TheNcGetsThePartsNameAndTheQuantityGivenInThePartDialog()
        {
            LinkListNode<Entity> node = PartOf(NewCamDrawing(), f => { Get<TextBox>(f, "PartNameEdit").Text = "W"; Get<UniEdit>(f, "uniEdit1").Value = 3; }, Rect(0, 0, 100, 50));
            Assert.Contains("(PART W 3)", Nc(node, script: "(defun on-begin-part () (write (strcat \"(PART \" pd-part-name \" \" (itoa pd-part-quantity) \")\")))\n"));
        }

        [Fact]
        public void ExplodingAPartGivesItsOutlineAndHoleWhereItLies()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = PartOf(drw, Rect(100, 50, 200, 100), Circle(150, 100, 20));
            typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.CommandExplode").GetMethod("Apply").Invoke(null, new object[] { drw, 0, new List<LinkListNode<Entity>> { node } });
            Assert.Empty(All<EntityPart>(drw));
            Assert.Equal("100 50 200 100", string.Join(" ", new[] { All<EntityPoly>(drw).Single().Extents }.SelectMany(e => new[] { e.Left, e.Bottom, e.Width, e.Height }).Select(v => Math.Round(v, 6))));
            Assert.Equal(150, All<EntityCircle>(drw).Single().Circle.Center.x, 3);
            Assert.Equal(20, All<EntityCircle>(drw).Single().Circle.Radius, 3);
        }

        [Fact]
        public void ClonePartPutsTheSourceWithItsCutsWhereThePickedPartLay()
        {
            // Past its licence check: the part with its cut picked, then a window round a bare part at (500, 0).
            Drawing drw = NewCamDrawing();
            EntityPart source = (EntityPart)PartOf(drw, Rect(0, 0, 100, 50)).Data;
            drw.AddEntity(new EntityPart(new PartDef(new Region2d { Rect(0, 0, 100, 50) }, "Q", 3, 0, 0), Matrix2d.CreateTranslation(500, 0)));
            Run(PastCheck("Cam2d2.CommandClonePart"), Later(Pick(50, 0)), Later(Pick(490, -10)), Later(Pick(610, 60)), Later(Key(Keys.Enter)));
            EntityPart copy = All<EntityPart>(drw).Single(p => p != source);
            Assert.Equal(500, copy.Extents.Left, 6);
            Assert.Equal(source.Part.Part.Name, copy.Part.Part.Name);
            Assert.Equal(source.Part.OperationsCount, copy.Part.OperationsCount);
        }

        [Fact]
        public void EditPartsZeroPointPickedIsKeptInThePartsOwnCoordinates()
        {
            // Past the licence check: the form's zero point picked at (210, 20) on a part at (200, 0).
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = PartOf(drw, Rect(200, 0, 200, 100));
            var cmd = new CommandEditPart();
            var shared = new CommandEditPart.SharedVariables { EditedPart = (EntityPart)node.Data, entity = node, SelectedGroup = 0 };
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(CommandEditPart).GetField("shared", any).SetValue(cmd, shared);
            Run(new Behind(() => typeof(CommandEditPart).GetMethod("PickZero", any).Invoke(cmd, null)), Pick(210, 20));
            Assert.Equal("10 20", shared.EditedPart.Part.Part.ZeroPoint.x + " " + shared.EditedPart.Part.Part.ZeroPoint.y);
            Assert.Same(shared.EditedPart, All<EntityPart>(drw).Single());
        }

        [Fact]
        public void EditPartsUpAndToTheTopMoveTheChosenCut()
        {
            // The form's list of the three cuts (outline, two holes): the third up one, then (still chosen) to the top.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = PartOf(drw, Rect(200, 0, 200, 100), Circle(250, 50, 20), Circle(350, 50, 20));
            List<PrepBase> ops = ((EntityPart)node.Data).Part.Operations.ToList();
            var shared = new CommandEditPart.SharedVariables { EditedPart = (EntityPart)node.Data, entity = node, SelectedGroup = 0 };
            using (var form = new EditPartForm(shared, drw))
            {
                form.Show();
                Get<ListBox>(form, "GroupList").SelectedIndex = 2;
                Click(form, "BtnUp_Click");
                Click(form, "button3_Click");
            }
            EntityPart edited = All<EntityPart>(drw).Single();
            Assert.Equal(new[] { ops[2].CutStart, ops[0].CutStart, ops[1].CutStart }, edited.Part.Operations.Select(o => o.CutStart));
        }

        [Fact]
        public void AStandardSheetIsPlacedAtThePickTurnedUpByASecondPickAbove()
        {
            // Nothing selected: the standard sizes (3000 x 1500 chosen), then the corner (100, 100) and a pick above it.
            Drawing drw = NewCamDrawing();
            string sizes = CamAPI.SystemVariables.StandardSheetsMetric;
            CamAPI.SystemVariables.StandardSheetsMetric = "3000,1500;2000,1000";
            Run(Registered("Cam2d2.CommandCreateSheet"), Key(Keys.Enter), Dialog<StandardSheetForm>(f => { Get<ComboBox>(f, "SizeCombo").SelectedIndex = 1; Click(f, "OKBtn_Click"); }),
                Dialog<CreateSheetForm>(f => Click(f, "button1_Click")), Pick(100, 100), Pick(100, 2000));
            CamAPI.SystemVariables.StandardSheetsMetric = sizes;
            Extents2d e = All<EntitySheet>(drw).Single().Extents;
            Assert.Equal("100 100 1600 3100", Math.Round(e.Left, 6) + " " + Math.Round(e.Bottom, 6) + " " + Math.Round(e.Right, 6) + " " + Math.Round(e.Top, 6));
        }

        [Fact]
        public void AMachineWithAbsoluteArcCentresGetsTheCentreFromTheZeroPointAsIAndJ()
        {
            // The hole (centre 100, 50: 150, 100 from the zero point) on a machine whose arc centres
            // are absolute (the machine window's other choice to incremental): I150 J100 on each arc round it.
            LinkListNode<Entity> node = PartWithHole(NewCamDrawing());
            CamAPI.Variables.Mac2.IncrementalCircleCenter = false;
            List<string> hole = Nc(node).Where(l => l.EndsWith(";C 150.00,100.00")).ToList();
            Assert.NotEmpty(hole);
            Assert.All(hole, l => Assert.Contains(" I150.00 J100.00 ", l));
        }

        [Fact]
        public void TheNcReaderReadsTheWrittenArcsRoundTheCentresTheyWereWrittenWith()
        {
            // The part's NC read back by the NC reader (ISO, incremental centres): each G2/G3 is an
            // arc from where the last move ended to its X Y, round the centre its comment names,
            // clockwise for G2 (the outline's corners) and counter-clockwise for G3 (the hole).
            string[] nc = Nc(PartWithHole(NewCamDrawing())).ToArray();
            var parser = (INCParser)typeof(CommandNCReader).GetMethod("DetectParser", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new CommandNCReader(), new object[] { nc });
            List<Arc2d> moves = parser.ParseLines(nc, true).Where(l => l.Arc != null).Select(l => l.Arc).ToList();
            string[] written = nc.Where(l => l.StartsWith("G0") || l.StartsWith("G1") || l.StartsWith("G2") || l.StartsWith("G3")).ToArray();
            Assert.Equal(written.Length, moves.Count);
            for (int i = 0; i < written.Length; i++)
            {
                string[] w = written[i].Split(' ');
                Assert.Equal(w[1] + " " + w[2], "X" + moves[i].X2.ToString("F2") + " Y" + moves[i].Y2.ToString("F2"));
                if (w[0] == "G2" || w[0] == "G3")
                {
                    Assert.Equal(w[0] == "G2" ? Direction.CW : Direction.CCW, moves[i].Direction);
                    string[] c = w[6].Split(',');
                    Assert.Equal(double.Parse(c[0], System.Globalization.CultureInfo.InvariantCulture), moves[i].Center.x, 1);
                    Assert.Equal(double.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture), moves[i].Center.y, 1);
                }
            }
            Assert.Contains(moves, a => a.Direction == Direction.CW);
            Assert.Contains(moves, a => a.Direction == Direction.CCW);
        }

        [Fact]
        public void OnATableWithMirroredXThePartsBoxItsTextAndTheToolLiftAreInTableAxes()
        {
            // The part at 0, 0 (50, 50 from the zero point) cut on a -X, Y table from -50, 50: its
            // box from -250, 50, its text (centre c, angle 0) marked at -(c.x + 50), c.y + 50 running
            // along -X (angle pi), and the tool lifted where the cut's last move ended (all three
            // were left in drawing axes).
            EntityText text;
            LinkListNode<Entity> node = PartWithMarkedText(out text);
            var ep = (EntityPart)node.Data;
            ep.Part.OperationsAdd(new PrepCut(ep.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            CamAPI.Variables.Mac2.AxisDirection = 1;
            Point2d centre = text.Extents.Center;
            List<string> nc = Nc(node, null, null, Script + "(defun do-tool-up () (write (strcat \"M5 X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3))))\n");
            Assert.Contains(string.Format(System.Globalization.CultureInfo.InvariantCulture, "TEXT AB X{0:F2} Y{1:F2} A3.14", -(centre.x + 50), centre.y + 50), nc);
            Assert.Contains("(PART P1 -250.00 50.00)", nc);
            Assert.StartsWith("G1 X-", nc[nc.Count - 3]);
            Assert.Equal(nc[nc.Count - 3].Replace("G1", "M5"), nc[nc.Count - 2]);
        }

        internal const string Script =
            "(defun on-header () (write \"%\"))\n" +
            "(defun on-begin-part () (write (strcat \"(PART \" pd-part-name \" \" (rtos (car pd-part-extents) 2 3) \" \" (rtos (car (cdr pd-part-extents)) 2 3) \")\")))\n" +
            "(defun on-rapid () (write (strcat \"G0 X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3))))\n" +
            "(defun do-tool-down () (write \"M3\"))\n" +
            "(defun do-tool-up () (write \"M5\"))\n" +
            "(defun on-line () (write (strcat \"G1 X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3))))\n" +
            "(defun on-arc () (setq sx (- pd-Iabs pd-I)) (setq sy (- pd-Jabs pd-J))\n" +
            " (write (strcat (if (> (- (* (- pd-Xmid sx) (- pd-Y pd-Ymid)) (* (- pd-Ymid sy) (- pd-X pd-Xmid))) 0) \"G3\" \"G2\")\n" +
            "  \" X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3) \" I\" (rtos pd-I 2 3) \" J\" (rtos pd-J 2 3) \" ;C \" (rtos pd-Iabs 2 3) \",\" (rtos pd-Jabs 2 3))))\n" +
            "(defun on-drilling () (write (strcat \"DRILL X\" (rtos pd-X 2 3) \" Y\" (rtos pd-Y 2 3))))\n" +
            "(defun on-text () (write (strcat \"TEXT \" pd-text \" X\" (rtos pd-X 2 2) \" Y\" (rtos pd-Y 2 2) \" A\" (rtos pd-angle 2 4))))\n" +
            "(defun program-tail-end () (write \"M30\"))\n";
    }
}
