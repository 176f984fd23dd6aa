namespace Cam2d2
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
      this.CancelBtn = new System.Windows.Forms.Button();
      this.PropertyGrid = new System.Windows.Forms.PropertyGrid();
      this.button5 = new System.Windows.Forms.Button();
      this.button4 = new System.Windows.Forms.Button();
      this.button3 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.button1 = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.button7 = new System.Windows.Forms.Button();
      this.button6 = new System.Windows.Forms.Button();
      this.button8 = new System.Windows.Forms.Button();
      this.button9 = new System.Windows.Forms.Button();
      this.SizeY = new DALVEREX.DORROTRA.UniEdit();
      this.SizeX = new DALVEREX.DORROTRA.UniEdit();
      this.Quantity = new DALVEREX.DORROTRA.UniEdit();
      this.Area = new DALVEREX.DORROTRA.UniEdit();
      this.Weight = new DALVEREX.DORROTRA.UniEdit();
      this.Length = new DALVEREX.DORROTRA.UniEdit();
      this.External = new DALVEREX.DORROTRA.UniEdit();
      this.BoxWeight = new DALVEREX.DORROTRA.UniEdit();
      this.Holes = new DALVEREX.DORROTRA.UniEdit();
      this.BoxArea = new DALVEREX.DORROTRA.UniEdit();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.SuspendLayout();
      // 
      // CancelBtn
      // 
      resources.ApplyResources(this.CancelBtn, ad.ajm.dkq());
      this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelBtn.Name = ad.ajm.dkq();
      this.CancelBtn.UseVisualStyleBackColor = true;
      this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
      // 
      // PropertyGrid
      // 
      resources.ApplyResources(this.PropertyGrid, ad.ajm.isf());
      this.PropertyGrid.CommandsVisibleIfAvailable = false;
      this.PropertyGrid.LineColor = System.Drawing.SystemColors.Control;
      this.PropertyGrid.Name = ad.ajm.isf();
      this.PropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
      this.PropertyGrid.ToolbarVisible = false;
      this.PropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.PropertyGrid_PropertyValueChanged);
      // 
      // button5
      // 
      resources.ApplyResources(this.button5, ad.ajm.dti());
      this.button5.Name = ad.ajm.dti();
      this.button5.UseVisualStyleBackColor = true;
      this.button5.Click += new System.EventHandler(this.button5_Click);
      // 
      // button4
      // 
      resources.ApplyResources(this.button4, ad.ajm.dkt());
      this.button4.Name = ad.ajm.dkt();
      this.button4.UseVisualStyleBackColor = true;
      this.button4.Click += new System.EventHandler(this.button4_Click);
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
      resources.ApplyResources(this.button2, ad.ajm.dky());
      this.button2.Name = ad.ajm.dky();
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // button1
      // 
      resources.ApplyResources(this.button1, ad.ajm.dlc());
      this.button1.Name = ad.ajm.dlc();
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // tabControl1
      // 
      resources.ApplyResources(this.tabControl1, ad.ajm.dsm());
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Name = ad.ajm.dsm();
      this.tabControl1.SelectedIndex = 0;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.listBox1);
      this.tabPage1.Controls.Add(this.PropertyGrid);
      resources.ApplyResources(this.tabPage1, ad.ajm.dsn());
      this.tabPage1.Name = ad.ajm.dsn();
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // listBox1
      // 
      resources.ApplyResources(this.listBox1, ad.ajm.dxp());
      this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Name = ad.ajm.dxp();
      this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
      this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.button7);
      this.tabPage2.Controls.Add(this.button6);
      this.tabPage2.Controls.Add(this.button5);
      this.tabPage2.Controls.Add(this.button4);
      this.tabPage2.Controls.Add(this.button3);
      this.tabPage2.Controls.Add(this.button2);
      this.tabPage2.Controls.Add(this.button1);
      this.tabPage2.Controls.Add(this.SizeY);
      this.tabPage2.Controls.Add(this.SizeX);
      this.tabPage2.Controls.Add(this.Quantity);
      this.tabPage2.Controls.Add(this.Area);
      this.tabPage2.Controls.Add(this.Weight);
      this.tabPage2.Controls.Add(this.Length);
      this.tabPage2.Controls.Add(this.External);
      this.tabPage2.Controls.Add(this.BoxWeight);
      this.tabPage2.Controls.Add(this.Holes);
      this.tabPage2.Controls.Add(this.BoxArea);
      resources.ApplyResources(this.tabPage2, ad.ajm.dso());
      this.tabPage2.Name = ad.ajm.dso();
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // button7
      // 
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
      // SizeY
      // 
      this.SizeY.DecimalPlaces = 2;
      this.SizeY.DefaultColor = System.Drawing.Color.Blue;
      this.SizeY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      this.SizeY.EditValue = 0D;
      this.SizeY.FixedDecimals = true;
      resources.ApplyResources(this.SizeY, ad.ajm.hmn());
      this.SizeY.Name = ad.ajm.hmn();
      this.SizeY.ReadOnly = true;
      this.SizeY.TextBackColor = System.Drawing.SystemColors.Control;
      this.SizeY.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.SizeY.USDecimalPlaces = 3;
      this.SizeY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
      this.SizeY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      // 
      // SizeX
      // 
      this.SizeX.DecimalPlaces = 2;
      this.SizeX.DefaultColor = System.Drawing.Color.Blue;
      this.SizeX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      this.SizeX.EditValue = 0D;
      this.SizeX.FixedDecimals = true;
      resources.ApplyResources(this.SizeX, ad.ajm.hmm());
      this.SizeX.Name = ad.ajm.hmm();
      this.SizeX.ReadOnly = true;
      this.SizeX.TextBackColor = System.Drawing.SystemColors.Control;
      this.SizeX.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.SizeX.USDecimalPlaces = 3;
      this.SizeX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
      this.SizeX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      // 
      // Quantity
      // 
      this.Quantity.DecimalPlaces = 0;
      this.Quantity.DefaultColor = System.Drawing.Color.Blue;
      this.Quantity.EditValue = 0D;
      resources.ApplyResources(this.Quantity, ad.ajm.dyi());
      this.Quantity.Name = ad.ajm.dyi();
      this.Quantity.ReadOnly = true;
      this.Quantity.TextBackColor = System.Drawing.SystemColors.Control;
      this.Quantity.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.Quantity.USDecimalPlaces = 0;
      // 
      // Area
      // 
      this.Area.DefaultColor = System.Drawing.Color.Blue;
      this.Area.EditUnit = DALVEREX.DORROTRA.UnitType.SquareMeter;
      this.Area.EditValue = 0D;
      this.Area.FixedDecimals = true;
      resources.ApplyResources(this.Area, ad.ajm.gcw());
      this.Area.Name = ad.ajm.gcw();
      this.Area.ReadOnly = true;
      this.Area.TextBackColor = System.Drawing.SystemColors.Control;
      this.Area.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.Area.USDecimalPlaces = 3;
      this.Area.USEditUnit = DALVEREX.DORROTRA.UnitType.SquareFoot;
      this.Area.ValueUnit = DALVEREX.DORROTRA.UnitType.SquareMillimeter;
      // 
      // Weight
      // 
      this.Weight.DecimalPlaces = 2;
      this.Weight.DefaultColor = System.Drawing.Color.Blue;
      this.Weight.EditUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
      this.Weight.EditValue = 0D;
      this.Weight.FixedDecimals = true;
      resources.ApplyResources(this.Weight, ad.ajm.gcx());
      this.Weight.Name = ad.ajm.gcx();
      this.Weight.ReadOnly = true;
      this.Weight.TextBackColor = System.Drawing.SystemColors.Control;
      this.Weight.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.Weight.USDecimalPlaces = 2;
      this.Weight.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
      this.Weight.ValueUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
      // 
      // Length
      // 
      this.Length.DecimalPlaces = 2;
      this.Length.DefaultColor = System.Drawing.Color.Blue;
      this.Length.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      this.Length.EditValue = 0D;
      this.Length.FixedDecimals = true;
      resources.ApplyResources(this.Length, ad.ajm.idv());
      this.Length.Name = ad.ajm.idv();
      this.Length.ReadOnly = true;
      this.Length.TextBackColor = System.Drawing.SystemColors.Control;
      this.Length.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.Length.USDecimalPlaces = 3;
      this.Length.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
      this.Length.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
      // 
      // External
      // 
      this.External.DecimalPlaces = 0;
      this.External.DefaultColor = System.Drawing.Color.Blue;
      this.External.EditValue = 0D;
      resources.ApplyResources(this.External, ad.ajm.isg());
      this.External.Name = ad.ajm.isg();
      this.External.ReadOnly = true;
      this.External.TextBackColor = System.Drawing.SystemColors.Control;
      this.External.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.External.USDecimalPlaces = 0;
      // 
      // BoxWeight
      // 
      this.BoxWeight.DecimalPlaces = 2;
      this.BoxWeight.DefaultColor = System.Drawing.Color.Blue;
      this.BoxWeight.EditUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
      this.BoxWeight.EditValue = 0D;
      this.BoxWeight.FixedDecimals = true;
      resources.ApplyResources(this.BoxWeight, ad.ajm.ish());
      this.BoxWeight.Name = ad.ajm.ish();
      this.BoxWeight.ReadOnly = true;
      this.BoxWeight.TextBackColor = System.Drawing.SystemColors.Control;
      this.BoxWeight.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.BoxWeight.USDecimalPlaces = 2;
      this.BoxWeight.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
      this.BoxWeight.ValueUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
      // 
      // Holes
      // 
      this.Holes.DecimalPlaces = 0;
      this.Holes.DefaultColor = System.Drawing.Color.Blue;
      this.Holes.EditValue = 0D;
      resources.ApplyResources(this.Holes, ad.ajm.icn());
      this.Holes.Name = ad.ajm.icn();
      this.Holes.ReadOnly = true;
      this.Holes.TextBackColor = System.Drawing.SystemColors.Control;
      this.Holes.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.Holes.USDecimalPlaces = 0;
      // 
      // BoxArea
      // 
      this.BoxArea.DefaultColor = System.Drawing.Color.Blue;
      this.BoxArea.EditUnit = DALVEREX.DORROTRA.UnitType.SquareMeter;
      this.BoxArea.EditValue = 0D;
      this.BoxArea.FixedDecimals = true;
      resources.ApplyResources(this.BoxArea, ad.ajm.isi());
      this.BoxArea.Name = ad.ajm.isi();
      this.BoxArea.ReadOnly = true;
      this.BoxArea.TextBackColor = System.Drawing.SystemColors.Control;
      this.BoxArea.TextForeColor = System.Drawing.SystemColors.WindowText;
      this.BoxArea.USDecimalPlaces = 3;
      this.BoxArea.USEditUnit = DALVEREX.DORROTRA.UnitType.SquareFoot;
      this.BoxArea.ValueUnit = DALVEREX.DORROTRA.UnitType.SquareMillimeter;
      // 
      // PartPropertiesForm
      // 
      resources.ApplyResources(this, ad.ajm.dlf());
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.CancelBtn;
      this.Controls.Add(this.button9);
      this.Controls.Add(this.button8);
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.CancelBtn);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = ad.ajm.isj();
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PartPropertiesForm_FormClosing);
      this.Load += new System.EventHandler(this.PartPropertiesForm_Load);
      this.Shown += new System.EventHandler(this.PartPropertiesForm_Shown);
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    public System.Windows.Forms.Button CancelBtn;
    private System.Windows.Forms.PropertyGrid PropertyGrid;
    private DALVEREX.DORROTRA.UniEdit BoxWeight;
    private DALVEREX.DORROTRA.UniEdit BoxArea;
    private DALVEREX.DORROTRA.UniEdit Holes;
    private DALVEREX.DORROTRA.UniEdit External;
    private DALVEREX.DORROTRA.UniEdit Length;
    private DALVEREX.DORROTRA.UniEdit Weight;
    private DALVEREX.DORROTRA.UniEdit Area;
    private DALVEREX.DORROTRA.UniEdit Quantity;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button5;
    private System.Windows.Forms.Button button4;
    private System.Windows.Forms.Button button3;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.ListBox listBox1;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.Button button7;
    private DALVEREX.DORROTRA.UniEdit SizeY;
    private System.Windows.Forms.Button button6;
    private DALVEREX.DORROTRA.UniEdit SizeX;
    private System.Windows.Forms.Button button8;
    private System.Windows.Forms.Button button9;
  }
}
