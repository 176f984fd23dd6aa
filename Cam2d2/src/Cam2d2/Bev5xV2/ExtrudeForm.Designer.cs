namespace Cam2d2.Bev5xV2
{
	partial class ExtrudeForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtrudeForm));
			this.button1 = new System.Windows.Forms.Button();
			this.Length = new DALVEREX.DORROTRA.UniEdit();
			this.SwitchDirection = new System.Windows.Forms.Button();
			this.Draft = new DALVEREX.DORROTRA.UniEdit();
			this.SwitchDraft = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.ANew = new System.Windows.Forms.RadioButton();
			this.AAdd = new System.Windows.Forms.RadioButton();
			this.ARemove = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.EBlind = new System.Windows.Forms.RadioButton();
			this.EThrough = new System.Windows.Forms.RadioButton();
			this.ESymmetric = new System.Windows.Forms.RadioButton();
			this.EditLeadout = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Length
			// 
			this.Length.DecimalPlaces = 2;
			this.Length.DefaultColor = System.Drawing.Color.Blue;
			this.Length.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Length.EditValue = 0D;
			this.Length.FixedDecimals = true;
			resources.ApplyResources(this.Length, "Length");
			this.Length.MinValue = 0D;
			this.Length.Name = "Length";
			this.Length.TextBackColor = System.Drawing.SystemColors.Window;
			this.Length.USDecimalPlaces = 3;
			this.Length.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Length.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Length.Validated += new System.EventHandler(this.Length_Validated);
			// 
			// SwitchDirection
			// 
			this.SwitchDirection.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.SwitchDirection, "SwitchDirection");
			this.SwitchDirection.Image = DALVEREX.DORROTRA.Glyphs.update;
			this.SwitchDirection.Name = "SwitchDirection";
			this.SwitchDirection.UseVisualStyleBackColor = true;
			this.SwitchDirection.Click += new System.EventHandler(this.SwitchDirection_Click);
			// 
			// Draft
			// 
			this.Draft.DefaultColor = System.Drawing.Color.Blue;
			this.Draft.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.Draft.EditValue = 0D;
			resources.ApplyResources(this.Draft, "Draft");
			this.Draft.MinValue = 0D;
			this.Draft.MinValueEnabled = true;
			this.Draft.Name = "Draft";
			this.Draft.TextBackColor = System.Drawing.SystemColors.Window;
			this.Draft.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			this.Draft.Validated += new System.EventHandler(this.Draft_Validated);
			// 
			// SwitchDraft
			// 
			this.SwitchDraft.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.SwitchDraft, "SwitchDraft");
			this.SwitchDraft.Image = DALVEREX.DORROTRA.Glyphs.update;
			this.SwitchDraft.Name = "SwitchDraft";
			this.SwitchDraft.UseVisualStyleBackColor = true;
			this.SwitchDraft.Click += new System.EventHandler(this.SwitchDraft_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			this.button4.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// ANew
			// 
			resources.ApplyResources(this.ANew, "ANew");
			this.ANew.Checked = true;
			this.ANew.Name = "ANew";
			this.ANew.TabStop = true;
			this.ANew.UseVisualStyleBackColor = true;
			this.ANew.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// AAdd
			// 
			resources.ApplyResources(this.AAdd, "AAdd");
			this.AAdd.Name = "AAdd";
			this.AAdd.UseVisualStyleBackColor = true;
			this.AAdd.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// ARemove
			// 
			resources.ApplyResources(this.ARemove, "ARemove");
			this.ARemove.Name = "ARemove";
			this.ARemove.UseVisualStyleBackColor = true;
			this.ARemove.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.ANew);
			this.groupBox1.Controls.Add(this.ARemove);
			this.groupBox1.Controls.Add(this.AAdd);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.EBlind);
			this.groupBox2.Controls.Add(this.EThrough);
			this.groupBox2.Controls.Add(this.ESymmetric);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// EBlind
			// 
			resources.ApplyResources(this.EBlind, "EBlind");
			this.EBlind.Checked = true;
			this.EBlind.Name = "EBlind";
			this.EBlind.TabStop = true;
			this.EBlind.UseVisualStyleBackColor = true;
			this.EBlind.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// EThrough
			// 
			resources.ApplyResources(this.EThrough, "EThrough");
			this.EThrough.Name = "EThrough";
			this.EThrough.UseVisualStyleBackColor = true;
			this.EThrough.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// ESymmetric
			// 
			resources.ApplyResources(this.ESymmetric, "ESymmetric");
			this.ESymmetric.Name = "ESymmetric";
			this.ESymmetric.UseVisualStyleBackColor = true;
			this.ESymmetric.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// EditLeadout
			// 
			resources.ApplyResources(this.EditLeadout, "EditLeadout");
			this.EditLeadout.Name = "EditLeadout";
			this.EditLeadout.UseVisualStyleBackColor = true;
			this.EditLeadout.Click += new System.EventHandler(this.EditLeadout_Click);
			// 
			// ExtrudeForm
			// 
			this.AcceptButton = this.button3;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button4;
			this.Controls.Add(this.EditLeadout);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.SwitchDraft);
			this.Controls.Add(this.Draft);
			this.Controls.Add(this.SwitchDirection);
			this.Controls.Add(this.Length);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExtrudeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExtrudeForm_FormClosed);
			this.Shown += new System.EventHandler(this.ExtrudeForm_Shown);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button button1;
		private DALVEREX.DORROTRA.UniEdit Length;
		private System.Windows.Forms.Button SwitchDirection;
		private DALVEREX.DORROTRA.UniEdit Draft;
		private System.Windows.Forms.Button SwitchDraft;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.RadioButton ANew;
		private System.Windows.Forms.RadioButton AAdd;
		private System.Windows.Forms.RadioButton ARemove;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton EBlind;
		private System.Windows.Forms.RadioButton EThrough;
		private System.Windows.Forms.RadioButton ESymmetric;
		private System.Windows.Forms.Button EditLeadout;
	}
}
