/*
 * Shows two radio buttons for the current drawing's linear units and, when closed with OK, writes
 * the chosen unit back and redraws. The drawing is read once in the constructor and held by the
 * close handler, so the change goes to that same drawing.
 */
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Sets the linear units of the current drawing: millimetres or inches.
    /// </summary>
    public class UnitsForm : Form
    {
        public UnitsForm()
        {
            Text = LTFUnits.UnitMillimeters + " / " + LTFUnits.UnitInches;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            Width = 260;
            Height = 150;
            var mm = new RadioButton { Text = LTFUnits.UnitMillimeters, Left = 20, Top = 15, Width = 200 };
            var inch = new RadioButton { Text = LTFUnits.UnitInches, Left = 20, Top = 40, Width = 200 };
            var ok = new Button { Text = "OK", Left = 140, Top = 75, DialogResult = DialogResult.OK };
            Drawing d = CoreAPI.CurrentDrawing;
            // With no drawing, millimetres show checked and both buttons are disabled; any unit
            // other than Inch also shows as millimetres.
            mm.Checked = d == null || d.Variables.LinearUnits != UnitType.Inch;
            inch.Checked = !mm.Checked;
            mm.Enabled = inch.Enabled = d != null;
            Controls.AddRange(new Control[] { mm, inch, ok });
            AcceptButton = ok;
            FormClosed += (s, e) =>
            {
                // Only OK with a drawing writes; any other way of closing leaves the units as they
                // were.
                if (DialogResult == DialogResult.OK && d != null)
                {
                    d.Variables.LinearUnits = inch.Checked ? UnitType.Inch : UnitType.Millimeter;
                    CoreAPI.Redraw();
                }
            };
        }
    }
}
