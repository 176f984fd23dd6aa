namespace Cam2d2.Bev5xV2
{
	partial class ToolpathForm
	{
		/// <summary>
		/// The designer piece of the dialog: the list of toolpaths with its ordering and tool buttons on
		/// the left, the settings of the selected toolpath in panel1 on the right.
		/// </summary>
		public ToolpathForm()
		{
			InitializeComponent();
			DALVEREX.DORROTRA.Translator.TranslateForm(this);
		}

		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.ShowAll = new System.Windows.Forms.CheckBox();
			this.button7 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button12 = new System.Windows.Forms.Button();
			this.TopBtn = new System.Windows.Forms.Button();
			this.UpBtn = new System.Windows.Forms.Button();
			this.DwnBtn = new System.Windows.Forms.Button();
			this.BotBtn = new System.Windows.Forms.Button();
			this.button11 = new System.Windows.Forms.Button();
			this.button18 = new System.Windows.Forms.Button();
			this.StartPointBtn = new System.Windows.Forms.Button();
			this.RapidBeforeBtn = new System.Windows.Forms.Button();
			this.RapidAfterBtn = new System.Windows.Forms.Button();
			this.DivorceBtn = new System.Windows.Forms.Button();
			this.HolesBtn = new System.Windows.Forms.Button();
			this.button10 = new System.Windows.Forms.Button();
			this.BridgeBtn = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.TabBtn = new System.Windows.Forms.Button();
			this.DataPointsBtn = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button14 = new System.Windows.Forms.Button();
			this.CloseBtn = new System.Windows.Forms.Button();
			this.label101 = new System.Windows.Forms.Label();
			this.TName = new System.Windows.Forms.TextBox();
			this.label102 = new System.Windows.Forms.Label();
			this.Attributes = new System.Windows.Forms.ComboBox();
			this.button16 = new System.Windows.Forms.Button();
			this.button15 = new System.Windows.Forms.Button();
			this.label103 = new System.Windows.Forms.Label();
			this.Piercing = new Cam2d2.PiercingCombo();
			this.TiltedPiercing = new System.Windows.Forms.CheckBox();
			this.TiltedStandoff = new System.Windows.Forms.CheckBox();
			this.button17 = new System.Windows.Forms.Button();
			this.label104 = new System.Windows.Forms.Label();
			this.Leadin = new DALVEREX.DORROTRA.UniEdit();
			this.EditLeadin = new System.Windows.Forms.Button();
			this.LeadinCalc = new System.Windows.Forms.Button();
			this.button19 = new System.Windows.Forms.Button();
			this.label105 = new System.Windows.Forms.Label();
			this.Leadout = new DALVEREX.DORROTRA.UniEdit();
			this.EditLeadout = new System.Windows.Forms.Button();
			this.label106 = new System.Windows.Forms.Label();
			this.LeadinRadius = new DALVEREX.DORROTRA.UniEdit();
			this.label107 = new System.Windows.Forms.Label();
			this.LeadoutRadius = new DALVEREX.DORROTRA.UniEdit();
			this.UseOvercut = new System.Windows.Forms.CheckBox();
			this.Overcut = new DALVEREX.DORROTRA.UniEdit();
			this.label108 = new System.Windows.Forms.Label();
			this.Quality = new Cam2d2.QualityCombo();
			this.button8 = new System.Windows.Forms.Button();
			this.label109 = new System.Windows.Forms.Label();
			this.Kerf = new System.Windows.Forms.ComboBox();
			this.KerfSwitch = new System.Windows.Forms.Button();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.CutType = new System.Windows.Forms.ComboBox();
			this.EditVectors = new System.Windows.Forms.Button();
			this.RecalcNormals = new System.Windows.Forms.Button();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.Engagement = new System.Windows.Forms.ComboBox();
			this.EditEngagementPlane = new System.Windows.Forms.Button();
			this.label110 = new System.Windows.Forms.Label();
			this.EngagementConstant = new DALVEREX.DORROTRA.UniEdit();
			this.EditConstant = new System.Windows.Forms.Button();
			this.ToolPosPanel = new System.Windows.Forms.Panel();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.ToolPos = new System.Windows.Forms.ComboBox();
			this.ToolPosPlaneBtn = new System.Windows.Forms.Button();
			this.label15 = new System.Windows.Forms.Label();
			this.ToolOffset = new DALVEREX.DORROTRA.UniEdit();
			this.EditToolPosOffset = new System.Windows.Forms.Button();
			this.label111 = new System.Windows.Forms.Label();
			this.ToolDiameter = new DALVEREX.DORROTRA.UniEdit();
			this.UseMachineToolDiameter = new System.Windows.Forms.CheckBox();
			this.label112 = new System.Windows.Forms.Label();
			this.Accuracy = new DALVEREX.DORROTRA.UniEdit();
			this.UseMachineAccuracy = new System.Windows.Forms.CheckBox();
			this.label113 = new System.Windows.Forms.Label();
			this.VectorLength = new DALVEREX.DORROTRA.UniEdit();
			this.button13 = new System.Windows.Forms.Button();
			this.label114 = new System.Windows.Forms.Label();
			this.DisplayVector = new DALVEREX.DORROTRA.UniEdit();
			this.Loops = new System.Windows.Forms.CheckBox();
			this.OptionalLoopsBtn = new System.Windows.Forms.Button();
			this.SupressTilt = new System.Windows.Forms.CheckBox();
			this.FlipWindup = new System.Windows.Forms.CheckBox();
			this.Tac = new System.Windows.Forms.CheckBox();
			this.Voc = new System.Windows.Forms.CheckBox();
			this.Lag = new System.Windows.Forms.CheckBox();
			this.NoSpeedRamping = new System.Windows.Forms.CheckBox();
			this.SixAxis = new System.Windows.Forms.CheckBox();
			this.SixAxisMinimizeTilt = new System.Windows.Forms.CheckBox();
			this.SixAxisToCenter = new System.Windows.Forms.CheckBox();
			this.SixAxisAutomaticRotation = new System.Windows.Forms.CheckBox();
			this.label115 = new System.Windows.Forms.Label();
			this.SixAxisRotationIndex = new DALVEREX.DORROTRA.UniEdit();
			this.MinMaxTilt = new System.Windows.Forms.Label();
			this.MinMaxZ = new System.Windows.Forms.Label();
			this.MinMaxEng = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.ToolPosPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(8, 8);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(250, 420);
			this.listBox1.TabIndex = 0;
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBox1.IntegralHeight = false;
			this.listBox1.ItemHeight = 16;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			this.listBox1.MouseEnter += new System.EventHandler(this.listBox1_MouseEnter);
			this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
			// 
			// ShowAll
			// 
			this.ShowAll.Location = new System.Drawing.Point(8, 432);
			this.ShowAll.Name = "ShowAll";
			this.ShowAll.Size = new System.Drawing.Size(250, 20);
			this.ShowAll.TabIndex = 1;
			this.ShowAll.Text = "Show all";
			this.ShowAll.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(8, 456);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(80, 24);
			this.button7.TabIndex = 2;
			this.button7.Text = "Add";
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(92, 456);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(80, 24);
			this.button3.TabIndex = 3;
			this.button3.Text = "Delete";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button12
			// 
			this.button12.Location = new System.Drawing.Point(176, 456);
			this.button12.Name = "button12";
			this.button12.Size = new System.Drawing.Size(80, 24);
			this.button12.TabIndex = 4;
			this.button12.Text = "Delete all";
			this.button12.UseVisualStyleBackColor = true;
			this.button12.Click += new System.EventHandler(this.button12_Click);
			// 
			// TopBtn
			// 
			this.TopBtn.Location = new System.Drawing.Point(8, 484);
			this.TopBtn.Name = "TopBtn";
			this.TopBtn.Size = new System.Drawing.Size(59, 24);
			this.TopBtn.TabIndex = 5;
			this.TopBtn.Text = "Top";
			this.TopBtn.UseVisualStyleBackColor = true;
			this.TopBtn.Click += new System.EventHandler(this.TopBtn_Click);
			// 
			// UpBtn
			// 
			this.UpBtn.Location = new System.Drawing.Point(71, 484);
			this.UpBtn.Name = "UpBtn";
			this.UpBtn.Size = new System.Drawing.Size(59, 24);
			this.UpBtn.TabIndex = 6;
			this.UpBtn.Text = "Up";
			this.UpBtn.UseVisualStyleBackColor = true;
			this.UpBtn.Click += new System.EventHandler(this.UpBtn_Click);
			// 
			// DwnBtn
			// 
			this.DwnBtn.Location = new System.Drawing.Point(134, 484);
			this.DwnBtn.Name = "DwnBtn";
			this.DwnBtn.Size = new System.Drawing.Size(59, 24);
			this.DwnBtn.TabIndex = 7;
			this.DwnBtn.Text = "Down";
			this.DwnBtn.UseVisualStyleBackColor = true;
			this.DwnBtn.Click += new System.EventHandler(this.DwnBtn_Click);
			// 
			// BotBtn
			// 
			this.BotBtn.Location = new System.Drawing.Point(197, 484);
			this.BotBtn.Name = "BotBtn";
			this.BotBtn.Size = new System.Drawing.Size(59, 24);
			this.BotBtn.TabIndex = 8;
			this.BotBtn.Text = "Bottom";
			this.BotBtn.UseVisualStyleBackColor = true;
			this.BotBtn.Click += new System.EventHandler(this.BotBtn_Click);
			// 
			// button11
			// 
			this.button11.Location = new System.Drawing.Point(8, 512);
			this.button11.Name = "button11";
			this.button11.Size = new System.Drawing.Size(80, 24);
			this.button11.TabIndex = 9;
			this.button11.Text = "Sort";
			this.button11.UseVisualStyleBackColor = true;
			this.button11.Click += new System.EventHandler(this.button11_Click);
			// 
			// button18
			// 
			this.button18.Location = new System.Drawing.Point(92, 512);
			this.button18.Name = "button18";
			this.button18.Size = new System.Drawing.Size(80, 24);
			this.button18.TabIndex = 10;
			this.button18.Text = "Reverse";
			this.button18.UseVisualStyleBackColor = true;
			this.button18.Click += new System.EventHandler(this.button18_Click);
			// 
			// StartPointBtn
			// 
			this.StartPointBtn.Location = new System.Drawing.Point(176, 512);
			this.StartPointBtn.Name = "StartPointBtn";
			this.StartPointBtn.Size = new System.Drawing.Size(80, 24);
			this.StartPointBtn.TabIndex = 11;
			this.StartPointBtn.Text = "Start point";
			this.StartPointBtn.UseVisualStyleBackColor = true;
			this.StartPointBtn.Click += new System.EventHandler(this.button7_Click_1);
			// 
			// RapidBeforeBtn
			// 
			this.RapidBeforeBtn.Location = new System.Drawing.Point(8, 540);
			this.RapidBeforeBtn.Name = "RapidBeforeBtn";
			this.RapidBeforeBtn.Size = new System.Drawing.Size(80, 24);
			this.RapidBeforeBtn.TabIndex = 12;
			this.RapidBeforeBtn.Text = "Rapid before";
			this.RapidBeforeBtn.UseVisualStyleBackColor = true;
			this.RapidBeforeBtn.Click += new System.EventHandler(this.button2_Click_1);
			// 
			// RapidAfterBtn
			// 
			this.RapidAfterBtn.Location = new System.Drawing.Point(92, 540);
			this.RapidAfterBtn.Name = "RapidAfterBtn";
			this.RapidAfterBtn.Size = new System.Drawing.Size(80, 24);
			this.RapidAfterBtn.TabIndex = 13;
			this.RapidAfterBtn.Text = "Rapid after";
			this.RapidAfterBtn.UseVisualStyleBackColor = true;
			this.RapidAfterBtn.Click += new System.EventHandler(this.button1_Click_1);
			// 
			// DivorceBtn
			// 
			this.DivorceBtn.Location = new System.Drawing.Point(176, 540);
			this.DivorceBtn.Name = "DivorceBtn";
			this.DivorceBtn.Size = new System.Drawing.Size(80, 24);
			this.DivorceBtn.TabIndex = 14;
			this.DivorceBtn.Text = "Divorce";
			this.DivorceBtn.UseVisualStyleBackColor = true;
			this.DivorceBtn.Click += new System.EventHandler(this.DivorceBtn_Click);
			// 
			// HolesBtn
			// 
			this.HolesBtn.Location = new System.Drawing.Point(8, 568);
			this.HolesBtn.Name = "HolesBtn";
			this.HolesBtn.Size = new System.Drawing.Size(80, 24);
			this.HolesBtn.TabIndex = 15;
			this.HolesBtn.Text = "Holes";
			this.HolesBtn.UseVisualStyleBackColor = true;
			this.HolesBtn.Click += new System.EventHandler(this.button3_Click_2);
			// 
			// button10
			// 
			this.button10.Location = new System.Drawing.Point(92, 568);
			this.button10.Name = "button10";
			this.button10.Size = new System.Drawing.Size(80, 24);
			this.button10.TabIndex = 16;
			this.button10.Text = "Marking";
			this.button10.UseVisualStyleBackColor = true;
			this.button10.Click += new System.EventHandler(this.button10_Click);
			// 
			// BridgeBtn
			// 
			this.BridgeBtn.Location = new System.Drawing.Point(176, 568);
			this.BridgeBtn.Name = "BridgeBtn";
			this.BridgeBtn.Size = new System.Drawing.Size(80, 24);
			this.BridgeBtn.TabIndex = 17;
			this.BridgeBtn.Text = "Bridge";
			this.BridgeBtn.UseVisualStyleBackColor = true;
			this.BridgeBtn.Click += new System.EventHandler(this.BridgeBtn_Click);
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(8, 596);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(80, 24);
			this.button6.TabIndex = 18;
			this.button6.Text = "Simulate";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// TabBtn
			// 
			this.TabBtn.Location = new System.Drawing.Point(92, 596);
			this.TabBtn.Name = "TabBtn";
			this.TabBtn.Size = new System.Drawing.Size(80, 24);
			this.TabBtn.TabIndex = 19;
			this.TabBtn.Text = "Tabs";
			this.TabBtn.UseVisualStyleBackColor = true;
			this.TabBtn.Click += new System.EventHandler(this.TabBtn_Click);
			// 
			// DataPointsBtn
			// 
			this.DataPointsBtn.Location = new System.Drawing.Point(176, 596);
			this.DataPointsBtn.Name = "DataPointsBtn";
			this.DataPointsBtn.Size = new System.Drawing.Size(80, 24);
			this.DataPointsBtn.TabIndex = 20;
			this.DataPointsBtn.Text = "Data points";
			this.DataPointsBtn.UseVisualStyleBackColor = true;
			this.DataPointsBtn.Click += new System.EventHandler(this.button9_Click_2);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(8, 624);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(80, 24);
			this.button4.TabIndex = 21;
			this.button4.Text = "Transform";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button14
			// 
			this.button14.Location = new System.Drawing.Point(92, 624);
			this.button14.Name = "button14";
			this.button14.Size = new System.Drawing.Size(80, 24);
			this.button14.TabIndex = 22;
			this.button14.Text = "Open curves";
			this.button14.UseVisualStyleBackColor = true;
			this.button14.Click += new System.EventHandler(this.button14_Click);
			// 
			// CloseBtn
			// 
			this.CloseBtn.Location = new System.Drawing.Point(176, 624);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.Size = new System.Drawing.Size(80, 24);
			this.CloseBtn.TabIndex = 23;
			this.CloseBtn.Text = "Close";
			this.CloseBtn.UseVisualStyleBackColor = true;
			this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
			// 
			// label101
			// 
			this.label101.Location = new System.Drawing.Point(4, 7);
			this.label101.Name = "label101";
			this.label101.Size = new System.Drawing.Size(132, 20);
			this.label101.TabIndex = 0;
			this.label101.Text = "Name";
			this.panel1.Controls.Add(this.label101);
			// 
			// TName
			// 
			this.TName.Location = new System.Drawing.Point(140, 4);
			this.TName.Name = "TName";
			this.TName.Size = new System.Drawing.Size(150, 20);
			this.TName.TabIndex = 1;
			this.TName.Validated += new System.EventHandler(this.textBox1_Validated);
			this.panel1.Controls.Add(this.TName);
			// 
			// label102
			// 
			this.label102.Location = new System.Drawing.Point(4, 33);
			this.label102.Name = "label102";
			this.label102.Size = new System.Drawing.Size(132, 20);
			this.label102.TabIndex = 2;
			this.label102.Text = "Attribute";
			this.panel1.Controls.Add(this.label102);
			// 
			// Attributes
			// 
			this.Attributes.Location = new System.Drawing.Point(140, 30);
			this.Attributes.Name = "Attributes";
			this.Attributes.Size = new System.Drawing.Size(150, 21);
			this.Attributes.TabIndex = 3;
			this.Attributes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Attributes.SelectedIndexChanged += new System.EventHandler(this.Attributes_SelectedIndexChanged);
			this.panel1.Controls.Add(this.Attributes);
			// 
			// button16
			// 
			this.button16.Location = new System.Drawing.Point(296, 30);
			this.button16.Name = "button16";
			this.button16.Size = new System.Drawing.Size(28, 22);
			this.button16.TabIndex = 4;
			this.button16.Text = "+";
			this.button16.UseVisualStyleBackColor = true;
			this.button16.Click += new System.EventHandler(this.button16_Click);
			this.panel1.Controls.Add(this.button16);
			// 
			// button15
			// 
			this.button15.Location = new System.Drawing.Point(328, 30);
			this.button15.Name = "button15";
			this.button15.Size = new System.Drawing.Size(28, 22);
			this.button15.TabIndex = 5;
			this.button15.Text = "-";
			this.button15.UseVisualStyleBackColor = true;
			this.button15.Click += new System.EventHandler(this.button15_Click);
			this.panel1.Controls.Add(this.button15);
			// 
			// label103
			// 
			this.label103.Location = new System.Drawing.Point(4, 59);
			this.label103.Name = "label103";
			this.label103.Size = new System.Drawing.Size(132, 20);
			this.label103.TabIndex = 6;
			this.label103.Text = "Piercing";
			this.panel1.Controls.Add(this.label103);
			// 
			// Piercing
			// 
			this.Piercing.Location = new System.Drawing.Point(140, 56);
			this.Piercing.Name = "Piercing";
			this.Piercing.Size = new System.Drawing.Size(150, 21);
			this.Piercing.TabIndex = 7;
			this.Piercing.SelectedIndexChanged += new System.EventHandler<System.EventArgs>(this.Piercing_SelectedIndexChanged);
			this.panel1.Controls.Add(this.Piercing);
			// 
			// TiltedPiercing
			// 
			this.TiltedPiercing.Location = new System.Drawing.Point(296, 56);
			this.TiltedPiercing.Name = "TiltedPiercing";
			this.TiltedPiercing.Size = new System.Drawing.Size(170, 20);
			this.TiltedPiercing.TabIndex = 8;
			this.TiltedPiercing.Text = "Tilted piercing";
			this.TiltedPiercing.CheckedChanged += new System.EventHandler(this.TiltedPiercing_CheckedChanged);
			this.panel1.Controls.Add(this.TiltedPiercing);
			// 
			// TiltedStandoff
			// 
			this.TiltedStandoff.Location = new System.Drawing.Point(140, 82);
			this.TiltedStandoff.Name = "TiltedStandoff";
			this.TiltedStandoff.Size = new System.Drawing.Size(150, 20);
			this.TiltedStandoff.TabIndex = 9;
			this.TiltedStandoff.Text = "Tilted standoff";
			this.TiltedStandoff.CheckedChanged += new System.EventHandler(this.TiltStandoff_CheckedChanged);
			this.panel1.Controls.Add(this.TiltedStandoff);
			// 
			// button17
			// 
			this.button17.Location = new System.Drawing.Point(296, 82);
			this.button17.Name = "button17";
			this.button17.Size = new System.Drawing.Size(100, 22);
			this.button17.TabIndex = 10;
			this.button17.Text = "Standoff";
			this.button17.UseVisualStyleBackColor = true;
			this.button17.Click += new System.EventHandler(this.button17_Click);
			this.panel1.Controls.Add(this.button17);
			// 
			// label104
			// 
			this.label104.Location = new System.Drawing.Point(4, 111);
			this.label104.Name = "label104";
			this.label104.Size = new System.Drawing.Size(132, 20);
			this.label104.TabIndex = 11;
			this.label104.Text = "Lead-in";
			this.panel1.Controls.Add(this.label104);
			// 
			// Leadin
			// 
			this.Leadin.Location = new System.Drawing.Point(140, 108);
			this.Leadin.Name = "Leadin";
			this.Leadin.Size = new System.Drawing.Size(150, 20);
			this.Leadin.TabIndex = 12;
			this.Leadin.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Leadin.DecimalPlaces = 2;
			this.Leadin.Validated += new System.EventHandler(this.Leadin_Validated);
			this.panel1.Controls.Add(this.Leadin);
			// 
			// EditLeadin
			// 
			this.EditLeadin.Location = new System.Drawing.Point(296, 108);
			this.EditLeadin.Name = "EditLeadin";
			this.EditLeadin.Size = new System.Drawing.Size(28, 22);
			this.EditLeadin.TabIndex = 13;
			this.EditLeadin.Text = "...";
			this.EditLeadin.UseVisualStyleBackColor = true;
			this.EditLeadin.Click += new System.EventHandler(this.EditLeadin_Click);
			this.panel1.Controls.Add(this.EditLeadin);
			// 
			// LeadinCalc
			// 
			this.LeadinCalc.Location = new System.Drawing.Point(328, 108);
			this.LeadinCalc.Name = "LeadinCalc";
			this.LeadinCalc.Size = new System.Drawing.Size(50, 22);
			this.LeadinCalc.TabIndex = 14;
			this.LeadinCalc.Text = "Calc";
			this.LeadinCalc.UseVisualStyleBackColor = true;
			this.LeadinCalc.Click += new System.EventHandler(this.LeadinCalc_Click);
			this.panel1.Controls.Add(this.LeadinCalc);
			// 
			// button19
			// 
			this.button19.Location = new System.Drawing.Point(382, 108);
			this.button19.Name = "button19";
			this.button19.Size = new System.Drawing.Size(80, 22);
			this.button19.TabIndex = 15;
			this.button19.Text = "Leads...";
			this.button19.UseVisualStyleBackColor = true;
			this.button19.Click += new System.EventHandler(this.button19_Click);
			this.panel1.Controls.Add(this.button19);
			// 
			// label105
			// 
			this.label105.Location = new System.Drawing.Point(4, 137);
			this.label105.Name = "label105";
			this.label105.Size = new System.Drawing.Size(132, 20);
			this.label105.TabIndex = 16;
			this.label105.Text = "Lead-out";
			this.panel1.Controls.Add(this.label105);
			// 
			// Leadout
			// 
			this.Leadout.Location = new System.Drawing.Point(140, 134);
			this.Leadout.Name = "Leadout";
			this.Leadout.Size = new System.Drawing.Size(150, 20);
			this.Leadout.TabIndex = 17;
			this.Leadout.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Leadout.DecimalPlaces = 2;
			this.Leadout.Validated += new System.EventHandler(this.Leadout_Validated);
			this.panel1.Controls.Add(this.Leadout);
			// 
			// EditLeadout
			// 
			this.EditLeadout.Location = new System.Drawing.Point(296, 134);
			this.EditLeadout.Name = "EditLeadout";
			this.EditLeadout.Size = new System.Drawing.Size(28, 22);
			this.EditLeadout.TabIndex = 18;
			this.EditLeadout.Text = "...";
			this.EditLeadout.UseVisualStyleBackColor = true;
			this.EditLeadout.Click += new System.EventHandler(this.EditLeadout_Click);
			this.panel1.Controls.Add(this.EditLeadout);
			// 
			// label106
			// 
			this.label106.Location = new System.Drawing.Point(4, 163);
			this.label106.Name = "label106";
			this.label106.Size = new System.Drawing.Size(132, 20);
			this.label106.TabIndex = 19;
			this.label106.Text = "Lead-in radius";
			this.panel1.Controls.Add(this.label106);
			// 
			// LeadinRadius
			// 
			this.LeadinRadius.Location = new System.Drawing.Point(140, 160);
			this.LeadinRadius.Name = "LeadinRadius";
			this.LeadinRadius.Size = new System.Drawing.Size(150, 20);
			this.LeadinRadius.TabIndex = 20;
			this.LeadinRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadinRadius.DecimalPlaces = 2;
			this.LeadinRadius.Validated += new System.EventHandler(this.LeadinRadius_Validated);
			this.panel1.Controls.Add(this.LeadinRadius);
			// 
			// label107
			// 
			this.label107.Location = new System.Drawing.Point(4, 189);
			this.label107.Name = "label107";
			this.label107.Size = new System.Drawing.Size(132, 20);
			this.label107.TabIndex = 21;
			this.label107.Text = "Lead-out radius";
			this.panel1.Controls.Add(this.label107);
			// 
			// LeadoutRadius
			// 
			this.LeadoutRadius.Location = new System.Drawing.Point(140, 186);
			this.LeadoutRadius.Name = "LeadoutRadius";
			this.LeadoutRadius.Size = new System.Drawing.Size(150, 20);
			this.LeadoutRadius.TabIndex = 22;
			this.LeadoutRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadoutRadius.DecimalPlaces = 2;
			this.LeadoutRadius.Validated += new System.EventHandler(this.LeadoutRadius_Validated);
			this.panel1.Controls.Add(this.LeadoutRadius);
			// 
			// UseOvercut
			// 
			this.UseOvercut.Location = new System.Drawing.Point(4, 212);
			this.UseOvercut.Name = "UseOvercut";
			this.UseOvercut.Size = new System.Drawing.Size(132, 20);
			this.UseOvercut.TabIndex = 23;
			this.UseOvercut.Text = "Overcut";
			this.UseOvercut.CheckedChanged += new System.EventHandler(this.UseOvercut_CheckedChanged);
			this.panel1.Controls.Add(this.UseOvercut);
			// 
			// Overcut
			// 
			this.Overcut.Location = new System.Drawing.Point(140, 212);
			this.Overcut.Name = "Overcut";
			this.Overcut.Size = new System.Drawing.Size(150, 20);
			this.Overcut.TabIndex = 24;
			this.Overcut.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Overcut.DecimalPlaces = 2;
			this.Overcut.Validated += new System.EventHandler(this.Overcut_Validated);
			this.panel1.Controls.Add(this.Overcut);
			// 
			// label108
			// 
			this.label108.Location = new System.Drawing.Point(4, 241);
			this.label108.Name = "label108";
			this.label108.Size = new System.Drawing.Size(132, 20);
			this.label108.TabIndex = 25;
			this.label108.Text = "Quality";
			this.panel1.Controls.Add(this.label108);
			// 
			// Quality
			// 
			this.Quality.Location = new System.Drawing.Point(140, 238);
			this.Quality.Name = "Quality";
			this.Quality.Size = new System.Drawing.Size(150, 21);
			this.Quality.TabIndex = 26;
			this.Quality.SelectedQualityChanged += new Cam2d2.QualityCombo.SelectedQualityChangedHandler(this.Quality_SelectedQualityChanged);
			this.panel1.Controls.Add(this.Quality);
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(296, 238);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(100, 22);
			this.button8.TabIndex = 27;
			this.button8.Text = "Paint quality";
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new System.EventHandler(this.PaintQuality_Click);
			this.panel1.Controls.Add(this.button8);
			// 
			// label109
			// 
			this.label109.Location = new System.Drawing.Point(4, 267);
			this.label109.Name = "label109";
			this.label109.Size = new System.Drawing.Size(132, 20);
			this.label109.TabIndex = 28;
			this.label109.Text = "Kerf";
			this.panel1.Controls.Add(this.label109);
			// 
			// Kerf
			// 
			this.Kerf.Location = new System.Drawing.Point(140, 264);
			this.Kerf.Name = "Kerf";
			this.Kerf.Size = new System.Drawing.Size(150, 21);
			this.Kerf.TabIndex = 29;
			this.Kerf.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Kerf.Items.AddRange(new object[] { "None", "Left", "Right" });
			this.Kerf.SelectedIndexChanged += new System.EventHandler(this.Kerf_SelectedIndexChanged);
			this.panel1.Controls.Add(this.Kerf);
			// 
			// KerfSwitch
			// 
			this.KerfSwitch.Location = new System.Drawing.Point(296, 264);
			this.KerfSwitch.Name = "KerfSwitch";
			this.KerfSwitch.Size = new System.Drawing.Size(100, 22);
			this.KerfSwitch.TabIndex = 30;
			this.KerfSwitch.Text = "Switch";
			this.KerfSwitch.UseVisualStyleBackColor = true;
			this.KerfSwitch.Click += new System.EventHandler(this.KerfSwitch_Click);
			this.panel1.Controls.Add(this.KerfSwitch);
			// 
			// linkLabel2
			// 
			this.linkLabel2.Location = new System.Drawing.Point(4, 293);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(132, 20);
			this.linkLabel2.TabIndex = 31;
			this.linkLabel2.Text = "Cut type";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			this.panel1.Controls.Add(this.linkLabel2);
			// 
			// CutType
			// 
			this.CutType.Location = new System.Drawing.Point(140, 290);
			this.CutType.Name = "CutType";
			this.CutType.Size = new System.Drawing.Size(150, 21);
			this.CutType.TabIndex = 32;
			this.CutType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CutType.SelectedIndexChanged += new System.EventHandler(this.CutType_SelectedIndexChanged);
			this.panel1.Controls.Add(this.CutType);
			// 
			// EditVectors
			// 
			this.EditVectors.Location = new System.Drawing.Point(296, 290);
			this.EditVectors.Name = "EditVectors";
			this.EditVectors.Size = new System.Drawing.Size(80, 22);
			this.EditVectors.TabIndex = 33;
			this.EditVectors.Text = "Vectors";
			this.EditVectors.UseVisualStyleBackColor = true;
			this.EditVectors.Click += new System.EventHandler(this.button1_Click);
			this.panel1.Controls.Add(this.EditVectors);
			// 
			// RecalcNormals
			// 
			this.RecalcNormals.Location = new System.Drawing.Point(380, 290);
			this.RecalcNormals.Name = "RecalcNormals";
			this.RecalcNormals.Size = new System.Drawing.Size(80, 22);
			this.RecalcNormals.TabIndex = 34;
			this.RecalcNormals.Text = "Normals";
			this.RecalcNormals.UseVisualStyleBackColor = true;
			this.RecalcNormals.Click += new System.EventHandler(this.RecalcNormals_Click);
			this.panel1.Controls.Add(this.RecalcNormals);
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(4, 319);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(132, 20);
			this.linkLabel1.TabIndex = 35;
			this.linkLabel1.Text = "Engagement";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			this.panel1.Controls.Add(this.linkLabel1);
			// 
			// Engagement
			// 
			this.Engagement.Location = new System.Drawing.Point(140, 316);
			this.Engagement.Name = "Engagement";
			this.Engagement.Size = new System.Drawing.Size(150, 21);
			this.Engagement.TabIndex = 36;
			this.Engagement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Engagement.SelectedIndexChanged += new System.EventHandler(this.Engagement_SelectedIndexChanged);
			this.panel1.Controls.Add(this.Engagement);
			// 
			// EditEngagementPlane
			// 
			this.EditEngagementPlane.Location = new System.Drawing.Point(296, 316);
			this.EditEngagementPlane.Name = "EditEngagementPlane";
			this.EditEngagementPlane.Size = new System.Drawing.Size(80, 22);
			this.EditEngagementPlane.TabIndex = 37;
			this.EditEngagementPlane.Text = "Plane";
			this.EditEngagementPlane.UseVisualStyleBackColor = true;
			this.EditEngagementPlane.Click += new System.EventHandler(this.button3_Click_1);
			this.EditEngagementPlane.MouseEnter += new System.EventHandler(this.EditEngagementPlane_MouseEnter);
			this.EditEngagementPlane.MouseLeave += new System.EventHandler(this.EditEngagementPlane_MouseLeave);
			this.panel1.Controls.Add(this.EditEngagementPlane);
			// 
			// label110
			// 
			this.label110.Location = new System.Drawing.Point(4, 345);
			this.label110.Name = "label110";
			this.label110.Size = new System.Drawing.Size(132, 20);
			this.label110.TabIndex = 38;
			this.label110.Text = "Engagement length";
			this.panel1.Controls.Add(this.label110);
			// 
			// EngagementConstant
			// 
			this.EngagementConstant.Location = new System.Drawing.Point(140, 342);
			this.EngagementConstant.Name = "EngagementConstant";
			this.EngagementConstant.Size = new System.Drawing.Size(150, 20);
			this.EngagementConstant.TabIndex = 39;
			this.EngagementConstant.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.EngagementConstant.DecimalPlaces = 2;
			this.EngagementConstant.Validated += new System.EventHandler(this.EngagementConstant_Validated);
			this.panel1.Controls.Add(this.EngagementConstant);
			// 
			// EditConstant
			// 
			this.EditConstant.Location = new System.Drawing.Point(296, 342);
			this.EditConstant.Name = "EditConstant";
			this.EditConstant.Size = new System.Drawing.Size(28, 22);
			this.EditConstant.TabIndex = 40;
			this.EditConstant.Text = "...";
			this.EditConstant.UseVisualStyleBackColor = true;
			this.EditConstant.Click += new System.EventHandler(this.EditConstant_Click);
			this.panel1.Controls.Add(this.EditConstant);
			// 
			// ToolPosPanel
			// 
			this.ToolPosPanel.Location = new System.Drawing.Point(0, 368);
			this.ToolPosPanel.Name = "ToolPosPanel";
			this.ToolPosPanel.Size = new System.Drawing.Size(470, 52);
			this.ToolPosPanel.TabIndex = 41;
			this.panel1.Controls.Add(this.ToolPosPanel);
			// 
			// linkLabel3
			// 
			this.linkLabel3.Location = new System.Drawing.Point(4, 7);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(132, 20);
			this.linkLabel3.TabIndex = 0;
			this.linkLabel3.Text = "Tool position";
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
			this.ToolPosPanel.Controls.Add(this.linkLabel3);
			// 
			// ToolPos
			// 
			this.ToolPos.Location = new System.Drawing.Point(140, 4);
			this.ToolPos.Name = "ToolPos";
			this.ToolPos.Size = new System.Drawing.Size(150, 21);
			this.ToolPos.TabIndex = 1;
			this.ToolPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToolPos.Items.AddRange(new object[] { "Follow", "Fixed Z", "Plane", "Stock" });
			this.ToolPos.SelectedIndexChanged += new System.EventHandler(this.ToolPos_SelectedIndexChanged);
			this.ToolPosPanel.Controls.Add(this.ToolPos);
			// 
			// ToolPosPlaneBtn
			// 
			this.ToolPosPlaneBtn.Location = new System.Drawing.Point(296, 4);
			this.ToolPosPlaneBtn.Name = "ToolPosPlaneBtn";
			this.ToolPosPlaneBtn.Size = new System.Drawing.Size(80, 22);
			this.ToolPosPlaneBtn.TabIndex = 2;
			this.ToolPosPlaneBtn.Text = "Plane";
			this.ToolPosPlaneBtn.UseVisualStyleBackColor = true;
			this.ToolPosPlaneBtn.Click += new System.EventHandler(this.ToolPosPlaneBtn_Click);
			this.ToolPosPlaneBtn.MouseEnter += new System.EventHandler(this.ToolPosPlaneBtn_MouseEnter);
			this.ToolPosPlaneBtn.MouseLeave += new System.EventHandler(this.ToolPosPlaneBtn_MouseLeave);
			this.ToolPosPanel.Controls.Add(this.ToolPosPlaneBtn);
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(4, 33);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(132, 20);
			this.label15.TabIndex = 3;
			this.label15.Text = "Standoff";
			this.ToolPosPanel.Controls.Add(this.label15);
			// 
			// ToolOffset
			// 
			this.ToolOffset.Location = new System.Drawing.Point(140, 30);
			this.ToolOffset.Name = "ToolOffset";
			this.ToolOffset.Size = new System.Drawing.Size(150, 20);
			this.ToolOffset.TabIndex = 4;
			this.ToolOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ToolOffset.DecimalPlaces = 2;
			this.ToolOffset.Validated += new System.EventHandler(this.ToolOffset_Validated);
			this.ToolPosPanel.Controls.Add(this.ToolOffset);
			// 
			// EditToolPosOffset
			// 
			this.EditToolPosOffset.Location = new System.Drawing.Point(296, 30);
			this.EditToolPosOffset.Name = "EditToolPosOffset";
			this.EditToolPosOffset.Size = new System.Drawing.Size(28, 22);
			this.EditToolPosOffset.TabIndex = 5;
			this.EditToolPosOffset.Text = "...";
			this.EditToolPosOffset.UseVisualStyleBackColor = true;
			this.EditToolPosOffset.Click += new System.EventHandler(this.EditToolPosOffset_Click);
			this.ToolPosPanel.Controls.Add(this.EditToolPosOffset);
			// 
			// label111
			// 
			this.label111.Location = new System.Drawing.Point(4, 423);
			this.label111.Name = "label111";
			this.label111.Size = new System.Drawing.Size(132, 20);
			this.label111.TabIndex = 42;
			this.label111.Text = "Tool diameter";
			this.panel1.Controls.Add(this.label111);
			// 
			// ToolDiameter
			// 
			this.ToolDiameter.Location = new System.Drawing.Point(140, 420);
			this.ToolDiameter.Name = "ToolDiameter";
			this.ToolDiameter.Size = new System.Drawing.Size(150, 20);
			this.ToolDiameter.TabIndex = 43;
			this.ToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ToolDiameter.DecimalPlaces = 2;
			this.ToolDiameter.Validated += new System.EventHandler(this.ToolDiameter_Validated);
			this.panel1.Controls.Add(this.ToolDiameter);
			// 
			// UseMachineToolDiameter
			// 
			this.UseMachineToolDiameter.Location = new System.Drawing.Point(296, 420);
			this.UseMachineToolDiameter.Name = "UseMachineToolDiameter";
			this.UseMachineToolDiameter.Size = new System.Drawing.Size(170, 20);
			this.UseMachineToolDiameter.TabIndex = 44;
			this.UseMachineToolDiameter.Text = "By machine";
			this.UseMachineToolDiameter.CheckedChanged += new System.EventHandler(this.UseMachineToolDiameter_CheckedChanged);
			this.panel1.Controls.Add(this.UseMachineToolDiameter);
			// 
			// label112
			// 
			this.label112.Location = new System.Drawing.Point(4, 449);
			this.label112.Name = "label112";
			this.label112.Size = new System.Drawing.Size(132, 20);
			this.label112.TabIndex = 45;
			this.label112.Text = "Accuracy";
			this.panel1.Controls.Add(this.label112);
			// 
			// Accuracy
			// 
			this.Accuracy.Location = new System.Drawing.Point(140, 446);
			this.Accuracy.Name = "Accuracy";
			this.Accuracy.Size = new System.Drawing.Size(150, 20);
			this.Accuracy.TabIndex = 46;
			this.Accuracy.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Accuracy.DecimalPlaces = 3;
			this.Accuracy.Validated += new System.EventHandler(this.Accuracy_Validated);
			this.panel1.Controls.Add(this.Accuracy);
			// 
			// UseMachineAccuracy
			// 
			this.UseMachineAccuracy.Location = new System.Drawing.Point(296, 446);
			this.UseMachineAccuracy.Name = "UseMachineAccuracy";
			this.UseMachineAccuracy.Size = new System.Drawing.Size(170, 20);
			this.UseMachineAccuracy.TabIndex = 47;
			this.UseMachineAccuracy.Text = "By machine";
			this.UseMachineAccuracy.CheckedChanged += new System.EventHandler(this.UseMachineAccuracy_CheckedChanged);
			this.panel1.Controls.Add(this.UseMachineAccuracy);
			// 
			// label113
			// 
			this.label113.Location = new System.Drawing.Point(4, 475);
			this.label113.Name = "label113";
			this.label113.Size = new System.Drawing.Size(132, 20);
			this.label113.TabIndex = 48;
			this.label113.Text = "Vector length";
			this.panel1.Controls.Add(this.label113);
			// 
			// VectorLength
			// 
			this.VectorLength.Location = new System.Drawing.Point(140, 472);
			this.VectorLength.Name = "VectorLength";
			this.VectorLength.Size = new System.Drawing.Size(150, 20);
			this.VectorLength.TabIndex = 49;
			this.VectorLength.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.VectorLength.DecimalPlaces = 2;
			this.VectorLength.Validated += new System.EventHandler(this.VectorLength_Validated);
			this.VectorLength.Load += new System.EventHandler(this.VectorLength_Load);
			this.panel1.Controls.Add(this.VectorLength);
			// 
			// button13
			// 
			this.button13.Location = new System.Drawing.Point(296, 472);
			this.button13.Name = "button13";
			this.button13.Size = new System.Drawing.Size(100, 22);
			this.button13.TabIndex = 50;
			this.button13.Text = "Apply to all";
			this.button13.UseVisualStyleBackColor = true;
			this.button13.Click += new System.EventHandler(this.button13_Click);
			this.panel1.Controls.Add(this.button13);
			// 
			// label114
			// 
			this.label114.Location = new System.Drawing.Point(4, 501);
			this.label114.Name = "label114";
			this.label114.Size = new System.Drawing.Size(132, 20);
			this.label114.TabIndex = 51;
			this.label114.Text = "Display length";
			this.panel1.Controls.Add(this.label114);
			// 
			// DisplayVector
			// 
			this.DisplayVector.Location = new System.Drawing.Point(140, 498);
			this.DisplayVector.Name = "DisplayVector";
			this.DisplayVector.Size = new System.Drawing.Size(150, 20);
			this.DisplayVector.TabIndex = 52;
			this.DisplayVector.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.DisplayVector.DecimalPlaces = 2;
			this.DisplayVector.Validated += new System.EventHandler(this.DisplayVector_Validated);
			this.panel1.Controls.Add(this.DisplayVector);
			// 
			// Loops
			// 
			this.Loops.Location = new System.Drawing.Point(4, 524);
			this.Loops.Name = "Loops";
			this.Loops.Size = new System.Drawing.Size(132, 20);
			this.Loops.TabIndex = 53;
			this.Loops.Text = "Loops";
			this.Loops.CheckedChanged += new System.EventHandler(this.Loops_CheckedChanged);
			this.panel1.Controls.Add(this.Loops);
			// 
			// OptionalLoopsBtn
			// 
			this.OptionalLoopsBtn.Location = new System.Drawing.Point(140, 524);
			this.OptionalLoopsBtn.Name = "OptionalLoopsBtn";
			this.OptionalLoopsBtn.Size = new System.Drawing.Size(150, 22);
			this.OptionalLoopsBtn.TabIndex = 54;
			this.OptionalLoopsBtn.Text = "Loop options";
			this.OptionalLoopsBtn.UseVisualStyleBackColor = true;
			this.OptionalLoopsBtn.Click += new System.EventHandler(this.button9_Click_1);
			this.panel1.Controls.Add(this.OptionalLoopsBtn);
			// 
			// SupressTilt
			// 
			this.SupressTilt.Location = new System.Drawing.Point(296, 524);
			this.SupressTilt.Name = "SupressTilt";
			this.SupressTilt.Size = new System.Drawing.Size(170, 20);
			this.SupressTilt.TabIndex = 55;
			this.SupressTilt.Text = "Suppress tilt";
			this.SupressTilt.CheckedChanged += new System.EventHandler(this.SupressTilt_CheckedChanged);
			this.panel1.Controls.Add(this.SupressTilt);
			// 
			// FlipWindup
			// 
			this.FlipWindup.Location = new System.Drawing.Point(4, 550);
			this.FlipWindup.Name = "FlipWindup";
			this.FlipWindup.Size = new System.Drawing.Size(132, 20);
			this.FlipWindup.TabIndex = 56;
			this.FlipWindup.Text = "Flip windup";
			this.FlipWindup.CheckedChanged += new System.EventHandler(this.FlipWindup_CheckedChanged);
			this.panel1.Controls.Add(this.FlipWindup);
			// 
			// Tac
			// 
			this.Tac.Location = new System.Drawing.Point(140, 550);
			this.Tac.Name = "Tac";
			this.Tac.Size = new System.Drawing.Size(50, 20);
			this.Tac.TabIndex = 57;
			this.Tac.Text = "TAC";
			this.Tac.CheckedChanged += new System.EventHandler(this.Tac_CheckedChanged);
			this.panel1.Controls.Add(this.Tac);
			// 
			// Voc
			// 
			this.Voc.Location = new System.Drawing.Point(192, 550);
			this.Voc.Name = "Voc";
			this.Voc.Size = new System.Drawing.Size(50, 20);
			this.Voc.TabIndex = 58;
			this.Voc.Text = "VOC";
			this.Voc.CheckedChanged += new System.EventHandler(this.Voc_CheckedChanged);
			this.panel1.Controls.Add(this.Voc);
			// 
			// Lag
			// 
			this.Lag.Location = new System.Drawing.Point(244, 550);
			this.Lag.Name = "Lag";
			this.Lag.Size = new System.Drawing.Size(50, 20);
			this.Lag.TabIndex = 59;
			this.Lag.Text = "LAG";
			this.Lag.CheckedChanged += new System.EventHandler(this.Lag_CheckedChanged);
			this.panel1.Controls.Add(this.Lag);
			// 
			// NoSpeedRamping
			// 
			this.NoSpeedRamping.Location = new System.Drawing.Point(296, 550);
			this.NoSpeedRamping.Name = "NoSpeedRamping";
			this.NoSpeedRamping.Size = new System.Drawing.Size(170, 20);
			this.NoSpeedRamping.TabIndex = 60;
			this.NoSpeedRamping.Text = "No speed ramping";
			this.NoSpeedRamping.CheckedChanged += new System.EventHandler(this.NoSpeedRamping_CheckedChanged);
			this.panel1.Controls.Add(this.NoSpeedRamping);
			// 
			// SixAxis
			// 
			this.SixAxis.Location = new System.Drawing.Point(4, 576);
			this.SixAxis.Name = "SixAxis";
			this.SixAxis.Size = new System.Drawing.Size(132, 20);
			this.SixAxis.TabIndex = 61;
			this.SixAxis.Text = "Six axis";
			this.SixAxis.CheckedChanged += new System.EventHandler(this.SixAxis_CheckedChanged);
			this.panel1.Controls.Add(this.SixAxis);
			// 
			// SixAxisMinimizeTilt
			// 
			this.SixAxisMinimizeTilt.Location = new System.Drawing.Point(140, 576);
			this.SixAxisMinimizeTilt.Name = "SixAxisMinimizeTilt";
			this.SixAxisMinimizeTilt.Size = new System.Drawing.Size(150, 20);
			this.SixAxisMinimizeTilt.TabIndex = 62;
			this.SixAxisMinimizeTilt.Text = "Minimize tilt";
			this.SixAxisMinimizeTilt.CheckedChanged += new System.EventHandler(this.SixAxisMinimizeTilt_CheckedChanged);
			this.panel1.Controls.Add(this.SixAxisMinimizeTilt);
			// 
			// SixAxisToCenter
			// 
			this.SixAxisToCenter.Location = new System.Drawing.Point(296, 576);
			this.SixAxisToCenter.Name = "SixAxisToCenter";
			this.SixAxisToCenter.Size = new System.Drawing.Size(170, 20);
			this.SixAxisToCenter.TabIndex = 63;
			this.SixAxisToCenter.Text = "To center";
			this.SixAxisToCenter.CheckedChanged += new System.EventHandler(this.SixAxisToCenter_CheckedChanged);
			this.panel1.Controls.Add(this.SixAxisToCenter);
			// 
			// SixAxisAutomaticRotation
			// 
			this.SixAxisAutomaticRotation.Location = new System.Drawing.Point(4, 602);
			this.SixAxisAutomaticRotation.Name = "SixAxisAutomaticRotation";
			this.SixAxisAutomaticRotation.Size = new System.Drawing.Size(132, 20);
			this.SixAxisAutomaticRotation.TabIndex = 64;
			this.SixAxisAutomaticRotation.Text = "Automatic rotation";
			this.SixAxisAutomaticRotation.CheckedChanged += new System.EventHandler(this.SixAxisAutomaticRotation_CheckedChanged);
			this.panel1.Controls.Add(this.SixAxisAutomaticRotation);
			// 
			// label115
			// 
			this.label115.Location = new System.Drawing.Point(140, 605);
			this.label115.Name = "label115";
			this.label115.Size = new System.Drawing.Size(150, 20);
			this.label115.TabIndex = 65;
			this.label115.Text = "Rotation index";
			this.panel1.Controls.Add(this.label115);
			// 
			// SixAxisRotationIndex
			// 
			this.SixAxisRotationIndex.Location = new System.Drawing.Point(296, 602);
			this.SixAxisRotationIndex.Name = "SixAxisRotationIndex";
			this.SixAxisRotationIndex.Size = new System.Drawing.Size(100, 20);
			this.SixAxisRotationIndex.TabIndex = 66;
			this.SixAxisRotationIndex.DecimalPlaces = 0;
			this.SixAxisRotationIndex.Validated += new System.EventHandler(this.SixAxisRotationIndex_Validated);
			this.panel1.Controls.Add(this.SixAxisRotationIndex);
			// 
			// MinMaxTilt
			// 
			this.MinMaxTilt.Location = new System.Drawing.Point(4, 631);
			this.MinMaxTilt.Name = "MinMaxTilt";
			this.MinMaxTilt.Size = new System.Drawing.Size(460, 20);
			this.MinMaxTilt.TabIndex = 67;
			this.MinMaxTilt.Text = "";
			this.panel1.Controls.Add(this.MinMaxTilt);
			// 
			// MinMaxZ
			// 
			this.MinMaxZ.Location = new System.Drawing.Point(4, 657);
			this.MinMaxZ.Name = "MinMaxZ";
			this.MinMaxZ.Size = new System.Drawing.Size(460, 20);
			this.MinMaxZ.TabIndex = 68;
			this.MinMaxZ.Text = "";
			this.panel1.Controls.Add(this.MinMaxZ);
			// 
			// MinMaxEng
			// 
			this.MinMaxEng.Location = new System.Drawing.Point(4, 683);
			this.MinMaxEng.Name = "MinMaxEng";
			this.MinMaxEng.Size = new System.Drawing.Size(460, 20);
			this.MinMaxEng.TabIndex = 69;
			this.MinMaxEng.Text = "";
			this.panel1.Controls.Add(this.MinMaxEng);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(266, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(480, 706);
			this.panel1.TabIndex = 24;
			// 
			// toolTip1
			// 
			this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
			this.toolTip1.SetToolTip(this.EditLeadin, "Edit lead-in");
			this.toolTip1.SetToolTip(this.EditLeadout, "Edit lead-out");
			this.toolTip1.SetToolTip(this.EditConstant, "Pick engagement length");
			this.toolTip1.SetToolTip(this.EditToolPosOffset, "Pick tool position offset");
			this.toolTip1.SetToolTip(this.button16, "Add attribute");
			this.toolTip1.SetToolTip(this.button15, "Remove attribute");
			// 
			// ToolpathForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(754, 722);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.ShowAll);
			this.Controls.Add(this.button7);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button12);
			this.Controls.Add(this.TopBtn);
			this.Controls.Add(this.UpBtn);
			this.Controls.Add(this.DwnBtn);
			this.Controls.Add(this.BotBtn);
			this.Controls.Add(this.button11);
			this.Controls.Add(this.button18);
			this.Controls.Add(this.StartPointBtn);
			this.Controls.Add(this.RapidBeforeBtn);
			this.Controls.Add(this.RapidAfterBtn);
			this.Controls.Add(this.DivorceBtn);
			this.Controls.Add(this.HolesBtn);
			this.Controls.Add(this.button10);
			this.Controls.Add(this.BridgeBtn);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.TabBtn);
			this.Controls.Add(this.DataPointsBtn);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button14);
			this.Controls.Add(this.CloseBtn);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ToolpathForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Toolpaths";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ToolpathForm_FormClosing);
			this.Load += new System.EventHandler(this.ToolpathForm_Load);
			this.Shown += new System.EventHandler(this.ToolpathForm_Shown);
			this.ToolPosPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.CheckBox ShowAll;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button12;
		private System.Windows.Forms.Button TopBtn;
		private System.Windows.Forms.Button UpBtn;
		private System.Windows.Forms.Button DwnBtn;
		private System.Windows.Forms.Button BotBtn;
		private System.Windows.Forms.Button button11;
		private System.Windows.Forms.Button button18;
		private System.Windows.Forms.Button StartPointBtn;
		private System.Windows.Forms.Button RapidBeforeBtn;
		private System.Windows.Forms.Button RapidAfterBtn;
		private System.Windows.Forms.Button DivorceBtn;
		private System.Windows.Forms.Button HolesBtn;
		private System.Windows.Forms.Button button10;
		private System.Windows.Forms.Button BridgeBtn;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Button TabBtn;
		private System.Windows.Forms.Button DataPointsBtn;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button14;
		private System.Windows.Forms.Button CloseBtn;
		private System.Windows.Forms.Label label101;
		private System.Windows.Forms.TextBox TName;
		private System.Windows.Forms.Label label102;
		private System.Windows.Forms.ComboBox Attributes;
		private System.Windows.Forms.Button button16;
		private System.Windows.Forms.Button button15;
		private System.Windows.Forms.Label label103;
		private Cam2d2.PiercingCombo Piercing;
		private System.Windows.Forms.CheckBox TiltedPiercing;
		private System.Windows.Forms.CheckBox TiltedStandoff;
		private System.Windows.Forms.Button button17;
		private System.Windows.Forms.Label label104;
		private DALVEREX.DORROTRA.UniEdit Leadin;
		private System.Windows.Forms.Button EditLeadin;
		private System.Windows.Forms.Button LeadinCalc;
		private System.Windows.Forms.Button button19;
		private System.Windows.Forms.Label label105;
		private DALVEREX.DORROTRA.UniEdit Leadout;
		private System.Windows.Forms.Button EditLeadout;
		private System.Windows.Forms.Label label106;
		private DALVEREX.DORROTRA.UniEdit LeadinRadius;
		private System.Windows.Forms.Label label107;
		private DALVEREX.DORROTRA.UniEdit LeadoutRadius;
		private System.Windows.Forms.CheckBox UseOvercut;
		private DALVEREX.DORROTRA.UniEdit Overcut;
		private System.Windows.Forms.Label label108;
		private Cam2d2.QualityCombo Quality;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Label label109;
		private System.Windows.Forms.ComboBox Kerf;
		private System.Windows.Forms.Button KerfSwitch;
		private System.Windows.Forms.LinkLabel linkLabel2;
		private System.Windows.Forms.ComboBox CutType;
		private System.Windows.Forms.Button EditVectors;
		private System.Windows.Forms.Button RecalcNormals;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.ComboBox Engagement;
		private System.Windows.Forms.Button EditEngagementPlane;
		private System.Windows.Forms.Label label110;
		private DALVEREX.DORROTRA.UniEdit EngagementConstant;
		private System.Windows.Forms.Button EditConstant;
		private System.Windows.Forms.Panel ToolPosPanel;
		private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.ComboBox ToolPos;
		private System.Windows.Forms.Button ToolPosPlaneBtn;
		private System.Windows.Forms.Label label15;
		private DALVEREX.DORROTRA.UniEdit ToolOffset;
		private System.Windows.Forms.Button EditToolPosOffset;
		private System.Windows.Forms.Label label111;
		private DALVEREX.DORROTRA.UniEdit ToolDiameter;
		private System.Windows.Forms.CheckBox UseMachineToolDiameter;
		private System.Windows.Forms.Label label112;
		private DALVEREX.DORROTRA.UniEdit Accuracy;
		private System.Windows.Forms.CheckBox UseMachineAccuracy;
		private System.Windows.Forms.Label label113;
		private DALVEREX.DORROTRA.UniEdit VectorLength;
		private System.Windows.Forms.Button button13;
		private System.Windows.Forms.Label label114;
		private DALVEREX.DORROTRA.UniEdit DisplayVector;
		private System.Windows.Forms.CheckBox Loops;
		private System.Windows.Forms.Button OptionalLoopsBtn;
		private System.Windows.Forms.CheckBox SupressTilt;
		private System.Windows.Forms.CheckBox FlipWindup;
		private System.Windows.Forms.CheckBox Tac;
		private System.Windows.Forms.CheckBox Voc;
		private System.Windows.Forms.CheckBox Lag;
		private System.Windows.Forms.CheckBox NoSpeedRamping;
		private System.Windows.Forms.CheckBox SixAxis;
		private System.Windows.Forms.CheckBox SixAxisMinimizeTilt;
		private System.Windows.Forms.CheckBox SixAxisToCenter;
		private System.Windows.Forms.CheckBox SixAxisAutomaticRotation;
		private System.Windows.Forms.Label label115;
		private DALVEREX.DORROTRA.UniEdit SixAxisRotationIndex;
		private System.Windows.Forms.Label MinMaxTilt;
		private System.Windows.Forms.Label MinMaxZ;
		private System.Windows.Forms.Label MinMaxEng;
	}
}
