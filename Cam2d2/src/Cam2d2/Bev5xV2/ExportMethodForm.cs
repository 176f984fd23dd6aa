/*
 * Lets the user choose between exporting curves or a triangulation. SelectExportMethod shows the
 * dialog modally and returns 0 for curves, 1 for triangulation, or -1 on cancel.
 */
using DALVEREX.DORROTRA;
using System.Windows.Forms;

namespace Cam2d2.Bev5xV2
{
    public partial class ExportMethodForm : Form, IHelpIDOverride
    {
        public bool curves;

        public ExportMethodForm(bool curves)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.curves = curves;
            radioButton1.Checked = curves;
            radioButton2.Checked = !curves;
        }

        public string HelpID { get { return Tr.ExportMethodForm; } }

        public static int SelectExportMethod(bool curves)
        {
            using (var frm = new ExportMethodForm(curves))
            {
                if (frm.ShowDialog() != DialogResult.OK) return -1;
                if (frm.curves) return 0;
                return 1;
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Runs only for Ok, before ShowDialog returns, so curves holds the radio choice when
            // SelectExportMethod reads it; on cancel the constructor's value stays.
            curves = radioButton1.Checked;
        }
    }
}
