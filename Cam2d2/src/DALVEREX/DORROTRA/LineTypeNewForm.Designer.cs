namespace DALVEREX.DORROTRA
{
	partial class LineTypeNewForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineTypeNewForm));
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.UIOK = new System.Windows.Forms.Button();
			this.UICancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBox1.Name = "listBox1";
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
			// 
			// UIOK
			// 
			resources.ApplyResources(this.UIOK, "UIOK");
			this.UIOK.Name = "UIOK";
			this.UIOK.UseVisualStyleBackColor = true;
			this.UIOK.Click += new System.EventHandler(this.UIOK_Click);
			// 
			// UICancel
			// 
			resources.ApplyResources(this.UICancel, "UICancel");
			this.UICancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.UICancel.Name = "UICancel";
			this.UICancel.UseVisualStyleBackColor = true;
			this.UICancel.Click += new System.EventHandler(this.UICancel_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.UIOK);
			this.panel1.Controls.Add(this.UICancel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// LineTypeNewForm
			// 
			this.AcceptButton = this.UIOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.UICancel;
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LineTypeNewForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button UIOK;
		private System.Windows.Forms.Button UICancel;
		private System.Windows.Forms.Panel panel1;
	}
}
