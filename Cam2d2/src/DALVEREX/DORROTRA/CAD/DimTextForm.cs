namespace DALVEREX.DORROTRA.CAD
{
    using System.Windows.Forms;

    /// <summary>
    /// A dimension's text.
    /// </summary>
    public static class DimTextForm
    {
        public static bool Apply(ref string text)
        {
            using (CadInputForm f = new CadInputForm(LTF.Text))
            {
                TextBox t = f.AddRow(LTF.Text, new TextBox { Text = text });
                if (f.ShowDialog(Program.MainForm) != DialogResult.OK)
                    return false;
                text = t.Text;
                return true;
            }
        }
    }
}
