/*
 * Dialog that turns a thickness and top and bottom measurements into an angle. Execute shows it
 * modally. The constructor fills the edits, and the result label is recomputed whenever an edit
 * validates. On OK, Execute returns the angle and stores the top and bottom values in static
 * fields as the next defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	/// <summary>
	/// Summary description for TACCalculatorForm.
	/// </summary>
	public class TACCalculatorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OKBtn;
		private DALVEREX.DORROTRA.UniEdit TopMeasure;
		private DALVEREX.DORROTRA.UniEdit BotMeasure;
		private DALVEREX.DORROTRA.UniEdit Thickness;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label AngLabel;
        private PictureBox pictureBox1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Shared by every dialog in the process and updated only when the dialog closes with OK.
        /// </summary>
        static double deftopvalue = 20;
		static double defbotvalue = 19.5;

		private TACCalculatorForm(double thickness)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            // US inch drawings show three decimals instead of the designer's two.
            if (DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch)
			{
                this.Thickness.DecimalPlaces = 3;
                this.TopMeasure.DecimalPlaces = 3;
                this.BotMeasure.DecimalPlaces = 3;
			}

			Thickness.Value = thickness;
			TopMeasure.Value = deftopvalue;
			BotMeasure.Value = defbotvalue;

			// The values must be set before the first label update, or the label shows the angle
			// for empty edits.
			UpdateResultLabel();
		}

		private void UpdateResultLabel()
		{
			double ang = CalcAngle();
			AngLabel.Text = Format.AngleToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, ang, 1, true, true, UnitType.DefaultAngularUnits);
		}

		/// <summary>
		/// The half difference divided by thickness is passed to Atan and negated. For example, top
		/// 20, bottom 19.5 and thickness 10 give diff -0.25, ratio -0.025 and about +0.025 rad
		/// (about 1.43°). A zero thickness or a near-zero ratio gives 0.
		/// </summary>
		private double CalcAngle()
		{
			double thck = Thickness.Value;
			double diff = (BotMeasure.Value - TopMeasure.Value)/2;

			if (Math.Abs(thck) < 1E-6) return 0;

			double sinval = diff/thck;

			if (Math.Abs(sinval) <= 1e-6) return 0;

			return -Math.Atan(sinval);
		}

		/// <summary>
		/// The using block disposes the form. Any result other than OK gives angle 0, returns false
		/// and leaves the defaults unchanged.
		/// </summary>
		public static bool Execute(double thickness, out double angle)
		{
			using (TACCalculatorForm f = new TACCalculatorForm(thickness))
			{
				if (f.ShowDialog() == DialogResult.OK)
				{
					angle = f.CalcAngle();
					deftopvalue = f.TopMeasure.Value;
					defbotvalue = f.BotMeasure.Value;
					return true;
				}
				else
				{
					angle = 0;
					return false;
				}
			}
		}

		/// <summary>
		/// Attached to the Validated event of all three edits.
		/// </summary>
		private void TACCalculatorForm_Validated(object sender, System.EventArgs e)
		{
			UpdateResultLabel();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TACCalculatorForm));
            this.OKBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.AngLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.Thickness = new DALVEREX.DORROTRA.UniEdit();
            this.BotMeasure = new DALVEREX.DORROTRA.UniEdit();
            this.TopMeasure = new DALVEREX.DORROTRA.UniEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // OKBtn
            // 
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // AngLabel
            // 
            resources.ApplyResources(this.AngLabel, "AngLabel");
            this.AngLabel.Name = "AngLabel";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DALVEREX.DORROTRA.Properties.Resources.tac;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // Thickness
            // 
            this.Thickness.DecimalPlaces = 2;
            this.Thickness.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Thickness.EditValue = 0D;
            this.Thickness.FixedDecimals = true;
            resources.ApplyResources(this.Thickness, "Thickness");
            this.Thickness.MinValue = 0.001D;
            this.Thickness.Name = "Thickness";
            this.Thickness.TextBackColor = System.Drawing.SystemColors.Window;
            this.Thickness.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Thickness.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Thickness.Validated += new System.EventHandler(this.TACCalculatorForm_Validated);
            // 
            // BotMeasure
            // 
            this.BotMeasure.DecimalPlaces = 2;
            this.BotMeasure.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.BotMeasure.EditValue = 0D;
            this.BotMeasure.FixedDecimals = true;
            resources.ApplyResources(this.BotMeasure, "BotMeasure");
            this.BotMeasure.MinValue = 0.001D;
            this.BotMeasure.Name = "BotMeasure";
            this.BotMeasure.TextBackColor = System.Drawing.SystemColors.Window;
            this.BotMeasure.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.BotMeasure.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.BotMeasure.Validated += new System.EventHandler(this.TACCalculatorForm_Validated);
            // 
            // TopMeasure
            // 
            this.TopMeasure.DecimalPlaces = 2;
            this.TopMeasure.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.TopMeasure.EditValue = 0D;
            this.TopMeasure.FixedDecimals = true;
            resources.ApplyResources(this.TopMeasure, "TopMeasure");
            this.TopMeasure.MinValue = 0.001D;
            this.TopMeasure.Name = "TopMeasure";
            this.TopMeasure.TextBackColor = System.Drawing.SystemColors.Window;
            this.TopMeasure.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.TopMeasure.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.TopMeasure.Validated += new System.EventHandler(this.TACCalculatorForm_Validated);
            // 
            // TACCalculatorForm
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.OKBtn;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.AngLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.Thickness);
            this.Controls.Add(this.BotMeasure);
            this.Controls.Add(this.TopMeasure);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TACCalculatorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
