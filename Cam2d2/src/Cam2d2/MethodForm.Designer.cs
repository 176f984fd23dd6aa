namespace Cam2d2
{
    partial class MethodForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MethodForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.ReportIncludePartDetails = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.OutputMakeBackupI = new System.Windows.Forms.ComboBox();
            this.button4 = new System.Windows.Forms.Button();
            this.OutputBackupFolder = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.OutputDefaultFolder = new System.Windows.Forms.TextBox();
            this.OutputUseFixedFolder = new System.Windows.Forms.CheckBox();
            this.label40 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.TAC = new System.Windows.Forms.ComboBox();
            this.label86 = new System.Windows.Forms.Label();
            this.CuttingPneumatic = new System.Windows.Forms.ComboBox();
            this.label67 = new System.Windows.Forms.Label();
            this.label68 = new System.Windows.Forms.Label();
            this.CuttingLiftZParts = new System.Windows.Forms.ComboBox();
            this.label54 = new System.Windows.Forms.Label();
            this.label63 = new System.Windows.Forms.Label();
            this.CuttingLiftZ = new System.Windows.Forms.ComboBox();
            this.PiercingBySheet = new System.Windows.Forms.RadioButton();
            this.PiercingByTool = new System.Windows.Forms.RadioButton();
            this.label85 = new System.Windows.Forms.Label();
            this.PiercingByPart = new System.Windows.Forms.RadioButton();
            this.PiercingPneumatic = new System.Windows.Forms.ComboBox();
            this.PiercingByStart = new System.Windows.Forms.RadioButton();
            this.PiercingPriority = new System.Windows.Forms.NumericUpDown();
            this.label53 = new System.Windows.Forms.Label();
            this.PiercingLiftZ = new System.Windows.Forms.ComboBox();
            this.label60 = new System.Windows.Forms.Label();
            this.label64 = new System.Windows.Forms.Label();
            this.label84 = new System.Windows.Forms.Label();
            this.MarkingPneumatic = new System.Windows.Forms.ComboBox();
            this.label65 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.MarkingLiftZ = new System.Windows.Forms.ComboBox();
            this.label52 = new System.Windows.Forms.Label();
            this.MarkingPriority = new System.Windows.Forms.NumericUpDown();
            this.MarkingByStart = new System.Windows.Forms.RadioButton();
            this.MarkingByPart = new System.Windows.Forms.RadioButton();
            this.MarkingByTool = new System.Windows.Forms.RadioButton();
            this.MarkingBySheet = new System.Windows.Forms.RadioButton();
            this.label23 = new System.Windows.Forms.Label();
            this.label83 = new System.Windows.Forms.Label();
            this.DrillPneumatic = new System.Windows.Forms.ComboBox();
            this.label76 = new System.Windows.Forms.Label();
            this.label77 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.DrillLiftZ = new System.Windows.Forms.ComboBox();
            this.label37 = new System.Windows.Forms.Label();
            this.DrillingPriority = new System.Windows.Forms.NumericUpDown();
            this.label46 = new System.Windows.Forms.Label();
            this.DrillByStart = new System.Windows.Forms.RadioButton();
            this.DrillByPart = new System.Windows.Forms.RadioButton();
            this.DrillByTool = new System.Windows.Forms.RadioButton();
            this.DrillBySheet = new System.Windows.Forms.RadioButton();
            this.label22 = new System.Windows.Forms.Label();
            this.UseParking = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.SkipToolInit = new System.Windows.Forms.ComboBox();
            this.label61 = new System.Windows.Forms.Label();
            this.StopAfterFirstCut = new System.Windows.Forms.ComboBox();
            this.label35 = new System.Windows.Forms.Label();
            this.StopAfterFirstPart = new System.Windows.Forms.ComboBox();
            this.label82 = new System.Windows.Forms.Label();
            this.ZAxisOptions = new System.Windows.Forms.ComboBox();
            this.label81 = new System.Windows.Forms.Label();
            this.label80 = new System.Windows.Forms.Label();
            this.ZAxisPeriodical = new System.Windows.Forms.ComboBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ShowInSimulation = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.IgnoreSheets = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.MeasureType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label74 = new System.Windows.Forms.Label();
            this.CheckPartDistance = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.DefaultZeroCorner = new System.Windows.Forms.ComboBox();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.label130 = new System.Windows.Forms.Label();
            this.ShowOptions = new System.Windows.Forms.CheckBox();
            this.label75 = new System.Windows.Forms.Label();
            this.SkipPressureInit = new System.Windows.Forms.ComboBox();
            this.StartPumpAutomatically = new System.Windows.Forms.ComboBox();
            this.label72 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.SerialProduction = new System.Windows.Forms.ComboBox();
            this.StopPumpAutomatically = new System.Windows.Forms.ComboBox();
            this.label31 = new System.Windows.Forms.Label();
            this.SkipPressureChanges = new System.Windows.Forms.ComboBox();
            this.label70 = new System.Windows.Forms.Label();
            this.label69 = new System.Windows.Forms.Label();
            this.SkipAbrasiveFlowChanges = new System.Windows.Forms.ComboBox();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.label34 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.DrillSensoringMode = new System.Windows.Forms.ComboBox();
            this.DrillingSortPos = new System.Windows.Forms.CheckBox();
            this.tabPage11 = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.MarkingInkjet = new System.Windows.Forms.ComboBox();
            this.tabPage12 = new System.Windows.Forms.TabPage();
            this.tabPage13 = new System.Windows.Forms.TabPage();
            this.EndOfCut = new System.Windows.Forms.ComboBox();
            this.label32 = new System.Windows.Forms.Label();
            this.ZPiercingUse = new System.Windows.Forms.ComboBox();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.TiltForward = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.LAG = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.VOC = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.PiercingAlways = new System.Windows.Forms.ComboBox();
            this.label79 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tabPage14 = new System.Windows.Forms.TabPage();
            this.SkipWarning = new System.Windows.Forms.CheckBox();
            this.SendToIGEMSCNC = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.AddComments = new System.Windows.Forms.ComboBox();
            this.label55 = new System.Windows.Forms.Label();
            this.ViewOutputFile = new System.Windows.Forms.ComboBox();
            this.label56 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.CostReportSaveLocally = new System.Windows.Forms.CheckBox();
            this.label27 = new System.Windows.Forms.Label();
            this.button10 = new System.Windows.Forms.Button();
            this.CostTemplate = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.ReportPrintCostBox = new System.Windows.Forms.ComboBox();
            this.ReportCreateAutomaticallyCost = new System.Windows.Forms.CheckBox();
            this.button8 = new System.Windows.Forms.Button();
            this.SameAsNCCost = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.ReportCreatePDFCost = new System.Windows.Forms.RadioButton();
            this.ReportMakeBackupCost = new System.Windows.Forms.CheckBox();
            this.ReportFolderCost = new System.Windows.Forms.TextBox();
            this.button7 = new System.Windows.Forms.Button();
            this.ReportBackupFolderCost = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.ReportCreateDOCCost = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.PostReportSaveLocally = new System.Windows.Forms.CheckBox();
            this.label26 = new System.Windows.Forms.Label();
            this.button9 = new System.Windows.Forms.Button();
            this.PostTemplate = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.ReportPrintBox = new System.Windows.Forms.ComboBox();
            this.ReportCreateAutomatically = new System.Windows.Forms.CheckBox();
            this.button6 = new System.Windows.Forms.Button();
            this.label42 = new System.Windows.Forms.Label();
            this.ReportCreatePDF = new System.Windows.Forms.RadioButton();
            this.ReportCreateDOC = new System.Windows.Forms.RadioButton();
            this.label43 = new System.Windows.Forms.Label();
            this.button5 = new System.Windows.Forms.Button();
            this.ReportMakeBackup = new System.Windows.Forms.CheckBox();
            this.SameAsNC = new System.Windows.Forms.CheckBox();
            this.ReportFolder = new System.Windows.Forms.TextBox();
            this.ReportBackupFolder = new System.Windows.Forms.TextBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.FlatZoneRadius = new DALVEREX.DORROTRA.UniEdit();
            this.ZAutoDist = new DALVEREX.DORROTRA.UniEdit();
            this.ZMeasureDistBevel = new DALVEREX.DORROTRA.UniEdit();
            this.ZMeasureDist = new DALVEREX.DORROTRA.UniEdit();
            this.ZAxisSensoringDistance = new DALVEREX.DORROTRA.UniEdit();
            this.ZAxisStandOff = new DALVEREX.DORROTRA.UniEdit();
            this.ProductionTime = new DALVEREX.DORROTRA.UniEdit();
            this.ParkingY = new DALVEREX.DORROTRA.UniEdit();
            this.ParkingX = new DALVEREX.DORROTRA.UniEdit();
            this.DrillFlatZoneRadius = new DALVEREX.DORROTRA.UniEdit();
            this.DrillZOffset = new DALVEREX.DORROTRA.UniEdit();
            this.DrillDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.DrillXOffset = new DALVEREX.DORROTRA.UniEdit();
            this.DrillYOffset = new DALVEREX.DORROTRA.UniEdit();
            this.DrillLiftHeight = new DALVEREX.DORROTRA.UniEdit();
            this.MarkingLiftHeight = new DALVEREX.DORROTRA.UniEdit();
            this.PiercingLiftHeight = new DALVEREX.DORROTRA.UniEdit();
            this.ZPiercingDist = new DALVEREX.DORROTRA.UniEdit();
            this.ServiceY = new DALVEREX.DORROTRA.UniEdit();
            this.ServiceX = new DALVEREX.DORROTRA.UniEdit();
            this.MachineCost = new DALVEREX.DORROTRA.UniEdit();
            this.AWJAbrasiveCost = new DALVEREX.DORROTRA.UniEdit();
            this.AWJCostPerTool = new DALVEREX.DORROTRA.UniEdit();
            this.CuttingLiftHeightParts = new DALVEREX.DORROTRA.UniEdit();
            this.CuttingLiftHeight = new DALVEREX.DORROTRA.UniEdit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PiercingPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MarkingPriority)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DrillingPriority)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage9.SuspendLayout();
            this.tabPage10.SuspendLayout();
            this.tabPage11.SuspendLayout();
            this.tabPage12.SuspendLayout();
            this.tabPage13.SuspendLayout();
            this.tabPage14.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ReportIncludePartDetails
            // 
            resources.ApplyResources(this.ReportIncludePartDetails, "ReportIncludePartDetails");
            this.ReportIncludePartDetails.Name = "ReportIncludePartDetails";
            this.ReportIncludePartDetails.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // OutputMakeBackupI
            // 
            this.OutputMakeBackupI.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OutputMakeBackupI.FormattingEnabled = true;
            this.OutputMakeBackupI.Items.AddRange(new object[] {
            resources.GetString("OutputMakeBackupI.Items"),
            resources.GetString("OutputMakeBackupI.Items1"),
            resources.GetString("OutputMakeBackupI.Items2"),
            resources.GetString("OutputMakeBackupI.Items3")});
            resources.ApplyResources(this.OutputMakeBackupI, "OutputMakeBackupI");
            this.OutputMakeBackupI.Name = "OutputMakeBackupI";
            this.OutputMakeBackupI.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // OutputBackupFolder
            // 
            resources.ApplyResources(this.OutputBackupFolder, "OutputBackupFolder");
            this.OutputBackupFolder.Name = "OutputBackupFolder";
            this.OutputBackupFolder.ReadOnly = true;
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // OutputDefaultFolder
            // 
            resources.ApplyResources(this.OutputDefaultFolder, "OutputDefaultFolder");
            this.OutputDefaultFolder.Name = "OutputDefaultFolder";
            this.OutputDefaultFolder.ReadOnly = true;
            // 
            // OutputUseFixedFolder
            // 
            resources.ApplyResources(this.OutputUseFixedFolder, "OutputUseFixedFolder");
            this.OutputUseFixedFolder.Name = "OutputUseFixedFolder";
            this.OutputUseFixedFolder.UseVisualStyleBackColor = true;
            this.OutputUseFixedFolder.CheckStateChanged += new System.EventHandler(this.OutputUseFixedFolder_CheckStateChanged);
            // 
            // label40
            // 
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // TAC
            // 
            this.TAC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TAC.FormattingEnabled = true;
            this.TAC.Items.AddRange(new object[] {
            resources.GetString("TAC.Items"),
            resources.GetString("TAC.Items1"),
            resources.GetString("TAC.Items2"),
            resources.GetString("TAC.Items3")});
            resources.ApplyResources(this.TAC, "TAC");
            this.TAC.Name = "TAC";
            // 
            // label86
            // 
            resources.ApplyResources(this.label86, "label86");
            this.label86.Name = "label86";
            // 
            // CuttingPneumatic
            // 
            this.CuttingPneumatic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CuttingPneumatic.FormattingEnabled = true;
            this.CuttingPneumatic.Items.AddRange(new object[] {
            resources.GetString("CuttingPneumatic.Items"),
            resources.GetString("CuttingPneumatic.Items1"),
            resources.GetString("CuttingPneumatic.Items2"),
            resources.GetString("CuttingPneumatic.Items3")});
            resources.ApplyResources(this.CuttingPneumatic, "CuttingPneumatic");
            this.CuttingPneumatic.Name = "CuttingPneumatic";
            // 
            // label67
            // 
            resources.ApplyResources(this.label67, "label67");
            this.label67.Name = "label67";
            // 
            // label68
            // 
            resources.ApplyResources(this.label68, "label68");
            this.label68.Name = "label68";
            // 
            // CuttingLiftZParts
            // 
            this.CuttingLiftZParts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CuttingLiftZParts.FormattingEnabled = true;
            this.CuttingLiftZParts.Items.AddRange(new object[] {
            resources.GetString("CuttingLiftZParts.Items"),
            resources.GetString("CuttingLiftZParts.Items1"),
            resources.GetString("CuttingLiftZParts.Items2"),
            resources.GetString("CuttingLiftZParts.Items3")});
            resources.ApplyResources(this.CuttingLiftZParts, "CuttingLiftZParts");
            this.CuttingLiftZParts.Name = "CuttingLiftZParts";
            // 
            // label54
            // 
            resources.ApplyResources(this.label54, "label54");
            this.label54.Name = "label54";
            // 
            // label63
            // 
            resources.ApplyResources(this.label63, "label63");
            this.label63.Name = "label63";
            // 
            // CuttingLiftZ
            // 
            this.CuttingLiftZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CuttingLiftZ.FormattingEnabled = true;
            this.CuttingLiftZ.Items.AddRange(new object[] {
            resources.GetString("CuttingLiftZ.Items"),
            resources.GetString("CuttingLiftZ.Items1"),
            resources.GetString("CuttingLiftZ.Items2"),
            resources.GetString("CuttingLiftZ.Items3")});
            resources.ApplyResources(this.CuttingLiftZ, "CuttingLiftZ");
            this.CuttingLiftZ.Name = "CuttingLiftZ";
            // 
            // PiercingBySheet
            // 
            resources.ApplyResources(this.PiercingBySheet, "PiercingBySheet");
            this.PiercingBySheet.Checked = true;
            this.PiercingBySheet.Name = "PiercingBySheet";
            this.PiercingBySheet.TabStop = true;
            this.PiercingBySheet.UseVisualStyleBackColor = true;
            // 
            // PiercingByTool
            // 
            resources.ApplyResources(this.PiercingByTool, "PiercingByTool");
            this.PiercingByTool.Name = "PiercingByTool";
            this.PiercingByTool.UseVisualStyleBackColor = true;
            // 
            // label85
            // 
            resources.ApplyResources(this.label85, "label85");
            this.label85.Name = "label85";
            this.label85.Click += new System.EventHandler(this.label85_Click);
            // 
            // PiercingByPart
            // 
            resources.ApplyResources(this.PiercingByPart, "PiercingByPart");
            this.PiercingByPart.Name = "PiercingByPart";
            this.PiercingByPart.UseVisualStyleBackColor = true;
            // 
            // PiercingPneumatic
            // 
            this.PiercingPneumatic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PiercingPneumatic.FormattingEnabled = true;
            this.PiercingPneumatic.Items.AddRange(new object[] {
            resources.GetString("PiercingPneumatic.Items"),
            resources.GetString("PiercingPneumatic.Items1"),
            resources.GetString("PiercingPneumatic.Items2"),
            resources.GetString("PiercingPneumatic.Items3")});
            resources.ApplyResources(this.PiercingPneumatic, "PiercingPneumatic");
            this.PiercingPneumatic.Name = "PiercingPneumatic";
            this.PiercingPneumatic.SelectedIndexChanged += new System.EventHandler(this.PiercingPneumatic_SelectedIndexChanged);
            // 
            // PiercingByStart
            // 
            resources.ApplyResources(this.PiercingByStart, "PiercingByStart");
            this.PiercingByStart.Name = "PiercingByStart";
            this.PiercingByStart.UseVisualStyleBackColor = true;
            this.PiercingByStart.CheckedChanged += new System.EventHandler(this.DrillByStart_CheckedChanged);
            // 
            // PiercingPriority
            // 
            resources.ApplyResources(this.PiercingPriority, "PiercingPriority");
            this.PiercingPriority.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.PiercingPriority.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.PiercingPriority.Name = "PiercingPriority";
            this.PiercingPriority.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label53
            // 
            resources.ApplyResources(this.label53, "label53");
            this.label53.Name = "label53";
            // 
            // PiercingLiftZ
            // 
            this.PiercingLiftZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PiercingLiftZ.FormattingEnabled = true;
            this.PiercingLiftZ.Items.AddRange(new object[] {
            resources.GetString("PiercingLiftZ.Items"),
            resources.GetString("PiercingLiftZ.Items1"),
            resources.GetString("PiercingLiftZ.Items2"),
            resources.GetString("PiercingLiftZ.Items3")});
            resources.ApplyResources(this.PiercingLiftZ, "PiercingLiftZ");
            this.PiercingLiftZ.Name = "PiercingLiftZ";
            this.PiercingLiftZ.SelectedIndexChanged += new System.EventHandler(this.PiercingLiftZ_SelectedIndexChanged);
            // 
            // label60
            // 
            resources.ApplyResources(this.label60, "label60");
            this.label60.Name = "label60";
            this.label60.Click += new System.EventHandler(this.label60_Click);
            // 
            // label64
            // 
            resources.ApplyResources(this.label64, "label64");
            this.label64.Name = "label64";
            this.label64.Click += new System.EventHandler(this.label64_Click);
            // 
            // label84
            // 
            resources.ApplyResources(this.label84, "label84");
            this.label84.Name = "label84";
            // 
            // MarkingPneumatic
            // 
            this.MarkingPneumatic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MarkingPneumatic.FormattingEnabled = true;
            this.MarkingPneumatic.Items.AddRange(new object[] {
            resources.GetString("MarkingPneumatic.Items"),
            resources.GetString("MarkingPneumatic.Items1"),
            resources.GetString("MarkingPneumatic.Items2"),
            resources.GetString("MarkingPneumatic.Items3")});
            resources.ApplyResources(this.MarkingPneumatic, "MarkingPneumatic");
            this.MarkingPneumatic.Name = "MarkingPneumatic";
            // 
            // label65
            // 
            resources.ApplyResources(this.label65, "label65");
            this.label65.Name = "label65";
            // 
            // label59
            // 
            resources.ApplyResources(this.label59, "label59");
            this.label59.Name = "label59";
            // 
            // MarkingLiftZ
            // 
            this.MarkingLiftZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MarkingLiftZ.FormattingEnabled = true;
            this.MarkingLiftZ.Items.AddRange(new object[] {
            resources.GetString("MarkingLiftZ.Items"),
            resources.GetString("MarkingLiftZ.Items1"),
            resources.GetString("MarkingLiftZ.Items2"),
            resources.GetString("MarkingLiftZ.Items3")});
            resources.ApplyResources(this.MarkingLiftZ, "MarkingLiftZ");
            this.MarkingLiftZ.Name = "MarkingLiftZ";
            // 
            // label52
            // 
            resources.ApplyResources(this.label52, "label52");
            this.label52.Name = "label52";
            // 
            // MarkingPriority
            // 
            resources.ApplyResources(this.MarkingPriority, "MarkingPriority");
            this.MarkingPriority.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.MarkingPriority.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MarkingPriority.Name = "MarkingPriority";
            this.MarkingPriority.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // MarkingByStart
            // 
            resources.ApplyResources(this.MarkingByStart, "MarkingByStart");
            this.MarkingByStart.Name = "MarkingByStart";
            this.MarkingByStart.UseVisualStyleBackColor = true;
            this.MarkingByStart.CheckedChanged += new System.EventHandler(this.DrillByStart_CheckedChanged);
            // 
            // MarkingByPart
            // 
            resources.ApplyResources(this.MarkingByPart, "MarkingByPart");
            this.MarkingByPart.Name = "MarkingByPart";
            this.MarkingByPart.UseVisualStyleBackColor = true;
            // 
            // MarkingByTool
            // 
            resources.ApplyResources(this.MarkingByTool, "MarkingByTool");
            this.MarkingByTool.Name = "MarkingByTool";
            this.MarkingByTool.UseVisualStyleBackColor = true;
            // 
            // MarkingBySheet
            // 
            resources.ApplyResources(this.MarkingBySheet, "MarkingBySheet");
            this.MarkingBySheet.Checked = true;
            this.MarkingBySheet.Name = "MarkingBySheet";
            this.MarkingBySheet.TabStop = true;
            this.MarkingBySheet.UseVisualStyleBackColor = true;
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label83
            // 
            resources.ApplyResources(this.label83, "label83");
            this.label83.Name = "label83";
            // 
            // DrillPneumatic
            // 
            this.DrillPneumatic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DrillPneumatic.FormattingEnabled = true;
            this.DrillPneumatic.Items.AddRange(new object[] {
            resources.GetString("DrillPneumatic.Items"),
            resources.GetString("DrillPneumatic.Items1"),
            resources.GetString("DrillPneumatic.Items2"),
            resources.GetString("DrillPneumatic.Items3")});
            resources.ApplyResources(this.DrillPneumatic, "DrillPneumatic");
            this.DrillPneumatic.Name = "DrillPneumatic";
            // 
            // label76
            // 
            resources.ApplyResources(this.label76, "label76");
            this.label76.Name = "label76";
            // 
            // label77
            // 
            resources.ApplyResources(this.label77, "label77");
            this.label77.Name = "label77";
            // 
            // label66
            // 
            resources.ApplyResources(this.label66, "label66");
            this.label66.Name = "label66";
            // 
            // label57
            // 
            resources.ApplyResources(this.label57, "label57");
            this.label57.Name = "label57";
            // 
            // DrillLiftZ
            // 
            this.DrillLiftZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DrillLiftZ.FormattingEnabled = true;
            this.DrillLiftZ.Items.AddRange(new object[] {
            resources.GetString("DrillLiftZ.Items"),
            resources.GetString("DrillLiftZ.Items1"),
            resources.GetString("DrillLiftZ.Items2"),
            resources.GetString("DrillLiftZ.Items3")});
            resources.ApplyResources(this.DrillLiftZ, "DrillLiftZ");
            this.DrillLiftZ.Name = "DrillLiftZ";
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // DrillingPriority
            // 
            resources.ApplyResources(this.DrillingPriority, "DrillingPriority");
            this.DrillingPriority.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.DrillingPriority.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.DrillingPriority.Name = "DrillingPriority";
            this.DrillingPriority.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            // 
            // DrillByStart
            // 
            resources.ApplyResources(this.DrillByStart, "DrillByStart");
            this.DrillByStart.Name = "DrillByStart";
            this.DrillByStart.UseVisualStyleBackColor = true;
            this.DrillByStart.CheckedChanged += new System.EventHandler(this.DrillByStart_CheckedChanged);
            // 
            // DrillByPart
            // 
            resources.ApplyResources(this.DrillByPart, "DrillByPart");
            this.DrillByPart.Name = "DrillByPart";
            this.DrillByPart.UseVisualStyleBackColor = true;
            // 
            // DrillByTool
            // 
            resources.ApplyResources(this.DrillByTool, "DrillByTool");
            this.DrillByTool.Name = "DrillByTool";
            this.DrillByTool.UseVisualStyleBackColor = true;
            // 
            // DrillBySheet
            // 
            resources.ApplyResources(this.DrillBySheet, "DrillBySheet");
            this.DrillBySheet.Checked = true;
            this.DrillBySheet.Name = "DrillBySheet";
            this.DrillBySheet.TabStop = true;
            this.DrillBySheet.UseVisualStyleBackColor = true;
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // UseParking
            // 
            this.UseParking.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UseParking.FormattingEnabled = true;
            this.UseParking.Items.AddRange(new object[] {
            resources.GetString("UseParking.Items"),
            resources.GetString("UseParking.Items1"),
            resources.GetString("UseParking.Items2"),
            resources.GetString("UseParking.Items3")});
            resources.ApplyResources(this.UseParking, "UseParking");
            this.UseParking.Name = "UseParking";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label71
            // 
            resources.ApplyResources(this.label71, "label71");
            this.label71.Name = "label71";
            // 
            // SkipToolInit
            // 
            this.SkipToolInit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SkipToolInit.FormattingEnabled = true;
            this.SkipToolInit.Items.AddRange(new object[] {
            resources.GetString("SkipToolInit.Items"),
            resources.GetString("SkipToolInit.Items1"),
            resources.GetString("SkipToolInit.Items2"),
            resources.GetString("SkipToolInit.Items3")});
            resources.ApplyResources(this.SkipToolInit, "SkipToolInit");
            this.SkipToolInit.Name = "SkipToolInit";
            // 
            // label61
            // 
            resources.ApplyResources(this.label61, "label61");
            this.label61.Name = "label61";
            // 
            // StopAfterFirstCut
            // 
            this.StopAfterFirstCut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StopAfterFirstCut.FormattingEnabled = true;
            this.StopAfterFirstCut.Items.AddRange(new object[] {
            resources.GetString("StopAfterFirstCut.Items"),
            resources.GetString("StopAfterFirstCut.Items1"),
            resources.GetString("StopAfterFirstCut.Items2"),
            resources.GetString("StopAfterFirstCut.Items3")});
            resources.ApplyResources(this.StopAfterFirstCut, "StopAfterFirstCut");
            this.StopAfterFirstCut.Name = "StopAfterFirstCut";
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // StopAfterFirstPart
            // 
            this.StopAfterFirstPart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StopAfterFirstPart.FormattingEnabled = true;
            this.StopAfterFirstPart.Items.AddRange(new object[] {
            resources.GetString("StopAfterFirstPart.Items"),
            resources.GetString("StopAfterFirstPart.Items1"),
            resources.GetString("StopAfterFirstPart.Items2"),
            resources.GetString("StopAfterFirstPart.Items3")});
            resources.ApplyResources(this.StopAfterFirstPart, "StopAfterFirstPart");
            this.StopAfterFirstPart.Name = "StopAfterFirstPart";
            // 
            // label82
            // 
            resources.ApplyResources(this.label82, "label82");
            this.label82.Name = "label82";
            // 
            // ZAxisOptions
            // 
            this.ZAxisOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ZAxisOptions.FormattingEnabled = true;
            resources.ApplyResources(this.ZAxisOptions, "ZAxisOptions");
            this.ZAxisOptions.Name = "ZAxisOptions";
            this.ZAxisOptions.SelectedIndexChanged += new System.EventHandler(this.ZAxisOptions_SelectedIndexChanged);
            // 
            // label81
            // 
            resources.ApplyResources(this.label81, "label81");
            this.label81.Name = "label81";
            // 
            // label80
            // 
            resources.ApplyResources(this.label80, "label80");
            this.label80.Name = "label80";
            // 
            // ZAxisPeriodical
            // 
            this.ZAxisPeriodical.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ZAxisPeriodical.FormattingEnabled = true;
            this.ZAxisPeriodical.Items.AddRange(new object[] {
            resources.GetString("ZAxisPeriodical.Items"),
            resources.GetString("ZAxisPeriodical.Items1"),
            resources.GetString("ZAxisPeriodical.Items2"),
            resources.GetString("ZAxisPeriodical.Items3")});
            resources.ApplyResources(this.ZAxisPeriodical, "ZAxisPeriodical");
            this.ZAxisPeriodical.Name = "ZAxisPeriodical";
            this.ZAxisPeriodical.SelectedIndexChanged += new System.EventHandler(this.ZAxisConstantSensoring_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage9);
            this.tabControl1.Controls.Add(this.tabPage10);
            this.tabControl1.Controls.Add(this.tabPage11);
            this.tabControl1.Controls.Add(this.tabPage12);
            this.tabControl1.Controls.Add(this.tabPage13);
            this.tabControl1.Controls.Add(this.tabPage14);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage1.Controls.Add(this.ShowInSimulation);
            this.tabPage1.Controls.Add(this.FlatZoneRadius);
            this.tabPage1.Controls.Add(this.label18);
            this.tabPage1.Controls.Add(this.IgnoreSheets);
            this.tabPage1.Controls.Add(this.ZAutoDist);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.CheckPartDistance);
            this.tabPage1.Controls.Add(this.label25);
            this.tabPage1.Controls.Add(this.DefaultZeroCorner);
            this.tabPage1.Controls.Add(this.label81);
            this.tabPage1.Controls.Add(this.ZAxisSensoringDistance);
            this.tabPage1.Controls.Add(this.ZAxisStandOff);
            this.tabPage1.Controls.Add(this.ZAxisPeriodical);
            this.tabPage1.Controls.Add(this.label82);
            this.tabPage1.Controls.Add(this.label80);
            this.tabPage1.Controls.Add(this.ZAxisOptions);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Tag = StringResources.HELP_ZAXIS;
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ShowInSimulation
            // 
            resources.ApplyResources(this.ShowInSimulation, "ShowInSimulation");
            this.ShowInSimulation.Name = "ShowInSimulation";
            this.ShowInSimulation.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // IgnoreSheets
            // 
            resources.ApplyResources(this.IgnoreSheets, "IgnoreSheets");
            this.IgnoreSheets.Name = "IgnoreSheets";
            this.IgnoreSheets.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.MeasureType);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.ZMeasureDistBevel);
            this.groupBox1.Controls.Add(this.ZMeasureDist);
            this.groupBox1.Controls.Add(this.label74);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // MeasureType
            // 
            this.MeasureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MeasureType.FormattingEnabled = true;
            this.MeasureType.Items.AddRange(new object[] {
            resources.GetString("MeasureType.Items"),
            resources.GetString("MeasureType.Items1"),
            resources.GetString("MeasureType.Items2")});
            resources.ApplyResources(this.MeasureType, "MeasureType");
            this.MeasureType.Name = "MeasureType";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label74
            // 
            resources.ApplyResources(this.label74, "label74");
            this.label74.Name = "label74";
            // 
            // CheckPartDistance
            // 
            resources.ApplyResources(this.CheckPartDistance, "CheckPartDistance");
            this.CheckPartDistance.Name = "CheckPartDistance";
            this.CheckPartDistance.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // DefaultZeroCorner
            // 
            this.DefaultZeroCorner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DefaultZeroCorner.FormattingEnabled = true;
            this.DefaultZeroCorner.Items.AddRange(new object[] {
            resources.GetString("DefaultZeroCorner.Items"),
            resources.GetString("DefaultZeroCorner.Items1"),
            resources.GetString("DefaultZeroCorner.Items2"),
            resources.GetString("DefaultZeroCorner.Items3"),
            resources.GetString("DefaultZeroCorner.Items4")});
            resources.ApplyResources(this.DefaultZeroCorner, "DefaultZeroCorner");
            this.DefaultZeroCorner.Name = "DefaultZeroCorner";
            // 
            // tabPage9
            // 
            resources.ApplyResources(this.tabPage9, "tabPage9");
            this.tabPage9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage9.Controls.Add(this.label130);
            this.tabPage9.Controls.Add(this.ShowOptions);
            this.tabPage9.Controls.Add(this.label75);
            this.tabPage9.Controls.Add(this.SkipPressureInit);
            this.tabPage9.Controls.Add(this.StartPumpAutomatically);
            this.tabPage9.Controls.Add(this.label72);
            this.tabPage9.Controls.Add(this.label30);
            this.tabPage9.Controls.Add(this.SerialProduction);
            this.tabPage9.Controls.Add(this.StopPumpAutomatically);
            this.tabPage9.Controls.Add(this.label31);
            this.tabPage9.Controls.Add(this.SkipPressureChanges);
            this.tabPage9.Controls.Add(this.label70);
            this.tabPage9.Controls.Add(this.label69);
            this.tabPage9.Controls.Add(this.SkipAbrasiveFlowChanges);
            this.tabPage9.Controls.Add(this.label22);
            this.tabPage9.Controls.Add(this.UseParking);
            this.tabPage9.Controls.Add(this.StopAfterFirstPart);
            this.tabPage9.Controls.Add(this.label35);
            this.tabPage9.Controls.Add(this.label17);
            this.tabPage9.Controls.Add(this.label15);
            this.tabPage9.Controls.Add(this.StopAfterFirstCut);
            this.tabPage9.Controls.Add(this.label71);
            this.tabPage9.Controls.Add(this.label61);
            this.tabPage9.Controls.Add(this.SkipToolInit);
            this.tabPage9.Controls.Add(this.ProductionTime);
            this.tabPage9.Controls.Add(this.ParkingY);
            this.tabPage9.Controls.Add(this.ParkingX);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Tag = StringResources.HELP_GENERAL;
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // label130
            // 
            resources.ApplyResources(this.label130, "label130");
            this.label130.Name = "label130";
            // 
            // ShowOptions
            // 
            resources.ApplyResources(this.ShowOptions, "ShowOptions");
            this.ShowOptions.Name = "ShowOptions";
            this.ShowOptions.UseVisualStyleBackColor = true;
            // 
            // label75
            // 
            resources.ApplyResources(this.label75, "label75");
            this.label75.Name = "label75";
            // 
            // SkipPressureInit
            // 
            this.SkipPressureInit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SkipPressureInit.FormattingEnabled = true;
            this.SkipPressureInit.Items.AddRange(new object[] {
            resources.GetString("SkipPressureInit.Items"),
            resources.GetString("SkipPressureInit.Items1"),
            resources.GetString("SkipPressureInit.Items2"),
            resources.GetString("SkipPressureInit.Items3")});
            resources.ApplyResources(this.SkipPressureInit, "SkipPressureInit");
            this.SkipPressureInit.Name = "SkipPressureInit";
            // 
            // StartPumpAutomatically
            // 
            this.StartPumpAutomatically.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StartPumpAutomatically.FormattingEnabled = true;
            this.StartPumpAutomatically.Items.AddRange(new object[] {
            resources.GetString("StartPumpAutomatically.Items"),
            resources.GetString("StartPumpAutomatically.Items1"),
            resources.GetString("StartPumpAutomatically.Items2"),
            resources.GetString("StartPumpAutomatically.Items3")});
            resources.ApplyResources(this.StartPumpAutomatically, "StartPumpAutomatically");
            this.StartPumpAutomatically.Name = "StartPumpAutomatically";
            // 
            // label72
            // 
            resources.ApplyResources(this.label72, "label72");
            this.label72.Name = "label72";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // SerialProduction
            // 
            this.SerialProduction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SerialProduction.FormattingEnabled = true;
            this.SerialProduction.Items.AddRange(new object[] {
            resources.GetString("SerialProduction.Items"),
            resources.GetString("SerialProduction.Items1"),
            resources.GetString("SerialProduction.Items2"),
            resources.GetString("SerialProduction.Items3")});
            resources.ApplyResources(this.SerialProduction, "SerialProduction");
            this.SerialProduction.Name = "SerialProduction";
            // 
            // StopPumpAutomatically
            // 
            this.StopPumpAutomatically.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StopPumpAutomatically.FormattingEnabled = true;
            this.StopPumpAutomatically.Items.AddRange(new object[] {
            resources.GetString("StopPumpAutomatically.Items"),
            resources.GetString("StopPumpAutomatically.Items1"),
            resources.GetString("StopPumpAutomatically.Items2"),
            resources.GetString("StopPumpAutomatically.Items3")});
            resources.ApplyResources(this.StopPumpAutomatically, "StopPumpAutomatically");
            this.StopPumpAutomatically.Name = "StopPumpAutomatically";
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // SkipPressureChanges
            // 
            this.SkipPressureChanges.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SkipPressureChanges.FormattingEnabled = true;
            this.SkipPressureChanges.Items.AddRange(new object[] {
            resources.GetString("SkipPressureChanges.Items"),
            resources.GetString("SkipPressureChanges.Items1"),
            resources.GetString("SkipPressureChanges.Items2"),
            resources.GetString("SkipPressureChanges.Items3")});
            resources.ApplyResources(this.SkipPressureChanges, "SkipPressureChanges");
            this.SkipPressureChanges.Name = "SkipPressureChanges";
            // 
            // label70
            // 
            resources.ApplyResources(this.label70, "label70");
            this.label70.Name = "label70";
            // 
            // label69
            // 
            resources.ApplyResources(this.label69, "label69");
            this.label69.Name = "label69";
            // 
            // SkipAbrasiveFlowChanges
            // 
            this.SkipAbrasiveFlowChanges.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SkipAbrasiveFlowChanges.FormattingEnabled = true;
            this.SkipAbrasiveFlowChanges.Items.AddRange(new object[] {
            resources.GetString("SkipAbrasiveFlowChanges.Items"),
            resources.GetString("SkipAbrasiveFlowChanges.Items1"),
            resources.GetString("SkipAbrasiveFlowChanges.Items2"),
            resources.GetString("SkipAbrasiveFlowChanges.Items3")});
            resources.ApplyResources(this.SkipAbrasiveFlowChanges, "SkipAbrasiveFlowChanges");
            this.SkipAbrasiveFlowChanges.Name = "SkipAbrasiveFlowChanges";
            // 
            // tabPage10
            // 
            resources.ApplyResources(this.tabPage10, "tabPage10");
            this.tabPage10.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage10.Controls.Add(this.label34);
            this.tabPage10.Controls.Add(this.label33);
            this.tabPage10.Controls.Add(this.DrillSensoringMode);
            this.tabPage10.Controls.Add(this.DrillingSortPos);
            this.tabPage10.Controls.Add(this.label23);
            this.tabPage10.Controls.Add(this.DrillBySheet);
            this.tabPage10.Controls.Add(this.DrillByTool);
            this.tabPage10.Controls.Add(this.label83);
            this.tabPage10.Controls.Add(this.DrillByPart);
            this.tabPage10.Controls.Add(this.DrillPneumatic);
            this.tabPage10.Controls.Add(this.DrillByStart);
            this.tabPage10.Controls.Add(this.label76);
            this.tabPage10.Controls.Add(this.label46);
            this.tabPage10.Controls.Add(this.label77);
            this.tabPage10.Controls.Add(this.DrillingPriority);
            this.tabPage10.Controls.Add(this.label37);
            this.tabPage10.Controls.Add(this.DrillLiftZ);
            this.tabPage10.Controls.Add(this.label66);
            this.tabPage10.Controls.Add(this.label57);
            this.tabPage10.Controls.Add(this.DrillFlatZoneRadius);
            this.tabPage10.Controls.Add(this.DrillZOffset);
            this.tabPage10.Controls.Add(this.DrillDiameter);
            this.tabPage10.Controls.Add(this.DrillXOffset);
            this.tabPage10.Controls.Add(this.DrillYOffset);
            this.tabPage10.Controls.Add(this.DrillLiftHeight);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Tag = StringResources.HELP_DRILLING;
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // DrillSensoringMode
            // 
            this.DrillSensoringMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DrillSensoringMode.FormattingEnabled = true;
            this.DrillSensoringMode.Items.AddRange(new object[] {
            resources.GetString("DrillSensoringMode.Items"),
            resources.GetString("DrillSensoringMode.Items1")});
            resources.ApplyResources(this.DrillSensoringMode, "DrillSensoringMode");
            this.DrillSensoringMode.Name = "DrillSensoringMode";
            this.DrillSensoringMode.SelectedIndexChanged += new System.EventHandler(this.DrillSensoringMode_SelectedIndexChanged);
            // 
            // DrillingSortPos
            // 
            resources.ApplyResources(this.DrillingSortPos, "DrillingSortPos");
            this.DrillingSortPos.Name = "DrillingSortPos";
            this.DrillingSortPos.UseVisualStyleBackColor = true;
            // 
            // tabPage11
            // 
            resources.ApplyResources(this.tabPage11, "tabPage11");
            this.tabPage11.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage11.Controls.Add(this.label2);
            this.tabPage11.Controls.Add(this.MarkingInkjet);
            this.tabPage11.Controls.Add(this.label84);
            this.tabPage11.Controls.Add(this.MarkingBySheet);
            this.tabPage11.Controls.Add(this.MarkingPneumatic);
            this.tabPage11.Controls.Add(this.MarkingByTool);
            this.tabPage11.Controls.Add(this.MarkingByPart);
            this.tabPage11.Controls.Add(this.label65);
            this.tabPage11.Controls.Add(this.MarkingByStart);
            this.tabPage11.Controls.Add(this.label59);
            this.tabPage11.Controls.Add(this.MarkingPriority);
            this.tabPage11.Controls.Add(this.MarkingLiftZ);
            this.tabPage11.Controls.Add(this.label52);
            this.tabPage11.Controls.Add(this.MarkingLiftHeight);
            this.tabPage11.Name = "tabPage11";
            this.tabPage11.Tag = StringResources.HELP_MARKING;
            this.tabPage11.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // MarkingInkjet
            // 
            this.MarkingInkjet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MarkingInkjet.FormattingEnabled = true;
            this.MarkingInkjet.Items.AddRange(new object[] {
            resources.GetString("MarkingInkjet.Items"),
            resources.GetString("MarkingInkjet.Items1"),
            resources.GetString("MarkingInkjet.Items2"),
            resources.GetString("MarkingInkjet.Items3")});
            resources.ApplyResources(this.MarkingInkjet, "MarkingInkjet");
            this.MarkingInkjet.Name = "MarkingInkjet";
            // 
            // tabPage12
            // 
            resources.ApplyResources(this.tabPage12, "tabPage12");
            this.tabPage12.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage12.Controls.Add(this.PiercingBySheet);
            this.tabPage12.Controls.Add(this.PiercingByTool);
            this.tabPage12.Controls.Add(this.label64);
            this.tabPage12.Controls.Add(this.label85);
            this.tabPage12.Controls.Add(this.label60);
            this.tabPage12.Controls.Add(this.PiercingByPart);
            this.tabPage12.Controls.Add(this.PiercingLiftZ);
            this.tabPage12.Controls.Add(this.PiercingPneumatic);
            this.tabPage12.Controls.Add(this.label53);
            this.tabPage12.Controls.Add(this.PiercingByStart);
            this.tabPage12.Controls.Add(this.PiercingPriority);
            this.tabPage12.Controls.Add(this.PiercingLiftHeight);
            this.tabPage12.Name = "tabPage12";
            this.tabPage12.Tag = StringResources.HELP_PIERCING;
            this.tabPage12.UseVisualStyleBackColor = true;
            this.tabPage12.Click += new System.EventHandler(this.tabPage12_Click);
            // 
            // tabPage13
            // 
            resources.ApplyResources(this.tabPage13, "tabPage13");
            this.tabPage13.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage13.Controls.Add(this.EndOfCut);
            this.tabPage13.Controls.Add(this.label32);
            this.tabPage13.Controls.Add(this.ZPiercingUse);
            this.tabPage13.Controls.Add(this.label28);
            this.tabPage13.Controls.Add(this.label29);
            this.tabPage13.Controls.Add(this.ZPiercingDist);
            this.tabPage13.Controls.Add(this.TiltForward);
            this.tabPage13.Controls.Add(this.label10);
            this.tabPage13.Controls.Add(this.LAG);
            this.tabPage13.Controls.Add(this.label9);
            this.tabPage13.Controls.Add(this.VOC);
            this.tabPage13.Controls.Add(this.label19);
            this.tabPage13.Controls.Add(this.label21);
            this.tabPage13.Controls.Add(this.PiercingAlways);
            this.tabPage13.Controls.Add(this.label79);
            this.tabPage13.Controls.Add(this.label6);
            this.tabPage13.Controls.Add(this.label7);
            this.tabPage13.Controls.Add(this.label8);
            this.tabPage13.Controls.Add(this.label11);
            this.tabPage13.Controls.Add(this.TAC);
            this.tabPage13.Controls.Add(this.CuttingLiftZ);
            this.tabPage13.Controls.Add(this.label86);
            this.tabPage13.Controls.Add(this.label63);
            this.tabPage13.Controls.Add(this.CuttingPneumatic);
            this.tabPage13.Controls.Add(this.label54);
            this.tabPage13.Controls.Add(this.label67);
            this.tabPage13.Controls.Add(this.CuttingLiftZParts);
            this.tabPage13.Controls.Add(this.label68);
            this.tabPage13.Controls.Add(this.ServiceY);
            this.tabPage13.Controls.Add(this.ServiceX);
            this.tabPage13.Controls.Add(this.MachineCost);
            this.tabPage13.Controls.Add(this.AWJAbrasiveCost);
            this.tabPage13.Controls.Add(this.AWJCostPerTool);
            this.tabPage13.Controls.Add(this.CuttingLiftHeightParts);
            this.tabPage13.Controls.Add(this.CuttingLiftHeight);
            this.tabPage13.Name = "tabPage13";
            this.tabPage13.Tag = StringResources.HELP_CUTTING;
            this.tabPage13.UseVisualStyleBackColor = true;
            // 
            // EndOfCut
            // 
            this.EndOfCut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EndOfCut.FormattingEnabled = true;
            this.EndOfCut.Items.AddRange(new object[] {
            resources.GetString("EndOfCut.Items"),
            resources.GetString("EndOfCut.Items1")});
            resources.ApplyResources(this.EndOfCut, "EndOfCut");
            this.EndOfCut.Name = "EndOfCut";
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // ZPiercingUse
            // 
            this.ZPiercingUse.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ZPiercingUse.FormattingEnabled = true;
            this.ZPiercingUse.Items.AddRange(new object[] {
            resources.GetString("ZPiercingUse.Items"),
            resources.GetString("ZPiercingUse.Items1"),
            resources.GetString("ZPiercingUse.Items2"),
            resources.GetString("ZPiercingUse.Items3")});
            resources.ApplyResources(this.ZPiercingUse, "ZPiercingUse");
            this.ZPiercingUse.Name = "ZPiercingUse";
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // TiltForward
            // 
            resources.ApplyResources(this.TiltForward, "TiltForward");
            this.TiltForward.Name = "TiltForward";
            this.TiltForward.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // LAG
            // 
            this.LAG.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LAG.FormattingEnabled = true;
            this.LAG.Items.AddRange(new object[] {
            resources.GetString("LAG.Items"),
            resources.GetString("LAG.Items1"),
            resources.GetString("LAG.Items2"),
            resources.GetString("LAG.Items3")});
            resources.ApplyResources(this.LAG, "LAG");
            this.LAG.Name = "LAG";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // VOC
            // 
            this.VOC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VOC.FormattingEnabled = true;
            this.VOC.Items.AddRange(new object[] {
            resources.GetString("VOC.Items"),
            resources.GetString("VOC.Items1"),
            resources.GetString("VOC.Items2"),
            resources.GetString("VOC.Items3")});
            resources.ApplyResources(this.VOC, "VOC");
            this.VOC.Name = "VOC";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // PiercingAlways
            // 
            this.PiercingAlways.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PiercingAlways.FormattingEnabled = true;
            this.PiercingAlways.Items.AddRange(new object[] {
            resources.GetString("PiercingAlways.Items"),
            resources.GetString("PiercingAlways.Items1"),
            resources.GetString("PiercingAlways.Items2"),
            resources.GetString("PiercingAlways.Items3")});
            resources.ApplyResources(this.PiercingAlways, "PiercingAlways");
            this.PiercingAlways.Name = "PiercingAlways";
            // 
            // label79
            // 
            resources.ApplyResources(this.label79, "label79");
            this.label79.Name = "label79";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tabPage14
            // 
            resources.ApplyResources(this.tabPage14, "tabPage14");
            this.tabPage14.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage14.Controls.Add(this.SkipWarning);
            this.tabPage14.Controls.Add(this.SendToIGEMSCNC);
            this.tabPage14.Controls.Add(this.label12);
            this.tabPage14.Controls.Add(this.AddComments);
            this.tabPage14.Controls.Add(this.label55);
            this.tabPage14.Controls.Add(this.ViewOutputFile);
            this.tabPage14.Controls.Add(this.label56);
            this.tabPage14.Controls.Add(this.label13);
            this.tabPage14.Controls.Add(this.OutputUseFixedFolder);
            this.tabPage14.Controls.Add(this.OutputMakeBackupI);
            this.tabPage14.Controls.Add(this.label39);
            this.tabPage14.Controls.Add(this.button4);
            this.tabPage14.Controls.Add(this.label40);
            this.tabPage14.Controls.Add(this.OutputBackupFolder);
            this.tabPage14.Controls.Add(this.OutputDefaultFolder);
            this.tabPage14.Controls.Add(this.button3);
            this.tabPage14.Name = "tabPage14";
            this.tabPage14.Tag = StringResources.HELP_OUTPUT;
            this.tabPage14.UseVisualStyleBackColor = true;
            // 
            // SkipWarning
            // 
            resources.ApplyResources(this.SkipWarning, "SkipWarning");
            this.SkipWarning.Name = "SkipWarning";
            this.SkipWarning.UseVisualStyleBackColor = true;
            // 
            // SendToIGEMSCNC
            // 
            this.SendToIGEMSCNC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SendToIGEMSCNC.FormattingEnabled = true;
            this.SendToIGEMSCNC.Items.AddRange(new object[] {
            resources.GetString("SendToIGEMSCNC.Items"),
            resources.GetString("SendToIGEMSCNC.Items1"),
            resources.GetString("SendToIGEMSCNC.Items2"),
            resources.GetString("SendToIGEMSCNC.Items3")});
            resources.ApplyResources(this.SendToIGEMSCNC, "SendToIGEMSCNC");
            this.SendToIGEMSCNC.Name = "SendToIGEMSCNC";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // AddComments
            // 
            this.AddComments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AddComments.FormattingEnabled = true;
            this.AddComments.Items.AddRange(new object[] {
            resources.GetString("AddComments.Items"),
            resources.GetString("AddComments.Items1"),
            resources.GetString("AddComments.Items2"),
            resources.GetString("AddComments.Items3")});
            resources.ApplyResources(this.AddComments, "AddComments");
            this.AddComments.Name = "AddComments";
            // 
            // label55
            // 
            resources.ApplyResources(this.label55, "label55");
            this.label55.Name = "label55";
            // 
            // ViewOutputFile
            // 
            this.ViewOutputFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ViewOutputFile.FormattingEnabled = true;
            this.ViewOutputFile.Items.AddRange(new object[] {
            resources.GetString("ViewOutputFile.Items"),
            resources.GetString("ViewOutputFile.Items1"),
            resources.GetString("ViewOutputFile.Items2"),
            resources.GetString("ViewOutputFile.Items3")});
            resources.ApplyResources(this.ViewOutputFile, "ViewOutputFile");
            this.ViewOutputFile.Name = "ViewOutputFile";
            // 
            // label56
            // 
            resources.ApplyResources(this.label56, "label56");
            this.label56.Name = "label56";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Controls.Add(this.groupBox2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.CostReportSaveLocally);
            this.groupBox3.Controls.Add(this.label27);
            this.groupBox3.Controls.Add(this.button10);
            this.groupBox3.Controls.Add(this.CostTemplate);
            this.groupBox3.Controls.Add(this.label24);
            this.groupBox3.Controls.Add(this.ReportPrintCostBox);
            this.groupBox3.Controls.Add(this.ReportCreateAutomaticallyCost);
            this.groupBox3.Controls.Add(this.button8);
            this.groupBox3.Controls.Add(this.SameAsNCCost);
            this.groupBox3.Controls.Add(this.label16);
            this.groupBox3.Controls.Add(this.ReportCreatePDFCost);
            this.groupBox3.Controls.Add(this.ReportMakeBackupCost);
            this.groupBox3.Controls.Add(this.ReportFolderCost);
            this.groupBox3.Controls.Add(this.button7);
            this.groupBox3.Controls.Add(this.ReportBackupFolderCost);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.ReportCreateDOCCost);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // CostReportSaveLocally
            // 
            resources.ApplyResources(this.CostReportSaveLocally, "CostReportSaveLocally");
            this.CostReportSaveLocally.Name = "CostReportSaveLocally";
            this.CostReportSaveLocally.UseVisualStyleBackColor = true;
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // button10
            // 
            resources.ApplyResources(this.button10, "button10");
            this.button10.Name = "button10";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // CostTemplate
            // 
            resources.ApplyResources(this.CostTemplate, "CostTemplate");
            this.CostTemplate.Name = "CostTemplate";
            this.CostTemplate.ReadOnly = true;
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // ReportPrintCostBox
            // 
            this.ReportPrintCostBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ReportPrintCostBox.FormattingEnabled = true;
            this.ReportPrintCostBox.Items.AddRange(new object[] {
            resources.GetString("ReportPrintCostBox.Items"),
            resources.GetString("ReportPrintCostBox.Items1"),
            resources.GetString("ReportPrintCostBox.Items2"),
            resources.GetString("ReportPrintCostBox.Items3")});
            resources.ApplyResources(this.ReportPrintCostBox, "ReportPrintCostBox");
            this.ReportPrintCostBox.Name = "ReportPrintCostBox";
            // 
            // ReportCreateAutomaticallyCost
            // 
            resources.ApplyResources(this.ReportCreateAutomaticallyCost, "ReportCreateAutomaticallyCost");
            this.ReportCreateAutomaticallyCost.Name = "ReportCreateAutomaticallyCost";
            this.ReportCreateAutomaticallyCost.UseVisualStyleBackColor = true;
            this.ReportCreateAutomaticallyCost.CheckedChanged += new System.EventHandler(this.ReportCreateAutomaticallyCost_CheckedChanged);
            // 
            // button8
            // 
            resources.ApplyResources(this.button8, "button8");
            this.button8.Name = "button8";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // SameAsNCCost
            // 
            resources.ApplyResources(this.SameAsNCCost, "SameAsNCCost");
            this.SameAsNCCost.Name = "SameAsNCCost";
            this.SameAsNCCost.UseVisualStyleBackColor = true;
            this.SameAsNCCost.CheckedChanged += new System.EventHandler(this.SameAsNCCost_CheckedChanged);
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // ReportCreatePDFCost
            // 
            resources.ApplyResources(this.ReportCreatePDFCost, "ReportCreatePDFCost");
            this.ReportCreatePDFCost.Name = "ReportCreatePDFCost";
            this.ReportCreatePDFCost.TabStop = true;
            this.ReportCreatePDFCost.UseVisualStyleBackColor = true;
            // 
            // ReportMakeBackupCost
            // 
            resources.ApplyResources(this.ReportMakeBackupCost, "ReportMakeBackupCost");
            this.ReportMakeBackupCost.Name = "ReportMakeBackupCost";
            this.ReportMakeBackupCost.UseVisualStyleBackColor = true;
            this.ReportMakeBackupCost.CheckedChanged += new System.EventHandler(this.ReportMakeBackupCost_CheckedChanged);
            // 
            // ReportFolderCost
            // 
            resources.ApplyResources(this.ReportFolderCost, "ReportFolderCost");
            this.ReportFolderCost.Name = "ReportFolderCost";
            // 
            // button7
            // 
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // ReportBackupFolderCost
            // 
            resources.ApplyResources(this.ReportBackupFolderCost, "ReportBackupFolderCost");
            this.ReportBackupFolderCost.Name = "ReportBackupFolderCost";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // ReportCreateDOCCost
            // 
            resources.ApplyResources(this.ReportCreateDOCCost, "ReportCreateDOCCost");
            this.ReportCreateDOCCost.Name = "ReportCreateDOCCost";
            this.ReportCreateDOCCost.TabStop = true;
            this.ReportCreateDOCCost.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.PostReportSaveLocally);
            this.groupBox2.Controls.Add(this.label26);
            this.groupBox2.Controls.Add(this.button9);
            this.groupBox2.Controls.Add(this.PostTemplate);
            this.groupBox2.Controls.Add(this.label20);
            this.groupBox2.Controls.Add(this.ReportPrintBox);
            this.groupBox2.Controls.Add(this.ReportCreateAutomatically);
            this.groupBox2.Controls.Add(this.button6);
            this.groupBox2.Controls.Add(this.label42);
            this.groupBox2.Controls.Add(this.ReportIncludePartDetails);
            this.groupBox2.Controls.Add(this.ReportCreatePDF);
            this.groupBox2.Controls.Add(this.ReportCreateDOC);
            this.groupBox2.Controls.Add(this.label43);
            this.groupBox2.Controls.Add(this.button5);
            this.groupBox2.Controls.Add(this.ReportMakeBackup);
            this.groupBox2.Controls.Add(this.SameAsNC);
            this.groupBox2.Controls.Add(this.ReportFolder);
            this.groupBox2.Controls.Add(this.ReportBackupFolder);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // PostReportSaveLocally
            // 
            resources.ApplyResources(this.PostReportSaveLocally, "PostReportSaveLocally");
            this.PostReportSaveLocally.Name = "PostReportSaveLocally";
            this.PostReportSaveLocally.UseVisualStyleBackColor = true;
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // button9
            // 
            resources.ApplyResources(this.button9, "button9");
            this.button9.Name = "button9";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // PostTemplate
            // 
            resources.ApplyResources(this.PostTemplate, "PostTemplate");
            this.PostTemplate.Name = "PostTemplate";
            this.PostTemplate.ReadOnly = true;
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // ReportPrintBox
            // 
            this.ReportPrintBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ReportPrintBox.FormattingEnabled = true;
            this.ReportPrintBox.Items.AddRange(new object[] {
            resources.GetString("ReportPrintBox.Items"),
            resources.GetString("ReportPrintBox.Items1"),
            resources.GetString("ReportPrintBox.Items2"),
            resources.GetString("ReportPrintBox.Items3")});
            resources.ApplyResources(this.ReportPrintBox, "ReportPrintBox");
            this.ReportPrintBox.Name = "ReportPrintBox";
            // 
            // ReportCreateAutomatically
            // 
            resources.ApplyResources(this.ReportCreateAutomatically, "ReportCreateAutomatically");
            this.ReportCreateAutomatically.Name = "ReportCreateAutomatically";
            this.ReportCreateAutomatically.UseVisualStyleBackColor = true;
            this.ReportCreateAutomatically.CheckedChanged += new System.EventHandler(this.ReportCreateAutomatically_CheckedChanged);
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // label42
            // 
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            // 
            // ReportCreatePDF
            // 
            resources.ApplyResources(this.ReportCreatePDF, "ReportCreatePDF");
            this.ReportCreatePDF.Name = "ReportCreatePDF";
            this.ReportCreatePDF.TabStop = true;
            this.ReportCreatePDF.UseVisualStyleBackColor = true;
            // 
            // ReportCreateDOC
            // 
            resources.ApplyResources(this.ReportCreateDOC, "ReportCreateDOC");
            this.ReportCreateDOC.Name = "ReportCreateDOC";
            this.ReportCreateDOC.TabStop = true;
            this.ReportCreateDOC.UseVisualStyleBackColor = true;
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // ReportMakeBackup
            // 
            resources.ApplyResources(this.ReportMakeBackup, "ReportMakeBackup");
            this.ReportMakeBackup.Name = "ReportMakeBackup";
            this.ReportMakeBackup.UseVisualStyleBackColor = true;
            this.ReportMakeBackup.CheckedChanged += new System.EventHandler(this.ReportMakeBackup_CheckStateChanged);
            // 
            // SameAsNC
            // 
            resources.ApplyResources(this.SameAsNC, "SameAsNC");
            this.SameAsNC.Name = "SameAsNC";
            this.SameAsNC.UseVisualStyleBackColor = true;
            this.SameAsNC.CheckedChanged += new System.EventHandler(this.SameAsNC_CheckedChanged);
            // 
            // ReportFolder
            // 
            resources.ApplyResources(this.ReportFolder, "ReportFolder");
            this.ReportFolder.Name = "ReportFolder";
            // 
            // ReportBackupFolder
            // 
            resources.ApplyResources(this.ReportBackupFolder, "ReportBackupFolder");
            this.ReportBackupFolder.Name = "ReportBackupFolder";
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged_1);
            // 
            // FlatZoneRadius
            // 
            this.FlatZoneRadius.DefaultColor = System.Drawing.Color.Blue;
            this.FlatZoneRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.FlatZoneRadius.EditValue = 0D;
            this.FlatZoneRadius.FixedDecimals = true;
            resources.ApplyResources(this.FlatZoneRadius, "FlatZoneRadius");
            this.FlatZoneRadius.MaxValue = 20D;
            this.FlatZoneRadius.MinValue = 0D;
            this.FlatZoneRadius.Name = "FlatZoneRadius";
            this.FlatZoneRadius.SuffixMode = true;
            this.FlatZoneRadius.TextBackColor = System.Drawing.SystemColors.Window;
            this.FlatZoneRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.FlatZoneRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ZAutoDist
            // 
            this.ZAutoDist.DefaultColor = System.Drawing.Color.Blue;
            this.ZAutoDist.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZAutoDist.EditValue = 0D;
            this.ZAutoDist.FixedDecimals = true;
            resources.ApplyResources(this.ZAutoDist, "ZAutoDist");
            this.ZAutoDist.MaxValue = 20D;
            this.ZAutoDist.MinValue = 0D;
            this.ZAutoDist.Name = "ZAutoDist";
            this.ZAutoDist.SuffixMode = true;
            this.ZAutoDist.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZAutoDist.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZAutoDist.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ZMeasureDistBevel
            // 
            this.ZMeasureDistBevel.DefaultColor = System.Drawing.Color.Blue;
            this.ZMeasureDistBevel.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZMeasureDistBevel.EditValue = 0D;
            this.ZMeasureDistBevel.FixedDecimals = true;
            resources.ApplyResources(this.ZMeasureDistBevel, "ZMeasureDistBevel");
            this.ZMeasureDistBevel.MaxValue = 5000D;
            this.ZMeasureDistBevel.MaxValueEnabled = true;
            this.ZMeasureDistBevel.MinValue = 1D;
            this.ZMeasureDistBevel.MinValueEnabled = true;
            this.ZMeasureDistBevel.Name = "ZMeasureDistBevel";
            this.ZMeasureDistBevel.SuffixMode = true;
            this.ZMeasureDistBevel.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZMeasureDistBevel.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZMeasureDistBevel.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ZMeasureDist
            // 
            this.ZMeasureDist.DefaultColor = System.Drawing.Color.Blue;
            this.ZMeasureDist.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZMeasureDist.EditValue = 0D;
            this.ZMeasureDist.FixedDecimals = true;
            resources.ApplyResources(this.ZMeasureDist, "ZMeasureDist");
            this.ZMeasureDist.MaxValue = 5000D;
            this.ZMeasureDist.MaxValueEnabled = true;
            this.ZMeasureDist.MinValue = 1D;
            this.ZMeasureDist.MinValueEnabled = true;
            this.ZMeasureDist.Name = "ZMeasureDist";
            this.ZMeasureDist.SuffixMode = true;
            this.ZMeasureDist.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZMeasureDist.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZMeasureDist.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ZAxisSensoringDistance
            // 
            this.ZAxisSensoringDistance.DefaultColor = System.Drawing.Color.Blue;
            this.ZAxisSensoringDistance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZAxisSensoringDistance.EditValue = 0D;
            this.ZAxisSensoringDistance.FixedDecimals = true;
            resources.ApplyResources(this.ZAxisSensoringDistance, "ZAxisSensoringDistance");
            this.ZAxisSensoringDistance.MaxValue = 20D;
            this.ZAxisSensoringDistance.MinValue = 0D;
            this.ZAxisSensoringDistance.Name = "ZAxisSensoringDistance";
            this.ZAxisSensoringDistance.SuffixMode = true;
            this.ZAxisSensoringDistance.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZAxisSensoringDistance.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZAxisSensoringDistance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ZAxisStandOff
            // 
            this.ZAxisStandOff.DefaultColor = System.Drawing.Color.Blue;
            this.ZAxisStandOff.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZAxisStandOff.EditValue = 0D;
            this.ZAxisStandOff.FixedDecimals = true;
            resources.ApplyResources(this.ZAxisStandOff, "ZAxisStandOff");
            this.ZAxisStandOff.MaxValue = 1000D;
            this.ZAxisStandOff.MaxValueEnabled = true;
            this.ZAxisStandOff.MinValue = 0D;
            this.ZAxisStandOff.MinValueEnabled = true;
            this.ZAxisStandOff.Name = "ZAxisStandOff";
            this.ZAxisStandOff.SuffixMode = true;
            this.ZAxisStandOff.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZAxisStandOff.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZAxisStandOff.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ProductionTime
            // 
            this.ProductionTime.DecimalPlaces = 0;
            this.ProductionTime.DefaultColor = System.Drawing.Color.Blue;
            this.ProductionTime.EditUnit = DALVEREX.DORROTRA.UnitType.Hour;
            this.ProductionTime.EditValue = 0D;
            this.ProductionTime.FixedDecimals = true;
            resources.ApplyResources(this.ProductionTime, "ProductionTime");
            this.ProductionTime.MaxValue = 0D;
            this.ProductionTime.MinValue = 0D;
            this.ProductionTime.MinValueEnabled = true;
            this.ProductionTime.Name = "ProductionTime";
            this.ProductionTime.SuffixMode = true;
            this.ProductionTime.TextBackColor = System.Drawing.SystemColors.Window;
            this.ProductionTime.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ProductionTime.USDecimalPlaces = 0;
            this.ProductionTime.USEditUnit = DALVEREX.DORROTRA.UnitType.Hour;
            // 
            // ParkingY
            // 
            this.ParkingY.DefaultColor = System.Drawing.Color.Blue;
            this.ParkingY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ParkingY.EditValue = 0D;
            this.ParkingY.FixedDecimals = true;
            resources.ApplyResources(this.ParkingY, "ParkingY");
            this.ParkingY.MaxValue = 10D;
            this.ParkingY.MinValue = 0D;
            this.ParkingY.Name = "ParkingY";
            this.ParkingY.SuffixMode = true;
            this.ParkingY.TextBackColor = System.Drawing.SystemColors.Window;
            this.ParkingY.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ParkingY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ParkingX
            // 
            this.ParkingX.DefaultColor = System.Drawing.Color.Blue;
            this.ParkingX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ParkingX.EditValue = 0D;
            this.ParkingX.FixedDecimals = true;
            resources.ApplyResources(this.ParkingX, "ParkingX");
            this.ParkingX.MaxValue = 10D;
            this.ParkingX.MinValue = 0D;
            this.ParkingX.Name = "ParkingX";
            this.ParkingX.SuffixMode = true;
            this.ParkingX.TextBackColor = System.Drawing.SystemColors.Window;
            this.ParkingX.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ParkingX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // DrillFlatZoneRadius
            // 
            this.DrillFlatZoneRadius.DefaultColor = System.Drawing.Color.Blue;
            this.DrillFlatZoneRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillFlatZoneRadius.EditValue = 500D;
            this.DrillFlatZoneRadius.FixedDecimals = true;
            resources.ApplyResources(this.DrillFlatZoneRadius, "DrillFlatZoneRadius");
            this.DrillFlatZoneRadius.MaxValue = 10000D;
            this.DrillFlatZoneRadius.MaxValueEnabled = true;
            this.DrillFlatZoneRadius.MinValue = 1D;
            this.DrillFlatZoneRadius.MinValueEnabled = true;
            this.DrillFlatZoneRadius.Name = "DrillFlatZoneRadius";
            this.DrillFlatZoneRadius.SuffixMode = true;
            this.DrillFlatZoneRadius.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillFlatZoneRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillFlatZoneRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.DrillFlatZoneRadius.Value = 500D;
            // 
            // DrillZOffset
            // 
            this.DrillZOffset.DefaultColor = System.Drawing.Color.Blue;
            this.DrillZOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillZOffset.EditValue = 0D;
            this.DrillZOffset.FixedDecimals = true;
            resources.ApplyResources(this.DrillZOffset, "DrillZOffset");
            this.DrillZOffset.MaxValue = 1500D;
            this.DrillZOffset.MaxValueEnabled = true;
            this.DrillZOffset.MinValue = -1500D;
            this.DrillZOffset.MinValueEnabled = true;
            this.DrillZOffset.Name = "DrillZOffset";
            this.DrillZOffset.SuffixMode = true;
            this.DrillZOffset.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillZOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillZOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // DrillDiameter
            // 
            this.DrillDiameter.DefaultColor = System.Drawing.Color.Blue;
            this.DrillDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillDiameter.EditValue = 0D;
            this.DrillDiameter.FixedDecimals = true;
            resources.ApplyResources(this.DrillDiameter, "DrillDiameter");
            this.DrillDiameter.MaxValueEnabled = true;
            this.DrillDiameter.MinValue = 0D;
            this.DrillDiameter.MinValueEnabled = true;
            this.DrillDiameter.Name = "DrillDiameter";
            this.DrillDiameter.SuffixMode = true;
            this.DrillDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillDiameter.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // DrillXOffset
            // 
            this.DrillXOffset.DefaultColor = System.Drawing.Color.Blue;
            this.DrillXOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillXOffset.EditValue = 0D;
            this.DrillXOffset.FixedDecimals = true;
            resources.ApplyResources(this.DrillXOffset, "DrillXOffset");
            this.DrillXOffset.MaxValue = 1500D;
            this.DrillXOffset.MaxValueEnabled = true;
            this.DrillXOffset.MinValue = -1500D;
            this.DrillXOffset.MinValueEnabled = true;
            this.DrillXOffset.Name = "DrillXOffset";
            this.DrillXOffset.SuffixMode = true;
            this.DrillXOffset.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillXOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillXOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // DrillYOffset
            // 
            this.DrillYOffset.DefaultColor = System.Drawing.Color.Blue;
            this.DrillYOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillYOffset.EditValue = 0D;
            this.DrillYOffset.FixedDecimals = true;
            resources.ApplyResources(this.DrillYOffset, "DrillYOffset");
            this.DrillYOffset.MaxValue = 1500D;
            this.DrillYOffset.MaxValueEnabled = true;
            this.DrillYOffset.MinValue = -1500D;
            this.DrillYOffset.MinValueEnabled = true;
            this.DrillYOffset.Name = "DrillYOffset";
            this.DrillYOffset.SuffixMode = true;
            this.DrillYOffset.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillYOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillYOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // DrillLiftHeight
            // 
            this.DrillLiftHeight.DefaultColor = System.Drawing.Color.Blue;
            this.DrillLiftHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.DrillLiftHeight.EditValue = 0D;
            this.DrillLiftHeight.FixedDecimals = true;
            resources.ApplyResources(this.DrillLiftHeight, "DrillLiftHeight");
            this.DrillLiftHeight.MaxValueEnabled = true;
            this.DrillLiftHeight.MinValue = 0D;
            this.DrillLiftHeight.MinValueEnabled = true;
            this.DrillLiftHeight.Name = "DrillLiftHeight";
            this.DrillLiftHeight.SuffixMode = true;
            this.DrillLiftHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.DrillLiftHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DrillLiftHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // MarkingLiftHeight
            // 
            this.MarkingLiftHeight.DefaultColor = System.Drawing.Color.Blue;
            this.MarkingLiftHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.MarkingLiftHeight.EditValue = 0D;
            this.MarkingLiftHeight.FixedDecimals = true;
            resources.ApplyResources(this.MarkingLiftHeight, "MarkingLiftHeight");
            this.MarkingLiftHeight.MaxValueEnabled = true;
            this.MarkingLiftHeight.MinValue = 0D;
            this.MarkingLiftHeight.MinValueEnabled = true;
            this.MarkingLiftHeight.Name = "MarkingLiftHeight";
            this.MarkingLiftHeight.SuffixMode = true;
            this.MarkingLiftHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.MarkingLiftHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.MarkingLiftHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // PiercingLiftHeight
            // 
            this.PiercingLiftHeight.DefaultColor = System.Drawing.Color.Blue;
            this.PiercingLiftHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.PiercingLiftHeight.EditValue = 0D;
            this.PiercingLiftHeight.FixedDecimals = true;
            resources.ApplyResources(this.PiercingLiftHeight, "PiercingLiftHeight");
            this.PiercingLiftHeight.MaxValueEnabled = true;
            this.PiercingLiftHeight.MinValue = 0D;
            this.PiercingLiftHeight.MinValueEnabled = true;
            this.PiercingLiftHeight.Name = "PiercingLiftHeight";
            this.PiercingLiftHeight.SuffixMode = true;
            this.PiercingLiftHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.PiercingLiftHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.PiercingLiftHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.PiercingLiftHeight.Load += new System.EventHandler(this.PiercingLiftHeight_Load);
            // 
            // ZPiercingDist
            // 
            this.ZPiercingDist.DefaultColor = System.Drawing.Color.Blue;
            this.ZPiercingDist.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZPiercingDist.EditValue = 0D;
            this.ZPiercingDist.FixedDecimals = true;
            resources.ApplyResources(this.ZPiercingDist, "ZPiercingDist");
            this.ZPiercingDist.MinValue = 0D;
            this.ZPiercingDist.MinValueEnabled = true;
            this.ZPiercingDist.Name = "ZPiercingDist";
            this.ZPiercingDist.SuffixMode = true;
            this.ZPiercingDist.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZPiercingDist.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ZPiercingDist.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ServiceY
            // 
            this.ServiceY.DefaultColor = System.Drawing.Color.Blue;
            this.ServiceY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ServiceY.EditValue = 0D;
            this.ServiceY.FixedDecimals = true;
            resources.ApplyResources(this.ServiceY, "ServiceY");
            this.ServiceY.MaxValue = 10D;
            this.ServiceY.MinValue = 0D;
            this.ServiceY.Name = "ServiceY";
            this.ServiceY.SuffixMode = true;
            this.ServiceY.TextBackColor = System.Drawing.SystemColors.Window;
            this.ServiceY.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ServiceY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ServiceX
            // 
            this.ServiceX.DefaultColor = System.Drawing.Color.Blue;
            this.ServiceX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ServiceX.EditValue = 0D;
            this.ServiceX.FixedDecimals = true;
            resources.ApplyResources(this.ServiceX, "ServiceX");
            this.ServiceX.MaxValue = 10D;
            this.ServiceX.MinValue = 0D;
            this.ServiceX.Name = "ServiceX";
            this.ServiceX.SuffixMode = true;
            this.ServiceX.TextBackColor = System.Drawing.SystemColors.Window;
            this.ServiceX.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ServiceX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // MachineCost
            // 
            this.MachineCost.DecimalPlaces = 2;
            this.MachineCost.DefaultColor = System.Drawing.Color.Blue;
            this.MachineCost.EditUnitPer = DALVEREX.DORROTRA.UnitType.Hour;
            this.MachineCost.EditValue = 0D;
            this.MachineCost.FixedDecimals = true;
            resources.ApplyResources(this.MachineCost, "MachineCost");
            this.MachineCost.MaxValue = 100000D;
            this.MachineCost.MaxValueEnabled = true;
            this.MachineCost.MinValue = 0D;
            this.MachineCost.MinValueEnabled = true;
            this.MachineCost.Name = "MachineCost";
            this.MachineCost.SuffixMode = true;
            this.MachineCost.TextBackColor = System.Drawing.SystemColors.Window;
            this.MachineCost.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.MachineCost.USDecimalPlaces = 2;
            this.MachineCost.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Hour;
            // 
            // AWJAbrasiveCost
            // 
            this.AWJAbrasiveCost.DecimalPlaces = 2;
            this.AWJAbrasiveCost.DefaultColor = System.Drawing.Color.Blue;
            this.AWJAbrasiveCost.EditUnitPer = DALVEREX.DORROTRA.UnitType.KiloGram;
            this.AWJAbrasiveCost.EditValue = 0D;
            this.AWJAbrasiveCost.FixedDecimals = true;
            resources.ApplyResources(this.AWJAbrasiveCost, "AWJAbrasiveCost");
            this.AWJAbrasiveCost.MaxValue = 1000D;
            this.AWJAbrasiveCost.MaxValueEnabled = true;
            this.AWJAbrasiveCost.MinValue = 0D;
            this.AWJAbrasiveCost.MinValueEnabled = true;
            this.AWJAbrasiveCost.Name = "AWJAbrasiveCost";
            this.AWJAbrasiveCost.SuffixMode = true;
            this.AWJAbrasiveCost.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJAbrasiveCost.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJAbrasiveCost.USDecimalPlaces = 2;
            this.AWJAbrasiveCost.USEditUnitPer = DALVEREX.DORROTRA.UnitType.USPound;
            // 
            // AWJCostPerTool
            // 
            this.AWJCostPerTool.DecimalPlaces = 2;
            this.AWJCostPerTool.DefaultColor = System.Drawing.Color.Blue;
            this.AWJCostPerTool.EditUnitPer = DALVEREX.DORROTRA.UnitType.Hour;
            this.AWJCostPerTool.EditValue = 0D;
            this.AWJCostPerTool.FixedDecimals = true;
            resources.ApplyResources(this.AWJCostPerTool, "AWJCostPerTool");
            this.AWJCostPerTool.MaxValue = 100000D;
            this.AWJCostPerTool.MaxValueEnabled = true;
            this.AWJCostPerTool.MinValue = 0D;
            this.AWJCostPerTool.MinValueEnabled = true;
            this.AWJCostPerTool.Name = "AWJCostPerTool";
            this.AWJCostPerTool.SuffixMode = true;
            this.AWJCostPerTool.TextBackColor = System.Drawing.SystemColors.Window;
            this.AWJCostPerTool.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AWJCostPerTool.USDecimalPlaces = 2;
            this.AWJCostPerTool.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Hour;
            // 
            // CuttingLiftHeightParts
            // 
            this.CuttingLiftHeightParts.DefaultColor = System.Drawing.Color.Blue;
            this.CuttingLiftHeightParts.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CuttingLiftHeightParts.EditValue = 0D;
            this.CuttingLiftHeightParts.FixedDecimals = true;
            resources.ApplyResources(this.CuttingLiftHeightParts, "CuttingLiftHeightParts");
            this.CuttingLiftHeightParts.MaxValueEnabled = true;
            this.CuttingLiftHeightParts.MinValue = 0D;
            this.CuttingLiftHeightParts.MinValueEnabled = true;
            this.CuttingLiftHeightParts.Name = "CuttingLiftHeightParts";
            this.CuttingLiftHeightParts.SuffixMode = true;
            this.CuttingLiftHeightParts.TextBackColor = System.Drawing.SystemColors.Window;
            this.CuttingLiftHeightParts.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.CuttingLiftHeightParts.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // CuttingLiftHeight
            // 
            this.CuttingLiftHeight.DefaultColor = System.Drawing.Color.Blue;
            this.CuttingLiftHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CuttingLiftHeight.EditValue = 0D;
            this.CuttingLiftHeight.FixedDecimals = true;
            resources.ApplyResources(this.CuttingLiftHeight, "CuttingLiftHeight");
            this.CuttingLiftHeight.MaxValueEnabled = true;
            this.CuttingLiftHeight.MinValue = 0D;
            this.CuttingLiftHeight.MinValueEnabled = true;
            this.CuttingLiftHeight.Name = "CuttingLiftHeight";
            this.CuttingLiftHeight.SuffixMode = true;
            this.CuttingLiftHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.CuttingLiftHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.CuttingLiftHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // MethodForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MethodForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MethodForm_FormClosing);
            this.Shown += new System.EventHandler(this.MethodForm_Shown);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PiercingPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MarkingPriority)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DrillingPriority)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPage9.ResumeLayout(false);
            this.tabPage9.PerformLayout();
            this.tabPage10.ResumeLayout(false);
            this.tabPage10.PerformLayout();
            this.tabPage11.ResumeLayout(false);
            this.tabPage11.PerformLayout();
            this.tabPage12.ResumeLayout(false);
            this.tabPage12.PerformLayout();
            this.tabPage13.ResumeLayout(false);
            this.tabPage13.PerformLayout();
            this.tabPage14.ResumeLayout(false);
            this.tabPage14.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.RadioButton DrillByStart;
        private System.Windows.Forms.RadioButton DrillByPart;
        private System.Windows.Forms.RadioButton DrillByTool;
        private System.Windows.Forms.RadioButton DrillBySheet;
        private System.Windows.Forms.RadioButton MarkingByStart;
        private System.Windows.Forms.RadioButton MarkingByPart;
        private System.Windows.Forms.RadioButton MarkingByTool;
        private System.Windows.Forms.RadioButton MarkingBySheet;
        private System.Windows.Forms.RadioButton PiercingByStart;
        private System.Windows.Forms.RadioButton PiercingByPart;
        private System.Windows.Forms.RadioButton PiercingByTool;
        private System.Windows.Forms.RadioButton PiercingBySheet;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.TextBox OutputBackupFolder;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.TextBox OutputDefaultFolder;
        private System.Windows.Forms.CheckBox OutputUseFixedFolder;
        private System.Windows.Forms.CheckBox ReportIncludePartDetails;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private DALVEREX.DORROTRA.UniEdit DrillDiameter;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.NumericUpDown PiercingPriority;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.NumericUpDown MarkingPriority;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.NumericUpDown DrillingPriority;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.ComboBox StopAfterFirstPart;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.ComboBox PiercingLiftZ;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.ComboBox MarkingLiftZ;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.ComboBox DrillLiftZ;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.ComboBox StopAfterFirstCut;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.ComboBox CuttingLiftZ;
        private DALVEREX.DORROTRA.UniEdit CuttingLiftHeight;
        private System.Windows.Forms.Label label54;
        private DALVEREX.DORROTRA.UniEdit PiercingLiftHeight;
        private System.Windows.Forms.Label label64;
        private DALVEREX.DORROTRA.UniEdit MarkingLiftHeight;
        private System.Windows.Forms.Label label65;
        private DALVEREX.DORROTRA.UniEdit DrillLiftHeight;
        private System.Windows.Forms.Label label66;
        private DALVEREX.DORROTRA.UniEdit CuttingLiftHeightParts;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.ComboBox CuttingLiftZParts;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.ComboBox SkipToolInit;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.Label label77;
        private DALVEREX.DORROTRA.UniEdit DrillXOffset;
        private DALVEREX.DORROTRA.UniEdit DrillYOffset;
        private System.Windows.Forms.ComboBox ZAxisOptions;
        private DALVEREX.DORROTRA.UniEdit ZAxisSensoringDistance;
        private System.Windows.Forms.Label label82;
        private System.Windows.Forms.Label label81;
        private System.Windows.Forms.ComboBox ZAxisPeriodical;
        private DALVEREX.DORROTRA.UniEdit ZAxisStandOff;
        private System.Windows.Forms.Label label80;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.ComboBox CuttingPneumatic;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.ComboBox PiercingPneumatic;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.ComboBox MarkingPneumatic;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.ComboBox DrillPneumatic;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox TAC;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox OutputMakeBackupI;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.ComboBox UseParking;
        private DALVEREX.DORROTRA.UniEdit ParkingY;
        private System.Windows.Forms.Label label17;
        private DALVEREX.DORROTRA.UniEdit ParkingX;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label23;
        private DALVEREX.DORROTRA.UniEdit DrillZOffset;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.TabPage tabPage10;
        private System.Windows.Forms.TabPage tabPage11;
        private System.Windows.Forms.TabPage tabPage12;
        private System.Windows.Forms.TabPage tabPage13;
        private System.Windows.Forms.TabPage tabPage14;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.CheckBox CheckPartDistance;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.ComboBox DefaultZeroCorner;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.ComboBox SkipPressureInit;
        private System.Windows.Forms.ComboBox StartPumpAutomatically;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.ComboBox SerialProduction;
        private System.Windows.Forms.ComboBox StopPumpAutomatically;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.ComboBox SkipPressureChanges;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.ComboBox SkipAbrasiveFlowChanges;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label21;
        private DALVEREX.DORROTRA.UniEdit ServiceY;
        private DALVEREX.DORROTRA.UniEdit ServiceX;
        private System.Windows.Forms.ComboBox PiercingAlways;
        private System.Windows.Forms.Label label79;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private DALVEREX.DORROTRA.UniEdit MachineCost;
        private DALVEREX.DORROTRA.UniEdit AWJAbrasiveCost;
        private DALVEREX.DORROTRA.UniEdit AWJCostPerTool;
        private System.Windows.Forms.ComboBox AddComments;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.ComboBox ViewOutputFile;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox MarkingInkjet;
        private System.Windows.Forms.ComboBox MeasureType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label74;
        private DALVEREX.DORROTRA.UniEdit ZMeasureDist;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private DALVEREX.DORROTRA.UniEdit ZMeasureDistBevel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private DALVEREX.DORROTRA.UniEdit ZAutoDist;
        private System.Windows.Forms.CheckBox DrillingSortPos;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox LAG;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox VOC;
        private System.Windows.Forms.CheckBox IgnoreSheets;
        private System.Windows.Forms.ComboBox SendToIGEMSCNC;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox ShowOptions;
        private System.Windows.Forms.CheckBox TiltForward;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox ReportCreateAutomaticallyCost;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.CheckBox SameAsNCCost;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.RadioButton ReportCreatePDFCost;
        private System.Windows.Forms.CheckBox ReportMakeBackupCost;
        private System.Windows.Forms.TextBox ReportFolderCost;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.TextBox ReportBackupFolderCost;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.RadioButton ReportCreateDOCCost;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox ReportCreateAutomatically;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.RadioButton ReportCreatePDF;
        private System.Windows.Forms.RadioButton ReportCreateDOC;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.CheckBox ReportMakeBackup;
        private System.Windows.Forms.CheckBox SameAsNC;
        private System.Windows.Forms.TextBox ReportFolder;
        private System.Windows.Forms.TextBox ReportBackupFolder;
        private System.Windows.Forms.CheckBox SkipWarning;
        private System.Windows.Forms.ComboBox ReportPrintBox;
        private DALVEREX.DORROTRA.UniEdit FlatZoneRadius;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox ReportPrintCostBox;
        private System.Windows.Forms.CheckBox ShowInSimulation;
        private System.Windows.Forms.Label label130;
        private DALVEREX.DORROTRA.UniEdit ProductionTime;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.TextBox PostTemplate;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.TextBox CostTemplate;
        private System.Windows.Forms.ComboBox ZPiercingUse;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private DALVEREX.DORROTRA.UniEdit ZPiercingDist;
        private System.Windows.Forms.CheckBox PostReportSaveLocally;
        private System.Windows.Forms.CheckBox CostReportSaveLocally;
        private System.Windows.Forms.ComboBox EndOfCut;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label label34;
        private DALVEREX.DORROTRA.UniEdit DrillFlatZoneRadius;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.ComboBox DrillSensoringMode;
    }
}
