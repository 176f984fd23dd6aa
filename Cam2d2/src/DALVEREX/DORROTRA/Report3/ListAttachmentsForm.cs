/*
 * Edits a copy of the attachment paths in a list box. Apply writes the result back into the same
 * List instance, so any holder of that list sees the change, and leaves the list untouched on
 * cancel.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// The documents attached to a sheet report (Report3Form.AttachedSheetDocuments): listed, added
    /// from files and removed; the list is changed only when the user accepts.
    /// </summary>
    internal class ListAttachmentsForm : Form
    {
        private readonly ListBox list = new ListBox();

        private ListAttachmentsForm(List<string> docs)
        {
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 260);
            list.SetBounds(8, 8, 404, 204);
            // The items get the strings, not the list itself, so edits here reach docs only
            // through Apply.
            list.Items.AddRange(docs.ToArray());
            var add = new Button { Text = "+" };
            var remove = new Button { Text = "-" };
            var ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel };
            add.SetBounds(8, 222, 30, 26);
            remove.SetBounds(44, 222, 30, 26);
            ok.SetBounds(256, 222, 75, 26);
            cancel.SetBounds(337, 222, 75, 26);
            add.Click += (s, e) =>
            {
                // Multiselect adds every picked file in dialog order with no duplicate check, so a
                // path already listed can appear twice.
                using (var ofd = new OpenFileDialog { Multiselect = true })
                    if (ofd.ShowDialog() == DialogResult.OK)
                        list.Items.AddRange(ofd.FileNames);
            };
            remove.Click += (s, e) =>
            {
                if (list.SelectedIndex >= 0)
                    list.Items.RemoveAt(list.SelectedIndex);
            };
            Controls.AddRange(new Control[] { list, add, remove, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public static void Apply(List<string> docs)
        {
            using (var form = new ListAttachmentsForm(docs))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                // The method returns nothing, so clearing and refilling the caller's own list is
                // how the result gets back.
                docs.Clear();
                foreach (object o in form.list.Items)
                    docs.Add((string)o);
            }
        }
    }
}
