/*
 * Asks for a circle's radius in a CadInputForm with linked radius and diameter boxes, and writes
 * the result back through the ref parameter.
 */
namespace DALVEREX.DORROTRA.CAD
{
    using System.Windows.Forms;

    /// <summary>
    /// A circle's size, typed as radius or diameter (the other follows).
    /// </summary>
    public static class RadiusDiameterInputForm
    {
        public static bool Apply(ref double radius)
        {
            using (CadInputForm f = new CadInputForm(LTF.Radius))
            {
                TextBox r = f.AddRow(LTF.Radius, new TextBox { Text = CadInputForm.WriteDouble(radius) });
                TextBox d = f.AddRow(LTF.Diameter, new TextBox { Text = CadInputForm.WriteDouble(radius * 2) });
                double v;
                // Only the focused box updates the other, so the code's own write doesn't bounce
                // back. Typing 2.5 as the radius sets the diameter to 5.
                r.TextChanged += delegate { if (r.Focused && CadInputForm.ReadDouble(r, out v)) d.Text = CadInputForm.WriteDouble(v * 2); };
                d.TextChanged += delegate { if (d.Focused && CadInputForm.ReadDouble(d, out v)) r.Text = CadInputForm.WriteDouble(v / 2); };
                // Only the radius box is read. Cancel, unreadable text, or a value of zero or
                // below returns false and leaves radius unchanged.
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK || !CadInputForm.ReadDouble(r, out v) || v <= 0)
                    return false;
                radius = v;
                return true;
            }
        }
    }
}
