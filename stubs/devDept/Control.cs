// Stand-in for devDept Eyeshot's viewport controls (devDept.Eyeshot.Control): the workspace is a
// plain UserControl that keeps the entities, blocks and layers given to it and maps world to
// screen through its camera; it renders nothing. The view settings objects only hold what the
// designer code passes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Control
{
    public enum modifierKeys { None, Shift, Ctrl, Control, Alt }
    public enum mouseButtonsZPR { None, Left, Middle, Right }
    public enum coordinateSystemPositionType { TopLeft, TopRight, BottomLeft, BottomRight }
    public enum originSymbolStyleType { Ball, ThreeAxisIcon }
    public enum waitCursorType { Automatic, Manual }

    public class Workspace : UserControl
    {
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs e);
        public class ErrorOccurredEventArgs : EventArgs
        {
            public Exception Exception { get; }
            public ErrorOccurredEventArgs(Exception e) { Exception = e; }
        }

        public event SelectionChangedEventHandler SelectionChanged;
        public event ErrorEventHandler ErrorOccurred;

        public EntityList Entities { get; }
        public Workspace() { Entities = new EntityList { Owner = this }; }
        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();
        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();
        public LineTypeKeyedCollection LineTypes { get; } = new LineTypeKeyedCollection();
        public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
        public List<Viewport> Viewports { get; } = new List<Viewport>();
        public Viewport ActiveViewport { get { if (Viewports.Count == 0) Viewports.Add(new Viewport()); return Viewports[0]; } }
        public RenderContextBase RenderContext { get; } = new RenderContextBase();
        public actionType ActionMode { get; set; }
        public int PickBoxSize { get; set; } = 8;
        /// <summary>Largest angle (degrees) between neighbouring triangles of one mesh face.</summary>
        public double FaceSelectionAngle { get; set; } = 30;
        public ButtonSettings ButtonStyle { get; set; }
        public ProgressBar ProgressBar { get; set; }
        public viewportLayoutType LayoutMode { get; set; }
        public waitCursorType WaitCursorMode { get; set; }
        public bool AntiAliasing { get; set; }
        public bool AskForAntiAliasing { get; set; }
        public bool UseShaders { get; set; }
        public selectionFilterType SelectionFilterMode { get; set; }
        public bool MultipleSelection { get; set; }
        public string CurrentBlock { get; set; }
        public BoundingBoxSettings BoundingBox { get; set; } = new BoundingBoxSettings();
        public DisplayModeSettingsRendered Rendered { get; set; } = new DisplayModeSettingsRendered();
        public DisplayModeSettingsRendered Shaded { get; set; } = new DisplayModeSettingsRendered();
        public DisplayModeSettingsRendered Flat { get; set; } = new DisplayModeSettingsRendered();
        public Color AmbientLight { get; set; } = Color.FromArgb(51, 51, 51);
        public LightSettings Light1 { get; set; } = new LightSettings();
        public LightSettings Light2 { get; set; } = new LightSettings();
        public LightSettings Light3 { get; set; } = new LightSettings();
        public LightSettings Light4 { get; set; } = new LightSettings();
        public LightSettings Light5 { get; set; } = new LightSettings();
        public LightSettings Light6 { get; set; } = new LightSettings();
        public LightSettings Light7 { get; set; } = new LightSettings();
        public LightSettings Light8 { get; set; } = new LightSettings();

        /// <summary>Version of the library: this stand-in reports 0.0.</summary>
        public static void GetAssembly(out string name, out string product, out string title, out Version version, out string copyright)
        {
            name = product = title = copyright = "devDept stand-in";
            version = new Version(0, 0);
        }

        protected virtual void Startup() { }
        protected virtual void DrawOverlay(DrawSceneParams data) { }
        protected virtual void DrawViewport(DrawSceneParams data) { }
        public virtual void DrawOverlayFull(DrawSceneParams data) { }
        public virtual void ProcessSelectionVisibleOnly(Rectangle selectionBox, bool firstOnly, bool invert, SelectionChangedEventArgs eventArgs, bool selectableOnly = true, bool temporarySelection = false) { }
        protected void OnSelectionChanged(SelectionChangedEventArgs e) => SelectionChanged?.Invoke(this, e);

        public void Clear() { Entities.Clear(); Blocks.Clear(); }
        DesignDocument document = new DesignDocument();
        public virtual void LoadDocument(DesignDocument doc) { document = doc; }
        public void CompileUserInterfaceElements() { }
        public void ZoomFit() { }
        public void UpdateBoundingBox() { }
        public void ZoomFit(IList<Entity> entities, bool selectedOnly, int margin = 0) { }
        public void SetView(viewType view) { }
        public void SetView(viewType view, bool zoomFit, bool animate) { }
        public void SetView(Vector3D viewDirection, Vector3D upVector, bool zoomFit = false, double margin = 0, bool animate = false) { }
        public void SaveView(out Camera camera) { camera = ActiveViewport.Camera; }
        public void RestoreView(Camera camera) { ActiveViewport.Camera = camera; }
        public void AnimateCamera(Camera camera) { ActiveViewport.Camera = camera; }
        public void AdjustNearAndFarPlanes() { }
        public void InitializeViewports() { }
        public void Purge() { }
        public void SetDefaultCursor() { Cursor = Cursors.Default; }
        public void HideCursor() { }
        public virtual double GetVisualRefinementDeviation() => document.GetVisualRefinementDeviation();
        public Bitmap RenderToBitmap(Size size, bool transparentBackground, bool cleanOverlay) => new Bitmap(size.Width, size.Height);

        /// <summary>Screen position of a world point (pixels, y up from the bottom; Z is the depth).</summary>
        public Point3D WorldToScreen(Point3D p)
        {
            var cam = ActiveViewport.Camera;
            cam.GetFrame(out Vector3D x, out Vector3D y, out Vector3D z);
            Vector3D d = p - cam.Target;
            double scale = Math.Max(1, Math.Min(Width, Height)) / Math.Max(1e-9, cam.Distance) * cam.ZoomFactor;
            return new Point3D(Width / 2.0 + Vector3D.Dot(d, x) * scale, Height / 2.0 + Vector3D.Dot(d, y) * scale, -Vector3D.Dot(d, z));
        }
        /// <summary>The world point under a screen position (pixels, y down from the top), on the given plane.</summary>
        public bool ScreenToPlane(System.Drawing.Point mouse, Plane plane, out Point3D result)
        {
            var cam = ActiveViewport.Camera;
            cam.GetFrame(out Vector3D x, out Vector3D y, out Vector3D z);
            double scale = Math.Max(1, Math.Min(Width, Height)) / Math.Max(1e-9, cam.Distance) * cam.ZoomFactor;
            Point3D onScreen = cam.Target + x * ((mouse.X - Width / 2.0) / scale) + y * ((Height - mouse.Y - Height / 2.0) / scale);
            return plane.Intersection(onScreen, cam.ViewNormal, out result);
        }
        public Point3D ScreenToWorld(System.Drawing.Point mouse)
        {
            ScreenToPlane(mouse, new Plane(ActiveViewport.Camera.Target, ActiveViewport.Camera.ViewNormal), out Point3D p);
            return p;
        }

        /// <summary>Index of the entity under the cursor: this stand-in picks nothing (-1).</summary>
        public int GetEntityUnderMouseCursor(System.Drawing.Point mouse, bool firstOnly = true) => -1;
        public int[] GetAllEntitiesUnderMouseCursor(System.Drawing.Point mouse, bool selectableOnly = true) => new int[0];
        public int[] GetAllEnclosedEntities(Rectangle box, bool selectableOnly = true) => new int[0];
        public int[] GetAllCrossingEntities(Rectangle box, bool selectableOnly = true) => new int[0];
        public IList<HitTriangle> FindClosestTriangle(Entity entity, System.Drawing.Point mouse) => new List<HitTriangle>();
        public void DoWork(devDept.Eyeshot.Translators.ReadFileAsync work) { work.DoWork(); work.AddTo(this); }
    }

    public class Model : Workspace { }
    public class Design : Model { }

    public class SelectionChangedEventArgs : EventArgs
    {
        public List<object> AddedItems { get; } = new List<object>();
    }

    public class Viewport
    {
        public Camera Camera { get; set; } = new Camera();
        public displayType DisplayMode { get; set; }
        public List<Grid> Grids { get; set; } = new List<Grid> { new Grid() };
        public List<Labels.Label> Labels { get; } = new List<Labels.Label>();
        public Legend[] Legends { get; set; } = new Legend[0];
        public CoordinateSystemIcon CoordinateSystemIcon { get; set; } = new CoordinateSystemIcon();
        public ViewCubeIcon ViewCubeIcon { get; set; } = new ViewCubeIcon();
        public OriginSymbol OriginSymbol { get; set; } = new OriginSymbol();
        public BackgroundSettings Background { get; set; } = new BackgroundSettings();
        public Viewport(params object[] settings) { }
        public Size Size { get; set; } = new Size(400, 300);
        public PanSettings Pan { get; set; } = new PanSettings();
        public RotateSettings Rotate { get; set; } = new RotateSettings();
        public ZoomSettings Zoom { get; set; } = new ZoomSettings();
        public ToolBar ToolBar { get; set; } = new ToolBar();
        public void SetView(viewType view) { }
        public void ZoomFit() { }
        public void GetViewFrame(out Vector3D x, out Vector3D y, out Vector3D z) => Camera.GetFrame(out x, out y, out z);
    }

    public class MouseButton { public MouseButton(params object[] settings) { } }
    public class ButtonSettings { public ButtonSettings(params object[] settings) { } }
    public class BoundingBoxSettings
    {
        public bool OverrideSceneExtents { get; set; }
        public BoundingBoxSettings(params object[] settings) { }
    }
    public class BackgroundSettings
    {
        public backgroundStyleType StyleMode { get; set; }
        public Color TopColor { get; set; }
        public Color BottomColor { get; set; }
        public BackgroundSettings(params object[] settings) { }
    }
    public class CoordinateSystemIcon { public bool Visible { get; set; } public CoordinateSystemIcon(params object[] settings) { } }
    public class Grid : ICloneable
    {
        public bool Visible { get; set; }
        public Plane Plane { get; set; } = Plane.XY;
        public bool AutoSize { get; set; }
        public bool AutoStep { get; set; }
        public Color FillColor { get; set; }
        public bool AlwaysBehind { get; set; }
        public Point2D Min { get; set; } = new Point2D(-100, -100);
        public Point2D Max { get; set; } = new Point2D(100, 100);
        public object Clone() => MemberwiseClone();
        public Grid(params object[] settings) { }
    }
    public class Histogram { public Histogram(params object[] settings) { } }
    public class Legend { public Legend(params object[] settings) { } }
    public class NavigationSettings { public NavigationSettings(params object[] settings) { } }
    public class OriginSymbol { public bool Visible { get; set; } public OriginSymbol(params object[] settings) { } }
    public class PanSettings
    {
        public MouseButton MouseButton { get; set; }
        public PanSettings(params object[] settings) { }
    }
    public class RotateSettings
    {
        public MouseButton MouseButton { get; set; }
        public RotateSettings(params object[] settings) { }
    }
    public class ZoomSettings
    {
        public MouseButton MouseButton { get; set; }
        public ZoomSettings(params object[] settings) { }
    }
    public class ViewCubeIcon
    {
        public bool Visible { get; set; }
        public ViewCubeIcon(params object[] settings) { }
        public bool Contains(System.Drawing.Point p) => false;
    }
    public class ProgressBar { public enum styleType { Classic, Circular } public ProgressBar(params object[] settings) { } }
    public class DisplayModeSettingsRendered
    {
        public silhouettesDrawingType SilhouettesDrawingMode { get; set; }
        public bool ShowEdges { get; set; }
        public shadowType ShadowMode { get; set; }
        public bool PlanarReflections { get; set; }
        public DisplayModeSettingsRendered(params object[] settings) { }
    }
    public class LightSettings
    {
        public bool Active { get; set; }
        public Color Color { get; set; }
        public Color Specular { get; set; }
        public lightType Type { get; set; }
        public Vector3D Direction { get; set; }
        public bool Stationary { get; set; }
    }
    public class ToolBar
    {
        public enum positionType { HorizontalTopCenter, TopLeft }
        public bool Visible { get; set; } = true;
        public ToolBar(params object[] settings) { }
    }
    public class ToolBarButton
    {
        public enum styleType { PushButton, ToggleButton, SimpleMode, ExtendedMode }
        public ToolBarButton(params object[] settings) { }
    }
    public class HomeToolBarButton : ToolBarButton { public HomeToolBarButton(params object[] s) { } }
    public class MagnifyingGlassToolBarButton : ToolBarButton { public MagnifyingGlassToolBarButton(params object[] s) { } }
    public class ZoomWindowToolBarButton : ToolBarButton { public ZoomWindowToolBarButton(params object[] s) { } }
    public class ZoomToolBarButton : ToolBarButton { public ZoomToolBarButton(params object[] s) { } }
    public class PanToolBarButton : ToolBarButton { public PanToolBarButton(params object[] s) { } }
    public class RotateToolBarButton : ToolBarButton { public RotateToolBarButton(params object[] s) { } }
    public class ZoomFitToolBarButton : ToolBarButton { public ZoomFitToolBarButton(params object[] s) { } }
    public class CancelToolBarButton : ToolBarButton { public CancelToolBarButton(params object[] s) { } }
}
namespace devDept.Eyeshot.Control.Labels
{
    public class Label { }
    public class ImageOnly : Label
    {
        public ImageOnly(params object[] settings) { }
    }
}
