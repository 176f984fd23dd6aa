/*
 * Shows a modal dialog of rectangle-nesting options and returns the choice through public fields
 * that the caller reads after the dialog closes. Each of the two OK buttons sets sheet or corner
 * mode and copies the rotate, remove and distance controls into those fields. Checkbox defaults
 * are read from user config when the dialog is shown and saved when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.Nest
{
	public class RectangleNestForm:Form
	{
		public bool sheet;
		public bool corner;
		public bool rotate = true;
		public bool remove;
		public double dist;

		private Cam2d2.Material2 mat;
		private IContainer components;
		private Button button2;
		private DORROTRA.UniEdit uniEdit1;
		private CheckBox checkBox1;
		private Button button3;
		private Button button4;
		private CheckBox checkBox2;
		/// <summary>
		/// Static and keyed by drawing, so a distance confirmed in one dialog is offered by later
		/// dialogs for the same drawing.
		/// </summary>
		private static Dictionary<DORROTRA.Drawing, double> dists = new Dictionary<DORROTRA.Drawing, double>();

		public RectangleNestForm(Cam2d2.Material2 mat)
		{
			InitializeComponent();

			DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

			this.mat = mat;
		}

		private void button3_Click(object sender, EventArgs e)
		{
			sheet = true;
			corner = false;
			rotate = checkBox1.Checked;
			remove = checkBox2.Checked;
			dist = uniEdit1.Value;
			if (dists.ContainsKey(DORROTRA.CoreAPI.CurrentDrawing))
				dists[DORROTRA.CoreAPI.CurrentDrawing] = dist;
			else
				dists.Add(DORROTRA.CoreAPI.CurrentDrawing, dist);
		}

		private void RectangleNestForm_Shown(object sender, EventArgs e)
		{
			// Read default settings
			using (var reg = new DALVEREX.DORROTRA.UserConfig("RectNest", false, false))
			{
				checkBox1.Checked = reg.Bool("Rotate", true);
				checkBox2.Checked = reg.Bool("Remove", true);
			}

			// A drawing with no stored distance starts from the material's part distance.
			if (dists.ContainsKey(DORROTRA.CoreAPI.CurrentDrawing))
				uniEdit1.Value = dists[DORROTRA.CoreAPI.CurrentDrawing];
			else
				uniEdit1.Value = mat.PartDistance;
		}

		private void button4_Click(object sender, EventArgs e)
		{
			sheet = false;
			corner = true;
			rotate = checkBox1.Checked;
			remove = checkBox2.Checked;
			dist = uniEdit1.Value;
		}

		/// <summary>
		/// Runs on every close, including Cancel, so the checkbox states persist either way.
		/// </summary>
		private void RectangleNestForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Save settings
			using (var reg = new DALVEREX.DORROTRA.UserConfig("RectNest", false, false))
			{
				reg["Rotate"] = checkBox1.Checked;
				reg["Remove"] = checkBox2.Checked;
			}
		}

#region Windows Form Designer generated code

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RectangleNestForm));
			button2 = new Button();
			uniEdit1 = new DORROTRA.UniEdit();
			checkBox1 = new CheckBox();
			button3 = new Button();
			button4 = new Button();
			checkBox2 = new CheckBox();
			SuspendLayout();
			button2.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			uniEdit1.EditUnit = DORROTRA.UnitType.Millimeter;
			uniEdit1.EditValue = 0D;
			resources.ApplyResources(uniEdit1, "uniEdit1");
			uniEdit1.MinValue = 0D;
			uniEdit1.MinValueEnabled = true;
			uniEdit1.Name = "uniEdit1";
			uniEdit1.TextBackColor = SystemColors.Window;
			uniEdit1.USEditUnit = DORROTRA.UnitType.Inch;
			resources.ApplyResources(checkBox1, "checkBox1");
			checkBox1.Name = "checkBox1";
			checkBox1.UseVisualStyleBackColor = true;
			button3.DialogResult = DialogResult.OK;
			resources.ApplyResources(button3, "button3");
			button3.Name = "button3";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new EventHandler(button3_Click);
			button4.DialogResult = DialogResult.OK;
			resources.ApplyResources(button4, "button4");
			button4.Name = "button4";
			button4.UseVisualStyleBackColor = true;
			button4.Click += new EventHandler(button4_Click);
			resources.ApplyResources(checkBox2, "checkBox2");
			checkBox2.Name = "checkBox2";
			checkBox2.UseVisualStyleBackColor = true;
			AcceptButton = button2;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = button2;
			Controls.Add(checkBox2);
			Controls.Add(button4);
			Controls.Add(button3);
			Controls.Add(checkBox1);
			Controls.Add(button2);
			Controls.Add(uniEdit1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RectangleNestForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += new FormClosedEventHandler(RectangleNestForm_FormClosed);
			Shown += new EventHandler(RectangleNestForm_Shown);
			ResumeLayout(false);
			PerformLayout();
		}

#endregion
	}
}
