// Stand-in for devDept Eyeshot's surface, solid, mesh, text and block-reference entities
// (devDept.Eyeshot.Entities). Meshes, triangles, quads and regions hold and transform their
// vertices for real; the solid-modelling kernel (booleans, extrusions, lofts, fillets, sections)
// is the engine this replaces: those calls report failure (null, empty or false).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class Mesh : Entity
    {
        public enum natureType { Plain, Smooth, PlainColor, ColorSmooth, MulticolorPlain, MulticolorSmooth, RichPlain, RichSmooth, RichMaterial, SmoothPlain, SmoothShrink, SmoothPlainColor, SmoothRichMaterial }
        public enum edgeStyleType { None, FeatureEdges }
        public enum normalAveragingType { None, AcrossFaces }

        public natureType MeshNature { get; set; }
        public edgeStyleType EdgeStyle { get; set; }
        public normalAveragingType NormalAveragingMode { get; set; }
        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
        public Vector3D[] Normals { get; set; } = new Vector3D[0];
        public IndexLine[] Edges { get; set; } = new IndexLine[0];

        public Mesh() { }
        public Mesh(natureType nature) { MeshNature = nature; }
        public Mesh(natureType nature, edgeStyleType edgeStyle) { MeshNature = nature; EdgeStyle = edgeStyle; }
        public Mesh(int vertexCount, int triangleCount, natureType nature)
        {
            MeshNature = nature;
            Vertices = Enumerable.Range(0, vertexCount).Select(i => new Point3D()).ToArray();
            Triangles = new IndexTriangle[triangleCount];
        }
        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles) { Vertices = Copy(vertices); Triangles = triangles.ToArray(); }
        public Mesh(Mesh other)
        {
            CopyAttributes(other);
            MeshNature = other.MeshNature; EdgeStyle = other.EdgeStyle; NormalAveragingMode = other.NormalAveragingMode;
            Vertices = Copy(other.Vertices);
            Triangles = other.Triangles.Select(t => (IndexTriangle)t?.Clone()).ToArray();
            Normals = other.Normals.Select(n => (Vector3D)n.Clone()).ToArray();
        }

        public void ApplyMaterial(string materialName, params object[] mapping) { MaterialName = materialName; }

        /// <summary>
        /// The triangles of the face around a triangle: those reached across shared edges where
        /// the normals of neighbours differ by at most angle (degrees).
        /// </summary>
        public List<int> GetFaceTriangles(int triangle, double angle)
        {
            Vector3D Normal(IndexTriangle t)
            {
                var n = Vector3D.Cross(Vertices[t.V2] - Vertices[t.V1], Vertices[t.V3] - Vertices[t.V1]);
                n.Normalize();
                return n;
            }
            var byEdge = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < Triangles.Length; i++)
            {
                var t = Triangles[i];
                foreach (var e in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                {
                    var k = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1);
                    if (!byEdge.TryGetValue(k, out var l)) byEdge[k] = l = new List<int>();
                    l.Add(i);
                }
            }
            double limit = angle * Math.PI / 180;
            var face = new List<int> { triangle };
            var seen = new HashSet<int> { triangle };
            for (int q = 0; q < face.Count; q++)
            {
                var t = Triangles[face[q]];
                var n = Normal(t);
                foreach (var e in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                    foreach (int o in byEdge[e.Item1 < e.Item2 ? e : (e.Item2, e.Item1)])
                        if (!seen.Contains(o) && Vector3D.AngleBetween(n, Normal(Triangles[o])) <= limit)
                        {
                            seen.Add(o);
                            face.Add(o);
                        }
            }
            return face;
        }

        /// <summary>A box with one corner at the origin.</summary>
        public static Mesh CreateBox(double dx, double dy, double dz, natureType nature = natureType.Plain, edgeStyleType edgeStyle = edgeStyleType.None)
        {
            var v = new[]
            {
                new Point3D(0, 0, 0), new Point3D(dx, 0, 0), new Point3D(dx, dy, 0), new Point3D(0, dy, 0),
                new Point3D(0, 0, dz), new Point3D(dx, 0, dz), new Point3D(dx, dy, dz), new Point3D(0, dy, dz)
            };
            int[,] f = { { 0, 2, 1 }, { 0, 3, 2 }, { 4, 5, 6 }, { 4, 6, 7 }, { 0, 1, 5 }, { 0, 5, 4 }, { 1, 2, 6 }, { 1, 6, 5 }, { 2, 3, 7 }, { 2, 7, 6 }, { 3, 0, 4 }, { 3, 4, 7 } };
            var t = Enumerable.Range(0, 12).Select(i => new IndexTriangle(f[i, 0], f[i, 1], f[i, 2])).ToArray();
            var edges = new[] { 0, 1, 1, 2, 2, 3, 3, 0, 4, 5, 5, 6, 6, 7, 7, 4, 0, 4, 1, 5, 2, 6, 3, 7 };
            return new Mesh(v, t) { MeshNature = nature, EdgeStyle = edgeStyle, Edges = Enumerable.Range(0, 12).Select(i => new IndexLine(edges[2 * i], edges[2 * i + 1])).ToArray() };
        }

        /// <summary>A cone (or cylinder) between two centres with the given radii, slices facets round.</summary>
        public static Mesh CreateCone(double baseRadius, double topRadius, Point3D baseCenter, Point3D topCenter, int slices, natureType nature = natureType.Smooth)
        {
            Vector3D axis = topCenter - baseCenter;
            var pl = new Plane(baseCenter, axis);
            var verts = new List<Point3D>();
            for (int i = 0; i < slices; i++)
            {
                double a = 2 * Math.PI * i / slices;
                verts.Add(pl.PointAt(baseRadius * Math.Cos(a), baseRadius * Math.Sin(a)));
                verts.Add(pl.PointAt(topRadius * Math.Cos(a), topRadius * Math.Sin(a)) + axis);
            }
            verts.Add((Point3D)baseCenter.Clone());
            verts.Add((Point3D)topCenter.Clone());
            int b = verts.Count - 2, tp = verts.Count - 1;
            var tris = new List<IndexTriangle>();
            for (int i = 0; i < slices; i++)
            {
                int j = (i + 1) % slices;
                tris.Add(new IndexTriangle(2 * i, 2 * j, 2 * j + 1));
                tris.Add(new IndexTriangle(2 * i, 2 * j + 1, 2 * i + 1));
                tris.Add(new IndexTriangle(b, 2 * j, 2 * i));
                tris.Add(new IndexTriangle(tp, 2 * i + 1, 2 * j + 1));
            }
            return new Mesh(verts, tris) { MeshNature = nature };
        }
        public static Mesh CreateCylinder(double radius, Point3D baseCenter, Point3D topCenter, int slices, natureType nature = natureType.Smooth) =>
            CreateCone(radius, radius, baseCenter, topCenter, slices, nature);
        public static Mesh CreateCylinder(double radius, double height, int slices, natureType nature = natureType.Smooth) =>
            CreateCone(radius, radius, Point3D.Origin, new Point3D(0, 0, height), slices, nature);

        /// <summary>An arrow from p along dir: a cylinder shaft and a cone head.</summary>
        public static Mesh CreateArrow(Point3D p, Vector3D dir, double shaftRadius, double shaftLength, double headRadius, double headLength, int slices, natureType nature)
        {
            Vector3D d = (Vector3D)dir.Clone(); d.Normalize();
            Point3D mid = p + d * shaftLength;
            var shaft = CreateCylinder(shaftRadius, p, mid, slices, nature);
            var head = CreateCone(headRadius, 0, mid, mid + d * headLength, slices, nature);
            int off = shaft.Vertices.Length;
            return new Mesh(shaft.Vertices.Concat(head.Vertices).ToList(),
                shaft.Triangles.Concat(head.Triangles.Select(t => new IndexTriangle(t.V1 + off, t.V2 + off, t.V3 + off))).ToList())
            { MeshNature = nature };
        }

        public override void TransformBy(Transformation t)
        {
            base.TransformBy(t);
            for (int i = 0; i < Normals.Length; i++) { Normals[i] = t * Normals[i]; Normals[i].Normalize(); }
        }
        public override object Clone() => new Mesh(this);
    }

    public class IndexLine
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public IndexLine(int v1, int v2) { V1 = v1; V2 = v2; }
    }

    public class Triangle : Entity
    {
        public Triangle(Point3D p1, Point3D p2, Point3D p3) { Vertices = Copy(new[] { p1, p2, p3 }); }
        public Triangle(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3)
            : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2), new Point3D(x3, y3, z3)) { }
        public override bool IsValid() => Vector3D.Cross(Vertices[1] - Vertices[0], Vertices[2] - Vertices[0]).Length > 0;
        public Mesh ConvertToMesh(double tol, double angle, Mesh.natureType nature, bool weld) =>
            new Mesh(Vertices, new[] { new IndexTriangle(0, 1, 2) }) { MeshNature = nature, Color = Color, ColorMethod = ColorMethod };
    }

    public class Quad : Entity
    {
        public Quad(Point3D p1, Point3D p2, Point3D p3, Point3D p4) { Vertices = Copy(new[] { p1, p2, p3, p4 }); }
        public Quad(double x1, double y1, double z1, double x2, double y2, double z2, double x3, double y3, double z3, double x4, double y4, double z4)
            : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2), new Point3D(x3, y3, z3), new Point3D(x4, y4, z4)) { }
        public Quad(Plane plane, Point2D p1, Point2D p2, Point2D p3, Point2D p4)
            : this(plane.PointAt(p1), plane.PointAt(p2), plane.PointAt(p3), plane.PointAt(p4)) { }
        public Quad(Plane plane, Point3D p1, Point3D p2, Point3D p3, Point3D p4) : this(p1, p2, p3, p4) { }
        public int VisibleEdgeFlag { get; set; } = 15;
        public Vector3D Normal
        {
            get
            {
                var n = Vector3D.Cross(Vertices[2] - Vertices[0], Vertices[3] - Vertices[1]);
                n.Normalize();
                return n;
            }
        }
        public override bool IsValid() => Normal.Length > 0;
        public void FlipNormal() { Vertices = new[] { Vertices[0], Vertices[3], Vertices[2], Vertices[1] }; }
    }

    /// <summary>A planar region bounded by closed curves (first the outer one).</summary>
    public class Region : Entity
    {
        public List<ICurve> ContourList { get; set; } = new List<ICurve>();
        public Region() { }
        public Region(params ICurve[] contours) { ContourList.AddRange(contours); }
        public Region(IEnumerable<ICurve> contours) { ContourList.AddRange(contours); }
        public Region(IEnumerable<ICurve> contours, Plane plane, bool sortAndOrient) : this(contours) { if (sortAndOrient) SortAndOrient(); }
        public Region(IEnumerable<ICurve> contours, Plane plane) : this(contours) { }
        public Region(Region other) { CopyAttributes(other); ContourList.AddRange(other.ContourList.Select(c => (ICurve)c.Clone())); }

        public Plane Plane
        {
            get
            {
                if (ContourList.Count > 0 && ContourList[0].IsPlanar(1e-6, out Plane p))
                {
                    if (Area(ContourList[0], p) < 0) p.Flip();
                    return p;
                }
                return Plane.XY;
            }
        }
        static double Area(ICurve c, Plane pl)
        {
            var pts = CurveEntity.Polyline(c).Select(pl.Project).ToArray();
            double a = 0;
            for (int i = 0; i < pts.Length; i++) { var p = pts[i]; var q = pts[(i + 1) % pts.Length]; a += p.X * q.Y - q.X * p.Y; }
            return a / 2;
        }
        public override Point3D[] Vertices
        {
            get => ContourList.SelectMany(c => CurveEntity.Polyline(c, 32)).ToArray();
            set { }
        }
        /// <summary>Makes the outer contour counter-clockwise and the inner ones clockwise about the plane normal.</summary>
        public void SortAndOrient()
        {
            if (ContourList.Count == 0) return;
            Plane p = Plane;
            for (int i = 0; i < ContourList.Count; i++)
            {
                double a = Area(ContourList[i], p);
                if ((i == 0) != (a > 0)) ContourList[i].Reverse();
            }
        }
        public void FlipNormal() { foreach (var c in ContourList) c.Reverse(); }
        public override void TransformBy(Transformation t) { foreach (var c in ContourList) ((Entity)c).TransformBy(t); }
        public override object Clone() => new Region(this);

        public Mesh ConvertToMesh() => null;
        public Surface ConvertToSurface() => null;
        public Solid ExtrudeAsSolid(double amount, double tol) => null;
        public Solid ExtrudeAsSolid(Vector3D amount, double tol) => null;
        public Brep ExtrudeAsBrep(double amount, double draftAngle = 0, double tol = 0) => null;
        public Brep ExtrudeAsBrep(Interval amount, double draftAngle, double tol) => null;
        public Brep RevolveAsBrep(double angle, Vector3D axis, Point3D center, double tol) => null;
    }

    public class Surface : Entity
    {
        public int DegreeU { get; set; }
        public int DegreeV { get; set; }
        public double[] KnotVectorU { get; set; } = new double[0];
        public double[] KnotVectorV { get; set; } = new double[0];
        public Point4D[,] ControlPoints { get; set; } = new Point4D[0, 0];
        public Region Trimming { get; set; }

        public Surface() { }
        public Surface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints)
        {
            DegreeU = degreeU; KnotVectorU = knotsU; DegreeV = degreeV; KnotVectorV = knotsV; ControlPoints = controlPoints;
        }
        public Surface(Surface other)
        {
            CopyAttributes(other);
            DegreeU = other.DegreeU; DegreeV = other.DegreeV;
            KnotVectorU = (double[])other.KnotVectorU.Clone(); KnotVectorV = (double[])other.KnotVectorV.Clone();
            ControlPoints = (Point4D[,])other.ControlPoints.Clone();
            Trimming = other.Trimming;
        }

        public static Surface[] Loft(IList<ICurve> curves) => new Surface[0];
        public static Surface CreatePlanar(ICurve boundary) => null;
        public static ICurve[] Section(IEnumerable<Surface> surfaces, Plane plane, double tol) => new ICurve[0];

        public bool ClosestPointTo(Point3D p, out double u, out double v) { u = v = 0; return false; }
        public bool Project(Point3D p, out Point2D uv) { uv = null; return false; }
        public Vector3D Normal(double u, double v) => Vector3D.AxisZ;
        public bool IsPlanar(double tol, out Plane plane) { plane = null; return false; }
        public Surface Promote() => (Surface)Clone();
        public Surface GetGeneric() => (Surface)Clone();
        public void Untrim() { Trimming = null; }
        public void FlipNormal() { }
        /// <summary>Reverses the V direction: the rows of control points run the other way.</summary>
        public void ReverseV()
        {
            int nu = ControlPoints.GetLength(0), nv = ControlPoints.GetLength(1);
            var c = new Point4D[nu, nv];
            for (int i = 0; i < nu; i++) for (int j = 0; j < nv; j++) c[i, j] = ControlPoints[i, nv - 1 - j];
            ControlPoints = c;
            double a = KnotVectorV.Length > 0 ? KnotVectorV[0] : 0, b = KnotVectorV.Length > 0 ? KnotVectorV[KnotVectorV.Length - 1] : 0;
            KnotVectorV = KnotVectorV.Reverse().Select(k => a + b - k).ToArray();
        }
        public ICurve[] ExtractEdges() => Trimming != null ? Trimming.ContourList.ToArray() : new ICurve[0];
        public bool IntersectWith(Surface other, double tol, out ICurve[] curves) { curves = new ICurve[0]; return false; }
        public Mesh ConvertToMesh(double tol, double angle, Mesh.natureType nature, bool weld) => null;
        public override object Clone() => new Surface(this);
    }

    public class Brep : Entity
    {
        public class Vertex : Point3D { }
        public class Loop { }
        public class OrientedEdge { }
        public class Edge
        {
            public int[] Parents { get; set; } = new int[0];
            public ICurve Curve { get; set; }
            public int StartPointIndex { get; set; }
            public int EndPointIndex { get; set; }
            public Edge(ICurve curve, int startPointIndex, int endPointIndex) { Curve = curve; StartPointIndex = startPointIndex; EndPointIndex = endPointIndex; }
        }
        public class Face
        {
            public Face(AnalyticSurf surface, Loop[] loops, bool sense) { Surface = surface; Loops = loops; Sense = sense; }
            public AnalyticSurf Surface { get; set; }
            public Loop[] Loops { get; set; } = new Loop[0];
            public bool Sense { get; set; }
            public Color? Color { get; set; }
            /// <summary>The face as trimmed surfaces; the stand-in gives its surface untrimmed.</summary>
            public Surface[] ConvertToSurface(object data) => Surface != null ? new Surface[] { Surface } : new Surface[0];
            /// <summary>The face's parametric surfaces; null until Rebuild.</summary>
            public Surface[] Parametric { get; set; }
        }

        public Brep() { }
        public Brep(Vertex[] vertices, Edge[] edges, Face[] faces, object tolerance)
        {
            Vertices = vertices; Edges = edges; Faces = faces;
        }

        public Face[] Faces { get; set; } = new Face[0];
        public Edge[] Edges { get; set; } = new Edge[0];
        public selectionFilterType SelectionMode { get; set; }

        public static Brep CreateCylinder(double radius, double height, double tol) => null;
        public static Brep CreateCone(double radius, double height) => null;
        public static Brep CreateSphere(double radius, double tol) => null;
        public static Brep Loft(IList<ICurve> curves) => null;
        public static Brep[] Union(Brep a, Brep b) => null;
        public static Brep[] Intersection(Brep a, Brep b) => null;
        public static Brep[] Difference(Brep a, Brep b) => null;
        public static bool IntersectionLoops(Brep a, Brep b, out ICurve[] loops) { loops = new ICurve[0]; return false; }

        public bool ExtrudeAdd(Region r, double amount) => false;
        public bool ExtrudeAdd(Region r, Interval amount) => false;
        public bool ExtrudeRemove(Region r, double amount) => false;
        public bool RevolveAdd(Region r, double angle, Vector3D axis, Point3D center) => false;
        public bool RevolveRemove(Region r, double angle, Vector3D axis, Point3D center) => false;
        public booleanFailureType SplitBy(Plane p, out Brep[] left, out Brep[] right) { left = right = null; return booleanFailureType.boolFailure; }
        public bool ExtrudeRemove(Region r, Interval amount) => false;
        public bool Fillet(int edge, double radius, double tol) => false;
        public bool Chamfer(int edge, double distance, double tol) => false;
        public void Rebuild(double tol, bool healing = false)
        {
            foreach (var f in Faces) if (f.Parametric == null) f.Parametric = f.Surface != null ? new Surface[] { f.Surface } : new Surface[0];
        }
        public void Compile(CompileParams data) { }
        public void SetFaceSelection(int face, bool select) { }
        public void ClearFacesSelectionForAllInstances() { }
        public void ResetSelectionMode() { SelectionMode = selectionFilterType.Entity; }
        public int[] GetSelectedFaces(object parents) => new int[0];
        public Surface[] ConvertToSurfaces(double tol) => new Surface[0];
        public Mesh ConvertToMesh(double tol, double angle, Mesh.natureType nature, bool weld) => null;
    }

    public class Solid : Entity
    {
        public class Portion { }
        public class Face
        {
            public int FirstContour { get; set; }
            public int FaceLabel { get; set; }
            public Face(int firstContour, int faceLabel) { FirstContour = firstContour; FaceLabel = faceLabel; }
        }
        public class EdgeData { }
        public class Cycle { }
        public List<Portion> Portions { get; set; } = new List<Portion>();
        public bool IsClosed { get; set; }

        public Solid() { }
        public Solid(bool isClosed, object edges, IEnumerable<Portion> portions) { IsClosed = isClosed; Portions = portions.ToList(); }

        public static Solid CreateBox(double dx, double dy, double dz) => FromMesh(Mesh.CreateBox(dx, dy, dz));
        public static Solid CreateCylinder(double radius, Point3D baseCenter, Point3D topCenter, int nFacets) =>
            FromMesh(Mesh.CreateCylinder(radius, baseCenter, topCenter, nFacets));
        public static Solid CreateCylinder(double radius, double height, int nFacets) =>
            FromMesh(Mesh.CreateCylinder(radius, height, nFacets));
        public static Solid CreateCone(double baseRadius, double topRadius, Point3D baseCenter, Point3D topCenter, int nFacets) =>
            FromMesh(Mesh.CreateCone(baseRadius, topRadius, baseCenter, topCenter, nFacets));
        static Solid FromMesh(Mesh m) => new Solid { mesh = m, IsClosed = true };
        Mesh mesh;

        public override Point3D[] Vertices { get => mesh?.Vertices ?? new Point3D[0]; set { } }
        public Mesh ConvertToMesh(bool weld = false) => mesh == null ? null : new Mesh(mesh) { Color = Color, ColorMethod = ColorMethod };
        public static ICurve[] IntersectionLoops(Solid a, Solid b, double tol) => new ICurve[0];
        public bool ExtrudeRemove(Region r, double amount, double tol) => false;
        public bool SplitBy(Plane p, out Solid[] left, out Solid[] right) { left = right = null; return false; }
        public override object Clone()
        {
            var s = (Solid)base.Clone();
            if (mesh != null) s.mesh = new Mesh(mesh);
            return s;
        }
    }

    public class Text : Entity
    {
        public enum alignmentType { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BaselineLeft, BaselineCenter, BaselineRight, BottomLeft, BottomCenter, BottomRight }
        public string TextString { get; set; }
        public double Height { get; set; }
        public alignmentType Alignment { get; set; } = alignmentType.BaselineLeft;
        public Plane Plane { get; set; } = Plane.XY;
        public Point3D InsertionPoint { get => Plane.Origin; set => Plane.Origin = value; }
        public Text() { }
        public Text(double x, double y, string text, double height) : this(new Point3D(x, y, 0), text, height) { }
        public Text(Point3D insertion, string text, double height) { Plane = Plane.XY; InsertionPoint = insertion; TextString = text; Height = height; }
        public override Point3D[] Vertices { get => new[] { InsertionPoint }; set { } }
        public override void TransformBy(Transformation t) => Plane.TransformBy(t);
        public override object Clone() { var c = (Text)MemberwiseClone(); c.Plane = (Plane)Plane.Clone(); return c; }
    }

    public class Attribute : Text
    {
        public string Tag { get; set; }
        public string Prompt { get; set; }
        public string Value { get => TextString; set => TextString = value; }
        public bool Invisible { get; set; }
        public Attribute() { }
        public Attribute(Point3D insertion, string tag, string text, double height) : base(insertion, text, height) { Tag = tag; }
    }

    public class AttributeReference
    {
        public AttributeReference(Point3D insertion, string value, double height) { InsertionPoint = insertion; Value = value; Height = height; }
        public string Value { get; set; }
        public double Height { get; set; }
        public Text.alignmentType Alignment { get; set; }
        public Point3D InsertionPoint { get; set; }
        public Plane Plane { get; set; } = Plane.XY;
    }

    public class Dimension : Text
    {
        public int Precision { get; set; } = 2;
        public void Regen(RegenParams data) { }
    }

    public class LinearDim : Dimension
    {
        public LinearDim(Plane plane, Point2D p1, Point2D p2, Point2D textPosition, double textHeight)
            : this(plane, plane.PointAt(p1), plane.PointAt(p2), plane.PointAt(textPosition), textHeight) { }
        public LinearDim(Plane plane, Point3D p1, Point3D p2, Point3D textPosition, double textHeight)
        {
            Plane = (Plane)plane.Clone(); Height = textHeight;
            Start = p1; End = p2; InsertionPoint = textPosition;
        }
        public Point3D Start { get; }
        public Point3D End { get; }
    }

    public class Hatch : Entity
    {
        public List<ICurve> ContourList { get; set; } = new List<ICurve>();
        public string PatternName { get; set; } = "SOLID";
        public bool IsUserDefinedPattern { get; set; }
        public bool PatternDouble { get; set; }
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public Entity[] Explode() => ContourList.Select(c => (Entity)c.Clone()).ToArray();
    }

    public class Picture : Entity
    {
        public byte[] Image { get; set; }
        public Plane Plane { get; set; } = Plane.XY;
        public double Width { get; set; }
        public double Height { get; set; }
        public Picture(Plane plane, double width, double height, byte[] image, bool lighting) { Plane = plane; Width = width; Height = height; Image = image; }
        public Picture ToSoftPicture() => this;
    }

    /// <summary>An instance of a named block, placed by a transformation.</summary>
    public class BlockReference : Entity
    {
        public string BlockName { get; set; }
        public Transformation Transformation { get; set; } = new Transformation();
        public AttributeReferenceDictionary Attributes { get; set; } = new AttributeReferenceDictionary();

        public BlockReference(string blockName) { BlockName = blockName; }
        public BlockReference(Transformation t, string blockName) { Transformation = (Transformation)t.Clone(); BlockName = blockName; }
        /// <summary>Insertion point, block name, scale factors and rotation in radians about Z.</summary>
        public BlockReference(double x, double y, double z, string blockName, double sx, double sy, double sz, double rotation)
        {
            BlockName = blockName;
            Transformation = new Translation(x, y, z) * new Rotation(rotation, Vector3D.AxisZ) * new Scaling(sx, sy, sz);
        }
        public BlockReference(BlockReference other) : this(other.Transformation, other.BlockName) { CopyAttributes(other); }
        public void UpdateBoundingBox(TraversalParams data) { }

        public Point3D InsertionPoint => new Point3D(Transformation[0, 3], Transformation[1, 3], Transformation[2, 3]);
        public override void TransformBy(Transformation t) { Transformation = t * Transformation; }
        public override object Clone() => new BlockReference(this);
    }

    public class AttributeReferenceDictionary : Dictionary<string, AttributeReference> { }

    public class RegenParams
    {
        public RegenParams(double chordalError, object owner) { }
    }

    public class TraversalParams
    {
        public TraversalParams(object owner, Transformation transformation) { }
    }

    public class CompileParams
    {
        public CompileParams(object owner) { }
    }

    public class HitTriangle
    {
        public int TriangleIndex { get; set; }
        public int FaceIndex { get; set; }
    }
}
