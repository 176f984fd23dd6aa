namespace NestCNSMelbelia
{
	public partial class AddPartsToGroupForm : global::System.Windows.Forms.Form
	{
		private global::System.ComponentModel.IContainer components;

		private global::System.Windows.Forms.CheckedListBox checkedListBox1;

		private global::System.Windows.Forms.Panel panel1;

		private global::System.Windows.Forms.Button button2;

		private global::System.Windows.Forms.Button button1;

		private global::System.Windows.Forms.Panel panel5;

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
			checkedListBox1 = new global::System.Windows.Forms.CheckedListBox();
			panel1 = new global::System.Windows.Forms.Panel();
			button2 = new global::System.Windows.Forms.Button();
			button1 = new global::System.Windows.Forms.Button();
			panel5 = new global::System.Windows.Forms.Panel();
			panel1.SuspendLayout();
			base.SuspendLayout();
			checkedListBox1.CheckOnClick = true;
			checkedListBox1.Dock = global::System.Windows.Forms.DockStyle.Fill;
			checkedListBox1.FormattingEnabled = true;
			checkedListBox1.Location = new global::System.Drawing.Point(0, 0);
			checkedListBox1.Name = "checkedListBox1";
			checkedListBox1.Size = new global::System.Drawing.Size(179, 233);
			checkedListBox1.TabIndex = 0;
			checkedListBox1.ItemCheck += new global::System.Windows.Forms.ItemCheckEventHandler(checkedListBox1_ItemCheck);
			checkedListBox1.MouseClick += new global::System.Windows.Forms.MouseEventHandler(checkedListBox1_MouseClick);
			checkedListBox1.SelectedIndexChanged += new global::System.EventHandler(checkedListBox1_SelectedIndexChanged);
			checkedListBox1.MouseUp += new global::System.Windows.Forms.MouseEventHandler(checkedListBox1_MouseUp);
			panel1.Controls.Add(button2);
			panel1.Controls.Add(button1);
			panel1.Controls.Add(panel5);
			panel1.Dock = global::System.Windows.Forms.DockStyle.Bottom;
			panel1.Location = new global::System.Drawing.Point(0, 233);
			panel1.Name = "panel1";
			panel1.Size = new global::System.Drawing.Size(179, 160);
			panel1.TabIndex = 1;
			button2.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new global::System.Drawing.Point(92, 128);
			button2.Name = "button2";
			button2.Size = new global::System.Drawing.Size(75, 23);
			button2.TabIndex = 6;
			button2.Text = "Cancel";
			button2.UseVisualStyleBackColor = true;
			button1.DialogResult = global::System.Windows.Forms.DialogResult.OK;
			button1.Location = new global::System.Drawing.Point(11, 128);
			button1.Name = "button1";
			button1.Size = new global::System.Drawing.Size(75, 23);
			button1.TabIndex = 5;
			button1.Text = "OK";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new global::System.EventHandler(button1_Click);
			panel5.BackColor = global::System.Drawing.Color.Black;
			panel5.Dock = global::System.Windows.Forms.DockStyle.Top;
			panel5.Location = new global::System.Drawing.Point(0, 0);
			panel5.Name = "panel5";
			panel5.Size = new global::System.Drawing.Size(179, 121);
			panel5.TabIndex = 4;
			panel5.Paint += new global::System.Windows.Forms.PaintEventHandler(panel5_Paint);
			base.AcceptButton = button1;
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = button2;
			base.ClientSize = new global::System.Drawing.Size(179, 393);
			base.Controls.Add(checkedListBox1);
			base.Controls.Add(panel1);
			base.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AddPartsForm";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
			base.Text = "Choose Parts to Add to Group";
			base.Load += new global::System.EventHandler(AddPartsToGroupForm_Load);
			panel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
