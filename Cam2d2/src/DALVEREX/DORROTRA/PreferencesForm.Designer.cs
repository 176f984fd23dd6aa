namespace DALVEREX.DORROTRA;

using DALVEREX.DORROTRA;

partial class PreferencesForm
{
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            this.Tangent = new System.Windows.Forms.CheckBox();
            this.Quadrant = new System.Windows.Forms.CheckBox();
            this.Perpendicular = new System.Windows.Forms.CheckBox();
            this.Nearest = new System.Windows.Forms.CheckBox();
            this.Intersection = new System.Windows.Forms.CheckBox();
            this.Center = new System.Windows.Forms.CheckBox();
            this.MidPoint = new System.Windows.Forms.CheckBox();
            this.EndPoint = new System.Windows.Forms.CheckBox();
            this.OrthoCheckbox = new System.Windows.Forms.CheckBox();
            this.SnapCheckbox = new System.Windows.Forms.CheckBox();
            this.OKBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button7 = new System.Windows.Forms.Button();
            this.ShowNC = new System.Windows.Forms.CheckBox();
            this.TransparentParts = new System.Windows.Forms.CheckBox();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.RunScripts = new System.Windows.Forms.CheckBox();
            this.NewReports = new System.Windows.Forms.CheckBox();
            this.UseOpenGL = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PlotStylesList = new System.Windows.Forms.ComboBox();
            this.FilledReports = new System.Windows.Forms.CheckBox();
            this.FilledSheets = new System.Windows.Forms.CheckBox();
            this.AntiGrainGraphics = new System.Windows.Forms.CheckBox();
            this.CursorGroup = new System.Windows.Forms.GroupBox();
            this.CursorSize = new DALVEREX.DORROTRA.UniEdit();
            this.PickboxSize = new DALVEREX.DORROTRA.UniEdit();
            this.GripsGroup = new System.Windows.Forms.GroupBox();
            this.GripColor = new System.Windows.Forms.Panel();
            this.GripSize = new DALVEREX.DORROTRA.UniEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.FilledGrips = new System.Windows.Forms.CheckBox();
            this.GridGroup = new System.Windows.Forms.GroupBox();
            this.GridPointsRadiobutton = new System.Windows.Forms.RadioButton();
            this.GridLinesRadiobutton = new System.Windows.Forms.RadioButton();
            this.GridDY = new DALVEREX.DORROTRA.UniEdit();
            this.GridDX = new DALVEREX.DORROTRA.UniEdit();
            this.GridColor = new System.Windows.Forms.Panel();
            this.GridVisibleCheckbox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.BackgroundGroup = new System.Windows.Forms.GroupBox();
            this.button5 = new System.Windows.Forms.Button();
            this.TopColor = new System.Windows.Forms.Panel();
            this.BottomColor = new System.Windows.Forms.Panel();
            this.GradientViewport = new System.Windows.Forms.CheckBox();
            this.lblBottomColor = new System.Windows.Forms.Label();
            this.lblTopColor = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.SnapToGrid = new System.Windows.Forms.CheckBox();
            this.OrthoGroup = new System.Windows.Forms.GroupBox();
            this.OrthoStepEdit = new DALVEREX.DORROTRA.UniEdit();
            this.SnapGroup = new System.Windows.Forms.GroupBox();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.UseMacMatCaching = new System.Windows.Forms.CheckBox();
            this.AutoSaveFolder = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.ShowCaptions = new System.Windows.Forms.CheckBox();
            this.HMIButton = new System.Windows.Forms.Button();
            this.HMIFileName = new System.Windows.Forms.TextBox();
            this.HMIVisible = new System.Windows.Forms.CheckBox();
            this.ForceFilePreview = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.spacePriority = new System.Windows.Forms.ComboBox();
            this.CompressFile = new System.Windows.Forms.CheckBox();
            this.autodetectDXFDWG = new System.Windows.Forms.CheckBox();
            this.reverseZoom = new System.Windows.Forms.CheckBox();
            this.UseFileLocking = new System.Windows.Forms.CheckBox();
            this.SharedPathCombo = new System.Windows.Forms.ComboBox();
            this.ExpertUser = new System.Windows.Forms.CheckBox();
            this.TransparentImagesCheckbox = new System.Windows.Forms.CheckBox();
            this.UnitlessCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.LangCombo = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.FloatingTimeout = new DALVEREX.DORROTRA.UniEdit();
            this.AutosaveDelay = new DALVEREX.DORROTRA.UniEdit();
            this.UndoSteps = new DALVEREX.DORROTRA.UniEdit();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.ProxyHost = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ProxyPassword = new System.Windows.Forms.TextBox();
            this.ProxyPort = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.ProxyUserName = new System.Windows.Forms.TextBox();
            this.UseProxy = new System.Windows.Forms.CheckBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.CursorGroup.SuspendLayout();
            this.GripsGroup.SuspendLayout();
            this.GridGroup.SuspendLayout();
            this.BackgroundGroup.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.OrthoGroup.SuspendLayout();
            this.SnapGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Tangent
            // 
            resources.ApplyResources(this.Tangent, "Tangent");
            this.Tangent.Name = "Tangent";
            this.Tangent.UseVisualStyleBackColor = true;
            // 
            // Quadrant
            // 
            resources.ApplyResources(this.Quadrant, "Quadrant");
            this.Quadrant.Name = "Quadrant";
            this.Quadrant.UseVisualStyleBackColor = true;
            // 
            // Perpendicular
            // 
            resources.ApplyResources(this.Perpendicular, "Perpendicular");
            this.Perpendicular.Name = "Perpendicular";
            this.Perpendicular.UseVisualStyleBackColor = true;
            // 
            // Nearest
            // 
            resources.ApplyResources(this.Nearest, "Nearest");
            this.Nearest.Name = "Nearest";
            this.Nearest.UseVisualStyleBackColor = true;
            // 
            // Intersection
            // 
            resources.ApplyResources(this.Intersection, "Intersection");
            this.Intersection.Name = "Intersection";
            this.Intersection.UseVisualStyleBackColor = true;
            // 
            // Center
            // 
            resources.ApplyResources(this.Center, "Center");
            this.Center.Name = "Center";
            this.Center.UseVisualStyleBackColor = true;
            // 
            // MidPoint
            // 
            resources.ApplyResources(this.MidPoint, "MidPoint");
            this.MidPoint.Name = "MidPoint";
            this.MidPoint.UseVisualStyleBackColor = true;
            // 
            // EndPoint
            // 
            resources.ApplyResources(this.EndPoint, "EndPoint");
            this.EndPoint.Name = "EndPoint";
            this.EndPoint.UseVisualStyleBackColor = true;
            // 
            // OrthoCheckbox
            // 
            resources.ApplyResources(this.OrthoCheckbox, "OrthoCheckbox");
            this.OrthoCheckbox.Name = "OrthoCheckbox";
            this.OrthoCheckbox.UseVisualStyleBackColor = true;
            this.OrthoCheckbox.CheckedChanged += new System.EventHandler(this.OrthoCheckbox_CheckedChanged);
            // 
            // SnapCheckbox
            // 
            resources.ApplyResources(this.SnapCheckbox, "SnapCheckbox");
            this.SnapCheckbox.Name = "SnapCheckbox";
            this.SnapCheckbox.UseVisualStyleBackColor = true;
            this.SnapCheckbox.CheckedChanged += new System.EventHandler(this.SnapCheckbox_CheckedChanged);
            // 
            // OKBtn
            // 
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label12);
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Controls.Add(this.button7);
            this.tabPage1.Controls.Add(this.ShowNC);
            this.tabPage1.Controls.Add(this.TransparentParts);
            this.tabPage1.Controls.Add(this.button4);
            this.tabPage1.Controls.Add(this.button3);
            this.tabPage1.Controls.Add(this.RunScripts);
            this.tabPage1.Controls.Add(this.NewReports);
            this.tabPage1.Controls.Add(this.UseOpenGL);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.PlotStylesList);
            this.tabPage1.Controls.Add(this.FilledReports);
            this.tabPage1.Controls.Add(this.AntiGrainGraphics);
            this.tabPage1.Controls.Add(this.CursorGroup);
            this.tabPage1.Controls.Add(this.GripsGroup);
            this.tabPage1.Controls.Add(this.GridGroup);
            this.tabPage1.Controls.Add(this.BackgroundGroup);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.panel2.Click += new System.EventHandler(this.panel2_Click);
            // 
            // button7
            // 
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // ShowNC
            // 
            resources.ApplyResources(this.ShowNC, "ShowNC");
            this.ShowNC.Name = "ShowNC";
            this.ShowNC.UseVisualStyleBackColor = true;
            // 
            // TransparentParts
            // 
            resources.ApplyResources(this.TransparentParts, "TransparentParts");
            this.TransparentParts.Name = "TransparentParts";
            this.TransparentParts.UseVisualStyleBackColor = true;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // RunScripts
            // 
            resources.ApplyResources(this.RunScripts, "RunScripts");
            this.RunScripts.Name = "RunScripts";
            this.RunScripts.UseVisualStyleBackColor = true;
            // 
            // NewReports
            // 
            resources.ApplyResources(this.NewReports, "NewReports");
            this.NewReports.Name = "NewReports";
            this.NewReports.UseVisualStyleBackColor = true;
            // 
            // UseOpenGL
            // 
            resources.ApplyResources(this.UseOpenGL, "UseOpenGL");
            this.UseOpenGL.Name = "UseOpenGL";
            this.UseOpenGL.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // PlotStylesList
            // 
            this.PlotStylesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PlotStylesList.FormattingEnabled = true;
            resources.ApplyResources(this.PlotStylesList, "PlotStylesList");
            this.PlotStylesList.Name = "PlotStylesList";
            // 
            // FilledReports
            // 
            resources.ApplyResources(this.FilledReports, "FilledReports");
            this.FilledReports.Name = "FilledReports";
            this.FilledReports.UseVisualStyleBackColor = true;
            // 
            // FilledSheets
            // 
            resources.ApplyResources(this.FilledSheets, "FilledSheets");
            this.FilledSheets.Name = "FilledSheets";
            this.FilledSheets.UseVisualStyleBackColor = true;
            // 
            // AntiGrainGraphics
            // 
            resources.ApplyResources(this.AntiGrainGraphics, "AntiGrainGraphics");
            this.AntiGrainGraphics.Name = "AntiGrainGraphics";
            this.AntiGrainGraphics.UseVisualStyleBackColor = true;
            this.AntiGrainGraphics.CheckedChanged += new System.EventHandler(this.AntiGrainGraphics_CheckedChanged);
            // 
            // CursorGroup
            // 
            resources.ApplyResources(this.CursorGroup, "CursorGroup");
            this.CursorGroup.Controls.Add(this.CursorSize);
            this.CursorGroup.Controls.Add(this.PickboxSize);
            this.CursorGroup.Name = "CursorGroup";
            this.CursorGroup.TabStop = false;
            // 
            // CursorSize
            // 
            this.CursorSize.DecimalPlaces = 0;
            this.CursorSize.DefaultColor = System.Drawing.Color.Blue;
            this.CursorSize.EditValue = 0;
            resources.ApplyResources(this.CursorSize, "CursorSize");
            this.CursorSize.MaxValue = 100;
            this.CursorSize.MinValue = 1;
            this.CursorSize.Name = "CursorSize";
            this.CursorSize.TextBackColor = System.Drawing.SystemColors.Window;
            this.CursorSize.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.CursorSize.USDecimalPlaces = 0;
            // 
            // PickboxSize
            // 
            this.PickboxSize.DefaultColor = System.Drawing.Color.Blue;
            this.PickboxSize.EditValue = 0;
            resources.ApplyResources(this.PickboxSize, "PickboxSize");
            this.PickboxSize.MaxValue = 100;
            this.PickboxSize.MinValue = 1;
            this.PickboxSize.Name = "PickboxSize";
            this.PickboxSize.TextBackColor = System.Drawing.SystemColors.Window;
            this.PickboxSize.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // GripsGroup
            // 
            resources.ApplyResources(this.GripsGroup, "GripsGroup");
            this.GripsGroup.Controls.Add(this.GripColor);
            this.GripsGroup.Controls.Add(this.GripSize);
            this.GripsGroup.Controls.Add(this.label4);
            this.GripsGroup.Controls.Add(this.FilledGrips);
            this.GripsGroup.Name = "GripsGroup";
            this.GripsGroup.TabStop = false;
            // 
            // GripColor
            // 
            this.GripColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.GripColor, "GripColor");
            this.GripColor.Name = "GripColor";
            this.GripColor.Click += new System.EventHandler(this.panel1_Click);
            // 
            // GripSize
            // 
            this.GripSize.DefaultColor = System.Drawing.Color.Blue;
            this.GripSize.EditValue = 0;
            resources.ApplyResources(this.GripSize, "GripSize");
            this.GripSize.MaxValue = 100;
            this.GripSize.MinValue = 1;
            this.GripSize.Name = "GripSize";
            this.GripSize.TextBackColor = System.Drawing.SystemColors.Window;
            this.GripSize.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // FilledGrips
            // 
            resources.ApplyResources(this.FilledGrips, "FilledGrips");
            this.FilledGrips.Name = "FilledGrips";
            this.FilledGrips.UseVisualStyleBackColor = true;
            // 
            // GridGroup
            // 
            resources.ApplyResources(this.GridGroup, "GridGroup");
            this.GridGroup.Controls.Add(this.GridPointsRadiobutton);
            this.GridGroup.Controls.Add(this.GridLinesRadiobutton);
            this.GridGroup.Controls.Add(this.GridDY);
            this.GridGroup.Controls.Add(this.GridDX);
            this.GridGroup.Controls.Add(this.GridColor);
            this.GridGroup.Controls.Add(this.GridVisibleCheckbox);
            this.GridGroup.Controls.Add(this.label5);
            this.GridGroup.Name = "GridGroup";
            this.GridGroup.TabStop = false;
            // 
            // GridPointsRadiobutton
            // 
            resources.ApplyResources(this.GridPointsRadiobutton, "GridPointsRadiobutton");
            this.GridPointsRadiobutton.Name = "GridPointsRadiobutton";
            this.GridPointsRadiobutton.TabStop = true;
            this.GridPointsRadiobutton.UseVisualStyleBackColor = true;
            // 
            // GridLinesRadiobutton
            // 
            resources.ApplyResources(this.GridLinesRadiobutton, "GridLinesRadiobutton");
            this.GridLinesRadiobutton.Name = "GridLinesRadiobutton";
            this.GridLinesRadiobutton.TabStop = true;
            this.GridLinesRadiobutton.UseVisualStyleBackColor = true;
            // 
            // GridDY
            // 
            this.GridDY.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.GridDY.DefaultColor = System.Drawing.Color.Blue;
            this.GridDY.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.GridDY.EditValue = 0;
            resources.ApplyResources(this.GridDY, "GridDY");
            this.GridDY.MaxValueEnabled = true;
            this.GridDY.MinValue = 1E-06;
            this.GridDY.MinValueEnabled = true;
            this.GridDY.Name = "GridDY";
            this.GridDY.TextBackColor = System.Drawing.SystemColors.Window;
            this.GridDY.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.GridDY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // GridDX
            // 
            this.GridDX.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.GridDX.DefaultColor = System.Drawing.Color.Blue;
            this.GridDX.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.GridDX.EditValue = 0;
            resources.ApplyResources(this.GridDX, "GridDX");
            this.GridDX.MaxValueEnabled = true;
            this.GridDX.MinValue = 1E-06;
            this.GridDX.MinValueEnabled = true;
            this.GridDX.Name = "GridDX";
            this.GridDX.TextBackColor = System.Drawing.SystemColors.Window;
            this.GridDX.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.GridDX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // GridColor
            // 
            this.GridColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.GridColor, "GridColor");
            this.GridColor.Name = "GridColor";
            this.GridColor.Click += new System.EventHandler(this.GridColor_Click);
            // 
            // GridVisibleCheckbox
            // 
            resources.ApplyResources(this.GridVisibleCheckbox, "GridVisibleCheckbox");
            this.GridVisibleCheckbox.Name = "GridVisibleCheckbox";
            this.GridVisibleCheckbox.UseVisualStyleBackColor = true;
            this.GridVisibleCheckbox.CheckedChanged += new System.EventHandler(this.ShowGrid_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // BackgroundGroup
            // 
            resources.ApplyResources(this.BackgroundGroup, "BackgroundGroup");
            this.BackgroundGroup.Controls.Add(this.button5);
            this.BackgroundGroup.Controls.Add(this.TopColor);
            this.BackgroundGroup.Controls.Add(this.BottomColor);
            this.BackgroundGroup.Controls.Add(this.GradientViewport);
            this.BackgroundGroup.Controls.Add(this.lblBottomColor);
            this.BackgroundGroup.Controls.Add(this.lblTopColor);
            this.BackgroundGroup.Name = "BackgroundGroup";
            this.BackgroundGroup.TabStop = false;
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button5_MouseDown);
            // 
            // TopColor
            // 
            this.TopColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.TopColor, "TopColor");
            this.TopColor.Name = "TopColor";
            this.TopColor.Click += new System.EventHandler(this.TopColor_Click);
            // 
            // BottomColor
            // 
            this.BottomColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.BottomColor, "BottomColor");
            this.BottomColor.Name = "BottomColor";
            this.BottomColor.Click += new System.EventHandler(this.BottomColor_Click);
            // 
            // GradientViewport
            // 
            resources.ApplyResources(this.GradientViewport, "GradientViewport");
            this.GradientViewport.Name = "GradientViewport";
            this.GradientViewport.UseVisualStyleBackColor = true;
            this.GradientViewport.CheckedChanged += new System.EventHandler(this.GradientViewport_CheckedChanged);
            this.GradientViewport.CheckStateChanged += new System.EventHandler(this.GradientViewport_CheckStateChanged);
            // 
            // lblBottomColor
            // 
            resources.ApplyResources(this.lblBottomColor, "lblBottomColor");
            this.lblBottomColor.Name = "lblBottomColor";
            // 
            // lblTopColor
            // 
            resources.ApplyResources(this.lblTopColor, "lblTopColor");
            this.lblTopColor.Name = "lblTopColor";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.SnapToGrid);
            this.tabPage2.Controls.Add(this.OrthoGroup);
            this.tabPage2.Controls.Add(this.SnapGroup);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // SnapToGrid
            // 
            resources.ApplyResources(this.SnapToGrid, "SnapToGrid");
            this.SnapToGrid.Name = "SnapToGrid";
            this.SnapToGrid.UseVisualStyleBackColor = true;
            // 
            // OrthoGroup
            // 
            resources.ApplyResources(this.OrthoGroup, "OrthoGroup");
            this.OrthoGroup.Controls.Add(this.OrthoCheckbox);
            this.OrthoGroup.Controls.Add(this.OrthoStepEdit);
            this.OrthoGroup.Name = "OrthoGroup";
            this.OrthoGroup.TabStop = false;
            // 
            // OrthoStepEdit
            // 
            this.OrthoStepEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.OrthoStepEdit.DefaultColor = System.Drawing.Color.Blue;
            this.OrthoStepEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
            this.OrthoStepEdit.EditValue = 0;
            resources.ApplyResources(this.OrthoStepEdit, "OrthoStepEdit");
            this.OrthoStepEdit.MaxValue = 6.29D;
            this.OrthoStepEdit.MinValue = 0.001D;
            this.OrthoStepEdit.Name = "OrthoStepEdit";
            this.OrthoStepEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.OrthoStepEdit.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.OrthoStepEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // SnapGroup
            // 
            this.SnapGroup.Controls.Add(this.pictureBox8);
            this.SnapGroup.Controls.Add(this.SnapCheckbox);
            this.SnapGroup.Controls.Add(this.Tangent);
            this.SnapGroup.Controls.Add(this.pictureBox7);
            this.SnapGroup.Controls.Add(this.Quadrant);
            this.SnapGroup.Controls.Add(this.Center);
            this.SnapGroup.Controls.Add(this.pictureBox1);
            this.SnapGroup.Controls.Add(this.pictureBox6);
            this.SnapGroup.Controls.Add(this.Perpendicular);
            this.SnapGroup.Controls.Add(this.MidPoint);
            this.SnapGroup.Controls.Add(this.pictureBox2);
            this.SnapGroup.Controls.Add(this.pictureBox5);
            this.SnapGroup.Controls.Add(this.Nearest);
            this.SnapGroup.Controls.Add(this.Intersection);
            this.SnapGroup.Controls.Add(this.pictureBox3);
            this.SnapGroup.Controls.Add(this.pictureBox4);
            this.SnapGroup.Controls.Add(this.EndPoint);
            resources.ApplyResources(this.SnapGroup, "SnapGroup");
            this.SnapGroup.Name = "SnapGroup";
            this.SnapGroup.TabStop = false;
            // 
            // pictureBox8
            // 
            resources.ApplyResources(this.pictureBox8, "pictureBox8");
            this.pictureBox8.Image = Glyphs.snap_tangent;
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.TabStop = false;
            // 
            // pictureBox7
            // 
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Image = Glyphs.snap_quadrant;
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Glyphs.snap_perpendicular;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox6
            // 
            resources.ApplyResources(this.pictureBox6, "pictureBox6");
            this.pictureBox6.Image = Glyphs.snap_nearest;
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Image = Glyphs.snap_endpoint;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Image = Glyphs.snap_intersection;
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Image = Glyphs.snap_midpoint;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Image = Glyphs.snap_center;
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.UseMacMatCaching);
            this.tabPage3.Controls.Add(this.AutoSaveFolder);
            this.tabPage3.Controls.Add(this.button6);
            this.tabPage3.Controls.Add(this.ShowCaptions);
            this.tabPage3.Controls.Add(this.HMIButton);
            this.tabPage3.Controls.Add(this.HMIFileName);
            this.tabPage3.Controls.Add(this.HMIVisible);
            this.tabPage3.Controls.Add(this.ForceFilePreview);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.spacePriority);
            this.tabPage3.Controls.Add(this.CompressFile);
            this.tabPage3.Controls.Add(this.autodetectDXFDWG);
            this.tabPage3.Controls.Add(this.reverseZoom);
            this.tabPage3.Controls.Add(this.UseFileLocking);
            this.tabPage3.Controls.Add(this.SharedPathCombo);
            this.tabPage3.Controls.Add(this.ExpertUser);
            this.tabPage3.Controls.Add(this.TransparentImagesCheckbox);
            this.tabPage3.Controls.Add(this.UnitlessCombo);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Controls.Add(this.button1);
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Controls.Add(this.LangCombo);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.FloatingTimeout);
            this.tabPage3.Controls.Add(this.AutosaveDelay);
            this.tabPage3.Controls.Add(this.UndoSteps);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // UseMacMatCaching
            // 
            resources.ApplyResources(this.UseMacMatCaching, "UseMacMatCaching");
            this.UseMacMatCaching.Name = "UseMacMatCaching";
            this.UseMacMatCaching.UseVisualStyleBackColor = true;
            // 
            // AutoSaveFolder
            // 
            resources.ApplyResources(this.AutoSaveFolder, "AutoSaveFolder");
            this.AutoSaveFolder.Name = "AutoSaveFolder";
            this.AutoSaveFolder.UseVisualStyleBackColor = true;
            this.AutoSaveFolder.Click += new System.EventHandler(this.AutoSaveFolder_Click);
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // ShowCaptions
            // 
            resources.ApplyResources(this.ShowCaptions, "ShowCaptions");
            this.ShowCaptions.Name = "ShowCaptions";
            this.ShowCaptions.UseVisualStyleBackColor = true;
            // 
            // HMIButton
            // 
            resources.ApplyResources(this.HMIButton, "HMIButton");
            this.HMIButton.Name = "HMIButton";
            this.HMIButton.UseVisualStyleBackColor = true;
            this.HMIButton.Click += new System.EventHandler(this.button2_Click);
            // 
            // HMIFileName
            // 
            resources.ApplyResources(this.HMIFileName, "HMIFileName");
            this.HMIFileName.Name = "HMIFileName";
            this.HMIFileName.ReadOnly = true;
            // 
            // HMIVisible
            // 
            resources.ApplyResources(this.HMIVisible, "HMIVisible");
            this.HMIVisible.Name = "HMIVisible";
            this.HMIVisible.UseVisualStyleBackColor = true;
            this.HMIVisible.CheckedChanged += new System.EventHandler(this.HMIVisible_CheckedChanged);
            // 
            // ForceFilePreview
            // 
            resources.ApplyResources(this.ForceFilePreview, "ForceFilePreview");
            this.ForceFilePreview.Name = "ForceFilePreview";
            this.ForceFilePreview.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // spacePriority
            // 
            this.spacePriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.spacePriority.FormattingEnabled = true;
            this.spacePriority.Items.AddRange(new object[] {
            LTF.Pan,
            LTF.ViewWindow,
            LTF.CurrentLoaded});
            resources.ApplyResources(this.spacePriority, "spacePriority");
            this.spacePriority.Name = "spacePriority";
            // 
            // CompressFile
            // 
            resources.ApplyResources(this.CompressFile, "CompressFile");
            this.CompressFile.Name = "CompressFile";
            this.CompressFile.UseVisualStyleBackColor = true;
            // 
            // autodetectDXFDWG
            // 
            resources.ApplyResources(this.autodetectDXFDWG, "autodetectDXFDWG");
            this.autodetectDXFDWG.Name = "autodetectDXFDWG";
            this.autodetectDXFDWG.UseVisualStyleBackColor = true;
            // 
            // reverseZoom
            // 
            resources.ApplyResources(this.reverseZoom, "reverseZoom");
            this.reverseZoom.Name = "reverseZoom";
            this.reverseZoom.UseVisualStyleBackColor = true;
            // 
            // UseFileLocking
            // 
            resources.ApplyResources(this.UseFileLocking, "UseFileLocking");
            this.UseFileLocking.Name = "UseFileLocking";
            this.UseFileLocking.UseVisualStyleBackColor = true;
            // 
            // SharedPathCombo
            // 
            resources.ApplyResources(this.SharedPathCombo, "SharedPathCombo");
            this.SharedPathCombo.FormattingEnabled = true;
            this.SharedPathCombo.Name = "SharedPathCombo";
            this.SharedPathCombo.SelectedIndexChanged += new System.EventHandler(this.SharedPathCombo_SelectedIndexChanged);
            this.SharedPathCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SharedPathCombo_KeyDown);
            // 
            // ExpertUser
            // 
            resources.ApplyResources(this.ExpertUser, "ExpertUser");
            this.ExpertUser.Name = "ExpertUser";
            this.ExpertUser.UseVisualStyleBackColor = true;
            // 
            // TransparentImagesCheckbox
            // 
            resources.ApplyResources(this.TransparentImagesCheckbox, "TransparentImagesCheckbox");
            this.TransparentImagesCheckbox.Name = "TransparentImagesCheckbox";
            this.TransparentImagesCheckbox.UseVisualStyleBackColor = true;
            // 
            // UnitlessCombo
            // 
            this.UnitlessCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UnitlessCombo.FormattingEnabled = true;
            this.UnitlessCombo.Items.AddRange(new object[] {
            LTF.Current_Scale,
            LTF.Inches_to_Millimeters,
            LTF.Feet_to_Meters,
            LTF.Meters_to_Feet});
            resources.ApplyResources(this.UnitlessCombo, "UnitlessCombo");
            this.UnitlessCombo.Name = "UnitlessCombo";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // LangCombo
            // 
            this.LangCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LangCombo.FormattingEnabled = true;
            resources.ApplyResources(this.LangCombo, LTF.language);
            this.LangCombo.Name = LTF.language;
            this.LangCombo.Sorted = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // FloatingTimeout
            // 
            this.FloatingTimeout.DecimalPlaces = 0;
            this.FloatingTimeout.DefaultColor = System.Drawing.Color.Blue;
            this.FloatingTimeout.EditUnit = DALVEREX.DORROTRA.UnitType.Millisecond;
            this.FloatingTimeout.EditValue = 3000;
            resources.ApplyResources(this.FloatingTimeout, "FloatingTimeout");
            this.FloatingTimeout.MaxValue = 30000;
            this.FloatingTimeout.MaxValueEnabled = true;
            this.FloatingTimeout.MinValue = 1000;
            this.FloatingTimeout.MinValueEnabled = true;
            this.FloatingTimeout.Name = "FloatingTimeout";
            this.FloatingTimeout.TextBackColor = System.Drawing.SystemColors.Window;
            this.FloatingTimeout.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.FloatingTimeout.USDecimalPlaces = 0;
            this.FloatingTimeout.Value = 3000;
            // 
            // AutosaveDelay
            // 
            this.AutosaveDelay.DecimalPlaces = 0;
            this.AutosaveDelay.DefaultColor = System.Drawing.Color.Blue;
            this.AutosaveDelay.EditValue = 0;
            resources.ApplyResources(this.AutosaveDelay, "AutosaveDelay");
            this.AutosaveDelay.MaxValue = 1000;
            this.AutosaveDelay.MinValue = 0;
            this.AutosaveDelay.Name = "AutosaveDelay";
            this.AutosaveDelay.TextBackColor = System.Drawing.SystemColors.Window;
            this.AutosaveDelay.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AutosaveDelay.USDecimalPlaces = 0;
            // 
            // UndoSteps
            // 
            this.UndoSteps.DecimalPlaces = 0;
            this.UndoSteps.DefaultColor = System.Drawing.Color.Blue;
            this.UndoSteps.EditValue = 0;
            resources.ApplyResources(this.UndoSteps, "UndoSteps");
            this.UndoSteps.MaxValue = 1000;
            this.UndoSteps.MinValue = 0;
            this.UndoSteps.Name = "UndoSteps";
            this.UndoSteps.TextBackColor = System.Drawing.SystemColors.Window;
            this.UndoSteps.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.UndoSteps.USDecimalPlaces = 0;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.panel1);
            this.tabPage4.Controls.Add(this.UseProxy);
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.ProxyHost);
            this.panel1.Controls.Add(this.label11);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.ProxyPassword);
            this.panel1.Controls.Add(this.ProxyPort);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.ProxyUserName);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // ProxyHost
            // 
            resources.ApplyResources(this.ProxyHost, "ProxyHost");
            this.ProxyHost.Name = "ProxyHost";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // ProxyPassword
            // 
            resources.ApplyResources(this.ProxyPassword, "ProxyPassword");
            this.ProxyPassword.Name = "ProxyPassword";
            // 
            // ProxyPort
            // 
            resources.ApplyResources(this.ProxyPort, "ProxyPort");
            this.ProxyPort.Name = "ProxyPort";
            this.ProxyPort.Validating += new System.ComponentModel.CancelEventHandler(this.ProxyPort_Validating);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // ProxyUserName
            // 
            resources.ApplyResources(this.ProxyUserName, "ProxyUserName");
            this.ProxyUserName.Name = "ProxyUserName";
            // 
            // UseProxy
            // 
            resources.ApplyResources(this.UseProxy, "UseProxy");
            this.UseProxy.Name = "UseProxy";
            this.UseProxy.UseVisualStyleBackColor = true;
            this.UseProxy.CheckedChanged += new System.EventHandler(this.UseProxy_CheckedChanged);
            // 
            // colorDialog1
            // 
            this.colorDialog1.FullOpen = true;
            // 
            // PreferencesForm
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.FilledSheets);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = LTF.VariablesForm;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PreferencesForm_FormClosed);
            this.Load += new System.EventHandler(this.PreferencesForm_Load);
            this.Shown += new System.EventHandler(this.UserSettingsForm_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.CursorGroup.ResumeLayout(false);
            this.GripsGroup.ResumeLayout(false);
            this.GripsGroup.PerformLayout();
            this.GridGroup.ResumeLayout(false);
            this.GridGroup.PerformLayout();
            this.BackgroundGroup.ResumeLayout(false);
            this.BackgroundGroup.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.OrthoGroup.ResumeLayout(false);
            this.OrthoGroup.PerformLayout();
            this.SnapGroup.ResumeLayout(false);
            this.SnapGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion
}
