/*
 * Shows a modal dialog for piercing type, distance, lag, lead length, quality and a multi flag,
 * and returns the choices through the static Apply method. On Load the controls are filled from
 * the user settings stored under Strings._4Cut. Either OK button copies the controls into the
 * public fields, and FormClosing writes the controls back to the same settings. Apply reads the
 * fields only after ShowDialog returns OK.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class QuickTiltForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read by Apply once ShowDialog returns OK; both OK buttons overwrite all six of these
        /// from the controls before that happens.
        /// </summary>
        public PiercingType Piercing = PiercingType.AirStart;
        public double LeadLength = 5;
        public double Distance = 5;
        public double Lag = 5;
        public Quality Q = Quality.Medium;
        public bool Multi = true;
        public QualityCombo qualityCombo1;
        private System.Windows.Forms.Label label4;
        public DALVEREX.DORROTRA.UniEdit uniEdit2;
        private DALVEREX.DORROTRA.UniEdit uniEdit1;
        public PiercingCombo piercingCombo1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private DALVEREX.DORROTRA.UniEdit uniEdit3;

        public QuickTiltForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent so that the controls it translates already exist.
            Translator.TranslateControl(this);
        }
        /// <summary>
        /// The out values hold the defaults unless the dialog closes with OK; only then does it
        /// return true.
        /// </summary>
        public static bool Apply(out PiercingType p, out double dist, out double lag, out Quality q, out bool multi, out double leadlength)
        {
            // Out parameters must be assigned on every path, so these defaults, the same as the
            // field initializers, are set before the dialog is shown and are what a Cancel
            // returns.
            p = PiercingType.AirStart;
            dist = 5;
            lag = 5;
            q = Quality.Medium;
            multi = true;
            leadlength = 5;
            using (QuickTiltForm quick = new QuickTiltForm())
            {
                // button1 and button2 both carry DialogResult.OK, and their Click handlers run
                // before ShowDialog returns, so the fields already hold the control values here;
                // button3 yields Cancel.
                if (quick.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    p = quick.Piercing;
                    dist = quick.Distance;
                    lag = quick.Lag;
                    q = quick.Q;
                    multi = quick.Multi;
                    leadlength = quick.LeadLength;
                    return true;
                }
            }
            return false;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Both OK buttons read the same fields and differ only in Multi: button1 sets true,
            // button2 sets false.
            Piercing = piercingCombo1.SelectedPiercingType;
            // uniEdit1 is the distance, uniEdit2 the lag and uniEdit3 the lead length; Load and
            // FormClosing use the same pairing with the stored settings.
            Distance = uniEdit1.Value;
            Lag = uniEdit2.Value;
            LeadLength = uniEdit3.Value;
            Q = qualityCombo1.SelectedQuality;
            Multi = true;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Piercing = piercingCombo1.SelectedPiercingType;
            Distance = uniEdit1.Value;
            Lag = uniEdit2.Value;
            LeadLength = uniEdit3.Value;
            Q = qualityCombo1.SelectedQuality;
            Multi = false;
        }

        private void QuickTiltForm_Load(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(Strings._4Cut, false, false))
            {
                // Defaults used when nothing is stored are piercing type 5 and quality 2, read as
                // enum values; the lengths default to 5.
                piercingCombo1.SelectedPiercingType = (PiercingType)uc.Int(Strings.Piercing, 5);
                uniEdit3.Value = uc.Real(Strings.LeadLength, 5);
                uniEdit1.Value = uc.Real(Strings.CutDistance, 5);
                uniEdit2.Value = uc.Real(Strings.Lag, 5);
                qualityCombo1.SelectedQuality = (Quality)uc.Int(Strings.Cut, 2);
            }
        }

        private void QuickTiltForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Values are saved on any close, Cancel included, so the controls' current values are
            // kept even when the dialog returns false.
            using (UserConfig uc = new UserConfig(Strings._4Cut, false, false))
            {
                // The enums are stored as ints, matching the casts Load uses to read them back.
                uc[Strings.Piercing] = (int)piercingCombo1.SelectedPiercingType;
                uc[Strings.LeadLength] = uniEdit3.Value;
                uc[Strings.CutDistance] = uniEdit1.Value;
                uc[Strings.Lag] = uniEdit2.Value;
                uc[Strings.Cut] = (int)qualityCombo1.SelectedQuality;
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path releases the components container; the base call runs on both
            // paths.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickTiltForm));
            this.qualityCombo1 = new Cam2d2.QualityCombo();
            this.label4 = new System.Windows.Forms.Label();
            this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.piercingCombo1 = new Cam2d2.PiercingCombo();
            this.label2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
            this.qualityCombo1.Name = "qualityCombo1";
            this.qualityCombo1.SelectedQuality = Quality.Medium;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // uniEdit2
            // 
            this.uniEdit2.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.EditValue = 5D;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.MinValue = 0D;
            this.uniEdit2.MinValueEnabled = true;
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit2.Value = 5D;
            // 
            // uniEdit1
            // 
            this.uniEdit1.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 5D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MinValue = 0D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit1.Value = 5D;
            // 
            // piercingCombo1
            // 
            resources.ApplyResources(this.piercingCombo1, "piercingCombo1");
            this.piercingCombo1.Name = "piercingCombo1";
            this.piercingCombo1.SelectedPiercingType = PiercingType.Direct;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // uniEdit3
            // 
            this.uniEdit3.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit3.EditValue = 5D;
            resources.ApplyResources(this.uniEdit3, "uniEdit3");
            this.uniEdit3.MinValue = 0D;
            this.uniEdit3.MinValueEnabled = true;
            this.uniEdit3.Name = "uniEdit3";
            this.uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit3.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit3.Value = 5D;
            // 
            // QuickTiltForm
            // 
            this.AcceptButton = this.button3;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.uniEdit3);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.qualityCombo1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.uniEdit2);
            this.Controls.Add(this.uniEdit1);
            this.Controls.Add(this.piercingCombo1);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickTiltForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuickTiltForm_FormClosing);
            this.Load += new System.EventHandler(this.QuickTiltForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
