using System;
using System.Collections.Generic;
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
    /// The CAM commands N..Z as the program runs them: each command's Execute given its picks,
    /// keys and dialogs; where a licence check stands first, its step just behind the check is
    /// run the same way.
    /// </summary>
    [Collection("Program")]
    public class CamCommands2Tests
    {
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        /// <summary>
        /// Types a number as a user would at the active input: its first key opens the number
        /// box, which then gets the whole text and OK.
        /// </summary>
        static IEnumerable<Func<bool>> Number(string text)
        {
            yield return Later(KeyPress(text[0]));
            yield return Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = text);
        }

        static T Command<T>() where T : IUserCommand
        {
            return (T)System.Activator.CreateInstance(typeof(T), true);
        }

        /// <summary>A command class the program keeps internal, by name.</summary>
        static IUserCommand Command(string name)
        {
            return (IUserCommand)System.Activator.CreateInstance(typeof(CamAPI).Assembly.GetType(name), true);
        }

        static List<Entity> Entities(Drawing drw) => drw.ModelSpace.Data.Entities.ToList();

        static LinkListNode<Entity> Add(Drawing drw, Entity e) => CoreAPI.AddEntity(drw, e);

        [Fact]
        public void HoleDetectorMakesARingPartAtEachSelectedCircle()
        {
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityCircle(0, 0, 5.004)).Data.Selected = true;
            Add(drw, new EntityCircle(30, 0, 4.996)).Data.Selected = true;
            Run(Command<HoleDetector>());
            List<EntityPart> parts = Entities(drw).OfType<EntityPart>().ToList();
            Assert.Equal(2, parts.Count);
            Assert.Same(parts[0].Part.Part, parts[1].Part.Part);
            Assert.Equal(12, parts[1].Extents.Width, 3);
        }

        [Fact]
        public void PriritiaCirclesSnapsEachHoleToTheNearestStandardRing()
        {
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityCircle(0, 0, 8)).Data.Selected = true;
            Add(drw, new EntityLine(20, 0, 40, 0)).Data.Selected = true;
            Run(Command<PRIRITIACircles>());
            EntityPart part = Entities(drw).OfType<EntityPart>().Single();
            Assert.Equal(20, part.Extents.Width, 3);
            // The line is no hole: it stays in the drawing.
            Assert.Single(Entities(drw).OfType<EntityLine>());
        }
        static LinkListNode<Entity> Part(Poly2d outline, string name = "P1") => CamAPI.CreatePart(outline, 1, name);

        [Fact]
        public void PartTextPlacesTheNameInsideThePartAtTheGivenHeight()
        {
            NewCamDrawing();
            EntityPart part = (EntityPart)Part(Rect(0, 0, 200, 100)).Data;
            part.Selected = true;
            Run(Command("Cam2d2.CommandPartText"), Key(Keys.Enter), Key(Keys.Enter), Key(Keys.Enter));
            PartDef def = part.Part.Part;
            Assert.True(def.NameVisible);
            Assert.Equal(3.5, def.NameHeight, 6);
            Assert.True(Rect(0, 0, 200, 100).Contains(def.NamePos));
        }

        [Fact]
        public void SimplifyAddsTheOutlineWithTheAskedNumberOfPoints()
        {
            Drawing drw = NewCamDrawing();
            var pl = new Poly2d();
            for (int i = 0; i < 24; i++)
                pl.Add(new Point2d(Math.Cos(i * Math.PI / 12) * (i % 2 == 0 ? 50 : 45), Math.Sin(i * Math.PI / 12) * (i % 2 == 0 ? 50 : 45)));
            pl.Closed = true;
            Add(drw, new EntityPoly(pl));
            Run(Command("Cam2d2.CommandSimplify"), new[] { Pick(50, 0) }.Concat(Number("20")).Concat(Number("0")).ToArray());
            List<EntityPoly> polys = Entities(drw).OfType<EntityPoly>().ToList();
            Assert.Equal(2, polys.Count);
            Assert.Equal(20, polys[1].Poly.EdgeCount);
        }

        [Fact]
        public void OtherObjectsMovesTheSelectedLineIntoThePart()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 100));
            Add(drw, new EntityLine(10, 50, 90, 50));
            Run(Command("Cam2d2.CommandOtherObjects"), Pick(50, 50), Key(Keys.Enter), Pick(100, 50));
            List<Entity> ents = Entities(drw);
            Assert.DoesNotContain(ents, e => e is EntityLine);
            PartDef def = ents.OfType<EntityPart>().Single().Part.Part;
            Assert.Equal(1, def.OtherObjects.Count + def.AttachedObjects.Count);
        }

        [Fact]
        public void ExportXmlWritesEachSheetWithItsWeightAndThePartsOnIt()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.Density = 7850;
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 5, "S1");
            LinkListNode<Entity> part = Part(Rect(0, 0, 100, 50));
            Part(Rect(2000, 0, 100, 50), "P2");
            CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { part });
            foreach (Entity e in Entities(drw)) e.Selected = true;
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "exportxml.xml");
            System.IO.File.Delete(file);
            // Registered under its own id; the tag names are hidden strings (empty), and the cut
            // order's post-processing asks for the tile fixture (its name matches the hidden one).
            Run(Program.MainForm.GetUserCommand("{DA7EC447-09E7-419c-A215-34CE94C771E4}"), FileName(file), Dialog<TileFixtureForm>(f => { }, DialogResult.Cancel));
            List<string> lines = System.IO.File.ReadAllLines(file).Select(l => l.Trim()).SkipWhile(l => l != "<>S1</>").ToList();
            // Perimeter, width, height (m), area (m²), weight (kg: 0.5 m² of 1 mm at 7850 kg/m³), then its parts: P1 only.
            Assert.Equal(new[] { "<>3.000000</>", "<>1.000000</>", "<>0.500000</>", "<>0.500000</>", "<>3.925000</>", "<>", "<>", "<>P1</>" }, lines.Skip(1).Take(8));
            Assert.DoesNotContain("<>P2</>", lines);
        }

        [Fact]
        public void ShowCollisionGeometryDrawsThePartsCollisionLoops()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            Run(Command("Cam2d2.ShowCollisionGeometry"), Pick(0, 25));
            Assert.NotEmpty(Entities(drw).OfType<EntityPoly>());
        }

        /// <summary>
        /// A square hole (20 x 20) whose edges all have a directional bevel of 45 degrees toward
        /// +x, 1 thick, tool 1: the loop drawn for the bevel is the hole swept 1 + sqrt 2 along +x
        /// (the hole, clockwise, was taken as a hole in nothing: only where the hole and its moved
        /// copy overlap was drawn).
        /// </summary>
        [Fact]
        public void ShowCollisionGeometryDrawsAHolesDirectionalBevelAsTheHoleSwept()
        {
            Drawing drw = NewCamDrawing();
            Poly2d hole = Rect(40, 40, 20, 20);
            hole.Reverse();
            var def = new PartDef(new Region2d { Rect(0, 0, 100, 100), hole }, "P1", 1, 0, 0);
            PartPoly h = def.Geometry.Single(g => g.ToPoly().Direction == Direction.CW);
            for (int i = 0; i < h.NodeCount; i++)
                h[i].Chamfer = new ChamferInfo { Directional = true, DirectionalAngle = Math.PI / 4, DirectionalDir = 0 };
            CoreAPI.AddEntity(drw, new EntityPart(new PartInstance(def), new Matrix2d()));
            Run(Command("Cam2d2.ShowCollisionGeometry"), Pick(0, 50));
            Poly2d swept = Entities(drw).OfType<EntityPoly>().Select(e => e.Poly).Last();
            Assert.Equal(20 * (21 + Math.Sqrt(2)), swept.Area, 4);
            Assert.Equal(40, swept.Extents.Left, 6);
        }

        /// <summary>
        /// A 100 square whose bottom and top edges have the same directional bevel (45 degrees
        /// toward +y, 1 thick, tool 1) and whose sides have none: each edge is swept on its own,
        /// so the top edge gives a strip 100 wide and 1 + sqrt 2 high above the square.
        /// </summary>
        [Fact]
        public void CollisionGeometrySweepsTwoSeparateDirectionalBevelRunsApart()
        {
            NewCamDrawing();
            var def = new PartDef(new Region2d { Rect(0, 0, 100, 100) }, "P1", 1, 0, 0);
            PartPoly sq = def.Geometry.Single();
            foreach (int i in new[] { 0, 2 })
                sq[i].Chamfer = new ChamferInfo { Directional = true, DirectionalAngle = Math.PI / 4, DirectionalDir = Math.PI / 2 };
            var part = new EntityPart(new PartInstance(def), new Matrix2d());
            Poly2d top = part.CollisionGeometry(false).Single(p => p.Extents.Top > 100);
            Assert.Equal(100 * (1 + Math.Sqrt(2)), top.Area, 4);
            Assert.Equal(100, top.Extents.Bottom, 6);
        }

        /// <summary>A step that notes whether the command asked for input; it then ends it.</summary>
        static Func<bool> Asked(Action noted) => () =>
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            if (sink == null || sink.GetType().Name == "InputRoot") return false;
            noted();
            return true;
        };

        [Theory]
        [InlineData("Cam2d2.CommandSimulate")]
        [InlineData("Cam2d2.CommandOffsetPart")]
        [InlineData("Cam2d2.CommandOpenSheetAdd")]
        [InlineData("Cam2d2.CommandOpenRestSheetAdd")]
        [InlineData("Cam2d2.CommandPartProperties")]
        [InlineData("Cam2d2.CommandPolyLead")]
        [InlineData("Cam2d2.CommandProcess2")]
        [InlineData("Cam2d2.CommandQuality")]
        [InlineData("Cam2d2.CommandQuick")]
        [InlineData("Cam2d2.CommandQuickTilt")]
        [InlineData("Cam2d2.CommandRegisterSheetDB")]
        [InlineData("Cam2d2.CommandRemoveCutting")]
        [InlineData("Cam2d2.CommandRuledBevel")]
        [InlineData("Cam2d2.CommandRuledBevel3d5x")]
        [InlineData("Cam2d2.CommandSheetInventory")]
        [InlineData("Cam2d2.CommandSheetReport")]
        [InlineData("Cam2d2.CommandSplitParts")]
        [InlineData("Cam2d2.CommandStretchPart")]
        [InlineData("Cam2d2.CommandSubSheet")]
        [InlineData("Cam2d2.CommandSubSheetMulti")]
        [InlineData("Cam2d2.CommandToolSetup")]
        [InlineData("Cam2d2.CommandToolSetupAuto")]
        [InlineData("Cam2d2.CommandToolSetupExplode")]
        [InlineData("Cam2d2.CommandToolpathToolSetup")]
        [InlineData("Cam2d2.CommandUnlockSheet")]
        [InlineData("Cam2d2.CommandView3d")]
        [InlineData("Cam2d2.Tube.CommandTube")]
        [InlineData("Cam2d2.CommandBridges")]
        public void WithoutTheLicenceTheCommandStopsBeforeAskingAnything(string command)
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50)).Data.Selected = true;
            CamAPI.CreateSheet(Rect(-10, -10, 300, 200), 0, "S1");
            bool asked = false;
            Run(Command(command), Asked(() => asked = true));
            Assert.False(asked);
            Assert.Equal(2, Entities(drw).Count);
        }

        /// <summary>
        /// The sub-sheet region made for the hole outline 160 to 340 on the sheet, offset 10: its
        /// one hole's left, bottom, right and top.
        /// </summary>
        static IEnumerable<double> SubSheetHole(EntitySheet sheet)
        {
            var geom = (Region2d)typeof(CommandSubSheet).GetMethod("AddHolesTosheet", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Command<CommandSubSheet>(), new object[] { Rect(160, 160, 180, 180), sheet, 10.0 });
            Extents2d hole = geom.Single(p => p.Direction == Direction.CW).Extents;
            return new[] { hole.Left, hole.Bottom, hole.Right, hole.Top }.Select(v => Math.Round(v, 6));
        }

        [Fact]
        public void SubSheetTakesThePartInTheHoleOutOfTheSubSheet()
        {
            // The sub-sheet's hole outline 160 to 340 holds a part 200 to 250: grown by 10, it is
            // the sub-sheet's hole, 190 to 260.
            NewCamDrawing();
            var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1").Data;
            CamAPI.CreatePart(Rect(200, 200, 50, 50), 1, "P2");
            Assert.Equal(new[] { 190.0, 190, 260, 260 }, SubSheetHole(sheet));
        }

        [Fact]
        public void SubSheetTakesTheSheetsHoleInTheHoleOutOfTheSubSheet()
        {
            // The sheet has a hole 270 to 290 within the sub-sheet's outline 160 to 340: the sheet
            // shrunk by 10 round it, the sub-sheet's hole is 260 to 300.
            NewCamDrawing();
            var outline = new Region2d { Rect(0, 0, 1000, 500), Rect(270, 270, 20, 20) };
            outline.Normalize();
            var sheet = (EntitySheet)CamAPI.CreateSheet(outline, 0, "S1").Data;
            Assert.Equal(new[] { 260.0, 260, 300, 300 }, SubSheetHole(sheet));
        }

        /// <summary>
        /// Bridges just behind its check, two parts: Backspace right after the first pick takes
        /// that pick back whole, so no tracker (void) part is left beside them (it stayed, and the
        /// freed outline could be bridged into itself).
        /// </summary>
        [Fact]
        public void BridgesUndoOfTheFirstPickLeavesNoTrackerPart()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            Part(Rect(200, 0, 100, 50), "P2");
            // Its panel keeps its choices under hidden (empty) ids, the slot other settings share.
            ProgramFixture.FreshSettings();
            try { Run(PastCheck("Cam2d2.CommandBridges"), Dialog<BridgesForm>(f => { }), Pick(50, 0), Key(Keys.Back)); }
            finally { ProgramFixture.FreshSettings(); }
            Assert.Equal(2, Entities(drw).Count);
            Assert.DoesNotContain(Entities(drw), e => ((EntityPart)e).Part.Part.VoidPart);
        }

        /// <summary>
        /// Bridges with the radius ticked, the first part picked, then a bridge across to the
        /// second: the bridge's corners are rounded by the largest tool's radius, 0.75 (1.5
        /// across), not by its diameter.
        /// </summary>
        [Fact]
        public void BridgesWithTheRadiusTickedRoundsTheBridgeByTheToolsRadius()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            Part(Rect(200, 0, 100, 50), "P2");
            ProgramFixture.FreshSettings();
            try { Run(PastCheck("Cam2d2.CommandBridges"), Dialog<BridgesForm>(f => Get<CheckBox>(f, "checkBox1").Checked = true), Pick(50, 0), Pick(150, 25)); }
            finally { ProgramFixture.FreshSettings(); }
            Poly2d cut = Entities(drw).Cast<EntityPart>().Single(e => e.Part.Part.VoidPart).Part.Part.Geometry[0].ToPoly();
            List<Arc2d> arcs = Enumerable.Range(0, cut.EdgeCount).Select(cut.Arc).Where(a => a.Bulge != 0).ToList();
            Assert.NotEmpty(arcs);
            Assert.All(arcs, a => Assert.Equal(0.75, a.Radius, 6));
        }

        [Fact]
        public void SubSheetMultiMakesASheetOfThePickedPartShrunkByTheTool()
        {
            // Just behind its check, the 100 x 50 part picked: a sheet 1 in from it all round
            // (tool 1), 98 x 48.
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            Run(PastCheck("Cam2d2.CommandSubSheetMulti"), Pick(50, 0), Key(Keys.Enter));
            Extents2d sheet = All<EntitySheet>(drw).Single().Extents;
            Assert.Equal("1 1 99 49", sheet.Left + " " + sheet.Bottom + " " + sheet.Right + " " + sheet.Top);
        }

        [Fact]
        public void UnlockSheetKeepsTheOutlineAndGivesTheHoleBackAsAnOutline()
        {
            // Just behind its check, a 300 x 200 sheet with a 20 x 20 hole picked: the sheet
            // without its hole, and the hole an outline of its own.
            Drawing drw = NewCamDrawing();
            var outline = new Region2d { Rect(0, 0, 300, 200), Rect(100, 50, 20, 20) };
            outline.Normalize();
            CamAPI.CreateSheet(outline, 0, "S1");
            Run(PastCheck("Cam2d2.CommandUnlockSheet"), Pick(0, 100), Key(Keys.Enter));
            Assert.Equal(300 * 200, All<EntitySheet>(drw).Single().Geometry.Area, 6);
            Assert.Equal(100, All<EntityPoly>(drw).Single().Extents.Left, 6);
        }

        [Fact]
        public void ToolSetupAutoPutsTheCopiesOfAPartInARowOntoTheHeadsOfTheFirst()
        {
            // Just behind its check, copies of one part at x 0, 100, 200 and 400 on a machine of
            // 4 heads 50 to 1000 apart: the first carries heads 1 to 3, 100 apart, in place of
            // the next two (400 is head 5 of that row); the copy at 400 stays on its own.
            Drawing drw = NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.ToolQuantity = 4;
            mac.ToolMinDistance = 50;
            mac.ToolMaxDistance = 1000;
            var first = (EntityPart)Part(Rect(0, 0, 50, 50)).Data;
            foreach (double x in new[] { 100.0, 200, 400 })
            {
                var copy = new EntityPart(first);
                copy.Transform(Matrix2d.CreateTranslation(x, 0));
                Add(drw, copy);
            }
            foreach (Entity e in Entities(drw)) e.Selected = true;
            Run(PastCheck("Cam2d2.CommandToolSetupAuto"));
            Assert.Equal("0:7:100 400:1", string.Join(" ", All<EntityPart>(drw).Select(p => p.Extents.Left + ":" + p.Tools.Mask + (p.Tools.Count > 1 ? ":" + p.Tools.Distance : ""))));
        }

        [Fact]
        public void ToolSetupExplodeMakesAPartAtEachHeadOfAMultiHeadPart()
        {
            // Just behind its check, a part on heads 1 and 3, 100 apart: one-head parts at 0 and
            // at 200, where head 3 cut its copy.
            Drawing drw = NewCamDrawing();
            var part = (EntityPart)Part(Rect(0, 0, 50, 50)).Data;
            part.Tools = new ToolConfig(5, 100, ToolDirection.LeftToRight);
            part.Selected = true;
            Run(PastCheck("Cam2d2.CommandToolSetupExplode"));
            Assert.Equal("0:1 200:1", string.Join(" ", All<EntityPart>(drw).Select(p => p.Extents.Left + ":" + p.Tools.Mask)));
        }

        [Fact]
        public void ToolSetupsMinimizedDistanceCancelledAtThePartDistanceLeavesThePartsHeads()
        {
            // The tool setup's minimize action (the dialog on heads 1 to 3) with a part selected,
            // cancelled at the part distance: the part keeps the heads it had.
            Drawing drw = NewCamDrawing();
            var part = (EntityPart)Part(Rect(0, 0, 50, 50)).Data;
            part.Selected = true;
            int heads = part.Tools.Mask;
            IUserCommand cmd = Registered("Cam2d2.CommandToolSetup");
            const BindingFlags all = BindingFlags.NonPublic | BindingFlags.Instance;
            cmd.GetType().GetField("mat", all).SetValue(cmd, CamAPI.Variables.Mat2);
            using (var tsf = new ToolSetupForm(7, 100))
                Run(new Behind(() => cmd.GetType().GetMethod("MinimizeDistance", all).Invoke(cmd, new object[] { tsf, CamAPI.Variables.Mac2 })), Key(Keys.Escape));
            Assert.Equal(heads, All<EntityPart>(drw).Single().Tools.Mask);
        }

        [Fact]
        public void StretchPartMovesAMarkInItsWindowOnceWithTheStretch()
        {
            // The outline and its hole both have grips in the window; the mark there moves by the
            // stretch (20) once, not once for each outline, though it is still in the window after.
            Drawing drw = NewCamDrawing();
            var outlines = new Region2d { Rect(0, 0, 100, 50) };
            Poly2d hole = Rect(85, 5, 10, 5);
            hole.Reverse();
            outlines.Add(hole);
            var part = (EntityPart)CamAPI.CreatePart(outlines, 1, "P1")[0].Data;
            part.Part.OperationsAdd(new PrepPoint(part.Part.Part) { Pos = new Point2d(95, 40) });
            object cmd = Registered("Cam2d2.CommandStretchPart");
            Run(new Behind(() => cmd.GetType().GetMethod("StretchPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)),
                Later(Pick(150, 60)), Later(Pick(80, -10)), Later(Key(Keys.Enter)), Later(Pick(0, 0)), Later(Pick(20, 0)));
            EntityPart after = All<EntityPart>(drw).Single();
            Point2d mark = after.Part.Operations.OfType<PrepPoint>().Single().Pos;
            mark.Transform(after.Matrix);
            Assert.Equal(120, after.Extents.Right, 6);
            Assert.Equal(115, mark.x, 6);
        }

        [Fact]
        public void StretchPartMovesTheCentreMarkOfATurnedRoundPartWithIt()
        {
            // A round part turned a quarter, its mark at the centre (290, 10): moved whole by
            // (20, 0), the mark goes with the centre to (310, 10).
            Drawing drw = NewCamDrawing();
            var part = (EntityPart)CamAPI.CreatePart(Circle(0, 0, 10), 1, "C1").Data;
            part.Matrix = Matrix2d.CreateRotation(Math.PI / 2) * Matrix2d.CreateTranslation(300, 0);
            part.Part.OperationsAdd(new PrepPoint(part.Part.Part) { Pos = part.Part.Part.Original.Extents.Center });
            object cmd = Registered("Cam2d2.CommandStretchPart");
            Run(new Behind(() => cmd.GetType().GetMethod("StretchPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null)),
                Later(Pick(320, 40)), Later(Pick(260, -20)), Later(Key(Keys.Enter)), Later(Pick(0, 0)), Later(Pick(20, 0)));
            EntityPart after = All<EntityPart>(drw).Single();
            Point2d mark = after.Part.Operations.OfType<PrepPoint>().Single().Pos;
            mark.Transform(after.Matrix);
            Assert.Equal(310, after.Extents.Center.x, 6);
            Assert.Equal(310, mark.x, 6);
            Assert.Equal(10, mark.y, 6);
        }

        [Fact]
        public void SplitPartsMakesOnePartOfEachSeparateOutline()
        {
            Drawing drw = NewCamDrawing();
            var outlines = new Region2d();
            outlines.Add(Rect(0, 0, 10, 10));
            outlines.Add(Rect(50, 0, 10, 10));
            var def = new PartDef(outlines, "P2", 1, 0, ContourFlags.None);
            LinkListNode<Entity> node = Add(drw, new EntityPart(def, new Matrix2d()));
            object cmd = Command("Cam2d2.CommandSplitParts");
            cmd.GetType().GetMethod("SplitPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { node });
            List<EntityPart> parts = Entities(drw).OfType<EntityPart>().ToList();
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal(100, p.Part.Part.Original.Area, 6));
        }

        [Fact]
        public void SplitPartsLeavesAMarkWhereItWasOnItsPiece()
        {
            // The mark at (65, 8) on the piece from 50 to 70 stays at (65, 8) once the piece stands alone.
            Drawing drw = NewCamDrawing();
            var def = new PartDef(new Region2d { Rect(0, 0, 10, 10), Rect(50, 0, 20, 10) }, "P2", 1, 0, ContourFlags.None);
            var part = new EntityPart(def, new Matrix2d());
            part.Part.OperationsAdd(new PrepPoint(def) { Pos = new Point2d(65, 8) });
            LinkListNode<Entity> node = Add(drw, part);
            object cmd = Command("Cam2d2.CommandSplitParts");
            cmd.GetType().GetMethod("SplitPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { node });
            EntityPart piece = Entities(drw).OfType<EntityPart>().Single(p => p.Part.OperationsCount > 0);
            Point2d mark = piece.Part.Operations.OfType<PrepPoint>().Single().Pos;
            mark.Transform(piece.Matrix);
            Assert.Equal(50, piece.Extents.Left, 6);
            Assert.Equal(65, mark.x, 6);
            Assert.Equal(8, mark.y, 6);
        }

        [Fact]
        public void SplitPartsLeavesTheWayOfARapidWhereItWasOnItsPiece()
        {
            // A rapid through (60, 20) before the cut of the piece from 50 to 70: once the piece
            // stands alone its way still runs through (60, 20).
            Drawing drw = NewCamDrawing();
            var def = new PartDef(new Region2d { Rect(0, 0, 10, 10), Rect(50, 0, 20, 10) }, "P2", 1, 0, ContourFlags.None);
            var part = new EntityPart(def, new Matrix2d());
            var rapid = new PrepRapid(def);
            rapid.Points.Add(new Point2d(60, 20));
            part.Part.OperationsAdd(rapid);
            part.Part.OperationsAdd(new PrepCut(def, CuttingSource.Contour, def.Geometry.FindIndex(g => g.Extents.Left > 40), 0, 1, new Lead(), Compensation.Off, ""));
            LinkListNode<Entity> node = Add(drw, part);
            object cmd = Command("Cam2d2.CommandSplitParts");
            cmd.GetType().GetMethod("SplitPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { node });
            EntityPart piece = Entities(drw).OfType<EntityPart>().Single(p => p.Part.OperationsCount > 0);
            Point2d way = new Point2d(piece.Part.Operations.OfType<PrepRapid>().Single().Points[0]);
            way.Transform(piece.Matrix);
            Assert.Equal(60, way.x, 6);
            Assert.Equal(20, way.y, 6);
        }

        [Fact]
        public void SplitPartsGivesAnAttachedRingToThePieceNearestItsMaterial()
        {
            // A hatched ring (0..100, hole 10..90) joined to a part of two pieces: one in the
            // ring's hole, 35 from it, one 10 outside it. The ring goes to the outside piece.
            Drawing drw = NewCamDrawing();
            var def = new PartDef(new Region2d { Rect(45, 45, 10, 10), Rect(110, 0, 10, 10) }, "P2", 1, 0, ContourFlags.None);
            def.AttachedObjects.Add(new EntityHatch(new Region2d { Rect(0, 0, 100, 100), Rect(10, 10, 80, 80) }, 1));
            LinkListNode<Entity> node = Add(drw, new EntityPart(def, new Matrix2d()));
            object cmd = Command("Cam2d2.CommandSplitParts");
            cmd.GetType().GetMethod("SplitPart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { node });
            EntityPart holder = Entities(drw).OfType<EntityPart>().Single(p => p.Part.Part.AttachedObjects.Count > 0);
            Assert.Equal(115, holder.Extents.Center.x, 6);
        }

        [Fact]
        public void RunCommandRunsTheCommandWhoseIdIsTyped()
        {
            NewCamDrawing();
            int drawings = CoreAPI.Drawings.Count();
            Run(Command("Cam2d2.CommandRunCommand"), Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = NewId));
            Assert.Equal(drawings + 1, CoreAPI.Drawings.Count());
        }

        [Fact]
        public void RemapPartInstancesJoinsTheInstancesOfOnePart()
        {
            Drawing drw = NewCamDrawing();
            EntityPart first = (EntityPart)Part(Rect(0, 0, 10, 10)).Data;
            var copy = new EntityPart(first);
            copy.Part = new PartInstance(first.Part, true);
            Add(drw, copy);
            Assert.NotSame(first.Part, copy.Part);
            Run(Command("Cam2d2.CommandRemapPartInstances"));
            Assert.Same(first.Part, copy.Part);
        }

        [Fact]
        public void SelnoniaTestCommandAveragesTheAskedNumberOfSamples()
        {
            NewCamDrawing();
            Run(Command("Cam2d2.CommandSelnonia"), Number("1000").ToArray());
        }

        [Fact]
        public void SelnoniaGlideCollideSlidesTheMovingEntitiesUpToTheStationaryOnes()
        {
            // The 20 square picked first as moving, at 300, glided toward the cursor at 0: it stops
            // at the stationary square at 100, drawn with its sides at 120 and 140.
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityPoly(Rect(300, 0, 20, 20)));
            Add(drw, new EntityPoly(Rect(100, 0, 20, 20)));
            var pic = new global::Turtle.PictureWinRGB(400, 40);
            MoveMouse(0, 10);
            Func<bool> hover = () =>
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot") return false;
                using (var p = new global::Turtle.PainterWinRGB(pic))
                {
                    p.Clear(1);
                    sink.TriggerTempGraphics(new XORDrawer(p) { TrackingPoint = new Point2d(0, 10) });
                }
                return true;
            };
            Run(new Behind(() => Call(Command("Cam2d2.CommandSelnonia"), "GlideCollide")), Pick(300, 10), Key(Keys.Enter), Pick(100, 10), Key(Keys.Enter), hover);
            Assert.Equal(new[] { 120, 140 }, Enumerable.Range(100, 200).Where(x => pic.GetPixel(x, 5) != 1));
        }

        [Fact]
        public void SelnoniaDragLeadGivesTheSecondContourItsOvercutToo()
        {
            // Drag lead with a lead of overcut 10 on two 100 squares, each picked and started at
            // the middle of its bottom edge and its lead placed below: both run 10 past one turn.
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 100, 100)));
            Add(drw, new EntityPoly(Rect(200, 0, 100, 100)));
            Run(new Behind(() => Call(Command("Cam2d2.CommandSelnonia"), "TestDragLead")), Dialog<LeadForm>(f => f.selectedlead.Overcut = 10),
                Pick(50, 0), Pick(50, 0), Pick(40, -20), Pick(250, 0), Pick(250, 0), Pick(240, -20));
            List<EntityPoly> cuts = All<EntityPoly>(drw);
            Assert.Equal(2, cuts.Count);
            Assert.Equal(cuts[0].Poly.Length, cuts[1].Poly.Length, 6);
        }

        static object CallLisp(string function, params object[] args)
        {
            var engine = new DORROTRALispEngine();
            DORROTRA.ILISP.Cons list = null;
            for (int i = args.Length - 1; i >= 0; i--)
                list = new DORROTRA.ILISP.Cons(args[i], list);
            return typeof(DORROTRALispEngine).GetMethod(function, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(engine, new object[] { engine, list });
        }

        [Fact]
        public void ConvertRapidsOfAPartBeginningWithAPointKeepsTheLeadOfItsCut()
        {
            // The point, 56 from the cut's start, joins it by a feed move: one cut, with the cut's
            // lead (the lead was read from the first operation, the point, and threw).
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = Part(Rect(0, 0, 100, 50));
            PartInstance part = ((EntityPart)node.Data).Part;
            part.OperationsClear();
            part.OperationsAdd(new PrepPoint(part.Part) { Pos = new Point2d(50, 25) });
            part.OperationsAdd(new PrepCut(part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Cutting"));
            DORROTRALispEngine.ConvertRapids(node, 1000, 2000, 100);
            Assert.Equal("L", All<EntityPart>(drw).Single().Part.Operations.OfType<PrepCut>().Single().Lead.Name);
        }

        [Fact]
        public void LispMachineVariablesAreReadAndSetByTheirLispNameInAnyCase()
        {
            NewCamDrawing();
            CamAPI.Variables.Mac2.Name = "M7";
            Assert.Equal("M7", CallLisp("LISPGetMacVar", "*machinename*"));
            CallLisp("LISPSetMacVar", "*MachineName*", "M8");
            Assert.Equal("M8", CamAPI.Variables.Mac2.Name);
            Assert.Null(CallLisp("LISPGetMacVar", "*NoSuchName*"));
        }

        /// <summary>
        /// The tube's length window as CommandTube.Apply shows it (non-modal, behind the command's
        /// licence check): OK closes it, and the tube takes the typed length (OK left it open).
        /// </summary>
        [Fact]
        public void TubeLengthWindowClosesOnOkWithTheTypedLength()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 50), 1000, Point2d.Origo);
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, tube);
            bool closed = false;
            MethodInfo apply = typeof(Cam2d2.Tube.EntityTube).Assembly.GetType("Cam2d2.Tube.CommandTube").GetMethod("Apply");
            Run(new Behind(() => apply.Invoke(null, new object[] { tube })), () =>
            {
                var f = Application.OpenForms.OfType<Cam2d2.Tube.TubeForm>().FirstOrDefault();
                if (f == null || !f.Visible) return false;
                AllControls(f).OfType<UniEdit>().Single().Value = 500;
                ((Button)f.AcceptButton).PerformClick();
                closed = !f.Visible;
                return true;
            });
            Assert.True(closed);
            Assert.Equal(500, tube.Length);
        }

        [Fact]
        public void LispTubePointTakesTheDistanceAlongTheTubeThenTheAngleRoundIt()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 10), 200, Point2d.Origo);
            var lisp = new NCLisp2(null, null, CamAPI.Variables.Mac2, CamAPI.Variables.Mat2, tube, null, 0);
            object p = typeof(NCLisp2).GetMethod("LISPTubeXYZ", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(lisp, new object[] { lisp, new DORROTRA.ILISP.Cons(50.0, new DORROTRA.ILISP.Cons(Math.PI / 2, null)) });
            object[] zyx = DORROTRA.ILISP.LispEngine.ListToArray((DORROTRA.ILISP.Cons)p).ToArray();
            Assert.Equal(50.0, (double)zyx[0], 6);
            Assert.Equal(10.0, (double)zyx[1], 6);
            Assert.Equal(0.0, (double)zyx[2], 6);
        }

        [Fact]
        public void LispSimToolSet2WithANilOffsetListTakesZeroOffsets()
        {
            // A set-up for two tools, then the second tool-set call with nil offsets, speed 1000:
            // a tool set with one zero offset (nil gave no offsets, and the call failed).
            NewCamDrawing();
            var lisp = new NCLisp2(null, null, CamAPI.Variables.Mac2, CamAPI.Variables.Mat2, null, null, 0);
            Call(lisp, "LISPSimSetup", lisp, DORROTRA.ILISP.LispEngine.ArrayToList(new List<object> { 0.0, 0.0, 0.0, 3000.0, 1500.0, 3000.0, 2, 0.0, 0.0, null, 0, 10000.0, 0.0, 0.0, 0.0, 50.0 }));
            Call(lisp, "LISPSimToolSet2", lisp, DORROTRA.ILISP.LispEngine.ArrayToList(new List<object> { 1, null, 1000.0, 0.0, 0.0 }));
            Assert.Equal(new[] { 0.0 }, ((SimToolset)lisp.SimNodes.Last()).ToolDists);
        }

        [Fact]
        public void TubeHoleIsCutInTheWallAtItsAngleNotInTheWallAcross()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 10), 200, Point2d.Origo);
            var hole = new Cam2d2.Tube.TubeFeatureCircularHole(3, 50, Math.PI / 2, 0, 0, 0, 0);
            List<Cam2d2.Tube.FeatureGeometry> cut = hole.GetGeometry(tube, new Cam2d2.Tube.Tube3d(tube, true), out _, Cam2d2.Tube.GeometryFlags.None, 0);
            Assert.All(cut, g => Assert.InRange(g.Start.y, 9.5, 10));
            Assert.Equal(47, cut.Min(g => g.Start.z), 2);
            Assert.Equal(53, cut.Max(g => g.Start.z), 2);
        }

        [Fact]
        public void TubeTurnedAQuarterByTheMachineHasTheExtentsOfItsTurnedOutline()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Rect(-20, -4, 40, 20), 200, Point2d.Origo);
            typeof(Cam2d2.Tube.EntityTube).GetField("cachedTubeDir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tube, 1);
            Extents2d ext = tube.Extents;
            Assert.Equal(-16, ext.Left, 6);
            Assert.Equal(4, ext.Right, 6);
            Assert.Equal(200, ext.Top, 6);
        }

        [Fact]
        public void TubeHoleChamferRunsItsDepthTimesTheTangentOfItsAngleOutsideTheCut()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 50), 200, Point2d.Origo);
            var hole = new Cam2d2.Tube.TubeFeatureCircularHole(3, 50, 0, 0, 0, 0, 0) { ChamferDepth = 1, ChamferAngle = Math.PI / 4 };
            hole.GetChamferGeometry(tube, new Cam2d2.Tube.Tube3d(tube, true), out List<Line3d> dirs, out List<Cam2d2.Tube.FeatureGeometry> cut, -0.5, Cam2d2.Tube.GeometryFlags.ToolOffset);
            Assert.Equal(cut.Count + 1, dirs.Count);
            Assert.All(cut, g => Assert.Equal(3.5, Math.Sqrt(g.Start.y * g.Start.y + (g.Start.z - 50) * (g.Start.z - 50)), 2));
        }

        /// <summary>
        /// A cutoff that takes off the tube's start (not AtEnd) is chamfered in the kept part: a
        /// 2 deep 45 degree chamfer at 100 starts at 102 and its tool line meets the cut at 100 at
        /// depth 2 (it started at 98, in the cut-off piece, its line never meeting the cut).
        /// </summary>
        [Fact]
        public void TubeCutoffAtTheStartIsChamferedInTheKeptPartWhereItsToolLineMeetsTheCut()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 10), 200, Point2d.Origo);
            var cut = new Cam2d2.Tube.TubeFeatureCutoff(100, 0, 0, false, 0, 0, 0, 2, Math.PI / 4);
            cut.GetChamferGeometry(tube, new Cam2d2.Tube.Tube3d(tube, true), out List<Line3d> dirs, out List<Cam2d2.Tube.FeatureGeometry> chamfer);
            Assert.All(chamfer, g => Assert.Equal(102, g.Start.z, 6));
            Assert.Equal(100, chamfer[0].Start.z - dirs[0].Direction.z, 6);
        }

        /// <summary>
        /// A cutoff at 250 on a tube 200 long meets no wall: it has no geometry (it threw).
        /// </summary>
        [Fact]
        public void TubeCutoffBeyondTheTubesEndHasNoGeometry()
        {
            NewCamDrawing();
            var tube = new Cam2d2.Tube.EntityTube(Circle(0, 0, 10), 200, Point2d.Origo);
            var cut = new Cam2d2.Tube.TubeFeatureCutoff(250, 0, 0, false, 0, 0, 0, 0, 0);
            Assert.Empty(cut.GetGeometry(tube, new Cam2d2.Tube.Tube3d(tube, true), out _, Cam2d2.Tube.GeometryFlags.None, 0));
        }

        [Fact]
        public void LispMaterialBoolVariableIsSetByAnyNonNilValueAndReadAsT()
        {
            NewCamDrawing();
            CallLisp("LISPSetMatVar", "*Brittle*", 1.0);
            Assert.Same(DORROTRA.ILISP.TypeT.T, CallLisp("LISPGetMatVar", "*BRITTLE*"));
            CallLisp("LISPSetMatVar", "*Brittle*", null);
            Assert.Null(CallLisp("LISPGetMatVar", "*Brittle*"));
        }

        [Fact]
        public void LispSetLeadGivesEachLengthRadiusAndAngleItsOwnLeadField()
        {
            NewCamDrawing();
            var engine = new DORROTRALispEngine();
            DORROTRA.ILISP.Cons args = null;
            // slot, name, in-length, dynamic minimum, out-length, in/out angle (degrees), in/out radius, overcut, piercing
            foreach (object a in Enumerable.Reverse(new object[] { 0, "L", 5.0, 5.0, 6.0, 90.0, 45.0, 1.0, 2.0, 0.5, 0 }))
                args = new DORROTRA.ILISP.Cons(a, args);
            typeof(CommandContourCut).GetMethod("SetLead", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new CommandContourCut(), new object[] { engine, args });
            var lead = (Lead)engine[""]; // the slots' names are hidden (empty)
            Assert.Equal("5 1 90 6 2 45 0.5", string.Join(" ", lead.InLength, lead.InRadius, Math.Round(lead.InAngle * 180 / Math.PI, 6),
                lead.OutLength, lead.OutRadius, Math.Round(lead.OutAngle * 180 / Math.PI, 6), lead.Overcut));
        }

        /// <summary>
        /// The machine's sheet value script is told whether the sheet is rectangular as LISP
        /// truth: an L-shaped sheet's mat-rectangular is nil (it was C#'s false, which LISP takes
        /// as true, so the script priced it as a rectangle).
        /// </summary>
        [Fact]
        public void SheetValueScriptSeesAnLShapedSheetAsNotRectangular()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            string dir = CoreAPI.PathShared + "SheetValues";
            System.IO.Directory.CreateDirectory(dir);
            string script = System.IO.Path.Combine(dir, mac.SheetValueName + ".LSP");
            System.IO.File.WriteAllText(script, "(if mat-rectangular 1 2)");
            try
            {
                var pl = new Poly2d();
                pl.Add(0, 0); pl.Add(100, 0); pl.Add(100, 50); pl.Add(50, 50); pl.Add(50, 100); pl.Add(0, 100);
                pl.Closed = true;
                var sheet = (EntitySheet)CamAPI.CreateSheet(pl, 0, "L").Data;
                Assert.Equal(2, sheet.RunSheetValueScript(CamAPI.Variables.Mat2, mac));
            }
            finally
            {
                System.IO.File.Delete(script);
            }
        }

        /// <summary>
        /// The point sort hands each point's items after x and y back as they were given: a
        /// symbol stays the symbol, a list the list (they were evaluated: the symbol became nil,
        /// the list a call of A that failed).
        /// </summary>
        [Fact]
        public void LispPointSortKeepsThePointsExtraItemsAsGiven()
        {
            NewCamDrawing();
            using (var L = new DORROTRALispEngine())
            {
                L.Defun("POINTSORT", (DORROTRA.ILISP.LispSharpDelegate)Delegate.CreateDelegate(typeof(DORROTRA.ILISP.LispSharpDelegate),
                    typeof(NCLisp2).GetMethod("LISPPointSort", BindingFlags.NonPublic | BindingFlags.Static)));
                Assert.Equal("((3.0 0.0 (A 1)) (1.0 0.0 B))",
                    DORROTRA.ILISP.LispEngine.Prin1String(L.DoString("(pointsort '((3 0 (a 1)) (1 0 b)) 4)", "test")));
            }
        }

        /// <summary>
        /// A hatch asked for no entities adds none and gives nil (it gave C#'s false, which LISP
        /// takes as true: the script went on as if a hatch had been made).
        /// </summary>
        [Fact]
        public void LispAddHatchOfNoEntitiesGivesNil()
        {
            NewCamDrawing();
            using (var L = new DORROTRALispEngine())
            {
                L.Defun("ADDHATCH", (DORROTRA.ILISP.LispSharpDelegate)Delegate.CreateDelegate(typeof(DORROTRA.ILISP.LispSharpDelegate), L,
                    typeof(DORROTRALispEngine).GetMethod("LISPAddHatch", BindingFlags.NonPublic | BindingFlags.Instance)));
                Assert.Null(L.DoString("(addhatch nil)", "test"));
            }
        }

        [Fact]
        public void LispAddCircleTakesItsSizeAsTheDiameter()
        {
            NewCamDrawing();
            using (var L = new DORROTRALispEngine())
            {
                L.Defun("LISPAddCircle", (DORROTRA.ILISP.LispSharpDelegate)Delegate.CreateDelegate(typeof(DORROTRA.ILISP.LispSharpDelegate), L,
                    typeof(DORROTRALispEngine).GetMethod("LISPAddCircle", BindingFlags.NonPublic | BindingFlags.Instance)));
                var node = (LinkListNode<Entity>)L.DoString("(LISPAddCircle '(10 20) 8)", "test");
                Assert.Equal(4, ((EntityCircle)node.Data).Circle.Radius, 6);
            }
        }

        /// <summary>
        /// Runs a script in the program's LISP engine and gives its last value as printed. The
        /// hooks' script names are hidden strings (empty here), so each hook named is bound under
        /// its handler's name.
        /// </summary>
        static string Lisp(string src, params string[] hooks)
        {
            using (var L = new DORROTRALispEngine())
            {
                foreach (string name in hooks)
                    L.Defun(name, (DORROTRA.ILISP.LispSharpDelegate)Delegate.CreateDelegate(typeof(DORROTRA.ILISP.LispSharpDelegate), L,
                        typeof(CoreLisp).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)));
                return DORROTRA.ILISP.LispEngine.Prin1String(L.DoString(src, "test"));
            }
        }

        [Fact]
        public void LispFunctionReadsAllItsArgumentsBeforeBindingItsParameters()
        {
            Assert.Equal("24", Lisp("(defun fact (n acc) (if (= n 0) acc (fact (- n 1) (* acc n)))) (fact 4 1)"));
        }

        [Fact]
        public void LispLocalsAfterTheSlashStartAsNil()
        {
            Assert.Equal("(nil 5)", Lisp("(setq x 5) (defun f (/ x) x) (list (f) x)"));
        }

        [Fact]
        public void LispParameterGetsItsValueBackWhenTheBodyFails()
        {
            Assert.Equal("(5)", Lisp("(setq x 5) (defun f (x) (car x)) (dostring \"(f 1)\" nil) (list x)"));
        }

        [Fact]
        public void LispReadsADottedPairAsTheTailOfTheList()
        {
            Assert.Equal("(2 2)", Lisp("(list (cdr '(1 . 2)) (length '(1 2 . 3)))"));
        }

        [Fact]
        public void LispCommentStartsAtASemicolonRightAfterAnAtom()
        {
            Assert.Equal("(1 2)", Lisp("(list 1;one\n 2)"));
        }

        [Fact]
        public void LispReadSkipsTheSpaceBeforeTheExpression()
        {
            Assert.Equal("12", Lisp("(read \"  12\")"));
        }

        [Fact]
        public void LispBooleWorksOnAll32Bits()
        {
            Assert.Equal("(-1 -15)", Lisp("(list (boole 1 -1 -1) (boole 8 12 10))"));
        }

        [Fact]
        public void LispNthOfANegativeIndexIsNil()
        {
            Assert.Equal("nil", Lisp("(nth -1 '(a b c))"));
        }

        [Fact]
        public void LispStrreplaceWithNothingToFindGivesTheTextBack()
        {
            Assert.Equal("\"abc\"", Lisp("(strreplace \"abc\" \"\" \"x\")"));
        }

        [Fact]
        public void LispCirclePointsLieAtTheRadiusAsked()
        {
            Assert.Equal("(2.0 2.0 2.0 2.0)", Lisp("(mapcar '(lambda (p) (distance p '(0 0 5))) (LispCirclePoints '(0 0 5) 2 4))", "LispCirclePoints"));
        }

        [Fact]
        public void LispFileSizeIsANumberTheScriptCanCountWith()
        {
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(file, "abcde");
            Assert.Equal("6", Lisp("(+ 1 (LispFileSize \"" + file.Replace('\\', '/') + "\"))", "LispFileSize"));
            System.IO.File.Delete(file);
        }

        [Fact]
        public void LispEditorOpensAndEndsWhenClosedWithoutRun()
        {
            NewCamDrawing();
            bool opened = false;
            Run(Command("Cam2d2.ILISPEditor.CommandILISPEditor"), Dialog<Cam2d2.LispEditor.LispEditForm3>(f => opened = true, DialogResult.Cancel));
            Assert.True(opened);
        }

        [Fact]
        public void View3dShowsThePartInTheViewerBehindTheLicence()
        {
            NewCamDrawing();
            EntityPart part = (EntityPart)Part(Rect(0, 0, 100, 50)).Data;
            MethodInfo view = typeof(CamAPI).Assembly.GetType("Cam2d2.CommandView3d").GetMethod("ViewPart", BindingFlags.NonPublic | BindingFlags.Static);
            List<devDept.Eyeshot.Entities.Entity> shown = null;
            Run(new Behind(() => view.Invoke(null, new object[] { CamAPI.Variables.Mat2, part })), Dialog<ViewerTest>(f => shown = Get<devDept.Eyeshot.Control.Model>(f, "viewport").Entities.ToList()));
            // The faces span the material from its top (z 0) down to minus its thickness; the
            // outline stands at both.
            double t = CamAPI.Variables.Mat2.Thickness;
            var mesh = shown.OfType<devDept.Eyeshot.Entities.Mesh>().Single();
            Assert.Equal(-t, mesh.Vertices.Min(v => v.Z));
            Assert.Equal(0, mesh.Vertices.Max(v => v.Z));
            Assert.Equal(100, mesh.Vertices.Max(v => v.X), 6);
            Assert.Equal(new[] { -t, 0 }, shown.OfType<devDept.Eyeshot.Entities.LinearPath>().Select(p => p.Vertices[0].Z).OrderBy(z => z));
        }

        [Fact]
        public void Acd2ReaderReadsTheLineAndCircleOfTheFile()
        {
            Drawing drw = NewCamDrawing();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "camb-test.acd");
            using (var w = new System.IO.BinaryWriter(System.IO.File.Create(file)))
            {
                w.Write("ACD:2Dfil2 ".ToCharArray());
                for (int i = 0; i < 5; i++) w.Write(0);
                for (int i = 0; i < 4; i++) w.Write(0.0);
                w.Write(0); w.Write(0); w.Write(1.0); w.Write(1.0);
                w.Write(1); w.Write(1); w.Write((byte)'0'); w.Write(7); w.Write(true); // one layer
                w.Write(0); // drawing variables
                w.Write(0); // blocks
                w.Write(2); // entities
                w.Write(3); w.Write(0.0); w.Write(0.0); w.Write(40.0); w.Write(30.0); w.Write(0); w.Write(1); w.Write(0); // line
                w.Write(4); w.Write(5.0); w.Write(5.0); w.Write(2.5); w.Write(0); w.Write(0); w.Write(0); // circle
            }
            IFileReader reader = CoreAPI.FindFileReaderForFile(file, true);
            Assert.Equal("FileReaderACD2", reader.GetType().Name);
            Extents2d ext = new Extents2d();
            Point2d inspt;
            using (var fs = System.IO.File.OpenRead(file))
                reader.ReadStream(fs, drw, drw.ModelSpace, ref ext, out inspt, true);
            List<Entity> ents = Entities(drw);
            Assert.Equal(50, ents.OfType<EntityLine>().Single().Line.Length, 6);
            Assert.Equal(2.5, ents.OfType<EntityCircle>().Single().Circle.Radius, 6);
            Assert.Equal(256, ents.OfType<EntityCircle>().Single().Color);
        }

        [Fact]
        public void TestCommandDrawsTheMiterDirectionAtEachCornerOfThePickedPoly()
        {
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityPoly(Rect(0, 0, 100, 100)));
            Run(Command("Cam2d2.CommandTest"), Pick(50, 0));
            List<EntityLine> lines = Entities(drw).OfType<EntityLine>().ToList();
            Assert.Equal(5, lines.Count);
            Assert.All(lines, l => Assert.Equal(10 * Math.Sqrt(2), l.Line.Length, 6));
        }

        static LinkListNode<Entity> CutOrderOfTwoParts(double gap)
        {
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(-10, -10, 1000, 500), 0, "S1");
            return CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { Part(Rect(0, 0, 100, 50)), Part(Rect(100 + gap, 0, 100, 50), "P2") });
        }

        [Fact]
        public void PartDistanceWithoutTheLicenceReportsNoPartsTooClose()
        {
            var order = (EntityCutOrder)CutOrderOfTwoParts(0.1).Data;
            Assert.True(CommandPartDistance.Apply(order));
        }

        [Fact]
        public void QuickBevelCancelledLeavesThePartAsItWas()
        {
            Drawing drw = NewCamDrawing();
            EntityPart part = (EntityPart)Part(Rect(0, 0, 100, 50)).Data;
            int operations = part.Part.OperationsCount;
            bool opened = false;
            Func<bool> bevelDialog = () =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "CommandQuickBevel");
                if (form == null) return false;
                opened = true;
                form.DialogResult = DialogResult.Cancel;
                return true;
            };
            Run(Command("Cam2d2.CommandQuickBevel"), bevelDialog);
            Assert.True(opened);
            Assert.Same(part, Entities(drw).Single());
            Assert.Equal(operations, part.Part.OperationsCount);
        }

        /// <summary>
        /// Quick bevel of 30 degrees along a 10 thick part's bottom edge, from corner to corner, led
        /// in and out from below, through the LISP post-processor: the cut runs at the top of the
        /// bevel, 10 tan 30 in from the edge less the tool radius across the tilt (0.5 / cos 30),
        /// its tool leaning 30 degrees out of the part (5.77 out for 10 down); it pierces upright.
        /// </summary>
        [Fact]
        public void QuickBevelAlongAnEdgeLeansTheCutsToolOutOfThePartInTheNc()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.CreateSheet(Rect(0, -100, 1000, 500), 5, "S1");
            Part(Rect(0, 0, 100, 50));
            Func<bool> bevelDialog = Dialog<CommandQuickBevel>(f => f.AngleEdit.Value = 30 * Math.PI / 180);
            Run(Command("Cam2d2.CommandQuickBevel"), bevelDialog, Pick(0, 0), Pick(100, 0), Pick(50, -1), Pick(0, -10), Pick(100, -10));
            var post = CamJobsTests.Process(drw, CamAPI.FindAllParts(false).Single(),
                "(defun on-line () (write (strcat (rtos pd-X 2) \" \" (rtos pd-Y 2) \" \" (rtos (car (cdr pd-targetdir)) 2) \" \" (rtos (car (cdr (cdr pd-targetdir))) 2))))\n");
            Assert.Equal(new[] { "0 105.2 0 -1", "100 105.2 -5.77 -10", "100 90 -5.77 -10" }, post.Result.Where(l => !l.EndsWith(":")));
        }

        /// <summary>
        /// Quick bevel of 30 degrees round a 10 thick part's corner, its loops turned on as the part
        /// editor's loop settings set them (every corner, loops of radius 3): the cut keeps the
        /// first edge's lean (5.77 out for 10 down) up to the loop, which turns the tool round to
        /// the second edge's lean, every node of the loop with its tool direction (the kernel's
        /// Poly2d.Add(Poly2d) dropped the node tags the loop's vectors are kept in, and the cut
        /// threw a NullReferenceException).
        /// </summary>
        [Fact]
        public void QuickBevelRoundACornerWithLoopsTurnsTheToolRoundTheLoop()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            Part(Rect(0, 0, 100, 50));
            Run(Command("Cam2d2.CommandQuickBevel"), Dialog<CommandQuickBevel>(f => f.AngleEdit.Value = 30 * Math.PI / 180), Pick(0, 0), Pick(100, 50), Pick(100, 10), Pick(0, -10), Pick(110, 50));
            PrepCut cut = Entities(drw).OfType<EntityPart>().Single().Part.Operations.OfType<PrepCut>().Single();
            cut.BevelLoops = new Cam2d2.Bev5xV2.BevelLoopSettings(false, true, 45, false, 15, 3);
            cut.InvalidateCache();
            PartPoly c = cut.Cutting(out Poly2d lin, out Poly2d lout, 0.5, 0.5, true);
            Poly2d loop = c.Cast<PartPoint>().Select(n => n.loopPoly).First(l => l != null);
            Vector3d[] dirs = loop.Points.Select(n => n.Tag as Vector3d).ToArray();
            Assert.All(dirs, Assert.NotNull);
            Assert.Equal("0 -5.77 -10", string.Join(" ", new[] { dirs[0].x, dirs[0].y, dirs[0].z }.Select(v => Math.Round(v, 2))));
            Vector3d last = dirs[dirs.Length - 1];
            Assert.Equal("5.77 0 -10", string.Join(" ", new[] { last.x, last.y, last.z }.Select(v => Math.Round(v, 2) + 0)));
        }

        [Fact]
        public void EtsningStopsWhenThePickedEntityIsNoHeightField()
        {
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityLine(0, 0, 100, 0));
            Run(Command("Cam2d2.Etsning"), Number("50").Concat(Number("200")).Concat(Number("48")).Concat(new[] { Pick(50, 0) }).ToArray());
            Assert.Single(Entities(drw));
        }

        [Fact]
        public void EtsningStopsWhenTheSelectionIsCancelled()
        {
            // Escape at the pick: nothing is added (the missing pick was read as an entity and threw).
            Drawing drw = NewCamDrawing();
            Add(drw, new EntityLine(0, 0, 100, 0));
            Run(Command("Cam2d2.Etsning"), Number("50").Concat(Number("200")).Concat(Number("48")).ToArray());
            Assert.Single(Entities(drw));
        }

        static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        [Fact]
        public void QuickTiltLeansTheCutsEndForwardByTheLag()
        {
            // The line picked near 100,0 is cut from there, upright until 10 before its end, then
            // leaning until the bottom (10 down) is the lag, 5, ahead at the end.
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            Add(drw, new EntityLine(0, 0, 100, 0));
            IUserCommand tilt = Command("Cam2d2.CommandQuickTilt");
            Run(new Behind(() => Call(tilt, "PerformSingle", Call(tilt, "CollectGeometries"), PiercingType.Direct, 10.0, 5.0, Quality.Medium, 3.0)), Pick(90, 0));
            Poly2d lin, lout;
            PartPoly cut = ((PrepCut)Entities(drw).OfType<EntityPart>().Single().Part.OperationsGet(0)).Cutting(out lin, out lout);
            Func<PartPoint, string> node = n => string.Join(",", new[] { n.x, n.y, n.ToolDir.x, n.ToolDir.y, n.ToolDir.z }.Select(v => Math.Round(v, 6)));
            Assert.Equal("100,0,0,0,-10", node(cut[0]));
            Assert.Equal("0,0,-5,0,-10", node(cut[cut.NodeCount - 1]));
        }

        /// <summary>
        /// The ruled bevel window of the part, as CommandRuledBevel shows it behind its licence
        /// check, given the steps; then Escape closes it. It keeps its angles under hidden ids (the
        /// shared slot): it starts from fresh settings and leaves them so.
        /// </summary>
        static RuledBevel RuledBevelOf(LinkListNode<Entity> part, params Func<bool>[] steps)
        {
            ProgramFixture.FreshSettings();
            Run(new Behind(() =>
            {
                using (var f = new RuledBevelForm(part))
                {
                    var input = (EventSink)System.Activator.CreateInstance(typeof(RuledBevelForm).Assembly.GetType("Cam2d2.InputRuled"), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new object[] { f }, null);
                    while (input.Activate() == InputResult.OK && Get<CutBevelFormAction>(f, "Action") != CutBevelFormAction.Closing) ;
                }
            }), steps);
            ProgramFixture.FreshSettings();
            RuledBevel rb = ((EntityPart)part.Data).Part.Part.RuledBevels.Single();
            rb.Calculate(10, 0.01);
            return rb;
        }

        [Fact]
        public void RuledBevelJoinsTheClosedOutlinesOnceRoundFromTheirConnection()
        {
            // The part's 100 x 50 outline on top, one 5 larger round it below (10 down), joined at
            // 50,0 - 50,-5 and closed there (Enter), each the side by the right edge: once round,
            // 26.6 degrees along the edges, 35.3 at the corners. Split at the one point, the top
            // came back in one piece and choosing its side threw.
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            LinkListNode<Entity> part = Part(Rect(0, 0, 100, 50));
            Add(CoreAPI.CurrentDrawing, new EntityPoly(Rect(-5, -5, 110, 60)));
            RuledBevel rb = RuledBevelOf(part, Later(Pressed<RuledBevelForm>("button13_Click")), Hover(50, 0), Pick(50, 0), Hover(50, -5), Pick(50, -5),
                Pick(50, 0), Pick(50, -5), Key(Keys.Enter), Key(Keys.Enter), Hover(100, 25), Pick(100, 25), Hover(105, 25), Pick(105, 25));
            Assert.Equal(300, rb.p1.Length, 6);
            Assert.Equal("26.6 35.3", Math.Round(rb.mina * 180 / Math.PI, 1) + " " + Math.Round(rb.maxa * 180 / Math.PI, 1));
        }

        [Fact]
        public void DisconnectedRuledBevelCutKeepsItsOvercut()
        {
            // The joined outlines' ruled bevel cut once round with an overcut of 5, its toolpath
            // disconnected into a void part: the copied cut runs the 300 round and the overcut's 5
            // (the copy had no overcut).
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            LinkListNode<Entity> part = Part(Rect(0, 0, 100, 50));
            Add(CoreAPI.CurrentDrawing, new EntityPoly(Rect(-5, -5, 110, 60)));
            RuledBevelOf(part, Later(Pressed<RuledBevelForm>("button13_Click")), Hover(50, 0), Pick(50, 0), Hover(50, -5), Pick(50, -5),
                Pick(50, 0), Pick(50, -5), Key(Keys.Enter), Key(Keys.Enter), Hover(100, 25), Pick(100, 25), Hover(105, 25), Pick(105, 25));
            ((EntityPart)part.Data).Part.OperationsAdd(new PrepCut(((EntityPart)part.Data).Part.Part, CuttingSource.RuledBevel, 0, 0, 1,
                new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Ruled") { bevel = BevelMode.Ruled, AdvancedOvercut = 5 });
            CommandDisconnectToolpath.Apply(new List<LinkListNode<Entity>> { part });
            PrepCut copy = (PrepCut)Entities(CoreAPI.CurrentDrawing).OfType<EntityPart>().Single(p => p.Part.Part.VoidPart).Part.OperationsGet(0);
            Poly2d lin, lout;
            Assert.Equal(305, copy.Cutting(out lin, out lout).ToPoly().Length, 6);
        }

        [Fact]
        public void UniformRuledBevelStartsAtThePickedCornerAndPointsTheCornersWithinTheMostAngle()
        {
            // 20 degrees (30 the most) round the 100 x 50 outline, started at its corner 100,50:
            // the bevel starts there, and its corners (within 30 degrees) are points, 27.2 degrees.
            // The union of the bottom outline moved its nodes off by its rounding (the corner arcs
            // no longer had the offset's radius and stayed round: 20 degrees all round) and began
            // at another corner.
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.Variables.Mac2.HeadMaxTilt = 45;
            LinkListNode<Entity> part = Part(Rect(0, 0, 100, 50));
            RuledBevel rb = RuledBevelOf(part, Later(Pressed<RuledBevelForm>("button1_Click")),
                Dialog<RuledBevelAnglesForm>(f => { Get<UniEdit>(f, "uniEdit1").Value = 20; Get<UniEdit>(f, "uniEdit2").Value = 30; Click(f, "button1_Click"); }),
                Later(Pick(50, 0)), Key(Keys.Enter), Hover(100, 50), Pick(100, 50));
            Assert.Equal(0, rb.p1.Start.Distance(new Point2d(100, 50)), 6);
            Assert.Equal(Math.Atan(Math.Sqrt(2) * Math.Tan(Math.PI / 9)), rb.maxa, 6);
        }

        [Fact]
        public void TrimmingALoopFromABevelPathBlendsTheToolDirectionsWhereItCrosses()
        {
            // A bevel's offset path turning back across its first edge (0,0 - 10,0) at 9,0 by a
            // drop from 9,1 to 9,-1: the short loop is cut off, and the joint takes the tool
            // directions half along the drop and 0.9 along the first edge, averaged. They were
            // read on the edges already cut to the joint: the drop's start, the first edge's end.
            var path = new PartPoly();
            double[][] nodes = { new[] { 0.0, 0, 0, 0 }, new[] { 10.0, 0, 1, 0 }, new[] { 9.0, 1, 0, 0 }, new[] { 9.0, -1, 0, 2 }, new[] { 20.0, -1, 0, 0 } };
            foreach (double[] n in nodes)
                path.Add(new PartPoint(n[0], n[1]) { ToolDir = new Vector3d(n[2], n[3], -1) });
            PartPoint joint = BevelOffset.PoorTrimAdvancedBevel(path)[1];
            Assert.Equal(new[] { 9, 0, 0.45, 0.5, -1 }, new[] { joint.x, joint.y, joint.ToolDir.x, joint.ToolDir.y, joint.ToolDir.z }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void RuledBevel3d5xOpensTheEditorWithThePickedOutlinesOnTopAndBottom()
        {
            // The part's outline (moved to 200,0) picked as the top, the outline round it as the
            // bottom: the editor (as Command3D5XV2 opens it) has the top 10 up, the bottom at 0.
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            ((EntityPart)Part(Rect(0, 0, 100, 50)).Data).Matrix = Matrix2d.CreateTranslation(200, 0);
            Add(CoreAPI.CurrentDrawing, new EntityPoly(Rect(195, -5, 110, 60)));
            IUserCommand cmd = Command("Cam2d2.CommandRuledBevel3d5x");
            var polys = (List<Poly2d>)Call(cmd, "CollectPolys");
            var picked = new List<Poly2d>();
            var none = new List<global::Turtle.GFXPath>();
            foreach (double y in new[] { 0.0, -5 })
                Run(new Behind(() => picked.Add(polys[(int)Call(cmd, "SelectPoly", polys, 0xff, "", none, none)])), Hover(250, y), Pick(250, y));
            ProgramFixture.FreshSettings();
            using (var editor = new Cam2d2.Bev5xV2.B3D5XV2Form("", null, null, picked.Take(1).ToList(), picked.Skip(1).ToList()))
            {
                var outlines = editor.viewportLayout1.Entities.OfType<Cam2d2.Bev5xV2.EntityContour>().Select(e => e.BoxMin + " " + e.BoxMax);
                Assert.Equal(new[] { "200, 0, 10 300, 50, 10", "195, -5, 0 305, 55, 0" }, outlines);
            }
        }

        [Fact]
        public void SheetDatabaseListsTheInsertedSheetDeletesItAndGoesOnToTheNest()
        {
            // On this machine's MariaDB as the sheets server (the SQLite file's name is hidden: it is the
            // folder), its sheets table with the columns the insert writes and the Part table of the drawings.
            SystemVariables sv = CoreAPI.SystemVariables;
            var before = new object[] { sv.SheetsUseMySQL, sv.SheetsServer, sv.SheetsPort, sv.SheetsDB, sv.SheetsUser, sv.SheetsPassword };
            try
            {
                sv.SheetsUseMySQL = true;
                sv.SheetsServer = "127.0.0.1";
                sv.SheetsPort = "3306";
                sv.SheetsDB = "organizer";
                sv.SheetsUser = sv.SheetsPassword = "dorrotra";
                NewCamDrawing();
                var server = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(null);
                server.SQL("DROP TABLE IF EXISTS sheets");
                server.CreateTable("sheets");
                server.AddFields("sheets", "name mat qual thick xsize ysize area weight partarea partweight macname costkg value scrap hasparts quantity info reference storage user1 user2 user3 user4 user5 modified date".Split(' ').ToList());
                server.CreateTable("Part");
                server.AddFields("Part", new List<string> { "SheetNumber", "Drawing" });
                var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 300, 200), 0, "S1").Data;
                var db = new SheetDB();
                CamAPI.GetMatMacOrDefault(out db.mat2, out db.mac);
                // The row is written, then the drawing, whose DIG tag names are hidden: its write stops.
                try { db.InsertOrUpdate2(sheet, new List<LinkListNode<Entity>> { Part(Rect(10, 10, 100, 50)) }, 2); }
                catch (ArgumentException) { }
                string listed = null, left = null;
                bool nest = false;
                Run(new CommandSheetDB(), () =>
                {
                    Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && x.GetType() == typeof(Form));
                    if (f == null) return false;
                    ListView list = AllControls(f).OfType<ListView>().Single();
                    listed = string.Join(",", list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text));
                    list.Items[0].Selected = true;
                    AllControls(f).OfType<Button>().Single(b => b.DialogResult == DialogResult.None).PerformClick();
                    left = list.Items.Count + " " + server.Select("SELECT * FROM sheets").Count;
                    ((Button)f.AcceptButton).PerformClick();
                    return true;
                }, () =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().FullName == "NestCNSMelbelia.NestingForm" && x.Visible);
                    if (form == null) return false;
                    nest = true;
                    form.DialogResult = DialogResult.Cancel; // its Close button
                    return true;
                });
                Assert.Equal("S1," + db.mat2.Name + ",1,300,200,2", listed);
                Assert.Equal("0 0", left);
                Assert.True(nest);
            }
            finally
            {
                sv.SheetsUseMySQL = (bool)before[0];
                sv.SheetsServer = (string)before[1];
                sv.SheetsPort = (string)before[2];
                sv.SheetsDB = (string)before[3];
                sv.SheetsUser = (string)before[4];
                sv.SheetsPassword = (string)before[5];
            }
        }
    }
}
