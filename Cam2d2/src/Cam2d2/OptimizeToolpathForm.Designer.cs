namespace Cam2d2
{
    partial class OptimizeToolpathForm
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
            devDept.Eyeshot.Control.CancelToolBarButton cancelToolBarButton1 = new devDept.Eyeshot.Control.CancelToolBarButton(ad.ajm.duv(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.ProgressBar progressBar1 = new devDept.Eyeshot.Control.ProgressBar(devDept.Eyeshot.Control.ProgressBar.styleType.Classic, 0, ad.ajm.fhi(), System.Drawing.Color.Black, System.Drawing.Color.Transparent, System.Drawing.Color.Green, 1D, true, cancelToolBarButton1, false, 0.1D, true);
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))), System.Drawing.Color.DodgerBlue, System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(229)))), ((int)(((byte)(232))))), 0.75D, null, devDept.Eyeshot.colorThemeType.None);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 45D), 380D, new devDept.Geometry.Quaternion(0.018434349666532526D, 0.039532590434972075D, 0.42221602280006187D, 0.90544518284475428D), devDept.Eyeshot.projectionType.Perspective, 40D, 7.1000027309864777D, false, 0.001D);
            devDept.Eyeshot.Control.HomeToolBarButton homeToolBarButton1 = new devDept.Eyeshot.Control.HomeToolBarButton(ad.ajm.fhj(), devDept.Eyeshot.Control.ToolBarButton.styleType.SimpleMode, true, true);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton1 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton(ad.ajm.fhk(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton(ad.ajm.fhl(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton(ad.ajm.fhm(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton(ad.ajm.fhn(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton(ad.ajm.fho(), devDept.Eyeshot.Control.ToolBarButton.styleType.ExtendedMode, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton(ad.ajm.fhp(), devDept.Eyeshot.Control.ToolBarButton.styleType.SimpleMode, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.TopLeft, true, new devDept.Eyeshot.Control.ToolBarButton[] {
            homeToolBarButton1,
            magnifyingGlassToolBarButton1,
            zoomWindowToolBarButton1,
            zoomToolBarButton1,
            panToolBarButton1,
            rotateToolBarButton1,
            zoomFitToolBarButton1});
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 10D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(0))))), false, true, false, false, 10, ((short)(100)), 10, System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90))))), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255))))));
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.ThreeAxisIcon, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, null, false);
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Right, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.TurnTableZUpYForward, devDept.Eyeshot.rotationCenterType.GlobalOriginCameraTarget, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Right, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.ZoomToCursorWithIntertia, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.PlaneSubEntities, false, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Right, devDept.Eyeshot.Control.modifierKeys.Control), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.TurnTableZUpYForward, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(808, 832), backgroundSettings1, camera1, new devDept.Eyeshot.Control.ToolBar[] {
            toolBar1}, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Control.Grid[] {
            grid1}, new devDept.Eyeshot.Control.OriginSymbol[] {
            originSymbol1}, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, devDept.Eyeshot.viewType.Trimetric);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(System.Drawing.Color.Black, System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80))))), System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80))))), System.Drawing.Color.OrangeRed, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(144)))), ((int)(((byte)(255))))), true, ad.ajm.fhq(), ad.ajm.fhr(), ad.ajm.fhs(), ad.ajm.fht(), ad.ajm.fhu(), ad.ajm.fhv(), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77))))), 'S', 'N', 'W', 'E', true, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false);
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.TiltChange = new DALVEREX.DORROTRA.UniEdit();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.GeometricAccuracy = new DALVEREX.DORROTRA.UniEdit();
            this.FeedChange = new DALVEREX.DORROTRA.UniEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.ZDiff2DArc = new DALVEREX.DORROTRA.UniEdit();
            this.VectorizingAngle = new DALVEREX.DORROTRA.UniEdit();
            this.MaxTiltChange = new DALVEREX.DORROTRA.UniEdit();
            this.ControllerAngleInterpolation = new System.Windows.Forms.CheckBox();
            this.DivideLongObjects = new System.Windows.Forms.CheckBox();
            this.LongestLine = new DALVEREX.DORROTRA.UniEdit();
            this.ShortestLine = new DALVEREX.DORROTRA.UniEdit();
            this.LargestSegmentAngle = new DALVEREX.DORROTRA.UniEdit();
            this.VectorizingAccuracy = new DALVEREX.DORROTRA.UniEdit();
            this.LargestRadius = new DALVEREX.DORROTRA.UniEdit();
            this.ShortestChorda = new DALVEREX.DORROTRA.UniEdit();
            this.VectorizeAll = new System.Windows.Forms.CheckBox();
            this.FLIN = new System.Windows.Forms.CheckBox();
            this.model1 = new devDept.Eyeshot.Control.Design();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.model1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.checkBox5);
            this.panel1.Controls.Add(this.checkBox4);
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.checkBox3);
            this.panel1.Controls.Add(this.checkBox2);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.TiltChange);
            this.panel1.Controls.Add(this.listBox1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.GeometricAccuracy);
            this.panel1.Controls.Add(this.FeedChange);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.ZDiff2DArc);
            this.panel1.Controls.Add(this.VectorizingAngle);
            this.panel1.Controls.Add(this.MaxTiltChange);
            this.panel1.Controls.Add(this.ControllerAngleInterpolation);
            this.panel1.Controls.Add(this.DivideLongObjects);
            this.panel1.Controls.Add(this.LongestLine);
            this.panel1.Controls.Add(this.ShortestLine);
            this.panel1.Controls.Add(this.LargestSegmentAngle);
            this.panel1.Controls.Add(this.VectorizingAccuracy);
            this.panel1.Controls.Add(this.LargestRadius);
            this.panel1.Controls.Add(this.ShortestChorda);
            this.panel1.Controls.Add(this.VectorizeAll);
            this.panel1.Controls.Add(this.FLIN);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = ad.ajm.dkr();
            this.panel1.Size = new System.Drawing.Size(355, 832);
            this.panel1.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(292, 516);
            this.label4.Name = ad.ajm.ebw();
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 129;
            this.label4.Text = ad.ajm.ebw();
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new System.Drawing.Point(181, 406);
            this.checkBox5.Name = ad.ajm.fzr();
            this.checkBox5.Size = new System.Drawing.Size(78, 17);
            this.checkBox5.TabIndex = 128;
            this.checkBox5.Text = ad.ajm.fzs();
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new System.Drawing.Point(12, 406);
            this.checkBox4.Name = ad.ajm.fzt();
            this.checkBox4.Size = new System.Drawing.Size(66, 17);
            this.checkBox4.TabIndex = 127;
            this.checkBox4.Text = ad.ajm.fzu();
            this.checkBox4.UseVisualStyleBackColor = true;
            // 
            // button4
            // 
            this.button4.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button4.Location = new System.Drawing.Point(164, 484);
            this.button4.Name = ad.ajm.dkt();
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 126;
            this.button4.Text = ad.ajm.duv();
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button3.Location = new System.Drawing.Point(82, 485);
            this.button3.Name = ad.ajm.dku();
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 125;
            this.button3.Text = ad.ajm.duw();
            this.button3.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Checked = true;
            this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3.Location = new System.Drawing.Point(12, 360);
            this.checkBox3.Name = ad.ajm.fbc();
            this.checkBox3.Size = new System.Drawing.Size(46, 17);
            this.checkBox3.TabIndex = 124;
            this.checkBox3.Text = ad.ajm.fzv();
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Location = new System.Drawing.Point(12, 336);
            this.checkBox2.Name = ad.ajm.dkv();
            this.checkBox2.Size = new System.Drawing.Size(85, 17);
            this.checkBox2.TabIndex = 123;
            this.checkBox2.Text = ad.ajm.fzw();
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(12, 312);
            this.checkBox1.Name = ad.ajm.dkw();
            this.checkBox1.Size = new System.Drawing.Size(61, 17);
            this.checkBox1.TabIndex = 122;
            this.checkBox1.Text = ad.ajm.fzx();
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(194, 516);
            this.label3.Name = ad.ajm.eav();
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 121;
            this.label3.Text = ad.ajm.eav();
            // 
            // TiltChange
            // 
            this.TiltChange.DefaultColor = System.Drawing.Color.Blue;
            this.TiltChange.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.TiltChange.EditValue = 5D;
            this.TiltChange.FixedDecimals = true;
            this.TiltChange.Location = new System.Drawing.Point(181, 36);
            this.TiltChange.Margin = new System.Windows.Forms.Padding(4);
            this.TiltChange.MaxValue = 360D;
            this.TiltChange.MinValue = 1D;
            this.TiltChange.Name = ad.ajm.foh();
            this.TiltChange.Size = new System.Drawing.Size(146, 36);
            this.TiltChange.SymbolText = ad.ajm.fzy();
            this.TiltChange.TabIndex = 120;
            this.TiltChange.TextBackColor = System.Drawing.SystemColors.Window;
            this.TiltChange.USDecimalPlaces = 1;
            this.TiltChange.USEditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.TiltChange.Value = 5D;
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(12, 532);
            this.listBox1.Name = ad.ajm.dxp();
            this.listBox1.Size = new System.Drawing.Size(330, 160);
            this.listBox1.TabIndex = 119;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 516);
            this.label2.Name = ad.ajm.dtj();
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 118;
            this.label2.Text = ad.ajm.dtj();
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(181, 447);
            this.button2.Name = ad.ajm.dky();
            this.button2.Size = new System.Drawing.Size(144, 23);
            this.button2.TabIndex = 117;
            this.button2.Text = ad.ajm.fzz();
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(13, 447);
            this.button1.Name = ad.ajm.dlc();
            this.button1.Size = new System.Drawing.Size(144, 23);
            this.button1.TabIndex = 116;
            this.button1.Text = ad.ajm.gaa();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // GeometricAccuracy
            // 
            this.GeometricAccuracy.DecimalPlaces = 4;
            this.GeometricAccuracy.DefaultColor = System.Drawing.Color.Blue;
            this.GeometricAccuracy.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.GeometricAccuracy.EditValue = 0.1D;
            this.GeometricAccuracy.FixedDecimals = true;
            this.GeometricAccuracy.Location = new System.Drawing.Point(181, 274);
            this.GeometricAccuracy.Margin = new System.Windows.Forms.Padding(4);
            this.GeometricAccuracy.MaxValue = 10D;
            this.GeometricAccuracy.MaxValueEnabled = true;
            this.GeometricAccuracy.MinValue = 9.999999999999999E-05D;
            this.GeometricAccuracy.MinValueEnabled = true;
            this.GeometricAccuracy.Name = ad.ajm.gab();
            this.GeometricAccuracy.Size = new System.Drawing.Size(146, 36);
            this.GeometricAccuracy.SymbolText = ad.ajm.gac();
            this.GeometricAccuracy.TabIndex = 115;
            this.GeometricAccuracy.TextBackColor = System.Drawing.SystemColors.Window;
            this.GeometricAccuracy.USDecimalPlaces = 5;
            this.GeometricAccuracy.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.GeometricAccuracy.Value = 0.1D;
            // 
            // FeedChange
            // 
            this.FeedChange.DefaultColor = System.Drawing.Color.Blue;
            this.FeedChange.EditValue = 10D;
            this.FeedChange.Location = new System.Drawing.Point(181, 231);
            this.FeedChange.Name = ad.ajm.gad();
            this.FeedChange.Size = new System.Drawing.Size(146, 36);
            this.FeedChange.SymbolText = ad.ajm.gae();
            this.FeedChange.TabIndex = 114;
            this.FeedChange.TextBackColor = System.Drawing.SystemColors.Window;
            this.FeedChange.Value = 10D;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(194, 364);
            this.label1.Name = ad.ajm.dlb();
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 111;
            this.label1.Text = ad.ajm.gaf();
            // 
            // ZDiff2DArc
            // 
            this.ZDiff2DArc.DecimalPlaces = 4;
            this.ZDiff2DArc.DefaultColor = System.Drawing.Color.Blue;
            this.ZDiff2DArc.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ZDiff2DArc.EditValue = 0D;
            this.ZDiff2DArc.FixedDecimals = true;
            this.ZDiff2DArc.Location = new System.Drawing.Point(12, 264);
            this.ZDiff2DArc.Margin = new System.Windows.Forms.Padding(4);
            this.ZDiff2DArc.MaxValue = 10D;
            this.ZDiff2DArc.MaxValueEnabled = true;
            this.ZDiff2DArc.MinValue = 9.999999999999999E-05D;
            this.ZDiff2DArc.MinValueEnabled = true;
            this.ZDiff2DArc.Name = ad.ajm.gag();
            this.ZDiff2DArc.Size = new System.Drawing.Size(146, 36);
            this.ZDiff2DArc.SymbolText = ad.ajm.gah();
            this.ZDiff2DArc.TabIndex = 110;
            this.ZDiff2DArc.TextBackColor = System.Drawing.SystemColors.Window;
            this.ZDiff2DArc.USDecimalPlaces = 5;
            this.ZDiff2DArc.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // VectorizingAngle
            // 
            this.VectorizingAngle.DecimalPlaces = 1;
            this.VectorizingAngle.DefaultColor = System.Drawing.Color.Blue;
            this.VectorizingAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.VectorizingAngle.EditValue = 0D;
            this.VectorizingAngle.FixedDecimals = true;
            this.VectorizingAngle.Location = new System.Drawing.Point(13, 77);
            this.VectorizingAngle.Margin = new System.Windows.Forms.Padding(4);
            this.VectorizingAngle.MaxValue = 360D;
            this.VectorizingAngle.MaxValueEnabled = true;
            this.VectorizingAngle.MinValue = 1D;
            this.VectorizingAngle.MinValueEnabled = true;
            this.VectorizingAngle.Name = ad.ajm.gai();
            this.VectorizingAngle.Size = new System.Drawing.Size(145, 36);
            this.VectorizingAngle.SymbolText = ad.ajm.gaj();
            this.VectorizingAngle.TabIndex = 109;
            this.VectorizingAngle.TextBackColor = System.Drawing.SystemColors.Window;
            this.VectorizingAngle.USDecimalPlaces = 1;
            this.VectorizingAngle.USEditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            // 
            // MaxTiltChange
            // 
            this.MaxTiltChange.DefaultColor = System.Drawing.Color.Blue;
            this.MaxTiltChange.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.MaxTiltChange.EditValue = 5D;
            this.MaxTiltChange.FixedDecimals = true;
            this.MaxTiltChange.Location = new System.Drawing.Point(181, 318);
            this.MaxTiltChange.Margin = new System.Windows.Forms.Padding(4);
            this.MaxTiltChange.MaxValue = 360D;
            this.MaxTiltChange.MinValue = 1D;
            this.MaxTiltChange.Name = ad.ajm.fur();
            this.MaxTiltChange.Size = new System.Drawing.Size(146, 36);
            this.MaxTiltChange.SymbolText = ad.ajm.gak();
            this.MaxTiltChange.TabIndex = 108;
            this.MaxTiltChange.TextBackColor = System.Drawing.SystemColors.Window;
            this.MaxTiltChange.USDecimalPlaces = 1;
            this.MaxTiltChange.USEditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.MaxTiltChange.Value = 5D;
            // 
            // ControllerAngleInterpolation
            // 
            this.ControllerAngleInterpolation.AutoSize = true;
            this.ControllerAngleInterpolation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ControllerAngleInterpolation.Location = new System.Drawing.Point(181, 12);
            this.ControllerAngleInterpolation.Name = ad.ajm.gal();
            this.ControllerAngleInterpolation.Size = new System.Drawing.Size(159, 17);
            this.ControllerAngleInterpolation.TabIndex = 107;
            this.ControllerAngleInterpolation.Text = ad.ajm.gam();
            this.ControllerAngleInterpolation.UseVisualStyleBackColor = true;
            // 
            // DivideLongObjects
            // 
            this.DivideLongObjects.AutoSize = true;
            this.DivideLongObjects.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.DivideLongObjects.Location = new System.Drawing.Point(181, 96);
            this.DivideLongObjects.Name = ad.ajm.gan();
            this.DivideLongObjects.Size = new System.Drawing.Size(116, 17);
            this.DivideLongObjects.TabIndex = 95;
            this.DivideLongObjects.Text = ad.ajm.gao();
            this.DivideLongObjects.UseVisualStyleBackColor = true;
            // 
            // LongestLine
            // 
            this.LongestLine.DefaultColor = System.Drawing.Color.Blue;
            this.LongestLine.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LongestLine.EditValue = 0D;
            this.LongestLine.FixedDecimals = true;
            this.LongestLine.Location = new System.Drawing.Point(200, 120);
            this.LongestLine.Margin = new System.Windows.Forms.Padding(4);
            this.LongestLine.MaxValue = 99000D;
            this.LongestLine.MaxValueEnabled = true;
            this.LongestLine.MinValue = 1D;
            this.LongestLine.MinValueEnabled = true;
            this.LongestLine.Name = ad.ajm.gaq();
            this.LongestLine.Size = new System.Drawing.Size(146, 36);
            this.LongestLine.SymbolText = ad.ajm.gar();
            this.LongestLine.TabIndex = 96;
            this.LongestLine.TextBackColor = System.Drawing.SystemColors.Window;
            this.LongestLine.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ShortestLine
            // 
            this.ShortestLine.DefaultColor = System.Drawing.Color.Blue;
            this.ShortestLine.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ShortestLine.EditValue = 0D;
            this.ShortestLine.FixedDecimals = true;
            this.ShortestLine.Location = new System.Drawing.Point(181, 164);
            this.ShortestLine.Margin = new System.Windows.Forms.Padding(4);
            this.ShortestLine.MaxValue = 5D;
            this.ShortestLine.MaxValueEnabled = true;
            this.ShortestLine.MinValue = 0D;
            this.ShortestLine.MinValueEnabled = true;
            this.ShortestLine.Name = ad.ajm.gat();
            this.ShortestLine.Size = new System.Drawing.Size(146, 36);
            this.ShortestLine.SymbolText = ad.ajm.gau();
            this.ShortestLine.TabIndex = 104;
            this.ShortestLine.TextBackColor = System.Drawing.SystemColors.Window;
            this.ShortestLine.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // LargestSegmentAngle
            // 
            this.LargestSegmentAngle.DecimalPlaces = 1;
            this.LargestSegmentAngle.DefaultColor = System.Drawing.Color.Blue;
            this.LargestSegmentAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.LargestSegmentAngle.EditValue = 0D;
            this.LargestSegmentAngle.FixedDecimals = true;
            this.LargestSegmentAngle.Location = new System.Drawing.Point(12, 135);
            this.LargestSegmentAngle.Margin = new System.Windows.Forms.Padding(4);
            this.LargestSegmentAngle.MaxValue = 360D;
            this.LargestSegmentAngle.MaxValueEnabled = true;
            this.LargestSegmentAngle.MinValue = 1D;
            this.LargestSegmentAngle.MinValueEnabled = true;
            this.LargestSegmentAngle.Name = ad.ajm.gav();
            this.LargestSegmentAngle.Size = new System.Drawing.Size(145, 36);
            this.LargestSegmentAngle.SymbolText = ad.ajm.gaw();
            this.LargestSegmentAngle.TabIndex = 97;
            this.LargestSegmentAngle.TextBackColor = System.Drawing.SystemColors.Window;
            this.LargestSegmentAngle.USDecimalPlaces = 1;
            this.LargestSegmentAngle.USEditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            // 
            // VectorizingAccuracy
            // 
            this.VectorizingAccuracy.DecimalPlaces = 4;
            this.VectorizingAccuracy.DefaultColor = System.Drawing.Color.Blue;
            this.VectorizingAccuracy.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.VectorizingAccuracy.EditValue = 0D;
            this.VectorizingAccuracy.FixedDecimals = true;
            this.VectorizingAccuracy.Location = new System.Drawing.Point(13, 36);
            this.VectorizingAccuracy.Margin = new System.Windows.Forms.Padding(4);
            this.VectorizingAccuracy.MaxValue = 10D;
            this.VectorizingAccuracy.MaxValueEnabled = true;
            this.VectorizingAccuracy.MinValue = 9.999999999999999E-05D;
            this.VectorizingAccuracy.MinValueEnabled = true;
            this.VectorizingAccuracy.Name = ad.ajm.gax();
            this.VectorizingAccuracy.Size = new System.Drawing.Size(146, 36);
            this.VectorizingAccuracy.SymbolText = ad.ajm.gay();
            this.VectorizingAccuracy.TabIndex = 94;
            this.VectorizingAccuracy.TextBackColor = System.Drawing.SystemColors.Window;
            this.VectorizingAccuracy.USDecimalPlaces = 5;
            this.VectorizingAccuracy.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // LargestRadius
            // 
            this.LargestRadius.DefaultColor = System.Drawing.Color.Blue;
            this.LargestRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LargestRadius.EditValue = 0D;
            this.LargestRadius.FixedDecimals = true;
            this.LargestRadius.Location = new System.Drawing.Point(12, 220);
            this.LargestRadius.Margin = new System.Windows.Forms.Padding(4);
            this.LargestRadius.MaxValue = 99000D;
            this.LargestRadius.MaxValueEnabled = true;
            this.LargestRadius.MinValue = 1D;
            this.LargestRadius.MinValueEnabled = true;
            this.LargestRadius.Name = ad.ajm.gaz();
            this.LargestRadius.Size = new System.Drawing.Size(146, 36);
            this.LargestRadius.SymbolText = ad.ajm.gba();
            this.LargestRadius.TabIndex = 93;
            this.LargestRadius.TextBackColor = System.Drawing.SystemColors.Window;
            this.LargestRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // ShortestChorda
            // 
            this.ShortestChorda.DecimalPlaces = 4;
            this.ShortestChorda.DefaultColor = System.Drawing.Color.Blue;
            this.ShortestChorda.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ShortestChorda.EditValue = 0D;
            this.ShortestChorda.FixedDecimals = true;
            this.ShortestChorda.Location = new System.Drawing.Point(12, 179);
            this.ShortestChorda.Margin = new System.Windows.Forms.Padding(4);
            this.ShortestChorda.MaxValue = 5D;
            this.ShortestChorda.MaxValueEnabled = true;
            this.ShortestChorda.MinValue = 0D;
            this.ShortestChorda.MinValueEnabled = true;
            this.ShortestChorda.Name = ad.ajm.gbb();
            this.ShortestChorda.Size = new System.Drawing.Size(146, 36);
            this.ShortestChorda.SymbolText = ad.ajm.gbc();
            this.ShortestChorda.TabIndex = 92;
            this.ShortestChorda.TextBackColor = System.Drawing.SystemColors.Window;
            this.ShortestChorda.USDecimalPlaces = 5;
            this.ShortestChorda.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // VectorizeAll
            // 
            this.VectorizeAll.AutoSize = true;
            this.VectorizeAll.Location = new System.Drawing.Point(12, 12);
            this.VectorizeAll.Name = ad.ajm.gbd();
            this.VectorizeAll.Size = new System.Drawing.Size(93, 17);
            this.VectorizeAll.TabIndex = 1;
            this.VectorizeAll.Text = ad.ajm.gbe();
            this.VectorizeAll.UseVisualStyleBackColor = true;
            // 
            // FLIN
            // 
            this.FLIN.AutoSize = true;
            this.FLIN.Location = new System.Drawing.Point(12, 383);
            this.FLIN.Name = ad.ajm.frp();
            this.FLIN.Size = new System.Drawing.Size(49, 17);
            this.FLIN.TabIndex = 0;
            this.FLIN.Text = ad.ajm.frp();
            this.FLIN.UseVisualStyleBackColor = true;
            // 
            // model1
            // 
            this.model1.Cursor = System.Windows.Forms.Cursors.Default;
            this.model1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.model1.Location = new System.Drawing.Point(355, 0);
            this.model1.Name = ad.ajm.fhw();
            this.model1.ProgressBar = progressBar1;
            this.model1.Size = new System.Drawing.Size(812, 832);
            this.model1.TabIndex = 1;
            this.model1.Text = ad.ajm.fhw();
            originSymbol1.LabelFont = new System.Drawing.Font(ad.ajm.dkf(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            coordinateSystemIcon1.LabelFont = new System.Drawing.Font(ad.ajm.dkf(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[0];
            viewCubeIcon1.Font = null;
            viewCubeIcon1.InitialRotation = new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D);
            viewport1.ViewCubeIcon = viewCubeIcon1;
            this.model1.Viewports.Add(viewport1);
            // 
            // OptimizeToolpathForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button4;
            this.ClientSize = new System.Drawing.Size(1167, 832);
            this.Controls.Add(this.model1);
            this.Controls.Add(this.panel1);
            this.Name = ad.ajm.gbf();
            this.Text = ad.ajm.gbf();
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.OptimizeToolpathForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.model1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private devDept.Eyeshot.Control.Design model1;
        private System.Windows.Forms.CheckBox FLIN;
        private System.Windows.Forms.CheckBox VectorizeAll;
        private System.Windows.Forms.CheckBox DivideLongObjects;
        private DALVEREX.DORROTRA.UniEdit LongestLine;
        private DALVEREX.DORROTRA.UniEdit ShortestLine;
        private DALVEREX.DORROTRA.UniEdit LargestSegmentAngle;
        private DALVEREX.DORROTRA.UniEdit VectorizingAccuracy;
        private DALVEREX.DORROTRA.UniEdit LargestRadius;
        private DALVEREX.DORROTRA.UniEdit ShortestChorda;
        private System.Windows.Forms.Label label1;
        private DALVEREX.DORROTRA.UniEdit ZDiff2DArc;
        private DALVEREX.DORROTRA.UniEdit VectorizingAngle;
        private DALVEREX.DORROTRA.UniEdit MaxTiltChange;
        private System.Windows.Forms.CheckBox ControllerAngleInterpolation;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private DALVEREX.DORROTRA.UniEdit GeometricAccuracy;
        private DALVEREX.DORROTRA.UniEdit FeedChange;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox listBox1;
        private DALVEREX.DORROTRA.UniEdit TiltChange;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.Label label4;
    }
}
