/*
 * Dialog that edits automatic lead settings: a lead factor, optional X and Y tab sizes and a
 * blind-lead preference. Apply passes the values in through the constructor, which stores them in
 * public fields; Load copies the fields into the controls, and the OK button's Click copies the
 * controls back into the fields before the dialog closes. Apply writes the fields to its ref
 * arguments only when the result is OK, so a cancel leaves the caller's values untouched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	public class AutomaticLeadsForm : System.Windows.Forms.Form
	{
		public int LeadFac;
		public bool TabX;
		public bool TabY;
		public double TabXSize;
		public double TabYSize;
		public bool preferblindlead;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private CheckBox checkBox1;
		private DALVEREX.DORROTRA.UniEdit uniEdit2;
		private DALVEREX.DORROTRA.UniEdit uniEdit3;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.IContainer components;
		private Label label1;
		private CheckBox PreferBlind;
		public AutomaticLeadsForm(int LeadFac, bool TabX, bool TabY, double TabXSize, double TabYSize, bool preferblindlead)
		{
			//
			// Windows Form Designer support
			//
			InitializeComponent();
			this.LeadFac = LeadFac;
			this.TabX = TabX;
			this.TabY = TabY;
			this.TabXSize = TabXSize;
			this.TabYSize = TabYSize;
			this.preferblindlead = preferblindlead;
		}
		public static bool Apply(ref int LeadFac, ref bool TabX, ref bool TabY, ref double TabXSize, ref double TabYSize, ref bool preferblind)
		{
			using (AutomaticLeadsForm oT=new AutomaticLeadsForm(LeadFac, TabX, TabY, TabXSize, TabYSize, preferblind))
			{
				if (oT.ShowDialog()==DialogResult.OK)
				{
					LeadFac = oT.LeadFac;
					TabX = oT.TabX;
					TabY = oT.TabY;
					TabXSize = oT.TabXSize;
					TabYSize = oT.TabYSize;
					preferblind = oT.preferblindlead;
					return true;
				}
				return false;
			}
		}

		private void AutomaticLeadsForm_Load(object sender, System.EventArgs e)
		{
			// The designer defaults of 15 and 50 are overwritten here, so the caller's values are
			// what the user sees.
			uniEdit1.Value = LeadFac;
			checkBox1.Checked = TabX;
			checkBox2.Checked = TabY;
			uniEdit2.Value = TabXSize;
			uniEdit3.Value = TabYSize;
			// Each size edit is enabled only while its tab checkbox is ticked.
			uniEdit2.Enabled = checkBox1.Checked;
			uniEdit3.Enabled = checkBox2.Checked;
			PreferBlind.Checked = preferblindlead;
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			// IntValue is used because the factor is an int; the edit limits it to 1 through 100.
			LeadFac = uniEdit1.IntValue;
			TabX = checkBox1.Checked;
			TabY = checkBox2.Checked;
			TabXSize = uniEdit2.Value;
			TabYSize = uniEdit3.Value;
			preferblindlead = PreferBlind.Checked;
		}

		/// <summary>
		/// Both checkboxes share this handler, so it refreshes the enabled state of both size edits
		/// whichever box changed.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			uniEdit2.Enabled=checkBox1.Checked;
			uniEdit3.Enabled=checkBox2.Checked;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticLeadsForm));
			uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			checkBox1 = new System.Windows.Forms.CheckBox();
			uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
			uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
			checkBox2 = new System.Windows.Forms.CheckBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			PreferBlind = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// uniEdit1
			// 
			uniEdit1.DecimalPlaces = 0;
			uniEdit1.DefaultColor = System.Drawing.Color.Blue;
			uniEdit1.EditValue = 15d;
			resources.ApplyResources(uniEdit1, "uniEdit1");
			uniEdit1.MaxValue = 100d;
			uniEdit1.MaxValueEnabled = true;
			uniEdit1.MinValue = 1d;
			uniEdit1.MinValueEnabled = true;
			uniEdit1.Name = "uniEdit1";
			uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
			uniEdit1.Value = 15d;
			// 
			// checkBox1
			// 
			resources.ApplyResources(checkBox1, "checkBox1");
			checkBox1.Name = "checkBox1";
			checkBox1.UseVisualStyleBackColor = true;
			checkBox1.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
			// 
			// uniEdit2
			// 
			uniEdit2.DefaultColor = System.Drawing.Color.Blue;
			uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			uniEdit2.EditValue = 50d;
			resources.ApplyResources(uniEdit2, "uniEdit2");
			uniEdit2.MaxValue = 1000d;
			uniEdit2.MaxValueEnabled = true;
			uniEdit2.MinValue = 1d;
			uniEdit2.MinValueEnabled = true;
			uniEdit2.Name = "uniEdit2";
			uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
			uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
			uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			uniEdit2.Value = 50d;
			// 
			// uniEdit3
			// 
			uniEdit3.DefaultColor = System.Drawing.Color.Blue;
			uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			uniEdit3.EditValue = 50d;
			resources.ApplyResources(uniEdit3, "uniEdit3");
			uniEdit3.MaxValue = 1000d;
			uniEdit3.MaxValueEnabled = true;
			uniEdit3.MinValue = 1d;
			uniEdit3.MinValueEnabled = true;
			uniEdit3.Name = "uniEdit3";
			uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
			uniEdit3.TextForeColor = System.Drawing.SystemColors.WindowText;
			uniEdit3.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			uniEdit3.Value = 50d;
			// 
			// checkBox2
			// 
			resources.ApplyResources(checkBox2, "checkBox2");
			checkBox2.Name = "checkBox2";
			checkBox2.UseVisualStyleBackColor = true;
			checkBox2.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
			// 
			// button1
			// 
			button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(button1, "button1");
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// PreferBlind
			// 
			resources.ApplyResources(PreferBlind, "PreferBlind");
			PreferBlind.Name = "PreferBlind";
			PreferBlind.UseVisualStyleBackColor = true;
			// 
			// AutomaticLeadsForm
			// 
			AcceptButton = button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button2;
			this.Controls.Add(PreferBlind);
			this.Controls.Add(label1);
			this.Controls.Add(button2);
			this.Controls.Add(button1);
			this.Controls.Add(uniEdit3);
			this.Controls.Add(checkBox2);
			this.Controls.Add(uniEdit2);
			this.Controls.Add(checkBox1);
			this.Controls.Add(uniEdit1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = "AutomaticLeadsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Load += new System.EventHandler(AutomaticLeadsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
