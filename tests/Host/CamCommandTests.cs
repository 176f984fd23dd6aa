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
    /// The CAM commands as the program runs them (the registered command, given picks, keys and
    /// dialog answers), on a new drawing with a machine and material. A command behind a CAM
    /// licence check is run from just behind it (the step the check guards).
    /// </summary>
    [Collection("Program")]
    public class CamCommandTests
    {
        static IUserCommand Command(string name) => Registered("Cam2d2." + name);

        /// <summary>
        /// A run that reads the settings starts from a fresh user's (ProgramFixture.FreshSettings);
        /// the contour cut form's settings go under the machine's name.
        /// </summary>
        static void FreshSettings()
        {
            CamAPI.Variables.Mac2.Name = "M";
            ProgramFixture.FreshSettings("M");
        }

        /// <summary>
        /// What the contour cut does past its licence check and dialog, as the part dialog runs it:
        /// the automatic toolpath (leads, compensation) on each part.
        /// </summary>
        static void AutoContourCut(params LinkListNode<Entity>[] parts)
        {
            FreshSettings();
            var form = new ContourCutForm(false);
            form.AutoForm_Load(null, null);
            Get<CheckBox>(form, "checkBox1").Checked = true; // outer contours
            Get<CheckBox>(form, "checkBox2").Checked = true; // holes
            form.SaveSettings();
            var cut = new CommandContourCut();
            cut.Init();
            cut.PerformAutoAlgorithm(form, parts.ToList(), null);
        }

        [Fact]
        public void CreateRectSheetMakesASheetFromTwoCorners()
        {
            Drawing drw = NewCamDrawing();
            Run(Command("CommandCreateRectSheet"), Pick(0, 0), Pick(1000, 500));
            EntitySheet sheet = All<EntitySheet>(drw).Single();
            Assert.Equal(1000, sheet.Extents.Width, 6);
        }

        [Fact]
        public void CreatePartMakesAPartWithItsToolpathFromTheSelectedOutline()
        {
            Drawing drw = NewCamDrawing();
            FreshSettings();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 100, 50))).Data.Selected = true;
            Run(Command("CommandCreatePart"), Dialog<CreatePartForm>(f =>
            {
                Get<CheckBox>(f, "CreateToolpath").Checked = true;
                Get<CheckBox>(f, "GeometryOptimization").Checked = false;
                Click(f, "button1_Click");
            }));
            EntityPart part = All<EntityPart>(drw).Single();
            Assert.Empty(All<EntityPoly>(drw));
            Assert.True(part.Part.OperationsCount > 0);
        }

        [Fact]
        public void ContourCutGivesTheOutlineAndTheHoleEachACut()
        {
            Drawing drw = NewCamDrawing();
            var outline = new Region2d();
            outline.Add(Rect(0, 0, 200, 100));
            outline.Add(Rect(50, 25, 100, 50));
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(new PartDef(outline.NormalizeSplit()[0], "P1", 1, 0, 0), new Matrix2d()));
            AutoContourCut(node);
            EntityPart part = All<EntityPart>(drw).Single();
            Assert.Equal(2, part.Part.Operations.OfType<PrepCut>().Count());
            foreach (PrepCut cut in part.Part.Operations.OfType<PrepCut>())
            {
                // Each cut goes once round its contour, led in and out where it starts and ends.
                Poly2d leadin, leadout;
                Poly2d path = cut.Cutting(out leadin, out leadout).ToPoly();
                Assert.Equal(part.Part.Part.Geometry[cut.Index].ToPoly().Length, path.Length, 6);
                Assert.True(leadin.End.Distance(path.Start) < 1e-6);
                Assert.True(leadout.Start.Distance(path.End) < 1e-6);
            }
        }

        /// <summary>The cut of a part of that outline in a new drawing, the tool (r 1) outside.</summary>
        static Poly2d CompensatedCut(Poly2d outline)
        {
            Drawing drw = NewCamDrawing();
            var def = new PartDef(new Region2d(outline).NormalizeSplit()[0], "P1", 1, 0, 0);
            var inst = new PartInstance(def);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0.1, 1, new Lead(), Compensation.ToolOnRight, ""));
            drw.AddEntity(new EntityPart(inst, new Matrix2d()));
            Poly2d leadin, leadout;
            return inst.Operations.OfType<PrepCut>().Single().Cutting(out leadin, out leadout, 1, 1).ToPoly();
        }

        /// <summary>
        /// The cut of a 100 x 100 part with a round tab (r 10) on top, the tool (r 1) outside: at
        /// the tab's feet, where the edge meets the arc, the tool runs to where the moved edge and
        /// arc cross (60.954, 101), never nearer the part than its radius (it ran onto the edge at
        /// 61, 100 and back, cutting 1 into the part at each foot).
        /// </summary>
        [Fact]
        public void CompensatedCutStaysTheToolRadiusOffAPartWithARoundTab()
        {
            var outline = new Poly2d(new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 100));
            outline.Add(60, 100, 1);
            outline.Add(40, 100);
            outline.Add(0, 100);
            outline.Closed = true;
            Poly2d cut = CompensatedCut(outline);
            Assert.Equal(1, Enumerable.Range(0, 1001).Min(i => outline.Distance(cut.Eval(i / 1000.0))), 6);
        }

        /// <summary>
        /// The cut of an L-shaped part whose inner corner has a fillet (r 0.5) smaller than the
        /// tool (r 1, outside): the tool turns where the moved edges meet (51, 51) (it ran round
        /// the fillet's arc moved past its center, 0.49 into the part).
        /// </summary>
        [Fact]
        public void CompensatedCutTurnsSharpAtAnInnerFilletSmallerThanTheTool()
        {
            var outline = new Poly2d(new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 50));
            outline.Add(50.5, 50, -Math.Tan(Math.PI / 8));
            outline.Add(50, 50.5);
            outline.Add(50, 100);
            outline.Add(0, 100);
            outline.Closed = true;
            Poly2d cut = CompensatedCut(outline);
            Assert.Contains(cut.Points, n => n.Distance(new Point2d(51, 51)) < 1e-6);
            Assert.Equal(1, Enumerable.Range(0, 1001).Min(i => outline.Distance(cut.Eval(i / 1000.0))), 6);
        }

        [Fact]
        public void ContourCutWithoutTheAlternativeLeadStillCutsThePartBesideAHoleNoLeadFits()
        {
            // A 200 x 100 part with a round hole (r 3) that the hole lead (r 5 arc, 5 long) does
            // not fit, the alternative lead turned off: the outline is cut and the hole left, the
            // part selected for another run (the missing alternative lead threw, and the part was
            // left without any cut).
            Drawing drw = NewCamDrawing();
            var outline = new Region2d { Rect(0, 0, 200, 100), Circle(50, 50, 3) };
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(new PartDef(outline.NormalizeSplit()[0], "P1", 1, 0, 0), new Matrix2d()));
            FreshSettings();
            var form = new ContourCutForm(false);
            form.AutoForm_Load(null, null);
            Get<CheckBox>(form, "checkBox5").Checked = false; // alternative lead
            form.SaveSettings();
            var cut = new CommandContourCut();
            cut.Init();
            Assert.False(cut.PerformAutoAlgorithm(form, new List<LinkListNode<Entity>> { node }, null));
            EntityPart part = All<EntityPart>(drw).Single();
            Assert.Equal(200, part.Part.Part.Geometry[part.Part.Operations.OfType<PrepCut>().Single().Index].ToPoly().Extents.Width, 6);
            Assert.True(part.Selected);
        }

        [Fact]
        public void TheContourCutCutsTheOutlineOfAHoleDetectorRing()
        {
            // A circle r 5 gives a ring r 6 outside, r 5 inside, run as the part command runs an
            // outline and its hole: the contour cut cuts its outline (12 across).
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityCircle(0, 0, 5)).Data.Selected = true;
            Run(new HoleDetector());
            LinkListNode<Entity> node = null;
            CoreAPI.TraverseEntities(e => { if (e.Data is EntityPart) node = e; });
            AutoContourCut(node);
            CoreAPI.TraverseEntities(e => { if (e.Data is EntityPart) node = e; });
            Poly2d li, lo;
            PrepCut cut = ((EntityPart)node.Data).Part.Operations.OfType<PrepCut>().Single();
            Assert.Equal(12, cut.Cutting(out li, out lo).ToPoly().Extents.Width, 6);
        }

        [Fact]
        public void ContourCutOfPickedContoursEndsWhenThePickIsCancelled()
        {
            // Past its licence check, the contours to cut picked one by one (the fourth choice),
            // the pick cancelled with Escape: the command ends and the part keeps no cut.
            Drawing drw = NewCamDrawing();
            FreshSettings();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            Run(PastCheck("Cam2d2.CommandContourCut"), Dialog<ContourCutForm>(f =>
            {
                Get<ComboBox>(f, "comboContour").SelectedIndex = 3;
                Click(f, "OkBtn_Click");
            }), Key(Keys.Escape));
            Assert.Equal(0, All<EntityPart>(drw).Single().Part.OperationsCount);
        }

        [Fact]
        public void DisconnectToolpathMovesTheCutsToAVoidPart()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1");
            AutoContourCut(node);
            CommandDisconnectToolpath.Apply(new List<LinkListNode<Entity>> { node });
            List<EntityPart> parts = All<EntityPart>(drw);
            Assert.Equal(0, parts.Single(p => !p.Part.Part.VoidPart).Part.OperationsCount);
            Assert.True(parts.Single(p => p.Part.Part.VoidPart).Part.OperationsCount > 0);
        }

        [Fact]
        public void DivideSheetSplitsTheSheetAlongTheLine()
        {
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            var line = new Poly2d();
            line.Add(new Point2d(500, 0));
            line.Add(new Point2d(500, 500));
            CommandDivideSheet.Apply(new List<LinkListNode<Entity>> { sheet }, new List<Poly2d> { line });
            List<EntitySheet> sheets = CamAPI.FindAllSheets();
            sheets.Remove((EntitySheet)sheet.Data);
            Assert.Equal(2, sheets.Count);
            Assert.All(sheets, s => Assert.True(s.Extents.Width < 500, "width " + s.Extents.Width + " left " + s.Extents.Left));
        }

        [Fact]
        public void DivideSheetAlongAClosedLoopCutsOutThePieceInsideIt()
        {
            // A loop 200 x 100 at 100, 100 on a 1000 x 500 sheet, cut 1 wide (the tool): the piece
            // inside it (199 x 99) is a sheet of its own beside the sheet with the hole.
            NewCamDrawing();
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            CommandDivideSheet.Apply(new List<LinkListNode<Entity>> { sheet }, new List<Poly2d> { Rect(100, 100, 200, 100) });
            List<EntitySheet> sheets = CamAPI.FindAllSheets();
            sheets.Remove((EntitySheet)sheet.Data);
            Assert.Equal(2, sheets.Count);
            Assert.Equal(199 * 99, sheets.Single(s => s.Extents.Width < 500).Geometry.Area, 3);
        }

        [Fact]
        public void CreateSheetMakesASheetFromTheSelectedOutline()
        {
            Drawing drw = NewCamDrawing();
            FreshSettings();
            drw.AddEntity(new EntityPoly(Rect(0, 0, 1000, 500))).Data.Selected = true;
            Run(Command("CommandCreateSheet"), Dialog<CreateSheetForm>(f => Click(f, "button1_Click")));
            Assert.Equal(1000, All<EntitySheet>(drw).Single().Extents.Width, 6);
            Assert.Empty(All<EntityPoly>(drw));
        }

        [Fact]
        public void CutoffCutsThePickedLineAsAVoidPart()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 250), new Point2d(1000, 250))));
            Run(Command("CommandCutoff"), Dialog<CutoffForm>(f => { }), Pick(500, 250), Key(Keys.Enter));
            EntityPart cut = All<EntityPart>(drw).Single();
            Assert.True(cut.Part.Part.VoidPart);
            Assert.True(cut.Part.OperationsCount > 0);
        }

        [Fact]
        public void CutoffAlongAClosedOutlineCutsRoundThePartNotOverIt()
        {
            // A 200 x 150 outline whose left edge crosses a part: the cut runs the 640 round the
            // outside, from 5 off one side of the part to 5 off the other (it ran the 60 over it).
            Drawing drw = NewCamDrawing();
            FreshSettings();
            CamAPI.CreateSheet(Rect(0, 0, 500, 250), 0, "S1");
            CamAPI.CreatePart(Rect(200, 100, 100, 50), 1, "P1");
            drw.AddEntity(new EntityPoly(Rect(250, 50, 200, 150)));
            Run(Command("CommandCutoff"), Dialog<CutoffForm>(f => f.DistanceEdit.Value = 5), Pick(450, 100), Key(Keys.Enter));
            var cut = (PrepCut)All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart).Part.OperationsGet(0);
            Poly2d lin, lout;
            Assert.Equal(640, cut.Cutting(out lin, out lout).ToPoly().Length, 6);
        }

        [Fact]
        public void CommonCutlineOpensItsWindowAndCancelLeavesTheDrawing()
        {
            Drawing drw = NewCamDrawing();
            FreshSettings();
            bool opened = false;
            Run(Command("CommandCommonCutline"), Dialog<CommonCutlineForm>(f => opened = true, DialogResult.Cancel));
            Assert.True(opened);
            Assert.Empty(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void FixNanErasesTheEntitiesWithoutExtents()
        {
            Drawing drw = NewCamDrawing();
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(double.NaN, 0), new Point2d(5, 0))));
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(5, 0))));
            Run(Command("CommandFixNan"));
            Assert.Equal(0, All<EntityLine>(drw).Single().Extents.Left, 6);
        }

        [Fact]
        public void CamUpdateReplacesEachPartByACopy()
        {
            NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1");
            Entity before = node.Data;
            Run(Command("CommandCAMUpdate"));
            Assert.NotSame(before, node.Data);
            Assert.Equal("P1", ((EntityPart)node.Data).Part.Part.Name);
        }

        [Fact]
        public void PartDistanceJustBehindItsLicenceCheckFindsPartsWithoutCutsTooClose()
        {
            // Two 100 x 50 parts without toolpaths, 0.5 apart, the tool 1 wide: too close (the
            // parts' lead geometry was left unset without cuts, and the check threw).
            NewCamDrawing();
            var order = (EntityCutOrder)CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> {
                CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A"), CamAPI.CreatePart(Rect(100.5, 0, 100, 50), 1, "B") }).Data;
            bool ok = true;
            Run(new Behind(() =>
            {
                Material2 mat;
                Machine2 mac;
                Assert.True(CamAPI.GetMatMac(out mat, out mac));
                const BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Static;
                object geoms = typeof(CommandPartDistance).GetMethod("CollectGeoms", priv).Invoke(null, new object[] { order, mac, mat, mat.PartDistance });
                ok = (bool)typeof(CommandPartDistance).GetMethod("CheckDistance2", priv).Invoke(null, new[] { mac, geoms });
            }));
            Assert.False(ok);
        }

        [Fact]
        public void MachineAndMaterialDialogOpensOnTheCurrentPair()
        {
            NewCamDrawing();
            MacMatForm2 shown = null;
            Run(Command("CommandMacMat2"), Dialog<MacMatForm2>(f => shown = f, DialogResult.Cancel));
            Assert.Same(CamAPI.Variables.Mac2, shown.SelectedMachine);
        }

        [Fact]
        public void BugReportOpensItsDialog()
        {
            FreshSettings();
            BugReportForm shown = null;
            Run(Command("CommandBugReport"), Dialog<BugReportForm>(f => shown = f, DialogResult.Cancel));
            Assert.NotNull(shown);
        }

        [Fact]
        public void GridCutCutsThePickedLineAsAVoidPart()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(0, 250), new Point2d(1000, 250))));
            Run(Command("CommandGridCut"), Dialog<GridCutForm>(f => { }), Pick(500, 250), Key(Keys.Enter));
            EntityPart cut = All<EntityPart>(drw).Single();
            Assert.True(cut.Part.Part.VoidPart);
            Assert.True(cut.Part.OperationsCount > 0);
        }

        [Fact]
        public void GridCutCutsAtTheCuttingFeedOverAPartOnTheSheet()
        {
            // A line from x -100 to 1100 over a sheet 0 to 1000 with a part on it (400 to 500),
            // distance 10: the seek feed to -10, the cutting feed on to 1010, over the part too.
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            CamAPI.CreatePart(Rect(400, 200, 100, 100), 1, "P1");
            drw.AddEntity(new EntityLine(new Line2d(new Point2d(-100, 250), new Point2d(1100, 250))));
            Run(Command("CommandGridCut"), Dialog<GridCutForm>(f => f.DistanceEdit.Value = 10), Pick(0, 250), Key(Keys.Enter));
            List<PartPoint> path = All<EntityPart>(drw).Single(p => p.Part.Part.VoidPart).Part.Part.OtherObjects.OfType<PartPoly>().Single().ToList();
            Assert.Equal(new[] { -100.0, -10, 1010, 1100 }, path.Select(p => Math.Round(p.x, 6)));
            Assert.True(path[1].Feed < path[0].Feed && path[2].Feed == path[0].Feed);
        }

        [Fact]
        public void CenterHolesMovesTheRoundPartToTheMiddleOfItsHole()
        {
            Drawing drw = NewCamDrawing();
            var outer = new Region2d();
            outer.Add(Rect(0, 0, 100, 100));
            outer.Add(Circle(50, 50, 30));
            drw.AddEntity(new EntityPart(new PartDef(outer.NormalizeSplit()[0], "P1", 1, 0, 0), new Matrix2d())).Data.Selected = true;
            LinkListNode<Entity> inner = CamAPI.CreatePart(Circle(40, 45, 10), 1, "P2");
            inner.Data.Selected = true;
            Run(Command("CommandCenterHoles"));
            Assert.Equal(50, inner.Data.Extents.Center.x, 3);
            Assert.Equal(50, inner.Data.Extents.Center.y, 3);
        }

        [Fact]
        public void HolesOnAPartsPointLeavesThePointOfThePartWhereItWas()
        {
            // The holes command unconnected to the part (its CutSingle, past the unit check and
            // the pick): the point (30, 20) of a part at (200, 0) gets an operation at (230, 20)
            // in a new void part, and the part keeps its point.
            Drawing drw = NewCamDrawing();
            var def = new PartDef(new Region2d(Rect(0, 0, 100, 50)), "P1", 1, 0, 0);
            var point = new Poly2d();
            point.Add(new Point2d(30, 20));
            def.Geometry.Add(new PartPoly(point, null));
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(200, 0)));
            object cmd = System.Activator.CreateInstance(typeof(CommandHoles));
            typeof(CommandHoles).GetMethod("CutSingle", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd,
                new object[] { new List<MultiObject> { new MultiObject(node, CuttingSource.Contour, 1) }, Quality.Medium });
            Assert.Equal(30, def.Geometry[1][0].x, 6);
            Assert.Equal(20, def.Geometry[1][0].y, 6);
        }

        [Fact]
        public void JoinPartsMakesOnePartOfBoth()
        {
            // What the command does past its licence check and the two part picks.
            NewCamDrawing();
            var first = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            var second = (EntityPart)CamAPI.CreatePart(Rect(200, 0, 100, 50), 1, "P2").Data;
            EntityPart joined = CamAPI.JoinParts(first, new List<EntityPart> { second });
            Assert.Equal(2, joined.Part.Part.Geometry.Count);
            Assert.Equal(300, joined.Extents.Width, 6);
        }

        [Fact]
        public void JoinPartsLeavesTheMarksWhereTheyWere()
        {
            // The second part's mark, 50, 25 into it, is at (250, 125) in the drawing before and after.
            NewCamDrawing();
            var first = (EntityPart)CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1").Data;
            var second = (EntityPart)CamAPI.CreatePart(Rect(200, 100, 100, 50), 1, "P2").Data;
            second.Part.OperationsAdd(new PrepPoint(second.Part.Part) { Pos = new Point2d(50, 25) });
            EntityPart joined = CamAPI.JoinParts(first, new List<EntityPart> { second });
            Point2d mark = joined.Part.Operations.OfType<PrepPoint>().Single().Pos;
            mark.Transform(joined.Matrix);
            Assert.Equal(250, mark.x, 6);
            Assert.Equal(125, mark.y, 6);
        }

        [Fact]
        public void JoinPartsLeavesTheWayOfARapidWhereItWas()
        {
            // The second part's rapid (as the part editor's Rapid keeps it) runs through 50, 80 of
            // it, (250, 180) in the drawing, before and after.
            NewCamDrawing();
            var first = (EntityPart)CamAPI.CreatePart(Rect(10, 10, 100, 50), 1, "P1").Data;
            var second = (EntityPart)CamAPI.CreatePart(Rect(200, 100, 100, 50), 1, "P2").Data;
            var rapid = new PrepRapid(second.Part.Part);
            rapid.Points.Add(new Point2d(50, 80));
            second.Part.OperationsAdd(rapid);
            EntityPart joined = CamAPI.JoinParts(first, new List<EntityPart> { second });
            Point2d way = new Point2d(joined.Part.Operations.OfType<PrepRapid>().Single().Points[0]);
            way.Transform(joined.Matrix);
            Assert.Equal(250, way.x, 6);
            Assert.Equal(180, way.y, 6);
        }

        [Fact]
        public void MaterialSetupAndImportSheetOnlyShowTheirMessage()
        {
            Drawing drw = NewCamDrawing();
            foreach (string name in new[] { "CommandMaterialSetup", "CommandImportSheet" })
                Run(Command(name));
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
        }

        [Fact]
        public void TheMachineTemplateStaysOneInsertOnItsLockedLayer()
        {
            Drawing drw = NewCamDrawing();
            string file = System.IO.Path.Combine(CoreAPI.PathData, "template.plt");
            System.IO.File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,0;PU;");
            Machine2.LoadMachineTemplate(file);
            EntityInsert ins = (EntityInsert)drw.ModelSpace.Data.Entities.Single();
            Assert.True(ins.Layer.Data.Locked);
            Assert.Equal(100, ins.Extents.Width, 6);
        }

        [Fact]
        public void CameraSnapshotKeepsThePickAsNextDefaultAndFindsTheCameraByItsCalibrationName()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            Run(Command("CommandICAMSnap"), Pick(12, 34)); // the picture itself stays behind its licence
            Assert.Equal(0, drw.ModelSpace.Data.Entities.Count);
            using (var config = new UserConfig(string.Empty)) // its settings group is a hidden (empty) id
                Assert.Equal(34, config.Real("snapshot_insertion_point_lastY", 0), 6);
            // Just behind the check: the camera named as its calibration was saved.
            var calibration = new global::CaldeRo.CameraCalibration("127.0.0.1/snap.png", "Bench", 2, 2, 100, 100, 0, 1000);
            string file = CommandICAMCalibrate.SuggestedCalibrationFileName(calibration);
            calibration.Save(file);
            try
            {
                string id;
                Assert.True(CommandICAMSnap.ResolveCameraUUID("Bench", out id));
                Assert.Equal("127.0.0.1/snap.png", id);
            }
            finally { System.IO.File.Delete(file); }
        }

        [Fact]
        public void TheCamLicenceChecksRefuseWithoutALicence()
        {
            Drawing drw = NewCamDrawing();
            CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data.Selected = true;
            foreach (string name in new[] { "CommandBump", "CommandChainCutting", "CommandCloneCutting", "CommandClonePart", "CommandContourCut",
                "CommandCuttingParameters", "CommandDefineBevel", "CommandDisconnectToolpath", "CommandDivideSheet", "CommandFastForward",
                "CommandHistory", "CommandHoles", "CommandICAMCalibrate", "CommandInlay", "CommandJoinParts", "CommandLockSheet",
                "CommandMachineSetup", "CommandManual", "CommandMarking", "CommandMethod", "CommandMicrojoints" })
                Run(Command(name));
            Assert.Equal(0, All<EntityPart>(drw).Single().Part.OperationsCount);
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
        }

        static bool CloseMessageBox()
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
            if (box != null) box.DialogResult = DialogResult.OK;
            return box != null;
        }

        [Fact]
        public void ChainCuttingJoinsTheOuterCutsAlongTheFenceOnceEach()
        {
            // Past its licence check: three 100 x 50 parts in a row, cut clockwise, the middle one's
            // cut turned the other way; the fence crosses all three, the gap picked through (275, 70).
            // The middle cut (reported) stays on its part; the chain cuts A, leaves it by its lead-out
            // once, and goes through the pick into C's lead-in.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity>[] parts = { CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A"), CamAPI.CreatePart(Rect(150, 0, 100, 50), 1, "B"), CamAPI.CreatePart(Rect(300, 0, 100, 50), 1, "C") };
            AutoContourCut(parts);
            var b = (EntityPart)parts[1].Data;
            PrepCut cw = b.Part.Operations.OfType<PrepCut>().Single();
            b.Part = new PartInstance(b.Part.Part);
            b.Part.OperationsAdd(new PrepCut(b.Part.Part, CuttingSource.Contour, 0, cw.Start, 1, new Lead(cw.Lead), Compensation.ToolOnRight, ""));
            DirectDrawUtil.ZoomExtents(drw);
            Func<Func<bool>, Func<bool>> past = step => () => !CloseMessageBox() && step();
            Run(PastCheck("Cam2d2.CommandChainCutting"), Dialog<ChainCuttingForm>(f => { }), Later(Pick(-20, 25)), Pick(420, 25), Key(Keys.Enter), Key(Keys.Enter),
                past(Pick(275, 70)), past(Key(Keys.Enter)), CloseMessageBox);
            Assert.Equal("0 1 0 1", string.Join(" ", All<EntityPart>(drw).Select(e => e.Part.OperationsCount)));
            Poly2d li, lo;
            PrepCut chain = All<EntityPart>(drw).Single(e => e.Part.Part.VoidPart).Part.Operations.OfType<PrepCut>().Single();
            Assert.Equal("100,50 100,0 0,0 0,50 100,50 105,55 105,60 275,70 405,57.07 401.46,53.54 400,50 400,0 300,0 300,50 400,50",
                string.Join(" ", chain.Cutting(out li, out lo).ToPoly().Points.Select(p => Math.Round(p.x, 2) + "," + Math.Round(p.y, 2))));
        }

        [Fact]
        public void CloneCuttingGivesThePartsOtherPlacementTheSourcesCutWhereItLies()
        {
            // Past its licence check: part A cut, then a placement of A's definition turned a
            // quarter round about its middle (at 250, 25) and a part of its own: A picked, a box
            // drawn round all. The turned placement shares A's cutting and is cut where it lies.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> a = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "A");
            AutoContourCut(a);
            drw.AddEntity(new EntityPart(((EntityPart)a.Data).Part.Part, Matrix2d.CreateRotation(Math.PI / 2, new Point2d(50, 25)) * Matrix2d.CreateTranslation(200, 0)));
            LinkListNode<Entity> other = CamAPI.CreatePart(Rect(0, 150, 100, 50), 1, "O");
            DirectDrawUtil.ZoomExtents(drw);
            Run(PastCheck("Cam2d2.CommandCloneCutting"), Pick(50, 0), Later(Pick(-60, -60)), Pick(600, 300), Key(Keys.Enter));
            EntityPart turned = All<EntityPart>(drw).Single(e => e.Extents.Left > 200);
            Assert.Same(((EntityPart)a.Data).Part, turned.Part);
            Poly2d li, lo;
            Poly2d path = turned.Part.Operations.OfType<PrepCut>().Single().Cutting(out li, out lo).ToPoly();
            path.Transform(turned.Matrix);
            Assert.Equal("225 -25 275 75", string.Join(" ", new[] { path.Extents.Left, path.Extents.Bottom, path.Extents.Right, path.Extents.Top }.Select(v => Math.Round(v, 6))));
            Assert.Equal(0, ((EntityPart)other.Data).Part.OperationsCount);
        }

        [Fact]
        public void LispPostProcessorWritesTheCutOfTheToolpath()
        {
            // The NC text of a part whose toolpath the contour cut made (a script made here).
            Drawing drw = NewCamDrawing();
            CamAPI.CreateSheet(Rect(-20, -20, 300, 150), 5, "S1");
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 200, 100), 1, "P1");
            AutoContourCut(node);
            CommandCutorder.CreateCutorderRaw(new List<LinkListNode<Entity>> { node });
            string dir = System.IO.Path.Combine(CoreAPI.PathShared, "PostProcessorFolder");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "PostProcessorFile.lsp"),
                "(defun on-rapid () (write (strcat \"G0 X\" (rts pd-X) \" Y\" (rts pd-Y))))\n" +
                "(defun on-line () (write (strcat \"G1 X\" (rts pd-X) \" Y\" (rts pd-Y))))\n");
            Material2 mat;
            Machine2 mac;
            Assert.True(CamAPI.GetMatMac(out mat, out mac));
            EntityCutOrder order;
            Assert.True(Cam2d2.PostProcess.Utils.GetCutOrder(out order, mac));
            var options = new Cam2d2.PostProcess.ProcessUserOptions();
            var post = new Cam2d2.PostProcess.PostProcessorLISP(drw, mac, mat, options);
            var pre = new Cam2d2.PostProcess.PreProcessor(new Cam2d2.PostProcess.PostProcessorSimTrans(post), new ProcessSettings(mac.ToolDiameter / 2, mac.ToolDiameter * 0.5), options);
            string error;
            Assert.True(pre.RunPostprocessor(order, out error), error);
            Assert.True(post.Result.Count(l => l.StartsWith("G1")) >= 4);
        }
    }
}
