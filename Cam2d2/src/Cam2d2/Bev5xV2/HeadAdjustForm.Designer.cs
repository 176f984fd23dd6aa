namespace Cam2d2.Bev5xV2
{
    partial class HeadAdjustForm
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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.uniLabel2 = new DALVEREX.DORROTRA.UniLabel();
            this.uniLabel1 = new DALVEREX.DORROTRA.UniLabel();
            this.uniLabel3 = new DALVEREX.DORROTRA.UniLabel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.MajRot = new DALVEREX.DORROTRA.UniLabel();
            this.MinRot = new DALVEREX.DORROTRA.UniLabel();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.Standoff = new DALVEREX.DORROTRA.UniEdit();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(13, 13);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(113, 381);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // uniLabel2
            // 
            this.uniLabel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uniLabel2.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.uniLabel2.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.uniLabel2.EditValue = 0D;
            this.uniLabel2.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uniLabel2.Location = new System.Drawing.Point(129, 34);
            this.uniLabel2.Margin = new System.Windows.Forms.Padding(0);
            this.uniLabel2.Name = "uniLabel2";
            this.uniLabel2.Size = new System.Drawing.Size(73, 20);
            this.uniLabel2.SymbolText = "B:";
            this.uniLabel2.TabIndex = 5;
            this.uniLabel2.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // uniLabel1
            // 
            this.uniLabel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uniLabel1.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.uniLabel1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.uniLabel1.EditValue = 0D;
            this.uniLabel1.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uniLabel1.Location = new System.Drawing.Point(129, 13);
            this.uniLabel1.Margin = new System.Windows.Forms.Padding(0);
            this.uniLabel1.Name = "uniLabel1";
            this.uniLabel1.Size = new System.Drawing.Size(73, 20);
            this.uniLabel1.SymbolText = "A:";
            this.uniLabel1.TabIndex = 4;
            this.uniLabel1.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // uniLabel3
            // 
            this.uniLabel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uniLabel3.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.uniLabel3.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.uniLabel3.EditValue = 0D;
            this.uniLabel3.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uniLabel3.Location = new System.Drawing.Point(129, 56);
            this.uniLabel3.Margin = new System.Windows.Forms.Padding(0);
            this.uniLabel3.Name = "uniLabel3";
            this.uniLabel3.Size = new System.Drawing.Size(54, 20);
            this.uniLabel3.SymbolText = "Tilt:";
            this.uniLabel3.TabIndex = 6;
            this.uniLabel3.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(131, 341);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(113, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "Advance Next";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(132, 371);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(112, 23);
            this.button2.TabIndex = 8;
            this.button2.Text = "Clear";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // MajRot
            // 
            this.MajRot.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MajRot.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.MajRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.MajRot.EditValue = 0D;
            this.MajRot.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MajRot.Location = new System.Drawing.Point(132, 93);
            this.MajRot.Margin = new System.Windows.Forms.Padding(0);
            this.MajRot.Name = "MajRot";
            this.MajRot.Size = new System.Drawing.Size(76, 17);
            this.MajRot.SymbolText = "AR:";
            this.MajRot.TabIndex = 9;
            this.MajRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // MinRot
            // 
            this.MinRot.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MinRot.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.MinRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.MinRot.EditValue = 0D;
            this.MinRot.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinRot.Location = new System.Drawing.Point(132, 110);
            this.MinRot.Margin = new System.Windows.Forms.Padding(0);
            this.MinRot.Name = "MinRot";
            this.MinRot.Size = new System.Drawing.Size(76, 17);
            this.MinRot.SymbolText = "BR:";
            this.MinRot.TabIndex = 10;
            this.MinRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(131, 203);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 11;
            this.button3.Text = "Animate";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(133, 312);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(111, 23);
            this.button4.TabIndex = 12;
            this.button4.Text = "Toggle Use External";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(136, 139);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "label1";
            // 
            // button5
            // 
            this.button5.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button5.Location = new System.Drawing.Point(60, 402);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 23);
            this.button5.TabIndex = 14;
            this.button5.Text = "OK";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button6.Location = new System.Drawing.Point(142, 402);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(75, 23);
            this.button6.TabIndex = 15;
            this.button6.Text = "Cancel";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // Standoff
            // 
            this.Standoff.DefaultColor = System.Drawing.Color.Blue;
            this.Standoff.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Standoff.EditValue = 0D;
            this.Standoff.Location = new System.Drawing.Point(132, 247);
            this.Standoff.Name = "Standoff";
            this.Standoff.Size = new System.Drawing.Size(100, 38);
            this.Standoff.SymbolText = "Standoff";
            this.Standoff.TabIndex = 16;
            this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
            this.Standoff.Validated += new System.EventHandler(this.Standoff_Validated);
            // 
            // HeadAdjustForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(277, 437);
            this.Controls.Add(this.Standoff);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.MinRot);
            this.Controls.Add(this.MajRot);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.uniLabel3);
            this.Controls.Add(this.uniLabel2);
            this.Controls.Add(this.uniLabel1);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HeadAdjustForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "HeadAdjustForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.HeadAdjustForm_FormClosed);
            this.Load += new System.EventHandler(this.HeadAdjustForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox listBox1;
        private DALVEREX.DORROTRA.UniLabel uniLabel2;
        private DALVEREX.DORROTRA.UniLabel uniLabel1;
        private DALVEREX.DORROTRA.UniLabel uniLabel3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private DALVEREX.DORROTRA.UniLabel MajRot;
        private DALVEREX.DORROTRA.UniLabel MinRot;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
        private DALVEREX.DORROTRA.UniEdit Standoff;
    }
}
