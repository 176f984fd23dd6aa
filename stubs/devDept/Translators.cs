// Stand-in for devDept Eyeshot's file translators (devDept.Eyeshot.Translators). ReadAutodesk reads
// the entity section of ASCII DXF files (LINE, CIRCLE, ARC, LWPOLYLINE with bulges, POINT, TEXT) and ReadSTL
// reads ASCII and binary STL; the other readers (DWG, DWF, PDF, STEP, IGES, OBJ, ASC) belong to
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

    /// <summary>Reads the ENTITIES section of an ASCII DXF file; DWG and binary DXF give no entities.</summary>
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
                    pairs.Add(new KeyValuePair<int, string>(c, value.Trim()));
                }
            }
            var ents = new List<Entity>();
            bool inEntities = false;
            for (int i = 0; i < pairs.Count; i++)
            {
                var p = pairs[i];
                if (p.Key == 2 && p.Value == "ENTITIES" && i > 0 && pairs[i - 1].Value == "SECTION") { inEntities = true; continue; }
                if (p.Key == 0 && p.Value == "ENDSEC") inEntities = false;
                if (p.Key == 0 && p.Value == "LAYER") AddLayer(pairs, i);
                if (!inEntities || p.Key != 0) continue;
                int j = i + 1;
                var g = new List<KeyValuePair<int, string>>();
                while (j < pairs.Count && pairs[j].Key != 0) g.Add(pairs[j++]);
                var e = Make(p.Value, g);
                if (e != null)
                {
                    e.LayerName = Get(g, 8) ?? "0";
                    ents.Add(e);
                }
            }
            Entities = ents.ToArray();
        }

        void AddLayer(List<KeyValuePair<int, string>> pairs, int i)
        {
            string name = null;
            for (int j = i + 1; j < pairs.Count && pairs[j].Key != 0; j++) if (pairs[j].Key == 2) name = pairs[j].Value;
            if (name != null) Layers.TryAdd(new Layer(name));
        }

        static string Get(List<KeyValuePair<int, string>> g, int code) => g.Where(x => x.Key == code).Select(x => x.Value).FirstOrDefault();
        static double D(List<KeyValuePair<int, string>> g, int code) =>
            double.TryParse(Get(g, code), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;

        static Entity Make(string type, List<KeyValuePair<int, string>> g)
        {
            switch (type)
            {
                case "LINE": return new Line(D(g, 10), D(g, 20), D(g, 30), D(g, 11), D(g, 21), D(g, 31));
                case "POINT": return new Point(D(g, 10), D(g, 20), D(g, 30));
                case "CIRCLE": return new Circle(new Point3D(D(g, 10), D(g, 20), D(g, 30)), D(g, 40));
                case "ARC":
                    {
                        double a0 = D(g, 50) * Math.PI / 180, a1 = D(g, 51) * Math.PI / 180;
                        while (a1 <= a0) a1 += 2 * Math.PI;
                        return new Arc(new Point3D(D(g, 10), D(g, 20), D(g, 30)), D(g, 40), a0, a1);
                    }
                case "TEXT":
                    return new Text(new Point3D(D(g, 10), D(g, 20), D(g, 30)), Get(g, 1) ?? "", D(g, 40));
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
                        if ((int)D(g, 70) % 2 == 1 && pts.Count > 0) pts.Add((Point3D)pts[0].Clone());
                        if (pts.Count < 2) return null;
                        if (bulges.All(b => b == 0)) return new LinearPath(pts);
                        // An arc segment passes through the chord's middle moved by bulge * half the chord to the right.
                        return new CompositeCurve(Enumerable.Range(0, pts.Count - 1).Select(i => bulges[i] == 0 ? (ICurve)new Line(pts[i], pts[i + 1]) :
                            new Arc(pts[i], new Point3D((pts[i].X + pts[i + 1].X) / 2 + bulges[i] / 2 * (pts[i + 1].Y - pts[i].Y), (pts[i].Y + pts[i + 1].Y) / 2 - bulges[i] / 2 * (pts[i + 1].X - pts[i].X), 0), pts[i + 1])));
                    }
            }
            return null;
        }
    }

    /// <summary>Reads ASCII or binary STL into one mesh.</summary>
    public class ReadSTL : ReadFileAsync
    {
        public ReadSTL(Stream stream, bool mergeVertices = true) : base(stream) { }
        public ReadSTL(string fileName, bool mergeVertices = true) : base(fileName) { }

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
            var tris = Enumerable.Range(0, pts.Count / 3).Select(i => new IndexTriangle(3 * i, 3 * i + 1, 3 * i + 2)).ToList();
            Entities = pts.Count >= 3 ? new Entity[] { new Mesh(pts, tris) { MeshNature = Mesh.natureType.Smooth } } : new Entity[0];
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
