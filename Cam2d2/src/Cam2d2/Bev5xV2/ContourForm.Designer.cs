namespace Cam2d2.Bev5xV2
{
  partial class ContourForm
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContourForm));
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.button7 = new System.Windows.Forms.Button();
      this.button6 = new System.Windows.Forms.Button();
      this.button3 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.button4 = new System.Windows.Forms.Button();
      this.checkBox2 = new System.Windows.Forms.CheckBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button5 = new System.Windows.Forms.Button();
      this.button8 = new System.Windows.Forms.Button();
      this.button9 = new System.Windows.Forms.Button();
      this.button10 = new System.Windows.Forms.Button();
      this.button11 = new System.Windows.Forms.Button();
      this.button12 = new System.Windows.Forms.Button();
      this.button13 = new System.Windows.Forms.Button();
      this.button14 = new System.Windows.Forms.Button();
      this.button15 = new System.Windows.Forms.Button();
      this.button16 = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.button17 = new System.Windows.Forms.Button();
      this.button18 = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // checkBox1
      // 
      resources.ApplyResources(this.checkBox1, ad.ajm.dkw());
      this.checkBox1.Checked = true;
      this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBox1.Name = ad.ajm.dkw();
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      resources.ApplyResources(this.listBox1, ad.ajm.dxp());
      this.listBox1.Name = ad.ajm.dxp();
      this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
      this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
      // 
      // button7
      // 
      this.button7.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.button7, ad.ajm.flm());
      this.button7.Name = ad.ajm.flm();
      this.button7.UseVisualStyleBackColor = true;
      this.button7.Click += new System.EventHandler(this.button7_Click);
      // 
      // button6
      // 
      resources.ApplyResources(this.button6, ad.ajm.dks());
      this.button6.Name = ad.ajm.dks();
      this.button6.UseVisualStyleBackColor = true;
      this.button6.Click += new System.EventHandler(this.button6_Click);
      // 
      // button3
      // 
      resources.ApplyResources(this.button3, ad.ajm.dku());
      this.button3.Name = ad.ajm.dku();
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Click += new System.EventHandler(this.button3_Click);
      // 
      // button2
      // 
      this.button2.Image = DALVEREX.DORROTRA.StdBtnIcons.Remove;
      resources.ApplyResources(this.button2, ad.ajm.dky());
      this.button2.Name = ad.ajm.dky();
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // button4
      // 
      resources.ApplyResources(this.button4, ad.ajm.dkt());
      this.button4.Name = ad.ajm.dkt();
      this.button4.UseVisualStyleBackColor = true;
      this.button4.Click += new System.EventHandler(this.button4_Click);
      // 
      // checkBox2
      // 
      resources.ApplyResources(this.checkBox2, ad.ajm.dkv());
      this.checkBox2.Checked = true;
      this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBox2.Name = ad.ajm.dkv();
      this.checkBox2.UseVisualStyleBackColor = true;
      this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
      // 
      // button1
      // 
      resources.ApplyResources(this.button1, ad.ajm.dlc());
      this.button1.Name = ad.ajm.dlc();
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button5
      // 
      this.button5.Image = DALVEREX.DORROTRA.StdBtnIcons.Erase;
      resources.ApplyResources(this.button5, ad.ajm.dti());
      this.button5.Name = ad.ajm.dti();
      this.button5.UseVisualStyleBackColor = true;
      this.button5.Click += new System.EventHandler(this.button5_Click);
      // 
      // button8
      // 
      resources.ApplyResources(this.button8, ad.ajm.fyr());
      this.button8.Name = ad.ajm.fyr();
      this.button8.UseVisualStyleBackColor = true;
      this.button8.Click += new System.EventHandler(this.button8_Click);
      // 
      // button9
      // 
      resources.ApplyResources(this.button9, ad.ajm.dxw());
      this.button9.Name = ad.ajm.dxw();
      this.button9.UseVisualStyleBackColor = true;
      this.button9.Click += new System.EventHandler(this.button9_Click);
      // 
      // button10
      // 
      resources.ApplyResources(this.button10, ad.ajm.ghs());
      this.button10.Name = ad.ajm.ghs();
      this.button10.UseVisualStyleBackColor = true;
      this.button10.Click += new System.EventHandler(this.button10_Click);
      // 
      // button11
      // 
      resources.ApplyResources(this.button11, ad.ajm.dtc());
      this.button11.Name = ad.ajm.dtc();
      this.button11.UseVisualStyleBackColor = true;
      this.button11.Click += new System.EventHandler(this.button11_Click);
      // 
      // button12
      // 
      resources.ApplyResources(this.button12, ad.ajm.dtb());
      this.button12.Name = ad.ajm.dtb();
      this.button12.UseVisualStyleBackColor = true;
      this.button12.Click += new System.EventHandler(this.button12_Click);
      // 
      // button13
      // 
      resources.ApplyResources(this.button13, ad.ajm.dxv());
      this.button13.Name = ad.ajm.dxv();
      this.button13.UseVisualStyleBackColor = true;
      this.button13.Click += new System.EventHandler(this.button13_Click);
      // 
      // button14
      // 
      resources.ApplyResources(this.button14, ad.ajm.dyr());
      this.button14.Name = ad.ajm.dyr();
      this.button14.UseVisualStyleBackColor = true;
      this.button14.Click += new System.EventHandler(this.button14_Click);
      // 
      // button15
      // 
      resources.ApplyResources(this.button15, ad.ajm.dxj());
      this.button15.Name = ad.ajm.dxj();
      this.button15.UseVisualStyleBackColor = true;
      this.button15.Click += new System.EventHandler(this.button15_Click);
      // 
      // button16
      // 
      resources.ApplyResources(this.button16, ad.ajm.dzv());
      this.button16.Name = ad.ajm.dzv();
      this.toolTip1.SetToolTip(this.button16, resources.GetString(ad.ajm.dzw()));
      this.button16.UseVisualStyleBackColor = true;
      this.button16.Click += new System.EventHandler(this.button16_Click);
      // 
      // button17
      // 
      resources.ApplyResources(this.button17, ad.ajm.dxx());
      this.button17.Name = ad.ajm.dxx();
      this.button17.UseVisualStyleBackColor = true;
      this.button17.Click += new System.EventHandler(this.button17_Click);
      // 
      // button18
      // 
      resources.ApplyResources(this.button18, ad.ajm.dxb());
      this.button18.Name = ad.ajm.dxb();
      this.button18.UseVisualStyleBackColor = true;
      this.button18.Click += new System.EventHandler(this.button18_Click);
      // 
      // ContourForm
      // 
      resources.ApplyResources(this, ad.ajm.dlf());
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.button7;
      this.Controls.Add(this.button18);
      this.Controls.Add(this.button17);
      this.Controls.Add(this.button16);
      this.Controls.Add(this.button15);
      this.Controls.Add(this.button14);
      this.Controls.Add(this.button13);
      this.Controls.Add(this.button12);
      this.Controls.Add(this.button11);
      this.Controls.Add(this.button10);
      this.Controls.Add(this.button9);
      this.Controls.Add(this.button8);
      this.Controls.Add(this.button5);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.checkBox2);
      this.Controls.Add(this.button4);
      this.Controls.Add(this.checkBox1);
      this.Controls.Add(this.listBox1);
      this.Controls.Add(this.button7);
      this.Controls.Add(this.button6);
      this.Controls.Add(this.button3);
      this.Controls.Add(this.button2);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = ad.ajm.wnr();
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Shown += new System.EventHandler(this.ContourForm_Shown);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.CheckBox checkBox1;
    private System.Windows.Forms.ListBox listBox1;
    private System.Windows.Forms.Button button7;
    private System.Windows.Forms.Button button6;
    private System.Windows.Forms.Button button3;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Button button4;
    private System.Windows.Forms.CheckBox checkBox2;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button5;
    private System.Windows.Forms.Button button8;
    private System.Windows.Forms.Button button9;
    private System.Windows.Forms.Button button10;
    private System.Windows.Forms.Button button11;
    private System.Windows.Forms.Button button12;
    private System.Windows.Forms.Button button13;
    private System.Windows.Forms.Button button14;
    private System.Windows.Forms.Button button15;
    private System.Windows.Forms.Button button16;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button button17;
    private System.Windows.Forms.Button button18;
  }
}
