/*
 * Plans cutting feeds and head tilt along 3D tool paths and shows the result in an interactive
 * viewport. On load the form restores its settings and turns each supported operation of the part
 * into a list of Point3DVec nodes, with a parallel list of compensation sides. ApplyChanges then
 * saves the settings, draws each path's bottom curve and runs Planner on every path. The static
 * PlanFeeds pipeline builds one NCSeg3D per segment with feeds and accelerations, refines them in
 * Plan, converts them back to nodes, subdivides feed ramps in DivideFLIN and then tilts the cut
 * vectors by one of three methods. PlanFeeds2 and PlanFeeds3 are public entry points into the same
 * pipeline; PlanFeeds sets the shared static TVNode.TiltForward and may insert nodes into the list
 * it is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.IO;

using devDept.Eyeshot.Control;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.CustomRIA.Json;
using devDept.Eyeshot.Commands;
using Cam2d2.Bev5xV2;
using DALVEREX.Genamo;
using Point3DVec = Cam2d2.PrepCut3d.Point3DVec;

using Line = devDept.Eyeshot.Entities.Line;
using Arc = devDept.Eyeshot.Entities.Arc;
using Polyline = devDept.Eyeshot.Entities.Polyline;
using BoundingBox = devDept.Geometry.BoundingBox;

using CamPoint2d = DALVEREX.Genamo.Point2d;
using CamPoint3d = DALVEREX.Genamo.Point3d;
using CamVector3d = DALVEREX.Genamo.Vector3d;
using CamArc3d = DALVEREX.Genamo.Arc3d;
using CamLine3d = DALVEREX.Genamo.Line3d;
using CamPoly2d = DALVEREX.Genamo.Poly2d;

using CadAPI = DALVEREX.DORROTRA.CAD.CadAPI;
using CoreAPI = DALVEREX.DORROTRA.CoreAPI;

using TXTextControl.Windows.Forms.Ribbon;


namespace Cam2d2
{
    /// <summary>
    /// Form and static helper library in one. The instance members drive the viewport and controls,
    /// while PlanFeeds, PlanFeeds2, PlanFeeds3, Flatten and IsInnerCorner are static and read
    /// machine and material through CamAPI rather than the form's fields, so they can be called
    /// without opening it.
    /// </summary>
    public class FormulaLabForm : RibbonForm
    {
        /// <summary>
        /// One node list per supported operation, in the part's operation order. CalculatePaths
        /// rebuilds it and Planner passes each list to PlanFeeds, which may insert split nodes into
        /// it while planning.
        /// </summary>
        List<List<Point3DVec>> paths = new List<List<Point3DVec>>();
        /// <summary>
        /// Compensation side for the entry of paths at the same index; both lists are appended
        /// together, so their counts match.
        /// </summary>
        List<Compensation> compensations = new List<Compensation>();

        /// <summary>
        /// Part whose operations CalculatePaths reads; set once by the constructor.
        /// </summary>
        private EntityPart prt;
        /// <summary>
        /// Linear red-to-yellow 1D texture made in CalculatePaths. PlotArc2 assigns it to straight
        /// lines, so it must exist before that method runs.
        /// </summary>
        private TextureBase texture;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private FormulaViewport viewportLayout1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label15;
        private DALVEREX.DORROTRA.UniEdit Feed;
        private System.Windows.Forms.ComboBox Material;
        private System.Windows.Forms.Label label5;
        private DALVEREX.DORROTRA.UniEdit DecIn;
        private System.Windows.Forms.Label label4;
        private DALVEREX.DORROTRA.UniEdit DecOut;
        private System.Windows.Forms.Label label3;
        private DALVEREX.DORROTRA.UniEdit AccIn;
        private System.Windows.Forms.Label label2;
        private DALVEREX.DORROTRA.UniEdit AccOut;
        private System.Windows.Forms.Label label1;
        private DALVEREX.DORROTRA.UniEdit LowFeed;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label label8;
        private DALVEREX.DORROTRA.UniEdit LagFactor;
        private System.Windows.Forms.Label label10;
        private DALVEREX.DORROTRA.UniEdit LFAng;
        private System.Windows.Forms.Label label9;
        private DALVEREX.DORROTRA.UniEdit HFAng;
        private System.Windows.Forms.CheckBox ViewLag;
        private System.Windows.Forms.CheckBox ViewFeed;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox FLIN;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.CheckBox ApplyVOC;
        private System.Windows.Forms.CheckBox ApplyTAC;
        private System.Windows.Forms.CheckBox ApplyLAG;
        private System.Windows.Forms.Label Err;
        /// <summary>
        /// Tolerance that Planner passes to PlanFeeds as err; the designer gives it a minimum of
        /// 0.001 and a default of 0.1.
        /// </summary>
        private DALVEREX.DORROTRA.UniEdit Error;

        static public double FLINFAC = 0.1;
        /// <summary>
        /// Step size in degrees for DivideFLIN: each FLINANG of cut vector rotation across a
        /// segment asks for one more sub-segment, up to ten.
        /// </summary>
        static public double FLINANG = 0.1;

        static public double LOWFEEDFACOUTER = 1.0;
        static public double LOWFEEDFACINNER = 0.5;
        static public bool ZEROTAC = true;

        static public NCSeg3D LEADIN = null;
        static public NCSeg3D LEADOUT = null;

        /// <summary>
        /// Only stores the part; nothing is computed until the Load handler calls CalculatePaths.
        /// </summary>
        public FormulaLabForm(EntityPart prt)
        {
            InitializeComponent();

            this.prt = prt;

            // These lines replace the designer's mouse bindings with pan on the middle button,
            // rotate on the right button and zoom on Ctrl+middle. They also hide the toolbar and
            // switch the camera from the designer's perspective projection to orthographic.
            viewportLayout1.UseShaders = false;
            viewportLayout1.Viewports[0].Pan.MouseButton = new MouseButton(MouseButtons.Middle, modifierKeys.None);
            viewportLayout1.Viewports[0].Rotate.MouseButton = new MouseButton(MouseButtons.Right, modifierKeys.None);
            viewportLayout1.Viewports[0].Zoom.MouseButton = new MouseButton(MouseButtons.Middle, modifierKeys.Ctrl);
            viewportLayout1.Viewports[0].ToolBar.Visible = false;
            viewportLayout1.MouseDoubleClick += ViewportLayout1_MouseDoubleClick;
            viewportLayout1.ActiveViewport.Camera.ProjectionMode = projectionType.Orthographic;
            
            // A fresh context menu replaces any designer one, and whatever items it holds are
            // removed each time it starts to open.
            this.viewportLayout1.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.viewportLayout1.ContextMenuStrip.Opening +=
            delegate (object _, System.ComponentModel.CancelEventArgs __)
            {
                this.viewportLayout1.ContextMenuStrip.Items.Clear();
            };
        }

        /// <summary>
        /// Only a middle-button double click has an effect, fitting the whole model into view;
        /// other buttons are ignored.
        /// </summary>
        private void ViewportLayout1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                viewportLayout1.ZoomFit();
            }
        }


        /// <summary>
        /// Shared by every call and instance. PlanFeeds3 resets both to false before planning, and
        /// no line in this class sets them to true.
        /// </summary>
        public static bool TVLFeedWarningBelow = false;
        public static bool TVLFeedWarningAbove = false;

        private void FormulaLabForm_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Tests node pos on the top contour, using the nearest arcs before and after it as found
        /// by Point3DVec.
        /// </summary>
        static bool IsInnerCornerTop(List<Point3DVec> pl, int pos, Compensation comp)
        {
            CamArc3d prv = Point3DVec.PrevArcTop(pl, pos);
            CamArc3d nxt = Point3DVec.NextArcTop(pl, pos);
            return IsInnerCorner(comp, prv, nxt);
        }


        /// <summary>
        /// Same test as IsInnerCornerTop, applied to the neighbouring arcs of the bottom contour.
        /// </summary>
        static bool IsInnerCornerBot(List<Point3DVec> pl, int pos, Compensation comp)
        {
            CamArc3d prv = Point3DVec.PrevArcBot(pl, pos);
            CamArc3d nxt = Point3DVec.NextArcBot(pl, pos);
            return IsInnerCorner(comp, prv, nxt);
        }

        /// <summary>
        /// Compares the end tangent of the previous arc with the start tangent of the next.
        /// Example: previous along +x and next along +y give a cross product z of +1, so isinner
        /// starts false. With ToolOnLeft it flips to true, and because the 90° turn exceeds the
        /// default 3° the corner stays inner.
        /// </summary>
        public static bool IsInnerCorner(Compensation comp, DALVEREX.Genamo.Arc3d prv, DALVEREX.Genamo.Arc3d nxt, double maxang = 3.0)
        {
            // A missing neighbour (path start or end) counts as inner, so IsInnerCorner returns
            // true there.
            if (prv == null || nxt == null)
                return true;

            CamVector3d v1 = prv.Tangent(1);
            CamVector3d v2 = nxt.Tangent(0);
            // The sign of the tangent cross product's z gives the turn direction. ToolOnLeft flips
            // it so "inner" always means turning toward the material side.
            bool isinner = v1.Cross(v2).z < 0;
            isinner = comp == Compensation.ToolOnLeft ? !isinner : isinner;

            // Turns smaller than maxang degrees are not treated as inner corners, even on the
            // inner side.
            if (isinner && v1.Angle(v2) < maxang * Calc.DTOR)
                isinner = false;

            return isinner;
        }

        /// <summary>
        /// Per-node test that PlanFeeds uses for both ends of every segment and ModifyForLag6 uses
        /// for every node.
        /// </summary>
        public static bool IsInnerCorner(List<Point3DVec> pl, int pos, Compensation comp)
        {
            // A node is inner if either the top contour or the bottom contour turns inward there.
            bool InnerTop = IsInnerCornerTop(pl, pos, comp);
            bool InnerBot = IsInnerCornerBot(pl, pos, comp);
            bool isinner = InnerTop || InnerBot;

            return isinner;
        }
        /// <summary>
        /// Rebuilds paths and compensations from the part, then plans and draws them. Operations of
        /// any other kind are skipped, so paths can be shorter than the operation list.
        /// </summary>
        void CalculatePaths()
        {
            // The first material entry is always selected before planning.
            Material.SelectedIndex = 0;

            // A new texture is created on every call, before ApplyChanges, so plotting code that
            // uses it finds it ready.
            texture = viewportLayout1.RenderContext.CreateTexture1D(new Color[] { Color.Red, Color.Yellow }, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false);

            Material2 cmat;
            Machine2 cmac;

            // The machine is needed here only for the vectorising accuracy of 3D cuts below.
            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            // New lists, so a repeated call replaces the earlier paths instead of appending to
            // them.
            paths = new List<List<Point3DVec>>();
            compensations = new List<Compensation>();

            for (int i = 0; i < prt.Part.OperationsCount; i++)
            {
                PrepBase op = prt.Part.OperationsGet(i);

                if (op is PrepCut)
                {
                    PrepCut u = op as PrepCut;
                    CamPoly2d out2d, out3d;
                    // Cutting yields a 2D profile, and ToPoint3DVec turns it into nodes that carry
                    // the operation's bevel and quality override.
                    List<Point3DVec> path = u.Cutting(out out2d, out out3d, 0, 0).ToPoint3DVec(u.bevel, u.QualityOverride);
                    paths.Add(path);
                    compensations.Add(u.Compensation);
                }
                else if (op is PrepCut3d)
                {
                    PrepCut3d u3d = op as PrepCut3d;
                    double acc = cmac.VectorizingAcc;

                    if (u3d.FlattenAcc > 0)
                        acc = u3d.FlattenAcc;

                    // A small margin is added to the vectorising accuracy before fitting. The
                    // part's own flatten accuracy overrides the machine value when it is positive.
                    List<Point3DVec> path = ArcFit3d.Execute(u3d.points, acc + 0.0001, Calc.DTOR, 0.5);
                    paths.Add(path);
                    compensations.Add(u3d.Compensation);
                }
                else if (op is PrepCut4)
                {
                    PrepCut4 u4 = op as PrepCut4;
                    List<Point3DVec> path;

                    // This operation type computes its node list itself, with no fitting step.
                    path = u4.CalculateLABFORM();

                    foreach (Point3DVec p in path)
                    {
                        // These paths come with the cut vector reversed relative to the other
                        // operations, so it is negated to match.
                        p.CutDir = -p.CutDir;
                    }

                    paths.Add(path);
                    compensations.Add(u4.Compensation);
                }
            }

            // Plans and draws every path; this also saves the current field values.
            ApplyChanges();

            // Fits the view after drawing so the new entities are in frame.
            viewportLayout1.ZoomFit();
        }

        /// <summary>
        /// Replaces each arc segment by straight pieces within acc and a 1° angular step,
        /// interpolating the full node data, including cut vector and feeds, at the start of each
        /// piece. A single point is returned as itself, and an empty list throws at the final
        /// append.
        /// </summary>
        public static List<Point3DVec> Flatten(List<Point3DVec> pts, double acc)
        {
            List<Point3DVec> res = new List<Point3DVec>();

            for (int i = 1; i < pts.Count; i++)
            {
                DALVEREX.Genamo.Arc3d arc = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                DALVEREX.Genamo.Poly3d flattened = arc.Flatten(acc, Calc.DTOR);

                for (int j = 0; j < flattened.NodeCount - 1; j++)
                {
                    // Parameter of the flattened node along the arc, which Interpolate uses to
                    // blend the two end nodes' data.
                    double param = arc.Param(flattened[j]);
                    Point3DVec p1v = pts[i - 1].Interpolate(pts[i], param);
                    // Cleared so that every piece becomes a straight line between consecutive
                    // result points.
                    p1v.ArcPos = null;
                    res.Add(p1v);
                }
            }

            // The last point is kept as it is. The loop above adds every flattened node except the
            // last one of each arc.
            res.Add(pts[pts.Count - 1]);

            for (int i = 1; i < res.Count; i++)
            {
                // Each point's end feed is taken from the next point's start feed, so segment
                // feeds chain continuously.
                res[i - 1].Feed2 = res[i].Feed;
            }

            return res;
        }


        /// <summary>
        /// Clears all viewport entities, then draws a green polyline along the bottom of each path,
        /// at position minus cut vector. ApplyChanges calls it before Planner so that the planner's
        /// entities are added to an empty model.
        /// </summary>
        private void PlotPaths()
        {
            viewportLayout1.Entities.Clear();

            List<Entity> def = new List<Entity>();

            List<List<CamArc3d>> arcs = new List<List<CamArc3d>>();

            foreach (List<Point3DVec> path in paths)
            {
                List<Point3D> line = new List<Point3D>();
                List<CamArc3d> rarc = new List<CamArc3d>();
                LinearPath lp;

                for (int i = 1; i < path.Count; i++)
                {
                    CamArc3d c = new Arc3d(path[i - 1].Position, path[i - 1].ArcPos, path[i].Position);
                    rarc.Add(c);
                }

                for (int i = 0; i < path.Count - 0; i++)
                {
                    CamPoint3d p1 = path[i].Position - path[i].CutDir;
                    Line l = new Line(path[i].Position.x, path[i].Position.y, path[i].Position.z, p1.x, p1.y, p1.z);
                    def.Add(l);
                }

                for (int i = 0; i < path.Count; i++)
                {
                    // The last node has no following segment, so only segments from node i to node
                    // i+1 are sampled; neighbouring segments both add a sample at their shared
                    // joint.
                    if (i < path.Count - 1)
                    {
                        CamArc3d a1 = new Arc3d(path[i].Position, path[i].ArcPos, path[i + 1].Position);
                        // The cut vectors are negated, so adding the interpolated vector to a
                        // point on the top curve lands on the bottom curve.
                        CamVector3d cd1 = -path[i].CutDir;
                        CamVector3d cd2 = -path[i + 1].CutDir;

                        for (int j = 0; j <= 20; j++)
                        {
                            // 21 samples per segment, drawing the bottom curve as the tip of the
                            // interpolated cut vector.
                            double t = (float)j / 20.0;
                            CamVector3d cdl = a1.InterpolateVectors(cd1, cd2, t, false, true);
                            CamPoint3d cp = a1.Eval(t);
                            line.Add(ToPoint3D(cp + cdl));
                        }
                    }
                }

                arcs.Add(rarc);

                lp = new LinearPath(line);
                viewportLayout1.Entities.Add(lp, 0, Color.Green);
            }
        }

        /// <summary>
        /// One Arc3d per consecutive pair of nodes, taking the middle point from the first node's
        /// ArcPos. n nodes give n−1 arcs, and fewer than two give an empty list.
        /// </summary>
        private List<CamArc3d> ToArcs(List<Point3DVec> path)
        {
            List<CamArc3d> arcs = new List<CamArc3d>();

            for (int i = 1; i < path.Count; i++)
            {
                CamArc3d c = new Arc3d(path[i - 1].Position, path[i - 1].ArcPos, path[i].Position);
                arcs.Add(c);
            }

            return arcs;
        }

        /// <summary>
        /// Re-plans with whatever values the fields now hold.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// SaveSettings runs first so the values about to be used are the ones stored. PlotPaths
        /// clears the model before Planner adds its entities; in the reverse order the planner
        /// output would be wiped.
        /// </summary>
        private void ApplyChanges()
        {
            SaveSettings();

            PlotPaths();

            for (int i = 0; i < paths.Count; i++)
            {
                // Paths and compensations are filled in parallel, so index i refers to the same
                // operation in both lists.
                Planner(paths[i], compensations[i]);
            }

            // Tessellates the curved entities with a 0.001 chord error and a 30° angle limit
            // before the repaint.
            viewportLayout1.Entities.RegenAllCurved(0.001, 30.0 * Calc.DTOR);
            viewportLayout1.Invalidate();
        }

        /// <summary>
        /// Writes the nine planner fields to the user configuration under fixed keys that
        /// LoadSettings reads back. The using block disposes the configuration object when done.
        /// </summary>
        private void SaveSettings()
        {
            using (var ini = new DALVEREX.DORROTRA.UserConfig(ad.ajm.foo()))
            {
                // Feed values are stored as fractions. A displayed 8 is saved as 0.08 and restored
                // by the ×100 in LoadSettings, so both scales must change together.
                ini[ad.ajm.fop()] = 0.01 * Feed.Value;
                ini[ad.ajm.foq()] = 0.01 * LowFeed.Value;
                ini[ad.ajm.fos()] = AccIn.Value;
                ini[ad.ajm.fot()] = AccOut.Value;
                ini[ad.ajm.fou()] = DecIn.Value;
                ini[ad.ajm.fow()] = DecOut.Value;
                ini[ad.ajm.fox()] = LagFactor.Value;
                ini[ad.ajm.foy()] = HFAng.Value;
                ini[ad.ajm.foz()] = LFAng.Value;
            }
        }

        /// <summary>
        /// Restores the fields from the user configuration. The second argument of each read is its
        /// default, matching the designer values: feed 0.08 shown as 8, low feed 0.3 shown as 30,
        /// the four accelerations 4, lag 1, and corner angles 3 and 90.
        /// </summary>
        private void LoadSettings()
        {
            using (var ini = new DALVEREX.DORROTRA.UserConfig(ad.ajm.foo()))
            {
                Feed.Value = ini.Real(ad.ajm.fop(), 0.08) * 100;
                LowFeed.Value = ini.Real(ad.ajm.foq(), 0.3) * 100;
                AccIn.Value = ini.Real(ad.ajm.fos(), 4);
                AccOut.Value = ini.Real(ad.ajm.fot(), 4);
                DecIn.Value = ini.Real(ad.ajm.fou(), 4);
                DecOut.Value = ini.Real(ad.ajm.fow(), 4);
                LagFactor.Value = ini.Real(ad.ajm.fox(), 1);
                HFAng.Value = ini.Real(ad.ajm.foy(), 3);
                LFAng.Value = ini.Real(ad.ajm.foz(), 90);
            }
        }

        /// <summary>
        /// Thin wrapper over PlanFeeds with a high-feed corner limit of 3° and a low-feed limit of
        /// 45°. It passes no viewport and leaves every later optional argument at its default, so
        /// there is no offset, overcut or fixed vector.
        /// </summary>
        public static List<Point3DVec> PlanFeeds2(List<Point3DVec> pl, Compensation comp, double accin, double decin, double accout, double decout, bool apply_tac, bool apply_voc, bool apply_lag, bool apply_corner, bool flin, double err)
        {
            return PlanFeeds(pl, comp, 3.0, 45.0, flin, apply_tac, apply_voc, apply_lag, apply_corner, null, err);
        }

        /// <summary>
        /// Plans a copy of pl, so the caller's nodes stay unchanged. Half of maxtooldiam becomes
        /// the offset, corner handling is off, and the returned nodes have the caller's cut vector
        /// sign again.
        /// </summary>
        public static List<Point3DVec> PlanFeeds3(List<Point3DVec> pl, Compensation comp, bool apply_tac, bool apply_voc, bool apply_lag, bool flin, double err, double maxtooldiam = 0, Vector3d fixedvector = null, double overcut = 0, double acc = 0.1, bool noopt = false, double compradius = 0)
        {
            // Both static warnings are cleared at the start of every run.
            TVLFeedWarningBelow = false;
            TVLFeedWarningAbove = false;

            List<Point3DVec> revpts = new List<Point3DVec>();

            foreach (Point3DVec p in pl)
            {
                Point3DVec p2 = new Point3DVec(p);
                // The planner works on the opposite cut-vector sign. Points are copied before
                // negating so the caller's list is left unchanged, and the result is negated back
                // below.
                p2.CutDir = -p2.CutDir;
                revpts.Add(p2);
            }

            List<Point3DVec> res = PlanFeeds(
                revpts, 
                comp, 
                3.0, 45.0, 
                flin, 
                apply_tac, 
                apply_voc, 
                apply_lag, 
                false, null, 
                err,
                maxtooldiam * 0.5,
    fixedvector: fixedvector,
                overcut: overcut,
                noopt: noopt,
                arcacc: acc,
                compradius: compradius);

            foreach (Point3DVec p in res)
            {
                p.CutDir = -p.CutDir;
            }

            return res;
        }

        /// <summary>
        /// Core planner. It marks the overcut tail and classifies each node as an inner or outer
        /// corner. It then builds one NCSeg3D per segment with feeds, low feeds and accelerations,
        /// and unless noopt is set refines them in Plan. Finally it converts back to nodes,
        /// subdivides feed ramps and applies tilt. pl is changed in place when the overcut start or
        /// an inner-corner split inserts a node.
        /// </summary>
        public static List<Point3DVec> PlanFeeds(List<Point3DVec> pl, Compensation comp, double hfcorner, double lfcorner, bool flin, bool apply_tac, bool apply_voc, bool apply_lag, bool apply_corner, Model vp = null, double err = 0.1, double offset = 0, Vector3d fixedvector = null, double overcut = 0, double arcacc = 0.1, bool noopt = false, double compradius = 0)
        {
            if (comp == Compensation.Unknown || comp == Compensation.Off)
            {
                // Without compensation there is no offset side, so the offset is forced to 0.
                offset = 0;
            }

            Material2 cmat;
            Machine2 cmac;

            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            // Static flag read by TVNode. It is reset here so the previous plan's setting does not
            // carry over.
            TVNode.TiltForward = false;

            // Forward tilt is enabled only when both the shared file exists and the machine asks
            // for it. Otherwise it stays off.
            if (CoreAPI.FileExists(CoreAPI.PathShared + ad.ajm.fpa(), 3000))
            {
                if (cmac.TiltForward)
                    TVNode.TiltForward = true;
            }

            // Source of feeds, low-feed factors and accelerations by depth and quality.
            FormulaMaterial mat = new FormulaMaterial();
            double mindis = Double.MaxValue;
            
            List<NCSeg3D> res = new List<NCSeg3D>();

            // If the overcut start cannot be split exactly, overcut handling is switched off for
            // this path rather than flagging the wrong segments.
            if (overcut > 0 && !SplitOvercut(pl, overcut))
                overcut = 0;

            // Total length of every segment longer than 0.000001; the overcut tail is measured
            // back from this total.
            double le = 0;

            for (int i = 1; i < pl.Count; i++)
            {
                DALVEREX.Genamo.Point3d p1 = pl[i - 1].Position;
                DALVEREX.Genamo.Point3d p1a = pl[i - 1].ArcPos;
                DALVEREX.Genamo.Point3d p2 = pl[i].Position;
                DALVEREX.Genamo.Arc3d ar = new Arc3d(p1, p1a, p2);

                if (ar.Length < 0.000001)
                {
                }
                else
                {
                    le += ar.Length;
                }
            }

            // zero marks the overcut tail. Once it is set it is never cleared, so every later
            // segment is planned at low speed.
            bool zero = false;
            double seglength = 10000;

            // Last accepted arc, which TurnAngle uses at inner corners. It is null before the
            // first accepted segment, and the turn angle is 0 in that case.
            CamArc3d prev = null;

            double cumlength = 0;

            // Guards the inner-corner split. It is false only straight after a split, so the
            // shortened segment is then planned without being split again.
            bool first = true;

            for (int i = 1; i < pl.Count + 0; i++)
            {
                // Each segment uses the quality of its start node.
                Quality q = pl[i - 1].Q;
                
                bool t0 = pl[i - 1].Loop;
                bool t1 = pl[i].Loop;
                // Corner type of the segment's start node and end node.
                bool outer0 = !IsInnerCorner(pl, i - 1, comp);
                bool outer1 = !IsInnerCorner(pl, i, comp);

                // Without compensation there is no inner side, so every node is treated as outer.
                if (comp == Compensation.Unknown || comp == Compensation.Off)
                {
                    outer0 = true;
                    outer1 = true;
                }

                // The first node and loop nodes always count as outer. At the path end the
                // machine's end-of-cut mode decides: mode 0 slows the end as an inner corner, and
                // any other mode treats it as outer.
                if (i == 1 || t0)
                {
                    outer0 = true;
                }
                else if (i == pl.Count - 1 || t1)
                {
                    if (cmac.EndOfCutMode == 0)
                        outer1 = false;
                    else if (cmac.EndOfCutMode == 1)
                        outer1 = true;
                    else
                        outer1 = true;
                }

                CamPoint3d p1 = pl[i - 1].Position;
                CamPoint3d p1a = pl[i - 1].ArcPos;
                CamPoint3d p2 = pl[i].Position;

                // Cut vector lengths at both ends; every formula below uses them as the engagement
                // depth.
                double d0 = pl[i - 1].CutDir.Length;
                double d1 = pl[i].CutDir.Length;

                // Both points are built from p1, so their distance compares only the two cut
                // vectors, whatever the segment length.
                CamPoint3d v0 = p1 + pl[i - 1].CutDir;
                CamPoint3d v1 = p1 + pl[i].CutDir;

                CamArc3d a = new Arc3d(p1, p1a, p2);
                
                // A segment is dropped only when it has no length and the cut vector does not
                // change. A zero-length segment that turns the head is kept, so the rotation still
                // gets planned.
                if (a.Length < 0.000001 && v0.Distance(v1) < 0.000001)
                {
                }
                else
                {
                    // Every segment starting within the last overcut length (less a 0.01
                    // tolerance) is flagged as low speed. The flag stays set for the rest of the
                    // path.
                    if (overcut > 0 && cumlength >= le - overcut - 0.01)
                        zero = true;

                    // Full feed and low entry feed for the depth and quality at each end.
                    mat.CalcFeeds(d0, q, out double feed1, out double lowfeedentry1);
                    mat.CalcFeeds(d1, q, out double feed2, out double lowfeedentry2);

                    if (cmac.EnableCentripetal && !a.Linear)
                    {
                        double radius = a.Radius;
                        // Compensation moves the real tool radius by ±compradius: a tool on the
                        // side the arc turns to (left of a counter-clockwise arc, right of a
                        // clockwise one) runs inside it, so the feed cap follows the radius that
                        // is actually cut; without compensation the tool runs on the arc.
                        double compoffset = comp == Compensation.Unknown || comp == Compensation.Off ? 0 : (comp == Compensation.ToolOnLeft) == (a.Normal.z > 0) ? -compradius : compradius;
                        radius += compoffset;

                        // A radius of zero or less after compensation would give a NaN or zero
                        // cap, so the centripetal limit is skipped in that case.
                        if (radius > 0)
                        {
                            // Centripetal limit v = sqrt(a·r). The factor 3600 (60²) turns an
                            // acceleration per second squared into a feed per minute. With a = 1
                            // and r = 10 the cap is sqrt(36000) ≈ 189.7.
                            double maxfeed = Math.Sqrt(cmac.CentripetalAcceleration * 3600.0 * radius);

                            feed1 = Math.Min(feed1, maxfeed);
                            feed2 = Math.Min(feed2, maxfeed);
                            lowfeedentry1 = Math.Min(lowfeedentry1, maxfeed);
                            lowfeedentry2 = Math.Min(lowfeedentry2, maxfeed);

                            // Keeps the low feed strictly below the cut feed after capping.
                            // Otherwise the acceleration terms (feed² − low²) below would become
                            // zero or negative. Example: both capped at 150 gives a low feed of
                            // 135.
                            if (lowfeedentry1 >= feed1)
                                lowfeedentry1 = feed1 * 0.9;

                            if (lowfeedentry2 >= feed2)
                                lowfeedentry2 = feed2 * 0.9;
                        }
                    }

                    // Without optimisation each segment keeps the raw formula feeds with zero
                    // acceleration values. Every node becomes a split node, and Plan is skipped
                    // later.
                    if (noopt)
                    {
                        res.Add(new NCSeg3D() { Arc = new Arc3d(p1, p1a, p2), CutDir1 = pl[i - 1].CutDir, CutDir2 = pl[i].CutDir, Acc = 0, Dec = 0, Feed1 = feed1, Feed2 = feed2, LowFeedOuter1 = 0, LowFeedOuter2 = 0, LowFeed1 = lowfeedentry1, LowFeed2 = lowfeedentry2, EntryFeed = feed1, ExitFeed = feed2, CornerDist1 = 0, CornerDist2 = 0, SegmentRadius = 0, Outer1 = outer0, Outer2 = outer1, TurnAngle1 = 0, TurnAngle2 = 0, Q = pl[i - 1].Q, Loop1 = t0, Loop2 = t1, AccForArc = 0, DecForArc = 0, SplitNode = true, LowSpeed = zero
,
                            ArcFac = mat.ArcFac
                        });
                    }
                    else
                    {
                        // Unscaled low and full feeds kept for the arc acceleration below, before
                        // the corner factors change lowfeedentry1 and lowfeedentry2.
                        double lfentryouter1 = lowfeedentry1;
                        double lfentryouter2 = lowfeedentry2;

                        double smallestentrystraight1 = feed1;
                        double smallestentrystraight2 = feed2;

                        // Inner and outer corner feeds, derived from the low feed before it is
                        // rescaled by corner type.
                        double feedentryinner1 = lowfeedentry1 * mat.LowFeedInner(d0, q);
                        double feedentryinner2 = lowfeedentry2 * mat.LowFeedInner(d1, q);

                        double lowfeedexitouter1 = lowfeedentry1 * mat.LowFeedOuter(d0, q);
                        double lowfeedexitouter2 = lowfeedentry2 * mat.LowFeedOuter(d1, q);

                        // At an inner corner the start feed drops with the turn angle. Above
                        // lfcorner it becomes the low outer feed, and between hfcorner and
                        // lfcorner it is blended. Example: hfcorner 3, lfcorner 90 and a 46.5°
                        // turn map to 0.5, which gives the midpoint of feed1 and the low outer
                        // feed.
                        if (!outer0)
                        {
                            double ta = TurnAngle(prev, a);

                            if (ta > lfcorner * Calc.DTOR)
                            {
                                feed1 = lowfeedexitouter1;
                            }
                            else if (ta > hfcorner * Calc.DTOR)
                            {
                                double m = Calc.Map(ta * Calc.RTOD, hfcorner, lfcorner, 0, 1);
                                feed1 = Calc.Interpolate(feed1, lowfeedexitouter1, m);
                            }
                        }

                        // From here on the low feeds depend on corner type: outer nodes use the
                        // outer factor and inner nodes the inner factor.
                        lowfeedentry1 *= outer0 ? mat.LowFeedOuter(d0, q) : mat.LowFeedInner(d0, q);
                        lowfeedentry2 *= outer1 ? mat.LowFeedOuter(d1, q) : mat.LowFeedInner(d1, q);

                        // Per-quality factors indexed from XRough to XFine; any other quality
                        // keeps the 0.2 default.
                        List<double> mm = Material2.AccDecFactors();

                        double arclength;
                        double factor = 0.2;

                        if (q == Quality.XRough)
                            factor = mm[0];
                        else if (q == Quality.Rough)
                            factor = mm[1];
                        else if (q == Quality.Medium)
                            factor = mm[2];
                        else if (q == Quality.Fine)
                            factor = mm[3];
                        else if (q == Quality.XFine)
                            factor = mm[4];                 

                        // Acceleration distance scales with engagement depth (cut vector length)
                        // times a per-quality factor. A depth of 10 with a factor of 0.2 gives 2.
                        double arc1 = d0 * factor;
                        double arc2 = d1 * factor;

                        // Fixed multiplier in both arc acceleration denominators.
                        arclength = 2.0;

                        // Acceleration that would take the arc from the low entry feed to full
                        // feed over arclength·arc1. Example: feed 100, low 30, arc1 = 10·0.2 = 2
                        // gives (10000 − 900) / (2·2·2) = 1137.5.
                        double acc1 = (smallestentrystraight1 * smallestentrystraight1 - lfentryouter1 * lfentryouter1) / (2.0 * arclength * arc1);
                        double dec1 = (smallestentrystraight2 * smallestentrystraight2 - lfentryouter2 * lfentryouter2) / (2.0 * arclength * arc2);

                        double acc = mat.AccIn(d0, q);
                        double acco = mat.AccOut(d0, q);
                        double dec = mat.DecIn(d1, q);
                        double deco = mat.DecOut(d1, q);

                        // All three acceleration values are collapsed to the outer acceleration.
                        // On water machines the values are recomputed just below.
                        acc = acco;
                        dec = acco;
                        deco = acco;

                        if (cmac.Type == MachineType.WATER)
                        {
                            acc = acco = mat.AccWater(d0, arc1);
                            dec = deco = mat.DecWater(d1, arc2);

                            // Fallback order for water: the formula value first, then the selected
                            // thickness's stored distance, then 1. This ensures the divisions
                            // below never use a zero divisor.
                            if (acc == 0 && cmat.SelectedThickness.WaterAccDist != 0)
                                acc = acco = cmat.SelectedThickness.WaterAccDist;

                            if (dec == 0 && cmat.SelectedThickness.WaterDecDist != 0)
                                dec = deco = cmat.SelectedThickness.WaterDecDist;

                            if (acc == 0)
                                acc = acco = 1;

                            if (dec == 0)
                                dec = deco = 1;
                        }

                        if (!outer0)
                        {
                            seglength = 0;
                        }

                        double accel3 = 0;
                        double decel3 = 0;

                        if (outer0)
                        {
                            // Same v² = v0² + 2·a·s form as above: the acceleration needed to go
                            // from the entry low feed to the segment feed over distance acc·arc1.
                            accel3 = (feed1 * feed1 - lowfeedentry1 * lowfeedentry1) / (2.0 * acco * arc1);
                        }
                        else
                        {
                            accel3 = (feed1 * feed1 - lowfeedentry1 * lowfeedentry1) / (2.0 * acc * arc1);
                        }

                        // Same form for the end of the segment: the rate needed to slow from feed2
                        // to the end low feed over deco·arc2 or dec·arc2.
                        if (outer1)
                        {
                            decel3 = (feed2 * feed2 - lowfeedentry2 * lowfeedentry2) / (2.0 * deco * arc2);
                        }
                        else
                        {
                            decel3 = (feed2 * feed2 - lowfeedentry2 * lowfeedentry2) / (2.0 * dec * arc2);
                        }

                        // In the overcut tail the segment runs at its low feeds. End-of-cut mode 0
                        // lowers both ends further, to the inner-corner feed.
                        if (zero)
                        {
                            feed1 = lowfeedentry1;
                            feed2 = lowfeedentry2;

                            if (cmac.EndOfCutMode == 0)
                            {
                                lowfeedentry1 = feed1 = feedentryinner1;
                                lowfeedentry2 = feed2 = feedentryinner2;
                            }
                        }

                        // The machine's maximum cutting speed caps all four feeds. This comes
                        // after the overcut handling, so the tail is capped as well.
                        feed1 = Math.Min(feed1, cmac.SpeedMaxCutting);
                        feed2 = Math.Min(feed2, cmac.SpeedMaxCutting);
                        lowfeedentry1 = Math.Min(lowfeedentry1, cmac.SpeedMaxCutting);
                        lowfeedentry2 = Math.Min(lowfeedentry2, cmac.SpeedMaxCutting);

                        // SplitNode is cleared where the start node is a TacPos node. Unless Plan
                        // changes the flag, To3DVec later marks that start as TacPos again, so
                        // tilt anchors survive planning.
                        NCSeg3D nnc = new NCSeg3D() { Arc = new Arc3d(p1, p1a, p2), CutDir1 = pl[i - 1].CutDir, CutDir2 = pl[i].CutDir, Acc = accel3, Dec = decel3, Feed1 = feed1, Feed2 = feed2, LowFeedOuter1 = lowfeedexitouter1, LowFeedOuter2 = lowfeedexitouter2, LowFeed1 = lowfeedentry1, LowFeed2 = lowfeedentry2, EntryFeed = feed1, ExitFeed = feed2, CornerDist1 = 0, CornerDist2 = 0, SegmentRadius = 0, Outer1 = outer0, Outer2 = outer1, TurnAngle1 = 0, TurnAngle2 = 0, Q = pl[i - 1].Q, Loop1 = t0, Loop2 = t1, AccForArc = acc1, DecForArc = dec1, SplitNode = !(pl[i - 1].TacPos), LowSpeed = zero
,
                            ArcFac = mat.ArcFac
                        };

                        // Only an inner-corner start is split, and only on the first pass.
                        // CalcCorner takes the last accepted segment as the neighbour before it.
                        if (!outer0 && first)
                        {
                            nnc.CalcCorner(res[res.Count - 1], null, hfcorner, lfcorner, comp, offset);

                            // Distance needed to accelerate from the corner entry feed back up to
                            // feed1. NaN (for example 0/0 when Acc is 0) is treated as no
                            // distance.
                            double len = (feed1 * feed1 - nnc.EntryFeed * nnc.EntryFeed) / (2 * nnc.Acc);

                            if (double.IsNaN(len))
                            {
                                len = 0;
                            }

                            if (len >= 0)
                            {
                                len = len + nnc.CornerDist1;

                                // The split point is inserted only if it lies inside the segment
                                // and leaves at least CornerDist1 after it. Otherwise the segment
                                // is kept whole.
                                if (len < nnc.Length && (nnc.Length - len) >= nnc.CornerDist1)
                                {
                                    // Fraction along the segment where the split falls. Example:
                                    // len 3 on an arc of length 12 gives 0.25.
                                    double param = len / nnc.Arc.Length;
                                    Point3DVec p4 = pl[i - 1].Interpolate(pl[i], param);

                                    // For an arc segment, the new first half keeps a mid point at
                                    // half the split parameter, so it stays on the same arc.
                                    if (pl[i - 1].ArcPos != null)
                                        pl[i - 1].ArcPos = nnc.Arc.Eval(param * 0.5);

                                    pl.Insert(i, p4);

                                    // Steps back so the shortened segment is processed again.
                                    // Setting first to false stops a second split of the same
                                    // corner, which would otherwise loop forever.
                                    i--;
                                    first = false;

                                    continue;
                                }
                            }
                        }

                        prev = a;
                        // Re-enables corner splitting for the next segment once a segment has been
                        // accepted.
                        first = true;

                        // Length of the accepted segments so far, compared with le to find the
                        // overcut tail.
                        cumlength += nnc.Arc.Length;
                        seglength += nnc.Arc.Length;

                        res.Add(nnc);

                        if (nnc.Arc.Length < mindis)
                            mindis = nnc.Arc.Length;
                    }
                }
            }

            // Loop flags are carried across shared nodes. A zero-length segment that starts in a
            // loop also ends in it.
            for (int i = 1; i < res.Count; i++)
            {
                if (res[i - 1].Loop2)
                {
                    res[i].Loop1 = true;
                }

                if (res[i].Length <= 0 && res[i].Loop1)
                {
                    res[i].Loop2 = true;
                }
            }

            // Plan refines the raw segments' feeds, arcs, corners and splits. With noopt set, the
            // segments are used as built.
            if (!noopt)
                res = Plan(res, err, hfcorner, lfcorner, vp, false, comp, offset, arcacc);

            // Back to nodes: each segment gives its start node with entry and exit feed, and the
            // last segment also gives its end node.
            List<Point3DVec> pts3d = To3DVec(res);
            Point3DVec.ToPartPoly(pts3d);
            // Adds intermediate nodes where the feed or the cut vector changes along a segment,
            // depending on flin and the tilt switches.
            pts3d = DivideFLIN(pts3d, flin, apply_tac, apply_voc, apply_lag);
            
            // A fixed direction replaces each cut vector while keeping its length, which is the
            // cut depth.
            if (fixedvector != null)
            {
                foreach (Point3DVec p in pts3d)
                {
                    double len = p.CutDir.Length;
                    p.CutDir = new Vector3d(fixedvector);
                    p.CutDir.Length = len;
                }
            }

            // Fixed-tilt branch: the tilt and lag angles come from the selected thickness and are
            // limited by the head's maximum tilt. Either angle is set to zero when its switch is
            // off.
            if (cmat.SelectedThickness.AWJFixedTAC)
            {
                double tac = cmat.SelectedThickness.AWJFixedTACAngle * Calc.DTOR;
                double lag = cmat.SelectedThickness.AWJFixedLAGAngle * Calc.DTOR;

                if (!apply_tac)
                    tac = 0;

                if (!apply_lag)
                    lag = 0;

                TiltFixed(pts3d, tac, lag, cmac.HeadMaxTilt * Calc.DTOR);
            }
            else if(apply_tac && !apply_lag)
                ModifyForLag6(pts3d, comp, apply_tac, apply_lag);    //Tilt angle
            else
                pts3d = TVNode.Calculate(pts3d, comp, apply_tac, apply_lag, offset);

            // After tilting, any node still tilted less than the machine minimum toward the cut
            // direction is rotated forward by that minimum.
            if (cmac.TiltForwardMin && apply_tac)
                TiltForward(pts3d, cmac.HeadMinTilt * Calc.DTOR);
            
            return pts3d;
        }

        /// <summary>
        /// Tilts the cut vector of each TacPos node, first by the corner-adjusted tac about the
        /// travel direction, then by lag about the axis perpendicular to travel and the tilted
        /// vector. Angles are in radians. TACInterpolation then fills in the nodes between.
        /// </summary>
        static void TiltFixed(List<Point3DVec> pts, double tac, double lag, double maxtilt)
        {
            Material2 cmat;
            Machine2 cmac;

            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            if (tac == 0 && lag == 0)
                return;

            // Both ends are forced to be tilt nodes, so interpolation always has anchors at the
            // start and end.
            pts[0].TacPos = true;
            pts[pts.Count - 1].TacPos = true;

            for (int i = 0; i < pts.Count; i++)
            {
                if (pts[i].TacPos)
                {
                    // Averaged travel direction at the node and the turn angle there; the turn
                    // angle is 0 at the path ends.
                    CamVector3d cd = GetCutDir(pts, i, out double turnangle);
                    cd.Normalize();
                    CamVector3d v = cd.Cross(CamVector3d.ZAxis);
                    
                    double ttac = AdjustTacWithAngle(tac, turnangle);

                    // The tilt is clamped to the head's maximum, keeping its sign.
                    if (Math.Abs(ttac) > maxtilt)
                    {
                        ttac = maxtilt * Math.Sign(ttac);
                    }

                    // The rotation axis is the travel direction, so tac leans the vector sideways
                    // across the path.
                    if (tac != 0)
                        pts[i].CutDir = pts[i].CutDir.GetRotated(ttac, cd, false);

                    if (lag != 0)
                    {
                        CamVector3d rv = new Vector3d(pts[i].CutDir);
                        rv.Normalize();
                        // Axis perpendicular to both the travel direction and the already tilted
                        // vector, so lag leans the vector forward or back along the path.
                        v = cd.Cross(rv);
                        double ceff = lag;
                        pts[i].CutDir = pts[i].CutDir.GetRotated(ceff, v, false);
                    }
                }
            }

            // With a fixed tilt, the nodes in between are interpolated linearly between tilt
            // nodes.
            TACInterpolation(pts, true);
        }


        static double AdjustTacWithAngle(double tac, double turnang)
        {
            if (tac == 0)
                return 0;

            // Tilt grows with the corner so the bottom of the cut keeps up: atan(tan(tac) /
            // cos(turn/2)). For tac = 2° and turn = 90°: 0.0349 / 0.7071 = 0.0494, giving about
            // 2.83°. A zero tac returns exactly 0 so no rotation is applied.
            return Math.Atan(Math.Tan(tac) / Math.Cos(turnang * 0.5));
        }


        /// <summary>
        /// Plots engagement depth against distance travelled: x is the accumulated segment length
        /// and y the cut vector length at that node. The result is a yellow polyline in the CAD
        /// drawing.
        /// </summary>
        static void TestEngagement(List<Point3DVec> pl)
        {
            CamPoly2d engage = new CamPoly2d();
            double cumul = 0;

            for (int i = 0; i < pl.Count; i++)
            {
                if (i > 0)
                {
                    CamArc3d a = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, pl[i].Position);
                    cumul += a.Length;
                }

                engage.Add(cumul, pl[i].CutDir.Length);
            }

            CadAPI.AddPoly(engage, DALVEREX.DORROTRA.CadColor.Yellow);
        }


        /// <summary>
        /// Raises each node whose cut vector makes less than tilt with the plane normal to the
        /// travel direction. The rotation adds the full tilt about the axis perpendicular to travel
        /// and Z, not only the shortfall.
        /// </summary>
        static void TiltForward(List<Point3DVec> pts, double tilt)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                CamVector3d cd = GetCutDir(pts, i, out double turnangle);
                cd.Normalize();

                if (new DALVEREX.Genamo.Plane3d(pts[i].Position, cd).Angle(pts[i].CutDir) < tilt)
                {
                    CamVector3d axis = cd.Cross(CamVector3d.ZAxis);
                    pts[i].CutDir = pts[i].CutDir.GetRotated(tilt, axis, false);
                }
            }
        }


        /// <summary>
        /// Searches back from node i for the nearest segment with length and forward from i for the
        /// next one, skipping zero-length segments. At a path end it returns the one tangent found.
        /// At least one non-zero segment must exist, or arc2 is null at the first return.
        /// </summary>
        static CamVector3d GetCutDir(List<Point3DVec> res, int i, out double turnangle)
        {
            CamArc3d arc1 = null;
            CamArc3d arc2 = null;

            for (int j = i - 1; j >= 0; j--)
            {
                CamArc3d seg = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);

                if (seg.Length > 0)
                {
                    arc1 = seg;
                    break;
                }
            }

            for (int j = i; j < res.Count - 1; j++)
            {
                CamArc3d seg = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);

                if (seg.Length > 0)
                {
                    arc2 = seg;
                    break;
                }
            }

            turnangle = 0;

            if (arc1 == null)
            {
                return arc2.Tangent(0);
            }

            if (arc2 == null)
            {
                return arc1.Tangent(1);
            }

            CamVector3d v1 = arc1.Tangent(1);
            CamVector3d v2 = arc2.Tangent(0);
            turnangle = v1.Angle(v2);

            // Sum of the incoming and outgoing tangents, which is not unit length; callers
            // normalise it. turnangle stays 0 at the path ends.
            return 0.5 * (v1 + v2);
        }


        /// <summary>
        /// Draws the path in the CAD drawing, flattened to 2D. Each segment's start and end feed
        /// are stored as extended data, and tilt anchor nodes are marked with a yellow circle of
        /// radius 1.
        /// </summary>
        public static void PlotTop(List<Point3DVec> res, int v)
        {
            for (int i = 1; i < res.Count; i++)
            {
                Arc3d c = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                LinkListNode<DALVEREX.DORROTRA.Entity> e = CadAPI.AddArc(c.ToArc2d(0), DALVEREX.DORROTRA.CadColor.Green);
                e.Data.SetXDATA(ad.ajm.fgy(), res[i - 1].Feed.ToString(ad.ajm.dud()));
                e.Data.SetXDATA(ad.ajm.ecf(), res[i - 1].Feed2.ToString(ad.ajm.dud()));

                if (res[i - 1].TacPos)
                {
                    CadAPI.AddCircle(new DALVEREX.Genamo.Circle2d(res[i - 1].Position.X, res[i - 1].Position.Y, 1), DALVEREX.DORROTRA.CadColor.Yellow);
                }
            }
        }

        /// <summary>
        /// Feed graph. For each segment it adds the start feed at the start distance and the end
        /// feed at the end distance, both scaled by 0.5, so feed changes between segments show as
        /// vertical steps.
        /// </summary>
        private static void PlotFeedCurve2(List<Point3DVec> split, int col)
        {
            double cumul = 0;
            double scale = 0.5;

            DALVEREX.Genamo.Poly2d p = new DALVEREX.Genamo.Poly2d();

            for (int i = 1; i < split.Count; i++)
            {
                Point3DVec c = split[i - 1];
                DALVEREX.Genamo.Arc3d arc = new Arc3d(split[i - 1].Position, split[i - 1].ArcPos, split[i].Position);
                double entry = c.Feed * scale;
                double exit = c.Feed2 * scale;
                double cum1 = cumul;
                cumul += arc.Length;
                double cum2 = cumul;
                p.Add(cum1, entry);
                p.Add(cum2, exit);
            }

            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p, col);
        }


        /// <summary>
        /// Like PlotFeedCurve2 but built from segments, with a second, cyan curve of the constant
        /// acceleration each segment needs. Example: entry 50 and exit 100 over length 10 give
        /// (10000 − 2500) / 20 = 375, drawn at 375·0.05 = 18.75. Inner-corner starts get a green
        /// point.
        /// </summary>
        private static void PlotFeedCurve(List<NCSeg3D> split)
        {
            double cumul = 0;
            double scale = 0.5;

            DALVEREX.Genamo.Poly2d p = new DALVEREX.Genamo.Poly2d();
            DALVEREX.Genamo.Poly2d p2 = new DALVEREX.Genamo.Poly2d();

            foreach (NCSeg3D c in split)
            {
                if (!c.Outer1)
                    DALVEREX.DORROTRA.CAD.CadAPI.AddPoint(new Point2d(c.Arc.StartPoint.x, c.Arc.StartPoint.y), DALVEREX.DORROTRA.CadColor.Green);

                double acc = (c.ExitFeed * c.ExitFeed - c.EntryFeed * c.EntryFeed) / (2 * c.Arc.Length);

                double entry = c.EntryFeed * scale;
                double exit = c.ExitFeed * scale;
                double cum1 = cumul;
                cumul += c.Arc.Length;
                double cum2 = cumul;
                p.Add(cum1, entry);
                p.Add(cum2, exit);

                p2.Add(cum1, acc * scale * 0.1);
                p2.Add(cum2, acc * scale * 0.1);
            }

            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p, DALVEREX.DORROTRA.CadColor.Yellow);
            DALVEREX.DORROTRA.CAD.CadAPI.AddPoly(p2, DALVEREX.DORROTRA.CadColor.Cyan);
        }

        /// <summary>
        /// Inserts a node where the overcut tail starts, le − overcut from the path start, so
        /// PlanFeeds can flag whole segments. It returns true when that point already lies on a
        /// node or was inserted. It returns false when no segment contains the point or the split
        /// fails the length check.
        /// </summary>
        private static bool SplitOvercut(List<Point3DVec> pl, double overcut)
        {
            double le = 0;

            for (int i = 1; i < pl.Count; i++)
            {
                DALVEREX.Genamo.Point3d p1 = pl[i - 1].Position;
                DALVEREX.Genamo.Point3d p1a = pl[i - 1].ArcPos;
                DALVEREX.Genamo.Point3d p2 = pl[i].Position;
                DALVEREX.Genamo.Arc3d ar = new Arc3d(p1, p1a, p2);

                if (ar.Length < 0.000001)
                {
                }
                else
                {
                    le += ar.Length;
                }
            }

            double le0 = 0;

            for (int i = 1; i < pl.Count; i++)
            {
                DALVEREX.Genamo.Point3d p1 = pl[i - 1].Position;
                DALVEREX.Genamo.Point3d p1a = pl[i - 1].ArcPos;
                DALVEREX.Genamo.Point3d p2 = pl[i].Position;
                DALVEREX.Genamo.Arc3d ar = new Arc3d(p1, p1a, p2);

                if (ar.Length < 0.000001)
                {
                    continue;
                }

                // The overcut start already falls on an existing node (within 0.01), so no split
                // is needed.
                if (DALVEREX.Genamo.Calc.Equals(le0, le - overcut, 0.01))
                {
                    return true;
                }

                if (le0 + ar.Length > le - overcut)
                {
                    // split
                    double d = (le - overcut - le0) / ar.Length;

                    Point3DVec p5 = pl[i - 1].Interpolate(pl[i], d);

                    // The first half's mid point moves to half the split parameter of the original
                    // arc, so the first half stays on that arc.
                    if (pl[i - 1].ArcPos != null)
                        pl[i - 1].ArcPos = ar.Eval(d * 0.5);

                    DALVEREX.Genamo.Arc3d a1 = new Arc3d(pl[i - 1].Position, pl[i - 1].ArcPos, p5.Position);
                    DALVEREX.Genamo.Arc3d a2 = new Arc3d(p5.Position, p5.ArcPos, pl[i].Position);

                    // A split is rejected when the two halves are longer than the original. This
                    // can happen when the interpolated mid point moves the arc; the caller then
                    // drops overcut.
                    if (a1.Length + a2.Length > ar.Length + 0.000001)
                    {
                        return false;
                    }

                    pl.Insert(i, p5);

                    return true;
                }
                else
                {
                    le0 += ar.Length;
                }
            }

            return false;
        }

        static double GetMaxTilt(List<NCSeg3D> sr)
        {
            double maxtilt = 0;

            foreach (NCSeg3D s in sr)
            {
                double ang = 0;

                // Angle from the nearest vertical, so vectors pointing up or down measure the same
                // tilt.
                if (s.CutDir1.z < 0)
                {
                    ang = s.CutDir1.Angle(-CamVector3d.ZAxis) * Calc.RTOD;
                }
                else
                {
                    ang = s.CutDir1.Angle(CamVector3d.ZAxis) * Calc.RTOD;
                }

                if (s.CutDir2.z < 0)
                {
                    ang = s.CutDir2.Angle(-CamVector3d.ZAxis) * Calc.RTOD;
                }
                else
                {
                    ang = s.CutDir2.Angle(CamVector3d.ZAxis) * Calc.RTOD;
                }

                if (ang > maxtilt)
                    maxtilt = ang;
            }

            return maxtilt;
        }

        /// <summary>
        /// Largest deviation in degrees of any cut vector from the vertical, pointing up or down;
        /// an empty list gives 0.
        /// </summary>
        static double GetMaxTilt(List<Point3DVec> sr)
        {
            double maxtilt = 0;

            foreach (Point3DVec s in sr)
            {
                double ang = 0;

                if (s.CutDir.z < 0)
                {
                    ang = s.CutDir.Angle(-CamVector3d.ZAxis) * Calc.RTOD;
                }
                else
                {
                    ang = s.CutDir.Angle(CamVector3d.ZAxis) * Calc.RTOD;
                }

                if (ang > maxtilt)
                    maxtilt = ang;
            }

            return maxtilt;
        }

        static void ValidateFeeds(List<Point3DVec> res)
        {
            for (int i = 1; i < res.Count; i++)
            {
                double feed0 = res[i].Feed;
                double feed1 = res[i - 1].Feed2;
            }
        }

        static double GetLagParam(CamArc3d a, double lag)
        {
            if (a.Linear || lag <= 0.0)
                return 0;

            double r = a.Radius;
            double x = 0.01;

            // The numerator is sqrt(2·x·r + x²) with x fixed at 0.01. For r = 100 that is sqrt(2 +
            // 0.0001) ≈ 1.4142, which is then divided by lag. Straight segments and a non-positive
            // lag return 0 before this point, so the division never sees lag ≤ 0.
            double c = Math.Sqrt(2.0 * x * r + x * x) / lag;
            return c;
        }

        /// <summary>
        /// Shows a message for every NaN feed, so a node whose two feeds are both NaN shows two
        /// messages.
        /// </summary>
        static void SanityCheck2(List<Point3DVec> res)
        {
            foreach (Point3DVec p in res)
            {
                if (double.IsNaN(p.Feed))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpb());

                if (double.IsNaN(p.Feed2))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpc());
            }
        }

        /// <summary>
        /// Draws the arc projected onto XY in a colour chosen by quality; a quality not listed
        /// stays red.
        /// </summary>
        private static void PlotQualityArc(CamArc3d a, Quality q)
        {
            Point2d p11 = new Point2d(a.StartPoint.x, a.StartPoint.y);
            Point2d p12 = new Point2d(a.MidPoint.x, a.MidPoint.y);
            Point2d p13 = new Point2d(a.EndPoint.x, a.EndPoint.y);
            Arc2d af = Arc2d.Create3p(p11, p12, p13);

            int col = DALVEREX.DORROTRA.CadColor.Red;

            switch (q)
            {
                case Quality.XRough:
                    col = DALVEREX.DORROTRA.CadColor.Red;
                    break;

                case Quality.Rough:
                    col = DALVEREX.DORROTRA.CadColor.Blue;
                    break;

                case Quality.Medium:
                    col = DALVEREX.DORROTRA.CadColor.Green;
                    break;

                case Quality.Fine:
                    col = DALVEREX.DORROTRA.CadColor.Cyan;
                    break;

                case Quality.XFine:
                    col = DALVEREX.DORROTRA.CadColor.Magenta;
                    break;
            }

            CadAPI.AddArc(af, col);
        }

        /// <summary>
        /// Splits each segment whose start and end feed differ by more than one output unit into
        /// interpolated sub-segments, so the feed changes in steps rather than in one jump. When
        /// the controller does not interpolate angles, the head also turns in steps. The step count
        /// comes from the feed difference or the cut vector rotation, capped at 50.
        /// </summary>
        static List<Point3DVec> DivideFLIN(List<Point3DVec> pts, bool flin, bool apply_tac, bool apply_voc, bool apply_lag)
        {
            // Points are added when linear feed ramping is off, or when tilt or lag is applied.
            bool addpoints = !flin || apply_tac || apply_lag;
            
            FormulaMaterial mat = new FormulaMaterial();
            
            Material2 cmat;
            Machine2 cmac;
            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            // Tolerance is one unit of the last output decimal, plus a little margin. Three
            // decimals give 0.0010001, and it is divided by 25.4 when the drawing is not metric.
            double eps = Math.Pow(0.1, cmac.DecimalsMovement) * 1.0001;

            if (!(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric))
            {
                eps /= 25.4;
            }

            List<Point3DVec> res = new List<Point3DVec>();

            for (int i = 0; i < pts.Count - 1; i++)
            {
                CamPoint3d p1 = pts[i].Position;
                CamPoint3d p1a = pts[i].ArcPos;
                CamPoint3d p2 = pts[i + 1].Position;

                CamArc3d seg = new Arc3d(p1, p1a, p2);
                double f1 = pts[i].Feed;
                double f2 = pts[i].Feed2;

                if (!Calc.Equals(f1, f2, eps) && addpoints)
                {
                    double min = Math.Min(f1, f2);
                    double f3 = Math.Max(f1, f2);
                    double d = f3 - min;
                    // The feed step is a fraction of the larger feed, set by the original depth
                    // and the quality.
                    double e = f3 * mat.StepFactor(pts[i].CutDirOriginal.Length, pts[i].Q);
                    // Number of feed steps from the feed difference and a per-depth step size.
                    // Example: feeds 100 and 40 with a step factor of 0.1 give e = 10 and 6 steps.
                    int steps = (int)Math.Floor(d / e);

                    // Rotation of the cut vector across the segment. Example: 0.35° with FLINANG
                    // 0.1 gives 3 tilt steps.
                    double ang = pts[i].CutDir.Angle(pts[i + 1].CutDir);
                    double tstep = FLINANG * Calc.DTOR;
                    int steps2 = (int)Math.Floor(ang / tstep);

                    // Tilt-angle steps are capped at 10. They only replace the feed steps when the
                    // controller does not interpolate angles itself. The total is capped at 50.
                    if (steps2 > 10)
                        steps2 = 10;

                    if (steps2 > steps && !cmac.ControllerAngleInterpolation)
                        steps = steps2;

                    int maxsteps = 50;

                    if (steps > maxsteps)
                        steps = maxsteps;

                    if (flin && steps > maxsteps)
                        steps = maxsteps;

                    // With one step or none the original node is kept; otherwise the interpolated
                    // nodes are added in its place.
                    if (steps > 1)
                    {
                        List<Point3DVec> split = pts[i].SplitInterpolated(pts[i + 1], steps);
                        res.AddRange(split);
                    }
                    else
                    {
                        res.Add(pts[i]);
                    }
                }
                else
                {
                    res.Add(pts[i]);
                }
            }

            // The final node is appended unchanged. An empty input list would fail here.
            res.Add(pts[pts.Count - 1]);

            if (!flin)
            {
                foreach (Point3DVec p in res)
                {
                    // Without linear feed ramping, each point holds the lower of its two feeds
                    // along the whole segment.
                    p.Feed2 = p.Feed = Math.Min(p.Feed, p.Feed2);
                }
            }

            return res;
        }

        /// <summary>
        /// Acceleration distance for a thickness and quality: thickness times the per-quality
        /// factor times AccIn. Example: 10 · 0.2 · 4 = 8.
        /// </summary>
        private static double GetAccDist(double thickness, Quality qual)
        {
            FormulaMaterial mat = new FormulaMaterial();

            List<double> mm = Material2.AccDecFactors();

            double factor = 0.2;

            if (qual == Quality.XRough)
                factor = mm[0];
            else if (qual == Quality.Rough)
                factor = mm[1];
            else if (qual == Quality.Medium)
                factor = mm[2];
            else if (qual == Quality.Fine)
                factor = mm[3];
            else if (qual == Quality.XFine)
                factor = mm[4];

            double arc = thickness * factor;

            double acc = mat.AccIn(thickness, qual);

            double vv = arc * acc;

            return vv;
        }

        /// <summary>
        /// Sets tilt and lag on every node from the material formula in two passes. The first pass
        /// builds a TVLMod per node from unmodified data: bottom tangents, tilt direction,
        /// corner-adjusted tac, lag, where the feed lies between low and full, and the run length
        /// since the last sharp inner corner. The second pass applies them in node order.
        /// </summary>
        static void ModifyForLag6(List<Point3DVec> res, Compensation comp, bool apply_tac, bool apply_lag)
        {
            Material2 cmat;
            Machine2 cmac;

            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            FormulaMaterial mat = new FormulaMaterial();

            // Sign for the material side. ToolOnLeft flips the tilt direction.
            double f = (comp == Compensation.ToolOnLeft) ? -1 : 1;

            // Without compensation there is no material side, so tilt is turned off and only lag
            // can remain; with both off the nodes are left unchanged.
            if (comp == Compensation.Unknown || comp == Compensation.Off)
            {
                apply_tac = false;
            }

            if (!apply_lag && !apply_tac)
                return;

            List<TVLMod> tvls = new List<TVLMod>();

            double seglength = 0;
            bool zero = false;

            for (int i = 0; i < res.Count; i++)
            {
                Point3DVec p = res[i];

                // Full and low feed for this node's depth and quality.
                mat.CalcFeeds(p.CutDir.Length, p.Q, out double max, out double min);

                bool outer = !IsInnerCorner(res, i, comp);

                min = min * (outer ? mat.LowFeedOuter(p.CutDir.Length, p.Q) : mat.LowFeedInner(p.CutDir.Length, p.Q));

                // Where the feed sits between the low and the full feed, from 0 to 1. Example:
                // feed 70 between 40 and 100 gives 0.5.
                double pc = (p.Feed - min) / (max - min);
                pc = Calc.Clamp(pc, 0, 1);

                // Tilt, lag and a formula parameter for the node's depth and its actual feed.
                mat.TVL(p.CutDir.Length, p.Feed, out double tac, out double lag, out double param);

                // Only half of the formula's tilt and lag is applied, with the sign reversed.
                tac = -tac * 0.5;
                lag = -lag * 0.5;

                bool straight = false;
                double turnangle = 0;
                Arc3d a1 = null;
                Arc3d a2 = null;

                // End nodes have no segment on one side, so their turn angle stays 0.
                if (i > 0 && i < res.Count - 1)
                {
                    a1 = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                    a2 = new Arc3d(res[i].Position, res[i].ArcPos, res[i + 1].Position);
                    turnangle = TurnAngle(a1, a2);

                    // Sharp inner corners over 30° restart the straight-run distance kept in
                    // TVLMod.
                    if (!outer && turnangle > (30.0 * Calc.DTOR))
                    {
                        straight = true;
                    }
                }

                CamVector3d eng1, eng2;
                // Tangents of the bottom curve, top minus original cut vector, arriving at and
                // leaving the node.
                GetCutDirBottom(res, i, out eng1, out eng2);
                eng1.Normalize();
                eng2.Normalize();

                // The cross product of bottom travel and the original cut vector gives the
                // sideways tilt direction; f reverses it for ToolOnLeft.
                CamVector3d vtac1 = eng1.Cross(p.CutDirOriginal * f);
                CamVector3d vtac2 = eng2.Cross(p.CutDirOriginal * f);

                CamVector3d vtac;

                if (tac != 0)
                {
                    vtac1.Length = Math.Abs(tac);
                    vtac2.Length = Math.Abs(tac);

                    // Compensate for more material to cut at sharp corners
                    double tac2 = Math.Abs(tac / Math.Cos(turnangle * 0.5));

                    // Example: tac 1° at a 60° turn becomes 1 / cos 30° ≈ 1.155°, and the original
                    // sign is kept.
                    tac = (tac < 0) ? -tac2 : tac2;
                }

                vtac1.Normalize();
                vtac2.Normalize();

                // The bisector of the arriving and leaving directions gives a single tilt
                // direction at a corner.
                vtac = vtac1.Bisector(vtac2);
                vtac.Normalize();

                if (straight)
                {
                    seglength = 0;
                    zero = true;
                }
                else if (zero)
                {
                    if (a1 != null)
                        seglength += a1.Length;
                }

                tvls.Add(new TVLMod(eng1, eng2, vtac, tac, lag, param, straight, pc, seglength));
            }


            for (int i = 0; i < res.Count; i++)
            {
                // End nodes get null for their missing neighbour.
                Point3DVec next = (i == res.Count - 1) ? null : res[i + 1];
                Point3DVec prev = (i == 0) ? null : res[i - 1];
                tvls[i].Apply2(res[i], apply_lag, apply_tac, prev, next);
            }

            // Tilt alone is smoothed between anchors. When lag is also on, the per-node result is
            // kept as it is.
            if (apply_tac && !apply_lag)
                TACInterpolation(res, cmat.SelectedThickness.AWJFixedTAC);
        }

        /// <summary>
        /// Keeps the tilt at anchor nodes and recomputes the nodes between them. Anchors are the
        /// two ends and TacPos nodes: all of them with a fixed tilt, otherwise only those where the
        /// path turns by more than 1°.
        /// </summary>
        private static void TACInterpolation(List<Point3DVec> res, bool fixedtac)
        {
            List<int> vertices = new List<int>();
            List<double> cumuls = new List<double>();
            double cumul = 0;

            for (int i = 0; i < res.Count; i++)
            {
                bool vertice = false;

                if (fixedtac && res[i].TacPos)
                {
                    vertice = true;
                }
                else if (i == 0 || i == res.Count - 1)
                {
                    vertice = true;
                }
                else if (res[i].TacPos)
                {
                    Arc3d arc1 = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                    Arc3d arc2 = new Arc3d(res[i].Position, res[i].ArcPos, res[i + 1].Position);

                    double maxturndif = Math.Abs(TurnAngle(arc1, arc2));

                    // Without a fixed tilt, a node is an anchor only if the path turns by more
                    // than 1° there.
                    if (maxturndif > (1.0 * Calc.DTOR))
                    {
                        vertice = true;
                    }
                }

                if (vertice)
                {
                    vertices.Add(i);
                }

                // cumuls[i] is the path length from node 0 to node i.
                if (i > 0)
                {
                    Arc3d seg = new Arc3d(res[i - 1].Position, res[i - 1].ArcPos, res[i].Position);
                    cumul += seg.Length;
                }

                cumuls.Add(cumul);
            }

            // Fewer than three anchors means only the two end nodes. In that case no interpolation
            // is done.
            if (vertices.Count < 3)
                return;

            for (int i = 1; i < vertices.Count; i++)
            {
                int st = vertices[i - 1];
                int en = vertices[i];

                // A three-point arc through the start anchor, the middle node and the end anchor.
                // It guides the vector interpolation along curved stretches.
                Arc3d arc = new Arc3d(res[st].Position, res[(st + en) / 2].Position, res[en].Position);

                // Example: anchors at lengths 0 and 20 and a node at 5 give per = 0.25.
                double cum1 = cumuls[st];
                double cum2 = cumuls[en];

                for (int j = st + 1; j < en; j++)
                {
                    // The position between anchors is measured by accumulated path length, not by
                    // node index.
                    double per = Calc.Map(cumuls[j], cum1, cum2, 0, 1);
                    per = Calc.Clamp(per, 0, 1);

                    // Straight blend of the two anchor vectors, which a fixed tilt uses directly.
                    CamVector3d v3 = res[st].CutDir.Interpolate(res[en].CutDir, per);

                    if (fixedtac)
                    {
                        res[j].CutDir = v3;
                    }
                    else
                    {
                        // Otherwise the blend follows the guide arc, and MixInTAC keeps the node's
                        // own tilt size while taking the blended direction.
                        v3 = arc.InterpolateVectors(res[st].CutDir, res[en].CutDir, per);
                        res[j].CutDir = MixInTAC(res[j].Position, res[j].CutDirOriginal, res[j].CutDir, v3);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the vector projected onto XY, as a line from the point to the point minus the
        /// vector.
        /// </summary>
        private static void PlotVec(DALVEREX.Genamo.Point3d pt, DALVEREX.Genamo.Vector3d v, int col)
        {
            Point2d p1 = new Point2d(pt.x, pt.y);
            CamPoint3d p2 = pt - v;

            Point2d p3 = new Point2d(p2.x, p2.y);

            DALVEREX.DORROTRA.CAD.CadAPI.AddLine(p1, p3, col);
        }

        /// <summary>
        /// Rotates the original vector by its current tilt angle within the plane spanned by the
        /// original and the interpolated vector, so the result keeps tacnor's length and tilt size.
        /// </summary>
        private static CamVector3d MixInTAC(CamPoint3d pos, CamVector3d orig, CamVector3d tacnor, CamVector3d tacint)
        {
            double ang = orig.Angle(tacnor);
            CamVector3d axis = orig.Cross(tacint);
            double dot = orig.Dot(tacnor);

            CamVector3d a1 = orig.GetRotated(ang, axis, true);
            a1.Length = tacnor.Length;

            CamVector3d a2 = orig.GetRotated(-ang, axis, true);
            a2.Length = tacnor.Length;

            double ang1 = tacnor.Angle(a1);
            double ang2 = tacnor.Angle(a2);

            // Of the two rotations of the original vector by the same angle, the one closer to the
            // current vector is kept. This preserves tilt magnitude and follows the interpolated
            // direction.
            if (ang1 < ang2)
            {
                return a1;
            }
            else
            {
                return a2;
            }
        }

        /// <summary>
        /// Unsigned turn in radians, from 0 to π, between the end tangent of a1 and the start
        /// tangent of a2; a perpendicular turn gives π/2. A missing arc gives 0.
        /// </summary>
        private static double TurnAngle(DALVEREX.Genamo.Arc3d a1, DALVEREX.Genamo.Arc3d a2)
        {
            if (a1 == null || a2 == null)
                return 0;

            CamVector3d v1 = a1.Tangent(1);
            CamVector3d v2 = a2.Tangent(0);

            double ang = v1.Angle(v2);

            return ang;
        }

        /// <summary>
        /// Bottom-curve tangents around node i: tv1 arriving and tv2 leaving. Each bottom arc runs
        /// through the start, middle and end points offset by the original cut vectors, and
        /// zero-length ones are skipped. At a path end the one available tangent is used for both,
        /// so at least one bottom arc must have length.
        /// </summary>
        private static void GetCutDirBottom(List<Point3DVec> res, int i, out CamVector3d tv1, out CamVector3d tv2)
        {
            CamArc3d arc1 = null;
            CamArc3d arc2 = null;

            for (int j = i - 1; j >= 0; j--)
            {
                CamArc3d arc = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);
                CamVector3d v = arc.InterpolateVectors(res[j].CutDirOriginal, res[j + 1].CutDirOriginal, 0.5);

                CamArc3d bottom = new Arc3d(res[j].Position - res[j].CutDirOriginal, arc.MidPoint - v, res[j + 1].Position - res[j + 1].CutDirOriginal);

                if (bottom.Length > 0)
                {
                    arc1 = bottom;
                    break;
                }
            }

            for (int j = i; j < res.Count - 1; j++)
            {
                CamArc3d arc = new Arc3d(res[j].Position, res[j].ArcPos, res[j + 1].Position);
                CamVector3d v = arc.InterpolateVectors(res[j].CutDirOriginal, res[j + 1].CutDirOriginal, 0.5);

                CamArc3d bottom = new Arc3d(arc.StartPoint - res[j].CutDirOriginal, arc.MidPoint - v, arc.EndPoint - res[j + 1].CutDirOriginal);

                if (bottom.Length > 0)
                {
                    arc2 = bottom;
                    break;
                }
            }

            if (arc1 == null)
            {
                tv1 = arc2.Tangent(0);
            }
            else
            {
                tv1 = arc1.Tangent(1);
            }

            if (arc2 == null)
            {
                tv2 = arc1.Tangent(1);
            }
            else
            {
                tv2 = arc2.Tangent(0);
            }
        }

        /// <summary>
        /// Plans one path with the values in the fields, draws the feed-coloured result and lists
        /// each node's feeds. It does nothing when GetMatMac fails.
        /// </summary>
        void Planner(List<Point3DVec> pl, Compensation comp)
        {
            Material2 mat;
            Machine2 mac;

            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            // Starting values, replaced below by the HFAng, LFAng and Error fields.
            double err = 0.1;
            double hfcorner = 3.0;
            double lfcorner = 90.0;

            double feed = Feed.Value;
            double lowfeed = LowFeed.Value;
            double accin = AccIn.Value;
            double accout = AccOut.Value;
            double decin = DecIn.Value;
            double decout = DecOut.Value;
            double lag = LagFactor.Value;
            int selmat = Material.SelectedIndex;

            hfcorner = HFAng.Value;
            lfcorner = LFAng.Value;
            err = Error.Value;

            // Corner handling is on and the viewport is passed as vp; offset and the later
            // optional arguments keep their defaults.
            List<Point3DVec> res = PlanFeeds(pl, comp, hfcorner, lfcorner, FLIN.Checked, ApplyTAC.Checked, ApplyVOC.Checked, ApplyLAG.Checked, true, viewportLayout1, err);

            Plot(res);

            listBox1.BeginUpdate();
            // Both are cleared on every call, so after ApplyChanges has run all paths they hold
            // only the last path's nodes.
            listBox1.Items.Clear();
            FeedLines.Clear();

            List<Point3D> circs = new List<Point3D>();

            for (int i = 0; i < res.Count; i++)
            {
                Point3D p;
                Vector3D v;
                Vector3D v2;

                p = ToPoint3D(res[i].Position);
                v = ToVector3D(res[i].CutDirOriginal);
                v2 = ToVector3D(res[i].CutDir);

                FeedLines.Add(new Line(p, p - v));

                // Blue shows the final cut vector and salmon the original one, both drawn from the
                // node downward.
                viewportLayout1.Entities.Add(new Line(p, p - v2), 0, Color.Blue);
                viewportLayout1.Entities.Add(new Line(p, p - v), 0, Color.LightSalmon);

                // Bottom end of the final cut vector; after the loop these points are joined into
                // the red polyline.
                circs.Add(p - v2);

                // One list row per planned point. Row i matches FeedLines[i], which the selection
                // handler relies on.
                listBox1.Items.Add(ad.ajm.fpd() + res[i].Feed.ToString(ad.ajm.ecf()) + ad.ajm.fpe() + res[i].Feed2.ToString(ad.ajm.ecf()));
            }

            viewportLayout1.Entities.Add(new devDept.Eyeshot.Entities.LinearPath(circs), 0, Color.Red);

            listBox1.EndUpdate();
            // Selecting row 0 fires listBox1_SelectedIndexChanged, which hands that row's line to
            // the viewport.
            listBox1.SelectedIndex = 0;
        }

        /// <summary>
        /// Sideways direction at node i: the bisector of the perpendiculars formed by the arriving
        /// and leaving top tangents with the current cut vector times sign. End nodes use their one
        /// tangent twice.
        /// </summary>
        static CamVector3d GetBisector(List<Point3DVec> pts, int i, double sign)
        {
            CamVector3d v1, v2;

            v1 = null;
            v2 = null;

            if (i == 0)
            {
                CamArc3d arc = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                v1 = arc.Tangent(0);
                v2 = arc.Tangent(0);
            }
            else if (i == pts.Count - 1)
            {
                CamArc3d arc = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                v1 = arc.Tangent(1);
                v2 = arc.Tangent(1);
            }
            else
            {
                CamArc3d a1 = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                v1 = a1.Tangent(1);

                CamArc3d a2 = new Arc3d(pts[i].Position, pts[i].ArcPos, pts[i + 1].Position);
                v2 = a2.Tangent(0);
            }

            CamVector3d p1 = v1.Cross(pts[i].CutDir * sign);
            CamVector3d p2 = v2.Cross(pts[i].CutDir * sign);
            p1.Normalize();
            p2.Normalize();

            CamVector3d bi = p1.Bisector(p2);
            bi.Normalize();
            return bi;
        }

        /// <summary>
        /// Draws feed against distance travelled as a red curve in the XZ plane of the viewport,
        /// with one vertex per node at that node's start feed.
        /// </summary>
        private void PlotFeedCurve(List<Point3DVec> pts, int v)
        {
            Poly2d feedcurv = new Poly2d();

            double cumul = 0;
            feedcurv.Add(cumul, pts[0].Feed);

            for (int i = 1; i < pts.Count; i++)
            {
                Arc3d arc = new Arc3d(pts[i - 1].Position, pts[i - 1].ArcPos, pts[i].Position);
                cumul += arc.Length;
                feedcurv.Add(cumul, pts[i].Feed);
            }

            Entity ent = (Entity)BevAPI.Poly2dToICurve(feedcurv, Plane.XZ);

            viewportLayout1.Entities.Add(ent, 0, Color.Red);
        }

        /// <summary>
        /// Turns n segments into n + 1 nodes. Each segment gives its start node with entry and exit
        /// feed, and the last segment also gives its end node with the exit feed twice. Arc
        /// segments keep their mid point as ArcPos, and an empty list gives an empty result.
        /// </summary>
        private static List<Point3DVec> To3DVec(List<NCSeg3D> split, bool plot = false)
        {
            List<Point3DVec> res = new List<Point3DVec>();

            double shortest = Double.MaxValue;

            for (int i = 0; i < split.Count; i++)
            {
                Arc3d c = new Arc3d(split[i].Arc);

                if (plot)
                {
                    CadAPI.AddArc(c.ToArc2d(0), split[i].SplitNode ? DALVEREX.DORROTRA.CadColor.Green : DALVEREX.DORROTRA.CadColor.Cyan);
                }

                if (split[i].Arc.Length < shortest)
                    shortest = split[i].Arc.Length;

                Point3DVec p = new Point3DVec(split[i].Arc.StartPoint, split[i].CutDir1, split[i].EntryFeed, split[i].ExitFeed);
                p.Q = split[i].Q;

                if (!split[i].Arc.Linear)
                    p.ArcPos = split[i].Arc.MidPoint;

                if (!split[i].SplitNode)
                    p.TacPos = true;

                p.AllowSplit = split[i].AllowSplit;

                res.Add(p);

                if (i == split.Count - 1)
                {
                    p = new Point3DVec(split[i].Arc.EndPoint, split[i].CutDir2, split[i].ExitFeed, split[i].ExitFeed);
                    p.Q = split[i].Q;
                    p.AllowSplit = split[i].AllowSplit;

                    res.Add(p);
                }
            }

            return res;
        }

        Point3D ToPoint3D(DALVEREX.Genamo.Point3d pt)
        {
            return new Point3D(pt.x, pt.y, pt.z);
        }

        Vector3D ToVector3D(DALVEREX.Genamo.Vector3d v)
        {
            return new Vector3D(v.x, v.y, v.z);
        }

        /// <summary>
        /// True at both path ends and where the path turns clockwise seen from above. Example:
        /// arriving along +x and leaving along −y give cross z = −1, so the result is true. Unlike
        /// IsInnerCorner it ignores compensation.
        /// </summary>
        static bool IsOutsideCorner(List<Point3DVec> pl, int pos)
        {
            if (pos <= 0)
                return true;

            if (pos >= pl.Count - 1)
                return true;

            CamPoint3d p1 = pl[pos - 1].Position;
            CamPoint3d p2 = pl[pos].Position;
            CamPoint3d p3 = pl[pos + 1].Position;
            CamPoint3d p1a = pl[pos - 1].ArcPos;
            CamPoint3d p2a = pl[pos].ArcPos;

            CamArc3d a1 = new Arc3d(p1, p1a, p2);
            CamArc3d a2 = new Arc3d(p2, p2a, p3);

            CamVector3d v1 = a1.Tangent(1);
            CamVector3d v2 = a2.Tangent(0);

            bool c1 = v1.Cross(v2).z < 0;

            return c1;
        }

        /// <summary>
        /// Smallest of the eight feed fields over all segments; Double.MaxValue when the list is
        /// empty.
        /// </summary>
        private static double GetMinFeed(List<NCSeg3D> segs)
        {
            double min = Double.MaxValue;

            foreach (NCSeg3D s in segs)
            {
                if (s.Feed1 < min)
                    min = s.Feed1;

                if (s.Feed2 < min)
                    min = s.Feed2;

                if (s.EntryFeed < min)
                    min = s.EntryFeed;

                if (s.ExitFeed < min)
                    min = s.ExitFeed;

                if (s.LowFeed1 < min)
                    min = s.LowFeed1;

                if (s.LowFeed2 < min)
                    min = s.LowFeed2;

                if (s.LowFeedOuter1 < min)
                    min = s.LowFeedOuter1;

                if (s.LowFeedOuter2 < min)
                    min = s.LowFeedOuter2;
            }


            return min;
        }

        /// <summary>
        /// Refinement pipeline in a fixed order: AWJ feed scaling, local arc radius, corner data
        /// from both neighbours, feed balancing, corner splitting, further splitting where allowed,
        /// and removal of empty segments. With plot set, the result is also drawn in the CAD
        /// drawing.
        /// </summary>
        static List<NCSeg3D> Plan(List<NCSeg3D> segs, double err, double hfcorner, double lfcorner, Model vp, bool plot, Compensation comp, double offset, double arcacc)
        {
            Material2 cmat;
            Machine2 cmac;

            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            // Feed scaling for top/bottom length runs only on abrasive machines, and before arc
            // fitting and corner calculation use the feeds.
            if (cmac.Type == MachineType.AWJ)
            {
                Angular(segs);
            }

            LocalArcFit(segs, arcacc);

            for (int i = 0; i < segs.Count; i++)
            {
                NCSeg3D prev = (i == 0) ? null : segs[i - 1];
                NCSeg3D next = (i == segs.Count - 1) ? null : segs[i + 1];

                segs[i].CalcCorner(prev, next, hfcorner, lfcorner, comp, offset);
            }

            Balance(segs);

            List<NCSeg3D> csplit = CornerSplit(segs);

            List<NCSeg3D> nclist = new List<NCSeg3D>();

            foreach (NCSeg3D s in csplit)
            {
                if (!s.AllowSplit)
                {
                    nclist.Add(s);
                }
                else
                {
                    // Only the first piece of a split keeps the original node flag. Later pieces
                    // are plain split nodes.
                    List<NCSeg3D> ncs = s.Split2();

                    ncs[0].SplitNode = s.SplitNode;

                    for (int k = 1; k < ncs.Count; k++)
                        ncs[k].SplitNode = true;

                    nclist.AddRange(ncs);
                }
            }

            nclist = Clean(nclist);

            if (plot)
            {
                foreach (NCSeg3D s in nclist)
                {
                    CadAPI.AddArc(s.Arc.ToArc2d(0), s.SplitNode ? DALVEREX.DORROTRA.CadColor.Yellow : DALVEREX.DORROTRA.CadColor.Magenta);
                }
            }

            return nclist;
        }

        /// <summary>
        /// Draws a yellow CAD point on each inner-corner segment where it would reach its low outer
        /// feed: (LowFeedOuter1² − EntryFeed²) / (2·Acc) plus CornerDist1, when that is shorter
        /// than TLength. The list is returned unchanged.
        /// </summary>
        static List<NCSeg3D> InnerCornerSplit(List<NCSeg3D> segs)
        {
            for (int i = 0; i < segs.Count; i++)
            {
                NCSeg3D s = segs[i];

                if (!s.Outer1)
                {
                    double entry = s.LowFeedOuter1;

                    double l = ((entry * entry) - (s.EntryFeed * s.EntryFeed)) / (2.0 * s.Acc);

                    if (l > 0)
                    {
                        l = l + s.CornerDist1;

                        if (l < s.TLength)
                        {
                            double par = l / s.Arc.Length;

                            DALVEREX.DORROTRA.CAD.CadAPI.AddPoint(s.Arc.Eval(par), DALVEREX.DORROTRA.CadColor.Yellow);
                        }
                    }
                }
            }

            return segs;
        }


        /// <summary>
        /// Draws segments in the CAD drawing with their cut vectors, yellow at split nodes and
        /// magenta otherwise, and stores the feeds and loop flags as extended data on each arc.
        /// </summary>
        static void PlotSegs(List<NCSeg3D> segs, int col = DALVEREX.DORROTRA.CadColor.Green)
        {
            Poly2d p = new Poly2d();

            foreach (NCSeg3D s in segs)
            {
                Point2d p1 = new Point2d(s.Arc.StartPoint.x, s.Arc.StartPoint.y);
                Point2d p2 = new Point2d(s.Arc.EndPoint.x, s.Arc.EndPoint.y);

                Vector2d v1 = new Vector2d(s.CutDir1.x, s.CutDir1.y);
                Vector2d v2 = new Vector2d(s.CutDir2.x, s.CutDir2.y);

                if (s.SplitNode)
                {
                    CadAPI.AddLine(p1, p1 - v1, DALVEREX.DORROTRA.CadColor.Yellow);
                }
                else
                {
                    CadAPI.AddLine(p1, p1 - v1, DALVEREX.DORROTRA.CadColor.Magenta);
                }

                CadAPI.AddLine(p2, p2 - v2, DALVEREX.DORROTRA.CadColor.Magenta);
                var segArc = CadAPI.AddArc(s.Arc.ToArc2d(0), col);

                segArc.Data.SetXDATA(ad.ajm.fgy(), s.Feed1.ToString(ad.ajm.dud()));
                segArc.Data.SetXDATA(ad.ajm.ecf(), s.Feed2.ToString(ad.ajm.dud()));
                segArc.Data.SetXDATA(ad.ajm.fpf(), s.EntryFeed.ToString(ad.ajm.dud()));
                segArc.Data.SetXDATA(ad.ajm.fpg(), s.ExitFeed.ToString(ad.ajm.dud()));
                segArc.Data.SetXDATA(ad.ajm.fph(), s.Loop1.ToString());
                segArc.Data.SetXDATA(ad.ajm.fpi(), s.Loop2.ToString());
            }
        }


        static void ValidateFeeds(List<NCSeg3D> segs)
        {
            foreach (NCSeg3D s in segs)
            {
                if (Double.IsNaN(s.Feed1) || Double.IsNaN(s.Feed2) || Double.IsNaN(s.EntryFeed) || Double.IsNaN(s.ExitFeed))
                    return;
            }
        }

        /// <summary>
        /// Sets SegmentRadius where a short segment lies on a larger local curve, and enlarges the
        /// radius where the bottom path is longer than the top. Example: Feed1 100 and AccForArc
        /// 1000 give dist0 = 10000 / 2000 = 5, so a segment of length 3 is fitted with arcs no
        /// longer and no larger in radius than 5.
        /// </summary>
        static void LocalArcFit(List<NCSeg3D> segs, double acc)
        {
            for (int i = 0; i < segs.Count; i++)
            {
                double seglen = segs[i].Arc.Length;
                // Distance needed to stop from Feed1 at the arc acceleration. Only segments
                // shorter than this are candidates for fitting a larger local radius.
                double dist0 = (segs[i].Feed1 * segs[i].Feed1) / (2 * segs[i].AccForArc);

                if (seglen > 0.000100 && seglen < dist0)
                {
                    Arc3d ar = FitArc(segs, i, acc, dist0);

                    if (ar != null)
                    {
                        segs[i].SegmentRadius = ar.Radius;
                    }
                }

                NCSeg3D s = segs[i];

                DALVEREX.Genamo.Arc3d a = s.Arc;
                DALVEREX.Genamo.Vector3d midvec = a.InterpolateVectors(s.CutDir1, s.CutDir2, 0.5);

                // Bottom arc through the start, middle and end points minus their cut vectors.
                DALVEREX.Genamo.Arc3d ar2 = new Arc3d(a.StartPoint - s.CutDir1, a.MidPoint - midvec, a.EndPoint - s.CutDir2);

                // When the bottom path is longer than the top, the radius is scaled by bottom/top
                // length. Example: a top length of 5 and a bottom of 10 doubles the radius. This
                // applies only when the ratio is below 0.999.
                if (ar2.Length > a.Length)
                {
                    double p1 = a.Length / ar2.Length;

                    if (p1 < 0.999)
                    {
                        if (s.SegmentRadius > 0)
                        {
                            s.SegmentRadius = s.SegmentRadius * (1 / p1);
                        }
                        else if (!a.Linear)
                        {
                            s.SegmentRadius = a.Radius * (1 / p1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows an arc around segment i. It extends backward by up to four segments, then forward
        /// from the same start by up to four more, while each new three-point arc stays within acc
        /// of every covered point. It returns the last arc that passed, or null when none did.
        /// </summary>
        static Arc3d FitArc(List<NCSeg3D> segs, int i, double acc, double R)
        {
            Arc3d arc = null;

            int st = i;
            int tries = 0;

            for (int j = i - 1; j >= 0; j--)
            {
                Arc3d a = CreateArc(segs, j, i);

                // The fitted arc is bounded by the stopping distance in both radius and length.
                // The extension stops at the first fit that exceeds the arc tolerance.
                if (a.Radius > R || a.Length > R)
                    break;

                if (!IsArcOk(a, segs, j, i, acc))
                    break;

                st = j;
                arc = a;

                tries++;

                // At most four extensions in each direction, so the fit stays local.
                if (tries > 3)
                    break;
            }

            tries = 0;

            // The forward search keeps the start found by the backward search and never reaches
            // the last segment.
            for (int j = i + 1; j < segs.Count - 1; j++)
            {
                Arc3d a = CreateArc(segs, st, j);

                if (a.Radius > R || a.Length > R)
                    break;

                if (!IsArcOk(a, segs, st, j, acc))
                    break;

                arc = a;

                tries++;

                if (tries > 3)
                    break;
            }

            return arc;
        }

        /// <summary>
        /// True only when the start, mid and end point of every segment from i1 to i2 lie within
        /// acc of the arc.
        /// </summary>
        static bool IsArcOk(Arc3d a, List<NCSeg3D> segs, int i1, int i2, double acc)
        {
            for (int i = i1; i <= i2; i++)
            {
                if (a.Distance(segs[i].Arc.StartPoint) > acc)
                    return false;

                if (a.Distance(segs[i].Arc.MidPoint) > acc)
                    return false;

                if (a.Distance(segs[i].Arc.EndPoint) > acc)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Three-point arc from the chain's start, through the start of its middle edge, to its
        /// end. Example: three edges give mid 1, the start of the second edge.
        /// </summary>
        static Arc3d CreateArc(List<NCSeg3D> segs, int i1, int i2)
        {
            Poly3D poly = new Poly3D();

            for (int i = i1; i <= i2; i++)
            {
                poly.Add(segs[i].Arc);
            }

            int mid = poly.EdgeCount / 2;

            Arc3d a = new Arc3d(P3(poly.Start), poly.Arc(mid).StartPoint, P3(poly.End));

            return a;
        }

        static DALVEREX.Genamo.Point3d P3(Point3D p)
        {
            return new DALVEREX.Genamo.Point3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Formats a line as six coordinates with 10 decimals joined by a separator, followed by
        /// the colour number.
        /// </summary>
        public static string BosseLine(DALVEREX.Genamo.Point3d p1, DALVEREX.Genamo.Point3d p2, int col)
        {
            string s1 = DALVEREX.DORROTRA.Format.RealToString(p1.x, 10, false);
            string s2 = DALVEREX.DORROTRA.Format.RealToString(p1.y, 10, false);
            string s3 = DALVEREX.DORROTRA.Format.RealToString(p1.z, 10, false);
            string s4 = DALVEREX.DORROTRA.Format.RealToString(p2.x, 10, false);
            string s5 = DALVEREX.DORROTRA.Format.RealToString(p2.y, 10, false);
            string s6 = DALVEREX.DORROTRA.Format.RealToString(p2.z, 10, false);

            return s1 + ad.ajm.dne() + s2 + ad.ajm.dne() + s3 + ad.ajm.dne() + s4 + ad.ajm.dne() + s5 + ad.ajm.dne() + s6 + ad.ajm.fpj() + col.ToString();
        }

        /// <summary>
        /// Same format for an arc, with nine coordinates for the start, mid and end point.
        /// </summary>
        static string BosseArc(DALVEREX.Genamo.Arc3d arc, int col)
        {
            DALVEREX.Genamo.Point3d p1 = arc.StartPoint;
            DALVEREX.Genamo.Point3d p2 = arc.MidPoint;
            DALVEREX.Genamo.Point3d p3 = arc.EndPoint;

            string s1 = DALVEREX.DORROTRA.Format.RealToString(p1.x, 10, false);
            string s2 = DALVEREX.DORROTRA.Format.RealToString(p1.y, 10, false);
            string s3 = DALVEREX.DORROTRA.Format.RealToString(p1.z, 10, false);
            string s4 = DALVEREX.DORROTRA.Format.RealToString(p2.x, 10, false);
            string s5 = DALVEREX.DORROTRA.Format.RealToString(p2.y, 10, false);
            string s6 = DALVEREX.DORROTRA.Format.RealToString(p2.z, 10, false);
            string s7 = DALVEREX.DORROTRA.Format.RealToString(p3.x, 10, false);
            string s8 = DALVEREX.DORROTRA.Format.RealToString(p3.y, 10, false);
            string s9 = DALVEREX.DORROTRA.Format.RealToString(p3.z, 10, false);

            return s1 + ad.ajm.dne() + s2 + ad.ajm.dne() + s3 + ad.ajm.dne() + s4 + ad.ajm.dne() + s5 + ad.ajm.dne() + s6 + ad.ajm.dne() + s7 + ad.ajm.dne() + s8 + ad.ajm.dne() + s9 + ad.ajm.fpj() + col.ToString();
        }



        /// <summary>
        /// Replaces each segment by its corner pieces, keeping the order.
        /// </summary>
        static List<NCSeg3D> CornerSplit(List<NCSeg3D> segs)
        {
            List<NCSeg3D> csplit = new List<NCSeg3D>();

            foreach (NCSeg3D s in segs)
                csplit.AddRange(s.CornerSplit());

            return csplit;
        }

        /// <summary>
        /// Shows a message for each NaN feed field of each segment.
        /// </summary>
        static void SanityCheck(List<NCSeg3D> segs)
        {
            foreach (NCSeg3D s in segs)
            {
                if (Double.IsNaN(s.Feed1))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpk());

                if (Double.IsNaN(s.Feed2))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpc());

                if (Double.IsNaN(s.EntryFeed))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpl());

                if (Double.IsNaN(s.ExitFeed))
                    System.Windows.Forms.MessageBox.Show(ad.ajm.fpm());
            }
        }

        /// <summary>
        /// Slows segments whose bottom path is longer than the top, then merges near-equal feeds
        /// where segments join. eps is one unit of the output precision, so moves shorter than that
        /// in every axis are left alone.
        /// </summary>
        static void Angular(List<NCSeg3D> segs)
        {
            Material2 cmat;
            Machine2 cmac;

            CamAPI.GetMatMacOrDefault(out cmat, out cmac);

            double eps = Math.Pow(0.1, cmac.DecimalsMovement) * 1.0001;

            if (!(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric))
            {
                eps /= 25.4;
            }

            List<bool> corners = new List<bool>();

            foreach (NCSeg3D s in segs)
            {
                bool corner = false;

                CamArc3d a = s.Arc;
                double xdif = Math.Abs(a.StartPoint.x - a.EndPoint.x);
                double ydif = Math.Abs(a.StartPoint.y - a.EndPoint.y);
                double zdif = Math.Abs(a.StartPoint.z - a.EndPoint.z);

                // Segments shorter than one output unit in every axis are skipped and get no
                // corner entry.
                if (xdif <= eps && ydif <= eps && zdif <= eps) { }
                else
                {
                    Vector3d midvec = a.InterpolateVectors(s.CutDir1, s.CutDir2, 0.5);
                    // Bottom arc, built as in LocalArcFit; loop segments are left out of the
                    // scaling.
                    Arc3d ar2 = new Arc3d(a.StartPoint - s.CutDir1, a.MidPoint - midvec, a.EndPoint - s.CutDir2);

                    if (ar2.Length > a.Length && !s.Loop1 && !s.Loop2)
                    {
                        double len1 = a.StartPoint.Distance(ar2.StartPoint);
                        double len2 = a.EndPoint.Distance(ar2.EndPoint);
                        double le = (a.Length + ar2.Length) * 0.5 * (len1 + len2) * 0.5;
                        double par = a.Length * (len1 + len2) * 0.5 / le;

                        // Feed is scaled by the ratio of top length to bottom length, so the
                        // bottom of the jet keeps its speed. Example: 10 / 20 gives 0.5. The ratio
                        // is floored at 0.2, and below 0.999 the feeds are reduced but never below
                        // the machine minimum.
                        par = a.Length / ar2.Length;
                        {
                            if (par < 0.200)
                            {
                                par = 0.200;
                            }

                            if (par < 0.999)
                            {
                                s.Feed1 = Math.Max(s.Feed1 * par, cmac.SpeedMinCutting);
                                s.Feed2 = Math.Max(s.Feed2 * par, cmac.SpeedMinCutting);
                                s.LowFeed1 = Math.Max(s.LowFeed1 * par, cmac.SpeedMinCutting);
                                s.LowFeed2 = Math.Max(s.LowFeed2 * par, cmac.SpeedMinCutting);
                                // Acc and Dec are scaled by the same ratio as the feeds.
                                s.Acc *= par;
                                s.Dec *= par;

                                corner = true;
                            }
                        }
                    }

                    corners.Add(corner);
                }
            }

            for (int i = 1; i < segs.Count; i++)
            {
                double minfeed = Math.Min(segs[i].Feed1, segs[i - 1].Feed2);
                double d1 = Math.Abs(segs[i].Feed1 - minfeed);
                double d2 = Math.Abs(segs[i - 1].Feed2 - minfeed);

                // Neighbouring feeds within 10% of each other are joined to the lower value, which
                // avoids tiny speed steps. This only happens when quality matches and neither side
                // is a low-speed overcut segment.
                if (d1 < segs[i].Feed1 * 0.1 && d2 < segs[i - 1].Feed2 * 0.1 && segs[i].Q == segs[i - 1].Q && !segs[i].LowSpeed && !segs[i - 1].LowSpeed)
                {
                    segs[i].Feed1 = minfeed;
                    segs[i - 1].Feed2 = minfeed;
                }
            }
        }

        /// <summary>
        /// Keeps every segment except empty ones that neither rotate the head by 0.1° or more nor
        /// change the feed by 1 or more.
        /// </summary>
        static List<NCSeg3D> Clean(List<NCSeg3D> split)
        {
            List<NCSeg3D> clean = new List<NCSeg3D>();

            for (int i = 0; i < split.Count; i++)
            {
                NCSeg3D s = split[i];

                // Drops zero-length segments that do not rotate the head and do not change the
                // feed. If a dropped segment was a tilt node, the next segment inherits that role
                // so the node is not lost.
                if ((s.Arc.Length < 0.000000001) && s.CutDir1.Angle(s.CutDir2) < 0.1 * Calc.DTOR && Math.Abs(s.ExitFeed - s.EntryFeed) < 1)
                {
                    if (!s.SplitNode)
                    {
                        if (i < split.Count - 1)
                            split[i + 1].SplitNode = false;
                    }

                    continue;
                }

                clean.Add(s);
            }

            return clean;
        }

        /// <summary>
        /// Inserts a zero-length rotation segment wherever the cut vector jumps by more than 1°
        /// between neighbours. It turns from the previous end vector to the next start vector at
        /// the next segment's low entry feed. Lists with fewer than two segments are returned as
        /// they are.
        /// </summary>
        static List<NCSeg3D> Rotax(List<NCSeg3D> segs)
        {
            if (segs.Count < 2)
            {
                return segs;
            }

            List<NCSeg3D> nc = new List<NCSeg3D>();

            nc.Add(segs[0]);

            for (int i = 1; i < segs.Count; i++)
            {
                NCSeg3D prev = segs[i - 1];
                NCSeg3D next = segs[i];

                if (prev.CutDir2.Angle(next.CutDir1) > 1 * Calc.DTOR)
                {
                    NCSeg3D rt = new NCSeg3D()
                    {
                        Arc = new Arc3d(segs[i].Arc.StartPoint, segs[i].Arc.StartPoint),
                        CutDir1 = segs[i - 1].CutDir2,
                        CutDir2 = segs[i].CutDir1,
                        Acc = segs[i].Acc,
                        Dec = segs[i].Dec,
                        Feed1 = segs[i].Feed1,
                        Feed2 = segs[i].Feed1,
                        LowFeed1 = segs[i - 1].LowFeed2,
                        LowFeed2 = segs[i].LowFeed1,
                        EntryFeed = segs[i].LowFeed1,
                        ExitFeed = segs[i].LowFeed1,
                        CornerDist1 = 0,
                        CornerDist2 = 0,
                        SegmentRadius = 0,
                        Outer1 = true,
                        Outer2 = true,
                        TurnAngle1 = 0,
                        TurnAngle2 = 0,
                        Q = Quality.Medium
                    };

                    nc.Add(rt);
                }

                nc.Add(segs[i]);
            }

            return nc;
        }

        /// <summary>
        /// Limits entry and exit feeds so each segment can reach its neighbour's feed within its
        /// acceleration and deceleration. Example for the forward pass: entry 30, Acc 1000 and
        /// TLength 2 give an exit limit of sqrt(900 + 4000) = 70.
        /// </summary>
        static void Balance(List<NCSeg3D> segs)
        {
            // The path starts and ends at the low feed. Balance assumes segs is not empty.
            segs[0].EntryFeed = segs[0].LowFeed1;
            segs[segs.Count - 1].ExitFeed = segs[segs.Count - 1].LowFeed2;

            for (int i = segs.Count - 1; i >= 0; i--)
            {
                NCSeg3D s1 = segs[i];

                // Backward pass. The entry feed is limited so that decelerating over TLength can
                // still reach the exit feed: v_in ≤ sqrt(v_out² + 2·Dec·L). Example: exit 50, Dec
                // 1000, L 2 gives sqrt(2500 + 4000) ≈ 80.6. Shared nodes are then set to the lower
                // of the two sides.
                s1.EntryFeed = Math.Min(s1.EntryFeed, Math.Sqrt(s1.ExitFeed * s1.ExitFeed + 2 * s1.Dec * s1.TLength));

                if (i > 0)
                {
                    s1.EntryFeed = Math.Min(s1.EntryFeed, segs[i - 1].ExitFeed);
                    segs[i - 1].ExitFeed = s1.EntryFeed;
                }
            }

            for (int i = 0; i < segs.Count; i++)
            {
                NCSeg3D s1 = segs[i];

                // Forward pass with the same rule for acceleration. Running it after the backward
                // pass leaves each node at the lowest of both limits, and neighbouring segments
                // agree on the feed where they meet.
                s1.ExitFeed = Math.Min(s1.ExitFeed, Math.Sqrt(s1.EntryFeed * s1.EntryFeed + 2 * s1.Acc * s1.TLength));

                if (i < segs.Count - 1)
                {
                    s1.ExitFeed = Math.Min(s1.ExitFeed, segs[i + 1].EntryFeed);
                    segs[i + 1].EntryFeed = s1.ExitFeed;
                }
            }
        }

        /// <summary>
        /// Adds a straight line or a three-point arc to this form's viewport in col1; for a line,
        /// the end vertex also carries col2.
        /// </summary>
        private void PlotArc(Arc3d a, Color col1, Color col2, float lw = 1)
        {
            Entity e = null;

            if (a.Linear)
            {
                PointRGB p1 = new PointRGB(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z, col1);
                PointRGB p2 = new PointRGB(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z, col2);

                e = new Line(p1, p2);
                e.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                e.Color = col1;
                e.LineWeight = lw;
                e.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                viewportLayout1.Entities.Add(e);
            }
            else
            {
                Point3D p1 = new Point3D(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z);
                Point3D p2 = new Point3D(a.MidPoint.x, a.MidPoint.y, a.MidPoint.z);
                Point3D p3 = new Point3D(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z);

                e = new Arc(p1, p2, p3);
                e.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                e.Color = col1;
                e.LineWeight = lw;
                e.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                viewportLayout1.Entities.Add(e);
            }
        }

        /// <summary>
        /// Static version that adds to vp instead of this form's viewport; vp must not be null.
        /// </summary>
        private static void PlotArc(Arc3d a, Color col1, Color col2, float lw = 1, Model vp = null)
        {
            Entity e = null;

            if (a.Linear)
            {
                PointRGB p1 = new PointRGB(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z, col1);
                PointRGB p2 = new PointRGB(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z, col2);

                e = new Line(p1, p2);
                e.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                e.Color = col1;
                e.LineWeight = lw;
                e.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                vp.Entities.Add(e);
            }
            else
            {
                Point3D p1 = new Point3D(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z);
                Point3D p2 = new Point3D(a.MidPoint.x, a.MidPoint.y, a.MidPoint.z);
                Point3D p3 = new Point3D(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z);

                e = new Arc(p1, p2, p3);
                e.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                e.Color = col1;
                e.LineWeight = lw;
                e.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                vp.Entities.Add(e);
            }
        }

        /// <summary>
        /// Straight segments become textured lines using the red-to-yellow texture, so
        /// CalculatePaths must have created it first; arcs are added as plain arcs.
        /// </summary>
        private void PlotArc2(Arc3d a, double par1, double par2, float lw = 1)
        {
            Entity e = null;

            if (a.Linear)
            {
                Point3D p1 = new Point3D(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z);
                Point3D p2 = new Point3D(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z);

                MyLine line = new MyLine(new Line(p1, p2));
                line.TextureCoordinates = new Point2D(0, 1);
                line.texture = texture;

                line.LineWeight = lw;
                line.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                viewportLayout1.Entities.Add(line);
            }
            else
            {
                Point3D p1 = new Point3D(a.StartPoint.x, a.StartPoint.y, a.StartPoint.z);
                Point3D p2 = new Point3D(a.MidPoint.x, a.MidPoint.y, a.MidPoint.z);
                Point3D p3 = new Point3D(a.EndPoint.x, a.EndPoint.y, a.EndPoint.z);

                e = new Arc(p1, p2, p3);
                e.LineWeight = lw;
                e.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                viewportLayout1.Entities.Add(e);
            }
        }

        /// <summary>
        /// Colours the path by feed. The feed range over all nodes sets the scale, from red at the
        /// lowest feed to yellow at the highest. Each segment is flattened, and each piece gets
        /// colours taken between the segment's start and end colour. The pieces are drawn as a
        /// point cloud of line end points in square style.
        /// </summary>
        void Plot(List<Point3DVec> split)
        {
            DALVEREX.DORROTRA.CAD.ColorMap map = new DALVEREX.DORROTRA.CAD.ColorMap();
            map.Add(0, System.Drawing.Color.Red);
            map.Add(1, System.Drawing.Color.Yellow);

            double mf = double.MaxValue;
            double ma = 0;

            foreach (Point3DVec p in split)
            {
                if (p.Feed < mf)
                    mf = p.Feed;

                if (p.Feed > ma)
                    ma = p.Feed;

                if (FLIN.Checked)
                {
                    if (p.Feed2 < mf)
                        mf = p.Feed2;

                    if (p.Feed2 > ma)
                        ma = p.Feed2;
                }
            }

            // A flat feed range would divide by zero in the colour factor below, so the top of the
            // range is widened by 0.1.
            if (mf == ma)
                ma += 0.1;

            label6.Text = ad.ajm.fpn() + mf.ToString(ad.ajm.ecf()) + ad.ajm.fpo();
            label7.Text = ad.ajm.fpp() + ma.ToString(ad.ajm.ecf()) + ad.ajm.fpo();

            List<float> vertices = new List<float>();
            List<byte> colors = new List<byte>();

            for (int i = 1; i < split.Count; i++)
            {
                Point3DVec p = split[i - 1];

                // Position in the feed range. Example: a range of 40 to 100 and a feed of 70 give
                // 0.5, the middle of the red-to-yellow map.
                double fac1 = (p.Feed - mf) / (ma - mf);
                double fac2 = (p.Feed2 - mf) / (ma - mf);

                // Without linear feed ramping the whole segment is coloured by its start feed.
                if (!FLIN.Checked)
                    fac2 = fac1;

                Color c1 = map.Get(fac1);
                Color c2 = map.Get(fac2);

                // Flattened with a 0.01 tolerance; each piece's colour comes from its position
                // along this poly.
                Poly3d poly = (new Arc3d(p.Position, p.ArcPos, split[i].Position)).Flatten(0.01, FlattenMode.Angular);
                DALVEREX.DORROTRA.CAD.ColorMap sub = new DALVEREX.DORROTRA.CAD.ColorMap();
                sub.Add(0, c1);
                sub.Add(1, c2);

                foreach (Line3d l in poly)
                {
                    double d1 = poly.Param(l.Start);
                    double d2 = poly.Param(l.End);

                    c1 = sub.Get(d1);
                    c2 = sub.Get(d2);

                    vertices.Add((float)l.Start.x);
                    vertices.Add((float)l.Start.y);
                    vertices.Add((float)l.Start.z);
                    vertices.Add((float)l.End.x);
                    vertices.Add((float)l.End.y);
                    vertices.Add((float)l.End.z);

                    colors.Add(c1.R);
                    colors.Add(c1.G);
                    colors.Add(c1.B);
                    colors.Add(c2.R);
                    colors.Add(c2.G);
                    colors.Add(c2.B);
                }
            }

            FastPointCloud fp = new FastPointCloud(vertices.ToArray(), colors.ToArray());
            fp.DrawingStyle = FastPointCloud.drawingStyleType.Squares;

            fp.LineWeightMethod = colorMethodType.byEntity;
            fp.LineWeight = 4;  // Controls the size of each point

            viewportLayout1.Entities.Add(fp);
        }

        /// <summary>
        /// Restores the settings before CalculatePaths so the planner uses them, and hides the
        /// cursor while computing.
        /// </summary>
        private void FormulaLabForm_Load(object sender, EventArgs e)
        {
            LoadSettings();
            Feed.Focus();

            viewportLayout1.HideCursor(true);
            CalculatePaths();
            viewportLayout1.HideCursor(false);
        }


        /// <summary>
        /// Line of the original cut vector for each listed node, in the same order as the listBox1
        /// rows; filled by Planner.
        /// </summary>
        private List<Line> FeedLines = new List<Line>();

        /// <summary>
        /// Hands the selected row's line to the viewport, or null when nothing is selected, then
        /// repaints.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
            {
                viewportLayout1.l = null;
            }
            else
            {
                viewportLayout1.l = FeedLines[listBox1.SelectedIndex];
            }

            viewportLayout1.Invalidate();
        }

        /// <summary>
        /// Runs CommandCuttingLAB calculations on fixed inputs, then writes the test program.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            DALVEREX.DORROTRA.CommandCuttingLAB s = new DALVEREX.DORROTRA.CommandCuttingLAB();
            double tv = s.CalcTACZero(10, 969);
            double to = s.CalcTACZero(15, 255);
            s.CalcLAG(tv, 10, 969);
            s.CalcLAG(to, 15, 255);
            s.CalcLAG(87, 15, 255);

            GenerateNC();
        }

        /// <summary>
        /// Builds a test program from fixed header lines, six test cuts in three pairs, and fixed
        /// footer lines, then writes it to a file. Each pair uses one feed, and the second cut of
        /// each pair ends with a sideways move.
        /// </summary>
        private void GenerateNC()
        {
            int rows = 2 * 474;
            DALVEREX.Genamo.Point2d origo = new DALVEREX.Genamo.Point2d(846.53750, 556.0 / 1.0);
            double ref0 = 0;

            DALVEREX.DORROTRA.CommandCuttingLAB stream = new DALVEREX.DORROTRA.CommandCuttingLAB();
            stream.PlotLag(20, 255, 1, 500);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(ad.ajm.drf());
            sb.AppendLine(ad.ajm.fpq());
            sb.AppendLine(ad.ajm.fpr());
            sb.AppendLine(ad.ajm.fps());
            sb.AppendLine(ad.ajm.fpu());
            sb.AppendLine(ad.ajm.fpv());
            sb.AppendLine(ad.ajm.fpw());
            sb.AppendLine(ad.ajm.fpx());
            sb.AppendLine(ad.ajm.fpy());
            sb.AppendLine(ad.ajm.fpz());
            sb.AppendLine(ad.ajm.fqa());
            // The first move goes to 25 and 20 beyond the origin.
            sb.AppendLine(ad.ajm.fqb() + DALVEREX.DORROTRA.Format.RealToString(origo.x + 25, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(origo.y + 20, 3, true));
            sb.AppendLine(ad.ajm.fqd());
            sb.AppendLine(ad.ajm.fqe());
            sb.AppendLine(ad.ajm.fqf());
            sb.AppendLine(ad.ajm.fqg());

            double tac = -Math.Atan(0.239) * Calc.RTOD;
            double tvld = Math.Atan(0.20800) * Calc.RTOD;
            double tvl1 = Math.Atan(0.17710) * Calc.RTOD;
            double tac15 = -Math.Atan(0.16355) * Calc.RTOD;
            double tvl55 = Math.Atan(0.11775) * Calc.RTOD;
            double tvl9 = Math.Atan(0.09190) * Calc.RTOD;
            double tvl14 = Math.Atan(0.0684) * Calc.RTOD;
            double tac10 = -Math.Atan(0.03845) * Calc.RTOD;

            tac = 0;
            tac15 = 0;
            tac10 = 0;

            // Test lines are spaced by mapping 0..8 onto 0..50 mm. Index 2 gives 12.5 and index 3
            // gives 18.75 from the origin.
            GenerateLine(origo, ref0, Calc.Map(0, 0, 8, 0, 50), 454.11, tac, rows, sb);
            GenerateLine(origo, ref0, Calc.Map(2, 0, 8, 0, 50), 454.11, tac, rows, sb, true);

            GenerateLine(origo, ref0, Calc.Map(3, 0, 8, 0, 50), 279.59, tac15, rows, sb, false);
            GenerateLine(origo, ref0, Calc.Map(5, 0, 8, 0, 50), 279.59, tac15, rows, sb, true);

            GenerateLine(origo, ref0, Calc.Map(6, 0, 8, 0, 50), 46.91, tac10, rows, sb, false);
            GenerateLine(origo, ref0, Calc.Map(8, 0, 8, 0, 50), 46.91, tac10, rows, sb, true);

            sb.AppendLine(ad.ajm.fqh());
            sb.AppendLine(ad.ajm.fqi());
            sb.AppendLine(ad.ajm.fqj());
            sb.AppendLine(ad.ajm.fqk());
            sb.AppendLine(ad.ajm.drf());

            System.IO.File.WriteAllText(ad.ajm.fql(), sb.ToString());
        }

        /// <summary>
        /// Writes one test cut. It rapids above at y+50, then cuts down to y+10. With turn set it
        /// ends with a 7 mm sideways move; otherwise it continues to the origin line. It finishes
        /// by retracting 5 above z.
        /// </summary>
        private void GenerateLine(DALVEREX.Genamo.Point2d origo, double z, double x, double feed, double ang, int flow, System.Text.StringBuilder sb, bool turn = false)
        {
            // x arrives as an offset from the origin; every cut runs along y at that x.
            x = x + origo.x;
            double y1 = origo.y + 50;
            double y2 = origo.y + 10;
            double y3 = origo.y;

            string zs = DALVEREX.DORROTRA.Format.RealToString(z, 3, true);

            // Positions above the cut with the given tilt angle.
            sb.AppendLine(ad.ajm.fqb() + DALVEREX.DORROTRA.Format.RealToString(x, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(y1, 3, true) + ad.ajm.fqm() + DALVEREX.DORROTRA.Format.RealToString(ang, 3, true));

            sb.AppendLine(ad.ajm.fqn() + zs);
            sb.AppendLine(ad.ajm.fqo());
            sb.AppendLine(ad.ajm.fqp());
            sb.AppendLine(ad.ajm.fqq());
            sb.AppendLine(ad.ajm.fpw());
            sb.AppendLine(ad.ajm.fqr());
            // flow is appended as the value on this line.
            sb.AppendLine(ad.ajm.fqs() + flow.ToString());
            sb.AppendLine(ad.ajm.fqt());
            sb.AppendLine(ad.ajm.fqu());
            sb.AppendLine(ad.ajm.fqv());
            sb.AppendLine(ad.ajm.fqw());

            if (turn)
            {
                sb.AppendLine(ad.ajm.fqx() + DALVEREX.DORROTRA.Format.RealToString(x, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(y2, 3, true) + ad.ajm.fqy() + zs + ad.ajm.fqz() + DALVEREX.DORROTRA.Format.RealToString(ang, 3, true) + ad.ajm.fra() + DALVEREX.DORROTRA.Format.RealToString(feed, 3, true));
                sb.AppendLine(ad.ajm.fqx() + DALVEREX.DORROTRA.Format.RealToString(x - 7, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(y2, 3, true) + ad.ajm.fqy() + zs + ad.ajm.fqz() + DALVEREX.DORROTRA.Format.RealToString(ang, 3, true));
                sb.AppendLine(ad.ajm.frb());
                sb.AppendLine(ad.ajm.frc());
            }
            else
            {
                sb.AppendLine(ad.ajm.fqx() + DALVEREX.DORROTRA.Format.RealToString(x, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(y2, 3, true) + ad.ajm.fqy() + zs + ad.ajm.fqz() + DALVEREX.DORROTRA.Format.RealToString(ang, 3, true) + ad.ajm.fra() + DALVEREX.DORROTRA.Format.RealToString(feed, 3, true));
                sb.AppendLine(ad.ajm.fqx() + DALVEREX.DORROTRA.Format.RealToString(x, 3, true) + ad.ajm.fqc() + DALVEREX.DORROTRA.Format.RealToString(y3, 3, true) + ad.ajm.fqy() + zs + ad.ajm.fqz() + DALVEREX.DORROTRA.Format.RealToString(ang, 3, true) + ad.ajm.frd());
            }

            sb.AppendLine(ad.ajm.fre());
            sb.AppendLine(ad.ajm.fqg());
            sb.AppendLine(ad.ajm.fqn() + DALVEREX.DORROTRA.Format.RealToString(z + 5, 3, true));
        }

        /// <summary>
        /// Computes a jet value from the machine's settings and shows it in a message.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            Material2 mat;
            Machine2 max;
            CamAPI.GetMatMacOrDefault(out mat, out max);

            // Duty pressure is the working pressure less the loss. For example 4000 and 200 give
            // 3800, and 0.1·3800 = 380 enters the formula.
            double pduty = max.AWJPressure - max.AWJPressureLoss;
            double mduty = max.AWJAbrasiveFlow;

            // The jet value is computed from duty pressure (pressure minus loss), orifice,
            // abrasive flow and quality, each raised to a fixed exponent. The result is divided by
            // a term that depends on the mixing tube.
            double Q = max.AWJAbrasiveQuality.Value * Math.Pow(0.1 * pduty, 1.594) * Math.Pow(max.AWJOrifice, 1.374) * Math.Pow(mduty, 0.343);
            double A = 788 * Math.Pow(max.AWJMixingTube, 0.618);
            double v = Q / A;

            System.Windows.Forms.MessageBox.Show(ad.ajm.frf() + v.ToString(ad.ajm.ece()));
        }

        /// <summary>
        /// Releases the designer components, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a splitter with a fixed 173-pixel left panel of inputs, check boxes,
        /// list and buttons, and the viewport filling the right side. The field defaults here match
        /// the LoadSettings defaults. The Load and Shown handlers are wired at the end, and the
        /// constructor later replaces the mouse bindings and perspective camera set here.
        /// </summary>
        private void InitializeComponent()
        {
            devDept.Eyeshot.Control.CancelToolBarButton cancelToolBarButton1 = new devDept.Eyeshot.Control.CancelToolBarButton(ad.ajm.duv(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ProgressBar progressBar1 = new devDept.Eyeshot.Control.ProgressBar(devDept.Eyeshot.Control.ProgressBar.styleType.Circular, 0, ad.ajm.fhi(), System.Drawing.Color.Black, System.Drawing.Color.Transparent, System.Drawing.Color.Green, 1D, true, cancelToolBarButton1, false, 0.1D, true);
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, System.Drawing.Color.FromArgb(245, 245, 245), System.Drawing.Color.DodgerBlue, System.Drawing.Color.FromArgb(102, 163, 210), 0.75D, null, devDept.Eyeshot.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 50D), 600D, new devDept.Geometry.Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Eyeshot.projectionType.Perspective, 50D, 10.610001893305478D, false, 0.001D);
            devDept.Eyeshot.Control.HomeToolBarButton homeToolBarButton1 = new devDept.Eyeshot.Control.HomeToolBarButton(ad.ajm.fhj(), devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton1 = new devDept.Eyeshot.Control.MagnifyingGlassToolBarButton(ad.ajm.fhk(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.Control.ZoomWindowToolBarButton(ad.ajm.fhl(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.Control.ZoomToolBarButton(ad.ajm.fhm(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.Control.PanToolBarButton(ad.ajm.fhn(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.Control.RotateToolBarButton(ad.ajm.fho(), devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.Control.ZoomFitToolBarButton(ad.ajm.fhp(), devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] { homeToolBarButton1, magnifyingGlassToolBarButton1, zoomWindowToolBarButton1, zoomToolBarButton1, panToolBarButton1, rotateToolBarButton1, zoomFitToolBarButton1 });
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-100D, -100D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 5D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(127, 128, 128, 128), System.Drawing.Color.FromArgb(127, 32, 32, 32), System.Drawing.Color.FromArgb(127, 32, 32, 32), false, true, false, false, 10, 100, 5, System.Drawing.Color.FromArgb(127, 90, 90, 90), System.Drawing.Color.Transparent, false, System.Drawing.Color.FromArgb(12, 0, 0, 255));
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, true, 10, true);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(722, 1061), backgroundSettings1, camera1, new devDept.Eyeshot.Control.ToolBar[] { toolBar1 }, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] { grid1 }, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, devDept.Eyeshot.viewType.Trimetric);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(System.Drawing.Color.Black, System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.FromArgb(80, 80, 80), System.Drawing.Color.OrangeRed, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37, false);
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.Ball, System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, ad.ajm.dzf(), ad.ajm.ffz(), ad.ajm.drs(), ad.ajm.fge(), true, null, false);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(255, 20, 147), true, ad.ajm.fhq(), ad.ajm.fhr(), ad.ajm.fhs(), ad.ajm.fht(), ad.ajm.fhu(), ad.ajm.fhv(), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), System.Drawing.Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, System.Drawing.Color.White, System.Drawing.Color.Black, 120, true, true, null, null, null, null, null, null, false);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.Err = new System.Windows.Forms.Label();
            this.Error = new DALVEREX.DORROTRA.UniEdit();
            this.ApplyVOC = new System.Windows.Forms.CheckBox();
            this.ApplyTAC = new System.Windows.Forms.CheckBox();
            this.ApplyLAG = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.FLIN = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.ViewFeed = new System.Windows.Forms.CheckBox();
            this.ViewLag = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.LFAng = new DALVEREX.DORROTRA.UniEdit();
            this.label9 = new System.Windows.Forms.Label();
            this.HFAng = new DALVEREX.DORROTRA.UniEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.LagFactor = new DALVEREX.DORROTRA.UniEdit();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.Material = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.DecIn = new DALVEREX.DORROTRA.UniEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.DecOut = new DALVEREX.DORROTRA.UniEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.AccIn = new DALVEREX.DORROTRA.UniEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.AccOut = new DALVEREX.DORROTRA.UniEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.LowFeed = new DALVEREX.DORROTRA.UniEdit();
            this.label15 = new System.Windows.Forms.Label();
            this.Feed = new DALVEREX.DORROTRA.UniEdit();
            this.button1 = new System.Windows.Forms.Button();
            this.viewportLayout1 = new FormulaViewport();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.viewportLayout1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 31);
            this.splitContainer1.Name = ad.ajm.ekr();
            this.splitContainer1.Panel1.Controls.Add(this.Err);
            this.splitContainer1.Panel1.Controls.Add(this.Error);
            this.splitContainer1.Panel1.Controls.Add(this.ApplyVOC);
            this.splitContainer1.Panel1.Controls.Add(this.ApplyTAC);
            this.splitContainer1.Panel1.Controls.Add(this.ApplyLAG);
            this.splitContainer1.Panel1.Controls.Add(this.button3);
            this.splitContainer1.Panel1.Controls.Add(this.FLIN);
            this.splitContainer1.Panel1.Controls.Add(this.button2);
            this.splitContainer1.Panel1.Controls.Add(this.ViewFeed);
            this.splitContainer1.Panel1.Controls.Add(this.ViewLag);
            this.splitContainer1.Panel1.Controls.Add(this.label10);
            this.splitContainer1.Panel1.Controls.Add(this.LFAng);
            this.splitContainer1.Panel1.Controls.Add(this.label9);
            this.splitContainer1.Panel1.Controls.Add(this.HFAng);
            this.splitContainer1.Panel1.Controls.Add(this.label8);
            this.splitContainer1.Panel1.Controls.Add(this.LagFactor);
            this.splitContainer1.Panel1.Controls.Add(this.listBox1);
            this.splitContainer1.Panel1.Controls.Add(this.label7);
            this.splitContainer1.Panel1.Controls.Add(this.label6);
            this.splitContainer1.Panel1.Controls.Add(this.Material);
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.DecIn);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.DecOut);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.AccIn);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.AccOut);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.LowFeed);
            this.splitContainer1.Panel1.Controls.Add(this.label15);
            this.splitContainer1.Panel1.Controls.Add(this.Feed);
            this.splitContainer1.Panel1.Controls.Add(this.button1);
            this.splitContainer1.Panel2.Controls.Add(this.viewportLayout1);
            this.splitContainer1.Size = new System.Drawing.Size(899, 1061);
            this.splitContainer1.SplitterDistance = 173;
            this.splitContainer1.TabIndex = 0;
            // 
            // Err
            // 
            this.Err.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Err.Location = new System.Drawing.Point(12, 236);
            this.Err.Name = ad.ajm.frg();
            this.Err.Size = new System.Drawing.Size(55, 20);
            this.Err.TabIndex = 181;
            this.Err.Text = ad.ajm.frg();
            this.Err.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Error
            // 
            this.Error.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Error.EditValue = 0.1D;
            this.Error.FixedDecimals = true;
            this.Error.Location = new System.Drawing.Point(74, 236);
            this.Error.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Error.MinValue = 0.001D;
            this.Error.MinValueEnabled = true;
            this.Error.Name = ad.ajm.frh();
            this.Error.Size = new System.Drawing.Size(111, 24);
            this.Error.SuffixMode = true;
            this.Error.TabIndex = 180;
            this.Error.TextBackColor = System.Drawing.SystemColors.Window;
            this.Error.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Error.Value = 0.1D;
            // 
            // ApplyVOC
            // 
            this.ApplyVOC.AutoSize = true;
            this.ApplyVOC.Checked = true;
            this.ApplyVOC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ApplyVOC.Location = new System.Drawing.Point(15, 425);
            this.ApplyVOC.Name = ad.ajm.fri();
            this.ApplyVOC.Size = new System.Drawing.Size(77, 17);
            this.ApplyVOC.TabIndex = 179;
            this.ApplyVOC.Text = ad.ajm.frj();
            this.ApplyVOC.UseVisualStyleBackColor = true;
            // 
            // ApplyTAC
            // 
            this.ApplyTAC.AutoSize = true;
            this.ApplyTAC.Checked = true;
            this.ApplyTAC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ApplyTAC.Location = new System.Drawing.Point(15, 406);
            this.ApplyTAC.Name = ad.ajm.frk();
            this.ApplyTAC.Size = new System.Drawing.Size(76, 17);
            this.ApplyTAC.TabIndex = 178;
            this.ApplyTAC.Text = ad.ajm.frl();
            this.ApplyTAC.UseVisualStyleBackColor = true;
            // 
            // ApplyLAG
            // 
            this.ApplyLAG.AutoSize = true;
            this.ApplyLAG.Checked = true;
            this.ApplyLAG.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ApplyLAG.Location = new System.Drawing.Point(15, 387);
            this.ApplyLAG.Name = ad.ajm.frn();
            this.ApplyLAG.Size = new System.Drawing.Size(76, 17);
            this.ApplyLAG.TabIndex = 177;
            this.ApplyLAG.Text = ad.ajm.fro();
            this.ApplyLAG.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(95, 676);
            this.button3.Name = ad.ajm.dku();
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 176;
            this.button3.Text = ad.ajm.dku();
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // FLIN
            // 
            this.FLIN.AutoSize = true;
            this.FLIN.Checked = true;
            this.FLIN.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FLIN.Location = new System.Drawing.Point(15, 363);
            this.FLIN.Name = ad.ajm.frp();
            this.FLIN.Size = new System.Drawing.Size(49, 17);
            this.FLIN.TabIndex = 175;
            this.FLIN.Text = ad.ajm.frp();
            this.FLIN.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(15, 676);
            this.button2.Name = ad.ajm.dky();
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 174;
            this.button2.Text = ad.ajm.frq();
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // ViewFeed
            // 
            this.ViewFeed.AutoSize = true;
            this.ViewFeed.Checked = true;
            this.ViewFeed.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ViewFeed.Location = new System.Drawing.Point(15, 344);
            this.ViewFeed.Name = ad.ajm.frr();
            this.ViewFeed.Size = new System.Drawing.Size(103, 17);
            this.ViewFeed.TabIndex = 173;
            this.ViewFeed.Text = ad.ajm.frs();
            this.ViewFeed.UseVisualStyleBackColor = true;
            // 
            // ViewLag
            // 
            this.ViewLag.AutoSize = true;
            this.ViewLag.Checked = true;
            this.ViewLag.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ViewLag.Location = new System.Drawing.Point(15, 327);
            this.ViewLag.Name = ad.ajm.frt();
            this.ViewLag.Size = new System.Drawing.Size(66, 17);
            this.ViewLag.TabIndex = 172;
            this.ViewLag.Text = ad.ajm.fru();
            this.ViewLag.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label10.Location = new System.Drawing.Point(12, 212);
            this.label10.Name = ad.ajm.dzu();
            this.label10.Size = new System.Drawing.Size(55, 20);
            this.label10.TabIndex = 171;
            this.label10.Text = ad.ajm.frv();
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LFAng
            // 
            this.LFAng.DecimalPlaces = 1;
            this.LFAng.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.LFAng.EditValue = 90D;
            this.LFAng.FixedDecimals = true;
            this.LFAng.Location = new System.Drawing.Point(74, 212);
            this.LFAng.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.LFAng.MaxValue = 180D;
            this.LFAng.MaxValueEnabled = true;
            this.LFAng.MinValue = 0D;
            this.LFAng.MinValueEnabled = true;
            this.LFAng.Name = ad.ajm.frv();
            this.LFAng.Size = new System.Drawing.Size(111, 24);
            this.LFAng.SuffixMode = true;
            this.LFAng.TabIndex = 170;
            this.LFAng.TextBackColor = System.Drawing.SystemColors.Window;
            this.LFAng.USDecimalPlaces = 1;
            this.LFAng.Value = 90D;
            // 
            // label9
            // 
            this.label9.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label9.Location = new System.Drawing.Point(12, 187);
            this.label9.Name = ad.ajm.dzm();
            this.label9.Size = new System.Drawing.Size(55, 20);
            this.label9.TabIndex = 169;
            this.label9.Text = ad.ajm.frw();
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HFAng
            // 
            this.HFAng.DecimalPlaces = 1;
            this.HFAng.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.HFAng.EditValue = 3D;
            this.HFAng.FixedDecimals = true;
            this.HFAng.Location = new System.Drawing.Point(74, 187);
            this.HFAng.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.HFAng.MaxValue = 180D;
            this.HFAng.MaxValueEnabled = true;
            this.HFAng.MinValue = 0D;
            this.HFAng.MinValueEnabled = true;
            this.HFAng.Name = ad.ajm.frw();
            this.HFAng.Size = new System.Drawing.Size(111, 24);
            this.HFAng.SuffixMode = true;
            this.HFAng.TabIndex = 168;
            this.HFAng.TextBackColor = System.Drawing.SystemColors.Window;
            this.HFAng.USDecimalPlaces = 1;
            this.HFAng.Value = 3D;
            // 
            // label8
            // 
            this.label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label8.Location = new System.Drawing.Point(12, 164);
            this.label8.Name = ad.ajm.eab();
            this.label8.Size = new System.Drawing.Size(55, 20);
            this.label8.TabIndex = 167;
            this.label8.Text = ad.ajm.frx();
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LagFactor
            // 
            this.LagFactor.DecimalPlaces = 1;
            this.LagFactor.EditValue = 1D;
            this.LagFactor.FixedDecimals = true;
            this.LagFactor.Location = new System.Drawing.Point(74, 164);
            this.LagFactor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.LagFactor.MinValue = 0D;
            this.LagFactor.MinValueEnabled = true;
            this.LagFactor.Name = ad.ajm.fry();
            this.LagFactor.Size = new System.Drawing.Size(111, 24);
            this.LagFactor.SuffixMode = true;
            this.LagFactor.TabIndex = 166;
            this.LagFactor.TextBackColor = System.Drawing.SystemColors.Window;
            this.LagFactor.USDecimalPlaces = 1;
            this.LagFactor.Value = 1D;
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(15, 496);
            this.listBox1.Name = ad.ajm.dxp();
            this.listBox1.Size = new System.Drawing.Size(144, 173);
            this.listBox1.TabIndex = 165;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 467);
            this.label7.Name = ad.ajm.dxz();
            this.label7.Size = new System.Drawing.Size(35, 13);
            this.label7.TabIndex = 163;
            this.label7.Text = ad.ajm.dxz();
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 454);
            this.label6.Name = ad.ajm.dzr();
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 162;
            this.label6.Text = ad.ajm.dzr();
            // 
            // Material
            // 
            this.Material.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Material.FormattingEnabled = true;
            this.Material.Items.AddRange(new object[] {
            ad.ajm.frz(),
            ad.ajm.fsa()});
            this.Material.Location = new System.Drawing.Point(15, 278);
            this.Material.Name = ad.ajm.fsb();
            this.Material.Size = new System.Drawing.Size(124, 21);
            this.Material.TabIndex = 161;
            // 
            // label5
            // 
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(12, 140);
            this.label5.Name = ad.ajm.dyd();
            this.label5.Size = new System.Drawing.Size(55, 20);
            this.label5.TabIndex = 160;
            this.label5.Text = ad.ajm.fsc();
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DecIn
            // 
            this.DecIn.DecimalPlaces = 1;
            this.DecIn.EditValue = 4D;
            this.DecIn.FixedDecimals = true;
            this.DecIn.Location = new System.Drawing.Point(74, 140);
            this.DecIn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.DecIn.MinValue = 0D;
            this.DecIn.MinValueEnabled = true;
            this.DecIn.Name = ad.ajm.fsd();
            this.DecIn.Size = new System.Drawing.Size(111, 24);
            this.DecIn.SuffixMode = true;
            this.DecIn.TabIndex = 159;
            this.DecIn.TextBackColor = System.Drawing.SystemColors.Window;
            this.DecIn.USDecimalPlaces = 1;
            this.DecIn.Value = 4D;
            // 
            // label4
            // 
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(12, 115);
            this.label4.Name = ad.ajm.ebw();
            this.label4.Size = new System.Drawing.Size(55, 20);
            this.label4.TabIndex = 158;
            this.label4.Text = ad.ajm.fse();
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DecOut
            // 
            this.DecOut.DecimalPlaces = 1;
            this.DecOut.EditValue = 4D;
            this.DecOut.FixedDecimals = true;
            this.DecOut.Location = new System.Drawing.Point(74, 115);
            this.DecOut.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.DecOut.MinValue = 0D;
            this.DecOut.MinValueEnabled = true;
            this.DecOut.Name = ad.ajm.fsf();
            this.DecOut.Size = new System.Drawing.Size(111, 24);
            this.DecOut.SuffixMode = true;
            this.DecOut.TabIndex = 157;
            this.DecOut.TextBackColor = System.Drawing.SystemColors.Window;
            this.DecOut.USDecimalPlaces = 1;
            this.DecOut.Value = 4D;
            // 
            // label3
            // 
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(12, 90);
            this.label3.Name = ad.ajm.eav();
            this.label3.Size = new System.Drawing.Size(55, 20);
            this.label3.TabIndex = 156;
            this.label3.Text = ad.ajm.fsg();
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AccIn
            // 
            this.AccIn.DecimalPlaces = 1;
            this.AccIn.EditValue = 4D;
            this.AccIn.FixedDecimals = true;
            this.AccIn.Location = new System.Drawing.Point(74, 90);
            this.AccIn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.AccIn.MinValue = 0D;
            this.AccIn.MinValueEnabled = true;
            this.AccIn.Name = ad.ajm.fsh();
            this.AccIn.Size = new System.Drawing.Size(111, 24);
            this.AccIn.SuffixMode = true;
            this.AccIn.TabIndex = 155;
            this.AccIn.TextBackColor = System.Drawing.SystemColors.Window;
            this.AccIn.USDecimalPlaces = 1;
            this.AccIn.Value = 4D;
            // 
            // label2
            // 
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(12, 66);
            this.label2.Name = ad.ajm.dtj();
            this.label2.Size = new System.Drawing.Size(55, 20);
            this.label2.TabIndex = 154;
            this.label2.Text = ad.ajm.fsi();
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AccOut
            // 
            this.AccOut.DecimalPlaces = 1;
            this.AccOut.EditValue = 4D;
            this.AccOut.FixedDecimals = true;
            this.AccOut.Location = new System.Drawing.Point(74, 66);
            this.AccOut.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.AccOut.MinValue = 0D;
            this.AccOut.MinValueEnabled = true;
            this.AccOut.Name = ad.ajm.fsj();
            this.AccOut.Size = new System.Drawing.Size(111, 24);
            this.AccOut.SuffixMode = true;
            this.AccOut.TabIndex = 153;
            this.AccOut.TextBackColor = System.Drawing.SystemColors.Window;
            this.AccOut.USDecimalPlaces = 1;
            this.AccOut.Value = 4D;
            // 
            // label1
            // 
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(12, 32);
            this.label1.Name = ad.ajm.dlb();
            this.label1.Size = new System.Drawing.Size(55, 20);
            this.label1.TabIndex = 152;
            this.label1.Text = ad.ajm.fsk();
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LowFeed
            // 
            this.LowFeed.DecimalPlaces = 1;
            this.LowFeed.EditValue = 30D;
            this.LowFeed.FixedDecimals = true;
            this.LowFeed.Location = new System.Drawing.Point(74, 32);
            this.LowFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.LowFeed.MinValue = 0D;
            this.LowFeed.MinValueEnabled = true;
            this.LowFeed.Name = ad.ajm.fsl();
            this.LowFeed.Size = new System.Drawing.Size(111, 24);
            this.LowFeed.SuffixMode = true;
            this.LowFeed.SymbolText = ad.ajm.drf();
            this.LowFeed.TabIndex = 151;
            this.LowFeed.TextBackColor = System.Drawing.SystemColors.Window;
            this.LowFeed.USDecimalPlaces = 1;
            this.LowFeed.Value = 30D;
            // 
            // label15
            // 
            this.label15.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label15.Location = new System.Drawing.Point(12, 9);
            this.label15.Name = ad.ajm.eaq();
            this.label15.Size = new System.Drawing.Size(55, 20);
            this.label15.TabIndex = 150;
            this.label15.Text = ad.ajm.fsm();
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Feed
            // 
            this.Feed.DecimalPlaces = 1;
            this.Feed.EditValue = 8D;
            this.Feed.FixedDecimals = true;
            this.Feed.Location = new System.Drawing.Point(74, 9);
            this.Feed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Feed.MinValue = 0D;
            this.Feed.MinValueEnabled = true;
            this.Feed.Name = ad.ajm.fsm();
            this.Feed.Size = new System.Drawing.Size(111, 24);
            this.Feed.SuffixMode = true;
            this.Feed.SymbolText = ad.ajm.drf();
            this.Feed.TabIndex = 149;
            this.Feed.TextBackColor = System.Drawing.SystemColors.Window;
            this.Feed.USDecimalPlaces = 1;
            this.Feed.Value = 8D;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(15, 303);
            this.button1.Name = ad.ajm.dlc();
            this.button1.Size = new System.Drawing.Size(124, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = ad.ajm.fie();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // viewportLayout1
            // 
            this.viewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            this.viewportLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewportLayout1.Location = new System.Drawing.Point(0, 0);
            this.viewportLayout1.Name = ad.ajm.fsn();
            this.viewportLayout1.ProgressBar = progressBar1;
            this.viewportLayout1.Size = new System.Drawing.Size(722, 1061);
            this.viewportLayout1.TabIndex = 0;
            this.viewportLayout1.Text = ad.ajm.fsn();
            this.viewportLayout1.CurrentBlock.Units = devDept.Geometry.linearUnitsType.Millimeters;
            coordinateSystemIcon1.LabelFont = new System.Drawing.Font(ad.ajm.dkf(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[0];
            originSymbol1.LabelFont = new System.Drawing.Font(ad.ajm.dkf(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            viewCubeIcon1.Font = null;
            viewCubeIcon1.InitialRotation = new devDept.Geometry.Quaternion(0D, 0D, 0D, 1D);
            viewport1.ViewCubeIcon = viewCubeIcon1;
            this.viewportLayout1.Viewports.Add(viewport1);
            this.viewportLayout1.WaitCursorMode = devDept.Eyeshot.Control.waitCursorType.Automatic;
            // 
            // FormulaLabForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(899, 1092);
            this.Controls.Add(this.splitContainer1);
            this.Name = ad.ajm.fso();
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = ad.ajm.fsp();
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.FormulaLabForm_Load);
            this.Shown += new System.EventHandler(this.FormulaLabForm_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.viewportLayout1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
