#nullable disable
using System.Windows.Forms;

namespace Cam2d2
{
    partial class CutBevelForm2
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CutBevelForm2));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.UseQuality = new System.Windows.Forms.CheckBox();
            this.button4 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CutBtn = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.listBox2 = new System.Windows.Forms.ListBox();
            this.button8 = new System.Windows.Forms.Button();
            this.button10 = new System.Windows.Forms.Button();
            this.InspectBtn = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.Leadout = new DALVEREX.DORROTRA.UniEdit();
            this.Leadin = new DALVEREX.DORROTRA.UniEdit();
            this.qualityCombo1 = new Cam2d2.QualityCombo();
            this.uniEdit3 = new DALVEREX.DORROTRA.UniEdit();
            this.piercingCombo1 = new Cam2d2.PiercingCombo();
            this.Standoff = new DALVEREX.DORROTRA.UniEdit();
            this.ForceLoops = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(AD.AdParams.bitem())));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, AD.AdParams.bitsn());
            this.imageList1.Images.SetKeyName(1, AD.AdParams.bitds());
            this.imageList1.Images.SetKeyName(2, AD.AdParams.bitvd());
            this.imageList1.Images.SetKeyName(3, AD.AdParams.bitva());
            this.imageList1.Images.SetKeyName(4, AD.AdParams.bityd());
            this.imageList1.Images.SetKeyName(5, AD.AdParams.bitya());
            this.imageList1.Images.SetKeyName(6, AD.AdParams.bitxx());
            this.imageList1.Images.SetKeyName(7, AD.AdParams.bitkk());
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Items.AddRange(new object[] {
            resources.GetString("listBox1.Items"),
            resources.GetString("listBox1.Items1"),
            resources.GetString("listBox1.Items2"),
            resources.GetString("listBox1.Items3"),
            resources.GetString("listBox1.Items4"),
            resources.GetString("listBox1.Items5"),
            resources.GetString("listBox1.Items6"),
            resources.GetString("listBox1.Items7"),
            resources.GetString("listBox1.Items8"),
            resources.GetString("listBox1.Items9"),
            resources.GetString("listBox1.Items10"),
            resources.GetString("listBox1.Items11"),
            resources.GetString("listBox1.Items12"),
            resources.GetString("listBox1.Items13"),
            resources.GetString("listBox1.Items14"),
            resources.GetString("listBox1.Items15"),
            resources.GetString("listBox1.Items16"),
            resources.GetString("listBox1.Items17"),
            resources.GetString("listBox1.Items18"),
            resources.GetString("listBox1.Items19"),
            resources.GetString("listBox1.Items20"),
            resources.GetString("listBox1.Items21"),
            resources.GetString("listBox1.Items22"),
            resources.GetString("listBox1.Items23"),
            resources.GetString("listBox1.Items24"),
            resources.GetString("listBox1.Items25"),
            resources.GetString("listBox1.Items26"),
            resources.GetString("listBox1.Items27"),
            resources.GetString("listBox1.Items28"),
            resources.GetString("listBox1.Items29"),
            resources.GetString("listBox1.Items30"),
            resources.GetString("listBox1.Items31"),
            resources.GetString("listBox1.Items32"),
            resources.GetString("listBox1.Items33"),
            resources.GetString("listBox1.Items34"),
            resources.GetString("listBox1.Items35")});
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // UseQuality
            // 
            resources.ApplyResources(this.UseQuality, "UseQuality");
            this.UseQuality.Name = "UseQuality";
            this.UseQuality.UseVisualStyleBackColor = true;
            this.UseQuality.CheckedChanged += new System.EventHandler(this.UseQuality_CheckedChanged);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // button2
            // 
            this.button2.Image = DALVEREX.DORROTRA.StdBtnIcons.stdbtn_undo;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.toolTip1.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // CutBtn
            // 
            resources.ApplyResources(this.CutBtn, "CutBtn");
            this.CutBtn.Name = "CutBtn";
            this.CutBtn.UseVisualStyleBackColor = true;
            this.CutBtn.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2"),
            resources.GetString("comboBox1.Items3"),
            resources.GetString("comboBox1.Items4"),
            resources.GetString("comboBox1.Items5")});
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Checked = true;
            this.checkBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button3
            // 
            this.button3.Image = DALVEREX.DORROTRA.StdBtnIcons.Remove;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.toolTip1.SetToolTip(this.button3, resources.GetString("button3.ToolTip"));
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.HotTrack = true;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Window;
            this.tabPage1.Controls.Add(this.comboBox1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.radioButton1);
            this.tabPage1.Controls.Add(this.radioButton2);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.SystemColors.Window;
            this.tabPage3.Controls.Add(this.label4);
            this.tabPage3.Controls.Add(this.comboBox2);
            this.tabPage3.Controls.Add(this.listBox2);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            resources.GetString("comboBox2.Items"),
            resources.GetString("comboBox2.Items1"),
            resources.GetString("comboBox2.Items2")});
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.Name = "comboBox2";
            this.toolTip1.SetToolTip(this.comboBox2, resources.GetString("comboBox2.ToolTip"));
            // 
            // listBox2
            // 
            resources.ApplyResources(this.listBox2, "listBox2");
            this.listBox2.FormattingEnabled = true;
            this.listBox2.Name = "listBox2";
            this.listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
            // 
            // button8
            // 
            resources.ApplyResources(this.button8, "button8");
            this.button8.Name = "button8";
            this.toolTip1.SetToolTip(this.button8, resources.GetString("button8.ToolTip"));
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // button10
            // 
            resources.ApplyResources(this.button10, "button10");
            this.button10.Name = "button10";
            this.toolTip1.SetToolTip(this.button10, resources.GetString("button10.ToolTip"));
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // InspectBtn
            // 
            resources.ApplyResources(this.InspectBtn, "InspectBtn");
            this.InspectBtn.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
            this.InspectBtn.Name = "InspectBtn";
            this.toolTip1.SetToolTip(this.InspectBtn, resources.GetString("InspectBtn.ToolTip"));
            this.InspectBtn.UseVisualStyleBackColor = true;
            this.InspectBtn.Click += new System.EventHandler(this.button11_Click);
            // 
            // Leadout
            // 
            this.Leadout.DefaultColor = System.Drawing.Color.Blue;
            this.Leadout.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Leadout.EditValue = 0D;
            this.Leadout.FixedDecimals = true;
            resources.ApplyResources(this.Leadout, "Leadout");
            this.Leadout.MinValue = 0D;
            this.Leadout.MinValueEnabled = true;
            this.Leadout.Name = "Leadout";
            this.Leadout.TextBackColor = System.Drawing.SystemColors.Window;
            this.Leadout.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Leadout.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // Leadin
            // 
            this.Leadin.DefaultColor = System.Drawing.Color.Blue;
            this.Leadin.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Leadin.EditValue = 0D;
            this.Leadin.FixedDecimals = true;
            resources.ApplyResources(this.Leadin, "Leadin");
            this.Leadin.MinValue = 0D;
            this.Leadin.MinValueEnabled = true;
            this.Leadin.Name = "Leadin";
            this.Leadin.TextBackColor = System.Drawing.SystemColors.Window;
            this.Leadin.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Leadin.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // qualityCombo1
            // 
            resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
            this.qualityCombo1.Name = "qualityCombo1";
            this.qualityCombo1.SelectedQuality = Quality.Medium;
            // 
            // uniEdit3
            // 
            this.uniEdit3.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit3.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.uniEdit3.EditValue = 0D;
            this.uniEdit3.FixedDecimals = true;
            resources.ApplyResources(this.uniEdit3, "uniEdit3");
            this.uniEdit3.MinValue = 0D;
            this.uniEdit3.Name = "uniEdit3";
            this.uniEdit3.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit3.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.uniEdit3.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // piercingCombo1
            // 
            resources.ApplyResources(this.piercingCombo1, "piercingCombo1");
            this.piercingCombo1.Name = "piercingCombo1";
            this.piercingCombo1.SelectedPiercingType = PiercingType.Direct;
            this.piercingCombo1.SelectedIndexChanged += new System.EventHandler<System.EventArgs>(this.piercingCombo1_SelectedIndexChanged);
            // 
            // Standoff
            // 
            this.Standoff.DefaultColor = System.Drawing.Color.Blue;
            this.Standoff.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Standoff.EditValue = 0D;
            this.Standoff.FixedDecimals = true;
            resources.ApplyResources(this.Standoff, "Standoff");
            this.Standoff.MinValue = 0D;
            this.Standoff.MinValueEnabled = true;
            this.Standoff.Name = "Standoff";
            this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
            this.Standoff.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Standoff.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // ForceLoops
            // 
            resources.ApplyResources(this.ForceLoops, "ForceLoops");
            this.ForceLoops.Name = "ForceLoops";
            this.ForceLoops.UseVisualStyleBackColor = true;
            // 
            // CutBevelForm2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ForceLoops);
            this.Controls.Add(this.Standoff);
            this.Controls.Add(this.InspectBtn);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.button10);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.UseQuality);
            this.Controls.Add(this.qualityCombo1);
            this.Controls.Add(this.CutBtn);
            this.Controls.Add(this.uniEdit3);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Leadout);
            this.Controls.Add(this.Leadin);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.piercingCombo1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CutBevelForm2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CutBevelForm2_FormClosing);
            this.Shown += new System.EventHandler(this.CutBevelForm2_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ImageList imageList1;
        private ListBox listBox1;
        private Label label1;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private CheckBox UseQuality;
        private QualityCombo qualityCombo1;
        private Button button4;
        private CheckBox checkBox2;
        private Button button2;
        private DALVEREX.DORROTRA.UniEdit uniEdit3;
        private PiercingCombo piercingCombo1;
        private CheckBox checkBox1;
        private Label label3;
        private Button CutBtn;
        private Button button6;
        private DALVEREX.DORROTRA.UniEdit Leadin;
        private DALVEREX.DORROTRA.UniEdit Leadout;
        private ComboBox comboBox1;
        private Button button1;
        private CheckBox checkBox4;
        private Label label2;
        private Button button3;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private Label label4;
        private ComboBox comboBox2;
        private ListBox listBox2;
        private Button button8;
        private Button button10;
        private Button InspectBtn;
        private ToolTip toolTip1;
        private DALVEREX.DORROTRA.UniEdit Standoff;
        private CheckBox ForceLoops;
    }
}
#pragma warning restore 1591
#nullable restore
