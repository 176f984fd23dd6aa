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
        const string NewId = "873639c9-3772-4fc5-8f34-49c12dff789b";

        static Drawing NewCamDrawing()
        {
            Program.MainForm.GetUserCommand(NewId).Execute();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return CoreAPI.CurrentDrawing;
        }

        /// <summary>The command of that Cam2d2 class as the program registered it, else a new one.</summary>
        static IUserCommand Command(string name)
        {
            Type type = typeof(CamAPI).Assembly.GetType("Cam2d2." + name);
            var commands = (Dictionary<string, IUserCommand>)typeof(MainForm).GetField("usercommands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Program.MainForm);
            return commands.Values.FirstOrDefault(c => c.GetType() == type) ?? (IUserCommand)System.Activator.CreateInstance(type, true);
        }

        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>What the form's button with that click handler does.</summary>
        static void Click(Form f, string handler) => f.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });

        static Poly2d Rect(double x, double y, double w, double h)
        {
            var pl = new Poly2d();
            pl.Add(new Point2d(x, y));
            pl.Add(new Point2d(x + w, y));
            pl.Add(new Point2d(x + w, y + h));
            pl.Add(new Point2d(x, y + h));
            pl.Closed = true;
            return pl;
        }

        static List<T> All<T>(Drawing drw) => drw.ModelSpace.Data.Entities.OfType<T>().ToList();

        /// <summary>
        /// Many setting names (and the program's settings group) are hidden strings (empty), so those
        /// settings share one slot that any of them may have filled with a value of another type: a
        /// run that reads them starts from a fresh user's settings (the contour cut form's settings
        /// go under the machine's name).
        /// </summary>
        static void FreshSettings()
        {
            CamAPI.Variables.Mac2.Name = "M";
            foreach (string name in new[] { "", "M" })
                using (var config = new UserConfig(name)) config.Clear();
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
                // Geometry optimization is left off: with the kernel's offset and union it leaves no outline.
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
    }
}
