/*
 * Collects the results of the licence checks and turns them into user and debug text, and defines
 * two modal dialogs used during activation. ValidationError keeps one pass flag and one message
 * per check, plus a list of numeric error codes. Callers clear flags and fill in messages, then
 * read ErrorString for the user, SystemError and ExpireError to classify the failure, or DebugInfo
 * for a full dump. ManualActivationForm runs an offline activation in two steps: first it saves a
 * request file from the licence, then it loads a response file through the licence's
 * ActivateFromFile. SelectActivationForm asks the user to pick one of two options and returns the
 * choice as an integer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using com.softwarekey.Client;
using com.softwarekey.Client.SystemValidations;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.ProductManagement;
using System.Management;
using Microsoft.Win32;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    /// <summary>
    /// Outcome of each licence check together with its message. True means passed, and every check
    /// starts as passed.
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Each flag is paired with the message property that follows it. A flag left true keeps
        /// its message out of ErrorString. Flag and message are set separately, so a caller that
        /// marks a failure must also fill in the message.
        /// </summary>
        public bool SystemValidation { get; set; } = true;
        public string SystemValidationError { get; set; } = string.acm();
        public bool VirtualMachineValidation { get; set; } = true;
        public string VirtualMachineValidationError { get; set; } = string.acm();
        public bool SystemClockValidation { get; set; } = true;
        public string SystemClockValidationError { get; set; } = string.acm();
        public bool LicenseAliasValidation { get; set; } = true;
        public string LicenseAliasValidationError { get; set; } = string.acm();
        public bool ProductValidation { get; set; } = true;
        public string ProductValidationError { get; set; } = string.acm();
        public bool EffectiveDateValidation { get; set; } = true;
        public string EffectiveDateValidationError { get; set; } = string.acm();
        public bool RefreshEndDateValidation { get; set; } = true;
        public string RefreshEndDateValidationError { get; set; } = string.acm();
        public bool DORROTRAVersionValidation { get; set; } = true;
        public string DORROTRAVersionValidationError { get; set; } = string.acm();
        public bool DongleValidation { get; set; } = true;
        public string DongleValidationError { get; set; } = string.acm();
        /// <summary>
        /// Numbers keep the order in which they were added, and duplicates are kept. ErrorString
        /// and DebugInfo print every entry, including repeats.
        /// </summary>
        public List<int> ErrorNumbers = new List<int>();

        /// <summary>
        /// Only the first failed system check is shown, in the order system, clock, virtual
        /// machine, alias, product, version. Both date messages can appear, but only when all of
        /// those passed. Error numbers follow on one line. The dongle result is never shown here.
        /// </summary>
        public string ErrorString
        {
            get
            {
                StringBuilder errorString = new StringBuilder();
                // The number line starts with this prefix. Each number is then followed by the
                // separator, the last one included. Example: [9203, 12] gives prefix, 9203,
                // separator, 12, separator.
                string numbers = string.yhh();
                foreach (int num in ErrorNumbers)
                    numbers += num.ToString() + string.yhi();
                // Because this is an else-if chain, later checks are not even tested once one has
                // failed. Example: if the system check and the product check both failed, only the
                // system message appears.
                if (!SystemValidation)
                    errorString.AppendLine(SystemValidationError);
                else
                    if (!SystemClockValidation)
                    errorString.AppendLine(SystemClockValidationError);
                else
                        if (!VirtualMachineValidation)
                    errorString.AppendLine(VirtualMachineValidationError);
                else
                            if (!LicenseAliasValidation)
                    errorString.AppendLine(LicenseAliasValidationError);
                else
                                if (!ProductValidation)
                    errorString.AppendLine(ProductValidationError);
                else
                                    if (!DORROTRAVersionValidation)
                    errorString.AppendLine(DORROTRAVersionValidationError);
                else
                {
                    // These two are separate ifs rather than a chain, so an expired effective date
                    // and an expired refresh date are both reported.
                    if (!EffectiveDateValidation)
                        errorString.AppendLine(EffectiveDateValidationError);
                    if (!RefreshEndDateValidation)
                        errorString.AppendLine(RefreshEndDateValidationError);
                }
                // The number line is added only when the list is not empty. When every check
                // passed and the list is empty, the result is an empty string.
                if (ErrorNumbers.Count > 0)
                    errorString.AppendLine(numbers);
                return errorString.ToString();
            }
        }

        /// <summary>
        /// The virtual machine and dongle checks do not count as system errors here.
        /// </summary>
        public bool SystemError
        {
            get
            {
                // The virtual machine flag is left out here, even though ErrorString shows its
                // message. So a virtual machine failure alone yields text while SystemError and
                // ExpireError are both false.
                return !SystemValidation || !SystemClockValidation || !LicenseAliasValidation ||
                    !ProductValidation || !DORROTRAVersionValidation;
            }
        }

        /// <summary>
        /// True when either date check failed, whatever the system checks returned.
        /// </summary>
        public bool ExpireError
        {
            get
            {
                return !EffectiveDateValidation || !RefreshEndDateValidation;
            }
        }

        /// <summary>
        /// Lists every check, including the dongle check, with its message, then all error numbers.
        /// </summary>
        internal string DebugInfo()
        {
            StringBuilder debug = new StringBuilder();
            // Each check takes one line: its label and flag, then the separator and its message.
            // The order differs from ErrorString, with the virtual machine check before the clock
            // check.
            debug.Append(string.yhj() + SystemValidation.ToString());
            debug.AppendLine(string.yhi() + SystemValidationError);
            debug.Append(string.yhk() + VirtualMachineValidation.ToString());
            debug.AppendLine(string.yhi() + VirtualMachineValidationError);
            debug.Append(string.yhl() + SystemClockValidation.ToString());
            debug.AppendLine(string.yhi() + SystemClockValidationError);
            debug.Append(string.yhm() + LicenseAliasValidation.ToString());
            debug.AppendLine(string.yhi() + LicenseAliasValidationError);
            debug.Append(string.yhn() + ProductValidation.ToString());
            debug.AppendLine(string.yhi() + ProductValidationError);
            debug.Append(string.yho() + EffectiveDateValidation.ToString());
            debug.AppendLine(string.yhi() + EffectiveDateValidationError);
            debug.Append(string.yhp() + RefreshEndDateValidation.ToString());
            debug.AppendLine(string.yhi() + RefreshEndDateValidationError);
            debug.Append(string.yhq() + DORROTRAVersionValidation.ToString());
            debug.AppendLine(string.yhi() + DORROTRAVersionValidationError);
            debug.Append(string.yhr() + DongleValidation.ToString());
            debug.AppendLine(string.yhi() + DongleValidationError);

            // All error numbers go on one final line, each followed by its own separator, and the
            // AppendLine call ends that line.
            debug.Append(string.yhs());
            foreach (int num in ErrorNumbers)
                debug.Append(num.ToString() + string.yht());
            debug.AppendLine(string.acm());

            return debug.ToString();
        }

    }



    public class ManualActivationForm : Form
    {

        /// <summary>
        /// The same licence object writes the request file and later consumes the response file.
        /// Both steps act on it directly, and it is never checked for null.
        /// </summary>
        ae.DorrotraLicense lic;
        string activationname;

        private IContainer components;
        private Button button1;
        private Button button2;
        private Button button3;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox textBox1;

        public ManualActivationForm(ae.DorrotraLicense lic, string activationname)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the controls already exist when the form is
            // passed to the translator.
            Translator.TranslateForm(this, true);

            this.lic = lic;
            this.activationname = activationname;


        }
        /// <summary>
        /// True only when a response file was loaded. Cancelling or closing the dialog returns
        /// false.
        /// </summary>
        public static bool Apply(ae.DorrotraLicense lic, string activationname)
        {
            // ShowDialog does not dispose a modal form when it closes, so the using block releases
            // it after the result is read.
            using (ManualActivationForm form = new ManualActivationForm(lic, activationname))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Proposes a request file name with the local date. Example: 12 January 2024 gives
        /// DORROTRA_Request_20240112.ig. The second step is enabled only after the file is saved,
        /// and the first step is then disabled.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            // The year is written as is, while month and day are padded to two digits with
            // invariant culture, which keeps the name free of local digit formats.
            string date = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00", CultureInfo.InvariantCulture) + DateTime.Now.Day.ToString("00", CultureInfo.InvariantCulture);
            sfd.FileName = "DORROTRA_Request_" + date + ".ig";
            sfd.Filter = "DORROTRA License Files (*.ig)|*.ig";
            // If the save is cancelled, both step groups keep their state, so the user can try
            // again.
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                lic.WriteActivationRequestFile(sfd.FileName, activationname);
                groupBox2.Enabled = true;
                groupBox1.Enabled = false;
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = string.jlm();
                ofd.Multiselect = false;
                // Cancelling the open dialog leaves the form open and the licence untouched.
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                string error;
                // On failure the dialog stays open so another file can be chosen.
                if (!lic.ActivateFromFile(ofd.FileName, out error))
                {
                    // The text returned by ActivateFromFile is appended to the prefix message, so
                    // the user sees why the file was rejected.
                    System.Windows.Forms.MessageBox.Show(string.jln() + error, string.ast());
                    return;
                }
                // Setting OK here is what makes Apply return true.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// This handler does nothing. The button closes the form because its DialogResult is set to
        /// Cancel in InitializeComponent, and that makes Apply return false.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {

        }

        private void ManualActivationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is never blocked.
            e.Cancel = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// groupBox2 starts disabled, so the response step cannot run before a request has been
        /// saved. button3 is also the CancelButton, so pressing Escape cancels just like clicking
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ManualActivationForm));
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            textBox1 = new TextBox();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new Point(6, 19);
            button1.Name = "button1";
            button1.Size = new Size(278, 37);
            button1.TabIndex = 0;
            button1.Text = string.qag();
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.Location = new Point(6, 19);
            button2.Name = "button2";
            button2.Size = new Size(278, 37);
            button2.TabIndex = 1;
            button2.Text = string.qah();
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // button3
            // 
            button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button3.Location = new Point(122, 241);
            button3.Name = "button3";
            button3.Size = new Size(75, 23);
            button3.TabIndex = 2;
            button3.Text = string.duv();
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(button1);
            groupBox1.Location = new Point(13, 97);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(295, 66);
            groupBox1.TabIndex = 3;
            groupBox1.TabStop = false;
            groupBox1.Text = string.qai();
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(button2);
            groupBox2.Enabled = false;
            groupBox2.Location = new Point(13, 169);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(295, 66);
            groupBox2.TabIndex = 4;
            groupBox2.TabStop = false;
            groupBox2.Text = string.qaj();
            // 
            // textBox1
            // 
            textBox1.BackColor = SystemColors.Info;
            textBox1.Location = new Point(13, 13);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(294, 78);
            textBox1.TabIndex = 5;
            textBox1.Text = resources.GetString("textBox1.Text");
            // 
            // ManualActivationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = button3;
            this.ClientSize = new Size(319, 273);
            this.Controls.Add(textBox1);
            this.Controls.Add(groupBox2);
            this.Controls.Add(groupBox1);
            this.Controls.Add(button3);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManualActivationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = string.qam();
            this.FormClosing += new FormClosingEventHandler(ManualActivationForm_FormClosing);
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class SelectActivationForm : Form
    {

        /// <summary>
        /// Written only by the three button handlers and read by Apply after the dialog closes. It
        /// stays 0 unless button1 or button2 was clicked.
        /// </summary>
        public int result;

        private IContainer components;
        private Button button1;
        private Button button2;
        private Button button3;

        public SelectActivationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 1 or 2 for the two choices. Cancel or closing the window gives 0, since the
        /// result starts at 0.
        /// </summary>
        public static int Apply()
        {
            using (SelectActivationForm form = new SelectActivationForm())
            {
                // The DialogResult that ShowDialog returns is ignored. Each button sets result
                // before Close, and result is read before the using block disposes the form.
                form.ShowDialog();
                return form.result;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            result = 1;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            result = 2;
            this.Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // button3 also carries DialogResult Cancel, which closes the modal form on its own.
            // Setting result here keeps the cancel value explicit.
            result = 0;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unlike ManualActivationForm, no CancelButton is set here, so Escape does not trigger
        /// button3. The constructor also makes no translator call.
        /// </summary>
        private void InitializeComponent()
        {
            button1 = new Button();
            button2 = new Button();
            button3 = new Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new Point(12, 12);
            button1.Name = "button1";
            button1.Size = new Size(316, 46);
            button1.TabIndex = 0;
            button1.Text = string.qan();
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.Location = new Point(12, 64);
            button2.Name = "button2";
            button2.Size = new Size(316, 46);
            button2.TabIndex = 1;
            button2.Text = string.qao();
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // button3
            // 
            button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button3.Location = new Point(133, 116);
            button3.Name = "button3";
            button3.Size = new Size(75, 23);
            button3.TabIndex = 2;
            button3.Text = string.duv();
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // SelectActivationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(341, 148);
            this.Controls.Add(button3);
            this.Controls.Add(button2);
            this.Controls.Add(button1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectActivationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = string.qaq();
            this.ResumeLayout(false);
        }
    }


}
