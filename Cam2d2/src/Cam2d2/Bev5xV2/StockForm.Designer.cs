using DALVEREX.DORROTRA;
namespace Cam2d2.Bev5xV2
{
    partial class StockForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.LDX = new UniEdit();
            this.LDY = new UniEdit();
            this.LDZ = new UniEdit();
            this.RDZ = new UniEdit();
            this.RDY = new UniEdit();
            this.RDX = new UniEdit();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.UseForCollisions = new System.Windows.Forms.CheckBox();
            this.StockType = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LDX
            // 
            this.LDX.DecimalPlaces = 2;
            this.LDX.DefaultColor = System.Drawing.Color.Blue;
            this.LDX.EditUnit = UnitType.Millimeter;
            this.LDX.EditValue = 0D;
            this.LDX.Location = new System.Drawing.Point(6, 19);
            this.LDX.Margin = new System.Windows.Forms.Padding(4);
            this.LDX.MinValue = 0D;
            this.LDX.MinValueEnabled = true;
            this.LDX.Name = "LDX";
            this.LDX.Size = new System.Drawing.Size(89, 36);
            this.LDX.SymbolText = "mm";
            this.LDX.TabIndex = 8;
            this.LDX.TextBackColor = System.Drawing.SystemColors.Window;
            this.LDX.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.LDX.USDecimalPlaces = 3;
            this.LDX.USEditUnit = UnitType.Inch;
            this.LDX.ValueUnit = UnitType.Millimeter;
            this.LDX.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // LDY
            // 
            this.LDY.DecimalPlaces = 2;
            this.LDY.DefaultColor = System.Drawing.Color.Blue;
            this.LDY.EditUnit = UnitType.Millimeter;
            this.LDY.EditValue = 0D;
            this.LDY.Location = new System.Drawing.Point(6, 61);
            this.LDY.Margin = new System.Windows.Forms.Padding(4);
            this.LDY.MinValue = 0D;
            this.LDY.MinValueEnabled = true;
            this.LDY.Name = "LDY";
            this.LDY.Size = new System.Drawing.Size(89, 36);
            this.LDY.SymbolText = "mm";
            this.LDY.TabIndex = 9;
            this.LDY.TextBackColor = System.Drawing.SystemColors.Window;
            this.LDY.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.LDY.USDecimalPlaces = 3;
            this.LDY.USEditUnit = UnitType.Inch;
            this.LDY.ValueUnit = UnitType.Millimeter;
            this.LDY.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // LDZ
            // 
            this.LDZ.DecimalPlaces = 2;
            this.LDZ.DefaultColor = System.Drawing.Color.Blue;
            this.LDZ.EditUnit = UnitType.Millimeter;
            this.LDZ.EditValue = 0D;
            this.LDZ.Location = new System.Drawing.Point(6, 103);
            this.LDZ.Margin = new System.Windows.Forms.Padding(4);
            this.LDZ.MinValue = 0D;
            this.LDZ.MinValueEnabled = true;
            this.LDZ.Name = "LDZ";
            this.LDZ.Size = new System.Drawing.Size(89, 36);
            this.LDZ.SymbolText = "mm";
            this.LDZ.TabIndex = 10;
            this.LDZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.LDZ.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.LDZ.USDecimalPlaces = 3;
            this.LDZ.USEditUnit = UnitType.Inch;
            this.LDZ.ValueUnit = UnitType.Millimeter;
            this.LDZ.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // RDZ
            // 
            this.RDZ.DecimalPlaces = 2;
            this.RDZ.DefaultColor = System.Drawing.Color.Blue;
            this.RDZ.EditUnit = UnitType.Millimeter;
            this.RDZ.EditValue = 0D;
            this.RDZ.Location = new System.Drawing.Point(110, 103);
            this.RDZ.Margin = new System.Windows.Forms.Padding(4);
            this.RDZ.MinValue = 0D;
            this.RDZ.MinValueEnabled = true;
            this.RDZ.Name = "RDZ";
            this.RDZ.Size = new System.Drawing.Size(89, 36);
            this.RDZ.SymbolText = "mm";
            this.RDZ.TabIndex = 13;
            this.RDZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.RDZ.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.RDZ.USDecimalPlaces = 3;
            this.RDZ.USEditUnit = UnitType.Inch;
            this.RDZ.ValueUnit = UnitType.Millimeter;
            this.RDZ.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // RDY
            // 
            this.RDY.DecimalPlaces = 2;
            this.RDY.DefaultColor = System.Drawing.Color.Blue;
            this.RDY.EditUnit = UnitType.Millimeter;
            this.RDY.EditValue = 0D;
            this.RDY.Location = new System.Drawing.Point(110, 61);
            this.RDY.Margin = new System.Windows.Forms.Padding(4);
            this.RDY.MinValue = 0D;
            this.RDY.MinValueEnabled = true;
            this.RDY.Name = "RDY";
            this.RDY.Size = new System.Drawing.Size(89, 36);
            this.RDY.SymbolText = "mm";
            this.RDY.TabIndex = 12;
            this.RDY.TextBackColor = System.Drawing.SystemColors.Window;
            this.RDY.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.RDY.USDecimalPlaces = 3;
            this.RDY.USEditUnit = UnitType.Inch;
            this.RDY.ValueUnit = UnitType.Millimeter;
            this.RDY.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // RDX
            // 
            this.RDX.DecimalPlaces = 2;
            this.RDX.DefaultColor = System.Drawing.Color.Blue;
            this.RDX.EditUnit = UnitType.Millimeter;
            this.RDX.EditValue = 0D;
            this.RDX.Location = new System.Drawing.Point(110, 19);
            this.RDX.Margin = new System.Windows.Forms.Padding(4);
            this.RDX.MinValue = 0D;
            this.RDX.MinValueEnabled = true;
            this.RDX.Name = "RDX";
            this.RDX.Size = new System.Drawing.Size(89, 36);
            this.RDX.SymbolText = "mm";
            this.RDX.TabIndex = 11;
            this.RDX.TextBackColor = System.Drawing.SystemColors.Window;
            this.RDX.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.RDX.USDecimalPlaces = 3;
            this.RDX.USEditUnit = UnitType.Inch;
            this.RDX.ValueUnit = UnitType.Millimeter;
            this.RDX.Validated += new System.EventHandler(this.LDX_Validated);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LDX);
            this.groupBox1.Controls.Add(this.RDZ);
            this.groupBox1.Controls.Add(this.LDY);
            this.groupBox1.Controls.Add(this.RDY);
            this.groupBox1.Controls.Add(this.LDZ);
            this.groupBox1.Controls.Add(this.RDX);
            this.groupBox1.Location = new System.Drawing.Point(12, 39);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(209, 150);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Extend at:";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(80, 218);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 17;
            this.button2.Text = "Close";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // UseForCollisions
            // 
            this.UseForCollisions.AutoSize = true;
            this.UseForCollisions.Location = new System.Drawing.Point(12, 195);
            this.UseForCollisions.Name = "UseForCollisions";
            this.UseForCollisions.Size = new System.Drawing.Size(105, 17);
            this.UseForCollisions.TabIndex = 18;
            this.UseForCollisions.Text = "Use for collisions";
            this.UseForCollisions.UseVisualStyleBackColor = true;
            this.UseForCollisions.CheckedChanged += new System.EventHandler(this.UseForCollisions_CheckedChanged);
            // 
            // StockType
            // 
            this.StockType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StockType.FormattingEnabled = true;
            this.StockType.Items.AddRange(new object[] {
            "No Stock",
            "Model only",
            "Extended Model",
            "Model from File",
            "Lathe Tube"});
            this.StockType.Location = new System.Drawing.Point(12, 12);
            this.StockType.Name = "StockType";
            this.StockType.Size = new System.Drawing.Size(209, 21);
            this.StockType.TabIndex = 19;
            this.StockType.SelectedIndexChanged += new System.EventHandler(this.StockType_SelectedIndexChanged);
            // 
            // StockForm
            // 
            this.AcceptButton = this.button2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(234, 246);
            this.Controls.Add(this.StockType);
            this.Controls.Add(this.UseForCollisions);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Stock Options";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StockForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StockForm_FormClosed);
            this.Shown += new System.EventHandler(this.StockForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private UniEdit LDX;
        private UniEdit LDY;
        private UniEdit LDZ;
        private UniEdit RDZ;
        private UniEdit RDY;
        private UniEdit RDX;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox UseForCollisions;
        private System.Windows.Forms.ComboBox StockType;
    }
}
