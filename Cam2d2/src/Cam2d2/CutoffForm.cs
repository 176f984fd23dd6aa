/*
 * Dialog for cutoff settings: quality, piercing type, distance, shortest cut and an in-sheet flag.
 * Shown loads the last values from user configuration and FormClosed writes them back. The caller
 * reads the results from the public controls after the dialog closes.
 */
using System;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class CutoffForm : System.Windows.Forms.Form
	{
		// Variables
		private Machine2 machine;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private Button OkBtn;
        private Button CancelBtn;
		/// <summary>
		/// Public so the caller can read the chosen values after the dialog closes.
		/// </summary>
		public  QualityCombo qualityCombo1;
		public  PiercingCombo piercingCombo1;
        public UniEdit ShortestCutEdit;
        public UniEdit DistanceEdit;
        public CheckBox InSheet;
	
		public CutoffForm(Machine2 mac)
		{
            machine = mac;
			InitializeComponent();
            // Runs after InitializeComponent because translation needs the controls to exist.
            Translator.TranslateForm(this, true);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // On a modal form, setting DialogResult also closes it.
            DialogResult = DialogResult.Cancel;
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Fallbacks for missing keys are quality 2, piercing 1, shortest cut 0.1 and distance 1.5
        /// times the tool diameter, e.g. a 10 mm tool gives 15. The edits store values in
        /// millimetres.
        /// </summary>
        private void CutoffForm_Shown(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(ad.ajm.htx(), false, false))
            {
                Quality q = (Quality)uc.Int(ad.ajm.ftu(), 2);
                PiercingType p = (PiercingType)uc.Int(ad.ajm.gom(), 1);
                double sr = uc.Real(ad.ajm.hty(), 0.1);
                double d = uc.Real(ad.ajm.ftw(), machine.ToolDiameter * 1.5);
                InSheet.Checked = uc.Bool(ad.ajm.htz(), false);
                piercingCombo1.SelectedPiercingType = PiercingType.Direct;
                piercingCombo1.SelectedPiercingType = p;
                qualityCombo1.SelectedQuality = q;
                DistanceEdit.Value = d;
                ShortestCutEdit.Value = sr;
            }
        }

        /// <summary>
        /// Runs on every close, including Cancel, so edits made before cancelling are saved too.
        /// </summary>
        private void CutoffForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            using (UserConfig uc = new UserConfig(ad.ajm.htx(), false, false))
            {
                uc[ad.ajm.ftu()] = (int)qualityCombo1.SelectedQuality;
                uc[ad.ajm.gom()] = (int)piercingCombo1.SelectedPiercingType;
                uc[ad.ajm.hty()] = ShortestCutEdit.Value;
                uc[ad.ajm.ftw()] = DistanceEdit.Value;
                uc[ad.ajm.htz()]=InSheet.Checked;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal, not from a finalizer.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CutoffForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.DistanceEdit = new DALVEREX.DORROTRA.UniEdit();
            this.ShortestCutEdit = new DALVEREX.DORROTRA.UniEdit();
            this.piercingCombo1 = new Cam2d2.PiercingCombo();
            this.qualityCombo1 = new Cam2d2.QualityCombo();
            this.InSheet = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Tag = "";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.Tag = "";
            // 
            // OkBtn
            // 
            resources.ApplyResources(this.OkBtn, "OkBtn");
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // DistanceEdit
            // 
            this.DistanceEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.DistanceEdit.DefaultColor = System.Drawing.Color.Blue;
            this.DistanceEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.DistanceEdit.EditValue = 0D;
            resources.ApplyResources(this.DistanceEdit, "DistanceEdit");
            this.DistanceEdit.Name = "DistanceEdit";
            this.DistanceEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.DistanceEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.DistanceEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // ShortestCutEdit
            // 
            this.ShortestCutEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.ShortestCutEdit.DefaultColor = System.Drawing.Color.Blue;
            this.ShortestCutEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.ShortestCutEdit.EditValue = 0D;
            resources.ApplyResources(this.ShortestCutEdit, "ShortestCutEdit");
            this.ShortestCutEdit.Name = "ShortestCutEdit";
            this.ShortestCutEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.ShortestCutEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.ShortestCutEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // piercingCombo1
            // 
            resources.ApplyResources(this.piercingCombo1, "piercingCombo1");
            this.piercingCombo1.Name = "piercingCombo1";
            this.piercingCombo1.SelectedPiercingType = Cam2d2.PiercingType.Direct;
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
            this.qualityCombo1.Name = "qualityCombo1";
            this.qualityCombo1.SelectedQuality = Cam2d2.Quality.Medium;
            // 
            // InSheet
            // 
            resources.ApplyResources(this.InSheet, "InSheet");
            this.InSheet.Name = "InSheet";
            this.InSheet.UseVisualStyleBackColor = true;
            // 
            // CutoffForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.InSheet);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DistanceEdit);
            this.Controls.Add(this.ShortestCutEdit);
            this.Controls.Add(this.piercingCombo1);
            this.Controls.Add(this.qualityCombo1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CutoffForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CutoffForm_FormClosed);
            this.Shown += new System.EventHandler(this.CutoffForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
