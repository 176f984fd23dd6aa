/*
 * Shows a modal dialog for one license object, with its status, module and expiry, and buttons to
 * activate, deactivate, import a license file or copy error text. On Load, RefreshConnection tests
 * connectivity and sets isOnline. That flag decides whether each action goes online or through
 * request files and manual forms. RefreshStatus repaints the labels and sets needsActivation,
 * which the activate buttons read to choose between activating and deactivating. Deactivation
 * replaces the license with a new afl.Create(false) object, both in the field and in
 * CoreAPI.DALVEREXLicense. Most actions end with RefreshStatus so the labels match the license.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.LicenseSystem;
using ad;
using afl = ae.DorrotraLicense;

namespace ae
{
    public class afk : Form
    {
        /// <summary>
        /// The license being shown. After deactivation it is reassigned, so never cache it outside
        /// this field.
        /// </summary>
        private afl license;

        /// <summary>
        /// RefreshStatus resets it, and only the validation-error branch fills it again.
        /// CopyInfoButton_Click and the offline file import also write it.
        /// </summary>
        private string errorText = ajm.dkb();

        /// <summary>
        /// Stays true until RefreshStatus finds a license type that is set and is not Trial. False
        /// sends ActivateButton_Click down the deactivation path.
        /// </summary>
        private bool needsActivation = true;

        /// <summary>
        /// Written only by RefreshConnection, so it stays false until the form's Load event runs.
        /// </summary>
        private bool isOnline;

        private IContainer components;

        private Button activateButton;

        private Button closeButton;

        private Label expiryLabel;

        private Label statusLabel;

        private Label moduleLabel;

        private Label moduleCaptionLabel;

        private Label expiryCaptionLabel;

        private Button copyInfoButton;

        private Button onlineButton;

        private Panel sidePanel;

        private Button licenseFileButton;

        private ToolTip toolTip;

        private Button manualActivateButton;

        /// <summary>
        /// Translation runs after InitializeComponent so the controls exist. This title replaces
        /// the one set in InitializeComponent. Labels stay unfilled until Form_Load.
        /// </summary>
        internal afk(afl license)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
            this.license = license;
            Text = LTF.License + ajm.ecb() + Environment.UserName + ajm.ecc();
        }

        /// <summary>
        /// A null license shows a message and opens no dialog. The using block disposes the form
        /// once the modal loop ends.
        /// </summary>
        internal static void ShowLicenseDialog(afl license)
        {
            if (license == null)
            {
                MessageBox.Show(ajm.frh(), ajm.nnt());
                return;
            }
            using (afk afk = new afk(license))
            {
                afk.ShowDialog();
            }
        }

        /// <summary>
        /// In activation mode, online goes to ActivationFormUsername. Offline, it stops with a
        /// message when czr() is true and otherwise opens the manual activation form. In
        /// deactivation mode it asks the license to deactivate and then, if needed, saves a request
        /// file.
        /// </summary>
        private void ActivateButton_Click(object sender, EventArgs e)
        {
            if (needsActivation)
            {
                if (isOnline)
                {
                    ActivationFormUsername.ActivateLicense(this.license);
                }
                else
                {
                    if (this.license.czr())
                    {
                        MessageBox.Show(ajm.psx(), ajm.nnt());
                        return;
                    }
                    ManualActivationForm.Apply(this.license, Environment.UserName);
                    this.RefreshStatus();
                    return;
                }
            }
            else
            {
                // This overload reports success, a message for failure, and needsFile for whether
                // a request file must be written.
                bool succeeded = this.license.czc(out string message, out _, out bool needsFile);
                // An offline failure is still handled as a deactivation by way of a request file.
                // Cancelling the save dialog leaves the license untouched.
                if (!succeeded && !isOnline)
                {
                    if (!SaveRequestFile())
                    {
                        RefreshStatus();
                        return;
                    }
                    MessageBox.Show(ajm.psy(), ajm.nnt());
                    // After deactivation the license is replaced by a fresh one from
                    // afl.Create(false). The field and CoreAPI.DALVEREXLicense are kept pointing at the
                    // same object.
                    license.czv();
                    CoreAPI.DALVEREXLicense = afl.Create(false);
                    license = CoreAPI.DALVEREXLicense;
                    return;
                }
                if (!succeeded)
                {
                    MessageBox.Show(ajm.psz() + message, ajm.nnt());
                }
                else
                {
                    if (needsFile)
                    {
                        if (!SaveRequestFile())
                        {
                            RefreshStatus();
                            return;
                        }
                        MessageBox.Show(ajm.psy(), ajm.nnt());
                    }
                    else
                    {
                        MessageBox.Show(ajm.pta(), ajm.nnt());
                    }
                    // The same replacement as in the offline branch. Here it follows both the file
                    // and the no-file outcome.
                    license.czv();
                    CoreAPI.DALVEREXLicense = afl.Create(false);
                    license = CoreAPI.DALVEREXLicense;
                }
            }
            RefreshStatus();
        }

        /// <summary>
        /// Suggests a file name built around license.dac() and writes the request through the
        /// one-argument czc overload. It returns false when the user cancels, and callers then only
        /// refresh.
        /// </summary>
        private bool SaveRequestFile()
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.FileName = ajm.ptb() + this.license.dac() + ajm.ptc();
                saveFileDialog.Filter = ajm.pte();
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    this.license.czc(saveFileDialog.FileName);
                    return true;
                }
            }
            return false;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            RefreshConnection();
        }

        private void RefreshStatus()
        {
            // czt() is called before any getter is read, so every value below comes after it.
            this.license.czt();
            bool hasUsage = this.license.dai() > 0;
            errorText = ajm.dkb();
            // A license type of 0 counts as having no license at all.
            bool hasLicenseType = this.license.GetLicenseType() != 0;
            bool isTrial = this.license.GetLicenseType() == MyLicenseType.Trial;
            bool isValid = this.license.GetIsValid();
            bool expireError = this.license.ValidationErrors.ExpireError;
            bool systemError = this.license.ValidationErrors.SystemError;
            int daysLeft = this.license.DaysUntilExpiry();
            string moduleText = this.license.GetLicenseModule().ToString();
            if (this.license.GetLicenseModule() == MyLicenseModule.Standard)
            {
                moduleText = ajm.ptf();
            }
            else if (this.license.GetLicenseModule() == MyLicenseModule.Advanced)
            {
                moduleText = ajm.ptg();
            }
            // For example, a Temp license with the Standard module and usage gives the text
            // ajm.pth() + ajm.ptf() + ajm.pti().
            if (this.license.GetLicenseType() == MyLicenseType.Temp)
            {
                moduleText = ajm.pth() + moduleText;
            }
            if (hasUsage)
            {
                moduleText += ajm.pti();
            }
            // The file button works only for a Local license with a dai() count of zero.
            licenseFileButton.Enabled = (this.license.GetLicenseType() == MyLicenseType.Local && !hasUsage);
            if (isOnline)
            {
                licenseFileButton.Text = ajm.mcj();
            }
            else
            {
                licenseFileButton.Text = ajm.ptj();
            }
            // Having no type, or a Trial type, puts the dialog in activation mode.
            if (!hasLicenseType | isTrial)
            {
                statusLabel.BackColor = System.Drawing.Color.FromArgb(255, 100, 100);
                if (isOnline)
                {
                    activateButton.Text = ajm.ptk();
                }
                else
                {
                    activateButton.Text = ajm.ptl();
                }
                needsActivation = true;
                manualActivateButton.Enabled = true;
                statusLabel.Text = ajm.ptm();
                moduleLabel.Text = ajm.dkb();
                expiryLabel.Text = ajm.dkb();
                if (isTrial)
                {
                    // A trial shows green when CoreAPI.Prot.cxw() holds the ajm.krz() key, or when
                    // afd.cuz() differs from ajm.dkb(). Otherwise it shows the trial end date.
                    if (CoreAPI.Prot.cxw().ContainsKey(ajm.krz()))
                    {
                        statusLabel.BackColor = System.Drawing.Color.FromArgb(100, 255, 100);
                        statusLabel.Text = ajm.ptn();
                        moduleLabel.Text = ajm.pto();
                        expiryLabel.Text = ajm.dkb();
                    }
                    else if (afd.cuz() != ajm.dkb())
                    {
                        statusLabel.BackColor = System.Drawing.Color.FromArgb(100, 255, 100);
                        statusLabel.Text = ajm.ptn();
                        moduleLabel.Text = ajm.ptp();
                        expiryLabel.Text = ajm.dkb();
                    }
                    else
                    {
                        moduleLabel.Text = ajm.ptq();
                        expiryLabel.Text = license.EffectiveEndDate.ToLocalTime().ToShortDateString();
                        // The days suffix appears only when daysLeft is positive. With 0 days,
                        // only the date is shown.
                        if (daysLeft > 0)
                        {
                            expiryLabel.Text = expiryLabel.Text + ajm.ptr() + daysLeft + ajm.ptt();
                        }
                    }
                }
            }
            else
            {
                if (isOnline)
                {
                    activateButton.Text = ajm.ptu();
                }
                else
                {
                    activateButton.Text = ajm.ptv();
                }
                // A typed, non-trial license switches the dialog to deactivation mode and disables
                // manual activation.
                needsActivation = false;
                manualActivateButton.Enabled = false;
                if (isValid)
                {
                    statusLabel.BackColor = System.Drawing.Color.PaleGreen;
                    statusLabel.Text = license.LicenseID + ajm.ptw();
                    moduleLabel.Text = moduleText;
                    expiryLabel.Text = license.EffectiveEndDate.ToLocalTime().ToShortDateString() + ajm.ptr() + daysLeft + ajm.ptt();
                }
                else
                {
                    statusLabel.BackColor = System.Drawing.Color.FromArgb(255, 100, 100);
                    // An expiry error with no system error gets its own status text. Only the
                    // other failures copy ErrorString into errorText.
                    if (expireError && !systemError)
                    {
                        statusLabel.Text = license.LicenseID + ajm.ptz();
                        moduleLabel.Text = moduleText;
                        expiryLabel.Text = license.EffectiveEndDate.ToLocalTime().ToShortDateString();
                        if (daysLeft > 0)
                        {
                            expiryLabel.Text = expiryLabel.Text + ajm.ptr() + daysLeft + ajm.ptt();
                        }
                    }
                    else
                    {
                        statusLabel.Text = license.LicenseID + ajm.pua();
                        moduleLabel.Text = moduleText;
                        expiryLabel.Text = license.EffectiveEndDate.ToLocalTime().ToShortDateString();
                        if (daysLeft > 0)
                        {
                            expiryLabel.Text = expiryLabel.Text + ajm.ptr() + daysLeft + ajm.ptt();
                        }
                        errorText = this.license.ValidationErrors.ErrorString;
                    }
                }
            }
            // Copying info is offered only while the license is not valid.
            copyInfoButton.Enabled = !isValid;
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void CopyInfoButton_Click(object sender, EventArgs e)
        {
            // The text to copy comes from czc() and not from the cached errorText. It is used only
            // when it differs from ajm.dkb().
            errorText = this.license.czc();
            if (errorText != ajm.dkb())
            {
                Clipboard.SetText(errorText);
                MessageBox.Show(errorText + ajm.pub(), ajm.frh());
            }
        }

        /// <summary>
        /// RefreshStatus runs last because the button captions depend on the new isOnline value.
        /// </summary>
        private void RefreshConnection()
        {
            isOnline = this.license.TestConnection();
            onlineButton.Image = (isOnline ? Glyphs.wi_fi_on : Glyphs.wi_fi_off);
            toolTip.SetToolTip(onlineButton, isOnline ? ajm.pob() : ajm.puc());
            RefreshStatus();
        }

        private void OnlineButton_Click(object sender, EventArgs e)
        {
            // While offline, a click shows a message and tests the connection again. It opens
            // nothing.
            if (!isOnline)
            {
                MessageBox.Show(ajm.pud(), ajm.nnt());
                this.RefreshConnection();
                return;
            }
            Process.Start(ajm.pue());
        }

        /// <summary>
        /// Offline, it imports a chosen file through czd, which writes its failure text into
        /// errorText. Online, it first tries the two-out czc overload. On failure it falls back to
        /// a file import only if canUseFile is true. Cancelling a file dialog returns without a
        /// refresh.
        /// </summary>
        private void LicenseFileButton_Click(object sender, EventArgs e)
        {
            if (!isOnline)
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = ajm.puf();
                    openFileDialog.Multiselect = false;
                    if (openFileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    if (!license.czd(openFileDialog.FileName, out errorText))
                    {
                        MessageBox.Show(ajm.pug() + this.errorText, ajm.nnt());
                    }
                    else
                    {
                        MessageBox.Show(ajm.puh(), ajm.nnt());
                    }
                }
            }
            else if (!this.license.czc(out string message, out bool canUseFile))
            {
                if (canUseFile)
                {
                    using (OpenFileDialog openFileDialog2 = new OpenFileDialog())
                    {
                        openFileDialog2.Filter = ajm.puf();
                        openFileDialog2.Multiselect = false;
                        if (openFileDialog2.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        if (!this.license.czd(openFileDialog2.FileName, out message))
                        {
                            MessageBox.Show(ajm.pug() + message, ajm.nnt());
                        }
                        else
                        {
                            MessageBox.Show(ajm.puh(), ajm.nnt());
                        }
                    }
                }
                else
                {
                    MessageBox.Show(ajm.pui() + message, ajm.nnt());
                }
            }
            else
            {
                MessageBox.Show(ajm.puh(), ajm.nnt());
            }
            this.RefreshStatus();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
        }

        private void SidePanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Works like the activation branch of ActivateButton_Click, except that online it opens
        /// ActivationForm. In deactivation mode it only refreshes, and RefreshStatus disables this
        /// button there anyway.
        /// </summary>
        private void ManualActivateButton_Click(object sender, EventArgs e)
        {
            if (needsActivation)
            {
                if (isOnline)
                {
                    ActivationForm.ActivateLicense(this.license);
                }
                else
                {
                    if (this.license.czr())
                    {
                        MessageBox.Show(ajm.psx(), ajm.nnt());
                        return;
                    }
                    ManualActivationForm.Apply(this.license, Environment.UserName);
                    this.RefreshStatus();
                    return;
                }
            }
            this.RefreshStatus();
        }

        /// <summary>
        /// components owns the tooltip, so disposing it also frees the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// closeButton is both AcceptButton and CancelButton and has DialogResult Cancel, so Enter,
        /// Escape or a click all close the dialog. Load is wired to Form_Load, and that first
        /// status refresh fills the labels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(afk));
            this.moduleLabel = new Label();
            this.expiryLabel = new Label();
            this.statusLabel = new Label();
            this.activateButton = new Button();
            this.closeButton = new Button();
            this.moduleCaptionLabel = new Label();
            this.expiryCaptionLabel = new Label();
            this.copyInfoButton = new Button();
            this.onlineButton = new Button();
            this.sidePanel = new Panel();
            this.licenseFileButton = new Button();
            this.toolTip = new ToolTip(this.components);
            this.manualActivateButton = new Button();
            this.sidePanel.SuspendLayout();
            base.SuspendLayout();
            this.moduleLabel.BackColor = System.Drawing.SystemColors.Control;
            this.moduleLabel.BorderStyle = BorderStyle.FixedSingle;
            this.moduleLabel.Font = new System.Drawing.Font(ajm.dkf(), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.moduleLabel.Location = new System.Drawing.Point(12, 68);
            this.moduleLabel.Name = ajm.ium();
            this.moduleLabel.Size = new System.Drawing.Size(223, 23);
            this.moduleLabel.TabIndex = 31;
            this.moduleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.expiryLabel.BackColor = System.Drawing.SystemColors.Control;
            this.expiryLabel.BorderStyle = BorderStyle.FixedSingle;
            this.expiryLabel.Location = new System.Drawing.Point(12, 106);
            this.expiryLabel.Name = ajm.pmw();
            this.expiryLabel.Size = new System.Drawing.Size(223, 23);
            this.expiryLabel.TabIndex = 24;
            this.expiryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.statusLabel.BorderStyle = BorderStyle.FixedSingle;
            this.statusLabel.Location = new System.Drawing.Point(12, 9);
            this.statusLabel.Name = ajm.jtl();
            this.statusLabel.Size = new System.Drawing.Size(223, 44);
            this.statusLabel.TabIndex = 22;
            this.statusLabel.Text = ajm.jtl();
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.activateButton.Location = new System.Drawing.Point(12, 138);
            this.activateButton.Name = ajm.psk();
            this.activateButton.Size = new System.Drawing.Size(223, 44);
            this.activateButton.TabIndex = 2;
            this.activateButton.Text = ajm.ptk();
            this.activateButton.UseVisualStyleBackColor = true;
            this.activateButton.Click += ActivateButton_Click;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(57, 254);
            this.closeButton.Name = ajm.psf();
            this.closeButton.Size = new System.Drawing.Size(129, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = ajm.fiy();
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += CloseButton_Click;
            this.moduleCaptionLabel.AutoSize = true;
            this.moduleCaptionLabel.Location = new System.Drawing.Point(12, 55);
            this.moduleCaptionLabel.Name = ajm.dlb();
            this.moduleCaptionLabel.Size = new System.Drawing.Size(42, 13);
            this.moduleCaptionLabel.TabIndex = 32;
            this.moduleCaptionLabel.Text = ajm.ium();
            this.expiryCaptionLabel.AutoSize = true;
            this.expiryCaptionLabel.Location = new System.Drawing.Point(12, 93);
            this.expiryCaptionLabel.Name = ajm.dyd();
            this.expiryCaptionLabel.Size = new System.Drawing.Size(36, 13);
            this.expiryCaptionLabel.TabIndex = 33;
            this.expiryCaptionLabel.Text = ajm.pmw();
            this.copyInfoButton.FlatAppearance.BorderSize = 0;
            this.copyInfoButton.FlatStyle = FlatStyle.Flat;
            this.copyInfoButton.Image = (System.Drawing.Image)componentResourceManager.GetObject(ajm.fxr());
            this.copyInfoButton.Location = new System.Drawing.Point(3, 15);
            this.copyInfoButton.Name = ajm.dlc();
            this.copyInfoButton.Size = new System.Drawing.Size(35, 32);
            this.copyInfoButton.TabIndex = 42;
            this.copyInfoButton.UseVisualStyleBackColor = true;
            this.copyInfoButton.Click += CopyInfoButton_Click;
            this.onlineButton.FlatAppearance.BorderSize = 0;
            this.onlineButton.FlatStyle = FlatStyle.Flat;
            this.onlineButton.Image = Glyphs.wi_fi_on;
            this.onlineButton.Location = new System.Drawing.Point(3, 144);
            this.onlineButton.Name = ajm.dky();
            this.onlineButton.Size = new System.Drawing.Size(35, 32);
            this.onlineButton.TabIndex = 43;
            this.toolTip.SetToolTip(this.onlineButton, ajm.pob());
            this.onlineButton.UseVisualStyleBackColor = true;
            this.onlineButton.Click += OnlineButton_Click;
            this.sidePanel.BackColor = System.Drawing.SystemColors.Control;
            this.sidePanel.Controls.Add(this.copyInfoButton);
            this.sidePanel.Controls.Add(this.onlineButton);
            this.sidePanel.Dock = DockStyle.Right;
            this.sidePanel.Location = new System.Drawing.Point(235, 0);
            this.sidePanel.Name = ajm.dkr();
            this.sidePanel.Size = new System.Drawing.Size(44, 282);
            this.sidePanel.TabIndex = 45;
            this.sidePanel.MouseDoubleClick += SidePanel_MouseDoubleClick;
            this.licenseFileButton.Location = new System.Drawing.Point(12, 221);
            this.licenseFileButton.Name = ajm.dkt();
            this.licenseFileButton.Size = new System.Drawing.Size(223, 27);
            this.licenseFileButton.TabIndex = 46;
            this.licenseFileButton.Text = ajm.mcj();
            this.licenseFileButton.UseVisualStyleBackColor = true;
            this.licenseFileButton.Click += LicenseFileButton_Click;
            this.manualActivateButton.Location = new System.Drawing.Point(12, 188);
            this.manualActivateButton.Name = ajm.puj();
            this.manualActivateButton.Size = new System.Drawing.Size(223, 27);
            this.manualActivateButton.TabIndex = 47;
            this.manualActivateButton.Text = ajm.puk();
            this.manualActivateButton.UseVisualStyleBackColor = true;
            this.manualActivateButton.Click += ManualActivateButton_Click;
            base.AcceptButton = this.closeButton;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.CancelButton = this.closeButton;
            base.ClientSize = new System.Drawing.Size(279, 282);
            base.Controls.Add(this.manualActivateButton);
            base.Controls.Add(this.licenseFileButton);
            base.Controls.Add(this.sidePanel);
            base.Controls.Add(this.closeButton);
            base.Controls.Add(this.statusLabel);
            base.Controls.Add(this.activateButton);
            base.Controls.Add(this.moduleCaptionLabel);
            base.Controls.Add(this.expiryCaptionLabel);
            base.Controls.Add(this.moduleLabel);
            base.Controls.Add(this.expiryLabel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = ajm.pul();
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            Text = ajm.mup();
            base.FormClosing += Form_FormClosing;
            base.Load += Form_Load;
            this.sidePanel.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
