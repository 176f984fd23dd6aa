namespace Cam2d2.Bev5xV2
{
    partial class RotateForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RotateForm));
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.KerfSwitch = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uniEdit1
            // 
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, ad.ajm.edt());
            this.uniEdit1.MinValue = 0D;
            this.uniEdit1.MinValueEnabled = true;
            this.uniEdit1.Name = ad.ajm.edt();
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.Validated += new System.EventHandler(this.uniEdit1_Validated);
            // 
            // KerfSwitch
            // 
            this.KerfSwitch.Image = DALVEREX.DORROTRA.Glyphs.update;
            resources.ApplyResources(this.KerfSwitch, ad.ajm.vsy());
            this.KerfSwitch.Name = ad.ajm.vsy();
            this.KerfSwitch.UseVisualStyleBackColor = true;
            this.KerfSwitch.Click += new System.EventHandler(this.KerfSwitch_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, ad.ajm.dkq());
            this.CancelBtn.Name = ad.ajm.dkq();
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // OkBtn
            // 
            this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OkBtn, ad.ajm.dkp());
            this.OkBtn.Name = ad.ajm.dkp();
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, ad.ajm.dkw());
            this.checkBox1.Name = ad.ajm.dkw();
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, ad.ajm.dlc());
            this.button1.Name = ad.ajm.dlc();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // RotateForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.KerfSwitch);
            this.Controls.Add(this.uniEdit1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.wai();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RotateForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DALVEREX.DORROTRA.UniEdit uniEdit1;
        private System.Windows.Forms.Button KerfSwitch;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;
    }
}
