/*
 * Edits a taper angle for a given material thickness through two widths, A and B, and an angle, V,
 * which are kept consistent with one another. Changing A or B recomputes V from the width
 * difference, while changing V recomputes B with A held fixed. Apply shows the dialog modally and
 * hands V's value back only when it closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
	public class TACAngleForm : Form
	{
		/// <summary>
		/// Set only by the OK click; Apply reads it after the dialog returns.
		/// </summary>
		private double tac;
		private double thickness;
		private double initang;
		private IContainer components = null;
		private DALVEREX.DORROTRA.UniEdit B;
		private DALVEREX.DORROTRA.UniEdit A;
		private DALVEREX.DORROTRA.UniEdit V;
		private Button button1;
		private Button button2;
		private PictureBox pictureBox1;
		public TACAngleForm(double t, double tacang)
		{
			this.InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateControl(this);
			this.thickness = t;
			this.initang = tacang;
		}
		/// <summary>
		/// On Cancel or when the dialog is closed, tac keeps its incoming value and false is
		/// returned.
		/// </summary>
		public static bool Apply(double t, ref double tac)
		{
			using (TACAngleForm tACAngleForm = new TACAngleForm(t, tac))
			{
				if (tACAngleForm.ShowDialog() == DialogResult.OK)
				{
					tac = tACAngleForm.tac;
					return true;
				}
			}
			return false;
		}
		private void button1_Click(object sender, EventArgs e)
		{
			// The angle is copied before the dialog closes with OK, so Apply reads V's value at
			// that moment.
			this.tac = this.V.Value;
		}
		private void TACAngleForm_Load(object sender, EventArgs e)
		{
			// Both widths start equal at 100, so B is then derived from the incoming angle and
			// thickness.
			this.A.Value = 100.0;
			this.B.Value = 100.0;
			this.V.Value = this.initang;
			this.CalcFromAngle();
		}
		private void Calculate()
		{
			double thick = this.thickness;
			double halfDiff = (this.B.Value - this.A.Value) / 2.0;
			// A thickness near zero would leave the tangent undefined, so the angle is forced to
			// 0.
			if (Math.Abs(thick) < 1E-06)
			{
				this.V.Value = 0.0;
				return;
			}
			double tangent = halfDiff / thick;
			// Nearly equal widths count as no taper, which keeps tiny nonzero angles out of V.
			if (Math.Abs(tangent) <= 1E-06)
			{
				this.V.Value = 0.0;
				return;
			}
			// Half the width difference over the thickness is the tangent of the taper; with
			// A=100, B=98, thickness 10 this gives atan(-0.1) negated, about 5.71 degrees.
			this.V.Value = -Math.Atan(tangent) * 180.0 / Math.PI;
		}
		/// <summary>
		/// Wired to both A and B, so editing either width recomputes the angle.
		/// </summary>
		private void B_Validated(object sender, EventArgs e)
		{
			this.Calculate();
		}
		private void V_Validated(object sender, EventArgs e)
		{
			this.CalcFromAngle();
		}
		private void CalcFromAngle()
		{
			double thick = this.thickness;
			double angle = this.V.Value * Math.PI / 180.0;
			// Inverse of Calculate: with A=100, V=5.71 degrees, thickness 10 this gives B close to
			// 98. A is never recomputed, so it acts as the reference width.
			this.B.Value = this.A.Value - 2.0 * Math.Tan(angle) * thick;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TACAngleForm));
			this.B = new DALVEREX.DORROTRA.UniEdit();
			this.A = new DALVEREX.DORROTRA.UniEdit();
			this.V = new DALVEREX.DORROTRA.UniEdit();
			this.button1 = new Button();
			this.button2 = new Button();
			this.pictureBox1 = new PictureBox();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.B.DecimalPlaces = 2;
			this.B.DefaultColor = Color.Blue;
			this.B.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			this.B.EditValue = 0.0;
			this.B.FixedDecimals = true;
			this.B.Location = new Point(13, 172);
			this.B.Margin = new Padding(4, 5, 4, 5);
		    this.B.MinValue = 0.001;
			this.B.Name = "B";
			this.B.Size = new Size(98, 36);
			this.B.SymbolText = "B";
			this.B.TabIndex = 152;
			this.B.TextBackColor = SystemColors.Window;
			this.B.TextForeColor = SystemColors.WindowText;
			this.B.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.B.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.B.Validated += new EventHandler(this.B_Validated);
			this.A.DecimalPlaces = 2;
			this.A.DefaultColor = Color.Blue;
			this.A.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			this.A.EditValue = 0.0;
			this.A.FixedDecimals = true;
			this.A.Location = new Point(13, 126);
			this.A.Margin = new Padding(4, 5, 4, 5);
		    this.A.MinValue = 0.001;
			this.A.Name = "A";
			this.A.Size = new Size(98, 36);
			this.A.SymbolText = "A";
			this.A.TabIndex = 151;
			this.A.TextBackColor = SystemColors.Window;
			this.A.TextForeColor = SystemColors.WindowText;
			this.A.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.A.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.A.Validated += new EventHandler(this.B_Validated);
			this.V.DefaultColor = Color.Blue;
			this.V.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.V.EditValue = 0.0;
			this.V.Location = new Point(13, 219);
			this.V.Margin = new Padding(6, 6, 6, 6);
		    this.V.MaxValue = 89.0;
		    this.V.MaxValueEnabled = true;
		    this.V.MinValue = -89.0;
		    this.V.MinValueEnabled = true;
			this.V.Name = "V";
			this.V.Size = new Size(98, 36);
			this.V.SymbolText = "V";
			this.V.TabIndex = 153;
			this.V.TextBackColor = SystemColors.Window;
			this.V.TextForeColor = SystemColors.WindowText;
			this.V.Validated += new EventHandler(this.V_Validated);
			this.button1.DialogResult = DialogResult.OK;
			this.button1.Location = new Point(74, 263);
			this.button1.Name = "button1";
			this.button1.Size = new Size(75, 23);
			this.button1.TabIndex = 154;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.button2.DialogResult = DialogResult.Cancel;
			this.button2.Location = new Point(156, 262);
			this.button2.Name = "button2";
			this.button2.Size = new Size(75, 23);
			this.button2.TabIndex = 155;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(13, 13);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(284, 107);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 156;
			this.pictureBox1.TabStop = false;
			base.AcceptButton = this.button1;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.button2;
			base.ClientSize = new Size(305, 296);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.button2);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.B);
			base.Controls.Add(this.A);
			base.Controls.Add(this.V);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "TACAngleForm";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "TAC";
			base.Load += new EventHandler(this.TACAngleForm_Load);
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
