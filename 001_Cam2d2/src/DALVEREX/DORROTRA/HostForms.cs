using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MySqlConnector;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The stone (slab matching) command's hidden strings, a holder like ad.ajm: each accessor
    /// gives an empty string (PLAN.md).
    /// </summary>
    public static class MainWindow
    {
        public static class ui
        {
            public static string StoneLicenseKey() => string.Empty;
            public static string StoneCommandId() => string.Empty;
        }
    }

    /// <summary>
    /// The change log's store: the changelog and changelog_version tables of the database the
    /// organizer settings name (server, port, database), opened with the given user and password.
    /// </summary>
    public class ChangeLogClient
    {
        MySqlConnection Open(string user, string password)
        {
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
            b.Server = CoreAPI.SystemVariables.OrganizerServer;
            uint port;
            if (uint.TryParse(CoreAPI.SystemVariables.OrganizerPort, out port))
                b.Port = port;
            b.Database = CoreAPI.SystemVariables.OrganizerDB;
            b.UserID = user;
            b.Password = password;
            MySqlConnection con = new MySqlConnection(b.ConnectionString);
            con.Open();
            return con;
        }

        /// <summary>
        /// Runs the statement; the rows it changed, or -1 when it fails.
        /// </summary>
        public int WriteDatabase(string user, string password, MySqlCommand command)
        {
            try
            {
                using (MySqlConnection con = Open(user, password))
                {
                    command.Connection = con;
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public List<LogVersion> ReadVersions(string user, string password)
        {
            List<LogVersion> res = new List<LogVersion>();
            using (MySqlConnection con = Open(user, password))
            using (MySqlCommand cmd = new MySqlCommand("SELECT id, version FROM changelog_version ORDER BY id", con))
            using (MySqlDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                    res.Add(new LogVersion(rd.GetInt32(0), rd.GetString(1)));
            return res;
        }

        public List<LogRow> ReadRows(string user, string password)
        {
            List<LogRow> res = new List<LogRow>();
            using (MySqlConnection con = Open(user, password))
            using (MySqlCommand cmd = new MySqlCommand("SELECT id, version, type, important, isprivate, info, tags FROM changelog ORDER BY version DESC, id", con))
            using (MySqlDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    LogRow r = new LogRow();
                    r.id = rd.GetInt32(0);
                    r.version = rd.GetInt32(1);
                    r.type = (LogType)rd.GetInt32(2);
                    r.important = rd.GetInt32(3);
                    r.isprivate = rd.GetInt32(4);
                    r.info = rd.IsDBNull(5) ? string.Empty : rd.GetString(5);
                    r.tags = rd.IsDBNull(6) ? string.Empty : rd.GetString(6);
                    res.Add(r);
                }
            return res;
        }
    }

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

    /// <summary>
    /// The news messages waiting for the info panel (CoreAPI.NewsMessages), and whether the
    /// program looks for messages.
    /// </summary>
    public class MessagesForm : Form
    {
        ListBox listBox1;
        CheckBox CheckForMessages;
        Button OkButton;

        public MessagesForm()
        {
            InitializeComponent();
            foreach (Pair<string, bool> m in CoreAPI.NewsMessages)
                listBox1.Items.Add(m.First);
            CheckForMessages.Checked = CoreAPI.SystemVariables.CheckForMessages;
        }

        public static void Apply()
        {
            using (MessagesForm f = new MessagesForm())
            {
                if (f.ShowDialog() == DialogResult.OK)
                    CoreAPI.SystemVariables.CheckForMessages = f.CheckForMessages.Checked;
            }
        }

        void InitializeComponent()
        {
            listBox1 = new ListBox();
            CheckForMessages = new CheckBox();
            OkButton = new Button();
            SuspendLayout();
            listBox1.SetBounds(8, 8, 460, 260);
            listBox1.HorizontalScrollbar = true;
            CheckForMessages.Text = "Check for messages";
            CheckForMessages.SetBounds(8, 276, 300, 22);
            OkButton.Text = "OK";
            OkButton.SetBounds(378, 274, 90, 26);
            OkButton.DialogResult = DialogResult.OK;
            ClientSize = new Size(476, 308);
            Controls.Add(listBox1);
            Controls.Add(CheckForMessages);
            Controls.Add(OkButton);
            AcceptButton = OkButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Messages";
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Edits a loaded application's entry: name, group, shown or not, and its image (from a file).
    /// </summary>
    public class EditAppForm : Form
    {
        LoadedApp app;
        TextBox NameBox;
        TextBox GroupBox;
        CheckBox UsedBox;
        PictureBox ImageBox;
        Button ImageBtn;
        Button OkBtn;
        Button CancelBtn;

        public EditAppForm(LoadedApp l)
        {
            InitializeComponent();
            app = new LoadedApp(l);
            NameBox.Text = app.Name;
            GroupBox.Text = app.Group;
            UsedBox.Checked = app.Used;
            ImageBox.Image = app.Image;
        }

        /// <summary>
        /// True on OK, with l replaced by the edited copy.
        /// </summary>
        public static bool Apply(ref LoadedApp l)
        {
            using (EditAppForm f = new EditAppForm(l))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return false;
                f.app.Name = f.NameBox.Text;
                f.app.Group = f.GroupBox.Text;
                f.app.Used = f.UsedBox.Checked;
                l = f.app;
                return true;
            }
        }

        void ImageBtn_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.Filter = "Images|*.png;*.bmp;*.gif;*.jpg;*.ico";
                if (d.ShowDialog() != DialogResult.OK)
                    return;
                using (Image img = Image.FromFile(d.FileName))
                    app.Image = new Bitmap(img);
                ImageBox.Image = app.Image;
            }
        }

        void InitializeComponent()
        {
            NameBox = new TextBox();
            GroupBox = new TextBox();
            UsedBox = new CheckBox();
            ImageBox = new PictureBox();
            ImageBtn = new Button();
            OkBtn = new Button();
            CancelBtn = new Button();
            SuspendLayout();
            Label l1 = new Label();
            l1.Text = "Name";
            l1.SetBounds(8, 11, 60, 20);
            NameBox.SetBounds(72, 8, 220, 22);
            Label l2 = new Label();
            l2.Text = "Group";
            l2.SetBounds(8, 39, 60, 20);
            GroupBox.SetBounds(72, 36, 220, 22);
            UsedBox.Text = "Used";
            UsedBox.SetBounds(72, 64, 120, 22);
            ImageBox.SetBounds(72, 92, 32, 32);
            ImageBox.SizeMode = PictureBoxSizeMode.Zoom;
            ImageBox.BorderStyle = BorderStyle.FixedSingle;
            ImageBtn.Text = "Image...";
            ImageBtn.SetBounds(112, 96, 90, 26);
            ImageBtn.Click += ImageBtn_Click;
            OkBtn.Text = "OK";
            OkBtn.DialogResult = DialogResult.OK;
            OkBtn.SetBounds(106, 136, 90, 26);
            CancelBtn.Text = "Cancel";
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.SetBounds(202, 136, 90, 26);
            ClientSize = new Size(300, 170);
            Controls.AddRange(new Control[] { l1, NameBox, l2, GroupBox, UsedBox, ImageBox, ImageBtn, OkBtn, CancelBtn });
            AcceptButton = OkBtn;
            CancelButton = CancelBtn;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Application";
            ResumeLayout(false);
        }
    }
}

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The settings a new drawing takes when there is no template: CFGDirectory is the config
    /// (UserConfig id) the dimension style dialog saves as default (DimSettingsForm).
    /// </summary>
    public static class SystemDirectory
    {
        public const string CFGDirectory = "dimension.cfg";
    }
}
