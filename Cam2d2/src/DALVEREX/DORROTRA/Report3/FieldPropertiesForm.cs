using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Edits a merge field's format (MergeFieldFormat) in a property grid, showing the field's
    /// current value as it would be written.
    /// </summary>
    internal class FieldPropertiesForm : Form
    {
        private FieldPropertiesForm(string name, MergeFieldFormat format, object value)
        {
            Text = name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 400);
            var sample = new Label { Dock = DockStyle.Top, Height = 24, Text = System.Convert.ToString(value) };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = format };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.AddRange(new Control[] { grid, sample, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// True when the user accepts; the format is edited in place.
        /// </summary>
        public static bool Edit(string name, MergeFieldFormat format, object value)
        {
            using (var form = new FieldPropertiesForm(name, format, value))
                return form.ShowDialog() == DialogResult.OK;
        }
    }
}
