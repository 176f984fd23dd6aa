// Stand-in for devDept Eyeshot's file translators (devDept.Eyeshot.Translators). ReadAutodesk reads
// ASCII DXF files: the layers with their colours, the BLOCKS section's blocks, and the entities (LINE,
// CIRCLE, ARC, ELLIPSE, SPLINE, LWPOLYLINE and POLYLINE with bulges, POINT, TEXT with its justification
// and rotation, MTEXT with its rotation, INSERT with its ATTRIBs, ATTDEF, HATCH with its boundary paths and pattern, DIMENSION
// exploded into its block's entities) with their colours and the normal of those drawn in their own system;
// ReadSTL reads ASCII and binary STL; the other readers (DWG, DWF, PDF, STEP, IGES, OBJ, ASC) belong to
// the engine this replaces and read no entities. The writers write nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Serialization;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot.Translators
{
    public abstract class ReadFileAsync
    {
        protected readonly Stream stream;
        protected readonly string fileName;
        protected ReadFileAsync(Stream stream) { this.stream = stream; }
        protected ReadFileAsync(string fileName) { this.fileName = fileName; }
        public Entity[] Entities { get; protected set; } = new Entity[0];

        public void DoWork()
        {
            if (stream != null) Read(stream);
            else using (var s = File.OpenRead(fileName)) Read(s);
        }
        protected virtual void Read(Stream s) { }
        public virtual void AddTo(Workspace workspace)
        {
            workspace.Entities.AddRange(Entities);
        }
    }

    public abstract class ReadFileAsyncWithBlocksAndLayers : ReadFileAsync
    {
        protected ReadFileAsyncWithBlocksAndLayers(Stream stream) : base(stream) { }
        protected ReadFileAsyncWithBlocksAndLayers(string fileName) : base(fileName) { }
        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();
        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();
        public override void AddTo(Workspace workspace)
        {
            foreach (var l in Layers) workspace.Layers.TryAdd(l);
            foreach (var b in Blocks) workspace.Blocks.TryAdd(b);
            base.AddTo(workspace);
        }
    }


    public class Sheet
    {
        public string Name { get; set; }
        public EntityList Entities { get; } = new EntityList();
    }
    public class SheetKeyedCollection : KeyedList<Sheet>
    {
        public SheetKeyedCollection() : base(s => s.Name) { }
    }

    /// <summary>Reads the layers, blocks and entities of an ASCII DXF file; DWG and binary DXF give no entities.</summary>
    public class ReadAutodesk : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadAutodesk(Stream stream, string password, bool fixErrors, bool skipProxies) : base(stream) { }
        public ReadAutodesk(string fileName, string password = null) : base(fileName) { }
        public bool ExplodeDimensions { get; set; }
        public bool SkipLayouts { get; set; }
        public bool UseAbsoluteCoordinates { get; set; }
        public HatchPatternKeyedCollection HatchPatterns { get; } = new HatchPatternKeyedCollection();
        public SheetKeyedCollection DrawingSheets { get; } = new SheetKeyedCollection();

        protected override void Read(Stream s)
        {
            var pairs = new List<KeyValuePair<int, string>>();
            using (var r = new StreamReader(s, Encoding.Default, true, 4096, true))
            {
                string code, value;
                while ((code = r.ReadLine()) != null && (value = r.ReadLine()) != null)
                {
                    if (!int.TryParse(code.Trim(), out int c)) return; // not ASCII DXF
                    // Text (1, and 3 for the pieces of a long one) keeps its spaces.
                    pairs.Add(new KeyValuePair<int, string>(c, c == 1 || c == 3 ? value : value.Trim()));
                }
            }
            var ents = new List<Entity>();
            string section = null;
            Block block = null; // the BLOCKS section's block being read
            for (int i = 0; i < pairs.Count; i++)
            {
                var p = pairs[i];
                if (p.Key == 2 && i > 0 && pairs[i - 1].Value == "SECTION") { section = p.Value; continue; }
                if (p.Key != 0) continue;
                if (p.Value == "ENDSEC") section = null;
                var g = Group(pairs, i);
                if (p.Value == "LAYER") AddLayer(g);
                if (section == "BLOCKS" && p.Value == "BLOCK")
                {
                    block = new Block(Get(g, 2) ?? "", new Point3D(D(g, 10), D(g, 20), D(g, 30)));
                    // The model and paper space blocks stand for the drawing itself, not for a block to insert.
                    if (!block.Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) && !block.Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase)) Blocks.TryAdd(block);
                    continue;
                }
                if (p.Value == "ENDBLK") block = null;
                if (section != "ENTITIES" && block == null) continue;
                // A DIMENSION, exploded, is the lines, arrows and text of its block (2) set at 12/22/32; those drawn in the block's colour take its own.
                var made = p.Value == "DIMENSION" && ExplodeDimensions && Blocks[Get(g, 2) ?? ""] != null
                    ? new BlockReference(D(g, 12), D(g, 22), D(g, 32), Get(g, 2), 1, 1, 1, 0).Explode(Blocks).Select(x => x.ColorMethod == colorMethodType.byParent ? Style(x, g) : x)
                    : new[] { Style(Make(p.Value, g, pairs, i), g) };
                foreach (var e in made.Where(x => x != null))
                {
                    if (block != null) block.Entities.Add(e);
                    else ents.Add(e);
                }
            }
            Entities = ents.ToArray();
        }

        static Entity Style(Entity e, List<KeyValuePair<int, string>> g)
        {
            if (e == null) return null;
            e.LayerName = Get(g, 8) ?? "0";
            // 62: the colour index; 256 (or none) is the layer's colour, 0 the block's.
            int aci = (int)D(g, 62, 256);
            e.ColorMethod = aci == 256 ? colorMethodType.byLayer : aci == 0 ? colorMethodType.byParent : colorMethodType.byEntity;
            if (e.ColorMethod == colorMethodType.byEntity) e.Color = Aci(aci);
            return e;
        }

        static List<KeyValuePair<int, string>> Group(List<KeyValuePair<int, string>> pairs, int i)
        {
            var g = new List<KeyValuePair<int, string>>();
            for (int j = i + 1; j < pairs.Count && pairs[j].Key != 0; j++) g.Add(pairs[j]);
            return g;
        }

        void AddLayer(List<KeyValuePair<int, string>> g)
        {
            string name = Get(g, 2);
            int aci = (int)D(g, 62, 7); // negative: the layer is off
            if (name != null) Layers.TryAdd(new Layer(name, Aci(aci)) { Visible = aci >= 0 });
        }

        /// <summary>The colour of a colour index: 1 to 9 the named ones (7, black on a light ground and
        /// white on a dark one, as black); 10 to 249 hues 15 degrees apart (ten indices each) at five
        /// brightnesses, full and half saturated in turn; 250 to 255 greys. Where such a colour would be one of 1
        /// to 7 (10, 50, ..., 210 and 255), 254 stands for 255, so that the index stays apart.</summary>
        static Color Aci(int i)
        {
            i = Math.Abs(i);
            if (i < 10) return new[] { Color.Black, Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.Black, Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192) }[i];
            if (i >= 250) { int v = Math.Min(254, (int)(51 + (i - 250) * 40.8)); return Color.FromArgb(v, v, v); }
            double h = (i - 10) / 10 * 15 / 60.0, max = i % 40 == 10 ? 254 : new[] { 255, 204, 153, 127, 76 }[i % 10 / 2], min = i % 2 == 1 ? max / 2 : 0;
            int sector = (int)h;
            double up = min + (max - min) * (h - sector), down = max - (max - min) * (h - sector);
            double[] rgb = sector == 0 ? new[] { max, up, min } : sector == 1 ? new[] { down, max, min } : sector == 2 ? new[] { min, max, up }
                : sector == 3 ? new[] { min, down, max } : sector == 4 ? new[] { up, min, max } : new[] { max, min, down };
            return Color.FromArgb((int)rgb[0], (int)rgb[1], (int)rgb[2]);
        }

        static string Get(List<KeyValuePair<int, string>> g, int code) => g.Where(x => x.Key == code).Select(x => x.Value).FirstOrDefault();
        static double D(List<KeyValuePair<int, string>> g, int code, double missing = 0) =>
            double.TryParse(Get(g, code), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : missing;
        static double P(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>The points given by the codes code, code + 10 and code + 20, in their order.</summary>
        static List<Point3D> Points(List<KeyValuePair<int, string>> g, int code)
        {
            var pts = new List<Point3D>();
            foreach (var kv in g)
            {
                if (kv.Key == code) pts.Add(new Point3D(P(kv.Value), 0, 0));
                else if ((kv.Key == code + 10 || kv.Key == code + 20) && pts.Count > 0) pts[pts.Count - 1][kv.Key == code + 10 ? 1 : 2] = P(kv.Value);
            }
            return pts;
        }

        /// <summary>Moves an entity drawn in its own system (normal 210/220/230) into the world: its X axis
        /// is world Y (Z where the normal is near Z) crossed with the normal, so 0,0,-1 mirrors X.</summary>
        static Entity Ocs(Entity e, List<KeyValuePair<int, string>> g)
        {
            var n = new Vector3D(D(g, 210), D(g, 220), D(g, 230, 1));
            if (e == null || (n.X == 0 && n.Y == 0 && n.Z > 0)) return e;
            n.Normalize();
            var ax = Vector3D.Cross(Math.Abs(n.X) < 1 / 64.0 && Math.Abs(n.Y) < 1 / 64.0 ? Vector3D.AxisY : Vector3D.AxisZ, n);
            ax.Normalize();
            e.TransformBy(new Transformation(Point3D.Origin, ax, Vector3D.Cross(n, ax), n));
            return e;
        }

        Entity Make(string type, List<KeyValuePair<int, string>> g, List<KeyValuePair<int, string>> pairs, int i)
        {
            switch (type)
            {
                case "LINE": return new Line(D(g, 10), D(g, 20), D(g, 30), D(g, 11), D(g, 21), D(g, 31));
                case "POINT": return new Point(D(g, 10), D(g, 20), D(g, 30));
                case "CIRCLE": return Ocs(new Circle(new Point3D(D(g, 10), D(g, 20), D(g, 30)), D(g, 40)), g);
                case "ARC":
                    {
                        double a0 = D(g, 50) * Math.PI / 180, a1 = D(g, 51) * Math.PI / 180;
                        while (a1 <= a0) a1 += 2 * Math.PI;
                        return Ocs(new Arc(new Point3D(D(g, 10), D(g, 20), D(g, 30)), D(g, 40), a0, a1), g);
                    }
                case "ELLIPSE":
                    {
                        // 11/21/31: the major axis' end from the centre; 40: minor to major; 41/42: start and end parameters.
                        var major = new Vector3D(D(g, 11), D(g, 21), D(g, 31));
                        var plane = new Plane(Point3D.Origin, major, Vector3D.Cross(new Vector3D(D(g, 210), D(g, 220), D(g, 230, 1)), major));
                        var c = new Point3D(D(g, 10), D(g, 20), D(g, 30));
                        double rx = major.Length, ry = rx * D(g, 40, 1), t0 = D(g, 41), t1 = D(g, 42, 2 * Math.PI);
                        if (Math.Abs(t1 - t0) >= 2 * Math.PI - 1e-9) return new Ellipse(plane, c, rx, ry);
                        while (t1 <= t0) t1 += 2 * Math.PI;
                        return new EllipticalArc(plane, c, rx, ry, t0, t1);
                    }
                case "SPLINE":
                    {
                        // 71: degree; 40: knots; 10/20/30: control points with their weights 41; else 11/21/31: fit points.
                        int degree = (int)D(g, 71, 3);
                        var knots = g.Where(x => x.Key == 40).Select(x => P(x.Value)).ToArray();
                        var w = g.Where(x => x.Key == 41).Select(x => P(x.Value)).ToList();
                        var ctrl = Points(g, 10).Select((q, k) => new Point4D(q.X, q.Y, q.Z, k < w.Count ? w[k] : 1)).ToArray();
                        if (ctrl.Length > degree && knots.Length == ctrl.Length + degree + 1) return new Curve(degree, knots, ctrl);
                        var fit = Points(g, 11);
                        return fit.Count > 1 ? Curve.GlobalInterpolation(fit, degree) : null;
                    }
                case "INSERT":
                    {
                        var b = (BlockReference)Ocs(new BlockReference(D(g, 10), D(g, 20), D(g, 30), Get(g, 2), D(g, 41, 1), D(g, 42, 1), D(g, 43, 1), D(g, 50) * Math.PI / 180), g);
                        // The ATTRIB records up to SEQEND: a tag (2) and its value placed as a text is, in the world; the
                        // reference holds them in the block's own system.
                        var inv = (Transformation)b.Transformation.Clone();
                        inv.Invert();
                        for (int k = i + 1; k < pairs.Count && (pairs[k].Key != 0 || pairs[k].Value == "ATTRIB"); k++)
                        {
                            if (pairs[k].Key != 0) continue;
                            var attrib = Group(pairs, k);
                            var t = Placed(new Text(), attrib, 74);
                            t.Height *= (inv * Vector3D.AxisX).Length;
                            t.TransformBy(inv);
                            b.Attributes[Get(attrib, 2) ?? ""] = new AttributeReference(t.InsertionPoint, t.TextString, t.Height) { Alignment = t.Alignment, Plane = t.Plane };
                        }
                        return b;
                    }
                case "TEXT": return Placed(new Text(), g, 73);
                case "ATTDEF": // 2: tag; 3: prompt; 1: the default value; 70 bit 1: invisible
                    return Placed(new Entities.Attribute { Tag = Get(g, 2), Prompt = Get(g, 3), Invisible = ((int)D(g, 70) & 1) != 0 }, g, 74);
                case "MTEXT":
                    {
                        // 3: the pieces of a long text before its last one (1); 71: 1-3 top, 4-6 middle, 7-9 bottom, each left, centre, right.
                        // 50: rotation in radians, or 11/21/31: the direction of its X axis; where both stand, the later one holds.
                        int a = (int)D(g, 71, 1);
                        var m = new MultilineText
                        {
                            Contents = string.Concat(g.Where(x => x.Key == 3).Select(x => x.Value)) + Get(g, 1),
                            InsertionPoint = new Point3D(D(g, 10), D(g, 20), D(g, 30)),
                            Height = D(g, 40),
                            Alignment = a >= 7 ? Text.alignmentType.BottomLeft + (a - 7) : (Text.alignmentType)Math.Max(0, a - 1)
                        };
                        m.Plane.Rotate(g.FindLastIndex(x => x.Key == 11) > g.FindLastIndex(x => x.Key == 50) ? Math.Atan2(D(g, 21), D(g, 11)) : D(g, 50), Vector3D.AxisZ, m.InsertionPoint);
                        return m;
                    }
                case "HATCH":
                    {
                        // 2: pattern name (SOLID a fill); 76: 0 a user-defined pattern, its spacing 41 and doubled where 77 is 1, else 41 the
                        // scale; 52: angle (degrees); 78 pattern lines, each at 53 degrees (the angle included).
                        var hatch = new Hatch { PatternName = Get(g, 2) ?? "SOLID", IsUserDefinedPattern = D(g, 76, 1) == 0, PatternDouble = D(g, 77) == 1, PatternScale = D(g, 41, 1), PatternAngle = D(g, 52) * Math.PI / 180 };
                        if (hatch.PatternName != "SOLID")
                            HatchPatterns.TryAdd(new HatchPattern { Name = hatch.PatternName, Lines = g.Where(x => x.Key == 53).Select(x => new HatchPatternLine { Angle = (P(x.Value) - D(g, 52)) * Math.PI / 180 }).ToArray() });
                        // 91 boundary paths, each read in its order: 92 bit 2 a polyline (72 1: bulges 42 follow the vertices; 73 1: closed;
                        // 93 vertices 10/20), else 93 edges, each 72: 1 a line 10/20 to 11/21; 2 an arc, centre 10/20, radius 40; 3 an
                        // elliptic arc, centre 10/20, major axis' end 11/21 from it, minor to major 40; both from 50 to 51 degrees and
                        // counter-clockwise where 73 is 1; 4 a spline, degree 94, 95 knots 40, 96 control points 10/20 (weights 42 where 73 is 1).
                        int k = g.FindIndex(x => x.Key == 91), paths = k < 0 ? 0 : (int)P(g[k].Value);
                        double Next(int code) { while (++k < g.Count && g[k].Key != code) { } return k < g.Count ? P(g[k].Value) : 0; }
                        for (int n = 0; n < paths; n++)
                        {
                            if (((int)Next(92) & 2) != 0)
                            {
                                bool bulged = Next(72) != 0, closed = Next(73) != 0;
                                var pts = new List<Point3D>();
                                var bulges = new List<double>();
                                for (int v = (int)Next(93); v > 0; v--) { pts.Add(new Point3D(Next(10), Next(20), 0)); bulges.Add(bulged ? Next(42) : 0); }
                                if (Path(pts, bulges, closed) is ICurve path) hatch.ContourList.Add(path);
                                continue;
                            }
                            var edges = new List<ICurve>();
                            for (int m = (int)Next(93); m > 0; m--)
                            {
                                int edge = (int)Next(72);
                                if (edge == 1) edges.Add(new Line(Next(10), Next(20), 0, Next(11), Next(21), 0));
                                else if (edge == 2) edges.Add(ArcEdge(new Point3D(Next(10), Next(20), 0), new Vector3D(Next(40), 0, 0), 1, Next(50), Next(51), Next(73) != 0));
                                else if (edge == 3) edges.Add(ArcEdge(new Point3D(Next(10), Next(20), 0), new Vector3D(Next(11), Next(21), 0), Next(40), Next(50), Next(51), Next(73) != 0));
                                else if (edge == 4)
                                {
                                    int degree = (int)Next(94);
                                    bool rational = Next(73) != 0;
                                    int nk = (int)Next(95), nc = (int)Next(96);
                                    var knots = Enumerable.Range(0, nk).Select(_ => Next(40)).ToArray();
                                    var ctrl = Enumerable.Range(0, nc).Select(_ => new Point4D(Next(10), Next(20), 0, rational ? Next(42) : 1)).ToArray();
                                    edges.Add(new Curve(degree, knots, ctrl));
                                }
                            }
                            // A single edge (a circle, say) is the contour itself.
                            if (edges.Count > 0) hatch.ContourList.Add(edges.Count == 1 ? edges[0] : new CompositeCurve(edges));
                        }
                        foreach (var c in hatch.ContourList) Ocs((Entity)c, g);
                        return hatch;
                    }
                case "LWPOLYLINE":
                    {
                        var pts = new List<Point3D>();
                        var bulges = new List<double>(); // 42 after a vertex: tan of a quarter of the arc's sweep to the next, CCW when positive
                        double? x = null;
                        foreach (var kv in g)
                        {
                            if (kv.Key != 10 && kv.Key != 20 && kv.Key != 42) continue;
                            double v = double.Parse(kv.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
                            if (kv.Key == 10) x = v;
                            else if (kv.Key == 20 && x != null) { pts.Add(new Point3D(x.Value, v, 0)); bulges.Add(0); x = null; }
                            else if (kv.Key == 42 && bulges.Count > 0) bulges[bulges.Count - 1] = v;
                        }
                        return Ocs(Path(pts, bulges, (int)D(g, 70) % 2 == 1), g);
                    }
                case "POLYLINE":
                    {
                        // The VERTEX records up to SEQEND (10/20/30, bulge 42); 70 bit 1 closes it. Meshes (70 bits 16, 64) are not drawn.
                        if (((int)D(g, 70) & 80) != 0) return null;
                        var pts = new List<Point3D>();
                        var bulges = new List<double>();
                        for (int k = i + 1; k < pairs.Count && (pairs[k].Key != 0 || pairs[k].Value == "VERTEX"); k++)
                        {
                            if (pairs[k].Key != 0) continue;
                            var v = Group(pairs, k);
                            if (((int)D(v, 70) & 16) != 0) continue; // a spline's frame point
                            pts.Add(new Point3D(D(v, 10), D(v, 20), 0));
                            bulges.Add(D(v, 42));
                        }
                        return Ocs(Path(pts, bulges, (int)D(g, 70) % 2 == 1), g);
                    }
            }
            return null;
        }

        /// <summary>A TEXT, ATTDEF or ATTRIB: 1 the text, 40 its height; 72: 0 left, 1 centre, 2 right, 4 middle (3 and 5 fit between
        /// the points: from the first); v (73 in a TEXT, 74 in the others): 0 baseline, 1 bottom, 2 middle, 3 top; a justified text
        /// stands at 11/21/31, else at 10/20/30; 50: rotation (degrees).</summary>
        static T Placed<T>(T t, List<KeyValuePair<int, string>> g, int vcode) where T : Text
        {
            int h = (int)D(g, 72), v = (int)D(g, vcode);
            if (h == 3 || h == 5) h = v = 0;
            bool first = h == 0 && v == 0;
            t.InsertionPoint = new Point3D(D(g, first ? 10 : 11), D(g, first ? 20 : 21), D(g, first ? 30 : 31));
            t.TextString = Get(g, 1) ?? "";
            t.Height = D(g, 40);
            t.Alignment = h == 4 ? Text.alignmentType.MiddleCenter : (Text.alignmentType)(3 * new[] { 2, 3, 1, 0 }[Math.Min(3, v)] + Math.Min(2, h));
            t.Plane.Rotate(D(g, 50) * Math.PI / 180, Vector3D.AxisZ, t.InsertionPoint);
            return (T)Ocs(t, g);
        }

        /// <summary>A hatch boundary's arc (ratio 1, major the radius along X) or elliptic arc edge from the angle a0 to a1 (degrees,
        /// from the major axis), counter-clockwise; clockwise ones have their angles measured clockwise.</summary>
        static ICurve ArcEdge(Point3D c, Vector3D major, double ratio, double a0, double a1, bool ccw)
        {
            var plane = new Plane(c, major, ccw ? Vector3D.Cross(Vector3D.AxisZ, major) : Vector3D.Cross(major, Vector3D.AxisZ));
            double t0 = Math.Atan2(Math.Sin(a0 * Math.PI / 180), ratio * Math.Cos(a0 * Math.PI / 180)), t1 = Math.Atan2(Math.Sin(a1 * Math.PI / 180), ratio * Math.Cos(a1 * Math.PI / 180));
            while (t1 <= t0) t1 += 2 * Math.PI;
            return ratio == 1 ? (ICurve)new Arc(plane, c, major.Length, t0, t1) : new EllipticalArc(plane, c, major.Length, major.Length * ratio, t0, t1);
        }

        static Entity Path(List<Point3D> pts, List<double> bulges, bool closed)
        {
            if (closed && pts.Count > 0) pts.Add((Point3D)pts[0].Clone());
            if (pts.Count < 2) return null;
            if (bulges.All(b => b == 0)) return new LinearPath(pts);
            // An arc segment passes through the chord's middle moved by bulge * half the chord to the right.
            return new CompositeCurve(Enumerable.Range(0, pts.Count - 1).Select(i => bulges[i] == 0 ? (ICurve)new Line(pts[i], pts[i + 1]) :
                new Arc(pts[i], new Point3D((pts[i].X + pts[i + 1].X) / 2 + bulges[i] / 2 * (pts[i + 1].Y - pts[i].Y), (pts[i].Y + pts[i + 1].Y) / 2 - bulges[i] / 2 * (pts[i + 1].X - pts[i].X), 0), pts[i + 1])));
        }
    }

    /// <summary>Reads ASCII or binary STL into one mesh.</summary>
    public class ReadSTL : ReadFileAsync
    {
        readonly bool merge;
        public ReadSTL(Stream stream, bool mergeVertices = true) : base(stream) { merge = mergeVertices; }
        public ReadSTL(string fileName, bool mergeVertices = true) : base(fileName) { merge = mergeVertices; }

        protected override void Read(Stream s)
        {
            var ms = new MemoryStream();
            s.CopyTo(ms);
            byte[] data = ms.ToArray();
            var pts = new List<Point3D>();
            bool binary = data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length;
            if (binary)
            {
                int n = (int)BitConverter.ToUInt32(data, 80);
                for (int i = 0; i < n; i++)
                    for (int v = 0; v < 3; v++)
                    {
                        int o = 84 + i * 50 + 12 + v * 12;
                        pts.Add(new Point3D(BitConverter.ToSingle(data, o), BitConverter.ToSingle(data, o + 4), BitConverter.ToSingle(data, o + 8)));
                    }
            }
            else
            {
                foreach (var line in Encoding.ASCII.GetString(data).Split('\n'))
                {
                    var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (t.Length == 4 && t[0] == "vertex")
                        pts.Add(new Point3D(double.Parse(t[1], CultureInfo.InvariantCulture), double.Parse(t[2], CultureInfo.InvariantCulture), double.Parse(t[3], CultureInfo.InvariantCulture)));
                }
            }
            // Merged, facets meeting at a corner share its vertex (and so their edges).
            var verts = new List<Point3D>();
            var at = new Dictionary<(double, double, double), int>();
            int Index(Point3D p)
            {
                if (!merge || !at.TryGetValue((p.X, p.Y, p.Z), out int k)) { at[(p.X, p.Y, p.Z)] = k = verts.Count; verts.Add(p); }
                return k;
            }
            var tris = Enumerable.Range(0, pts.Count / 3).Select(i => new IndexTriangle(Index(pts[3 * i]), Index(pts[3 * i + 1]), Index(pts[3 * i + 2]))).ToList();
            Entities = pts.Count >= 3 ? new Entity[] { new Mesh(verts, tris) { MeshNature = Mesh.natureType.Smooth } } : new Entity[0];
        }
    }

    public class ReadDWF : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadDWF(Stream stream) : base(stream) { }
        public ReadDWF(string fileName) : base(fileName) { }
        public bool ExplodeDimensions { get; set; }
        public SheetKeyedCollection DrawingSheets { get; } = new SheetKeyedCollection();
    }

    public class ReadPDF : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadPDF(Stream stream) : base(stream) { }
        public ReadPDF(string fileName) : base(fileName) { }
        public SheetKeyedCollection Pages { get; } = new SheetKeyedCollection { new Sheet { Name = "1" } };
    }

    public class ReadSTEP : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadSTEP(Stream stream) : base(stream) { }
        public ReadSTEP(string fileName) : base(fileName) { }
        /// <summary>The length units the file states (the stand-in reads none: millimetres).</summary>
        public devDept.Geometry.linearUnitsType Units { get; set; } = devDept.Geometry.linearUnitsType.Millimeters;
    }

    public class ReadIGES : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadIGES(Stream stream, bool fixErrors) : base(stream) { }
        public ReadIGES(string fileName, bool fixErrors) : base(fileName) { }
        /// <summary>The length units the file states (the stand-in reads none: millimetres).</summary>
        public devDept.Geometry.linearUnitsType Units { get; set; } = devDept.Geometry.linearUnitsType.Millimeters;
    }

    public class ReadOBJ : ReadFileAsyncWithBlocksAndLayers
    {
        public ReadOBJ(string fileName) : base(fileName) { }
    }

    public class ReadASC : ReadFileAsync
    {
        public ReadASC(string fileName) : base(fileName) { }
    }

    public class WriteFileParams
    {
        public bool Purge { get; set; }
        public WriteFileParams(object document, contentType content, serializationType serialization, bool a, bool b, bool c) { }
    }

    public class WriteParamsWithUnits
    {
        public WriteParamsWithUnits(IList<Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks, linearUnitsType units, bool b = false) { }
    }

    public abstract class WriteFileAsync
    {
        public void DoWork() { }
    }

    public class WriteFile : WriteFileAsync
    {
        public WriteFile(WriteFileParams p, string fileName) { }
        public WriteFile(WriteFileParams p, Stream stream) { }
    }

    public class WriteSTEP : WriteFileAsync
    {
        public WriteSTEP(WriteParamsWithUnits p, string fileName) { }
        public WriteSTEP(WriteParamsWithUnits p, Stream stream) { }
    }
}
