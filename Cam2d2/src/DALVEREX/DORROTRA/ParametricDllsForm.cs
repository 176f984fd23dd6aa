/*
 * Lets the user edit a list of library paths in a modal dialog. The private constructor fills the
 * list box from the given paths, Add appends a picked .dll and Delete drops the selected entry.
 * Apply alone creates the form, compares the accepted list with the original and writes the file
 * only when they differ; the caller's list is never modified.
 */
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    using System.Windows.Forms;

    /// <summary>
    /// The libraries parametric shapes are read from: the list kept in the data folder, edited
    /// (add, remove). Apply says whether the list changed; it is written back then.
    /// </summary>
    public class ParametricDllsForm : Form
    {
        readonly ListBox list = new ListBox();

        ParametricDllsForm(List<string> files)
        {
            Text = LTF.ParametricShapes;
            ClientSize = new System.Drawing.Size(480, 260);
            list.SetBounds(10, 10, 460, 200);
            foreach (string f in files)
                list.Items.Add(f);
            Controls.Add(list);
            Button add = new Button { Text = LTF.Add, Left = 10, Top = 225, Width = 80 };
            add.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "*.dll|*.dll" })
                    if (dlg.ShowDialog(this) == DialogResult.OK && !list.Items.Contains(dlg.FileName))
                        list.Items.Add(dlg.FileName);
            };
            Controls.Add(add);
            Button remove = new Button { Text = LTF.Delete, Left = 100, Top = 225, Width = 80 };
            remove.Click += (s, e) => { if (list.SelectedIndex >= 0) list.Items.RemoveAt(list.SelectedIndex); };
            Controls.Add(remove);
            Button ok = new Button { Text = LTF.OK, Left = 310, Top = 225, Width = 75, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            Button cancel = new Button { Text = LTF.Cancel, Left = 395, Top = 225, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public static bool Apply(List<string> files)
        {
            using (ParametricDllsForm f = new ParametricDllsForm(files))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                List<string> now = new List<string>();
                foreach (object o in f.list.Items)
                    now.Add((string)o);
                // Order is ignored here: equal counts plus every new path found in the original
                // count as unchanged. Swapping two entries therefore returns false and writes
                // nothing.
                if (now.Count == files.Count && now.TrueForAll(files.Contains))
                    return false;
                // Written one path per line to CoreAPI.PathData joined with the name from
                // ad.ajm.knb(); the caller must reload from there to see the change.
                System.IO.File.WriteAllLines(CoreAPI.PathData + ad.ajm.knb(), now.ToArray());
                return true;
            }
        }
    }
}
