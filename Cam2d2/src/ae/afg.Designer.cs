namespace ae {
    using DALVEREX;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    
    
    public class afg : Form {
        
        private IContainer components;
        
        private Button cancelButton;
        
        private Button importButton;
        
        private OpenFileDialog importFileDialog;
        
        private ListBox licenseListBox;
        
        private Button infoButton;
        
        private Label countCaptionLabel;
        
        private Label countLabel;
        
        private Label titleLabel;
        
        private ListBox dongleListBox;
        
        private Button refreshButton;
        
        private TextBox licenseFileTextBox;
        
        private Button browseButton;
        
        private Label warningLabel;
        
        private OpenFileDialog licenseFileDialog;
        
        private Label licenseFileLabel;
        
        private ToolTip toolTip;
        
        private Button clearButton;
        
        private Label dongleLabel;
        
        private CheckBox optionCheckBox;

        private afi licenses = new afi(DALVEREX.DORROTRA.CoreAPI.PathData);

        public afg() {
            this.InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
        }
        
        private void OnImportClick(object sender, EventArgs e) {
            if (DALVEREX.DORROTRA.CoreAPI.IsControlDown()) { DALVEREX.DORROTRA.CoreAPI.IsShiftDown();}
            if (this.importFileDialog.ShowDialog() == DialogResult.OK) {
                System.Collections.Generic.Dictionary<string, ae.LicenseEntry> imported = new System.Collections.Generic.Dictionary<string, ae.LicenseEntry>();
                if (!ae.afd.cuz(this.importFileDialog.FileName, ref imported, true)) {
                    return;
                }
                this.licenses.cxw().Clear();
                foreach (System.Collections.Generic.KeyValuePair<string, ae.LicenseEntry> pair in imported) {
                    this.licenses.cxw()[pair.Key] = pair.Value;
                }
                this.licenses.cxu(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.pqj());
                this.RefreshDongles();
                this.RefreshLicenseList();
            }
        }
        
        private bool LoadLicenseFile(string path) {
            ae.LicenseInfo license = ae.LicenseInfo.FromString(System.IO.File.ReadAllText(path));
            if (license == null) {
                return false;
            }
            int result = default(int);
            if (!license.Update(out result)) {
                return false;
            }
            ae.afd.cuz(license);
            this.licenses = new afi(DALVEREX.DORROTRA.CoreAPI.PathData);
            return true;
        }
        
        private void OnShown(object sender, EventArgs e) {
            DALVEREX.DORROTRA.CoreAPI.StopFloatingTimer();
            this.licenseFileTextBox.Text = ae.afd.cuz();
            this.toolTip.SetToolTip(this.licenseFileTextBox, ae.afd.cuz());
            this.warningLabel.Visible = (this.licenseFileTextBox.Text != ad.ajm.dkb());
            this.optionCheckBox.Enabled = (this.licenseFileTextBox.Text != ad.ajm.dkb());
            this.optionCheckBox.Checked = ae.afd.cva();
            this.importButton.Enabled = (this.licenseFileTextBox.Text == ad.ajm.dkb());
            this.Text = DALVEREX.DORROTRA.LTF.Password + ad.ajm.dne() + DALVEREX.DORROTRA.CoreAPI.VersionString;
            this.RefreshLicenseList();
            System.Windows.Forms.Application.DoEvents();
            this.RefreshDongles();
        }
        
        private void RefreshDongles() {
            this.dongleListBox.Items.Clear();
            ae.afd.cvb();
            ae.afd.cve();
            foreach (ae.User dongle in ae.afd.cve()) {
                this.dongleListBox.Items.Add(dongle.ToString());
            }
            this.ShowLicenseCount(this.licenses.cxt());
        }
        
        private void ShowLicenseCount(int count) {
            this.countLabel.Text = count.ToString();
            this.countLabel.ForeColor = (((count > 0)
                        ? Color.Green
                        : Color.Red));
        }
        
        private void RefreshLicenseList() {
            this.licenseListBox.BeginUpdate();
            this.licenseListBox.Items.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, ae.LicenseEntry> pair in this.licenses.cxw()) {
                this.licenseListBox.Items.Add(pair.Key + ad.ajm.efy() + pair.Value.Number.ToString() + ad.ajm.dtz() + pair.Value.Count.ToString());
            }
            this.licenseListBox.EndUpdate();
        }
        
        private void OnLicenseListDrawItem(object sender, DrawItemEventArgs e) {
            e.DrawBackground();
            if (e.Index < 0) {
                return;
            }
            System.Drawing.Brush brush = Brushes.Black;
            if ((((e.State & DrawItemState.Selected) 
                        == DrawItemState.Selected) 
                        == true)) {
                brush = SystemBrushes.HighlightText;
            }
            e.DrawBackground();
            string text = this.licenseListBox.Items[e.Index].ToString();
            string message = ad.ajm.dkb();
            int value1;
			int value2; 
			int value3; 
			int value4; 
			int value5;
            DALVEREX.DORROTRA.CoreAPI.clu(out value1, out value2, out value3, out value4, out value5);
            ae.User dongle;
            if (!this.licenses.cxr(text.Split('_')[0], value1, value2, ref message, out dongle)) {
                brush = Brushes.Red;
                text = (text + ad.ajm.pqk());
            }
            e.Graphics.DrawString(text, this.licenseListBox.Font, brush, e.Bounds.Left, e.Bounds.Top);
        }
        
        private void OnInfoClick(object sender, EventArgs e) {
            MessageBox.Show(ad.ajm.pql());
        }
        
        private void OnRefreshClick(object sender, EventArgs e) {
            this.licenses = new afi(DALVEREX.DORROTRA.CoreAPI.PathData);
            this.RefreshDongles();
            this.RefreshLicenseList();
        }
        
        private void ShowRentalForm() {
            using (DALVEREX.DORROTRA.Lock.RentalForm rentalForm = new DALVEREX.DORROTRA.Lock.RentalForm()) {
                rentalForm.ShowDialog();
                this.Close();
            }
        }
        
        private void CheckFolderAccess(string folder, out bool canRead, out bool canWrite) {
            canRead = false;
            canWrite = false;
            string testFile = System.IO.Path.Combine(folder, System.Guid.NewGuid()
                            .ToString() + ad.ajm.hbk());
            try {
                System.IO.File.WriteAllText(testFile, ad.ajm.fku());
            }
            catch {
                try {
                    string[] files = System.IO.Directory.GetFiles(folder);
                    int index = 0;
                    while ((index < files.Length)) {
                        string file = files[index];
                        try {
                            System.IO.File.ReadAllBytes(file);
                            canRead = true;
                            break;
                        }
                        catch {
                            break;
                        }
                    }
                }
                catch {
                }
                return;
            }
            if (System.IO.File.Exists(testFile)) {
                canWrite = true;
                try {
                    System.IO.File.ReadAllText(testFile);
                    canRead = true;
                }
                catch {
                }
                System.IO.File.Delete(testFile);
            }
        }
        
        private void OnBrowseClick(object sender, EventArgs e) {
            if (this.licenseFileDialog.ShowDialog() == DialogResult.OK) {
                string folder = System.IO.Path.GetDirectoryName(this.licenseFileDialog.FileName);
                bool canRead = default(bool);
                bool canWrite = default(bool);
                this.CheckFolderAccess(folder, out canRead, out canWrite);
                if ((canRead && canWrite) == false) {
                    MessageBox.Show(DALVEREX.DORROTRA.LTF.NotAllowed + ad.ajm.pqm());
                    return;
                }
                this.licenseFileTextBox.Text = this.licenseFileDialog.FileName;
                ae.afd.cuz(this.licenseFileDialog.FileName);
                this.toolTip.SetToolTip(this.licenseFileTextBox, ae.afd.cuz());
                this.warningLabel.Visible = (this.licenseFileTextBox.Text != ad.ajm.dkb());
                this.optionCheckBox.Enabled = (this.licenseFileTextBox.Text != ad.ajm.dkb());
                this.importButton.Enabled = (this.licenseFileTextBox.Text == ad.ajm.dkb());
            }
        }
        
        private void OnClearClick(object sender, EventArgs e) {
            this.licenseFileTextBox.Text = ad.ajm.dkb();
            ae.afd.cuz(ad.ajm.dkb());
            this.toolTip.SetToolTip(this.licenseFileTextBox, ae.afd.cuz());
            this.warningLabel.Visible = (this.licenseFileTextBox.Text != ad.ajm.dkb());
            this.optionCheckBox.Enabled = (this.licenseFileTextBox.Text != ad.ajm.dkb());
            this.importButton.Enabled = (this.licenseFileTextBox.Text == ad.ajm.dkb());
        }
        
        private void OnFormKeyDown(object sender, KeyEventArgs e) {
            if (((e.KeyCode == Keys.Delete) 
                        && (this.licenseListBox.SelectedIndex >= 0))) {
                int selectedIndex = this.licenseListBox.SelectedIndex;
                string selectedText = this.licenseListBox.SelectedItem.ToString();
                this.licenses.cxw().Remove(selectedText.Split('_')[0]);
                this.licenses.cxu(DALVEREX.DORROTRA.CoreAPI.PathData + ad.ajm.pqj());
                this.RefreshLicenseList();
                if (selectedIndex >= this.licenseListBox.Items.Count) {
                    selectedIndex = (this.licenseListBox.Items.Count - 1);
                }
                this.licenseListBox.SelectedIndex = selectedIndex;
            }
        }
        
        private void OnCancelClick(object sender, EventArgs e) {
        }
        
        private void OnTitleLabelDoubleClick(object sender, MouseEventArgs e) {
        }
        
        private void OnLicenseFileTextChanged(object sender, EventArgs e) {
        }
        
        private void OnOptionCheckedChanged(object sender, EventArgs e) {
            ae.afd.cuz(this.optionCheckBox.Checked);
        }
        
        protected override void Dispose(bool disposing) {
            if ((disposing 
                        && (this.components != null))) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ae.afg));
            this.cancelButton = new Button();
            this.importButton = new Button();
            this.importFileDialog = new OpenFileDialog();
            this.licenseListBox = new ListBox();
            this.infoButton = new Button();
            this.countCaptionLabel = new Label();
            this.countLabel = new Label();
            this.titleLabel = new Label();
            this.dongleListBox = new ListBox();
            this.refreshButton = new Button();
            this.licenseFileTextBox = new TextBox();
            this.browseButton = new Button();
            this.warningLabel = new Label();
            this.licenseFileDialog = new OpenFileDialog();
            this.licenseFileLabel = new Label();
            this.clearButton = new Button();
            this.toolTip = new ToolTip(this.components);
            this.dongleLabel = new Label();
            this.optionCheckBox = new CheckBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, ad.ajm.dlc());
            this.cancelButton.Name = ad.ajm.dlc();
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.OnCancelClick);
            // 
            // importButton
            // 
            resources.ApplyResources(this.importButton, ad.ajm.dky());
            this.importButton.Name = ad.ajm.dky();
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new EventHandler(this.OnImportClick);
            // 
            // importFileDialog
            // 
            this.importFileDialog.DefaultExt = ad.ajm.ppi();
            resources.ApplyResources(this.importFileDialog, ad.ajm.dld());
            // 
            // licenseListBox
            // 
            this.licenseListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.licenseListBox.FormattingEnabled = true;
            resources.ApplyResources(this.licenseListBox, ad.ajm.dxp());
            this.licenseListBox.Name = ad.ajm.dxp();
            this.licenseListBox.DrawItem += new DrawItemEventHandler(this.OnLicenseListDrawItem);
            // 
            // infoButton
            // 
            resources.ApplyResources(this.infoButton, ad.ajm.dku());
            this.infoButton.Name = ad.ajm.dku();
            this.infoButton.UseVisualStyleBackColor = true;
            this.infoButton.Click += new EventHandler(this.OnInfoClick);
            // 
            // countCaptionLabel
            // 
            resources.ApplyResources(this.countCaptionLabel, ad.ajm.dtj());
            this.countCaptionLabel.Name = ad.ajm.dtj();
            // 
            // countLabel
            // 
            resources.ApplyResources(this.countLabel, ad.ajm.eav());
            this.countLabel.Name = ad.ajm.eav();
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, ad.ajm.ebw());
            this.titleLabel.Name = ad.ajm.ebw();
            this.titleLabel.MouseDoubleClick += new MouseEventHandler(this.OnTitleLabelDoubleClick);
            // 
            // dongleListBox
            // 
            this.dongleListBox.FormattingEnabled = true;
            resources.ApplyResources(this.dongleListBox, ad.ajm.fhy());
            this.dongleListBox.Name = ad.ajm.fhy();
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, ad.ajm.dkt());
            this.refreshButton.Name = ad.ajm.dkt();
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new EventHandler(this.OnRefreshClick);
            // 
            // licenseFileTextBox
            // 
            resources.ApplyResources(this.licenseFileTextBox, ad.ajm.elw());
            this.licenseFileTextBox.Name = ad.ajm.elw();
            this.licenseFileTextBox.ReadOnly = true;
            this.licenseFileTextBox.TextChanged += new EventHandler(this.OnLicenseFileTextChanged);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, ad.ajm.dti());
            this.browseButton.FlatAppearance.BorderSize = 0;
            this.browseButton.Image = (System.Drawing.Image)DALVEREX.DORROTRA.Glyphs.Open11;
            this.browseButton.Name = ad.ajm.dti();
            this.toolTip.SetToolTip(this.browseButton, resources.GetString(ad.ajm.gcg()));
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.OnBrowseClick);
            // 
            // warningLabel
            // 
            this.warningLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.warningLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.warningLabel, ad.ajm.dlb());
            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Name = ad.ajm.dlb();
            // 
            // licenseFileDialog
            // 
            this.licenseFileDialog.DefaultExt = ad.ajm.pqn();
            resources.ApplyResources(this.licenseFileDialog, ad.ajm.jwk());
            // 
            // licenseFileLabel
            // 
            resources.ApplyResources(this.licenseFileLabel, ad.ajm.dyd());
            this.licenseFileLabel.Name = ad.ajm.dyd();
            // 
            // clearButton
            // 
            resources.ApplyResources(this.clearButton, ad.ajm.dks());
            this.clearButton.FlatAppearance.BorderSize = 0;
            this.clearButton.Image = (System.Drawing.Image)DALVEREX.DORROTRA.Glyphs.Erase;
            this.clearButton.Name = ad.ajm.dks();
            this.toolTip.SetToolTip(this.clearButton, resources.GetString(ad.ajm.gmk()));
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new EventHandler(this.OnClearClick);
            // 
            // dongleLabel
            // 
            resources.ApplyResources(this.dongleLabel, ad.ajm.dzr());
            this.dongleLabel.Name = ad.ajm.dzr();
            // 
            // optionCheckBox
            // 
            resources.ApplyResources(this.optionCheckBox, ad.ajm.ppj());
            this.optionCheckBox.Name = ad.ajm.ppj();
            this.optionCheckBox.UseVisualStyleBackColor = true;
            this.optionCheckBox.CheckedChanged += new EventHandler(this.OnOptionCheckedChanged);
            // 
            // afg
            // 
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.optionCheckBox);
            this.Controls.Add(this.dongleLabel);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.licenseFileLabel);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.licenseFileTextBox);
            this.Controls.Add(this.dongleListBox);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.countLabel);
            this.Controls.Add(this.countCaptionLabel);
            this.Controls.Add(this.infoButton);
            this.Controls.Add(this.licenseListBox);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.pqo();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.OnShown);
            this.KeyDown += new KeyEventHandler(this.OnFormKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
