/*
 * A dialog for editing a cutoff feature. The constructor keeps the feature and builds the
 * controls. The Shown handler copies the feature's values into the controls, and the OK handler
 * writes the edited values back field by field. Angle, Tilt and ChamferAngle are entered in
 * degrees, while their values are in radians.
 */
using DALVEREX.DORROTRA;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cam2d2.Tube
{
	public class CutoffForm : Form
	{
		/// <summary>
		/// The feature that the Shown handler reads from and the OK handler writes to.
		/// </summary>
		private TubeFeatureCutoff f;

		private IContainer components;
		private Button button2;
		private Button button1;
		private TextBox Username;
		private UniEdit Angle;
		private UniEdit Pos;
		private Label label1;
		private UniEdit Tilt;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private Label label2;
		private QualityCombo qualityCombo1;
		private UniEdit bridgeCount;
		private UniEdit bridgeLength;
		private UniEdit leadLength;
		private UniEdit ChamferDepth;
		private UniEdit ChamferAngle;

		public CutoffForm(TubeFeatureCutoff f)
		{
			this.f = f;
			// Builds the controls before they are translated and before the Shown handler fills
			// them.
			InitializeComponent();
			Translator.TranslateForm(this, true);
		}

		/// <summary>
		/// Controls are filled from the feature when the form is shown, overriding the designer
		/// defaults.
		/// </summary>
		private void CutoffForm_Shown(object sender, EventArgs e)
		{
			Username.Text = f.Username;
			qualityCombo1.SelectedQuality = f.Quality;
			Pos.Value = f.Pos;
			Angle.Value = f.Angle;
			Tilt.Value = f.Tilt;
			leadLength.Value = f.LeadinLength;
			bridgeCount.Value = f.BridgeCount;
			bridgeLength.Value = f.BridgeLength;
			ChamferDepth.Value = f.ChamferDepth;
			ChamferAngle.Value = f.ChamferAngle;
			// The two radio buttons mirror AtEnd as a pair, so exactly one is checked.
			radioButton2.Checked = f.AtEnd;
			radioButton1.Checked = !f.AtEnd;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal dialog without touching the feature.
			base.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The feature is changed only when OK is pressed; cancelling leaves it unchanged.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			f.Username = Username.Text;
			f.Quality = qualityCombo1.SelectedQuality;
			f.Pos = Pos.Value;
			f.Angle = Angle.Value;
			f.Tilt = Tilt.Value;
			// Only radioButton2 is read, because radioButton1 is always its opposite.
			f.AtEnd = radioButton2.Checked;
			f.LeadinLength = leadLength.Value;
			// BridgeCount is taken as an integer; the control shows no decimal places.
			f.BridgeCount = bridgeCount.IntValue;
			f.BridgeLength = bridgeLength.Value;
			f.ChamferDepth = ChamferDepth.Value;
			f.ChamferAngle = ChamferAngle.Value;
			// Set last, after every field has been written, so the dialog closes with the feature
			// already updated.
			base.DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CutoffForm));
			this.button2 = new Button();
			this.button1 = new Button();
			this.Username = new TextBox();
			this.label1 = new Label();
			this.radioButton1 = new RadioButton();
			this.radioButton2 = new RadioButton();
			this.label2 = new Label();
			this.ChamferDepth = new UniEdit();
			this.ChamferAngle = new UniEdit();
			this.leadLength = new UniEdit();
			this.bridgeLength = new UniEdit();
			this.bridgeCount = new UniEdit();
			this.qualityCombo1 = new QualityCombo();
			this.Tilt = new UniEdit();
			this.Angle = new UniEdit();
			this.Pos = new UniEdit();
			this.SuspendLayout();
			// 
			// button2
			// 
			this.button2.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.button2, ad.ajm.dky());
			this.button2.Name = ad.ajm.dky();
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new EventHandler(this.button2_Click);
			// 
			// button1
			// 
			this.button1.DialogResult = DialogResult.OK;
			resources.ApplyResources(this.button1, ad.ajm.dlc());
			this.button1.Name = ad.ajm.dlc();
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// Username
			// 
			resources.ApplyResources(this.Username, ad.ajm.jch());
			this.Username.Name = ad.ajm.jch();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, ad.ajm.dlb());
			this.label1.Name = ad.ajm.dlb();
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, ad.ajm.dtg());
			this.radioButton1.Name = ad.ajm.dtg();
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, ad.ajm.dtf());
			this.radioButton2.Checked = true;
			this.radioButton2.Name = ad.ajm.dtf();
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, ad.ajm.dtj());
			this.label2.Name = ad.ajm.dtj();
			// 
			// ChamferDepth
			// 
			this.ChamferDepth.DecimalPlaces = 2;
			this.ChamferDepth.EditUnit = UnitType.Millimeter;
			this.ChamferDepth.EditValue = 0.0;
			resources.ApplyResources(this.ChamferDepth, ad.ajm.jci());
			this.ChamferDepth.MaxValue = 0.0;
			this.ChamferDepth.MinValue = 0.0;
			this.ChamferDepth.Name = ad.ajm.jci();
			this.ChamferDepth.TextBackColor = SystemColors.Window;
			this.ChamferDepth.USDecimalPlaces = 3;
			this.ChamferDepth.USEditUnit = UnitType.Inch;
			// 
			// ChamferAngle
			// 
			this.ChamferAngle.DecimalPlaces = 2;
			this.ChamferAngle.EditUnit = UnitType.DegreesCCW;
			this.ChamferAngle.EditValue = 0.0;
			resources.ApplyResources(this.ChamferAngle, ad.ajm.jcj());
			this.ChamferAngle.MaxValue = 360.0;
			this.ChamferAngle.MinValue = 0.0;
			this.ChamferAngle.Name = ad.ajm.jcj();
			this.ChamferAngle.TextBackColor = SystemColors.Window;
			this.ChamferAngle.USDecimalPlaces = 2;
			this.ChamferAngle.ValueUnit = UnitType.RadiansCCW;
			// 
			// leadLength
			// 
			this.leadLength.DecimalPlaces = 2;
			this.leadLength.EditUnit = UnitType.Millimeter;
			this.leadLength.EditValue = 0.0;
			resources.ApplyResources(this.leadLength, ad.ajm.jck());
			this.leadLength.MaxValue = 0.0;
			this.leadLength.MinValue = 0.0;
			this.leadLength.MinValueEnabled = true;
			this.leadLength.Name = ad.ajm.jck();
			this.leadLength.TextBackColor = SystemColors.Window;
			this.leadLength.USDecimalPlaces = 3;
			this.leadLength.USEditUnit = UnitType.Inch;
			// 
			// bridgeLength
			// 
			this.bridgeLength.DecimalPlaces = 2;
			this.bridgeLength.EditUnit = UnitType.Millimeter;
			this.bridgeLength.EditValue = 0.0;
			resources.ApplyResources(this.bridgeLength, ad.ajm.jcl());
			this.bridgeLength.MaxValue = 0.0;
			this.bridgeLength.MinValue = 0.01;
			this.bridgeLength.MinValueEnabled = true;
			this.bridgeLength.Name = ad.ajm.jcl();
			this.bridgeLength.TextBackColor = SystemColors.Window;
			this.bridgeLength.USDecimalPlaces = 3;
			this.bridgeLength.USEditUnit = UnitType.Inch;
			// 
			// bridgeCount
			// 
			this.bridgeCount.DecimalPlaces = 0;
			this.bridgeCount.EditValue = 0.0;
			resources.ApplyResources(this.bridgeCount, ad.ajm.jcm());
			this.bridgeCount.MaxValue = 0.0;
			this.bridgeCount.MinValue = 0.0;
			this.bridgeCount.MinValueEnabled = true;
			this.bridgeCount.Name = ad.ajm.jcm();
			this.bridgeCount.TextBackColor = SystemColors.Window;
			this.bridgeCount.USDecimalPlaces = 0;
			// 
			// qualityCombo1
			// 
			resources.ApplyResources(this.qualityCombo1, ad.ajm.ftz());
			this.qualityCombo1.Name = ad.ajm.ftz();
			this.qualityCombo1.SelectedQuality = Quality.Medium;
			// 
			// Tilt
			// 
			this.Tilt.DecimalPlaces = 2;
			this.Tilt.EditUnit = UnitType.DegreesCCW;
			this.Tilt.EditValue = 0.0;
			resources.ApplyResources(this.Tilt, ad.ajm.fxj());
			this.Tilt.MaxValue = 360.0;
			this.Tilt.MinValue = 0.0;
			this.Tilt.Name = ad.ajm.fxj();
			this.Tilt.TextBackColor = SystemColors.Window;
			this.Tilt.USDecimalPlaces = 2;
			this.Tilt.ValueUnit = UnitType.RadiansCCW;
			// 
			// Angle
			// 
			this.Angle.DecimalPlaces = 2;
			this.Angle.EditUnit = UnitType.DegreesCCW;
			this.Angle.EditValue = 0.0;
			resources.ApplyResources(this.Angle, ad.ajm.fwn());
			this.Angle.MaxValue = 360.0;
			this.Angle.MinValue = 0.0;
			this.Angle.Name = ad.ajm.fwn();
			this.Angle.TextBackColor = SystemColors.Window;
			this.Angle.USDecimalPlaces = 2;
			this.Angle.ValueUnit = UnitType.RadiansCCW;
			// 
			// Pos
			// 
			this.Pos.DecimalPlaces = 2;
			this.Pos.EditUnit = UnitType.Millimeter;
			this.Pos.EditValue = 0.0;
			resources.ApplyResources(this.Pos, ad.ajm.fvx());
			this.Pos.MaxValue = 0.0;
			this.Pos.MinValue = 0.01;
			this.Pos.MinValueEnabled = true;
			this.Pos.Name = ad.ajm.fvx();
			this.Pos.TextBackColor = SystemColors.Window;
			this.Pos.USDecimalPlaces = 3;
			this.Pos.USEditUnit = UnitType.Inch;
			// 
			// CutoffForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, ad.ajm.dlf());
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.ChamferDepth);
			this.Controls.Add(this.ChamferAngle);
			this.Controls.Add(this.leadLength);
			this.Controls.Add(this.bridgeLength);
			this.Controls.Add(this.bridgeCount);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.qualityCombo1);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.Tilt);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.Username);
			this.Controls.Add(this.Angle);
			this.Controls.Add(this.Pos);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = ad.ajm.huc();
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new EventHandler(this.CutoffForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
