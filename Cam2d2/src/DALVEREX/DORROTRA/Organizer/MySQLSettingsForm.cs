/*
 * Edits the MySQL connection settings for one of two databases, the organizer or the sheets
 * database, picked by the name given to the form. Load copies that database's six values from
 * CoreAPI.SystemVariables into the controls, and Save writes them back. The buttons list the
 * server's databases, check that a name exists, create a database with its tables, and copy the
 * local file database to the server. A copy briefly sets the SystemVariables to the form's values
 * so that the OrganizerForm and SheetDB helpers write to the target server, then puts the old
 * values back. Apply checks the name and shows the form as a modal dialog.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA.DB;
using MySqlConnector;

namespace DALVEREX.DORROTRA.Organizer
{
    public partial class MySQLSettingsForm : Form
    {
        /// <summary>
        /// Holds the database name, checked against the Organizer and Sheets constants by Load,
        /// Copy and Save. Apply rejects any other name, but the constructor is public; with another
        /// name, those three handlers do nothing.
        /// </summary>
        private string db;

        public MySQLSettingsForm(string db)
        {
            InitializeComponent();
            // Runs after InitializeComponent because the controls must exist before their texts
            // can be translated.
            Translator.TranslateControl(this);
            this.db = db;
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK, which the Save button sets through its
        /// DialogResult. Cancel or closing the window returns false. An unknown name shows a
        /// message and returns false without opening the form.
        /// </summary>
        public static bool Apply(string database)
        {
            if (database != DefineConstants.DB.DORROTRACore.Organizer && database != DefineConstants.DB.DORROTRACore.Sheets)
            {
                MessageBox.Show("Wrong database: " + database);
                return false;
            }
            // The using block disposes the form once the modal dialog has closed.
            using (var frm = new MySQLSettingsForm(database))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                    return true;
            }
            return false;
        }

        private void MySQLSettingsForm_Load(object sender, EventArgs e)
        {
            // Clears the designer placeholder text of the status label.
            label6.Text = "";
            if (db == DefineConstants.DB.DORROTRACore.Organizer)
            {
                MYSQLServer.Text    = CoreAPI.SystemVariables.OrganizerServer;
                MYSQLPort.Text      = CoreAPI.SystemVariables.OrganizerPort;
                MYSQLUsername.Text  = CoreAPI.SystemVariables.OrganizerUser;
                MYSQLPassword.Text  = CoreAPI.SystemVariables.OrganizerPassword;
                MYSQLDatabases.Text = CoreAPI.SystemVariables.OrganizerDB;
                checkBox1.Checked   = CoreAPI.SystemVariables.OrganizerUseMySQL;
            }
            else if (db == DefineConstants.DB.DORROTRACore.Sheets)
            {
                MYSQLServer.Text    = CoreAPI.SystemVariables.SheetsServer;
                MYSQLPort.Text      = CoreAPI.SystemVariables.SheetsPort;
                MYSQLUsername.Text  = CoreAPI.SystemVariables.SheetsUser;
                MYSQLPassword.Text  = CoreAPI.SystemVariables.SheetsPassword;
                MYSQLDatabases.Text = CoreAPI.SystemVariables.SheetsDB;
                checkBox1.Checked = CoreAPI.SystemVariables.SheetsUseMySQL;
            }
        }

        private string ConStr
        {
            get { return "Server=" + MYSQLServer.Text + ";UID=" + MYSQLUsername.Text + ";Port=" + MYSQLPort.Text + ";Password=" + MYSQLPassword.Text + ";"; }
        }
        /// <summary>
        /// Same as ConStr plus Database from the combo box. It is used wherever tables are created
        /// or filled inside the chosen database.
        /// </summary>
        private string ConStrDB
        {
            get { return "Server=" + MYSQLServer.Text + ";Database=" + MYSQLDatabases.Text + ";UID=" + MYSQLUsername.Text + ";Port=" + MYSQLPort.Text + ";Password=" + MYSQLPassword.Text + ";"; }
        }
        
        /// <summary>
        /// Refresh button: fills the combo box with every database the server returns and tries to
        /// keep the current choice.
        /// </summary>
        private void button9_Click(object sender, System.EventArgs e)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConStr))
                {
                    if (conn == null)
                    {
                        MessageBox.Show("Unable to connect to the server. Please check your credentials.");
                        return;
                    }
                    MySqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SHOW DATABASES";
                    conn.Open();
                    MySqlDataReader reader = cmd.ExecuteReader();
                    // Keeps the typed name before the list is cleared so it can be selected again
                    // afterwards.
                    string db = MYSQLDatabases.Text;
                    MYSQLDatabases.Items.Clear();
                    while (reader.Read())
                    {
                        // SHOW DATABASES returns one column, so this loop adds one item per row.
                        for (int iField = 0; iField < reader.FieldCount; iField++)
                        {
                            MYSQLDatabases.Items.Add(reader.GetValue(iField).ToString());
                        }
                    }
                    // Selects the earlier name if the server listed it, or else the first item. An
                    // empty result leaves nothing selected.
                    int iIndex = MYSQLDatabases.Items.IndexOf(db);
                    if (iIndex >= 0)
                        MYSQLDatabases.SelectedIndex = iIndex;
                    else if (MYSQLDatabases.Items.Count > 0)
                        MYSQLDatabases.SelectedIndex = 0;
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a wrong host, port or login, is shown as the exception
                // message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Checks that the named database exists on the server. The name goes in as a parameter to
        /// SHOW DATABASES LIKE.
        /// </summary>
        private void TestConnection_Click(object sender, EventArgs e)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConStr))
                {
                    if (conn == null)
                    {
                        MessageBox.Show("Unable to connect to the server. Please check your credentials.");
                        return;
                    }
                    MySqlCommand cmd = conn.CreateCommand();
                    // LIKE treats % and _ as wildcards, so a name such as a_b also matches axb.
                    cmd.CommandText = "SHOW DATABASES LIKE @name";
                    cmd.Parameters.AddWithValue("@name", MYSQLDatabases.Text);
                    conn.Open();
                    MySqlDataReader reader = cmd.ExecuteReader();
                    // Any returned row counts as a match, so the first row reports success and
                    // returns.
                    while (reader.Read())
                    {
                        MessageBox.Show("Database exists.");
                        conn.Close();
                        return;
                    }
                    MessageBox.Show("Database doesn't exist. Please create the database or choose another one.");
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Creates the database named in the combo box, then builds the organizer tables inside it.
        /// If the database already exists, CREATE DATABASE throws and only the error message is
        /// shown.
        /// </summary>
        private void CreateDatabaseBtn_Click(object sender, EventArgs e)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConStr))
                using (MySqlCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    // Doubles each backtick so the name stays one quoted identifier. Example:
                    // my`db becomes `my``db`.
                    cmd.CommandText = "CREATE DATABASE" + " `" + MYSQLDatabases.Text.Replace("`", "``") + "`";
                    cmd.ExecuteNonQuery();
                    DBSQLite3MYSQL dbS;
                    // Opens a second connection through ConStrDB so the tables go into the new
                    // database rather than just onto the server.
                    dbS = new DBSQLite3MYSQL(ConStrDB);
                    // The organizer schema is created here whether the form was opened for the
                    // organizer or the sheets database.
                    OrganizerForm.CreateOrganizerDatabase(dbS);
                    dbS.DescribeTable("Drawings");
                    MessageBox.Show("Database created.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Chooses the copy routine from the form's database name. Errors in either routine end the
        /// copy and are shown as a message.
        /// </summary>
        private void MYSQLCopyDB_Click(object sender, EventArgs e)
        {
            try
            {
                if (db == DefineConstants.DB.DORROTRACore.Organizer)
                    CopyOrganizerDB();
                else if (db == DefineConstants.DB.DORROTRACore.Sheets)
                    CopySheetsDB();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Chooses the metric or english sheet folder from the current drawing's unit system. It
        /// creates that folder and its par subfolder if they are missing, then returns the path of
        /// sheet.mdb. Example: a non-metric drawing gives
        /// PathShared\Sheets\english\Sheet\sheet.mdb.
        /// </summary>
        private string SheetDBName
        {
            get
            {
                string path = CoreAPI.PathShared + @"\Sheets\metric\Sheet";
                if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric)
                    path = CoreAPI.PathShared + @"\Sheets\english\Sheet";
                string par = path + "\\par";
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                if (!System.IO.Directory.Exists(par)) System.IO.Directory.CreateDirectory(par);
                return path + @"\sheet.mdb";
            }
        }

        /// <summary>
        /// Copies the local sheet file database to the MySQL database, then stores each sheet's
        /// drawing on the server.
        /// </summary>
        private void CopySheetsDB()
        {
            // The second button, No, is the default, so pressing Enter cancels the copy.
            if (MessageBox.Show(LTF.AreYouSure, LTF.Copy, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            var dbAccess = DBSQLite3.CreateFromFile(SheetDBName);
            var dbSQL = new DBSQLite3MYSQL(ConStrDB);
            
            label6.Text = "Copying... don't close the form";
            // Refresh repaints the label right away, since the copy runs on the UI thread and the
            // form gets no paint messages until it ends.
            label6.Refresh();

            System.Collections.Generic.List<string> strs = new System.Collections.Generic.List<string>();
            // Makes sure the Sheet table exists with the columns the insert rows carry. The checks
            // below add the later columns only when they are missing.
            dbSQL.CreateTable("Sheet");
            {
                strs.Add("fName");
                strs.Add("nbSteels");
                strs.Add("width");
                strs.Add("length");
                strs.Add("xOrigin");
                strs.Add("yOrigin");
                strs.Add("FullGrainContraH");
                strs.Add("FullGrainContraW");
                strs.Add("fPath");
                strs.Add("CreatedBy");
                strs.Add("UpdatedBy");
                strs.Add("description");
                strs.Add("camPath");
                strs.Add("Comment");
                strs.Add("TesselLevel");
                strs.Add("Size");
                strs.Add("sqlSizeDwg");
                strs.Add("thumbnail");
                strs.Add("dwgVersion");
                strs.Add("userID");
                strs.Add("userGroup");
                strs.Add("uploadLocked");
                strs.Add("uploadUser");
                strs.Add("uploadDate");
                strs.Add("ModificationDate");
                dbSQL.AddFields("Sheet", strs);
                if (!dbSQL.FieldExists("Sheet", "proportions"))
                    dbSQL.AddField("Sheet", "proportions");
                if (!dbSQL.FieldExists("Sheet", "sqlSizeDwg"))
                    dbSQL.AddField("Sheet", "sqlSizeDwg");
                if (!dbSQL.FieldExists("Sheet", "dwgVersion"))
                    dbSQL.AddField("Sheet", "dwgVersion");
                if (!dbSQL.FieldExists("Sheet", "ModificationDate"))
                    dbSQL.AddField("Sheet", "ModificationDate");
                if (!dbSQL.FieldExists("Sheet", "Quantity"))
                    dbSQL.AddField("Sheet", "Quantity");
                if (!dbSQL.FieldExists("Sheet", "GrainDirection"))
                {
                    dbSQL.AddField("Sheet", "GrainDirection");
                    // Sets the new column to 0 for rows already in the table, so no row is left
                    // with a null grain direction.
                    dbSQL.SQL("UPDATE Sheet SET GrainDirection = 0");
                }
            }
            dbSQL.CreateTable("Part");
            {
                strs.Clear();
                strs.Add("Name");
                strs.Add("SheetNumber");
                strs.Add("Drawing");
                dbSQL.AddFields("Part", strs);
            }
            dbSQL.SQL("CREATE TABLE Settings (Name string, integer1 bit)");
            dbSQL.SQL("DELETE FROM Part");

            // The source table is named Sheets and the target Sheet. Each source row is inserted
            // as a whole.
            var table = dbAccess.SQL("SELECT * FROM Sheets").ToRows();
            for (int iRow = 0; iRow < table.Count; iRow++)
            {
                // Shows a 1-based count, e.g. "3 / 40".
                label6.Text = (iRow + 1).ToString() + " / " + table.Count.ToString();
                label6.Refresh();
                dbSQL.Insert("Sheet", table[iRow]);
            }
            label6.Text = "";

            // Reads the rows back from the server so the loop below uses the server's IDs.
            table = dbSQL.Select("SELECT * FROM Sheet");
            // Saves the current sheets settings and switches them to the form's values, because
            // SheetDB and SetSQLSheet take their connection from these variables.
            string _MYSQLServer = CoreAPI.SystemVariables.SheetsServer;
            string _MYSQLPort = CoreAPI.SystemVariables.SheetsPort;
            string _MYSQLUsername = CoreAPI.SystemVariables.SheetsUser;
            string _MYSQLPassword = CoreAPI.SystemVariables.SheetsPassword;
            string _MYSQLDatabases = CoreAPI.SystemVariables.SheetsDB;
            bool _MYSQLUseMySQL = CoreAPI.SystemVariables.SheetsUseMySQL;
            CoreAPI.SystemVariables.SheetsServer = MYSQLServer.Text;
            CoreAPI.SystemVariables.SheetsPort = MYSQLPort.Text;
            CoreAPI.SystemVariables.SheetsUser = MYSQLUsername.Text;
            CoreAPI.SystemVariables.SheetsPassword = MYSQLPassword.Text;
            CoreAPI.SystemVariables.SheetsDB = MYSQLDatabases.Text;
            CoreAPI.SystemVariables.SheetsUseMySQL = checkBox1.Checked;

            // Empties Part again so the loop below fills it from scratch.
            dbSQL.SQL("DELETE FROM Part");

            for (int i = 0; i < table.Count; i++)
            {
                label6.Text = "Copying part images: " + i.ToString() + " / " + table.Count.ToString();
                label6.Refresh();
                var guid = table[i].AsInt("ID");
                // An error on one sheet is ignored so the remaining sheets are still processed.
                try
                {
                    var t = new Cam2d2.SheetDB() { id = guid };
                    var drw = t.LoadDrawing();
                    System.Drawing.Image image = null;
                    if (drw != null)
                        OrganizerForm.SetSQLSheet(guid, drw, ref image);
                }
                catch (Exception)
                {
                }
            }

            // Puts back the settings saved before the switch, so the copy does not change the
            // stored configuration.
            CoreAPI.SystemVariables.SheetsServer = _MYSQLServer;
            CoreAPI.SystemVariables.SheetsPort = _MYSQLPort;
            CoreAPI.SystemVariables.SheetsUser = _MYSQLUsername;
            CoreAPI.SystemVariables.SheetsPassword = _MYSQLPassword;
            CoreAPI.SystemVariables.SheetsDB = _MYSQLDatabases;
            CoreAPI.SystemVariables.SheetsUseMySQL = _MYSQLUseMySQL;
            label6.Text = "";
            MessageBox.Show("Database copied.");
        }

        /// <summary>
        /// Copies every table of the local organizer.mdb to the MySQL database, then rebuilds the
        /// Parts table from each drawing's entities.
        /// </summary>
        private void CopyOrganizerDB()
        {
            if (MessageBox.Show(LTF.AreYouSure, LTF.Copy, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            label6.Text = "Copying... don't close the form";
            label6.Refresh();
            var dbAccess = DBSQLite3.CreateFromFile(CoreAPI.PathShared + @"\organizer.mdb");
            var dbSQL = new DBSQLite3MYSQL(ConStrDB);

            // Creates the schema first so each DELETE below finds its table.
            OrganizerForm.CreateOrganizerDatabase(dbSQL);

            label6.Text = "Temporary tables...";
            label6.Refresh();

            // Each table is emptied and then filled with all source rows, so its server contents
            // end up matching the local file.
            dbSQL.SQL("DELETE FROM SheetFolderTemp");
            foreach (var row in dbAccess.SQL("SELECT * FROM SheetFolderTemp").ToRows())
                dbSQL.Insert("SheetFolderTemp", row);

            label6.Text = "Folder Parts...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM FolderPart");
            foreach (var row in dbAccess.SQL("SELECT * FROM FolderPart").ToRows())
                dbSQL.Insert("FolderPart", row);

            label6.Text = "Apply lists...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM Apply_lists");
            foreach (var row in dbAccess.SQL("SELECT * FROM Apply_lists").ToRows())
                dbSQL.Insert("Apply_lists", row);

            label6.Text = "Cumulative lists...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM CumulativeFamilyList");
            foreach (var row in dbAccess.SQL("SELECT * FROM CumulativeFamilyList").ToRows())
                dbSQL.Insert("CumulativeFamilyList", row);

            label6.Text = "Family lists...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM SheetFamilyList");
            foreach (var row in dbAccess.SQL("SELECT * FROM SheetFamilyList").ToRows())
                dbSQL.Insert("SheetFamilyList", row);

            label6.Text = "Drawing details...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM DrawingDetails");
            foreach (var row in dbAccess.SQL("SELECT * FROM DrawingDetails").ToRows())
                dbSQL.Insert("DrawingDetails", row);

            label6.Text = "Drawings...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM Drawings");
            var tableOrg = dbAccess.SQL("SELECT * FROM Drawings").ToRows();
            for (int iRow = 0; iRow < tableOrg.Count; iRow++)
            {
                // Counts from 0 here, unlike the sheets copy, e.g. "Drawings... 0 / 40" for the
                // first row.
                label6.Text = "Drawings... " + iRow.ToString() + " / " + tableOrg.Count.ToString();
                label6.Refresh();
                dbSQL.Insert("Drawings", tableOrg[iRow]);
            }

            label6.Text = "Drawing Fields...";
            label6.Refresh();
            dbSQL.SQL("DELETE FROM DrawingFields");
            foreach (var row in dbAccess.SQL("SELECT * FROM DrawingFields").ToRows())
                dbSQL.Insert("DrawingFields", row);
            // Every column of the local Drawings table is added to the server's Drawings table
            // before the rows are inserted again, in place of the first pass's rows.
            var fields = dbAccess.DescribeTable("Drawings");
            foreach (var field in fields)
                dbSQL.AddField("Drawings", field);
            dbSQL.SQL("DELETE FROM Drawings");

            tableOrg = dbAccess.SQL("SELECT * FROM Drawings").ToRows();
            // Counts drawings whose server ID differs from the local one. Example: a local row
            // with ID 7 whose Insert returns 12 adds one.
            var wrongs = 0;
            for (int iRow = 0; iRow < tableOrg.Count; iRow++)
            {
                label6.Text = "Drawings... " + iRow.ToString() + " / " + tableOrg.Count.ToString();
                label6.Refresh();
                var sql = dbSQL.Insert("Drawings", tableOrg[iRow]);
                if (tableOrg[iRow].AsInt("ID") != sql)
                    wrongs++;
            }

            // Server rows give the drawing IDs used to rebuild Parts.
            var table = dbSQL.Select("SELECT * FROM Drawings");
            // Same switch as in the sheets copy: GetEnts and SetSQLPart read their connection from
            // these variables.
            string _MYSQLServer = CoreAPI.SystemVariables.OrganizerServer;
            string _MYSQLPort = CoreAPI.SystemVariables.OrganizerPort;
            string _MYSQLUsername = CoreAPI.SystemVariables.OrganizerUser;
            string _MYSQLPassword = CoreAPI.SystemVariables.OrganizerPassword;
            string _MYSQLDatabases = CoreAPI.SystemVariables.OrganizerDB;
            bool _MYSQLUseMySQL = CoreAPI.SystemVariables.OrganizerUseMySQL;
            CoreAPI.SystemVariables.OrganizerServer = MYSQLServer.Text;
            CoreAPI.SystemVariables.OrganizerPort = MYSQLPort.Text;
            CoreAPI.SystemVariables.OrganizerUser = MYSQLUsername.Text;
            CoreAPI.SystemVariables.OrganizerPassword = MYSQLPassword.Text;
            CoreAPI.SystemVariables.OrganizerDB = MYSQLDatabases.Text;
            CoreAPI.SystemVariables.OrganizerUseMySQL = checkBox1.Checked;

            label6.Text = "Copy part images...";
            label6.Refresh();
            // Parts is emptied and then refilled with one SetSQLPart call for each part entity
            // found in each drawing.
            dbSQL.SQL("DELETE FROM Parts");

            for (int i = 0; i < table.Count; i++)
            {
                label6.Text = "Copying part images: " + i.ToString() + " / " + table.Count.ToString();
                label6.Refresh();
                var guid = table[i].AsInt("ID");
                // A drawing whose entities fail to load is skipped and the loop goes on.
                try
                {
                    foreach (var ent in OrganizerForm.GetEnts(guid))
                    {
                        if (ent is Cam2d2.EntityPart part)
                        {
                            OrganizerForm.SetSQLPart(guid, part);
                        }
                    }
                    
                }
                catch (Exception)
                {
                }
            }

            // Restores the settings that were in effect before the copy.
            CoreAPI.SystemVariables.OrganizerServer = _MYSQLServer;
            CoreAPI.SystemVariables.OrganizerPort = _MYSQLPort;
            CoreAPI.SystemVariables.OrganizerUser = _MYSQLUsername;
            CoreAPI.SystemVariables.OrganizerPassword = _MYSQLPassword;
            CoreAPI.SystemVariables.OrganizerDB = _MYSQLDatabases;
            CoreAPI.SystemVariables.OrganizerUseMySQL = _MYSQLUseMySQL;
            label6.Text = "";
            // Reports the mismatch count, because IDs that differ from the local ones break the
            // links between tables.
            if (wrongs > 0)
                MessageBox.Show("Database copied with " + wrongs.ToString() + " drawings not been copied with the same ID.\nTry again with another database.");
            else
                MessageBox.Show("Database copied.");
        }

        /// <summary>
        /// Save: writes the same six values that Load reads. The designer sets this button's
        /// DialogResult to OK, so the form closes after this handler and Apply returns true.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (db == DefineConstants.DB.DORROTRACore.Organizer)
            {
                CoreAPI.SystemVariables.OrganizerServer     = MYSQLServer.Text;
                CoreAPI.SystemVariables.OrganizerPort       = MYSQLPort.Text;
                CoreAPI.SystemVariables.OrganizerUser       = MYSQLUsername.Text;
                CoreAPI.SystemVariables.OrganizerPassword   = MYSQLPassword.Text;
                CoreAPI.SystemVariables.OrganizerDB         = MYSQLDatabases.Text;
                CoreAPI.SystemVariables.OrganizerUseMySQL   = checkBox1.Checked;
            }
            else if (db == DefineConstants.DB.DORROTRACore.Sheets)
            {
                CoreAPI.SystemVariables.SheetsServer    = MYSQLServer.Text;
                CoreAPI.SystemVariables.SheetsPort      = MYSQLPort.Text;
                CoreAPI.SystemVariables.SheetsUser      = MYSQLUsername.Text;
                CoreAPI.SystemVariables.SheetsPassword  = MYSQLPassword.Text;
                CoreAPI.SystemVariables.SheetsDB        = MYSQLDatabases.Text;
                CoreAPI.SystemVariables.SheetsUseMySQL  = checkBox1.Checked;
            }

        }

        #region Windows Form Designer Code

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Load overwrites the text box, combo box and check box defaults when
        /// the database name matches.
        /// </summary>
        private void InitializeComponent()
        {
            this.MYSQLPassword = new System.Windows.Forms.TextBox();
            this.button9 = new System.Windows.Forms.Button();
            this.MYSQLDatabases = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.MYSQLPort = new System.Windows.Forms.TextBox();
            this.MYSQLUsername = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.MYSQLServer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.MYSQLCopyDB = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.TestConnection = new System.Windows.Forms.Button();
            this.CreateDatabaseBtn = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // MYSQLPassword
            // 
            this.MYSQLPassword.Location = new System.Drawing.Point(15, 142);
            this.MYSQLPassword.Name = "MYSQLPassword";
            this.MYSQLPassword.PasswordChar = '*';
            this.MYSQLPassword.Size = new System.Drawing.Size(210, 20);
            this.MYSQLPassword.TabIndex = 24;
            this.MYSQLPassword.Text = "<password>";
            // 
            // button9
            // 
            this.button9.FlatAppearance.BorderSize = 0;
            this.button9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button9.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Refresh;
            this.button9.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button9.Location = new System.Drawing.Point(228, 185);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(26, 21);
            this.button9.TabIndex = 31;
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // MYSQLDatabases
            // 
            this.MYSQLDatabases.FormattingEnabled = true;
            this.MYSQLDatabases.Location = new System.Drawing.Point(15, 185);
            this.MYSQLDatabases.Name = "MYSQLDatabases";
            this.MYSQLDatabases.Size = new System.Drawing.Size(210, 21);
            this.MYSQLDatabases.TabIndex = 30;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "MySQL Name";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(12, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "MySQL Port";
            // 
            // MYSQLPort
            // 
            this.MYSQLPort.Location = new System.Drawing.Point(15, 64);
            this.MYSQLPort.Name = "MYSQLPort";
            this.MYSQLPort.Size = new System.Drawing.Size(75, 20);
            this.MYSQLPort.TabIndex = 20;
            this.MYSQLPort.Text = "3306";
            // 
            // MYSQLUsername
            // 
            this.MYSQLUsername.Location = new System.Drawing.Point(15, 103);
            this.MYSQLUsername.Name = "MYSQLUsername";
            this.MYSQLUsername.Size = new System.Drawing.Size(210, 20);
            this.MYSQLUsername.TabIndex = 22;
            this.MYSQLUsername.Text = "dorrotra";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(12, 168);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 29;
            this.label5.Text = "Databases";
            // 
            // MYSQLServer
            // 
            this.MYSQLServer.Location = new System.Drawing.Point(15, 25);
            this.MYSQLServer.Name = "MYSQLServer";
            this.MYSQLServer.Size = new System.Drawing.Size(210, 20);
            this.MYSQLServer.TabIndex = 18;
            this.MYSQLServer.Text = "127.0.0.1";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(12, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 23;
            this.label3.Text = "Username";
            // 
            // MYSQLCopyDB
            // 
            this.MYSQLCopyDB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.MYSQLCopyDB.Location = new System.Drawing.Point(15, 279);
            this.MYSQLCopyDB.Name = "MYSQLCopyDB";
            this.MYSQLCopyDB.Size = new System.Drawing.Size(210, 23);
            this.MYSQLCopyDB.TabIndex = 28;
            this.MYSQLCopyDB.Text = "Copy database";
            this.MYSQLCopyDB.UseVisualStyleBackColor = true;
            this.MYSQLCopyDB.Click += new System.EventHandler(this.MYSQLCopyDB_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(12, 126);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "Password";
            // 
            // TestConnection
            // 
            this.TestConnection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TestConnection.Location = new System.Drawing.Point(15, 221);
            this.TestConnection.Name = "TestConnection";
            this.TestConnection.Size = new System.Drawing.Size(210, 23);
            this.TestConnection.TabIndex = 26;
            this.TestConnection.Text = "Test connection";
            this.TestConnection.UseVisualStyleBackColor = true;
            this.TestConnection.Click += new System.EventHandler(this.TestConnection_Click);
            // 
            // CreateDatabaseBtn
            // 
            this.CreateDatabaseBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CreateDatabaseBtn.Location = new System.Drawing.Point(15, 250);
            this.CreateDatabaseBtn.Name = "CreateDatabaseBtn";
            this.CreateDatabaseBtn.Size = new System.Drawing.Size(210, 23);
            this.CreateDatabaseBtn.TabIndex = 27;
            this.CreateDatabaseBtn.Text = "Create database";
            this.CreateDatabaseBtn.UseVisualStyleBackColor = true;
            this.CreateDatabaseBtn.Click += new System.EventHandler(this.CreateDatabaseBtn_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(53, 355);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 32;
            this.button1.Text = "Save";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(134, 355);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 33;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(15, 332);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(83, 17);
            this.checkBox1.TabIndex = 34;
            this.checkBox1.Text = "Apply MySQL";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label6.Location = new System.Drawing.Point(19, 304);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(206, 23);
            this.label6.TabIndex = 35;
            this.label6.Text = "label6";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // MySQLSettingsForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(261, 390);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.MYSQLPassword);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.MYSQLDatabases);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.MYSQLPort);
            this.Controls.Add(this.MYSQLUsername);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.MYSQLServer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.MYSQLCopyDB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.TestConnection);
            this.Controls.Add(this.CreateDatabaseBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MySQLSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SQL Settings";
            this.Load += new System.EventHandler(this.MySQLSettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private TextBox MYSQLPassword;
        private Button button9;
        /// <summary>
        /// Editable combo box. Its Text is the database name used by test, create, copy and save,
        /// whether typed or chosen from the refreshed list.
        /// </summary>
        private ComboBox MYSQLDatabases;
        private Label label1;
        private Label label2;
        private TextBox MYSQLPort;
        private TextBox MYSQLUsername;
        private Label label5;
        private TextBox MYSQLServer;
        private Label label3;
        private Button MYSQLCopyDB;
        private Label label4;
        private Button TestConnection;
        private Button CreateDatabaseBtn;
        private Button button1;
        private Button button2;
        private CheckBox checkBox1;
        /// <summary>
        /// Status label for copy progress. Load clears it, and each copy step sets and repaints it.
        /// </summary>
        private Label label6;

        #endregion
    }
}
