/*
 * Shows a modal property grid for editing a copy of the last accepted label sheet, titled with the
 * table name. OK with at least one column returns the copy and remembers it for the next call;
 * otherwise null comes back and the remembered sheet is unchanged.
 */
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// Asks for the label sheet to print a table's records on (the last one is offered again).
    /// </summary>
    internal static class LabelForm
    {
        /// <summary>
        /// Shared by every call; it starts with LabelSheet's defaults.
        /// </summary>
        private static LabelSheet last = new LabelSheet();

        /// <summary>The sheet, null when cancelled.</summary>
        public static LabelSheet SelectLabel(string table)
        {
            // Editing a copy keeps changes made in a cancelled dialog out of last.
            var sheet = new LabelSheet { Columns = last.Columns, Width = last.Width, Height = last.Height, Space = last.Space, Left = last.Left, Right = last.Right, Top = last.Top, Bottom = last.Bottom };
            using (var form = new Form())
            {
                var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = sheet, ToolbarVisible = false };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                form.Controls.AddRange(new Control[] { grid, buttons });
                form.Text = LTF.Label + " " + table;
                form.ClientSize = new System.Drawing.Size(320, 300);
                form.StartPosition = FormStartPosition.CenterParent;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Columns set to 0 and then OK still returns null.
                if (form.ShowDialog() != DialogResult.OK || sheet.Columns < 1)
                    return null;
            }
            last = sheet;
            return sheet;
        }
    }
}
