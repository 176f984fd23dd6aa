namespace DALVEREX.DORROTRA.CAD
{
    using System.Windows.Forms;

    /// <summary>
    /// The import options: place the files side by side (with the spacing between them) or
    /// insert each by hand, and whether each gets its name as a text.
    /// </summary>
    public static class CommandImportForm
    {
        public static bool Apply(ref bool sideBySide, ref bool doText, ref double allSpacing)
        {
            using (CadInputForm f = new CadInputForm(LTF.Import))
            {
                CheckBox side = f.AddRow("", new CheckBox { Text = LTF.Automatic, Checked = sideBySide });
                CheckBox txt = f.AddRow("", new CheckBox { Text = LTF.Text, Checked = doText });
                TextBox spacing = f.AddRow(LTF.Distance, new TextBox { Text = CadInputForm.WriteDouble(allSpacing) });
                double v;
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK)
                    return false;
                sideBySide = side.Checked;
                doText = txt.Checked;
                if (CadInputForm.ReadDouble(spacing, out v))
                    allSpacing = v;
                return true;
            }
        }
    }
}
