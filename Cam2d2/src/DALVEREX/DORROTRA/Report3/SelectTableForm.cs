using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Asks which kind of table to insert in a report: a table, a labels table or a label-printer
    /// table (Report3Form's choices 0, 1, 2).
    /// </summary>
    internal class SelectTableForm : Form
    {
        private readonly ListBox list = new ListBox();

        private SelectTableForm()
        {
            Text = "Insert table";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(240, 150);
            list.SetBounds(8, 8, 224, 100);
            list.Items.AddRange(new object[] { "Table", "Labels", "Label printer" });
            list.SelectedIndex = 0;
            list.DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            ok.SetBounds(76, 116, 75, 26);
            cancel.SetBounds(157, 116, 75, 26);
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The chosen kind, -1 when cancelled.
        /// </summary>
        public static int Select()
        {
            using (var form = new SelectTableForm())
                return form.ShowDialog() == DialogResult.OK ? form.list.SelectedIndex : -1;
        }
    }
}
