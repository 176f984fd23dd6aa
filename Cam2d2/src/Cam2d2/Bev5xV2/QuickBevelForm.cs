/*
 * Dialog that adds a quick bevel tool path to a curve the user picks. On load it restores the
 * angle, piercing type and tilted-piercing choice from a per-user config. It also draws thick
 * purple contours for every BevelSurface that has polygons, and removes them again when the form
 * closes. Each of the two bevel buttons calls Apply, which hides the form, lets the user pick a
 * curve, and builds a bottom-only chamfer at the height of the curve's start point. Cut then turns
 * that chamfer into top and bottom contours and a ruled EntityToolPath, and refreshes the rapids.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using System.Drawing;

namespace Cam2d2.Bev5xV2
{
    public class QuickBevelForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private DALVEREX.DORROTRA.UniEdit Ang;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox TiltedPiercing;
        private System.Windows.Forms.Button button3;
        public PiercingCombo PiercingCombo;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// surfaces and curves are filled only on load; curves is the list that is removed from the
        /// viewport on close.
        /// </summary>
        private List<BevelSurface> surfaces = new List<BevelSurface>();
        private List<EntityContour> curves = new List<EntityContour>();
        private List<EntityContour> exclude = new List<EntityContour>();
        private List<Entity> ents = new List<Entity>();


        public QuickBevelForm()
        {
            InitializeComponent();

        }
        public string HelpID { get { return LTF.QuickBevel; } }

        private void QuickBevelForm_Load(object sender, System.EventArgs e)
        {
            using (UserConfig iniUser = new UserConfig(Application.UserAppDataPath + GetType().FullName, false, true))
            {
                // The angle is stored in degrees, and the designer limits the edit to 0 to 90.
                Ang.Value = iniUser.Real("Angle", 45.0);
                PiercingCombo.SelectedPiercingType = (PiercingType)iniUser.Int(LTF.PiercingType, (int)PiercingType.Direct);
                TiltedPiercing.Checked = iniUser.Bool(LTF.TiltedPiercing, false);

            }

            foreach (Entity e1 in BevAPI.Viewport.Entities)
            {
                if (e1 is BevelSurface)
                {
                    BevelSurface s = e1 as BevelSurface;
                    // Surfaces with null or empty Polys get no highlight contour.
                    if (s.Polys != null && s.Polys.Count > 0)
                    {
                        surfaces.Add(s);
                        curves.AddRange(CreateCurves(s));
                    }
                }
            }
            foreach (var curve in curves)
            {
                BevAPI.Viewport.Entities.Add(curve);
            }
        }

        private List<EntityContour> CreateCurves(BevelSurface s)
        {
            List<EntityContour> ret = new List<EntityContour>();
            // The identity transform keeps the polygon's own XY coordinates, and the surface
            // Thickness is passed as the height argument.
            devDept.Geometry.Transformation t = new devDept.Geometry.Transformation();
            t.Identity();

            foreach (var poly in s.Polys)
            {
                EntityContour c = new EntityContour(BevAPI.Poly2dToICurve(poly.ToPoly(), s.Thickness, t) as devDept.Eyeshot.Entities.CompositeCurve);               
                c.Color = Color.MediumPurple;
                c.ColorMethod = colorMethodType.byLayer;
                c.LineWeight = 4;
                c.LineWeightMethod = colorMethodType.byLayer;
                ents.Add(c);
                ret.Add(c);
            }
            return ret;
        }
        private void button2_Click(object sender, System.EventArgs e)
        {
            Apply(false);
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            Apply(true);
        }

        /// <summary>
        /// button1 passes true, which gives a negative bottom angle; button2 passes false, which
        /// gives a positive one.
        /// </summary>
        void Apply(bool top)
        {
            try
            {

                // The form is hidden and the viewport focused and captured so that the curve pick
                // happens in the viewport.
                button3.Focus();
                Visible = false;
                BevAPI.MainForm.Focus();
                BevAPI.Viewport.Focus();
                BevAPI.Viewport.Capture = true;
                List<ICurve> list = BevAPI.GetAllICurves();
                ICurve c = BevAPI.SelectICurve(LTF.SelectCurve, list, out EventOption option, out _, null, null);

                EntityContour pp = new EntityContour(BevAPI.CreateCompositeCurve(c));
                Poly2d ply = pp.ToPoly2d();
                // Closing the polygon lets ply.Closed decide later whether Cut uses a kerf side at
                // all.
                ply.TryClose();

                EntityContour sub = pp.SubContour(out bool start, true, true);
                Poly2d subPly = sub.ToPoly2d();
                bool isreversed = IsReversed(ply, subPly);
                // The chamfer height is the Z of the sub-contour's start, and its XY path is what
                // gets cut.
                double height = sub.StartPoint.Z;
                ChamferInfo ch = new ChamferInfo();
                // For example, an angle of 30 gives AngleBottom = -30 * DegToRad (about -0.5236)
                // for the top button and +0.5236 for the other. The top angle and top height are
                // always zero.
                if (top)
                {
                    ch.AngleBottom = -Ang.Value * BevAPI.DegToRad;
                    ch.HeightBottom = height;
                    ch.AngleTop = 0;
                    ch.HeightTop = 0;
                }
                else
                {
                    ch.AngleBottom = Ang.Value * BevAPI.DegToRad;
                    ch.HeightBottom = height;
                    ch.AngleTop = 0;
                    ch.HeightTop = 0;
                }
                PartPoly pp2 = new PartPoly(subPly);
                Cut(pp2, ch, height, isreversed, ply.Closed);

            }
            catch (Exception)
            {

            }
            finally
            {
                Visible = true;
                button3.Focus();
                Focus();
                Capture = true;
            }

        }
        /// <summary>
        /// Decides whether sub runs against the direction of pl1. pl1 is trimmed from sub's start
        /// parameter to 1, and then both curves are evaluated a quarter of sub's length along. For
        /// example, if sub is 40 long and the trimmed pl1 is 100 long, para = 10 / 100 = 0.1. If
        /// the two points are more than 0.001 apart, sub is taken as reversed.
        /// </summary>
        bool IsReversed(Poly2d pl1, Poly2d sub)
        {
            double param1 = pl1.Param(sub.Start);

            pl1 = pl1.SubPoly(param1, 1);

            double actualLength = sub.Length * 0.25;

            double para = actualLength / pl1.Length;

            Point2d ps = pl1.Eval(para);
            Point2d ps2 = sub.Eval(0.25);
            return ps.Distance(ps2) > 0.001;
        }

        void Cut(PartPoly pp, ChamferInfo ch, double z, bool isreversed, bool closed)
        {
            // Every node gets the same ChamferInfo instance.
            for (int i = 0; i < pp.NodeCount; i++)
            {
                pp[i].Chamfer = ch;
            }
            // Reversing before CreatePolys and reversing both results afterwards leaves the top
            // and bottom polygons running in the picked curve's direction.
            if (isreversed)
            {
                pp.Reverse();
            }
            List<Poly2d> list = BevelPart.CreatePolys(pp, z);
            if (isreversed)
            {
                list[0].Reverse();
                list[1].Reverse();

            }
            devDept.Geometry.Transformation t = new devDept.Geometry.Transformation();
            t.Identity();
            List<Entity> vlist = new List<Entity>();
            // The code expects list[0] (at z) and list[1] (at 0) to have the same node count. Each
            // top node is joined to its bottom node by a temporary line, and these lines are
            // removed at the end of Cut.
            for (int i = 0; i < list[0].NodeCount; i++)
            {
                devDept.Geometry.Point3D p1 = new devDept.Geometry.Point3D(list[0][i].x, list[0][i].y, z);
                devDept.Geometry.Point3D p2 = new devDept.Geometry.Point3D(list[1][i].x, list[1][i].y, 0);

                vlist.Add(BevAPI.Viewport.Add(new devDept.Eyeshot.Entities.Line(p1, p2), false));
            }
            ICurve curve1 = BevAPI.Poly2dToICurve(list[0], z, t);
            ICurve curve2 = BevAPI.Poly2dToICurve(list[1], 0, t);
            EntityContour o1 = new EntityContour(curve1 as CompositeCurve);
            EntityContour o2 = new EntityContour(curve2 as CompositeCurve);
            // contour and o1 are both built from curve1, so the path follows the top polygon.
            EntityContour contour = new EntityContour(curve1 as CompositeCurve);
            ToolPathSettings s = new ToolPathSettings();
            // Defaults are loaded first and then overridden, so settings saved elsewhere do not
            // change this ruled cut: no leads, no overcut, and piercing taken from the form.
            s.SetSuperDefault();
            s.LoadDefault();
            s.TACOn = false;
            s.VOCOn = false;
            s.LAGOn = false;
            s.CutType = CuttingType.Ruled;
            s.Engagement.Mode = EngagementType.TopToBottom;
            s.ToolPos.Position = ToolPosType.Follow;
            s.ToolPos.FixedOffset = 0;
            s.Piercing = PiercingCombo.SelectedPiercingType;
            s.TiltedPiercing = TiltedPiercing.Checked;
            s.Overcut = 0;
            s.UseOvercut = false;
            s.Leads.Leadin = 0;
            s.Leads.Leadout = 0;
            // The kerf side follows the direction found by IsReversed; an open curve gets no kerf.
            s.Kerf = isreversed ? KerfType.Left : KerfType.Right;
            if (!closed)
            {
                s.Kerf = KerfType.None;

            }
            s.Loops = true;
            EntityToolPath path = EntityToolPath.Create("Q-BEV", contour, o1, o2, s);
            BevAPI.Viewport.Add(path, false);
            path.EditLeadin(false);
            // The lead-in line is added in yellow for display and is removed again after
            // Recalculate.
            devDept.Eyeshot.Entities.Line ll = path.GetLeadinLine();
            ll.LineWeightMethod = colorMethodType.byLayer;
            ll.LineWeight = 3;
            BevAPI.Viewport.Entities.Add(ll, Color.Yellow);
            BevAPI.Invalidate();
            // The leadout plane is set from a clone of the lead-in plane before EditLeadout, so
            // the two settings do not hold the same Plane object.
            path.Settings.Leads.LeadoutPlane = (devDept.Geometry.Plane)path.Settings.Leads.LeadinPlane.Clone();

            path.EditLeadout(false);

            path.Recalculate(false);
            BevAPI.Viewport.Entities.Remove(ll);
            // A rapids entity is created when none exists, so UpdateRapids has one to fill.
            EntityRapid r = BevAPI.GetRapids();
            if (r == null)
            {
                r = EntityRapid.Create();
                BevAPI.Viewport.Add(r, false);
            }
            BevAPI.UpdateRapids();
            foreach (var item in vlist)
            {
                BevAPI.Viewport.Remove(item);
            }
            BevAPI.Invalidate();
        }

        private void QuickBevelForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Uses the same config path and keys as the load handler, so the next session restores
            // these values.
            using (UserConfig iniUser = new UserConfig(Application.UserAppDataPath + GetType().FullName, false, true))
            {
                iniUser["Angle"] = Ang.Value;
                iniUser[LTF.PiercingType] = (int)PiercingCombo.SelectedPiercingType;
                iniUser[LTF.TiltedPiercing] = TiltedPiercing.Checked;

            }

            // Removes the highlight contours added in QuickBevelForm_Load.
            foreach (var curve in curves)
            {
                BevAPI.Viewport.Entities.Remove(curve);
            }
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickBevelForm));
            button1 = new System.Windows.Forms.Button();
            Ang = new DALVEREX.DORROTRA.UniEdit();
            button2 = new System.Windows.Forms.Button();
            TiltedPiercing = new System.Windows.Forms.CheckBox();
            button3 = new System.Windows.Forms.Button();
            PiercingCombo = new PiercingCombo();
            label2 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // button1
            // 
            resources.ApplyResources(button1, "button1");
            button1.FlatAppearance.BorderSize = 0;
            button1.Name = "button1";
            button1.TabStop = false;
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            // 
            // Ang
            // 
            Ang.DecimalPlaces = 2;
            Ang.DefaultColor = System.Drawing.Color.Blue;
            Ang.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            Ang.EditValue = 45D;
            resources.ApplyResources(Ang, "Ang");
            Ang.MaxValue = 90D;
            Ang.MaxValueEnabled = true;
            Ang.MinValue = 0D;
            Ang.MinValueEnabled = true;
            Ang.Name = "Ang";
            Ang.TextBackColor = System.Drawing.SystemColors.Window;
            Ang.TextForeColor = System.Drawing.SystemColors.WindowText;
            Ang.Value = 45D;
            // 
            // button2
            // 
            resources.ApplyResources(button2, "button2");
            button2.FlatAppearance.BorderSize = 0;
            button2.Name = "button2";
            button2.TabStop = false;
            button2.UseVisualStyleBackColor = true;
            button2.Click += new System.EventHandler(button2_Click);
            // 
            // TiltedPiercing
            // 
            resources.ApplyResources(TiltedPiercing, "TiltedPiercing");
            TiltedPiercing.Name = "TiltedPiercing";
            TiltedPiercing.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(button3, "button3");
            button3.Name = "button3";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(button3_Click);
            // 
            // PiercingCombo
            // 
            resources.ApplyResources(PiercingCombo, "PiercingCombo");
            PiercingCombo.Name = "PiercingCombo";
            PiercingCombo.SelectedPiercingType = PiercingType.Direct;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // QuickBevelForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(TiltedPiercing);
            Controls.Add(button3);
            Controls.Add(PiercingCombo);
            Controls.Add(label2);
            Controls.Add(button1);
            Controls.Add(Ang);
            Controls.Add(button2);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "QuickBevelForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosed += QuickBevelForm_FormClosed;
            Load += new System.EventHandler(QuickBevelForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }

}
