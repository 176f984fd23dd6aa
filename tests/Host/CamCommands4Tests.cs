using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The CAM commands no other class names (taper and ramping marks, sheet drawings, the part
    /// browser, the laser's HPGL, scripts, imports, the sheet table, the post-processing
    /// commands, the machine and material dialog, the quality clone, quick cut) as the program runs them,
    /// and the machine and material settings the LISP post-processor reads.
    /// </summary>
    [Collection("Program")]
    public class CamCommands4Tests : IDisposable
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        /// <summary>
        /// The tests that follow start from a new drawing and fresh settings: what these commands,
        /// or the drawing they leave, put in the settings slot of the hidden ids is cleared.
        /// </summary>
        public void Dispose()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            ProgramFixture.FreshSettings();
        }

        static IUserCommand Command(string name) => Registered("Cam2d2." + name);

        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "camcommands4tests")).FullName;

        /// <summary>Once a window of type T is shown (not the command's own unshown instance): fills it and ends it with its result.</summary>
        static Func<bool> Shown<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form == null) return false;
            fill(form);
            form.DialogResult = result;
            return true;
        };

        /// <summary>
        /// Once a window of type T is shown: presses its button with that click handler, as a user
        /// does. A window hidden between two showings is not taken: its answer would be reset when
        /// it is shown again.
        /// </summary>
        static Func<bool> Pressed<T>(string handler) where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form != null) Click(form, handler);
            return form != null;
        };

        /// <summary>
        /// Ends what the command still waits for: Escape to an active input, then its window,
        /// once shown again, closed with Cancel.
        /// </summary>
        static Func<bool> CancelShown<T>() where T : Form => () =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form == null) { Key(Keys.Escape)(); return false; }
            form.DialogResult = DialogResult.Cancel;
            return true;
        };

        /// <summary>An empty folder of its own for a test's files (the file dialogs browse it).</summary>
        static string Folder(string name)
        {
            string path = Path.Combine(dir, name);
            if (Directory.Exists(path)) Directory.Delete(path, true);
            return Directory.CreateDirectory(path).FullName;
        }


        [Fact]
        public void MovedCutOrderKeepsItsStartRapidsAttribute()
        {
            // A cut order whose start rapid (through 0,200) carries the attribute the Start rapids
            // action sets, moved by 10,20 as the move command moves the selection.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(100, 100, 100, 50), 1, "P1");
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part }).Data;
            var rapid = new Poly2d();
            rapid.Add(new Point2d(0, 200));
            order.Nodes[0] = new CutOrderNode(part, rapid);
            order.Nodes[0].RapidAttribute = "A";
            order.Selected = true;
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandMove"), Later(Pick(0, 0)), Later(Pick(10, 20)));
            CutOrderNode moved = All<EntityCutOrder>(drw).Single().Nodes[0];
            Assert.Equal(10, moved.Rapid[0].X, 6);
            Assert.Equal(220, moved.Rapid[0].Y, 6);
            Assert.Equal("A", moved.RapidAttribute);
        }

        [Fact]
        public void UndoOfTheCutOrdersResortBringsBackTheRapidItCleared()
        {
            // Resort (created order) from the cut order's window clears the rapids drawn for the
            // old order; its undo gives back the order as it was, the rapid through 250,0 included.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> p1 = CamAPI.CreatePart(Rect(100, 100, 100, 50), 1, "P1");
            LinkListNode<Entity> p2 = CamAPI.CreatePart(Rect(300, 100, 100, 50), 1, "P2");
            LinkListNode<Entity> node = CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { p1, p2 });
            var rapid = new Poly2d();
            rapid.Add(new Point2d(250, 0));
            ((EntityCutOrder)node.Data).Nodes[1] = new CutOrderNode(p2, rapid);
            drw.UndoStep("cut order");
            var cmd = new CommandCutorder();
            cmd.cutorder = (EntityCutOrder)node.Data;
            foreach (var f in new Dictionary<string, object> { { "node", node }, { "mac", CamAPI.Variables.Mac2 } })
                typeof(CommandCutorder).GetField(f.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cmd, f.Value);
            typeof(CommandCutorder).GetMethod("Resort", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { 4 });
            drw.UndoStep("resort");
            Assert.Equal(0, ((EntityCutOrder)node.Data).Nodes[1].Rapid.NodeCount);
            drw.Undo();
            Poly2d back = All<EntityCutOrder>(drw).Single().Nodes[1].Rapid;
            Assert.Equal(1, back.NodeCount);
            Assert.Equal(250, back[0].X, 6);
        }

        [Fact]
        public void UndoOfTheCutOrdersZeroPointPutsItBack()
        {
            // The cut order window's Zero point, picked at -50,-60, then Done: its undo gives the
            // zero point the order had.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(10, 10, 10, 5), 1, "P1");
            LinkListNode<Entity> node = CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part });
            double x = ((EntityCutOrder)node.Data).ZeroPoint.x;
            drw.UndoStep("cut order");
            Func<string, Func<bool>> press = text => () =>
            {
                CutorderForm form = Application.OpenForms.OfType<CutorderForm>().FirstOrDefault(f => f.Visible);
                form?.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
                return form != null;
            };
            Run(new Behind(() => new CommandCutorder().ApplyCommand(node, false)), press("Zero point"), Later(Pick(-50, -60)), press("Done"));
            Assert.Equal(-50, ((EntityCutOrder)node.Data).ZeroPoint.x, 6);
            drw.UndoStep("zero point");
            drw.Undo();
            Assert.Equal(x, ((EntityCutOrder)node.Data).ZeroPoint.x, 6);
        }

        [Fact]
        public void TipUpCollisionsOfACutOrderEndingInAnAddedRapidKeepItsRapids()
        {
            // Find collisions (tip-up avoidance) after Add rapids: two parts of 200 by 200, none
            // small enough to tip up, so no rapid is redrawn and the added rapid to 1000,1000 stays.
            NewCamDrawing();
            LinkListNode<Entity> p1 = CamAPI.CreatePart(Rect(0, 0, 200, 200), 1, "P1");
            LinkListNode<Entity> p2 = CamAPI.CreatePart(Rect(300, 0, 200, 200), 1, "P2");
            LinkListNode<Entity> node = CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { p1, p2 });
            var rapid = new Poly2d();
            rapid.Add(new Point2d(1000, 1000));
            ((EntityCutOrder)node.Data).Nodes.Add(new CutOrderNode(null, rapid));
            var cmd = new CommandCutorder();
            cmd.cutorder = (EntityCutOrder)node.Data;
            typeof(CommandCutorder).GetField("node", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cmd, node);
            Run(new Behind(() => typeof(CommandCutorder).GetMethod("TipUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)));
            var order = (EntityCutOrder)node.Data;
            Assert.Equal(3, order.Nodes.Count);
            Assert.Equal(1000, order.Nodes[2].Rapid[0].X, 6);
            Assert.Equal(0, order.Nodes[1].Rapid.NodeCount);
        }

        [Fact]
        public void RedefineRapidOfTheTrailingRapidKeepsItsPickedPoint()
        {
            // Redefine rapid on the list's last entry, the rapid added after the last part (a node
            // with no part): picked through 1000,1000 and ended, that point is the trailing rapid.
            NewCamDrawing();
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(0, 0, 200, 200), 1, "P1");
            LinkListNode<Entity> node = CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part });
            var rapid = new Poly2d();
            rapid.Add(new Point2d(500, 500));
            ((EntityCutOrder)node.Data).Nodes.Add(new CutOrderNode(null, rapid));
            var cmd = new CommandCutorder();
            cmd.cutorder = (EntityCutOrder)node.Data;
            typeof(CommandCutorder).GetField("node", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cmd, node);
            Run(new Behind(() => typeof(CommandCutorder).GetMethod("RedefineRapid", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { 1 })),
                Pick(1000, 1000), Key(Keys.Return));
            Poly2d trailing = cmd.cutorder.Nodes[1].Rapid;
            Assert.Equal(1, trailing.NodeCount);
            Assert.Equal(1000, trailing[0].X, 6);
        }

        [Fact]
        public void ExplodeOfABlockWithACutOrderEndingInARapidGivesTheOrderTheExplodedPart()
        {
            // A block holding a part and its cut order, which ends in a rapid-only node: exploding
            // its insert gives the order the part the explode made.
            Drawing drw = NewCamDrawing();
            LinkListNode<BlockDefinition> block = drw.AddBlock(new BlockDefinition("b"));
            LinkListNode<Entity> part = drw.AddEntity(block, new EntityPart(new PartInstance(new PartDef(new PartPoly(Rect(0, 0, 100, 50)), "P1", 1)), new Matrix2d()));
            var order = new EntityCutOrder();
            order.Add(part);
            order.Add(null);
            drw.AddEntity(block, order);
            LinkListNode<Entity> insert = drw.AddEntity(new EntityInsert(block, Matrix2d.CreateTranslation(5, 1)));
            object notExploded = typeof(MainForm).Assembly.GetType("DALVEREX.DORROTRA.CAD.CommandExplode").GetMethod("Apply").Invoke(null, new object[] { drw, 0, new List<LinkListNode<Entity>> { insert } });
            Assert.Equal(0, notExploded);
            Assert.Same(All<EntityPart>(drw).Single(), All<EntityCutOrder>(drw).Single().Nodes[0].Part);
        }

        [Fact]
        public void ManualLineGoesOnTheContourOfTheLastCut()
        {
            // The manual toolpath's Line on a picked void part whose last cut (20,0 to 30,0) is on
            // its first contour: the line picked to 30,10 continues that contour, not the last one.
            Drawing drw = NewCamDrawing();
            var def = new PartDef();
            def.VoidPart = true;
            foreach (double x in new[] { 20.0, 0.0 })
            {
                var line = new Poly2d();
                line.Add(new Point2d(x, 0));
                line.Add(new Point2d(x + 10, 0));
                def.Geometry.Add(new PartPoly(line));
            }
            var inst = new PartInstance(def);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 1, 0, 1, new Lead(), Compensation.Off, ""));
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            LinkListNode<Entity> node = CoreAPI.AddEntity(drw, new EntityPart(inst, new Matrix2d()));
            var cmd = new CommandManual();
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
            Func<string, object[], object> call = (m, a) => typeof(CommandManual).GetMethod(m, any).Invoke(cmd, a);
            typeof(CommandManual).GetField("CurrentPart", any).SetValue(cmd, call("FullCopyPart", new object[] { node }));
            typeof(CommandManual).GetField("OldPartEnt", any).SetValue(cmd, node);
            typeof(CommandManual).GetField("last_added_arc", any).SetValue(cmd, call("CalcLastCuttingArc", new object[0]));
            using (var form = new ManualForm())
            {
                typeof(CommandManual).GetField("manualform", any).SetValue(cmd, form);
                Run(new Behind(() => call("DoLine", new object[] { Quality.Medium })), Pick(30, 10));
            }
            List<PartPoly> geometry = All<EntityPart>(drw).Single().Part.Part.Geometry;
            Assert.Equal(3, geometry[0].NodeCount);
            Assert.Equal(10, ((Point2d)geometry[0][2]).Y, 6);
            Assert.Equal(2, geometry[1].NodeCount);
        }

        [Fact]
        public void MprSeesTwoLevelSquaresThatOverlapByOne()
        {
            // The bump and glide inputs' overlap test: squares 10 wide, the second at 9, their
            // centres level (the origin lies on the edge of the first portal).
            Type mpr = typeof(MainForm).Assembly.GetType("MPR.Mpr");
            var a = new MPR.RigidBody(Rect(0, 0, 10, 10));
            var b = new MPR.RigidBody(Rect(9, 0, 10, 10));
            Type body = typeof(MPR.RigidBody);
            Assert.True((bool)mpr.GetMethod("Overlaps", new[] { body, body, typeof(double), typeof(int) }).Invoke(null, new object[] { a, b, 0.01, 20 }));
            Assert.Equal(1, (double)mpr.GetMethod("PenetrationDistance").Invoke(null, new object[] { a, b }), 6);
        }

        [Fact]
        public void GlideStopsTheMovingPartAtTheGapBeforeTheOtherPart()
        {
            // What the glide input slides (CommandGlideBump past its licence check): part B, its
            // right side 200 left of part A, pushed 400 to the right stops at A's gap of 5.
            NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(-300, 0, 100, 50), 1, "B");
            var glide = new InputBump2(new List<LinkListNode<Entity>> { b }, new List<LinkListNode<Entity>> { a }, new List<EntitySheet>(), 5);
            object contacts = System.Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(MainForm).Assembly.GetType("Cam2d2.GManifold")));
            double free = (double)typeof(InputBump2).GetMethod("GBump", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(glide,
                new object[] { Get<Region2d>(glide, "rm").Polys, Get<Region2d>(glide, "rs").Polys, new Vector2d(400, 0), contacts, null });
            Assert.Equal(195, free, 6);
        }

        [Fact]
        public void GlideRollsThePartOverItsCornerOntoTheOtherPartTowardTheCursor()
        {
            // Past the slide the glide turns the parts about the contact nearest the cursor: a 20
            // square standing on the other part's top (55 with the gap), the cursor right of its
            // corner at 20, rolls a quarter turn clockwise onto its side.
            NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(-300, 0, 100, 50), 1, "B");
            var glide = new InputBump2(new List<LinkListNode<Entity>> { b }, new List<LinkListNode<Entity>> { a }, new List<EntitySheet>(), 5);
            var stat = new Region2d(new[] { Rect(0, 0, 100, 55) });
            var moving = new Region2d(new[] { Rect(0, 55, 20, 20) });
            var cg = new Point2d(10, 65);
            typeof(InputBump2).GetMethod("RotateBody", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(glide,
                new object[] { stat, moving, cg, new Point2d(40, 60), new List<MPR.RigidBody>(), new Point2d(20, 55), new Vector2d(0, 1), null });
            Assert.Equal(30, cg.x, 6);
            Assert.Equal(65, cg.y, 6);
        }

        [Fact]
        public void GlideStopsThePartAtTheSheetEdge()
        {
            // The glide's obstacle of a sheet is its edge (its collar, here none): a part with its
            // right side at 200, pushed 2000 to the right on a sheet 1000 wide, goes 800.
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(100, 100, 100, 50), 1, "B");
            var glide = new InputBump2(new List<LinkListNode<Entity>> { b }, new List<LinkListNode<Entity>>(), All<EntitySheet>(drw), 5);
            object contacts = System.Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(MainForm).Assembly.GetType("Cam2d2.GManifold")));
            double free = (double)typeof(InputBump2).GetMethod("GBump", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(glide,
                new object[] { Get<Region2d>(glide, "rm").Polys, Get<Region2d>(glide, "rs").Polys, new Vector2d(2000, 0), contacts, null });
            Assert.Equal(800, free, 6);
        }

        [Fact]
        public void BumpAlignTurnsTheTiltedPartBackParallelToTheEdgeItCrosses()
        {
            // The bump input's Align (CommandBump past its licence check): a 40 square tilted 0.1
            // rad counter-clockwise, its corner dipped over part A's top edge, turns 0.1 back
            // (or by a quarter turn less 0.1 the other way), so its sides lie along A's edges.
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            Poly2d square = Rect(-320, -20, 40, 40);
            square.Rotate(0.1, new Point2d(-300, 0));
            LinkListNode<Entity> b = CamAPI.CreatePart(square, 1, "SQ");
            var bump = (InputPoint)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.InputBump"), drw, new List<LinkListNode<Entity>> { b }, false, 0, 0.0);
            Program.MainForm.MouseWorldPos = new Point2d(50, 60);
            bump.OnCmdOption(new CmdOption("Align", "", null, CommandOptionFlag.RightMenu, null));
            Assert.Equal(0, Math.IEEERemainder(Get<double>(bump, "rot") + 0.1, Math.PI / 2), 6);
        }

        [Fact]
        public void BumpMirroredPutsTheMirroredOutlineAtThePick()
        {
            // The bump input's vertical mirror, then a pick on free ground: the copy of the L
            // (its upright on the left) stands with its upright on the right, its foot along the
            // bottom, its box centred on the pick.
            Drawing drw = NewCamDrawing();
            var l = new Poly2d();
            foreach (var q in new[] { new Point2d(-300, 0), new Point2d(-260, 0), new Point2d(-260, 10), new Point2d(-290, 10), new Point2d(-290, 30), new Point2d(-300, 30) })
                l.Add(q);
            l.Closed = true;
            LinkListNode<Entity> b = CamAPI.CreatePart(l, 5, "L");
            var bump = (InputPoint)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.InputBump"), drw, new List<LinkListNode<Entity>> { b }, false, 0, 0.0);
            bump.OnCmdOption(new CmdOption("MirrorV", "", null, CommandOptionFlag.RightMenu, null));
            Run(new Behind(() => { while (bump.Activate() == InputResult.OK) ; }), Pick(500, 500));
            EntityPart copy = All<EntityPart>(drw).Single(e => e != b.Data);
            var r = new Region2d(copy.CollisionGeometry(true, true, true, false));
            Assert.Equal(new[] { 480.0, 485, 520, 515 }, new[] { copy.Extents.Left, copy.Extents.Bottom, copy.Extents.Right, copy.Extents.Top }.Select(v => Math.Round(v, 6)));
            Assert.Equal(600, r.Area, 6);
            Assert.True(r.Contains(new Point2d(515, 510)) && r.Contains(new Point2d(485, 490)));
            Assert.False(r.Contains(new Point2d(485, 510)));
        }

        [Fact]
        public void BumpCountsAPlacementOfTwoPartsOnceAndItsUndoTakesItBack()
        {
            // Two parts (5 of each wanted) bumped as one: one pick places the pair, 1 of 5; undone, 0.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> p1 = CamAPI.CreatePart(Rect(-300, 0, 40, 40), 5, "P1"), p2 = CamAPI.CreatePart(Rect(-250, 0, 40, 40), 5, "P2");
            var bump = (InputPoint)System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.InputBump"), drw, new List<LinkListNode<Entity>> { p1, p2 }, false, 0, 0.0);
            Run(new Behind(() => { while (bump.Activate() == InputResult.OK) ; }), Pick(500, 500));
            Assert.EndsWith("; 1/5", CoreAPI.TemporaryInfoText);
            bump.OnCmdOption(new CmdOption("Undo", "", null, CommandOptionFlag.RightMenu, null));
            Assert.EndsWith("; 0/5", CoreAPI.TemporaryInfoText);
        }

        [Fact]
        public void StretchPartLeavesNoGripMarksWhenItsWindowIsCancelled()
        {
            // The command's work past its licence check: the grips of the parts are shown as
            // points for the window; Escape at the window takes them away again.
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            object cmd = Registered("Cam2d2.CommandStretchPart");
            Run(new Behind(() => cmd.GetType().GetMethod("StretchPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)), Later(Key(Keys.Escape)));
            Assert.Empty(All<EntityPoint>(drw));
            Assert.Single(All<EntityPart>(drw));
        }

        [Fact]
        public void TaperControlTurnsTheTaperOfTheChosenContourOffAndItsWindowEnds()
        {
            NewCamDrawing();
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            Run(Command("CommandTaperControl"), Pressed<CommandTaperControl>("button2_Click"), Later(Pick(-10, -10)), Pick(110, 60), Key(Keys.Enter), CancelShown<CommandTaperControl>());
            // Contours start on for both; "select off" turns off the taper of the contour chosen (in a box).
            Assert.False(part.Part.Part.Geometry[0].TaperMod);
            Assert.True(part.Part.Part.Geometry[0].RampingOn);
        }

        [Fact]
        public void ATaperTurnedOffStaysOffThroughTheFeedPlanAndTheCAxisSplit()
        {
            // The NC start command's taper flag (64) is read from the cut path after the feed plan
            // and the C-axis split; both made the path anew with the taper on. (The NC text itself
            // is blocked: its string escapes are hidden strings.)
            NewCamDrawing();
            CamAPI.Variables.Mac2.SpeedMode = SpeedMode.ByMachine;
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            part.Part.Part.Geometry[0].TaperMod = false;
            var cut = new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, "");
            Poly2d lin, lout;
            var path = (PartPoly)Call(cut, "ApplyTVL", cut.Cutting(out lin, out lout, 0.5, 0.5), false, false, false, true, false, 1.0, 0.5);
            Assert.False(path.TaperMod);
            for (int i = 0; i < path.NodeCount; i++) path[i].ToolDir = new Vector3d(Math.Cos(i), Math.Sin(i), -3);
            var args = new object[] { path };
            Call(cut, "SplitLinesForLargeCAxisChange", args);
            Assert.False(((PartPoly)args[0]).TaperMod);
        }

        [Fact]
        public void APrePiercedDrillingLeadOnAMachineWithoutDrillsIsPrePiercedCircular()
        {
            // Pre-piercing on, the lead pierces by drilling, the machine has no drilling tools:
            // the pre-pierce point is pierced circular, and says so (it said drilling).
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.HasDrillingTools = false;
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            var cut = new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Drilling), Compensation.Off, "");
            part.Part.OperationsAdd(cut);
            var procSet = new ProcessSettings(0.5, 0.5) { PrePiercing = new PrePiercingData(), CurrentOperations = new List<PrepBase> { cut } };
            Call(cut, "WriteLispData", new StringWriter(), 1, mac, CamAPI.Variables.Mat2, 0.0, procSet, new Matrix2d());
            Assert.False(procSet.PrePiercing.Drill);
            Assert.Equal((int)PiercingType.Circular, procSet.PrePiercing.Ptype);
        }

        [Fact]
        public void TheDividerCutsALineTwiceTheLongestLineIntoTwoHalves()
        {
            // A 200 long cut on the default machine (longest line 100): 0, 100, 200. It made three
            // pieces of 66.7; the 3D/5-axis divider alike.
            NewCamDrawing();
            var line = new Poly2d();
            line.Add(new Point2d(0, 0));
            line.Add(new Point2d(200, 0));
            var def = new PartDef();
            def.Geometry.Add(new PartPoly(line));
            var cut = new PrepCut(def, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, "");
            PartPoly flat = ToolpathDivider.DivideToolpath(cut, def.Geometry[0], new Machine2(), new Material2(), null, Math.PI / 4, false, BevelMode.None);
            Assert.Equal(new[] { 0.0, 100, 200 }, Enumerable.Range(0, flat.NodeCount).Select(i => Math.Round(((Point2d)flat[i]).x, 6)));
            var pts = new List<PrepCut3d.Point3DVec> { new PrepCut3d.Point3DVec(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)), new PrepCut3d.Point3DVec(new Point3d(200, 0, 0), new Vector3d(0, 0, 1)) };
            Assert.Equal(new[] { 0.0, 100, 200 }, ToolpathDivider3d5x.DivideToolpath3d5x(false, pts, new Machine2(), new Material2(), null, Math.PI / 4, 0.01).Select(p => Math.Round(p.Position.x, 6)));
        }

        [Fact]
        public void SpeedRampingTurnsTheRampingOfTheChosenContourOff()
        {
            NewCamDrawing();
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            Run(Command("CommandSpeedRamping"), Pressed<CommandTaperControl>("button2_Click"), Later(Pick(-10, -10)), Pick(110, 60), Key(Keys.Enter), CancelShown<CommandTaperControl>());
            Assert.False(part.Part.Part.Geometry[0].RampingOn);
            Assert.True(part.Part.Part.Geometry[0].TaperMod);
        }

        /// <summary>
        /// A drawing with a sheet, a part and its cut order, and the post-processor script (a
        /// script made here, in the file the LISP post-processor loads).
        /// </summary>
        static LinkListNode<Entity> CutOrderAndScript(string script)
        {
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(-20, -20, 300, 150), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 200, 100), 1, "P1");
            string folder = Path.Combine(CoreAPI.PathShared, "PostProcessorFolder");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "PostProcessorFile.lsp"), script);
            return CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { node });
        }

        [Fact]
        public void LispPostProcessorReadsTheMachineAndMaterialSettingsInItsHeader()
        {
            CutOrderAndScript("(defun on-header () (write (strcat pd-header-machine \" \" (rtos pd-header-standoff 2 1) \" \" (rtos pd-header-materialthickness 2 0) \" \" (rtos pd-feed 2 0))))\n");
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Name = "M7";
            mac.ZStandOff = 2.5;
            mat.SelectedThickness.Thickness = 8;
            mat.SelectedThickness.AWJFixedSpeed = 321;
            EntityCutOrder order;
            Assert.True(Cam2d2.PostProcess.Utils.GetCutOrder(out order, mac));
            var options = new Cam2d2.PostProcess.ProcessUserOptions();
            var post = new Cam2d2.PostProcess.PostProcessorLISP(CoreAPI.CurrentDrawing, mac, mat, options);
            var pre = new Cam2d2.PostProcess.PreProcessor(new Cam2d2.PostProcess.PostProcessorSimTrans(post), new ProcessSettings(mac.ToolDiameter / 2, mac.ToolDiameter * 0.5), options);
            string error;
            pre.RunPostprocessor(order, out error);
            Assert.Contains("M7 2.50 8.00 321.00", post.Result);
        }

        /// <summary>
        /// A laser machine and a material of two cards saved as the setup saves them, chosen in the
        /// machine and material dialog as a user does: machine, material, quality Q2, 20 mm, OK.
        /// </summary>
        static MacMatForm2 ChooseLaserPair()
        {
            NewCamDrawing();
            Assert.True(new Machine2 { Name = "camC4laser", Type = MachineType.LASER, LaserToolDiameter = 0.3 }.Save());
            var mat = new Material2 { Name = "camC4steel" };
            mat.AvailableQualities = new List<MaterialQuality> { new MaterialQuality { Name = "Q1" }, new MaterialQuality { Name = "Q2" } };
            mat.AvailableThicknesses = new List<MaterialThickness>
            {
                new MaterialThickness { Thickness = 10, AvailableLaser = true, LaserCuttingSpeedSlow = 510, LaserPartDistance = 6, AvailableQualities = new List<string> { "Q1", "Q2" } },
                new MaterialThickness { Thickness = 20, AvailableLaser = true, LaserCuttingSpeedSlow = 320, LaserPartDistance = 7, AvailableQualities = new List<string> { "Q2" } },
            };
            Assert.True(mat.Save());
            NewCamDrawing();
            MacMatForm2 shown = null;
            Run(Command("CommandMacMat2"), Dialog<MacMatForm2>(f =>
            {
                shown = f;
                Get<ComboBox>(f, "cbMachine").SelectedItem = "camC4laser";
                Get<ComboBox>(f, "cbMaterial").SelectedItem = "camC4steel";
                Get<ComboBox>(f, "cbQuality").SelectedItem = "Q2";
                ComboBox thickness = Get<ComboBox>(f, "cbThickness");
                thickness.SelectedItem = thickness.Items.Cast<MaterialThickness>().Single(t => t.Thickness == 20);
                Click(f, "ok_Click");
            }));
            return shown;
        }

        [Fact]
        public void MachineAndMaterialDialogPutsTheChosenPairOnTheDrawing()
        {
            ChooseLaserPair();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            Assert.Equal("camC4laser 0.3 camC4steel Q2 20", mac.Name + " " + mac.ToolDiameter + " " + mat.Name + " " + mat.SelectedQuality.Name + " " + mat.Thickness);
            // A Fine edge of a fixed-speed laser cut runs at the 20 mm card's slow speed.
            var edge = new PartPoly(Rect(0, 0, 100, 50));
            for (int i = 0; i < edge.NodeCount; i++) edge[i].Quality = Quality.Fine;
            List<Vector3d> tac = null;
            Assert.Equal(320, Abrasive2.Calculate(edge, Side.Left, true, mat, mac, BevelMode.None, false, false, Quality.None, ref tac)[0].Feed, 6);
        }

        [Fact]
        public void TheChosenMaterialGivesTheValuesOfTheMachinesType()
        {
            // The laser part distance of the 20 mm card, not the waterjet one (4).
            Assert.Equal(7, ChooseLaserPair().SelectedMaterial.PartDistance, 6);
        }

        [Fact]
        public void CuttingParametersShowThePumpCapacityTheUsageIsTakenOf()
        {
            // A 36.8 kW pump gives 36.8 / 9.69 = 3.8 l/min; a 0.33 mm orifice at 4000 bar uses
            // 3.21 l/min of it, 84 %.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Type = MachineType.AWJ;
            mac.AWJPumpSize = 36.8;
            mac.CutPars = new List<CuttingParameters> { new CuttingParameters("A", 1, 0, 4000, 0.33, AbrasiveQuality.GMAGarnet80, 300, 1.016, 0.2, 3500, 1.5, 1.2, 0.3, false, false) };
            string shown = null;
            Run(new Behind(() => { using (var f = new CuttingParametersForm(mac, CamAPI.Variables.Mat2)) f.ShowDialog(); }),
                Shown<CuttingParametersForm>(f => shown = Get<Label>(f, "PumpCapacity").Text + " " + Get<Label>(f, "PumpUsage").Text, DialogResult.Cancel));
            Assert.Equal("3.8 l/min 84 (84) %", shown);
        }

        [Fact]
        public void CuttingParametersDeletingTheShownSetShowsTheOneBefore()
        {
            // Of the sets A (4000 bar) and B (3000 bar), B shown and deleted: A shown, and kept on OK.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Type = MachineType.AWJ;
            mac.CutPars = new List<CuttingParameters>
            {
                new CuttingParameters("A", 1, 0, 4000, 0.33, AbrasiveQuality.GMAGarnet80, 300, 1.016, 0.2, 3500, 1.5, 1.2, 0.3, false, false),
                new CuttingParameters("B", 1, 0, 3000, 0.33, AbrasiveQuality.GMAGarnet80, 300, 1.016, 0.2, 3500, 1.5, 1.2, 0.3, false, false),
            };
            mac.SetPar("B");
            string shown = null;
            ProgramFixture.CloserHeld(() => Run(new Behind(() => { using (var f = new CuttingParametersForm(mac, CamAPI.Variables.Mat2)) f.ShowDialog(); }),
                Later(Pressed<CuttingParametersForm>("button3_Click")),
                () =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box != null) box.DialogResult = DialogResult.Yes;
                    return box != null;
                },
                Shown<CuttingParametersForm>(f =>
                {
                    shown = Get<ComboBox>(f, "comboBox1").Text + " " + Get<UniEdit>(f, "AWJPressure").Value;
                    Click(f, "button1_Click");
                })));
            Assert.Equal("A 4000 A", shown + " " + string.Join(",", mac.CutPars.Select(c => c.Name)));
        }

        [Fact]
        public void QualityCloneKeepsTheChosenOutlineInPlace()
        {
            // Behind the quality command's licence check and its form's Clone button: the outline
            // of part A (its bottom edge Fine) picked, then part B's outline of the same shape,
            // started at another corner, chosen in a box.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            ((EntityPart)a.Data).Part.Part.Geometry[0][0].Quality = Quality.Fine;
            var outline = new Poly2d();
            foreach (var p in new[] { new Point2d(100, 0), new Point2d(100, 50), new Point2d(0, 50), new Point2d(0, 0) }) outline.Add(p);
            outline.Closed = true;
            LinkListNode<Entity> b = drw.AddEntity(new EntityPart(new PartDef(new Region2d(new[] { outline }), "B", 1, 0, 0), Matrix2d.CreateTranslation(300, 0)));
            var quality = new CommandQuality();
            MethodInfo clone = typeof(CommandQuality).GetMethod("DoClone", BindingFlags.NonPublic | BindingFlags.Instance);
            Run(new Behind(() => clone.Invoke(quality, new object[] { a })), Hover(50, 0), Pick(50, 0), Later(Pick(290, -10)), Pick(410, 60), Key(Keys.Enter));
            // B keeps its outline, one of its long edges now Fine.
            PartPoly cloned = ((EntityPart)b.Data).Part.Part.Geometry.Single();
            Assert.Equal("0 0 100 50", string.Join(" ", new[] { cloned.Extents.Left, cloned.Extents.Bottom, cloned.Extents.Right, cloned.Extents.Top }.Select(v => Math.Round(v, 6))));
            Assert.Equal(new[] { 100.0 }, Enumerable.Range(0, cloned.EdgeCount).Where(i => cloned[i].Quality == Quality.Fine).Select(i => Math.Round(cloned.Arc(i).Length, 6)));
        }

        [Fact]
        public void QualityCloneFromATurnedPartKeepsTheChosenOutline()
        {
            // As above, the template part A turned a quarter round in the drawing, part B not.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            ((EntityPart)a.Data).Part.Part.Geometry[0][0].Quality = Quality.Fine;
            ((EntityPart)a.Data).Matrix = Matrix2d.CreateRotation(Math.PI / 2);
            LinkListNode<Entity> b = CamAPI.CreatePart(Rect(300, 0, 100, 50), 1, "B");
            var quality = new CommandQuality();
            MethodInfo clone = typeof(CommandQuality).GetMethod("DoClone", BindingFlags.NonPublic | BindingFlags.Instance);
            Run(new Behind(() => clone.Invoke(quality, new object[] { a })), Hover(0, 50), Pick(0, 50), Later(Pick(290, -10)), Pick(410, 60), Key(Keys.Enter));
            Extents2d outline = b.Data.Extents;
            Assert.Equal("300 0 400 50", string.Join(" ", new[] { outline.Left, outline.Bottom, outline.Right, outline.Top }.Select(v => Math.Round(v, 6))));
            PartPoly cloned = ((EntityPart)b.Data).Part.Part.Geometry.Single();
            Assert.Equal(new[] { 100.0 }, Enumerable.Range(0, cloned.EdgeCount).Where(i => cloned[i].Quality == Quality.Fine).Select(i => Math.Round(cloned.Arc(i).Length, 6)));
        }

        [Fact]
        public void QualityPaintOnAnOtherObjectBehindAnEmptyOnePaintsThePickedOne()
        {
            // Behind the quality command's Paint button: a part whose other objects are an empty
            // one, then a line from 20,20 to 80,20; the line painted Fine from end to end (the
            // empty one was taken for it).
            NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            var line = new Poly2d();
            line.Add(new Point2d(20, 20));
            line.Add(new Point2d(80, 20));
            ((EntityPart)a.Data).Part.Part.OtherObjects.AddRange(new[] { new PartPoly(), new PartPoly(line) });
            var quality = new CommandQuality();
            // As its OK path leaves them: the machine, the part to work on and its first state.
            foreach (var f in new[] { Tuple.Create("mac", (object)CamAPI.Variables.Mac2), Tuple.Create("workpart", (object)a), Tuple.Create("original_part", (object)a.Data) })
                typeof(CommandQuality).GetField(f.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(quality, f.Item2);
            Run(new Behind(() => Call(quality, "DoPaint", a, Quality.Fine)), Hover(20, 21), Pick(20, 21), Pick(80, 21), Key(Keys.Escape));
            PartPoly painted = All<EntityPart>(CoreAPI.CurrentDrawing).Single().Part.Part.OtherObjects[1];
            Assert.Equal(Quality.Fine, painted[0].Quality);
        }

        [Fact]
        public void Process3WritesTheProgramOfTheCutOrderAndHandsItToTheShell()
        {
            CutOrderAndScript("(defun on-header () (write (strcat \"N \" pd-header-machine)))\n");
            CamAPI.Variables.Mac2.Name = "M8";
            string result = Path.Combine(Path.GetTempPath(), "controller.tmp");
            File.Delete(result);
            // The options window: its OK button.
            Func<bool> ok = () =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "M8");
                if (form == null) return false;
                AllControls(form).OfType<Button>().First(b => b.Text == LTF.OK).PerformClick();
                return true;
            };
            Exception e = Record.Exception(() => Run(Registered("Cam2d2.PostProcess.CommandProcess3"), ok));
            // No program here opens a .tmp file, so the shell start fails once the program is written.
            Assert.IsType<System.ComponentModel.Win32Exception>(e);
            Assert.Contains("N M8", File.ReadAllLines(result));
        }

        [Fact]
        public void Process3ShowsAMetricMachinesToolDiameterInMillimetres()
        {
            // A 1.2 mm tool on a machine with millimetre output (one toggle shown, so the options
            // window opens): 1.200 mm (it showed 0.0472 in).
            CutOrderAndScript("(defun on-header () (write \"H\"))\n");
            Machine2 mac = CamAPI.Variables.Mac2;
            int unit = mac.OutputUnit, comments = mac.AddCommentsI;
            double diameter = mac.ToolDiameter;
            mac.Name = "M9";
            mac.OutputUnit = (int)Cam2d2.PostProcess.OutputUnits.Millimeters;
            mac.ToolDiameter = 1.2;
            mac.AddCommentsI = 1;
            string shown = null;
            Func<bool> ok = () =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "M9");
                if (form == null) return false;
                List<Control> controls = AllControls(form).ToList();
                int edit = controls.FindIndex(c => c is TextBox);
                shown = controls[edit].Text + " " + controls[edit + 1].Text;
                controls.OfType<Button>().First(b => b.Text == LTF.OK).PerformClick();
                return true;
            };
            Record.Exception(() => Run(Registered("Cam2d2.PostProcess.CommandProcess3"), ok));
            mac.OutputUnit = unit; mac.AddCommentsI = comments; mac.ToolDiameter = diameter;
            Assert.Equal("1.200 mm", shown);
        }

        [Fact]
        public void Process3ShowsAnInchMachinesPressureAsTheWholePsiOfItsBar()
        {
            // 4100.5 bar on an AWJ machine with inch output: 59470 psi (4100.5 x 14.50326; it
            // showed 59463.366, the whole bar taken before the conversion).
            CutOrderAndScript("(defun on-header () (write \"H\"))\n");
            Machine2 mac = CamAPI.Variables.Mac2;
            int unit = mac.OutputUnit, comments = mac.AddCommentsI;
            double pressure = mac.AWJPressure;
            mac.Name = "M10";
            mac.OutputUnit = (int)Cam2d2.PostProcess.OutputUnits.Inches;
            mac.AWJPressure = 4100.5;
            mac.AddCommentsI = 1;
            List<string> shown = null;
            Func<bool> ok = () =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "M10");
                if (form == null) return false;
                shown = AllControls(form).OfType<Label>().Select(l => l.Text).ToList();
                AllControls(form).OfType<Button>().First(b => b.Text == LTF.OK).PerformClick();
                return true;
            };
            Record.Exception(() => Run(Registered("Cam2d2.PostProcess.CommandProcess3"), ok));
            mac.OutputUnit = unit; mac.AddCommentsI = comments; mac.AWJPressure = pressure;
            Assert.Equal(MachineType.AWJ, mac.Type);
            Assert.Contains(shown, t => t.StartsWith("59470 "));
        }

        [Fact]
        public void TheSimulationsZMoveAfterATubeMoveStaysWhereTheTubeMoveWent()
        {
            // A tube move to 5, 6, 7, then a Z move to 20: the line ends at 5, 6, 20, its rapid
            // drawn up from 5, 6, 7 (it went to 100, 0, where the move before the tube move ended).
            NewCamDrawing();
            var nodes = new List<SimNode> { new SimSetup(0, 0, 0, 3000, 1500, 3000, 1, 0, 0, false, 0, 10000, 0, 0, 0, 50), new SimRapid(100, 0, 50, 1000, 1000, 0), new SimTubeMove(5, 6, 7, 0, 0, 0, 0), new SimZ(20, 100, 100), new SimInfoText("N1") };
            var curves = new List<devDept.Eyeshot.Entities.Entity>();
            Point3d initial, origin, caxisorigin;
            Vector3d caxisdir;
            var line = Cam2d2.Sim3d2.SimNodeParser.Load(nodes, out initial, out origin, out caxisorigin, out caxisdir, new List<devDept.Eyeshot.Entities.Entity>(), curves).Single();
            Assert.Equal("5,6,20", line.Pos.ToString());
            Assert.Equal("5, 6, 20", ((devDept.Eyeshot.Entities.Line)curves.Last()).EndPoint.ToString());
        }

        [Fact]
        public void MultiProcessPostProcessesEachSelectedCutOrder()
        {
            LinkListNode<Entity> order = CutOrderAndScript("(defun on-header () (write \"H\"))\n");
            order.Data.Selected = true;
            ProgramFixture.FreshSettings(CamAPI.Variables.Mac2.Name);
            // The cut order's name (empty) is the hidden name of the tile cut order, so the tile window asks first.
            Run(Command("CommandMultiProcess"), Shown<TileFixtureForm>(f => { }, DialogResult.Cancel));
            // Run and stored on the cut order; the NC file's name and the common script's are hidden strings (empty).
            Assert.NotNull(((EntityCutOrder)order.Data).NCFile);
        }

        [Fact]
        public void ReportAbrasiveWeightCountsTheTimeOfMoreThanEightHeads()
        {
            // The default AWJ machine's 350 g/min for one minute of cutting with 10 heads:
            // 350 * 1 * 10 g = 3.5 kg (it gave 0: heads past 8 were not counted).
            NewCamDrawing();
            var info = new SimNodeInfo(new List<SimNode>(), 0);
            info.Total.HeadCuttingTime[10] = 60000;
            Assert.Equal(3.5, CommandProcess2.CalcSandWeight(info), 6);
        }

        [Fact]
        public void ACachedPreparationIsNotTakenForARunThatAlwaysPierces()
        {
            // Always piercing decides whether pre-piercing is prepared, so settings that differ in
            // it only can't share one preparation (they were taken as equivalent).
            var cached = new ProcessSettings(0.5, 0.5);
            Assert.False(cached.IsEquivalentWith(new ProcessSettings(0.5, 0.5) { PiercingAlways = true }));
        }

        [Fact]
        public void HeightProbingPointsAreThinnedNearestFirstFromTheZeroPoint()
        {
            // Inkjet labels at the cut order's zero point (1000, 0) and 6 mm beside it on either
            // side, probed at least 10 mm apart: taken nearest-first from the zero point, the one
            // there is probed and the two beside it are too near (two were probed: the points,
            // relative to the zero point, were sorted from its drawing place).
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.ZMeasure = true; mac.ZAxisOption = 3; mac.ZMeasureType = 1; mac.ZMeasureDist = 10; mac.Inkjet = true;
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(990, -5, 20, 10), 1, "P");
            var part = (EntityPart)node.Data;
            foreach (var pt in new[] { new Point2d(1000, 0), new Point2d(1006, 0), new Point2d(994, 1) })
            {
                pt.Transform(part.Matrix.Inverse);
                part.Labels.Add(new PartLabel("T", "L", pt, 1.0));
            }
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { node }).Data;
            order.ZeroPoint = new ZeroPoint(1000, 0);
            var lisp = new NCLisp2(null, null, mac, CamAPI.Variables.Mat2, null, order, 0, "");
            Func<string, string> probes = method =>
            {
                var sw = new StringWriter();
                typeof(NCLisp2).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lisp, new object[] { sw, order });
                return sw.ToString().Trim().Split('\n').Last().Trim();
            };
            // The last probe's serial (the command names are hidden strings), per part and by sheet.
            Assert.Equal("1", probes("MeasureInkjetSpecialMarking"));
            mac.ZMeasureType = 0;
            Assert.Equal("1", probes("MeasureBySheet"));
        }

        /// <summary>
        /// The sheet drawing of the current material, as OpenSheet or OpenRestSheet opens it (just
        /// behind their licence checks): a new drawing named after the material, quality and
        /// thickness, with the machine and material. The file's extension is a hidden string (empty),
        /// so no file writer saves it.
        /// </summary>
        static void OpensTheMaterialsSheetDrawing(Func<bool> open)
        {
            Drawing before = NewCamDrawing();
            Material2 mat = CamAPI.Variables.Mat2;
            mat.Name = "camB" + Guid.NewGuid().ToString("N");
            Assert.Contains("No file writer", Record.Exception(() => open()).Message);
            Assert.NotSame(before, CoreAPI.CurrentDrawing);
            Assert.StartsWith(CoreAPI.PathShared + mat.Name + mat.SelectedQuality.Name, CoreAPI.CurrentDrawing.FileName);
            Assert.Same(mat, CamAPI.Variables.Mat2);
            // Asked again while that drawing is current, nothing changes.
            Assert.False(open());
        }

        [Fact]
        public void OpenSheetMakesTheSheetDrawingOfTheMaterial() => OpensTheMaterialsSheetDrawing(CommandOpenSheet.OpenSheet);

        [Fact]
        public void OpenRestSheetMakesTheScrapDrawingOfTheMaterial() => OpensTheMaterialsSheetDrawing(CommandOpenRestSheet.OpenSheet);

        [Fact]
        public void RunScriptRunsTheChosenLispFile()
        {
            string folder = Folder("script");
            string script = Path.Combine(folder, "s.lsp"), output = Path.Combine(dir, "script.txt");
            File.Delete(output);
            File.WriteAllText(script, "(setq f (open \"" + output + "\" \"w\")) (write-line \"ran\" f) (close f)\n");
            Run(Command("CommandRunScript"), FileName(script));
            Assert.Equal("ran", File.ReadAllText(output).Trim());
        }

        [Fact]
        public void PartBrowserOpensItsWindowBesideTheDrawing()
        {
            NewCamDrawing();
            ProgramFixture.FreshSettings();
            bool shown = false;
            Run(Command("CommandPartBrowser"), Shown<PartBrowserForm>(f => shown = true, DialogResult.Cancel));
            Assert.True(shown);
        }

        [Fact]
        public void LaserWritesEachOutlineAsHpglMovesWithThePenOfItsLayer()
        {
            IUserCommand laser = Command("CommandLaser");
            Poly2d pl = Rect(0, 0, 10, 5);
            pl.Tag = new Layer("PEN7 cut", 7);
            string hpgl = (string)laser.GetType().GetMethod("CreateHPGL", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(laser, new object[] { new List<Poly2d> { pl } });
            string[] lines = hpgl.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal("\u001B%-12345X@PJL JOB", lines[0]);
            Assert.Equal("IN", lines[2]);
            Assert.Equal("7", lines[3]);
            // The start, a move to each corner, the end.
            Assert.Equal(4 + 1 + 4 + 1 + 1, lines.Length);
        }

        [Fact]
        public void FastForwardLeavesTheLineItMadeNoPartOfInTheDrawing()
        {
            // Fast forward just behind its check, nothing selected: of the drawing's closed
            // outline and open line, the outline becomes a part and goes, the line stays (it was
            // erased with the outline). The cut order it then makes stops at its settings' hidden
            // (empty) names, which the part's toolpath settings share: a cast of their value throws.
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mac2.Name = "camC4fast";
            ProgramFixture.FreshSettings("camC4fast");
            drw.AddEntity(new EntityPoly(Rect(0, 0, 100, 50)));
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(300, 0), new Point2d(400, 0))));
            try { Run(PastCheck("Cam2d2.CommandFastForward")); }
            catch (TargetInvocationException e) when (e.InnerException is InvalidCastException) { }
            Assert.Equal("EntityLine EntityPart", string.Join(" ", drw.ModelSpace.Data.Entities.Select(e => e.GetType().Name)));
        }

        [Fact]
        public void SheetcelSkipsAnUnreadableDrawingAndSavesTheTableHeader()
        {
            // The folder is the "sheetcelpath" text (the key itself: no language table here), under
            // the current folder. A drawing with sheets can't be made here (the drawing file's XML
            // tag names are hidden strings), so the folder holds one file no reader takes.
            string root = Folder("sheetcel"), cwd = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(root, "sheetcelpath", "sub"));
            File.WriteAllText(Path.Combine(root, "sheetcelpath", "sub", "s.dig"), "no drawing");
            string table = Path.Combine(Folder("sheetcelout"), "t.txt");
            NewCamDrawing();
            Environment.CurrentDirectory = root;
            try { Run(Command("CommandSheetcel"), FileName(table)); }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.StartsWith("sheetcelpart1sheetcelpart1sep", File.ReadAllLines(table).Single());
        }

        static string Plt(string folder)
        {
            string file = Path.Combine(Folder(folder), "p1.plt");
            File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,0,4000,2000,0,2000,0,0;PU;");
            return file;
        }

        [Fact]
        public void ImportAsPartAsksForTheFilesAndJustBehindItsLicenceCheckMakesThePartOfTheOutline()
        {
            Drawing drw = NewCamDrawing();
            string plt = Plt("importaspart");
            Run(Command("CommandImportAsPart"), FileName(plt));
            Assert.Empty(drw.ModelSpace.Data.Entities);
            // Behind the check, what Apply does with the file: placed (the default key: at the origin)
            // as loose entities, which are joined and made a part named after the file.
            Run(new Behind(() =>
            {
                Assert.True(CoreAPI.InsertFile(plt, Guid.NewGuid().ToString(), null, true, true, true, true));
                CamAPI.CreatePartAuto(new CommandCreatePart.JoinEntities().Compute(drw.ModelSpace.Data.Entities.ToList(), new Set<Entity>()), "p1");
            }), Key(Keys.Enter));
            Extents2d outline = drw.ModelSpace.Data.Entities.OfType<EntityPart>().Single().Extents;
            Assert.Equal("100 50", Math.Round(outline.Width, 6) + " " + Math.Round(outline.Height, 6));
        }

        static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>
        /// Quick cut's form (tool 2 wide) in contour mode, and its step just behind the licence
        /// check run on what the drawing holds: the void part it made, or null.
        /// </summary>
        static EntityPart Quick(string step, Action<QuickForm> set, params Func<bool>[] steps)
        {
            object cmd = Command("CommandQuick");
            var qf = new QuickForm(2);
            qf.ModeCombo.SelectedIndex = 1;
            set(qf);
            var args = new object[] { qf, Call(cmd, "CollectGeometries"), new Set<LinkListNode<Entity>>(), null, "" };
            Run(new Behind(() => Call(cmd, step, args)), steps);
            return (EntityPart)args[3];
        }

        [Fact]
        public void QuickContoursOfAPartLeftApartAreCutAsTheVoidPartsOwnCopies()
        {
            NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            EntityPart voidpart = Quick("DoMultiSlit", f => ((CheckBox)f.GetType().GetField("cbMulti", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).Checked = true,
                Later(Pick(-10, -10)), Pick(110, 60), Key(Keys.Enter));
            // The outline is copied to the void part's other objects and cut there in full.
            PrepCut cut = voidpart.Part.Operations.OfType<PrepCut>().Single();
            Assert.Equal(CuttingSource.OtherObject, cut.Source);
            Assert.Equal(300, cut.GetPoly().Length, 6);
        }

        [Fact]
        public void QuickCompensatedContourOfAPartCutsOutsideItsOutline()
        {
            NewCamDrawing();
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            // From (50, 0) to (100, 25) over the bottom right corner: forward round the outline.
            Quick("DoSingleContour", f => { f.Compensated.Checked = true; f.ConnectPart.Checked = true; }, Pick(50, 1), Pick(100, 25), Pick(100, 10));
            PrepCut cut = All<EntityPart>(CoreAPI.CurrentDrawing).Single().Part.Operations.OfType<PrepCut>().Single();
            Poly2d lin, lout;
            Extents2d path = cut.Cutting(out lin, out lout, 1, 1).ToPoly().Extents;
            // A tool of radius 1 runs 1 below the bottom edge and 1 right of the right edge.
            Assert.Equal(-1, path.Bottom, 6);
            Assert.Equal(101, path.Right, 6);
        }

        [Fact]
        public void QuickContourCompensatedOnThePickedSideLeadsInFromThatSide()
        {
            NewCamDrawing();
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityPoly(Rect(0, 0, 100, 50)));
            // Forward from (50, 0) to (100, 25), the tool outside the rectangle (below its bottom edge).
            EntityPart voidpart = Quick("DoSingleContour", f => f.Compensated.Checked = true, Pick(50, 1), Pick(100, 25), Pick(100, 10), Pick(50, -10));
            PrepCut cut = voidpart.Part.Operations.OfType<PrepCut>().Single();
            Poly2d lin, lout;
            cut.Cutting(out lin, out lout, 1, 1);
            // The lead in, as long as the tool is wide, starts 2 below the start point.
            Assert.Equal(50, lin.Start.x, 6);
            Assert.Equal(-2, lin.Start.y, 6);
        }

        [Fact]
        public void QuickContourEndingAtACornerPastItsStartLeadsOutAlongTheEdge()
        {
            NewCamDrawing();
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityPoly(Rect(0, 0, 100, 50)));
            // From (50, 50) forward over the left edge to the corner (100, 0), past the rectangle's start (0, 0).
            EntityPart voidpart = Quick("DoSingleContour", f => { }, Pick(50, 51), Pick(100, -1), Pick(0, 25));
            Poly2d lin, lout;
            voidpart.Part.Operations.OfType<PrepCut>().Single().Cutting(out lin, out lout, 1, 1);
            // At an outer corner the lead out (2 long) runs on along the last edge.
            Assert.Equal(102, lout.End.x, 6);
            Assert.Equal(0, lout.End.y, 6);
        }

        [Fact]
        public void OffsetPartMovesTheCutStartOfARoundPartWithItsOutline()
        {
            // A round part (r 25 round 50, 50: two half arcs from 75, 50) cut from its start; the
            // diameter 10 typed moves its outline out by 5, and the cut's start with it to 80, 50.
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            var def = new PartDef(new Region2d(Circle(50, 50, 25)), "P1", 1, 0, 0);
            var inst = new PartInstance(def);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0, -1, new Lead(), Compensation.ToolOnLeft, ""));
            CoreAPI.AddEntity(drw, new EntityPart(inst, new Matrix2d()));
            object cmd = System.Activator.CreateInstance(typeof(MainForm).Assembly.GetType("Cam2d2.CommandOffsetPart"), true);
            Run(new Behind(() => cmd.GetType().GetMethod("OffsetPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)),
                Pick(75, 50), Key(Keys.Enter), Later(KeyPress('1')), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "10"));
            Poly2d lin, lout;
            Point2d start = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepCut>().Single().Cutting(out lin, out lout).ToPoly().Start;
            Assert.Equal(80, start.x, 6);
            Assert.Equal(50, start.y, 6);
        }

        /// <summary>
        /// The contour cut of the parts (the picked contours, or all with null) as its form sets it:
        /// all holes first, not connected to the parts.
        /// </summary>
        static void ContourCutAllHolesFirstOffTheParts(List<LinkListNode<Entity>> nodes, List<MultiObject> picked)
        {
            CamAPI.Variables.Mac2.Name = "M";
            ProgramFixture.FreshSettings("M");
            var form = new ContourCutForm(false);
            form.AutoForm_Load(null, null);
            Get<CheckBox>(form, "checkBox7").Checked = false;
            Get<CheckBox>(form, "AllHolesFirst").Checked = true;
            form.SaveSettings();
            Assert.True(form.HolesFirst);
            var cut = new CommandContourCut();
            cut.Init();
            cut.PerformAutoAlgorithm(form, nodes, picked);
        }

        [Fact]
        public void ContourCutAllHolesFirstOffThePartsLeavesOneVoidPartWithTheNewCuts()
        {
            // Two 100 x 50 parts, each with its outline cut, cut again all holes first and not
            // connected to the parts: one void part holds the two new cuts. The joined copy of the
            // parts that the cut sorts on (with copies of their cuts) is not left in the drawing.
            Drawing drw = NewCamDrawing();
            var nodes = new List<LinkListNode<Entity>>();
            foreach (double x in new[] { 0.0, 200 })
            {
                LinkListNode<Entity> node = CamAPI.CreatePart(Rect(x, 0, 100, 50), 1, "P" + x);
                PartInstance inst = ((EntityPart)node.Data).Part;
                inst.OperationsAdd(new PrepCut(inst.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
                nodes.Add(node);
            }
            ContourCutAllHolesFirstOffTheParts(nodes, null);
            Assert.Equal(2, All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart).Part.OperationsCount);
        }

        [Fact]
        public void ContourCutAllHolesFirstOffThePartsCutsThePickedContour()
        {
            // Two 100 x 50 parts, each with a 20 x 20 hole; the first part's hole picked, cut all
            // holes first and not connected to the parts: that hole (20 to 40 across) gets the one cut.
            Drawing drw = NewCamDrawing();
            var nodes = new List<LinkListNode<Entity>>();
            foreach (double x in new[] { 0.0, 200 })
            {
                var outline = new Region2d();
                outline.Add(Rect(x, 0, 100, 50));
                Poly2d hole = Rect(x + 20, 10, 20, 20);
                hole.Reverse();
                outline.Add(hole);
                nodes.Add(CoreAPI.AddEntity(drw, new EntityPart(new PartInstance(new PartDef(outline.NormalizeSplit()[0], "P" + x, 1, 0, 0)), new Matrix2d())));
            }
            ContourCutAllHolesFirstOffTheParts(nodes, new List<MultiObject> { new MultiObject(nodes[0], CuttingSource.Contour, 1) });
            EntityPart cuts = All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart);
            Poly2d lin, lout;
            Poly2d path = cuts.Part.Operations.OfType<PrepCut>().Single().Cutting(out lin, out lout).ToPoly();
            path.Transform(cuts.Matrix);
            Assert.Equal(new[] { 20.0, 40 }, new[] { Math.Round(path.Extents.Left, 6), Math.Round(path.Extents.Right, 6) });
        }

        /// <summary>
        /// The common cutline of the parts at (50, 50) and (150, 50) part by part, part distance 4,
        /// holes skipped: the void part with the cuts.
        /// </summary>
        static EntityPart CommonCutlinePartByPart(Drawing drw)
        {
            // The window is not modal: its OK button is pressed and the window closed.
            Run(Command("CommandCommonCutline"), Shown<CommonCutlineForm>(f =>
            {
                Get<ComboBox>(f, "comboBox1").SelectedIndex = 0;
                Get<CheckBox>(f, "checkBox2").Checked = false;
                Get<UniEdit>(f, "uniEdit1").Value = f.PartDistance = 4;
                Get<CheckBox>(f, "IgnoreHoles").Checked = true;
                Click(f, "button4_Click");
                Click(f, "button1_Click");
                f.Close();
            }), Pick(50, 50), Pick(150, 50), Key(Keys.Enter));
            return All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart);
        }

        [Fact]
        public void CommonCutlineSkippingHolesCutsTheOutlinesAndLeavesTheHole()
        {
            // Two parts 4 apart side by side, the left one with a 20 x 20 hole; part by part, part
            // distance 4, holes skipped: the outlines moved out by 2 are cut once each where they
            // meet, 2 * (104 + 54) + 104 + 54 + 104 = 578 in all, and the hole is left uncut.
            Drawing drw = NewCamDrawing();
            var outline = new Region2d();
            outline.Add(Rect(0, 0, 100, 50));
            Poly2d hole = Rect(20, 10, 20, 20);
            hole.Reverse();
            outline.Add(hole);
            CoreAPI.AddEntity(drw, new EntityPart(new PartInstance(new PartDef(outline.NormalizeSplit()[0], "P1", 1, 0, 0)), new Matrix2d()));
            CamAPI.CreatePart(Rect(104, 0, 100, 50), 1, "P2");
            EntityPart cuts = CommonCutlinePartByPart(drw);
            Poly2d lin, lout;
            Assert.Equal(578, cuts.Part.Operations.OfType<PrepCut>().Sum(c => c.Cutting(out lin, out lout).ToPoly().Length), 6);
        }

        [Fact]
        public void CommonCutlineTakesOverAPartsRapidWhereItWas()
        {
            // The second part's rapid (as the part editor's Rapid keeps it) through 50, 80 of it,
            // (154, 80) in the drawing, goes over to the cuts' void part still through (154, 80).
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            var second = (EntityPart)CamAPI.CreatePart(Rect(104, 0, 100, 50), 1, "P2").Data;
            var rapid = new PrepRapid(second.Part.Part);
            rapid.Points.Add(new Point2d(50, 80));
            second.Part.OperationsAdd(rapid);
            EntityPart cuts = CommonCutlinePartByPart(drw);
            Point2d way = new Point2d(cuts.Part.Operations.OfType<PrepRapid>().Single().Points[0]);
            way.Transform(cuts.Matrix);
            Assert.Equal("154 80", Math.Round(way.x, 6) + " " + Math.Round(way.y, 6));
        }

        [Fact]
        public void MarkingAPartsPointTwiceMarksItOnce()
        {
            // The point at 30, 30 of the part, picked twice with the pick joined to the part: the
            // second pick finds it marked, as a text picked twice is.
            Drawing drw = NewCamDrawing();
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            part.Part.Part.AttachedObjects.Add(new EntityPoint(new Point2d(30, 30)));
            object cmd = Command("CommandMarking");
            Point2d cursor = Program.MainForm.MouseWorldPos;
            Func<bool> pick = Pick(30, 30);
            Func<bool> pickAt = () => { Program.MainForm.MouseWorldPos = new Point2d(30, 30); return pick(); };
            try { Run(new Behind(() => Call(cmd, "CutSingle", new Set<EntityPart>(), true, true, "", false)), pickAt, pickAt, Key(Keys.Escape)); }
            finally { Program.MainForm.MouseWorldPos = cursor; }
            PrepPoint point = All<EntityPart>(drw).Single().Part.Operations.OfType<PrepPoint>().Single();
            Assert.Equal(CuttingSource.AttachedObject, point.Source);
            Assert.Equal(0, point.Index);
        }

        [Fact]
        public void AMarkingDropsItsStepsShorterThanTheMachinesLeast()
        {
            // Steps of 0.05 (under the least line length, 0.1) at the start and at the corner: the
            // marking runs 0,0 - 10,0 - 10,10.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.MinLineLength = 0.1;
            var ply = new Poly2d();
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(0.05, 0), new Point2d(10, 0), new Point2d(10, 0.05), new Point2d(10, 10) })
                ply.Add(p);
            var marked = (Poly2d)typeof(PrepMark).GetMethod("DivideMarkingPolyGeometry", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { mac, ply });
            Assert.Equal("0,0 10,0 10,10", string.Join(" ", marked.Points.Select(p => p.x + "," + p.y)));
        }

        [Fact]
        public void MarkingManyObjectsIntoANewPartTakesThemNearestFirstWhereTheyLie()
        {
            // A part placed at -1000, 0 and a loose line from 10, -20 to 20, -20, both marked into a
            // new part: from the origin the line comes first, then the part's outline from its
            // corner nearest the line's end, -900, 0.
            Drawing drw = NewCamDrawing();
            ((EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data).Matrix = Matrix2d.CreateTranslation(-1000, 0);
            var line = new Poly2d();
            line.Add(new Point2d(10, -20));
            line.Add(new Point2d(20, -20));
            CoreAPI.AddEntity(drw, new EntityPoly(line));
            object cmd = Command("CommandMarking");
            Run(new Behind(() => Call(cmd, "CutMulti", new Set<EntityPart>(), true, false, "", false)), Later(Pick(-2000, -100)), Pick(100, 100), Key(Keys.Enter));
            EntityPart marks = All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart);
            Assert.Equal("OtherObject 10,-20 Contour -900,0", string.Join(" ", marks.Part.Operations.Select(o => o.Source + " " + Math.Round(o.CutStart.x, 6) + "," + Math.Round(o.CutStart.y, 6))));
        }

        [Fact]
        public void AMirroredPartsMarkedOutlineIsMarkedFromTheMirrorImageOfItsStart()
        {
            // The outline marked whole from its corner 100, 0; the part mirrored about the x axis:
            // the marking starts at 100, 0 and runs down to 100, -50, the mirror image of its way.
            NewCamDrawing();
            var ep = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            double corner = ep.Part.Part.Geometry[0].Param(new Point2d(100, 0));
            ep.Part.OperationsAdd(new PrepMark(ep.Part.Part, "", corner, 1, 0, CuttingSource.Contour, false));
            var mirrored = new List<Entity>();
            ep.TransformConvert(Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 0)), mirrored);
            var part = (EntityPart)mirrored.Single();
            Poly2d marked = part.Part.Operations.OfType<PrepMark>().Single().ToPoly();
            marked.Transform(part.Matrix);
            Assert.Equal("100,0 100,-50", string.Join(" ", marked.Points.Take(2).Select(p => Math.Round(p.x, 6) + "," + Math.Round(p.y, 6))));
        }

        [Fact]
        public void MarkingsOkAfterARoundOfSinglePicksStartsTheManyPick()
        {
            // The marking dialog as the command shows it again after a round: Single first, then OK.
            NewCamDrawing();
            var actions = new List<MarkingAction>();
            Run(new Behind(() =>
            {
                using (var form = new MarkingForm())
                    for (int i = 0; i < 2; i++)
                    {
                        form.ShowDialog();
                        actions.Add(form.Action);
                        // What the dialog kept on closing fills the one slot of the hidden ids.
                        ProgramFixture.FreshSettings();
                    }
            }), Shown<MarkingForm>(f => Click(f, "button3_Click")), Shown<MarkingForm>(f => Click(f, "OkBtn_Click")));
            Assert.Equal("Single Multi", string.Join(" ", actions));
        }

        [Fact]
        public void AMarkingKeepsItsStartWhenItsFirstStepIsUnderTheLeastChord()
        {
            // A first arc with a chord of 0.3 (over the least line length, 0.1, under the least
            // chord, 0.5) is marked as a line from the start: 0,0 - 0.3,0 - 10,0.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.MinLineLength = 0.1;
            mac.MinChordLength = 0.5;
            var ply = new Poly2d();
            ply.Add(new Point2d(0, 0), 0.5);
            ply.Add(new Point2d(0.3, 0));
            ply.Add(new Point2d(10, 0));
            var marked = (Poly2d)typeof(PrepMark).GetMethod("DivideMarkingPolyGeometry", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { mac, ply });
            Assert.Equal("0,0,0 0.3,0,0 10,0,0", string.Join(" ", marked.Points.Select(p => p.x + "," + p.y + "," + p.Bulge)));
        }

        [Fact]
        public void EtsningRampsTheFeedAlongEachPassAsTheHeightRises()
        {
            // A height field 10 x 10 rising evenly from 0 at y 0 to 10 at y 10, etched over its
            // whole box at feeds 50 to 200: the first pass runs 0,0 - 0,10, its feed from 50 to 200.
            Drawing drw = NewCamDrawing();
            var map = new HeightMap(11, 11, 10, 10);
            for (int x = 0; x < 11; x++)
                for (int y = 0; y < 11; y++)
                    map.Set(x, y, y);
            CoreAPI.AddEntity(drw, new EntityHeightfield { hf = map });
            // The field picked on its frame (5, 0): drawn as a picture, it is hit by its outline.
            Run(Command("Etsning"), Number("50").Concat(Number("200")).Concat(Number("48")).Concat(new[] { Pick(5, 0), Pick(0, 0), Pick(10, 10) }).ToArray());
            PartPoint start = All<EntityPart>(drw).Single().Part.Part.Geometry[0].First();
            Assert.Equal("0,0 50-200", start.X + "," + start.Y + " " + start.Feed + "-" + start.Feed2);
        }

        [Fact]
        public void SpeedRampingRedrawsADrawingWithAQuickTiltCut()
        {
            // The quick tilt cut (past its licence check) lies on a ruled bevel, which the ramping
            // marks leave alone: a redraw while the ramping window is open draws without a fault.
            Drawing drw = NewCamDrawing();
            CoreAPI.AddEntity(drw, new EntityLine(0, 0, 100, 0));
            object tilt = Registered("Cam2d2.CommandQuickTilt");
            object geoms = Call(tilt, "CollectGeometries");
            Run(new Behind(() => Call(tilt, "PerformSingle", geoms, PiercingType.Direct, 10.0, 5.0, Quality.Medium, 3.0)), Pick(90, 0), Key(Keys.Escape));
            Exception fault = null;
            Func<bool> redraw = () =>
            {
                if (!Application.OpenForms.OfType<CommandTaperControl>().Any(f => f.Visible)) return false;
                try { typeof(SystemEvents).GetMethod("TriggerOnRedrawWorld", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new global::Turtle.PainterExtentsRecorder(), drw }); }
                catch (TargetInvocationException e) { fault = e.InnerException; }
                return true;
            };
            Run(Command("CommandSpeedRamping"), redraw, CancelShown<CommandTaperControl>());
            Assert.Null(fault);
        }

        static IEnumerable<Func<bool>> Number(string text)
        {
            yield return Later(KeyPress(text[0]));
            yield return Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = text);
        }

        [Fact]
        public void LoopsOfACutStartedMidEdgeGoOnceRoundTheOutline()
        {
            // A 100 x 50 outline cut once round from 30, 0 with loops (r 3, at turns of 80 degrees
            // or more): each corner gets 3 on, three quarters of a circle and 3 back, 6 + 4.5 pi,
            // so 300 + 24 + 18 pi. The end's parameter on the looped outline came out a hair past
            // the start's, and the cut was taken as that hair long (nothing: it threw).
            NewCamDrawing();
            var def = new PartDef(new Region2d(Rect(0, 0, 100, 50)), "P1", 1, 0, 0);
            var cut = new PrepCut(def, CuttingSource.Contour, 0, 0.1, 1, new Lead(), Compensation.Off, "") { HasLoops = true, LoopAngle = 80, LoopRadius = 3 };
            Poly2d lin, lout;
            Poly2d path = cut.Cutting(out lin, out lout).ToPoly();
            Assert.Equal(324 + 18 * Math.PI, path.Length, 6);
            Assert.Equal(0, path.Start.Distance(new Point2d(30, 0)), 6);
        }

        [Fact]
        public void LeadFormPreviewRunsTheToolOnTheLeadsSideOfTheOutline()
        {
            // The lead dialog's preview (ccw: the tool on the right, as the edit part form opens
            // it) cuts its 300 x 300 square round the outside, where the lead lies: the tool
            // (1 across) from -0.5 to 300.5. It ran inside, 0.5 to 299.5, away from the lead.
            NewCamDrawing();
            using (var f = new LeadForm(LeadType.External, CamAPI.Variables.Mac2.Type, true, 0))
            {
                var list = Get<ListBox>(f, "listBox1");
                list.Items.Add(new Lead("L", 4, 0, Math.PI / 2, 4, 0, Math.PI / 2, 0, PiercingType.Direct));
                list.SelectedIndex = 0;
                global::Turtle.Rectangle2 cut = Get<global::Turtle.GFXPath>(f, "Path_cutpoly").Extents;
                Assert.Equal(-0.5, cut.XMin, 6);
                Assert.Equal(300.5, cut.YMax, 6);
            }
        }

        [Fact]
        public void LeadFormWithNoLeadFileListsAndChoosesTheCallersLead()
        {
            // No lead file for the machine, opened as the edit part form opens it (its lead L7,
            // added if missing): L7 is listed beside the default lead and chosen. The default
            // lead's selection took the caller's place, and a copy of the default was added.
            NewCamDrawing();
            File.Delete((CoreAPI.PathShared + @"PROFILES\Leadins\" + CamAPI.Variables.Mac2.Type + ".xml").Replace('\\', '/'));
            using (var f = new LeadForm(LeadType.External, CamAPI.Variables.Mac2.Type, true, 0) { selectedlead = new Lead("L7", 7, 0, 0, 7, 0, 0, 0, PiercingType.Direct), addifnotexists = true })
            {
                Click(f, "LeadForm_Load");
                Assert.Equal("L7 7", f.selectedlead.Name + " " + f.selectedlead.InLength);
            }
        }

        [Fact]
        public void ALeadComboSetToANameSelectsThatLeadNotOneWhoseNameStartsWithIt()
        {
            // The machine's lead list holds "Long" (9 in) before "L" (4 in); the combo set to the
            // stored name "L" selects "L" (it took "Long", the first name starting with "L").
            NewCamDrawing();
            MachineType type = CamAPI.Variables.Mac2.Type;
            string file = CoreAPI.PathShared + @"PROFILES\Leadins\" + type + ".xml";
            Directory.CreateDirectory(Path.GetDirectoryName(file.Replace('\\', '/')));
            File.WriteAllText(file.Replace('\\', '/'), "<leads><lead><name>Long</name><in_length>9</in_length></lead><lead><name>L</name><in_length>4</in_length></lead></leads>");
            try
            {
                using (var combo = new LeadCombo())
                {
                    combo.Populate((int)type);
                    combo.SetLead("L");
                    Assert.Equal(4, combo.SelectedLead.InLength, 6);
                }
            }
            finally
            {
                File.Delete(file.Replace('\\', '/'));
            }
        }

        [Fact]
        public void InlayWithRoundedCornersNestsEachHandOfAGroupAsManyTimesAsItLies()
        {
            // A 300 x 50 strip in three cells, two cut by / and one by \: four right triangles of
            // one hand and two of the other. Made past the licence check as the inlay window
            // makes them (rounding on, grouped): the one of A1's hand (legs 100 and 50) four
            // times, its mirror twice. With rounding the group took its last (mirrored) piece as
            // its shape, so the counts went to the wrong hands.
            Drawing drw = NewCamDrawing();
            var cmd = (CommandInlay)Command("CommandInlay");
            Func<double, double, double, double, Poly2d> line = (x1, y1, x2, y2) => new Poly2d(new Point2d(x1, y1), new Point2d(x2, y2));
            List<Region2d> parts = cmd.CreateSolids(new List<Poly2d> { Rect(0, 0, 300, 50), line(100, 0, 100, 50), line(200, 0, 200, 50),
                line(0, 0, 100, 50), line(100, 0, 200, 50), line(300, 0, 200, 50) });
            List<InlayPart> similar = ((System.Collections.IList)Call(cmd, "FindSimilarParts", parts)).Cast<InlayPart>().ToList();
            var tex = new InlayTexture(new Texture(System.Drawing.Color.Red), "red");
            var texdict = new Dictionary<LinkListNode<Entity>, InlayTexture>();
            foreach (InlayPart p in similar)
            {
                p.tex = tex;
                foreach (int u in p.ids) { var n = CadAPI.AddTextureRegion(parts[u], tex.tex); p.Add(n); texdict[n] = tex; }
            }
            using (var f = new InlayForm(similar, parts, new Extents2d(0, 0, 300, 50), new List<InlayTexture> { tex }, texdict, null))
            {
                Call(f, "UpdateParts");
                Get<CheckBox>(f, "checkBox1").Checked = true;
                Get<CheckBox>(f, "checkBox2").Checked = false;
                Click(f, "button1_Click");
            }
            var a1 = new Region2d { new Poly2d(new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 50)) { Closed = true } };
            List<PartDef> defs = All<EntityPart>(drw).Select(e => e.Part.Part).ToList();
            Assert.Equal(4, defs.Single(d => GeometryMatcher.IsSameRegion(d.Original, a1, GrainType.Free)).Quantity);
            Assert.Equal(2, defs.Single(d => !GeometryMatcher.IsSameRegion(d.Original, a1, GrainType.Free)).Quantity);
        }

        [Fact]
        public void InlayOfASquareCrossedByTwoBarsFindsItsNineCells()
        {
            // A 90 square with a bar 30 wide across it each way (rectangles drawn over it, their
            // ends on its edges): nine 30 x 30 cells. An edge drawn twice was dropped only when it
            // came next to its copy in a node's unsorted list: a cell was lost.
            NewCamDrawing();
            var cmd = (CommandInlay)Command("CommandInlay");
            List<Region2d> parts = cmd.CreateSolids(new List<Poly2d> { Rect(0, 0, 90, 90), Rect(30, 0, 30, 90), Rect(0, 30, 90, 30) });
            Assert.Equal(9, parts.Count);
            Assert.All(parts, p => Assert.Equal(900, p.Area, 6));
        }

        [Fact]
        public void LabelInsertPutsTheTemplateWhereThePartIsPicked()
        {
            // The label window's insert with the template ABC, then a pick in the part at 30, 20:
            // the part has that label there (the window threw before it opened: its list entry,
            // under a hidden name, was not in its resources).
            ProgramFixture.FreshSettings();
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            Func<bool> insert = () =>
            {
                LabelForm form = Application.OpenForms.OfType<LabelForm>().FirstOrDefault(f => f.Visible);
                if (form != null) { form.textBox1.Text = "ABC"; Click(form, "button11_Click"); }
                return form != null;
            };
            Func<bool> hover = Hover(30, 20);
            Run(Command("CommandLabel"), Pick(0, 25), Key(Keys.Enter), insert, () => Program.MainForm.ActiveEventSink is InputPoint && hover(), Pick(30, 20));
            PartLabel label = All<EntityPart>(drw).Single().Labels.Last();
            Assert.Equal("ABC 30 20", label.LabelName + " " + label.LabelPos.x + " " + label.LabelPos.y);
        }

        [Fact]
        public void MachineSetupEditGivesTheNcTheZTravelEnteredInTheMachineWindow()
        {
            // Machine setup (behind its licence check, as an expert user): the drawing's machine
            // chosen, Edit, a Z travel of 7 entered in the machine window, OK: the file has it and
            // the NC header lifts the cutting head 7, not its lift height 100 (the window threw
            // before it showed: its hidden-named list entries, its empty file patterns; and on OK,
            // its head tilt read as a number).
            CutOrderAndScript("(defun on-header () (write (strcat \"Z\" (rtos pd-header-cuttingupz 2 1))))\n");
            CamAPI.Variables.Mac2.Name = "camC4setup";
            Assert.True(CamAPI.Variables.Mac2.Save());
            bool expert = CoreAPI.SystemVariables.ExpertUser;
            CoreAPI.SystemVariables.ExpertUser = true;
            try
            {
                Run(PastCheck("Cam2d2.CommandMachineSetup"),
                    Later(Shown<MachineSetupForm>(f => { Get<ListBox>(f, "listBox1").SelectedItem = "camC4setup"; Click(f, "edit_Click"); }, DialogResult.None)),
                    Shown<MachineForm2>(f => { Get<UniEdit>(f, "MaxZAxisMovement").Value = 7; Click(f, "button1_Click"); }),
                    Shown<MachineSetupForm>(f => { }, DialogResult.Cancel));
            }
            finally { CoreAPI.SystemVariables.ExpertUser = expert; }
            Assert.Equal(7, Machine2.Load("camC4setup").ZMaxMovement, 6);
            Machine2 mac = CamAPI.Variables.Mac2;
            var options = new Cam2d2.PostProcess.ProcessUserOptions();
            var post = new Cam2d2.PostProcess.PostProcessorLISP(CoreAPI.CurrentDrawing, mac, CamAPI.Variables.Mat2, options);
            var pre = new Cam2d2.PostProcess.PreProcessor(new Cam2d2.PostProcess.PostProcessorSimTrans(post), new ProcessSettings(mac.ToolDiameter / 2, mac.ToolDiameter * 0.5), options);
            EntityCutOrder order;
            Assert.True(Cam2d2.PostProcess.Utils.GetCutOrder(out order, mac));
            string error;
            Assert.True(pre.RunPostprocessor(order, out error), error);
            Assert.Contains("Z7.00", post.Result);
        }

        [Fact]
        public void MachineWindowSaveAsMakesTheMachineUnderTheNewName()
        {
            // The machine window's Save As, the name camC4copy entered, and OK as its callers take
            // it (the machine saved): the original loads as it was, the copy with the size entered.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Name = "camC4orig";
            Assert.True(mac.Save());
            File.Delete(CoreAPI.PathShared + "Machines\\camC4copy.IMD");
            string box = null;
            Run(new Behind(() => { using (var f = new MachineForm2(mac)) if (f.ShowDialog() == DialogResult.OK) mac.Save(); }),
                Shown<MachineForm2>(f => Get<UniEdit>(f, "SizeInX").Value = 2500, DialogResult.None),
                Later(Pressed<MachineForm2>("button5_Click")),
                Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = "camC4copy"),
                () =>
                {
                    Form b = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (b != null) { box = "box"; b.DialogResult = DialogResult.OK; }
                    return b != null;
                },
                Shown<MachineForm2>(f => { }, DialogResult.Cancel));
            Assert.Null(box);
            Assert.Equal("2020 2500", Machine2.Load("camC4orig").SizeX + " " + Machine2.Load("camC4copy")?.SizeX);
        }

        [Fact]
        public void CuttingParametersReadThePumpCapacityFromTheMachinesPumpFile()
        {
            // The machine's pump file gives 3 l/min at 3000 bar and 5 at 5000: at 4000 bar 4 l/min,
            // of which a 0.33 mm orifice uses 3.21, 80 %.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Name = "camC4pump";
            mac.Type = MachineType.AWJ;
            mac.CutPars = new List<CuttingParameters> { new CuttingParameters("A", 1, 0, 4000, 0.33, AbrasiveQuality.GMAGarnet80, 300, 1.016, 0.2, 3500, 1.5, 1.2, 0.3, false, false) };
            File.WriteAllText(CoreAPI.PathShared + "camC4pump_PumpCharacteristic.ini", "3000\n3\n5000\n5\n");
            string shown = null;
            Run(new Behind(() => { using (var f = new CuttingParametersForm(mac, CamAPI.Variables.Mat2)) f.ShowDialog(); }),
                Shown<CuttingParametersForm>(f => shown = Get<Label>(f, "PumpCapacity").Text + " " + Get<Label>(f, "PumpUsage").Text.Substring(0, 7), DialogResult.Cancel));
            Assert.Equal("4 l/min 80 (80)", shown);
        }

        [Fact]
        public void ALeadAddedInTheLeadWindowIsSavedAndChosenInItsCombo()
        {
            // A lead combo's edit button, the lead window's Add with the name Lx, a lead-in of 12,
            // OK: the machine type's lead file holds Lx and the combo shows it.
            NewCamDrawing();
            MachineType type = CamAPI.Variables.Mac2.Type;
            string file = (CoreAPI.PathShared + @"PROFILES\Leadins\" + type + ".xml").Replace('\\', '/');
            File.Delete(file);
            try
            {
                using (var combo = new LeadCombo())
                {
                    combo.Populate((int)type);
                    Run(new Behind(() => typeof(LeadCombo).GetMethod("button1_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { null, EventArgs.Empty })),
                        Later(Pressed<LeadForm>("button1_Click")),
                        Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = "Lx"),
                        Shown<LeadForm>(f => { Get<UniEdit>(f, "uniEdit1").Value = 12; Click(f, "uniEdit1_Validated"); Click(f, "OkBtn_Click"); }));
                    Assert.Equal("Lx 12", combo.SelectedLead.Name + " " + combo.SelectedLead.InLength);
                }
                Assert.Equal(12, LeadForm.LoadLeads(type, LeadType.External).Single(l => l.Name == "Lx").InLength, 6);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CuttingParametersNewSetIsTheMachinesOnOk()
        {
            // Of the set A (4000 bar), a new set B made, its pressure 3000, OK: the machine cuts
            // with B at 3000, and A keeps 4000.
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Type = MachineType.AWJ;
            mac.CutPars = new List<CuttingParameters> { new CuttingParameters("A", 1, 0, 4000, 0.33, AbrasiveQuality.GMAGarnet80, 300, 1.016, 0.2, 3500, 1.5, 1.2, 0.3, false, false) };
            mac.SetPar("A");
            Run(new Behind(() => { using (var f = new CuttingParametersForm(mac, CamAPI.Variables.Mat2)) f.ShowDialog(); }),
                Later(Pressed<CuttingParametersForm>("button4_Click")),
                Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = "B"),
                Shown<CuttingParametersForm>(f =>
                {
                    Get<UniEdit>(f, "AWJPressure").Value = 3000;
                    Click(f, "AWJPressure_Validated");
                    Click(f, "button1_Click");
                }));
            Assert.Equal("B 3000 A:4000 B:3000", mac.CutPar + " " + mac.AWJPressure + " " + string.Join(" ", mac.CutPars.Select(c => c.Name + ":" + c.AWJPressure)));
        }
}
}
