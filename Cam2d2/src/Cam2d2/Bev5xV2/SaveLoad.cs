/*
 * Writes a Bev5xViewport scene to a stream and reads it back. A six-byte ASCII header goes out
 * uncompressed, and everything after it passes through a DeflateStream as BinaryWriter primitives,
 * starting with an int format version and ending with a marker string that the loader checks. Save
 * always writes the newest layout, while each Load helper receives the version read from the file
 * and skips or defaults fields that older files lack, so every Save* method and its Load* partner
 * must handle the same fields in the same order. Entities are written behind an int tag that
 * LoadEntity casts to EntityType to choose a reader, and nested geometry (contour segments, trim
 * edges, Brep edges) goes through the same tag dispatch. Besides the viewport, the format carries
 * static state of StockForm, Tube5XForm, GetPoint and BevAPI.MainForm, which loading sets. An
 * older layout, a length-prefixed version string followed by NURBS surfaces, is tried first when
 * loading from a PartDef.
 */
using Layer = devDept.Eyeshot.Layer;
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Text;
using devDept.Eyeshot.Entities;
using System.IO;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using DALVEREX.Genamo;
using System.Drawing.Imaging;
using System.IO.Compression;
using Region = devDept.Eyeshot.Entities.Region;
using Point = devDept.Eyeshot.Entities.Point;
using Attribute = devDept.Eyeshot.Entities.Attribute;

namespace Cam2d2.Bev5xV2
{
    class SaveLoad
    {
        /// <summary>
        /// Written as the first int inside the compressed data. The loader refuses files with a
        /// larger number, and each `version &gt; N` test in the Load helpers marks the first file
        /// version that carries a field. When a Save helper starts writing a new field, this number
        /// has to go up and the matching reader needs a gate on the new number.
        /// </summary>
        public static int CurrentVersion = 3059;
        /// <summary>
        /// FileMode.Create truncates an existing file. The stream is disposed once BevAPI.Viewport
        /// has been written to it.
        /// </summary>
        public static void Save(string fname)
        {
            using (FileStream fs = new FileStream(fname, FileMode.Create))
                Save(BevAPI.Viewport,fs);
        }

        public static void Save(Bev5xViewport vp,Stream s)
        {
            // The viewport is purged before any bytes are written, so the saved state is the state
            // after Purge.
            vp.Purge();
            // Exactly six ASCII bytes of the header string are written raw, ahead of the
            // compressed data. Load reads six bytes back and compares them with the whole string,
            // so the check can only pass when that string is six ASCII characters long.
            s.Write(Encoding.ASCII.GetBytes(ad.ajm.jga()), 0, 6);
            // leaveOpen is true, so disposing the DeflateStream writes its final block without
            // closing the caller's stream. The inner BinaryWriter is disposed first, which pushes
            // its buffered bytes into the compressor before the compressor finishes.
            using (var deflateStream = new DeflateStream(s, CompressionMode.Compress,true))
            {
                using (var bw = new BinaryWriter(deflateStream))
                {
                    Save(vp, bw);
                }
            }
        }
        

        /// <summary>
        /// The order of writes here is the file format. Load(Bev5xViewport, BinaryReader) reads the
        /// same sequence, with version gates for fields that older files lack.
        /// </summary>
        static void Save(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(CurrentVersion);
            Camera c = null;
            // SaveView hands back the current camera in c. It is written first and is read back
            // into ActiveViewport.Camera.
            vp.SaveView(out c);
            SaveCamera(vp, bw, c);
            // A second camera is always written so that the layout stays fixed: the saved view if
            // one exists, otherwise the current camera again. Loaders for files of version 3002 or
            // older do not read this second camera.
            if (vp.SavedView == null)
                SaveCamera(vp, bw, c);
            else
                SaveCamera(vp, bw, vp.SavedView);


            // Materials and layers come before blocks, and blocks come before entities. On load,
            // LoadToolPath looks up its block through tp.GetBlock(vp), so blocks must already be
            // in the viewport when entities are read.
            SaveMaterials(vp, bw);
            SaveLayers(vp, bw);
            SaveBlocks(vp, bw);
            SaveEntities(vp, bw);
            SavePoint3D(GetPoint.LastPoint, bw);
            SavePoint3D(vp.ZeroPoint, bw);
            // A bool flag precedes the optional probe point. The loader reads this flag only from
            // files of version 3042 or later.
            bw.Write(vp.ProbePoint != null);
            if (vp.ProbePoint != null)
                SavePoint3D(vp.ProbePoint, bw);
            bw.Write(vp.StockDZ);
            SaveDataPoints(vp, bw);
            SaveStock(vp, bw);
            SaveAxis(vp, bw);
            SaveFingers(vp, bw);
            // When there is no main form, false is written so that the field is still present for
            // the loader.
            if (BevAPI.MainForm != null)
                bw.Write(BevAPI.MainForm.FlatMode);
            else
                bw.Write(false);
            // File names are written count-first. The loader reads them only from files of version
            // 3057 or later.
            bw.Write(vp.filenames.Count);
            foreach (var f in vp.filenames )
                bw.Write(f);
            // Closing marker string. Load compares it with the result of the same call and throws
            // when they differ, which catches a reader that has drifted out of step with the data.
            bw.Write(ad.ajm.jfc());
        }

        /// <summary>
        /// Files of version 3018 or older carry no finger data, and nothing is read for them. From
        /// 3037 on, the fingers are reset through Fingers.Load() before r, suction and the
        /// positions are read. Versions 3019 to 3036 instead start with four doubles that are read
        /// and dropped. Version 3036 alone ends with two ints that are also skipped, which is
        /// exactly what the `&gt; 3035 &amp;&amp; &lt; 3037` test selects.
        /// </summary>
        private static void LoadFingers(Bev5xViewport vp, BinaryReader br, int version)
        {
            if (version > 3018)
            {
                vp.Fingers.Clear();
                if (version > 3036)
                    vp.Fingers.Load();
                
                if (version < 3037)
                {
                    br.ReadDouble();
                    br.ReadDouble();
                    br.ReadDouble();
                    br.ReadDouble();
                }
                vp.Fingers.r = br.ReadDouble();
                vp.Fingers.suction = br.ReadDouble();

                // Each finger is a position followed by its direction vector, matching the pairing
                // SaveFingers writes from Positions[i] and Angles[i].
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Point3D p = LoadPoint3D(br);
                    Vector3D vec = LoadVector3D(br);
                    vp.Fingers.Add(p, vec);
                }
                if ((version > 3035 && version < 3037))
                {
                    br.ReadInt32();
                    br.ReadInt32();
                }
            }
        }
        /// <summary>
        /// Writes only the newest layout: r, suction, a count, then one point and one vector per
        /// finger. Positions and Angles are walked with the same index, so Angles needs at least as
        /// many entries as Positions.
        /// </summary>
        private static void SaveFingers(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(vp.Fingers.r);
            bw.Write(vp.Fingers.suction);

            bw.Write(vp.Fingers.Positions.Count);
            for (int i = 0; i < vp.Fingers.Positions.Count; i++)
            {
                SavePoint3D(vp.Fingers.Positions[i], bw);
                SaveVector3D(vp.Fingers.Angles[i], bw);
            }
        }

        /// <summary>
        /// Writes a presence flag followed by the axis as a full tagged Line record: the type int,
        /// two points and the common data.
        /// </summary>
        private static void SaveAxis(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(Tube5XForm.Axis != null);
            if (Tube5XForm.Axis != null)
                SaveLine(Tube5XForm.Axis, bw);
        }
        private static void LoadAxis(Bev5xViewport vp, BinaryReader br, int version)
        {
            // Files before version 3014 leave the axis untouched. From 3014 on, the axis is reset
            // to null and is set again only when the flag is true.
            if (version > 3013)
            {
                Tube5XForm.Axis = null;
                if (br.ReadBoolean())
                {
                    // Skips the type int that SaveLine wrote, because LoadLine expects to start at
                    // the first point.
                    br.ReadInt32();
                    Tube5XForm.Axis = (Line)LoadLine(br, version);
                }
            }
        }

        /// <summary>
        /// Writes the static StockForm settings. The stock mesh is written here with its own entity
        /// tag, because SaveEntities leaves it out of the entity list.
        /// </summary>
        private static void SaveStock(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(StockForm.StockMode);
            bw.Write(StockForm.StockCollisions);
            bw.Write(StockForm.SLDX);
            bw.Write(StockForm.SLDY);
            bw.Write(StockForm.SLDZ);
            bw.Write(StockForm.SRDX);
            bw.Write(StockForm.SRDY);
            bw.Write(StockForm.SRDZ);
            bw.Write(StockForm.TubeRadius);
            bw.Write(StockForm.TubeAxis != null);
            if (StockForm.TubeAxis != null)
            {
                SavePoint3D(StockForm.TubeAxis.P0, bw);
                SavePoint3D(StockForm.TubeAxis.P1, bw);
            }
            bw.Write(StockForm.StockMesh != null);
            if (StockForm.StockMesh != null)
            {
                SaveEntity(StockForm.StockMesh, bw);
            }
        }
        /// <summary>
        /// Each data point is stored as its name, id, coordinates and direction vector.
        /// LoadDataPoints reads the vector only from files of version 3022 or later.
        /// </summary>
        private static void SaveDataPoints(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(vp.DataPoints.Count);
            foreach (DataPoint dp in vp.DataPoints)
            {
                bw.Write(dp.name);
                bw.Write(dp.id);
                SavePoint3D(dp, bw);
                SaveVector3D(dp.vec, bw);
            }
        }

        /// <summary>
        /// Unless importing, the viewport and its undo history are cleared first; an import adds to
        /// whatever is already there. The data is first tried as the older surface layout, and only
        /// when LoadOld returns false is it parsed again as the current format. The old path
        /// returns before BevAPI.SetText, so the part name is set only for current-format data.
        /// </summary>
        public static void Load(PartDef pdef, bool import = false)
        {
            if (!import)
            {
                BevAPI.Viewport.Clear();
                BevAPI.Viewport.ClearUndo();
            }
            using (MemoryStream ms = new MemoryStream(pdef.Bev5XData))
                if (LoadOld(BevAPI.Viewport, ms))
                {
                    BevAPI.Viewport.RebuildEnts();
                    BevAPI.Viewport.Invalidate();
                    return;
                }
            // A fresh MemoryStream is needed because LoadOld's reader has already consumed bytes
            // from the first one.
            using (MemoryStream ms = new MemoryStream(pdef.Bev5XData))
                Load(BevAPI.Viewport,ms);
            BevAPI.Viewport.RebuildEnts();
            BevAPI.Viewport.Invalidate();
            BevAPI.SetText(pdef.Name);
        }
        /// <summary>
        /// Opens the file read-only and hands it to the stream loader. That loader neither clears
        /// the viewport nor rebuilds or repaints entities.
        /// </summary>
        public static void Load(Bev5xViewport vp,string fname)
        {
            FileStream fs = File.OpenRead(fname);
            Load(vp, fs);
        }
        /// <summary>
        /// Clears the viewport unless importing, but does not clear the undo history. It then
        /// loads, rebuilds entities and repaints.
        /// </summary>
        public static void Load(string fname,bool import = false)
        {
            if (!import)
                BevAPI.Viewport.Clear();

            FileStream fs = File.OpenRead(fname);
            Load(BevAPI.Viewport, fs);
            BevAPI.Viewport.RebuildEnts();
            BevAPI.Viewport.Invalidate();
        }
        /// <summary>
        /// Any exception thrown while reading is caught and its message shown, including the
        /// end-marker mismatch. Objects added before the failure stay in the viewport.
        /// </summary>
        public static void Load(Bev5xViewport vp,Stream s)
        {
            try
            {
                byte[] b = new byte[6];
                // The six header bytes are read from the raw stream before decompression starts,
                // mirroring Save, which writes them uncompressed.
                s.Read(b, 0, 6);
                if (Encoding.ASCII.GetString(b) != ad.ajm.jga())
                {
                    MessageBox.Show(LTF.InvalidFile);
                    return;
                }
                // There is no leaveOpen here, so disposing the DeflateStream also closes the
                // underlying stream s.
                using (var deflateStream = new DeflateStream(s, CompressionMode.Decompress))
                {
                    using (var br = new BinaryReader(deflateStream))
                    {
                        Load(vp,br);
                        br.Close();
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }

        }
        /// <summary>
        /// The data counts as the older layout when it starts with a length-prefixed string whose
        /// text from index 8 on parses, with invariant culture, to a number of at least 2.3 within
        /// a 1e-6 tolerance. For example, text "2.4" from index 8 passes. Text "2.2", or a string
        /// of 8 characters or fewer, makes the method return false. A passing file then holds a
        /// surface count and that many surfaces, each added on layer 0 in the main form's surface
        /// color.
        /// </summary>
        private static bool LoadOld(Bev5xViewport vp,Stream fs)
        {
            BinaryReader br = new BinaryReader(fs);
            var version = br.ReadString();
            try
            {
                if (DALVEREX.Genamo.Calc.GreaterEqual(double.Parse(version.Substring(8),System.Globalization.CultureInfo.InvariantCulture), 2.3, 0.000001) == false)
                    return false;
            }
            catch
            {
                return false;
            }
            // The surface color comes from BevAPI.MainForm, so this path needs the main form to
            // exist.
            Color clr = BevAPI.MainForm.GetSurfaceColor();
            var count = br.ReadInt32();
            Surface ss;
            for (int i = 0; i < count; i++)
            {
                ss = OpenSurface(br);
                vp.Entities.Add(ss, 0, clr);
            }
            br.Close();
            return true;
        }
        /// <summary>
        /// Reads the leading length-prefixed string of the part data. It returns the number parsed
        /// from index 8 on and puts the whole string in v. Any failure while reading or parsing
        /// returns 0, with v set to the value of ad.ajm.dkb().
        /// </summary>
        public static double GetB5XVersion(PartDef pdef,out string v)
        {
            try
            {
                BinaryReader br = new BinaryReader(new MemoryStream(pdef.Bev5XData));
                string version = br.ReadString();
                br.Close();
                double d = double.Parse(version.Substring(8),System.Globalization.CultureInfo.InvariantCulture);
                v = version;
                return d;
            }
            catch
            {
                v = ad.ajm.dkb();
                return 0;
            }
        }
        /// <summary>
        /// Same body as the older layout: a leading string that is read and discarded, a count,
        /// then that many surfaces from OpenSurface.
        /// </summary>
        public static List<Entity> LoadSurfaces(BinaryReader br)
        {
            br.ReadString();
            List<Entity> Ents = new List<Entity>();
            var count = br.ReadInt32();
            Surface ss;
            for (int i = 0; i < count; i++)
            {
                ss = OpenSurface(br);
                Ents.Add(ss);
            }
            return Ents;
        }
        /// <summary>
        /// Reads an older-layout surface: degrees, knot counts, an int that is dropped,
        /// control-point columns and rows, then knots and control points in column-major order,
        /// then a trim region. If reading the trim region throws, the exception is swallowed and
        /// the surface is returned untrimmed, with the reader left wherever the failed read
        /// stopped.
        /// </summary>
        public static Surface OpenSurface(BinaryReader br)
        {
            int degreeU = br.ReadInt32();
            int degreeV = br.ReadInt32();
            int numKnotsU = br.ReadInt32();
            int numKnotsV = br.ReadInt32();
            int unused = br.ReadInt32();
            int numCntCol = br.ReadInt32();
            int numCntRow = br.ReadInt32();
            double[] knotVectorU = LoadDoubles(br, numKnotsU);
            double[] knotVectorV = LoadDoubles(br, numKnotsV);
            Point4D[,] controlPoints = LoadControlPoints(br, numCntCol, numCntRow);

            Surface ss = new Surface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints);
            Region r = null;
            try
            {
                r = LoadTrimRegion(br);
                ss.Trimming = r;
            }
            catch { }

            return ss;
        }
        
        /// <summary>
        /// Reads degree, knot count and control-point count, then the knots and homogeneous control
        /// points. This layout has no type tag and no common data.
        /// </summary>
        static Curve LoadCurve(BinaryReader rd)
        {
            int degree = rd.ReadInt32();
            int numKnots = rd.ReadInt32();
            int numCntpts = rd.ReadInt32();
            double[] knots = LoadDoubles(rd, numKnots);
            Point4D[] cntrlPts = LoadPoint4Ds(rd, numCntpts);
            return new Curve(degree, knots, cntrlPts, true);
        }

        /// <summary>
        /// Reads an older-layout trim region: a contour count, then for each contour a segment
        /// count and, per segment, two curves read back to back that become one TrimCurve. Each
        /// contour becomes a CompositeCurve, and the region is built from those contours.
        /// </summary>
        static Region LoadTrimRegion(BinaryReader rd)
        {
            var contours = new List<ICurve>();
            int contourCount = rd.ReadInt32();
            for (int j = 0; j < contourCount; j++)
            {
                int segCount = rd.ReadInt32();
                var curves = new List<TrimCurve>();
                for (int k = 0; k < segCount; k++)
                {
                    Curve crv = LoadCurve(rd);
                    Curve c2d = LoadCurve(rd);
                    curves.Add(new TrimCurve(crv, c2d));

                }
                contours.Add(new CompositeCurve(curves));
            }
            return new Region(contours);
        }

        /// <summary>
        /// Reads the version and refuses files newer than CurrentVersion with a message, leaving
        /// the viewport unchanged. After that it follows Save's field order. A field gated by
        /// `version &gt; N` is present only in files of version N+1 or later. For example, a
        /// version-3041 file has no probe-point flag, so the value read after the zero point is
        /// StockDZ.
        /// </summary>
        private static void Load(Bev5xViewport vp, BinaryReader br)
        {
            int version = br.ReadInt32();
            if (version > CurrentVersion)
            {
                MessageBox.Show(ad.ajm.jqo() + LTF.IncompatibleFileVersion + ad.ajm.jqp());
                return;
            }
            // Registers a dash pattern under the ad.ajm.jdx() key if it is missing. That name is
            // the only line type that entities keep after loading, because both LoadEntities and
            // SaveCommonData clear any other name.
            if (!vp.LineTypes.TryGetValue(ad.ajm.jdx(), out _))
            {
                vp.LineTypes.Add(ad.ajm.jdx(), new float[] { 5, -1.5f, 0.25f, -1.5f });
            }
            vp.ActiveViewport.Camera = LoadCamera(vp, br, version);
            if (version > 3002)
                vp.SavedView = LoadCamera(vp, br, version);
            LoadMaterials(vp, br, version);
            LoadLayers(vp, br, version);
            LoadBlocks(vp, br, version);
            LoadEntities(vp, br, version);
            GetPoint.LastPoint = LoadPoint3D(br);
            vp.ZeroPoint = LoadPoint3D(br);
            // The && short-circuits, so the flag is read only from files of version 3042 or later.
            if (version > 3041 && br.ReadBoolean())
                vp.ProbePoint = LoadPoint3D(br);
            vp.StockDZ = br.ReadDouble();
            LoadDataPoints(vp, br, version);
            LoadStock(vp, br, version);
            LoadAxis(vp, br, version);
            LoadFingers(vp, br, version);
            if (version > 3020)
            {
                var flatmode = br.ReadBoolean();
                // From version 3021 on the flat-mode value is always consumed, even when no main
                // form exists to receive it, so the reader stays aligned.
                if (BevAPI.MainForm != null)
                    BevAPI.MainForm.FlatMode = flatmode;   
            }
            if (version > 3056)
            {
                int c = br.ReadInt32();
                // Names are appended to vp.filenames; nothing here empties the list first.
                for (int i = 0; i < c; i++)
                    vp.filenames.Add(br.ReadString());
            }
            // The exception thrown here is caught by Load(Bev5xViewport, Stream), which shows its
            // message.
            if (br.ReadString() != ad.ajm.jfc())
                throw new Exception(ad.ajm.jfd());
        }

        /// <summary>
        /// The version gates mirror the layout. The base fields are read from 3007, the mesh flag
        /// from 3009, and the tube radius and axis from 3038. A loaded mesh is also added to
        /// vp.Entities on its own layer, because SaveEntities left it out of the entity list.
        /// </summary>
        private static void LoadStock(Bev5xViewport vp,BinaryReader br,int version)
        {
            if (version > 3006)
            {
                StockForm.StockMode = br.ReadInt32();
                StockForm.StockCollisions = br.ReadBoolean();
                StockForm.SLDX = br.ReadDouble();
                StockForm.SLDY = br.ReadDouble();
                StockForm.SLDZ = br.ReadDouble();
                StockForm.SRDX = br.ReadDouble();
                StockForm.SRDY = br.ReadDouble();
                StockForm.SRDZ = br.ReadDouble();
                if (version > 3037)
                {
                    StockForm.TubeRadius = br.ReadDouble();
                    if(br.ReadBoolean())
                        StockForm.TubeAxis = new Segment3D(LoadPoint3D(br), LoadPoint3D(br));
                }
                if (version > 3008)
                    if (br.ReadBoolean())
                    {
                        StockForm.StockMesh = LoadEntity(vp, br, version);
                        if (StockForm.StockMesh != null)
                            vp.Entities.Add(StockForm.StockMesh, StockForm.StockMesh.LayerName);
                    }
            }
        }

        private static void LoadDataPoints(Bev5xViewport vp, BinaryReader br, int version)
        {
            if (version > 3005)
            {
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string name = br.ReadString();
                    int id = br.ReadInt32();
                    Point3D p = LoadPoint3D(br);
                    DataPoint dp = new DataPoint(p.X, p.Y, p.Z, name, id);
                    if (version > 3021)
                        dp.vec = LoadVector3D(br);
                    vp.DataPoints.Add(dp);
                }
            }
        }
        
        /// <summary>
        /// Reads what SaveMaterials writes: the key, three colors, a skipped int, and a description
        /// that is read but not passed to the Material. Then come shininess and environment, then a
        /// long and a Base64 PNG for the texture, then an optional long and Base64 PNG for the
        /// environment map. The longs hold the PNG stream lengths and are skipped, since each
        /// string is already length-prefixed.
        /// </summary>
        private static void LoadMaterials(Bev5xViewport vp, BinaryReader br, int version)
        {
            int matcount = br.ReadInt32();
            for (int i = 0; i < matcount; i++)
            {
                string name = br.ReadString();
                Color am = LoadColor(br);
                Color df = LoadColor(br);
                Color sp = LoadColor(br);
                var unused = br.ReadInt32();
                string des = br.ReadString();
                float sh = br.ReadSingle();
                float en = br.ReadSingle();
                var unused1 = br.ReadInt64();
                // The texture is decoded from Base64 into an Image and then turned back into bytes
                // for the Material constructor.
                Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String(br.ReadString())));
                Image env = null;
                if (br.ReadBoolean())
                {
                    var unused2 = br.ReadInt64();
                    env = Image.FromStream(new MemoryStream(Convert.FromBase64String(br.ReadString())));
                }
                Material m = new Material(
                    name,
                    am,
                    df,
                     sp,
                    sh,
                    en,
                    image.ToByteArray(),
                    env.ToByteArray());
                vp.Materials.Add(m);
            }
        }

        /// <summary>
        /// Reads the target, distance, rotation quaternion, projection mode as an int, focal
        /// length, zoom factor and anaglyph flag, in SaveCamera's order.
        /// </summary>
        private static Camera LoadCamera(Bev5xViewport vp, BinaryReader br, int version)
        {
            Point3D Target = SaveLoad.LoadPoint3D(br);
            double Dist = br.ReadDouble();
            Quaternion Rot = LoadQuartenion(br);
            projectionType proj = (projectionType)br.ReadInt32();
            double fl = br.ReadDouble();
            double zf = br.ReadDouble();

            bool anaglyph = br.ReadBoolean();

            return new Camera(Target, Dist, Rot, proj, fl, zf, anaglyph);
        }
        /// <summary>
        /// For each layer: name, ARGB color, visible, locked and line weight. The material name and
        /// line type name each sit behind a presence flag, so a null name loads back as null.
        /// </summary>
        private static void SaveLayers(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(vp.Layers.Count);
            foreach (Layer layer in vp.Layers)
            {
                bw.Write(layer.Name);
                SaveColor(layer.Color, bw);
                bw.Write(layer.Visible);
                bw.Write(layer.Locked);
                bw.Write(layer.LineWeight);
                bw.Write(layer.MaterialName != null);
                if (layer.MaterialName != null)
                    bw.Write(layer.MaterialName);
                bw.Write(layer.LineTypeName != null);
                if (layer.LineTypeName != null)
                    bw.Write(layer.LineTypeName);
            }
        }

        /// <summary>
        /// GetLayer reuses a layer with the same name, so on import the file's color, visibility,
        /// lock and weight overwrite that layer's values. Files of version 3009 or older stored a
        /// dash pattern instead of a line type name. That pattern is read and dropped, and the
        /// layer keeps its current line type.
        /// </summary>
        private static void LoadLayers(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Layer l = GetLayer(br.ReadString(), vp);
                l.Color = LoadColor(br);
                l.Visible = br.ReadBoolean();
                l.Locked = br.ReadBoolean();
                // The line weight is read as a four-byte float, so the value SaveLayers writes for
                // it must be a float.
                l.LineWeight = br.ReadSingle();
                if (br.ReadBoolean())
                    l.MaterialName = br.ReadString();
                if (version > 3009)
                {

                    if (br.ReadBoolean())
                        l.LineTypeName = br.ReadString();

                }
                else if (br.ReadBoolean())
                {
                    int patterncount = br.ReadInt32();
                    List<float> pattern = new List<float>();
                    for (int p = 0; p < patterncount; p++)
                        pattern.Add(br.ReadSingle());
                }
            }
        }
        /// <summary>
        /// Searches by exact, case-sensitive name. A missing name creates a new layer and adds it
        /// to vp.Layers, so the returned layer is always part of the viewport.
        /// </summary>
        private static Layer GetLayer(string name,Bev5xViewport vp)
        {
            for (int i = 0; i < vp.Layers.Count; i++)
                if (vp.Layers[i].Name == name)
                    return vp.Layers[i];
            var nl = new Layer(name);
            vp.Layers.Add(nl);
            return nl;
        }

        /// <summary>
        /// Writes four bytes in A, R, G, B order. LoadColor depends on C# evaluating the FromArgb
        /// arguments left to right to read them back in that same order.
        /// </summary>
        private static void SaveColor(Color c, BinaryWriter bw)
        {
            bw.Write(c.A);
            bw.Write(c.R);
            bw.Write(c.G);
            bw.Write(c.B);
        }
        private static Color LoadColor(BinaryReader br)
        {
            return Color.FromArgb(br.ReadByte(), br.ReadByte(), br.ReadByte(), br.ReadByte());
        }
        /// <summary>
        /// The material key is written as its name. The texture is always re-encoded as PNG and
        /// written as a long length followed by a Base64 string of the stream's buffer. The
        /// environment map uses the same encoding but only behind a presence flag.
        /// </summary>
        private static void SaveMaterials(Bev5xViewport vp, BinaryWriter bw)
        {
            bw.Write(vp.Materials.Count);
            foreach (Material m in vp.Materials)
            {
                bw.Write(m.GetKey());
                SaveColor(m.Ambient, bw);
                SaveColor(m.Diffuse, bw);
                SaveColor(m.Specular, bw);
                bw.Write((int)m.MinifyingFunction);
                bw.Write(m.Description);
                bw.Write(m.Shininess);
                bw.Write(m.Environment);
                MemoryStream ms = new MemoryStream();
                CoreAPI.ByteArrayToImage(m.TextureImage).Save(ms, ImageFormat.Png);
                bw.Write(ms.Length);
                bw.Write(Convert.ToBase64String(ms.GetBuffer()));
                bw.Write(m.EnvironmentMappingImage != null);
                if (m.EnvironmentMappingImage != null)
                {
                    ms = new MemoryStream();
                    CoreAPI.ByteArrayToImage(m.EnvironmentMappingImage).Save(ms, ImageFormat.Png);
                    bw.Write(ms.Length);
                    bw.Write(Convert.ToBase64String(ms.GetBuffer()));
                }
            }
        }
        /// <summary>
        /// The stock mesh is skipped here because SaveStock writes it. The count is lowered by one
        /// to match that skipped entity.
        /// </summary>
        private static void SaveEntities(Bev5xViewport vp, BinaryWriter bw)
        {
            int count = vp.Entities.Count;
            if (StockForm.StockMesh != null)
                count--;
            bw.Write(count);
            foreach (Entity ent in vp.Entities)
            {
                if (ent == StockForm.StockMesh)
                    continue;
                SaveEntity(ent, bw);
            }
        }
        /// <summary>
        /// Entities whose type tag is not recognized come back null and are skipped. Any line type
        /// name other than the one under ad.ajm.jdx() is cleared before the entity is added on its
        /// stored layer.
        /// </summary>
        private static void LoadEntities(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Entity e = LoadEntity(vp, br, version);
                if (e != null)
                {
                    if (e.LineTypeName != ad.ajm.jdx())
                        e.LineTypeName = null;
                    vp.Entities.Add(e, e.LayerName);
                }
            }
        }

        /// <summary>
        /// Blocks are sorted by runtime type into four counted groups and written in a fixed order:
        /// plain, tool path, rapid, fixture. LoadBlocks reads them back in the same order. Tool
        /// path, rapid and fixture blocks are tested first, and anything else goes to the plain
        /// group. Each group keeps the viewport's iteration order.
        /// </summary>
        private static void SaveBlocks(Bev5xViewport vp, BinaryWriter bw)
        {
            List<KeyValuePair<string, Block>> blocks = new List<KeyValuePair<string, Block>>();
            List<KeyValuePair<string, ToolPathBlock>> tpblocks = new List<KeyValuePair<string, ToolPathBlock>>();
            List<KeyValuePair<string, RapidBlock>> rblocks = new List<KeyValuePair<string, RapidBlock>>();
            List<KeyValuePair<string, FixtureBlock>> mblocks = new List<KeyValuePair<string, FixtureBlock>>();

            foreach (Block block in vp.Blocks)
            {
                if (block is ToolPathBlock)
                    tpblocks.Add(new KeyValuePair<string, ToolPathBlock>(block.GetKey(), block as ToolPathBlock));
                else if (block is RapidBlock)
                    rblocks.Add(new KeyValuePair<string, RapidBlock>(block.GetKey(), block as RapidBlock));
                else if (block is FixtureBlock)
                    mblocks.Add(new KeyValuePair<string, FixtureBlock>(block.GetKey(), block as FixtureBlock));
                else
                    blocks.Add(new KeyValuePair<string, Block>(block.GetKey(), block));
            }
            // The root block's name is passed in so that SaveNormalBlocks writes that block with
            // zero entities.
            SaveNormalBlocks(blocks, bw, vp.RootBlock.Name);
            SaveToolPathBlocks(tpblocks, bw);
            SaveRapidBlocks(rblocks, bw);
            SaveFixtureBlocks(mblocks, bw);
        }
        private static void LoadBlocks(Bev5xViewport vp, BinaryReader br, int version)
        {
            LoadNormalBlocks(vp, br, version);
            LoadToolPathBlocks(vp, br, version);
            LoadRapidBlocks(vp, br, version);
            LoadFixtureBlocks(vp, br, version);
        }
        /// <summary>
        /// For each block this writes: key, base point, name, lead-in and lead-out positions, sub
        /// and top curves, and an optional bottom curve. Then come the connections and settings
        /// through their own Save methods, followed by entities, lead entities, micro-joints,
        /// quality intervals, stop flags, and optional probe and measure points. LoadToolPathBlocks
        /// reads every piece in this order.
        /// </summary>
        private static void SaveToolPathBlocks(List<KeyValuePair<string, ToolPathBlock>> blocks, BinaryWriter bw)
        {
            bw.Write(blocks.Count);
            foreach (KeyValuePair<string, ToolPathBlock> b in blocks)
            {
                string key = b.Key;
                ToolPathBlock block = b.Value;
                bw.Write(key);
                SavePoint3D(block.BasePoint, bw);
                bw.Write(block.Name);
                SavePoint3D(block.mLeadinPos, bw);
                SavePoint3D(block.mLeadoutPos, bw);
                block.SubCurve.Save(bw);
                block.TopCurve.Save(bw); 
                bw.Write(block.BotCurve != null);
                if (block.BotCurve != null)
                    block.BotCurve.Save(bw);
                block.SaveConnections(bw);
                block.Settings.Save(bw);

                bw.Write(block.Entities.Count);
                foreach (Entity ent in block.Entities)
                    SaveEntity(ent, bw);
                // Lead entities are stored as their index in block.Entities, so the loader can
                // point at the same objects it has just loaded instead of copies.
                bw.Write(block.LeadEnts.Count);
                foreach (Entity ent in block.LeadEnts)
                    bw.Write(block.Entities.IndexOf(ent));
                bw.Write(block.MicroJoints.Count);
                // Micro-joint fields are written as lin, lout, width, par. The loader reads them
                // back as end, start, low and high, in that order.
                foreach (Microjoint5X m in block.MicroJoints)
                {
                    bw.Write(m.lin);
                    bw.Write(m.lout);
                    bw.Write(m.width);
                    bw.Write(m.par);
                    bw.Write((int)m.piercing);
                    bw.Write(m.TiltedPiercing);
                    bw.Write(m.SpeedUp);
                    SavePoint3D(m.pos, bw);
                }
                bw.Write(block.Qualities.Count);
                // Each entry is the interval's left and right bounds followed by the quality as an
                // int.
                foreach (Pair<Interval, Quality> q in block.Qualities)
                {
                    bw.Write(q.First.Left);
                    bw.Write(q.First.Right);
                    bw.Write((int)q.Second);
                }
                bw.Write(block.IsStop);
                bw.Write(block.StopConditional);
                bw.Write(block.DP != null);
                if (block.DP != null)
                {
                    SavePoint3D(block.DP, bw);
                    SaveVector3D(block.DP.vec, bw);
                    bw.Write(block.DP.ProbeDirection);
                }
                bw.Write(block.MeasurePoint != null);
                if (block.MeasurePoint != null)
                {
                    SavePoint3D(block.MeasurePoint, bw);
                    SaveVector3D(block.MeasurePoint.vec, bw);
                    bw.Write(block.MeasurePoint.name);
                }
            }
        }
        /// <summary>
        /// Each block is built from its curves and added to vp.Blocks before its entities are read.
        /// A block saved with CuttingType.Normal is switched to Dynamic. ConnectionsDynamic is then
        /// cleared and refilled with a copy of every normal connection, so no block is left in
        /// Normal mode after loading.
        /// </summary>
        private static void LoadToolPathBlocks(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                // The base point is read to stay aligned, but it is not passed to the
                // ToolPathBlock.
                Point3D bp = LoadPoint3D(br);
                string name = br.ReadString();
                Point3D lip = LoadPoint3D(br);
                Point3D lop = LoadPoint3D(br);
                CompCurve sc = CompCurve.Load(vp, br, version);
                CompCurve tc = CompCurve.Load(vp, br, version);
                bool hasbc = br.ReadBoolean();
                CompCurve bc = null;
                if (hasbc)
                    bc = CompCurve.Load(vp, br, version);
                ToolPathBlock block = new ToolPathBlock(name,key, sc, tc, bc);
                block.mLeadinPos = lip;
                block.mLeadoutPos = lop;
                block.LoadConnections(br, version);
                block.Settings = ToolPathSettings.Load(br, version);
                if (block.Settings.CutType == CuttingType.Normal)
                {
                    block.Settings.CutType = CuttingType.Dynamic;
                    block.ConnectionsDynamic.Clear();
                    foreach (var c in block.ConnectionsNormal)
                        block.ConnectionsDynamic.Add(new ConnectionVector(c));
                }
                vp.Blocks.Add(key, block);
                int ecount = br.ReadInt32();
                for (int p = 0; p < ecount; p++)
                {
                    Entity e = LoadEntity(vp, br, version);
                    if (e != null)
                        block.Entities.Add(e);
                }
                int lecount = br.ReadInt32();
                for (int p = 0; p < lecount; p++)
                {
                    // Each stored index refers to a position in block.Entities as it was rebuilt
                    // just above, matching the IndexOf values written by SaveToolPathBlocks.
                    block.LeadEnts.Add(block.Entities[br.ReadInt32()]);
                }
                if (version > 3012)
                {
                    int psCount = br.ReadInt32();
                    for (int p = 0; p < psCount; p++)
                    {
                        double end = br.ReadDouble();
                        double start = br.ReadDouble();
                        double low = br.ReadDouble();
                        double high = br.ReadDouble();
                        // For files of version 3013 to 3017, the piercing type falls back to the
                        // block's settings, speed-up defaults to true and tilted piercing to
                        // false. The tilted flag is read from 3032 on.
                        PiercingType pt = block.Settings.Piercing;
                        bool sa = true;
                        bool tilt = false;
                        if (version > 3017)
                        {
                            pt = (PiercingType)br.ReadInt32();
                            sa = br.ReadBoolean();
                            if (version > 3031)
                                tilt = br.ReadBoolean();
                        }
                        Point3D pos = LoadPoint3D(br);
                        // The constructor takes pos, high, low, end, start in that order. As a
                        // result par becomes high, width becomes low, lin becomes end and lout
                        // becomes start.
                        block.MicroJoints.Add(new Microjoint5X(pos, high, low, end, start, pt, sa, tilt));
                    }
                }
                if (version > 3015)
                {
                    int qcount = br.ReadInt32();
                    for (int j = 0; j < qcount; j++)
                    {
                        Interval iv = new Interval(br.ReadDouble(), br.ReadDouble());
                        Quality q = (Quality)br.ReadInt32();
                        block.Qualities.Add(new Pair<Interval, Quality>(iv, q));
                    }
                }
                if(version > 3022)
                {
                    block.IsStop = br.ReadBoolean();
                    block.StopConditional = br.ReadBoolean();

                }
                // Only the probe point's position and vector are stored, so it gets its name from
                // ad.ajm.dkb() and id -1. ProbeDirection is read from files of version 3047 or
                // later.
                if (version > 3027)
                {
                    if (br.ReadBoolean())
                    {
                        Point3D dp = LoadPoint3D(br);
                        Vector3D vec = LoadVector3D(br);
                        block.DP = new DataPoint(dp.X, dp.Y, dp.Z, ad.ajm.dkb(), -1);
                        block.DP.vec = vec;
                        if (version > 3046)
                        {
                            block.DP.ProbeDirection = br.ReadBoolean();
                        }
                    }
                }
                // From version 3048, an optional measure point is read with its vector and its
                // stored name; its id is set to -1.
                if(version > 3047)
                {
                    if (br.ReadBoolean())
                    {
                        Point3D dp = LoadPoint3D(br);
                        Vector3D vec = LoadVector3D(br);
                        string mpName = br.ReadString();
                        block.MeasurePoint = new DataPoint(dp.X, dp.Y, dp.Z, mpName, -1);
                        block.MeasurePoint.vec = vec;
                    }
                }
            }
        }
        /// <summary>
        /// Rapid and fixture blocks store only their key, base point and entities.
        /// </summary>
        private static void SaveRapidBlocks(List<KeyValuePair<string, RapidBlock>> blocks, BinaryWriter bw)
        {
            bw.Write(blocks.Count);
            foreach (KeyValuePair<string, RapidBlock> b in blocks)
            {
                string key = b.Key;
                RapidBlock block = b.Value;
                bw.Write(key);
                SavePoint3D(block.BasePoint, bw);
                bw.Write(block.Entities.Count);
                foreach (Entity ent in block.Entities)
                    SaveEntity(ent, bw);
            }
        }
        /// <summary>
        /// The base point is read and dropped. The block is created empty and added under its key,
        /// and every entity from LoadEntity is added as returned, null included.
        /// </summary>
        private static void LoadRapidBlocks(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                Point3D bp = LoadPoint3D(br);
                RapidBlock block = new RapidBlock();
                vp.Blocks.Add(key, block);
                int ecount = br.ReadInt32();
                for (int j = 0; j < ecount; j++)
                    block.Entities.Add(LoadEntity(vp, br, version));
            }
        }
        private static void SaveFixtureBlocks(List<KeyValuePair<string, FixtureBlock>> blocks, BinaryWriter bw)
        {
            bw.Write(blocks.Count);
            foreach (KeyValuePair<string, FixtureBlock> b in blocks)
            {
                string key = b.Key;
                FixtureBlock block = b.Value;
                bw.Write(key);
                SavePoint3D(block.BasePoint, bw);
                bw.Write(block.Entities.Count);
                foreach (Entity ent in block.Entities)
                    SaveEntity(ent, bw);
            }
        }
        /// <summary>
        /// Same layout and handling as LoadRapidBlocks, but building a FixtureBlock.
        /// </summary>
        private static void LoadFixtureBlocks(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                Point3D bp = LoadPoint3D(br);
                FixtureBlock block = new FixtureBlock();
                vp.Blocks.Add(key, block);
                int ecount = br.ReadInt32();
                for (int j = 0; j < ecount; j++)
                    block.Entities.Add(LoadEntity(vp, br, version));
            }
        }
        private static void SaveNormalBlocks(List<KeyValuePair<string, Block>> blocks, BinaryWriter bw, string rootblock)
        {
            bw.Write(blocks.Count);
            foreach (var b in blocks)
            {
                var key = b.Key;
                var block = b.Value;
                bw.Write(key);
                SavePoint3D(block.BasePoint, bw);
                // The root block is written with an entity count of 0 and no entities; its key and
                // base point are still written.
                if (key == rootblock)
                    bw.Write(0);
                else
                {
                    bw.Write(block.Entities.Count);
                    foreach (Entity ent in block.Entities)
                        SaveEntity(ent, bw);
                }
            }
        }
        /// <summary>
        /// A Block is built from the key and base point and offered to TryAdd. Its entities are
        /// read and attached whether or not TryAdd stored the block, which keeps the reader in
        /// step. Null entities from unknown tags are left out.
        /// </summary>
        private static void LoadNormalBlocks(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                Point3D bp = LoadPoint3D(br);
                Block block = new Block(key, bp);
                vp.Blocks.TryAdd(block);
                int ecount = br.ReadInt32();
                for (int j = 0; j < ecount; j++)
                {
                    Entity e = LoadEntity(vp, br, version);
                    if (e != null)
                        block.Entities.Add(e);
                }
            }
        }

        /// <summary>
        /// Writes target, distance, rotation, projection mode, focal length, zoom factor and
        /// anaglyph flag, the order LoadCamera expects.
        /// </summary>
        private static void SaveCamera(Bev5xViewport vp, BinaryWriter bw,Camera camera)
        {
            SavePoint3D(camera.Target, bw);
            bw.Write(camera.Distance);
            SaveQuartenion(camera.Rotation, bw);
            bw.Write((int)camera.ProjectionMode);
            bw.Write(camera.FocalLength);
            bw.Write(camera.ZoomFactor);
            bw.Write(camera.Anaglyph3D);
        }
        /// <summary>
        /// Writes the contour count, then each polygon as a vertex count followed by X, Y pairs.
        /// LoadPolyRegion reverses this and passes false as the PolyRegion2D's second argument.
        /// </summary>
        private static void SavePolyRegion(PolyRegion2D pl, BinaryWriter bw)
        {
            bw.Write(pl.ContourList.Count);
            foreach (Polygon2D p in pl.ContourList)
                SavePolygon2D(p, bw);

        }
        private static PolyRegion2D LoadPolyRegion(BinaryReader br)
        {
            int contourCount = br.ReadInt32();
            List<Polygon2D> l = new List<Polygon2D>();
            for (int i = 0; i < contourCount; i++)
                l.Add(LoadPolygon2D(br));

            return new PolyRegion2D(l, false);
        }
        private static void SavePolygon2D(Polygon2D p, BinaryWriter bw)
        {

            // VertexCount is written as the count, so it must equal the number of points
            // enumerated from p.Points for LoadPolygon2D to stay aligned.
            bw.Write(p.VertexCount);
            foreach (Point2D pt in p.Points)
            {
                bw.Write(pt.X);
                bw.Write(pt.Y);
            }
        }
        private static Polygon2D LoadPolygon2D(BinaryReader br)
        {
            int vertexCount = br.ReadInt32();
            var l = new List<Point2D>();
            for (int i = 0; i < vertexCount; i++)
                l.Add(new Point2D(br.ReadDouble(), br.ReadDouble()));
            return new Polygon2D(l);
        }

        /// <summary>
        /// Writes tag 28, the part polylines, thickness, name, and poly and arc indexes, then the
        /// whole surface through SaveSurface. SaveSurface writes its own int 2 before the NURBS
        /// data, and LoadBevelSurface reads that int as `unused` before handing over to
        /// LoadSurface.
        /// </summary>
        private static void SaveBevelSurface(BevelSurface ss, BinaryWriter bw)
        {
            bw.Write(28);
            SavePartPolys(ss.Polys, bw);
            bw.Write(ss.Thickness);
            bw.Write(ss.Name);
            bw.Write(ss.PolyIndex);
            bw.Write(ss.ArcIndex);
            SaveSurface(ss, bw);
        }
        private static BevelSurface LoadBevelSurface(Bev5xViewport vp, BinaryReader br, int version)
        {
            
            var polys = LoadPartPolys(vp, br, version);
            var th = br.ReadDouble();
            var name = br.ReadString();
            var pi = br.ReadInt32();
            var ai = br.ReadInt32();
            int unused        = br.ReadInt32();
            var ss = LoadSurface(vp, br, version);
            
            // The plain surface from LoadSurface is wrapped in a BevelSurface, and the stored
            // fields are set on the wrapper.
            return new BevelSurface(ss) { Polys = polys, Thickness = th, Name = name, PolyIndex = pi, ArcIndex = ai };
        }
        /// <summary>
        /// A null list is written as count 0. LoadPartPolys returns null for any count of 0 or
        /// less, so both a null list and an empty list load back as null.
        /// </summary>
        private static void SavePartPolys(List<PartPoly> polys, BinaryWriter bw)
        {
            if (polys == null)
            {
                bw.Write(0);
                return;
            }
            bw.Write(polys.Count);
            foreach (PartPoly p in polys)
                SavePartPoly(p, bw);
        }
        private static List<PartPoly> LoadPartPolys(Bev5xViewport vp, BinaryReader br, int version)
        {
            int polyCount = br.ReadInt32();
            if (polyCount <= 0)
                return null;

            List<PartPoly> l = new List<PartPoly>();
            for (int i = 0; i < polyCount; i++)
                l.Add(LoadPartPoly(vp, br, version));

            return l;
        }

        /// <summary>
        /// NodeCount is written as the count while the loop enumerates the poly's points. Each
        /// point is X, Y, bulge and four chamfer values: top angle, bottom angle, top height,
        /// bottom height. The closed flag follows once at the end.
        /// </summary>
        private static void SavePartPoly(PartPoly p, BinaryWriter bw)
        {
            bw.Write(p.NodeCount);

            foreach (PartPoint pt in p)
            {
                PartPoint pp = pt;
                bw.Write(pp.X);
                bw.Write(pp.Y);
                bw.Write(pp.Bulge);
                ChamferInfo cs = pp.Chamfer;
                bw.Write(cs.AngleTop);
                bw.Write(cs.AngleBottom);
                bw.Write(cs.HeightTop);
                bw.Write(cs.HeightBottom);
            }
            bw.Write(p.Closed);
        }

        private static PartPoly LoadPartPoly(Bev5xViewport vp, BinaryReader br, int version)
        {
            int vertexCount = br.ReadInt32();
            PartPoly pp = new PartPoly();
            for (int i = 0; i < vertexCount; i++)
            {
                // The arguments are read left to right, so the three doubles land as X, Y and
                // bulge, in save order.
                PartPoint ppt = new PartPoint(br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
                ChamferInfo cs = new ChamferInfo();
                cs.AngleTop = br.ReadDouble();
                cs.AngleBottom = br.ReadDouble();
                cs.HeightTop = br.ReadDouble();
                cs.HeightBottom = br.ReadDouble();
                ppt.Chamfer = cs;
                pp.Add(ppt);
            }
            pp.Closed = br.ReadBoolean();
            return pp;
        }

        /// <summary>
        /// Writes the generic NURBS form of any surface, copying the source's color and color
        /// method onto it, so specialised surface kinds are stored as plain NURBS. The layout is:
        /// int 2, degrees, knot counts, the total control-point count (which readers discard),
        /// columns and rows, knots, control points column by column, the trim region and the common
        /// data.
        /// </summary>
        private static void SaveSurface(Surface ss, BinaryWriter bw)
        {
            Surface s = ss.GetGeneric();
            s.ColorMethod = ss.ColorMethod;
            s.Color = ss.Color;
            bw.Write(2);
            bw.Write(s.DegreeU);
            bw.Write(s.DegreeV);
            bw.Write(s.KnotVectorU.Length);
            bw.Write(s.KnotVectorV.Length);
            bw.Write(s.ControlPoints.Length);
            int ccol = s.ControlPoints.GetLength(0);
            int crow = s.ControlPoints.GetLength(1);
            bw.Write(ccol);
            bw.Write(crow);
            foreach (double k in s.KnotVectorU)
                bw.Write(k);
            foreach (double k in s.KnotVectorV)
                bw.Write(k);
            for (int nc = 0; nc < ccol; nc++)
                for (int nr = 0; nr < crow; nr++)
                    SavePoint4D(s.ControlPoints[nc, nr], bw);
            SaveTrimRegion(s.Trimming, bw);
            SaveCommonData(s, bw);
        }

        /// <summary>
        /// Reads the shared NURBS header and control points, then extra fields that depend on the
        /// entity type: a plane for planar; a curve, radius and plane for cylindrical; and so on.
        /// The trim region comes after those fields. A type that matches no case returns null
        /// straight after the control points, before any trim region or common data is read.
        /// </summary>
        private static Surface LoadSurface2(EntityType et,Bev5xViewport vp, BinaryReader br, int version)
        {
            Surface ss = null;
            int degreeU = br.ReadInt32();
            int degreeV = br.ReadInt32();
            int numKnotsU = br.ReadInt32();
            int numKnotsV = br.ReadInt32();
            int unused = br.ReadInt32();
            int numCntCol = br.ReadInt32();
            int numCntRow = br.ReadInt32();
            double[] knotVectorU = LoadDoubles(br, numKnotsU);
            double[] knotVectorV = LoadDoubles(br, numKnotsV);
            Point4D[,] controlPoints = LoadControlPoints(br, numCntCol, numCntRow);
            switch (et)
            {
                case EntityType.PlanarSurface:
                    Plane p12 = LoadPlane(br);
                    ss = new PlanarSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, p12);
                    break;
                case EntityType.CylindricalSurface:
                    // Nested curves come through the tagged entity reader and pass through
                    // GetICurve, which turns any unsupported type into null.
                    ICurve crv = GetICurve(LoadICurve(vp, br, version));
                    double r = br.ReadDouble();
                    Plane p2 = LoadPlane(br);
                    ss = new CylindricalSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, crv, r, p2);
                    break;
                case EntityType.TabulatedSurface:
                    ICurve crv2 = GetICurve(LoadICurve(vp, br, version));
                    Point3D gt2 = LoadPoint3D(br);
                    // The direction is stored as three doubles; it is read as a point and turned
                    // into a vector.
                    Vector3D gt = new Vector3D(gt2.X, gt2.Y, gt2.Z);
                    ss = new TabulatedSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, gt, crv2);
                    break;
                case EntityType.ConicalSurface:
                    ICurve crv3 = GetICurve(LoadICurve(vp, br, version));
                    double h = br.ReadDouble();
                    Plane p3 = LoadPlane(br);
                    double r2 = br.ReadDouble();
                    Point3D ori = LoadPoint3D(br);
                    ss = new ConicalSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, crv3, h, p3, r2, ori);
                    break;
                case EntityType.Surface:
                    ss = new Surface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints);
                    break;
                case EntityType.RevolvedSurface:
                    ICurve trim4 = GetICurve(LoadICurve(vp, br, version));
                    Plane p4 = LoadPlane(br);
                    ss = new RevolvedSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, trim4, p4);
                    break;
                case EntityType.SphericalSurface:
                    var trim5 = GetICurve(LoadICurve(vp, br, version));
                    double r5 = br.ReadDouble();
                    Plane p5 = LoadPlane(br);
                    ss = new SphericalSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, trim5, r5, p5);
                    break;
                case EntityType.ToroidalSurface:
                    var trim6 = GetICurve(LoadICurve(vp, br, version));
                    double r6 = br.ReadDouble();
                    double r6c = br.ReadDouble();
                    Plane p6 = LoadPlane(br);
                    ss = new ToroidalSurface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, trim6, r6, r6c, p6);
                    break;
            }
            if (ss == null)
                return null;
            // A failed trim read is swallowed and the surface is left untrimmed. The common data
            // is then read from wherever the reader stopped.
            try
            {
                ss.Trimming = LoadTrimRegion(vp, br, version);
            }
            catch { }
            LoadCommonData(ss, br, version);
            return ss;
        }
        /// <summary>
        /// Reads what SaveSurface writes after its leading int: the same NURBS header as
        /// LoadSurface2, then a trim region and common data. It always produces a plain Surface.
        /// </summary>
        private static Surface LoadSurface(Bev5xViewport vp, BinaryReader br, int version)
        {
            int degreeU = br.ReadInt32();
            int degreeV = br.ReadInt32();
            int numKnotsU = br.ReadInt32();
            int numKnotsV = br.ReadInt32();
            int unused = br.ReadInt32();
            int numCntCol = br.ReadInt32();
            int numCntRow = br.ReadInt32();
            double[] knotVectorU = LoadDoubles(br, numKnotsU);
            double[] knotVectorV = LoadDoubles(br, numKnotsV);
            Point4D[,] controlPoints = LoadControlPoints(br, numCntCol, numCntRow);
            Surface ss = new Surface(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints);
            try
            {
                ss.Trimming = LoadTrimRegion(vp, br, version);
            }
            catch { }
            LoadCommonData(ss, br, version);
            return ss;
        }
        /// <summary>
        /// Reads a current-layout trim region: a contour count, then for each contour a segment
        /// count and that many TrimCurves. Segments whose edge could not be loaded are dropped, so
        /// a contour can end up with fewer segments than its stored count. The region is always
        /// built on Plane.XY.
        /// </summary>
        private static Region LoadTrimRegion(Bev5xViewport vp, BinaryReader br, int version)
        {
            var contours = new List<ICurve>();
            int contourCount = br.ReadInt32();
            for (int j = 0; j < contourCount; j++)
            {
                int segCount = br.ReadInt32();
                var curves = new List<ICurve>();
                for (int k = 0; k < segCount; k++)
                {
                    TrimCurve crv = LoadTrimCurve(vp, br, version);
                    if (crv != null)
                        curves.Add(crv);
                }
                contours.Add(new CompositeCurve(curves, false));
            }
            return new Region(contours, Plane.XY);
        }
        /// <summary>
        /// A CompositeCurve contour is written as its segment count followed by each segment as a
        /// TrimCurve. A contour that is itself a TrimCurve is written as a one-segment contour. Any
        /// other contour type only shows a message box.
        /// </summary>
        private static void SaveTrimRegion(Region r, BinaryWriter bw)
        {
            bw.Write(r.ContourList.Count);
            foreach (ICurve e in r.ContourList)
            {
                if (e is CompositeCurve)
                {
                    var cc = e as CompositeCurve;
                    bw.Write(cc.CurveList.Count);
                    foreach (TrimCurve c2 in cc.CurveList)
                        SaveTrimCurve(c2, bw);
                }
                else if (e is TrimCurve)
                {
                    bw.Write(1);
                    SaveTrimCurve(e as TrimCurve, bw);
                }
                else
                    MessageBox.Show(ad.ajm.jqq());
            }
        }
        /// <summary>
        /// Writes degree, knot count and control-point count, then the knots and homogeneous
        /// control points, then the edge as a tagged curve through SaveICurve.
        /// </summary>
        private static void SaveTrimCurve(TrimCurve c, BinaryWriter bw)
        {
            bw.Write(c.Degree);
            bw.Write(c.KnotVector.Length);
            bw.Write(c.ControlPoints.Length);

            foreach (double k in c.KnotVector)
                bw.Write(k);
            foreach (Point4D p in c.ControlPoints)
                SavePoint4D(p, bw);
            SaveICurve(c.Edge, bw);
        }
        /// <summary>
        /// Returns null when the edge entity is null or is not one of the curve types GetICurve
        /// accepts. The knots and control points have already been read by the time that check
        /// runs.
        /// </summary>
        private static TrimCurve LoadTrimCurve(Bev5xViewport vp, BinaryReader br, int version)
        {
            int degree = br.ReadInt32();
            int numKnots = br.ReadInt32();
            int numCntpts = br.ReadInt32();
            double[] knots = LoadDoubles(br, numKnots);
            Point4D[] cntrlPts = LoadPoint4Ds(br, numCntpts);

            ICurve arc = LoadICurve(vp, br, version);
            if (arc == null)
                return null;

            var icurve = GetICurve(arc);
            if (icurve == null)
                return null;
            return new TrimCurve(degree, knots, cntrlPts, icurve);
        }

        /// <summary>
        /// Returns the curve unchanged when it is a Line, Arc, Circle, EllipticalArc, Ellipse,
        /// LinearPath, CompositeCurve or Curve. It returns null for any other ICurve and for null.
        /// </summary>
        private static ICurve GetICurve(ICurve e)
        {
            if (e is Line)
                return (e as Line);
            else if (e is Arc)
                return (e as Arc);
            else if (e is Circle)
                return (e as Circle);
            else if (e is EllipticalArc)
                return (e as EllipticalArc);
            else if (e is Ellipse)
                return (e as Ellipse);
            else if (e is LinearPath)
                return (e as LinearPath);
            else if (e is CompositeCurve)
                return (e as CompositeCurve);
            else if (e is Curve)
                return (e as Curve);
            else
                return null;
        }

        /// <summary>
        /// Reads what SaveCurve writes after its tag: degree, counts, knots and control points,
        /// with no common data.
        /// </summary>
        private static Curve LoadCurve(BinaryReader br, int version)
        {
            int degree = br.ReadInt32();
            int numKnots = br.ReadInt32();
            int numCntpts = br.ReadInt32();
            double[] knots = LoadDoubles(br, numKnots);
            Point4D[] cntrlPts = LoadPoint4Ds(br, numCntpts);
            return new Curve(degree, knots, cntrlPts, true);
        }

        /// <summary>
        /// Writes tag 12 and the NURBS data only. No common data is written, so a Curve's color,
        /// layer and line settings are not stored.
        /// </summary>
        private static void SaveCurve(Curve c, BinaryWriter bw)
        {
            bw.Write(12);
            bw.Write(c.Degree);
            bw.Write(c.KnotVector.Length);
            bw.Write(c.ControlPoints.Length);

            foreach (double k in c.KnotVector)
                bw.Write(k);
            foreach (Point4D p in c.ControlPoints)
                SavePoint4D(p, bw);
        }
        /// <summary>
        /// Casts the loaded entity to ICurve. A null result passes through, and a non-curve entity
        /// throws InvalidCastException.
        /// </summary>
        public static ICurve LoadICurve(Bev5xViewport vp, BinaryReader br, int version)
        {
            return (ICurve)LoadEntity(vp, br, version);
        }
        public static void SaveICurve(ICurve e, BinaryWriter bw)
        {
            // A curve of length 1e-9 or less is stored as a Line between its end points, whatever
            // its type. Otherwise the first matching type test picks the writer. An ICurve
            // matching none of the listed types is converted with GetNurbsForm and written as a
            // Curve.
            if (e.Length() <= 0.000000001)
                SaveLine(new Line(e.StartPoint, e.EndPoint), bw);
            else if (e is Line)
                SaveLine(e as Line, bw);
            else if (e is Arc)
                SaveArc(e as Arc, bw, true);
            else if (e is Circle)
                SaveCircle(e as Circle, bw);
            else if (e is EllipticalArc)
                SaveEllipseArc(e as EllipticalArc, bw);
            else if (e is Ellipse)
                SaveEllipse(e as Ellipse, bw);
            else if (e is LinearPath)
                SaveLinearPath(e as LinearPath, bw);
            else if (e is CompositeCurve)
                SaveCompositeCurve(e as CompositeCurve, bw);
            else if (e is Curve)
                SaveCurve(e as Curve, bw);
            else
                SaveCurve(e.GetNurbsForm(), bw);
        }
        public static Point4D LoadPoint4D(BinaryReader br)
        {
            return new Point4D(br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
        }
        /// <summary>
        /// Reads count doubles in order; a count of 0 or less gives an empty array.
        /// </summary>
        private static double[] LoadDoubles(BinaryReader br, int count)
        {
            var values = new List<double>();
            for (int i = 0; i < count; i++)
                values.Add(br.ReadDouble());
            return values.ToArray();
        }
        private static Point4D[] LoadPoint4Ds(BinaryReader br, int count)
        {
            var points = new List<Point4D>();
            for (int i = 0; i < count; i++)
                points.Add(LoadPoint4D(br));
            return points.ToArray();
        }
        /// <summary>
        /// Reads numCntCol × numCntRow points in the same column-major order SaveSurface writes
        /// them. With 2 columns and 3 rows, the first three points fill column 0, rows 0 to 2, and
        /// the next three fill column 1.
        /// </summary>
        private static Point4D[,] LoadControlPoints(BinaryReader br, int numCntCol, int numCntRow)
        {
            var points = new List<Point4D>();
            for (int nc = 0; nc < numCntCol; nc++)
                for (int nr = 0; nr < numCntRow; nr++)
                    points.Add(LoadPoint4D(br));
            Point4D[,] controlPoints = new Point4D[numCntCol, numCntRow];
            int k = 0;
            for (int nc = 0; nc < numCntCol; nc++)
                for (int nr = 0; nr < numCntRow; nr++)
                    controlPoints[nc, nr] = points[k++];
            return controlPoints;
        }
        public static void SavePoint4D(Point4D pt, BinaryWriter bw)
        {
            bw.Write(pt.X);
            bw.Write(pt.Y);
            bw.Write(pt.Z);
            bw.Write(pt.W);
        }
        public static Point3D LoadPoint3D(BinaryReader br)
        {
            return new Point3D(br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
        }
        public static void SavePoint3D(Point3D pt, BinaryWriter bw)
        {
            bw.Write(pt.X);
            bw.Write(pt.Y);
            bw.Write(pt.Z);
        }

        public static Vector3D LoadVector3D(BinaryReader br)
        {
            return new Vector3D(br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
        }
        public static void SaveVector3D(Vector3D v, BinaryWriter bw)
        {
            bw.Write(v.X);
            bw.Write(v.Y);
            bw.Write(v.Z);
        }

        /// <summary>
        /// Reads the components in X, Y, Z, W order, as SaveQuartenion writes them, and passes them
        /// to the Quaternion constructor in that order.
        /// </summary>
        public static Quaternion LoadQuartenion(BinaryReader br)
        {
            return new Quaternion(br.ReadDouble(), br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
        }
        public static void SaveQuartenion(Quaternion q, BinaryWriter bw)
        {
            bw.Write(q.X);
            bw.Write(q.Y);
            bw.Write(q.Z);
            bw.Write(q.W);
        }

        /// <summary>
        /// A plane is stored as its origin, X axis and Y axis. LoadPlane rebuilds it from those
        /// three values, so its Z axis follows from the two stored axes.
        /// </summary>
        internal static void SavePlane(Plane p, BinaryWriter bw)
        {
            SavePoint3D(p.Origin, bw);
            SaveVector3D(p.AxisX, bw);
            SaveVector3D(p.AxisY, bw);
        }

        internal static Plane LoadPlane(BinaryReader br)
        {
            Point3D origin = LoadPoint3D(br);
            Vector3D x = LoadVector3D(br);
            Vector3D y = LoadVector3D(br);
            return new Plane(origin, x, y);
        }
        /// <summary>
        /// Reads the int tag that each writer puts first and casts it to EntityType to pick the
        /// reader. Each writer's tag must therefore equal the EntityType member whose case reads
        /// that layout. An unmatched tag returns null without reading anything more, so any payload
        /// behind it is left in the stream.
        /// </summary>
        private static Entity LoadEntity(Bev5xViewport vp, BinaryReader br, int version)
        {
            EntityType t = (EntityType)br.ReadInt32();
            switch (t)
            {
                case EntityType.Arc:
                    return LoadArc(br, version);
                case EntityType.Attribute:
                    return LoadAttribute(br, version);
                case EntityType.BlockReference:
                    return LoadBlockReference(br, version);
                case EntityType.Circle:
                    return LoadCircle(br, version);
                case EntityType.CompositeCurve:
                    return LoadCompositeCurve(vp, br, version);
                case EntityType.Contour:
                    return LoadContour(vp, br, version);
                case EntityType.Curve:
                    return LoadCurve(br, version);
                case EntityType.Ellipse:
                    return LoadEllipse(br, version);
                case EntityType.EllipseArc:
                    return LoadEllipseArc(br, version);
                case EntityType.Line:
                    return LoadLine(br, version);
                case EntityType.Point:
                    return LoadPoint(br, version);
                case EntityType.LinearPath:
                    return LoadLinearPath(br, version);
                case EntityType.Mesh:
                    return LoadMesh(br, version);
                case EntityType.BevelSurface:
                    return LoadBevelSurface(vp, br, version);
                case EntityType.NurbsSurface:
                    return LoadSurface(vp, br, version);
                case EntityType.Surface:
                case EntityType.PlanarSurface:
                case EntityType.RevolvedSurface:
                case EntityType.TabulatedSurface:
                case EntityType.SphericalSurface:
                case EntityType.CylindricalSurface:
                case EntityType.ToroidalSurface:
                case EntityType.ConicalSurface:
                    return LoadSurface2(t, vp, br, version);
                case EntityType.Solid:
                    return LoadSolid(vp, br, version);
                case EntityType.Solid3d:
                    return LoadSolid3D(vp, br, version);
                case EntityType.ToolPath:
                    return LoadToolPath(vp, br, version);
                case EntityType.Quad:
                    return LoadQuad(br, version);
                case EntityType.Rapids:
                    return LoadRapids(br, version);
                case EntityType.Fixture:
                    return LoadFixture(vp, br, version);
                default:
                    return null;
            }
        }


        private static void SaveEntity(Entity e, BinaryWriter bw)
        {
            // Tool path, rapid and fixture entities are also passed to SaveBlockReference, so they
            // are BlockReferences. They must be tested before the BlockReference case, or they
            // would lose their extra fields. BevelSurface is tested before Surface for the same
            // reason. An entity that matches no test is written as the bare tag 16 with no
            // payload.
            if (e is EntityToolPath)
                SaveToolPath(e as EntityToolPath, bw);
            else if (e is EntityContour)
                SaveContour(e as EntityContour, bw);
            else if (e is EntityRapid)
                SaveRapids(e as EntityRapid, bw);
            else if (e is EntityFixture)
                SaveFixture(e as EntityFixture, bw);
            else if (e is BlockReference)
                SaveBlockReference(e as BlockReference, bw);
            else if (e is Attribute)
                SaveAttribute(e as Attribute, bw);
            else if (e is Quad)
                SaveQuad(e as Quad, bw);
            else if (e is Point)
                SavePoint(e as Point, bw);
            else if (e is ICurve)
                SaveICurve(e as ICurve, bw);
            else if (e is BevelSurface)
                SaveBevelSurface(e as BevelSurface, bw);
            else if (e is Surface)
                SaveSurface(e as Surface, bw);
            else if (e is Mesh)
                SaveMesh(e as Mesh, bw);
            else if (e is Solid)
                SaveSolid(e as Solid, bw);
            else if(e is Brep)
                SaveSolid3D(e as Brep, bw);
            else
                bw.Write(16);
        }

        /// <summary>
        /// Writes tag 29, the coordinates and a flag saying whether EntityData was set. Only that
        /// presence is stored, and LoadPoint restores it as the value true.
        /// </summary>
        private static void SavePoint(Point pt, BinaryWriter bw)
        {
            bw.Write(29);
            bw.Write(pt.StartPoint.X);
            bw.Write(pt.StartPoint.Y);
            bw.Write(pt.StartPoint.Z);
            bw.Write(pt.EntityData != null);
            SaveCommonData(pt, bw);
        }

        private static Entity LoadPoint(BinaryReader br, int version)
        {
            Point pt = new Point(LoadPoint3D(br));
            if (br.ReadBoolean())
                pt.EntityData = true;
            LoadCommonData(pt, br, version);
            return pt;
        }

        /// <summary>
        /// Writes tag 19, then the Brep's vertices, edges and faces, then common data. Edges and
        /// faces refer to vertices and edges by index, so each array keeps its original order.
        /// </summary>
        private static void SaveSolid3D(Brep s, BinaryWriter bw)
        {
            bw.Write(19);
            SaveVertices(s.Vertices, bw);
            SaveEdges3d(s.Edges, bw);
            SaveFaces3d(s.Faces, bw);

            SaveCommonData(s, bw);
        }
        private static Brep LoadSolid3D(Bev5xViewport vp, BinaryReader br, int version)
        {
            List<Brep.Vertex> verts = LoadVertices3d(br, version);
            // The Brep constructor's arguments are evaluated left to right, so vertices, edges and
            // faces are read in saved order. The fourth argument is null.
            Brep s = new Brep(verts.ToArray(), LoadEdges3d(vp, br, version).ToArray(), LoadFaces3d(vp, br, version).ToArray(), null);
            LoadCommonData(s, br, version);
            return s;
        }
        private static List<Brep.Vertex> LoadVertices3d(BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            List<Brep.Vertex> verts = new List<Brep.Vertex>();
            for (int i = 0; i < count; i++)
            {
                Point3D pt = LoadPoint3D(br);
                verts.Add(new Brep.Vertex(pt.X, pt.Y, pt.Z));
            }
            return verts;
        }
        private static void SaveEdges3d(Brep.Edge[] edges, BinaryWriter bw)
        {
            bw.Write(edges.Length);
            foreach (Brep.Edge r in edges)
            {
                SaveICurve(r.Curve, bw);
                bw.Write(r.StartPointIndex);
                bw.Write(r.EndPointIndex);
            }
        }
        private static List<Brep.Edge> LoadEdges3d(Bev5xViewport vp, BinaryReader br, int version)
        {
            List<Brep.Edge> edges = new List<Brep.Edge>();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
                edges.Add(new Brep.Edge(GetICurve(LoadICurve(vp, br, version)), br.ReadInt32(), br.ReadInt32()));
            return edges;
        }
        private static void SaveFaces3d(Brep.Face[] faces, BinaryWriter bw)
        {
            bw.Write(faces.Length);
            foreach (Brep.Face r in faces)
                SaveFace3d(r, bw);
        }
        private static List<Brep.Face> LoadFaces3d(Bev5xViewport vp, BinaryReader br, int version)
        {
            int fcount = br.ReadInt32();
            List<Brep.Face> faces = new List<Brep.Face>();
            for (int i = 0; i < fcount; i++)
                faces.Add(LoadFace3d(vp, br, version));
            return faces;
        }
        /// <summary>
        /// A face is its analytic surface, its sense, then its loops. Each loop is its sense and a
        /// list of oriented edges, each stored as an edge index plus a sense.
        /// </summary>
        private static void SaveFace3d(Brep.Face f, BinaryWriter bw)
        {
            SaveAnalyticSurface(f.Surface, bw);
            bw.Write(f.Sense);
            bw.Write(f.Loops.Length);
            foreach (Brep.Loop l in f.Loops)
            {
                bw.Write(l.Sense);
                bw.Write(l.Segments.Length);
                foreach (Brep.OrientedEdge oe in l.Segments)
                {
                    bw.Write(oe.CurveIndex);
                    bw.Write(oe.Sense);
                }
            }
        }
        private static Brep.Face LoadFace3d(Bev5xViewport vp, BinaryReader br, int version)
        {
            var anSurf = LoadAnalyticSurface(vp, br, version);
            var sense = br.ReadBoolean();
            int loopcount = br.ReadInt32();
            List<Brep.Loop> loops = new List<Brep.Loop>();
            for (int i = 0; i < loopcount; i++)
            {
                bool lsense = br.ReadBoolean();
                int ooecount = br.ReadInt32();
                List<Brep.OrientedEdge> ooes = new List<Brep.OrientedEdge>();
                for (int j = 0; j < ooecount; j++)
                    ooes.Add(new Brep.OrientedEdge(br.ReadInt32(), br.ReadBoolean()));
                loops.Add(new Brep.Loop(ooes.ToArray(), lsense));
            }
            return new Brep.Face(anSurf, loops.ToArray(), sense);
        }
        private static void SaveAnalyticSurface(AnalyticSurf anSurf, BinaryWriter bw)
        {
            // Writes the surface's runtime type name, then fields that depend on it, chosen by
            // comparing the name with the strings from ad.ajm.jqr() through ad.ajm.jqy().
            // LoadAnalyticSurface compares the name it reads with the same strings. For an
            // unmatched type, only the name is written and a message box is shown; the loader
            // returns null for such a name.
            bw.Write(anSurf.GetType().ToString());
            string typeName = anSurf.GetType().ToString();
            if (typeName == ad.ajm.jqr())
            {
                SavePlane((anSurf as PlanarSurf).Plane, bw);
            }
            else if (typeName == ad.ajm.jqs())
            {
                // The cylinder stores its radius before the plane, while the cone stores the plane
                // before its radius and half angle. The loader follows each order.
                var x = anSurf as CylindricalSurf;
                bw.Write(x.Radius);
                SavePlane(x.Plane, bw);
            }
            else if (typeName == ad.ajm.jqt())
            {
                SaveICurve((anSurf as TabulatedSurf).Directrix, bw);
                SaveVector3D((anSurf as TabulatedSurf).Generatrix, bw);
            }
            else if (typeName == ad.ajm.jqu())
            {
                var x = anSurf as ConicalSurf;
                SavePlane(x.Plane, bw);
                bw.Write(x.Radius);
                bw.Write(x.HalfAngle);
            }
            else if (typeName == ad.ajm.jqv())
            {
                var x = anSurf as NurbsSurf;
                bw.Write(x.DegreeU);
                bw.Write(x.DegreeV);
                bw.Write(x.KnotVectorU.Length);
                bw.Write(x.KnotVectorV.Length);
                bw.Write(x.ControlPoints.Length);
                int ccol = x.ControlPoints.GetLength(0);
                int crow = x.ControlPoints.GetLength(1);
                bw.Write(ccol);
                bw.Write(crow);
                foreach (double k in x.KnotVectorU)
                    bw.Write(k);
                foreach (double k in x.KnotVectorV)
                    bw.Write(k);
                for (int nc = 0; nc < ccol; nc++)
                    for (int nr = 0; nr < crow; nr++)
                        SavePoint4D(x.ControlPoints[nc, nr], bw);
            }
            else if (typeName == ad.ajm.jqw())
            {
                var x = anSurf as RevolvedSurf;
                SavePlane(x.Plane, bw);
                SaveICurve(x.Generatrix, bw);
            }
            else if (typeName == ad.ajm.jqx())
            {
                var x = anSurf as SphericalSurf;
                SavePlane(x.Plane, bw);
                bw.Write(x.Radius);
            }
            else if (typeName == ad.ajm.jqy())
            {
                var x = anSurf as ToroidalSurf;
                SavePlane(x.Plane, bw);
                bw.Write(x.MajorRadius);
                bw.Write(x.MinorRadius);
            }
            else
                MessageBox.Show(ad.ajm.jqz() + anSurf.GetType().ToString());
        }

        /// <summary>
        /// Each surface is rebuilt from the stored plane's origin, Z axis and X axis, with 0 as the
        /// last constructor argument. For NURBS, the int after the knot counts is read and dropped,
        /// as in the other surface readers.
        /// </summary>
        private static AnalyticSurf LoadAnalyticSurface(Bev5xViewport vp, BinaryReader br, int version)
        {
            string s = br.ReadString();
            if (s == ad.ajm.jqr())
            {
                Plane p = LoadPlane(br);
                return new PlanarSurf(p.Origin, p.AxisZ, p.AxisX, 0);
            }
            if (s == ad.ajm.jqs())
            {
                var r = br.ReadDouble();
                var p = LoadPlane(br);
                return new CylindricalSurf(p.Origin, p.AxisZ, p.AxisX, r, 0);
            }
            if (s == ad.ajm.jqt())
            {
                var d = GetICurve(LoadICurve(vp, br, version));

                var g2 = LoadPoint3D(br);
                var g = new Vector3D(g2.X, g2.Y, g2.Z);
                return new TabulatedSurf(d, g, 0);
            }
            if (s == ad.ajm.jqu())
            {
                Plane p = LoadPlane(br);
                var r = br.ReadDouble();
                var a1 = br.ReadDouble();
                return new ConicalSurf(p.Origin, p.AxisZ, p.AxisX, r, a1, 0);
            }
            if (s == ad.ajm.jqv())
            {
                int degreeU = br.ReadInt32();
                int degreeV = br.ReadInt32();
                int numKnotsU = br.ReadInt32();
                int numKnotsV = br.ReadInt32();
                int unused = br.ReadInt32();
                int numCntCol = br.ReadInt32();
                int numCntRow = br.ReadInt32();
                double[] knotVectorU = LoadDoubles(br, numKnotsU);
                double[] knotVectorV = LoadDoubles(br, numKnotsV);
                Point4D[,] controlPoints = LoadControlPoints(br, numCntCol, numCntRow);
                return new NurbsSurf(degreeU, knotVectorU, degreeV, knotVectorV, controlPoints, 0);
            }
            if (s == ad.ajm.jqw())
            {
                Plane p = LoadPlane(br);
                var d = GetICurve(LoadICurve(vp, br, version));
                return new RevolvedSurf(p.Origin, p.AxisZ, p.AxisX, d, 0);
            }
            if (s == ad.ajm.jqx())
            {
                Plane p = LoadPlane(br);
                var r = br.ReadDouble();
                return new SphericalSurf(p.Origin, p.AxisZ, p.AxisX, r, 0);
            }
            if (s == ad.ajm.jqy())
            {
                Plane p = LoadPlane(br);
                var r = br.ReadDouble();
                var r2 = br.ReadDouble();
                return new ToroidalSurf(p.Origin, p.AxisZ, p.AxisX, r, r2, 0);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 15, the four vertices in order, then the common data.
        /// </summary>
        private static void SaveQuad(Quad q, BinaryWriter bw)
        {
            bw.Write(15);
            for (int i = 0; i < 4; i++)
                SavePoint3D(q.Vertices[i], bw);
            SaveCommonData(q, bw);
        }
        private static Entity LoadQuad(BinaryReader br, int version)
        {
            Quad q = new Quad(LoadPoint3D(br), LoadPoint3D(br), LoadPoint3D(br), LoadPoint3D(br));
            LoadCommonData(q, br, version);
            return q;
        }

        /// <summary>
        /// Common tail of most entity records: the three method enums as ints, ARGB color, line
        /// weight and visibility, then an optional material name, an optional line type name and
        /// the layer name. Only the line type under ad.ajm.jdx() is kept; any other name is written
        /// as absent and so loads as null.
        /// </summary>
        private static void SaveCommonData(Entity entity, BinaryWriter bw)
        {
            bw.Write((int)entity.ColorMethod);
            bw.Write((int)entity.LineWeightMethod);
            bw.Write((int)entity.LineTypeMethod);
            SaveColor(entity.Color, bw);
            bw.Write(entity.LineWeight);
            bw.Write(entity.Visible);
            bw.Write(entity.MaterialName != null);
            if (entity.MaterialName != null)
                bw.Write(entity.MaterialName);
            string ltn = entity.LineTypeName;
            if (ltn != ad.ajm.jdx())
                ltn = null;
            bw.Write(ltn != null);
            if (ltn != null)
                bw.Write(ltn);
            bw.Write(entity.LayerName);
        }
        private static void LoadCommonData(Entity e, BinaryReader br, int version)
        {
            // Each method enum is read as an int, narrowed to byte and cast to colorMethodType.
            e.ColorMethod = (colorMethodType)(byte)br.ReadInt32();
            e.LineWeightMethod = (colorMethodType)(byte)br.ReadInt32();
            e.LineTypeMethod = (colorMethodType)(byte)br.ReadInt32();
            e.Color = LoadColor(br);
            // The line weight is read as a four-byte float.
            e.LineWeight = br.ReadSingle();
            e.Visible = br.ReadBoolean();
            if (br.ReadBoolean())
                e.MaterialName = br.ReadString();

            // Files of version 3009 or older hold a dash pattern instead of a name. The pattern is
            // read and dropped, and the ad.ajm.jdx() line type is set in its place.
            if (version > 3009)
            {
                if (br.ReadBoolean())
                    e.LineTypeName = br.ReadString();
            }
            else if (br.ReadBoolean())
            {
                List<float> ltpattern = new List<float>();
                int lcount = br.ReadInt32();
                for (int j = 0; j < lcount; j++)
                    ltpattern.Add(br.ReadSingle());
                e.LineTypeName = ad.ajm.jdx();
            }

            // The layer is read as a name from version 3033 on, as an int that is discarded for
            // 3005 to 3032, and not at all before 3005.
            if (version > 3004)
            {
                if (version > 3032)
                    e.LayerName = br.ReadString();
                else
                    br.ReadInt32();
            }
        }

        /// <summary>
        /// Writes tag 14, insertion point, tag, value and height, then common data. LoadAttribute
        /// passes those values to the Attribute constructor in the same order.
        /// </summary>
        private static void SaveAttribute(Attribute attr, BinaryWriter bw)
        {
            bw.Write(14);
            SavePoint3D(attr.InsertionPoint, bw);
            bw.Write(attr.Tag);
            bw.Write(attr.Value);
            bw.Write(attr.Height);
            SaveCommonData(attr, bw);
        }

        private static Entity LoadAttribute(BinaryReader br, int version)
        {
            Point3D ip = LoadPoint3D(br);
            string t = br.ReadString();
            string text = br.ReadString();
            double height = br.ReadDouble();
            Attribute at = new Attribute(ip, t, text, height);
            LoadCommonData(at, br, version);
            return at;
        }

        private static void SaveBlockReference(BlockReference br, BinaryWriter bw)
        {
            // Writes tag 13, block name, the 16-value transformation, insertion point, attribute
            // references and common data. Tool path, rapid and fixture entities call this after
            // writing their own tag, so their records carry two tags, and their loaders skip the
            // second one with a ReadInt32.
            bw.Write(13);
            bw.Write(br.BlockName);
            SaveTransformation(br.Transformation, bw);
            SavePoint3D(br.InsertionPoint, bw);
            SaveAttributes(br.Attributes, bw);
            SaveCommonData(br, bw);
        }

        private static BlockReference LoadBlockReference(BinaryReader br, int version)
        {
            string blkname = br.ReadString();
            Transformation t = LoadTransformation(br);
            Point3D insPoint = LoadPoint3D(br);
            // The reference is built from the transformation and the name; the stored insertion
            // point is set afterwards.
            BlockReference br2 = new BlockReference(t, blkname);
            br2.InsertionPoint = insPoint;
            LoadAttributes(br2, br, version);
            LoadCommonData(br2, br, version);
            return br2;
        }

        private static void SaveTransformation(Transformation t, BinaryWriter bw)
        {
            // The 4×4 matrix is written as 16 doubles in row order from MatrixAsVectorByRow.
            // LoadTransformation passes the same 16 values back, with true as the second
            // constructor argument.
            var inputArray = t.MatrixAsVectorByRow;
            for (int i = 0; i < 16; i++)
            {
                bw.Write(inputArray[i]);
            }
        }

        private static Transformation LoadTransformation(BinaryReader br)
        {
            var inputArray = new List<double>();
            for (int i = 0; i < 16; i++)
            {
                inputArray.Add(br.ReadDouble());
            }
            return new Transformation(inputArray.ToArray(), true);
        }

        private static void SaveAttributes(AttributeReferenceDictionary attributes, BinaryWriter bw)
        {
            // Writes the count, then for each entry its dictionary key as the tag, value,
            // insertion point, height and alignment as an int.
            bw.Write(attributes.Count);
            foreach (KeyValuePair<string, AttributeReference> a in attributes)
                SaveAttributeReference(a.Key, a.Value, bw);
        }

        private static void LoadAttributes(BlockReference b, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string tt = br.ReadString();
                string ds = br.ReadString();
                Point3D pt = LoadPoint3D(br);
                double ht = br.ReadDouble();
                // The alignment is read as an int, narrowed to byte, then cast to the alignment
                // enum.
                Text.alignmentType ta = (Text.alignmentType)(byte)br.ReadInt32();
                AttributeReference ar = new AttributeReference(pt, ds, ht);
                ar.Alignment = ta;
                b.Attributes.Add(tt, ar);
            }
        }

        private static void SaveAttributeReference(string tag, AttributeReference attr, BinaryWriter bw)
        {
            bw.Write(tag);
            bw.Write(attr.Value);
            SavePoint3D(attr.InsertionPoint, bw);
            bw.Write(attr.Height);
            bw.Write((int)attr.Alignment);
        }

        private static void SaveContour(EntityContour entityContour, BinaryWriter bw)
        {
            // Writes tag 1, the segment count, each segment as a tagged curve, then common data.
            // LoadContour wraps the segments in a CompositeCurve inside a new EntityContour.
            bw.Write(1);
            bw.Write(entityContour.CurveList.Count);
            foreach (ICurve e in entityContour.CurveList)
                SaveICurve(e, bw);
            SaveCommonData(entityContour, bw);
        }

        private static Entity LoadContour(Bev5xViewport vp, BinaryReader br, int version)
        {
            int seCount = br.ReadInt32();
            List<ICurve> elist = new List<ICurve>();
            for (int j = 0; j < seCount; j++)
                elist.Add(LoadICurve(vp, br, version));

            EntityContour c = new EntityContour(new CompositeCurve(elist, false));
            LoadCommonData(c, br, version);
            return c;
        }

        private static void SaveRapids(EntityRapid r, BinaryWriter bw)
        {
            // Writes tag 17, the whole block reference record with its own tag, then an optional
            // RapidPoly behind a presence flag.
            bw.Write(17);
            SaveBlockReference(r, bw);
            bw.Write(r.EndRapid != null);
            if (r.EndRapid != null)
                SaveRapidPoly(r.EndRapid, bw);
        }

        private static Entity LoadRapids(BinaryReader br, int version)
        {
            // Skips the block reference's own tag. From version 3043 the end rapid is a RapidPoly
            // record. Older files stored a tagged LinearPath instead; its tag is skipped and the
            // path is wrapped in a RapidPoly.
            br.ReadInt32();
            EntityRapid rapid = new EntityRapid(LoadBlockReference(br, version));
            if (br.ReadBoolean())
            {
                if (version > 3042)
                    rapid.EndRapid = LoadRapidPoly(br, version);
                else
                {
                    br.ReadInt32();
                    rapid.EndRapid = new RapidPoly(LoadLinearPath(br, version));
                }
            }
            return rapid;
        }

        private static void SaveFixture(EntityFixture et, BinaryWriter bw)
        {
            // Writes tag 18, the block reference, the x and y position lists with their counts,
            // then a fixed run of fixture settings in the order LoadFixture reads them.
            bw.Write(18);
            SaveBlockReference(et, bw);
            bw.Write(et.xpos.Count);
            foreach (double x in et.xpos)
                bw.Write(x);
            bw.Write(et.ypos.Count);
            foreach (double y in et.ypos)
                bw.Write(y);
            bw.Write(et.Thickness);
            bw.Write(et.HoldersX);
            bw.Write(et.HoldersY);
            bw.Write((int)et.Slots);
            bw.Write(et.SlotLength);
            bw.Write(et.InternalHeight);
            bw.Write(et.BaseOffX);
            bw.Write(et.BaseOffY);
            bw.Write(et.CutoutOffX);
            bw.Write(et.CutoutOffY);
            bw.Write(et.CutoutUse);
            bw.Write(et.ExternalHeight);
            bw.Write(et.InternalEdgeX);
            bw.Write(et.InternalEdgeY);
            bw.Write(et.ExternalEdgeX);
            bw.Write(et.ExternalEdgeY);
            bw.Write(et.SlotGap);
            bw.Write(et.ToolDiameter);
            bw.Write(et.ExternalGap);
            bw.Write(et.InternalGap);
            bw.Write(et.ExternalClamp);
            bw.Write(et.InternalClamp);
            bw.Write(et.UserFixture);
        }

        private static Entity LoadFixture(Bev5xViewport vp, BinaryReader br, int version)
        {
            br.ReadInt32();
            EntityFixture fixture = new EntityFixture(LoadBlockReference(br, version), vp);
            int xcount = br.ReadInt32();
            for (int i = 0; i < xcount; i++)
                fixture.xpos.Add(br.ReadDouble());
            int ycount = br.ReadInt32();
            for (int i = 0; i < ycount; i++)
                fixture.ypos.Add(br.ReadDouble());
            fixture.Thickness = br.ReadDouble();
            fixture.HoldersX = br.ReadInt32();
            fixture.HoldersY = br.ReadInt32();
            fixture.Slots = (SlotMode)br.ReadInt32();
            fixture.SlotLength = br.ReadInt32();
            // Heights and edge distances go through Math.Abs, so a negative stored value loads as
            // positive; for example, -12.5 becomes 12.5.
            fixture.InternalHeight = Math.Abs(br.ReadDouble());
            fixture.BaseOffX = br.ReadDouble();
            fixture.BaseOffY = br.ReadDouble();
            fixture.CutoutOffX = br.ReadDouble();
            fixture.CutoutOffY = br.ReadDouble();
            fixture.CutoutUse = br.ReadBoolean();
            fixture.ExternalHeight = Math.Abs(br.ReadDouble());
            fixture.InternalEdgeX = Math.Abs(br.ReadDouble());
            fixture.InternalEdgeY = Math.Abs(br.ReadDouble());
            fixture.ExternalEdgeX = Math.Abs(br.ReadDouble());
            fixture.ExternalEdgeY = Math.Abs(br.ReadDouble());
            fixture.SlotGap = br.ReadDouble();
            fixture.ToolDiameter = br.ReadDouble();
            // The gaps and clamp flags exist from version 3024, and the user-fixture flag from
            // version 3049.
            if (version > 3023)
            {
                fixture.ExternalGap = br.ReadDouble();
                fixture.InternalGap = br.ReadDouble();
                fixture.ExternalClamp = br.ReadBoolean();
                fixture.InternalClamp = br.ReadBoolean();
                if (version > 3048)
                    fixture.UserFixture = br.ReadBoolean();
            }
            return fixture;
        }

        private static void SaveToolPath(EntityToolPath entityToolPath, BinaryWriter bw)
        {
            // Writes tag 0, the block reference, position, slave flag, default rapid Z, then an
            // optional RapidPoly behind a presence flag.
            bw.Write(0);
            SaveBlockReference(entityToolPath, bw);
            bw.Write(entityToolPath.Position);
            bw.Write(entityToolPath.Slave);
            bw.Write(entityToolPath.DefaultRapidZ);
            bw.Write(entityToolPath.Rapid != null);
            if (entityToolPath.Rapid != null)
                SaveRapidPoly(entityToolPath.Rapid, bw);
        }

        private static Entity LoadToolPath(Bev5xViewport vp, BinaryReader br, int version)
        {
            br.ReadInt32();
            EntityToolPath tp = new EntityToolPath(LoadBlockReference(br, version), vp);
            tp.Position = br.ReadInt32();
            tp.Slave = br.ReadBoolean();
            // DefaultRapidZ is read from version 3011 on. The rapid path format changes at 3043,
            // as in LoadRapids.
            if (version > 3010)
                tp.DefaultRapidZ = br.ReadDouble();
            if (br.ReadBoolean())
            {
                if (version > 3042)
                    tp.Rapid = LoadRapidPoly(br, version);
                else
                {
                    br.ReadInt32();
                    tp.Rapid = new RapidPoly(LoadLinearPath(br, version));
                }
            }
            // Every entity of the referenced block is set to take its color from its layer. This
            // needs the block to be in vp already, which holds because LoadBlocks runs before
            // LoadEntities.
            foreach (Entity ent in tp.GetBlock(vp).Entities)
                ent.ColorMethod = colorMethodType.byLayer;
            return tp;
        }

        private static void SaveSolid(Solid solid, BinaryWriter bw)
        {
            // Writes tag 4, closed as 0 and open as 1, then the portion count. Each portion is its
            // edge data, faces, cycles, vertices and id; the common data comes last.
            bw.Write(4);
            bw.Write(solid.IsClosed ? 0 : 1);
            bw.Write(solid.Portions.Count);
            for (int i = 0; i < solid.Portions.Count; i++)
            {
                Solid.Portion p = solid.Portions[i];
                SaveEdgeData(p.EdgeDatas, bw);
                SaveFaces(p.Faces, bw);
                SaveCycles(p.Cycles, bw);
                SaveVertices(p.Vertices, bw);
                bw.Write(p.Id);
            }
            SaveCommonData(solid, bw);
        }

        private static Entity LoadSolid(Bev5xViewport vp, BinaryReader br, int version)
        {
            // Only 0 means closed; any other stored value loads as open.
            bool isClosed = br.ReadInt32() == 0;
            int portionsCount = br.ReadInt32();
            List<Solid.Portion> portions = new List<Solid.Portion>();
            for (int i = 0; i < portionsCount; i++)
            {
                List<Solid.EdgeData> edgeDatas = LoadEdgeData(br, version);
                List<Solid.Face> faces = LoadFaces(br, version);
                List<Solid.Cycle> cycles = LoadCycles(br, version);
                List<Point3D> vertices = LoadVertices(br, version);
                int id = br.ReadInt32();
                portions.Add(new Solid.Portion(edgeDatas.ToArray(), faces.ToArray(), cycles.ToArray(), vertices.ToArray(), id));
            }
            Solid s = new Solid(isClosed, null, portions);
            LoadCommonData(s, br, version);
            return s;
        }
        private static void SaveVertices(Point3D[] vertices, BinaryWriter bw)
        {
            bw.Write(vertices.Length);
            foreach (Point3D k in vertices)
                SavePoint3D(k, bw);
        }

        private static List<Point3D> LoadVertices(BinaryReader br, int version)
        {
            int vertCount = br.ReadInt32();
            List<Point3D> vertices = new List<Point3D>();
            for (int j = 0; j < vertCount; j++)
                vertices.Add(LoadPoint3D(br));
            return vertices;
        }
        private static void SaveCycles(Solid.Cycle[] cycles, BinaryWriter bw)
        {
            bw.Write(cycles.Length);
            foreach (Solid.Cycle cyc in cycles)
            {
                bw.Write(cyc.FirstEdge);
                bw.Write(cyc.NextContour);
            }
        }

        private static List<Solid.Cycle> LoadCycles(BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            List<Solid.Cycle> cycles = new List<Solid.Cycle>();
            for (int j = 0; j < count; j++)
                cycles.Add(new Solid.Cycle(br.ReadInt32(), br.ReadInt32()));
            return cycles;
        }
        private static void SaveFaces(Solid.Face[] faces, BinaryWriter bw)
        {
            bw.Write(faces.Length);
            foreach (Solid.Face face in faces)
            {
                bw.Write(face.FirstContour);
                bw.Write(face.FaceLabel);
            }
        }

        private static List<Solid.Face> LoadFaces(BinaryReader br, int version)
        {
            int numFaces = br.ReadInt32();
            List<Solid.Face> faces = new List<Solid.Face>();
            for (int j = 0; j < numFaces; j++)
                faces.Add(new Solid.Face(br.ReadInt32(), br.ReadInt32()));
            return faces;
        }
        private static void SaveEdgeData(Solid.EdgeData[] edges, BinaryWriter bw)
        {
            // Fields are written as angle, begin vertex, end vertex, next edge, next face,
            // previous edge, previous face, type. LoadEdgeData reads them in that order and then
            // reorders them for the EdgeData constructor.
            bw.Write(edges.Length);
            foreach (Solid.EdgeData ed in edges)
            {
                bw.Write(ed.Angle);
                bw.Write(ed.BeginVertex);
                bw.Write(ed.EndVertex);
                bw.Write(ed.NextEdge);
                bw.Write(ed.NextFace);
                bw.Write(ed.PreviousEdge);
                bw.Write(ed.PreviousFace);
                bw.Write(ed.Type);
            }
        }

        private static List<Solid.EdgeData> LoadEdgeData(BinaryReader br, int version)
        {
            int numEdges = br.ReadInt32();
            List<Solid.EdgeData> edges = new List<Solid.EdgeData>();
            for (int j = 0; j < numEdges; j++)
            {
                // The angle is read as a four-byte float.
                float n = br.ReadSingle();
                int v0 = br.ReadInt32();
                int v1 = br.ReadInt32();
                int ne = br.ReadInt32();
                int nf = br.ReadInt32();
                int pe = br.ReadInt32();
                int pf = br.ReadInt32();
                int t = br.ReadInt32();
                edges.Add(new Solid.EdgeData(v0, v1, t, pe, ne, pf, nf, n));
            }
            return edges;
        }

        private static void SaveMesh(Mesh mesh, BinaryWriter bw)
        {
            // Writes tag 3, nature and edge style as ints, the vertices and triangles, then common
            // data.
            bw.Write(3);
            bw.Write((int)mesh.MeshNature);
            bw.Write((int)mesh.EdgeStyle);
            SaveVertices(mesh.Vertices, bw);
            SaveTriangles(mesh.Triangles, mesh.MeshNature, bw);
            SaveCommonData(mesh, bw);
        }

        private static Entity LoadMesh(BinaryReader br, int version)
        {
            // Files older than version 3030 yield null without reading any mesh data.
            if (version < 3030)
                return null;
            byte nat = (byte)br.ReadInt32();
            Mesh.edgeStyleType es = (Mesh.edgeStyleType)(byte)br.ReadInt32();
            List<Point3D> vertices = LoadVertices(br, version);
            List<IndexTriangle> triangles = LoadTriangles(br, version);
            Mesh me = new Mesh((Mesh.natureType)nat, es);
            me.Triangles = triangles.ToArray();
            me.Vertices = vertices.ToArray();
            LoadCommonData(me, br, version);
            return me;
        }

        /// <summary>
        /// Each triangle carries its own nature int after its three vertex indexes, and that value
        /// decides which extra fields follow. Multicolor adds RGB bytes, rich adds texture indexes,
        /// smooth adds normal indexes, and the combined kinds add both. A nature not listed adds no
        /// triangle and reads nothing more.
        /// </summary>
        private static List<IndexTriangle> LoadTriangles(BinaryReader br, int version)
        {
            int tpCount = br.ReadInt32();
            List<IndexTriangle> triangles = new List<IndexTriangle>();
            for (int j = 0; j < tpCount; j++)
            {
                int v1 = br.ReadInt32();
                int v2 = br.ReadInt32();
                int v3 = br.ReadInt32();
                Mesh.natureType nature = (Mesh.natureType)(byte)br.ReadInt32();
                switch (nature)
                {
                    case Mesh.natureType.Plain:
                        triangles.Add(new IndexTriangle(v1, v2, v3));
                        break;
                    case Mesh.natureType.MulticolorPlain:
                        triangles.Add(new ColorTriangle { V1 = v1, V2 = v2, V3 = v3, R = br.ReadByte(), G = br.ReadByte(), B = br.ReadByte() });
                        break;
                    case Mesh.natureType.RichPlain:
                        triangles.Add(new RichTriangle { V1 = v1, V2 = v2, V3 = v3, T1 = br.ReadInt32(), T2 = br.ReadInt32(), T3 = br.ReadInt32() });
                        break;
                    case Mesh.natureType.Smooth:
                    case Mesh.natureType.ColorSmooth:
                        triangles.Add(new SmoothTriangle { V1 = v1, V2 = v2, V3 = v3, N1 = br.ReadInt32(), N2 = br.ReadInt32(), N3 = br.ReadInt32() });
                        break;
                    case Mesh.natureType.MulticolorSmooth:
                        triangles.Add(new ColorSmoothTriangle { V1 = v1, V2 = v2, V3 = v3, R = br.ReadByte(), G = br.ReadByte(), B = br.ReadByte(),
                            N1 = br.ReadInt32(), N2 = br.ReadInt32(), N3 = br.ReadInt32() });
                        break;
                    case Mesh.natureType.RichSmooth:
                        triangles.Add(new RichSmoothTriangle { V1 = v1, V2 = v2, V3 = v3, T1 = br.ReadInt32(), T2 = br.ReadInt32(), T3 = br.ReadInt32(),
                            N1 = br.ReadInt32(), N2 = br.ReadInt32(), N3 = br.ReadInt32() });
                        break;
                }
            }
            return triangles;
        }
        /// <summary>
        /// The mesh's nature is written with every triangle, and each triangle is cast to the class
        /// for that nature. Plain meshes add no extra fields.
        /// </summary>
        private static void SaveTriangles(IndexTriangle[] triangles, Mesh.natureType nature, BinaryWriter bw)
        {
            bw.Write(triangles.Length);
            foreach (IndexTriangle t in triangles)
            {
                bw.Write(t.V1);
                bw.Write(t.V2);
                bw.Write(t.V3);
                bw.Write((int)nature);
                switch (nature)
                {
                    case Mesh.natureType.MulticolorPlain:
                        ColorTriangle trg = (ColorTriangle)t;
                        bw.Write(trg.R);
                        bw.Write(trg.G);
                        bw.Write(trg.B);
                        break;
                    case Mesh.natureType.RichPlain:
                        RichTriangle trg2 = (RichTriangle)t;
                        bw.Write(trg2.T1);
                        bw.Write(trg2.T2);
                        bw.Write(trg2.T3);
                        break;
                    case Mesh.natureType.Smooth:
                    case Mesh.natureType.ColorSmooth:
                        SmoothTriangle trg3 = (SmoothTriangle)t;
                        bw.Write(trg3.N1);
                        bw.Write(trg3.N2);
                        bw.Write(trg3.N3);
                        break;
                    case Mesh.natureType.MulticolorSmooth:
                        ColorSmoothTriangle trg4 = (ColorSmoothTriangle)t;
                        bw.Write(trg4.R);
                        bw.Write(trg4.G);
                        bw.Write(trg4.B);
                        bw.Write(trg4.N1);
                        bw.Write(trg4.N2);
                        bw.Write(trg4.N3);
                        break;
                    case Mesh.natureType.RichSmooth:
                        RichSmoothTriangle trg5 = (RichSmoothTriangle)t;
                        bw.Write(trg5.T1);
                        bw.Write(trg5.T2);
                        bw.Write(trg5.T3);
                        bw.Write(trg5.N1);
                        bw.Write(trg5.N2);
                        bw.Write(trg5.N3);
                        break;
                }
            }
        }

        private static void SaveCompositeCurve(CompositeCurve compositeCurve, BinaryWriter bw)
        {
            // Writes tag 11, the segment count, each segment as a tagged curve, an EntityData
            // presence flag, then common data. LoadCompositeCurve reads the flag only from version
            // 3058 on.
            bw.Write(11);

            bw.Write(compositeCurve.CurveList.Count);
            foreach (ICurve c in compositeCurve.CurveList)
                SaveICurve(c, bw);
            bw.Write(compositeCurve.EntityData != null);
            SaveCommonData(compositeCurve, bw);
        }

        private static Entity LoadCompositeCurve(Bev5xViewport vp, BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            List<ICurve> elist = new List<ICurve>();
            for (int i = 0; i < count; i++)
                elist.Add(LoadICurve(vp, br, version));
            CompositeCurve cc = new CompositeCurve(elist, false);
            if (version > 3057)
            if (br.ReadBoolean())
                cc.EntityData = true;
            LoadCommonData(cc, br, version);
            return cc;
        }
        /// <summary>
        /// A null polyline is written as count 0 and loads back as an empty RapidPoly. Each point
        /// is written as x, y, z, the active flag, the name, the conditional flag and an optional
        /// direction vector.
        /// </summary>
        private static void SaveRapidPoly(RapidPoly pl, BinaryWriter bw)
        {
            if (pl == null)
            {
                bw.Write(0);

                return;
            }
            bw.Write(pl.Count);
            for (int i = 0; i < pl.Count; i++)
            {
                bw.Write(pl.points[i].First.x);
                bw.Write(pl.points[i].First.y);
                bw.Write(pl.points[i].First.z);
                bw.Write(pl.points[i].Second.Active);
                bw.Write(pl.points[i].Second.Name);
                bw.Write(pl.points[i].Second.Conditional);
                bw.Write(pl.points[i].Second.Direction != null);
                if (pl.points[i].Second.Direction != null)
                {
                    bw.Write(pl.points[i].Second.Direction.x);
                    bw.Write(pl.points[i].Second.Direction.y);
                    bw.Write(pl.points[i].Second.Direction.z);
                }
            }
        }
        private static RapidPoly LoadRapidPoly(BinaryReader br, int version)
        {
            int count = br.ReadInt32();
            RapidPoly pl = new RapidPoly();
            for (int i = 0; i < count; i++)
            {
                Point3d p = new Point3d(br.ReadDouble(), br.ReadDouble(), br.ReadDouble());
                // The arguments are read left to right as active, name and conditional, matching
                // the save order. The direction flag exists from version 3052 on.
                RapidInfo r = new RapidInfo(br.ReadBoolean(), br.ReadString(), br.ReadBoolean());
                if (version > 3051)
                    if (br.ReadBoolean())
                        r.Direction = new Vector3d(br.ReadDouble(),br.ReadDouble(),br.ReadDouble());
                pl.points.Add(new Pair<Point3d, RapidInfo>(p, r));
            }
            return pl;
        }
        private static void SaveLinearPath(LinearPath linearPath, BinaryWriter bw)
        {
            // Writes tag 10, the vertex count and the vertices, then common data.
            bw.Write(10);
            bw.Write(linearPath.Vertices.Length);
            foreach (Point3D p in linearPath.Vertices)
                SavePoint3D(p, bw);
            SaveCommonData(linearPath, bw);
        }

        private static LinearPath LoadLinearPath(BinaryReader br, int version)
        {
            int cnt = br.ReadInt32();
            List<Point3D> vertices = new List<Point3D>();
            for (int i = 0; i < cnt; i++)
                vertices.Add(LoadPoint3D(br));
            LinearPath lp = new LinearPath(vertices);
            LoadCommonData(lp, br, version);
            return lp;
        }

        private static void SaveEllipseArc(EllipticalArc e, BinaryWriter bw)
        {
            // Writes tag 9, plane, center and the two radii, then the domain's left and right
            // ends, which are read back as the start and end parameters.
            bw.Write(9);
            SavePlane(e.Plane, bw);
            SavePoint3D(e.Center, bw);
            bw.Write(e.RadiusX);
            bw.Write(e.RadiusY);
            bw.Write(e.Domain.Left);
            bw.Write(e.Domain.Right);
            SaveCommonData(e, bw);
        }

        private static Entity LoadEllipseArc(BinaryReader br, int version)
        {
            Plane p = LoadPlane(br);
            Point3D c = LoadPoint3D(br);
            double rx = br.ReadDouble();
            double ry = br.ReadDouble();
            double start = br.ReadDouble();
            double end = br.ReadDouble();

            EllipticalArc ea = new EllipticalArc(p, c, rx, ry, start, end);
            LoadCommonData(ea, br, version);
            return ea;
        }

        private static void SaveEllipse(Ellipse ellipse, BinaryWriter bw)
        {
            // Writes tag 8, plane, center and the two radii, then common data.
            bw.Write(8);
            SavePlane(ellipse.Plane, bw);
            SavePoint3D(ellipse.Center, bw);
            bw.Write(ellipse.RadiusX);
            bw.Write(ellipse.RadiusY);
            SaveCommonData(ellipse, bw);
        }

        private static Entity LoadEllipse(BinaryReader br, int version)
        {
            Plane p = LoadPlane(br);
            Point3D c = LoadPoint3D(br);
            double rx = br.ReadDouble();
            double ry = br.ReadDouble();

            Ellipse e = new Ellipse(p, c, rx, ry);
            LoadCommonData(e, br, version);
            return e;
        }

        private static void SaveCircle(Circle circle, BinaryWriter bw)
        {
            // Writes tag 7, center, radius and plane, then common data. LoadCircle builds the
            // circle from plane, center and radius.
            bw.Write(7);
            SavePoint3D(circle.Center, bw);
            bw.Write(circle.Radius);
            SavePlane(circle.Plane, bw);
            SaveCommonData(circle, bw);
        }

        private static Entity LoadCircle(BinaryReader br, int version)
        {
            Point3D c = LoadPoint3D(br);
            double rad = br.ReadDouble();
            Plane p = LoadPlane(br);

            Circle cir = new Circle(p, c, rad);
            LoadCommonData(cir, br, version);
            return cir;
        }

        public static void SaveArc(Arc arc, BinaryWriter bw, bool converttocircle = true)
        {
            // With conversion on, an arc sweeping 2π or more (for example 6.2832 rad) is written
            // as a Circle on the arc's plane with the same radius. Any other arc is written as tag
            // 6 followed by its start, mid and end points.
            if (converttocircle && arc.AngleInRadians >= 2 * Math.PI)
            {
                SaveCircle(new Circle(arc.Plane, arc.Radius), bw);
                return;
            }
            bw.Write(6);
            SavePoint3D(arc.StartPoint, bw);
            SavePoint3D(arc.MidPoint, bw);
            SavePoint3D(arc.EndPoint, bw);
            SaveCommonData(arc, bw);
        }
        private static Entity LoadArc(BinaryReader br, int version)
        {
            Entity arc = null;
            Point3D s = LoadPoint3D(br);
            Point3D m = LoadPoint3D(br);
            Point3D e = LoadPoint3D(br);
            // The arc is rebuilt through its three stored points. If the Arc constructor throws, a
            // Line from start to end takes its place and receives the same common data.
            try
            {
                arc = new Arc(s, m, e, false);
            }catch
            {
                arc = new Line(s, e);
            }
            LoadCommonData(arc, br, version);
            return arc;
        }

        private static void SaveLine(Line line, BinaryWriter bw)
        {
            // Writes tag 5, the start and end points, then common data. This writer also stores
            // the axis and any curve of near-zero length.
            bw.Write(5);
            SavePoint3D(line.StartPoint, bw);
            SavePoint3D(line.EndPoint, bw);
            SaveCommonData(line, bw);
        }


        private static Entity LoadLine(BinaryReader br, int version)
        {
            Point3D s = LoadPoint3D(br);
            Point3D m = LoadPoint3D(br);
            Line l = new Line(s, m);
            LoadCommonData(l, br, version);
            return l;
        }
    }
}
