/*
 * A dialog that picks a cut quality, a piercing type and a distance, and remembers them between
 * uses. When it is shown, it loads saved values from user config into the controls, falling back
 * to Medium, Direct and 1.5 times the machine's tool diameter. When it closes, it writes the
 * control values back under the same key. The callers read the public controls for the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	/// <summary>
	/// Choices are remembered under the "Cam2d.CutoffForm" config key.
	/// </summary>
	public class GridCutForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only read for ToolDiameter, when no distance is stored.
		/// </summary>
		private Machine2 machine;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		public QualityCombo qualityCombo1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		public PiercingCombo piercingCombo1;
		public DALVEREX.DORROTRA.UniEdit DistanceEdit;

		public GridCutForm(Machine2 mac)
		{
			machine = mac;
			InitializeComponent();

			// Runs after InitializeComponent so that the controls exist to be translated.
			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
		}

		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		/// <summary>
		/// OkBtn has no designer DialogResult, so it is set here.
		/// </summary>
		private void OkBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void CutoffForm_Shown(object sender, System.EventArgs e)
		{
			using (var config = new DALVEREX.DORROTRA.UserConfig("Cam2d.CutoffForm"))
			{
				// Enums are stored as their int values, so renumbering Quality or PiercingType
				// members changes what saved configs load as.
				var quality = (Quality)config.Int("Quality", (int)Quality.Medium);
				var pierce = (PiercingType)config.Int("Piercing", (int)PiercingType.Direct);
				// Defaults to 1.5 times the tool diameter; a 2 mm tool gives 3.
				var dist = config.Real("Distance", machine.ToolDiameter * 1.5);
				// Setting Circular first makes the next assignment a change, unless the stored
				// type is itself Circular.
				piercingCombo1.SelectedPiercingType = PiercingType.Circular;
				piercingCombo1.SelectedPiercingType = pierce;
				qualityCombo1.SelectedQuality = quality;
				// Value is in the edit's ValueUnit, which the designer sets to Millimeter,
				// whatever unit is displayed.
				DistanceEdit.Value = dist;
			}
		}
		/// <summary>
		/// Saves on every close, including Cancel.
		/// </summary>
		private void CutoffForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			using (var config = new DALVEREX.DORROTRA.UserConfig("Cam2d.CutoffForm"))
			{
				// These keys must match the ones CutoffForm_Shown reads, or the saved choice is
				// silently replaced by defaults.
				config["Quality"] = (int)qualityCombo1.SelectedQuality;
				config["Piercing"] = (int)piercingCombo1.SelectedPiercingType;
				config["Distance"] = DistanceEdit.Value;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components stays null unless the designer added container components, so there may
			// be nothing to dispose here.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridCutForm));
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			OkBtn = new System.Windows.Forms.Button();
			CancelBtn = new System.Windows.Forms.Button();
			DistanceEdit = new DALVEREX.DORROTRA.UniEdit();
			piercingCombo1 = new Cam2d2.PiercingCombo();
			qualityCombo1 = new Cam2d2.QualityCombo();
			SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			label1.Tag = "3134";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			label2.Tag = "3134";
			// 
			// OkBtn
			// 
			resources.ApplyResources(OkBtn, "OkBtn");
			OkBtn.Name = "OkBtn";
			OkBtn.UseVisualStyleBackColor = true;
			OkBtn.Click += OkBtn_Click;
			// 
			// CancelBtn
			// 
			CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(CancelBtn, "CancelBtn");
			CancelBtn.Name = "CancelBtn";
			CancelBtn.UseVisualStyleBackColor = true;
			CancelBtn.Click += CancelBtn_Click;
			// 
			// DistanceEdit
			// 
			DistanceEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			DistanceEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			DistanceEdit.EditValue = 0D;
			resources.ApplyResources(DistanceEdit, "DistanceEdit");
			DistanceEdit.Name = "DistanceEdit";
			DistanceEdit.TextBackColor = System.Drawing.SystemColors.Window;
			DistanceEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
			DistanceEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// piercingCombo1
			// 
			resources.ApplyResources(piercingCombo1, "piercingCombo1");
			piercingCombo1.Name = "piercingCombo1";
			piercingCombo1.SelectedPiercingType = PiercingType.Direct;
			// 
			// qualityCombo1
			// 
			resources.ApplyResources(qualityCombo1, "qualityCombo1");
			qualityCombo1.Name = "qualityCombo1";
			qualityCombo1.SelectedQuality = Quality.Medium;
			// 
			// GridCutForm
			// 
			AcceptButton = OkBtn;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = CancelBtn;
			Controls.Add(CancelBtn);
			Controls.Add(OkBtn);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(DistanceEdit);
			Controls.Add(piercingCombo1);
			Controls.Add(qualityCombo1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "GridCutForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += CutoffForm_FormClosed;
			Shown += CutoffForm_Shown;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

	}
}
