/*
 * Dialog for adding, removing, reordering and inspecting cutting operations on one part entity in
 * the drawing, with one tab each for normal bevelled contours, directional bevels, and advanced or
 * ruled bevels. Every edit first calls ReplaceEntity, which pushes the current part object onto
 * the undo list and puts a new copy into the drawing, so changes land on the copy and undo swaps
 * an older object back. A new contour cut is built from two picked points on a contour, a picked
 * direction and picked leads. CreateBevNum then gives each edge of the cut a pass (top, straight
 * or bottom) from its chamfer type, the chosen pass order and the passes other cuts already
 * supply. CalcPart and CalcUncut split each contour at the ends of every cut to find edges that
 * still need a pass, and Highlight draws those edges with the selected operation. Material and
 * machine are loaded in the Shown handler, and the geometry code reads them from then on.
 */
#nullable disable
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace Cam2d2
{
    public partial class CutBevelForm2 : Form
    {
        private Dictionary<Panel, BevelEnum> dict_cut = new Dictionary<Panel, BevelEnum>();
        private Dictionary<Panel, PictureBox> dict_bmp = new Dictionary<Panel, PictureBox>();
        private Dictionary<Panel, BevelType> dict_bev = new Dictionary<Panel, BevelType>();
        private Dictionary<Panel, GFXPath> dict_path = new Dictionary<Panel, GFXPath>();
        private List<Panel> bev_panels = new List<Panel>();
        /// <summary>
        /// One outline set per listBox2 entry, kept in the same order so Highlight can index it
        /// with listBox2.SelectedIndex.
        /// </summary>
        private List<RuledGraphics> ruledpath = new List<RuledGraphics>();
        /// <summary>
        /// Drawing-space outlines of every edge whose chamfer is directional, filled by Init and
        /// drawn only on the directional tab.
        /// </summary>
        private List<GFXPath> fixedpaths = new List<GFXPath>();
        /// <summary>
        /// Stack of earlier part objects: ReplaceEntity pushes the current one and the undo button
        /// pops the last one back into the drawing.
        /// </summary>
        public List<EntityPart> undo = new List<EntityPart>();
        /// <summary>
        /// Set to Closing by the FormClosing handler so the caller can tell how the dialog ended.
        /// </summary>
        internal CutBevelFormAction Action;
        /// <summary>
        /// The part object currently in the drawing; ReplaceEntity and undo reassign it, so do not
        /// hold on to it across an edit.
        /// </summary>
        public EntityPart part;
        /// <summary>
        /// Drawing list node whose entity is swapped on every edit; the node itself stays the same.
        /// </summary>
        public LinkListNode<Entity> ent;
        /// <summary>
        /// Loaded in the Shown handler and null before it; supplies the thickness used for bevel
        /// classification and ruled graphics.
        /// </summary>
        private Material2 mat;
        /// <summary>
        /// Loaded with mat; supplies tool diameter, head tilt and default tool settings.
        /// </summary>
        private Machine2 mac;
        /// <summary>
        /// Outline of the selected operation in drawing coordinates, drawn last by Highlight so it
        /// sits on top.
        /// </summary>
        private GFXPath cutpath;
        /// <summary>
        /// Edges that still lack their expected pass, rebuilt by CalcUncut and cleared when
        /// checkBox4 is turned off.
        /// </summary>
        private GFXPath uncut;
        /// <summary>
        /// Remembers the user's UseQuality choice while the ruled tab forces that checkbox on, so
        /// it can be restored on the other tabs.
        /// </summary>
        private bool UseQualityVal;
        /// <summary>
        /// Set by Init when any contour edge is non-directional; enables the cut button on the
        /// normal tab.
        /// </summary>
        private bool hasNormal;
        /// <summary>
        /// Set by Init when any contour edge is directional; enables the cut button on the
        /// directional tab.
        /// </summary>
        private bool hasFixed;
        /// <summary>
        /// The list index equals the operation index because AddCutting adds exactly one item per
        /// operation in order; null when nothing is selected.
        /// </summary>
        private PrepBase SelectedPrep
        {
            get
            {
                if (listBox1.SelectedIndex < 0)
                    return null;

                return part.Part.OperationsGet(listBox1.SelectedIndex);
            }
        }

        public CutBevelForm2(EntityPart part, LinkListNode<Entity> ent)
        {
            InitializeComponent();
            Translator.TranslateForm(this);
            this.part = part;
            this.ent = ent;
            // Puts a copy into the drawing straight away and makes the passed-in object the first
            // undo entry, so the dialog never edits the caller's object; copyguid is false here,
            // while later edits use the default true.
            ReplaceEntity(false);
            // Brings every cut's bevelinfo to one entry per edge before anything indexes it per
            // edge, as FindEnum does.
            UpdateBevelInfo(part);
            UpdateBevelInfo(this.part);
        }

        //rebuilds the bevel info of each cutting so it holds one entry per edge.
        private void UpdateBevelInfo(EntityPart part)
        {
            for (int i = 0; i < part.Part.OperationsCount; i++)
            {
                PrepBase b = part.Part.OperationsGet(i);
                if (b is PrepCut)
                {
                    var pc = b as PrepCut;
                    // Fallback pass taken from the cut's mode, used when the stored list has to be
                    // rebuilt; a mode not listed gives None.
                    BevelEnum bevel = BevelEnum.None;
                    if (pc.bevel == BevelMode.NormalBevel)
                        bevel = BevelEnum.Straight;
                    else if (pc.bevel == BevelMode.DeprecatedTop)
                        bevel = BevelEnum.Top;
                    else if (pc.bevel == BevelMode.DeprecatedBottom)
                        bevel = BevelEnum.Bottom;
                    else if (pc.bevel == BevelMode.Directional)
                        bevel = BevelEnum.Directional;
                    // The cut's own stretch of its contour; its edge count is the length bevelinfo
                    // must have.
                    PartPoly pp = pc.GetPoly().SubPoly(pc.Start, pc.ParametricLength);
                    // A single stored entry is read as one pass for the whole cut: one Top entry
                    // on a four-edge cut becomes four Top entries, each keyed by that edge's start
                    // parameter.
                    if (pc.bevelinfo.Count != pp.EdgeCount && pc.bevelinfo.Count == 1)
                    {
                        var info = pc.bevelinfo[0];
                        bevel = info.Second;
                        pc.bevelinfo.Clear();
                        for (int j = 0; j < pp.EdgeCount; j++)
                        {
                            double param = pp.Param(pp[j]);
                            pc.bevelinfo.Add(new Pair<double, BevelEnum>(param, bevel));
                        }
                    }
                    else if (pc.bevelinfo.Count != pp.EdgeCount)
                    {
                        // Any other count mismatch discards the stored passes and gives every edge
                        // the mode-derived pass.
                        pc.bevelinfo.Clear();
                        for (int j = 0; j < pp.EdgeCount; j++)
                        {
                            double param = pp.Param(pp[j]);
                            pc.bevelinfo.Add(new Pair<double, BevelEnum>(param, bevel));
                        }
                    }
                }
            }
        }

        private void CutBevelForm2_Shown(object sender, EventArgs e)
        {
            // The tooltip text is fetched here rather than from the form resources.
            toolTip1.SetToolTip(comboBox2, AD.AdParams.TolTipCC());
            // mat and mac have to be loaded before AddCutting, because selecting the first list
            // entry runs listBox1_SelectedIndexChanged, which reads the tool diameter.
            CamAPI.GetMatMac(out mat, out mac);
            ReadSettings();
            // Read after ReadSettings and before Init, because Init ends in the tab handler, which
            // writes this value back into the checkbox.
            UseQualityVal = UseQuality.Checked;
            AddCutting();
            //make it easier for the user to see the full cutting path.
            if (checkBox4.Checked)
                CalcUncut();
            // Builds the ruled list, the directional outlines and the tab-dependent button states.
            Init();
        }

        /// <summary>
        /// For each contour, splits it at both ends of every contour cut on it and returns, for
        /// each resulting edge, the OR of the passes that covering cuts supply; excludecut skips
        /// one operation index.
        /// </summary>
        private List<Pair<PartPoly, List<BevelEnum>>> CalcPart(int excludecut = -1)
        {
            var res = new List<Pair<PartPoly, List<BevelEnum>>>();
            for (int i = 0; i < part.Part.Part.Geometry.Count; i++)
            {
                PartPoly p = part.Part.Part.Geometry[i];
                List<double> param = new List<double>();
                var prepcuts = new List<PrepCut>();
                for (int j = 0; j < part.Part.OperationsCount; j++)
                {
                    if (j == excludecut)
                        continue;
                    PrepCut pc = part.Part.OperationsGet(j) as PrepCut;
                    if (pc != null)
                    {
                        prepcuts.Add(pc);
                        if (pc.Source == CuttingSource.Contour && pc.Index == i)
                        {
                            // Both ends are recorded whatever the direction: a reverse cut from
                            // 0.3 with length -0.2 gives 0.1 and 0.3, and AddPar wraps ends
                            // outside 0..1, so a cut from 0.9 with length 0.3 gives 0.9 and 0.2.
                            double length = pc.ParametricLength;
                            if (length < 0)
                            {
                                AddPar(param, pc.Start + length);
                                AddPar(param, pc.Start);
                            }
                            else
                            {
                                AddPar(param, pc.Start);
                                AddPar(param, pc.Start + pc.ParametricLength);
                            }
                        }
                    }
                }
                // 0 and 1 close the range; after sorting and Unique, a single cut from 0.2 to 0.5
                // gives breakpoints 0, 0.2, 0.5 and 1 and so three pieces.
                param.Add(0);
                param.Add(1);
                param.Sort();
                param = Calc.Unique(param);
                PartPoly segments = new PartPoly();
                for (int j = 0; j < param.Count - 1; j++)
                {
                    // Each piece runs from one breakpoint to the next, with its length given as
                    // the parameter difference.
                    var seg = p.SubPoly(param[j], param[j + 1] - param[j]);
                    seg.Clean();
                    segments.Add(seg);
                }
                List<BevelEnum> cut = new List<BevelEnum>();
                for (int j = 0; j < segments.EdgeCount; j++)
                {
                    // Each edge is tested at its midpoint parameter against every PrepCut of the
                    // part; the distance check in FindEnum is what ties a cut to this edge's
                    // geometry.
                    Arc2d arc = segments.Arc(j);
                    double par = segments.Param(arc.MidPoint);
                    BevelEnum be = BevelEnum.None;
                    foreach (PrepCut pc in prepcuts)
                    {
                        if (HasParam(pc, par))
                            be |= FindEnum(pc, arc);
                    }
                    cut.Add(be);
                }
                // Merges tiny edges and recomputes the passes, so segments and cut stay the same
                // length when they are returned.
                ClearAndFix(segments, cut);
                res.Add(new Pair<PartPoly, List<BevelEnum>>(segments, cut));
            }
            return res;
        }

        /// <summary>
        /// Accounts for the bevelenums being wrong, and returns the contour as it will be compensated.
        /// </summary>
        private void ClearAndFix(PartPoly pp, List<BevelEnum> cut)
        {
            // Records each edge's start parameter with its pass, so the passes outlive the merge
            // done by Clean and PrepCut.CalcBevEnum can map them back onto the cleaned edges. cut
            // is then rebuilt from the edges, which keeps it the same length as the cleaned poly.
            var list = new List<Pair<double, BevelEnum>>();
            for (int j = 0; j < pp.EdgeCount; j++)
            {
                Arc2d arc = pp.Arc(j);
                BevelEnum be = cut[j];
                list.Add(new Pair<double, BevelEnum>(pp.Param(pp[j]), be));
            }
            pp.Clean(0.001);
            PrepCut.CalcBevEnum(pp, list);
            cut.Clear();
            for (int j = 0; j < pp.EdgeCount; j++)
                cut.Add(pp[j].BevelEnum);
        }

        private bool HasParam(PrepCut pc, double val)
        {
            // A span of a whole turn or more in either direction covers every parameter.
            if (pc.ParametricLength >= 1 || pc.ParametricLength <= -1)
                return true;
            double p1 = pc.Start;
            double p2 = pc.Start + pc.ParametricLength;
            // Scaling the unit parameter range to a full turn lets a span that crosses parameter 1
            // be tested like an angle range that crosses 2π, with the sign of the length choosing
            // the sweep direction.
            val *= Math.PI * 2;
            p1 *= Math.PI * 2;
            p2 *= Math.PI * 2;
            return Calc.IsAngleBetween(val, p1, p2, pc.ParametricLength < 0 ? Direction.CW : Direction.CCW);
        }

        /// <summary>
        /// Wraps val into the range up to nval: 7 with 5 gives 2, and -2 with 5 gives 5 + (-2) = 3.
        /// </summary>
        private double NormalizeDouble(double val, double nval)
        {
            if (val >= 0)
                return val % nval;
            return nval + val % nval;
        }

        /// <summary>
        /// Wraps p into 0..1 in whole steps: 1.3 becomes 0.3 and -0.2 becomes 0.8, while exactly 1
        /// stays 1 because the first loop only runs while p &gt; 1.
        /// </summary>
        private void AddPar(List<double> par, double p)
        {
            for (; p > 1; p--) ;
            for (; p < 0; p++) ;
            par.Add(p);
        }


        /// <summary>
        /// Adds each operation to its own line in the listbox.
        /// </summary>
        private void AddCutting()
        {
            // The items are rebuilt, so the old outline no longer matches; setting SelectedIndex
            // to 0 below changes it from -1 and runs the selection handler, which builds a new
            // outline.
            cutpath = null;
            listBox1.Items.Clear();
            for (int i = 0; i < part.Part.OperationsCount; i++)
            {
                PrepBase prep = part.Part.OperationsGet(i);
                if (prep.Name == "Cutting")
                    listBox1.Items.Add(prep.ToString());
                else
                    listBox1.Items.Add(prep.Name);
            }
            if (listBox1.Items.Count > 0)
                listBox1.SelectedIndex = 0;
        }

        private void CutBevelForm2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Tells the caller the form was closed.
            Action = CutBevelFormAction.Closing;
        }

        /// <summary>
        /// Classifies a chamfer from its heights and angles against the material thickness. With
        /// thickness 10, top height 4, bottom height 6 and both angles above zero, the sum 10
        /// reaches the thickness and gives X, while heights 3 and 3 give K. A top height of 10
        /// alone gives VDS and a top height of 5 alone gives YDS. The V tests allow a 1e-06
        /// shortfall.
        /// </summary>
        private BevelType GetBevelType(ChamferInfo ch, double thickness)
        {
            if (ch.Directional)
                return BevelType.Directional;
            // With no height on either side the edge is cut straight.
            if (ch.HeightBottom <= 0 && ch.HeightTop <= 0)
                return BevelType.Straight;
            else if (ch.AngleTop > 0 && ch.AngleBottom > 0 && ch.HeightBottom > 0 && ch.HeightTop > 0)
            {
                // X and K need heights and angles on both sides; if either angle is zero, the
                // one-sided tests below decide instead.
                if (ch.HeightTop + ch.HeightBottom >= thickness)
                    return BevelType.X;
                else
                    return BevelType.K;
            }
            else if (ch.HeightTop >= thickness - 1e-06)
                return BevelType.VDS;
            else if (ch.HeightBottom >= thickness - 1e-06)
                return BevelType.VAS;
            else if (ch.HeightTop > 0 && ch.HeightTop < thickness)
                return BevelType.YDS;
            else if (ch.HeightBottom > 0 && ch.HeightBottom < thickness)
                return BevelType.YAS;
            // Cases that match no rule are treated as straight.
            return BevelType.Straight;
        }


        internal void Highlight(Painter p)
        {
            // The wide uncut outline is drawn first, so every later overlay paints over it; it is
            // hidden on the ruled tab.
            if (uncut != null && checkBox4.Checked && tabControl1.SelectedTab != tabPage3)
            {
                p.Color = 0xFFFF00;
                p.LineWidth = 5.0;
                p.DrawPathT(uncut);
            }
            if (tabControl1.SelectedTab == tabPage2)
            {
                p.Color = 0xFF00FF;
                p.LineWidth = 3.0;
                foreach (var path in fixedpaths)
                    p.DrawPathT(path);
            }
            if (tabControl1.SelectedTab == tabPage3)
            {
                // ruledpath runs parallel to listBox2, because Init fills both in the same loop.
                int s = listBox2.SelectedIndex;
                if (s >= 0)
                {
                    p.Color = 0x8B008B;   //purple
                    p.LineWidth = 3.0;
                    p.DrawPathT(ruledpath[s].top);
                    p.DrawPathT(ruledpath[s].bot);
                    p.Color = 0x8B008B;   //purple
                    p.LineWidth = 1.0;
                    // Thin lines joining the top and bottom outlines of the selected ruled bevel.
                    foreach (Line2d l in ruledpath[s].con)
                        p.DrawLineT(l.Start.x, l.Start.y, l.End.x, l.End.y);
                }
            }
            // The selected operation is drawn last so it stays visible over the other overlays.
            if (cutpath != null)
            {
                p.Color = 0xFF0000;
                p.LineWidth = 3.0;
                p.DrawPathT(cutpath);
            }
        }

        #region EventHandlers

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            cutpath = null;
            // With no part, nothing can be outlined; the redraw clears the old highlight.
            if (part == null)
            {
                CoreAPI.Redraw();
                return;
            }
            PrepCut pc = SelectedPrep as PrepCut;
            // Only contour cuts can be inspected, so the inspect button follows the type of the
            // selection.
            InspectBtn.Enabled = pc != null;
            if (pc == null)
            {
                var prep = SelectedPrep;
                if (prep != null)
                {
                    // Non-cut operations are outlined by their region, moved into drawing
                    // coordinates.
                    Region2d reg = prep.ToRegion();
                    reg.Transform(part.Matrix);
                    cutpath = reg.ToPath();
                }
                CoreAPI.Redraw();
                return;
            }
            Poly2d rootpoly, lead;
            // Compensated cutting path plus its root poly and lead, with half the tool diameter
            // passed as radius in both places, then moved from part to drawing coordinates and
            // joined into one outline.
            PartPoly c = pc.Cutting(out rootpoly, out lead, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false);
            c.Transform(part.Matrix);
            rootpoly.Transform(part.Matrix);
            lead.Transform(part.Matrix);
            cutpath = c.ToPoly().ToPath();
            cutpath.AppendPath(rootpoly.ToPath());
            cutpath.AppendPath(lead.ToPath());
            CoreAPI.Redraw();
        }

        /// <summary>
        /// Collects the passes that other cuts on the same contour index already give edge a; pc is
        /// excluded by reference, so a cut never counts its own passes. The midpoint parameter is
        /// taken on the full contour orig, which is the parameter space HasParam tests Start
        /// against.
        /// </summary>
        private BevelEnum GetCuttingInfo(PartPoly orig, Arc2d a, EntityPart part, PrepCut pc)
        {
            var prepcuts = new List<PrepCut>();
            for (int j = 0; j < part.Part.OperationsCount; j++)
            {
                PrepCut pc2 = part.Part.OperationsGet(j) as PrepCut;
                if (pc2 != null  && pc2 != pc && pc2.Index == pc.Index)
                    prepcuts.Add(pc2);
            }
            double par = orig.Param(a.MidPoint);
            BevelEnum be = BevelEnum.None;
            foreach (PrepCut pc2 in prepcuts)
            {
                if (HasParam(pc2, par))
                    be |= FindEnum(pc2, a);
            }
            return be;
        }

        /// <summary>
        /// Returns the pass pc gives its edge that coincides with a. An edge matches when a passes
        /// within 1e-06 of that edge's midpoint or quarter points, or when that edge passes through
        /// a's midpoint, so either of the two edges may be the shorter one.
        /// </summary>
        private BevelEnum FindEnum(PrepCut pc, Arc2d a)
        {
            PartPoly pp = pc.GetPoly().SubPoly(pc.Start, pc.ParametricLength);
            for (int j = 0; j < pp.EdgeCount; j++)
            {
                var arc = pp.Arc(j);
                // Zero-length edges are skipped, since their sample points could lie on almost any
                // neighbouring edge.
                if (arc.Length < 1e-06)
                    continue;
                double d1 = a.Distance(arc.MidPoint);
                double d2 = a.Distance(arc.Eval(0.25));
                double d3 = a.Distance(arc.Eval(0.75));
                double d4 = arc.Distance(a.MidPoint);
                if (d1 < 1e-06 || d2 < 1e-06 ||
                    d3 < 1e-06 || d4 < 1e-06)
                {
                    // bevelinfo[j] relies on one entry per edge of this same sub-poly, which
                    // UpdateBevelInfo and CreateBevNum maintain.
                    if (pc.bevelinfo.Count > 0)
                        return pc.bevelinfo[j].Second;
                    else if (pc.bevel == BevelMode.Directional)
                        return BevelEnum.Directional;
                    else
                        return BevelEnum.None;
                }
            }
            return BevelEnum.None;
        }

        private void SaveSettings()
        {
            // checkBox1 is not used together with drilling, so the box is cleared first and stored
            // cleared.
            if (piercingCombo1.SelectedPiercingType == PiercingType.Drilling && checkBox1.Checked)
                checkBox1.Checked = false;
            // Every value is written under its own key in the same user settings store that
            // ReadSettings reads.
            using (UserConfig userConfig = new UserConfig(AD.AdParams.cutuser(), false, false))
            {
                userConfig[AD.AdParams.cupiense()] = (int)piercingCombo1.SelectedPiercingType;
                userConfig[AD.AdParams.cuover()] = uniEdit3.Value;
                userConfig[AD.AdParams.costan()] = Standoff.Value;
                // Stored inverted: the key holds true when checkBox1 is off, and ReadSettings
                // inverts it back, so the default true gives an unchecked box.
                userConfig[AD.AdParams.cutoolup()] = !checkBox1.Checked;
                userConfig[AD.AdParams.cuforover()] = checkBox2.Checked;
                userConfig[AD.AdParams.fozlo()] = ForceLoops.Checked;
                userConfig[AD.AdParams.cuspeed()] = radioButton1.Checked;
                // Enum values are stored as ints and cast back when read.
                userConfig[AD.AdParams.qual()] = (int)qualityCombo1.SelectedQuality;
                userConfig[AD.AdParams.cuUseQuality()] = UseQuality.Checked;
                userConfig[AD.AdParams.lealen()] = Leadin.Value;
                userConfig[AD.AdParams.lealen2()] = Leadout.Value;
                userConfig[AD.AdParams.cutype()] = comboBox1.SelectedIndex;
            }
        }

        private void ReadSettings()
        {
            // Defaults apply when a key is missing, so the first run gives zero lengths, overcut
            // on and medium-index defaults from the given values.
            using (UserConfig userConfig = new UserConfig(AD.AdParams.cutuser(), false, false))
            {
                piercingCombo1.SelectedPiercingType = (PiercingType)userConfig.Int(AD.AdParams.cupiense(), 0);
                uniEdit3.Value = userConfig.Real(AD.AdParams.cuover(), 0.0);
                Standoff.Value = userConfig.Real(AD.AdParams.costan(), 0.0);
                checkBox2.Checked = userConfig.Bool(AD.AdParams.cuforover(), true);
                ForceLoops.Checked = userConfig.Bool(AD.AdParams.fozlo(), false);
                radioButton1.Checked = true;
                checkBox1.Checked = !userConfig.Bool(AD.AdParams.cutoolup(), true);
                // Same drilling rule as in SaveSettings, applied to loaded values.
                if (piercingCombo1.SelectedPiercingType == PiercingType.Drilling)
                    checkBox1.Checked = false;
                qualityCombo1.SelectedQuality = (Quality)userConfig.Int(AD.AdParams.qual(), 2);
                UseQuality.Checked = userConfig.Bool(AD.AdParams.cuUseQuality(), false);
                Leadin.Value = userConfig.Real(AD.AdParams.lealen(), 0.0);
                Leadout.Value = userConfig.Real(AD.AdParams.lealen2(), 0.0);
                comboBox1.SelectedIndex = userConfig.Int(AD.AdParams.cutype(), 0);
            }
            // CheckedChanged on a checkbox only fires when the value actually changes, so the
            // dependent enabled states are set directly here.
            uniEdit3.Enabled = checkBox2.Checked;
            qualityCombo1.Enabled = UseQuality.Checked;
            checkBox1.Enabled = !(piercingCombo1.SelectedPiercingType == PiercingType.Drilling);
        }

        private void Init()
        {
            // The undo button follows the stack, so it is off when there is nothing to go back to.
            button2.Enabled = undo.Count > 0;
            button3.Enabled = SelectedPrep != null;
            // ruledpath and listBox2 are rebuilt together: advanced bevels first, then ruled
            // bevels, so an index below Advanced.Count is an advanced bevel and the rest map to
            // RuledBevels[index - Advanced.Count], as AdvancedBevel expects.
            ruledpath.Clear();
            fixedpaths.Clear();
            listBox2.Items.Clear();
            for (int i = 0; i < part.Part.Part.Advanced.Count; i++)
            {
                if (part.Part.Part.Advanced[i].uniform)
                    listBox2.Items.Add("Adv. Bev. " + (i + 1).ToString());
                else
                    listBox2.Items.Add("Conical. Adv. Bev. " + (i + 1).ToString());
                // The ruled graphics for each advanced bevel are built from the part, its index
                // and the material thickness.
                ruledpath.Add(new RuledGraphics(part, i, mat.Thickness));
            }
            for (int i = 0; i < part.Part.Part.RuledBevels.Count; i++)
            {
                var rb = part.Part.Part.RuledBevels[i];
                listBox2.Items.Add(rb.name + " ruled bevel " + (i + 1).ToString());
                // Ruled bevels get their graphics already moved by the part matrix.
                ruledpath.Add(new RuledGraphics(rb, mat.Thickness, part.Matrix));
            }
            if (listBox2.Items.Count > 0)
                listBox2.SelectedIndex = 0;
            // Accuracy starts at the middle entry, which AdvancedBevel and CutRuledBevel map to
            // 0.005.
            comboBox2.SelectedIndex = 1;
            // hasFixed and hasNormal are only ever set true here, never reset; together with
            // fixedpaths they decide what the directional and normal tabs offer.
            foreach (PartPoly p in part.Part.Part.Geometry)
            {
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    if (p[i].Chamfer.Directional)
                    {
                        hasFixed = true;
                        Arc2d arc = p.Arc(i);
                        arc.Transform(part.Matrix);
                        fixedpaths.Add(arc.ToPoly().ToPath());
                    }
                    if (!p[i].Chamfer.Directional)
                    {
                        hasNormal = true;
                    }
                }
            }
            // Runs the tab handler directly to apply the cut button and quality checkbox state for
            // the current tab, then redraw.
            tabControl1_SelectedIndexChanged(null, null);
        }

        private bool HasDirectional(PartPoly p)
        {
            // Clean changes p in place; both callers pass a new SubPoly.
            p.Clean();
            for (int i = 0; i < p.EdgeCount; i++)
            {
                if (p[i].Chamfer.Directional)
                    return true;
            }
            return false;
        }

        private bool HasNormal(PartPoly p)
        {
            // Clean changes p in place; the caller passes a new SubPoly.
            p.Clean();
            for (int i = 0; i < p.EdgeCount; i++)
            {
                if (!p[i].Chamfer.Directional)
                    return true;
            }
            return false;
        }

        private void piercingCombo1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Drilling forces the checkbox off and locks it, matching the rule in SaveSettings and
            // ReadSettings.
            if (piercingCombo1.SelectedPiercingType == PiercingType.Drilling)
                checkBox1.Checked = false;
            checkBox1.Enabled = !(piercingCombo1.SelectedPiercingType == PiercingType.Drilling);
        }

        private void UseQuality_CheckedChanged(object sender, EventArgs e)
        {
            qualityCombo1.Enabled = UseQuality.Checked;
            // On the ruled tab the tab handler forces the box on; skipping the save there keeps
            // the user's own choice in UseQualityVal for when another tab is shown.
            if (tabControl1.SelectedTab != tabPage3)
                UseQualityVal = UseQuality.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            // The overcut length only matters while overcut is switched on.
            uniEdit3.Enabled = checkBox2.Checked;
        }

        #endregion

        #region normal
        /// <summary>
        /// Builds the copy from the entity currently in the drawing, not from the part field: a new
        /// EntityPart plus a new PartInstance made from the original's, with copyguid passed
        /// through.
        /// </summary>
        private EntityPart FullCopyPart(LinkListNode<Entity> workpart, bool copyguid = true)
        {
            EntityPart original = workpart.Data as EntityPart;
            EntityPart part = new EntityPart(original);
            part.Part = new PartInstance(original.Part, copyguid);
            return part;
        }

        /// <summary>
        /// Call this before any change to part.Part. The current object goes onto the undo stack, a
        /// new copy made from the entity in the drawing becomes part and replaces it in the
        /// drawing, and later edits go to that copy.
        /// </summary>
        private void ReplaceEntity(bool copyguid = true)
        {
            undo.Add(part);
            part = FullCopyPart(ent, copyguid);
            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, part);
            // There is now at least one undo entry.
            button2.Enabled = true;
        }

        //cut
        private void button5_Click(object sender, EventArgs e)
        {
            // Only the normal path catches PartToComplexException; it shows the message and makes
            // the dialog visible again, since CutNormal had hidden it.
            if (tabControl1.SelectedTab == tabPage1)
            {
                try
                {
                    CutNormal();
                }
                catch (PartToComplexException exc)
                {
                    MessageBox.Show(exc.Message);
                    Visible = true;
                }
            }
            else if (tabControl1.SelectedTab == tabPage2)
                CutDirectional();
            else if (tabControl1.SelectedTab == tabPage3)
                CutRuled();
        }

        private void CutRuled()
        {
            // Settings are saved before the picks, so the chosen values persist even if the pick
            // is cancelled.
            SaveSettings();
            // The dialog is hidden while the user picks in the drawing, and every exit path makes
            // it visible again.
            Visible = false;
            bool success = AdvancedBevel();
            if (success)
            {
                part.Part.Uncache();
                AddCutting();
                // Moves on to the next bevel so several can be cut one after another; on the last
                // entry the selection stays.
                if (listBox2.SelectedIndex + 1 < listBox2.Items.Count)
                    listBox2.SelectedIndex++;
                Visible = true;
                CalcUncut();
                //update button state
                button3.Enabled = SelectedPrep != null;
            }
            else
                Visible = true;
        }

        /// <summary>
        /// Same pick sequence as CutNormal, but it snaps only to edges with a directional chamfer
        /// and refuses a span that contains normal edges or mixes directional settings. The stored
        /// cut is named Bevel Cutting and switches to Directional mode when its first edge's pass
        /// is Directional.
        /// </summary>
        private void CutDirectional()
        {
            SaveSettings();
            Visible = false;
            Matrix2d matrix = part.Matrix;
            Matrix2d matrixinv = matrix.Inverse;
            // polyidx is captured by the tracking lambdas and set to the contour the cursor last
            // snapped to; the second pick is then restricted to that contour.
            int polyidx = -1;
            Point2d p1, p2;
            // Overcut length in drawing units, or 0 when overcut is switched off.
            double overcut = checkBox2.Checked ? uniEdit3.Value : 0;
            //get first point.
            InputResult inp1 = CoreAPI.GetPoint(out p1, null, LTF.SpecifyStart,
                s =>
                {
                    Point2d temp = new Point2d(s.TrackingPoint);
                    temp.Transform(matrixinv);
                    // The final true limits snapping to directional edges.
                    Point2d snap = GetClosestPoint(temp, part, ref polyidx, -1, true);
                    snap.Transform(matrix);
                    s.SetPen(false, 5, 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, snap);
                }, null, GetPointFlags.SetLastPoint);
            if (inp1 != InputResult.OK)
            {
                Visible = true;
                return;
            }
            // The accepted point is moved into part coordinates and snapped again, because
            // tracking only drew the snap.
            p1.Transform(matrixinv);
            p1 = GetClosestPoint(p1, part, ref polyidx, -1, true);
            //if we are on a corner without overcut, set it to zero, or we will get len zero.
            PartPoly pp = part.Part.Part.Geometry[polyidx];
            Poly2d poly = pp.ToPoly();
            double npar;
            // npar at or near zero means p1 lies on the node itself, and the corner threshold
            // comes from the system variables.
            int node = poly.ClosestNode(p1, out npar);
            if (npar <= 1e-06 && poly.IsOuterCorner(node, CamAPI.SystemVariables.CornerAngle) && overcut > 0)
                overcut = 0;

            //get second point
            InputResult inp2 = CoreAPI.GetPoint(out p2, null, LTF.SpecifyEnd + Format.CloseBrackets() + LTF.Close + Format.RightMouseButton(),
                s =>
                {
                    Point2d temp = new Point2d(s.TrackingPoint);
                    temp.Transform(matrixinv);
                    Point2d snap = GetClosestPoint(temp, part, ref polyidx, polyidx, true);
                    snap.Transform(matrix);
                    s.SetPen(false, 5, 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, snap);
                }, null, GetPointFlags.SetLastPoint);
            // A right-click (Default) makes the end equal to the start, which becomes a full loop
            // below.
            if (inp2 == InputResult.Default)
            {
                p2 = new Point2d(p1);
                //setting lastpoint to p2 makes it possible to add leadin/leadout by rightclicking etc.
            }
            else if (inp2 != InputResult.OK)
            {
                Visible = true;
                return;
            }
            else
            {
                p2.Transform(matrixinv);
                p2 = GetClosestPoint(p2, part, ref polyidx, polyidx, true);
            }

            ///check that the cut complies with thickness, etc.
            PartPoly work = part.Part.Part.Geometry[polyidx];
            // Start 0.8 and end 0.3 give end 1.3 and len 0.5, and otherlen -0.5 covers the same
            // two points the other way round the contour.
            double startparam = work.Param(p1);
            double endparam = work.Param(p2);
            if (endparam < startparam)
                endparam++;
            double len = endparam - startparam;
            // make sure we were not given the wrong direction.
            double otherlen = len - 1;
            // Equal points mean a full loop: len 1 forwards or -1 backwards.
            if (len == 0)
            {
                len = 1;
                otherlen = -1;
            }
            PartPoly segment1 = work.SubPoly(startparam, len);
            PartPoly segment2 = work.SubPoly(startparam, otherlen);
            bool forwardsel = true;
            Poly2d pol1 = segment1.ToPoly();
            Poly2d pol2 = segment2.ToPoly();
            pol1.Transform(part.Matrix);
            pol2.Transform(part.Matrix);
            // For a full loop both candidates cover the whole contour, so only their first halves
            // are shown, which lets the user pick a direction.
            if (len == 1.0)
            {
                pol1 = pol1.SubPoly(0, 0.5);
                pol2 = pol2.SubPoly(0, 0.5);
            }
            if (!SelectDirection(pol1, pol2, ref forwardsel))
            {
                Visible = true;
                return;
            }
            double finallen = forwardsel ? len : otherlen;
            // The overcut length becomes a parameter: overcut 2 on a contour of length 200 adds
            // 0.01, added on the side the cut runs.
            double lenparam = overcut / pp.Length;
            //we set finallen so we cut beyond the cut, to avoid prepcuts not overlapping perfectly.
            if (finallen > 0)
                finallen += lenparam;
            else
                finallen -= lenparam;
            PartPoly pp2 = pp.SubPoly(startparam, finallen);
            // Non-directional edges in the span are refused; they are cut from the normal tab.
            if (HasNormal(pp2))
            {
                MessageBox.Show(LTF.NotAllowed + AD.AdParams.kyw());
                Visible = true;
                return;
            }
            // All directional edges in the span must share one angle and direction.
            if (!CheckValid(pp2))
            {
                MessageBox.Show(LTF.NotAllowed + AD.AdParams.dlab());
                Visible = true;
                return;
            }
            Lead lead = new Lead();
            // Zero lead for a temporary cut whose compensated path is used to preview and place
            // the lead picks.
            Lead test = new Lead("Default", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct);
            var prepcut = new PrepCut(part.Part.Part, CuttingSource.Contour, polyidx, startparam, finallen, test, forwardsel ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Temp")
            { bevel = BevelMode.NormalBevel  };
            prepcut.SpeedByThickness = radioButton1.Checked;
            prepcut.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            prepcut.Standoff = Standoff.Value;
            // Assigns each edge its pass using comboBox1's order; this is only used to build the
            // temporary path.
            CreateBevNum(part, prepcut, comboBox1.SelectedIndex);
            //if by some random chance (mat and bev got adjusted after the first cut) the order of the bevels were to create a locked entity, set the bevelmode to directional.
            if (prepcut.bevelinfo[0].Second == BevelEnum.Directional)
            {
                prepcut.bevelinfo.Clear();
                prepcut.bevel = BevelMode.Directional;
            }
            Poly2d rootpoly1, lead1;
            // fullpath1 is the compensated cut path that the lead picks are drawn along and
            // anchored to.
            PartPoly fullpath1 = prepcut.Cutting(out rootpoly1, out lead1, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);
            Point2d linpos, loutpos;
            if (!InputLead(ref lead, Leadin.Value, Leadout.Value, startparam, finallen, fullpath1, piercingCombo1.SelectedPiercingType, matrix, out linpos, out loutpos))
            {
                Visible = true;
                return;
            }
            // Lead angles are relative to the path, so a cut run backwards mirrors them.
            if (!forwardsel)
            {
                lead.InAngle = -lead.InAngle;
                lead.OutAngle = -lead.OutAngle;
            }
            // Vertical piercing is used unless checkBox1 is ticked.
            lead.VerticalPiercing = !checkBox1.Checked;
            var prepcut2 = new PrepCut(part.Part.Part, CuttingSource.Contour, polyidx, startparam, finallen, lead, forwardsel ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Bevel Cutting")  { bevel = BevelMode.NormalBevel };
            prepcut2.SpeedByThickness = radioButton1.Checked;
            prepcut2.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            prepcut2.Standoff = Standoff.Value;
            // The stored cut gets its passes computed again from the current operations.
            CreateBevNum(part, prepcut2, comboBox1.SelectedIndex);
            //if by some random chance (mat and bev got adjusted after the first cut) the order of the bevels were to create a locked entity, set the bevelmode to directional.
            if (prepcut2.bevelinfo[0].Second == BevelEnum.Directional)
            {
                prepcut2.bevelinfo.Clear();
                prepcut2.bevel = BevelMode.Directional;
            }

            // The copy is made only now, after every pick has succeeded, so a cancelled pick
            // leaves the drawing and undo stack unchanged.
            ReplaceEntity();
            part.Part.OperationsAdd(prepcut2);
            //Config of tool..
            if (part.Tools.Count == 1 && part.Tools.FirstTool == 0 && mac.HeadDefaultTool != 1)
                part.Tools = new ToolConfig((int)Math.Pow(2, mac.HeadDefaultTool - 1), mac.ToolDistance, mac.ToolDirection);
            // Cached data is invalidated after the operation list changes, before the list is
            // rebuilt.
            part.Part.Uncache();
            AddCutting();
            // The new cut is the last operation, so selecting the last item highlights it.
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            Visible = true;
            // Edges covered by the new cut drop out of the uncut overlay.
            CalcUncut();
            //update button state
            button3.Enabled = SelectedPrep != null;
        }

        private void CutNormal()
        {
            // Settings are saved before the picks, so the values persist even if picking is
            // cancelled.
            SaveSettings();
            Visible = false;
            Matrix2d matrix = part.Matrix;
            Matrix2d matrixinv = matrix.Inverse;
            int polyidx = -1;
            Point2d p1, p2;
            double overcut = checkBox2.Checked ? uniEdit3.Value : 0;
            //get first point.
            InputResult inp1 = CoreAPI.GetPoint(out p1, null, LTF.SpecifyStart,
                s =>
                {
                    Point2d temp = new Point2d(s.TrackingPoint);
                    temp.Transform(matrixinv);
                    // Without the last argument snapping is limited to non-directional edges.
                    Point2d snap = GetClosestPoint(temp, part, ref polyidx, -1);
                    snap.Transform(matrix);
                    s.SetPen(false, 5, 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, snap);
                }, null, GetPointFlags.SetLastPoint);
            if (inp1 != InputResult.OK)
            {
                Visible = true;
                return;
            }
            p1.Transform(matrixinv);
            p1 = GetClosestPoint(p1, part, ref polyidx, -1);
            //if we are on a corner without overcut, set it to zero, or we will get len zero.
            PartPoly pp = part.Part.Part.Geometry[polyidx];
            Poly2d poly = pp.ToPoly();
            double npar;
            int node = poly.ClosestNode(p1, out npar);
            // Starting exactly on an outer corner node drops the overcut for this cut.
            if (npar <= 1e-06 && poly.IsOuterCorner(node, CamAPI.SystemVariables.CornerAngle) && overcut > 0)
                overcut = 0;

            //get second point
            InputResult inp2 = CoreAPI.GetPoint(out p2, null, LTF.SpecifyEnd + Format.CloseBrackets() + LTF.Close + Format.RightMouseButton(),
                s =>
                {
                    Point2d temp = new Point2d(s.TrackingPoint);
                    temp.Transform(matrixinv);
                    Point2d snap = GetClosestPoint(temp, part, ref polyidx, polyidx);
                    snap.Transform(matrix);
                    s.SetPen(false, 5, 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, snap);
                },null, GetPointFlags.SetLastPoint);
            if (inp2 == InputResult.Default)
            {
                p2 = new Point2d(p1);
                //setting lastpoint to p2 makes it possible to add leadin/leadout by rightclicking etc.
            }
            else if (inp2 != InputResult.OK)
            {
                Visible = true;
                return;
            }
            else
            {
                p2.Transform(matrixinv);
                // The accepted end point is snapped again in part coordinates on the contour
                // chosen by the first pick.
                p2 = GetClosestPoint(p2, part, ref polyidx, polyidx);
            }

            ///check that the cut complies with thickness, etc.
            PartPoly work = part.Part.Part.Geometry[polyidx];
            double startparam = work.Param(p1);
            double endparam = work.Param(p2);
            if (endparam < startparam)
                endparam++;
            double len = endparam - startparam;
            // make sure we were not given the wrong direction.
            double otherlen = len - 1;
            if (len == 0)
            {
                len = 1;
                otherlen = -1;
            }
            PartPoly segment1 = work.SubPoly(startparam, len);
            PartPoly segment2 = work.SubPoly(startparam, otherlen);
            bool forward = true;
            Poly2d pol1 = segment1.ToPoly();
            Poly2d pol2 = segment2.ToPoly();
            pol1.Transform(part.Matrix);
            pol2.Transform(part.Matrix);
            if (len == 1.0)
            {
                pol1 = pol1.SubPoly(0, 0.5);
                pol2 = pol2.SubPoly(0, 0.5);
            }
            if (!SelectDirection(pol1, pol2, ref forward))
            {
                Visible = true;
                return;
            }
            double finallen = forward ? len : otherlen;
            double lenparam = overcut / pp.Length;
            //we set finallen so we cut beyond the cut, to avoid prepcuts not overlapping perfectly.
            if (finallen > 0)
                finallen += lenparam;
            else
                finallen -= lenparam;
            // Refuses a span, overcut included, that contains a directional edge; those are cut
            // from the directional tab.
            if (HasDirectional(pp.SubPoly(startparam, finallen)))
            {
                MessageBox.Show(LTF.NotAllowed + AD.AdParams.qqp());
                Visible = true;
                return;
            }
            Lead lead = new Lead();
            Lead test = new Lead("Default", 0,0,0,0,0,0,0,PiercingType.Direct);
            var prepcut = new PrepCut(part.Part.Part, CuttingSource.Contour, polyidx, startparam, finallen, test, forward ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Temp")
            { bevel = BevelMode.NormalBevel };
            prepcut.SpeedByThickness = radioButton1.Checked;
            prepcut.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            prepcut.Standoff = Standoff.Value;
            CreateBevNum(part, prepcut, comboBox1.SelectedIndex);
            Poly2d rootpoly1, lead1;
            PartPoly fullpath1 = prepcut.Cutting(out rootpoly1, out lead1, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);
            Point2d linpos, loutpos;
            if (!InputLead(ref lead, Leadin.Value, Leadout.Value, startparam, finallen, fullpath1, piercingCombo1.SelectedPiercingType, matrix, out linpos, out loutpos))
            {
                Visible = true;
                return;
            }
            if (!forward)
            {
                lead.InAngle = -lead.InAngle;
                lead.OutAngle = -lead.OutAngle;
            }
            lead.VerticalPiercing = !checkBox1.Checked;
            var prepcut2 = new PrepCut(part.Part.Part, CuttingSource.Contour, polyidx, startparam, finallen, lead, forward ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Cutting")
            { bevel = BevelMode.NormalBevel };
            prepcut2.SpeedByThickness = radioButton1.Checked;
            prepcut2.ForceLoops = ForceLoops.Checked;
            prepcut2.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            prepcut2.Standoff = Standoff.Value;
            CreateBevNum(part, prepcut2, comboBox1.SelectedIndex);
            Poly2d root, lead2;
            // Computes the stored cut's actual root and lead so they can be compared with the
            // picked lead points.
            prepcut2.Cutting(out root, out lead2, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);
            root.Transform(part.Matrix);
            lead2.Transform(part.Matrix);
            // If the computed lead-in start or lead-out end lies more than a fifth of its length
            // from the picked point, the angles are taken as mirrored: a root of length 10 whose
            // start is 3 from linpos exceeds 2 and triggers the flip.
            if (root.Length > 0 && linpos.Distance(root.Start) > root.Length * 0.2 || lead2.Length > 0 && loutpos.Distance(lead2.End) > lead2.Length * 0.2)
            {
                // Same lead with both angles negated; the other values are kept.
                var l2 = new Lead(lead.Name, lead.InLength, 0, -lead.InAngle, lead.OutLength, 0, -lead.OutAngle, lead.Overcut, lead.Piercing);
                l2.VerticalPiercing = lead.VerticalPiercing;
                prepcut2.Lead = l2;
                // The lead changed, so the cut's cached geometry is dropped.
                prepcut2.InvalidateCache();
            }

            ReplaceEntity();
            // The cut is added to the new copy, which ReplaceEntity has just put into the drawing.
            part.Part.OperationsAdd(prepcut2);
            //Config of tool..
            if (part.Tools.Count == 1 && part.Tools.FirstTool == 0 && mac.HeadDefaultTool != 1)
                part.Tools = new ToolConfig((int)Math.Pow(2, mac.HeadDefaultTool - 1), mac.ToolDistance, mac.ToolDirection);
            part.Part.Uncache();
            AddCutting();
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            Visible = true;
            CalcUncut();
            //update button state
            button3.Enabled = SelectedPrep != null;
        }

        /// <summary>
        /// Walks the edges after the first and, at each directional one, requires the last
        /// directional edge seen (or the first edge) to be directional with an equal angle and
        /// direction. Non-directional edges are passed over, and a span that starts on a
        /// non-directional edge fails at its first directional edge.
        /// </summary>
        bool CheckValid(PartPoly pp)
        {
            ChamferInfo first = pp[0].Chamfer;
            for (int i = 1; i < pp.EdgeCount; i++)
            {
                var ch = pp[i].Chamfer;
                if (ch.Directional)
                {
                    if (!first.Directional || !Calc.Equals(ch.DirectionalAngle, first.DirectionalAngle)
                        || !Calc.Equals(ch.DirectionalDir, first.DirectionalDir))
                        return false;
                    first = ch;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills bevelinfo with one entry per edge of the cut's span, keyed by the edge's start
        /// parameter. Each pass comes from CalcBevEnum, given the edge's chamfer type, the passes
        /// other cuts on the contour already supply, the chosen order and the previous edge's pass,
        /// so neighbouring edges tend to share a pass.
        /// </summary>
        private void CreateBevNum(EntityPart part, PrepCut pc, int order)
        {
            var pp = pc.GetPoly();
            PartPoly pp2 = pp.SubPoly(pc.Start, pc.ParametricLength);
            pc.bevelinfo.Clear();
            BevelEnum be = BevelEnum.None;
            for (int i = 0; i < pp2.EdgeCount; i++)
            {
                Arc2d arc = pp2.Arc(i);
                BevelEnum cut = GetCuttingInfo(pp, arc, part, pc);
                BevelType bev = GetBevelType(pp2[i].Chamfer, mat.Thickness);
                var trutype = CalcBevEnum(bev, cut, order, be);
                pc.bevelinfo.Add(new Pair<double, BevelEnum>(pp2.Param(pp2[i]), trutype));
                be = trutype;
            }
        }

        /// <summary>
        /// Picks the pass this cut should make on an edge: fixed types map straight to one pass,
        /// and two-sided types take the first pass in the preference list that the cut flags do not
        /// already contain.
        /// </summary>
        BevelEnum CalcBevEnum(BevelType type, BevelEnum cut, int order, BevelEnum old)
        {
            BevelEnum result = BevelEnum.None;
            List<BevelEnum> bevs = OrderList(order);
            // The previous edge's pass is tried first, so a run of edges keeps one pass where it
            // can.
            if (old != BevelEnum.None)
                bevs.Insert(0, old);
            switch (type)
            {
                case BevelType.Directional:
                    return BevelEnum.Directional;
                case BevelType.Straight:
                    return BevelEnum.Straight;
                case BevelType.VAS:
                    return BevelEnum.Bottom;
                case BevelType.VDS:
                    return BevelEnum.Top;
                // With order 0 (Top, Straight, Bottom), no previous pass and Top already cut by
                // another cut, Top is skipped and Bottom is returned; with neither cut, Top is
                // returned.
                case BevelType.X:
                    foreach (BevelEnum be in bevs)
                    {
                        if (be == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                            return be;
                        if (be == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                            return be;
                    }
                    // When both sides are already cut, the first preference is used, and Straight
                    // is turned into Top because X has no straight pass.
                    if (bevs[0] == BevelEnum.Straight)
                        return BevelEnum.Top;
                    return bevs[0];
                case BevelType.K:
                    // K allows all three passes, so the first uncut one in preference order wins.
                    foreach (BevelEnum be in bevs)
                    {
                        if (be == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                            return be;
                        if (be == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                            return be;
                        if (be == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                            return be;
                    }
                    return bevs[0];
                case BevelType.YAS:
                    foreach (BevelEnum be in bevs)
                    {
                        if (be == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                            return be;
                        if (be == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                            return be;
                    }
                    // YAS has no top pass, so a Top fallback becomes Straight.
                    if (bevs[0] == BevelEnum.Top)
                        return BevelEnum.Straight;
                    return bevs[0];
                case BevelType.YDS:
                    foreach (BevelEnum be in bevs)
                    {
                        if (be == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                            return be;
                        if (be == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                            return be;
                    }
                    // YDS has no bottom pass, so a Bottom fallback becomes Straight.
                    if (bevs[0] == BevelEnum.Bottom)
                        return BevelEnum.Straight;
                    return bevs[0];
                default:
                    return result;
            }
        }

        /// <summary>
        /// One preference order per comboBox1 entry, and the combo lists six items; any other value
        /// returns an empty list.
        /// </summary>
        private static List<BevelEnum> OrderList(int order)
        {
            List<BevelEnum> list = new List<BevelEnum>();
            switch (order)
            {
                case 0:
                    list.Add(BevelEnum.Top);
                    list.Add(BevelEnum.Straight);
                    list.Add(BevelEnum.Bottom);
                    break;
                case 1:
                    list.Add(BevelEnum.Top);
                    list.Add(BevelEnum.Bottom);
                    list.Add(BevelEnum.Straight);
                    break;
                case 2:
                    list.Add(BevelEnum.Bottom);
                    list.Add(BevelEnum.Straight);
                    list.Add(BevelEnum.Top);
                    break;
                case 3:
                    list.Add(BevelEnum.Bottom);
                    list.Add(BevelEnum.Top);
                    list.Add(BevelEnum.Straight);
                    break;
                case 4:
                    list.Add(BevelEnum.Straight);
                    list.Add(BevelEnum.Top);
                    list.Add(BevelEnum.Bottom);
                    break;
                case 5:
                    list.Add(BevelEnum.Straight);
                    list.Add(BevelEnum.Bottom);
                    list.Add(BevelEnum.Top);
                    break;
            }
            return list;
        }

        private bool InputLead(ref Lead thelead, double inlen, double outlen, double startparam, double paramlen, PartPoly qg, PiercingType ptype, Matrix2d mat, out Point2d linpos, out Point2d loutpos)
        {
            linpos = loutpos = null;
            // The compensated path is moved into drawing coordinates, so the picked lengths and
            // angles are in drawing space.
            Poly2d cutpol = qg.ToPoly();
            cutpol.Transform(mat);
            cutpol.Clean();
            // inangle is the end tangent and outangle the start tangent of the path.
            double inangle = cutpol.Arc(cutpol.EdgeCount - 1).EndTangent;
            double outangle = cutpol.Arc(0).StartTangent;
            // The lead-in snap direction points backwards from the path start, and the lead-out
            // snap continues along the end tangent.
            double inangle3 = outangle + Math.PI;
            double outangle3 = inangle;
            if (!PickLead(cutpol.Start, ref inlen, ref inangle3, cutpol, true, out linpos))
                return false;
            if (!PickLead(cutpol.End, ref outlen, ref outangle3, cutpol, false, out loutpos))
                return false;
            // PickLead returns the absolute picked angle, which is turned into an angle relative
            // to the path. The lead-in is measured from the backward start direction (adding π
            // differs from subtracting it by a full turn), the lead-out is the end tangent minus
            // the picked angle, and a negative picked angle is stored as 0.
            if (inangle3 < 0)
                inangle3 = 0;
            else
                inangle3 = inangle3 - outangle + Math.PI;
            if (outangle3 < 0)
                outangle3 = 0;
            else
                outangle3 = inangle - outangle3;
            // The lead is named Bevel Cutting whichever caller asks for it.
            thelead = new Lead("Bevel Cutting", inlen, 0, inangle3, outlen, 0, outangle3, 0, ptype);
            return true;
        }

        private bool PickLead(Point2d frompt, ref double len, ref double angle, Poly2d cutpol, bool leadin, out Point2d lpos)
        {
            //start of line
            string prompt = leadin ? LTF.SpecifyLeadin : LTF.SpecifyLeadout;
            // The prompt shows the current default length, which a right-click accepts.
            prompt += Format.CloseBrackets() + Format.DistToString(CoreAPI.CurrentDrawing, len) + Format.RightMouseButton();
            // Two snap guides from the start point: one along the given angle and one at right
            // angles to it.
            Line2d snap1 = new Line2d(frompt, frompt.Polar(angle, 1));
            Line2d snap2 = new Line2d(frompt, frompt.Polar(angle + Math.PI / 2, 1));
            // angle becomes an output from here on and is overwritten by the pick.
            angle = 0;
            // The rubber band of the pick is drawn from frompt.
            CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(frompt);
            double tlen = len;
            Point2d tp = null;
            lpos = null;
            var inp1 = CoreAPI.GetPoint(out Point2d p2, null, prompt,
                s =>
                {
                    tp = s.TrackingPoint;
                    bool snapped = Snap(snap1, snap2, ref tp);
                    double tlenNew = frompt.Distance(tp);
                    CoreAPI.TemporaryInfoText = Format.DistToString(CoreAPI.CurrentDrawing, tlenNew);
                    s.SetPen(false, 3, 0xFF0000);
                    s.DrawWorldPoly(cutpol);
                    s.SetPen(false, 5, snapped ? ColorUtil.DORROTRAIntToRGB(CadColor.Yellow) : ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                    // The preview line keeps the default length tlen and only follows the cursor's
                    // direction; the info text shows the cursor's actual distance.
                    s.DrawWorldLine(frompt, frompt.Polar(frompt.Angle(tp), tlen));
                    s.SetPen(true, 1, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                }, frompt, GetPointFlags.SetLastPoint);
            //again we use LastPoint to pass the fromPoint
            if (inp1 == InputResult.OK)
            {
                // An accepted point is snapped once more, and its distance and direction become
                // the lead.
                Snap(snap1, snap2, ref p2);
                len = frompt.Distance(p2);
                angle = frompt.Angle(p2);
                lpos = frompt.Polar(angle, len);
                // The lead point is put at the front of cutpol, so the preview of the next pick
                // shows it.
                cutpol.Points.Insert(0, new PolyPoint2d(lpos));
                return true;
            }
            else if (inp1 == InputResult.Default)
            {
                // Right-click keeps the default length and takes the direction of the last tracked
                // cursor point.
                angle = frompt.Angle(tp);
                lpos = frompt.Polar(angle, len);
                cutpol.Points.Insert(0, new PolyPoint2d(lpos));
                return true;
            }
            // Cancel aborts the whole lead input.
            return false;
        }

        /// <summary>
        /// Moves tp to the nearer of the two infinite guide lines when that distance is under the
        /// pick box width in world units. On an exact tie neither line wins and tp is left as it
        /// was.
        /// </summary>
        private static bool Snap(Line2d snap1, Line2d snap2, ref Point2d tp)
        {
            Point2d spnt1 = snap1.ClosestPointInfinite(tp);
            Point2d spnt2 = snap2.ClosestPointInfinite(tp);
            double pb = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing).Width;
            double l1 = tp.Distance(spnt1);
            double l2 = tp.Distance(spnt2);
            bool snapped = false;
            if (l1 < l2 && l1 < pb)
            {
                tp = spnt1;
                snapped = true;
            }
            else if (l2 < l1 && l2 < pb)
            {
                tp = spnt2;
                snapped = true;
            }

            return snapped;
        }

        /// <summary>
        /// Must be a closed poly.
        /// </summary>
        private bool SelectDirection(Poly2d fwd, Poly2d bck, ref bool forward)
        {
            // Preview and result both choose whichever candidate lies nearer the cursor;
            // cancelling returns false and leaves forward unchanged.
            Point2d p;
            InputResult inp1 = CoreAPI.GetPoint(out p, null, LTF.SpecifyDirection,
                s =>
                {
                    s.SetPen(false, 5, 0xFF0000);
                    if (fwd.Distance(s.TrackingPoint) < bck.Distance(s.TrackingPoint))
                        s.DrawWorldPoly(fwd);
                    else s.DrawWorldPoly(bck);
                }, null, GetPointFlags.SetLastPoint);
            if (inp1 != InputResult.OK)
            {
                return false;
            }
            if (fwd.Distance(p) < bck.Distance(p))
                forward = true;
            else forward = false;
            return true;
        }

        /// <summary>
        /// A negative idx searches every contour, otherwise only contour idx. polyidx is updated
        /// only when a closer point is found, and the result is null when no edge has the requested
        /// directional flag.
        /// </summary>
        private Point2d GetClosestPoint(Point2d cur, EntityPart part, ref int polyidx, int idx, bool directional = false)
        {
            double dist = double.MaxValue;
            Point2d result = null;
            List<PartPoly> plist = part.Part.Part.Geometry;
            for (int i = 0; i < plist.Count; i++)
            {
                if (idx < 0 || i == idx)
                {
                    var test = GetClosestPoint(plist[i], cur, directional);
                    if (test != null)
                    {
                        double len = cur.Distance(test);
                        if (len < dist)
                        {
                            dist = len;
                            polyidx = i;
                            result = test;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only edges whose Directional flag equals the argument take part, so a contour with none
        /// of them returns null.
        /// </summary>
        private Point2d GetClosestPoint(PartPoly pl, Point2d pt, bool directional)
        {
            Point2d result = null;
            double bestlen = double.MaxValue;
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                if (pl[i].Chamfer.Directional == directional)
                {
                    Point2d p1 = pl.Arc(i).ClosestPoint(pt);
                    double len = pt.Distance(p1);
                    if (len < bestlen)
                    {
                        bestlen = len;
                        result = p1;
                    }
                }
            }
            return result;
        }
        #endregion

        //Show bevel properties dialog
        private void button1_Click(object sender, EventArgs e)
        {
            var prepcut = SelectedPrep as PrepCut;
            if (prepcut == null)
                return;
            // Recomputes the per-edge passes on the span from bevelinfo, then generates the
            // bevelled tool path with the tool radius, material thickness, a reversal flag from a
            // negative length and the head tilt converted from degrees to radians, and adds it to
            // the drawing in magenta.
            var pp = prepcut.GetPoly();
            PartPoly pp2 = pp.SubPoly(prepcut.Start, prepcut.ParametricLength);
            PrepCut.CalcBevEnum(pp2, prepcut.bevelinfo);
            var temp = BevelPolyGenerator.Compute(pp2, mac.ToolDiameter * 0.5, mat.Thickness, prepcut.ParametricLength < 0, mac.HeadMaxTilt * (Math.PI / 180), prepcut.SpeedByThickness, false, 0, 0, false);
            CadAPI.AddPoly(temp.ToPoly(), CadColor.Magenta);
        }

        //undo
        private void button2_Click(object sender, EventArgs e)
        {
            if (undo.Count > 0)
            {
                // Puts the last saved object back into the drawing and drops it from the stack;
                // nothing is pushed, so repeated clicks go further back.
                part = undo[undo.Count - 1];
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, part);
                undo.RemoveAt(undo.Count - 1);
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                AddCutting();
                CalcUncut();
                // Init refreshes the ruled list and button states for the restored part.
                Init();
            }
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            // Switching the overlay on recomputes it, and switching it off drops it and redraws.
            if (checkBox4.Checked)
                CalcUncut();
            else
            {
                uncut = null;
                CoreAPI.Redraw();
            }
        }

        private void CalcUncut()
        {
            // The path is rebuilt from scratch on every call.
            uncut = new GFXPath();
            var res = CalcPart();
            foreach (var pair in res)
            {
                PartPoly segments = pair.First;
                List<BevelEnum> cut = pair.Second;
                for (int j = 0; j < segments.EdgeCount; j++)
                {
                    Arc2d arc = segments.Arc(j);
                    arc.Transform(part.Matrix);
                    BevelEnum c = cut[j];
                    ChamferInfo i = segments[j].Chamfer;
                    BevelType type = GetBevelType(i, mat.Thickness);
                    // An X edge cut only with Top expects Bottom under order 0, so it stays
                    // marked; once Bottom is cut too, the fallback Top is already present and the
                    // edge drops out.
                    BevelEnum t = CalcBevEnum(type, c, 0, BevelEnum.None);
                    if (!c.HasFlag(t))
                    {
                        uncut.AppendPath(arc.ToPoly().ToPath());
                    }
                }
            }
            CoreAPI.Redraw();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            PrepBase prep = SelectedPrep;
            if (prep == null)
                return;
            int index = listBox1.SelectedIndex;
            // The copy is made before the removal so undo can restore the operation.
            ReplaceEntity();
            part.Part.OperationsRemove(prep);
            part.Part.Uncache();
            AddCutting();
            // Removing the last item moves the selection to the new last item, and an emptied list
            // ends with index -1.
            if (index >= listBox1.Items.Count)
                index--;
            listBox1.SelectedIndex = index;
            //update button state
            button3.Enabled = SelectedPrep != null;
            if (checkBox4.Checked)
                CalcUncut();
            else
                CoreAPI.Redraw();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            // The OK button stores the current settings before the dialog closes.
            SaveSettings();
        }

        private bool AdvancedBevel()
        {
            // listBox2 lists advanced bevels first and ruled bevels after them, as Init builds it.
            int adv = listBox2.SelectedIndex;
            if (adv < 0)
                return false;
            PartDef pd = part.Part.Part;
            if (pd.Advanced.Count <= adv)
                return CutRuledBevel(adv - pd.Advanced.Count);
            double overcut = checkBox2.Checked ? uniEdit3.Value : 0;
            ReplaceEntity();
            // Read again after ReplaceEntity, because part now refers to the new copy.
            pd = part.Part.Part;
            int ind = comboBox2.SelectedIndex;
            Matrix2d m = part.Matrix;
            AdvancedBevel adv2 = pd.Advanced[adv];
            // The compensation side follows the sign of the bevel's tl value.
            bool right = adv2.tl >= 0;
            double acc = 0.01;
            // comboBox2 entries 0, 1 and 2 map to 0.01, 0.005 and 0.001; any other value keeps
            // 0.01.
            if (ind == 0)
                acc = 0.01;
            else if (ind == 1)
                acc = 0.005;
            else if (ind == 2)
                acc = 0.001;
            adv2.Accuracy = acc;
            // The bevel geometry is recalculated on the copy from its top contour, bottom object,
            // thickness and accuracy.
            adv2.Calculate(pd.Geometry[adv2.top], pd.OtherObjects[adv2.bot], mat.Thickness, acc);
            Lead test = new Lead("Default", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct);
            // Temporary cut with zero lead, used only to get the path for the lead picks.
            var prepcut = new PrepCut(part.Part.Part, CuttingSource.AdvancedBevel, adv, adv2.tp, adv2.tl, test, right ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Temp");
            prepcut.bevel = BevelMode.Advanced;
            prepcut.AdvancedOvercut = overcut;
            Poly2d rootpoly1, lead1;
            PartPoly fullpath1 = prepcut.Cutting(out rootpoly1, out lead1, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);

            Lead leadx = new Lead();
            Point2d linpos, loutpos;
            if (!InputLead(ref leadx, Leadin.Value, Leadout.Value, 0.0, 1.0, fullpath1, piercingCombo1.SelectedPiercingType, m, out linpos, out loutpos))
                return false;
            if (!right)
            {
                leadx.InAngle = -leadx.InAngle;
                leadx.OutAngle = -leadx.OutAngle;
            }
            leadx.VerticalPiercing = !checkBox1.Checked;
            var bev = new PrepCut(part.Part.Part, CuttingSource.AdvancedBevel, adv, adv2.tp, adv2.tl, leadx, right ? Compensation.ToolOnRight : Compensation.ToolOnLeft, "Temp");
            leadx.VerticalPiercing = !checkBox1.Checked;
            bev.SpeedByThickness = radioButton1.Checked;
            bev.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            bev.Standoff = Standoff.Value;
            bev.bevel = BevelMode.Advanced;
            bev.AdvancedOvercut = overcut;
            bev.RuledAcc = acc;
            // The stored cut carries the picked lead, the quality, the standoff, the overcut and
            // the accuracy.
            part.Part.OperationsAdd(bev);
            //Config of tool..
            if (part.Tools.Count == 1 && part.Tools.FirstTool == 0 && mac.HeadDefaultTool != 1)
                part.Tools = new ToolConfig((int)Math.Pow(2, mac.HeadDefaultTool - 1), mac.ToolDistance, mac.ToolDirection);
            return true;
        }

        private bool CutRuledBevel(int idx)
        {
            var ada = part.Part.Part.RuledBevels[idx];
            double overcut = checkBox2.Checked ? uniEdit3.Value : 0;
            ReplaceEntity();
            int ind = comboBox2.SelectedIndex;
            Matrix2d m = part.Matrix;
            double acc = 0.01;
            if (ind == 0)
                acc = 0.01;
            else if (ind == 1)
                acc = 0.005;
            else if (ind == 2)
                acc = 0.001;
            bool right = true;
            Lead lead1 = new Lead("Default", 0, 0, 0, 0, 0, 0, 0, PiercingType.Direct);
            // Temporary uncompensated cut over the whole ruled bevel, used for lead picking and
            // the side pick.
            var prepcut = new PrepCut(part.Part.Part, CuttingSource.RuledBevel, idx, 0, 1.0, lead1, Compensation.Off, "Ruled Bevel Cut");
            prepcut.bevel = BevelMode.Ruled;
            prepcut.AdvancedOvercut = overcut;
            Poly2d rootpolyn1, leadn1;
            PartPoly fullpath1 = prepcut.Cutting(out rootpolyn1, out leadn1, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);
            // The path in drawing coordinates, used by the side-pick preview.
            Poly2d pppoly = fullpath1.ToPoly();
            pppoly.Transform(part.Matrix);
            Lead lead = new Lead();
            if (!InputLead(ref lead, Leadin.Value, Leadout.Value, 0.0, 1.0, fullpath1, piercingCombo1.SelectedPiercingType, m, out _, out _))
                return false;
            if (!right)
            {
                lead.InAngle = -lead.InAngle;
                lead.OutAngle = -lead.OutAngle;
            }
            lead.VerticalPiercing = !checkBox1.Checked;
            Compensation comp = Compensation.Off;
            if (CoreAPI.GetPoint(out Point2d fp, null, LTF.SpecifySide,
                s =>
                {
                    // Three markers at the path start, 20 screen-scaled units apart: right2 at
                    // +90° from the start tangent selects ToolOnLeft, right1 at -90° selects
                    // ToolOnRight, and the start point itself selects Off. The marker nearest the
                    // cursor wins, right2 first on ties, and the last tracked choice is kept.
                    double d2 = 20 * DirectDrawUtil.WorldScale;
                    double ang = pppoly.Arc(0).StartTangent;
                    Point2d right2 = pppoly.Start.Polar(ang + Math.PI / 2, d2);
                    Point2d left = pppoly.Start;
                    Point2d right1 = pppoly.Start.Polar(ang - Math.PI / 2, d2);
                    var pnt = s.GetPainter();
                    pnt.LineWidth = 3.0;
                    pnt.Color = 0xFF0000;
                    pnt.DrawPathT(pppoly.ToPath());
                    double dist2 = s.TrackingPoint.Distance(right2);
                    double dist3 = s.TrackingPoint.Distance(left);
                    double dist4 = s.TrackingPoint.Distance(right1);

                    pnt.Color = 0xFFFF00;
                    if (dist2 <= dist3 && dist2 <= dist4)
                    {
                        pnt.DrawMarkT(right2.x, right2.y, MarkType.Circle2, 17);
                        DrawArrowT(pnt, right2.x, right2.y, ang, 50 * DirectDrawUtil.WorldScale);
                        comp = Compensation.ToolOnLeft;
                        CoreAPI.TemporaryInfoText = LTF.ToolOnLeft;
                    }
                    else if (dist4 <= dist3 && dist4 <= dist2)
                    {
                        pnt.DrawMarkT(right1.x, right1.y, MarkType.Circle2, 17);
                        DrawArrowT(pnt, right1.x, right1.y, ang, 50 * DirectDrawUtil.WorldScale);
                        comp = Compensation.ToolOnRight;
                        CoreAPI.TemporaryInfoText = LTF.ToolOnRight;
                    }
                    else
                    {
                        pnt.DrawMarkT(left.x, left.y, MarkType.Circle2, 17);
                        DrawArrowT(pnt, left.x, left.y, ang, 50 * DirectDrawUtil.WorldScale);
                        comp = Compensation.Off;
                        CoreAPI.TemporaryInfoText = LTF.NoCompensation;
                    }
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;
            // The stored ruled cut always spans the whole bevel, from 0 with length 1.0.
            var bev = new PrepCut(part.Part.Part, CuttingSource.RuledBevel, idx, 0, 1.0, lead, comp, "Ruled Bevel Cut");
            bev.RuledAcc = acc;
            bev.bevel = BevelMode.Ruled;
            bev.AdvancedOvercut = overcut;
            bev.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
            bev.Standoff = Standoff.Value;
            part.Part.OperationsAdd(bev);
            //Config of tool..
            if (part.Tools.Count == 1 && part.Tools.FirstTool == 0 && mac.HeadDefaultTool != 1)
                part.Tools = new ToolConfig((int)Math.Pow(2, mac.HeadDefaultTool - 1), mac.ToolDistance, mac.ToolDirection);
            return true;
        }

        private void DrawArrowT(Painter pnt, double x, double y, double ang, double length)
        {
            // Arrow head: two lines back from the tip at ±40°, each 30% of the shaft length; a
            // shaft of 50 gives head lines of 15.
            double sa = 40 * Math.PI / 180;
            Point2d p = new Point2d(x, y).Polar(ang, length);
            Point2d p1 = p.Polar(ang + Math.PI - sa, length * 0.3);
            Point2d p2 = p.Polar(ang + Math.PI + sa, length * 0.3);
            pnt.DrawLineT(x, y, p.x, p.y);
            pnt.DrawLineT(p.x, p.y, p1.x, p1.y);
            pnt.DrawLineT(p.x, p.y, p2.x, p2.y);
        }

        /// <summary>
        /// Adds a line from the point against its tool direction.
        /// </summary>
        private void PlotVector(PartPoint pp, int col, double fac = 1d)
        {
            // Adds to the drawing a 2D line from the point in the direction opposite its tool
            // direction, scaled by fac, dropping the z parts.
            Vector3d V = new Vector3d(pp.ToolDir);
            V *= fac;
            Point3d p = new Point3d(pp.x, pp.y, 0);
            Point3d p2 = p - V;
            Point2d a = new Point2d(p.x, p.y);
            Point2d b = new Point2d(p2.x, p2.y);
            CadAPI.AddLine(new Line2d(a, b), col);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            SaveSettings();
            Visible = false;
            // The copy is made before cloning so undo can restore the part.
            ReplaceEntity();
            CloneCutting(part);
            part.Part.Uncache();
            AddCutting();
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            Visible = true;
            CalcUncut();
            //update button state
            button3.Enabled = SelectedPrep != null;
        }

        /// <summary>
        /// Copies every ordinary cut of one picked contour onto other contours the user selects,
        /// mapping each cut's start to the matching spot on each target.
        /// </summary>
        private void CloneCutting(EntityPart part)
        {
            List<Poly2d> cuttings = new List<Poly2d>();
            Dictionary<Poly2d, int> dict = new Dictionary<Poly2d, int>();
            for (int i = 0; i < part.Part.Part.Geometry.Count; i++)
            {
                Poly2d p = part.Part.Part.Geometry[i].ToPoly();
                // Source candidates are contours whose poly runs clockwise and that carry at least
                // one cut other than advanced or ruled.
                if (p.Direction == Direction.CW && GetCutting(part, i).Count > 0)
                {
                    p.Transform(part.Matrix);
                    cuttings.Add(p);
                    dict[p] = i;
                }
            }
            if (cuttings.Count <= 0)
                return;
            Poly2d bestr = null;
            InputResult res = CoreAPI.GetPoint(out Point2d cur, null, LTF.SelectObject,
                s =>
                {
                    double dist = double.MaxValue;
                    Point2d result = null;
                    foreach (Poly2d poly in cuttings)
                    {
                        Point2d worldp = poly.ClosestPoint(s.TrackingPoint);
                        double len = s.TrackingPoint.Distance(worldp);
                        if (len < dist)
                        {
                            bestr = poly;
                            dist = len;
                            result = worldp;
                        }
                    }
                    // The nearest candidate is highlighted with a line from the cursor to its
                    // closest point.
                    if (bestr != null)
                    {
                        s.DrawWorldLine(result, s.TrackingPoint);
                        s.SetPen(false, 2, 0xFFFF00);
                        s.DrawWorldPoly(bestr);
                    }
                    return;
                }, null, GetPointFlags.SetLastPoint);
            if (res != InputResult.OK)
                return;
            // bestr comes from the last tracking update, so a click with no tracking leaves
            // nothing picked.
            if (bestr == null)
                return;
            // The lookup uses the same poly object that was added, so the mapping back to the
            // contour index holds.
            int index = dict[bestr];
            var prepcuts = GetCutting(part, index);
            //find polys.
            PartDef b1 = part.Part.Part;
            var poly = b1.Geometry[index];
            Dictionary<Region2d, int> dict2 = new Dictionary<Region2d, int>();
            List<Region2d> regs = new List<Region2d>();
            // Target candidates start at index 1, so contour 0 is never a target, and the source
            // contour is skipped.
            for (int i = 1; i < b1.Geometry.Count; i++)
            {
                if (i == index)
                    continue;
                //create regions
                Region2d p1 = new Region2d(b1.Geometry[i].ToPoly());
                p1.Transform(part.Matrix);
                regs.Add(p1);
                dict2.Add(p1, i);
            }
            if (regs.Count <= 0)
                return;
            List<Region2d> regions;
            if (CamAPI.SelectRegions(regs, out regions, false, LTF.SelectObjects, null) != InputResult.OK)
                return;
            foreach (Region2d re in regions)
            {
                foreach (PrepCut pc1 in prepcuts)
                {
                    // Each copy is retargeted to the selected contour and has its cached geometry
                    // dropped.
                    var pc2 = new PrepCut(pc1);
                    //Find param.
                    double param = FindParam(bestr, pc2.Start, re[0]);
                    pc2.Start = param;
                    pc2.Index = dict2[re];
                    pc2.InvalidateCache();
                    part.Part.OperationsAdd(pc2);
                }
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            part.Part.Uncache();
        }


        /// <summary>
        /// Maps a parameter on pl1 to the matching spot on pl2 when the two are the same shape. The
        /// point is shifted by the centroid offset, rotated back by the matched angle about pl2's
        /// centroid and projected onto pl2. If the shapes differ, or the projection lands more than
        /// 0.1 away, the original parameter is returned unchanged.
        /// </summary>
        private double FindParam(Poly2d pl1, double start, Poly2d pl2)
        {
            Point2d p1 = pl1.Eval(start);
            Point2d c1 = pl1.Centroid;
            Point2d c2 = pl2.Centroid;
            GrainType gt = GrainType.Free;
            double ang;
            bool sim = GeometryMatcher.IsSamePoly(pl1, pl2, gt, out ang);
            if (!sim)
                return start;
            ang = Calc.NormalizeAngle(ang);
            p1.Translate(c2 - c1);
            p1.Rotate(-ang, c2);
            Point2d clo = pl2.ClosestPoint(p1);
            if (p1.Distance(clo) > 0.1)
                return start;
            // At a half turn, the translated point is projected without the rotation.
            if (Calc.Equals(ang, Math.PI))
            {
                p1 = pl1.Eval(start);
                p1.Translate(c2 - c1);
                clo = pl2.ClosestPoint(p1);
                p1.Distance(clo);
                return pl2.Param(clo);
            }
            else return pl2.Param(clo);
        }

        /// <summary>
        /// Collects the cuts whose Index is i, leaving out advanced and ruled bevels, whose Index
        /// refers to a different list.
        /// </summary>
        List<PrepCut> GetCutting(EntityPart part, int i)
        {
            List<PrepCut> l = new List<PrepCut>();
            foreach (PrepBase p in part.Part.Operations)
            {
                if (p.Index == i && p is PrepCut)
                {
                    PrepCut prep = p as PrepCut;
                    if (prep.bevel != BevelMode.Advanced && prep.bevel != BevelMode.Ruled)
                        l.Add(prep);
                }
            }
            return l;
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab == tabPage3)
            {
                // Setting Checked here runs UseQuality_CheckedChanged, which does not store into
                // UseQualityVal on this tab.
                UseQuality.Checked = true;
                UseQuality.Enabled = false;
                // Cutting on this tab needs at least one advanced or ruled bevel in the list.
                CutBtn.Enabled = listBox2.Items.Count > 0;
            }
            else if (tabControl1.SelectedTab == tabPage2)
            {
                UseQuality.Enabled = true;
                // Restores the user's own quality choice after the ruled tab forced it on.
                UseQuality.Checked = UseQualityVal;
                CutBtn.Enabled = hasFixed;
            }
            else
            {
                UseQuality.Enabled = true;
                UseQuality.Checked = UseQualityVal;
                CutBtn.Enabled = hasNormal;
            }
            CoreAPI.Redraw();
        }

        private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Redraws so Highlight shows the newly selected ruled bevel.
            CoreAPI.Redraw();
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Inspect();
        }

        private void Inspect()
        {
            PrepCut prep = SelectedPrep as PrepCut;
            if (prep == null)
                return;
            // The dialog is hidden while the playback runs in the drawing.
            Visible = false;
            SimulateCut(prep, part.Matrix);
            Visible = true;
        }

        private void SimulateCut(PrepCut pc, Matrix2d matrix)
        {
            // Playback works on a new copy, with the previous object saved on the undo stack.
            ReplaceEntity();
            // The player is disposed once the playback input returns, and the selection handler
            // then rebuilds cutpath for the current part.
            using (var pb = new PlayPrepCut(part, pc, mat.Thickness, matrix, cutpath))
            {
                InputPlayBev ipb = new InputPlayBev(pb);
                ipb.Activate();
            }
            listBox1_SelectedIndexChanged(null, null);
        }

        private void button11_Click(object sender, EventArgs e)
        {
            Inspect();
        }

        /// <summary>
        /// Moves the selected operation one place earlier, swapping both the list item and the
        /// operation at the same index so SelectedPrep stays aligned; the first item cannot move
        /// up.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            int index = listBox1.SelectedIndex;
            if (index < 1)
                return;
            ReplaceEntity();
            var o = listBox1.Items[index];
            listBox1.Items.RemoveAt(index);
            listBox1.Items.Insert(index - 1, o);
            var p = part.Part.OperationsGet(index);
            part.Part.OperationsRemoveAt(index);
            part.Part.OperationsInsert(index - 1, p);
            part.Part.Uncache();
            index--;
            listBox1.SelectedIndex = index;
        }

        /// <summary>
        /// Moves the selected operation one place later, keeping the list and operations aligned as
        /// the up button does; the last item cannot move down.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            int index = listBox1.SelectedIndex;
            if (index < 0)
                return;
            if (index >= listBox1.Items.Count - 1)
                return;
            ReplaceEntity();
            var o = listBox1.Items[index];
            listBox1.Items.RemoveAt(index);
            listBox1.Items.Insert(index + 1, o);
            var p = part.Part.OperationsGet(index);
            part.Part.OperationsRemoveAt(index);
            part.Part.OperationsInsert(index + 1, p);
            part.Part.Uncache();
            index++;
            listBox1.SelectedIndex = index;
        }
    }
}
