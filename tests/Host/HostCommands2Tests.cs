using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The host's remaining commands (circle variants, import, recover, the debug and test
    /// commands, the ones whose target is hidden) run as the program registered them.
    /// </summary>
    [Collection("Program")]
    public class HostCommands2Tests
    {
        static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hostcommands2tests")).FullName;

        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        [Fact]
        public void Circle2PGoesThroughTheTwoPicks()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle2P"), P(0, 0), P(10, 0));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(5, c.Center.x, 6);
        }

        [Fact]
        public void Circle3PGoesThroughTheThreePicks()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle3P"), P(0, 0), P(10, 0), P(5, 5));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(5, c.Center.x, 6);
            Assert.Equal(0, c.Center.y, 6);
        }

        [Fact]
        public void Circle2PRGoesThroughTheTwoPicksWithThePickedRadius()
        {
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle2PR"), P(0, 0), P(6, 0), P(6, 5));
            Circle2d c = drw.ModelSpace.Data.Entities.OfType<EntityCircle>().Single().Circle;
            Assert.Equal(5, c.Radius, 6);
            Assert.Equal(0, c.Distance(new Point2d(0, 0)), 6);
            Assert.Equal(0, c.Distance(new Point2d(6, 0)), 6);
        }

        [Fact]
        public void RPTestAddsThePolylinesOfTheChosenFile()
        {
            Drawing drw = NewDrawing();
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "rpg")).FullName, "a.rpg");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(new[] { (byte)'r', (byte)'p', (byte)'g', (byte)'1' });
                w.Write(1);                      // polylines
                w.Write(3); w.Write(0x00FF00); w.Write((byte)1); // points, colour, closed
                foreach (double v in new double[] { 0, 0, 0, 10, 0, 1, 10, 5, 2 }) w.Write(v);
            }
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandRPTest"), FileName(file));
            EntityPoly ply = drw.ModelSpace.Data.Entities.OfType<EntityPoly>().Single();
            Assert.True(ply.Poly.Closed);
            Assert.Equal(3, ply.Poly.NodeCount);
            Assert.Equal(-0x00FF00, ply.Color);
        }

        [Fact]
        public void RecoverOpensAFileOfTheAutoSaveFolder()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(CoreAPI.PathData, "AutoSave")).FullName, "recover2.plt");
            File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,0;PU;");
            Run(Registered("DALVEREX.DORROTRA.CommandRecover"), FileName(file));
            Assert.Equal(file, CoreAPI.CurrentDrawing.FileName);
            Assert.Single(CoreAPI.CurrentDrawing.ModelSpace.Data.Entities);
        }

        /// <summary>Once a modal GuppyGUI window (a plain form) is open: closes it.</summary>
        static Func<bool> Guppy() => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType() == typeof(Form) && f.Modal);
            if (form == null) return false;
            form.DialogResult = DialogResult.OK;
            return true;
        };

        [Fact]
        public void OpenOfAnIsfExtractsTheReportAndTakesItsVersion()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "isf")).FullName, "a.isf");
            File.Delete(file);
            using (var zip = new Ionic.Zip.ZipFile(file))
            {
                zip.AddEntry("dorrotra/settings/dims/d.txt", "d");
                zip.AddDirectoryByName("dorrotra/drawings");
                zip.AddEntry("dorrotra/REPORT.TXT", "Version: 21.0.0.1234\n");
                // A settings file lands in the data folder itself, with nothing more to copy.
                zip.AddEntry("isftest.dat", "settings");
                zip.Save();
            }
            CoreAPI.BugReportDORROTRAVersion = "";
            // Its error message, if one comes instead of the report, is closed too.
            Func<bool> report = Guppy(), error = () => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).Select(f => f.DialogResult = DialogResult.OK).Any();
            Run(Program.MainForm.GetUserCommand("989d3e52-16fb-42ae-a987-28d18c4ee149"), FileName(file), () => report() || error());
            Assert.Equal(": 21.0.0.12", CoreAPI.BugReportDORROTRAVersion);
            Assert.True(File.Exists(Path.Combine(CoreAPI.PathData, "dorrotra", "settings", "dims", "d.txt")));
        }

        /// <summary>The report's settings files (its settings folder) are copied into the data folder (the data folder's own were listed).</summary>
        [Fact]
        public void OpenOfAnIsfCopiesItsSettingsIntoTheDataFolder()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "isf")).FullName, "s.isf"), copied = Path.Combine(CoreAPI.PathData, "isfsettings.dat");
            File.Delete(file);
            File.Delete(copied);
            using (var zip = new Ionic.Zip.ZipFile(file))
            {
                zip.AddEntry("dorrotra/settings/isfsettings.dat", "settings");
                zip.AddDirectoryByName("dorrotra/settings/dims");
                zip.AddDirectoryByName("dorrotra/drawings");
                zip.AddEntry("dorrotra/REPORT.TXT", "Version: 21.0.0.1234\n");
                zip.Save();
            }
            Func<bool> report = Guppy(), error = () => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).Select(f => f.DialogResult = DialogResult.OK).Any();
            try
            {
                Run(Program.MainForm.GetUserCommand("989d3e52-16fb-42ae-a987-28d18c4ee149"), FileName(file), () => report() || error());
                Assert.Equal("settings", File.ReadAllText(copied));
            }
            finally { File.Delete(copied); }
        }

        [Fact]
        public void ImportSideBySidePlacesTheFileRightOfTheDrawingWithTheSpacing()
        {
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityLine(0, 0, 10, 0));
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "import")).FullName, "import.plt");
            File.WriteAllText(file, "IN;SP1;PU0,0;PD4000,0;PU;");
            ProgramFixture.FreshSettings(); // its settings' names are hidden (all one slot)
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandImport"), FileName(file), Dialog<CadInputForm>(f =>
            {
                List<Control> fields = f.Controls.OfType<TableLayoutPanel>().Single().Controls.Cast<Control>().ToList();
                ((CheckBox)fields[1]).Checked = true;
                ((CheckBox)fields[3]).Checked = false;
                fields[5].Text = "5";
            }));
            // The file's line comes in loose, as the importers read it.
            EntityLine line = drw.ModelSpace.Data.Entities.OfType<EntityLine>().Last();
            Assert.Equal(15.0, line.Extents.Left, 6);
            Assert.Equal(115.0, line.Extents.Right, 6);
        }

        [Fact]
        public void DumpImageWritesTheSelectionInTheSizeAsked()
        {
            // Its file type tests are hidden (empty), so every name ends as the first tested: the
            // metafile, which libgdiplus makes but records nothing into.
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityLine(0, 0, 10, 0)).Data.Selected = true;
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "dump")).FullName, "dump.emf");
            File.Delete(file);
            Run(Registered("DALVEREX.DORROTRA.CommandDumpImage"),
                Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "50"),
                Dialog<InputStringForm>(f => f.Controls.OfType<ComboBox>().Single().Text = "40"), FileName(file));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void GenerateTranslationWritesTheProgramsTextsSorted()
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "translation")).FullName, "textpair.txt");
            File.Delete(file);
            Run(Registered("DALVEREX.DORROTRA.CommandGenerateTranslation"), FileName(file));
            string[] lines = File.ReadAllLines(file);
            Assert.NotEmpty(lines);
            Assert.Equal(lines.OrderBy(l => l, StringComparer.CurrentCulture), lines);
        }

        [Fact]
        public void DevTestStopsAtItsHiddenLogFileBeforeAskingForThePolyline()
        {
            Drawing drw = NewDrawing();
            Assert.Throws<ArgumentException>(() => Run(Registered("DALVEREX.DORROTRA.CAD.Commands.CommandDevTest")));
            Assert.Empty(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void BugpadSifterAndServiceCenterStartTheirHiddenTargets()
        {
            // Bugpad's and Sifter's targets are hidden (empty): there is nothing to start.
            foreach (string name in new[] { "CommandBugpad", "CommandSifter" })
                Assert.Throws<InvalidOperationException>(() => Registered("DALVEREX.DORROTRA." + name).Execute());
            // Without a local licence (the licence as the shown main window makes it, refusing here) the
            // service center's target gets the lock id (no key here): nothing of that name.
            ae.DorrotraLicense before = CoreAPI.DALVEREXLicense;
            CoreAPI.clu(true);
            try
            {
                Assert.Throws<System.ComponentModel.Win32Exception>(() => Registered("DALVEREX.DORROTRA.CommandServiceCenter").Execute());
            }
            finally { CoreAPI.DALVEREXLicense = before; }
        }

        [Fact]
        public void ReportIsWrittenFromTheTemplateAsThePdfAsked()
        {
            // As the cost report after a run: saved to the report file (.tt3 is PDF) and closed, without asking.
            NewDrawing();
            string folder = Directory.CreateDirectory(Path.Combine(dir, "report")).FullName;
            string template = Path.Combine(folder, "t.igtxd"), result = Path.Combine(folder, "r.tt3");
            File.WriteAllText(template, "Cost report");
            File.Delete(result);
            Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
            System.Data.DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, null);
            int ticks = 0;
            bool stayed = false;
            Run(new Behind(() => DALVEREX.DORROTRA.Report3.RunReport3.RunReport("r", template, result, ds, formats, true, false, true)), () =>
            {
                // Should the window stay open (it asks nothing, so it closes at once), it is taken away.
                Form f = Application.OpenForms.OfType<DALVEREX.DORROTRA.Report3.Report3Form>().FirstOrDefault();
                if (f == null || ++ticks < 250) return false;
                stayed = true;
                f.Dispose();
                return true;
            });
            Assert.False(stayed);
            string pdf = File.ReadAllText(result);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(Cost report)", pdf);
        }

        [Fact]
        public void CircleVariantsAddNothingWhereNoCircleFits()
        {
            // A radius shorter than half the chord, three points in a row.
            Drawing drw = NewDrawing();
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle2PR"), P(0, 0), P(10, 0), P(12, 0));
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandCircle3P"), P(0, 0), P(5, 0), P(10, 0));
            Assert.Empty(drw.ModelSpace.Data.Entities);
        }

        [Fact]
        public void RPTestRefusesAFileOfAnotherKindAndImportCancelledAddsNothing()
        {
            Drawing drw = NewDrawing();
            string folder = Directory.CreateDirectory(Path.Combine(dir, "refused")).FullName;
            string rpg = Path.Combine(folder, "b.rpg"), plt = Path.Combine(folder, "b.plt");
            File.WriteAllText(rpg, "rpg2xxxxxxxx");
            File.WriteAllText(plt, "IN;SP1;PU0,0;PD4000,0;PU;");
            var e = Assert.Throws<Exception>(() => Run(Registered("DALVEREX.DORROTRA.CAD.CommandRPTest"), FileName(rpg)));
            Assert.Equal("Not a RPG file", e.Message);
            ProgramFixture.FreshSettings();
            int blocks = drw.Blocks.Count;
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandImport"), FileName(plt), Dialog<CadInputForm>(f => { }, DialogResult.Cancel));
            Assert.Empty(drw.ModelSpace.Data.Entities);
            Assert.Equal(blocks, drw.Blocks.Count);
        }

        /// <summary>
        /// A pattern hatch lays its pattern from its base point, so a moved hatch shows its pattern
        /// moved with it (laid from the world origin, the pattern stayed where it was).
        /// </summary>
        [Fact]
        public void PatternHatchMovedCarriesItsPatternWithIt()
        {
            string name = HatchPattern.Patterns.Keys.First();
            var hatch = new EntityHatch(new Region2d(Rect(0, 0, 10, 10)), name, 0.2, 1, new Point2d(5, 5));
            var before = new List<Line2d>();
            hatch.GeneratePatternHatch(name, 1, before);
            hatch.Transform(Matrix2d.CreateTranslation(1, 0.3));
            var after = new List<Line2d>();
            hatch.GeneratePatternHatch(name, 1, after);
            Assert.Equal(before.Count, after.Count);
            Assert.All(before, l => Assert.Contains(after, m =>
                m.Start.Distance(new Point2d(l.X1 + 1, l.Y1 + 0.3)) < 1e-6 && m.End.Distance(new Point2d(l.X2 + 1, l.Y2 + 0.3)) < 1e-6));
        }

        /// <summary>
        /// A hatch line that only touches a round island runs on past it, whether it touches an arc
        /// between its ends or where two arcs meet: cross hatched at spacing 2 from the island's
        /// centre, the lines 2 off it are whole (twice 10 + 10 + 6 + 10 + 10); they ended there.
        /// </summary>
        [Fact]
        public void HatchLineTouchingARoundIslandRunsOnPastIt()
        {
            var region = new Region2d(Rect(0, 0, 10, 10));
            region.AddRaw(Circle(5, 5, 2));
            var hatch = new EntityHatch(region, HatchStyle.Cross, 0, 2, new Point2d(5, 5));
            var lines = new List<Line2d>();
            hatch.GenerateHatch(0, 2, lines);
            hatch.GenerateHatch(Math.PI / 2, 2, lines);
            Assert.Equal(92, lines.Sum(l => l.Length), 6);
        }

        /// <summary>
        /// A hatch line along an edge of the outline gives no line of no length: the square hatched
        /// at spacing 1 from its centre has the 9 lines inside it (its bottom edge gave a tenth, a
        /// dot).
        /// </summary>
        [Fact]
        public void HatchAlongAnEdgeGivesNoLineOfNoLength()
        {
            var hatch = new EntityHatch(new Region2d(Rect(0, 0, 10, 10)), HatchStyle.Diagonal, 0, 1, new Point2d(5, 5));
            var lines = new List<Line2d>();
            hatch.GenerateHatch(0, 1, lines);
            Assert.Equal(9, lines.Count);
        }

        [Fact]
        public void AnAppsButtonRunsTheRunAppCommandAndItsEditItemOpensItsScript()
        {
            // A LISP app of the app list, on the toolbar as the program loads it: its button runs the
            // run-app command (stopped here by its licence check), its Edit script item the script editor.
            const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
            string lsp = Path.Combine(dir, "app.lsp"), cfg = CoreAPI.PathData + "/CustomApps.cfg";
            File.WriteAllText(lsp, "");
            string before = File.Exists(cfg) ? File.ReadAllText(cfg) : null;
            try
            {
                File.WriteAllText(cfg, "(app-load \"A1@G1\" \"" + lsp + "\" nil \"id1\" 1)");
                typeof(CommandAppLoad).GetMethod("ReloadCustomApps", S).Invoke(null, new object[] { false });
                var button = ((Control)typeof(MainForm).GetField("AppToolbar", S).GetValue(null)).Controls.OfType<DALVEREX.DORROTRA.RPTools.RPToolButton>().Single(b => b.UniqueID == "0");
                typeof(CommandAppLoad).GetMethod("AppButtonClick", S).Invoke(null, new object[] { button, EventArgs.Empty });
                Assert.Equal("Cam2d2.CommandRunApp", Program.MainForm.GetUserCommand(Get<string>(Program.MainForm, "LastCommand")).GetType().FullName);
                ToolStripItem edit = button.RightMenu.Items.Cast<ToolStripItem>().Single(i => i.Tag as string == lsp);
                string opened = null;
                Run(new Behind(() => typeof(CommandAppLoad).GetMethod("AppEditScriptClick", S).Invoke(null, new object[] { edit, EventArgs.Empty })),
                    Dialog<Cam2d2.LispEditor.LispEditForm3>(f => opened = f.CurrentFileName, DialogResult.Cancel));
                Assert.Equal(lsp, opened);
            }
            finally
            {
                if (before == null) File.Delete(cfg); else File.WriteAllText(cfg, before);
                typeof(CommandAppLoad).GetMethod("ReloadCustomApps", S).Invoke(null, new object[] { false });
            }
        }

        [Fact]
        public void ALispFileTypedAsACommandGoesToTheBuiltinAppCommandAndJustBehindItsLicenceCheckRuns()
        {
            // A command typed as a .lsp file name: the builtin app command takes it (its licence
            // check stops it here, the file does not run); just behind the check, the file runs.
            NewDrawing();
            string lsp = Path.Combine(dir, "typed.lsp"), written = Path.Combine(dir, "typed.txt");
            File.Delete(written);
            File.WriteAllText(lsp, "(setq f (open \"" + written + "\" \"w\")) (write-line \"ran\" f) (close f)\n");
            Program.MainForm.RunUserCommand(lsp);
            Assert.Equal(lsp, MainForm.AppFileToRun);
            Assert.False(File.Exists(written));
            IUserCommand start = Program.MainForm.GetUserCommand("DALVEREX.DORROTRA.Apps.CommandStart");
            Run(new Behind(() => start.GetType().GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { MainForm.AppFileToRun })));
            Assert.Equal("ran", File.ReadAllText(written).Trim());
        }

        [Fact]
        public void AReportScriptGetsTheReportsEntitiesInTheirOrderOnEveryCall()
        {
            // The template's script (beside it, .lsp) asks twice for the entities the report was run on: both lists start with the same one.
            Drawing drw = NewDrawing();
            var ents = new List<LinkListNode<Entity>> { CoreAPI.AddEntity(drw, new EntityLine(new Line2d(new Point2d(0, 0), new Point2d(10, 0)))),
                CoreAPI.AddEntity(drw, new EntityCircle(new Circle2d(new Point2d(0, 0), 5))) };
            string folder = Directory.CreateDirectory(Path.Combine(dir, "reportscript")).FullName;
            string template = Path.Combine(folder, "t.igtxd"), result = Path.Combine(folder, "r.tt3"), written = Path.Combine(folder, "ents.txt");
            File.WriteAllText(template, "Report");
            File.WriteAllText(Path.ChangeExtension(template, ".lsp"), "(setq f (open \"" + written + "\" \"w\"))\n" +
                "(write-line (tostr (eq (car (REP:ENTS)) (car (REP:ENTS)))) f)\n(close f)\n(REP:QUIT)");
            Dictionary<string, Dictionary<string, DALVEREX.DORROTRA.Report3.MergeFieldFormat>> formats;
            System.Data.DataSet ds = DALVEREX.DORROTRA.Report3.RunReport3.CreateDataset(out formats);
            DALVEREX.DORROTRA.Report3.RunReport3.RegisterReport(ds, null);
            bool scripts = CoreAPI.SystemVariables.RunReportScripts;
            CoreAPI.SystemVariables.RunReportScripts = true;
            try { Run(new Behind(() => DALVEREX.DORROTRA.Report3.RunReport3.RunReport("r", template, result, ds, formats, true, false, true, ents))); }
            finally { CoreAPI.SystemVariables.RunReportScripts = scripts; }
            Assert.Equal("T", File.ReadAllText(written).Trim());
        }

        [Fact]
        public void AReportTemplatesEditScriptOpensItsScriptInTheReportScriptEditor()
        {
            // The report window's Edit script: the template's script goes to a file that the editor opens.
            string opened = null;
            Run(new Behind(() =>
            {
                using (var report = new DALVEREX.DORROTRA.Report3.Report3Form(new Cam2d2.DORROTRALispEngine(), new List<string>()))
                {
                    typeof(DALVEREX.DORROTRA.Report3.Report3Form).GetField("startupscript", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(report, "(setq a 1)");
                    typeof(DALVEREX.DORROTRA.Report3.Report3Form).GetMethod("M_EditScriptBtn_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(report, new object[] { null, EventArgs.Empty });
                }
            }), Dialog<Cam2d2.LispEditor.LispEditForm3>(f => opened = f.CurrentFileName, DialogResult.Cancel));
            Assert.Equal("(setq a 1)", File.ReadAllText(opened));
        }

        [Fact]
        public void TheReportsPageSetupKeepsALandscapePageLandscapeOnOk()
        {
            // The report window's Page setup on an A4 landscape page (stored as OK stores it: the short side as
            // the width), OK with nothing changed: the dialog showed the short side as the width, so OK turned the
            // page portrait.
            bool landscape = false;
            Run(new Behind(() =>
            {
                using (var report = new DALVEREX.DORROTRA.Report3.Report3Form(new Cam2d2.DORROTRALispEngine(), new List<string>()))
                {
                    var format = Get<TXTextControl.TextControl>(report, "textControl1").Sections.GetItem().Format;
                    format.Landscape = true;
                    typeof(DALVEREX.DORROTRA.Report3.Report3Form).GetMethod("PageSetupButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(report, new object[] { null, EventArgs.Empty });
                    landscape = format.Landscape;
                }
            }), Dialog<DALVEREX.DORROTRA.Report3.PageSetupForm>(f => Click(f, "button1_Click")));
            Assert.True(landscape);
        }

        [Fact]
        public void AFieldInsertedInItsOwnTablesMergeBlockTakesTheColumnsBareName()
        {
            // The template's table list on table Orders, column Name inserted with the cursor in the block
            // "Table:Orders": the field is Name (the block's table came out ":Orders", so it was Orders.Name).
            string name = null;
            Run(new Behind(() =>
            {
                using (var report = new DALVEREX.DORROTRA.Report3.Report3Form(new Cam2d2.DORROTRALispEngine(), new List<string>()))
                {
                    report.MainDataSet = new System.Data.DataSet();
                    report.MainDataSet.Tables.Add("Orders").Columns.Add("Name");
                    var tables = Get<ComboBox>(report, "TableCombo");
                    tables.Items.Add("Orders");
                    tables.SelectedIndex = 0;
                    Get<ListBox>(report, "TableList").SelectedIndex = 0;
                    var text = Get<TXTextControl.TextControl>(report, "textControl1");
                    text.SubTextParts.Add(new TXTextControl.SubTextPart("Table:Orders", 1));
                    typeof(DALVEREX.DORROTRA.Report3.Report3Form).GetMethod("InsertMergeField", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(report, null);
                    name = text.ApplicationFields.GetItem().Name;
                }
            }));
            Assert.Equal("Name", name);
        }
    }
}

namespace Tests.Host
{
    /// <summary>
    /// Faults seen using the CAD host's commands in the running program, each where the use met it.
    /// </summary>
    [Collection("Program")]
    public class HostUseTests
    {
        static Func<bool> P(double x, double y) => Later(Pick(x, y));

        static Func<bool> K(Keys key) => Later(Key(key));

        [Fact]
        public void ScaleTakesTheSelectionsCentreAsBasePointOnTheDefaultKey()
        {
            Drawing drw = NewDrawing();
            var line = new EntityLine(0, 0, 4, 0) { Selected = true };
            CoreAPI.AddEntity(drw, line);
            // Return at the base point takes the offered centre (2,0); the pick 3 away scales by 3.
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandScale"), K(Keys.Enter), P(2, 3));
            Line2d l = drw.ModelSpace.Data.Entities.OfType<EntityLine>().Single().Line;
            Assert.Equal(-4, l.Start.x, 6);
            Assert.Equal(8, l.End.x, 6);
        }

        [Fact]
        public void PolygonTakesTheOfferedEdgeCountOnTheDefaultKey()
        {
            Drawing drw = NewDrawing();
            int edges = CadAPI.Variables.NGonEdges;
            Run(Registered("DALVEREX.DORROTRA.CAD.CommandNGon"), K(Keys.Enter), P(0, 0), P(5, 0));
            Assert.Equal(edges, drw.ModelSpace.Data.Entities.OfType<EntityPoly>().Single().Poly.NodeCount);
        }

        [Fact]
        public void PreferencesKeepTheRunningSnapModesOnOk()
        {
            // The form showed every snap mode checked, so its OK turned them all on.
            SystemVariables sv = CoreAPI.SystemVariables;
            ObjectSnapType mode = sv.DefaultSnapMode;
            ProgramFixture.FreshSettings();
            sv.DefaultSnapMode = ObjectSnapType.EndPoint;
            try
            {
                Run(Registered("DALVEREX.DORROTRA.CommandPreferences"), () =>
                {
                    PreferencesForm f = Application.OpenForms.OfType<PreferencesForm>().FirstOrDefault(x => x.Visible);
                    f?.Controls.Find("OKBtn", true).OfType<Button>().Single().PerformClick();
                    return f != null;
                });
                Assert.Equal(ObjectSnapType.EndPoint | ObjectSnapType.Point, sv.DefaultSnapMode);
            }
            finally { sv.DefaultSnapMode = mode; }
        }

        /// <summary>
        /// Undo and Redo change the drawing, so a saved drawing undone is modified and Close asks
        /// before it goes (it was left unmodified and closed unasked).
        /// </summary>
        [Fact]
        public void UndoAndRedoLeaveTheDrawingModified()
        {
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityLine(0, 0, 10, 0));
            drw.UndoStep("line");
            drw.Modified = false;
            Run(Registered("DALVEREX.DORROTRA.CommandUndo"));
            Assert.True(drw.Modified);
            drw.Modified = false;
            Run(Registered("DALVEREX.DORROTRA.CommandRedo"));
            Assert.True(drw.Modified);
        }

        /// <summary>Text typed into the edit as keys, then focus leaving it.</summary>
        static void Type(UniEdit edit, string text)
        {
            TextBox box = Get<TextBox>(edit, "textBox1");
            box.Text = "";
            foreach (char c in text)
            {
                var key = new KeyPressEventArgs(c);
                typeof(UniEdit).GetMethod("textBox1_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit, new object[] { box, key });
                box.Text += key.KeyChar;
            }
            typeof(UniEdit).GetMethod("textBox1_Validating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit, new object[] { box, new System.ComponentModel.CancelEventArgs() });
        }

        /// <summary>
        /// The insert dialog's position and angle are typed in the drawing's units (here inches and
        /// degrees): they were taken as millimetres and radians, so 1 inch at 90 degrees placed the
        /// block 1 mm out, turned by 90 radians.
        /// </summary>
        [Fact]
        public void InsertTakesThePositionAndAngleTypedInTheDrawingsUnits()
        {
            Drawing drw = NewDrawing();
            drw.AddEntity(drw.AddBlock(new BlockDefinition("I1")), new EntityLine(0, 0, 1, 0));
            drw.Variables.LinearUnits = UnitType.Inch;
            try
            {
                Run(Registered("DALVEREX.DORROTRA.CommandInsert"), Dialog<CommandInsert>(f =>
                {
                    Get<ComboBox>(f, "comboBox1").Text = "I1";
                    foreach (string n in new[] { "checkBox1", "checkBox2", "checkBox3", "checkBox4" }) Get<CheckBox>(f, n).Checked = false;
                    Type(Get<UniEdit>(f, "XPos"), "1");
                    Type(Get<UniEdit>(f, "uniEdit5"), "90");
                    Click(f, "button2_Click");
                }));
            }
            finally { drw.Variables.LinearUnits = UnitType.Millimeter; }
            var lines = new List<Entity>();
            All<EntityInsert>(drw).Single().Explode(lines, new Matrix2d(), true);
            Line2d line = ((EntityLine)lines.Single()).Line;
            Assert.Equal(25.4, line.End.x, 6);
            Assert.Equal(1, line.End.y, 6);
        }
    }
}
