using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CustomControls.Controls
{
    /// <summary>
    /// An open-file dialog with this control beside its list: a window with the folder, its
    /// subfolders and the files that match the filter, this control, and OK/Cancel. The control
    /// is told of each file or folder chosen in the list and of each folder entered. OK (or Enter)
    /// on a folder, or on a folder name typed above the list, enters it.
    /// </summary>
    public class OpenFileDialogEx : UserControl
    {
        static string lastFolder;
        string folder;
        TextBox folderBox;
        ListBox list;

        /// <summary>The patterns of the files listed, joined by ';' ("*.DXF;*.EPS").</summary>
        public string Filter { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>The folder the dialog opens on; else the one it closed on last.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>The file chosen when the dialog opens.</summary>
        public string FileName { get; set; }

        /// <summary>The files chosen, once the dialog is closed with OK.</summary>
        public string[] FileNames { get; private set; }

        public DialogResult ShowDialog()
        {
            using (Form form = new Form())
            {
                folderBox = new TextBox { Dock = DockStyle.Top };
                list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, SelectionMode = Multiselect ? SelectionMode.MultiExtended : SelectionMode.One };
                Button ok = new Button { Text = "OK" }, cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                Dock = DockStyle.Right;
                // Docked last added first: the buttons, the folder, this control, then the list fills what is left.
                form.Controls.AddRange(new Control[] { list, this, folderBox, buttons });
                form.Text = "Open";
                form.ClientSize = new System.Drawing.Size(600, 340);
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = form.MinimizeBox = form.MaximizeBox = false;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                list.SelectedIndexChanged += delegate
                {
                    if (list.SelectedItems.Count > 0)
                        OnFileNameChanged(Path.Combine(folder, (string)list.SelectedItems[list.SelectedItems.Count - 1]));
                };
                list.DoubleClick += delegate { ok.PerformClick(); };
                ok.Click += delegate
                {
                    string[] chosen = list.SelectedItems.Cast<string>().Select(n => Path.Combine(folder, n)).ToArray();
                    FileNames = chosen.Where(File.Exists).ToArray();
                    if (folderBox.Text != folder && Directory.Exists(folderBox.Text))
                        ShowFolder(folderBox.Text);
                    else if (FileNames.Length > 0)
                    {
                        lastFolder = folder;
                        form.DialogResult = DialogResult.OK;
                    }
                    else if (chosen.Length == 1)
                        ShowFolder(chosen[0]);
                };
                ShowFolder(new[] { InitialDirectory, lastFolder }.FirstOrDefault(Directory.Exists) ?? Environment.CurrentDirectory);
                list.SelectedItem = FileName;
                DialogResult result = form.ShowDialog();
                form.Controls.Remove(this);
                return result;
            }
        }

        /// <summary>Lists the folder: its parent (".."), its subfolders (ending in '/'), its files that match the filter.</summary>
        void ShowFolder(string path)
        {
            folder = Path.GetFullPath(path);
            folderBox.Text = folder;
            list.Items.Clear();
            if (Directory.GetParent(folder) != null)
                list.Items.Add("..");
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                list.Items.Add(Path.GetFileName(dir) + Path.DirectorySeparatorChar);
            string[] patterns = (Filter ?? "*").Split(';').Select(p => "^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".") + "$").ToArray();
            foreach (string file in Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (patterns.Any(p => Regex.IsMatch(file, p, RegexOptions.IgnoreCase)))
                    list.Items.Add(file);
            }
            OnFolderNameChanged(folder);
        }

        public virtual void OnFileNameChanged(string fileName)
        {
        }

        public virtual void OnFolderNameChanged(string folderName)
        {
        }
    }
}
