/*
 * Shows a modal settings dialog with four check boxes (TAC, VOC, LAG, CORNER), four ramp values in
 * "Outer" and "Inner" groups, and an "Err" tolerance, then hands the chosen values back through
 * the out parameters of the static Apply method. The constructor loads the four ramp values from a
 * per-user config store. When OK is clicked, its handler copies every control into the public
 * fields and writes the four ramp values back to the same store, so the next dialog opens with
 * them. The flags and the tolerance are not stored, so they open with their designer settings each
 * time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
	public class FormulaSettingsForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// These fields are only filled by the OK handler; until then they hold false or 0.
		/// </summary>
		public bool mTac;
		public bool mVoc;
		public bool mLag;
		public bool mCorner;
		public double accin;
		public double accout;
		public double decin;
		public double decout;
		public double mErr;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label4;
		private DALVEREX.DORROTRA.UniEdit OuterAfter;
		private System.Windows.Forms.Label label2;
		private DALVEREX.DORROTRA.UniEdit OuterBefore;
		private System.Windows.Forms.CheckBox TAC;
		private System.Windows.Forms.CheckBox VOC;
		private System.Windows.Forms.CheckBox LAG;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private DALVEREX.DORROTRA.UniEdit InnerBefore;
		private System.Windows.Forms.Label label1;
		private DALVEREX.DORROTRA.UniEdit InnerAfter;
		private System.Windows.Forms.Label label6;
		private Button button1;
		private Button button2;
		private CheckBox CORNER;
		private Label Err;
		private DALVEREX.DORROTRA.UniEdit Error;

		public FormulaSettingsForm()
		{
			InitializeComponent();
			// These stored values replace the designer's 4.0 in all four edits, with the second
			// argument used as the fallback for each key.
			using (var config = new DALVEREX.DORROTRA.UserConfig("MachinesCAM2D_FormulaConfig"))
			{
				InnerAfter.Value = config.Real("InnerAfter", 2.0);
				OuterAfter.Value = config.Real("OuterAfter", 3.0);
				InnerBefore.Value = config.Real("InnerBefore", 4.0);
				OuterBefore.Value = config.Real("OuterBefore", 1.0);
			}
		}

		public static bool Apply(out bool tac, out bool voc, out bool lag, out bool corner, out double accin, out double decin, out double accout, out double decout, out double err)
		{
			// These are the results the caller gets if the dialog is cancelled or closed. Every
			// out parameter must be assigned before the first return.
			tac = corner = lag = voc = true;
			accin = accout = decin = decout = 4;
			err = 0.1;
			using (var dialog = new FormulaSettingsForm())
			{
				// button1 carries DialogResult.OK, so its Click handler has already filled the
				// public fields when ShowDialog returns OK.
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					tac = dialog.mTac;
					voc = dialog.mVoc;
					lag = dialog.mLag;
					corner = dialog.mCorner;
					accin = dialog.accin;
					accout = dialog.accout;
					decin = dialog.decin;
					decout = dialog.decout;
					err = dialog.mErr;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the controls into the public fields for Apply, then saves the four ramp values
		/// under the same keys the constructor reads.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			mTac = TAC.Checked;
			mVoc = VOC.Checked;
			mLag = LAG.Checked;
			mCorner = CORNER.Checked;
			// The "After" edits feed the acc values and the "Before" edits feed the dec values,
			// for both the inner and the outer group.
			accin = InnerAfter.Value;
			decin = InnerBefore.Value;
			accout = OuterAfter.Value;
			decout = OuterBefore.Value;
			mErr = Error.Value;
			using (var config = new DALVEREX.DORROTRA.UserConfig("MachinesCAM2D_FormulaConfig"))
			{
				config["InnerAfter"] = accin;
				config["OuterAfter"] = accout;
				config["InnerBefore"] = decin;
				config["OuterBefore"] = decout;
			}
		}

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
			label4 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			TAC = new System.Windows.Forms.CheckBox();
			VOC = new System.Windows.Forms.CheckBox();
			LAG = new System.Windows.Forms.CheckBox();
			groupBox1 = new System.Windows.Forms.GroupBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			label1 = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			CORNER = new System.Windows.Forms.CheckBox();
			Err = new System.Windows.Forms.Label();
			Error = new DALVEREX.DORROTRA.UniEdit();
			InnerBefore = new DALVEREX.DORROTRA.UniEdit();
			InnerAfter = new DALVEREX.DORROTRA.UniEdit();
			OuterBefore = new DALVEREX.DORROTRA.UniEdit();
			OuterAfter = new DALVEREX.DORROTRA.UniEdit();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();
			// 
			// label4
			// 
			label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label4.Location = new System.Drawing.Point(6, 41);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(55, 20);
			label4.TabIndex = 166;
			label4.Text = "After:";
			label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label2.Location = new System.Drawing.Point(6, 16);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(55, 20);
			label2.TabIndex = 162;
			label2.Text = "Dec:";
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TAC
			// 
			TAC.AutoSize = true;
			TAC.Checked = true;
			TAC.CheckState = System.Windows.Forms.CheckState.Checked;
			TAC.Location = new System.Drawing.Point(12, 198);
			TAC.Name = "TAC";
			TAC.Size = new System.Drawing.Size(47, 17);
			TAC.TabIndex = 169;
			TAC.Text = "TAC";
			TAC.UseVisualStyleBackColor = true;
			// 
			// VOC
			// 
			VOC.AutoSize = true;
			VOC.Checked = true;
			VOC.CheckState = System.Windows.Forms.CheckState.Checked;
			VOC.Enabled = false;
			VOC.Location = new System.Drawing.Point(12, 220);
			VOC.Name = "VOC";
			VOC.Size = new System.Drawing.Size(48, 17);
			VOC.TabIndex = 170;
			VOC.Text = "VOC";
			VOC.UseVisualStyleBackColor = true;
			// 
			// LAG
			// 
			LAG.AutoSize = true;
			LAG.Checked = true;
			LAG.CheckState = System.Windows.Forms.CheckState.Checked;
			LAG.Location = new System.Drawing.Point(12, 242);
			LAG.Name = "LAG";
			LAG.Size = new System.Drawing.Size(47, 17);
			LAG.TabIndex = 171;
			LAG.Text = "LAG";
			LAG.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(OuterBefore);
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(OuterAfter);
			groupBox1.Controls.Add(label4);
			groupBox1.Location = new System.Drawing.Point(12, 12);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(186, 73);
			groupBox1.TabIndex = 172;
			groupBox1.TabStop = false;
			groupBox1.Text = "Outer";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(InnerBefore);
			groupBox2.Controls.Add(label1);
			groupBox2.Controls.Add(InnerAfter);
			groupBox2.Controls.Add(label6);
			groupBox2.Location = new System.Drawing.Point(12, 91);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(186, 73);
			groupBox2.TabIndex = 173;
			groupBox2.TabStop = false;
			groupBox2.Text = "Inner";
			// 
			// label1
			// 
			label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label1.Location = new System.Drawing.Point(6, 16);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(55, 20);
			label1.TabIndex = 162;
			label1.Text = "Dec:";
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label6.Location = new System.Drawing.Point(6, 41);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(55, 20);
			label6.TabIndex = 166;
			label6.Text = "After:";
			label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// button1
			// 
			button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			button1.Location = new System.Drawing.Point(21, 292);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 174;
			button1.Text = "OK";
			button1.UseVisualStyleBackColor = true;
			button1.Click += button1_Click;
			// 
			// button2
			// 
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(103, 291);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 175;
			button2.Text = "Cancel";
			button2.UseVisualStyleBackColor = true;
			// 
			// CORNER
			// 
			CORNER.AutoSize = true;
			CORNER.Checked = true;
			CORNER.CheckState = System.Windows.Forms.CheckState.Checked;
			CORNER.Enabled = false;
			CORNER.Location = new System.Drawing.Point(12, 266);
			CORNER.Name = "CORNER";
			CORNER.Size = new System.Drawing.Size(72, 17);
			CORNER.TabIndex = 176;
			CORNER.Text = "CORNER";
			CORNER.UseVisualStyleBackColor = true;
			// 
			// Err
			// 
			Err.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			Err.Location = new System.Drawing.Point(18, 166);
			Err.Name = "Err";
			Err.Size = new System.Drawing.Size(55, 20);
			Err.TabIndex = 183;
			Err.Text = "Err";
			Err.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// Error
			// 
			Error.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			Error.EditValue = 0.1D;
			Error.FixedDecimals = true;
			Error.Location = new System.Drawing.Point(80, 166);
			Error.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			Error.MinValue = 0.001D;
			Error.MinValueEnabled = true;
			Error.Name = "Error";
			Error.Size = new System.Drawing.Size(111, 24);
			Error.SuffixMode = true;
			Error.TabIndex = 182;
			Error.TextBackColor = System.Drawing.SystemColors.Window;
			Error.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			Error.Value = 0.1D;
			// 
			// InnerBefore
			// 
			InnerBefore.DecimalPlaces = 1;
			InnerBefore.EditValue = 4D;
			InnerBefore.FixedDecimals = true;
			InnerBefore.Location = new System.Drawing.Point(68, 16);
			InnerBefore.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			InnerBefore.MinValue = 0D;
			InnerBefore.MinValueEnabled = true;
			InnerBefore.Name = "InnerBefore";
			InnerBefore.Size = new System.Drawing.Size(111, 24);
			InnerBefore.SuffixMode = true;
			InnerBefore.TabIndex = 161;
			InnerBefore.TextBackColor = System.Drawing.SystemColors.Window;
			InnerBefore.USDecimalPlaces = 1;
			InnerBefore.Value = 4D;
			// 
			// InnerAfter
			// 
			InnerAfter.DecimalPlaces = 1;
			InnerAfter.EditValue = 4D;
			InnerAfter.FixedDecimals = true;
			InnerAfter.Location = new System.Drawing.Point(68, 41);
			InnerAfter.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			InnerAfter.MinValue = 0D;
			InnerAfter.MinValueEnabled = true;
			InnerAfter.Name = "InnerAfter";
			InnerAfter.Size = new System.Drawing.Size(111, 24);
			InnerAfter.SuffixMode = true;
			InnerAfter.TabIndex = 165;
			InnerAfter.TextBackColor = System.Drawing.SystemColors.Window;
			InnerAfter.USDecimalPlaces = 1;
			InnerAfter.Value = 4D;
			// 
			// OuterBefore
			// 
			OuterBefore.DecimalPlaces = 1;
			OuterBefore.EditValue = 4D;
			OuterBefore.FixedDecimals = true;
			OuterBefore.Location = new System.Drawing.Point(68, 16);
			OuterBefore.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			OuterBefore.MinValue = 0D;
			OuterBefore.MinValueEnabled = true;
			OuterBefore.Name = "OuterBefore";
			OuterBefore.Size = new System.Drawing.Size(111, 24);
			OuterBefore.SuffixMode = true;
			OuterBefore.TabIndex = 161;
			OuterBefore.TextBackColor = System.Drawing.SystemColors.Window;
			OuterBefore.USDecimalPlaces = 1;
			OuterBefore.Value = 4D;
			// 
			// OuterAfter
			// 
			OuterAfter.DecimalPlaces = 1;
			OuterAfter.EditValue = 4D;
			OuterAfter.FixedDecimals = true;
			OuterAfter.Location = new System.Drawing.Point(68, 41);
			OuterAfter.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			OuterAfter.MinValue = 0D;
			OuterAfter.MinValueEnabled = true;
			OuterAfter.Name = "OuterAfter";
			OuterAfter.Size = new System.Drawing.Size(111, 24);
			OuterAfter.SuffixMode = true;
			OuterAfter.TabIndex = 165;
			OuterAfter.TextBackColor = System.Drawing.SystemColors.Window;
			OuterAfter.USDecimalPlaces = 1;
			OuterAfter.Value = 4D;
			// 
			// FormulaSettingsForm
			// 
			AcceptButton = button1;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(212, 325);
			Controls.Add(Err);
			Controls.Add(Error);
			Controls.Add(CORNER);
			Controls.Add(button2);
			Controls.Add(button1);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			Controls.Add(LAG);
			Controls.Add(VOC);
			Controls.Add(TAC);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FormulaSettingsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Settings";
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}

		#endregion
	}
}
