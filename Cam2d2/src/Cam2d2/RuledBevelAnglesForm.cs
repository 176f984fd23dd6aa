/*
 * A modal dialog for two bevel angles, a start angle ang and a larger-or-equal angle maxang, both
 * capped by maxtilt. The Shown handler clamps the values passed in and loads them into the two
 * editors, the Validated handlers keep the first editor no greater than the second, and the OK
 * button copies the edited values back to the public fields.
 */
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
    public class RuledBevelAnglesForm : Form
    {
        public RuledBevelAnglesForm(double ang, double maxang, double maxtilt) : base()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.ang = ang;
            this.maxang = maxang;
            this.maxtilt = maxtilt;
        }

        public double ang;
        public double maxang;

        /// <summary>
        /// Upper limit for both angles; in Shown it replaces the designer's fixed maximum of 85 on
        /// both editors.
        /// </summary>
        double maxtilt;

        /// <summary>
        /// Clamps the fields themselves, so a caller reads the clamped values even after Cancel.
        /// Example: ang -3, maxang 60 and maxtilt 45 become ang 0 and maxang 45; ang 10 with maxang
        /// 5 makes maxang 10.
        /// </summary>
        private void RuledBevelAnglesForm_Shown(object sender, EventArgs e)
        {
            if (ang < 0) ang = 0;
            if (maxang < 0) maxang = 0;
            if (ang > maxtilt) ang = maxtilt;
            if (maxang > maxtilt) maxang = maxtilt;
            if (maxang < ang) maxang = ang;

            uniEdit1.MaxValue = maxtilt;
            uniEdit1.Value = ang;
            uniEdit2.MaxValue = maxtilt;
            uniEdit2.Value = maxang;
        }

        /// <summary>
        /// Raising the first angle above the second pulls the second up to match, and the second
        /// editor's handler pulls the first down, so the first editor never ends up above the
        /// second.
        /// </summary>
        private void uniEdit1_Validated(object sender, EventArgs e)
        {
            if (uniEdit1.Value > uniEdit2.Value)
                uniEdit2.Value = uniEdit1.Value;
        }

        private void uniEdit2_Validated(object sender, EventArgs e)
        {
            if (uniEdit2.Value < uniEdit1.Value)
                uniEdit1.Value = uniEdit2.Value;
        }

        /// <summary>
        /// button1 has DialogResult.OK, so the form closes after this copies both editor values
        /// into the fields.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ang = uniEdit1.Value;
            maxang = uniEdit2.Value;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuledBevelAnglesForm));
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// uniEdit1
			// 
			this.uniEdit1.DecimalPlaces = 2;
			this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit1.EditValue = 0;
			resources.ApplyResources(this.uniEdit1, "uniEdit1");
			this.uniEdit1.MaxValue = 85;
			this.uniEdit1.MaxValueEnabled = true;
			this.uniEdit1.MinValue = 0;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = "uniEdit1";
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.Validated += new System.EventHandler(this.uniEdit1_Validated);
			// 
			// uniEdit2
			// 
			this.uniEdit2.DecimalPlaces = 2;
			this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.uniEdit2.EditValue = 0;
			resources.ApplyResources(this.uniEdit2, "uniEdit2");
			this.uniEdit2.MaxValue = 85;
			this.uniEdit2.MaxValueEnabled = true;
			this.uniEdit2.MinValue = 0;
			this.uniEdit2.MinValueEnabled = true;
			this.uniEdit2.Name = "uniEdit2";
			this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit2.Validated += new System.EventHandler(this.uniEdit2_Validated);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// RuledBevelAnglesForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.uniEdit2);
			this.Controls.Add(this.uniEdit1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RuledBevelAnglesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.RuledBevelAnglesForm_Shown);
			this.ResumeLayout(false);

        }
        private IContainer components;
        #endregion
        private UniEdit uniEdit1;
        private UniEdit uniEdit2;
        private Button button1;
        private Button button2;
    }
}
