namespace Cam2d2.Bev5xV2
{
    partial class TubeDesign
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TubeDesign));
            devDept.Eyeshot.Control.CancelToolBarButton cancelToolBarButton1 = new devDept.Eyeshot.Control.CancelToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ProgressBar eyeshotProgressBar1 = new devDept.Eyeshot.Control.ProgressBar(devDept.Eyeshot.Control.ProgressBar.styleType.Circular, 0, "", System.Drawing.Color.Black, System.Drawing.Color.Transparent, System.Drawing.Color.Green, 1D, true, cancelToolBarButton1, false, 0.1D, 0.333D, true);

            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.CubicGradient, System.Drawing.Color.FromArgb(255, 255, 255), System.Drawing.Color.DodgerBlue, System.Drawing.Color.FromArgb(255, 255, 255), 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 50D), 600D, new devDept.Geometry.Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Eyeshot.projectionType.Perspective, 50D, 5.84000030285531D, false, 0.001D);
            devDept.Eyeshot.Control.HomeToolBarButton homeToolBarButton1 = new devDept.Eyeshot.Control.HomeToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton1 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { homeToolBarButton1, magnifyingGlassToolBarButton1, zoomWindowToolBarButton1, zoomToolBarButton1, panToolBarButton1, rotateToolBarButton1, zoomFitToolBarButton1 });
            devDept.Eyeshot.Control.Histogram histogram1 = new devDept.Eyeshot.Control.Histogram(30, 80, "", System.Drawing.Color.Blue, System.Drawing.Color.Gray, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.LightYellow, false, true, false, "");
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 5D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 32, 32, 32), System.Drawing.Color.FromArgb(127, 32, 32, 32), false, false, false, false, 10, 100, 5, System.Drawing.Color.FromArgb(127, 90, 90, 90), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(12, 0, 0, 255));
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(5, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", "", "", "", true, null, false);
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, true, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, "", "", "", "", true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, null, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(255, 20, 147), true, "", "", "", "", "", "", System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false, new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D), true);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(451, 290), backgroundSettings1, camera1, new devDept.Eyeshot.Control.ToolBar[] { toolBar1 }, new devDept.Eyeshot.Control.Legend[0], histogram1, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid1 }, new devDept.Eyeshot.Control.OriginSymbol[] { originSymbol1 }, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, coordinateSystemIcon1, viewCubeIcon1, devDept.Eyeshot.viewType.Trimetric);

            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings2 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, System.Drawing.Color.DeepSkyBlue, System.Drawing.Color.DodgerBlue, System.Drawing.Color.Gainsboro, 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera2 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(1.4210854715202004E-14D, -4.933897734815666E-15D, 72.22029999999998D), 147.11380000000003D, new devDept.Geometry.Quaternion(0.4999999999999999D, 0.5D, 0.5D, 0.5000000000000001D), devDept.Eyeshot.projectionType.Orthographic, 50D, 0.7883487166655677D, false, 0.001D);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton2 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton2 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton2 = new devDept.Eyeshot.Control.ZoomToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton2 = new devDept.Eyeshot.Control.PanToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton2 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar2 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { magnifyingGlassToolBarButton2, zoomWindowToolBarButton2, zoomToolBarButton2, panToolBarButton2, zoomFitToolBarButton2 });
            devDept.Eyeshot.Control.Histogram histogram2 = new devDept.Eyeshot.Control.Histogram(30, 80, "", System.Drawing.Color.Blue, System.Drawing.Color.Gray, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.LightYellow, false, true, false, "");
            devDept.Eyeshot.Control.Grid grid2 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 1D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 32, 32, 32), System.Drawing.Color.FromArgb(127, 32, 32, 32), false, false, false, false, 10, 100, 10, System.Drawing.Color.FromArgb(127, 90, 90, 90), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(12, 0, 0, 255));
            devDept.Eyeshot.Control.OriginSymbol originSymbol2 = new devDept.Eyeshot.Control.OriginSymbol(5, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", "", "", "", true, null, false);
            devDept.Eyeshot.Control.RotateSettings rotateSettings2 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, false, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings2 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, true, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings2 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings2 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon2 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, "", "", "", "", true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, null, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon2 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, false, System.Drawing.Color.FromArgb(255, 20, 147), true, "", "", "", "", "", "", System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false, new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D), true);
            devDept.Eyeshot.Control.Viewport viewport2 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(455, 0), new System.Drawing.Size(451, 290), backgroundSettings2, camera2, new devDept.Eyeshot.Control.ToolBar[] { toolBar2 }, new devDept.Eyeshot.Control.Legend[0], histogram2, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid2 }, new devDept.Eyeshot.Control.OriginSymbol[] { originSymbol2 }, false, rotateSettings2, zoomSettings2, panSettings2, navigationSettings2, coordinateSystemIcon2, viewCubeIcon2, devDept.Eyeshot.viewType.Left);

            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings3 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, System.Drawing.Color.DeepSkyBlue, System.Drawing.Color.DodgerBlue, System.Drawing.Color.Gainsboro, 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera3 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(1.4210854715202E-14D, 0D, 72.22030000000001D), 214.82880000000003D, new devDept.Geometry.Quaternion(0D, 0D, 0.7071067811865475D, 0.7071067811865476D), devDept.Eyeshot.projectionType.Orthographic, 50D, 1.1512176885023986D, false, 0.001D);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton3 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton3 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton3 = new devDept.Eyeshot.Control.ZoomToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton3 = new devDept.Eyeshot.Control.PanToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton3 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar3 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { magnifyingGlassToolBarButton3, zoomWindowToolBarButton3, zoomToolBarButton3, panToolBarButton3, zoomFitToolBarButton3 });
            devDept.Eyeshot.Control.Histogram histogram3 = new devDept.Eyeshot.Control.Histogram(30, 80, "", System.Drawing.Color.Blue, System.Drawing.Color.Gray, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.LightYellow, false, true, false, "");
            devDept.Eyeshot.Control.Grid grid3 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 1D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 32, 32, 32), System.Drawing.Color.FromArgb(127, 32, 32, 32), false, false, false, false, 10, 100, 10, System.Drawing.Color.FromArgb(127, 90, 90, 90), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(12, 0, 0, 255));
            devDept.Eyeshot.Control.OriginSymbol originSymbol3 = new devDept.Eyeshot.Control.OriginSymbol(5, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", "", "", "", true, null, false);
            devDept.Eyeshot.Control.RotateSettings rotateSettings3 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, false, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings3 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, true, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings3 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings3 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon3 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, "", "", "", "", true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, null, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon3 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, false, System.Drawing.Color.FromArgb(255, 20, 147), true, "", "", "", "", "", "", System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false, new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D), true);
            devDept.Eyeshot.Control.Viewport viewport3 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 294), new System.Drawing.Size(451, 290), backgroundSettings3, camera3, new devDept.Eyeshot.Control.ToolBar[] { toolBar3 }, new devDept.Eyeshot.Control.Legend[0], histogram3, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid3 }, new devDept.Eyeshot.Control.OriginSymbol[] { originSymbol3 }, false, rotateSettings3, zoomSettings3, panSettings3, navigationSettings3, coordinateSystemIcon3, viewCubeIcon3, devDept.Eyeshot.viewType.Top);

            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings4 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, System.Drawing.Color.DeepSkyBlue, System.Drawing.Color.DodgerBlue, System.Drawing.Color.Gainsboro, 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera4 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 72.22030000000001D), 133.67D, new devDept.Geometry.Quaternion(0D, 0D, 1D, 6.123031769111886E-17D), devDept.Eyeshot.projectionType.Orthographic, 50D, 0.7883487166655678D, false, 0.001D);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton4 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton4 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton4 = new devDept.Eyeshot.Control.ZoomToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton4 = new devDept.Eyeshot.Control.PanToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton4 = new devDept.Eyeshot.Control.ZoomFitToolBarButton("", devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar4 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { magnifyingGlassToolBarButton4, zoomWindowToolBarButton4, zoomToolBarButton4, panToolBarButton4, zoomFitToolBarButton4 });
            devDept.Eyeshot.Control.Histogram histogram4 = new devDept.Eyeshot.Control.Histogram(30, 80, "", System.Drawing.Color.Blue, System.Drawing.Color.Gray, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.LightYellow, false, true, false, "");
            devDept.Eyeshot.Control.Grid grid4 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 1D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 32, 32, 32), System.Drawing.Color.FromArgb(127, 32, 32, 32), false, false, false, false, 10, 100, 10, System.Drawing.Color.FromArgb(127, 90, 90, 90), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(12, 0, 0, 255));
            devDept.Eyeshot.Control.OriginSymbol originSymbol4 = new devDept.Eyeshot.Control.OriginSymbol(5, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, "", "", "", "", true, null, false);
            devDept.Eyeshot.Control.RotateSettings rotateSettings4 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, false, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings4 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, true, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings4 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings4 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon4 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, "", "", "", "", true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, null, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon4 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, false, System.Drawing.Color.FromArgb(255, 20, 147), true, "", "", "", "", "", "", System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false, new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D), true);
            devDept.Eyeshot.Control.Viewport viewport4 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(455, 294), new System.Drawing.Size(451, 290), backgroundSettings4, camera4, new devDept.Eyeshot.Control.ToolBar[] { toolBar4 }, new devDept.Eyeshot.Control.Legend[0], histogram4, devDept.Eyeshot.displayType.Shaded, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid4 }, new devDept.Eyeshot.Control.OriginSymbol[] { originSymbol4 }, false, rotateSettings4, zoomSettings4, panSettings4, navigationSettings4, coordinateSystemIcon4, viewCubeIcon4, devDept.Eyeshot.viewType.Rear);

            panel1 = new System.Windows.Forms.Panel();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            button7 = new System.Windows.Forms.Button();
            button6 = new System.Windows.Forms.Button();
            button5 = new System.Windows.Forms.Button();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            TubeBtn = new System.Windows.Forms.Button();
            button4 = new System.Windows.Forms.Button();
            button3 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            groupBox1 = new System.Windows.Forms.GroupBox();
            CircularHoleBtn = new System.Windows.Forms.Button();
            CutoffPlanarBtn = new System.Windows.Forms.Button();
            RectangularHoleBtn = new System.Windows.Forms.Button();
            HoleBtn = new System.Windows.Forms.Button();
            CutoffCylindricalBtn = new System.Windows.Forms.Button();
            DeleteBtn = new System.Windows.Forms.Button();
            button1 = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            tabPage2 = new System.Windows.Forms.TabPage();
            EditLeadout = new System.Windows.Forms.Button();
            CHThrough = new System.Windows.Forms.CheckBox();
            CancelCH = new System.Windows.Forms.Button();
            OKCH = new System.Windows.Forms.Button();
            Offset = new DALVEREX.DORROTRA.UniEdit();
            Radius = new DALVEREX.DORROTRA.UniEdit();
            label1 = new System.Windows.Forms.Label();
            Username = new System.Windows.Forms.TextBox();
            Tilt = new DALVEREX.DORROTRA.UniEdit();
            Rot = new DALVEREX.DORROTRA.UniEdit();
            Pos = new DALVEREX.DORROTRA.UniEdit();
            tabPage3 = new System.Windows.Forms.TabPage();
            HThrough = new System.Windows.Forms.CheckBox();
            HRotAxis = new DALVEREX.DORROTRA.UniEdit();
            CancelH = new System.Windows.Forms.Button();
            OKH = new System.Windows.Forms.Button();
            HOffset = new DALVEREX.DORROTRA.UniEdit();
            label2 = new System.Windows.Forms.Label();
            HName = new System.Windows.Forms.TextBox();
            HTilt = new DALVEREX.DORROTRA.UniEdit();
            HRot = new DALVEREX.DORROTRA.UniEdit();
            HPos = new DALVEREX.DORROTRA.UniEdit();
            tabPage4 = new System.Windows.Forms.TabPage();
            PCOTrimEnd = new System.Windows.Forms.CheckBox();
            CancelPCO = new System.Windows.Forms.Button();
            OKPCO = new System.Windows.Forms.Button();
            label3 = new System.Windows.Forms.Label();
            PCOName = new System.Windows.Forms.TextBox();
            PCOTilt = new DALVEREX.DORROTRA.UniEdit();
            PCORot = new DALVEREX.DORROTRA.UniEdit();
            PCOPos = new DALVEREX.DORROTRA.UniEdit();
            tabPage5 = new System.Windows.Forms.TabPage();
            label4 = new System.Windows.Forms.Label();
            CCOTrimEnd = new System.Windows.Forms.CheckBox();
            CancelCCO = new System.Windows.Forms.Button();
            OKCCO = new System.Windows.Forms.Button();
            CCOOffset = new DALVEREX.DORROTRA.UniEdit();
            CCORadius = new DALVEREX.DORROTRA.UniEdit();
            CCOName = new System.Windows.Forms.TextBox();
            CCOTilt = new DALVEREX.DORROTRA.UniEdit();
            CCORot = new DALVEREX.DORROTRA.UniEdit();
            CCOPos = new DALVEREX.DORROTRA.UniEdit();
            tabPage6 = new System.Windows.Forms.TabPage();
            RCThrough = new System.Windows.Forms.CheckBox();
            RCFillet = new DALVEREX.DORROTRA.UniEdit();
            RCY = new DALVEREX.DORROTRA.UniEdit();
            RCX = new DALVEREX.DORROTRA.UniEdit();
            RCHoleRot = new DALVEREX.DORROTRA.UniEdit();
            CancelRC = new System.Windows.Forms.Button();
            OKRC = new System.Windows.Forms.Button();
            RCOffset = new DALVEREX.DORROTRA.UniEdit();
            label5 = new System.Windows.Forms.Label();
            RCName = new System.Windows.Forms.TextBox();
            RCTilt = new DALVEREX.DORROTRA.UniEdit();
            RCRot = new DALVEREX.DORROTRA.UniEdit();
            RCPos = new DALVEREX.DORROTRA.UniEdit();
            tabPage7 = new System.Windows.Forms.TabPage();
            TSelectBtn = new System.Windows.Forms.Button();
            TRadius = new DALVEREX.DORROTRA.UniEdit();
            TFillet = new DALVEREX.DORROTRA.UniEdit();
            TY = new DALVEREX.DORROTRA.UniEdit();
            TX = new DALVEREX.DORROTRA.UniEdit();
            TRot = new DALVEREX.DORROTRA.UniEdit();
            radioButton3 = new System.Windows.Forms.RadioButton();
            radioButton2 = new System.Windows.Forms.RadioButton();
            radioButton1 = new System.Windows.Forms.RadioButton();
            TThickness = new DALVEREX.DORROTRA.UniEdit();
            TLength = new DALVEREX.DORROTRA.UniEdit();
            CancelTube = new System.Windows.Forms.Button();
            OKTube = new System.Windows.Forms.Button();
            label6 = new System.Windows.Forms.Label();
            TName = new System.Windows.Forms.TextBox();
            viewportLayout1 = new devDept.Eyeshot.Control.Design();
            TDiameter = new DALVEREX.DORROTRA.UniEdit();
            panel1.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            groupBox1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            tabPage5.SuspendLayout();
            tabPage6.SuspendLayout();
            tabPage7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(viewportLayout1)).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(tabControl1);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.Controls.Add(tabPage4);
            tabControl1.Controls.Add(tabPage5);
            tabControl1.Controls.Add(tabPage6);
            tabControl1.Controls.Add(tabPage7);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(button7);
            tabPage1.Controls.Add(button6);
            tabPage1.Controls.Add(button5);
            tabPage1.Controls.Add(progressBar1);
            tabPage1.Controls.Add(TubeBtn);
            tabPage1.Controls.Add(button4);
            tabPage1.Controls.Add(button3);
            tabPage1.Controls.Add(button2);
            tabPage1.Controls.Add(groupBox1);
            tabPage1.Controls.Add(DeleteBtn);
            tabPage1.Controls.Add(button1);
            tabPage1.Controls.Add(listBox1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            resources.ApplyResources(button7, "button7");
            button7.Name = "button7";
            button7.UseVisualStyleBackColor = true;
            button7.Click += new System.EventHandler(button7_Click);
            // 
            // button6
            // 
            resources.ApplyResources(button6, "button6");
            button6.Name = "button6";
            button6.UseVisualStyleBackColor = true;
            button6.Click += new System.EventHandler(button6_Click);
            // 
            // button5
            // 
            resources.ApplyResources(button5, "button5");
            button5.Name = "button5";
            button5.UseVisualStyleBackColor = true;
            button5.Click += new System.EventHandler(button5_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(progressBar1, "progressBar1");
            progressBar1.Name = "progressBar1";
            // 
            // TubeBtn
            // 
            resources.ApplyResources(TubeBtn, "TubeBtn");
            TubeBtn.Name = "TubeBtn";
            TubeBtn.UseVisualStyleBackColor = true;
            TubeBtn.Click += new System.EventHandler(TubeBtn_Click);
            // 
            // button4
            // 
            resources.ApplyResources(button4, "button4");
            button4.Name = "button4";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new System.EventHandler(button4_Click);
            // 
            // button3
            // 
            resources.ApplyResources(button3, "button3");
            button3.Name = "button3";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(button3_Click);
            // 
            // button2
            // 
            resources.ApplyResources(button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(CircularHoleBtn);
            groupBox1.Controls.Add(CutoffPlanarBtn);
            groupBox1.Controls.Add(RectangularHoleBtn);
            groupBox1.Controls.Add(HoleBtn);
            groupBox1.Controls.Add(CutoffCylindricalBtn);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // CircularHoleBtn
            // 
            resources.ApplyResources(CircularHoleBtn, "CircularHoleBtn");
            CircularHoleBtn.Name = "CircularHoleBtn";
            CircularHoleBtn.UseVisualStyleBackColor = true;
            CircularHoleBtn.Click += new System.EventHandler(CircularHoleBtn_Click);
            // 
            // CutoffPlanarBtn
            // 
            resources.ApplyResources(CutoffPlanarBtn, "CutoffPlanarBtn");
            CutoffPlanarBtn.Name = "CutoffPlanarBtn";
            CutoffPlanarBtn.UseVisualStyleBackColor = true;
            CutoffPlanarBtn.Click += new System.EventHandler(CutoffPlanarBtn_Click);
            // 
            // RectangularHoleBtn
            // 
            resources.ApplyResources(RectangularHoleBtn, "RectangularHoleBtn");
            RectangularHoleBtn.Name = "RectangularHoleBtn";
            RectangularHoleBtn.UseVisualStyleBackColor = true;
            RectangularHoleBtn.Click += new System.EventHandler(RectangularHoleBtn_Click);
            // 
            // HoleBtn
            // 
            resources.ApplyResources(HoleBtn, "HoleBtn");
            HoleBtn.Name = "HoleBtn";
            HoleBtn.UseVisualStyleBackColor = true;
            HoleBtn.Click += new System.EventHandler(HoleBtn_Click);
            // 
            // CutoffCylindricalBtn
            // 
            resources.ApplyResources(CutoffCylindricalBtn, "CutoffCylindricalBtn");
            CutoffCylindricalBtn.Name = "CutoffCylindricalBtn";
            CutoffCylindricalBtn.UseVisualStyleBackColor = true;
            CutoffCylindricalBtn.Click += new System.EventHandler(CutoffCylindricalBtn_Click);
            // 
            // DeleteBtn
            // 
            resources.ApplyResources(DeleteBtn, "DeleteBtn");
            DeleteBtn.Name = "DeleteBtn";
            DeleteBtn.UseVisualStyleBackColor = true;
            DeleteBtn.Click += new System.EventHandler(DeleteBtn_Click);
            // 
            // button1
            // 
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // listBox1
            // 
            listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            listBox1.FormattingEnabled = true;
            resources.ApplyResources(listBox1, "listBox1");
            listBox1.Name = "listBox1";
            listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(listBox1_DrawItem);
            listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
            listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(listBox1_MouseDoubleClick);
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(EditLeadout);
            tabPage2.Controls.Add(CHThrough);
            tabPage2.Controls.Add(CancelCH);
            tabPage2.Controls.Add(OKCH);
            tabPage2.Controls.Add(Offset);
            tabPage2.Controls.Add(Radius);
            tabPage2.Controls.Add(label1);
            tabPage2.Controls.Add(Username);
            tabPage2.Controls.Add(Tilt);
            tabPage2.Controls.Add(Rot);
            tabPage2.Controls.Add(Pos);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // EditLeadout
            // 
            EditLeadout.Image = DALVEREX.DORROTRA.StdBtnIcons.PickPoint;
            resources.ApplyResources(EditLeadout, "EditLeadout");
            EditLeadout.Name = "EditLeadout";
            EditLeadout.UseVisualStyleBackColor = true;
            // 
            // CHThrough
            // 
            resources.ApplyResources(CHThrough, "CHThrough");
            CHThrough.Name = "CHThrough";
            CHThrough.UseVisualStyleBackColor = true;
            CHThrough.CheckedChanged += new System.EventHandler(CH_Validated);
            // 
            // CancelCH
            // 
            resources.ApplyResources(CancelCH, "CancelCH");
            CancelCH.Name = "CancelCH";
            CancelCH.UseVisualStyleBackColor = true;
            CancelCH.Click += new System.EventHandler(CancelCH_Click);
            // 
            // OKCH
            // 
            resources.ApplyResources(OKCH, "OKCH");
            OKCH.Name = "OKCH";
            OKCH.UseVisualStyleBackColor = true;
            OKCH.Click += new System.EventHandler(OKCH_Click);
            // 
            // Offset
            // 
            Offset.DecimalPlaces = 2;
            Offset.DefaultColor = System.Drawing.Color.Blue;
            Offset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            Offset.EditValue = 0D;
            resources.ApplyResources(Offset, "Offset");
            Offset.MaxValue = 0D;
            Offset.MinValue = 0.01D;
            Offset.Name = "Offset";
            Offset.TextBackColor = System.Drawing.SystemColors.Window;
            Offset.TextForeColor = System.Drawing.SystemColors.WindowText;
            Offset.USDecimalPlaces = 3;
            Offset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            Offset.Validated += new System.EventHandler(CH_Validated);
            // 
            // Radius
            // 
            Radius.DecimalPlaces = 2;
            Radius.DefaultColor = System.Drawing.Color.Blue;
            Radius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            Radius.EditValue = 0D;
            resources.ApplyResources(Radius, "Radius");
            Radius.MaxValue = 0D;
            Radius.MinValue = 0.01D;
            Radius.MinValueEnabled = true;
            Radius.Name = "Radius";
            Radius.TextBackColor = System.Drawing.SystemColors.Window;
            Radius.TextForeColor = System.Drawing.SystemColors.WindowText;
            Radius.USDecimalPlaces = 3;
            Radius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            Radius.Validated += new System.EventHandler(CH_Validated);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // Username
            // 
            resources.ApplyResources(Username, "Username");
            Username.Name = "Username";
            // 
            // Tilt
            // 
            Tilt.DecimalPlaces = 2;
            Tilt.DefaultColor = System.Drawing.Color.Blue;
            Tilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            Tilt.EditValue = 0D;
            resources.ApplyResources(Tilt, "Tilt");
            Tilt.MaxValue = 90D;
            Tilt.MaxValueEnabled = true;
            Tilt.MinValue = -90D;
            Tilt.MinValueEnabled = true;
            Tilt.Name = "Tilt";
            Tilt.TextBackColor = System.Drawing.SystemColors.Window;
            Tilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            Tilt.USDecimalPlaces = 2;
            Tilt.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            Tilt.Validated += new System.EventHandler(CH_Validated);
            // 
            // Rot
            // 
            Rot.DecimalPlaces = 2;
            Rot.DefaultColor = System.Drawing.Color.Blue;
            Rot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            Rot.EditValue = 0D;
            resources.ApplyResources(Rot, "Rot");
            Rot.MaxValue = 360D;
            Rot.MinValue = 0D;
            Rot.Name = "Rot";
            Rot.TextBackColor = System.Drawing.SystemColors.Window;
            Rot.TextForeColor = System.Drawing.SystemColors.WindowText;
            Rot.USDecimalPlaces = 2;
            Rot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            Rot.Validated += new System.EventHandler(CH_Validated);
            // 
            // Pos
            // 
            Pos.DecimalPlaces = 2;
            Pos.DefaultColor = System.Drawing.Color.Blue;
            Pos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            Pos.EditValue = 0D;
            resources.ApplyResources(Pos, "Pos");
            Pos.MaxValue = 0D;
            Pos.MinValue = 0.01D;
            Pos.Name = "Pos";
            Pos.TextBackColor = System.Drawing.SystemColors.Window;
            Pos.TextForeColor = System.Drawing.SystemColors.WindowText;
            Pos.USDecimalPlaces = 3;
            Pos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            Pos.Validated += new System.EventHandler(CH_Validated);
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(HThrough);
            tabPage3.Controls.Add(HRotAxis);
            tabPage3.Controls.Add(CancelH);
            tabPage3.Controls.Add(OKH);
            tabPage3.Controls.Add(HOffset);
            tabPage3.Controls.Add(label2);
            tabPage3.Controls.Add(HName);
            tabPage3.Controls.Add(HTilt);
            tabPage3.Controls.Add(HRot);
            tabPage3.Controls.Add(HPos);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // HThrough
            // 
            resources.ApplyResources(HThrough, "HThrough");
            HThrough.Name = "HThrough";
            HThrough.UseVisualStyleBackColor = true;
            HThrough.CheckedChanged += new System.EventHandler(HPos_Validated);
            // 
            // HRotAxis
            // 
            HRotAxis.DecimalPlaces = 2;
            HRotAxis.DefaultColor = System.Drawing.Color.Blue;
            HRotAxis.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            HRotAxis.EditValue = 0D;
            resources.ApplyResources(HRotAxis, "HRotAxis");
            HRotAxis.MaxValue = 360D;
            HRotAxis.MinValue = 0D;
            HRotAxis.Name = "HRotAxis";
            HRotAxis.TextBackColor = System.Drawing.SystemColors.Window;
            HRotAxis.TextForeColor = System.Drawing.SystemColors.WindowText;
            HRotAxis.USDecimalPlaces = 2;
            HRotAxis.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            HRotAxis.Validated += new System.EventHandler(HPos_Validated);
            // 
            // CancelH
            // 
            resources.ApplyResources(CancelH, "CancelH");
            CancelH.Name = "CancelH";
            CancelH.UseVisualStyleBackColor = true;
            CancelH.Click += new System.EventHandler(CancelH_Click);
            // 
            // OKH
            // 
            resources.ApplyResources(OKH, "OKH");
            OKH.Name = "OKH";
            OKH.UseVisualStyleBackColor = true;
            OKH.Click += new System.EventHandler(OKH_Click);
            // 
            // HOffset
            // 
            HOffset.DecimalPlaces = 2;
            HOffset.DefaultColor = System.Drawing.Color.Blue;
            HOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            HOffset.EditValue = 0D;
            resources.ApplyResources(HOffset, "HOffset");
            HOffset.MaxValue = 0D;
            HOffset.MinValue = 0.01D;
            HOffset.Name = "HOffset";
            HOffset.TextBackColor = System.Drawing.SystemColors.Window;
            HOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            HOffset.USDecimalPlaces = 3;
            HOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            HOffset.Validated += new System.EventHandler(HPos_Validated);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // HName
            // 
            resources.ApplyResources(HName, "HName");
            HName.Name = "HName";
            HName.TextChanged += new System.EventHandler(HName_TextChanged);
            // 
            // HTilt
            // 
            HTilt.DecimalPlaces = 2;
            HTilt.DefaultColor = System.Drawing.Color.Blue;
            HTilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            HTilt.EditValue = 0D;
            resources.ApplyResources(HTilt, "HTilt");
            HTilt.MaxValue = 90D;
            HTilt.MaxValueEnabled = true;
            HTilt.MinValue = -90D;
            HTilt.MinValueEnabled = true;
            HTilt.Name = "HTilt";
            HTilt.TextBackColor = System.Drawing.SystemColors.Window;
            HTilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            HTilt.USDecimalPlaces = 2;
            HTilt.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            HTilt.Validated += new System.EventHandler(HPos_Validated);
            // 
            // HRot
            // 
            HRot.DecimalPlaces = 2;
            HRot.DefaultColor = System.Drawing.Color.Blue;
            HRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            HRot.EditValue = 0D;
            resources.ApplyResources(HRot, "HRot");
            HRot.MaxValue = 360D;
            HRot.MinValue = 0D;
            HRot.Name = "HRot";
            HRot.TextBackColor = System.Drawing.SystemColors.Window;
            HRot.TextForeColor = System.Drawing.SystemColors.WindowText;
            HRot.USDecimalPlaces = 2;
            HRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            HRot.Validated += new System.EventHandler(HPos_Validated);
            // 
            // HPos
            // 
            HPos.DecimalPlaces = 2;
            HPos.DefaultColor = System.Drawing.Color.Blue;
            HPos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            HPos.EditValue = 0D;
            resources.ApplyResources(HPos, "HPos");
            HPos.MaxValue = 0D;
            HPos.MinValue = 0.01D;
            HPos.Name = "HPos";
            HPos.TextBackColor = System.Drawing.SystemColors.Window;
            HPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            HPos.USDecimalPlaces = 3;
            HPos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            HPos.Validated += new System.EventHandler(HPos_Validated);
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(PCOTrimEnd);
            tabPage4.Controls.Add(CancelPCO);
            tabPage4.Controls.Add(OKPCO);
            tabPage4.Controls.Add(label3);
            tabPage4.Controls.Add(PCOName);
            tabPage4.Controls.Add(PCOTilt);
            tabPage4.Controls.Add(PCORot);
            tabPage4.Controls.Add(PCOPos);
            resources.ApplyResources(tabPage4, "tabPage4");
            tabPage4.Name = "tabPage4";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // PCOTrimEnd
            // 
            resources.ApplyResources(PCOTrimEnd, "PCOTrimEnd");
            PCOTrimEnd.Name = "PCOTrimEnd";
            PCOTrimEnd.UseVisualStyleBackColor = true;
            PCOTrimEnd.CheckedChanged += new System.EventHandler(PCOPos_Validated);
            // 
            // CancelPCO
            // 
            resources.ApplyResources(CancelPCO, "CancelPCO");
            CancelPCO.Name = "CancelPCO";
            CancelPCO.UseVisualStyleBackColor = true;
            CancelPCO.Click += new System.EventHandler(CancelPCO_Click);
            // 
            // OKPCO
            // 
            resources.ApplyResources(OKPCO, "OKPCO");
            OKPCO.Name = "OKPCO";
            OKPCO.UseVisualStyleBackColor = true;
            OKPCO.Click += new System.EventHandler(OKPCO_Click);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // PCOName
            // 
            resources.ApplyResources(PCOName, "PCOName");
            PCOName.Name = "PCOName";
            // 
            // PCOTilt
            // 
            PCOTilt.DecimalPlaces = 2;
            PCOTilt.DefaultColor = System.Drawing.Color.Blue;
            PCOTilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            PCOTilt.EditValue = 0D;
            resources.ApplyResources(PCOTilt, "PCOTilt");
            PCOTilt.MaxValue = 90D;
            PCOTilt.MaxValueEnabled = true;
            PCOTilt.MinValue = -90D;
            PCOTilt.MinValueEnabled = true;
            PCOTilt.Name = "PCOTilt";
            PCOTilt.TextBackColor = System.Drawing.SystemColors.Window;
            PCOTilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            PCOTilt.USDecimalPlaces = 2;
            PCOTilt.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            PCOTilt.Validated += new System.EventHandler(PCOPos_Validated);
            // 
            // PCORot
            // 
            PCORot.DecimalPlaces = 2;
            PCORot.DefaultColor = System.Drawing.Color.Blue;
            PCORot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            PCORot.EditValue = 0D;
            resources.ApplyResources(PCORot, "PCORot");
            PCORot.MaxValue = 360D;
            PCORot.MinValue = 0D;
            PCORot.Name = "PCORot";
            PCORot.TextBackColor = System.Drawing.SystemColors.Window;
            PCORot.TextForeColor = System.Drawing.SystemColors.WindowText;
            PCORot.USDecimalPlaces = 2;
            PCORot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            PCORot.Validated += new System.EventHandler(PCOPos_Validated);
            // 
            // PCOPos
            // 
            PCOPos.DecimalPlaces = 2;
            PCOPos.DefaultColor = System.Drawing.Color.Blue;
            PCOPos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            PCOPos.EditValue = 0D;
            resources.ApplyResources(PCOPos, "PCOPos");
            PCOPos.MaxValue = 0D;
            PCOPos.MinValue = 0.01D;
            PCOPos.Name = "PCOPos";
            PCOPos.TextBackColor = System.Drawing.SystemColors.Window;
            PCOPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            PCOPos.USDecimalPlaces = 3;
            PCOPos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            PCOPos.Validated += new System.EventHandler(PCOPos_Validated);
            // 
            // tabPage5
            // 
            tabPage5.Controls.Add(label4);
            tabPage5.Controls.Add(CCOTrimEnd);
            tabPage5.Controls.Add(CancelCCO);
            tabPage5.Controls.Add(OKCCO);
            tabPage5.Controls.Add(CCOOffset);
            tabPage5.Controls.Add(CCORadius);
            tabPage5.Controls.Add(CCOName);
            tabPage5.Controls.Add(CCOTilt);
            tabPage5.Controls.Add(CCORot);
            tabPage5.Controls.Add(CCOPos);
            resources.ApplyResources(tabPage5, "tabPage5");
            tabPage5.Name = "tabPage5";
            tabPage5.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // CCOTrimEnd
            // 
            resources.ApplyResources(CCOTrimEnd, "CCOTrimEnd");
            CCOTrimEnd.Name = "CCOTrimEnd";
            CCOTrimEnd.UseVisualStyleBackColor = true;
            CCOTrimEnd.CheckedChanged += new System.EventHandler(CCOPos_Validated);
            // 
            // CancelCCO
            // 
            resources.ApplyResources(CancelCCO, "CancelCCO");
            CancelCCO.Name = "CancelCCO";
            CancelCCO.UseVisualStyleBackColor = true;
            CancelCCO.Click += new System.EventHandler(CancelCCO_Click);
            // 
            // OKCCO
            // 
            resources.ApplyResources(OKCCO, "OKCCO");
            OKCCO.Name = "OKCCO";
            OKCCO.UseVisualStyleBackColor = true;
            OKCCO.Click += new System.EventHandler(OKCCO_Click);
            // 
            // CCOOffset
            // 
            CCOOffset.DecimalPlaces = 2;
            CCOOffset.DefaultColor = System.Drawing.Color.Blue;
            CCOOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            CCOOffset.EditValue = 0D;
            resources.ApplyResources(CCOOffset, "CCOOffset");
            CCOOffset.MaxValue = 0D;
            CCOOffset.MinValue = 0.01D;
            CCOOffset.Name = "CCOOffset";
            CCOOffset.TextBackColor = System.Drawing.SystemColors.Window;
            CCOOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            CCOOffset.USDecimalPlaces = 3;
            CCOOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            CCOOffset.Validated += new System.EventHandler(CCOPos_Validated);
            // 
            // CCORadius
            // 
            CCORadius.DecimalPlaces = 2;
            CCORadius.DefaultColor = System.Drawing.Color.Blue;
            CCORadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            CCORadius.EditValue = 0D;
            resources.ApplyResources(CCORadius, "CCORadius");
            CCORadius.MaxValue = 0D;
            CCORadius.MinValue = 0.01D;
            CCORadius.MinValueEnabled = true;
            CCORadius.Name = "CCORadius";
            CCORadius.TextBackColor = System.Drawing.SystemColors.Window;
            CCORadius.TextForeColor = System.Drawing.SystemColors.WindowText;
            CCORadius.USDecimalPlaces = 3;
            CCORadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            CCORadius.Validated += new System.EventHandler(CCOPos_Validated);
            // 
            // CCOName
            // 
            resources.ApplyResources(CCOName, "CCOName");
            CCOName.Name = "CCOName";
            // 
            // CCOTilt
            // 
            CCOTilt.DecimalPlaces = 2;
            CCOTilt.DefaultColor = System.Drawing.Color.Blue;
            CCOTilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            CCOTilt.EditValue = 0D;
            resources.ApplyResources(CCOTilt, "CCOTilt");
            CCOTilt.MaxValue = 90D;
            CCOTilt.MaxValueEnabled = true;
            CCOTilt.MinValue = -90D;
            CCOTilt.MinValueEnabled = true;
            CCOTilt.Name = "CCOTilt";
            CCOTilt.TextBackColor = System.Drawing.SystemColors.Window;
            CCOTilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            CCOTilt.USDecimalPlaces = 2;
            CCOTilt.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            CCOTilt.Validated += new System.EventHandler(CCOPos_Validated);
            // 
            // CCORot
            // 
            CCORot.DecimalPlaces = 2;
            CCORot.DefaultColor = System.Drawing.Color.Blue;
            CCORot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            CCORot.EditValue = 0D;
            resources.ApplyResources(CCORot, "CCORot");
            CCORot.MaxValue = 360D;
            CCORot.MinValue = 0D;
            CCORot.Name = "CCORot";
            CCORot.TextBackColor = System.Drawing.SystemColors.Window;
            CCORot.TextForeColor = System.Drawing.SystemColors.WindowText;
            CCORot.USDecimalPlaces = 2;
            CCORot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            CCORot.Validated += new System.EventHandler(CCOPos_Validated);
            // 
            // CCOPos
            // 
            CCOPos.DecimalPlaces = 2;
            CCOPos.DefaultColor = System.Drawing.Color.Blue;
            CCOPos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            CCOPos.EditValue = 0D;
            resources.ApplyResources(CCOPos, "CCOPos");
            CCOPos.MaxValue = 0D;
            CCOPos.MinValue = 0.01D;
            CCOPos.Name = "CCOPos";
            CCOPos.TextBackColor = System.Drawing.SystemColors.Window;
            CCOPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            CCOPos.USDecimalPlaces = 3;
            CCOPos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            CCOPos.Validated += new System.EventHandler(CCOPos_Validated);
            // 
            // tabPage6
            // 
            tabPage6.Controls.Add(RCThrough);
            tabPage6.Controls.Add(RCFillet);
            tabPage6.Controls.Add(RCY);
            tabPage6.Controls.Add(RCX);
            tabPage6.Controls.Add(RCHoleRot);
            tabPage6.Controls.Add(CancelRC);
            tabPage6.Controls.Add(OKRC);
            tabPage6.Controls.Add(RCOffset);
            tabPage6.Controls.Add(label5);
            tabPage6.Controls.Add(RCName);
            tabPage6.Controls.Add(RCTilt);
            tabPage6.Controls.Add(RCRot);
            tabPage6.Controls.Add(RCPos);
            resources.ApplyResources(tabPage6, "tabPage6");
            tabPage6.Name = "tabPage6";
            tabPage6.UseVisualStyleBackColor = true;
            // 
            // RCThrough
            // 
            resources.ApplyResources(RCThrough, "RCThrough");
            RCThrough.Name = "RCThrough";
            RCThrough.UseVisualStyleBackColor = true;
            RCThrough.CheckedChanged += new System.EventHandler(RCPos_Validated);
            // 
            // RCFillet
            // 
            RCFillet.DecimalPlaces = 2;
            RCFillet.DefaultColor = System.Drawing.Color.Blue;
            RCFillet.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            RCFillet.EditValue = 0D;
            resources.ApplyResources(RCFillet, "RCFillet");
            RCFillet.MaxValue = 0D;
            RCFillet.MinValue = 0D;
            RCFillet.MinValueEnabled = true;
            RCFillet.Name = "RCFillet";
            RCFillet.TextBackColor = System.Drawing.SystemColors.Window;
            RCFillet.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCFillet.USDecimalPlaces = 3;
            RCFillet.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            RCFillet.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // RCY
            // 
            RCY.DecimalPlaces = 2;
            RCY.DefaultColor = System.Drawing.Color.Blue;
            RCY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            RCY.EditValue = 0D;
            resources.ApplyResources(RCY, "RCY");
            RCY.MaxValue = 0D;
            RCY.MinValue = 1D;
            RCY.MinValueEnabled = true;
            RCY.Name = "RCY";
            RCY.TextBackColor = System.Drawing.SystemColors.Window;
            RCY.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCY.USDecimalPlaces = 3;
            RCY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            RCY.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // RCX
            // 
            RCX.DecimalPlaces = 2;
            RCX.DefaultColor = System.Drawing.Color.Blue;
            RCX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            RCX.EditValue = 0D;
            resources.ApplyResources(RCX, "RCX");
            RCX.MaxValue = 0D;
            RCX.MinValue = 1D;
            RCX.MinValueEnabled = true;
            RCX.Name = "RCX";
            RCX.TextBackColor = System.Drawing.SystemColors.Window;
            RCX.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCX.USDecimalPlaces = 3;
            RCX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            RCX.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // RCHoleRot
            // 
            RCHoleRot.DecimalPlaces = 2;
            RCHoleRot.DefaultColor = System.Drawing.Color.Blue;
            RCHoleRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            RCHoleRot.EditValue = 0D;
            resources.ApplyResources(RCHoleRot, "RCHoleRot");
            RCHoleRot.MaxValue = 360D;
            RCHoleRot.MinValue = 0D;
            RCHoleRot.Name = "RCHoleRot";
            RCHoleRot.TextBackColor = System.Drawing.SystemColors.Window;
            RCHoleRot.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCHoleRot.USDecimalPlaces = 2;
            RCHoleRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            RCHoleRot.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // CancelRC
            // 
            resources.ApplyResources(CancelRC, "CancelRC");
            CancelRC.Name = "CancelRC";
            CancelRC.UseVisualStyleBackColor = true;
            CancelRC.Click += new System.EventHandler(CancelRC_Click);
            // 
            // OKRC
            // 
            resources.ApplyResources(OKRC, "OKRC");
            OKRC.Name = "OKRC";
            OKRC.UseVisualStyleBackColor = true;
            OKRC.Click += new System.EventHandler(OKRC_Click);
            // 
            // RCOffset
            // 
            RCOffset.DecimalPlaces = 2;
            RCOffset.DefaultColor = System.Drawing.Color.Blue;
            RCOffset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            RCOffset.EditValue = 0D;
            resources.ApplyResources(RCOffset, "RCOffset");
            RCOffset.MaxValue = 0D;
            RCOffset.MinValue = 0.01D;
            RCOffset.Name = "RCOffset";
            RCOffset.TextBackColor = System.Drawing.SystemColors.Window;
            RCOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCOffset.USDecimalPlaces = 3;
            RCOffset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            RCOffset.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // RCName
            // 
            resources.ApplyResources(RCName, "RCName");
            RCName.Name = "RCName";
            // 
            // RCTilt
            // 
            RCTilt.DecimalPlaces = 2;
            RCTilt.DefaultColor = System.Drawing.Color.Blue;
            RCTilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            RCTilt.EditValue = 0D;
            resources.ApplyResources(RCTilt, "RCTilt");
            RCTilt.MaxValue = 90D;
            RCTilt.MaxValueEnabled = true;
            RCTilt.MinValue = -90D;
            RCTilt.MinValueEnabled = true;
            RCTilt.Name = "RCTilt";
            RCTilt.TextBackColor = System.Drawing.SystemColors.Window;
            RCTilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCTilt.USDecimalPlaces = 2;
            RCTilt.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            RCTilt.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // RCRot
            // 
            RCRot.DecimalPlaces = 2;
            RCRot.DefaultColor = System.Drawing.Color.Blue;
            RCRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            RCRot.EditValue = 0D;
            resources.ApplyResources(RCRot, "RCRot");
            RCRot.MaxValue = 360D;
            RCRot.MinValue = 0D;
            RCRot.Name = "RCRot";
            RCRot.TextBackColor = System.Drawing.SystemColors.Window;
            RCRot.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCRot.USDecimalPlaces = 2;
            RCRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            RCRot.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // RCPos
            // 
            RCPos.DecimalPlaces = 2;
            RCPos.DefaultColor = System.Drawing.Color.Blue;
            RCPos.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            RCPos.EditValue = 0D;
            resources.ApplyResources(RCPos, "RCPos");
            RCPos.MaxValue = 0D;
            RCPos.MinValue = 0.01D;
            RCPos.Name = "RCPos";
            RCPos.TextBackColor = System.Drawing.SystemColors.Window;
            RCPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            RCPos.USDecimalPlaces = 3;
            RCPos.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            RCPos.Validated += new System.EventHandler(RCPos_Validated);
            // 
            // tabPage7
            // 
            tabPage7.Controls.Add(TDiameter);
            tabPage7.Controls.Add(TSelectBtn);
            tabPage7.Controls.Add(TRadius);
            tabPage7.Controls.Add(TFillet);
            tabPage7.Controls.Add(TY);
            tabPage7.Controls.Add(TX);
            tabPage7.Controls.Add(TRot);
            tabPage7.Controls.Add(radioButton3);
            tabPage7.Controls.Add(radioButton2);
            tabPage7.Controls.Add(radioButton1);
            tabPage7.Controls.Add(TThickness);
            tabPage7.Controls.Add(TLength);
            tabPage7.Controls.Add(CancelTube);
            tabPage7.Controls.Add(OKTube);
            tabPage7.Controls.Add(label6);
            tabPage7.Controls.Add(TName);
            resources.ApplyResources(tabPage7, "tabPage7");
            tabPage7.Name = "tabPage7";
            tabPage7.UseVisualStyleBackColor = true;
            // 
            // TSelectBtn
            // 
            resources.ApplyResources(TSelectBtn, "TSelectBtn");
            TSelectBtn.Name = "TSelectBtn";
            TSelectBtn.UseVisualStyleBackColor = true;
            TSelectBtn.Click += new System.EventHandler(TSelectBtn_Click);
            // 
            // TRadius
            // 
            TRadius.DecimalPlaces = 2;
            TRadius.DefaultColor = System.Drawing.Color.Blue;
            TRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TRadius.EditValue = 0D;
            resources.ApplyResources(TRadius, "TRadius");
            TRadius.MaxValue = 0D;
            TRadius.MinValue = 0.01D;
            TRadius.MinValueEnabled = true;
            TRadius.Name = "TRadius";
            TRadius.TextBackColor = System.Drawing.SystemColors.Window;
            TRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
            TRadius.USDecimalPlaces = 3;
            TRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TRadius.Validated += new System.EventHandler(TLength_Validated);
            // 
            // TFillet
            // 
            TFillet.DecimalPlaces = 2;
            TFillet.DefaultColor = System.Drawing.Color.Blue;
            TFillet.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TFillet.EditValue = 0D;
            resources.ApplyResources(TFillet, "TFillet");
            TFillet.MaxValue = 0D;
            TFillet.MinValue = 0D;
            TFillet.MinValueEnabled = true;
            TFillet.Name = "TFillet";
            TFillet.TextBackColor = System.Drawing.SystemColors.Window;
            TFillet.TextForeColor = System.Drawing.SystemColors.WindowText;
            TFillet.USDecimalPlaces = 3;
            TFillet.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TFillet.Validated += new System.EventHandler(TLength_Validated);
            // 
            // TY
            // 
            TY.DecimalPlaces = 2;
            TY.DefaultColor = System.Drawing.Color.Blue;
            TY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TY.EditValue = 0D;
            resources.ApplyResources(TY, "TY");
            TY.MaxValue = 0D;
            TY.MinValue = 1D;
            TY.MinValueEnabled = true;
            TY.Name = "TY";
            TY.TextBackColor = System.Drawing.SystemColors.Window;
            TY.TextForeColor = System.Drawing.SystemColors.WindowText;
            TY.USDecimalPlaces = 3;
            TY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TY.Validated += new System.EventHandler(TLength_Validated);
            // 
            // TX
            // 
            TX.DecimalPlaces = 2;
            TX.DefaultColor = System.Drawing.Color.Blue;
            TX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TX.EditValue = 0D;
            resources.ApplyResources(TX, "TX");
            TX.MaxValue = 0D;
            TX.MinValue = 1D;
            TX.MinValueEnabled = true;
            TX.Name = "TX";
            TX.TextBackColor = System.Drawing.SystemColors.Window;
            TX.TextForeColor = System.Drawing.SystemColors.WindowText;
            TX.USDecimalPlaces = 3;
            TX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TX.Validated += new System.EventHandler(TLength_Validated);
            // 
            // TRot
            // 
            TRot.DecimalPlaces = 2;
            TRot.DefaultColor = System.Drawing.Color.Blue;
            TRot.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            TRot.EditValue = 0D;
            resources.ApplyResources(TRot, "TRot");
            TRot.MaxValue = 360D;
            TRot.MinValue = 0D;
            TRot.Name = "TRot";
            TRot.TextBackColor = System.Drawing.SystemColors.Window;
            TRot.TextForeColor = System.Drawing.SystemColors.WindowText;
            TRot.USDecimalPlaces = 2;
            TRot.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            TRot.Validated += new System.EventHandler(TLength_Validated);
            // 
            // radioButton3
            // 
            resources.ApplyResources(radioButton3, "radioButton3");
            radioButton3.Name = "radioButton3";
            radioButton3.UseVisualStyleBackColor = true;
            radioButton3.CheckedChanged += new System.EventHandler(TLength_Validated);
            // 
            // radioButton2
            // 
            resources.ApplyResources(radioButton2, "radioButton2");
            radioButton2.Name = "radioButton2";
            radioButton2.UseVisualStyleBackColor = true;
            radioButton2.CheckedChanged += new System.EventHandler(TLength_Validated);
            // 
            // radioButton1
            // 
            resources.ApplyResources(radioButton1, "radioButton1");
            radioButton1.Checked = true;
            radioButton1.Name = "radioButton1";
            radioButton1.TabStop = true;
            radioButton1.UseVisualStyleBackColor = true;
            radioButton1.CheckedChanged += new System.EventHandler(TLength_Validated);
            // 
            // TThickness
            // 
            TThickness.DecimalPlaces = 2;
            TThickness.DefaultColor = System.Drawing.Color.Blue;
            TThickness.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TThickness.EditValue = 0D;
            resources.ApplyResources(TThickness, "TThickness");
            TThickness.MaxValue = 0D;
            TThickness.MinValue = 1D;
            TThickness.MinValueEnabled = true;
            TThickness.Name = "TThickness";
            TThickness.TextBackColor = System.Drawing.SystemColors.Window;
            TThickness.TextForeColor = System.Drawing.SystemColors.WindowText;
            TThickness.USDecimalPlaces = 3;
            TThickness.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TThickness.Validated += new System.EventHandler(TLength_Validated);
            // 
            // TLength
            // 
            TLength.DecimalPlaces = 2;
            TLength.DefaultColor = System.Drawing.Color.Blue;
            TLength.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TLength.EditValue = 0D;
            resources.ApplyResources(TLength, "TLength");
            TLength.MaxValue = 0D;
            TLength.MinValue = 1D;
            TLength.MinValueEnabled = true;
            TLength.Name = "TLength";
            TLength.TextBackColor = System.Drawing.SystemColors.Window;
            TLength.TextForeColor = System.Drawing.SystemColors.WindowText;
            TLength.USDecimalPlaces = 3;
            TLength.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TLength.Validated += new System.EventHandler(TLength_Validated);
            // 
            // CancelTube
            // 
            resources.ApplyResources(CancelTube, "CancelTube");
            CancelTube.Name = "CancelTube";
            CancelTube.UseVisualStyleBackColor = true;
            CancelTube.Click += new System.EventHandler(CancelTube_Click);
            // 
            // OKTube
            // 
            resources.ApplyResources(OKTube, "OKTube");
            OKTube.Name = "OKTube";
            OKTube.UseVisualStyleBackColor = true;
            OKTube.Click += new System.EventHandler(OKTube_Click);
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // TName
            // 
            resources.ApplyResources(TName, "TName");
            TName.Name = "TName";
            // 
            // viewportLayout1
            // 
            viewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(viewportLayout1, "viewportLayout1");
            viewportLayout1.Name = "viewportLayout1";
            viewportLayout1.ProgressBar = eyeshotProgressBar1;
            viewportLayout1.Viewports.Add(viewport1);
            viewportLayout1.Viewports.Add(viewport2);
            viewportLayout1.Viewports.Add(viewport3);
            viewportLayout1.Viewports.Add(viewport4);
            // 
            // TDiameter
            // 
            TDiameter.DecimalPlaces = 2;
            TDiameter.DefaultColor = System.Drawing.Color.Blue;
            TDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            TDiameter.EditValue = 0D;
            resources.ApplyResources(TDiameter, "TDiameter");
            TDiameter.MaxValue = 0D;
            TDiameter.MinValue = 0.01D;
            TDiameter.MinValueEnabled = true;
            TDiameter.Name = "TDiameter";
            TDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            TDiameter.TextForeColor = System.Drawing.SystemColors.WindowText;
            TDiameter.USDecimalPlaces = 3;
            TDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            TDiameter.Validated += new System.EventHandler(TDiameter_Validated);
            // 
            // TubeDesign
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(viewportLayout1);
            Controls.Add(panel1);
            Name = "TubeDesign";
            Shown += new System.EventHandler(TubeDesign_Shown);
            panel1.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tabPage3.ResumeLayout(false);
            tabPage3.PerformLayout();
            tabPage4.ResumeLayout(false);
            tabPage4.PerformLayout();
            tabPage5.ResumeLayout(false);
            tabPage5.PerformLayout();
            tabPage6.ResumeLayout(false);
            tabPage6.PerformLayout();
            tabPage7.ResumeLayout(false);
            tabPage7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(viewportLayout1)).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private devDept.Eyeshot.Control.Design viewportLayout1;
        private System.Windows.Forms.Button CutoffPlanarBtn;
        private System.Windows.Forms.Button CircularHoleBtn;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button CancelCH;
        private System.Windows.Forms.Button OKCH;
        private DALVEREX.DORROTRA.UniEdit Offset;
        private DALVEREX.DORROTRA.UniEdit Radius;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox Username;
        private DALVEREX.DORROTRA.UniEdit Tilt;
        private DALVEREX.DORROTRA.UniEdit Rot;
        private DALVEREX.DORROTRA.UniEdit Pos;
        private System.Windows.Forms.Button HoleBtn;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button CancelH;
        private System.Windows.Forms.Button OKH;
        private DALVEREX.DORROTRA.UniEdit HOffset;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox HName;
        private DALVEREX.DORROTRA.UniEdit HTilt;
        private DALVEREX.DORROTRA.UniEdit HRot;
        private DALVEREX.DORROTRA.UniEdit HPos;
        private DALVEREX.DORROTRA.UniEdit HRotAxis;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Button CancelPCO;
        private System.Windows.Forms.Button OKPCO;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox PCOName;
        private DALVEREX.DORROTRA.UniEdit PCOTilt;
        private DALVEREX.DORROTRA.UniEdit PCORot;
        private DALVEREX.DORROTRA.UniEdit PCOPos;
        private System.Windows.Forms.CheckBox PCOTrimEnd;
        private System.Windows.Forms.Button CutoffCylindricalBtn;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox CCOTrimEnd;
        private System.Windows.Forms.Button CancelCCO;
        private System.Windows.Forms.Button OKCCO;
        private DALVEREX.DORROTRA.UniEdit CCOOffset;
        private DALVEREX.DORROTRA.UniEdit CCORadius;
        private System.Windows.Forms.TextBox CCOName;
        private DALVEREX.DORROTRA.UniEdit CCOTilt;
        private DALVEREX.DORROTRA.UniEdit CCORot;
        private DALVEREX.DORROTRA.UniEdit CCOPos;
        private System.Windows.Forms.Button RectangularHoleBtn;
        private System.Windows.Forms.TabPage tabPage6;
        private DALVEREX.DORROTRA.UniEdit RCFillet;
        private DALVEREX.DORROTRA.UniEdit RCY;
        private DALVEREX.DORROTRA.UniEdit RCX;
        private DALVEREX.DORROTRA.UniEdit RCHoleRot;
        private System.Windows.Forms.Button CancelRC;
        private System.Windows.Forms.Button OKRC;
        private DALVEREX.DORROTRA.UniEdit RCOffset;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox RCName;
        private DALVEREX.DORROTRA.UniEdit RCTilt;
        private DALVEREX.DORROTRA.UniEdit RCRot;
        private DALVEREX.DORROTRA.UniEdit RCPos;
        private System.Windows.Forms.CheckBox CHThrough;
        private System.Windows.Forms.CheckBox HThrough;
        private System.Windows.Forms.CheckBox RCThrough;
        private System.Windows.Forms.Button DeleteBtn;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button TubeBtn;
        private System.Windows.Forms.TabPage tabPage7;
        private DALVEREX.DORROTRA.UniEdit TThickness;
        private DALVEREX.DORROTRA.UniEdit TLength;
        private System.Windows.Forms.Button CancelTube;
        private System.Windows.Forms.Button OKTube;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox TName;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button TSelectBtn;
        private DALVEREX.DORROTRA.UniEdit TRadius;
        private DALVEREX.DORROTRA.UniEdit TFillet;
        private DALVEREX.DORROTRA.UniEdit TY;
        private DALVEREX.DORROTRA.UniEdit TX;
        private DALVEREX.DORROTRA.UniEdit TRot;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button EditLeadout;
        private System.Windows.Forms.Button button7;
        private DALVEREX.DORROTRA.UniEdit TDiameter;
    }
}
