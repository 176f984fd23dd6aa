/*
 * Lets the user add microjoints to one tool path by picking points on it. It also lets the user
 * remove microjoints from any non-slave, non-marking tool path in the viewport by picking their
 * curves. An added point is snapped to a flattened copy of the subcurve and moved into the tool
 * path's local frame. It is kept only if its span, widened by the tool diameter, stays inside the
 * curve and clear of existing joints. Width, lead-in and lead-out are loaded from user
 * configuration on load and written back on close. Both pick loops hide the form while they run
 * and show it again afterwards, even after an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    public class MicrojointForm : NonModalForm, IHelpIDOverride
    {
        private IContainer components = null;
        private UniEdit Width;
        private UniEdit Leadin;
        private UniEdit Leadout;
        private Button button1;
        private Button button2;
        private Button button4;
        private CheckBox TiltedPiercing;
        private PiercingCombo Piercing;
        private Label label4;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Panel panel1;

        /// <summary>
        /// Filled once in the constructor; it gates adding and is the only source of removable
        /// microjoints.
        /// </summary>
        List<EntityToolPath> tpaths = new List<EntityToolPath>();
        EntityToolPath tp;
        public MicrojointForm(EntityToolPath tp)
        {
            InitializeComponent();
            Translator.TranslateForm(this);
            this.tp = tp;
            Piercing.SelectedPiercingType = tp.Settings.Piercing;
            TiltedPiercing.Checked = true;
            // The viewport is scanned once, so tool paths added after the form opens are never
            // offered for removal.
            for (int i = 0; i < BevAPI.Viewport.Entities.Count; i++)
            {
                Entity en = BevAPI.Viewport.Entities[i];
                if (en is EntityToolPath && !(en as EntityToolPath).Slave)
                {
                    EntityToolPath etp = en as EntityToolPath;
                    if (!etp.Settings.Marking)
                        tpaths.Add(etp);
                }
            }
        }

        public string HelpID
        {
            get
            {
                return "BROLAR_MICROJOINT";
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Visible = false;
            try
            {
                List<ICurve> crvList = new List<ICurve>();
                List<Poly3d> pl3List = new List<Poly3d>();
                List<Poly3d> pl3WList = new List<Poly3d>();
                // Adding proceeds only when at least one candidate tool path exists, even though
                // points are then picked on tp itself.
                if (tpaths.Count > 0)
                {
                    // The subcurve is kept three ways: as the single pickable curve, as a polyline
                    // in display coordinates for snapping, and as a copy moved by the inverse
                    // transformation into local coordinates for validation. Since only one curve
                    // is offered, index is always 0.
                    CompCurve cc = tp.GetSubcurve();
                    CompositeCurve ccrv = cc.ToCompositeCurve();
                    crvList.Add(ccrv);
                    pl3List.Add(ToPoly3d(cc));
                    pl3WList.Add(ToPoly3d(cc));
                    Transformation inverseTsf = (Transformation)tp.Transformation.Clone();
                    inverseTsf.Invert();
                    pl3WList[pl3WList.Count - 1].Transform(BevAPI.ToMatrix3d(inverseTsf));

                    EventOption eo;
                    int index;

                    // Repeats until the pick is cancelled (null point) or Accept is chosen, so
                    // several joints can be placed in one pass.
                    while (true)
                    {
                        Point3D pt = BevAPI.GetPointOnCurve(LTF.SpecifyPoint, null, null, out eo, out index, BevAPI.ConvertToList(new EventOption[] { Event3d5x.Accept }), crvList.ToArray());
                        if (pt == null || eo == Event3d5x.Accept)
                            break;
                        ToolPathBlock tool = tp.GetBlock(null);
                        // The point is snapped and its parameter taken on the display-space
                        // polyline, and only then is the point moved into local coordinates with
                        // the inverse transformation.
                        Point3d pt3 = pl3List[index].ClosestPoint(new Point3d(pt.X, pt.Y, pt.Z));
                        pt = new Point3D(pt3.x, pt3.y, pt3.z);
                        double curveParam = pl3List[index].Param(pt3);
                        Transformation inv = (Transformation)tp.Transformation.Clone();
                        inv.Invert();
                        pt.TransformBy(inv);
                        Microjoint5X mj = new Microjoint5X(pt, curveParam, Width.Value, Leadin.Value, Leadout.Value, Piercing.SelectedPiercingType, TiltedPiercing.Checked, radioButton1.Checked);
                        // Invalid picks are dropped without notice; each accepted joint is added
                        // to the block and the tool path is recalculated at once.
                        if (IsMJValid(mj, tool.MicroJoints, pl3WList[index], tool.Settings.ToolDiameter))
                        {
                            tool.MicroJoints.Add(mj);
                            tp.Recalculate(false, null);
                        }
                    }
                }
            }
            catch
            { }
            finally
            {
                Visible = true;
            }
        }

        /// <summary>
        /// Works in polyline parameters, treating 0 and 1 as the curve ends. Half of width plus
        /// tool diameter is divided by the length, so with length 100, width 3 and diameter 2, a
        /// joint at 0.5 spans 0.475 to 0.525. A span touching either end is rejected, including one
        /// that would cross the seam of a closed curve. Existing joints are widened by 2 more
        /// units, 1 on each side, as clearance.
        /// </summary>
        bool IsMJValid(Microjoint5X mj, List<Microjoint5X> microJoints, Poly3d pl, double tooldia)
        {
            double plength = pl.Length;
            double param = pl.Param(pl.ClosestPoint(new Point3d(mj.pos.X, mj.pos.Y, mj.pos.Z)));
            double d1 = param - ((mj.width + tooldia) * 0.5) / plength;
            double d2 = param + ((mj.width + tooldia) * 0.5) / plength;

            if (d1 <= 0 || d2 >= 1)
                return false;

            foreach (Microjoint5X _m in microJoints)
            {
                Poly3d pl2 = pl;
                double param2 = pl2.Param(pl2.ClosestPoint(new Point3d(_m.pos.X, _m.pos.Y, _m.pos.Z)));
                double d3 = param2 - ((_m.width + tooldia + 2) * 0.5) / plength;
                double d4 = param2 + ((_m.width + tooldia + 2) * 0.5) / plength;

                // The new span is rejected if either end lies inside an existing one, or if it
                // fully covers an existing one.
                if (d1 >= d3 && d1 <= d4)
                    return false;
                if (d1 <= d3 && d2 >= d4)
                    return false;
                if (d2 >= d3 && d2 <= d4)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The curve is flattened with argument 0.1 into a polyline of its points; both snapping
        /// and the spacing check depend on this approximation.
        /// </summary>
        Poly3d ToPoly3d(CompCurve cc)
        {
            Poly3d p = new Poly3d();
            foreach (Point3D pt in cc.Flatten2(0.1))
            {
                p.Add(pt.X, pt.Y, pt.Z);
            }
            return p;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            Visible = false;
            try
            {
                // Each joint's stored path is cloned and moved into display space. The dictionary
                // maps that clone back to its tool path and joint, so a picked curve removes the
                // right joint from the right block.
                Dictionary<ICurve, Pair<EntityToolPath, Microjoint5X>> dict = new Dictionary<ICurve, Pair<EntityToolPath, Microjoint5X>>();
                List<ICurve> list = new List<ICurve>();

                foreach (EntityToolPath etp in tpaths)
                {

                    for (int i = 0; i < etp.GetBlock(null).MicroJoints.Count; i++)
                    {
                        Microjoint5X mj = etp.GetBlock(null).MicroJoints[i];
                        LinearPath lp = (LinearPath)mj.lp.Clone();
                        lp.TransformBy(etp.Transformation);
                        list.Add(lp);
                        dict.Add(lp, new Pair<EntityToolPath, Microjoint5X>(etp, mj));
                    }
                }
                // Ends when nothing is picked or no joints remain; picked curves leave the list,
                // so none can be chosen twice.
                while (list.Count > 0)
                {
                    EventOption eo;
                    Point3D p;
                    ICurve crv = BevAPI.SelectICurve("DataPoints", list, out eo, out p);

                    if (crv == null)
                        break;
                    EntityToolPath etp = dict[crv].First;
                    etp.GetBlock(null).MicroJoints.Remove(dict[crv].Second);
                    etp.Recalculate(false, null);
                    list.Remove(crv);
                }

            }
            catch
            { }
            finally
            {
                // Repaints even after an early exit, so removals made before it are shown.
                BevAPI.Invalidate();
                Visible = true;
            }
        }

        /// <summary>
        /// The radio buttons toggle together, so this one handler fires on either change. It
        /// enables the lead-in, lead-out and piercing controls only while radioButton2 is checked.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            panel1.Enabled = radioButton2.Checked;
        }

        private void MicrojointForm_Load(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(CONFIG.EIGENSHAPES, false, false))
            {
                // Stored settings replace the designer's values of 3 before the form is shown.
                Width.Value = uc.Real(CONFIG.MICROJOINT_WIDTH, 3);
                Leadin.Value = uc.Real(CONFIG.MICROJOINT_LEADIN, 3);
                Leadout.Value = uc.Real(CONFIG.MICROJOINT_LEADOUT, 3);
            }
        }

        private void MicrojointForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (UserConfig uc = new UserConfig(CONFIG.EIGENSHAPES, false, false))
            {
                // Runs on every close, and button1 is both the accept and the cancel button, so
                // the values are saved either way.
                uc[CONFIG.MICROJOINT_WIDTH] = Width.Value;
                uc[CONFIG.MICROJOINT_LEADIN] = Leadin.Value;
                uc[CONFIG.MICROJOINT_LEADOUT] = Leadout.Value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicrojointForm));
            this.Width = new UniEdit();
            this.Leadin = new UniEdit();
            this.Leadout = new UniEdit();
            this.button1 = new Button();
            this.button2 = new Button();
            this.button4 = new Button();
            this.TiltedPiercing = new CheckBox();
            this.Piercing = new PiercingCombo();
            this.label4 = new Label();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.panel1 = new Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Width
            // 
            this.Width.DecimalPlaces = 2;
            this.Width.EditUnit = UnitType.Millimeter;
            this.Width.EditValue = 3D;
            this.Width.FixedDecimals = true;
            resources.ApplyResources(this.Width, "Width");
            this.Width.MinValue = 0.1D;
            this.Width.MinValueEnabled = true;
            this.Width.Name = "Width";
            this.Width.TextBackColor = SystemColors.Window;
            this.Width.USDecimalPlaces = 3;
            this.Width.USEditUnit = UnitType.Inch;
            this.Width.Value = 3D;
            this.Width.ValueUnit = UnitType.Millimeter;
            // 
            // Leadin
            // 
            this.Leadin.DecimalPlaces = 2;
            this.Leadin.EditUnit = UnitType.Millimeter;
            this.Leadin.EditValue = 3D;
            this.Leadin.FixedDecimals = true;
            resources.ApplyResources(this.Leadin, "Leadin");
            this.Leadin.MinValue = 0D;
            this.Leadin.MinValueEnabled = true;
            this.Leadin.Name = "Leadin";
            this.Leadin.TextBackColor = SystemColors.Window;
            this.Leadin.USDecimalPlaces = 3;
            this.Leadin.USEditUnit = UnitType.Inch;
            this.Leadin.Value = 3D;
            this.Leadin.ValueUnit = UnitType.Millimeter;
            // 
            // Leadout
            // 
            this.Leadout.DecimalPlaces = 2;
            this.Leadout.EditUnit = UnitType.Millimeter;
            this.Leadout.EditValue = 3D;
            this.Leadout.FixedDecimals = true;
            resources.ApplyResources(this.Leadout, "Leadout");
            this.Leadout.MinValue = 0D;
            this.Leadout.MinValueEnabled = true;
            this.Leadout.Name = "Leadout";
            this.Leadout.TextBackColor = SystemColors.Window;
            this.Leadout.USDecimalPlaces = 3;
            this.Leadout.USEditUnit = UnitType.Inch;
            this.Leadout.Value = 3D;
            this.Leadout.ValueUnit = UnitType.Millimeter;
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // button4
            // 
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // TiltedPiercing
            // 
            resources.ApplyResources(this.TiltedPiercing, "TiltedPiercing");
            this.TiltedPiercing.Name = "TiltedPiercing";
            this.TiltedPiercing.UseVisualStyleBackColor = true;
            // 
            // Piercing
            // 
            resources.ApplyResources(this.Piercing, "Piercing");
            this.Piercing.Name = "Piercing";
            this.Piercing.SelectedPiercingType = PiercingType.Direct;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Checked = true;
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.Leadin);
            this.panel1.Controls.Add(this.Leadout);
            this.panel1.Controls.Add(this.Piercing);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.TiltedPiercing);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // MicrojointForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Width);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MicrojointForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.MicrojointForm_FormClosing);
            this.Load += new EventHandler(this.MicrojointForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
