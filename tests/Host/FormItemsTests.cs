using System;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using DALVEREX.DORROTRA;
using Xunit;
using static Tests.Host.InputDriver;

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
                    Assert.All(Controls(form).OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDownList), c => Assert.DoesNotContain(null, c.Items.Cast<object>()));
        }

        static System.Collections.Generic.IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Controls(k)));
    }
}
