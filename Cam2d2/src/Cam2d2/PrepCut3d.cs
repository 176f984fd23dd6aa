/*
 * Represents one 3D cutting operation: an ordered list of Point3DVec nodes, each with a position,
 * a cut-direction vector, feeds, quality and an optional arc point, plus lead-in and lead-out
 * nodes, an optional rapid polyline and cut options. Point3DVec interpolates, splits and flattens
 * the segments between nodes and converts them to 2D parts or offset arcs. The operation copies,
 * mirrors and saves itself; points are packed into a deflate-compressed binary block stored as
 * base64 in XML, and loading reads back either that block or per-point keys. Other helpers derive
 * a direction of travel per node and use it to tilt cut directions for taper, lag and look-ahead,
 * insert fast stretches at microjoints, search tube-axis rotations that keep tilt within a limit,
 * apply an optional head calibration table loaded once at type initialization, and build a 2D
 * collision footprint.
 */
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Cam2d2
{
    public class PrepCut3d : PrepBase
    {
        static bool DoIHEADCalibration = false;// if you want to edit any of the map data - set this to true. It will not recalibrate otherwise.
        /// <summary>
        /// Offset table indexed [column, row]. CalibratePoint reads 36 columns of 10 degrees of XY
        /// tool angle and 10 rows of 5 degrees of tilt from straight down. The table stays null
        /// unless the flag above is set and the map file exists.
        /// </summary>
        static Vector3d[,] iheadCalibration;

        /// <summary>
        /// Runs once, before the type is first used. Data rows fill the table starting at row 1,
        /// column 0, and move across all 36 columns before advancing a row. The first 36 valid
        /// lines become row 1, the next 36 row 2, and so on, while row 0 holds zero offsets.
        /// </summary>
        static PrepCut3d()
        {
            string fileName = PathsDefinition.IHEADMapFileName;
            if (DoIHEADCalibration && File.Exists(fileName)) // read only if still editing
            {
                iheadCalibration = new Vector3d[36, 10];
                var lines = System.IO.File.ReadAllLines(fileName);

                // set all to vertical
                for (int i = 0; i < 36; i++)
                    iheadCalibration[i, 0] = new Vector3d(0, 0, 0);
                int index = 0;
                int row = 1;
                foreach (var line in lines)
                {
                    var trimmedLine = line.Trim();
                    // Blank lines and lines starting with '#' are skipped and do not use up a
                    // table slot.
                    if (string.IsNullOrEmpty(trimmedLine))
                        continue;
                    if (trimmedLine[0] == '#')
                        continue;
                    var parts = trimmedLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 3)
                        MessageBox.Show("PrepCut3d.msgNeedThreeNumbers");
                    // Values are parsed with the invariant culture, so '.' is the decimal
                    // separator whatever the system locale. Each value is divided by 1000 before
                    // it is stored, e.g. '12 -3 500' becomes (0.012, -0.003, 0.5).
                    double x = double.Parse(parts[0], CultureInfo.InvariantCulture);
                    double y = double.Parse(parts[1], CultureInfo.InvariantCulture);
                    double z = double.Parse(parts[2], CultureInfo.InvariantCulture);
                    iheadCalibration[index, row] = new Vector3d(x / 1000, y / 1000, z / 1000);
                    index++;
                    if (index >= 36)
                    {
                        index = 0;
                        row++;
                    }
                }
            }
        }

        public override string TypeString
        {
            get { return "PrepCut3d"; }
        }

        /// <summary>
        /// One node of a 3D toolpath. Position is the tool point and CutDir a direction vector
        /// whose length matters: ForwardTilt and the Bot arc helpers subtract it from Position to
        /// reach a lower point. When ArcPos is set, the segment from this node to the next is an
        /// arc through that point; when it is null, the segment is straight. Flatten and
        /// SplitInterpolated chain each node's Feed2 to the next node's Feed.
        /// </summary>
        public class Point3DVec
        {
            public Vector3d CutDir;
            /// <summary>
            /// Copy of the cut direction taken at construction. Transform and Interpolate keep it
            /// in step with CutDir, while ApplyTAC, ApplyLag and ForwardTilt change CutDir alone.
            /// </summary>
            public Vector3d CutDirOriginal;
            public double A;
            public double B;
            public double C;
            public double Feed = 200;
            public double Feed2 = 200; // speed between  this point and next pos
            public Quality Q = Quality.None;
            public bool TacPos;
            public bool Loop;
            public bool UseLinearInterpolation;

            public double dist1;
            public double dist2;
            /// <summary>
            /// Carried through Flatten and handed to PartPoint.AllowSplit by ToPartPoly.
            /// </summary>
            public bool AllowSplit = true;

            /// <summary>
            /// Copies field by field. Position, CutDir, CutDirOriginal and ArcPos get new
            /// instances, so transforming the copy leaves the source unchanged.
            /// </summary>
            public Point3DVec(Point3DVec other)
            {
                this.UseLinearInterpolation = other.UseLinearInterpolation;
                Position = new Point3d(other.Position);
                CutDir = new Vector3d(other.CutDir);
                CutDirOriginal = new Vector3d(other.CutDirOriginal);
                if (other.ArcPos != null) this.ArcPos = new Point3d(other.ArcPos);
                Feed = other.Feed;
                Feed2 = other.Feed2;
                Q = other.Q;
                C = other.C;
                Loop = other.Loop;
                TacPos = other.TacPos;
                dist1 = other.dist1;
                dist2 = other.dist2;
            }

            /// <summary>
            /// Stores pos and cutDir as given, while CutDirOriginal gets its own copy. Feed and
            /// Feed2 keep their field default of 200.
            /// </summary>
            public Point3DVec(Point3d pos, Vector3d cutDir, Quality q)
            {
                Position = pos;
                CutDir = cutDir;
                CutDirOriginal = new Vector3d(cutDir);
                Q = q;
            }

            /// <summary>
            /// Like the constructor above, but sets both feeds and leaves quality at None.
            /// </summary>
            public Point3DVec(Point3d pos, Vector3d cutDir, double feed = 200, double feed2 = 200)
            {
                Position = pos;
                CutDir = cutDir;
                CutDirOriginal = new Vector3d(cutDir);
                Feed = feed;
                Feed2 = feed2;
            }

            public Point3d ArcPos;
            public Point3d Position;

            /// <summary>
            /// Angle between CutDir and +Z in degrees: a direction along +Z gives 0, and one lying
            /// in the XY plane gives 90.
            /// </summary>
            public double Tilt()
            {
                return CutDir.Angle(Vector3d.ZAxis) * Calc.RAD2DEG;
            }

            /// <summary>
            /// Applies m in place to the position, the optional arc point and both direction
            /// vectors, so callers must pass the node they mean to change.
            /// </summary>
            public void Transform(Matrix3d m)
            {
                Position.Transform(m);
                if (ArcPos != null)
                    ArcPos.Transform(m);
                CutDir.Transform(m);
                CutDirOriginal.Transform(m);
            }

            /// <summary>
            /// Returns a new node at fraction par (0 at this node, 1 at pt) of the segment from
            /// this node to pt. Feed is blended linearly from this Feed to pt.Feed; quality and C
            /// come from this node only. For an arc, the segment is split at par, and the new node
            /// takes the second piece's start point and midpoint, so it describes the remaining arc
            /// up to pt.
            /// </summary>
            internal Point3DVec Interpolate(Point3DVec pt, double par)
            {
                if (ArcPos != null)
                {
                    var arc = new Arc3d(Position, ArcPos, pt.Position);

                    var ipCutDir = arc.InterpolateVectors(CutDir, pt.CutDir, par, false, true);
                    var ipCutDirOrg = arc.InterpolateVectors(CutDirOriginal, pt.CutDirOriginal, par, false, true);
                    arc.Split(par, out Arc3d a1, out Arc3d a2);
                    double feed = Feed + par * (pt.Feed - Feed);
                    return new Point3DVec(a2.StartPoint, ipCutDir, feed) { CutDirOriginal = ipCutDirOrg, ArcPos = a2.MidPoint, Q = Q, C = C };
                }
                else
                {
                    // Straight segment: the position is a plain linear blend, e.g. par 0.25
                    // between x 0 and x 8 gives x 2.
                    var ipCutDir = CutDir.Interpolate(pt.CutDir, par);
                    var ipCutDirOrg = CutDirOriginal.Interpolate(pt.CutDirOriginal, par);
                    var ppos = Position + (par * (pt.Position - Position));
                    double feed = Feed + par * (pt.Feed - Feed);
                    return new Point3DVec(ppos, ipCutDir, feed) { CutDirOriginal = ipCutDirOrg, Q = Q, C = C };
                }
            }

            public override string ToString()
            {
                // '@' marks the start of an arc segment and '(TAC)' a flagged node; Feed is shown
                // with one decimal.
                var arcS = ArcPos == null ? "" : "@";
                var tacS = TacPos ? "(TAC)" : "";
                return arcS + Position.ToString() + "; " + CutDir.ToString() + " ; " + Feed.ToString("0.0") + tacS;
            }

            /// <summary>
            /// Cuts the segment from this node to 'to' into cnt equal parameter steps and returns
            /// cnt nodes: a copy of this node, then interpolated nodes at i/cnt for i = 1 to cnt-1.
            /// The node 'to' is not included. For arcs, each node's ArcPos is moved half a step
            /// further on, so each sub-arc carries its own midpoint.
            /// </summary>
            internal List<Point3DVec> SplitInterpolated(Point3DVec to, int cnt)
            {
                Arc3d arc = new Arc3d(Position, ArcPos, to.Position);
                List<Point3DVec> list = new List<Point3DVec>();
                list.Add(new Point3DVec(this));
                double step = 1.0 / cnt;
                if (ArcPos != null)
                    list[list.Count - 1].ArcPos = arc.Eval(step * 0.5);
                for (int i = 1; i < cnt; i++)
                {
                    double pos = (double)i / (double)cnt;
                    list.Add(Interpolate(to, pos));
                    if (ArcPos != null)
                        list[list.Count - 1].ArcPos = arc.Eval(pos + step * 0.5);
                    // Calculate feed end points
                    double posNext = (double)(i + 1) / (double)cnt;
                    double f1 = Calc.Interpolate(Feed, Feed2, pos);
                    double f2 = Calc.Interpolate(Feed, Feed2, posNext);
                    list[i].Feed = f1;
                    list[i].Feed2 = f2;
                    list[i - 1].Feed2 = f1;
                }
                return list;
            }

            /// <summary>
            /// Replaces arc segments with straight ones. Each segment is flattened with chord
            /// accuracy acc and a second tolerance of one degree in radians. Every flattened node
            /// except the segment end becomes an interpolated node with ArcPos cleared, so segment
            /// ends are not duplicated. The final input node is appended as the same object and
            /// marked TAC, and each output node's Feed2 is then set to the next node's Feed. With
            /// skipxyarcs the input nodes pass through unchanged, arcs included. At least one input
            /// node is needed. Passed-through and appended nodes are shared with the input list, so
            /// their TacPos and Feed2 changes show there too.
            /// </summary>
            public static List<Point3DVec> Flatten(List<Point3DVec> pts, double acc, bool skipxyarcs = false)
            {
                List<Point3DVec> fpts = new List<Point3DVec>();
                for (int i = 1; i < pts.Count; i++)
                {
                    var arc = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                    if (skipxyarcs)
                    {
                        fpts.Add(pts[i - 1]);
                        continue;
                    }

                    var flat = arc.Flatten(acc, Calc.DEG2RAD);
                    for (int j = 0; j < flat.NodeCount - 1; j++)
                    {
                        // Param maps the flattened node back to an arc parameter, so Interpolate
                        // places it on the original segment with a matching cut direction and
                        // feed.
                        double param = arc.Param(flat[j]);
                        var pt = pts[i - 1].Interpolate(pts[i], param);
                        pt.ArcPos = null;
                        // Only the first flattened node of a segment inherits the source node's
                        // TAC flag.
                        if (j == 0 && pts[i - 1].TacPos)
                            pt.TacPos = true;
                        pt.AllowSplit = pts[i - 1].AllowSplit;
                        fpts.Add(pt);
                    }
                }
                fpts.Add(pts[pts.Count - 1]);
                fpts[fpts.Count - 1].TacPos = true; // last point always TAC (need for wire cuts especially)
                for (int i = 1; i < fpts.Count; i++)
                {
                    fpts[i - 1].Feed2 = fpts[i].Feed;
                }
                return fpts;
            }

            /// <summary>
            /// Converts to a 2D PartPoly. Z is dropped, CutDir is copied as ToolDir, and an arc
            /// segment becomes a bulge on its starting point through a 2D conversion of the 3D arc.
            /// The last node never gets a bulge because it starts no segment.
            /// </summary>
            public static Cam2d2.PartPoly ToPartPoly(List<Point3DVec> pts)
            {
                Cam2d2.PartPoly pp = new Cam2d2.PartPoly();
                for (int i = 0; i < pts.Count; i++)
                {
                    Cam2d2.PartPoint ppt = new Cam2d2.PartPoint();
                    ppt.Quality = pts[i].Q;
                    ppt.Feed = pts[i].Feed;
                    ppt.Feed2 = pts[i].Feed2;
                    ppt.x = pts[i].Position.x;
                    ppt.y = pts[i].Position.y;
                    ppt.ToolDir = new Vector3d(pts[i].CutDir);
                    ppt.AllowSplit = pts[i].AllowSplit;
                    if (i < pts.Count - 1 && pts[i].ArcPos != null)
                    {
                        var arc2 = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                        var arc2d = arc2.ToArc2d(1e-12);
                        ppt.Bulge = arc2d.Bulge; ;
                    }
                    pp.Add(ppt);
                }
                return pp;
            }

            /// <summary>
            /// Returns the first segment of non-zero length at or after index pos, built through
            /// the node positions, or null if every remaining segment has zero length.
            /// </summary>
            public static Arc3d NextArcTop(List<Point3DVec> pl, int pos)
            {
                for (int i = pos; i < pl.Count - 1; i++)
                {
                    var arc = new Arc3d(pl[i].Position, pl[i].ArcPos, pl[i + 1].Position);
                    if (arc.Length == 0)
                        continue;
                    return arc;
                }
                return null;

            }

            /// <summary>
            /// Like NextArcTop, but for the path shifted back by each node's CutDir: the ends are
            /// Position - CutDir. When the top segment has length, the middle point is the top
            /// midpoint minus the cut direction interpolated halfway, so the lower curve follows
            /// the upper one. A zero-length top segment gives a two-point lower segment, which is
            /// skipped only if it also has zero length.
            /// </summary>
            public static Arc3d NextArcBot(List<Point3DVec> pl, int pos)
            {
                for (int i = pos; i < pl.Count - 1; i++)
                {
                    var arc = new Arc3d(pl[i].Position, pl[i].ArcPos, pl[i + 1].Position);
                    var midv = arc.InterpolateVectors(pl[i].CutDir, pl[i + 1].CutDir, 0.5, false, false);
                    var p1 = pl[i].Position - pl[i].CutDir;
                    var p2 = pl[i + 1].Position - pl[i + 1].CutDir;
                    var arc2 = new Arc3d(p1, p2);
                    if (arc.Length > 0)
                    {
                        var mid = arc.MidPoint - midv;
                        arc2 = new Arc3d(p1, mid, p2);
                    }
                    if (arc2.Length == 0)
                        continue;
                    return arc2;
                }
                return null;

            }

            /// <summary>
            /// Searches backward, checking the segment that ends at node i for i = pos down to 1.
            /// Returns the first one with non-zero length, or null.
            /// </summary>
            public static Arc3d PrevArcTop(List<Point3DVec> pl, int pos)
            {
                for (int i = pos; i > 0; i--)
                {
                    var arc = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, pl[i].Position);
                    if (arc.Length == 0)
                        continue;
                    return arc;
                }
                return null;

            }

            /// <summary>
            /// Backward counterpart of NextArcBot: the same shifted endpoints and midpoint
            /// construction for the segment from node i-1 to node i, searched from pos down to 1.
            /// </summary>
            public static Arc3d PrevArcBot(List<Point3DVec> pl, int pos)
            {
                for (int i = pos; i > 0; i--)
                {
                    var arc = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, pl[i].Position);
                    var midv = arc.InterpolateVectors(pl[i].CutDir, pl[i - 1].CutDir, 0.5, false, false);
                    var p1 = pl[i - 1].Position - pl[i - 1].CutDir;
                    var p2 = pl[i].Position - pl[i].CutDir;
                    var arc2 = new Arc3d(p1, p2);
                    if (arc.Length > 0)
                    {
                        var mid = arc.MidPoint - midv;
                        arc2 = new Arc3d(p1, mid, p2);
                    }
                    if (arc2.Length == 0)
                        continue;
                    return arc2;
                }
                return null;

            }
        }

        /// <summary>
        /// Lead nodes sit before and after points. WriteToXml, CutStart, CutEnd, ToRegion and
        /// GetCollision read them directly, so they must be set before those members are used.
        /// </summary>
        public PrepCut3d.Point3DVec Leadin;
        public PrepCut3d.Point3DVec Leadout;
        /// <summary>
        /// Optional rapid-move polyline; when present, PrepStart uses its start and ApplyMirrorY
        /// transforms it.
        /// </summary>
        public Poly3d Rapid;
        /// <summary>
        /// Main cut path. Each pair of neighbours forms one segment, straight or arc depending on
        /// the first node's ArcPos.
        /// </summary>
        public List<Point3DVec> points = new List<Point3DVec>();
        public Quality quality = Quality.Medium;
        public PiercingType piercing = PiercingType.Direct;
        /// <summary>
        /// Optional fixed vector; null means none, which WriteToXml records with the HasFverV flag.
        /// </summary>
        public Vector3d FixedVector;
        public bool TiltedPiercing;
        public double FlattenAcc = 0.01;
        public double MaxFeed;
        public double MinFeed;
        public double RapidApproach;
        public double RapidRetract;
        /// <summary>
        /// -1 on a new instance, but ReadFromXml uses 0 when the key is absent.
        /// </summary>
        public double RapidPos = -1.0;
        public Vector3d Leadinplane = new Vector3d(0, 0, 1);
        public Vector3d Leadoutplane = new Vector3d(0, 0, 1);
        public bool Marking;
        public bool IsStop;
        public bool StopConditional;
        public string StopMessage = "";
        public double ToolDiameter = -1;
        public PrepCut3d.Point3DVec DataPoint;
        public Compensation Compensation { get; set; }
        /// <summary>
        /// Positions along the path where ApplySpeedMicrojoints raises the feed over each joint's
        /// width.
        /// </summary>
        public List<Bev5xV2.Microjoint5X> MicroJoints = new List<Bev5xV2.Microjoint5X>();
        /// <summary>
        /// When set, the three SixAxis fields are saved and loaded together with it, and only then.
        /// </summary>
        public Line3d TubeAxis;
        public bool SixAxis, SixAxisMinimizeTilt;
        public double SixAxisRot;
        public bool SupressTilt; // api parameter
        /// <summary>
        /// Copied by the copy constructor but not written to XML.
        /// </summary>
        private bool useNewArcFit = true;

        public PrepCut3d()
        {
        }

        public PrepCut3d(PartDef part)
            : base(part, CuttingSource.None, -1)
        {
        }

        /// <summary>
        /// Deep copy: points, leads, rapid, vectors, microjoints, data point and tube axis all get
        /// new objects, so transforming the copy leaves p unchanged. Compensation is copied as an
        /// enum value.
        /// </summary>
        public PrepCut3d(PrepCut3d p)
            : base(p)
        {
            // Each point is copied with the Point3DVec copy constructor.
            foreach (var pt in p.points)
                this.points.Add(new Point3DVec(pt));

            if (p.Leadin != null)
                this.Leadin = new PrepCut3d.Point3DVec(p.Leadin);
            if (p.Leadout != null)
                this.Leadout = new PrepCut3d.Point3DVec(p.Leadout);
            if (p.Rapid != null)
                this.Rapid = new Poly3d(p.Rapid);
            this.RapidPos = p.RapidPos;
            this.Leadinplane = new Vector3d(p.Leadinplane);
            this.Leadoutplane = new Vector3d(p.Leadoutplane);
            this.quality = p.quality;
            this.piercing = p.piercing;
            // A null FixedVector stays null in the copy.
            if (p.FixedVector != null)
                this.FixedVector = new Vector3d(p.FixedVector);
            this.TiltedPiercing = p.TiltedPiercing;
            this.SupressTilt = p.SupressTilt;
            this.FlattenAcc = p.FlattenAcc;
            this.MaxFeed = p.MaxFeed;
            this.MinFeed = p.MinFeed;
            this.RapidApproach = p.RapidApproach;
            this.RapidRetract = p.RapidRetract;
            this.Marking = p.Marking;
            this.ToolDiameter = p.ToolDiameter;
            this.Compensation = p.Compensation;
            useNewArcFit = p.useNewArcFit;
            foreach (var u in p.MicroJoints)
                this.MicroJoints.Add(new Bev5xV2.Microjoint5X(u));
            this.IsStop = p.IsStop;
            this.StopConditional = p.StopConditional;
            this.StopMessage = p.StopMessage;
            if (p.DataPoint != null) this.DataPoint = new Point3DVec(p.DataPoint);
            if (p.TubeAxis != null) this.TubeAxis = new Line3d(p.TubeAxis);
            this.SixAxis = p.SixAxis;
            this.SixAxisMinimizeTilt = p.SixAxisMinimizeTilt;
            this.SixAxisRot = p.SixAxisRot;
        }

        /// <summary>
        /// Mirrors through the plane with normal Y at the origin, so y changes sign on every
        /// position and direction vector. Microjoint positions use a different point type, so each
        /// is converted, transformed and converted back.
        /// </summary>
        internal override void ApplyMirrorY()
        {
            var mtx = Matrix3d.Mirror(Point3d.Origo, Vector3d.YAxis);
            foreach (var pt in this.points)
                pt.Transform(mtx);
            if (Leadin != null) Leadin.Transform(mtx);
            if (Leadout != null) Leadout.Transform(mtx);
            if (Rapid != null) Rapid.Transform(mtx);
            Leadinplane.Transform(mtx);
            Leadoutplane.Transform(mtx);
            foreach (var p in MicroJoints)
            {
                var pt = new Point3d(p.pos.X, p.pos.Y, p.pos.Z);
                pt.Transform(mtx);
                p.pos = new Point3D(pt.x, pt.y, pt.z);
            }
        }

        internal override void RealizeMirror()
        {
        }

        /// <summary>
        /// Packs points into a deflate-compressed binary block. The block holds the bytes
        /// 'V','E','R', the save-format version and the point count. Then, per point, come the
        /// position, cut direction, Feed and Feed2 as 4-byte floats, quality as an int, a has-arc
        /// flag and, if set, the arc point. Values pass through float, so they come back rounded to
        /// single precision. CutDirOriginal, TacPos and AllowSplit are not stored.
        /// </summary>
        private byte[] SavePoints()
        {
            byte[] data = null;
            using (var ms = new MemoryStream())
            {
                // leaveOpen is true so the memory stream outlives the deflate stream; disposing
                // the deflate stream flushes the last compressed bytes before ToArray reads them.
                using (var ds = new DeflateStream(ms, CompressionMode.Compress, true))
                {
                    BinaryWriter writer = new BinaryWriter(ds);
                    writer.Write((byte)'V');
                    writer.Write((byte)'E');
                    writer.Write((byte)'R');

                    writer.Write(Bev5xV2.SaveLoad.CurrentVersion);
                    writer.Write(points.Count);
                    for (int i = 0; i < points.Count; i++)
                    {
                        var p = points[i];
                        writer.Write((float)p.Position.X);
                        writer.Write((float)p.Position.Y);
                        writer.Write((float)p.Position.Z);

                        writer.Write((float)p.CutDir.x);
                        writer.Write((float)p.CutDir.y);
                        writer.Write((float)p.CutDir.z);

                        writer.Write((float)p.Feed);
                        writer.Write((float)p.Feed2);
                        writer.Write((int)p.Q);

                        writer.Write(p.ArcPos != null);
                        if (p.ArcPos != null)
                        {
                            writer.Write((float)p.ArcPos.X);
                            writer.Write((float)p.ArcPos.Y);
                            writer.Write((float)p.ArcPos.Z);
                        }
                    }
                }
                ms.Position = 0;
                data = ms.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Clears points and reloads them from a SavePoints block. A first pass decompresses only
        /// to look for the 'VER' header. Without the header, version stays -1 and the second pass
        /// reads the older layout, which starts directly with the point count.
        /// </summary>
        private void LoadPoints(byte[] pdata)
        {
            points.Clear();
            int version = -1;
            using (var ms = new MemoryStream(pdata))
            {
                using (var ds = new DeflateStream(ms, CompressionMode.Decompress, true))
                {
                    var reader = new BinaryReader(ds);
                    if (reader.ReadByte() == 'V' && reader.ReadByte() == 'E' && reader.ReadByte() == 'R')
                    {
                        version = reader.ReadInt32();
                    }
                }
            }
            using (var ms = new MemoryStream(pdata))
            {
                using (var ds = new DeflateStream(ms, CompressionMode.Decompress, true))
                {
                    var reader = new BinaryReader(ds);
                    // The header bytes and version are skipped again only for versions above 3019.
                    if (version > 3019)
                    {
                        reader.ReadByte(); // these are read at the top already
                        reader.ReadByte();
                        reader.ReadByte();
                        reader.ReadInt32();
                    }
                    var pc = reader.ReadInt32();
                    for (int i = 0; i < pc; i++)
                    {
                        Point3d pos = new Point3d(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        Vector3d dir = new Vector3d(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        double feed = reader.ReadSingle();
                        double feed2 = reader.ReadSingle();
                        PrepCut3d.Point3DVec apt = new PrepCut3d.Point3DVec(pos, dir, feed, feed2);
                        // Quality is stored only from version 3017 on; older data leaves it at
                        // None.
                        if (version > 3016)
                        {
                            apt.Q = (Quality)reader.ReadInt32();
                        }
                        if (reader.ReadBoolean())
                        {
                            apt.ArcPos = new Point3d(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        }

                        points.Add(apt);
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Writes the base fields first, then the packed point block as base64 under PData1,
        /// microjoints under indexed keys (MJX0, MJY0, ...), the lead nodes, and the flags and
        /// options. Optional values are preceded by a Has... flag that tells ReadFromXml whether to
        /// read them. Key names must stay in step with ReadFromXml.
        /// </summary>
        public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            base.WriteToXml(wd, ref where);
            var bytes = SavePoints();
            if (bytes != null)
            {
                // Line breaks in the base64 text are harmless because Convert.FromBase64String
                // skips white space on read.
                var buf = System.Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);

                wd.WriteString(where, "PData1", buf);
            }
            wd.WriteInteger(where, "MicroJoints", MicroJoints.Count);
            for (int i = 0; i < MicroJoints.Count; i++)
            {
                wd.WriteReal(where, "MJX" + i.ToString(), MicroJoints[i].pos.X);
                wd.WriteReal(where, "MJY" + i.ToString(), MicroJoints[i].pos.Y);
                wd.WriteReal(where, "MJZ" + i.ToString(), MicroJoints[i].pos.Z);
                wd.WriteReal(where, "MJWidth" + i.ToString(), MicroJoints[i].width);
                wd.WriteReal(where, "MJSpeedup" + i.ToString(), MicroJoints[i].SpeedUpFeed);
            }

            wd.WriteReal(where, "Leadin.x", Leadin.Position.x);
            wd.WriteReal(where, "Leadin.y", Leadin.Position.y);
            wd.WriteReal(where, "Leadin.z", Leadin.Position.z);
            wd.WriteReal(where, "Leadin.cdx", Leadin.CutDir.x);
            wd.WriteReal(where, "Leadin.cdy", Leadin.CutDir.y);
            wd.WriteReal(where, "Leadin.cdz", Leadin.CutDir.z);
            wd.WriteReal(where, "Leadin.p.x", Leadinplane.x);
            wd.WriteReal(where, "Leadin.p.y", Leadinplane.y);
            wd.WriteReal(where, "Leadin.p.z", Leadinplane.z);
            wd.WriteReal(where, "Leadin.Feed", Leadin.Feed);

            wd.WriteReal(where, "Leadout.x", Leadout.Position.x);
            wd.WriteReal(where, "Leadout.y", Leadout.Position.y);
            wd.WriteReal(where, "Leadout.z", Leadout.Position.z);
            wd.WriteReal(where, "Leadout.cdx", Leadout.CutDir.x);
            wd.WriteReal(where, "Leadout.cdy", Leadout.CutDir.y);
            wd.WriteReal(where, "Leadout.cdz", Leadout.CutDir.z);
            wd.WriteReal(where, "Leadout.p.x", Leadoutplane.x);
            wd.WriteReal(where, "Leadout.p.y", Leadoutplane.y);
            wd.WriteReal(where, "Leadout.p.z", Leadoutplane.z);
            wd.WriteReal(where, "Leadout.Feed", Leadout.Feed);

            if (FixedVector != null)
            {
                wd.WriteBool(where, "HasFverV", true);
                wd.WriteReal(where, "Fver.x", FixedVector.x);
                wd.WriteReal(where, "Fver.y", FixedVector.y);
                wd.WriteReal(where, "Fver.z", FixedVector.z);
            }
            else
            {
                wd.WriteBool(where, "HasFverV", false);
            }
            wd.WriteInteger(where, "quality", (int)quality);
            wd.WriteInteger(where, "piercing", (int)piercing);
            wd.WriteBool(where, "TiltedPiercing", TiltedPiercing);
            wd.WriteBool(where, "SupressTilt", SupressTilt);
            wd.WriteReal(where, "FlattenAcc", FlattenAcc);
            wd.WriteReal(where, "RapidApproach", RapidApproach);
            wd.WriteReal(where, "RapidRetract", RapidRetract);
            wd.WriteBool(where, "Marking", Marking);
            wd.WriteBool(where, "IsStop", IsStop);
            wd.WriteBool(where, "StopConditional", StopConditional);
            wd.WriteString(where, "StopMessage", StopMessage);
            wd.WriteInteger(where, "Compensation", (int)Compensation);
            wd.WriteReal(where, "ToolDiameter", ToolDiameter);
            if (DataPoint != null)
            {
                wd.WriteBool(where, "HasDataPoint", true);
                wd.WriteReal(where, "DataPoint.x", DataPoint.Position.x);
                wd.WriteReal(where, "DataPoint.y", DataPoint.Position.y);
                wd.WriteReal(where, "DataPoint.z", DataPoint.Position.z);
                wd.WriteReal(where, "DataPoint.cdx", DataPoint.CutDir.x);
                wd.WriteReal(where, "DataPoint.cdy", DataPoint.CutDir.y);
                wd.WriteReal(where, "DataPoint.cdz", DataPoint.CutDir.z);
            }
            else
            {
                wd.WriteBool(where, "HasDataPoint", false);
            }
            if (TubeAxis != null)
            {
                wd.WriteBool(where, "HasTubeAxis", true);
                wd.WriteReal(where, "TubeAxisStart.x", TubeAxis.Start.x);
                wd.WriteReal(where, "TubeAxisStart.y", TubeAxis.Start.y);
                wd.WriteReal(where, "TubeAxisStart.z", TubeAxis.Start.z);
                wd.WriteReal(where, "TubeAxisEnd.x", TubeAxis.End.x);
                wd.WriteReal(where, "TubeAxisEnd.y", TubeAxis.End.y);
                wd.WriteReal(where, "TubeAxisEnd.z", TubeAxis.End.z);
                wd.WriteBool(where, "SixAxis", SixAxis);
                wd.WriteBool(where, "SixAxisMinimizeTilt", SixAxisMinimizeTilt);
                wd.WriteReal(where, "SixAxisRot", SixAxisRot);
            }
            else
            {
                wd.WriteBool(where, "HasTubeAxis", false);
            }
            wd.WriteReal(where, "RapidPos", RapidPos);

            WriteRapidPoly(Rapid, wd, where);
        }
        /// <summary>
        /// Writes the rapid polyline as a count plus RapidX/Y/Z keys per node. A null polyline is
        /// written as count 0, which ReadRapidPoly turns back into null.
        /// </summary>
        internal static void WriteRapidPoly(Poly3d rapid, DIGWriterData wd, XmlNode where)
        {
            var count = rapid == null ? 0 : rapid.NodeCount;
            wd.WriteInteger(where, "RapidPoints", count);
            if (count == 0)
                return;
            for (int i = 0; i < count; ++i)
            {
                var pt = rapid[i];
                wd.WriteReal(where, "RapidX" + i.ToString(), pt.X);
                wd.WriteReal(where, "RapidY" + i.ToString(), pt.Y);
                wd.WriteReal(where, "RapidZ" + i.ToString(), pt.Z);
            }
        }
        internal static Poly3d ReadRapidPoly(DIGReaderData rd, XmlNode where)
        {
            int count = rd.ReadInteger(where, "RapidPoints", 0);
            if (count == 0)
                return null;
            Poly3d rapid = new Poly3d();
            for (int i = 0; i < count; i++)
            {
                var x = rd.ReadReal(where, "RapidX" + i.ToString());
                var y = rd.ReadReal(where, "RapidY" + i.ToString());
                var z = rd.ReadReal(where, "RapidZ" + i.ToString());
                rapid.Add(new Point3d(x, y, z));
            }
            return rapid;
        }

        /// <summary>
        /// Reads in the same order WriteToXml writes. Points come from the PData1 block if present,
        /// then any nodes stored under per-point keys counted by pointCount are appended, so both
        /// storage forms load.
        /// </summary>
        public override void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            base.ReadFromXml(rd, where);
            string pd1 = rd.ReadString(where, "PData1", "");
            if (pd1 != "")
            {
                var data = System.Convert.FromBase64String(pd1);
                LoadPoints(data);
            }
            {
                int count = rd.ReadInteger(where, "pointCount", 0);
                for (int i = 0; i < count; i++)
                {
                    string stridx = i.ToString();
                    Point3d loc = new Point3d(rd.ReadReal(where, "ptx" + stridx),
                        rd.ReadReal(where, "pty" + stridx),
                        rd.ReadReal(where, "ptz" + stridx));
                    // double.MinValue is a sentinel: when parcx is missing, the node has no arc
                    // point and the Y and Z arc keys are not read.
                    double hastarc = rd.ReadReal(where, "parcx" + stridx, double.MinValue);
                    Point3d arc = null;
                    if (hastarc > double.MinValue)
                    {
                        arc = new Point3d(hastarc,
                            rd.ReadReal(where, "parcy" + stridx),
                            rd.ReadReal(where, "parcz" + stridx));
                    }
                    Vector3d cutDir = new Vector3d(rd.ReadReal(where, "pdirx" + stridx),
                        rd.ReadReal(where, "pdiry" + stridx),
                        rd.ReadReal(where, "pdirz" + stridx));
                    // These per-point entries carry only one feed, so Feed2 is fixed at 200.
                    var p = new PrepCut3d.Point3DVec(loc, cutDir, rd.ReadReal(where, "pspeed" + stridx), 200);
                    p.ArcPos = arc;
                    points.Add(p);
                }
            }
            int mjCount = rd.ReadInteger(where, "MicroJoints", 0);
            MicroJoints = new List<Bev5xV2.Microjoint5X>();
            for (int i = 0; i < mjCount; i++)
            {
                // Missing microjoint keys fall back to the origin and a width of 3.
                var px = new Point3D(rd.ReadReal(where, "MJX" + i.ToString(), 0), rd.ReadReal(where, "MJY" + i.ToString(), 0), rd.ReadReal(where, "MJZ" + i.ToString(), 0));
                var w = rd.ReadReal(where, "MJWidth" + i.ToString(), 3);
                var sf = rd.ReadReal(where, "MJSpeedup" + i.ToString(), 3);
                MicroJoints.Add(new Bev5xV2.Microjoint5X(px, 0, w, 0, 0, PiercingType.AirStart, true, true));
            }

            Leadin = new PrepCut3d.Point3DVec(
                new Point3d(rd.ReadReal(where, "Leadin.x"), rd.ReadReal(where, "Leadin.y"), rd.ReadReal(where, "Leadin.z")),
                new Vector3d(rd.ReadReal(where, "Leadin.cdx"), rd.ReadReal(where, "Leadin.cdy"), rd.ReadReal(where, "Leadin.cdz")),
                rd.ReadReal(where, "Leadin.Feed"), 200);
            Leadout = new PrepCut3d.Point3DVec(
                new Point3d(rd.ReadReal(where, "Leadout.x"), rd.ReadReal(where, "Leadout.y"), rd.ReadReal(where, "Leadout.z")),
                new Vector3d(rd.ReadReal(where, "Leadout.cdx"), rd.ReadReal(where, "Leadout.cdy"), rd.ReadReal(where, "Leadout.cdz")),
                rd.ReadReal(where, "Leadout.Feed"), 200);
            // Missing plane keys give the +Z vector, matching the field defaults.
            Leadinplane = new Vector3d(
                rd.ReadReal(where, "Leadin.p.x", 0),
                rd.ReadReal(where, "Leadin.p.y", 0),
                rd.ReadReal(where, "Leadin.p.z", 1));
            Leadoutplane = new Vector3d(
                rd.ReadReal(where, "Leadout.p.x", 0),
                rd.ReadReal(where, "Leadout.p.y", 0),
                rd.ReadReal(where, "Leadout.p.z", 1));

            // FixedVector is assigned only when the flag is true; a missing Z component defaults
            // to -1.
            if (rd.ReadBool(where, "HasFverV", false))
            {
                FixedVector = new Vector3d(rd.ReadReal(where, "Fver.x", 0),
                    rd.ReadReal(where, "Fver.y", 0),
                    rd.ReadReal(where, "Fver.z", -1));
            }

            quality = (Quality)rd.ReadInteger(where, "quality");
            piercing = (PiercingType)rd.ReadInteger(where, "piercing");
            TiltedPiercing = rd.ReadBool(where, "TiltedPiercing");
            SupressTilt = rd.ReadBool(where, "SupressTilt", false);
            FlattenAcc = rd.ReadReal(where, "FlattenAcc", 0);
            RapidApproach = rd.ReadReal(where, "RapidApproach", 0);
            RapidRetract = rd.ReadReal(where, "RapidRetract", 0);
            Marking = rd.ReadBool(where, "Marking", false);
            IsStop = rd.ReadBool(where, "IsStop", false);
            StopConditional = rd.ReadBool(where, "StopConditional", false);
            StopMessage = rd.ReadString(where, "StopMessage", "");
            // When keys are missing, Compensation becomes the enum value -1, ToolDiameter -1 and
            // RapidPos 0.
            Compensation = (Compensation)rd.ReadInteger(where, "Compensation", -1);
            ToolDiameter = rd.ReadReal(where, "ToolDiameter", -1);
            this.RapidPos = rd.ReadReal(where, "RapidPos", 0);

            this.Rapid = ReadRapidPoly(rd, where);

            if (rd.ReadBool(where, "HasDataPoint", false))
            {
                Point3d pos = new Point3d(rd.ReadReal(where, "DataPoint.x", 0.0), rd.ReadReal(where, "DataPoint.y", 0.0), rd.ReadReal(where, "DataPoint.z", 0.0));
                Vector3d cd = new Vector3d(rd.ReadReal(where, "DataPoint.cdx", 0.0), rd.ReadReal(where, "DataPoint.cdy", 0.0), rd.ReadReal(where, "DataPoint.cdz", 1.0));
                DataPoint = new PrepCut3d.Point3DVec(pos, cd, Quality.None);
            }
            if (rd.ReadBool(where, "HasTubeAxis", false))
            {
                TubeAxis = new Line3d(rd.ReadReal(where, "TubeAxisStart.x", 0), rd.ReadReal(where, "TubeAxisStart.y", 0), rd.ReadReal(where, "TubeAxisStart.z", 0),
                    rd.ReadReal(where, "TubeAxisEnd.x", 0), rd.ReadReal(where, "TubeAxisEnd.y", 0), rd.ReadReal(where, "TubeAxisEnd.z", 0));
                SixAxis = rd.ReadBool(where, "SixAxis", false);
                SixAxisRot = rd.ReadReal(where, "SixAxisRot", 0);
                SixAxisMinimizeTilt = rd.ReadBool(where, "SixAxisMinimizeTilt", false);
            }
        }

        /// <summary>
        /// Appends pc's points as the same objects rather than copies, and takes pc's lead-out and
        /// lead-out plane; this operation's lead-in is kept.
        /// </summary>
        internal void Append(PrepCut3d pc)
        {
            points.AddRange(pc.points);
            Leadout = pc.Leadout;
            Leadoutplane = pc.Leadoutplane;
        }

        public void Add(Point3d pos, Vector3d cutDir, Quality q = Quality.None)
        {
            points.Add(new Point3DVec(pos, cutDir, q));
        }

        /// <summary>
        /// XY of the lead-in position; Z is dropped, as in CutEnd.
        /// </summary>
        public override Point2d CutStart
        {
            get { return new Point2d(Leadin.Position.x, Leadin.Position.y); }
        }

        /// <summary>
        /// Start of the rapid polyline when one exists, otherwise the cut start.
        /// </summary>
        public override Point2d PrepStart
        {
            get
            {
                if (Rapid != null)
                    return new Point2d(Rapid.Start.x, Rapid.Start.y);
                return CutStart;
            }
        }

        public override Point2d CutEnd
        {
            get { return new Point2d(Leadout.Position.x, Leadout.Position.y); }
        }

        public bool HasCutting
        {
            get { return points.Count > 0; }
        }

        public override Region2d ToRegion()
        {
            return ToRegion(true);
        }

        /// <summary>
        /// Builds an open XY polyline from the lead-in through every point to the lead-out, with
        /// arcs reduced to their end points and Z dropped. With no points the region is empty.
        /// </summary>
        public Region2d ToRegion(bool addrapid)
        {
            var res = new Region2d();
            if (HasCutting)
            {
                var poly = new Poly2d();

                poly.Add(Leadin.Position.x, Leadin.Position.y);
                foreach (var p in points)
                {
                    poly.Add(p.Position.x, p.Position.y);
                }
                poly.Add(Leadout.Position.x, Leadout.Position.y);
                res.AddRaw(poly);
            }
            return res;
        }

        /// <summary>
        /// Projects each segment of flat onto XY as a 2D line or a three-point arc. An arc whose
        /// radius exceeds the machine's MaxRadius is straightened by setting its bulge to 0, so the
        /// segment still ends at the next point. Fewer than two nodes give an empty polyline.
        /// </summary>
        public Poly2d ProjectCuttingTo2d(List<Point3DVec> flat, Machine2 mac)
        {
            Poly2d proj = new Poly2d();
            for (int i = 0; i < flat.Count - 1; i++)
            {
                Arc2d arc;
                if (flat[i].ArcPos == null)
                    arc = new Arc2d(flat[i].Position.X, flat[i].Position.Y, flat[i + 1].Position.X, flat[i + 1].Position.Y, 0);
                else
                    arc = Arc2d.Create3p(new Point2d(flat[i].Position.X, flat[i].Position.Y),
                    new Point2d(flat[i].ArcPos.X, flat[i].ArcPos.Y),
                    new Point2d(flat[i + 1].Position.X, flat[i + 1].Position.Y));
                if (arc.Bulge != 0 && arc.Radius > mac.MaxRadius)
                    arc.Bulge = 0;
                proj.Add(arc);
            }
            return proj;
        }


        /// <summary>
        /// Tool vector is the reverse of CutDir, returned as a new vector so callers can change it
        /// freely.
        /// </summary>
        private Vector3d GetToolVector(int index, List<Point3DVec> pts)
        {
            return -new Vector3d(pts[index].CutDir);
        }
        private Vector3d GetToolVector(Point3DVec pv)
        {
            return -new Vector3d(pv.CutDir);
        }

        /// <summary>
        /// Finds this operation's index in the current operation list and hands off to the overload
        /// below with no matrix. Any exception is shown in a message box and swallowed. Because the
        /// overload always throws, maxslope stays 0 here.
        /// </summary>
        internal override void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix2d mtx)
        {
            maxslope = 0;
            try
            {
                int idx = procSet.CurrentOperations.IndexOf(this);
                WriteLispData(sw, indent, mac, mat, out maxslope, procSet, null, Rapid, idx);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows a message and then throws on every call; no output is written through this path.
        /// </summary>
        internal void WriteLispData(StringWriter sw, int indent, Machine2 mac, Material2 mat, out double maxslope, ProcessSettings procSet, Matrix3d matrix, Poly3d rapid, int selfIndex)
        {
            MessageBox.Show("PrepCut3d is used in a WriteLispData context without the DORROTRALispEngine and PrepTask, and the output of the result is not guaranteed to be valid at all. Please contact Contoso Tools immediately so the issue can be fixed");
            throw new Exception("Incorrect usage of PrepCuts");
        }

        /// <summary>
        /// Edits abrpoints in place and returns it. Each microjoint position, moved by matrix (a
        /// default Matrix3d when null), is matched to the closest point on any segment. A node is
        /// inserted there with interpolated cut direction and feed, and the arc midpoints of both
        /// halves are refreshed. From that node on, segments are set to the machine's
        /// SpeedMaxCutting until their summed length reaches the joint width, where one more node
        /// is inserted so the fast stretch ends exactly there.
        /// </summary>
        List<PrepCut3d.Point3DVec> ApplySpeedMicrojoints(List<PrepCut3d.Point3DVec> abrpoints, List<Bev5xV2.Microjoint5X> mj, Matrix3d matrix)
        {
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            if (matrix == null)
                matrix = new Matrix3d();
            foreach (var mjx in mj)
            {
                Point3d pt = new Point3d(mjx.pos.X, mjx.pos.Y, mjx.pos.Z);
                pt.Transform(matrix);
                double dist = double.MaxValue;
                Point3d ip = null;

                int tpidx = 0;
                // The closest point over all segments wins; tpidx is the index of that segment's
                // end node, which is where the new node goes.
                for (int i = 1; i < abrpoints.Count; i++)
                {
                    Arc3d arc = new Arc3d(abrpoints[i - 1].Position, abrpoints[i - 1].ArcPos, abrpoints[i].Position);
                    Point3d r = arc.ClosestPoint(pt);
                    double d = r.Distance(pt);
                    if (d < dist)
                    {
                        dist = d;
                        ip = r;
                        tpidx = i;
                    }
                }
                if (ip != null)
                {
                    double width = mjx.width;
                    Arc3d arc1 = new Arc3d(abrpoints[tpidx - 1].Position, abrpoints[tpidx - 1].ArcPos, abrpoints[tpidx].Position);
                    double midPar = arc1.Param(ip);
                    Vector3d vect = arc1.InterpolateVectors(abrpoints[tpidx - 1].CutDir, abrpoints[tpidx].CutDir, midPar, true, false);
                    double interpolatedFeed = Calc.Interpolate(abrpoints[tpidx - 1].Feed, abrpoints[tpidx].Feed, midPar);
                    Arc3d arcPre, arcPost;
                    arc1.Split(midPar, out arcPre, out arcPost);
                    // The inserted node keeps the old segment's Feed2 as its end feed, and the
                    // segment before it now ends at the interpolated feed.
                    PrepCut3d.Point3DVec add = new PrepCut3d.Point3DVec(ip, vect, interpolatedFeed, abrpoints[tpidx - 1].Feed2);
                    abrpoints.Insert(tpidx, add);
                    abrpoints[tpidx - 1].Feed2 = interpolatedFeed;
                    if (arc1.Linear == false)
                    {
                        abrpoints[tpidx - 1].ArcPos = arcPre.MidPoint;
                        abrpoints[tpidx].ArcPos = arcPost.MidPoint;
                    }
                    double totalProcessed = 0;
                    for (int i = tpidx; i < abrpoints.Count - 1; i++)
                    {
                        arc1 = new Arc3d(abrpoints[i].Position, abrpoints[i].ArcPos, abrpoints[i + 1].Position);
                        double newTotal = totalProcessed + arc1.Length;
                        if (newTotal < width)
                        {
                            abrpoints[i].Feed = mac.SpeedMaxCutting;
                            abrpoints[i].Feed2 = mac.SpeedMaxCutting;
                            totalProcessed = newTotal;
                        }
                        else
                        {
                            // Fraction of this segment still inside the width. Example: length 10,
                            // 4 already covered and width 7 give newTotal 14 and midPar (10 - 7) /
                            // 10 = 0.3. The split lands 3 units in, and the fast stretch totals 7.
                            midPar = (arc1.Length - (newTotal - width)) / arc1.Length;
                            var midpt = arc1.Eval(midPar);
                            interpolatedFeed = Calc.Interpolate(abrpoints[i].Feed, abrpoints[i].Feed2, midPar);
                            double feed = abrpoints[i].Feed2;
                            vect = arc1.InterpolateVectors(abrpoints[i].CutDir, abrpoints[i + 1].CutDir, midPar, true, false);
                            arc1.Split(midPar, out arcPre, out arcPost);
                            abrpoints.Insert(i + 1, new PrepCut3d.Point3DVec(midpt, vect, interpolatedFeed, feed));
                            abrpoints[i].Feed = mac.SpeedMaxCutting;
                            abrpoints[i].Feed2 = mac.SpeedMaxCutting;
                            if (arc1.Linear == false)
                            {
                                abrpoints[i].ArcPos = arcPre.MidPoint;
                                abrpoints[i + 1].ArcPos = arcPost.MidPoint;
                            }
                            break;
                        }
                    }
                    add.Feed = mac.SpeedMaxCutting;
                    add.Feed2 = mac.SpeedMaxCutting;
                }
            }
            return abrpoints;
        }

        /// <summary>
        /// Returns an extra rotation in radians about the axis through a1 along a2, on top of rot,
        /// that brings dir within maxtilt degrees of +Z. If the tilt at rot is already within the
        /// limit, the result is 0. Otherwise rotations of ±5, ±10 and so on up to ±175 degrees are
        /// tried, positive first. The first one that fits is refined by bisection toward the
        /// previous step, so the tilt ends just under the limit. If none fits, the result is 0.
        /// With minimizetilt, MinimizeAxisTilt replaces the search.
        /// </summary>
        public static double ModifyAxisTilt(Point3d a1, Vector3d a2, double maxtilt, Vector3d dir, double rot, bool minimizetilt)
        {
            if (minimizetilt)
                return MinimizeAxisTilt(a1, a2, dir, rot);
            double DELTA = 5;
            double degrotation = DELTA;
            Matrix3d t = Matrix3d.Rotate(a1, a2, rot);
            var loctilt0 = CalcTilt(dir, t);
            if (loctilt0 > maxtilt)
            {
                while (degrotation < 180)
                {
                    double rtr1 = degrotation * Calc.DEG2RAD;
                    double rtr2 = -degrotation * Calc.DEG2RAD;
                    Matrix3d t1 = t * Matrix3d.Rotate(a1, a2, rtr1);
                    Matrix3d t2 = t * Matrix3d.Rotate(a1, a2, rtr2);
                    double tlt1 = CalcTilt(dir, t1);
                    double tlt2 = CalcTilt(dir, t2);
                    int ihcnt = 0;
                    if (tlt1 <= maxtilt)
                        return TiltHalfing(a1, a2, rtr1, rtr1 - DELTA * Calc.DEG2RAD, dir, t, maxtilt, ref ihcnt);
                    if (tlt2 <= maxtilt)
                        return TiltHalfing(a1, a2, rtr2, rtr2 + DELTA * Calc.DEG2RAD, dir, t, maxtilt, ref ihcnt);
                    degrotation = degrotation + DELTA;
                }
            }
            return 0;
        }

        /// <summary>
        /// Rotates a normalized copy of dir about the axis by rot and returns the library's
        /// DiffrentialAngle of it against +Z about a2.
        /// </summary>
        public static double MinimizeAxisTilt(Point3d a1, Vector3d a2, Vector3d dir, double rot)
        {
            Matrix3d t = Matrix3d.Rotate(a1, a2, rot);
            var dir2 = new Vector3d(dir);
            dir2.Transform(t);
            dir2.Normalize();
            return dir2.DiffrentialAngle(Vector3d.ZAxis, a2);
        }

        /// <summary>
        /// Bisection on rotation angle: r1 is the side known to be within maxtilt and r2 the other,
        /// and each call tests the midpoint and keeps the half that still straddles the limit. It
        /// stops when the midpoint is within maxtilt by less than 0.0001 degrees, or after 200
        /// calls, when it returns r1. Angles are relative to t.
        /// </summary>
        private static double TiltHalfing(Point3d a1, Vector3d a2, double r1, double r2, Vector3d dir, Matrix3d t, double maxtilt, ref int ihcnt)
        {
            ihcnt++;
            if (ihcnt > 200)
                return r1;
            double rm = (r1 + r2) * 0.5;
            Matrix3d t1 = t * Matrix3d.Rotate(a1, a2, rm);
            double tlt = CalcTilt(dir, t1);
            if (tlt <= maxtilt)
            {
                if (maxtilt - tlt < 0.0001)
                    return rm;
                return TiltHalfing(a1, a2, rm, r2, dir, t, maxtilt, ref ihcnt);
            }
            return TiltHalfing(a1, a2, r1, rm, dir, t, maxtilt, ref ihcnt);
        }

        /// <summary>
        /// Tilt of dir from +Z in degrees, after normalizing a copy and transforming it by t.
        /// </summary>
        private static double CalcTilt(Vector3d dir, Matrix3d t)
        {
            var vect = new Vector3d(dir);
            vect.Normalize();
            vect.Transform(t);
            return vect.Angle(Vector3d.ZAxis) * Calc.RAD2DEG;
        }

        /// <summary>
        /// Debug drawing into the CAD view. The path, flattened at 0.01, is drawn in green, a line
        /// from each node along -CutDir in colour v, and a blue polyline joining the ends of those
        /// lines. Only X and Y are drawn.
        /// </summary>
        private void PlotPoints(List<PrepCut3d.Point3DVec> points, int v)
        {
            var pol = new Poly2d();
            for (int i = 1; i < points.Count; i++)
            {
                var arc = new Arc3d(points[i - 1].Position, points[i - 1].ArcPos, points[i].Position);
                foreach (var pp in arc.Flatten(0.01).Points)
                    pol.Add(new Point2d(pp.x, pp.y));
            }
            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(pol, CadColor.Green);
            var cdirpoly = new Poly2d();
            foreach (var p in points)
            {
                var p1 = new Point2d(p.Position.X, p.Position.y);
                var v1 = new Vector2d(p.CutDir.x, p.CutDir.y);
                var p2 = p1 - v1;
                DALVEREX.DORROTRA.CAD.CadAPI.AddLine(p1, p2, v);
                cdirpoly.Add(p2);
                pol.Add(p1);
            }
            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(cdirpoly, CadColor.Blue);
        }

        /// <summary>
        /// Angle of position around the tube axis. A plane through the axis start is spanned by
        /// axis × Z and by Z, and the point is projected into it. The polar angle of the 2D result
        /// is shifted by a quarter turn, normalized and negated, so a point projecting onto the
        /// plane's positive second axis (angle π/2) gives 0.
        /// </summary>
        public static double CalcTubeRot(Line3d tubeAxis, Point3d position)
        {
            Point3D o = new Point3D(tubeAxis.Start.x, tubeAxis.Start.y, tubeAxis.Start.z);
            Vector3D vx = Vector3D.Cross(new Vector3D(tubeAxis.DirectionNormalized.x, tubeAxis.DirectionNormalized.y, tubeAxis.DirectionNormalized.z), Vector3D.AxisZ);
            Plane p = new Plane(o, vx, Vector3D.AxisZ);
            Point3D p3d = new Point3D(position.x, position.y, position.z);
            Point2D p2d = p.Project(p3d);
            Point2d p2 = new Point2d(p2d.X, p2d.Y);
            return -Calc.NormalizeAngle(-new Point2d(0.0, 0.0).Angle(p2) + Math.PI / 2);
        }

        /// <summary>
        /// Moves the shared procSet.TubeRotation to rot by the smaller of the counter-clockwise and
        /// clockwise differences and returns the new value, so procSet changes as a side effect. A
        /// difference larger than one full turn (2π) counts as 0.
        /// </summary>
        private double CalcCRot(double rot, ProcessSettings procSet)
        {
            double diff1 = Calc.AngularDifferance(procSet.TubeRotation, rot, Direction.CounterClockWise);
            double diff2 = Calc.AngularDifferance(procSet.TubeRotation, rot, Direction.ClockWise);
            if (diff1 > 6.28318530718)
                diff1 = 0;
            if (diff2 > 6.28318530718)
                diff2 = 0;
            if (diff1 < diff2)
            {
                procSet.TubeRotation += diff1;
            }
            else
            {
                procSet.TubeRotation -= diff2;
            }
            return procSet.TubeRotation;
        }

        /// <summary>
        /// Tilts each node's CutDir by a lag correction when compensation is known. The lag comes
        /// from material machinability: 969 below 82 and 255 above 213. In between, m is mapped
        /// linearly to 0..1 over 82..213 and looked up in a DoubleMap keyed at 0, 33/131 and 1;
        /// e.g. m 115 gives fx 33/131, the middle key. Each CutDir is rotated by tiltWL about the
        /// path direction and by tiltCC about the axis normal to both, then restored to its
        /// original length.
        /// </summary>
        private void ApplyLag(List<PrepCut3d.Point3DVec> pts)
        {
            if (Compensation == Compensation.Unknown)
                return;
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double m = mat.Machinability;
            double lag = 0;
            if (m < 82)
                lag = 969;
            else if (m > 213)
                lag = 255;
            else
            {
                double fx = (m - 82) / 131.0;
                Bev5xV2.DoubleMap dm = new Bev5xV2.DoubleMap();
                dm.Add(0, 969);
                dm.Add(33.0 / 131.0, 412);
                dm.Add(1, 255);
                lag = dm.Get(fx);
            }


            var ngs = GetCutDir(pts, mac);

            var cutlb = new CommandCuttingLAB();
            for (int i = 0; i < pts.Count; i++)
            {
                PrepCut3d.Point3DVec pt = pts[i];
                Vector3d toolDir = ngs[i];
                Vector3d arcd = toolDir.Cross(pt.CutDir);
                toolDir.Normalize(); arcd.Normalize();
                // The reversed path direction for ToolOnRight makes the tiltWL rotation turn the
                // other way, while arcd, computed beforehand, is unaffected.
                if (Compensation == Compensation.ToolOnRight) toolDir = -toolDir;
                double tiltCC, tiltWL, tipOn;
                cutlb.BosseData(pt.Feed, pt.CutDir.Length, lag, out tiltCC, out tiltWL, out tipOn);
                var newp = new PrepCut3d.Point3DVec(pt);
                var tdL = pt.CutDir.Length;
                pt.CutDir = pt.CutDir.GetRotated(tiltWL, toolDir, true);
                pt.CutDir = pt.CutDir.GetRotated(tiltCC, arcd, true);
                pt.CutDir.Length = tdL;
            }
        }

        /// <summary>
        /// Gives each node a path direction from GetToolpathDirection, pairing it with its
        /// neighbours. A node with no direction takes the last one found before it, or the first
        /// node's CutDir if none was found yet. At least one node is needed.
        /// </summary>
        private List<Vector3d> GetCutDir(List<PrepCut3d.Point3DVec> abrpoints, Machine2 mac)
        {
            PrepCut3d.Point3DVec p1 = null;
            List<Vector3d> ngs = new List<Vector3d>();

            for (int i = 0; i < abrpoints.Count; i++)
            {
                var p0 = abrpoints[i];
                var p2 = (i < abrpoints.Count - 1) ? abrpoints[i + 1] : null;
                var vector = GetToolpathDirection(mac, p1, p0, p2);
                ngs.Add(vector);
                p1 = p0;
            }
            var c1 = abrpoints[0].CutDir;
            for (int i = 0; i < ngs.Count; i++)
                if (ngs[i] == null)
                    ngs[i] = c1;
                else
                    c1 = ngs[i];
            return ngs;
        }

        /// <summary>
        /// Direction from start to end: the chord for a straight segment, or the arc tangent at
        /// atParam (0 start, 1 end). Returns null when both this and the tool-offset fallback are
        /// shorter than the machine's MinLineLength.
        /// </summary>
        private Vector3d GetSegmentDir(Machine2 mac, PrepCut3d.Point3DVec start, PrepCut3d.Point3DVec end, double atParam)
        {
            Vector3d cutdir = null;
            if (start.ArcPos == null)
                cutdir = end.Position - start.Position;
            else
                cutdir = new Arc3d(start.Position, start.ArcPos, end.Position).Tangent(atParam);

            // try to find length using leash
            if (cutdir.Length < mac.MinLineLength)
                cutdir = (end.Position + GetToolVector(end)) - (start.Position + GetToolVector(start));

            if (cutdir.Length < mac.MinLineLength)
                return null;
            return cutdir;
        }
        /// <summary>
        /// Path direction at thisPoint; end nodes use their only segment. At an interior node both
        /// unit segment directions are found, falling back to tool-offset points if either cannot
        /// be normalized. Near-collinear segments return the outgoing direction; otherwise the
        /// result is perpendicular to the corner bisector within the corner plane. Example:
        /// incoming +X and outgoing +Y give dirm1 -X and cross2 -Z. The midpoint offset is (-0.5,
        /// 0.5, 0), and (0.5, -0.5, 0) × (0, 0, -1) = (0.5, 0.5, 0), which normalizes to (0.707,
        /// 0.707, 0).
        /// </summary>
        private Vector3d GetToolpathDirection(Machine2 mac, PrepCut3d.Point3DVec prevPoint, PrepCut3d.Point3DVec thisPoint, PrepCut3d.Point3DVec nextPoint)
        {
            Vector3d newDir = null;
            if (prevPoint == null)
                return GetSegmentDir(mac, thisPoint, nextPoint, 0);

            if (nextPoint == null)
                return GetSegmentDir(mac, prevPoint, thisPoint, 1);

            var dir1 = GetSegmentDir(mac, prevPoint, thisPoint, 1);

            if (dir1 == null)
                return null;
            var dir2 = GetSegmentDir(mac, thisPoint, nextPoint, 0);

            if (dir2 == null)
                return null;

            Vector3d dirm1, dirm2;
            if (dir1.TryGetNormalized(out dirm1) == false || dir2.TryGetNormalized(out dirm2) == false)
            {
                dir1 = (thisPoint.Position + GetToolVector(thisPoint)) - (prevPoint.Position + GetToolVector(prevPoint));
                dir2 = (nextPoint.Position + GetToolVector(nextPoint)) - (thisPoint.Position + GetToolVector(thisPoint));
                if (dir1.TryGetNormalized(out dirm1) == false || dir2.TryGetNormalized(out dirm2) == false)
                    return null;
            }
            dirm1 = -dirm1;// Important to negate here
            // With both vectors pointing away from the node, a cross product shorter than 0.001
            // means the path runs almost straight through or doubles back.
            var cross2 = dirm1.Cross(dirm2);
            if (cross2.Length < 0.001)
                return dirm2;
            Line3d l = new Line3d(thisPoint.Position + dirm1, thisPoint.Position + dirm2);
            newDir = (thisPoint.Position - l.MidPoint).Cross(cross2);
            if (newDir.TryGetNormalized(out newDir) == false)
                return null;
            return newDir;
        }

        /// <summary>
        /// Tilts CutDir about the path direction by a taper angle that depends on feed. Path
        /// directions are built as in GetCutDir and reversed for ToolOnRight. A feed at or above
        /// the first looked-up feed uses the material TAC angle, a feed equal to the second uses
        /// the fine TAC angle, and feeds in between are blended linearly. With a fixed TAC angle
        /// both ends match. Nothing changes when compensation is Unknown or the two feeds are
        /// equal.
        /// </summary>
        private void ApplyTAC(Machine2 mac, Material2 mat, List<PrepCut3d.Point3DVec> abrpoints)
        {
            if (Compensation == Compensation.Unknown)
                return;
            PrepCut3d.Point3DVec p1 = null;
            List<Vector3d> ngs = new List<Vector3d>();

            for (int i = 0; i < abrpoints.Count; i++)
            {
                var p0 = abrpoints[i];
                var p2 = (i < abrpoints.Count - 1) ? abrpoints[i + 1] : null;
                var vector = GetToolpathDirection(mac, p1, p0, p2);
                ngs.Add(vector);
                p1 = p0;
            }
            var c1 = abrpoints[0].CutDir;
            for (int i = 0; i < ngs.Count; i++)
                if (ngs[i] == null)
                    ngs[i] = c1;
                else
                    c1 = ngs[i];
            if (Compensation == Compensation.ToolOnRight)
            {
                for (int i = 0; i < ngs.Count; i++)
                    ngs[i] = -ngs[i];
            }

            // Both feeds come from the engine's feed lookup for the current thickness, at two
            // different quality indices.
            var fast = DORROTRALispEngine.GetAWJFeed(mac, mat, mat.Thickness, 1, false);
            var acc = DORROTRALispEngine.GetAWJFeed(mac, mat, mat.Thickness, 4, false);
            double mtac = mat.TAC(mac) * Calc.DEG2RAD;
            double mtacFine = mat.TACFine(mac) * Calc.DEG2RAD;
            if (mat.SelectedThickness.AWJFixedTAC)
            {
                mtac = mat.SelectedThickness.AWJFixedTACAngle * Calc.DEG2RAD;
                mtacFine = mtac;
            }
            var delta = fast - acc;
            if (Math.Abs(delta) < 1e-6)
                return;
            for (int i = 0; i < abrpoints.Count; i++)
            {
                var p1d = abrpoints[i].Feed;
                if (p1d > fast)
                    p1d = fast;
                var pf = (p1d - acc) / (delta);
                // Example: TAC 1 degree, fine TAC 3 degrees and a feed halfway between the two
                // feeds give tlt -3 + 2 * 0.5 = -2 degrees, so CutDir turns 2 degrees. tlt is
                // never allowed above -TAC.
                var tlt = -mtacFine + ((-mtac + mtacFine) * pf);
                if (tlt > -mtac) tlt = -mtac;
                abrpoints[i].CutDir.Transform(Matrix3d.Rotate(abrpoints[i].Position, ngs[i], -tlt));
            }
        }

        /// <summary>
        /// Re-aims every CutDir toward a point further along the lower path, made of Position -
        /// CutDir for each node. All lower points and their running lengths are taken before any
        /// CutDir changes. Each node looks ahead by its feed times dist / speed, as a fraction of
        /// total length capped at 1, and CutDir becomes the vector from that point to Position.
        /// Example: dist 2, speed 100 and feed 200 look 4 units ahead.
        /// </summary>
        private void ForwardTilt(List<PrepCut3d.Point3DVec> points, double speed, double dist)
        {
            Poly3d pol = new Poly3d();
            List<double> arclen = new List<double>();
            double len = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var v = points[i];
                Point3d p = new Point3d(v.Position - v.CutDir);
                if (i > 0)
                    len += pol.End.Distance(p);
                pol.Add(p);
                arclen.Add(len);
            }
            double timeadd = dist / speed;
            for (int i = 0; i < points.Count; i++)
            {
                var v = points[i];
                double fd = v.Feed;
                double distadd = timeadd * fd;
                double param = (arclen[i] + distadd) / len;
                if (param > 1)
                    param = 1;
                var forwardpoint = pol.Eval(param);
                v.CutDir = v.Position - forwardpoint;
            }
        }

        /// <summary>
        /// Lays the nodes out along the X axis, each spaced by its 3D distance from the previous
        /// one, with ToolDir set to -CutDir. This straightened PartPoly goes to
        /// PrepCut.FixCAxisTilts, and results come back only through the ref arguments and
        /// planeAngles.
        /// </summary>
        private void FixCAxisTiltsFor3d(ref Vector3d cutonToolDir, ref double cutonPlaneAngle, List<double> planeAngles, List<PrepCut3d.Point3DVec> vecs, double limitDegrees)
        {
            PartPoly pp = new PartPoly();
            for (int i = 0; i < vecs.Count; i++)
            {
                if (i == 0)
                {
                    PartPoint ppt = new PartPoint(0, 0, 0);
                    ppt.ToolDir = -vecs[i].CutDir;
                    pp.AddRaw(ppt);
                }
                else
                {
                    double d = vecs[i - 1].Position.Distance(vecs[i].Position);
                    PartPoint ppt = new PartPoint(pp[pp.NodeCount - 1].X + d, 0, 0);
                    ppt.ToolDir = -vecs[i].CutDir;
                    pp.AddRaw(ppt);
                }
            }
            PrepCut.FixCAxisTilts(ref cutonToolDir, ref cutonPlaneAngle, pp, planeAngles, limitDegrees);
        }

        /// <summary>
        /// Deep copy through the copy constructor.
        /// </summary>
        public override PrepBase Copy()
        {
            return new PrepCut3d(this);
        }
        /// <summary>
        /// Builds the XY footprint swept by the tool line below the path down to the plane built at
        /// the start. Each segment adds two triangles joining its top points with its bottom
        /// points, each offset by 0.1 with square corners. The leads add quads to the first and
        /// last bottom points, plus strips swelled by 0.1 from the lead points to the path ends.
        /// Pieces with area of 1e-6 or less are dropped, and the rest are merged by union. At least
        /// one point and both leads are needed.
        /// </summary>
        internal Region2d GetCollision()
        {
            // Plane z = 0
            // vect normal  = (0,0,1)
            Plane3d plane = new Plane3d();


            Region2d reg = new Region2d();
            for (int i = 1; i < points.Count; i++)
            {
                var p1 = points[i - 1].Position;
                var p2 = points[i].Position;
                var v1 = new Vector3d(points[i - 1].CutDir);
                var v2 = new Vector3d(points[i].CutDir);
                v1 = -v1;
                v2 = -v2;

                // Both copies are stretched to the plane before the bottom points are formed.
                VecDistToPlane(p1, v1, plane);

                VecDistToPlane(p2, v2, plane);

                var pv1 = p1 + v1;
                var pv2 = p2 + v2;

                var pt1 = new Point2d(p1.x, p1.y);
                var pt2 = new Point2d(p2.x, p2.y);
                var ptv1 = new Point2d(pv1.x, pv1.y);
                var ptv2 = new Point2d(pv2.x, pv2.y);
                Poly2d p;

                p = new Poly2d();
                p.Add(pt1);
                p.Add(ptv1);
                p.Add(pt2);
                p.Closed = true;
                p.Direction = Direction.CounterClockWise;
                p = p.Offset(0.1, OffsetGapType.Square, 0);
                Poly2d p2b = new Poly2d();
                p2b.Add(ptv1);
                p2b.Add(ptv2);
                p2b.Add(pt2);
                p2b.Closed = true;
                p2b.Direction = Direction.CounterClockWise;
                p2b = p2b.Offset(0.1, OffsetGapType.Square, 0);
                if (p.Area > 1e-6)
                    reg.Add(p);
                if (p2b.Area > 1e-6)
                    reg.Add(p2b);
            }
            {
                var v1 = new Vector3d(points[0].CutDir);
                var v2 = new Vector3d(points[points.Count - 1].CutDir);
                v1 = -v1;
                v2 = -v2;

                var p1 = points[0].Position;
                var p2 = points[points.Count - 1].Position;
                var lip = Leadin.Position;
                var lop = Leadout.Position;
                var lopv = lop + v2;
                var p = new Poly2d();
                p.Add(new Point2d(lopv.x, lopv.y));
                p.Add(new Point2d(lop.x, lop.y));
                p.Add(new Point2d(p2.x, p2.y));
                p.Add(new Point2d((p2 + v2).x, (p2 + v2).y));
                p.Closed = true;
                p.Direction = Direction.CounterClockWise;
                if (p.Area > 1e-6)
                    reg.Add(p);
                var lipv = new Point3d(lip);
                // Without tilted piercing, the lead-in quad starts at the lead-in point itself and
                // narrows to a triangle.
                if (TiltedPiercing)
                    lipv += v1;
                p = new Poly2d();
                p.Add(new Point2d(lipv.x, lipv.y));
                p.Add(new Point2d(lip.x, lip.y));
                p.Add(new Point2d(p1.x, p1.y));
                p.Add(new Point2d((p1 + v1).x, (p1 + v1).y));
                p.Closed = true;
                p.Direction = Direction.CounterClockWise;
                if (p.Area > 1e-6)
                    reg.Add(p);

                var pt1 = new Point2d(p1.x, p1.y);
                var lipt1 = new Point2d(lip.x, lip.y);
                var pt2 = new Point2d(p2.x, p2.y);
                var lopt2 = new Point2d(lop.x, lop.y);

                var p3 = new Poly2d();
                p3.Add(pt1);
                p3.Add(lipt1);
                reg.Add(p3.Swell(0.1));

                var p4 = new Poly2d();
                p4.Add(pt2);
                p4.Add(lopt2);
                reg.Add(p4.Swell(0.1));
            }
            if (reg.Count > 0)
                reg = ClipperBoolean.Union(reg);
            return reg;
        }

        /// <summary>
        /// Rescales v in place so pt + v reaches plane p, and returns true. It returns false, with
        /// v left at unit length, when v is within one degree of parallel to the plane or the hit
        /// parameter is 1000 or more. Because v is unit length, tp equals the distance: a
        /// straight-down vector from z = 5 gets length 5 if the plane is z = 0.
        /// </summary>
        private bool VecDistToPlane(Point3d pt, Vector3d v, Plane3d p)
        {
            v.Normalize();
            var n = new Vector3d(p.Normal);
            n.Normalize();
            if ((System.Math.Abs(v.Angle(n) - Math.PI / 2) < Calc.DEG2RAD))
                return false;
            var pt2 = pt + v;
            double tp = 0.0;
            if (p.ParametricIntersect(pt, pt2, out tp) && Math.Abs(tp) < 1000)
            {
                v.Length = tp;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Subtracts an interpolated head offset from x, y and z for the given tool direction.
        /// Nothing happens unless calibration is on and loaded, or when the tool direction has
        /// almost no XY part. The XY angle picks two neighbouring 10-degree columns, and the tilt
        /// from -Z picks two 5-degree rows, capped at row 9. UVMapQuad blends the four entries;
        /// e.g. XY angle 45 and tilt 12 degrees give columns 4 and 5 with u 0.5, and rows 2 and 3
        /// with v 0.4.
        /// </summary>
        private void CalibratePoint(ref double x, ref double y, ref double z, Vector3d toolDir)
        {
            if (DoIHEADCalibration == false || iheadCalibration == null)
                return;

            Vector2d axy = new Vector2d(toolDir.x, toolDir.y);
            if (axy.Length < 0.0001)
                return;

            double angdeg = axy.Angle * Calc.RAD2DEG / 10.0;
            int u0 = (int)Math.Truncate(angdeg);
            u0 %= 36;
            double du = angdeg - u0;
            // The modulo wraps the upper column, so an angle just under 360 degrees blends column
            // 35 with column 0.
            int u1 = (u0 + 1) % 36;

            double tops = toolDir.Angle(-Vector3d.ZAxis) * Calc.RAD2DEG;
            double angdeg2 = tops / 5;
            int v0 = (int)Math.Truncate(angdeg2);
            v0 %= 10;
            if (v0 > 9)
            {
                v0 = 9;
                angdeg2 = 9;
            }
            double dv = angdeg2 - v0;
            int v1 = v0 + 1;
            if (v1 > 9)
                v1 = 9;

            var uvmap = UVMapQuad(du, dv, iheadCalibration[u0, v0], iheadCalibration[u1, v0], iheadCalibration[u0, v1], iheadCalibration[u1, v1]);

            x -= uvmap.x;
            y -= uvmap.y;
            z -= uvmap.z;
        }

        /// <summary>
        /// Bilinear blend of four corner vectors: u runs left to right, v bottom to top, and the
        /// four weights always sum to 1. Example: u 0.5 and v 0.4 give weights 0.2 top-right, 0.2
        /// top-left, 0.3 low-right and 0.3 low-left; u = v = 0 returns lowLeft.
        /// </summary>
        public static Vector3d UVMapQuad(double u, double v, Vector3d lowLeft, Vector3d lowRight, Vector3d topLeft, Vector3d topRight)
        {

            double w1 = v * u;
            double w2 = (v - v * u);
            double w3 = (u - v * u);
            double w4 = (v * u - v - u + 1);
            double x = w1 * topRight.x + w2 * topLeft.x + w3 * lowRight.x + w4 * lowLeft.x;
            double y = w1 * topRight.y + w2 * topLeft.y + w3 * lowRight.y + w4 * lowLeft.y;
            double z = w1 * topRight.z + w2 * topLeft.z + w3 * lowRight.z + w4 * lowLeft.z;

            return new Vector3d(x, y, z);
        }
    }
}
