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
using Triangle3d = DALVEREX.Genamo.Triangle3d;
using Vector3d = DALVEREX.Genamo.Vector3d;
using Region2d = DALVEREX.Genamo.Region2d;
using Poly2d = DALVEREX.Genamo.Poly2d;
using Extents2d = DALVEREX.Genamo.Extents2d;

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
            // Not inlined: Mono 6.8's ARM64 JIT crashes (SIGSEGV) compiling a caller such as
            // RunCommand when it inlines this read of a form's field and then drops the inline.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
        /// As GetDist, starting from def: the distance stays def when the user gives none.
        /// </summary>
        public static double GetDist(string caption, Point3D basepoint, double def, Action<Point2D, Point3D> drawfunc = null,
            IEnumerable<EventOption> options = null)
        {
            GetDist gd = new GetDist(caption, basepoint, drawfunc, options);
            gd.dist = def;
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
        /// As SelectEntitites; positions gives the point where each entity was picked.
        /// </summary>
        public static List<Entity> SelectEntitites(string caption, Func<Entity, bool> filter, bool reselect, out Dictionary<Entity, Point3D> positions)
        {
            SelectEntities se = new SelectEntities(caption, reselect, filter);
            se.Run();
            positions = se.SelPos;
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
        /// The sketch plane that new curves are drawn on; null leaves sketch mode. The sketch grid
        /// (grid 1, which ModifySketch moves) follows it.
        /// </summary>
        public static void SetSketchPlane(Plane plane)
        {
            Viewport.SketchPlane = plane;
            if (plane != null) Viewport.ActiveViewport.Grids[1].Plane = plane;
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
                // An entity with nothing to draw yet (a toolpath's block reference, the rapids) has no box.
                if (ent.BoxMin == null) continue;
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
        /// Whether the 5-axis CAM feature is licensed (the toolpath commands offer their 5-axis
        /// options only then).
        /// </summary>
        public static bool HasCAM5X()
        {
            return DALVEREX.DORROTRA.CoreAPI.IsFeatureLicensed(DALVEREX.DORROTRA.License.CAM5X);
        }

        /// <summary>
        /// The current machine cuts flat sheets only: it has no bevel head.
        /// </summary>
        public static bool IsMachineFlatMode()
        {
            CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);
            return mac == null || mac.HeadType == 0;
        }

        /// <summary>
        /// The number as text with at most decimals places; trim drops the trailing zeros.
        /// </summary>
        public static string RealToString(double value, int decimals, bool trim = false)
        {
            string s = Math.Round(value, decimals).ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
            if (trim && s.Contains("."))
                s = s.TrimEnd('0').TrimEnd('.');
            return s;
        }

        /// <summary>
        /// The line stipple of the dashed overlay lines.
        /// </summary>
        public static short stipMask = 0x00FF;

        /// <summary>
        /// The labels of the sketch plane's axis arrows.
        /// </summary>
        public static class LocalizationTable
        {
            public static string X { get { return "X"; } }
            public static string Y { get { return "Y"; } }
            public static string Z { get { return "Z"; } }
        }

        /// <summary>
        /// Makes sure the dash-dot line type that rapids are drawn with is in the viewport.
        /// </summary>
        public static void CheckDashDot()
        {
            string name = ad.ajm.jdx();
            if (!Viewport.LineTypes.Contains(name))
                Viewport.LineTypes.Add(new devDept.Eyeshot.LinePattern(name, new float[] { 5, -1.5f, .25f, -1.5f }));
        }

        public static void ShowGrid(bool show)
        {
            MainForm.VisibleGrid = show;
            Viewport.Viewports[0].Grids[0].Visible = show;
            Viewport.Invalidate();
        }

        /// <summary>
        /// Shows the text in a small window that closes itself after ms milliseconds.
        /// </summary>
        public static void ShowTempMessage(string text, int ms)
        {
            GuppyGUI.Window w = ShowNonModalInfo(text);
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = Math.Max(1, ms);
            t.Tick += (s, e) => { t.Stop(); t.Dispose(); w.Dispose(); };
            t.Start();
        }

        /// <summary>
        /// Copies of the curves of the model; includeContours takes the contour entities too,
        /// visibleOnly skips hidden ones. Copies, since the callers add them to the viewport for
        /// the time of a pick (and restyle them) and then remove them again.
        /// </summary>
        public static List<ICurve> GetAllCurves(bool includeContours, bool visibleOnly)
        {
            List<ICurve> res = new List<ICurve>();
            foreach (Entity e in Viewport.Entities)
            {
                if (!(e is ICurve) || (visibleOnly && !e.Visible)) continue;
                if (e is EntityContour && !includeContours) continue;
                res.Add((ICurve)e.Clone());
            }
            return res;
        }

        /// <summary>
        /// Splits the curve at parameter t: the part before and the part after; at an end of the
        /// curve the empty part is a zero-length line there (as CompCurve.Split gives), since the
        /// callers measure and join both parts.
        /// </summary>
        public static ICurve[] Split(ICurve c, double t)
        {
            if (!c.SplitAt(t, out ICurve lower, out ICurve upper))
            {
                if (t <= c.Domain.Min) return new ICurve[] { new Line(c.StartPoint, c.StartPoint), c };
                return new ICurve[] { c, new Line(c.EndPoint, c.EndPoint) };
            }
            return new ICurve[] { lower, upper };
        }

        /// <summary>
        /// Each contour of the 2D region as a curve in the plane.
        /// </summary>
        public static List<ICurve> RegionToPlane(Region2d reg, Plane plane)
        {
            List<ICurve> res = new List<ICurve>();
            foreach (Poly2d p in reg)
                res.Add(Poly2dToICurve(p, plane));
            return res;
        }

        /// <summary>
        /// Joins the curves end to end (ends closer than tol meet) into chains.
        /// </summary>
        public static List<CompositeCurve> JoinCurves(List<ICurve> curves, double tol)
        {
            List<ICurve> left = new List<ICurve>();
            foreach (ICurve c in curves)
                if (c != null) left.Add((ICurve)c.Clone());
            List<CompositeCurve> res = new List<CompositeCurve>();
            while (left.Count > 0)
            {
                List<ICurve> chain = new List<ICurve> { left[0] };
                left.RemoveAt(0);
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    for (int i = 0; i < left.Count; i++)
                    {
                        ICurve c = left[i];
                        Point3D s = chain[0].StartPoint, e = chain[chain.Count - 1].EndPoint;
                        if (e.DistanceTo(c.StartPoint) <= tol) chain.Add(c);
                        else if (e.DistanceTo(c.EndPoint) <= tol) { c.Reverse(); chain.Add(c); }
                        else if (s.DistanceTo(c.EndPoint) <= tol) chain.Insert(0, c);
                        else if (s.DistanceTo(c.StartPoint) <= tol) { c.Reverse(); chain.Insert(0, c); }
                        else continue;
                        left.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                res.Add(CreateCompositeCurve(chain));
            }
            return res;
        }

        /// <summary>
        /// The curve projected along v onto the plane, as a polyline of its flattened points.
        /// </summary>
        public static LinearPath Project(ICurve c, Plane plane, Vector3D v)
        {
            List<Point3D> pts = new List<Point3D>();
            foreach (Point3D p in FlattenICurve(c))
                if (plane.Intersection(p, v, out Point3D q)) pts.Add(q);
            return new LinearPath(pts);
        }

        /// <summary>
        /// The triangles of the shaded entities (meshes, solids, surfaces, regions) in world
        /// coordinates: of ents, or of the whole model when ents is null; visibleOnly skips hidden
        /// ones.
        /// </summary>
        public static List<Triangle3d> GetTriangles(List<Entity> ents = null, bool visibleOnly = false)
        {
            List<Triangle3d> res = new List<Triangle3d>();
            foreach (Entity e in ents ?? new List<Entity>(Viewport.Entities))
            {
                if (visibleOnly && !e.Visible) continue;
                res.AddRange(GetTriangles(e));
            }
            return res;
        }

        public static List<Triangle3d> GetTriangles(Entity e)
        {
            List<Triangle3d> res = new List<Triangle3d>();
            Mesh m = ToMesh(e);
            if (m == null) return res;
            foreach (devDept.Geometry.IndexTriangle t in m.Triangles)
            {
                if (t == null) continue;
                res.Add(new Triangle3d(Point3d(m.Vertices[t.V1]), Point3d(m.Vertices[t.V2]), Point3d(m.Vertices[t.V3])));
            }
            return res;
        }

        private static Mesh ToMesh(Entity e)
        {
            if (e is Mesh) return (Mesh)e;
            if (e is Brep) return ((Brep)e).ConvertToMesh(0.1, 0, Mesh.natureType.Plain, true);
            if (e is Surface) return ((Surface)e).ConvertToMesh(0.1, 0, Mesh.natureType.Plain, true);
            if (e is Solid) return ((Solid)e).ConvertToMesh(true);
            if (e is devDept.Eyeshot.Entities.Region) return ((devDept.Eyeshot.Entities.Region)e).ConvertToMesh();
            if (e is devDept.Eyeshot.Entities.Triangle) return ((devDept.Eyeshot.Entities.Triangle)e).ConvertToMesh(0.1, 0, Mesh.natureType.Plain, true);
            return null;
        }

        /// <summary>
        /// A grid of the visible model's triangles (or those of ents) for fast lookups near a point;
        /// ext is the box around them.
        /// </summary>
        public static DALVEREX.Genamo.GeometryGrid3d<Triangle3d> CollectTriangles(out Extents3d ext, List<Entity> ents = null, int divisions = 20)
        {
            List<Triangle3d> tris = GetTriangles(ents, ents == null);
            DALVEREX.Genamo.Extents3d box = new DALVEREX.Genamo.Extents3d();
            foreach (Triangle3d t in tris)
                box.Append(t.Extents);
            box.Offset(1);
            DALVEREX.Genamo.GeometryGrid3d<Triangle3d> grid = new DALVEREX.Genamo.GeometryGrid3d<Triangle3d>();
            if (tris.Count > 0)
            {
                grid.Reset(box, divisions);
                grid.Add(tris);
            }
            ext = tris.Count > 0 ? new Extents3d(box.MinPoint.x, box.MinPoint.y, box.MinPoint.z, box.MaxPoint.x, box.MaxPoint.y, box.MaxPoint.z) : new Extents3d();
            return grid;
        }

        /// <summary>
        /// The normal of the model near pos that is closest in angle to dir, turned to dir's side;
        /// dir itself when no triangle is near.
        /// </summary>
        public static Vector3D GetBestNormal(Point3D pos, DALVEREX.Genamo.GeometryGrid3d<Triangle3d> grid, Vector3D dir)
        {
            Vector3D d = (Vector3D)dir.Clone();
            d.Normalize();
            Vector3D best = null;
            double bestang = 0;
            foreach (Triangle3d t in grid.Collect(pos.X, pos.Y, pos.Z, 0.1))
            {
                Vector3d n = t.Normal;
                Vector3D nv = new Vector3D(n.x, n.y, n.z);
                if (Vector3D.Dot(nv, d) < 0) nv.Negate();
                double ang = Vector3D.AngleBetween(nv, d);
                if (best == null || ang < bestang)
                {
                    best = nv;
                    bestang = ang;
                }
            }
            return best ?? (Vector3D)dir.Clone();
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
        /// The axes of the model's circles and arcs: through the centre along the normal, as long
        /// as the diameter.
        /// </summary>
        public static List<Segment3D> CollectAxis()
        {
            List<Segment3D> res = new List<Segment3D>();
            foreach (ICurve c in GetAllCurves(false, true))
                foreach (ICurve part in c.GetIndividualCurves())
                {
                    Circle a = part as Circle;
                    if (a == null) continue;
                    Vector3D n = (Vector3D)a.Plane.AxisZ.Clone();
                    n.Normalize();
                    res.Add(new Segment3D(a.Center - n * a.Radius, a.Center + n * a.Radius));
                }
            return res;
        }

        /// <summary>
        /// The six faces of the box.
        /// </summary>
        public static List<Quad> CreateBoxQuads(Extents3d e)
        {
            Point3D a = e.MinPoint, b = e.MaxPoint;
            Point3D[] p = {
                new Point3D(a.X, a.Y, a.Z), new Point3D(b.X, a.Y, a.Z), new Point3D(b.X, b.Y, a.Z), new Point3D(a.X, b.Y, a.Z),
                new Point3D(a.X, a.Y, b.Z), new Point3D(b.X, a.Y, b.Z), new Point3D(b.X, b.Y, b.Z), new Point3D(a.X, b.Y, b.Z) };
            return new List<Quad> {
                new Quad(p[0], p[3], p[2], p[1]), new Quad(p[4], p[5], p[6], p[7]),
                new Quad(p[0], p[1], p[5], p[4]), new Quad(p[1], p[2], p[6], p[5]),
                new Quad(p[2], p[3], p[7], p[6]), new Quad(p[3], p[0], p[4], p[7]) };
        }

        /// <summary>
        /// The plane of the model box's face nearest to p, through p, facing out of the box.
        /// </summary>
        public static Plane ClosestOrtoPlane(Point3D p)
        {
            Extents3d e = ModelExtents;
            Point3D a = e.MinPoint, b = e.MaxPoint;
            double[] d = { Math.Abs(p.X - a.X), Math.Abs(p.X - b.X), Math.Abs(p.Y - a.Y), Math.Abs(p.Y - b.Y), Math.Abs(p.Z - a.Z), Math.Abs(p.Z - b.Z) };
            Vector3D[] n = { -Vector3D.AxisX, Vector3D.AxisX, -Vector3D.AxisY, Vector3D.AxisY, -Vector3D.AxisZ, Vector3D.AxisZ };
            int best = 0;
            for (int i = 1; i < d.Length; i++)
                if (d[i] < d[best]) best = i;
            return new Plane((Point3D)p.Clone(), n[best]);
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
        /// Where the line of sight under the mouse first meets the entity's surface, with the
        /// surface normal there (turned to the viewer).
        /// </summary>
        public static bool PointOnSurface(Entity s, Point mouse, out Point3D point, out Vector3D normal)
        {
            point = null;
            normal = null;
            Segment3D ray = GetCamRay(mouse);
            Vector3D dir = ray.P1 - ray.P0;
            double best = double.MaxValue;
            foreach (Triangle3d t in GetTriangles(s))
            {
                Point3D a = Point3D(t.p1), b = Point3D(t.p2), c = Point3D(t.p3);
                Vector3D e1 = b - a, e2 = c - a;
                Vector3D h = Vector3D.Cross(dir, e2);
                double det = Vector3D.Dot(e1, h);
                if (Math.Abs(det) < 1e-12) continue;
                Vector3D sv = ray.P0 - a;
                double u = Vector3D.Dot(sv, h) / det;
                if (u < 0 || u > 1) continue;
                Vector3D q = Vector3D.Cross(sv, e1);
                double v = Vector3D.Dot(dir, q) / det;
                if (v < 0 || u + v > 1) continue;
                double tt = Vector3D.Dot(e2, q) / det;
                if (tt < 0 || tt >= best) continue;
                best = tt;
                point = ray.P0 + dir * tt;
                normal = Vector3D.Cross(e1, e2);
                normal.Normalize();
                if (Vector3D.Dot(normal, dir) > 0) normal.Negate();
            }
            return point != null;
        }

        /// <summary>
        /// The edge curves of the solid.
        /// </summary>
        public static ICurve[] ExtractEdges(Brep b)
        {
            List<ICurve> res = new List<ICurve>();
            foreach (Brep.Edge e in b.Edges)
                if (e.Curve != null) res.Add((ICurve)e.Curve.Clone());
            return res.ToArray();
        }

        public static bool IsFaceSelected(Brep b, Brep.Face face)
        {
            int idx = Array.IndexOf(b.Faces, face);
            return idx >= 0 && Array.IndexOf(b.GetSelectedFaces(null), face) >= 0;
        }

        /// <summary>
        /// Lets the user pick an edge of a solid: b is the solid, i the edge index.
        /// </summary>
        public static void PickBrepEdge(string caption, out Brep b, out int i)
        {
            List<ICurve> curves = new List<ICurve>();
            List<DALVEREX.Genamo.Pair<Brep, int>> owners = new List<DALVEREX.Genamo.Pair<Brep, int>>();
            foreach (Brep br in GetAllSolid3D())
                for (int k = 0; k < br.Edges.Length; k++)
                    if (br.Edges[k].Curve != null)
                    {
                        curves.Add(br.Edges[k].Curve);
                        owners.Add(new DALVEREX.Genamo.Pair<Brep, int>(br, k));
                    }
            ICurve c = PickICurve(caption, curves);
            int idx = curves.IndexOf(c);
            if (idx < 0)
                throw new OperationCanceledException();
            b = owners[idx].First;
            i = owners[idx].Second;
        }

        /// <summary>
        /// Mends the solids: rebuilds their faces with healing.
        /// </summary>
        public static void FixTopology()
        {
            foreach (Brep b in GetAllSolid3D())
                b.Rebuild(0.01, true);
            Viewport.Entities.Regen();
        }

        /// <summary>
        /// Splits each mesh of the model into one mesh per face (triangles whose normals differ
        /// by at most 30 degrees across shared edges), so faces can be picked one by one.
        /// </summary>
        public static void ConvertMeshEnts()
        {
            foreach (Entity e in new List<Entity>(Viewport.Entities))
            {
                Mesh m = e as Mesh;
                if (m == null || m.Triangles.Length == 0) continue;
                bool[] done = new bool[m.Triangles.Length];
                List<Mesh> faces = new List<Mesh>();
                for (int t = 0; t < m.Triangles.Length; t++)
                {
                    if (done[t]) continue;
                    List<devDept.Geometry.IndexTriangle> tris = new List<devDept.Geometry.IndexTriangle>();
                    foreach (int k in m.GetFaceTriangles(t, 30))
                        if (!done[k]) { done[k] = true; tris.Add(m.Triangles[k]); }
                    Mesh f = new Mesh(m.Vertices, tris);
                    f.CopyAttributes(m);
                    faces.Add(f);
                }
                if (faces.Count <= 1) continue;
                Viewport.Remove(m);
                foreach (Mesh f in faces)
                    Viewport.Entities.Add(f);
            }
            Viewport.Invalidate();
        }

        /// <summary>
        /// Wraps each toolpath block reference of the model (one read from a file) as a
        /// toolpath entity.
        /// </summary>
        public static void ReplaceToolpaths()
        {
            foreach (Entity e in new List<Entity>(Viewport.Entities))
            {
                BlockReference br = e as BlockReference;
                if (br == null || br is EntityToolPath || !(Viewport.Blocks[br.BlockName] is ToolPathBlock)) continue;
                int idx = Viewport.Entities.IndexOf(e);
                Viewport.Entities[idx] = new EntityToolPath(br, Viewport);
            }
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
        /// The cutting tool of the simulation (the one last edited, or the default one).
        /// </summary>
        public static SimTool GetTool()
        {
            if (simTool == null) simTool = new SimTool();
            return simTool;
        }

        private static SimTool simTool;

        /// <summary>
        /// Two corners picked by the user (from basepoint when given); null when cancelled.
        /// </summary>
        public static Extents2d GetBox(Point3D basepoint)
        {
            Point3D p1 = basepoint ?? GetPoint(LTF.SpecifyPoint);
            if (p1 == null) return null;
            Point3D p2 = GetPoint(LTF.SpecifyPoint, p1);
            if (p2 == null) return null;
            return new Extents2d(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// One of the given curves picked by the user (next, when given, is highlighted as the
        /// proposed one); option is set instead when the user chose an option.
        /// </summary>
        public static ICurve GetICurve(string caption, List<ICurve> curves, ICurve next, out EventOption option,
            Action<Entity> drawfunc, IEnumerable<EventOption> options, float lineweight)
        {
            float w = 0;
            if (next != null)
            {
                w = next.LineWeight;
                next.LineWeight = lineweight;
                Invalidate();
            }
            try
            {
                return SelectICurve(caption, curves, out option, out Point3D _, drawfunc, options);
            }
            finally
            {
                if (next != null) next.LineWeight = w;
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
    }
}
