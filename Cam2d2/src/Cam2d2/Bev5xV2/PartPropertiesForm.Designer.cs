namespace Cam2d2.Bev5xV2
{
	partial class PartPropertiesForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartPropertiesForm));
			this.button2 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.CustomerCombo = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
			this.PartNameEdit = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.ExportMethod = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// CustomerCombo
			// 
			this.CustomerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CustomerCombo.FormattingEnabled = true;
			resources.ApplyResources(this.CustomerCombo, "CustomerCombo");
			this.CustomerCombo.Name = "CustomerCombo";
			this.CustomerCombo.Sorted = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// dateTimePicker1
			// 
			this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(this.dateTimePicker1, "dateTimePicker1");
			this.dateTimePicker1.Name = "dateTimePicker1";
			// 
			// PartNameEdit
			// 
			resources.ApplyResources(this.PartNameEdit, "PartNameEdit");
			this.PartNameEdit.Name = "PartNameEdit";
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button5
			// 
			this.button5.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button6
			// 
			resources.ApplyResources(this.button6, "button6");
			this.button6.Name = "button6";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// uniEdit1
			// 
			this.uniEdit1.DecimalPlaces = 0;
			this.uniEdit1.EditValue = 1D;
			resources.ApplyResources(this.uniEdit1, "uniEdit1");
			this.uniEdit1.MaxValueEnabled = true;
			this.uniEdit1.MinValue = 1D;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = "uniEdit1";
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.Value = 1D;
			// 
			// ExportMethod
			// 
			this.ExportMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ExportMethod.FormattingEnabled = true;
			this.ExportMethod.Items.AddRange(new object[] {
			resources.GetString("ExportMethod.Items"),
			resources.GetString("ExportMethod.Items1")});
			resources.ApplyResources(this.ExportMethod, "ExportMethod");
			this.ExportMethod.Name = "ExportMethod";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// PartPropertiesForm
			// 
			this.AcceptButton = this.button5;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ExportMethod);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.CustomerCombo);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.uniEdit1);
			this.Controls.Add(this.dateTimePicker1);
			this.Controls.Add(this.PartNameEdit);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartPropertiesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PartPropertiesForm_FormClosing);
			this.Shown += new System.EventHandler(this.PartPropertiesForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.ComboBox CustomerCombo;
		private System.Windows.Forms.Label label5;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.TextBox PartNameEdit;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.ComboBox ExportMethod;
		private System.Windows.Forms.Label label2;
	}
}
