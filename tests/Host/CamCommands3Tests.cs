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
    /// The CAM commands B..G as the program runs them: each command's Execute given its picks,
    /// keys and dialogs; where a licence check stands first, its step just behind the check is
    /// run the same way.
    /// </summary>
    [Collection("Program")]
    public class CamCommands3Tests
    {
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "camcommands3tests")).FullName;

        static IUserCommand Command(string name) => Registered("Cam2d2." + name);

        static LinkListNode<Entity> Part(Poly2d outline, string name = "P1") => CamAPI.CreatePart(outline, 1, name);

        /// <summary>
        /// Types a number as a user would at the active input: its first key opens the number
        /// box, which then gets the whole text and OK.
        /// </summary>
        static IEnumerable<Func<bool>> Number(string text)
        {
            yield return Later(KeyPress(text[0]));
            yield return Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().First().Text = text);
        }

        [Fact]
        public void CyvariaTestMarksTheCentreOfTheSelectedPolysWithARedCircle()
        {
            Drawing drw = NewCamDrawing();
            CoreAPI.AddEntity(drw, new EntityPoly(Rect(0, 0, 20, 10)));
            Run(Command("CommandCyvariaTest"), Pick(0, 5), Key(Keys.Enter));
            EntityCircle mark = All<EntityCircle>(drw).Single();
            Assert.Equal(10, mark.Circle.Center.x, 6);
            Assert.Equal(5, mark.Circle.Center.y, 6);
            Assert.Equal(2, mark.Circle.Radius, 6);
        }

        [Fact]
        public void DockedBrowserPutsABrowserOfTheDrawingInTheDockPanel()
        {
            NewCamDrawing();
            Run(Command("CommandDockedBrowser"));
            DockedBrowser browser = CommandDockedBrowser.dockbrowser;
            try
            {
                Assert.Contains(browser, CoreAPI.DockPanel().Controls.Cast<Control>());
            }
            finally
            {
                // The window is not shown here, so the panel never reads as visible and a second run
                // would not close it: it is closed as that run would.
                CoreAPI.DockPanel().Controls.Remove(browser);
                browser.End();
                browser.Dispose();
                CommandDockedBrowser.dockbrowser = null;
            }
        }

        [Fact]
        public void BugReportRestoreClearsTheSupportPath()
        {
            NewCamDrawing();
            CoreAPI.BugReportPath = dir;
            Run(Command("CommandBugReportRestore"));
            Assert.Equal("", CoreAPI.BugReportPath);
        }

        [Fact]
        public void RunBugReportInstallsThePackageAndSetsTheSupportPathAndAZipWithoutItResetsIt()
        {
            NewCamDrawing();
            string zip = Path.Combine(dir, "package.zip"), bad = Path.Combine(dir, "nopackage.zip");
            using (var z = new Ionic.Zip.ZipFile()) { z.AddEntry("bugreportfolder/report.txt", "r"); z.AddDirectoryByName("bugreportfoldercfg"); z.Save(zip); }
            using (var z = new Ionic.Zip.ZipFile()) { z.AddEntry("nopackage/report.txt", "r"); z.Save(bad); }
            // The module's language table is not here and the filter's key is no filter: the row it holds.
            var table = (Dictionary<string, string>)typeof(Translator).GetField("ltfdict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            table["openfiledialog_filterzipfile"] = "Zip|*.zip";
            IUserCommand command = Program.MainForm.GetUserCommand("commandrunbugreport_id");
            string installed;
            try
            {
                Run(command, FileName(zip));
                installed = CoreAPI.BugReportPath;
                Assert.True(File.Exists(installed + "/report.txt"));
                Run(command, FileName(bad));
            }
            finally { table.Remove("openfiledialog_filterzipfile"); }
            Assert.Equal(CoreAPI.PathData + "bugreportfolder", installed);
            Assert.Equal("", CoreAPI.BugReportPath);
        }

        [Fact]
        public void RunBugReportInstallsThePackageAgainAndKeepsTheDataFoldersFiles()
        {
            // The files the command saves and puts back: its pattern's key itself here, one file
            // of that name. Installed twice: both runs set the support path, the file stays as it was.
            NewCamDrawing();
            string zip = Path.Combine(dir, "package2.zip"), kept = CoreAPI.PathData + "allfetchpath";
            using (var z = new Ionic.Zip.ZipFile()) { z.AddEntry("bugreportfolder/report.txt", "r"); z.AddDirectoryByName("bugreportfoldercfg"); z.Save(zip); }
            var table = (Dictionary<string, string>)typeof(Translator).GetField("ltfdict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            table["openfiledialog_filterzipfile"] = "Zip|*.zip";
            IUserCommand command = Program.MainForm.GetUserCommand("commandrunbugreport_id");
            File.WriteAllText(kept, "settings");
            try
            {
                Run(command, FileName(zip));
                Assert.Equal(CoreAPI.PathData + "bugreportfolder", CoreAPI.BugReportPath);
                Run(command, FileName(zip));
                Assert.Equal(CoreAPI.PathData + "bugreportfolder", CoreAPI.BugReportPath);
                Assert.Equal("settings", File.ReadAllText(kept));
            }
            finally
            {
                table.Remove("openfiledialog_filterzipfile");
                File.Delete(kept);
                File.Delete(kept + "oldpath");
                CoreAPI.BugReportPath = "";
            }
        }

        static int EditorRuns(string command, string file, params bool[] run)
        {
            MainForm.SetAppToRun(file, "app");
            int opened = 0;
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                Run(Command(command), run.Select(r => Dialog<Cam2d2.LispEditor.LispEditForm3>(f => { opened++; f.Run = r; }, DialogResult.Cancel)).ToArray());
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            return opened;
        }

        [Fact]
        public void EditAppScriptReopensTheEditorAfterEachRunUntilClosedWithoutRun()
        {
            NewCamDrawing();
            string file = Path.Combine(dir, "app.lsp");
            File.WriteAllText(file, "(");
            Assert.Equal(2, EditorRuns("CommandEditAppScript", file, true, false));
        }

        [Fact]
        public void EditAppScriptReopensWithTheErrorLineInTheStatusBar()
        {
            NewCamDrawing();
            string file = Path.Combine(dir, "err.lsp");
            File.WriteAllText(file, "(setq a 1)\r\n(setq b 2)\r\n(undefined-fn 3)\r\n");
            MainForm.SetAppToRun(file, "app");
            string cwd = Directory.GetCurrentDirectory(), status = null;
            try
            {
                Run(Command("CommandEditAppScript"), Dialog<Cam2d2.LispEditor.LispEditForm3>(f => f.Run = true, DialogResult.Cancel),
                    Dialog<Cam2d2.LispEditor.LispEditForm3>(f => { f.UpdateStatusBar(); status = f.Controls.Find("statusStrip1", true).OfType<StatusStrip>().Single().Items[0].Text; }, DialogResult.Cancel));
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            // The error is the call on the third line, at its first column.
            Assert.Equal("1 : 3", status);
        }

        [Fact]
        public void APostStringErrorOpensTheEditorAtTheFailingForm()
        {
            NewCamDrawing();
            string file = Path.Combine(dir, "prep.lsp");
            string src = "(setq a 1)\r\n(undefined-fn 3)";
            File.WriteAllText(file, src);
            Cam2d2.CamAPI.GetMatMacOrDefault(out Cam2d2.Material2 mat, out Cam2d2.Machine2 mac);
            Assert.False(new Cam2d2.NCLisp2(null, null, mac, mat, null, null, 0).DoLispStringWithEditor(src, file));
            MainForm.SetAppToRun(file, "app");
            string cwd = Directory.GetCurrentDirectory(), status = null;
            try
            {
                Run(Command("CommandEditAppScript"), Dialog<Cam2d2.LispEditor.LispEditForm3>(f => { f.UpdateStatusBar(); status = f.Controls.Find("statusStrip1", true).OfType<StatusStrip>().Single().Items[0].Text; }, DialogResult.Cancel));
            }
            finally { Directory.SetCurrentDirectory(cwd); }
            // The undefined call starts the second line.
            Assert.Equal("1 : 2", status);
        }

        [Theory]
        [InlineData("CommandEditReportScript")]
        [InlineData("CommandEditLeadScript")]
        public void EditScriptCreatesTheMissingScriptAndOpensItInTheEditor(string command)
        {
            NewCamDrawing();
            string file = Path.Combine(dir, command + ".lsp");
            File.Delete(file);
            Assert.Equal(1, EditorRuns(command, file, false));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void EtchMakesAZigZagVoidPartOverThePickedImage()
        {
            Drawing drw = NewCamDrawing();
            var bmp = new System.Drawing.Bitmap(10, 10);
            EntityImage image = new EntityImage(bmp, 0, 0, 0, 1, 1);
            CoreAPI.AddEntity(drw, image);
            // Picked on its frame (a picture is hit by its outline): a pick at its middle (5, 5) reached the
            // frame only while the view was small enough for the pick box to take in the whole image.
            Run(Command("CommandEtch"), new[] { Pick(5, 0) }.Concat(Number("50")).Concat(Number("200")).Concat(Number("48")).ToArray());
            EntityPart part = All<EntityPart>(drw).Single();
            Assert.True(part.Part.Part.VoidPart);
            Assert.Equal(1, part.Part.OperationsCount);
            Assert.True(image.Z < part.Z);
        }

        [Fact]
        public void EtchCancelledAtTheImagePickMakesNothing()
        {
            Drawing drw = NewCamDrawing();
            Run(Command("CommandEtch"), Key(Keys.Escape));
            Assert.Empty(All<EntityPart>(drw));
        }

        [Fact]
        public void FormulaLabOpensItsDialogForAPartWithOperations()
        {
            Drawing drw = NewCamDrawing();
            EntityPart part = (EntityPart)Part(Rect(0, 0, 100, 50)).Data;
            part.Part.OperationsAdd(new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            bool opened = false;
            Run(Command("CommandFormulaLab"), Pick(0, 25), Dialog<FormulaLabForm>(f => opened = true));
            Assert.True(opened);
        }

        [Fact]
        public void BridgesEndsAtItsPanelAsTheActionIdsAreHidden()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            int shown = 0;
            Run(Command("CommandBridges2"), Dialog<Bridges2Form>(f => { shown++; f.Command = ""; }));
            Assert.Equal(1, shown);
            Assert.Single(drw.ModelSpace.Data.Entities);
        }

        /// <summary>
        /// What the panel's automatic action runs (its id is hidden, so the panel never gives it):
        /// the parts' outlines are picked and each cluster of them is bridged into one cut part.
        /// </summary>
        [Fact]
        public void BridgesAutomaticJoinsThePickedOutlinesIntoOneCutPart()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50));
            Part(Rect(104, 0, 100, 50), "P2");
            var cmd = (CommandBridges2)Command("CommandBridges2");
            Func<string, object[], object> call = (name, args) => typeof(CommandBridges2).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, args);
            typeof(CommandBridges2).GetField("mac", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cmd, CamAPI.Variables.Mac2);
            Run(new Behind(() =>
            {
                var geoms = call("ComputeGeometries", new object[] { Compensation.Off });
                call("SplitToClusters", new[] { geoms, false });
                var clusters = (System.Collections.IDictionary)call("SplitGeometriesToClusters", new[] { call("SelectGeometries", new[] { geoms }), true });
                foreach (System.Collections.DictionaryEntry c in clusters)
                    call("AppendMulti", new[] { c.Key, c.Value, null, 5.0, Compensation.Off, new Lead(), false, 0, 0 });
            }), Pick(50, 0), Pick(150, 0), Key(Keys.Enter));
            List<EntityPart> parts = All<EntityPart>(drw);
            Assert.Equal(3, parts.Count);
            Assert.True(parts[2].Part.OperationsCount > 0);
            Assert.Equal(204, parts[2].Part.Part.Geometry[0].Extents.Width, 6);
            Assert.Equal(10020, Math.Abs(parts[2].Part.Part.Geometry[0].ToPoly().Area), 3);
        }

        [Fact]
        public void CamChecksRefuseWithoutALicence()
        {
            Drawing drw = NewCamDrawing();
            Part(Rect(0, 0, 100, 50)).Data.Selected = true;
            bool asked = false;
            Func<bool> noted = () =>
            {
                EventSink sink = Program.MainForm.ActiveEventSink;
                if (sink == null || sink.GetType().Name == "InputRoot") return false;
                asked = true;
                return true;
            };
            foreach (string name in new[] { "CommandCutBevel2", "CommandCutBevel2OLD", "CommandGlideBump" })
                Run(Command(name), noted);
            Assert.False(asked);
            Assert.Equal(0, All<EntityPart>(drw).Single().Part.OperationsCount);
        }

        [Fact]
        public void BreakToolpathSplitsTheVoidPartAtThePickedRapid()
        {
            Drawing drw = NewCamDrawing();
            var def = new PartDef();
            def.VoidPart = true;
            def.Geometry.Add(new PartPoly(Rect(0, 0, 10, 10)));
            def.Geometry.Add(new PartPoly(Rect(20, 0, 10, 10)));
            var inst = new PartInstance(def);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0, 1, new Lead(), Compensation.Off, ""));
            var rapid = new PrepRapid(def);
            rapid.Points.Add(new Point2d(10, 0));
            inst.OperationsAdd(rapid);
            inst.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 1, 0, 1, new Lead(), Compensation.Off, ""));
            CoreAPI.AddEntity(drw, new EntityPart(inst, new Matrix2d()));
            // The command looks for the rapid in the pick box under the mouse: the mouse is at the pick.
            DALVEREX.DORROTRA.Program.MainForm.MouseWorldPos = new Point2d(5, 0);
            Run(Command("CommandBreakToolpath"), Pick(5, 0));
            List<EntityPart> parts = All<EntityPart>(drw);
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal(1, p.Part.OperationsCount));
            Assert.Equal(100, parts[0].Part.Part.Geometry[0].ToPoly().Area, 6);
        }

        [Fact]
        public void DisconnectAllGivesEachOperationItsOwnVoidPartWithItsGeometry()
        {
            // A cut on the outline, a rapid and a cut on a 5 by 5 other object: three void parts,
            // the rapid's with no geometry, the last with the square as its other object. The
            // rapid (index -1) threw, and the other object's cut took the outline.
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = Part(Rect(0, 0, 100, 50));
            var ep = (EntityPart)node.Data;
            PartDef def = ep.Part.Part;
            def.OtherObjects.Add(new PartPoly(Rect(10, 10, 5, 5)));
            ep.Part.OperationsAdd(new PrepCut(def, CuttingSource.Contour, 0, 0, 4, new Lead(), Compensation.Off, ""));
            var rapid = new PrepRapid(def);
            rapid.Points.Add(new Point2d(50, 80));
            ep.Part.OperationsAdd(rapid);
            ep.Part.OperationsAdd(new PrepCut(def, CuttingSource.OtherObject, 0, 0, 4, new Lead(), Compensation.Off, ""));
            CommandDisconnectToolpath.Apply(new List<LinkListNode<Entity>> { node }, true);
            List<EntityPart> voids = All<EntityPart>(drw).Where(p => p.Part.Part.VoidPart).ToList();
            Assert.Equal(new[] { 1, 0, 0 }, voids.Select(p => p.Part.Part.Geometry.Count));
            Assert.Equal(25, voids[2].Part.Part.OtherObjects.Single().ToPoly().Area, 6);
            Assert.Equal(0, voids[2].Part.OperationsGet(0).Index);
        }

        [Fact]
        public void EditPartStopsAtItsLicenceCheckAfterThePick()
        {
            Drawing drw = NewCamDrawing();
            EntityPart part = (EntityPart)Part(Rect(0, 0, 100, 50)).Data;
            Run(Command("CommandEditPart"), Pick(0, 25));
            Assert.Empty(Application.OpenForms.OfType<EditPartForm>());
            Assert.Same(part, All<EntityPart>(drw).Single());
        }

        [Fact]
        public void EditPartRapidInsertsThePickedWayBeforeTheChosenCut()
        {
            // Past the licence check: the form's Rapid on the second cut of a part placed at (200, 0).
            Drawing drw = NewCamDrawing();
            var outline = new Region2d { Rect(0, 0, 100, 50), Circle(50, 25, 10) };
            var def = new PartDef(outline.NormalizeSplit()[0], "P1", 1, 0, 0);
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(def, Matrix2d.CreateTranslation(200, 0)));
            var part = (EntityPart)node.Data;
            foreach (int i in new[] { 1, 0 })
                part.Part.OperationsAdd(new PrepCut(def, CuttingSource.Contour, i, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Cutting"));
            var cmd = new CommandEditPart();
            var shared = new CommandEditPart.SharedVariables { EditedPart = part, entity = node, SelectedGroup = 1 };
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(CommandEditPart).GetField("shared", any).SetValue(cmd, shared);
            ProgramFixture.FreshSettings();
            using (var form = new EditPartForm(shared, drw))
            {
                form.Show();
                // A way point above the part, then Enter: the rapid runs from the hole's end over it to the outline's start.
                Run(new Behind(() => typeof(CommandEditPart).GetMethod("DefineRapid", any).Invoke(cmd, new object[] { form })), Pick(250, 80), Key(Keys.Enter));
            }
            var rapid = (PrepRapid)shared.EditedPart.Part.OperationsGet(1);
            Assert.Equal(3, shared.EditedPart.Part.OperationsCount);
            // Kept in the part's own coordinates.
            Assert.Equal(1, rapid.Points.NodeCount);
            Assert.Equal(50, rapid.Points[0].x, 6);
            Assert.Equal(80, rapid.Points[0].y, 6);
        }

        [Fact]
        public void EditPartDeltaAndQualityEditedOnAPointLeaveTheCutAsItIs()
        {
            // The cut shown, then the point: its tool diameter delta and its quality tick change
            // no cut (both were written to the point as to a cut, and threw).
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = Part(Rect(0, 0, 100, 50));
            var part = (EntityPart)node.Data;
            part.Part.OperationsClear();
            part.Part.OperationsAdd(new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Cutting"));
            part.Part.OperationsAdd(new PrepPoint(part.Part.Part) { Pos = new Point2d(50, 25) });
            var shared = new CommandEditPart.SharedVariables { EditedPart = part, entity = node };
            ProgramFixture.FreshSettings();
            using (var form = new EditPartForm(shared, drw))
            {
                form.Show();
                form.GroupList.SelectedIndex = 0;
                form.GroupList.SelectedIndex = 1;
                Get<UniEdit>(form, "DeltaToolDiam").Value = 0.5;
                Click(form, "DeltaToolDiam_Validated");
                Get<CheckBox>(form, "UseQuality").Checked = true;
            }
            PrepCut cut = shared.EditedPart.Part.Operations.OfType<PrepCut>().Single();
            Assert.Equal(0, cut.DeltaKerf);
            Assert.Equal(Quality.None, cut.QualityOverride);
        }

        [Fact]
        public void EditPartRapidBeforeTheChosenCutTakesTheNewWayFromTheZeroPoint()
        {
            // Past the licence check: the form's Rapid on the cut that a rapid leads to, first in a part placed at (200, 0).
            Drawing drw = NewCamDrawing();
            LinkListNode<Entity> node = drw.AddEntity(new EntityPart(new PartDef(new Region2d { Rect(0, 0, 100, 50) }, "P1", 1, 0, 0), Matrix2d.CreateTranslation(200, 0)));
            var part = (EntityPart)node.Data;
            var old = new PrepRapid(part.Part.Part);
            old.Points.Add(new Point2d(50, 80));
            part.Part.OperationsAdd(old);
            part.Part.OperationsAdd(new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Cutting"));
            var cmd = new CommandEditPart();
            var shared = new CommandEditPart.SharedVariables { EditedPart = part, entity = node, SelectedGroup = 1 };
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(CommandEditPart).GetField("shared", any).SetValue(cmd, shared);
            Point2d from = null;
            ProgramFixture.FreshSettings();
            using (var form = new EditPartForm(shared, drw))
            {
                form.Show();
                Func<bool> pick = Pick(240, 90);
                Run(new Behind(() => typeof(CommandEditPart).GetMethod("DefineRapid", any).Invoke(cmd, new object[] { form })),
                    () => { from = new Point2d(drw.Variables.LastPoint); return pick(); }, Key(Keys.Enter));
            }
            // The way starts at the part's zero point (its corner, at 200, 0), and replaces the rapid's.
            Assert.Equal(200, from.x, 6);
            Assert.Equal(0, from.y, 6);
            Assert.Equal(2, shared.EditedPart.Part.OperationsCount);
            Poly2d way = ((PrepRapid)shared.EditedPart.Part.OperationsGet(0)).Points;
            Assert.Equal(1, way.NodeCount);
            Assert.Equal(40, way[0].x, 6);
            Assert.Equal(90, way[0].y, 6);
        }

        /// <summary>
        /// A 100 x 50 part in the corner of a 300 x 200 sheet, tool diameter 1: the locked sheet is
        /// one outline, the sheet less the grown part's 101 x 51 on it (the grown part crossed the
        /// outline as a hole: the area came out negative).
        /// </summary>
        [Fact]
        public void LockSheetCutsAPartAtTheSheetsEdgeOutOfItsOutline()
        {
            NewCamDrawing();
            var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 300, 200), 0, "S1").Data;
            Part(Rect(0, 0, 100, 50));
            EntitySheet locked = CommandLockSheet.Lock(sheet, true);
            Assert.Single(locked.Geometry.Polys);
            Assert.Equal(300 * 200 - 101 * 51, locked.Geometry.Area, 0);
        }

        /// <summary>
        /// Create sheet on a selected sheet edits it: a sheet of 4 keeps its quantity, which the
        /// dialog does not offer (OK stored 1).
        /// </summary>
        [Fact]
        public void EditingASheetKeepsItsQuantity()
        {
            Drawing drw = NewCamDrawing();
            ProgramFixture.FreshSettings();
            Entity sheet = CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1").Data;
            ((EntitySheet)sheet).Quantity = 4;
            sheet.Selected = true;
            Run(Command("CommandCreateSheet"), Dialog<CreateSheetForm>(f => Click(f, "button1_Click")));
            Assert.Equal(4, All<EntitySheet>(drw).Single().Quantity);
        }

        /// <summary>
        /// The cost of two parts with contour cuts, the tile window answered OK: the post-processor
        /// writes its preparation file with both parts (the hidden texts it searched for with a
        /// text replace were empty, and it threw before writing). The file's brackets and command
        /// names are hidden texts as well, so the LISP engine refuses it and the cost window stays closed.
        /// </summary>
        [Fact]
        public void CostEstimateWritesThePostProcessorsPreparationFileOfTheSelectedParts()
        {
            NewCamDrawing();
            CamAPI.Variables.Mac2.Name = "M";
            foreach (string name in new[] { "", "M" })
                using (var config = new UserConfig(name)) config.Clear();
            foreach (LinkListNode<Entity> node in new[] { Part(Rect(0, 0, 100, 50)), Part(Rect(200, 0, 100, 50), "P2") })
            {
                var part = (EntityPart)node.Data;
                part.Part.OperationsAdd(new PrepCut(part.Part.Part, CuttingSource.Contour, 0, 0, 1, new Lead("L", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct), Compensation.Off, "Cutting"));
            }
            ProcessForm2.CachedProcessSettings = null;
            bool shown = false;
            try
            {
                Run(Command("CommandCostEstimate"), Pick(0, 25), Pick(200, 25), Key(Keys.Enter), Dialog<TileFixtureForm>(f => { }), Dialog<CostEstimateForm>(f => shown = true));
                string prep = ProcessForm2.CachedProcessSettings.PreparationFile;
                Assert.Contains("\0P1\0", prep);
                Assert.Contains("\0P2\0", prep);
                Assert.False(shown);
            }
            finally { ProcessForm2.CachedProcessSettings = null; }
        }

        /// <summary>
        /// The waterjet feed plan of a 100 x 50 rectangle cut with the tool on the left (radius 1,
        /// feeds 200 to 1000 in 4 steps over 40): the first edge loses one radius at its far corner
        /// and ramps up and down like the opposite edge (its corner loss was taken from the last
        /// edge, whose offset crosses it at its start: 99, so it stayed at 200).
        /// </summary>
        [Fact]
        public void WaterjetFeedsRampOnTheFirstEdgeOfACompensatedOutline()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.WATER;
            mac.SpeedMaxCutting = 100000;
            mac.SpeedMinCutting = mac.MaxToolDiameter = mac.ToolDiameter = 0;
            mac.InternalToolCompensationI = 1;
            MaterialThickness t = mat.SelectedThickness;
            t.WaterHighSpeed = 1000;
            t.WaterLowSpeed = 200;
            t.WaterSteps = 4;
            t.WaterAccDist = t.WaterDecDist = 40;
            var first = Abrasive2.Calculate(new PartPoly(Rect(0, 0, 100, 50)), Side.Left, 1, mat, mac, false, BevelMode.None, false, Quality.None, false)
                .Where(r => r.Original == 0).ToList();
            Assert.Equal(new double[] { 200, 400, 600, 800, 1000, 800, 600, 400, 200 }, first.Select(r => r.Feed));
            Assert.Equal(59, first[4].Seg.End.x, 6);
        }

        /// <summary>
        /// The speeds dialog of a waterjet card whose taper is the fixed angle 10 degrees shows
        /// that angle as its TAC (the taper is the kerf's width difference, 2 t tan 10: each side
        /// leans by half of it; half the arctangent of the whole gave 9.71).
        /// </summary>
        [Fact]
        public void SpeedsDialogShowsTheCardsFixedTaperAngle()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            Material2 mat = CamAPI.Variables.Mat2;
            mac.Type = MachineType.AWJ;
            mac.ClampTAC = false;
            mat.SelectedThickness.AWJFixedTAC = true;
            mat.SelectedThickness.AWJFixedTACAngle = 10;
            double shown = double.NaN;
            Run(new Behind(() => EditSpeedsForm.Apply(mat, mac, true)), Dialog<EditSpeedsForm>(f => shown = Get<UniEdit>(f, "XRoughTAC").Value, DialogResult.Cancel));
            Assert.Equal(10, shown, 6);
        }

        /// <summary>
        /// The taper angle dialog for a card of no thickness: a bottom width 2 under the top gives
        /// no angle (its guard set 0 and went on to divide by the thickness: 90 degrees).
        /// </summary>
        [Fact]
        public void TaperAngleDialogGivesNoAngleForNoThickness()
        {
            NewCamDrawing();
            double tac = 5;
            Run(new Behind(() => TACAngleForm.Apply(0, ref tac)), Dialog<TACAngleForm>(f =>
            {
                Get<UniEdit>(f, "B").Value = 98;
                Click(f, "B_Validated");
                Click(f, "button1_Click");
            }));
            Assert.Equal(0, tac);
        }

        /// <summary>
        /// The feed planner's centripetal cap on an arc of radius 10 (acceleration 1: v = sqrt(3600 r)):
        /// with the tool (radius 5) on the right of a clockwise arc it runs inside, on radius 5; with no
        /// compensation it runs on the arc (both took radius 15: 232.4).
        /// </summary>
        [Fact]
        public void FeedPlannerCapsAnArcByTheRadiusTheToolRuns()
        {
            NewCamDrawing();
            Machine2 mac = CamAPI.Variables.Mac2;
            mac.Type = MachineType.WATER;
            mac.EnableCentripetal = true;
            mac.CentripetalAcceleration = 1;
            mac.SpeedMaxCutting = 100000;
            double t = CamAPI.Variables.Mat2.Thickness;
            foreach (var (comp, radius) in new[] { (Compensation.ToolOnRight, 5.0), (Compensation.Off, 10.0) })
            {
                var pts = new[] { new Point3d(-50, 0, t), new Point3d(0, 0, t), new Point3d(20, 0, t), new Point3d(70, 0, t) }
                    .Select(p => new PrepCut3d.Point3DVec(p, new Vector3d(0, 0, -t), Quality.Medium)).ToList();
                pts[1].ArcPos = new Point3d(10, 10, t); // clockwise round (10, 0)
                var res = FormulaLabForm.PlanFeeds3(pts, comp, false, false, false, false, 0.1, 0, null, 0, 0.1, false, 5);
                Assert.Equal(Math.Sqrt(3600 * radius), res.Where(p => p.Position.y > 0.05).Max(p => p.Feed), 6);
            }
        }

        /// <summary>
        /// The cut order's Resort by sortidx, as its window runs it, on 2 x 2 parts A, B, ... at the
        /// given bottom-left corners: the part names in the new order.
        /// </summary>
        static string ResortedNames(int sortidx, params double[] corners)
        {
            NewCamDrawing();
            var parts = new List<LinkListNode<Entity>>();
            for (int i = 0; i < corners.Length; i += 2)
                parts.Add(Part(Rect(corners[i], corners[i + 1], 2, 2), ((char)('A' + i / 2)).ToString()));
            LinkListNode<Entity> node = CommandCutorder.CreateCutorderRaw(parts);
            var cmd = new CommandCutorder { cutorder = (EntityCutOrder)node.Data };
            foreach (var f in new Dictionary<string, object> { { "node", node }, { "mac", CamAPI.Variables.Mac2 } })
                typeof(CommandCutorder).GetField(f.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cmd, f.Value);
            typeof(CommandCutorder).GetMethod("Resort", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[] { sortidx });
            return string.Concat(cmd.cutorder.Nodes.Where(n => n.Part != null).Select(n => n.Part.Part.Part.Name));
        }

        [Fact]
        public void CutOrderBottomToTopKeepsTheRowHeightFromTheRowsFirstPart()
        {
            // Row height 3: C, 4 above A where the row starts, opens the next row, so D (at 0) is cut before it.
            Assert.Equal("ABDC", ResortedNames(7, 0, 0, 10, 2, 20, 4, 30, 0));
        }

        [Fact]
        public void CutOrderTopToBottomStartsAtTheTopLeft()
        {
            Assert.Equal("CDBA", ResortedNames(8, 0, 0, 50, 0, 0, 50, 50, 50));
        }
    }
}
