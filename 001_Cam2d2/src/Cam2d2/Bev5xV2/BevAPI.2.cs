using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using LTF = DALVEREX.DORROTRA.LTF;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The editor window, its viewport and the user input: each Get/Select member runs one of the
    /// module's events (GetPoint, PickEntity, SelectEntities, ...) until the user finishes it.
    /// </summary>
    public static partial class BevAPI
    {
        /// <summary>
        /// The open editor window (B3D5XV2Form sets Self when it is created).
        /// </summary>
        public static B3D5XV2Form MainForm
        {
            get { return B3D5XV2Form.Self; }
        }

        public static Bev5xViewport Viewport
        {
            get { return MainForm.viewportLayout1; }
        }

        public static void Invalidate()
        {
            Viewport.Invalidate();
        }

        /// <summary>
        /// One turn of the message loop that an event's Run waits in.
        /// </summary>
        public static void HandleMessage()
        {
            Application.DoEvents();
            Thread.Sleep(1);
        }

        public static void SetCommand(string name)
        {
            MainForm.SetCommand(name);
        }

        public static void SetCommand(CustomCommand command)
        {
            SetCommand(Enum.GetName(typeof(CustomCommand), command));
        }

        public static void SetInfo(string text)
        {
            SetInfo(text, Color.Black);
        }

        public static void SetInfo(string text, Color color)
        {
            MainForm.SetInfo(text, color);
        }

        /// <summary>
        /// The window caption: the edited part's name.
        /// </summary>
        public static void SetText(string text)
        {
            MainForm.Text = text;
        }

        private static string fileName = string.Empty;

        /// <summary>
        /// The file the model was opened from or saved to; setting it shows its name in the
        /// window caption.
        /// </summary>
        public static string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value ?? string.Empty;
                if (MainForm != null && fileName != string.Empty)
                    SetText(Path.GetFileName(fileName));
            }
        }

        public static bool NeedSave
        {
            get { return Viewport.NeedSave(); }
        }

        /// <summary>
        /// Points picked from a base point are kept on the sketch plane axes.
        /// </summary>
        public static bool Ortho { get; set; }

        public static bool UseObjectSnap { get; set; }

        public static SnapEnum ObjectSnap { get; set; }

        public static bool IsControlDown
        {
            get { return (Control.ModifierKeys & Keys.Control) == Keys.Control; }
        }

        public static List<EventOption> ConvertToList(params EventOption[] options)
        {
            return new List<EventOption>(options);
        }

        /// <summary>
        /// Lets the user pick a point; null when no point was given. show_status false keeps the
        /// picked point from becoming the last point.
        /// </summary>
        public static Point3D GetPoint(string caption, Point3D basepoint = null, Action<Point2D, Point3D> drawfunc = null,
            GetPointAccept accept_option = GetPointAccept.None, bool show_status = true, string startoption = "")
        {
            return GetPoint(caption, out EventOption _, basepoint, drawfunc, null, accept_option, show_status, startoption);
        }

        /// <summary>
        /// As GetPoint, with extra options: option is the one the user chose instead of a point
        /// (null when a point was picked).
        /// </summary>
        public static Point3D GetPoint(string caption, out EventOption option, Point3D basepoint = null, Action<Point2D, Point3D> drawfunc = null,
            IEnumerable<EventOption> options = null, GetPointAccept accept = GetPointAccept.None, bool show_status = true, string startoption = "")
        {
            GetPoint gp = new GetPoint(caption, basepoint, drawfunc, options, accept, startoption ?? "");
            gp.SetLastPoint = show_status;
            gp.Run();
            option = gp.SelectedOption;
            return gp.FinalPos;
        }

        /// <summary>
        /// A distance: typed in, or measured from the base point to a picked point.
        /// </summary>
        public static double GetDist(string caption, Point3D basepoint = null, Action<Point2D, Point3D> drawfunc = null,
            IEnumerable<EventOption> options = null)
        {
            GetDist gd = new GetDist(caption, basepoint, drawfunc, options);
            gd.Run();
            return gd.dist;
        }

        /// <summary>
        /// One entity picked in the viewport among those the filter accepts.
        /// </summary>
        public static Entity GetEntity(string caption, Func<Entity, bool> filter = null, IEnumerable<EventOption> options = null,
            Action<Entity> drawfunc = null)
        {
            PickEntity pe = new PickEntity(caption, filter, options, drawfunc);
            pe.Run();
            return pe.SelectedEntity;
        }

        /// <summary>
        /// The entities the user selects (among those the filter accepts); reselect starts from
        /// the current selection.
        /// </summary>
        public static List<Entity> SelectEntitites(string caption, Func<Entity, bool> filter = null, bool reselect = true)
        {
            SelectEntities se = new SelectEntities(caption, reselect, filter);
            se.Run();
            List<Entity> res = new List<Entity>();
            foreach (Entity e in Viewport.Entities)
            {
                if (e.Selected && (filter == null || filter(e)))
                    res.Add(e);
            }
            return res;
        }

        /// <summary>
        /// One of the given curves picked by the user, with the picked point on it; option is set
        /// instead when the user chose an option.
        /// </summary>
        public static ICurve SelectICurve(string caption, List<ICurve> curves, out EventOption option, out Point3D point,
            Action<Entity> drawfunc = null, IEnumerable<EventOption> options = null)
        {
            PickICurve pc = new PickICurve(caption, curves, options, drawfunc);
            pc.Run();
            option = pc.SelectedOption;
            point = pc.SelectedPoint;
            return pc.SelectedCurve;
        }

        public static ICurve PickICurve(string caption, List<ICurve> curves)
        {
            PickICurve2 pc = new PickICurve2(caption, curves);
            pc.Run();
            return pc.SelectedCurve;
        }

        /// <summary>
        /// A point picked on one of the curves (or snapped to one of the snap points): idx is the
        /// index of that curve, option the option chosen instead of a point.
        /// </summary>
        public static Point3D GetPointOnCurve(string caption, Point3D basepoint, List<List<Point3D>> snappts,
            out EventOption option, out int idx, IEnumerable<EventOption> options, params ICurve[] curves)
        {
            return GetPointOnCurve(caption, basepoint, snappts, null, out option, out idx, options, curves);
        }

        public static Point3D GetPointOnCurve(string caption, Point3D basepoint, List<List<Point3D>> snappts, Action<Point3D> drawfunc,
            out EventOption option, out int idx, IEnumerable<EventOption> options, params ICurve[] curves)
        {
            SnapPointOnCurves sp = new SnapPointOnCurves(caption, basepoint, snappts, drawfunc, options, curves);
            sp.Run();
            option = sp.SelectedOption;
            idx = sp.CurveIndex;
            return sp.FinalPos;
        }

        /// <summary>
        /// One surface picked by the user, with the picked point on it and the surface normal
        /// there; option is the option chosen instead.
        /// </summary>
        public static Surface SelectSurface(string caption, out EventOption option, IEnumerable<EventOption> options,
            out Point3D point, out Vector3D normal)
        {
            SelectFace sf = new SelectFace(caption, options);
            sf.Run();
            option = sf.SelectedOption;
            point = sf.SelectedPoint;
            normal = sf.SelectedNormal;
            return sf.SelectedSurface;
        }

        /// <summary>
        /// The surfaces the user selects.
        /// </summary>
        public static List<Surface> SelectSurfaces(string caption, out EventOption option, IEnumerable<EventOption> options)
        {
            SelectSurfaces ss = new SelectSurfaces(caption);
            if (options != null)
                foreach (EventOption o in options)
                    ss.AddOption(o);
            ss.Run();
            option = ss.SelectedOption;
            return ss.SelectedSurfaces;
        }

        public static Plane SelectPlane(bool startwithpickpoint)
        {
            SelectPlane sp = new SelectPlane(LTF.SelectPlane, null, startwithpickpoint);
            sp.Run();
            return sp.SelectedPlane;
        }

        public static Plane SelectPlane(out EventOption option, IEnumerable<EventOption> options)
        {
            SelectPlane sp = new SelectPlane(LTF.SelectPlane, options);
            sp.Run();
            option = sp.SelectedOption;
            return sp.SelectedPlane;
        }

        public static Vector3D SelectVector(string caption, Vector3D def)
        {
            return SelectVector(caption, def, out EventOption _, null);
        }

        public static Vector3D SelectVector(string caption, Vector3D def, out EventOption option, IEnumerable<EventOption> options)
        {
            SelectVector sv = new SelectVector(caption, def, options);
            sv.Run();
            option = sv.SelectedOption;
            return sv.SelectedVector;
        }

        public static Line GetAxis(string caption)
        {
            SelectAxis sa = new SelectAxis(caption);
            sa.Run();
            return sa.Axis;
        }

        public static void ClearSelection()
        {
            Viewport.Entities.ClearSelection();
        }

        /// <summary>
        /// The sketch plane that new curves are drawn on; null leaves sketch mode.
        /// </summary>
        public static void SetSketchPlane(Plane plane)
        {
            Viewport.SketchPlane = plane;
            Viewport.Invalidate();
        }

        /// <summary>
        /// Shows each kind of entity as the window's visibility switches say.
        /// </summary>
        public static void UpdateVisibility()
        {
            B3D5XV2Form f = MainForm;
            foreach (Entity e in Viewport.Entities)
            {
                if (e is EntityToolPath) e.Visible = f.VisibleToolpaths;
                else if (e is EntityRapid) e.Visible = f.VisibleRapids;
                else if (e is EntityFixture) e.Visible = f.VisibleFixture;
                else if (e is ICurve) e.Visible = f.VisibleCurves;
                else if (e is Surface || e is Brep || e is Mesh) e.Visible = f.VisibleSurfaces;
            }
            Viewport.Invalidate();
        }

        /// <summary>
        /// Hides the toolpaths while a dialog works on the model; true shows them again as the
        /// window's switch says.
        /// </summary>
        public static void ShowToolpaths(bool show)
        {
            foreach (Entity e in Viewport.Entities)
                if (e is EntityToolPath) e.Visible = show && MainForm.VisibleToolpaths;
            Viewport.Invalidate();
        }

        public static void ShowContours(bool show)
        {
            foreach (Entity e in Viewport.Entities)
                if (e is EntityContour) e.Visible = show && MainForm.VisibleCurves;
            Viewport.Invalidate();
        }

        public static void ShowRapids(bool show)
        {
            foreach (Entity e in Viewport.Entities)
                if (e is EntityRapid) e.Visible = show && MainForm.VisibleRapids;
            Viewport.Invalidate();
        }

        public static void ShowSurfaces(bool show)
        {
            foreach (Entity e in Viewport.Entities)
                if (e is Surface || e is Brep || e is Mesh) e.Visible = show && MainForm.VisibleSurfaces;
            Viewport.Invalidate();
        }

        /// <summary>
        /// The line of sight under the mouse: from the camera's near plane to its far plane.
        /// </summary>
        public static Segment3D GetCamRay(Point mouse)
        {
            devDept.Eyeshot.Camera cam = Viewport.ActiveViewport.Camera;
            Viewport.ScreenToPlane(mouse, cam.NearPlane, out Point3D near);
            Viewport.ScreenToPlane(mouse, cam.FarPlane, out Point3D far);
            return new Segment3D(near, far);
        }

        /// <summary>
        /// The viewing direction under the mouse, of unit length.
        /// </summary>
        public static Vector3D CalcDir(Point mouse)
        {
            Segment3D ray = GetCamRay(mouse);
            Vector3D d = new Vector3D(ray.P0, ray.P1);
            d.Normalize();
            return d;
        }

        /// <summary>
        /// Where the line of sight under the mouse starts (on the camera's near plane).
        /// </summary>
        public static Point3D GetCamPos(Point mouse)
        {
            return GetCamRay(mouse).P0;
        }

        /// <summary>
        /// The box around the entities.
        /// </summary>
        public static Extents3d EntitiesExtents(List<Entity> ents)
        {
            Extents3d e = new Extents3d();
            foreach (Entity ent in ents)
            {
                e.Append(ent.BoxMin);
                e.Append(ent.BoxMax);
            }
            return e;
        }

        /// <summary>
        /// The box around the visible model.
        /// </summary>
        public static Extents3d ModelExtents
        {
            get
            {
                List<Entity> ents = new List<Entity>();
                foreach (Entity e in Viewport.Entities)
                    if (e.Visible) ents.Add(e);
                return EntitiesExtents(ents);
            }
        }

        /// <summary>
        /// The viewport background is the dark one (SetDark) rather than the light one.
        /// </summary>
        public static bool IsDarkBackground { get; private set; }

        public static bool IsGradientBackground
        {
            get { return Viewport.ActiveViewport.Background.StyleMode != devDept.Graphics.backgroundStyleType.Solid; }
        }

        public static void SetDark(bool gradient)
        {
            SetBackground(Color.FromArgb(64, 64, 64), Color.Black, gradient);
            IsDarkBackground = true;
        }

        public static void SetLight(bool gradient)
        {
            SetBackground(Color.White, Color.FromArgb(200, 200, 200), gradient);
            IsDarkBackground = false;
        }

        private static void SetBackground(Color top, Color bottom, bool gradient)
        {
            devDept.Eyeshot.Control.BackgroundSettings bg = Viewport.ActiveViewport.Background;
            bg.TopColor = top;
            bg.BottomColor = gradient ? bottom : top;
            bg.StyleMode = gradient ? devDept.Graphics.backgroundStyleType.LinearGradient : devDept.Graphics.backgroundStyleType.Solid;
            Viewport.Invalidate();
        }

        /// <summary>
        /// How far the curve passes from the line of sight under the mouse.
        /// </summary>
        public static double DistToCurve(ICurve c, Point mouse)
        {
            Segment3D s = ClosestSegment(GetCamRay(mouse), new LinearPath(Vertices(c)));
            return s == null ? double.MaxValue : s.Length;
        }

        /// <summary>
        /// The curve parameter of the point nearest to the line of sight under the mouse.
        /// </summary>
        public static bool PointOnCurve(ICurve c, Point mouse, out double param)
        {
            param = 0;
            Point3D p = ClosestPointOnCurve(c, GetCamRay(mouse));
            return p != null && c.ClosestPointTo(p, out param);
        }

        /// <summary>
        /// The curve point nearest to the line of sight under the mouse, with the normal of the
        /// plane the curve lies in.
        /// </summary>
        public static bool PointOnCurve(ICurve c, Point mouse, out Point3D point, out Vector3D normal)
        {
            point = ClosestPointOnCurve(c, GetCamRay(mouse));
            normal = point == null ? null : FindBestPlane(new List<Point3D>(Vertices(c))).AxisZ;
            return point != null;
        }

        /// <summary>
        /// The highest the head moves between cuts: the current machine's 5-axis maximum Z.
        /// </summary>
        public static double ZMaxMovement
        {
            get
            {
                CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);
                return mac.ZMaxMovement5x;
            }
        }

        /// <summary>
        /// Computes every toolpath again (after the model, machine or material changed) and then
        /// the rapids between them.
        /// </summary>
        public static void RecalcAllToolpaths()
        {
            foreach (EntityToolPath tp in GetAllToolpaths())
                tp.Recalculate();
            UpdateRapids();
        }

        public static void UpdateRapids()
        {
            EntityRapid r = GetRapids();
            if (r != null)
                r.Update();
            Viewport.Invalidate();
        }

        public static List<EntityToolPath> GetAllToolpaths()
        {
            List<EntityToolPath> res = new List<EntityToolPath>();
            foreach (Entity e in Viewport.Entities)
                if (e is EntityToolPath) res.Add(e as EntityToolPath);
            return res;
        }

        /// <summary>
        /// The rapid moves entity of the model, or null when there is none.
        /// </summary>
        public static EntityRapid GetRapids()
        {
            foreach (Entity e in Viewport.Entities)
                if (e is EntityRapid) return e as EntityRapid;
            return null;
        }

        public static List<Brep> GetAllSolid3D()
        {
            List<Brep> res = new List<Brep>();
            foreach (Entity e in Viewport.Entities)
                if (e is Brep) res.Add(e as Brep);
            return res;
        }

        public static List<ICurve> GetAllICurves()
        {
            List<ICurve> res = new List<ICurve>();
            foreach (Entity e in Viewport.Entities)
                if (e is ICurve) res.Add(e as ICurve);
            return res;
        }

        public static List<Entity> Copy(List<Entity> ents)
        {
            List<Entity> res = new List<Entity>();
            foreach (Entity e in ents)
                res.Add((Entity)e.Clone());
            return res;
        }

        /// <summary>
        /// Moves the entities by t (those not in the model yet are added to it) and redraws.
        /// </summary>
        public static void Transform(Transformation t, List<Entity> ents)
        {
            foreach (Entity e in ents)
            {
                e.TransformBy(t);
                if (!Viewport.Entities.Contains(e))
                    Viewport.Entities.Add(e);
            }
            Viewport.Entities.Regen();
            Viewport.Invalidate();
        }

        public static void TransformAll(Transformation t)
        {
            Transform(t, new List<Entity>(Viewport.Entities));
        }

        public static void TranslateAll(Vector3D v)
        {
            Transformation t = new Transformation();
            t.Translation(v);
            TransformAll(t);
        }

        /// <summary>
        /// Whether the licence holds the 5-axis CAM module (asked without a message).
        /// </summary>
        public static bool HasCAM5X()
        {
            return DALVEREX.DORROTRA.CoreAPI.GetLicInfo(DALVEREX.DORROTRA.License.CAM5X);
        }

        /// <summary>
        /// The straight edges of the visible model (solid and surface edges, and lines) that join
        /// one contour to another, each from its upper end (P0) to its lower end (P1).
        /// </summary>
        public static List<Segment3D> CollectConnectionSegments()
        {
            List<ICurve> edges = new List<ICurve>();
            foreach (Entity e in Viewport.Entities)
            {
                if (!e.Visible)
                    continue;
                if (e is Brep)
                {
                    foreach (Brep.Edge edge in (e as Brep).Edges)
                        edges.Add(edge.Curve);
                }
                else if (e is Surface)
                {
                    edges.AddRange((e as Surface).ExtractEdges());
                }
                else if (e is Line)
                {
                    edges.Add(e as Line);
                }
            }
            List<Segment3D> res = new List<Segment3D>();
            foreach (ICurve c in edges)
            {
                if (!(c is Line) || c.StartPoint.DistanceTo(c.EndPoint) <= 1e-6)
                    continue;
                if (c.StartPoint.Z >= c.EndPoint.Z)
                    res.Add(new Segment3D((Point3D)c.StartPoint.Clone(), (Point3D)c.EndPoint.Clone()));
                else
                    res.Add(new Segment3D((Point3D)c.EndPoint.Clone(), (Point3D)c.StartPoint.Clone()));
            }
            return res;
        }

        /// <summary>
        /// The triangles of the given entities (all visible ones when null): meshes, solids and
        /// surfaces, in a grid of cnt cells a side over their box (grown by 1), which bb returns.
        /// </summary>
        public static DALVEREX.Genamo.GeometryGrid3d<DALVEREX.Genamo.Triangle3d> CollectTriangles(out DALVEREX.Genamo.Extents3d bb, List<Entity> ents = null, int cnt = 20)
        {
            List<DALVEREX.Genamo.Triangle3d> tris = new List<DALVEREX.Genamo.Triangle3d>();
            bb = new DALVEREX.Genamo.Extents3d();
            foreach (Entity e in ents ?? new List<Entity>(Viewport.Entities))
            {
                if (ents == null && !e.Visible)
                    continue;
                Mesh m = null;
                if (e is Mesh)
                    m = e as Mesh;
                else if (e is Solid)
                    m = (e as Solid).ConvertToMesh();
                else if (e is Surface)
                    m = (e as Surface).ConvertToMesh(0.1, 0.0, Mesh.natureType.Smooth, false);
                if (m == null)
                    continue;
                foreach (IndexTriangle t in m.Triangles)
                {
                    Point3D p1 = m.Vertices[t.V1], p2 = m.Vertices[t.V2], p3 = m.Vertices[t.V3];
                    var tri = new DALVEREX.Genamo.Triangle3d(new DALVEREX.Genamo.Point3d(p1.X, p1.Y, p1.Z),
                        new DALVEREX.Genamo.Point3d(p2.X, p2.Y, p2.Z), new DALVEREX.Genamo.Point3d(p3.X, p3.Y, p3.Z));
                    bb.Append(tri.Extents);
                    tris.Add(tri);
                }
            }
            var grid = new DALVEREX.Genamo.GeometryGrid3d<DALVEREX.Genamo.Triangle3d>();
            if (tris.Count == 0)
                return grid;
            bb.Offset(1);
            grid.Reset(bb, cnt);
            foreach (var tri in tris)
                grid.Add(tri);
            return grid;
        }

        /// <summary>
        /// After toolpaths were removed: a block left with slaves only gets its first one as
        /// master again, and each master counts its slaves.
        /// </summary>
        public static void UpdateMasterSlaves()
        {
            Dictionary<string, List<EntityToolPath>> byblock = new Dictionary<string, List<EntityToolPath>>();
            foreach (EntityToolPath tp in GetAllToolpaths())
            {
                if (!byblock.ContainsKey(tp.BlockName))
                    byblock[tp.BlockName] = new List<EntityToolPath>();
                byblock[tp.BlockName].Add(tp);
            }
            foreach (List<EntityToolPath> tps in byblock.Values)
            {
                tps.Sort((a, b) => a.Position.CompareTo(b.Position));
                if (tps.TrueForAll(tp => tp.Slave))
                    tps[0].Slave = false;
                tps[0].Settings.Slaves = tps.Count - 1;
            }
        }

        /// <summary>
        /// A contour picked by the user among the visible ones not in exclude (closed ones only
        /// when closedonly is set), with the picked point; ending the pick breaks the command.
        /// </summary>
        public static EntityContour GetContour(string caption, bool closedonly, List<EntityContour> exclude, out Point3D point)
        {
            List<ICurve> curves = new List<ICurve>();
            foreach (Entity e in Viewport.Entities)
            {
                EntityContour c = e as EntityContour;
                if (c != null && c.Visible && (exclude == null || !exclude.Contains(c)) && (!closedonly || c.IsClosed))
                    curves.Add(c);
            }
            EntityContour res = SelectICurve(caption, curves, out EventOption option, out point) as EntityContour;
            if (res == null)
                throw new BreakCommandException(AD.kvm._);
            return res;
        }

        /// <summary>
        /// Of the points, the one whose screen position lies nearest to the mouse, within radius
        /// pixels; null when none does.
        /// </summary>
        public static Point3D Snap(List<Point3D> points, Point mouse, double radius)
        {
            Point3D res = null;
            double best = radius;
            foreach (Point3D p in points)
            {
                Point3D sp = Viewport.WorldToScreen(p);
                double d = Math.Sqrt((sp.X - mouse.X) * (sp.X - mouse.X) + (sp.Y - (Viewport.Height - mouse.Y)) * (sp.Y - (Viewport.Height - mouse.Y)));
                if (d <= best)
                {
                    best = d;
                    res = p;
                }
            }
            return res;
        }

        /// <summary>
        /// As SelectEntitites, with the point where each entity was picked.
        /// </summary>
        public static List<Entity> SelectEntitites(string caption, Func<Entity, bool> filter, bool reselect, out Dictionary<Entity, Point3D> pickpos)
        {
            SelectEntities se = new SelectEntities(caption, reselect, filter);
            se.Run();
            pickpos = se.SelPos;
            List<Entity> res = new List<Entity>();
            foreach (Entity e in Viewport.Entities)
            {
                if (e.Selected && (filter == null || filter(e)))
                    res.Add(e);
            }
            return res;
        }
    }
}
