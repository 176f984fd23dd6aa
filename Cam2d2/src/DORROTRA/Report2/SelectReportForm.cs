/*
 * Lists the file names in a folder that match a pattern and preselects the given template. On OK
 * it stores the chosen bare name in the public template field for the caller to read after the
 * dialog closes.
 */
using System.Windows.Forms;

namespace DORROTRA.Report2
{
    /// <summary>
    /// Chooses a report template among the files of a folder that match the pattern; template is
    /// the file name chosen (the current one is selected at first).
    /// </summary>
    internal class SelectReportForm : Form
    {
        private readonly ListBox list = new ListBox();

        public string template;

        public SelectReportForm(string path, string template, string pattern)
        {
            this.template = template;
            // Trailing separators are trimmed first, since GetFileName of a path ending in one
            // gives an empty string; the title is then the folder's own name.
            Text = System.IO.Path.GetFileName(path.TrimEnd('\\', '/'));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 260);
            list.SetBounds(8, 8, 284, 210);
            foreach (string file in System.IO.Directory.GetFiles(path, pattern))
                list.Items.Add(System.IO.Path.GetFileName(file));
            // Only the file name is compared, so a full template path still selects its entry;
            // with no match or a null template, nothing is selected.
            list.SelectedItem = System.IO.Path.GetFileName(template ?? "");
            // Double-click, like OK, closes with OK only while an item is selected.
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            var ok = new Button { Text = DALVEREX.DORROTRA.LTF.OK };
            var cancel = new Button { Text = DALVEREX.DORROTRA.LTF.Cancel, DialogResult = DialogResult.Cancel };
            ok.SetBounds(136, 226, 75, 26);
            cancel.SetBounds(217, 226, 75, 26);
            ok.Click += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Cancel or any other close keeps the template passed in; the list holds bare names,
            // so the value set on OK has no folder part.
            FormClosed += (s, e) => { if (DialogResult == DialogResult.OK) this.template = (string)list.SelectedItem; };
        }
    }
}
