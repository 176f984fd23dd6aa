/*
 * Lets the user assign edge bevels (chamfers) to the contours of one part entity, edit the part's
 * advanced bevels, and preview the result in an Eyeshot viewport. The constructor stores the part
 * node and sets up the viewport. Shown reads the material and calls Init, which builds a tree of
 * contour and edge nodes from the part geometry and restores saved inputs. The combo box or the
 * directional radio button sets `selected`; UpdateStatus shows the matching picture and A–D
 * inputs; Apply writes GetChamfer into the selected nodes and ViewBevel copies the tree back into
 * the part and rebuilds the preview. ReplaceEntity swaps in a deep copy of the part before the
 * first edit, and ReplaceParts later points other entities that shared the old definition at the
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Turtle;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// The order of members matters. comboBox1.SelectedIndex is cast to and from this enum, so its
    /// seven items line up with VDS through Straight. GetBevelType results are used directly as
    /// tree ImageIndex values.
    /// </summary>
    public enum BevelType
    {
        /// <summary>
        /// Top bevel at angle A over the full material thickness, with no bottom bevel.
        /// </summary>
        VDS,
        /// <summary>
        /// Bottom bevel at angle A over the full material thickness, with no top bevel.
        /// </summary>
        VAS,
        /// <summary>
        /// Top bevel at angle A with height B, leaving the rest of the edge straight.
        /// </summary>
        YDS,
        /// <summary>
        /// Bottom bevel at angle A with height B, leaving the rest of the edge straight.
        /// </summary>
        YAS,
        /// <summary>
        /// Top bevel (A, B) plus bottom bevel (C, D) whose heights together reach the full
        /// thickness.
        /// </summary>
        X,
        /// <summary>
        /// Top bevel (A, B) plus bottom bevel (C, D) whose heights together stay below the
        /// thickness, leaving a straight land between them.
        /// </summary>
        K,
        /// <summary>
        /// No bevel; GetChamfer returns a default ChamferInfo for this case.
        /// </summary>
        Straight,
        /// <summary>
        /// Directional bevel with angle A toward direction C; it is selected through radioButton4
        /// rather than the combo box.
        /// </summary>
        Directional,
        /// <summary>
        /// Set only by SelectNode when no other branch matches; it shows no picture and no inputs.
        /// </summary>
        Advanced
    }

    public partial class DefineBevelForm : Form
    {
        /// <summary>
        /// Current bevel type. It drives GetChamfer and which inputs UpdateStatus shows, and is set
        /// by the combo box, radioButton3 and SelectNode.
        /// </summary>
        BevelType selected;
        /// <summary>
        /// Uniform-bevel angle, copied from uniEdit1 only when button1 adds a uniform bevel; public
        /// so it can be read after the form is hidden.
        /// </summary>
        public double ang = 15.0;
        /// <summary>
        /// Upper angle for a uniform bevel, copied from uniEdit2 together with ang.
        /// </summary>
        public double maxang = 45.0;
        /// <summary>
        /// Filled by CamAPI.GetMatMac in both the constructor and Shown.
        /// </summary>
        Machine2 mac;
        /// <summary>
        /// mat.Thickness is the reference for every height, clamp and classification in this form.
        /// </summary>
        Material2 mat;
        public LinkListNode<DALVEREX.DORROTRA.Entity> part;
        /// <summary>
        /// Undo stack. Each entry maps every edge TreeNode object to a copy of its chamfer. AddUndo
        /// pushes an entry and button3_Click_1 pops one.
        /// </summary>
        List<Dictionary<TreeNode, ChamferInfo>> undo = 
            new List<Dictionary<TreeNode, ChamferInfo>>();
        /// <summary>
        /// Part definition as it was before ReplaceEntity made the copy. ReplaceParts uses it to
        /// find other entities that still reference it.
        /// </summary>
        PartDef orgpartdef;
        /// <summary>
        /// Set true by button2 and by FormClosing, and reset to false in Shown.
        /// </summary>
        public bool closed;
        /// <summary>
        /// Set by button1 when the advanced option is chosen, just before the form hides itself.
        /// </summary>
        public bool addadvanced = false;
        /// <summary>
        /// Set by button1 when the uniform option is chosen; ang and maxang are valid only then.
        /// </summary>
        public bool adduniform = false;
        /// <summary>
        /// Set by Clone_Click together with cloneidx before the form hides itself.
        /// </summary>
        public bool clone = false;
        /// <summary>
        /// Index of the contour chosen for cloning; it stays -1 until Clone_Click runs.
        /// </summary>
        public int cloneidx = -1;
        /// <summary>
        /// Angle of the part matrix's X axis. GetChamfer subtracts it from direction C and
        /// SelectNode adds it back, so the direction typed by the user and the stored direction
        /// differ by the part rotation.
        /// </summary>
        public double partrot;
        /// <summary>
        /// Guards ReplaceEntity so the deep copy is made once. All later edits then go to that same
        /// copy.
        /// </summary>
        bool replaced = false;
        /// <summary>
        /// Deep copy that ReplaceEntity put into the drawing in place of the original entity.
        /// </summary>
        EntityPart newpart;
        /// <summary>
        /// Entities shown on the advanced tab: the part solid plus the bevel faces from
        /// CalcAdvBevel.
        /// </summary>
        List<devDept.Eyeshot.Entities.Entity> ents_adv = new List<devDept.Eyeshot.Entities.Entity>();
        /// <summary>
        /// Entities of the edge-bevel preview, refilled by BevelModelEye on each ViewBevel.
        /// </summary>
        List<devDept.Eyeshot.Entities.Entity> ents_bev = new List<devDept.Eyeshot.Entities.Entity>();
        /// <summary>
        /// Preview entities grouped by contour index and then edge index. Select and ClearSelection
        /// recolour them through this map, and it is rebuilt in ViewBevel.
        /// </summary>
        Dictionary<int, Dictionary<int, List<devDept.Eyeshot.Entities.Entity>>> bevdict =
            new Dictionary<int, Dictionary<int, List<devDept.Eyeshot.Entities.Entity>>>();

        /// <summary>
        /// `part` must hold an EntityPart, because its matrix is read here without a null check.
        /// </summary>
        public DefineBevelForm(LinkListNode<DALVEREX.DORROTRA.Entity> part)
        {
            this.part = part;

            InitializeComponent();

            // Translates the form's texts; it runs after InitializeComponent so that the controls
            // exist.
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);

            // Removes the advanced tab from the tab control so only the edge page is shown.
            tabControl1.TabPages.Remove(tabPage2);

            CamAPI.GetMatMac(out mat, out mac);
            
            // Setup eyeshot
            EntityPart pt = part.Data as EntityPart;
            // Captured once per form instance and used by GetChamfer and SelectNode.
            partrot = pt.Matrix.XAxis.Angle;
            // The viewport is configured after InitializeComponent, turning off the origin symbol,
            // silhouettes and edges, then filling the panel.
            Eyeshot.InitEyeshot(singleViewportLayout1);
            singleViewportLayout1.ActiveViewport.OriginSymbol.Visible = false;
            singleViewportLayout1.Rendered.SilhouettesDrawingMode
                = devDept.Eyeshot.silhouettesDrawingType.None;
            singleViewportLayout1.Rendered.ShowEdges = false;
            singleViewportLayout1.Shaded.ShowEdges = false;
            singleViewportLayout1.Dock = DockStyle.Fill;

            // Seven entries whose positions must match BevelType values 0 to 6, because
            // comboBox1_SelectedIndexChanged casts the index to BevelType.
            comboBox1.Items.Clear();
            comboBox1.Items.Add(ad.ajm.hxi());
            comboBox1.Items.Add(ad.ajm.hxj());
            comboBox1.Items.Add(ad.ajm.hxk());
            comboBox1.Items.Add(ad.ajm.hxl());
            comboBox1.Items.Add(ad.ajm.ffz());
            comboBox1.Items.Add(ad.ajm.hxm());
            comboBox1.Items.Add(ad.ajm.fgp());
        }
        /// <summary>
        /// Refreshes the tree icons of the selected nodes from their chamfers, then shows the
        /// picture and A–D inputs for `selected` and sets the input limits.
        /// </summary>
        void UpdateStatus()
        {
            // Set icons
            foreach (TreeNode node in Tree.SelectedNodes)
            {
                // An edge gets the icon of its own classified type. If it is the first child of
                // its contour, the contour's icon follows it.
                if (node is EdgeNode)
                {
                    node.ImageIndex = (int)GetBevelType(
                        (node as EdgeNode).chamfer, mat.Thickness);
                    if (node.Parent is ContourNode)
                    {
                        ContourNode p = node.Parent as ContourNode;
                        if (p.Nodes[0] == node)
                        {
                            p.ImageIndex = node.ImageIndex;
                        }
                    }
                }
                else if (node is ContourNode)
                {
                    // For a selected contour, every child edge is reclassified. The contour takes
                    // its first edge's icon, which requires at least one edge.
                    foreach (TreeNode n in node.Nodes)
                    {
                        n.ImageIndex = (int)GetBevelType(
                            (n as EdgeNode).chamfer, mat.Thickness);
                    }
                    node.ImageIndex = node.Nodes[0].ImageIndex;
                }
            }

            // Set Selected
            switch (selected)
            {
                // V types use only the angle A.
                case BevelType.VDS:
                    pictureBox1.Image = Glyphs.VDS;
                    A.Visible = true;
                    B.Visible = false;
                    C.Visible = false;
                    D.Visible = false;
                    break;
                case BevelType.VAS:
                    pictureBox1.Image = Glyphs.VAS;
                    A.Visible = true;
                    B.Visible = false;
                    C.Visible = false;
                    D.Visible = false;
                    break;
                // Y types use angle A and height B.
                case BevelType.YAS:
                    pictureBox1.Image = Glyphs.YAS;
                    A.Visible = true;
                    B.Visible = true;
                    C.Visible = false;
                    D.Visible = false;
                    break;
                case BevelType.YDS:
                    pictureBox1.Image = Glyphs.YDS;
                    A.Visible = true;
                    B.Visible = true;
                    C.Visible = false;
                    D.Visible = false;
                    break;
                // X uses A–D. D is forced to the complement of B; for example thickness 10 and B =
                // 3 give D = 7.
                case BevelType.X:
                    pictureBox1.Image = Glyphs.X;
                    A.Visible = true;
                    B.Visible = true;
                    C.Visible = true;
                    D.Visible = true;
                    D.Value = mat.Thickness - B.Value;
                    break;
                // K uses A–D, but D is kept as entered; B_Validated and D_Validated only clamp the
                // sum.
                case BevelType.K:
                    pictureBox1.Image = Glyphs.K;
                    A.Visible = true;
                    B.Visible = true;
                    C.Visible = true;
                    D.Visible = true;
                    break;
                case BevelType.Straight:
                    pictureBox1.Image = Glyphs.STRAIGHT;
                    A.Visible = false;
                    B.Visible = false;
                    C.Visible = false;
                    D.Visible = false;
                    break;
                // Directional uses A as the bevel angle and C as the direction.
                case BevelType.Directional:
                    pictureBox1.Image = Glyphs.FIXED;
                    A.Visible = true;
                    B.Visible = false;
                    C.Visible = true;
                    D.Visible = false;
                    break;
                case BevelType.Advanced:
                    pictureBox1.Image = null;
                    A.Visible = false;
                    B.Visible = false;
                    C.Visible = false;
                    D.Visible = false;
                    break;
            }

            // Set limit
            if (selected == BevelType.Directional)
            {
                A.MinValue = -70;
                C.MaxValue = 360;
            }
            else
            {
                A.MinValue = 0;
                C.MaxValue = 70;
            }
        }
        /// <summary>
        /// Raised when the form is first displayed. It clears the result flags, rereads the
        /// material and caps heights B and D at the thickness before Init fills the tree.
        /// </summary>
        private void DefineBevelForm_Shown(object sender, EventArgs e)
        {
            closed = false;
            addadvanced = false;
            adduniform = false;
            clone = false;
            CamAPI.GetMatMac(out mat, out mac);

            B.MaxValue = mat.Thickness;
            D.MaxValue = mat.Thickness;

            Init();
        }
        /// <summary>
        /// Rebuilds the tree from the part geometry, refreshes the advanced list, restores saved
        /// inputs from UserConfig and redraws the preview, keeping the previously selected contour
        /// where possible.
        /// </summary>
        public void Init()
        {
            // Remembers the selected contour's index so the same contour can be reselected after
            // the tree is rebuilt; otherwise contour 0 is used.
            int nodeIdx = 0;
            if (Tree.SelectedNode != null
                && Tree.SelectedNode is ContourNode)
            {
                nodeIdx = Tree.SelectedNode.Index;
            }
            Tree.Nodes.Clear();
            EntityPart p = part.Data as EntityPart;
            // One ContourNode per geometry polyline. Tree order must follow geometry order,
            // because TransferChamferInfo writes back by position.
            for (int i = 0; i < p.Part.Part.Geometry.Count; i++)
            {
                // A copy of the polyline is transformed by the part matrix, so the tree and the
                // edge highlights use drawing coordinates.
                PartPoly pp = new PartPoly(p.Part.Part.Geometry[i], true);
                pp.Transform(p.Matrix);
                int n = Tree.Nodes.Add(new ContourNode(pp, i));
                for (int j = 0; j < pp.EdgeCount; j++)
                {
                    // Each EdgeNode keeps its arc, its chamfer, and the contour and edge indices
                    // used later by Select.
                    int m = Tree.Nodes[n].Nodes.Add(new EdgeNode(pp.Arc(j),
                        pp[j].Chamfer, i, j));
                    BevelType t = GetBevelType(pp[j].Chamfer, mat.Thickness);
                    Tree.Nodes[n].Nodes[m].ImageIndex = (int)t;
                }
                Tree.Nodes[n].ImageIndex = Tree.Nodes[n].Nodes[0].ImageIndex;
            }
            Tree.CollapseAll();
            UpdateBevel();

            using (UserConfig uc = new UserConfig(ad.ajm.hxn(), false, false))
            {
                // With more than 30 contours the 3D preview checkbox is forced off; otherwise the
                // saved setting is used, defaulting to on.
                if (p.Part.Part.Geometry.Count > 30)
                {
                    checkBox1.Checked = false;
                }
                else
                {
                    checkBox1.Checked = uc.Bool(ad.ajm.hxo(), true);
                }
                // Saved inputs are restored under the same keys that button2 and Clone write.
                // Angle defaults of 0.01 match the minimum enforced by A_Validated and
                // C_Validated.
                comboBox1.SelectedIndex = uc.Int(ad.ajm.hxp(), 0);
                A.Value = uc.Real(ad.ajm.eeb(), 0.01);
                B.Value = uc.Real(ad.ajm.fgm(), 0); 
                C.Value = uc.Real(ad.ajm.fgc(), 0.01); 
                D.Value = uc.Real(ad.ajm.fgn(), 0);
                uniEdit1.Value = uc.Real(ad.ajm.gbv(), 15);
                uniEdit2.Value = uc.Real(ad.ajm.gbw(), 45);
                radioButton3.Checked = uc.Bool(ad.ajm.hxq(), true);
                // The two mode radio buttons are kept opposite, so exactly one of list mode and
                // directional mode is active.
                radioButton4.Checked = !radioButton3.Checked;
                tabControl1.SelectedTab = tabPage1;
            }
            uniEdit1.Enabled = uniEdit2.Enabled
                = radioButton2.Checked;
            comboBox1.Enabled = radioButton3.Checked;

            // ViewBevel runs before ZoomFit so the fit covers the freshly built preview.
            ViewBevel();
            singleViewportLayout1.ZoomFit();
            Tree.SelectedNode = Tree.Nodes[nodeIdx];
        }
        /// <summary>
        /// Classifies a chamfer for its icon. The tests are ordered: directional, then no height,
        /// then two-sided, then full-height and partial one-sided bevels. For thickness 10: top 4
        /// and bottom 6, both with angles, give X; top 4 and bottom 3 give K; top 10 alone gives
        /// VDS; top 4 alone gives YDS.
        /// </summary>
        private BevelType GetBevelType(ChamferInfo ch, double thickness)
        {
            if (ch.Directional == true)
            {
                return BevelType.Directional;
            }
            if (ch.HeightBottom <= 0 && ch.HeightTop <= 0)
            {
                return BevelType.Straight;
            }
            if (ch.AngleTop > 0 && ch.AngleBottom > 0
                && ch.HeightBottom > 0 && ch.HeightTop > 0)
            {
                // Two-sided bevels whose heights reach the thickness count as X; any shorter total
                // counts as K.
                if (ch.HeightTop + ch.HeightBottom >= thickness)
                {
                    return BevelType.X;
                }
                return BevelType.K;
            }
            // A tolerance of 1e-6 lets heights that fall a rounding error short of the thickness
            // still count as full height.
            if (ch.HeightTop >= mat.Thickness - 1e-6)
            {
                return BevelType.VDS;
            }
            if (ch.HeightBottom >= mat.Thickness - 1e-6)
            {
                return BevelType.VAS;
            }
            if (ch.HeightTop > 0 && ch.HeightTop < mat.Thickness)
            {
                return BevelType.YDS;
            }
            if (ch.HeightBottom > 0 && ch.HeightBottom < mat.Thickness)
            {
                return BevelType.YAS;
            }
            // Reached when neither positive height fits any earlier test.
            return BevelType.Straight;
        }
        /// <summary>
        /// Refills listBox1 with one entry per advanced bevel, numbered from 1, using one prefix
        /// for uniform bevels and another for the rest. If nothing was selected before, the first
        /// entry is selected; otherwise the last entry is.
        /// </summary>
        public void UpdateBevel()
        {
            int idx = listBox1.SelectedIndex;
            listBox1.Items.Clear();
            EntityPart p = part.Data as EntityPart;
            for(int i=0; i<p.Part.Part.Advanced.Count; i++)
            {
                if(p.Part.Part.Advanced[i].uniform)
                {
                    listBox1.Items.Add(ad.ajm.gox() + (i+1).ToString());
                }
                else
                {
                    listBox1.Items.Add(ad.ajm.goy()+ (i + 1).ToString());
                }
            }
            if(idx<0)
            {
                if(listBox1.Items.Count>0)
                {
                    listBox1.SelectedIndex = 0;
                }
            }
            else
            {
                if(listBox1.Items.Count>0)
                {
                    listBox1.SelectedIndex = listBox1.Items.Count-1;
                }
            }
        }
        /// <summary>
        /// Builds a 2D side profile of the chamfer from the current inputs, starting at the origin.
        /// The top bevel runs at -(π/2 − top angle) with length height/cos(angle); for 30° and
        /// height 5 that is 5.77 long, moving 2.89 right and 5 down. A vertical drop over the
        /// remaining thickness follows, then the bottom bevel at 3π/2 − bottom angle. The shape is
        /// closed with a slab 25 × thickness wide to the left.
        /// </summary>
        private void DrawBevel(Graphics g)
        {
            g.Clear(Color.White);


            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Top draw
            ChamferInfo chinfo = GetChamfer();

            double angle = -(Math.PI / 2 - chinfo.AngleTop);
            double len = chinfo.HeightTop / Math.Cos(chinfo.AngleTop);
            Point2d p = new Point2d(0, 0);
            Poly2d top = new Poly2d();
            top.Add(p);
            p = p.Polar(angle, len);
            top.Add(p);

            len = mat.Thickness - (chinfo.HeightTop + chinfo.HeightBottom);
            p = new Point2d(p.x, p.y - len);
            top.Add(p);

            angle = 3 * Math.PI / 2 - chinfo.AngleBottom;
            len = chinfo.HeightBottom / Math.Cos(chinfo.AngleBottom);
            p = p.Polar(angle, len);
            top.Add(p);

            // Shifts the profile so its left extent sits at x = 0. The shift is repeated after the
            // slab points are added, which moves the left edge.
            top.Translate(-top.Extents.Left, 0);
            top.Add(new Point2d(-25 * mat.Thickness, p.y));

            top.Add(new Point2d(-25 * mat.Thickness, top.Start.y));
            top.Closed = true;

            top.Translate(-top.Extents.Left, 0);
        }
        /// <summary>
        /// Converts the visible inputs into a new ChamferInfo for `selected`. Angles go from
        /// degrees to radians, and V types use the full thickness as height. Straight and Advanced
        /// return the default object.
        /// </summary>
        private ChamferInfo GetChamfer()
        {
            ChamferInfo ch = new ChamferInfo();
            switch (selected)
            {
                case BevelType.VDS:
                    ch.AngleTop = A.Value*Math.PI/180;
                    ch.HeightTop = mat.Thickness;
                    ch.AngleBottom = 0;
                    ch.HeightBottom = 0;
                    break;
                case BevelType.VAS:
                    ch.AngleTop = 0;
                    ch.HeightTop = 0;
                    ch.AngleBottom = A.Value * Math.PI / 180;
                    ch.HeightBottom = mat.Thickness;
                    break;
                case BevelType.YDS:
                    ch.AngleTop = A.Value * Math.PI / 180;
                    ch.HeightTop = B.Value;
                    ch.AngleBottom = 0;
                    ch.HeightBottom = 0;
                    break;
                case BevelType.YAS:
                    ch.AngleBottom = A.Value * Math.PI / 180;
                    ch.HeightBottom = B.Value;
                    ch.HeightTop = 0;
                    ch.AngleTop = 0;
                    break;
                case BevelType.X:
                    ch.AngleTop = A.Value * Math.PI / 180;
                    ch.HeightTop = B.Value;
                    ch.AngleBottom = C.Value * Math.PI / 180;
                    ch.HeightBottom = D.Value;
                    break;
                case BevelType.K:
                    ch.AngleTop = A.Value * Math.PI / 180;
                    ch.HeightTop = B.Value;
                    ch.AngleBottom = C.Value * Math.PI / 180;
                    ch.HeightBottom = D.Value;
                    break;
                case BevelType.Directional:
                    ch.Directional = true;
                    ch.DirectionalAngle = A.Value*Math.PI/180;
                    // The stored direction is relative to the part: for C = 90 and partrot = π/6
                    // it becomes π/2 − π/6 = π/3.
                    ch.DirectionalDir = C.Value * Math.PI / 180 - partrot;
                    ch.HeightTop = 0;
                    ch.HeightBottom = 0;
                    break;
            }
            return ch;
        }
        /// <summary>
        /// After B is edited, X keeps B + D equal to the thickness, while K only cuts D back when
        /// the sum exceeds it. For thickness 10 in K with B = 7 and D = 5, D becomes 3.
        /// </summary>
        private void B_Validated(object sender, EventArgs e)
        {
            switch (selected)
            {
                case BevelType.X:
                    D.Value = mat.Thickness - B.Value;
                    break;
                case BevelType.K:
                    if (D.Value + B.Value > mat.Thickness)
                    {
                        D.Value = mat.Thickness - B.Value;
                    }
                    break;
            }
        }
        /// <summary>
        /// The mirror of B_Validated: a change to D adjusts B in the same way.
        /// </summary>
        private void D_Validated(object sender, EventArgs e)
        {
            switch (selected)
            {
                case BevelType.X:
                    B.Value = mat.Thickness - D.Value;
                    break;
                case BevelType.K:
                    if (D.Value + B.Value > mat.Thickness)
                    {
                        B.Value = mat.Thickness - D.Value;
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes the current inputs into every selected edge, or into every edge of a selected
        /// contour. Each edge gets its own ChamferInfo from a separate GetChamfer call, so edges
        /// never share one object.
        /// </summary>
        private void UpdateChamfer()
        {
            foreach (TreeNode node in Tree.SelectedNodes)
            {
                if (node is EdgeNode)
                {
                    (node as EdgeNode).chamfer = GetChamfer();
                }
                else if (node is ContourNode)
                {
                    foreach (TreeNode n in node.Nodes)
                    {
                        (n as EdgeNode).chamfer = GetChamfer();
                    }
                }
            }
        }
        /// <summary>
        /// Draws highlight overlays with the given painter. On the advanced tab it draws the
        /// selected advanced bevel and returns; otherwise it draws the selected edges and contours
        /// from the tree at line width 4.
        /// </summary>
        public void HighlightEdge(Painter painter)
        {
            if(tabControl1.SelectedTab == tabPage2)
            {
                int i = listBox1.SelectedIndex;
                if (i < 0) return;
                EntityPart pt = part.Data as EntityPart;
                HighlightAdvancedBevel(painter, i, pt);

                return;
            }

            

            foreach (TreeNode node in Tree.SelectedNodes)
            {
                if (node is EdgeNode)
                {
                    PlotArc(painter, (node as EdgeNode).a, 0xff0000, 4f);
                }
                else if (node is ContourNode && node != null)
                {
                    PartPoly p = (node as ContourNode).pl;
                    for (int i = 0; i < p.EdgeCount; i++)
                    {
                        PlotArc(painter, p.Arc(i), 0xff0000, 4f);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the selected advanced cut at tolerance 0.1 and moves it into drawing
        /// coordinates with the part matrix. It then draws the cut outline, the outline reached at
        /// the far side of the material, and a thinner line along each tool direction.
        /// </summary>
        public void HighlightAdvancedBevel(Painter painter, int idx, EntityPart p)
        {
            AdvancedBevel adv = p.Part.Part.Advanced[idx];
            PartPoly advcut = adv.Calculate(p.Part.Part.Geometry[adv.top],
                p.Part.Part.OtherObjects[adv.bot], mat.Thickness, 0.1);
            advcut.Transform(p.Matrix);

            List<Line2d> lines = new List<Line2d>();
            Poly2d pl = new Poly2d();
            for (int i = 0; i < advcut.NodeCount; i++)
            {
                Vector3d v = new Vector3d(advcut[i].ToolDir);
                double ang = v.Angle(Vector3d.ZAxis);
                // The length is chosen so the tool vector crosses the whole thickness: with
                // thickness 10 and a tool tilted 30° from Z it is 10 / cos 30° ≈ 11.55. Math.Abs
                // keeps it positive when the direction points away from +Z.
                double tl = Math.Abs(mat.Thickness / Math.Cos(ang));
                v.Normalize();
                v *= tl;
                Point3d start = new Point3d(advcut[i].x, advcut[i].y, 0);
                Point3d end = start + v;
                Line2d line = new Line2d(new Point2d(start.x, start.y), new Point2d(end.x, end.y));
                lines.Add(line);
                // Only the XY part of each end point is kept, so the far-side outline is drawn
                // flat.
                pl.Add(line.End);
            }

            for (int i = 0; i < advcut.EdgeCount; i++)
            {
                PlotArc(painter, advcut.Arc(i), 0xff0000, 4f);
            }
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                PlotArc(painter, pl.Arc(i), 0xff0000, 4f);
            }
            foreach (Line2d v in lines)
            {
                PlotArc(painter, Arc2d.CreateFromLine(v), 0xffff, 2f);
            }
        }
        /// <summary>
        /// Edges shorter than 1e-6 are drawn as a dot mark of size 4 so a degenerate edge still
        /// shows as a point. Other edges are drawn as arcs with bulge at width `th`.
        /// </summary>
        private void PlotArc(Painter p, Arc2d a, int col, float th)
        {
            p.AntiGrain = true;
            p.Color = col;
            if (a.Length < 1e-6)
            {
                p.DrawMarkT(a.X1, a.Y1, MarkType.Dot, 4);
            }
            else
            {
                p.LineWidth = th;
                p.DrawArcT(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
            }
        }
        /// <summary>
        /// Loads the chamfer of the selected edge, or of a selected contour's first edge, into
        /// `selected` and the A–D inputs. It uses the same test order as GetBevelType and converts
        /// angles back to degrees.
        /// </summary>
        private void SelectNode()
        {
            TreeNode node = Tree.SelectedNode;
            ChamferInfo ch;
            if (node is ContourNode)
            {
                ch = (node.Nodes[0] as EdgeNode).chamfer;
            }
            else
            {
                ch = (node as EdgeNode).chamfer;
            }

            if (ch.Directional == true)
            {
                selected = BevelType.Directional;
                A.Value = ch.DirectionalAngle * 180 / Math.PI;
                // Adds partrot back, undoing the subtraction in GetChamfer.
                C.Value = (ch.DirectionalDir + partrot) * 180 / Math.PI;
            }
            else
            {
                if (ch.HeightBottom <= 0 && ch.HeightTop <= 0)
                {
                    selected = BevelType.Straight;
                }
                else if (ch.AngleTop > 0 && ch.AngleBottom > 0
                    && ch.HeightBottom > 0 && ch.HeightTop > 0)
                {
                    selected = BevelType.K;
                    A.Value = ch.AngleTop * 180 / Math.PI;
                    C.Value = ch.AngleBottom * 180 / Math.PI;
                    B.Value = ch.HeightTop;
                    D.Value = ch.HeightBottom;
                    // A two-sided chamfer whose heights reach the thickness is shown as X, and D
                    // is reset to thickness − B to keep the X rule.
                    if (B.Value + D.Value >= mat.Thickness)
                    {
                        selected = BevelType.X;
                        D.Value = mat.Thickness - B.Value;
                    }
                }
                else if (ch.HeightTop >= mat.Thickness - 1e-6)
                {
                    selected = BevelType.VDS;
                    A.Value = ch.AngleTop * 180 / Math.PI;
                }
                else if (ch.HeightBottom >= mat.Thickness - 1e-6)
                {
                    selected = BevelType.VAS;
                    A.Value = ch.AngleBottom * 180 / Math.PI;
                }
                else if (ch.HeightTop > 0 && ch.HeightTop < mat.Thickness)
                {
                    selected = BevelType.YDS;
                    A.Value = ch.AngleTop * 180 / Math.PI;
                    B.Value = ch.HeightTop;
                }
                else if (ch.HeightBottom > 0 && ch.HeightBottom < mat.Thickness)
                {
                    selected = BevelType.YAS;
                    A.Value = ch.AngleBottom * 180 / Math.PI;
                    B.Value = ch.HeightBottom;
                }
                else
                {
                    selected = BevelType.Advanced;
                }
            }

            // Checking radioButton4 unchecks radioButton3, and its handler sets Directional and
            // calls UpdateStatus. For other types, setting the combo index does the same through
            // comboBox1_SelectedIndexChanged.
            if(selected == BevelType.Directional)
            {
                radioButton4.Checked = true;
            }
            else
            {
                comboBox1.SelectedIndex = (int)selected;
                radioButton3.Checked = true;
            }
        }
        /// <summary>
        /// Marks the form closed and saves the inputs, the preview checkbox, the mode and the
        /// active tab under the keys Init reads. It then writes the tree's chamfers into the part
        /// and redraws the drawing.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            closed = true;
            using (UserConfig uc = new UserConfig(ad.ajm.hxn(), false, false))
            {
                uc[ad.ajm.hxo()] = checkBox1.Checked;
                uc[ad.ajm.hxp()] = comboBox1.SelectedIndex;
                uc[ad.ajm.eeb()] = A.Value;
                uc[ad.ajm.fgm()] = B.Value;
                uc[ad.ajm.fgc()] = C.Value;
                uc[ad.ajm.fgn()] = D.Value;
                uc[ad.ajm.gbv()] = uniEdit1.Value;
                uc[ad.ajm.gbw()] = uniEdit2.Value;
                uc[ad.ajm.hxq()] = radioButton3.Checked;
                uc[ad.ajm.hxr()] = tabControl1.SelectedTab == tabPage2;
            }
            TransferChamferInfo();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
        /// <summary>
        /// Copies each edge node's chamfer into the part geometry by position: contour i and edge j
        /// of the tree go to Geometry[i][j]. The tree must therefore have been built by Init from
        /// this same geometry. Uncache runs once after all edges are written.
        /// </summary>
        private void TransferChamferInfo()
        {
            EntityPart p = part.Data as EntityPart;
            for (int i = 0; i < Tree.Nodes.Count; i++)
            {
                for (int j = 0; j < Tree.Nodes[i].Nodes.Count; j++)
                {
                    p.Part.Part.Geometry[i][j].Chamfer =
                        (Tree.Nodes[i].Nodes[j] as EdgeNode).chamfer;
                }
            }
            p.Part.Part.Uncache();
        }
        /// <summary>
        /// Redraws the drawing so the highlight overlay follows the new tab, then rebuilds the
        /// viewport for that tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            if(tabControl1.SelectedTab == tabPage2)
            {
                ViewAdvanced();
            }
            else
            {
                ViewBevel();
            }
        }
        /// <summary>
        /// Makes sure the part copy exists, records whether an advanced or a uniform bevel was
        /// requested, and hides the form. For the uniform case the two angle limits are copied into
        /// ang and maxang first.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            addadvanced = false;
            adduniform = false;

            ReplaceEntity();

            if (radioButton1.Checked)
            {
                addadvanced = true;
            }
            else
            {
                ang = uniEdit1.Value;
                maxang = uniEdit2.Value;
                adduniform = true;
            }
            Visible = false;
        }

        private void DefineBevelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            closed = true;
        }

        /// <summary>
        /// Removes the selected advanced bevel through FixAdvanced, using the bevel's top contour
        /// index. The list selection is kept in range: removing index 2 of 3 items moves it to 1,
        /// and removing the only item leaves -1.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            ReplaceEntity();
            if (listBox1.SelectedIndex < 0) return;
            EntityPart p = part.Data as EntityPart;
            p.Part.Part.FixAdvanced(p.Part.Part.Advanced[listBox1.SelectedIndex].top);
            int n = listBox1.SelectedIndex;
            listBox1.Items.RemoveAt(listBox1.SelectedIndex);
            if (n >= listBox1.Items.Count)
            {
                n--;
            }
            listBox1.SelectedIndex = n;
            p.Part.Part.Uncache();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            ViewAdvanced();
        }
        /// <summary>
        /// Each new selection redraws the overlay and rebuilds the advanced preview.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            ViewAdvanced();
        }
        /// <summary>
        /// Shows the part solid plus faces for every advanced bevel, with the selected one
        /// highlighted. The label shows the tool-angle range of the selected bevel only. With no
        /// valid selection the label gets a fixed text, and the edge preview is shown only if no
        /// advanced bevels exist.
        /// </summary>
        private void ViewAdvanced()
        {
            PartDef p = (part.Data as EntityPart).Part.Part;
            int idx = listBox1.SelectedIndex;
            if (idx < 0 || idx >= p.Advanced.Count)
            {
                if(p.Advanced.Count <= 0)
                {
                    ViewBevel();
                }
                label1.Text = ad.ajm.dkb();
                return;
            }
            
            
            singleViewportLayout1.Entities.Clear();
            devDept.Eyeshot.Entities.Solid mo = Eyeshot.CreateSolidNull(p.Original);
            if (mo != null)
            {
                mo.Color = Color.LightSeaGreen;
                mo.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                ents_adv.Clear();
                ents_adv.Add(mo);
                singleViewportLayout1.Entities.Add(mo);
            }

            

            // Sentinels that GetMinMaxAngle narrows from the selected bevel's nodes.
            double mina = 1000;
            double maxa = -1000;
            for (int i = 0; i < p.Advanced.Count; i++)
            {
                AdvancedBevel adv = p.Advanced[i];
                // The cut is recomputed at tolerance 0.01, finer than the 0.1 used for
                // highlighting, because it feeds the 3D faces.
                PartPoly advcut = adv.Calculate(p.Geometry[adv.top],
                    p.OtherObjects[adv.bot], mat.Thickness, 0.01);

                if (i == idx)
                {
                    GetMinMaxAngle(advcut, ref mina, ref maxa);
                }


                List<devDept.Eyeshot.Entities.Entity> fs = CalcAdvBevel(p.Geometry,
                    advcut, mat, adv.tl > 0, i == idx);
                ents_adv.AddRange(fs);
                singleViewportLayout1.Entities.AddRange(fs);
            }
            string str1 = Format.AngleToString(CoreAPI.CurrentDrawing, mina,
                    1, true, true, UnitType.DegreesCCW);
            string str2 = Format.AngleToString(CoreAPI.CurrentDrawing, maxa,
                1, true, true, UnitType.DegreesCCW);
            label1.Text = LTF.AnglesFrom + ad.ajm.dne() + str1 + ad.ajm.dne() + LTF.to + ad.ajm.dne() + str2;
            singleViewportLayout1.Invalidate();
        }
        /// <summary>
        /// Turns an advanced cut into viewport faces. Each tool direction is first rescaled in
        /// place to reach z = −thickness. Then, for each segment, a quad is built between the two
        /// top points and their offset ends and split into strips. Faces are red when `selected` is
        /// true and yellow otherwise, and selected bevels also get green tool lines.
        /// </summary>
        private List<devDept.Eyeshot.Entities.Entity> CalcAdvBevel(List<PartPoly> geom, PartPoly advcut,
            Material2 mat, bool reversed, bool selected)
        {
            // Fix cut
            List<devDept.Eyeshot.Entities.Entity> fs = new List<devDept.Eyeshot.Entities.Entity>();
            foreach (PartPoint pp in advcut)
            {
                double ht = -1;
                if (Math.Abs(pp.ToolDir.z) > 0.0001)
                {
                    // Scaling by −thickness / z makes the z component exactly −thickness: for
                    // thickness 10 and direction (0.5, 0, −0.866) the result is about (5.77, 0,
                    // −10). Nearly horizontal directions (|z| ≤ 0.0001) are only reversed.
                    ht = -mat.Thickness / pp.ToolDir.z;
                }
                pp.ToolDir *= ht;
            }
            for (int i = 0; i < advcut.NodeCount - 1; i++)
            {
                Point3d t1 = new Point3d(advcut[i].x, advcut[i].y, 0);
                Point3d t2 = new Point3d(advcut[i + 1].x, advcut[i + 1].y, 0);
                if(selected)
                {
                    // Draws the tool line at node 0 for the first segment and at node i+1 for
                    // every later segment.
                    Point3d pt1 = t1, pt2 = t1 + advcut[i].ToolDir;
                    if (i > 0)
                    {
                        pt1 = t2;
                        pt2 = t2 + advcut[i + 1].ToolDir;
                    }
                    devDept.Eyeshot.Entities.Line ln
                        = new devDept.Eyeshot.Entities.Line(pt1.x, pt1.y, pt1.z,
                        pt2.x, pt2.y, pt2.z);
                    ln.Color = Color.Green;
                    ln.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    fs.Add(ln);
                }
                Quad3d Q = new Quad3d(
                    t1, t2, t2 + advcut[i + 1].ToolDir, t1 + advcut[i].ToolDir);
                foreach (Quad3d qq in SplitBentQuad(Q))
                {
                    devDept.Eyeshot.Entities.Quad qdd = new devDept.Eyeshot.Entities.Quad(
                    qq.Point(0).x, qq.Point(0).y, qq.Point(0).z,
                    qq.Point(1).x, qq.Point(1).y, qq.Point(1).z,
                    qq.Point(2).x, qq.Point(2).y, qq.Point(2).z,
                    qq.Point(3).x, qq.Point(3).y, qq.Point(3).z);
                    // A strip whose first two corners coincide has its normal flipped before the
                    // quad is wrapped in MyQuad.
                    if (qq.Point(0).Distance(qq.Point(1)) < 1e-6)
                    {
                        qdd.FlipNormal();
                    }
                    qdd = new MyQuad(qdd);
                    qdd.Color = selected ? Color.Red : Color.Yellow;
                    qdd.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    fs.Add(qdd);
                }
            }
            return fs;
        }
        /// <summary>
        /// Splits a twisted quad into thinner strips so each is closer to planar. n is the XY
        /// distance between corner 1 and corner 0 + (corner 3 − corner 2), divided by 10 and
        /// truncated. The strips step along the top edge (0→1) and the bottom edge (3→2) in
        /// parameter steps of 1/n. When n is 0 the quad is returned unchanged.
        /// </summary>
        private List<Quad3d> SplitBentQuad(Quad3d qsplit)
        {
            List<Quad3d> qs = new List<Quad3d>();
            Line3d li1 = new Line3d(qsplit.Point(0), qsplit.Point(1));
            Line3d li2 = new Line3d(qsplit.Point(3), qsplit.Point(2));
            Vector3d vc1 = qsplit.Point(3) - qsplit.Point(2);
            Point3d tp = li1.Start + vc1;
            // Example: with equal tool offsets at both ends and a 25-long top edge the distance is
            // 50, so n = 5 strips of parameter width 0.2.
            int n = (int)((new Point2d(tp.x, 
                tp.y)).Distance(new Point2d(li1.End.x, li1.End.y)) / 10);
            double step = 1.0 / n;
            if (n <= 0)
            {
                qs.Add(qsplit);
                return qs;
            }
            for (int i = 0; i < n; i++)
            {
                double par = i * step;
                Quad3d q = new Quad3d(li1.Eval(par), li1.Eval(par + step),
                    li2.Eval(par + step), li2.Eval(par));
                qs.Add(q);
            }
            return qs;
        }
        /// <summary>
        /// Widens the given range with the angle between each node's tool direction and −Z. It does
        /// not reset the range, so callers pass starting sentinels.
        /// </summary>
        private void GetMinMaxAngle(PartPoly pp, ref double mina, ref double maxa)
        {
            for (int i = 0; i < pp.NodeCount; i++)
            {
                double ang = pp[i].ToolDir.Angle(Vector3d.NegZAxis);
                if (ang < mina)
                {
                    mina = ang;
                }
                if (ang > maxa)
                {
                    maxa = ang;
                }
            }
        }
        /// <summary>
        /// Makes sure the part copy exists, then opens the connection editor for the selected
        /// advanced bevel and refreshes the preview; an invalid selection does nothing.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            ReplaceEntity();
            int n = listBox1.SelectedIndex;
            PartDef p = (part.Data as EntityPart).Part.Part;
            if (n < 0 || n >= p.Advanced.Count)
            {
                return;
            }
            Connect3d(n, p);
            ViewAdvanced();

        }
        /// <summary>
        /// On the first edit, records the original definition, builds a deep copy and swaps it into
        /// the drawing. Later calls do nothing, so every edit in the session goes to that one copy.
        /// </summary>
        private void ReplaceEntity()
        {
            if (!replaced)
            {
                orgpartdef = (part.Data as EntityPart).Part.Part;
                
                newpart = FullCopyPart(part);
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, part, newpart);
                replaced = true;
            }
        }
        /// <summary>
        /// Builds an EntityPart with its own PartInstance and its own PartDef, and points the
        /// copied operations at the new definition. Operations of every other entity that shared
        /// the old definition are also pointed at it, while those entities keep referencing the old
        /// definition until ReplaceParts runs.
        /// </summary>
        private EntityPart FullCopyPart(LinkListNode<DALVEREX.DORROTRA.Entity> workpart)
        {
            EntityPart prt = workpart.Data as EntityPart;
            EntityPart newpart = new EntityPart(prt);
            newpart.Part = new PartInstance(prt.Part, true);
            newpart.Part.Part = new PartDef(prt.Part.Part);
            foreach(PrepBase o in newpart.Part.Operations)
            {
                o.Part = newpart.Part.Part;
            }
            CoreAPI.TraverseEntities((e) =>
            {
                EntityPart o = e.Data as EntityPart;
                if (o != null && e != workpart && o.Part.Part == prt.Part.Part)
                {
                    foreach(PrepBase pp in o.Part.Operations)
                    {
                        pp.Part = newpart.Part.Part;
                    }
                }
            });
            return newpart;
        }
        /// <summary>
        /// Passes the selected bevel's top and bottom polylines, a region of all part contours, the
        /// thickness and the bevel's connection list to BevelConnectForm.
        /// </summary>
        private void Connect3d(int idx, PartDef pd)
        {
            AdvancedBevel adv = pd.Advanced[idx];
            PartPoly top = adv.Top(pd.Geometry[adv.top]);
            PartPoly bot = adv.Bot(pd.OtherObjects[adv.bot]);

            
            
            Region2d rg = new Region2d();
            foreach (PartPoly p in pd.Geometry)
            {
                rg.Add(p.ToPoly());
            }
            BevelConnectForm.Show(rg, top.ToPoly(), bot.ToPoly(), mat.Thickness, adv.con);
        }

        /// <summary>
        /// Apply. A snapshot is taken before the chamfers change so undo returns to the earlier
        /// values. The icons and picture are then refreshed, and the preview and part data are
        /// updated through ViewBevel.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            ReplaceEntity();
            AddUndo();
            UpdateChamfer();
            UpdateStatus();
            ViewBevel();
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
        /// <summary>
        /// Snapshots a copy of every edge's chamfer, keyed by its tree node, pushes it on the undo
        /// stack and enables the undo button. Copying means later edits to an edge do not change
        /// the snapshot.
        /// </summary>
        private void AddUndo()
        {
            Dictionary<TreeNode, ChamferInfo> ch
                = new Dictionary<TreeNode, ChamferInfo>();
            foreach (TreeNode node in Tree.Nodes)
            {
                if (node is EdgeNode)
                {
                    ch[node] = new ChamferInfo((node as EdgeNode).chamfer);
                }
                else if (node is ContourNode)
                {
                    foreach (TreeNode n in node.Nodes)
                    {
                        ch[n] = new ChamferInfo((n as EdgeNode).chamfer);
                    }
                }
            }
            undo.Add(ch);
            button3.Enabled = true;
        }
        /// <summary>
        /// Rebuilds the edge-bevel preview. Chamfers are written into the part first so the
        /// generated model matches the tree. The 3D model is generated only when checkBox1 is
        /// ticked; otherwise the viewport stays empty.
        /// </summary>
        private void ViewBevel()
        {

            TransferChamferInfo();
            EntityPart p = part.Data as EntityPart;
            if (p == null) return;
            List<PartPoly> geom = p.Part.Part.Geometry;
            Cursor = Cursors.WaitCursor;
            ents_bev.Clear();
            singleViewportLayout1.Entities.Clear();
            bevdict.Clear();
            if (checkBox1.Checked)
            {
                BevelModelGenerator3.BevelModelEye(geom,
                    mat.Thickness, ents_bev, bevdict, true);
            }
            foreach (devDept.Eyeshot.Entities.Entity e in ents_bev)
            {
                singleViewportLayout1.Entities.Add(e);
            }
            singleViewportLayout1.Invalidate();
            // Nudges the width up and back and pumps messages so the viewport repaints before the
            // cursor is restored.
            Width++;
            Width--;
            Application.DoEvents();
            Cursor = Cursors.Default;

            // bevdict was just rebuilt, so the tree selection is applied again to colour the new
            // entities.
            Tree_AfterSelect(null, null);
        }
        /// <summary>
        /// Pops the latest snapshot, restores each edge's chamfer by its node key and recomputes
        /// the icons, with each contour taking its first edge's icon. The inputs and preview are
        /// then refreshed, and the button is disabled once the stack is empty.
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            if (undo.Count <= 0) return;
            Dictionary<TreeNode, ChamferInfo> ch = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);

            foreach (TreeNode node in Tree.Nodes)
            {
                if (node is EdgeNode)
                {
                    (node as EdgeNode).chamfer = ch[node];
                    node.ImageIndex = (int)GetBevelType((node as
                        EdgeNode).chamfer, mat.Thickness);
                }
                else if (node is ContourNode)
                {
                    foreach (TreeNode n in node.Nodes)
                    {
                        (n as EdgeNode).chamfer = ch[n];
                        n.ImageIndex = (int)GetBevelType((n as
                            EdgeNode).chamfer, mat.Thickness);
                    }
                    node.ImageIndex = node.Nodes[0].ImageIndex;
                }
            }
            UpdateStatus();
            ViewBevel();
            button3.Enabled = undo.Count > 0;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
        /// <summary>
        /// The index maps straight onto BevelType, which is why the item order in the constructor
        /// matters.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            selected = (BevelType)comboBox1.SelectedIndex;
            UpdateStatus();
        }
        /// <summary>
        /// Loads the selected node's chamfer into the inputs, the same as double-clicking the tree.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            SelectNode();
        }

        /// <summary>
        /// In list mode, clicking the picture steps to the next type and wraps around: from index 6
        /// of 7 items it returns to 0.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (radioButton3.Checked)
            {
                comboBox1.SelectedIndex = (comboBox1.SelectedIndex + 1) % comboBox1.Items.Count;
            }
        }

        /// <summary>
        /// Bottom colour of the viewport background gradient, taken from the system variables.
        /// Without a gradient it equals TopColor.
        /// </summary>
        public Color BotColor
        {
            get
            {
                if (CoreAPI.SystemVariables.GradientBackground)
                {
                    return ColorUtil.DORROTRAIntToColor(
                        -CoreAPI.SystemVariables.RGBGradientBottom);
                }
                return TopColor;
            }
        }
        /// <summary>
        /// The stored value is negated before it is converted.
        /// </summary>
        public Color TopColor
        {
            get
            {
                return ColorUtil.DORROTRAIntToColor(
                    -CoreAPI.SystemVariables.RGBGradientTop);
            }
        }

        /// <summary>
        /// Resets all preview faces to yellow and then marks the faces of the selected edges or
        /// contours red. Clone is enabled only when exactly one contour is selected. The arguments
        /// are not read, so ViewBevel can call this with nulls.
        /// </summary>
        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            ClearSelection();
            List<TreeNode> nodes = Tree.SelectedNodes;
            if(nodes.Count == 1 && nodes[0] is ContourNode)
            {
                Clone.Enabled = true;
            }
            else
            {
                Clone.Enabled = false;
            }
            foreach (TreeNode node in nodes)
            {
                if (node is EdgeNode)
                {
                    Select((node as EdgeNode).contour, (node as EdgeNode).idx);
                }
                else if (node is ContourNode)
                {
                    PartPoly pp = (node as ContourNode).pl;
                    for (int i = 0; i < pp.EdgeCount; i++)
                    {
                        Select((node as ContourNode).idx, i);
                    }
                }
            }
            singleViewportLayout1.Invalidate();

        }
        /// <summary>
        /// Colours the preview entities of one contour edge; keys missing from bevdict are ignored,
        /// for example when the 3D preview is off.
        /// </summary>
        private void Select(int cntr, int edge)
        {
            if (bevdict.ContainsKey(cntr))
            {
                var d = bevdict[cntr];
                if(d.ContainsKey(edge))
                {
                    foreach(devDept.Eyeshot.Entities.Entity f in d[edge])
                    {
                        f.Color = Color.Red;
                    }
                }
            }
        }
        /// <summary>
        /// Sets every preview entity in bevdict back to yellow.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var d in bevdict)
            {
                foreach (var edg in d.Value)
                {
                    foreach (var f in edg.Value)
                    {
                        f.Color = Color.Yellow;
                    }
                }
            }
        }

        private void Tree_DoubleClick(object sender, EventArgs e)
        {
            SelectNode();
        }

        /// <summary>
        /// Makes sure the part copy exists, recomputes the selected bevel's connections
        /// automatically and redraws.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            ReplaceEntity();
            int n = listBox1.SelectedIndex;
            PartDef p = (part.Data as EntityPart).Part.Part;
            if (n < 0 || n >= p.Advanced.Count)
            {
                return;
            }
            ConnectAuto2(n, p);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            ViewAdvanced();
        }
        /// <summary>
        /// Replaces the bevel's connections with the end pairs (0,0) and (1,1), plus pairs found at
        /// the top polyline's interior corners. Matches are searched only within tan 60° ×
        /// thickness, which is about 17.32 for thickness 10.
        /// </summary>
        private void ConnectAuto2(int idx, PartDef pd)
        {
            AdvancedBevel adv = pd.Advanced[idx];
            Poly2d top = adv.Top(pd.Geometry[adv.top]).ToPoly();
            Poly2d bot = adv.Bot(pd.OtherObjects[adv.bot]).ToPoly();
            top.Clean();
            bot.Clean();
            
            
            adv.con.Clear();
            adv.con.Add(new Pair<double, double>(0.0, 0.0));
            adv.con.Add(new Pair<double, double>(1.0, 1.0));
            double maxl = Math.Tan(Math.PI / 3) * mat.Thickness;
            for (int i = 1; i < top.NodeCount - 1; i++)
            {
                Connect(top, i, bot, adv.tl<0, adv.con, maxl);
            }
            
            
            // Sorts by top parameter, then by bottom parameter when the top parameters are equal
            // within Calc.Equals.
            adv.con.Sort((a, b) =>
            {
                if (Calc.Equals(a.First, b.First))
                {
                    return a.Second.CompareTo(b.Second);
                }
                return a.First.CompareTo(b.First);
            });
        }
        /// <summary>
        /// Classifies top node i as an inside (0), outside (1) or tangent (2) corner and returns if
        /// it is none of these. It then looks for the nearest interior bottom corners, where inside
        /// never pairs with outside but tangent pairs with either. Pairs whose parameters differ by
        /// more than 0.2 are dropped, so 0.30/0.45 is kept and 0.30/0.55 is not.
        /// </summary>
        private void Connect(Poly2d top, int i, Poly2d bot, bool reversed, 
            List<Pair<double, double>> con, double maxl)
        {
            int cns;
            if (IsInsideCorner(top, i, reversed))
            {
                cns = 0;
            }
            else if (IsOutsideCorner(top, i, reversed))
            {
                cns = 1;
            }
            else if (IsTangentCorner(top, i, reversed))
            {
                cns = 2;
            }
            else { return; }


            double rad = 0.2;
            double mind = double.MaxValue;
            List<int> idxs = new List<int>();
            for(int j=1; j<bot.NodeCount-1; j++)
            {
                int cno;
                if (IsInsideCorner(bot, j, reversed))
                {
                    if (cns == 1) continue;
                    cno = 0;
                }
                else if (IsOutsideCorner(bot, j, reversed))
                {
                    if (cns == 0) continue;
                    cno = 1;
                }
                else if (IsTangentCorner(bot, j, reversed))
                {
                    cno = 2;
                }
                else { continue; }

                double dist = top[i].Distance(bot[j]);
                if (dist > maxl) continue;
                // A candidate within 0.1 of the current best distance is added alongside it if
                // either corner is tangent. A strictly closer candidate replaces the whole list.
                if (Calc.Equals(dist, mind, 0.1))
                {
                    if (cns == 2 || cno == 2)
                    {
                        idxs.Add(j);
                        continue;
                    }
                }
                if (dist < mind)
                {
                    idxs.Clear();
                    mind = dist;
                    idxs.Add(j);
                }
            }
            foreach(int j in idxs)
            {
                double a = top.Param(top[i]);
                double b = bot.Param(bot[j]);
                if (Math.Max(a, b) - Math.Min(a, b) > rad) continue;
                con.Add(new Pair<double, double>(a,b));
            }
        }
        /// <summary>
        /// Measures the turn at a node from the reversed incoming tangent to the outgoing tangent.
        /// The direction is counter-clockwise, or clockwise when reversed. A straight join gives π,
        /// so only values above π + 30° count: a 45° turn giving 225° passes, a 20° turn giving
        /// 200° does not.
        /// </summary>
        private bool IsInsideCorner(Poly2d pl, int pos, bool reversed)
        {
            double ang1 = Math.PI / 6;
            Arc2d l = pl.Arc(pos - 1);
            Arc2d r = pl.Arc(pos);
            double lang = l.EndTangent + Math.PI;
            double rang = r.StartTangent;
            if (Calc.AngularDifferance(lang, rang, reversed ?
                Direction.Clockwise : Direction.CounterClockwise) > ang1 + Math.PI) return true;
            return false;
        }
        /// <summary>
        /// Same test as IsInsideCorner with the rotation sense swapped, so it detects turns the
        /// other way.
        /// </summary>
        private bool IsOutsideCorner(Poly2d pl, int pos, bool reversed)
        {
            double ang1 = Math.PI / 6;
            Arc2d l = pl.Arc(pos - 1);
            Arc2d r = pl.Arc(pos);
            double lang = l.EndTangent + Math.PI;
            double rang = r.StartTangent;
            if (Calc.AngularDifferance(lang, rang, reversed ?
                Direction.CounterClockwise : Direction.Clockwise) > ang1 + Math.PI) return true;
            return false;
        }
        /// <summary>
        /// Only a join between one line and one arc qualifies. It counts as tangent when the
        /// measured angle is below π + 1°, which includes a smooth join at exactly π.
        /// </summary>
        private bool IsTangentCorner(Poly2d pl, int pos, bool reversed)
        {
            double ang1 = Math.PI / 180;
            Arc2d l = pl.Arc(pos - 1);
            Arc2d r = pl.Arc(pos);
            if(l.Linear && r.Linear)
            {
                return false;
            }
            if (!l.Linear && !r.Linear)
            {
                return false;
            }
            double lang = l.EndTangent + Math.PI;
            double rang = r.StartTangent;
            if (Calc.AngularDifferance(lang, rang, reversed ?
                Direction.Clockwise : Direction.CounterClockwise) < ang1 + Math.PI) return true;
            return false;
        }

        private void button9_Click(object sender, EventArgs e)
        {
            Tree.ExpandAll();
        }

        private void button10_Click(object sender, EventArgs e)
        {
            Tree.CollapseAll();
        }

        /// <summary>
        /// Steps the selected bevel's `bl` value. Exactly 1 and −1 swap with each other, other
        /// positive values drop by 1 (3 → 2), and zero or other negative values rise by 1 (−2.5 →
        /// −1.5). The preview is then redrawn.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            ReplaceEntity();
            int n = listBox1.SelectedIndex;
            PartDef p = (part.Data as EntityPart).Part.Part;
            if (n < 0 || n >= p.Advanced.Count)
            {
                return;
            }
            AdvancedBevel adv = p.Advanced[n];
            if(adv.bl == 1.0)
            {
                adv.bl = -1.0;
            }
            else if(adv.bl == -1.0)
            {
                adv.bl = 1.0;
            }
            else if(adv.bl > 0)
            {
                adv.bl = adv.bl - 1;
            }
            else
            {
                adv.bl = adv.bl + 1;
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            ViewAdvanced();
        }

        /// <summary>
        /// Saves the type and A–D inputs, makes sure the part copy exists and takes an undo
        /// snapshot. It then records the selected contour's index, sets the clone flag and hides
        /// the form. It relies on Tree_AfterSelect enabling this button only for a single selected
        /// contour.
        /// </summary>
        private void Clone_Click(object sender, EventArgs e)
        {
            using (UserConfig uc = new UserConfig(ad.ajm.hxn(), false, false))
            {
                uc[ad.ajm.hxp()] = comboBox1.SelectedIndex;
                uc[ad.ajm.eeb()] = A.Value;
                uc[ad.ajm.fgm()] = B.Value;
                uc[ad.ajm.fgc()] = C.Value;
                uc[ad.ajm.fgn()] = D.Value;
            }
            ReplaceEntity();
            AddUndo();
            TreeNode node = Tree.SelectedNode;
            ContourNode pt = node as ContourNode;
            cloneidx = pt.idx;
            clone = true;
            Visible = false;
        }

        /// <summary>
        /// After editing, repoints every other entity that still references the original definition
        /// at the edited definition, keeping each entity's matrix. It does nothing unless
        /// ReplaceEntity made a copy.
        /// </summary>
        internal void ReplaceParts()
        {
            if (!replaced)
            {
                return;
            }
            if (orgpartdef == null) return;
            // Find all parts in the drawing that references orgpartdef
            List<LinkListNode<DALVEREX.DORROTRA.Entity>> partstoreplace
                = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
            CoreAPI.TraverseEntities((e) =>
            {
                EntityPart p = e.Data as EntityPart;
                if (p != null && e != part && p.Part.Part == orgpartdef)
                {
                    partstoreplace.Add(e);
                }


            });

            // Replace them
            Dictionary<PartInstance, PartInstance> piCons
                = new Dictionary<PartInstance, PartInstance>();
            PartDef npd = (part.Data as EntityPart).Part.Part;
            foreach (LinkListNode<DALVEREX.DORROTRA.Entity> llen in partstoreplace)
            {
                EntityPart p = llen.Data as EntityPart;

                PartInstance pinew;
                if (!piCons.TryGetValue(p.Part, out pinew))
                {
                    pinew = new PartInstance(p.Part, true);
                    pinew.Part = npd;
                    piCons[p.Part] = pinew;
                }
                EntityPart newpart = new EntityPart(pinew, p.Matrix);
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, llen, newpart);
            }
        }

        /// <summary>
        /// Owner-draws list items with the highlight text brush for the selected item, and draws no
        /// text for a negative index.
        /// </summary>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Brush b = SystemBrushes.ControlText;
            Font f = e.Font;

            if ((e.State & DrawItemState.Selected) > 0)
            {
                b = SystemBrushes.HighlightText;
            }
            if(e.Index >= 0)
            {
                e.Graphics.DrawString(listBox1.Items[e.Index].ToString(), f, b, e.Bounds);
            }
        }

        /// <summary>
        /// The uniform angle inputs are enabled only while radioButton2 is checked. This handler
        /// runs for either button because they share a group.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            uniEdit1.Enabled = uniEdit2.Enabled = radioButton2.Checked;
        }

        /// <summary>
        /// List mode takes the type from the combo box; directional mode forces Directional. Either
        /// way UpdateStatus refreshes the inputs.
        /// </summary>
        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            comboBox1.Enabled = radioButton3.Checked;
            if(radioButton3.Checked)
            {
                selected = (BevelType)comboBox1.SelectedIndex;
            }
            else
            {
                selected = BevelType.Directional;
            }
            UpdateStatus();
        }

        /// <summary>
        /// Rebuilds the preview for the active tab so the checkbox takes effect at once, then zooms
        /// to fit.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if(tabControl1.SelectedTab == tabPage2)
            {
                ViewAdvanced();
            }
            else
            {
                ViewBevel();
            }
            singleViewportLayout1.ZoomFit();
        }

        /// <summary>
        /// Raises A to 0.01 when it is below that, whatever the selected type.
        /// </summary>
        private void A_Validated(object sender, EventArgs e)
        {
            if(A.Value < 0.01)
            {
                A.Value = 0.01;
            }
        }

        /// <summary>
        /// In directional mode C is a direction and is left as entered; otherwise it is raised to
        /// at least 0.01.
        /// </summary>
        private void C_Validated(object sender, EventArgs e)
        {
            if(radioButton4.Checked)
            {
                return;
            }
            if (C.Value < 0.01)
            {
                C.Value = 0.01;
            }
        }
    }
}
