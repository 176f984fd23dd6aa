// Stand-in for devDept Eyeshot's document model (devDept.Eyeshot): blocks, layers, camera, the
// collections a workspace keeps, the draw parameters handed to overridden draw methods, and the
// view settings enums.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public enum colorThemeType { Auto, None }
    public enum displayType { Wireframe, Shaded, Rendered, Flat, HiddenLines }
    public enum edgeColorMethodType { EntityColor, SingleColor }
    public enum projectionType { Perspective, Orthographic }
    public enum rotationCenterType { CursorLocation, ViewportCenter, GlobalOriginCameraTarget, Point }
    public enum rotationType { Trackball, TurnTableZUpYForward, Turntable }
    public enum selectionFilterType { Entity, Face, Edge, Vertex, Simple, NotSelectable }
    public enum silhouettesDrawingType { None, LastFrame, Always }
    public enum viewType { Home, Top, Bottom, Front, Rear, Left, Right, Isometric, Trimetric, Dimetric, Axonometric, Other }
    public enum viewportLayoutType { SingleViewport, TwoViewsSideBySide }
    public enum zoomStyleType { AtCursorLocation, ZoomToCursorWithIntertia, ViewportCenter }
    public enum actionType { None, SelectByPick, SelectByBox, SelectVisibleByPick, SelectVisibleByPickBox, SelectVisibleByBox, Zoom, Pan, Rotate, ZoomWindow }

    /// <summary>A keyed list of the program's collections (blocks, layers, line types, materials).</summary>
    public class KeyedList<T> : List<T>
    {
        readonly Func<T, string> key;
        public KeyedList(Func<T, string> key) { this.key = key; }
        public T this[string name] => this.FirstOrDefault(x => string.Equals(key(x), name, StringComparison.OrdinalIgnoreCase));
        public bool Contains(string name) => this.Any(x => string.Equals(key(x), name, StringComparison.OrdinalIgnoreCase));
        public bool TryGetValue(string name, out T value) { value = this[name]; return value != null; }
        public bool Remove(string name) { var v = this[name]; return v != null && Remove(v); }
        public bool TryAdd(T item) { if (Contains(key(item))) return false; Add(item); return true; }
        public void AddOrReplace(T item) { Remove(key(item)); Add(item); }
    }

    public class Block
    {
        public string Name { get; set; }
        public Point3D BasePoint { get; set; } = Point3D.Origin;
        public EntityList Entities { get; } = new EntityList();
        protected Block() { }
        public Block(string name) { Name = name; }
        public linearUnitsType Units { get; set; } = linearUnitsType.Millimeters;
        public Block(string name, Point3D basePoint) { Name = name; BasePoint = basePoint; }
        public string GetKey() => Name;
    }

    public class BlockKeyedCollection : KeyedList<Block>
    {
        public BlockKeyedCollection() : base(b => b.Name) { }
    }

    public class Layer
    {
        public string Name { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool Visible { get; set; } = true;
        public bool Locked { get; set; }
        public float LineWeight { get; set; } = 1;
        public string LineTypeName { get; set; }
        public Layer(string name) { Name = name; }
        public Layer(string name, Color color) { Name = name; Color = color; }
    }

    public enum attributeReferenceVisibilityType { Default, Hidden, Visible }

    /// <summary>The viewing volume an entity's frustum tests get.</summary>
    public class FrustumParams { }

    public class LayerKeyedCollection : KeyedList<Layer>
    {
        public LayerKeyedCollection() : base(l => l.Name) { }
    }

    public class LinePattern
    {
        public string Name { get; set; }
        public float[] Pattern { get; set; }
        public LinePattern(string name, float[] pattern) { Name = name; Pattern = pattern; }
    }

    public class LineTypeKeyedCollection : KeyedList<LinePattern>
    {
        public LineTypeKeyedCollection() : base(l => l.Name) { }
    }

    public class Material
    {
        public string Name { get; set; }
        public Color Diffuse { get; set; } = Color.Gray;
        public Material(string name, Color diffuse) { Name = name; Diffuse = diffuse; }
    }

    public class MaterialKeyedCollection : KeyedList<Material>
    {
        public MaterialKeyedCollection() : base(m => m.Name) { }
    }

    public class HatchPattern
    {
        public string Name { get; set; }
    }
    public class HatchPatternKeyedCollection : KeyedList<HatchPattern>
    {
        public HatchPatternKeyedCollection() : base(h => h.Name) { }
    }

    /// <summary>The document a workspace shows; it sets the chordal error curves are drawn with.</summary>
    public class DesignDocument
    {
        public virtual double GetVisualRefinementDeviation() => 0.1;
    }

    /// <summary>A picked item of the workspace: an entity, or a face of one (SelectedFace).</summary>
    public class SelectedItem
    {
        public Entity Item { get; }
        public SelectedItem(Entity item) { Item = item; }
        public virtual void Select(bool select) { Item.Selected = select; }
    }

    public class SelectedFace : SelectedItem
    {
        public int Index { get; }
        public SelectedFace(Entity item, int index) : base(item) { Index = index; }
        public override void Select(bool select) { (Item as Brep)?.SetFaceSelection(Index, select); }
    }

    /// <summary>The drag handles around a picked entity; this stand-in shows none.</summary>
    public class ObjectManipulator
    {
        public class ObjectManipulatorEventArgs : EventArgs
        {
            public Transformation Transformation { get; set; }
        }
    }

    public class RegenOptions { }

    public class EyeshotCollection<T> : List<T>
    {
    }

    /// <summary>The entities of a workspace or block.</summary>
    public class EntityList : EyeshotCollection<Entity>
    {
        public void Add(Entity e, Color color) { e.ColorMethod = colorMethodType.byEntity; e.Color = color; Add(e); }
        public void Add(Entity e, string layerName) { e.LayerName = layerName; Add(e); }
        public void Add(Entity e, string layerName, Color color) { e.LayerName = layerName; Add(e, color); }
        public void Add(Entity e, int layerIndex, Color color) { Add(e, color); }
        public void Regen() { }
        public void Regen(RegenOptions options) { }
        public void UpdateBoundingBox() { }
        public void RegenAllCurved(double chordalErr, double angularTol) { }
        public void SelectAll() { foreach (var e in this) e.Selected = true; }
        /// <summary>The block reference's entities, moved by its transformation.</summary>
        public IEnumerable<Entity> Explode(BlockReference br, bool a, bool b, bool c)
        {
            var block = Owner?.Blocks[br.BlockName];
            if (block == null) return new Entity[0];
            return block.Entities.Select(e => { var x = (Entity)e.Clone(); x.TransformBy(br.Transformation); return x; }).ToList();
        }
        internal Control.Workspace Owner { get; set; }
        public void ClearSelection() { foreach (var e in this) e.Selected = false; }
        public void DeleteSelected() { RemoveAll(e => e.Selected); }
        public List<Entity> Selected => this.Where(e => e.Selected).ToList();
        public Point3D BoxMin => Box(e => e.BoxMin, Math.Min);
        public Point3D BoxMax => Box(e => e.BoxMax, Math.Max);
        Point3D Box(Func<Entity, Point3D> f, Func<double, double, double> pick)
        {
            Point3D r = null;
            foreach (var p in this.Select(f).Where(p => p != null))
                r = r == null ? (Point3D)p.Clone() : new Point3D(pick(r.X, p.X), pick(r.Y, p.Y), pick(r.Z, p.Z));
            return r;
        }
    }

    public class Camera
    {
        public enum navigationType { Examine, Walk, Fly, TurnTableZUpYForward }
        public enum perspectiveFitType { Accurate, Quick, PlaneSubEntities }

        public Point3D Target { get; set; } = Point3D.Origin;
        public double Distance { get; set; } = 100;
        public Quaternion Rotation { get; set; } = new Quaternion();
        public projectionType ProjectionMode { get; set; }
        public double FocalLength { get; set; } = 50;
        public double ZoomFactor { get; set; } = 1;
        public bool Anaglyph3D { get; set; }
        public double Near { get; set; } = 0.1;
        public double Far { get; set; } = 10000;
        public double NearPlaneDistanceFactor { get; set; } = 0.001;

        public Camera() { }
        public Camera(Point3D target, double distance, Quaternion rotation, projectionType projection, double focalLength, double zoomFactor, bool anaglyph, double nearFactor = 0.001)
        {
            Target = target; Distance = distance; Rotation = rotation; ProjectionMode = projection;
            FocalLength = focalLength; ZoomFactor = zoomFactor; Anaglyph3D = anaglyph; NearPlaneDistanceFactor = nearFactor;
        }

        /// <summary>The direction the camera looks along (world -Z turned by the rotation).</summary>
        public Vector3D ViewNormal { get { var v = Rotation.Rotate(new Vector3D(0, 0, -1)); v.Normalize(); return v; } }
        public Point3D Location => Target - ViewNormal * Distance;
        public Plane NearPlane => new Plane(Location + ViewNormal * Near, ViewNormal);
        public Plane FarPlane => new Plane(Location + ViewNormal * Far, ViewNormal);

        /// <summary>World points on a plane (a b c d) under screen points (pixels, y down from the top).</summary>
        public Point3D[] ScreenToPlane(IList<System.Drawing.Point> points, double[] equation, int height, int[] viewport)
        {
            GetFrame(out Vector3D x, out Vector3D y, out Vector3D z);
            var n = new Vector3D(equation[0], equation[1], equation[2]);
            var plane = new Plane(new Point3D(0, 0, 0) + n * (-equation[3] / Vector3D.Dot(n, n)), n);
            int w = viewport != null && viewport.Length > 2 ? viewport[2] : height;
            double scale = Math.Max(1, Math.Min(w, height)) / Math.Max(1e-9, Distance) * ZoomFactor;
            return points.Select(p =>
            {
                Point3D onScreen = Target + x * ((p.X - w / 2.0) / scale) + y * ((height / 2.0 - p.Y) / scale);
                plane.Intersection(onScreen, ViewNormal, out Point3D r);
                return r;
            }).ToArray();
        }

        /// <summary>The camera's frame with its location as origin.</summary>
        public void GetFrame(out Point3D origin, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            origin = Location;
            GetFrame(out x, out y, out z);
        }

        /// <summary>The camera's frame: x right, y up, z towards the viewer.</summary>
        public void GetFrame(out Vector3D x, out Vector3D y, out Vector3D z)
        {
            x = Rotation.Rotate(Vector3D.AxisX); y = Rotation.Rotate(Vector3D.AxisY); z = Rotation.Rotate(Vector3D.AxisZ);
        }
    }

    /// <summary>What an overridden DrawViewport/DrawOverlay receives.</summary>
    public class DrawSceneParams
    {
        public RenderContextBase RenderContext { get; set; }
        public Control.Viewport Viewport { get; set; }
        public IList<Entity> Entities { get; set; }
    }

    public class RenderParams
    {
        public RenderContextBase RenderContext { get; set; }
    }

    public class DrawParams
    {
        public RenderContextBase RenderContext { get; set; }
        public Control.Viewport Viewport { get; set; }
    }
}
