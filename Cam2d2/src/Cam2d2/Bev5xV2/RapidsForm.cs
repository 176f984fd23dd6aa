/*
 * Lets the user view and reshape the moves between toolpaths, and writes them back to those
 * toolpaths when accepted. LoadPaths runs on load, orders the toolpaths and builds one purple
 * polyline per move in paths: entry i ends at toolpath i's lead-in, and one extra entry leaves the
 * last toolpath. rapidinfo, stops and appret hold per-move data at the same index. The buttons
 * rebuild all moves with one strategy or redraw single moves, and stops and tool directions attach
 * to polyline vertices by index. button4 turns each move back into a height or a RapidPoly, and
 * closing by any route removes the drawn paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using devDept.Serialization;
using devDept.Eyeshot.Translators;
using DALVEREX.DORROTRA.CAD;
using Entity = devDept.Eyeshot.Entities.Entity;


namespace Cam2d2.Bev5xV2 {
    /// <summary>
    /// All per-move state lives in parallel lists indexed by move number. A move i below entcnt
    /// ends at toolpath i's lead-in, and index entcnt, when present, is the move after the last
    /// toolpath. Code that adds or replaces a path has to keep paths, stops and rapidinfo aligned,
    /// because DrawStops, button4 and the editing buttons index all three together.
    /// </summary>
    public class RapidsForm : NonModalForm, IHelpIDOverride {

        /// <summary>
        /// Fixed key returned for the form's help lookup through IHelpIDOverride.
        /// </summary>
        public string HelpID { get { return "CAM_Feed_Heights"; } }

        /// <summary>
        /// hull and hmap are read only by Project, which uses hull's box minimum to move points
        /// into and out of hmap's coordinate space.
        /// </summary>
        Mesh hull = null;
        HeightMap hmap;

        /// <summary>
        /// Shared rapid object from BevAPI.GetRapids. Its Positions supply the lead-in/lead-out
        /// pairs used by the regenerators, and its EndRapid holds the custom move after the last
        /// toolpath. Several buttons set EndRapid to null at once rather than waiting for OK.
        /// </summary>
        public EntityRapid rapid = null;
        /// <summary>
        /// One polyline per move, each also added to the viewport. Vertex indices in these
        /// polylines are the keys used by stops.
        /// </summary>
        public List<LinearPath> paths = new List<LinearPath>();
        /// <summary>
        /// Per move, a RapidInfo keyed by vertex index in paths[i]. LoadPaths creates ents.Count +
        /// 1 dictionaries, so the end move always has one, even when no end path is kept.
        /// </summary>
        public List<Dictionary<int, RapidInfo>> stops = new List<Dictionary<int, RapidInfo>>();
        /// <summary>
        /// Starts true and is cleared when a toolpath already has a custom Rapid or the user
        /// changes moves; button9 and button1 set it back to true.
        /// </summary>
        public bool lastdef = true;
        /// <summary>
        /// Toolpaths in move order: measure-point ones first, then those with a non-negative
        /// Position, then the rest. Index i here matches paths[i].
        /// </summary>
        List<EntityToolPath> ents = new List<EntityToolPath>();
        /// <summary>
        /// Height per move, or a negative value for a move drawn as a free polyline or one with no
        /// height yet. button4 saves a move as a plain height only when this is &gt;= 0 and the
        /// move has no stops.
        /// </summary>
        public List<double> rapidinfo = new List<double>();
        /// <summary>
        /// Approach (First) and retract (Second) vectors per toolpath, used by the fixed-height
        /// builders. button9, button1 and button11 rebuild them at other lengths.
        /// </summary>
        public List<Pair<Vector3D, Vector3D>> appret = new List<Pair<Vector3D, Vector3D>>();
        /// <summary>
        /// A second vector pair per toolpath, fetched with a different argument. CreateRapidARNoZ
        /// uses only its direction, because it rescales each copy.
        /// </summary>
        List<Pair<Vector3D, Vector3D>> appretnoz = new List<Pair<Vector3D, Vector3D>>();

        /// <summary>
        /// Model triangles bucketed by CollectTriangles. FindValidZ queries this grid so that Lift
        /// can clear the model.
        /// </summary>
        GeometryGrid3d<Triangle3d> grid;
        /// <summary>
        /// Model extents from the same CollectTriangles call; FindValidZ spans its Z range.
        /// </summary>
        Extents3d bb;

        /// <summary>
        /// Number of toolpaths; a path index at or above this is the end move.
        /// </summary>
        public int entcnt;        

        /// <summary>
        /// Set for the tube variant; on load it disables the single-move editing buttons.
        /// </summary>
        bool istube;
        /// <summary>
        /// Only stores the flag; all geometry is gathered in RapidsForm_Load.
        /// </summary>
        public RapidsForm(bool istube = false) {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.istube = istube;
        }


        /// <summary>
        /// Command entry point. It does nothing when there is no rapid object or the main form is
        /// in flat mode. Otherwise it sets the current command and runs the tube event when
        /// Tube5XForm.Axis is set, else the standard event. This form itself is not created here.
        /// </summary>
        [Command("HandleRapids")]
        public static void HandleRapidsCommand() {
            if (BevAPI.GetRapids() == null) { return; }
            if (BevAPI.MainForm.FlatMode) { return; }
            BevAPI.SetCommand(LTF.Rapids);
            if (Tube5XForm.Axis != null) {
                HandleRapidsEventTube ev = new HandleRapidsEventTube(LTF.Rapids);
                ev.Run();
            } else {
                HandleRapidsEvent2 ev = new HandleRapidsEvent2(LTF.Rapids);
                ev.Run();
            }
        }


        #region LoadPaths


        /// <summary>
        /// rapid must be set before LoadPaths, which reads its EndRapid, and Offset is loaded here
        /// so that Lift finds a value later.
        /// </summary>
        private void RapidsForm_Load(object sender, EventArgs e) {
            Material2 mat;
            Machine2 mac;
            

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double zMax = BevAPI.ModelExtents.MaxPoint.Z;

            // MaxZ shows the machine's ZMaxMovement5x; edits are saved back in MaxZ_Validated.
            MaxZ.Value = mac.ZMaxMovement5x;

            // The triangle grid and its extents bb are filled once here and reused by every Lift
            // call.
            grid = BevAPI.CollectTriangles(out bb, null, 20);

            rapid = BevAPI.GetRapids();
            

            // Offset is restored from user settings, with 10 as the default when nothing is
            // stored. FormClosing writes it back under the same key.
            using (UserConfig uc = new UserConfig(ad.ajm.jfm(), false, false)) {
                Offset.Value = uc.Real(ad.ajm.vyu(), 10);
            }

            LoadPaths();

            // For tubes, the tools that redraw single moves, edit or remove the end move, or reset
            // moves to straight ones are disabled, together with two of their pictures.
            if (istube) {
                pictureBox4.Enabled = false;
                pictureBox5.Enabled = false;
                button3.Enabled = false;
                button6.Enabled = false;
                button7.Enabled = false;
                button8.Enabled = false;
            }
        }

        /// <summary>
        /// Builds paths from the toolpaths' current state. A toolpath with a stored Rapid gets its
        /// polyline from the rapid's vertices, framed by the previous lead-out and its own lead-in;
        /// otherwise CreateRapidAR generates a fixed-height move. It then adds the end move, styles
        /// all paths, adds them to the viewport and draws the stops. It only appends to ents,
        /// paths, rapidinfo and stops, so it relies on them being empty.
        /// </summary>
        private void LoadPaths() {
            Material2 mat;
            Machine2 mac;            

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            //collect all paths

            double z = BevAPI.ZMaxMovement;
            List<EntityToolPath> nonma = new List<EntityToolPath>();
            List<EntityToolPath> onlyma = new List<EntityToolPath>();
            // Only EntityToolPath entities count, and measure-point paths are kept apart whatever
            // their Position.
            foreach (Entity ent in BevAPI.Viewport.Entities) {
                if (ent is EntityToolPath) {
                    EntityToolPath tp = ent as EntityToolPath;
                    if (tp.MeasurePoint != null) {
                        onlyma.Add(tp);
                    } else if (tp.Position >= 0) {
                        ents.Add(tp);
                    } else {
                        nonma.Add(tp);
                    }                    
                }
            }
            


            // Both groups are sorted by Position, then measure-point paths go first and
            // unpositioned ones last. E.g. positions [2,0], one measure path M and one
            // unpositioned U give the order [M, 0, 2, U].
            onlyma.Sort(new Comparison<EntityToolPath>((EntityToolPath a, EntityToolPath b) => { return a.Position.CompareTo(b.Position);}));            
            ents.Sort(new Comparison<EntityToolPath>((EntityToolPath a, EntityToolPath b) => { return a.Position.CompareTo(b.Position); }));            
            
            ents.AddRange(nonma);
            ents.InsertRange(0, onlyma);            

            // Fixed here, before any end move can be added, so later code can tell toolpath moves
            // from the end move.
            entcnt = ents.Count;

            // assume the rapids are correctly aligned to the paths (n rapids, n + 1 paths)

            for (int i = 0; i < ents.Count; i++) {
                // A toolpath with a stored Rapid gets -1 and is treated as a free polyline.
                // Otherwise it gets its own DefaultRapidZ, which may itself be negative.
                rapidinfo.Add(ents[i].Rapid == null ? ents[i].DefaultRapidZ : -1);
                // Both vector pairs are fetched for every toolpath, so appret and appretnoz always
                // have the same length as ents.
                appret.Add(new Pair<Vector3D, Vector3D>(ents[i].ApproachVector(-1), ents[i].RetractVector(-1)));
                appretnoz.Add(new Pair<Vector3D, Vector3D>(ents[i].ApproachVector(1), ents[i].RetractVector(1)));

                // The height is per toolpath and not carried over. Each move uses its own
                // toolpath's default, and ZMaxMovement only when that default is negative and no
                // Rapid exists.
                z = ents[i].DefaultRapidZ;

                if (ents[i].Rapid == null && (z < 0)) { z = BevAPI.ZMaxMovement; } // insure a rapid

                // One stops dictionary per move, created before it is filled below.
                stops.Add(new Dictionary<int, RapidInfo>());

                // The first move has no previous lead-out. Its polyline starts at the first rapid
                // vertex or, when generated, above the lead-in at z.
                if (i == 0) {
                    ents[i].LeadinPos().Z = z;

                    Point3D p = ents[i].LeadinPos();

                    List<Point3D> pts = new List<Point3D>();

                    if (ents[i].Rapid != null) {
                        // there is a rapid 
                        foreach (Point3D pt in ents[i].Rapid.Vertices) {
                            pts.Add(new Point3D(pt.X, pt.Y, pt.Z));
                        }
                        // The lead-in is appended last so that the move ends on the toolpath.
                        pts.Add(new Point3D(p.X, p.Y, p.Z));
                        lastdef = false;
                        paths.Add(new LinearPath(pts));                        

                        for (int j = 0; j < pts.Count; j++) {
                            // For the first move, polyline vertex j is rapid vertex j, so stop
                            // data is read with the same index.
                            stops[i][j] = ents[i].Rapid.GetInfo(j);
                        }
                    } else {
                        paths.Add(CreateRapidAR(null, p, z, null, appret[i].First));                        
                    }

                } else {
                    // Every later move starts at the previous toolpath's lead-out.
                    Point3D prev = ents[i - 1].LeadoutPos();
                    Point3D p = ents[i].LeadinPos();

                    List<Point3D> pts = new List<Point3D>();

                    if (ents[i].Rapid != null) {
                        // there is a rapid 
                        pts.Add(new Point3D(prev.X, prev.Y, prev.Z));
                        foreach (Point3D pt in ents[i].Rapid.Vertices) {
                            pts.Add(new Point3D(pt.X, pt.Y, pt.Z));
                        }
                        pts.Add(new Point3D(p.X, p.Y, p.Z));
                        lastdef = false;
                        paths.Add(new LinearPath(pts));                        

                        for (int j = 0; j < pts.Count; j++) {
                            // Vertex 0 here is the previous lead-out, so polyline vertex j maps to
                            // rapid vertex j - 1; button4 applies the reverse shift when saving.
                            // E.g. a stop on the first rapid vertex is polyline vertex 1 and rapid
                            // index 0.
                            stops[i][j] = ents[i].Rapid.GetInfo(j - 1);
                        }
                    } else {
                        // Generated move: retract from the previous lead-out, climb to z, cross,
                        // then approach the lead-in.
                        paths.Add(CreateRapidAR(prev, p, z, appret[i - 1].Second, appret[i].First));                        
                    }
                }
            }

            // The end move's stops entry is always added, so stops has ents.Count + 1 entries even
            // if the end path is removed later.
            stops.Add(new Dictionary<int, RapidInfo>());

            // A stored end move starts at the last lead-out, followed by EndRapid's vertices, with
            // the same one-vertex shift for stop data; its height slot is -1.
            if (rapid.EndRapid != null) {
                List<Point3D> pts = new List<Point3D>();
                pts.Add(ents[ents.Count - 1].LeadoutPos());
                foreach (Point3D p in rapid.EndRapid.Vertices) {
                    pts.Add(new Point3D(p.X, p.Y, p.Z));
                }
                paths.Add(new LinearPath(pts));
                rapidinfo.Add(-1);

                for (int j = 0; j < pts.Count; j++) {
                    stops[stops.Count - 1][j] = rapid.EndRapid.GetInfo(j - 1); 
                }


            }else{
                // Without a stored end move, a generated one climbs from the last lead-out to
                // ZMaxMovement and stops there, and that height is recorded.
                z = BevAPI.ZMaxMovement;
                paths.Add(CreateRapidAR(ents[ents.Count - 1].LeadoutPos(), null, z, appret[ents.Count - 1].Second, null));
                rapidinfo.Add(z);
            }

            // Line weight is taken from each entity (3) rather than from its layer.
            foreach (LinearPath lp in paths) {
                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                 BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            DrawStops(); 
        }

        /// <summary>
        /// Rebuilds all stop marks in the viewport's temporary entities. An active stop gets a red
        /// dot; a stored direction gets a green dot and a green 10-unit line, each at vertex kv.Key
        /// of paths[i]. Every key in stops[i] must be a valid vertex index of paths[i] when this
        /// runs.
        /// </summary>
        public void DrawStops() {
            // Clearing first makes removed stops disappear; every caller relies on this full
            // rebuild.
            BevAPI.Viewport.TempEntities.Clear();

            for (int i = 0; i < stops.Count; i++) {
                foreach (KeyValuePair<int, RapidInfo> kv in stops[i]) {
                    if (kv.Value.Active) {
                        devDept.Eyeshot.Entities.Point p = new devDept.Eyeshot.Entities.Point(paths[i].Vertices[kv.Key]);
                        p.LineWeightMethod = colorMethodType.byEntity;
                        p.LineWeight = 8;
                        BevAPI.Viewport.TempEntities.Add(p, Color.Red);
                    }
                    if (kv.Value.Direction != null) {
                        devDept.Eyeshot.Entities.Point p = new devDept.Eyeshot.Entities.Point(paths[i].Vertices[kv.Key]);
                        p.LineWeightMethod = colorMethodType.byEntity;
                        p.LineWeight = 6;
                        BevAPI.Viewport.TempEntities.Add(p, Color.Green);

                        // The direction is copied into a new vector before its length is set to
                        // 10, so the stored direction is not rescaled.
                        Vector3D vec = new Vector3D(kv.Value.Direction.x, kv.Value.Direction.y, kv.Value.Direction.z);
                        vec.Length = 10;

                        Line l = new Line(paths[i].Vertices[kv.Key], paths[i].Vertices[kv.Key] + vec);
                        l.LineWeight = 3;
                        l.LineWeightMethod = colorMethodType.byEntity;
                        BevAPI.Viewport.TempEntities.Add(l, Color.Green);

                    }
                }
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Regenerates all moves at their own heights, using each toolpath's default height where
        /// none is set, and the machine's maximum height where that is unset too (negative).
        /// rapid.Positions() returns lead-out/lead-in pairs, so pts[i-1] is the previous lead-out
        /// and pts[i] is the next lead-in. With n toolpaths the loop fills
        /// rapidinfo[0..n-1], and the end move uses index n.
        /// </summary>
        private void Standard() {

            List<Point3D> pts = rapid.Positions(); // all single linear as pt pairs

            int j = 0;
            double z;
            for (int i = 0; i < pts.Count - 1; i += 2) {
                z = rapidinfo[j];
                // The chosen height is written back into rapidinfo, so OK saves it as the move's
                // DefaultRapidZ.
                if (z < 0) { z = ents[j].DefaultRapidZ < 0 ? BevAPI.ZMaxMovement : ents[j].DefaultRapidZ; }

                rapidinfo[j] = z;
                // p1 and p2 are both clones of the first lead-in; only p2 is used, because the
                // first move has no start point.
                if (i == 0) {
                    Point3D p1 = (Point3D)pts[i].Clone();
                    Point3D p2 = (Point3D)pts[i].Clone();

                    paths.Add(CreateRapidAR(null, p2, z, null, appret[j].First));

                } else {
                    Point3D p1 = pts[i - 1];
                    Point3D p2 = pts[i];

                    paths.Add(CreateRapidAR(p1, p2, z, appret[j - 1].Second, appret[j].First));
                }


                j++;
            }
            z = rapidinfo[j];
            // The fallback comes from the last toolpath, because the end move has no toolpath of
            // its own.
            if (z < 0) { z = ents[ents.Count - 1].DefaultRapidZ < 0 ? BevAPI.ZMaxMovement : ents[ents.Count - 1].DefaultRapidZ; }

            rapidinfo[j] = z;
            paths.Add(CreateRapidAR(ents[ents.Count - 1].LeadoutPos(), null, z, appret[ents.Count - 1].Second, null));
        }

        /// <summary>
        /// Same walk as Standard(), but every move, the end move included, is forced to the single
        /// height z, and all of rapidinfo is overwritten. paths must be empty beforehand, since
        /// moves are appended.
        /// </summary>
        private void Standard(double z) {
            List<Point3D> pts = rapid.Positions(); // all single linear as pt pairs

            int j = 0;
            for (int i = 0; i < pts.Count - 1; i += 2) {

                rapidinfo[j] = z;
                if (i == 0) {
                    Point3D p1 = (Point3D)pts[i].Clone();
                    Point3D p2 = (Point3D)pts[i].Clone();

                    paths.Add(CreateRapidAR(null, p2, z, null, appret[j].First));

                } else {
                    Point3D p1 = pts[i - 1];
                    Point3D p2 = pts[i];
                    paths.Add(CreateRapidAR(p1, p2, z, appret[j - 1].Second, appret[j].First));
                }
                j++;
            }
            rapidinfo[j] = z;
            paths.Add(CreateRapidAR(ents[ents.Count - 1].LeadoutPos(), null, z, appret[ents.Count - 1].Second, null));
        }

        /// <summary>
        /// Builds each move z above its own end points instead of at a fixed height. The first move
        /// sits at the first lead-in's Z + z and the end move at the last lead-out's Z + z. Each
        /// move between sits at the higher of its two ends plus z, raised by FindValidZ where model
        /// triangles under the crossing reach higher. E.g. lead-out Z 10, lead-in Z 20 and z 5 give
        /// a crossing at 25, unless the model under it rises above 20.
        /// </summary>
        private void Lift(double z) {
            List<Point3D> pts = rapid.Positions(); // all single linear as pt pairs

            double off = Offset.Value;
            int j = 0;
            for (int i = 0; i < pts.Count - 1; i += 2) {
                if (i == 0) {
                    paths.Add(CreateRapidAR(null, pts[i], pts[i].Z + z, null, appret[j].First));
                    rapidinfo[j] = pts[i].Z + z;
                } else {
                    Point3D p1 = pts[i - 1];
                    Point3D p2 = pts[i];


                    // move to preferred clearance before moving horizontally
                    double tz = Math.Max(p1.Z + z, p2.Z + z);
                    Line l = new Line(p1.X, p1.Y, tz, p2.X, p2.Y, tz);
                    // FindValidZ keeps the start height minus z as a floor, so the result is never
                    // below tz.
                    tz = FindValidZ(l, z, grid);
                    rapidinfo[j] = tz;
                    paths.Add(CreateRapidAR(p1, p2, tz, appret[j - 1].Second, appret[j].First));
                }
                j++;
            }
            // The last point of pts is the last toolpath's lead-out, so the end move climbs z
            // above it.
            rapidinfo[j] = pts[pts.Count - 1].Z + z;
            paths.Add(CreateRapidAR(ents[ents.Count - 1].LeadoutPos(), null, rapidinfo[j], appret[ents.Count-1].Second, null));
        }

        /// <summary>
        /// Builds an up-over-down polyline at height z: from p1 along rv, straight up to z, across
        /// to above p2 + av, down to p2 + av and on to p2. A zero vector skips its repeated point,
        /// so a full move has 6 vertices with both vectors and 4 with neither, as SplitPath
        /// expects. A null p1 or p2 drops that half; rv is required whenever p1 is given and av
        /// whenever p2 is. E.g. p1 (0,0,5), rv (0,0,2), z 50, p2 (100,0,5), av (0,0,2) give
        /// (0,0,5),(0,0,7),(0,0,50),(100,0,50),(100,0,7),(100,0,5).
        /// </summary>
        private LinearPath CreateRapidAR(Point3D p1, Point3D p2, double z, Vector3D rv, Vector3D av) {
            List<Point3D> pts = new List<Point3D>();
            if (p1 != null) {
                Point3D p = p1 + rv;
                pts.Add(p1);
                if (rv.Length > 0) {
                    pts.Add(p);
                }
                pts.Add(new Point3D(p.X, p.Y, z));
            }
            

            if (p2 != null) {
                Point3D p = p2 + av;
                pts.Add(new Point3D(p.X, p.Y, z));
                pts.Add(p);
                if (av.Length > 0) {
                    pts.Add(p2);
                }                
            }

            return new LinearPath(pts);
        }

        /// <summary>
        /// Builds a move with no climb: p1, then p1 moved dist along rv_in, then p2 moved dist
        /// along av_in, then p2. The vectors are cloned before Length is set, so appretnoz keeps
        /// its own lengths. A null point or vector drops its vertices. E.g. p1 (0,0,0), p2
        /// (100,0,0), both vectors (0,0,1) and dist 5 give (0,0,0),(0,0,5),(100,0,5),(100,0,0).
        /// </summary>
        private LinearPath CreateRapidARNoZ(Point3D p1, Point3D p2, Vector3D rv_in, Vector3D av_in, double dist) {
            Vector3D rv = null;
            Vector3D av = null;

            if (rv_in != null) {
                rv = (Vector3D)rv_in.Clone();
                rv.Length = dist;
            }
            if (av_in != null) {
                av = (Vector3D)av_in.Clone();
                av.Length = dist;
            }

            List<Point3D> pts = new List<Point3D>();

            if (p1 != null) {
                pts.Add(p1);
                if (rv != null) {
                    pts.Add(p1 + rv);
                }
            }
            if (p2 != null) {
                if (av != null) {
                    pts.Add(p2 + av);
                }
                pts.Add(p2);
            }

            return new LinearPath(pts);
        }

        /// <summary>
        /// Finds how high the model reaches under the horizontal line l. A vertical wall is raised
        /// over l's XY ends from below bb to above it, split into two triangles and intersected
        /// with the grid triangles collected near it. The result is the highest intersection Z, or
        /// l's start Z minus z if that is higher, plus z. E.g. l at Z 25 with z 5 and a crossing
        /// that reaches 32 gives 37; with no crossing above 20 it returns 25.
        /// </summary>
        private double FindValidZ(Line l, double z, GeometryGrid3d<Triangle3d> grid) {
            Extents3d e = new Extents3d();
            Point3d p1 = new Point3d(l.StartPoint.X, l.StartPoint.Y, bb.ZMin - 1);
            Point3d p2 = new Point3d(l.StartPoint.X, l.StartPoint.Y, bb.ZMax + 1);
            Point3d p3 = new Point3d(l.EndPoint.X, l.EndPoint.Y, bb.ZMin - 1);
            Point3d p4 = new Point3d(l.EndPoint.X, l.EndPoint.Y, bb.ZMax + 1);
            e.Append(p1);
            e.Append(p2);
            e.Append(p3);
            e.Append(p4);

            e.Offset(1);

            // t and t2 together cover the rectangle p1-p2-p4-p3: start bottom, start top, end top,
            // end bottom.
            Triangle3d t = new Triangle3d(p1, p2, p3);
            Triangle3d t2 = new Triangle3d(p2, p4, p3);

            List<Triangle3d> tris = grid.Collect(e);

            // The floor comes from the start point only; Lift passes a horizontal line, so its
            // start and end Z are equal.
            double res = l.StartPoint.Z - z;
            Line3d r, r2;
            r = new Line3d();
            r2 = new Line3d();
            foreach (Triangle3d t3 in tris) {
                if (Intersect3d.TriangleTriangle(t3, t, ref r)) {
                    res = Math.Max(res, r.Start.z);
                    res = Math.Max(res, r.End.z);
                }
                if (Intersect3d.TriangleTriangle(t3, t2, ref r2)) {
                    res = Math.Max(res, r2.Start.z);
                    res = Math.Max(res, r2.End.z);
                }
            }
            return res + z;
        }


        /// <summary>
        /// Builds moves that follow the surface: each crossing is projected onto hmap by Project,
        /// raised by Offset, and then smoothed. Arcs fitted at 0.1 are flattened back to chords and
        /// the polyline is cleaned at 0.05. Only the first move uses z, as a straight drop from z
        /// above the first lead-in. It adds no end move and leaves rapidinfo unchanged.
        /// </summary>
        private void Follow(double z) {
            List<Point3D> pts = rapid.Positions(); // all single linear as pt pairs

            double off = Offset.Value;
            for (int i = 0; i < pts.Count - 1; i += 2) {
                if (i == 0) {
                    Point3D p1 = (Point3D)pts[i].Clone();
                    Point3D p2 = (Point3D)pts[i].Clone();

                    p1.Z = p1.Z + z;

                    List<Point3D> pts2 = new List<Point3D>();
                    pts2.Add(p1);
                    pts2.Add(p2);

                    paths.Add(new LinearPath(pts2));

                } else {
                    Point3D p1 = pts[i - 1];
                    Point3D p2 = pts[i];

                    LinearPath projected = Project(p1, p2, off);
                    Poly3d poly = BevAPI.LinearPathToPoly3d(projected);
                    List<Arc3d> arcs = ArcFit3d.Execute(poly, 0.1);
                    poly = new Poly3d();
                    foreach (Arc3d arc in arcs) {
                        foreach (Line3d l in arc.Flatten(0.1, FlattenMode.Chord)) {
                            poly.Add(l);
                        }
                    }
                    poly.Clean(0.05);

                    projected = BevAPI.PolyToLinearPath(poly, 3);

                    List<Point3D> pts2 = new List<Point3D>();
                    pts2.Add(p1);
                    pts2.AddRange(projected.Vertices);
                    pts2.Add(p2);
                    paths.Add(new LinearPath(pts2));
                }
            }
        }

        /// <summary>
        /// Projects the XY segment p1-p2 onto hmap and returns the hit points raised by off. hmap
        /// works relative to hull's box minimum, so X and Y are shifted by BoxMin before projecting
        /// and shifted back afterwards. Z comes from the projection, so the heights of p1 and p2
        /// are ignored.
        /// </summary>
        private LinearPath Project(Point3D p1, Point3D p2, double off) {
            Line2d l = new Line2d(p1.X - hull.BoxMin.X,
                                  p1.Y - hull.BoxMin.Y,
                                  p2.X - hull.BoxMin.X,
                                  p2.Y - hull.BoxMin.Y);
            List<Pair<Point3d, Vector3d>> proj = hmap.Project(l, true);

            List<Point3D> pts = new List<Point3D>();
            foreach (Pair<Point3d, Vector3d> pt in proj) {
                pts.Add(new Point3D(pt.First.X + hull.BoxMin.X,
                                    pt.First.Y + hull.BoxMin.Y,
                                    pt.First.Z + off));
            }
            return new LinearPath(pts) { ColorMethod = colorMethodType.byEntity, Color = Color.CornflowerBlue, LineWeightMethod = colorMethodType.byEntity, LineWeight = 3 };
        }
        #endregion

        /// <summary>
        /// Runs after both OK and Cancel, since both end in Close. It removes the stop marks and
        /// every path from the viewport and stores Offset under the key read in RapidsForm_Load.
        /// Any toolpath changes from button4 are already applied by then.
        /// </summary>
        private void RapidsForm_FormClosing(object sender, FormClosingEventArgs e) {
            BevAPI.Viewport.TempEntities.Clear();
            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Remove(lp);
            }
            using (UserConfig uc = new UserConfig(ad.ajm.jfm(), false, false)) {
                uc[ad.ajm.vyu()] = Offset.Value;
            }
        }

        private void RapidsForm_Shown(object sender, EventArgs e) {

        }

        /// <summary>
        /// OK: writes every move back to its toolpath, then closes. A move with a height (rapidinfo
        /// &gt;= 0) and no stops becomes DefaultRapidZ, with lead lengths from appret and no Rapid.
        /// Any other move is stored as a RapidPoly of its inner vertices, with leads set to 0 and
        /// DefaultRapidZ -1. With no paths at all nothing is written, and the form still closes.
        /// </summary>
        private void button4_Click(object sender, EventArgs e) {
            if (paths.Count > 0) {


                for (int i = 0; i < ents.Count; i++) {
                    // Set here first and overwritten with -1 below for moves that are stored as
                    // polylines.
                    ents[i].DefaultRapidZ = rapidinfo[i];
                    if (rapidinfo[i] >= 0 && stops[i].Count <= 0) {
                        ents[i].Settings.Leads.Approach = appret[i].First.Length;
                        ents[i].Settings.Leads.Retract = appret[i].Second.Length;
                        ents[i].Rapid = null;

                    } else {

                        // using actual rapids, set appret to zero
                        ents[i].Settings.Leads.Approach = 0;
                        ents[i].Settings.Leads.Retract = 0;
                        ents[i].DefaultRapidZ = -1;

                        // make sure the navigation positions are reverted now
                        ents[i].Position = i;

                        List<Point3D> pts = new List<Point3D>();

                        // Only inner vertices are kept. The first move drops its last vertex (the
                        // lead-in); later moves also drop their first (the previous lead-out), the
                        // inverse of LoadPaths. E.g. [out1, a, b, in2] is stored as [a, b].
                        if (i == 0) {
                            for (int idx = 0; idx < paths[i].Vertices.Length - 1; idx++) {
                                pts.Add((Point3D)paths[i].Vertices[idx].Clone());
                            }
                        } else {
                            for (int idx = 1; idx < paths[i].Vertices.Length - 1; idx++) {
                                pts.Add((Point3D)paths[i].Vertices[idx].Clone());
                            }
                        }
                        if (pts.Count > 0) {
                            ents[i].Rapid = new RapidPoly(pts);

                        } else {
                            ents[i].Rapid = null;
                        }


                        // Stop keys shift by one for later moves, since polyline vertex 1 is rapid
                        // vertex 0; the first move keeps its keys.
                        foreach (KeyValuePair<int, RapidInfo> kv in stops[i]) {
                            if (i == 0) {
                                ents[i].Rapid.SetInfo(kv.Key, kv.Value);
                            } else {
                                ents[i].Rapid.SetInfo(kv.Key - 1, kv.Value);
                            }
                        }

                    }

                }

                // reset the positions again
                for (int i = 0; i < ents.Count; i++) {
                    // All Positions are rewritten to 0..n-1 in the order ents was sorted, so
                    // measure-point paths and formerly unpositioned paths get positions too.
                    ents[i].Position = i;
                }

                // The end move is rebuilt from scratch: nulled, then refilled only when an end
                // path exists with vertices after the last lead-out, with stop keys shifted by
                // one.
                rapid.EndRapid = null;
                if (paths.Count > ents.Count) {
                    int i = paths.Count - 1;
                    List<Point3D> pts = new List<Point3D>();
                    for (int idx = 1; idx < paths[i].Vertices.Length; idx++) {
                        pts.Add((Point3D)paths[i].Vertices[idx].Clone());
                    }
                    if (pts.Count > 0) {
                        rapid.EndRapid = new RapidPoly(pts);
                        foreach (KeyValuePair<int, RapidInfo> kv in stops[i]) {
                            rapid.EndRapid.SetInfo(kv.Key - 1, kv.Value);
                        }
                    }
                }

                // UpdateRapids runs only after every toolpath and EndRapid have been set.
                BevAPI.UpdateRapids();
            }
            Close();
        }

        /// <summary>
        /// Cancel: closes without writing to any toolpath; FormClosing still removes the drawn
        /// paths.
        /// </summary>
        private void button5_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Hands this form to HandleRapidsEvent while the form is hidden. Any exception is ignored,
        /// and the form reappears with its stops redrawn whatever the outcome.
        /// </summary>
        private void button2_Click(object sender, EventArgs e) {
            lastdef = false;
            Visible = false;
            try {
                HandleRapidsEvent ev = new HandleRapidsEvent(LTF.Rapids, this);
                ev.Run();
            } catch {
                //don't care
            } finally {
                DrawStops();
                Visible = true;
            }
        }

        /// <summary>
        /// Lets the user pick moves one at a time and redraw each with EditRapid, until nothing is
        /// picked. The picked move loses its stops first. If editing returns no points, the old
        /// path is put back; otherwise the points are capped at the machine's ZMaxMovement, they
        /// replace paths[idx], and the height becomes -1 so that OK stores the move as a polyline.
        /// </summary>
        private void button3_Click(object sender, EventArgs e) {
            lastdef = false;
            Visible = false;
            try {
                Bev5xViewport vp = BevAPI.Viewport;
                while (true) {
                    // NOTE: because we reverses, then expect "start" and "end" weirdness 
                    // this may need to change for servo, but tests fine on linear                

                    List<ICurve> paths2 = new List<ICurve>();
                    foreach (LinearPath lp in paths) { paths2.Add(lp); }
                    EventOption opt;
                    Point3D p;

                    // The pick list is rebuilt on every pass, because paths[idx] is replaced
                    // inside the loop.
                    LinearPath path = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, paths2, out opt, out p);
                    if (path == null) { break; }

                    int idx = paths.IndexOf(path);

                    ClearStops(idx);

                    vp.Remove(path);
                    vp.Invalidate();

                    List<Point3D> tmp = new List<Point3D>();

                    // Three cases set where drawing starts. The end move starts at the last
                    // lead-out with nothing to aim at. The first move is drawn backwards from its
                    // lead-in. Any other move runs from lead-out toward lead-in, and EditRapid
                    // appends the lead-in at the end.
                    if ((idx == paths.Count - 1) && (idx >= entcnt)) {
                        tmp = EditRapid(path.StartPoint, (Point3D)path.EndPoint.Clone(), true, idx, PtsForUndo(path, idx));
                    } else if (idx == 0) {
                        tmp = EditRapid((Point3D)path.EndPoint.Clone(), (Point3D)path.StartPoint.Clone(), true, idx, PtsForUndo(path, idx));
                    } else {
                        tmp = EditRapid(path.StartPoint, path.EndPoint, false, idx, PtsForUndo(path, idx));
                    }




                    if (tmp.Count == 0) {
                        vp.Add(path, Color.Purple, false);
                    } else {

                        Material2 mat;
                        Machine2 mac;

                        CamAPI.GetMatMacOrDefault(out mat, out mac);


                        // The first move was drawn outward from its lead-in, so reversing puts the
                        // lead-in last, as LoadPaths and button4 expect.
                        if (idx == 0) { tmp.Reverse(); }


                        rapidinfo[idx] = -1;
                        foreach (Point3D p5 in tmp) {
                            p5.Z = Math.Min(p5.Z, mac.ZMaxMovement);
                        }

                        path = new LinearPath(tmp);
                        paths[idx] = path;
                        lastdef = false;
                        path.LineWeightMethod = colorMethodType.byEntity;
                        path.LineWeight = 3;
                        vp.Add(path, Color.Purple, false);
                    }

                    vp.Invalidate();

                }
            } catch {
                //swallow
            } finally {
                Visible = true;
            }
        }

        /// <summary>
        /// Seeds EditRapid with the existing polyline so that editing continues from it. The first
        /// move gives its vertices reversed, lead-in first; any other move gives all but its last
        /// vertex, which for middle moves EditRapid appends again as p2. A move with a height
        /// (rapidinfo &gt;= 0) returns null, so editing starts fresh from the start point.
        /// </summary>
        private List<Point3D> PtsForUndo(LinearPath cur, int idx) {
            List<Point3D> res = new List<Point3D>();

            if (idx == 0) {
                for (int i = cur.Vertices.Length - 1; i >= 0; i--) {
                    res.Add((Point3D)cur.Vertices[i].Clone());
                }
            } else {
                for (int i = 0; i < cur.Vertices.Length - 1; i++) {
                    res.Add((Point3D)cur.Vertices[i].Clone());
                }
            }

            if (rapidinfo[idx] >= 0) { res = null; }
            return res;
        }

        /// <summary>
        /// Interactive point picking for one move. Starting from pnts or p1, each picked point is
        /// appended until an option not handled below ends the loop. Options change the sketch
        /// plane, undo the last point, or lift along a toolpath's lead plane axis. When first is
        /// true, p2 only orients the first plane and is then dropped, so it is neither previewed
        /// nor appended. The result is empty when at most one point remains or the command is
        /// broken off; otherwise a kept p2 is appended last.
        /// </summary>
        private List<Point3D> EditRapid(Point3D p1, Point3D p2, bool first, int idx, List<Point3D> pnts = null) {
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);


            List<Point3D> pts = new List<Point3D>();
            if (pnts != null) { pts.AddRange(pnts); }

            Plane oldp = BevAPI.Viewport.SketchPlane;
            try {


                EventOption opt;
                // apl and apl2 share the A key, and the list below never offers both at once.
                EventOption s = new EventOption(ad.ajm.jpv(), LTF.SelectPlane, new ShortKey(Keys.S, false, false, false), true, true);
                EventOption h = new EventOption(ad.ajm.vyv(), LTF.HorizontalPlane, new ShortKey(Keys.H, false, false, false), true, true);
                EventOption hr = new EventOption(ad.ajm.vyw(), ad.ajm.vyx(), new ShortKey(Keys.R, false, false, false), true, true);
                EventOption l = new EventOption(ad.ajm.vyy(), LTF.LiftPlane, new ShortKey(Keys.L, false, false, false), true, true);
                EventOption v = new EventOption(ad.ajm.vyz(), LTF.VerticalPlane, new ShortKey(Keys.V, false, false, false), true, true);
                EventOption rx = new EventOption(ad.ajm.vza(), LTF.RotatePlaneX, new ShortKey(Keys.X, false, false, false), true, true);
                EventOption ry = new EventOption(ad.ajm.vzb(), LTF.RotatePlaneY, new ShortKey(Keys.Y, false, false, false), true, true);
                EventOption apl = new EventOption(ad.ajm.vzc(), ad.ajm.vzd(), new ShortKey(Keys.A, false, false, false), true, true);
                EventOption apl2 = new EventOption(ad.ajm.vze(), ad.ajm.vzf(), new ShortKey(Keys.A, false, false, false), true, true);
                EventOption def = new EventOption(ad.ajm.vzg(), ad.ajm.vzh(), null, true, true);
                EventOption undo = new EventOption(ad.ajm.hbr(), LTF.Undo, new ShortKey(Keys.Back, false, false, false), true, true);

                GetPoint.LastPoint = p1;



                // prev and GetPoint.LastPoint move to the last seeded point, so a continued edit
                // snaps to and orients from where the old polyline stopped.
                Point3D prev = new Point3D(p1.X, p1.Y, p1.Z);
                if (pts.Count > 0) {
                    GetPoint.LastPoint = pts[pts.Count - 1];
                    prev = new Point3D(pts[pts.Count - 1].X, pts[pts.Count - 1].Y, pts[pts.Count - 1].Z);
                }

                // Vertical plane
                Plane o = null;
                // The starting plane is vertical, through prev and toward p2; with no target it is
                // the XZ-facing plane through prev.
                if (p2 != null) {
                    o = CreateVPlane(prev, p2);
                    if (first) { p2 = null; }

                } else {

                    o = new Plane(prev, new Vector3D(0, 1, 0));
                }


                BevAPI.SetSketchPlane(o);
                BevAPI.Invalidate();
                // p1 is seeded only when pnts gave nothing, so pts is never empty inside the loop;
                // undo is offered only above one point, which keeps it that way.
                if (pts.Count <= 0) { pts.Add(p1); }

                List<EventOption> list;

                while (true) {

                    // The option list is rebuilt on every pass because it depends on the point
                    // count. apl appears only for the first point of a move that follows a
                    // toolpath, apl2 once a point exists and a target is kept, and undo once there
                    // is more than one point.
                    list = BevAPI.ConvertToList(s, h, hr, l, v, rx, ry, def);
                    if ((pts.Count == 1) && idx > 0) {
                        list = BevAPI.ConvertToList(s, h, hr, l, v, rx, ry, apl, def);
                    } else if ((pts.Count > 1) && (p2 != null)) {
                        list = BevAPI.ConvertToList(s, h, hr, l, v, rx, ry, apl2, def);
                    }
                    if (pts.Count > 1) {
                        list.Add(undo);
                    }



                    // The preview shows the distance from the last point and the polyline so far.
                    // With a target it also draws a dotted red line from the cursor to p2 and a
                    // purple line from the last point to p2.
                    Point3D tmp = BevAPI.GetPoint(LTF.SpecifyPoint, out opt, pts[pts.Count - 1], (Point2D p, Point3D t) => {
                        double dist = pts[pts.Count - 1].DistanceTo(t);
                        BevAPI.MainForm.SetInfo(DALVEREX.DORROTRA.Format.DistToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, dist, false, true), Color.Black);

                        LinearPath tmp2 = new LinearPath(pts);

                        BevAPI.Viewport.Draw(tmp2, 2, Color.Purple, false);

                        if (p2 != null) {
                            Line l2 = new Line(t, p2);
                            BevAPI.Viewport.DrawDottedLine(l2, 1, Color.Red);
                            Line l3 = new Line(tmp2.EndPoint, p2);
                            BevAPI.Viewport.Draw(l3, 1, Color.Purple, false);
                        }
                    }, list, GetPointAccept.Ends, true, ad.ajm.dkb());

                    // A null point means the user chose an option instead of a point.
                    if (tmp == null) {
                        // undo is matched by reference, the other options by id.
                        if (opt == undo) {
                            pts.RemoveAt(pts.Count - 1);
                        } else if (opt == def) {
                            BevAPI.SetSketchPlane(null);
                            BevAPI.Invalidate();
                        } else if (opt.id == apl.id) {
                            // lift along custom defined Z axis
                            Plane z = (Plane)ents[idx - 1].Settings.Leads.LeadoutPlane.Clone();
                            z.TransformBy(ents[idx - 1].Transformation);

                            Vector3D dir = new Vector3D(p1, p1 + z.AxisZ);
                            dir.Normalize();
                            HeightAlongAxis hz = new HeightAlongAxis(LTF.SpecifyHeight, p1, z.AxisZ,
                                (double height) => {
                                    LinearPath tmp2 = new LinearPath(pts);
                                    BevAPI.Viewport.Draw(tmp2, 2, Color.Purple, false);

                                    if (p2 != null) {
                                        Line l2 = new Line(p1 + dir * height, p2);
                                        BevAPI.Viewport.DrawDottedLine(l2, 1, Color.Red);
                                        Line l3 = new Line(tmp2.EndPoint, p2);
                                        BevAPI.Viewport.Draw(l3, 1, Color.Purple, false);
                                    }
                                });

                            try {
                                hz.Run();
                                pts.Add(p1 + dir * hz.SelectedHeight);
                                continue;
                            } catch {

                            }
                        } else if (opt.id == apl2.id) {
                            // lift along custom defined Z axis
                            Plane z = (Plane)ents[idx].Settings.Leads.LeadinPlane.Clone();
                            z.TransformBy(ents[idx].Transformation);

                            Vector3D dir = new Vector3D(p2, p2 + z.AxisZ);
                            dir.Normalize();
                            HeightAlongAxis hz = new HeightAlongAxis(LTF.SpecifyHeight, p2, z.AxisZ,
                                (double height) => {
                                    LinearPath tmp2 = new LinearPath(pts);
                                    BevAPI.Viewport.Draw(tmp2, 2, Color.Purple, false);


                                    Point3D p33 = p2 + dir * height;

                                    Line l3 = new Line(tmp2.EndPoint, p33);
                                    BevAPI.Viewport.Draw(l3, 1, Color.Purple, false);
                                });

                            try {
                                hz.Run();
                                pts.Add(p2 + dir * hz.SelectedHeight);
                                break;
                            } catch {
                            }
                        } else if (opt.id == s.id) {
                            // Plane chosen by the user in the model.
                            o = BevAPI.SelectPlane(false);
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == h.id) {
                            // CreateHPlane ignores p2, so both branches give a horizontal plane
                            // through the last point.
                            Point3D pn = (Point3D)pts[pts.Count - 1].Clone();
                            if (p2 != null) {
                                o = CreateHPlane(pn, p2);
                            } else {
                                o = new Plane(pn, new Vector3D(0, 0, 1));
                            }
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == hr.id) {
                            // Plane through the last point and p2 that tilts along the segment but
                            // is level across it; horizontal when there is no target.
                            Point3D pn = (Point3D)pts[pts.Count - 1].Clone();
                            if (p2 != null) {
                                o = CreateHRPlane(pn, p2);
                            } else {
                                o = new Plane(pn, new Vector3D(0, 0, 1));
                            }
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == l.id) {
                            // Horizontal plane through the last point's XY at the machine's
                            // ZMaxMovement.
                            double zmax = BevAPI.ZMaxMovement;
                            Point3D pn = (Point3D)pts[pts.Count - 1].Clone();
                            pn.Z = zmax;
                            o = new Plane(pn, new Vector3D(0, 0, 1));
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == v.id) {
                            // Vertical plane through the last point, aimed at p2 when there is
                            // one.
                            Point3D pn = (Point3D)pts[pts.Count - 1].Clone();
                            if (p2 != null) {
                                o = CreateVPlane(pn, p2);
                            } else {
                                o = new Plane(pn, new Vector3D(0, 1, 0));
                            }
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == rx.id) {
                            // The default option clears the sketch plane but keeps o, so this
                            // rotates the last plane set.
                            o.Origin = (Point3D)pts[pts.Count - 1].Clone();
                            o.Rotate((90 * Math.PI) / 180, o.AxisX, o.Origin);
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else if (opt.id == ry.id) {
                            o.Origin = (Point3D)pts[pts.Count - 1].Clone();
                            o.Rotate((90 * Math.PI) / 180, o.AxisY, o.Origin);
                            BevAPI.SetSketchPlane(o);
                            BevAPI.Invalidate();
                        } else {
                            // Any other option ends picking and keeps the points so far.
                            break;
                        }

                    } else {
                        pts.Add(tmp);
                    }

                }

                // A single point means nothing was drawn, and callers treat an empty result as a
                // cancel.
                if (pts.Count <= 1) {
                    pts.Clear();
                } else if (p2 != null) {

                    // now add the original last point, so its not "lost"
                    pts.Add(p2);

                }

            } catch (BreakCommandException) {
                // Breaking off the command discards all points, so the caller restores the old
                // path.
                pts.Clear();
            } finally {
                // Restores the sketch plane saved before editing, on every exit from the method.
                BevAPI.Viewport.SketchPlane = oldp;
                BevAPI.SetSketchPlane(oldp);
            }

            return pts;
        }

        /// <summary>
        /// Horizontal plane through p1; p2 is not used.
        /// </summary>
        private Plane CreateHPlane(Point3D p1, Point3D p2) {
            return new Plane(p1, Plane.XY.AxisZ);
        }

        /// <summary>
        /// Returns the plane through p1, p2 and p1 + (p2 - p1) × Z, which contains the segment and
        /// is level across it. E.g. p1 (0,0,0) and p2 (10,0,5) give the cross (0,-10,0), so the
        /// plane rises along X and is flat along Y. For a vertical segment that cross is zero and
        /// the cross with X is used instead. If the plane still cannot be built, a horizontal plane
        /// through p1 is returned.
        /// </summary>
        private Plane CreateHRPlane(Point3D p1, Point3D p2) {
            // find the angle/axis z (perpendicular to xy planar vector)

            Vector3D v, axisZ, axisX, axisY, res, res2;
            v = new Vector3D(p1, p2);
            axisZ = new Vector3D(0, 0, 1);
            axisY = new Vector3D(0, 1, 0);
            axisX = new Vector3D(1, 0, 0);

            res = Vector3D.Cross(v, axisZ);
            res2 = Vector3D.Cross(v, axisY);
            res2 = Vector3D.Cross(v, axisX);

            if (res.Length > 1e-6) {
                res2 = res;
            }


            Point3D p3 = p1 + res2;
            try {
                Plane r = new Plane(p1, p2, p3);

                if (r != null && r.AxisZ.Length > 0) {
                    return r;
                } else {
                    return new Plane(p1, Plane.XY.AxisZ);
                }
            } catch {
                return new Plane(p1, Plane.XY.AxisZ);
            }

        }

        /// <summary>
        /// Builds a plane through p1 whose normal is the segment p1-p2 crossed with the Y axis of a
        /// plane facing along Plane.YZ's normal. If that construction throws, the YZ-facing plane
        /// through p1 is returned.
        /// </summary>
        private Plane CreateVPlane(Point3D p1, Point3D p2) {
            Plane res = new Plane(p1, Plane.YZ.AxisZ);
            Vector3D v = Vector3D.Cross(new Vector3D(p1, p2), res.AxisY);


            try {
                res = new Plane(p1, v);

            } catch {
                res = new Plane(p1, Plane.YZ.AxisZ);
            }


            return res;
        }

        /// <summary>
        /// Edits the end move. When no end path exists yet, one is built from the last lead-out
        /// plus any stored EndRapid vertices, with the lead-out repeated when there are none, and a
        /// -1 height slot is appended. The end path is then redrawn through EditRapid with no
        /// target. Its stops are cleared only when the edit returns points; an empty result puts
        /// the old path back.
        /// </summary>
        private void button6_Click(object sender, EventArgs e) {
            lastdef = false;
            Visible = false;
            try {

                LinearPath path;
                Bev5xViewport vp2;
                int idx;


                if (paths.Count <= entcnt) {
                    // add an end rapid for editing
                    List<Point3D> pls = new List<Point3D>();
                    pls.Add(ents[ents.Count - 1].LeadoutPos()); // force snapping to the point as a start

                    if (rapid.EndRapid != null) {
                        foreach (Point3D p in rapid.EndRapid.Vertices) {
                            pls.Add(new Point3D(p.X, p.Y, p.Z));
                        }

                    }
                    if (pls.Count == 1) {
                        // empty end

                        pls.Add(ents[ents.Count - 1].LeadoutPos()); // start and end are the same so they update together
                    }


                    path = new LinearPath(pls);
                    paths.Add(path);
                    path.LineWeightMethod = colorMethodType.byEntity;
                    path.LineWeight = 3;

                    BevAPI.Viewport.Add(path, Color.Purple, false);


                    //reset the info, so errant info doesn't get drawn if any affected rapids
                    rapidinfo.Add(-1);

                }

                // After the block above, the last path is the end move in both cases.
                path = paths[paths.Count - 1];

                vp2 = BevAPI.Viewport;
                idx = paths.IndexOf(path);

                vp2.Remove(path);
                vp2.Invalidate();

                List<Point3D> tmp = new List<Point3D>();


                if ((idx == paths.Count - 1) && (idx >= entcnt)) {
                    tmp = EditRapid(path.StartPoint, null, false, idx, PtsForUndo(path, idx));
                } else {
                    tmp = EditRapid(path.StartPoint, path.EndPoint, false, idx, PtsForUndo(path, idx));
                }

                if (tmp.Count == 0) {
                    vp2.Add(path, Color.Purple, false);
                } else {
                    path = new LinearPath(tmp);
                    paths[idx] = path;
                    ClearStops(idx);

                    lastdef = false;
                    path.LineWeightMethod = colorMethodType.byEntity;
                    path.LineWeight = 3;
                    vp2.Add(path, Color.Purple, false);

                }

                vp2.Invalidate();
            } catch {
                //swallow
            } finally {
                Visible = true;
            }
        }

        /// <summary>
        /// Removes only the end move: paths beyond entcnt are dropped, never toolpath moves, so OK
        /// then leaves EndRapid null. The move's stops and rapidinfo slots stay in place.
        /// </summary>
        private void button7_Click(object sender, EventArgs e) {
            lastdef = false;

            // remove last rapid path 
            if (paths.Count > entcnt) {
                BevAPI.Viewport.Remove(paths[paths.Count - 1]);
                paths.RemoveAt(paths.Count - 1);

                BevAPI.Viewport.Invalidate();
            }
        }

        /// <summary>
        /// Resets picked moves to straight moves at ZMaxMovement with no approach or retract: up
        /// from the lead-out, across, and down to the lead-in. The first move only descends, the
        /// end move only climbs, and the others get four points taken from the toolpaths' current
        /// lead positions. rapidinfo is set to that height for every move but the end move, and the
        /// move's stops are cleared. The loop ends when nothing is picked.
        /// </summary>
        private void button8_Click(object sender, EventArgs e) {
            lastdef = false;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double z = BevAPI.ZMaxMovement;
            Visible = false;
            try {
                Bev5xViewport vp = BevAPI.Viewport;
                while (true) {
                    // NOTE: because we reverses, then expect "start" and "end" weirdness 
                    // this may need to change for servo, but tests fine on linear                

                    List<ICurve> paths2 = new List<ICurve>();
                    foreach (LinearPath lp in paths) { paths2.Add(lp); }
                    EventOption opt;
                    Point3D p;

                    LinearPath path = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, paths2, out opt, out p);
                    if (path == null) { break; }

                    int idx = paths.IndexOf(path);


                    vp.Remove(path);
                    vp.Invalidate();

                    List<Point3D> tmp = new List<Point3D>();

                    if ((idx == paths.Count - 1) && (idx >= entcnt)) {

                        Point3D end = ents[idx - 1].LeadoutPos();
                        tmp.Add(new Point3D(end.X, end.Y, end.Z));

                        tmp.Add(new Point3D(end.X, end.Y, z));
                    } else if (idx == 0) {
                        rapidinfo[idx] = z;
                        Point3D end = ents[idx].LeadinPos();
                        tmp.Add(new Point3D(end.X, end.Y, z));
                        tmp.Add(new Point3D(end.X, end.Y, end.Z));


                    } else {                        
                        rapidinfo[idx] = z;
                        Point3D end = ents[idx - 1].LeadoutPos();
                        Point3D end2 = ents[idx].LeadinPos();
                        
                        tmp.Add(new Point3D(end.X, end.Y, end.Z));
                        tmp.Add(new Point3D(end.X, end.Y, z));
                        tmp.Add(new Point3D(end2.X, end2.Y, z));
                        tmp.Add(new Point3D(end2.X, end2.Y, end2.Z));
                    }


                    path = new LinearPath(tmp);
                    paths[idx] = path;
                    ClearStops(idx);

                    lastdef = false;
                    path.LineWeightMethod = colorMethodType.byEntity;
                    path.LineWeight = 3;
                    vp.Add(path, Color.Purple, false);                    

                    vp.Invalidate();
                }
            } catch {

            } finally {
                Visible = true;
            }
        }

        /// <summary>
        /// Rebuilds every move at ZMaxMovement with zero-length approach and retract vectors and
        /// resets AppRetDistance to 0. The old paths leave the viewport and paths is emptied before
        /// Standard(z) appends the new ones; rapid.EndRapid is cleared on the shared object at
        /// once.
        /// </summary>
        private void button9_Click(object sender, EventArgs e) {
            if (rapid == null) { return; }

            foreach (LinearPath path in paths) {
                BevAPI.Viewport.Remove(path);
            }
            paths.Clear();
            ClearStops();
            rapid.EndRapid = null;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double z = BevAPI.ZMaxMovement;

            lastdef = false;

            lastdef = true;
            AppRetDistance.Value = 0;

            // appret is overwritten, so later single-move rebuilds in button11 keep these zero
            // vectors for the side they don't recompute.
            for (int i = 0; i < appret.Count; i++) {
                appret[i].First = ents[i].ApproachVector(0);
                appret[i].Second = ents[i].RetractVector(0);
            }


            Standard(z);

           

            foreach (LinearPath lp in paths) {
                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Rebuilds every move with Lift at Offset above the toolpath ends, after emptying paths
        /// and clearing all stops and the shared EndRapid.
        /// </summary>
        private void button10_Click(object sender, EventArgs e) {
            if (rapid == null) { return; }

            foreach (LinearPath path in paths) {
                BevAPI.Viewport.Remove(path);
            }
            paths.Clear();
            ClearStops();
            rapid.EndRapid = null;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            lastdef = false;
            Lift(Offset.Value);

            // Lifted moves, and the heights OK stores for them, may not exceed the machine's
            // maximum height.
            for (int i = 0; i < rapidinfo.Count; i++) rapidinfo[i] = Math.Min(rapidinfo[i], mac.ZMaxMovement);
            foreach (LinearPath lp in paths) {
                for (int i = 0; i < lp.Vertices.Length; i++) {
                    // E.g. with ZMaxMovement 100, a vertex at 120 drops to 100 and keeps its X and
                    // Y.
                    if (lp.Vertices[i].Z > mac.ZMaxMovement) {
                        lp.Vertices[i].Z = mac.ZMaxMovement;
                    }
                }



                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Rebuilds every move at its own stored height with Standard(), after recomputing every
        /// approach/retract pair at the AppRetDistance length. Heights still negative are resolved
        /// by Standard from the toolpath defaults.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            if (rapid == null) { return; }

            foreach (LinearPath path in paths) {
                BevAPI.Viewport.Remove(path);
            }
            paths.Clear();
            ClearStops();
            rapid.EndRapid = null;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            lastdef = false;

            lastdef = true;
            for (int i = 0; i < appret.Count; i++) {
                appret[i].First = ents[i].ApproachVector(AppRetDistance.Value);
                appret[i].Second = ents[i].RetractVector(AppRetDistance.Value);
            }
            Standard();

            foreach (LinearPath lp in paths) {
                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Changes the approach or retract on single fixed-height moves. Each move with rapidinfo
        /// &gt;= 0 is split into its retract and approach halves, and the user picks halves until
        /// none is picked or all are used. The move is then rebuilt with the picked half's vector
        /// recomputed at AppRetDistance and the other vector kept from appret. Moves drawn as
        /// polylines are not offered, and each rebuild clears that move's stops.
        /// </summary>
        private void button11_Click(object sender, EventArgs e) {
            Visible = false;
            try {
                List<ICurve> paths2 = new List<ICurve>();
                Dictionary<ICurve, int> cta = new Dictionary<ICurve, int>();
                Dictionary<ICurve, int> ctr = new Dictionary<ICurve, int>();

                for (int i = 0; i < paths.Count; i++) {
                    if (rapidinfo[i] >= 0) {
                        LinearPath a, r;

                        // SplitPath returns separate copies; cta and ctr map each copy back to its
                        // move index.
                        SplitPath(paths[i], out a, out r);
                        paths2.Add(a);
                        cta[a] = i;
                        // A move that is not 4 or 6 vertices long, such as the first or the end
                        // move, yields a whole-path approach half and no retract half.
                        if (r != null) {
                            paths2.Add(r);
                            ctr[r] = i;
                        }
                    }
                }

                while (paths2.Count > 0) {
                    EventOption opt;
                    Point3D p;

                    ICurve path = BevAPI.SelectICurve(LTF.Select, paths2, out opt, out p);
                    if (path == null) { break; }

                    if (cta.ContainsKey(path)) {
                        int idx = cta[path];
                        // The first move has only an approach side, rebuilt from its current end
                        // point, the lead-in.
                        if (idx == 0) {
                            appret[idx].First = ents[idx].ApproachVector(AppRetDistance.Value);
                            BevAPI.Viewport.Remove(paths[idx]);
                            paths[idx] = CreateRapidAR(null, paths[idx].EndPoint, rapidinfo[idx], null, appret[idx].First);
                            ClearStops(idx);
                            paths[idx].LineWeightMethod = colorMethodType.byEntity;
                            paths[idx].LineWeight = 3;
                            BevAPI.Viewport.Add(paths[idx], Color.Purple, false);
                            paths2.Remove(path);
                        } else if (idx > 0) {
                            // An index at or beyond appret.Count can only be the end move, whose
                            // single half is a retract from the last lead-out.
                            if (idx >= appret.Count) {

                                appret[idx - 1].Second = ents[idx - 1].RetractVector(AppRetDistance.Value);
                                BevAPI.Viewport.Remove(paths[idx]);
                                paths[idx] = CreateRapidAR(ents[ents.Count - 1].LeadoutPos(), null, rapidinfo[idx], appret[ents.Count - 1].Second, null);
                                ClearStops(idx);
                                paths[idx].LineWeightMethod = colorMethodType.byEntity;
                                paths[idx].LineWeight = 3;
                                BevAPI.Viewport.Add(paths[idx], Color.Purple, false);
                                paths2.Remove(path);
                            } else {
                                appret[idx].First = ents[idx].ApproachVector(AppRetDistance.Value);
                                BevAPI.Viewport.Remove(paths[idx]);
                                // A CreateRapidAR path starts at the original lead-out and ends at
                                // the original lead-in, so the move can be rebuilt in place from
                                // its own ends.
                                paths[idx] = CreateRapidAR(paths[idx].StartPoint, paths[idx].EndPoint, rapidinfo[idx], appret[idx - 1].Second, appret[idx].First);
                                ClearStops(idx);
                                paths[idx].LineWeightMethod = colorMethodType.byEntity;
                                paths[idx].LineWeight = 3;
                                BevAPI.Viewport.Add(paths[idx], Color.Purple, false);
                                paths2.Remove(path);
                            }
                        }
                    } else if (ctr.ContainsKey(path)) {
                        int idx = ctr[path];

                        // For a retract half the previous toolpath's retract vector is recomputed
                        // and the approach vector is kept.
                        appret[idx - 1].Second = ents[idx - 1].RetractVector(AppRetDistance.Value);
                        BevAPI.Viewport.Remove(paths[idx]);
                        paths[idx] = CreateRapidAR(paths[idx].StartPoint, paths[idx].EndPoint, rapidinfo[idx], appret[idx - 1].Second, appret[idx].First);
                        ClearStops(idx);
                        paths[idx].LineWeightMethod = colorMethodType.byEntity;
                        paths[idx].LineWeight = 3;
                        BevAPI.Viewport.Add(paths[idx], Color.Purple, false);
                        paths2.Remove(path);

                    }

                    BevAPI.Invalidate();
                }

            } catch {
                //swallow
            } finally {
                Visible = true;
            }
        }


        /// <summary>
        /// Splits a generated up-over-down move at its middle. 4 vertices give two pairs (rise,
        /// descend) and 6 give two triples, matching CreateRapidAR with zero or non-zero vectors.
        /// Any other count, such as 5 when only one vector is non-zero, returns a clone of the
        /// whole path as a and null as r. All points are cloned, so changing the halves leaves lp
        /// untouched.
        /// </summary>
        private void SplitPath(LinearPath lp, out LinearPath a, out LinearPath r) {
            if (lp.Vertices.Length == 4) {
                List<Point3D> pts = new List<Point3D>(); // r
                pts.Add((Point3D)lp.Vertices[0].Clone());
                pts.Add((Point3D)lp.Vertices[1].Clone());
                r = new LinearPath(pts);

                pts = new List<Point3D>(); // a
                pts.Add((Point3D)lp.Vertices[2].Clone());
                pts.Add((Point3D)lp.Vertices[3].Clone());
                a = new LinearPath(pts);
            } else if (lp.Vertices.Length == 6) {
                List<Point3D> pts = new List<Point3D>(); // r
                pts.Add((Point3D)lp.Vertices[0].Clone());
                pts.Add((Point3D)lp.Vertices[1].Clone());
                pts.Add((Point3D)lp.Vertices[2].Clone());
                r = new LinearPath(pts);

                pts = new List<Point3D>(); // a
                pts.Add((Point3D)lp.Vertices[3].Clone());
                pts.Add((Point3D)lp.Vertices[4].Clone());
                pts.Add((Point3D)lp.Vertices[5].Clone());
                a = new LinearPath(pts);
            } else {
                r = null;
                a = (LinearPath)lp.Clone();
            }
        }

        /// <summary>
        /// Rebuilds every move with Holder, routing moves along the part outline offset by 100, 10
        /// above the toolpath ends. It adds no end move, so OK then leaves EndRapid null.
        /// </summary>
        private void button12_Click(object sender, EventArgs e) {
            if (rapid == null) { return; }

            foreach (LinearPath path in paths) {
                BevAPI.Viewport.Remove(path);
            }
            paths.Clear();
            ClearStops();
            rapid.EndRapid = null;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double z = BevAPI.ZMaxMovement;

            lastdef = false;
            Holder(10, 100);

            foreach (LinearPath lp in paths) {
                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            BevAPI.Invalidate();


        }

        /// <summary>
        /// Takes reg[0] of the normalized 2D part region, offsets it by off with round gaps and
        /// routes each move along it. The first move starts on the outline point nearest the first
        /// lead-in, at that lead-in's Z + z, and drops onto the lead-in. Each later move rises z
        /// above its lead-out, follows the shorter outline piece between the points nearest both
        /// ends, then drops. Every height is set to -1, so OK stores the routes as polylines.
        /// </summary>
        private void Holder(double z, double off) {
            Region2d reg = CommandCreatePart.Create2DPart(true);
            reg.Normalize();
            Poly2d p = reg[0]; 
            p = p.OffsetUnion(off, OffsetGapType.Circle, 0)[0];  // outer boundary offset

            List<Point3D> pts = rapid.Positions();
            int j = 0;
            for (int i = 0; i < pts.Count - 1; i += 2) {
                if (i == 0) {                    
                    Point3D p1 = (Point3D)pts[i].Clone();
                    Point2d pp = p.ClosestPoint(new Point2d(p1.X, p1.Y));

                    rapidinfo[j] = -1;

                    List<Point3D> pts2 = new List<Point3D>();
                    pts2.Add(new Point3D(pp.X, pp.Y, p1.Z + z));
                    pts2.Add(new Point3D(p1.X, p1.Y, p1.Z + z));
                    pts2.Add(p1);

                    paths.Add(new LinearPath(pts2));                    

                } else {
                    Point3D p1 = (Point3D)pts[i - 1].Clone();
                    Point3D p2 = (Point3D)pts[i].Clone();
                    Point2d pp1 = p.ClosestPoint(new Point2d(p1.X, p1.Y));
                    Point2d pp2 = p.ClosestPoint(new Point2d(p2.X, p2.Y));

                    // Splitting at the two nearest points gives the two ways round the outline,
                    // and the shorter one is taken.
                    List<Poly2d> split = p.Split(pp1, pp2); 

                    Poly2d pt = split[0].Length < split[1].Length ? split[0] : split[1];
                    pt = pt.Flatten(0.1, FlattenMode.Chord);
                    // The pieces follow the outline's own direction, so the one chosen may run
                    // from pp2 to pp1: it is turned to run from p1's end to p2's.
                    if (pt.Points[0].Distance(pp1) > pt.Points[pt.Points.Count - 1].Distance(pp1)) pt.Reverse();
                    rapidinfo[j] = -1;

                    List<Point3D> pts2 = new List<Point3D>();
                    pts2.Add(p1);
                    pts2.Add(new Point3D(p1.X, p1.Y, p1.Z + z));
                    foreach(PolyPoint2d pl in pt.Points) {
                        // Each outline point's Z is interpolated between the two raised heights by
                        // that point's Param on the piece.
                        double pmm = pt.Param(pl);
                        double nz = Calc.Interpolate(p1.Z + z, p2.Z + z, pmm);
                        pts2.Add(new Point3D(pl.X, pl.Y, nz));
                    }

                    pts2.Add(new Point3D(p2.X, p2.Y, p2.Z + z));
                    pts2.Add(p2);
                    paths.Add(new LinearPath(pts2));

                }                
                j++;
            }
        }

        /// <summary>
        /// Lets the user pick a move, then the vertex on it nearest the mouse ray, and edit a stop
        /// there through StopForm. A new stop starts from the name and conditional flag in user
        /// settings; an existing one starts from its own values. cmd 1 makes the stop active and
        /// cmd 2 inactive, and any other result leaves it as it is. A newly created entry stays in
        /// stops either way.
        /// </summary>
        private void StopBtn_Click(object sender, EventArgs e) {

            bool add = false;
            string name = ad.ajm.vnr();
            
            using (UserConfig uc = new UserConfig(ad.ajm.vzi(), false, false)) {
                add = uc.Bool(ad.ajm.vzj(), false);
                // name is replaced from settings only when it equals ad.ajm.dkb(); a result still
                // equal to dkb falls back to vnr below.
                if (name == ad.ajm.dkb()) { name = uc.String(ad.ajm.grx(), ad.ajm.dkb()); }
            }

            if (name == ad.ajm.dkb()) { name = ad.ajm.vnr(); }


            Visible = false;

            try {
                Bev5xViewport vp = BevAPI.Viewport;

                List<ICurve> paths2 = new List<ICurve>();
                foreach (LinearPath lp in paths) { paths2.Add(lp); }
                EventOption opt;
                Point3D p;

                LinearPath path = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, paths2, out opt, out p);
                if (path == null) { return; }

                int idx = paths.IndexOf(path);

                int cidx = -1;

                // end is exclusive. The first move excludes its last vertex (the lead-in), the
                // last path its first vertex, and any other move both ends, so stops land on inner
                // vertices. E.g. a 4-vertex middle move offers vertices 1 and 2.
                int start = 0, end = paths[idx].Vertices.Length;

               


                if (idx == 0) {
                    int tmp = end;
                    end = tmp - 1;
                } else if (idx == paths.Count - 1) {
                    int tmp = start;
                    start = tmp + 1;
                } else {
                    int tmp = start;
                    start = tmp + 1;

                    tmp = end;
                    end = tmp - 1;
                }

                // On each mouse update the callback resets cidx to the candidate vertex nearest
                // the camera ray and draws a red line and a cross to it. cidx keeps the last value
                // after Run returns.
                TrackPos vpf3 = new TrackPos(LTF.Stop, () => {

                    double dist = double.MaxValue;
                    cidx = -1;

                    for (int i = start; i < end; i++) {
                        Segment3D seg = BevAPI.GetCamRay(vp.currentMousePos);

                        double dt = BevAPI.DistanceLinePoint(seg.P0, seg.P1, paths[idx].Vertices[i]);
                        if (dt < dist) {
                            dist = dt;
                            cidx = i;
                        }
                    }

                    Point2D p2 = new Point2D(vp.currentMousePos.X, vp.Height - vp.currentMousePos.Y);

                    vp.RenderContext.SetColorWireframe(Color.Red);
                    vp.RenderContext.DrawLine(p2, vp.WorldToScreen(paths[idx].Vertices[cidx]));

                    vp.DrawCross(vp.WorldToScreen(paths[idx].Vertices[cidx]), 20);

                });

                vpf3.Run();


                if (cidx >= 0) {
                    if (!stops[idx].ContainsKey(cidx)) {
                        stops[idx][cidx] = new RapidInfo();
                    } else {
                        name = stops[idx][cidx].Name;
                        add = stops[idx][cidx].Conditional;
                    }
                    int cmd;
                    // The fourth argument tells the editor whether the stop is currently inactive.
                    StopForm.EditStop(ref name, ref add, paths[idx].Vertices[cidx], !stops[idx][cidx].Active, out cmd);

                    if (cmd == 1) {
                        stops[idx][cidx].Set(true, name, add);
                    } else if (cmd == 2){
                        stops[idx][cidx].Set(false, name, add);
                    }

                    DrawStops();
                }

            } catch {
                //swallow
            } finally {
                Visible = true;
            }

        }

        /// <summary>
        /// Replaces every dictionary instead of removing entries, so stops keeps its length and
        /// stays aligned with paths.
        /// </summary>
        private void ClearStops() {
            for (int i = 0; i < stops.Count; i++) {
                stops[i] = new Dictionary<int, RapidInfo>();
            }
            DrawStops();
        }

        /// <summary>
        /// Clears one move's stops and redraws all marks.
        /// </summary>
        private void ClearStops(int idx) {
            stops[idx] = new Dictionary<int, RapidInfo>();
            DrawStops();
        }

        /// <summary>
        /// Saves MaxZ to the machine at once, so the value persists even if the form is cancelled.
        /// </summary>
        private void MaxZ_Validated(object sender, EventArgs e) {
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);
            mac.ZMaxMovement5x = MaxZ.Value;
            mac.Save();
        }

        /// <summary>
        /// Rebuilds every move as a straight move with NoZRapids at the NoZ distance, after
        /// clearing paths, stops and the shared EndRapid.
        /// </summary>
        private void button14_Click(object sender, EventArgs e) {
            if (rapid == null) { return; }

            foreach (LinearPath path in paths) {
                BevAPI.Viewport.Remove(path);
            }
            paths.Clear();
            ClearStops();
            rapid.EndRapid = null;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            lastdef = false;
            
            NoZRapids(NoZ.Value); // linedist

            foreach (LinearPath lp in paths) {

                lp.LineWeightMethod = colorMethodType.byEntity;
                lp.LineWeight = 3;
            }

            foreach (LinearPath lp in paths) {
                BevAPI.Viewport.Add(lp, Color.Purple, false);
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Same pair walk as Standard, but each move runs straight from the lead-out through the
        /// retract point to the approach point and the lead-in, using appretnoz directions scaled
        /// to dist. Every height is set to -1, so OK stores these moves as polylines. The end move
        /// has only its retract step.
        /// </summary>
        private void NoZRapids(double dist) {
            List<Point3D> pts = rapid.Positions(); // all single linear as pt pairs

            int j = 0;
            for (int i = 0; i < pts.Count - 1; i += 2) {

                if (i == 0) {
                    
                    paths.Add(CreateRapidARNoZ(null, pts[i], null, appretnoz[j].First, dist));
                    rapidinfo[j] = -1;

                } else {
                    Point3D p1 = pts[i - 1];
                    Point3D p2 = pts[i];
                    paths.Add(CreateRapidARNoZ(p1, p2, appretnoz[j - 1].Second, appretnoz[j].First, dist));
                    rapidinfo[j] = -1;
                }
                j++;
            }

            rapidinfo[j] = -1;
            paths.Add(CreateRapidARNoZ(ents[ents.Count - 1].LeadoutPos(), null, appretnoz[ents.Count - 1].Second, null, dist));
        }

        /// <summary>
        /// Single-move version of button14. Each picked move is rebuilt from the toolpaths' current
        /// lead positions with NoZ as the distance, and its stops are cleared. The loop ends when
        /// nothing is picked, and exceptions are ignored.
        /// </summary>
        private void button13_Click(object sender, EventArgs e) {
            double dist = NoZ.Value;
            lastdef = false;
            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Visible = false;
            try {
                Bev5xViewport vp = BevAPI.Viewport;
                while (true) {
                    // NOTE: because we reverses, then expect "start" and "end" weirdness 
                    // this may need to change for servo, but tests fine on linear                

                    List<ICurve> paths2 = new List<ICurve>();
                    foreach (LinearPath lp in paths) { paths2.Add(lp); }
                    EventOption opt;
                    Point3D p;

                    LinearPath path = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, paths2, out opt, out p);
                    if (path == null) { break; }

                    int idx = paths.IndexOf(path);


                    vp.Remove(path);
                    vp.Invalidate();

                    List<Point3D> tmp = new List<Point3D>();

                    if ((idx == paths.Count - 1) && (idx >= entcnt)) {
                        // last one

                        Point3D end = ents[idx - 1].LeadoutPos();

                        paths[idx] = CreateRapidARNoZ(end, null, appretnoz[idx - 1].Second, null, dist);
                    } else if (idx == 0) {                        
                        rapidinfo[idx] = -1;
                        Point3D end = ents[idx].LeadinPos();

                        paths[idx] = CreateRapidARNoZ(null, end, null, appretnoz[idx].First, dist);


                    } else {
                        rapidinfo[idx] = -1;
                        Point3D end = ents[idx - 1].LeadoutPos();
                        Point3D end2 = ents[idx].LeadinPos();

                        paths[idx] = CreateRapidARNoZ(end, end2, appretnoz[idx - 1].Second, appretnoz[idx].First, dist);
                    }

                    ClearStops(idx);

                    lastdef = false;

                    path = paths[idx];

                    path.LineWeightMethod = colorMethodType.byEntity;
                    path.LineWeight = 3;
                    vp.Add(path, Color.Purple, false);


                    vp.Invalidate();
                }
            } catch {

            } finally {
                Visible = true;
            }
        }

        /// <summary>
        /// Sets or removes a tool direction at a vertex. After a move is picked, the user picks
        /// vertices repeatedly, with the same candidate range as StopBtn, and edits each direction
        /// with ModifyToolVector, starting from the stored one or straight down. A result tilted
        /// beyond the machine's HeadMaxTilt shows a message but is still stored; Remove clears the
        /// direction. The loop ends when the tracker returns an option or no vertex.
        /// </summary>
        private void button15_Click(object sender, EventArgs e) {
            Visible = false;
            try {
                Bev5xViewport vp = BevAPI.Viewport;

                List<ICurve> paths2 = new List<ICurve>();
                foreach (LinearPath lp in paths) { paths2.Add(lp); }
                EventOption opt;
                Point3D p;

                LinearPath path = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, paths2, out opt, out p);
                if (path == null) { return; }

                int idx = paths.IndexOf(path);

                int cidx = -1;

                int start = 0, end = paths[idx].Vertices.Length;




                if (idx == 0) {
                    int tmp = end;
                    end = tmp - 1;
                } else if (idx == paths.Count - 1) {
                    int tmp = start;
                    start = tmp + 1;
                } else {
                    int tmp = start;
                    start = tmp + 1;

                    tmp = end;
                    end = tmp - 1;
                }

                while (true) {
                    TrackPos vpf3 = new TrackPos(LTF.Direction, () => {
                        double dist = double.MaxValue;
                        cidx = -1;

                        for (int i = start; i < end; i++) {
                            Segment3D seg = BevAPI.GetCamRay(vp.currentMousePos);

                            double dt = BevAPI.DistanceLinePoint(seg.P0, seg.P1, paths[idx].Vertices[i]);
                            if (dt < dist) {
                                dist = dt;
                                cidx = i;
                            }
                        }

                        Point2D p2 = new Point2D(vp.currentMousePos.X, vp.Height - vp.currentMousePos.Y);

                        vp.RenderContext.SetColorWireframe(Color.Red);
                        vp.RenderContext.DrawLine(p2, vp.WorldToScreen(paths[idx].Vertices[cidx]));

                        vp.DrawCross(vp.WorldToScreen(paths[idx].Vertices[cidx]), 20);

                    });

                    vpf3.Run();

                    if (cidx >= 0 && vpf3.SelectedOption == null) {
                        Vector3d dir = new Vector3d(0,0,-1);
                        if (stops[idx].ContainsKey(cidx) && stops[idx][cidx].Direction != null) {
                            dir = new Vector3d(stops[idx][cidx].Direction);
                        }
                        Vector3D custom = new Vector3D(dir.x, dir.y, dir.z);
                        ModifyToolVector mtv = new ModifyToolVector(ad.ajm.dkb(), paths[idx].Vertices[cidx], custom, paths[idx].Vertices[cidx]);
                        mtv.Run();

                        // The entry is created even when nothing is changed, so the vertex then
                        // has a stops entry.
                        if (!stops[idx].ContainsKey(cidx)) {
                            stops[idx][cidx] = new RapidInfo();
                        }



                        if (mtv.ResDir != null) {
                            double tilt = GetTilt(mtv.ResDir);

                            Material2 mat;
                            Machine2 mac;

                            CamAPI.GetMatMacOrDefault(out mat, out mac);

                            if (tilt > mac.HeadMaxTilt) {
                                System.Windows.Forms.MessageBox.Show(ad.ajm.vzk());
                            }
                            stops[idx][cidx].Direction = new Vector3d(mtv.ResDir.X, mtv.ResDir.Y, mtv.ResDir.Z);
                        } else if (mtv.Remove) {
                            stops[idx][cidx].Set(null);
                        }

                        DrawStops();
                    } else {
                        break;
                    }
                }

            } catch {
                //swallow
            } finally {
                Visible = true;
            }
        }

        /// <summary>
        /// Angle in degrees between the direction and straight down: (0,0,-1) gives 0, (1,0,-1)
        /// gives 45 and (1,0,0) gives 90.
        /// </summary>
        private double GetTilt(Vector3D dir) {
            Vector3d toolDir = new Vector3d(dir.X, dir.Y, dir.Z);
            toolDir.Normalize();
            double angle = (180.0 / Math.PI) * (toolDir).Angle(-Vector3d.ZAxis);
            return angle;
        }

        /// <summary>
        /// Turns every stop off and resets its name and conditional flag; the entries stay in
        /// stops.
        /// </summary>
        private void button16_Click(object sender, EventArgs e) {
            groupBox1.Focus();
            for (int i = 0; i < stops.Count; i++) {
                foreach (KeyValuePair<int, RapidInfo> kv in stops[i]) {
                    kv.Value.Set(false, ad.ajm.dkb(), false);
                }
            }
            DrawStops();
        }

        /// <summary>
        /// Calls Set(null) on every entry, the same call button15 uses to remove a direction; the
        /// entries stay in stops.
        /// </summary>
        private void button17_Click(object sender, EventArgs e) {
            groupBox1.Focus();
            for (int i = 0; i < stops.Count; i++) {
                foreach (KeyValuePair<int, RapidInfo> kv in stops[i]) {
                    kv.Value.Set(null);
                }
            }
            DrawStops();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard designer dispose. The drawn paths are removed in FormClosing, not here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Height above the toolpath ends used by button10's Lift, restored on load and saved on
        /// close.
        /// </summary>
        UniEdit Offset;

        /// <summary>
        /// Designer layout. groupBox3 holds the whole-set builders (button9, button10, button12)
        /// with Offset and MaxZ, and groupBox4 the single-move tools (button2, button3, button6,
        /// button7, button8). groupBox1 holds the approach/retract tools, groupBox2 the stop tools,
        /// groupBox5 the straight-move tools with NoZ, and groupBox6 the direction tools. button4
        /// is the accept button and button5 the cancel button.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RapidsForm));
            this.Offset = new UniEdit();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.MaxZ = new DALVEREX.DORROTRA.UniEdit();
            this.button12 = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button10 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button11 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.AppRetDistance = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.StopBtn = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button16 = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.button13 = new System.Windows.Forms.Button();
            this.button14 = new System.Windows.Forms.Button();
            this.NoZ = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.button17 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // Offset
            // 
            this.Offset.DefaultColor = System.Drawing.Color.Blue;
            this.Offset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Offset.EditValue = 0D;
            resources.ApplyResources(this.Offset, "Offset");
            this.Offset.MinValue = 0D;
            this.Offset.MinValueEnabled = true;
            this.Offset.Name = "Offset";
            this.Offset.TextBackColor = System.Drawing.SystemColors.Window;
            this.Offset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Offset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button5
            // 
            this.button5.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button8
            // 
            resources.ApplyResources(this.button8, "button8");
            this.button8.Name = "button8";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // button7
            // 
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.MaxZ);
            this.groupBox3.Controls.Add(this.button12);
            this.groupBox3.Controls.Add(this.pictureBox2);
            this.groupBox3.Controls.Add(this.pictureBox1);
            this.groupBox3.Controls.Add(this.button10);
            this.groupBox3.Controls.Add(this.button9);
            this.groupBox3.Controls.Add(this.Offset);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // MaxZ
            // 
            this.MaxZ.DefaultColor = System.Drawing.Color.Blue;
            this.MaxZ.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.MaxZ.EditValue = 0D;
            resources.ApplyResources(this.MaxZ, "MaxZ");
            this.MaxZ.MinValue = 0D;
            this.MaxZ.MinValueEnabled = true;
            this.MaxZ.Name = "MaxZ";
            this.MaxZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.MaxZ.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.MaxZ.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.MaxZ.Validated += new System.EventHandler(this.MaxZ_Validated);
            // 
            // button12
            // 
            resources.ApplyResources(this.button12, "button12");
            this.button12.Name = "button12";
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new System.EventHandler(this.button12_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // button10
            // 
            resources.ApplyResources(this.button10, "button10");
            this.button10.Name = "button10";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // button9
            // 
            resources.ApplyResources(this.button9, "button9");
            this.button9.Name = "button9";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.button7);
            this.groupBox4.Controls.Add(this.button8);
            this.groupBox4.Controls.Add(this.button6);
            this.groupBox4.Controls.Add(this.pictureBox5);
            this.groupBox4.Controls.Add(this.pictureBox4);
            this.groupBox4.Controls.Add(this.pictureBox3);
            this.groupBox4.Controls.Add(this.button3);
            this.groupBox4.Controls.Add(this.button2);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // pictureBox5
            // 
            this.pictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // pictureBox4
            // 
            this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button11);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.AppRetDistance);
            this.groupBox1.Controls.Add(this.pictureBox6);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button11
            // 
            resources.ApplyResources(this.button11, "button11");
            this.button11.Name = "button11";
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button11_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // AppRetDistance
            // 
            this.AppRetDistance.DefaultColor = System.Drawing.Color.Blue;
            this.AppRetDistance.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.AppRetDistance.EditValue = 0D;
            resources.ApplyResources(this.AppRetDistance, "AppRetDistance");
            this.AppRetDistance.MinValue = 0D;
            this.AppRetDistance.MinValueEnabled = true;
            this.AppRetDistance.Name = "AppRetDistance";
            this.AppRetDistance.TextBackColor = System.Drawing.SystemColors.Window;
            this.AppRetDistance.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AppRetDistance.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // pictureBox6
            // 
            this.pictureBox6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox6, "pictureBox6");
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.TabStop = false;
            // 
            // StopBtn
            // 
            this.StopBtn.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Stop1;
            resources.ApplyResources(this.StopBtn, "StopBtn");
            this.StopBtn.Name = "StopBtn";
            this.StopBtn.UseVisualStyleBackColor = true;
            this.StopBtn.Click += new System.EventHandler(this.StopBtn_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button16);
            this.groupBox2.Controls.Add(this.StopBtn);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // button16
            // 
            this.button16.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.button16, "button16");
            this.button16.Image = global::DALVEREX.DORROTRA.StdBtnIcons.RemoveAll;
            this.button16.Name = "button16";
            this.button16.UseVisualStyleBackColor = true;
            this.button16.Click += new System.EventHandler(this.button16_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.button13);
            this.groupBox5.Controls.Add(this.button14);
            this.groupBox5.Controls.Add(this.NoZ);
            this.groupBox5.Controls.Add(this.pictureBox7);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // button13
            // 
            resources.ApplyResources(this.button13, "button13");
            this.button13.Name = "button13";
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new System.EventHandler(this.button13_Click);
            // 
            // button14
            // 
            resources.ApplyResources(this.button14, "button14");
            this.button14.Name = "button14";
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            // 
            // NoZ
            // 
            this.NoZ.DefaultColor = System.Drawing.Color.Blue;
            this.NoZ.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.NoZ.EditValue = 0D;
            resources.ApplyResources(this.NoZ, "NoZ");
            this.NoZ.MinValue = 0D;
            this.NoZ.MinValueEnabled = true;
            this.NoZ.Name = "NoZ";
            this.NoZ.TextBackColor = System.Drawing.SystemColors.Window;
            this.NoZ.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.NoZ.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // pictureBox7
            // 
            this.pictureBox7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.TabStop = false;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.button17);
            this.groupBox6.Controls.Add(this.button15);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // button17
            // 
            this.button17.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.button17, "button17");
            this.button17.Image = global::DALVEREX.DORROTRA.StdBtnIcons.RemoveAll;
            this.button17.Name = "button17";
            this.button17.UseVisualStyleBackColor = true;
            this.button17.Click += new System.EventHandler(this.button17_Click);
            // 
            // button15
            // 
            resources.ApplyResources(this.button15, "button15");
            this.button15.Name = "button15";
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new System.EventHandler(this.button15_Click);
            // 
            // RapidsForm
            // 
            this.AcceptButton = this.button4;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button5;
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RapidsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RapidsForm_FormClosing);
            this.Load += new System.EventHandler(this.RapidsForm_Load);
            this.Shown += new System.EventHandler(this.RapidsForm_Shown);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Accept button, handled by button4_Click, which writes the moves to the toolpaths.
        /// </summary>
        private System.Windows.Forms.Button button4;
        /// <summary>
        /// Cancel button; it closes without writing to any toolpath.
        /// </summary>
        private System.Windows.Forms.Button button5;

        /// <summary>
        /// Single-move tools; all but button2 are disabled for tubes.
        /// </summary>
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button button7;

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.Button button9;

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Length for the approach/retract vectors in button1 and button11; button9 resets it to 0.
        /// </summary>
        private UniEdit AppRetDistance;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button button12;
        private System.Windows.Forms.Button StopBtn;
        private GroupBox groupBox2;
        /// <summary>
        /// Machine's 5x maximum Z, saved on validation.
        /// </summary>
        private UniEdit MaxZ;
        private GroupBox groupBox5;
        private Button button13;
        private Button button14;
        /// <summary>
        /// Distance for the retract and approach steps of the straight moves built by button13 and
        /// button14.
        /// </summary>
        private UniEdit NoZ;
        private PictureBox pictureBox7;
        private GroupBox groupBox6;
        private Button button16;
        private Button button15;
        private Button button17;
    }
}
