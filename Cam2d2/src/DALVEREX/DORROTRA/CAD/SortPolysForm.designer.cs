using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Summary description for SortPolysForm.
	/// </summary>
	public partial class SortPolysForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ComboBox SortMethod;
		private UniEdit RowTolerance;
		private UniEdit FOV;
		private UniEdit Distance;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button button10;
		private UniEdit CY;
		private UniEdit CX;
		private UniEdit TiltAngle;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Button button7;
		private ImageList imageList1;
		private System.Windows.Forms.Button button3;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortPolysForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.button2 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SortMethod = new System.Windows.Forms.ComboBox();
			this.TiltAngle = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.button10 = new System.Windows.Forms.Button();
			this.CY = new DALVEREX.DORROTRA.UniEdit();
			this.CX = new DALVEREX.DORROTRA.UniEdit();
			this.Distance = new DALVEREX.DORROTRA.UniEdit();
			this.RowTolerance = new DALVEREX.DORROTRA.UniEdit();
			this.FOV = new DALVEREX.DORROTRA.UniEdit();
			this.button4 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.button7 = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.button3 = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 522);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(250, 36);
			this.panel1.TabIndex = 1;
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(128, 4);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 1;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(47, 4);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Black;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(227, 182);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			// 
			// SortMethod
			// 
			this.SortMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SortMethod.FormattingEnabled = true;
			this.SortMethod.Items.AddRange(new object[] {
            Program.Txt4791,
            Program.Txt4792,
            Program.Txt4793,
            Program.Txt4794,
            Program.Txt4795,
            Program.Txt4796,
            Program.Txt4797,
            Program.Txt4798});
			this.SortMethod.Location = new System.Drawing.Point(12, 201);
			this.SortMethod.Name = "SortMethod";
			this.SortMethod.Size = new System.Drawing.Size(227, 21);
			this.SortMethod.TabIndex = 3;
			this.SortMethod.SelectedIndexChanged += new System.EventHandler(this.SortMethod_SelectedIndexChanged);
			// 
			// TiltAngle
			// 
			this.TiltAngle.DecimalPlaces = 1;
			this.TiltAngle.DefaultColor = System.Drawing.Color.Blue;
			this.TiltAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.TiltAngle.EditValue = 90D;
			this.TiltAngle.FixedDecimals = true;
			this.TiltAngle.Location = new System.Drawing.Point(12, 359);
			this.TiltAngle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.TiltAngle.MaxValue = 180D;
			this.TiltAngle.MaxValueEnabled = true;
			this.TiltAngle.MinValue = 0;
			this.TiltAngle.MinValueEnabled = true;
			this.TiltAngle.Name = "TiltAngle";
			this.TiltAngle.Size = new System.Drawing.Size(130, 36);
			this.TiltAngle.SymbolText = "tiltangle";
			this.TiltAngle.TabIndex = 188;
			this.TiltAngle.TextBackColor = System.Drawing.SystemColors.Window;
			this.TiltAngle.USDecimalPlaces = 1;
			this.TiltAngle.Value = 90D;
			this.TiltAngle.Validated += new System.EventHandler(this.TiltAngle_Validated);
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.button10);
			this.groupBox4.Controls.Add(this.CY);
			this.groupBox4.Controls.Add(this.CX);
			this.groupBox4.Location = new System.Drawing.Point(12, 449);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(227, 64);
			this.groupBox4.TabIndex = 184;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Center";
			// 
			// button10
			// 
			this.button10.Image = ((System.Drawing.Image)(resources.GetObject("button10.Image")));
			this.button10.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button10.Location = new System.Drawing.Point(189, 33);
			this.button10.Name = "button10";
			this.button10.Size = new System.Drawing.Size(32, 23);
			this.button10.TabIndex = 2;
			this.button10.UseVisualStyleBackColor = true;
			this.button10.Click += new System.EventHandler(this.button10_Click);
			// 
			// CY
			// 
			this.CY.DefaultColor = System.Drawing.Color.Blue;
			this.CY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.CY.EditValue = 0D;
			this.CY.FixedDecimals = true;
			this.CY.Location = new System.Drawing.Point(98, 19);
			this.CY.Margin = new System.Windows.Forms.Padding(4);
			this.CY.Name = "CY";
			this.CY.ReadOnly = true;
			this.CY.Size = new System.Drawing.Size(84, 36);
			this.CY.SymbolText = "cy";
			this.CY.TabIndex = 1;
			this.CY.TextBackColor = System.Drawing.SystemColors.Window;
			this.CY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.CY.Validated += new System.EventHandler(this.CY_Validated);
			// 
			// CX
			// 
			this.CX.DefaultColor = System.Drawing.Color.Blue;
			this.CX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.CX.EditValue = 0D;
			this.CX.FixedDecimals = true;
			this.CX.Location = new System.Drawing.Point(6, 19);
			this.CX.Margin = new System.Windows.Forms.Padding(4);
			this.CX.Name = "CX";
			this.CX.ReadOnly = true;
			this.CX.Size = new System.Drawing.Size(84, 36);
			this.CX.SymbolText = "cx";
			this.CX.TabIndex = 0;
			this.CX.TextBackColor = System.Drawing.SystemColors.Window;
			this.CX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.CX.Validated += new System.EventHandler(this.CX_Validated);
			// 
			// Distance
			// 
			this.Distance.DefaultColor = System.Drawing.Color.Blue;
			this.Distance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Distance.EditValue = 10D;
			this.Distance.FixedDecimals = true;
			this.Distance.Location = new System.Drawing.Point(110, 405);
			this.Distance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Distance.MinValue = 0.001D;
			this.Distance.MinValueEnabled = true;
			this.Distance.Name = "Distance";
			this.Distance.Size = new System.Drawing.Size(90, 36);
			this.Distance.SymbolText = "Distance";
			this.Distance.TabIndex = 183;
			this.Distance.TextBackColor = System.Drawing.SystemColors.Window;
			this.Distance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Distance.Value = 10D;
			this.Distance.Validated += new System.EventHandler(this.Distance_Validated);
			// 
			// RowTolerance
			// 
			this.RowTolerance.DefaultColor = System.Drawing.Color.Blue;
			this.RowTolerance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.RowTolerance.EditValue = 0.1D;
			this.RowTolerance.FixedDecimals = true;
			this.RowTolerance.Location = new System.Drawing.Point(12, 313);
			this.RowTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.RowTolerance.MinValue = 0.001D;
			this.RowTolerance.MinValueEnabled = true;
			this.RowTolerance.Name = "RowTolerance";
			this.RowTolerance.Size = new System.Drawing.Size(130, 36);
			this.RowTolerance.SymbolText = "tolerance";
			this.RowTolerance.TabIndex = 182;
			this.RowTolerance.TextBackColor = System.Drawing.SystemColors.Window;
			this.RowTolerance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.RowTolerance.Value = 0.1D;
			this.RowTolerance.Validated += new System.EventHandler(this.RowTolerance_Validated);
			// 
			// FOV
			// 
			this.FOV.DecimalPlaces = 1;
			this.FOV.DefaultColor = System.Drawing.Color.Blue;
			this.FOV.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.FOV.EditValue = 14.999999999999998D;
			this.FOV.FixedDecimals = true;
			this.FOV.Location = new System.Drawing.Point(12, 405);
			this.FOV.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.FOV.MaxValue = 90D;
			this.FOV.MaxValueEnabled = true;
			this.FOV.MinValue = 0;
			this.FOV.MinValueEnabled = true;
			this.FOV.Name = "FOV";
			this.FOV.Size = new System.Drawing.Size(90, 36);
			this.FOV.SymbolText = "FOV";
			this.FOV.TabIndex = 181;
			this.FOV.TextBackColor = System.Drawing.SystemColors.Window;
			this.FOV.USDecimalPlaces = 1;
			this.FOV.Value = 15D;
			this.FOV.Validated += new System.EventHandler(this.FOV_Validated);
			// 
			// button4
			// 
			this.button4.Image = ((System.Drawing.Image)(resources.GetObject("button4.Image")));
			this.button4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button4.Location = new System.Drawing.Point(149, 373);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(32, 23);
			this.button4.TabIndex = 189;
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button5
			// 
			this.button5.Image = ((System.Drawing.Image)(resources.GetObject("button5.Image")));
			this.button5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button5.Location = new System.Drawing.Point(149, 327);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(32, 23);
			this.button5.TabIndex = 190;
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button6
			// 
			this.button6.Image = ((System.Drawing.Image)(resources.GetObject("button6.Image")));
			this.button6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button6.Location = new System.Drawing.Point(207, 419);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(32, 23);
			this.button6.TabIndex = 191;
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// button7
			// 
			this.button7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button7.Location = new System.Drawing.Point(12, 279);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(130, 23);
			this.button7.TabIndex = 192;
			this.button7.Text = "Get Start Point";
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "RowY.bmp");
			this.imageList1.Images.SetKeyName(1, "RowX.bmp");
			this.imageList1.Images.SetKeyName(2, "RowTilt.bmp");
			this.imageList1.Images.SetKeyName(3, "RowRTP.bmp");
			this.imageList1.Images.SetKeyName(4, "RowRPT.bmp");
			this.imageList1.Images.SetKeyName(5, "RowFOV.bmp");
			this.imageList1.Images.SetKeyName(6, "RowPT.bmp");
			// 
			// button3
			// 
			this.button3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button3.Location = new System.Drawing.Point(12, 228);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(227, 23);
			this.button3.TabIndex = 193;
			this.button3.Text = "Sort";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// SortPolysForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(250, 558);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button7);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.TiltAngle);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.Distance);
			this.Controls.Add(this.RowTolerance);
			this.Controls.Add(this.FOV);
			this.Controls.Add(this.SortMethod);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SortPolysForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sorting Slits";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SortPolysForm_FormClosing);
			this.Load += new System.EventHandler(this.SortPolysForm_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
