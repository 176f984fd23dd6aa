using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
	public partial class SingleNestForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBox5;
		private UniEdit uniEdit1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.comboBox5 = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.uniEdit1 = new UniEdit();
			this.button3 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// comboBox5
			// 
			this.comboBox5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox5.FormattingEnabled = true;
			this.comboBox5.Items.AddRange(new object[] {
			"0",
			"1",
			"2",
			"3",
			"4",
			"5",
			"6"});
			this.comboBox5.Location = new System.Drawing.Point(105, 78);
			this.comboBox5.Name = "comboBox5";
			this.comboBox5.Size = new System.Drawing.Size(175, 21);
			this.comboBox5.TabIndex = 21;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(18, 81);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(87, 13);
			this.label5.TabIndex = 20;
			this.label5.Text = "Rotation Steps: ";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(247, 35);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(144, 29);
			this.button1.TabIndex = 29;
			this.button1.Text = "Nest Part";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(425, 48);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 30;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// uniEdit1
			// 
			this.uniEdit1.EditUnit = UnitType.Millimeter;
			this.uniEdit1.EditValue = 0D;
			this.uniEdit1.Location = new System.Drawing.Point(105, 35);
			this.uniEdit1.MinValue = 0D;
			this.uniEdit1.MinValueEnabled = true;
			this.uniEdit1.Name = "uniEdit1";
			this.uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
			this.uniEdit1.Size = new System.Drawing.Size(89, 20);
			this.uniEdit1.TabIndex = 25;
			this.uniEdit1.USEditUnit = UnitType.Inch;
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(247, 70);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(144, 29);
			this.button3.TabIndex = 31;
			this.button3.Text = "Nest Sheet";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// SingleNestForm
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(508, 117);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.comboBox5);
			this.Controls.Add(this.uniEdit1);
			this.Controls.Add(this.label5);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SingleNestForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Nest Part With Strip Algo";
			this.Shown += new System.EventHandler(this.SingleNestForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
