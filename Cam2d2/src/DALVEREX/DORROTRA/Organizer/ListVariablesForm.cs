/*
 * A dialog that lists the variable names stored in the organizer database for one id, in position
 * order, and lets the user append a new name. The list is reloaded from the database each time the
 * form is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DALVEREX.DORROTRA.DB;

namespace DALVEREX.DORROTRA.Organizer {
    public class ListVariablesForm : Form {
        private IContainer components;
        private Button CancelBtn;
        private ListBox listBox1;
        private Button button1;

        int id = -1;

        public ListVariablesForm(int id) {
            this.id = id;
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        private void OkBtn_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }

        private void CancelBtn_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        private void ListVariablesForm_Shown(object sender, EventArgs e) {
            DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + FilePaths.OrganizerDatabase);
            List<Row> rows = db.Select(Strings.SelectVariables + id.ToString() + Strings.OrderVariablePos);
            listBox1.Items.Clear();
            foreach (Row r in rows) {
                listBox1.Items.Add(r.AsString(Strings.PartName));
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            // The input dialog starts from Strings.NoValue. Cancelling it adds nothing.
            String name = Strings.NoValue;
            if (!InputStringForm.Show(Strings.AddVariable, LTF.Data, ref name, false, false, false)) {
                return;
            }

            DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + FilePaths.OrganizerDatabase);

            Row data = new Row();
            data[Strings.PartName] = name;
            data[Strings.VariableRowId] = id;
            // The new variable's position is the current number of list items, so with 3 names
            // shown it gets position 3 and sorts after them. This holds only while the list
            // matches the stored rows.
            data[Strings.Pos] = listBox1.Items.Count;

            db.Insert(TableNames.VariableNames, data);
            listBox1.Items.Add(name);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ListVariablesForm));
            CancelBtn = new Button();
            listBox1 = new ListBox();
            button1 = new Button();
            SuspendLayout();

            resources.ApplyResources(CancelBtn, "CancelBtn");
            CancelBtn.Name = "CancelBtn";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += new EventHandler(CancelBtn_Click);

            listBox1.FormattingEnabled = true;
            resources.ApplyResources(listBox1, "listBox1");
            listBox1.Name = "listBox1";

            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(button1);
            Controls.Add(listBox1);
            Controls.Add(CancelBtn);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ListVariablesForm";
            ShowInTaskbar = false;
            Shown += new EventHandler(ListVariablesForm_Shown);
            ResumeLayout(false);
        }
    }
}
