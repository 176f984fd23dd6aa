namespace Cam2d2
{
	partial class LeadForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LeadForm));
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.piercingCombo1 = new Cam2d2.PiercingCombo();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button3 = new System.Windows.Forms.Button();
			this.uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.uniEdit4 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit5 = new DALVEREX.DORROTRA.UniEdit();
			this.uniEdit6 = new DALVEREX.DORROTRA.UniEdit();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.LeadGap = new DALVEREX.DORROTRA.UniLabel();
			this.uniEdit7 = new DALVEREX.DORROTRA.UniEdit();
			this.Dimple = new System.Windows.Forms.CheckBox();
			this.LType = new System.Windows.Forms.ComboBox();
			this.LCCW = new System.Windows.Forms.RadioButton();
			this.LCW = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.trippleBufferViewport1 = new DALVEREX.DORROTRA.TrippleBufferViewport();
			this.panel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// OkBtn
			// 
			resources.ApplyResources(this.OkBtn, "OkBtn");
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.UseVisualStyleBackColor = true;
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.CancelBtn, "CancelBtn");
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// listBox1
			// 
			this.listBox1.FormattingEnabled = true;
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.Sorted = true;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// button1
			// 
			this.button1.Image = DALVEREX.DORROTRA.StdBtnIcons.Add;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.piercingCombo1);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.groupBox1);
			this.panel2.Name = "panel2";
			// 
			// piercingCombo1
			// 
			resources.ApplyResources(this.piercingCombo1, "piercingCombo1");
			this.piercingCombo1.Name = "piercingCombo1";
			this.piercingCombo1.SelectedPiercingType = PiercingType.Direct;
			this.piercingCombo1.SelectedIndexChanged += new System.EventHandler<System.EventArgs>(this.piercingCombo1_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.button3);
			this.groupBox1.Controls.Add(this.uniEdit3);
			this.groupBox1.Controls.Add(this.checkBox2);
			this.groupBox1.Controls.Add(this.uniEdit2);
			this.groupBox1.Controls.Add(this.textBox2);
			this.groupBox1.Controls.Add(this.uniEdit1);
			this.groupBox1.ForeColor = System.Drawing.Color.Green;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// uniEdit3
			// 
			this.uniEdit3.DecimalPlaces = 2;
			this.uniEdit3.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
			this.uniEdit3.EditValue = 0D;
			this.uniEdit3.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit3, "uniEdit3");
			this.uniEdit3.Name = "uniEdit3";
			this.uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit3.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit3.USDecimalPlaces = 2;
			this.uniEdit3.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			this.uniEdit3.Validated += new System.EventHandler(this.uniEdit3_Validated);
			// 
			// checkBox2
			// 
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// uniEdit2
			// 
			this.uniEdit2.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit2.EditValue = 0D;
			this.uniEdit2.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit2, "uniEdit2");
			this.uniEdit2.Name = "uniEdit2";
			this.uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit2.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit2.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.uniEdit2.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit2.Validated += new System.EventHandler(this.uniEdit2_Validated);
			// 
			// textBox2
			// 
			this.textBox2.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			// 
			// uniEdit1
			// 
			this.uniEdit1.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit1.EditValue = 0D;
			this.uniEdit1.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit1, "uniEdit1");
			this.uniEdit1.MinValue = 0D;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = "uniEdit1";
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit1.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.uniEdit1.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit1.Validated += new System.EventHandler(this.uniEdit1_Validated);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.panel1);
			this.groupBox2.Controls.Add(this.uniEdit4);
			this.groupBox2.Controls.Add(this.uniEdit5);
			this.groupBox2.Controls.Add(this.uniEdit6);
			this.groupBox2.ForeColor = System.Drawing.Color.FromArgb(192, 0, 192);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// uniEdit4
			// 
			this.uniEdit4.DecimalPlaces = 2;
			this.uniEdit4.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit4.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
			this.uniEdit4.EditValue = 0D;
			this.uniEdit4.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit4, "uniEdit4");
			this.uniEdit4.Name = "uniEdit4";
			this.uniEdit4.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit4.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit4.USDecimalPlaces = 2;
			this.uniEdit4.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			this.uniEdit4.Validated += new System.EventHandler(this.uniEdit4_Validated);
			// 
			// uniEdit5
			// 
			this.uniEdit5.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit5.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit5.EditValue = 0D;
			this.uniEdit5.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit5, "uniEdit5");
			this.uniEdit5.Name = "uniEdit5";
			this.uniEdit5.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit5.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit5.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.uniEdit5.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit5.Validated += new System.EventHandler(this.uniEdit5_Validated);
			// 
			// uniEdit6
			// 
			this.uniEdit6.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit6.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit6.EditValue = 0D;
			this.uniEdit6.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit6, "uniEdit6");
			this.uniEdit6.MinValue = 0D;
			this.uniEdit6.MinValueEnabled = true;
			this.uniEdit6.Name = "uniEdit6";
			this.uniEdit6.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit6.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit6.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.uniEdit6.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit6.Validating += new System.ComponentModel.CancelEventHandler(this.uniEdit6_Validating);
			this.uniEdit6.Validated += new System.EventHandler(this.uniEdit6_Validated);
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			this.textBox1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
			// 
			// button2
			// 
			this.button2.Image = DALVEREX.DORROTRA.StdBtnIcons.Remove;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.LeadGap);
			this.panel3.Controls.Add(this.uniEdit7);
			this.panel3.Controls.Add(this.groupBox2);
			this.panel3.Name = "panel3";
			// 
			// LeadGap
			// 
			resources.ApplyResources(this.LeadGap, "LeadGap");
			this.LeadGap.DecimalPlaces = 2;
			this.LeadGap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadGap.EditValue = 0D;
			this.LeadGap.Name = "LeadGap";
			this.LeadGap.USDecimalPlaces = 3;
			this.LeadGap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadGap.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// uniEdit7
			// 
			this.uniEdit7.DefaultColor = System.Drawing.Color.Blue;
			this.uniEdit7.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit7.EditValue = 0D;
			this.uniEdit7.FixedDecimals = true;
			resources.ApplyResources(this.uniEdit7, "uniEdit7");
			this.uniEdit7.Name = "uniEdit7";
			this.uniEdit7.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit7.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.uniEdit7.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.uniEdit7.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.uniEdit7.Validated += new System.EventHandler(this.uniEdit7_Validated);
			// 
			// Dimple
			// 
			resources.ApplyResources(this.Dimple, "Dimple");
			this.Dimple.Name = "Dimple";
			this.Dimple.UseVisualStyleBackColor = true;
			this.Dimple.CheckedChanged += new System.EventHandler(this.Dimple_CheckedChanged);
			// 
			// LType
			// 
			this.LType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LType.FormattingEnabled = true;
			this.LType.Items.AddRange(new object[] {
			resources.GetString("LType.Items"),
			resources.GetString("LType.Items1"),
			resources.GetString("LType.Items2"),
			resources.GetString("LType.Items3")});
			resources.ApplyResources(this.LType, "LType");
			this.LType.Name = "LType";
			this.LType.SelectedIndexChanged += new System.EventHandler(this.LType_SelectedIndexChanged);
			// 
			// LCCW
			// 
			resources.ApplyResources(this.LCCW, "LCCW");
			this.LCCW.Checked = true;
			this.LCCW.Name = "LCCW";
			this.LCCW.TabStop = true;
			this.LCCW.UseVisualStyleBackColor = true;
			this.LCCW.CheckedChanged += new System.EventHandler(this.LCCW_CheckedChanged);
			// 
			// LCW
			// 
			resources.ApplyResources(this.LCW, "LCW");
			this.LCW.Name = "LCW";
			this.LCW.UseVisualStyleBackColor = true;
			this.LCW.CheckedChanged += new System.EventHandler(this.LCCW_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// trippleBufferViewport1
			// 
			this.trippleBufferViewport1.BackColor = System.Drawing.Color.DarkGray;
			this.trippleBufferViewport1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.trippleBufferViewport1, "trippleBufferViewport1");
			this.trippleBufferViewport1.Name = "trippleBufferViewport1";
			this.trippleBufferViewport1.RedrawWorld += new DALVEREX.DORROTRA.RedrawEventHandler(this.trippleBufferViewport1_RedrawWorld);
			this.trippleBufferViewport1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport1_MouseDoubleClick);
			this.trippleBufferViewport1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport1_MouseDown);
			// 
			// LeadForm
			// 
			this.AcceptButton = this.OkBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.Controls.Add(this.trippleBufferViewport1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.LCW);
			this.Controls.Add(this.LCCW);
			this.Controls.Add(this.LType);
			this.Controls.Add(this.Dimple);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LeadForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.LeadForm_Load);
			this.Shown += new System.EventHandler(this.LeadForm_Shown);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private Cam2d2.PiercingCombo piercingCombo1;
		private DALVEREX.DORROTRA.UniEdit uniEdit7;
		private System.Windows.Forms.GroupBox groupBox2;
		private DALVEREX.DORROTRA.UniEdit uniEdit4;
		private DALVEREX.DORROTRA.UniEdit uniEdit5;
		private DALVEREX.DORROTRA.UniEdit uniEdit6;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private DALVEREX.DORROTRA.UniEdit uniEdit3;
		private DALVEREX.DORROTRA.UniEdit uniEdit2;
		private System.Windows.Forms.TextBox textBox2;
		private DALVEREX.DORROTRA.UniEdit uniEdit1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.CheckBox Dimple;
		private DALVEREX.DORROTRA.UniLabel LeadGap;
		private System.Windows.Forms.ComboBox LType;
		private System.Windows.Forms.RadioButton LCCW;
		private System.Windows.Forms.RadioButton LCW;
		private System.Windows.Forms.Label label2;
		private DALVEREX.DORROTRA.TrippleBufferViewport trippleBufferViewport1;
		private System.Windows.Forms.Panel panel1;
	}
}
