/*
 * Shows every change log entry in a list with its version name, type and info, and lets the user
 * add or edit entries through EditLogItemForm. Apply loads both versions and rows before the
 * window opens. Every later change is written through the shared ChangeLogClient and followed by a
 * full Reload. Each ListViewItem carries its LogRow in Tag, so the edit dialog works on the same
 * objects that are stored back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MySqlConnector;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The change log: its entries by version, added, edited and deleted through EditLogItemForm.
    /// </summary>
    public class ChangeLogForm : Form
    {
        public static ChangeLogClient client = new ChangeLogClient();

        List<LogVersion> versions = new List<LogVersion>();
        List<LogRow> rows = new List<LogRow>();
        ListView listView1;
        Button AddBtn;
        Button EditBtn;
        Button CloseBtn;

        public ChangeLogForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If loading fails, its message is shown and the form is never displayed.
        /// </summary>
        public static void Apply()
        {
            using (ChangeLogForm f = new ChangeLogForm())
            {
                try
                {
                    f.Reload();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                f.ShowDialog();
            }
        }

        void Reload()
        {
            versions = client.ReadVersions(ad.ajm.jyo(), ad.ajm.jyp());
            rows = client.ReadRows(ad.ajm.jyo(), ad.ajm.jyp());
            // Maps a version id to its display text. A row whose version id has no entry shows the
            // raw number instead.
            Dictionary<int, string> vnames = new Dictionary<int, string>();
            foreach (LogVersion v in versions)
                vnames[v.id] = v.VerStr();
            listView1.Items.Clear();
            foreach (LogRow r in rows)
            {
                string vn;
                vnames.TryGetValue(r.version, out vn);
                ListViewItem it = new ListViewItem(new string[] { vn ?? r.version.ToString(), r.type.ToString(), r.info });
                it.Tag = r;
                listView1.Items.Add(it);
            }
        }

        /// <summary>
        /// Edits the entry (a new one with isadd) and stores it; a confirmed delete removes it.
        /// </summary>
        void Edit(LogRow itm, bool isadd)
        {
            bool deleted, aborted;
            if (!EditLogItemForm.Apply(versions, itm, out deleted, rows, isadd, out aborted) || aborted)
                return;
            // Stepping in the dialog stores each entry it leaves; the one it ends on is the one
            // edited last, which may be any row, so all rows are stored.
            List<MySqlCommand> cmds = new List<MySqlCommand>();
            if (deleted)
            {
                MySqlCommand cmd = new MySqlCommand("DELETE FROM changelog WHERE id = @id");
                cmd.Parameters.AddWithValue("@id", itm.id);
                cmds.Add(cmd);
            }
            else if (isadd)
                cmds.Add(itm.SQLUpdate());
            else
                foreach (LogRow r in rows)
                    cmds.Add(r.SQLUpdate());
            // Writing stops at the first failure, after one message. Earlier commands stay
            // applied, later ones are skipped, and Reload still runs.
            foreach (MySqlCommand cmd in cmds)
                if (client.WriteDatabase(ad.ajm.jyo(), ad.ajm.jyp(), cmd) < 0)
                {
                    MessageBox.Show(ad.ajm.jzc());
                    break;
                }
            Reload();
        }

        void AddBtn_Click(object sender, EventArgs e)
        {
            // New entries go to the last version read, which has the highest id because
            // ReadVersions sorts by id. With no versions, Add does nothing.
            if (versions.Count == 0)
                return;
            LogRow r = new LogRow();
            r.version = versions[versions.Count - 1].id;
            r.type = LogType.New;
            Edit(r, true);
        }

        void EditBtn_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;
            Edit((LogRow)listView1.SelectedItems[0].Tag, false);
        }

        /// <summary>
        /// Close is both the Cancel result and the CancelButton, so the button and Esc both end
        /// ShowDialog. Double-clicking a row acts like Edit.
        /// </summary>
        void InitializeComponent()
        {
            listView1 = new ListView();
            AddBtn = new Button();
            EditBtn = new Button();
            CloseBtn = new Button();
            SuspendLayout();
            listView1.View = View.Details;
            listView1.FullRowSelect = true;
            listView1.MultiSelect = false;
            listView1.Columns.Add("Version", 90);
            listView1.Columns.Add("Type", 80);
            listView1.Columns.Add("Info", 420);
            listView1.SetBounds(8, 8, 600, 380);
            listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listView1.DoubleClick += EditBtn_Click;
            AddBtn.Text = "Add";
            AddBtn.SetBounds(8, 396, 90, 26);
            AddBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            AddBtn.Click += AddBtn_Click;
            EditBtn.Text = "Edit";
            EditBtn.SetBounds(104, 396, 90, 26);
            EditBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            EditBtn.Click += EditBtn_Click;
            CloseBtn.Text = "Close";
            CloseBtn.SetBounds(518, 396, 90, 26);
            CloseBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CloseBtn.DialogResult = DialogResult.Cancel;
            ClientSize = new Size(616, 430);
            Controls.Add(listView1);
            Controls.Add(AddBtn);
            Controls.Add(EditBtn);
            Controls.Add(CloseBtn);
            CancelButton = CloseBtn;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Change log";
            ResumeLayout(false);
        }
    }
}
