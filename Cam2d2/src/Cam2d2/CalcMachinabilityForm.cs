/*
 * Computes a material's machinability from cut depth, feed speed, abrasive quality and the
 * machine's pressure, orifice, mixing tube and abrasive flow, or solves the same relation back for
 * abrasive quality. Editing depth, speed or abrasive quality recomputes machinability, while
 * editing machinability recomputes abrasive quality. When shown, the dialog restores speed and
 * depth from the user config and takes abrasive quality from the machine. On close it saves only
 * speed and depth.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2
{
	public class CalcMachinabilityForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private DALVEREX.DORROTRA.UniEdit Speed;
		private DALVEREX.DORROTRA.UniEdit Depth;
		private System.Windows.Forms.Button button1;
		private DALVEREX.DORROTRA.UniEdit MBility;
		private DALVEREX.DORROTRA.UniEdit AbrQuality;
		/// <summary>
		/// Supplies the pressure, orifice, mixing tube, abrasive flow and starting abrasive quality
		/// that the calculations read.
		/// </summary>
		private Machine2 mac;

		public CalcMachinabilityForm(Machine2 mac)
		{
			InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
			this.mac = mac;
		}

		/// <summary>
		/// Any machine value or feed at or below 1E-6 is replaced by 1, which keeps Math.Pow and
		/// the division finite; thickness and abrasive quality are not guarded. Example with
		/// quality level 1, thickness 20, abrasive quality 20, pressure 10 (so 0.1*pressure is 1)
		/// and every other input 1: a = 788*20 = 15760, b = 20, result 788.
		/// </summary>
		private double CalcMbility(double orfice, double abrqual, double pressure, double feed, double abrasfl, int qual, double thick, double mixnozzle)
		{
			if (mixnozzle <= 1E-6) mixnozzle = 1;
			if (feed <= 1E-6) feed = 1;
			if (pressure <= 1E-6) pressure = 1;
			if (orfice <= 1E-6) orfice = 1;
			if (abrasfl <= 1E-6) abrasfl = 1;

			double a = 788 * qual * thick * Math.Pow(mixnozzle, 0.618) * Math.Pow(feed, .869565217391304);
			double b = abrqual * Math.Pow((0.1 * pressure), 1.594) * Math.Pow(orfice, 1.374) * Math.Pow(abrasfl, .343);
			// Only a zero abrasive quality can make b zero here, and the result then falls back to
			// a itself.
			if (b == 0) b = 1;
			return a / b;
		}

		/// <summary>
		/// Same relation as the machinability overload, solved for abrasive quality by putting
		/// machinability in the denominator; unlike that overload, a zero denominator returns 0
		/// instead of a.
		/// </summary>
		private double CalcAbrQual(double orfice, double mbility, double pressure, double feed, double abrasfl, int qual, double thick, double mixnozzle)
		{
			if (mixnozzle <= 1E-6) mixnozzle = 1;
			if (feed <= 1E-6) feed = 1;
			if (pressure <= 1E-6) pressure = 1;
			if (orfice <= 1E-6) orfice = 1;
			if (abrasfl <= 1E-6) abrasfl = 1;

			double a = 788 * qual * thick * Math.Pow(mixnozzle, 0.618) * Math.Pow(feed, .869565217391304);
			double b = mbility * Math.Pow((0.1 * pressure), 1.594) * Math.Pow(orfice, 1.374) * Math.Pow(abrasfl, .343);
			if (b == 0) return 0;
			return a / b;
		}

		private void CalcMbility()
		{
			double pressure = mac.AWJPressure;
			double orfice = mac.AWJOrifice;
			double mixnozzle = mac.AWJMixingTube;
			double abrqual = AbrQuality.Value;
			double abrasfl = mac.AWJAbrasiveFlow;
			double thick = Depth.Value;
			double feed = Speed.Value;

			// The quality level is fixed at 1, so the 788 factor is scaled only by thickness.
			double MbilityR = CalcMbility(orfice, abrqual, pressure, feed, abrasfl, 1, thick, mixnozzle);
			MBility.Value = MbilityR;
		}

		private void CalcAbrQuality()
		{
			double pressure = mac.AWJPressure;
			double orfice = mac.AWJOrifice;
			double mixnozzle = mac.AWJMixingTube;
			double abrqual = AbrQuality.Value;
			double abrasfl = mac.AWJAbrasiveFlow;
			double thick = Depth.Value;
			double feed = Speed.Value;
			double Mbility = MBility.Value;

			AbrQuality.Value = CalcAbrQual(orfice, Mbility, pressure, feed, abrasfl, 1, thick, mixnozzle);
		}

		private void Depth_Validated(object sender, System.EventArgs e)
		{
			CalcMbility();
		}

		private void Speed_Validated(object sender, System.EventArgs e)
		{
			CalcMbility();
		}

		private void CalcMachinabilityForm_Shown(object sender, System.EventArgs e)
		{
			using (DALVEREX.DORROTRA.UserConfig uc = new DALVEREX.DORROTRA.UserConfig(Application.UserAppDataPath, false, false))
			{
				Speed.Value = uc.Real("Speed", 100);
				Depth.Value = uc.Real("Depth", 20);
			}
			AbrQuality.Value = mac.AWJAbrasiveQuality.Value;
			CalcMbility();
		}

		private void CalcMachinabilityForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			using (DALVEREX.DORROTRA.UserConfig uc = new DALVEREX.DORROTRA.UserConfig(Application.UserAppDataPath, false, false))
			{
				uc["Speed"] = Speed.Value;
				uc["Depth"] = Depth.Value;
			}
		}

		private void uniEdit1_Validated(object sender, System.EventArgs e)
		{
			CalcAbrQuality();
		}

		private void uniEdit2_Validated(object sender, System.EventArgs e)
		{
			CalcMbility();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// This method supports the Designer and must not be modified.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcMachinabilityForm));
			button1 = new System.Windows.Forms.Button();
			AbrQuality = new DALVEREX.DORROTRA.UniEdit();
			MBility = new DALVEREX.DORROTRA.UniEdit();
			Depth = new DALVEREX.DORROTRA.UniEdit();
			Speed = new DALVEREX.DORROTRA.UniEdit();
			SuspendLayout();
			// button1
			button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(button1, "button1");
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			// AbrQuality
			AbrQuality.DecimalPlaces = 2;
			AbrQuality.EditValue = 20D;
			AbrQuality.FixedDecimals = true;
			resources.ApplyResources(AbrQuality, "AbrQuality");
			AbrQuality.MaxValue = 999D;
			AbrQuality.MinValue = 1D;
			AbrQuality.Name = "AbrQuality";
			AbrQuality.TextBackColor = System.Drawing.SystemColors.Window;
			AbrQuality.USDecimalPlaces = 2;
			AbrQuality.Value = 20D;
			AbrQuality.Validated += new System.EventHandler(uniEdit2_Validated);
			// MBility
			MBility.DecimalPlaces = 2;
			MBility.EditValue = 20D;
			MBility.FixedDecimals = true;
			resources.ApplyResources(MBility, "MBility");
			MBility.MaxValue = 999D;
			MBility.MinValue = 1D;
			MBility.Name = "MBility";
			MBility.TextBackColor = System.Drawing.SystemColors.Window;
			MBility.USDecimalPlaces = 2;
			MBility.Value = 20D;
			MBility.Validated += new System.EventHandler(uniEdit1_Validated);
			// Depth
			Depth.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			Depth.EditValue = 20D;
			Depth.FixedDecimals = true;
			resources.ApplyResources(Depth, "Depth");
			Depth.MaxValue = 999D;
			Depth.MaxValueEnabled = true;
			Depth.MinValue = 1D;
			Depth.MinValueEnabled = true;
			Depth.Name = "Depth";
			Depth.TextBackColor = System.Drawing.SystemColors.Window;
			Depth.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			Depth.Value = 20D;
			Depth.Validated += new System.EventHandler(Depth_Validated);
			// Speed
			Speed.DecimalPlaces = 1;
			Speed.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			Speed.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
			Speed.EditValue = 100D;
			Speed.FixedDecimals = true;
			resources.ApplyResources(Speed, "Speed");
			Speed.MaxValue = 99000D;
			Speed.MaxValueEnabled = true;
			Speed.MinValue = 1D;
			Speed.MinValueEnabled = true;
			Speed.Name = "Speed";
			Speed.TextBackColor = System.Drawing.SystemColors.Window;
			Speed.USDecimalPlaces = 2;
			Speed.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			Speed.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
			Speed.Value = 100D;
			Speed.ValueUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
			Speed.Validated += new System.EventHandler(Speed_Validated);
			// CalcMachinabilityForm
			AcceptButton = button1;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button1;
			Controls.Add(AbrQuality);
			Controls.Add(MBility);
			Controls.Add(button1);
			Controls.Add(Depth);
			Controls.Add(Speed);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CalcMachinabilityForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += new System.Windows.Forms.FormClosedEventHandler(CalcMachinabilityForm_FormClosed);
			Shown += new System.EventHandler(CalcMachinabilityForm_Shown);
			ResumeLayout(false);
		}

		#endregion
	}
}
