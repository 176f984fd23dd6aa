namespace Cam2d2 {
    partial class DefineBevelForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineBevelForm));
            devDept.Eyeshot.Control.ButtonSettings buttonSettings1 = new devDept.Eyeshot.Control.ButtonSettings(32, 0, 4, System.Drawing.Color.OrangeRed);
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.CubicGradient, System.Drawing.Color.FromArgb(((int)(((byte)(46)))), ((int)(((byte)(82)))), ((int)(((byte)(103))))), System.Drawing.Color.White, System.Drawing.Color.FromArgb(((int)(((byte)(18)))), ((int)(((byte)(32)))), ((int)(((byte)(41))))), 0.75D, ((System.Drawing.Image)(null)), devDept.Eyeshot.colorThemeType.Auto, 0.33D);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 0D), 100D, new devDept.Geometry.Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Eyeshot.projectionType.Orthographic, 50D, 15.599999469096439D, false, 0.001D);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton(ad.ajm.fhl(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton(ad.ajm.fhm(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton(ad.ajm.fhn(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton(ad.ajm.fho(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton(ad.ajm.fhp(), devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] {
            zoomWindowToolBarButton1,
            zoomToolBarButton1,
            panToolBarButton1,
            rotateToolBarButton1,
            zoomFitToolBarButton1});
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point2D(-180D, -180D), new devDept.Geometry.Point2D(180D, 180D), 10D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))), System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))), false, true, false, false, 10, 100, 5, System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180))))), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255))))));
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.ViewportCenter, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Control), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.DeepSkyBlue, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(375, 390), backgroundSettings1, camera1, new devDept.Eyeshot.Control.ToolBar[] {
            toolBar1}, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Control.Grid[] {
            grid1}, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, devDept.Eyeshot.viewType.Trimetric);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(System.Drawing.Color.Black, System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80))))), System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80))))), System.Drawing.Color.OrangeRed, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, true);
            devDept.Eyeshot.Control.Legend legend1 = new devDept.Eyeshot.Control.Legend(0D, 100D, ad.ajm.fwr(), ad.ajm.gbz(), new System.Drawing.Point(24, 24), new System.Drawing.Size(10, 30), true, false, false, ad.ajm.gca(), System.Drawing.Color.Transparent, System.Drawing.Color.Black, System.Drawing.Color.Black, new System.Drawing.Color[] {
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(63)))), ((int)(((byte)(255))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(255))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(191)))), ((int)(((byte)(255))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(191))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(127))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(63))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(255)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(255)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(127)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(63)))), ((int)(((byte)(0))))),
            System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))))}, true, false);
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.Ball, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, null, true);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(69)))), ((int)(((byte)(0))))), true, ad.ajm.fhq(), ad.ajm.fhr(), ad.ajm.fhs(), ad.ajm.fht(), ad.ajm.fhu(), ad.ajm.fhv(), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(211)))), ((int)(((byte)(211))))), 'S', 'N', 'W', 'E', true, System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33))))), System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224))))), 120, true, true, null, null, null, null, null, null, true);
            button2 = new System.Windows.Forms.Button();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            radioButton4 = new System.Windows.Forms.RadioButton();
            radioButton3 = new System.Windows.Forms.RadioButton();
            Clone = new System.Windows.Forms.Button();
            button10 = new System.Windows.Forms.Button();
            button9 = new System.Windows.Forms.Button();
            button6 = new System.Windows.Forms.Button();
            comboBox1 = new System.Windows.Forms.ComboBox();
            button3 = new System.Windows.Forms.Button();
            button7 = new System.Windows.Forms.Button();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            this.Tree = new Cam2d2.MultiSelectTreeview();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.A = new DALVEREX.DORROTRA.UniEdit();
            this.B = new DALVEREX.DORROTRA.UniEdit();
            this.C = new DALVEREX.DORROTRA.UniEdit();
            this.D = new DALVEREX.DORROTRA.UniEdit();
            tabPage2 = new System.Windows.Forms.TabPage();
            uniEdit2 = new DALVEREX.DORROTRA.UniEdit();
            uniEdit1 = new DALVEREX.DORROTRA.UniEdit();
            radioButton2 = new System.Windows.Forms.RadioButton();
            radioButton1 = new System.Windows.Forms.RadioButton();
            label1 = new System.Windows.Forms.Label();
            button11 = new System.Windows.Forms.Button();
            button8 = new System.Windows.Forms.Button();
            button5 = new System.Windows.Forms.Button();
            button4 = new System.Windows.Forms.Button();
            button1 = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            panel1 = new System.Windows.Forms.Panel();
            this.singleViewportLayout1 = new devDept.Eyeshot.Control.Design();
            checkBox1 = new System.Windows.Forms.CheckBox();
            toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            tabPage2.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).BeginInit();
            this.SuspendLayout();
            // 
            // button2
            // 
            resources.ApplyResources(button2, ad.ajm.dky());
            button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button2.Name = ad.ajm.dky();
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, ad.ajm.dsm());
            this.tabControl1.Controls.Add(tabPage1);
            this.tabControl1.Controls.Add(tabPage2);
            this.tabControl1.Name = ad.ajm.dsm();
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(radioButton4);
            tabPage1.Controls.Add(radioButton3);
            tabPage1.Controls.Add(Clone);
            tabPage1.Controls.Add(button10);
            tabPage1.Controls.Add(button9);
            tabPage1.Controls.Add(button6);
            tabPage1.Controls.Add(comboBox1);
            tabPage1.Controls.Add(button3);
            tabPage1.Controls.Add(button7);
            tabPage1.Controls.Add(pictureBox1);
            tabPage1.Controls.Add(this.Tree);
            tabPage1.Controls.Add(this.A);
            tabPage1.Controls.Add(this.B);
            tabPage1.Controls.Add(this.C);
            tabPage1.Controls.Add(this.D);
            resources.ApplyResources(tabPage1, ad.ajm.dsn());
            tabPage1.Name = ad.ajm.dsn();
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // radioButton4
            // 
            resources.ApplyResources(radioButton4, ad.ajm.ecz());
            radioButton4.Name = ad.ajm.ecz();
            radioButton4.UseVisualStyleBackColor = true;
            // 
            // radioButton3
            // 
            resources.ApplyResources(radioButton3, ad.ajm.edc());
            radioButton3.Checked = true;
            radioButton3.Name = ad.ajm.edc();
            radioButton3.TabStop = true;
            radioButton3.UseVisualStyleBackColor = true;
            radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
            // 
            // Clone
            // 
            resources.ApplyResources(Clone, ad.ajm.hxs());
            Clone.Name = ad.ajm.hxs();
            Clone.UseVisualStyleBackColor = true;
            Clone.Click += new System.EventHandler(this.Clone_Click);
            // 
            // button10
            // 
            resources.ApplyResources(button10, ad.ajm.ghs());
            button10.Name = ad.ajm.ghs();
            button10.UseVisualStyleBackColor = true;
            button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // button9
            // 
            resources.ApplyResources(button9, ad.ajm.dxw());
            button9.Name = ad.ajm.dxw();
            button9.UseVisualStyleBackColor = true;
            button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // button6
            // 
            resources.ApplyResources(button6, ad.ajm.dks());
            button6.Image = DALVEREX.DORROTRA.Glyphs.Pick;
            button6.Name = ad.ajm.dks();
            toolTip1.SetToolTip(button6, resources.GetString(ad.ajm.gmk()));
            button6.UseVisualStyleBackColor = true;
            button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // comboBox1
            // 
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            resources.ApplyResources(comboBox1, ad.ajm.dwy());
            comboBox1.Name = ad.ajm.dwy();
            comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // button3
            // 
            resources.ApplyResources(button3, ad.ajm.dku());
            button3.Image = DALVEREX.DORROTRA.Glyphs.stdbtn_undo;
            button3.Name = ad.ajm.dku();
            toolTip1.SetToolTip(button3, resources.GetString(ad.ajm.gcc()));
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(this.button3_Click_1);
            // 
            // button7
            // 
            resources.ApplyResources(button7, ad.ajm.flm());
            button7.Name = ad.ajm.flm();
            button7.UseVisualStyleBackColor = true;
            button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = System.Drawing.Color.White;
            pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(pictureBox1, ad.ajm.dkz());
            pictureBox1.Name = ad.ajm.dkz();
            pictureBox1.TabStop = false;
            pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            // 
            // Tree
            // 
            this.Tree.HideSelection = false;
            this.Tree.ImageList = this.imageList1;
            resources.ApplyResources(this.Tree, ad.ajm.hxt());
            this.Tree.Name = ad.ajm.hxt();
            this.Tree.SelectedNodes = (System.Collections.Generic.List<System.Windows.Forms.TreeNode>)(resources.GetObject(ad.ajm.hxu()));
            this.Tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.Tree_AfterSelect);
            this.Tree.DoubleClick += new System.EventHandler(this.Tree_DoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ad.ajm.edq())));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, ad.ajm.hxv());
            this.imageList1.Images.SetKeyName(1, ad.ajm.hxw());
            this.imageList1.Images.SetKeyName(2, ad.ajm.hxx());
            this.imageList1.Images.SetKeyName(3, ad.ajm.hxy());
            this.imageList1.Images.SetKeyName(4, ad.ajm.hxz());
            this.imageList1.Images.SetKeyName(5, ad.ajm.hya());
            this.imageList1.Images.SetKeyName(6, ad.ajm.hyb());
            this.imageList1.Images.SetKeyName(7, ad.ajm.hyc());
            // 
            // A
            // 
            this.A.DecimalPlaces = 2;
            this.A.DefaultColor = System.Drawing.Color.Blue;
            this.A.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.A.EditValue = 0;
            resources.ApplyResources(this.A, ad.ajm.eeb());
            this.A.MaxValue = 90;
            this.A.MaxValueEnabled = true;
            this.A.MinValue = 0;
            this.A.MinValueEnabled = true;
            this.A.Name = ad.ajm.eeb();
            this.A.TextBackColor = System.Drawing.SystemColors.Window;
            this.A.Validated += new System.EventHandler(this.A_Validated);
            // 
            // B
            // 
            this.B.DecimalPlaces = 2;
            this.B.DefaultColor = System.Drawing.Color.Blue;
            this.B.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.B.EditValue = 0;
            resources.ApplyResources(this.B, ad.ajm.fgm());
            this.B.MaxValueEnabled = true;
            this.B.MinValue = 0;
            this.B.MinValueEnabled = true;
            this.B.Name = ad.ajm.fgm();
            this.B.TextBackColor = System.Drawing.SystemColors.Window;
            this.B.USDecimalPlaces = 3;
            this.B.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.B.Validated += new System.EventHandler(this.B_Validated);
            // 
            // C
            // 
            this.C.DecimalPlaces = 2;
            this.C.DefaultColor = System.Drawing.Color.Blue;
            this.C.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.C.EditValue = 0;
            resources.ApplyResources(this.C, ad.ajm.fgc());
            this.C.MaxValue = 90;
            this.C.MaxValueEnabled = true;
            this.C.MinValue = 0;
            this.C.MinValueEnabled = true;
            this.C.Name = ad.ajm.fgc();
            this.C.TextBackColor = System.Drawing.SystemColors.Window;
            this.C.Validated += new System.EventHandler(this.C_Validated);
            // 
            // D
            // 
            this.D.DecimalPlaces = 2;
            this.D.DefaultColor = System.Drawing.Color.Blue;
            this.D.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.D.EditValue = 0;
            resources.ApplyResources(this.D, ad.ajm.fgn());
            this.D.MaxValueEnabled = true;
            this.D.MinValue = 0;
            this.D.MinValueEnabled = true;
            this.D.Name = ad.ajm.fgn();
            this.D.TextBackColor = System.Drawing.SystemColors.Window;
            this.D.USDecimalPlaces = 3;
            this.D.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.D.Validated += new System.EventHandler(this.D_Validated);
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(uniEdit2);
            tabPage2.Controls.Add(uniEdit1);
            tabPage2.Controls.Add(radioButton2);
            tabPage2.Controls.Add(radioButton1);
            tabPage2.Controls.Add(label1);
            tabPage2.Controls.Add(button11);
            tabPage2.Controls.Add(button8);
            tabPage2.Controls.Add(button5);
            tabPage2.Controls.Add(button4);
            tabPage2.Controls.Add(button1);
            tabPage2.Controls.Add(listBox1);
            resources.ApplyResources(tabPage2, ad.ajm.dso());
            tabPage2.Name = ad.ajm.dso();
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // uniEdit2
            // 
            uniEdit2.DecimalPlaces = 1;
            uniEdit2.DefaultColor = System.Drawing.Color.Blue;
            uniEdit2.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            uniEdit2.EditValue = 45D;
            resources.ApplyResources(uniEdit2, ad.ajm.edu());
            uniEdit2.MinValue = 0.1D;
            uniEdit2.MinValueEnabled = true;
            uniEdit2.Name = ad.ajm.edu();
            uniEdit2.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit2.Value = 45D;
            // 
            // uniEdit1
            // 
            uniEdit1.DecimalPlaces = 1;
            uniEdit1.DefaultColor = System.Drawing.Color.Blue;
            uniEdit1.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            uniEdit1.EditValue = 14.999999999999998D;
            resources.ApplyResources(uniEdit1, ad.ajm.edt());
            uniEdit1.MinValue = 0.1D;
            uniEdit1.MinValueEnabled = true;
            uniEdit1.Name = ad.ajm.edt();
            uniEdit1.TextBackColor = System.Drawing.SystemColors.Window;
            uniEdit1.Value = 15D;
            // 
            // radioButton2
            // 
            resources.ApplyResources(radioButton2, ad.ajm.dtf());
            radioButton2.Name = ad.ajm.dtf();
            radioButton2.TabStop = true;
            radioButton2.UseVisualStyleBackColor = true; 
            // 
            // radioButton1
            // 
            resources.ApplyResources(radioButton1, ad.ajm.dtg());
            radioButton1.Checked = true;
            radioButton1.Name = ad.ajm.dtg();
            radioButton1.TabStop = true;
            radioButton1.UseVisualStyleBackColor = true;
            radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, ad.ajm.dlb());
            label1.Name = ad.ajm.dlb();
            // 
            // button11
            // 
            resources.ApplyResources(button11, ad.ajm.dtc());
            button11.Name = ad.ajm.dtc();
            button11.UseVisualStyleBackColor = true;
            button11.Click += new System.EventHandler(this.button11_Click);
            // 
            // button8
            // 
            resources.ApplyResources(button8, ad.ajm.fyr());
            button8.Name = ad.ajm.fyr();
            button8.UseVisualStyleBackColor = true;
            button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // button5
            // 
            resources.ApplyResources(button5, ad.ajm.dti());
            button5.Name = ad.ajm.dti();
            button5.UseVisualStyleBackColor = true;
            button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button4
            // 
            resources.ApplyResources(button4, ad.ajm.dkt());
            button4.Name = ad.ajm.dkt();
            button4.UseVisualStyleBackColor = true;
            button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button1
            // 
            resources.ApplyResources(button1, ad.ajm.dlc());
            button1.Name = ad.ajm.dlc();
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listBox1
            // 
            resources.ApplyResources(listBox1, ad.ajm.dxp());
            listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            listBox1.FormattingEnabled = true;
            listBox1.Name = ad.ajm.dxp();
            listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, ad.ajm.dkr());
            panel1.Controls.Add(this.singleViewportLayout1);
            panel1.Name = ad.ajm.dkr();
            // 
            // singleViewportLayout1
            // 
            this.singleViewportLayout1.ButtonStyle = buttonSettings1;
            resources.ApplyResources(this.singleViewportLayout1, ad.ajm.gch());
            this.singleViewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            this.singleViewportLayout1.Name = ad.ajm.gch();
            coordinateSystemIcon1.LabelFont = new System.Drawing.Font(ad.ajm.gcb(), 8.25F);
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            legend1.TextFont = new System.Drawing.Font(ad.ajm.gcb(), 8.25F);
            legend1.TitleFont = new System.Drawing.Font(ad.ajm.gcb(), 10F, System.Drawing.FontStyle.Bold);
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[] {
        legend1};
            originSymbol1.LabelFont = new System.Drawing.Font(ad.ajm.gcb(), 8.25F);
            viewCubeIcon1.Font = null;
            viewCubeIcon1.InitialRotation = new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D);
            viewport1.ViewCubeIcon = viewCubeIcon1;
            this.singleViewportLayout1.Viewports.Add(viewport1);
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, ad.ajm.dkw());
            checkBox1.Name = ad.ajm.dkw();
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // DefineBevelForm
            // 
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = button2;
            this.Controls.Add(checkBox1);
            this.Controls.Add(panel1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(button2);
            this.DoubleBuffered = true;
            this.MinimizeBox = false;
            this.Name = ad.ajm.hyd();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DefineBevelForm_FormClosing);
            this.Shown += new System.EventHandler(this.DefineBevelForm_Shown);
            this.tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DALVEREX.DORROTRA.UniEdit A;
        private DALVEREX.DORROTRA.UniEdit B;
        private DALVEREX.DORROTRA.UniEdit C;
        private DALVEREX.DORROTRA.UniEdit D;
        private MultiSelectTreeview Tree;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button Clone;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private DALVEREX.DORROTRA.UniEdit uniEdit2;
        private DALVEREX.DORROTRA.UniEdit uniEdit1;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Panel panel1;
        private devDept.Eyeshot.Control.Design singleViewportLayout1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
