/*
 * Shows the rapid moves that join the toolpaths in the viewport as purple polylines, lets the user
 * redraw any of them, and writes the result back to the toolpaths. The CatcherRapids command runs
 * a HandleCatchEvent, which hides the normal rapid display and opens the form non-modally. On load
 * the form builds one polyline per toolpath, plus one for an existing end rapid. The edit button
 * replaces picked polylines one at a time, and the apply button turns them into toolpath order,
 * lead lengths and RapidPoly data before BevAPI.UpdateRapids. Closing removes the polylines,
 * stores the lift settings and ends the event. A separate class tests transformed triangles
 * against a grid of static triangles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Keeps parallel lists indexed by toolpath order: ents, custom, appret, paths and rapidinfo.
    /// paths and rapidinfo carry one extra trailing entry when an end rapid exists, but custom and
    /// appret do not.
    /// </summary>
    public class CatcherRapidsForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// paths[i] is the rapid that leads into ents[i]. An extra last entry, if present, is the
        /// end rapid after the last toolpath.
        /// </summary>
        public List<LinearPath> paths = new List<LinearPath>();
        List<EntityToolPath> ents = new List<EntityToolPath>();
        List<bool> custom = new List<bool>();
        public List<double> rapidinfo = new List<double>();
        public List<Pair<Vector3D, Vector3D>> appret = new List<Pair<Vector3D, Vector3D>>();
        public EntityRapid rapid;

        /// <summary>
        /// Number of toolpaths, fixed at load. button1_Click uses it to tell the end rapid apart
        /// from the rapid into the last toolpath.
        /// </summary>
        private int entcnt;
        private System.ComponentModel.IContainer components;
        private UniEdit LiftHeight;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Button button1;
        private Button button5;
        private Button button4;

        public CatcherRapidsForm()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        public string HelpID
        {
            get { return ResStrings.HI_BevCatchRapidsFormsPage; }
        }

        [Command("CatcherRapids")]
        public static void CatcherRapidsCommand()
        {
            // Does nothing when there is no rapid object or when Tube5XForm.Axis is set.
            if (BevAPI.GetRapids() == null) return;
            if (Tube5XForm.Axis != null) return;

            BevAPI.SetCommand(ResStrings.CatcherRapidsFormCaption);
            var hce = new HandleCatchEvent(ResStrings.CatcherRapidsFormCaption);
            hce.Run();
        }

        private void CatcherRapidsForm_Load(object sender, EventArgs e)
        {
            rapid = BevAPI.GetRapids();

            using (var configuration = new UserConfig(ConfigurationForm.ConfigurationFile))
            {
                // Falls back to a lift height of 10.0 and the first mode when nothing is stored
                // yet.
                LiftHeight.Value = configuration.Real(CKeys.CatcherRapidDefaultHeight, 10.0);
                radioButton1.Checked = configuration.Bool(CKeys.CatcherRapidOffset, true);
            }
            radioButton2.Checked = !(radioButton1.Checked);
            LoadPaths();
        }

        void LoadPaths()
        {
            Material2 m;
            Machine2 n;
            CamAPI.GetMatMacOrDefault(out m, out n);

            var zmax = BevAPI.ZMaxMovement;

            // Toolpaths with a non-negative Position are sorted by it, and negative ones follow in
            // viewport order. On apply, every toolpath is renumbered by this order.
            var neg = new List<EntityToolPath>();
            foreach (Entity en in BevAPI.Viewport.Entities)
            {
                if (en is EntityToolPath)
                {
                    var etp = en as EntityToolPath;
                    if (etp.Position >= 0) ents.Add(etp);
                    else neg.Add(etp);
                }
            }

            ents.Sort((a, b) => { return a.Position.CompareTo(b.Position); });
            ents.AddRange(neg);
            entcnt = ents.Count;

            for (int i = 0; i < ents.Count; i++)
            {
                // -1 marks a toolpath that already has a custom rapid polyline, and custom records
                // it; for other toolpaths the value is the default lift height to restore on save.
                rapidinfo.Add(ents[i].Rapid != null ? -1 : ents[i].DefaultRapidZ);
                custom.Add(ents[i].Rapid != null);
                appret.Add(new Pair<Vector3D, Vector3D>(ents[i].ApproachVector(-1), ents[i].RetractVector(-1)));

                // The lift height is the toolpath's own DefaultRapidZ, or ZMaxMovement when that
                // is negative and no custom rapid exists. Here it is an absolute Z, whereas
                // LiftHeight in the edit methods is added to each point's own Z.
                zmax = ents[i].DefaultRapidZ;
                if ((ents[i].Rapid == null) && (zmax < 0)) zmax = BevAPI.ZMaxMovement;

                // The first toolpath has no previous lead-out, so its rapid only ends at its
                // lead-in. A custom rapid is its stored vertices followed by the lead-in point,
                // which is why apply drops only the last vertex for index 0.
                if (i == 0)
                {
                    var sp = ents[i].LeadinPos();
                    sp.Z = zmax;
                    var ep = ents[i].LeadinPos();

                    var rsp = new List<Point3D>();
                    if (ents[i].Rapid != null)
                    {
                        foreach (var rp in ents[i].Rapid.Vertices) rsp.Add(new Point3D(rp.X, rp.Y, rp.Z));
                        rsp.Add(new Point3D(ep.X, ep.Y, ep.Z));
                        paths.Add(new LinearPath(rsp));
                    }
                    else
                    {
                        rsp.Add(new Point3D(sp.X, sp.Y, sp.Z));
                        rsp.Add(new Point3D(ep.X, ep.Y, ep.Z));
                        paths.Add(CreateRapidAR(null, ep, zmax, null, appret[i].First));
                    }
                }
                else
                {
                    // Later rapids run from the previous toolpath's lead-out to this toolpath's
                    // lead-in. Custom vertices are bracketed by both points, so apply drops the
                    // first and the last.
                    var sp = ents[i - 1].LeadoutPos();
                    var ep = ents[i].LeadinPos();

                    var rsp = new List<Point3D>();
                    if (ents[i].Rapid != null)
                    {
                        rsp.Add(new Point3D(sp.X, sp.Y, sp.Z));

                        foreach (var rp in ents[i].Rapid.Vertices)
                            rsp.Add(new Point3D(rp.X, rp.Y, rp.Z));

                        rsp.Add(new Point3D(ep.X, ep.Y, ep.Z));
                        paths.Add(new LinearPath(rsp));
                    }
                    else
                    {
                        rsp.Add(new Point3D(sp.X, sp.Y, sp.Z));
                        rsp.Add(new Point3D(sp.X, sp.Y, zmax));
                        rsp.Add(new Point3D(ep.X, ep.Y, zmax));
                        rsp.Add(new Point3D(ep.X, ep.Y, ep.Z));

                        // Uses the previous toolpath's retract vector and this toolpath's approach
                        // vector, so the default rapid passes through both lead ends.
                        paths.Add(CreateRapidAR(sp, ep, zmax, appret[i - 1].Second, appret[i].First));
                    }
                }
            }

            // The end rapid starts at the last toolpath's lead-out. Only rapidinfo gets an entry
            // for it, which makes paths one longer than ents.
            if (rapid.EndRapid != null)
            {
                var rsp = new List<Point3D>();
                rsp.Add(ents[ents.Count - 1].LeadoutPos());
                foreach (var rp in rapid.EndRapid.Vertices)
                    rsp.Add(new Point3D(rp.X, rp.Y, rp.Z));

                paths.Add(new LinearPath(rsp));

                rapidinfo.Add(-1);
            }

            // Every polyline is added with width 3 in purple. button1_Click uses the same settings
            // for replacements.
            foreach (var p in paths)
            {
                p.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                p.LineWeight = 3;
                BevAPI.Viewport.Add(p, Color.Purple, false);
            }
        }

        /// <summary>
        /// Builds the path retract point, lift to z, traverse, approach point, target. For example,
        /// p1 (0,0,0), rv (0,0,2), p2 (10,0,0), av (0,0,3) and z 20 give (0,0,0), (0,0,2),
        /// (0,0,20), (10,0,20), (10,0,3), (10,0,0). A zero-length vector skips its duplicate point.
        /// With p1 null only the lift-free approach half is built.
        /// </summary>
        LinearPath CreateRapidAR(Point3D p1, Point3D p2, double z, Vector3D rv, Vector3D av)
        {
            var rsp = new List<Point3D>();
            var sp = p2 + av;

            if (p1 != null)
            {
                var adp = p1 + rv;

                rsp.Add(p1);

                if (rv.Length > 0) rsp.Add(adp);

                rsp.Add(new Point3D(adp.X, adp.Y, z));
            }

            rsp.Add(new Point3D(sp.X, sp.Y, z));
            rsp.Add(sp);

            if (av.Length > 0) rsp.Add(p2);

            return new LinearPath(rsp);
        }

        /// <summary>
        /// Runs on both cancel and apply. It removes whatever paths holds now, including
        /// replacements, and always saves the lift height and mode.
        /// </summary>
        private void CatcherRapidsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (var p in paths)
                BevAPI.Viewport.Remove(p);

            using (var configuration = new UserConfig(ConfigurationForm.ConfigurationFile))
            {
                configuration[CKeys.CatcherRapidDefaultHeight] = LiftHeight.Value;
                configuration[CKeys.CatcherRapidOffset] = radioButton1.Checked;
            }
        }

        private void button5_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Applies the edited rapids to the toolpaths, refreshes them through BevAPI.UpdateRapids
        /// and closes.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // With no polylines nothing is written and the form just closes.
            if (paths.Count > 0)
            {
                for (int i = 0; i < ents.Count; i++)
                {
                    ents[i].DefaultRapidZ = rapidinfo[i];
                    // Renumbers the toolpaths 0..n-1 in list order, so the appended negative
                    // positions become consecutive after the sorted ones.
                    ents[i].Position = i;
                    // An untouched rapid gets back the approach and retract lengths captured at
                    // load and loses any RapidPoly, keeping rapidinfo[i] as its DefaultRapidZ.
                    if (!custom[i])
                    {
                        ents[i].Settings.Leads.Approach = appret[i].First.Length;
                        ents[i].Settings.Leads.Retract = appret[i].Second.Length;
                        ents[i].Rapid = null;

                    }
                    else
                    {
                        // A custom rapid zeroes both lead lengths and sets DefaultRapidZ to -1,
                        // the same marker LoadPaths reads as a custom rapid.
                        ents[i].Settings.Leads.Approach = 0.0;
                        ents[i].Settings.Leads.Retract = 0.0;
                        ents[i].DefaultRapidZ = -1;

                        var rapd = new List<Point3D>();

                        // Strips the endpoints that belong to the toolpaths. For example, a later
                        // rapid with 5 vertices stores vertices 1 to 3, dropping the previous
                        // lead-out and this lead-in.
                        if (i == 0)
                        {
                            for (int j = 0; j < (paths[i].Vertices.Length - 1); j++)
                                rapd.Add((Point3D)paths[i].Vertices[j].Clone());
                        }
                        else
                        {
                            for (int j = 1; j < (paths[i].Vertices.Length - 1); j++)
                                rapd.Add((Point3D)paths[i].Vertices[j].Clone());
                        }

                        ents[i].Rapid = new RapidPoly(rapd);
                    }
                }

                // The end rapid is cleared and rebuilt only if the extra polyline exists. Its
                // first vertex, the last lead-out, is dropped.
                rapid.EndRapid = null;
                if (paths.Count > ents.Count)
                {
                    var j = paths.Count - 1;
                    var rapd = new List<Point3D>();
                    for (int i = 1; i < (paths[j].Vertices.Length); i++)
                    {
                        rapd.Add((Point3D)paths[j].Vertices[i].Clone());
                    }
                    rapid.EndRapid = new RapidPoly(rapd);
                }

                BevAPI.UpdateRapids();
            }

            Close();
        }

        /// <summary>
        /// Returns a plane through both points. For a non-vertical segment the third point is p1
        /// plus Z, giving the vertical plane containing it: p1 (0,0,5) and p2 (10,0,5) give av × Z
        /// = (0,-10,0), so p3 is (0,0,6). A vertical segment uses av × X instead. If the plane
        /// cannot be made or has a zero normal, a horizontal plane at p1 is returned.
        /// </summary>
        private Plane CreateHRPlane(Point3D p1, Point3D p2)
        {
            var av = new Vector3D(p1, p2);
            var xa = new Vector3D(0, 0, 1);
            var xb = new Vector3D(0, 1, 0);
            var xc = new Vector3D(1, 0, 0);

            var v1 = Vector3D.Cross(av, xa);
            var v2 = Vector3D.Cross(av, xb);
            var v3 = Vector3D.Cross(av, xc);

            var v = v3;
            if (v1.Length > 1E-06) v = xa;

            var p3 = p1 + v;

            try
            {
                Plane p = new Plane(p1, p2, p3);
                if ((p != null) && (p.AxisZ.Length > 0)) return p;
                return new Plane(p1, Plane.XY.AxisZ);
            }
            catch
            {
                return new Plane(p1, Plane.XY.AxisZ);
            }
        }

        /// <summary>
        /// In straight mode both ends are lifted by z relative to their own Z and joined. Otherwise
        /// the user picks any number of intermediate points on a plane through the two lifted
        /// points, and the path then drops down to p2.
        /// </summary>
        private LinearPath Rapid(Point3D p1, Point3D p2, double z, bool straight)
        {
            var rol = new List<Point3D>();
            if (straight)
            {
                rol.Add(p1);
                rol.Add(new Point3D(p1.X, p1.Y, p1.Z + z));
                rol.Add(new Point3D(p2.X, p2.Y, p2.Z + z));
                rol.Add(p2);
            }
            else
            {
                var op = new List<Point3D>();
                op.Add(p1);
                op.Add(new Point3D(p1.X, p1.Y, p1.Z + z));
                // The current sketch plane is kept so it can be restored after picking ends.
                var pl = BevAPI.Viewport.SketchPlane;
                BevAPI.SetSketchPlane(CreateHRPlane(new Point3D(p1.X, p1.Y, p1.Z + z), new Point3D(p2.X, p2.Y, p2.Z + z)));

                while (true)
                {
                    try
                    {
                        var np = BevAPI.GetPoint(
                            LTF.SpecifyPoint,
                            op[op.Count - 1],
                            delegate (Point2D pt, Point3D fp)
                            {
                                // The preview copies op so that mouse moves never change the
                                // points picked so far. It draws the candidate path through fp
                                // back down to p2.
                                var ol = new List<Point3D>();
                                foreach (var o in op) ol.Add(o);
                                ol.Add(fp);
                                ol.Add(new Point3D(p2.X, p2.Y, p2.Z + z));
                                ol.Add(p2);
                                var lp = new LinearPath(ol);
                                BevAPI.Viewport.Draw(lp, 3, Color.Blue, true);
                            },
                            GetPointAccept.Ends,
                            true,
                            ResStrings.HI_BevCatchRapidsCom);

                        // A null point or an exception from GetPoint ends picking and keeps the
                        // points already chosen.
                        if (np == null) break;
                        op.Add(np);
                    }
                    catch { break; }
                }

                BevAPI.SetSketchPlane(pl);
                op.Add(new Point3D(p2.X, p2.Y, p2.Z + z));
                op.Add(p2);
                foreach (var o in op) rol.Add(new Point3D(o.X, o.Y, o.Z));
            }

            return new LinearPath(rol);
        }

        /// <summary>
        /// Returns picked point, lifted pt, pt, with the pick made on a horizontal plane at pt.Z +
        /// z. Apply later drops pt. An exception returns null, and the sketch plane is restored in
        /// every case.
        /// </summary>
        LinearPath StartRapid(Point3D pt, double z)
        {
            var rv = new List<Point3D>();
            var pl = BevAPI.Viewport.SketchPlane;
            BevAPI.SetSketchPlane(new Plane(new Point3D(pt.X, pt.Y, pt.Z + z), Vector3D.AxisZ));
            try
            {
                Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint, pt, null, GetPointAccept.None, true, ResStrings.HI_BevCatchRapidsCom);
                rv.Add(p);
            }
            catch { return null; }
            finally { BevAPI.SetSketchPlane(pl); }

            rv.Add(new Point3D(pt.X, pt.Y, pt.Z + z));
            rv.Add(pt);

            return new LinearPath(rv);
        }

        /// <summary>
        /// Mirrors StartRapid: pt, lifted pt, picked point. Apply drops pt, the last lead-out.
        /// </summary>
        LinearPath EndRapid(Point3D pt, double z)
        {
            var rv = new List<Point3D>();
            rv.Add(pt);
            rv.Add(new Point3D(pt.X, pt.Y, pt.Z + z));

            var pl = BevAPI.Viewport.SketchPlane;
            BevAPI.SetSketchPlane(new Plane(new Point3D(pt.X, pt.Y, pt.Z + z), Vector3D.AxisZ));
            try
            {
                Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint, pt, null, GetPointAccept.None, true, ResStrings.HI_BevCatchRapidsCom);
                rv.Add(p);
            }
            catch { return null; }
            finally { BevAPI.SetSketchPlane(pl); }

            return new LinearPath(rv);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The form is hidden while the user selects and picks in the viewport, and shown again
            // however the loop ends.
            this.Visible = false;
            try
            {
                Bev5xViewport vp = BevAPI.Viewport;
                while (true)
                {
                    var os = new List<devDept.Eyeshot.Entities.ICurve>();
                    foreach (var s in paths) os.Add(s);

                    EventOption eo;
                    Point3D s3p;
                    // Each pass offers the current polylines, including earlier replacements,
                    // until the selection returns null.
                    LinearPath lp = (LinearPath)BevAPI.SelectICurve(LTF.SelectRapid, os, out eo, out s3p, null, null);

                    if (lp == null) break;

                    {
                        // The old polyline leaves the viewport before redrawing. Index 0 keeps
                        // only its end at the first lead-in, the end rapid keeps only its start,
                        // and any other rapid keeps both ends.
                        var index = paths.IndexOf(lp);
                        vp.Remove(lp);
                        vp.Invalidate();

                        if (index == 0)
                        {
                            lp = StartRapid(lp.EndPoint, LiftHeight.Value);
                        }
                        else if ((index == paths.Count - 1) && (index >= entcnt))
                        {
                            lp = EndRapid(lp.StartPoint, LiftHeight.Value);
                        }
                        else
                        {
                            lp = Rapid(lp.StartPoint, lp.EndPoint, LiftHeight.Value, radioButton1.Checked);
                        }

                        if (lp != null)
                        {
                            // A replaced rapid is marked custom with -1. The index check is there
                            // because the end rapid has no custom entry.
                            rapidinfo[index] = -1;
                            if (index < custom.Count) custom[index] = true;
                            paths[index] = lp;

                            lp.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                            lp.LineWeight = 3;
                            vp.Add(lp, Color.Purple, false);
                            vp.Invalidate();
                        }
                    }
                }
            }
            catch { return; }
            finally { this.Visible = true; }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatcherRapidsForm));
            this.LiftHeight = new DALVEREX.DORROTRA.UniEdit();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LiftHeight
            // 
            this.LiftHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LiftHeight.EditValue = 0D;
            resources.ApplyResources(this.LiftHeight, "LiftHeight");
            this.LiftHeight.MinValue = 0D;
            this.LiftHeight.MinValueEnabled = true;
            this.LiftHeight.Name = "LiftHeight";
            this.LiftHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.LiftHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button5
            // 
            this.button5.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // CatcherRapidsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.LiftHeight);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CatcherRapidsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CatcherRapidsForm_FormClosing);
            this.Load += new System.EventHandler(this.CatcherRapidsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    /// <summary>
    /// Wraps the form in an event: Startup hides the usual rapid display and shows the form owned
    /// by the main window. OnCancel closes the form, and every close restores the display and calls
    /// End.
    /// </summary>
    public class HandleCatchEvent : Event3d5x
    {
        private CatcherRapidsForm frm;

        public HandleCatchEvent(string Caption)
            : base(Caption)
        { }

        protected override void Startup()
        {
            BevAPI.ShowRapids(false);
            frm = new CatcherRapidsForm();
            frm.Owner = BevAPI.MainForm;

            frm.FormClosed += Frm_FormClosed;
            frm.Show();
        }

        public override void OnCancel()
        {
            frm.Close();
        }

        private void Frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            BevAPI.ShowRapids(true);
            End();
        }
    }

    public class CollisionDetection
    {
        /// <summary>
        /// Holds the static triangles, bucketed by their extents, so that Collision only tests
        /// triangles near the overlap region.
        /// </summary>
        GeometryGrid3d<Triangle3d> grid = new GeometryGrid3d<Triangle3d>();
        Extents3d bb1;
        public List<Triangle3d> movingtriangles;

        public CollisionDetection(List<Triangle3d> statictriangles, List<Triangle3d> movingtriangles)
        {
            bb1 = new Extents3d();
            foreach (var t in statictriangles) bb1.Append(t.Extents);
            // The static bounding box is widened with Offset(1) before the grid is sized to it
            // with the value 100.
            bb1.Offset(1);
            grid.Reset(bb1, 100);
            foreach (var t in statictriangles) grid.Add(t);

            this.movingtriangles = movingtriangles;
        }

        public Extents3d ExtentsStatic
        {
            get { return new Extents3d(bb1); }
        }

        /// <summary>
        /// Returns true on the first static and moving triangle pair that intersects once the
        /// moving triangles are placed by m, and false otherwise.
        /// </summary>
        public bool Collision(Matrix3d m)
        {
            var bb2 = new Extents3d();
            var ltl = new List<Pair<Triangle3d, Extents3d>>();
            foreach (var t in movingtriangles)
            {
                // Transforms a copy, so movingtriangles stays unchanged across repeated calls with
                // different matrices.
                var tn = new Triangle3d(t.p1, t.p2, t.p3);
                tn.Transform(m);
                var exts = tn.Extents;
                ltl.Add(new Pair<Triangle3d, Extents3d>(tn, exts));
                bb2.Append(exts);
            }

            // Only moving triangles whose extents touch the overlap of the two boxes, and static
            // triangles the grid returns for that box, reach the pairwise test.
            var bbc = bb1.GetOverlap(bb2);

            var stl = new List<Triangle3d>();
            foreach (var pair in ltl)
            {
                if (pair.Second.Overlaps(bbc)) stl.Add(pair.First);
            }

            var ntl = grid.Collect(bbc);
            foreach (var t1 in ntl)
                foreach (var t2 in stl)
                    if (Intersect3d.TriangleTriangle(t1, t2)) return true;

            return false;
        }
    }
}
