/*
 * A modal dialog that gathers the settings for inserting micro-joints and hands them to the caller
 * through its public fields once it closes. There are two modes: a speed-up mode that uses a width
 * value, and a lead mode that uses a lead from the micro-joint list plus an optional stop flag. A
 * third button also asks for multi-insertion with a spacing and a maximum count. On load it reads
 * the current machine, fills the lead list for that machine type and restores the last choices
 * from a per-machine-type user config. On closing it writes them back to that config.
 */
namespace Cam2d2
{
    using DALVEREX.DORROTRA;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class MicroJointForm : Form
    {
        /// <summary>
        /// Set to true only by button4 (multi-insert); button1 and button2_Click_1 set it back to
        /// false.
        /// </summary>
        public bool multiinsert;
        /// <summary>
        /// True when the speed-up radio button (radioButton1) was chosen at confirm time;
        /// SpeedupWidth is copied from the Width edit only in that case.
        /// </summary>
        public bool Speedup;
        public double SpeedupWidth;
        public double MultiDist;
        /// <summary>
        /// Updated only when lead mode is chosen, so in speed-up mode it keeps whatever value it
        /// had before.
        /// </summary>
        public bool HasStop;
        /// <summary>
        /// Starts at 1 and is overwritten from uniEdit2, whose minimum is 1.
        /// </summary>
        public int MultiMaxQty = 1;
        /// <summary>
        /// Filled in MicroJointForm_Load; SaveLead builds its config key from mac.Type, so saving
        /// on close relies on Load having run first.
        /// </summary>
        private Machine2 mac;
        private Material2 mat;
        private IContainer components;
        private Button button1;
        public LeadCombo leadMicrojoint;
        private Button button3;
        private Button button2;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private UniEdit Width;
        private CheckBox Stop;
        private Button button4;
        private GroupBox groupBox1;
        private UniEdit uniEdit1;
        private UniEdit uniEdit2;
        /// <summary>
        /// Starts true; button2_Click_1 (and button2_Click) set it to false.
        /// </summary>
        public bool insert = true;

        public MicroJointForm()
        {
            this.InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// Single insert, wired to button1, which is also the form's AcceptButton, so pressing
        /// Enter lands here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.insert = true;
            this.multiinsert = false;
            if (this.radioButton1.Checked)
            {
                this.Speedup = true;
                this.SpeedupWidth = this.Width.Value;
            }
            else
            {
                this.Speedup = false;
                this.HasStop = this.Stop.Checked;
            }
            base.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.insert = false;
            base.Close();
        }

        /// <summary>
        /// Stores the current choices under a config section named from a fixed prefix plus the
        /// machine type, so each machine type keeps its own last settings. The lead name is written
        /// only when a lead is selected, so an empty selection leaves the stored name as it was.
        /// </summary>
        private void SaveLead()
        {
            using (UserConfig config = new UserConfig(SCG.iqv + this.mac.Type.ToString(), false, false))
            {
                if (this.leadMicrojoint.SelectedLead != null)
                {
                    config[SCG.iqw] = this.leadMicrojoint.SelectedLead.Name;
                }
                config[SCG.iqx] = this.radioButton1.Checked;
                config[SCG.iqy] = this.Width.Value;
                config[SCG.edg] = this.Stop.Checked;
            }
        }

        private void MicroJointForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SaveLead();
        }

        /// <summary>
        /// Order matters: GetMatMac must fill mac before the lead list is populated for mac.Type
        /// and before the config key is built. Missing config values fall back to no lead, lead
        /// mode, width 3.0 and no stop.
        /// </summary>
        private void MicroJointForm_Load(object sender, EventArgs e)
        {
            CamAPI.GetMatMac(out this.mat, out this.mac);
            this.leadMicrojoint.Populate((int)this.mac.Type);
            using (UserConfig config = new UserConfig(SCG.iqv + this.mac.Type.ToString(), false, false))
            {
                this.leadMicrojoint.SetLead(config.String(SCG.iqw, ""));
                // Setting Checked here fires the shared CheckedChanged handler, which switches the
                // enabled state of the lead, stop and width controls to match.
                this.radioButton1.Checked = config.Bool(SCG.iqx, false);
                this.Width.Value = config.Real(SCG.iqy, 3.0);
                this.Stop.Checked = config.Bool(SCG.edg, false);
            }
        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            this.insert = false;
            this.multiinsert = false;
            base.Close();
        }

        /// <summary>
        /// Shared by both radio buttons: the lead list and the stop box are enabled only in lead
        /// mode, and the width edit only in speed-up mode.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            this.leadMicrojoint.Enabled = this.radioButton2.Checked;
            this.Stop.Enabled = this.radioButton2.Checked;
            this.Width.Enabled = this.radioButton1.Checked;
        }

        /// <summary>
        /// Same mode handling as button1, but it also turns on multi-insertion and copies the
        /// spacing (uniEdit1, at least 0.1) and the maximum count (uniEdit2 read as an integer).
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            this.insert = true;
            if (this.radioButton1.Checked)
            {
                this.Speedup = true;
                this.SpeedupWidth = this.Width.Value;
            }
            else
            {
                this.Speedup = false;
                this.HasStop = this.Stop.Checked;
            }
            this.multiinsert = true;
            this.MultiDist = this.uniEdit1.Value;
            this.MultiMaxQty = this.uniEdit2.IntValue;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: lead mode (radioButton2) starts checked, the width defaults to 3.0 and
        /// the spacing to 100.0 in millimetres, and both radio buttons share one CheckedChanged
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicroJointForm));
            this.button1 = new Button();
            this.button3 = new Button();
            this.button2 = new Button();
            this.radioButton2 = new RadioButton();
            this.radioButton1 = new RadioButton();
            this.Stop = new CheckBox();
            this.button4 = new Button();
            this.groupBox1 = new GroupBox();
            this.uniEdit1 = new UniEdit();
            this.Width = new UniEdit();
            this.leadMicrojoint = new LeadCombo();
            this.uniEdit2 = new UniEdit();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.button1.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.button3.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button2.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click_1);
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Checked = true;
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            resources.ApplyResources(this.Stop, "Stop");
            this.Stop.Name = "Stop";
            this.Stop.UseVisualStyleBackColor = true;
            this.button4.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            this.groupBox1.Controls.Add(this.uniEdit2);
            this.groupBox1.Controls.Add(this.uniEdit1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.uniEdit1.DecimalPlaces = 2;
            this.uniEdit1.DefaultColor = Color.Blue;
            this.uniEdit1.EditUnit = UnitType.Millimeter;
            this.uniEdit1.EditValue = 100.0;
            this.uniEdit1.FixedDecimals = true;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MinValue = 0.1;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = SystemColors.Window;
            this.uniEdit1.TextForeColor = SystemColors.WindowText;
            this.uniEdit1.USDecimalPlaces = 3;
            this.uniEdit1.USEditUnit = UnitType.Inch;
            this.uniEdit1.Value = 100.0;
            this.uniEdit1.ValueUnit = UnitType.Millimeter;
            this.Width.DecimalPlaces = 2;
            this.Width.DefaultColor = Color.Blue;
            this.Width.EditUnit = UnitType.Millimeter;
            this.Width.EditValue = 3.0;
            resources.ApplyResources(this.Width, "Width");
            this.Width.FixedDecimals = true;
            this.Width.MinValue = 0.1;
            this.Width.MinValueEnabled = true;
            this.Width.Name = "Width";
            this.Width.TextBackColor = SystemColors.Window;
            this.Width.TextForeColor = SystemColors.WindowText;
            this.Width.USDecimalPlaces = 3;
            this.Width.USEditUnit = UnitType.Inch;
            this.Width.Value = 3.0;
            this.Width.ValueUnit = UnitType.Millimeter;
            resources.ApplyResources(this.leadMicrojoint, "leadMicrojoint");
            this.leadMicrojoint.Name = "leadMicrojoint";
            this.leadMicrojoint.Type = LeadType.Microjoint;
            this.uniEdit2.DecimalPlaces = 0;
            this.uniEdit2.DefaultColor = Color.Blue;
            this.uniEdit2.DefaultValue = 1.0;
            this.uniEdit2.DefaultValueEnabled = true;
            this.uniEdit2.EditValue = 1.0;
            this.uniEdit2.FixedDecimals = true;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.MinValue = 1.0;
            this.uniEdit2.MinValueEnabled = true;
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = SystemColors.Window;
            this.uniEdit2.TextForeColor = SystemColors.WindowText;
            this.uniEdit2.USDecimalPlaces = 0;
            this.uniEdit2.Value = 1.0;
            base.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.button3;
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.button4);
            base.Controls.Add(this.Stop);
            base.Controls.Add(this.radioButton2);
            base.Controls.Add(this.radioButton1);
            base.Controls.Add(this.Width);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.button3);
            base.Controls.Add(this.button1);
            base.Controls.Add(this.leadMicrojoint);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MicroJointForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.FormClosing += new FormClosingEventHandler(this.MicroJointForm_FormClosing);
            base.Load += new EventHandler(this.MicroJointForm_Load);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
