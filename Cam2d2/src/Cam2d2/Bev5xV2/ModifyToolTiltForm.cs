/*
 * Modal dialog offering three ways to set tool tilt. Each of three buttons copies one edit's value
 * into Tilt, records its mode 0, 1 or 2 in TiltMode, and closes with OK. The caller reads these
 * two public fields once the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public class ModifyToolTiltForm : Form, IHelpIDOverride
    {
        
        public double Tilt;
        public int TiltMode;

        private IContainer components = null;
        private UniEdit uniEdit1;
        private Button button2;
        private UniEdit uniEdit2;
        private UniEdit uniEdit3;
        private Button button3;
        private Button button4;
        private Button button5;

        public string HelpID
        {
            get
            {
                return "BROLAR_TOLMODIFY";
            }
        }
        /// <summary>
        /// The given starting tilt fills only the first edit; the second starts at 0.
        /// </summary>
        public ModifyToolTiltForm(double t0)
        {
            InitializeComponent();
            Translator.TranslateForm(this);
            this.uniEdit1.Value = t0;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Tilt = uniEdit1.Value;
            TiltMode = 0;
            DialogResult = DialogResult.OK;
        }

        private void button4_Click(object sender, EventArgs e)
        {
            Tilt = uniEdit2.Value;
            TiltMode = 1;
            DialogResult = DialogResult.OK;
        }

        private void button5_Click(object sender, EventArgs e)
        {
            Tilt = uniEdit3.Value;
            TiltMode = 2;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Each time the dialog is shown, the third edit is preset to the head's maximum tilt from
        /// the current or default machine, overwriting any earlier value.
        /// </summary>
        private void ModifyToolTiltForm_Shown(object sender, EventArgs e)
        {
            Material2 m;
            Machine2 M;
            CamAPI.GetMatMacOrDefault(out m, out M);
            uniEdit3.Value = M.HeadMaxTilt;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ModifyToolTiltForm));
            this.uniEdit1 = new UniEdit();
            this.button2 = new Button();
            this.uniEdit2 = new UniEdit();
            this.uniEdit3 = new UniEdit();
            this.button3 = new Button();
            this.button4 = new Button();
            this.button5 = new Button();
            this.SuspendLayout();
            // 
            // uniEdit1
            // 
            this.uniEdit1.EditUnit = UnitType.DegreesCCW;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.MaxValue = 180D;
            this.uniEdit1.MaxValueEnabled = true;
            this.uniEdit1.MinValue = 0D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = SystemColors.Window;
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // uniEdit2
            // 
            this.uniEdit2.EditUnit = UnitType.DegreesCCW;
            this.uniEdit2.EditValue = 0D;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.MaxValue = 180D;
            this.uniEdit2.MinValue = 0D;
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = SystemColors.Window;
            // 
            // uniEdit3
            // 
            this.uniEdit3.EditUnit = UnitType.DegreesCCW;
            this.uniEdit3.EditValue = 0D;
            resources.ApplyResources(this.uniEdit3, "uniEdit3");
            this.uniEdit3.MaxValue = 180D;
            this.uniEdit3.MaxValueEnabled = true;
            this.uniEdit3.MinValue = 0D;
            this.uniEdit3.MinValueEnabled = true;
            this.uniEdit3.Name = "uniEdit3";
            this.uniEdit3.TextBackColor = SystemColors.Window;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // ModifyToolTiltForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.uniEdit3);
            this.Controls.Add(this.uniEdit2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.uniEdit1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModifyToolTiltForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.ModifyToolTiltForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
