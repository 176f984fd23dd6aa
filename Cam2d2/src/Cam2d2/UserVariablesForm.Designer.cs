namespace Cam2d2
{
  partial class UserVariablesForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserVariablesForm));
      this.Us5 = new System.Windows.Forms.Label();
      this.User5 = new System.Windows.Forms.TextBox();
      this.Us4 = new System.Windows.Forms.Label();
      this.User4 = new System.Windows.Forms.TextBox();
      this.Us3 = new System.Windows.Forms.Label();
      this.User3 = new System.Windows.Forms.TextBox();
      this.Us2 = new System.Windows.Forms.Label();
      this.User2 = new System.Windows.Forms.TextBox();
      this.Us1 = new System.Windows.Forms.Label();
      this.User1 = new System.Windows.Forms.TextBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // Us5
      // 
      resources.ApplyResources(this.Us5, "Us5");
      this.Us5.Name = "Us5";
      this.toolTip1.SetToolTip(this.Us5, resources.GetString("Us5.ToolTip"));
      this.Us5.DoubleClick += new System.EventHandler(this.Us5_DoubleClick);
      // 
      // User5
      // 
      resources.ApplyResources(this.User5, "User5");
      this.User5.Name = "User5";
      // 
      // Us4
      // 
      resources.ApplyResources(this.Us4, "Us4");
      this.Us4.Name = "Us4";
      this.toolTip1.SetToolTip(this.Us4, resources.GetString("Us4.ToolTip"));
      this.Us4.DoubleClick += new System.EventHandler(this.Us4_DoubleClick);
      // 
      // User4
      // 
      resources.ApplyResources(this.User4, "User4");
      this.User4.Name = "User4";
      // 
      // Us3
      // 
      resources.ApplyResources(this.Us3, "Us3");
      this.Us3.Name = "Us3";
      this.toolTip1.SetToolTip(this.Us3, resources.GetString("Us3.ToolTip"));
      this.Us3.DoubleClick += new System.EventHandler(this.Us3_DoubleClick);
      // 
      // User3
      // 
      resources.ApplyResources(this.User3, "User3");
      this.User3.Name = "User3";
      // 
      // Us2
      // 
      resources.ApplyResources(this.Us2, "Us2");
      this.Us2.Name = "Us2";
      this.toolTip1.SetToolTip(this.Us2, resources.GetString("Us2.ToolTip"));
      this.Us2.Click += new System.EventHandler(this.Us2_Click);
      this.Us2.DoubleClick += new System.EventHandler(this.Us2_DoubleClick);
      // 
      // User2
      // 
      resources.ApplyResources(this.User2, "User2");
      this.User2.Name = "User2";
      // 
      // Us1
      // 
      resources.ApplyResources(this.Us1, "Us1");
      this.Us1.Name = "Us1";
      this.toolTip1.SetToolTip(this.Us1, resources.GetString("Us1.ToolTip"));
      this.Us1.Click += new System.EventHandler(this.Us1_Click);
      this.Us1.DoubleClick += new System.EventHandler(this.Us1_DoubleClick);
      // 
      // User1
      // 
      resources.ApplyResources(this.User1, "User1");
      this.User1.Name = "User1";
      // 
      // button1
      // 
      this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      resources.ApplyResources(this.button1, "button1");
      this.button1.Name = "button1";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.button2, "button2");
      this.button2.Name = "button2";
      this.button2.UseVisualStyleBackColor = true;
      // 
      // UserVariablesForm
      // 
      this.AcceptButton = this.button1;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.button2;
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.Us5);
      this.Controls.Add(this.User5);
      this.Controls.Add(this.Us4);
      this.Controls.Add(this.User4);
      this.Controls.Add(this.Us3);
      this.Controls.Add(this.User3);
      this.Controls.Add(this.Us2);
      this.Controls.Add(this.User2);
      this.Controls.Add(this.Us1);
      this.Controls.Add(this.User1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UserVariablesForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserVariablesForm_FormClosing);
      this.Load += new System.EventHandler(this.UserVariablesForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label Us5;
    private System.Windows.Forms.TextBox User5;
    private System.Windows.Forms.Label Us4;
    private System.Windows.Forms.TextBox User4;
    private System.Windows.Forms.Label Us3;
    private System.Windows.Forms.TextBox User3;
    private System.Windows.Forms.Label Us2;
    private System.Windows.Forms.TextBox User2;
    private System.Windows.Forms.Label Us1;
    private System.Windows.Forms.TextBox User1;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
