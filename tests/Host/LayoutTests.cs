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
        };

        static object Argument(Type t) =>
            t == typeof(Machine2) ? new Machine2() : t == typeof(Material2) ? new Material2() : t == typeof(string) ? "" :
            t == typeof(DORROTRA.ParamShape.ParametricShape) ? new DORROTRA.ParamShape.ShapeSpecial001() :
            t == typeof(DALVEREX.Genamo.Region2d) ? new DALVEREX.Genamo.Region2d() : t.IsValueType ? System.Activator.CreateInstance(t) :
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
    }
}
