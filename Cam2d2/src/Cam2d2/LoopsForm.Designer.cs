namespace Cam2d2
{
    partial class LoopsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoopsForm));
            this.LoopEnabled = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Uncomp = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.Threshold = new DALVEREX.DORROTRA.UniEdit();
            this.Radius = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // LoopEnabled
            // 
            resources.ApplyResources(this.LoopEnabled, "LoopEnabled");
            this.LoopEnabled.Name = "LoopEnabled";
            this.LoopEnabled.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Uncomp
            // 
            this.Uncomp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Uncomp.FormattingEnabled = true;
            this.Uncomp.Items.AddRange(new object[] {
            resources.GetString("Uncomp.Items"),
            resources.GetString("Uncomp.Items1")});
            resources.ApplyResources(this.Uncomp, "Uncomp");
            this.Uncomp.Name = "Uncomp";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Threshold
            // 
            this.Threshold.DecimalPlaces = 1;
            this.Threshold.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
            this.Threshold.EditValue = 0D;
            this.Threshold.FixedDecimals = true;
            resources.ApplyResources(this.Threshold, "Threshold");
            this.Threshold.Name = "Threshold";
            this.Threshold.TextBackColor = System.Drawing.SystemColors.Window;
            this.Threshold.USDecimalPlaces = 1;
            this.Threshold.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
            this.Threshold.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // Radius
            // 
            this.Radius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Radius.EditValue = 0D;
            this.Radius.FixedDecimals = true;
            resources.ApplyResources(this.Radius, "Radius");
            this.Radius.Name = "Radius";
            this.Radius.TextBackColor = System.Drawing.SystemColors.Window;
            this.Radius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // LoopsForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Uncomp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Radius);
            this.Controls.Add(this.Threshold);
            this.Controls.Add(this.LoopEnabled);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoopsForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.CheckBox LoopEnabled;
        public DALVEREX.DORROTRA.UniEdit Threshold;
        public DALVEREX.DORROTRA.UniEdit Radius;
        public System.Windows.Forms.ComboBox Uncomp;
    }
}
