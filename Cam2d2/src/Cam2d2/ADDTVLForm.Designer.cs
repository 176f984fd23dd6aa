namespace Cam2d2
{
    partial class ADDTVLForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ADDTVLForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.TAC2 = new DALVEREX.DORROTRA.UniLabel();
            this.LAG1 = new DALVEREX.DORROTRA.UniLabel();
            this.VOC1 = new DALVEREX.DORROTRA.UniLabel();
            this.A = new DALVEREX.DORROTRA.UniEdit();
            this.TAC1 = new DALVEREX.DORROTRA.UniLabel();
            this.ToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.Feed = new DALVEREX.DORROTRA.UniEdit();
            this.E = new DALVEREX.DORROTRA.UniEdit();
            this.B = new DALVEREX.DORROTRA.UniEdit();
            this.D = new DALVEREX.DORROTRA.UniEdit();
            this.C = new DALVEREX.DORROTRA.UniEdit();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("")));
            this.pictureBox1.Location = new System.Drawing.Point(147, 37);
            this.pictureBox1.Name = "";
            this.pictureBox1.Size = new System.Drawing.Size(331, 355);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(390, 407);
            this.button2.Name = "";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(309, 407);
            this.button1.Name = "";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // TAC2
            // 
            this.TAC2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TAC2.DecimalPlaces = 5;
            this.TAC2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.TAC2.EditValue = 0D;
            this.TAC2.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TAC2.Location = new System.Drawing.Point(12, 375);
            this.TAC2.Margin = new System.Windows.Forms.Padding(0);
            this.TAC2.Name = "";
            this.TAC2.Size = new System.Drawing.Size(67, 13);
            this.TAC2.SymbolText = "";
            this.TAC2.TabIndex = 10;
            this.TAC2.USDecimalPlaces = 6;
            this.TAC2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // LAG1
            // 
            this.LAG1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.LAG1.DecimalPlaces = 5;
            this.LAG1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LAG1.EditValue = 0D;
            this.LAG1.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LAG1.Location = new System.Drawing.Point(12, 409);
            this.LAG1.Margin = new System.Windows.Forms.Padding(0);
            this.LAG1.Name = "";
            this.LAG1.Size = new System.Drawing.Size(67, 13);
            this.LAG1.SymbolText = "";
            this.LAG1.TabIndex = 12;
            this.LAG1.USDecimalPlaces = 6;
            this.LAG1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // VOC1
            // 
            this.VOC1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.VOC1.DecimalPlaces = 5;
            this.VOC1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.VOC1.EditValue = 0D;
            this.VOC1.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VOC1.Location = new System.Drawing.Point(12, 392);
            this.VOC1.Margin = new System.Windows.Forms.Padding(0);
            this.VOC1.Name = "";
            this.VOC1.Size = new System.Drawing.Size(68, 13);
            this.VOC1.SymbolText = "";
            this.VOC1.TabIndex = 11;
            this.VOC1.USDecimalPlaces = 6;
            this.VOC1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // A
            // 
            this.A.DefaultColor = System.Drawing.Color.Blue;
            this.A.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.A.EditValue = 0D;
            this.A.Location = new System.Drawing.Point(12, 96);
            this.A.Name = "";
            this.A.Size = new System.Drawing.Size(115, 36);
            this.A.SymbolText = "";
            this.A.TabIndex = 2;
            this.A.TextBackColor = System.Drawing.SystemColors.Window;
            this.A.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.A.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.A.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // TAC1
            // 
            this.TAC1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TAC1.DecimalPlaces = 2;
            this.TAC1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.TAC1.EditValue = 0D;
            this.TAC1.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TAC1.Location = new System.Drawing.Point(12, 358);
            this.TAC1.Margin = new System.Windows.Forms.Padding(0);
            this.TAC1.Name = "";
            this.TAC1.Size = new System.Drawing.Size(54, 13);
            this.TAC1.SymbolText = "";
            this.TAC1.TabIndex = 9;
            // 
            // ToolDiameter
            // 
            this.ToolDiameter.DefaultColor = System.Drawing.Color.Blue;
            this.ToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ToolDiameter.EditValue = 0D;
            this.ToolDiameter.Location = new System.Drawing.Point(12, 12);
            this.ToolDiameter.Name = "";
            this.ToolDiameter.Size = new System.Drawing.Size(115, 36);
            this.ToolDiameter.SymbolText = "";
            this.ToolDiameter.TabIndex = 0;
            this.ToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.ToolDiameter.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ToolDiameter.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // Feed
            // 
            this.Feed.DefaultColor = System.Drawing.Color.Blue;
            this.Feed.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Feed.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.Feed.EditValue = 0D;
            this.Feed.Location = new System.Drawing.Point(12, 54);
            this.Feed.Name = ".FEED";
            this.Feed.Size = new System.Drawing.Size(115, 36);
            this.Feed.SymbolText = ".FEED";
            this.Feed.TabIndex = 1;
            this.Feed.TextBackColor = System.Drawing.SystemColors.Window;
            this.Feed.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Feed.USDecimalPlaces = 3;
            this.Feed.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Feed.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.Feed.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // E
            // 
            this.E.DefaultColor = System.Drawing.Color.Blue;
            this.E.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.E.EditValue = 0D;
            this.E.Location = new System.Drawing.Point(12, 306);
            this.E.Name = ".FGO";
            this.E.Size = new System.Drawing.Size(115, 36);
            this.E.SymbolText = ".FGO";
            this.E.TabIndex = 6;
            this.E.TextBackColor = System.Drawing.SystemColors.Window;
            this.E.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.E.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.E.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // B
            // 
            this.B.DefaultColor = System.Drawing.Color.Blue;
            this.B.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.B.EditValue = 0D;
            this.B.Location = new System.Drawing.Point(12, 138);
            this.B.Name = ".FGM";
            this.B.Size = new System.Drawing.Size(115, 36);
            this.B.SymbolText = ".FGM";
            this.B.TabIndex = 3;
            this.B.TextBackColor = System.Drawing.SystemColors.Window;
            this.B.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.B.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.B.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // D
            // 
            this.D.DefaultColor = System.Drawing.Color.Blue;
            this.D.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.D.EditValue = 0D;
            this.D.Location = new System.Drawing.Point(12, 264);
            this.D.Name = ".FGN";
            this.D.Size = new System.Drawing.Size(115, 36);
            this.D.SymbolText = ".FGN";
            this.D.TabIndex = 5;
            this.D.TextBackColor = System.Drawing.SystemColors.Window;
            this.D.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.D.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.D.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // C
            // 
            this.C.DefaultColor = System.Drawing.Color.Blue;
            this.C.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.C.EditValue = 0D;
            this.C.Location = new System.Drawing.Point(12, 180);
            this.C.Name = ".FGC";
            this.C.Size = new System.Drawing.Size(115, 36);
            this.C.SymbolText = ".FGC";
            this.C.TabIndex = 4;
            this.C.TextBackColor = System.Drawing.SystemColors.Window;
            this.C.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.C.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.C.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(12, 222);
            this.radioButton1.Name = "";
            this.radioButton1.Size = new System.Drawing.Size(90, 17);
            this.radioButton1.TabIndex = 13;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(12, 241);
            this.radioButton2.Name = "";
            this.radioButton2.Size = new System.Drawing.Size(90, 17);
            this.radioButton2.TabIndex = 14;
            this.radioButton2.Text = "";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox2.Image = DALVEREX.DORROTRA.Glyphs.Lag1;
            this.pictureBox2.Location = new System.Drawing.Point(484, 37);
            this.pictureBox2.Name = "";
            this.pictureBox2.Size = new System.Drawing.Size(283, 355);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 15;
            this.pictureBox2.TabStop = false;
            // 
            // ADDTVLForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 443);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.TAC2);
            this.Controls.Add(this.LAG1);
            this.Controls.Add(this.VOC1);
            this.Controls.Add(this.A);
            this.Controls.Add(this.TAC1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.ToolDiameter);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Feed);
            this.Controls.Add(this.E);
            this.Controls.Add(this.B);
            this.Controls.Add(this.D);
            this.Controls.Add(this.C);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.Shown += new System.EventHandler(this.ADDTVLForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DALVEREX.DORROTRA.UniEdit Feed;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private DALVEREX.DORROTRA.UniEdit E;
        private DALVEREX.DORROTRA.UniEdit D;
        private DALVEREX.DORROTRA.UniEdit C;
        private DALVEREX.DORROTRA.UniEdit B;
        private DALVEREX.DORROTRA.UniEdit ToolDiameter;
        private DALVEREX.DORROTRA.UniLabel TAC1;
        private DALVEREX.DORROTRA.UniEdit A;
        private DALVEREX.DORROTRA.UniLabel VOC1;
        private DALVEREX.DORROTRA.UniLabel LAG1;
        private DALVEREX.DORROTRA.UniLabel TAC2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.PictureBox pictureBox2;
    }
}
