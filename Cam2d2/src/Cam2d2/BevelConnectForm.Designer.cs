namespace Cam2d2
{
    partial class BevelConnectForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BevelConnectForm));
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.BottomHalfGradient, System.Drawing.Color.FromArgb(46, 82, 103), System.Drawing.Color.White, System.Drawing.Color.FromArgb(18, 32, 41), 0.75D, null);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 0D), 100D, new devDept.Geometry.Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Eyeshot.projectionType.Orthographic, 50D, 20.360000610351562D, false);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] {
                zoomWindowToolBarButton1,
                zoomToolBarButton1,
                panToolBarButton1,
                rotateToolBarButton1,
                zoomFitToolBarButton1});
            devDept.Eyeshot.Control.Legend legend1 = new devDept.Eyeshot.Control.Legend(0D, 100D, "", "", new System.Drawing.Point(24, 24), new System.Drawing.Size(10, 30), true, false, false, "", System.Drawing.Color.Transparent, System.Drawing.Color.Black, System.Drawing.Color.Black, new System.Drawing.Font("", 10F, System.Drawing.FontStyle.Bold), new System.Drawing.Font("", 8.25F), new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(0, 0, 255),
                System.Drawing.Color.FromArgb(0, 63, 255),
                System.Drawing.Color.FromArgb(0, 127, 255),
                System.Drawing.Color.FromArgb(0, 191, 255),
                System.Drawing.Color.FromArgb(0, 255, 255),
                System.Drawing.Color.FromArgb(0, 255, 191),
                System.Drawing.Color.FromArgb(0, 255, 127),
                System.Drawing.Color.FromArgb(0, 255, 63),
                System.Drawing.Color.FromArgb(0, 255, 0),
                System.Drawing.Color.FromArgb(63, 255, 0),
                System.Drawing.Color.FromArgb(127, 255, 0),
                System.Drawing.Color.FromArgb(191, 255, 0),
                System.Drawing.Color.FromArgb(255, 255, 0),
                System.Drawing.Color.FromArgb(255, 191, 0),
                System.Drawing.Color.FromArgb(255, 127, 0),
                System.Drawing.Color.FromArgb(255, 63, 0),
                System.Drawing.Color.FromArgb(255, 0, 0)});
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point2D(-180D, -180D), new devDept.Geometry.Point2D(180D, 180D), 10D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 255, 255, 255), System.Drawing.Color.FromArgb(127, 255, 255, 255), false, true, false, false, 10, 100, 5, System.Drawing.Color.FromArgb(127, 180, 180, 180));
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font("", 8.25F), System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", "", "", "", true);
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D));
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.DeepSkyBlue, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font("", 8.25F), System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, "", "", "", "", true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(255, 69, 0), true, 300, "", "", "", "", "", "", System.Drawing.Color.FromArgb(211, 211, 211), System.Drawing.Color.FromArgb(211, 211, 211), System.Drawing.Color.FromArgb(211, 211, 211), System.Drawing.Color.FromArgb(211, 211, 211), System.Drawing.Color.FromArgb(211, 211, 211), System.Drawing.Color.FromArgb(211, 211, 211), 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.FromArgb(33, 33, 33), System.Drawing.Color.FromArgb(224, 224, 224), 120, true, true);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(792, 509), backgroundSettings1, camera1, toolBar1, new devDept.Eyeshot.Control.Legend[] {
                legend1}, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] {
                grid1}, originSymbol1, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, coordinateSystemIcon1, viewCubeIcon1);
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.singleViewportLayout1 = new devDept.Eyeshot.Control.Design();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            resources.ApplyResources(this.panel1, "");
            this.panel1.Name = "";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "");
            this.button3.Name = "";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "");
            this.button2.Name = "";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "");
            this.button1.Name = "";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // singleViewportLayout1
            // 
            this.singleViewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.singleViewportLayout1, "");
            this.singleViewportLayout1.LayoutMode = devDept.Eyeshot.viewportLayoutType.SingleViewport;
            this.singleViewportLayout1.Name = "";
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[] {
                legend1};
            viewport1.ViewCubeIcon = viewCubeIcon1;
            this.singleViewportLayout1.Viewports.Add(viewport1);
            this.singleViewportLayout1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.singleViewportLayout1_KeyDown_1);
            // 
            // BevelConnectForm
            // 
            resources.ApplyResources(this, "");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.singleViewportLayout1);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.BevelConnectForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.singleViewportLayout1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private devDept.Eyeshot.Control.Design singleViewportLayout1;
        private System.Windows.Forms.Label label1;
    }
}
