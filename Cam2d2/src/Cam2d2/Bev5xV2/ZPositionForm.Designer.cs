namespace Cam2d2.Bev5xV2
{
    partial class ZPositionForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZPositionForm));
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // button3
            // 
            this.button3.Image = DALVEREX.DORROTRA.StdBtnIcons.Bottom;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
            // uniEdit2
            // 
            this.uniEdit2.DecimalPlaces = 2;
            this.uniEdit2.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.EditValue = 0D;
            resources.ApplyResources(this.uniEdit2, "uniEdit2");
            this.uniEdit2.Name = "uniEdit2";
            this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit2.USDecimalPlaces = 3;
            this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit2.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit2.Validated += new System.EventHandler(this.uniEdit2_Validated);
            // 
            // uniEdit1
            // 
            this.uniEdit1.DecimalPlaces = 2;
            this.uniEdit1.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.EditValue = 0D;
            resources.ApplyResources(this.uniEdit1, "uniEdit1");
            this.uniEdit1.Name = "uniEdit1";
            this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit1.USDecimalPlaces = 3;
            this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.uniEdit1.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.uniEdit1.Validated += new System.EventHandler(this.uniEdit1_Validated);
            // 
            // ZPositionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.uniEdit2);
            this.Controls.Add(this.uniEdit1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZPositionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ZPositionForm_Shown);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private DALVEREX.DORROTRA.UniEdit uniEdit2;
        private DALVEREX.DORROTRA.UniEdit uniEdit1;
    }
}
