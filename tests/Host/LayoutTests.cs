using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>The forms whose layout resources are in the sources, as their designer code builds them.</summary>
    [Collection("Program")]
    public class LayoutTests
    {
        static readonly string[] Forms =
        {
            "Cam2d2.CreatePartForm", "Cam2d2.CuttingParametersForm", "DALVEREX.DORROTRA.CommandPlotPDF2",
            "DALVEREX.DORROTRA.LayerForm", "DALVEREX.DORROTRA.CommandInsert", "Cam2d2.MicroJointForm", "Cam2d2.CutoffForm",
            "DALVEREX.DORROTRA.GridForm", "DALVEREX.DORROTRA.CAD.HatchForm", "Cam2d2.UserVariablesForm", "Cam2d2.StandardSheetForm",
            "Cam2d2.EnterStandardSheetForm", "Cam2d2.StartRapidsForm", "Cam2d2.LoopsForm", "Cam2d2.TileCutForm",
            "DALVEREX.DORROTRA.CAD.AttDefForm", "Cam2d2.QuickTiltForm", "DALVEREX.DORROTRA.LineTypeForm",
            "DALVEREX.DORROTRA.LineWeightForm", "DALVEREX.DORROTRA.EditAttributesForm", "DORROTRA.ParamShape.EditShapeForm",
            "Cam2d2.TACCalculatorForm", "Cam2d2.PartBrowserForm",
            "Cam2d2.MethodForm",
            "DALVEREX.DORROTRA.DumpImage2Form", "DALVEREX.DORROTRA.CAD.ArrayForm", "DALVEREX.DORROTRA.PlotStyleForm", "DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerForm", "DALVEREX.DORROTRA.SignMaker.FontTracer.FontTracerForm",
            "Cam2d2.CommonCutlineForm", "Cam2d2.ContourCutForm", "DALVEREX.Nest.RectangleNestR11Form", "Cam2d2.Bev5xV2.EngagementForm", "Cam2d2.Bev5xV2.SamplesForm", "Cam2d2.Bev5xV2.SettingsForm", "Cam2d2.Bev5xV2.FixtureForm",
        };

        static object Argument(Type t) =>
            t == typeof(Machine2) ? new Machine2() : t == typeof(Material2) ? new Material2() : t == typeof(string) ? "" :
            t == typeof(DORROTRA.ParamShape.ParametricShape) ? new DORROTRA.ParamShape.ShapeSpecial001() :
            t == typeof(DALVEREX.Genamo.Region2d) ? new DALVEREX.Genamo.Region2d() : t.IsValueType ? System.Activator.CreateInstance(t) :
            t == typeof(System.Collections.Generic.List<string>) ? new System.Collections.Generic.List<string> { "" } :
            t == typeof(System.Collections.Generic.List<System.Drawing.Image>) ? new System.Collections.Generic.List<System.Drawing.Image> { null } : // a chooser's one entry
            t.GetConstructor(Type.EmptyTypes)?.Invoke(null);

        [Fact]
        public void EachFormPlacesItsControlsApart()
        {
            NewDrawing(); // the forms read the current drawing
            foreach (string name in Forms)
            {
                ConstructorInfo ctor = typeof(MainForm).Assembly.GetType(name, true)
                    .GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).First();
                using (var form = (Form)ctor.Invoke(ctor.GetParameters().Select(p => Argument(p.ParameterType)).ToArray()))
                {
                    Assert.True(form.ClientSize.Width > 150 && form.ClientSize.Height > 60, name);
                    var all = form.Controls.Cast<Control>().ToList();
                    for (int i = 0; i < all.Count; i++)
                    {
                        Control c = all[i];
                        if (c is GroupBox || c.GetType() == typeof(Panel)) all.AddRange(c.Controls.Cast<Control>()); // the designer's containers
                        // Siblings each stand at a place of their own (before, all stood at the corner).
                        Assert.False(all.Any(o => o != c && o.Parent == c.Parent && o.Location == c.Location), name + "." + c.Name);
                    }
                }
            }
        }

        [Fact]
        public void TheMainWindowsBottomRowShowsTheConsoleLineTheCommandBarAndTheButtonsApart()
        {
            NewDrawing();
            Form main = Program.MainForm;
            // Laid out as the shown window lays it out (the tests' window is never shown).
            foreach (Control row in new[] { Get<Control>(main, "panel1"), Get<Control>(main, "panel5") })
                foreach (Control c in new[] { row }.Concat(AllControls(row))) c.PerformLayout();
            Func<Control, System.Drawing.Rectangle> inForm = c =>
            {
                var r = c.Bounds;
                for (Control p = c.Parent; p != main; p = p.Parent) r.Offset(p.Location);
                return r;
            };
            var parts = new[] { "ConsoleLabel", "toolStrip1", "SnapButton", "OrthoButton", "ColorButton", "UnitsButton", "PopupButton", "HelpButton" }
                .Select(n => inForm(Get<Control>(main, n))).ToList();
            int viewBottom = inForm(Program.MainForm.MainPanel).Bottom;
            for (int i = 0; i < parts.Count; i++)
            {
                // Below the view, inside the window, each in a place of its own (before, all stood at the row's corner).
                Assert.True(parts[i].Width > 20 && parts[i].Height > 10 && parts[i].Top >= viewBottom && parts[i].Bottom <= main.ClientSize.Height, parts[i].ToString());
                Assert.False(parts.Where((o, j) => j != i && o.IntersectsWith(parts[i])).Any(), parts[i].ToString());
            }
            Assert.True(Get<TextBox>(main, "textBox1").Height > 40); // the history shows a few lines
        }
    }
}

namespace Tests.Host
{
    /// <summary>
    /// Forms whose list entries come from resources the sources lack (blank entries, one per entry
    /// the designer code lists): each is made as its command makes it, and its lists hold their entries.
    /// </summary>
    [Collection("Program")]
    public class FormItemsTests
    {
        [Fact]
        public void FormsWithListEntriesFromTheirResourcesAreMade()
        {
            NewDrawing(); // with the CAM module's variables
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            Func<Form>[] makes =
            {
                () => new EditPartForm(new CommandEditPart.SharedVariables(), new Drawing()),
                () => new BridgesForm(CamAPI.Variables.Mac2, CamAPI.Variables.Mat2),
                () => new LoopsForm(true, 1, 1, Compensation.Off),
                () => new TipupAvoidanceForm(),
                () => new DALVEREX.DORROTRA.PlotStyleForm(Program.MainForm),
                () => new DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerForm(new DALVEREX.DORROTRA.SignMaker.TileMaker.Internal.TileMakerInput()),
                () => new DALVEREX.Nest.RectangleNestR11Form(),
            };
            foreach (Func<Form> make in makes)
                using (Form form = make())
                    Assert.All(AllControls(form).OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDownList), c => Assert.DoesNotContain(null, c.Items.Cast<object>()));
        }

    }
}

namespace Tests.Host
{
    using Cam2d2.Bev5xV2;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    /// <summary>
    /// The windows whose designer code reads an image list from their resources (blank
    /// placeholders), opened the way the program opens them.
    /// </summary>
    [Collection("Program")]
    public class ImageListFormTests
    {
        static void Handler(object o, string name, EventArgs e) => o.GetType().GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(o, new object[] { o, e });

        /// <summary>The toolpath window's engagement link: the style picked in its chooser is the toolpath's.</summary>
        [Fact]
        public void EngagementPickedInTheToolpathWindowIsTheToolpaths()
        {
            using (var frm = BevelJobsTests.OpenEditor())
            {
                // A block's edges: its top and bottom outlines and the upright edges (as BevelUseTests makes them).
                var corners = new[] { new Point3D(0, 0, 0), new Point3D(60, 0, 0), new Point3D(60, 40, 0), new Point3D(0, 40, 0), new Point3D(0, 0, 0) };
                foreach (double z in new[] { 10.0, 0 })
                    BevAPI.Viewport.Add(new LinearPath(corners.Select(c => new Point3D(c.X, c.Y, z)).ToArray()), System.Drawing.Color.Red);
                foreach (Point3D c in corners.Skip(1))
                    BevAPI.Viewport.Add(new Line(c.X, c.Y, 0, c.X, c.Y, 10), System.Drawing.Color.Red);
                BevelJobsTests.Run(frm, "AutoToolPath", BevelJobsTests.Dialog<AutoForm>(f => { }));
                BevelJobsTests.Run(frm, "ToolPath",
                    Later(BevelJobsTests.Window<ToolpathForm>(f =>
                    {
                        Get<ListBox>(f, "listBox1").SelectedIndex = 0;
                        Handler(f, "linkLabel1_LinkClicked", null);
                    })),
                    BevelJobsTests.Dialog<EngagementForm>(d => Get<ComboBox>(d, "Engagement").SelectedIndex = (int)EngagementType.ToolToBottom),
                    BevelJobsTests.Window<ToolpathForm>(f => BevelJobsTests.Click(f, "CloseBtn")));
                Assert.Equal(EngagementType.ToolToBottom, Assert.Single(BevelJobsTests.All<EntityToolPath>()).Settings.Engagement.Mode);
            }
        }
    }
}
