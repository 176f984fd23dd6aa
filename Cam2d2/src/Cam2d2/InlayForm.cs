/*
 * Lets the user give textures (solid colours or images) to the hatch entities of a set of inlay
 * parts, then lays those parts out in the drawing as nest part definitions grouped by texture.
 * UpdateParts rebuilds iparts from ip and texdict: for each texture and each InlayPart, one Part
 * collects the indices of that part's entities mapped to that texture, and the list box shows
 * these Parts sorted by area. Every handler that changes a texture writes both the hatch's Texture
 * and texdict, then calls UpdateParts so the list, names and selection follow. The form reports
 * its outcome through Action, and col for a picked texture, and hides itself instead of closing.
 * button1_Click builds PartDefs, places EntityParts in rows to the right of bb, moves the source
 * entities into a new block inserted at bb, and shifts the labelled copies up by 1.1 times bb's
 * height. Two report paths total length and area per texture and per Part.
 */
using DORROTRA.Report2;
namespace Cam2d2
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using DALVEREX.DORROTRA.CAD;
    using NestCNSMelbelia;
    using Turtle;
    using Report3 = DALVEREX.DORROTRA.Report3;

    public class InlayForm : Form
    {
        private Material2 mat;
        private Machine2 mac;
        /// <summary>
        /// Outcome read by the caller after the form hides: 0 while open, 1 when button5 picks a
        /// texture into col, 2 after the layout or TestClose, 4 from button12, 5 after a confirmed
        /// cancel. FormClosing asks for confirmation only while it is still 0.
        /// </summary>
        public int Action = 0;
        /// <summary>
        /// Inlay parts given by the caller; each one's ents, ids and mirrored lists are indexed by
        /// the same entity position, and its part region is shared by all its entities.
        /// </summary>
        List<InlayPart> ip;
        /// <summary>
        /// Regions reached through InlayPart.ids; Highlight treats poly 0 of each as the outer
        /// contour and the rest as holes, and AddText places labels inside them.
        /// </summary>
        List<Region2d> parts;
        /// <summary>
        /// Extents of the source geometry; layout rows start to its right, the new block is
        /// inserted at its lower-left corner, and copies are shifted up by 1.1 times its height.
        /// </summary>
        Extents2d bb;
        /// <summary>
        /// Texture chosen by button5, set only together with Action = 1.
        /// </summary>
        public InlayTexture col;
        /// <summary>
        /// Node of the first entity in the selected Part; UpdateParts uses it to reselect the Part
        /// that still holds this entity after the list is rebuilt.
        /// </summary>
        public LinkListNode<Entity> selected;
        /// <summary>
        /// Rebuilt by UpdateParts; its index is the listBox1 item index, so every handler that
        /// reads listBox1.SelectedIndex indexes this list.
        /// </summary>
        List<InlayForm.Part> iparts = new List<InlayForm.Part>();
        /// <summary>
        /// Shared list from the caller; its index must match listView1 items and LargeImageList
        /// images, because listView1_DrawItem and the double-click handler index all of them by one
        /// item index. Entry 0 cannot be removed by button16.
        /// </summary>
        List<InlayTexture> textures;
        /// <summary>
        /// Maps every entity node to its texture; UpdateParts reads it for each entity of ip, so a
        /// missing key throws KeyNotFoundException there.
        /// </summary>
        Dictionary<LinkListNode<Entity>, InlayTexture> texdict;
        /// <summary>
        /// Optional selection set from the caller; when null or empty the layout adds region copies
        /// of the source entities instead of shifting these entities.
        /// </summary>
        List<LinkListNode<Entity>> ss;
        /// <summary>
        /// True from button17 until the next mouse down on the form or a close attempt; while set,
        /// mouse moves preview the screen colour in panel5.
        /// </summary>
        bool Pipette = false;

        private IContainer components = null;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox checkBox1;
        private UniEdit TextHeight;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.Button button12;
        private System.Windows.Forms.Button button13;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Button button14;
        private System.Windows.Forms.Button button15;
        private System.Windows.Forms.Button button16;
        private UniEdit RoundCornersDimeter;
        private System.Windows.Forms.Button button17;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.CheckBox ShowBorder;

        public InlayForm(List<InlayPart> ip, List<Region2d> parts, Extents2d bb, List<InlayTexture> textures, Dictionary<LinkListNode<Entity>, InlayTexture> texdict, List<LinkListNode<Entity>> ss)
        {
            // The lists and the dictionary are stored by reference, so textures added and
            // reassignments made in this form are seen by the caller.
            InitializeComponent();
            Translator.TranslateForm(this);
            this.ip = ip;
            this.parts = parts;
            this.bb = bb;
            this.textures = textures;
            this.texdict = texdict;
            this.ss = ss;
        }

        void InlayForm_Shown(object sender, EventArgs e)
        {
            // mac must be loaded here before its ToolDiameter seeds the corner diameter below.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            LoadListView(textures);
            using (UserConfig ucfg = new UserConfig(cm.AM, false))
            {
                // Text height falls back to 3.5 and both check boxes to true when the config has
                // no value.
                TextHeight.Value = ucfg.Real(cm.oE, 3.5);
                checkBox1.Checked = ucfg.Bool(cm.Um, true);
                checkBox2.Checked = ucfg.Bool(cm.Nt, true);
            }
            RoundCornersDimeter.Enabled = checkBox1.Checked;
            RoundCornersDimeter.Value = mac.ToolDiameter;
            // Builds iparts and the list box; this needs the list view loaded first only for the
            // texture selection that follows.
            UpdateParts();
            
            if (listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
                listView1.EnsureVisible(listView1.Items[0].Index);
            }
        }

        void LoadListView(List<InlayTexture> textures)
        {
            typeof(Control).GetProperty(cm.pro, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(listView1, true, null);
            // create a new image list. this is used for the large icons
            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(64, 64);
            listView1.LargeImageList = imageList;
            // ensure is false so loading does not scroll; each AddTexture selects its item, and
            // with MultiSelect off the last one stays selected until Shown selects item 0.
            foreach (InlayTexture t in textures)
            {
                AddTexture(t, false);
            }
        }

        /// <summary>
        /// Adds one 64x64 swatch and one list item per texture; the item's image index is the image
        /// just added (Count - 1), which keeps textures, items and images aligned as long as they
        /// are appended together.
        /// </summary>
        private void AddTexture(InlayTexture t, bool ensure = true)
        {
            ImageList imageList = listView1.LargeImageList;
            // A transparent texture gets a plain white swatch instead of a brush fill.
            if (t.tex.IsTransparent)
            {
                Bitmap img = new Bitmap(64, 64, PixelFormat.Format32bppRgb);
                using (Graphics imgGfx = Graphics.FromImage(img))
                {
                    imgGfx.FillRectangle(Brushes.White, 0, 0, 64, 64);
                }
                imageList.Images.Add(img);
            }
            else
            {
                using (Brush b = CreateBrushFromTexture(t.tex))
                {
                    Bitmap img = new Bitmap(64, 64, PixelFormat.Format32bppRgb);

                    using (Graphics imgGfx = Graphics.FromImage(img))
                    {
                        imgGfx.FillRectangle(b, 0, 0, 64, 64);
                    }
                    imageList.Images.Add(img);
                }
            }
            // Selecting the new item makes a texture just added by a button the current choice for
            // button5 and button16.
            var item = listView1.Items.Add(t.name, imageList.Images.Count - 1);
            item.Selected = true;
            if (ensure)
                listView1.EnsureVisible(item.Index);
        }

        /// <summary>
        /// Draws the selected Part's entities over the view in three passes: outer contours (poly
        /// 0) with a width-2 pen, then holes (polys 1 and up) with a second width-2 pen, then every
        /// contour with a width-1 pen on top. Returns at once while the form is hidden or no Part
        /// is selected.
        /// </summary>
        public void Highlight(RedrawEventArgs e)
        {
            if (!this.Visible)
                return;
            int pos = listBox1.SelectedIndex;
            if (pos < 0)
                return;
            e.Drawer.SetPen(false, 2, 0x00ff0000, false);
            foreach (int id in iparts[pos].ids)
            {
                // id indexes parent.ents; parent.ids[id] maps that entity to its region in parts.
                int idp = iparts[pos].parent.ids[id];
                foreach (Arc2d a in parts[idp][0])
                {
                    e.Drawer.DrawWorldArc(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
                }
            }

            e.Drawer.SetPen(false, 2, 0x002222ff, false);
            foreach (int id in iparts[pos].ids)
            {
                int idp = iparts[pos].parent.ids[id];
                for (int i = 1; i < parts[idp].Count; ++i)
                {
                    foreach (Arc2d a in parts[idp][i])
                    {
                        e.Drawer.DrawWorldArc(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
                    }
                }
            }

            e.Drawer.SetPen(true, 1, 0x00ffffff, false);
            foreach (int id in iparts[pos].ids)
            {
                int idp = iparts[pos].parent.ids[id];
                foreach (Poly2d poly in parts[idp])
                {
                    foreach (Arc2d a in poly)
                    {
                        e.Drawer.DrawWorldArc(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
                    }
                }
            }
        }

        void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox1Changed();
        }

        private void ListBox1Changed()
        {
            // Triggers a redraw before the selection is read, then updates the area label;
            // selected becomes the first entity of the chosen Part or null when nothing is
            // selected.
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            UpdateImage();
            int pos = listBox1.SelectedIndex;
            selected = null;
            if (pos < 0)
                return;
            selected = iparts[pos].parent.ents[iparts[pos].ids[0]];
        }

        /// <summary>
        /// Only the area label changes; the Part's shared region area picks the unit: above 10000
        /// it shows square metres (metric) or square feet, otherwise square millimetres or square
        /// inches. For example an area of 25000 in a metric drawing is shown in square metres, 800
        /// in square millimetres.
        /// </summary>
        private void UpdateImage()
        {
            int pos = listBox1.SelectedIndex;
            if (pos < 0)
                return;
            ImageDumper2 dumper = new ImageDumper2();
            Color bkColor = Color.Black;
            List<Entity> ents = new List<Entity>();
            ents.Add(iparts[pos].parent.ents[iparts[pos].ids[0]].Data);
            double area = iparts[pos].parent.part.Area;
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric)
            {
                if (area > 10000)
                {
                    label1.Text = LTF.Area + cm.nd + Format.AreaToString(CoreAPI.CurrentDrawing, area, 3, true, true, UnitType.SquareMeter);
                }
                else
                {
                    label1.Text = LTF.Area + cm.nd + Format.AreaToString(CoreAPI.CurrentDrawing, area, 3, true, true, UnitType.SquareMillimeter);
                }
            }
            else
            {
                if (area > 10000)
                {
                    label1.Text = LTF.Area + cm.nd + Format.AreaToString(CoreAPI.CurrentDrawing, area, 3, true, true, UnitType.SquareFoot);
                }
                else
                {
                    label1.Text = LTF.Area + cm.nd + Format.AreaToString(CoreAPI.CurrentDrawing, area, 3, true, true, UnitType.SquareInch);
                }
            }
        }

        /// <summary>
        /// Owner-drawn row: a 14-pixel swatch at the left, the Part name 16 pixels in, and the
        /// number of entities in the Part 50 pixels from the right edge. A transparent texture gets
        /// only the black outline, with no fill.
        /// </summary>
        void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            int pos = e.Index;
            if (pos < 0)
                return;
            using (Brush b = CreateBrushFromTexture(iparts[pos].tex.tex))
            {
                if (!iparts[pos].tex.tex.IsTransparent)
                    e.Graphics.FillRectangle(b, new Rectangle(e.Bounds.Location.X + 1, e.Bounds.Location.Y + 1, 14, e.Bounds.Height - 2));
                e.Graphics.DrawRectangle(Pens.Black, e.Bounds.Location.X + 1, e.Bounds.Location.Y + 1, 14, e.Bounds.Height - 2);
                Point loc = new Point(e.Bounds.Location.X, e.Bounds.Location.Y);
                loc.X += 16;
                using (Brush gtextBrush = new SolidBrush(e.ForeColor))
                {
                    string text = iparts[pos].Name;
                    e.Graphics.DrawString(text, Font, gtextBrush, loc);

                    text = iparts[pos].ids.Count.ToString();
                    loc.X = e.Bounds.Right - 50;
                    e.Graphics.DrawString(text, Font, gtextBrush, loc);
                }
            }
        }

        /// <summary>
        /// Returns the first selected texture to the caller through col and Action 1.
        /// </summary>
        void button5_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count <= 0)
                return;
            int pos = listView1.SelectedIndices[0];
            if (pos < 0)
                return;

            col = textures[pos];
            Action = 1;
            this.Visible = false;
        }

        void button2_Click(object sender, EventArgs e)
        {
            // Answering No resets DialogResult to None, which keeps the form open although button2
            // is the cancel button with DialogResult Cancel.
            if (MessageBox.Show(this, LTF.AreYouSure, LTF.Cancel, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                DialogResult = DialogResult.None;
                return;
            }
            Action = 5;
            this.Visible = false;
        }
        /// <summary>
        /// Rotates two copies of reg, one by minus the angle from Calc.AlignMER and one a quarter
        /// turn further, and returns the copy with the smaller height; reg itself is not changed.
        /// For example, if the first copy is 100 wide and 20 high and the second 20 wide and 100
        /// high, the first is returned.
        /// </summary>
        private Region2d AlignRegion(Region2d reg)
        {
            double angle = Calc.AlignMER(reg);
            Region2d reg1 = new Region2d(reg);
            Region2d reg2 = new Region2d(reg);
            reg1.Rotate(-angle);
            reg2.Rotate(-angle + Math.PI / 2);
            double h1 = reg1.Extents.Height;
            double h2 = reg2.Extents.Height;
            if (h1 < h2)
                return reg1;
            return reg2;
        }

        void button1_Click(object sender, EventArgs e)
        {
            // Fails without changing Action when material and machine are not available, leaving
            // the form open.
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;
            Action = 2;
            // Settings are saved before the layout, so they are kept even though the form then
            // only hides.
            SaveSettings();
            // Filled by RoundCorners with one rounded region per entity Data of every Part, so the
            // lookups below cannot miss once it has any entries.
            Dictionary<Entity, Region2d> rounded = new Dictionary<Entity, Region2d>();
            if (checkBox1.Checked)
                RoundCorners(rounded, RoundCornersDimeter.Value);

            // One step per Part plus one, so the per-Part increments in each branch stay within
            // Maximum.
            progressBar1.Maximum = iparts.Count + 1;
            Dictionary<InlayTexture, List<EntityPart>> tparts = new Dictionary<InlayTexture, List<EntityPart>>();
            List<PartDef> defs = new List<PartDef>();
            List<EntityText> texts = new List<EntityText>();
            // With Control held, each entity becomes its own nest part and keeps a matrix back to
            // its drawing position. The layout loop uses the same Control state and leaves these
            // parts in place.
            bool controlDown = CoreAPI.IsControlDown();
            if (controlDown)
            {
                // The machine's largest tool diameter is passed to each PartDef only when corner
                // rounding is on, otherwise 0.
                double tadpostool = checkBox1.Checked ? mac.MaxToolDiameter : 0;
                foreach (Part p in iparts)
                {
                    progressBar1.Value++;
                    Application.DoEvents();
                    foreach (int id in p.ids)
                    {
                        Region2d reg = p.parent.ents[id].Data.ToRegion();
                        if (rounded.Count > 0)
                            reg = rounded[p.parent.ents[id].Data];
                        // The matrix keeps the region's original lower-left corner before the
                        // region is moved to the origin, so the EntityPart lands where the entity
                        // was.
                        Matrix2d m = Matrix2d.CreateTranslation(reg.Extents.Left, reg.Extents.Bottom);
                        reg.Translate(-reg.Extents.Left, -reg.Extents.Bottom);
                        ContourFlags flags = ContourFlags.None;
                        if (mac.DefaultTAC)
                            flags |= ContourFlags.TaperOn;
                        PartDef pd = new PartDef(reg, p.Name + cm.@is + id.ToString(), 1, tadpostool, flags);
                        defs.Add(pd);
                        EntityPart ent = new EntityPart(pd, m);
                        if (!tparts.ContainsKey(p.tex))
                            tparts[p.tex] = new List<EntityPart>();
                        tparts[p.tex].Add(ent);
                        EntityText txt = AddText(pd.Name, parts[p.parent.ids[id]], TextHeight.Value, CadColor.Foreground);
                        texts.Add(txt);
                    }
                }
            }
            else if (checkBox2.Checked)
            {
                // One PartDef per entity, named Part name + separator + entity index, each with
                // quantity 1 and an identity matrix replaced during layout.
                double tadpostool = checkBox1.Checked ? mac.MaxToolDiameter : 0;
                foreach (Part p in iparts)
                {
                    progressBar1.Value++;
                    Application.DoEvents();
                    foreach (int id in p.ids)
                    {
                        Region2d reg = p.parent.ents[id].Data.ToRegion();
                        if (rounded.Count > 0)
                            reg = rounded[p.parent.ents[id].Data];
                        reg.Translate(-reg.Extents.Left, -reg.Extents.Bottom);
                        ContourFlags flags = ContourFlags.None;
                        if (mac.DefaultTAC)
                            flags |= ContourFlags.TaperOn;
                        PartDef pd = new PartDef(reg, p.Name + cm.@is + id.ToString(), 1, tadpostool, flags);
                        defs.Add(pd);
                        EntityPart ent = new EntityPart(pd, new Matrix2d());
                        if (!tparts.ContainsKey(p.tex))
                            tparts[p.tex] = new List<EntityPart>();
                        tparts[p.tex].Add(ent);
                        EntityText txt = AddText(pd.Name, parts[p.parent.ids[id]], TextHeight.Value, CadColor.Foreground);
                        texts.Add(txt);
                    }
                }
            }
            else
            {
                foreach (Part p in iparts)
                {
                    progressBar1.Value++;
                    Application.DoEvents();
                    // Grouped mode: one PartDef for the unmirrored entities and one for the
                    // mirrored ones, both built from the Part's shared region after AlignRegion.
                    Region2d cp1 = AlignRegion(p.parent.part);
                    Region2d cp2 = new Region2d(cp1);
                    // Mirroring across the Y axis through the origin reverses the winding of every
                    // contour, so ReversePolys restores the direction the original contours had.
                    cp2.Mirror(new Point2d(0, 0), new Point2d(0, 1));
                    cp2.ReversePolys();
                    string name = p.Name;
                    int normal = 0;
                    int mirrored = 0;
                    // Counts orientations; for example mirrored flags false, true, false give
                    // normal 2 and mirrored 1, so two PartDefs with the same name and quantities 2
                    // and 1 are added.
                    foreach (int id in p.ids)
                    {
                        if (p.parent.mirrored[id])
                            mirrored++;
                        else
                            normal++;
                    }
                    if (normal > 0)
                    {
                        cp1.Translate(-cp1.Extents.Left, -cp1.Extents.Bottom);
                        double tadpostool = checkBox1.Checked ? mac.MaxToolDiameter : 0;
                        PartDef pd = new PartDef(cp1, p.Name, normal, tadpostool, (mac.DefaultTAC ? ContourFlags.TaperOn : 0));
                        defs.Add(pd);
                        EntityPart ent = new EntityPart(pd, new Matrix2d());
                        if (!tparts.ContainsKey(p.tex))
                            tparts[p.tex] = new List<EntityPart>();
                        tparts[p.tex].Add(ent);
                    }
                    if (mirrored > 0)
                    {
                        cp2.Translate(-cp2.Extents.Left, -cp2.Extents.Bottom);
                        double tadpostool = checkBox1.Checked ? mac.MaxToolDiameter : 0;
                        PartDef pd = new PartDef(cp2, name, mirrored, tadpostool, (mac.DefaultTAC ? ContourFlags.TaperOn : 0));
                        defs.Add(pd);
                        EntityPart ent = new EntityPart(pd, new Matrix2d());
                        if (!tparts.ContainsKey(p.tex))
                            tparts[p.tex] = new List<EntityPart>();
                        tparts[p.tex].Add(ent);
                    }
                    // Every entity still gets its own label with the shared Part name, placed
                    // inside its own region.
                    foreach (int id in p.ids)
                    {
                        EntityText txt = AddText(name, parts[p.parent.ids[id]], TextHeight.Value, CadColor.Foreground);
                        texts.Add(txt);
                    }
                }
            }
            progressBar1.Value = 0;
            CommandPartText.Apply(defs, TextHeight.Value, false, 40);
            // hdist is 10% of bb's width and vdist the larger of 10% of its height and three text
            // heights; for bb 500 x 200 and text height 3.5, hdist = 50 and vdist = max(20, 10.5)
            // = 20.
            double hdist = (bb.Width) * 0.1, vdist = Math.Max(bb.Height * 0.1, TextHeight.Value * 3);
            // Rows start two gaps right of bb at its bottom edge, one row per texture, stacked
            // upward.
            Point2d pt = new Point2d(bb.Right + 2 * hdist, bb.Bottom);
            foreach (InlayTexture t in tparts.Keys)
            {
                // ext starts as an hdist-wide strip of zero height; each part goes at ext.Right,
                // ext grows to include it, and ext.Right moves one more hdist so parts keep a gap.
                Extents2d ext = new Extents2d(pt.x, pt.y, pt.x + hdist, pt.y);
                foreach (EntityPart ep in tparts[t])
                {
                    // Under Control the matrices set earlier keep each part at its drawing
                    // position.
                    if (!controlDown)
                        ep.Matrix = Matrix2d.CreateTranslation(ext.Right, ext.Bottom);
                    ep.Uncache();
                    ext.Append(ep.Extents);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ep);
                    ext.Right += hdist;
                }
                // Swatch of the texture, hdist wide and as tall as the row, ending 10 units left
                // of the row's start; its name goes 1.5 text heights below it.
                Extents2d texExt = new Extents2d(ext.Left - 10 - hdist, ext.Bottom, ext.Left - 10, ext.Top);
                CadAPI.AddTextureRegion(new Region2d { texExt.ToPoly() }, t.tex);
                Point2d tex = texExt.BottomLeft;
                tex.y -= TextHeight.Value * 1.5;
                CadAPI.AddText(t.name, tex, TextHeight.Value, CadColor.Foreground);
                // The next texture row starts vdist above the top of this row.
                pt.y = ext.Top + vdist;
            }
            BlockDefinition newbdef = new BlockDefinition(cm.fg);
            LinkListNode<BlockDefinition> newbdeflln = CoreAPI.CurrentDrawing.AddBlock(newbdef);
            // Source entities are moved so bb's lower-left corner is the block origin; the insert
            // at bb.Left, bb.Bottom puts them back where they were.
            Matrix2d translate = Matrix2d.CreateTranslation(-bb.Left, -bb.Bottom);
            Matrix2d translate2 = Matrix2d.CreateTranslation(0, bb.Height * 1.1);
            foreach (InlayPart ip in ip)
            {
                CoreAPI.CurrentDrawing.EraseEntities(ip.ents);
                foreach (LinkListNode<Entity> lln in ip.ents)
                {
                    // Without a selection set, a region copy of each entity is added 1.1 times
                    // bb's height above the original.
                    if (ss == null || ss.Count <= 0)
                    {
                        Region2d reg = lln.Data.ToRegion();
                        reg.Transform(translate2);
                        CadAPI.AddRegion(reg, CadColor.CurrentColor);
                    }
                    lln.Data.Transform(translate);
                    CoreAPI.AddEntity(newbdeflln, lln.Data);
                }
            }
            // Labels are moved into the block with the extra upward shift, so after the insert
            // they sit on the shifted copies, not on the originals.
            translate = Matrix2d.CreateTranslation(-bb.Left, -bb.Bottom + bb.Height * 1.1);
            foreach (EntityText txt in texts)
            {
                txt.Transform(translate);
                CoreAPI.AddEntity(newbdeflln, txt);
            }
            EntityInsert newbref = new EntityInsert(newbdeflln, Matrix2d.CreateTranslation(bb.Left, bb.Bottom));
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newbref);
            // Selection set entities are replaced by copies shifted up by the same amount as the
            // labels.
            translate = Matrix2d.CreateTranslation(0, bb.Height * 1.1);
            if (ss != null)
            {
                foreach (var llentt in ss)
                {
                    var ent = llentt.Data.Copy();
                    ent.Transform(translate);
                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, llentt, ent);
                }
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            this.Visible = false;
        }

        /// <summary>
        /// First pass records the inside and outside corner vertices of all entities of all Parts.
        /// Second pass rounds each outside corner that lies within 1e-6 of some recorded inside
        /// corner, using an arc of radius diam / 2 (diameter 1.5 gives radius 0.75). Each entity's
        /// resulting region is stored in rounded under its Data.
        /// </summary>
        private void RoundCorners(Dictionary<Entity, Region2d> rounded, double diam)
        {
            KDTree2d<Point2d> inspts = new KDTree2d<Point2d>();
            KDTree2d<Point2d> outspts = new KDTree2d<Point2d>();
            foreach (Part pp in iparts)
            {
                foreach (int id in pp.ids)
                {
                    foreach (Poly2d pl in pp.parent.ents[id].Data.ToRegion())
                    {
                        for (int i = 0; i < pl.EdgeCount; ++i)
                        {
                            if (IsInsideCorner(pl, i))
                            {
                                inspts.Insert(pl[i]);
                            }
                            else if (IsOutsideCorner(pl, i))
                            {
                                outspts.Insert(pl[i]);
                            }
                        }
                    }
                }
            }

            double rad = diam * 0.5;
            foreach (Part pp in iparts)
            {
                foreach (int id in pp.ids)
                {
                    Region2d parr = pp.parent.ents[id].Data.ToRegion();
                    foreach (Poly2d pl in parr)
                    {
                        for (int i = 0; i < pl.EdgeCount; ++i)
                        {
                            if (IsOutsideCorner(pl, i))
                            {
                                Point2d p = pl[i];
                                // A 2e-6 box around the vertex finds inside corners at the same
                                // point, from this or any other entity.
                                Extents2d p2ext = new Extents2d(p.x - 1e-6, p.y - 1e-6, p.x + 1e-6, p.y + 1e-6);
                                if (inspts.GetRange(p2ext).Count > 0)
                                {
                                    Arc2d d1 = pl.Arc(i - 1);
                                    Arc2d d2 = pl.Arc(i);
                                    // Both edges next to the corner are offset by -rad; where the
                                    // offsets cross is the centre of an arc of radius rad touching
                                    // both edges.
                                    var d1r = d1.Offset(-rad);
                                    var d2r = d2.Offset(-rad);
                                    // An offset of zero length means the edge is too short for the
                                    // radius, so that corner stays sharp.
                                    if (
                                        d1r.Length > 0
                                        && d2r.Length > 0
                                        )
                                    {
                                        var tpts = Intersect2d.ArcArc(d1r, d2r);
                                        if (tpts.Count > 0)
                                        {
                                            // The points on each edge nearest the centre are the
                                            // tangent points where the fillet meets the edges.
                                            var n1 = d1.ClosestPoint(tpts[0]);
                                            var n2 = d2.ClosestPoint(tpts[0]);
                                            var nd = Arc2d.CreateCSE(tpts[0], n1, n2, Direction.CCW);
                                            // Edge i-1 is cut back to n1 and edge i to start at
                                            // n2; the inserted vertex starts the fillet, which
                                            // shifts the old vertex i to i+1, where it is replaced
                                            // by n2 with the trimmed edge's bulge.
                                            d1.SetEnd(n1);
                                            d2.SetStart(n2);
                                            pl[i - 1].Bulge = d1.Bulge;
                                            pl.Points.Insert(i, new PolyPoint2d(nd.Start, nd.Bulge));
                                            pl[i + 1] = new PolyPoint2d(d2.Start, d2.Bulge);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bool inside = IsInsideCorner(pl, i);
                            }
                        }
                    }
                    rounded[pp.parent.ents[id].Data] = parr;
                    // The Part's shared region becomes an unmirrored entity's rounded region, and
                    // grouped mode aligns and nests it (its mirror for the mirrored entities).
                    if (!pp.parent.mirrored[id])
                        pp.parent.part = parr;
                }
            }
        }

        /// <summary>
        /// Reverses the incoming edge's end tangent and measures the clockwise angle to the
        /// outgoing edge's start tangent; the vertex is an inside corner when that angle exceeds pi
        /// plus CornerAngle. A straight joint gives exactly pi and never counts.
        /// </summary>
        bool IsInsideCorner(Poly2d pl, int pos)
        {
            double miter = CamAPI.SystemVariables.CornerAngle;
            Arc2d d1 = pl.Arc(pos - 1);
            Arc2d d2 = pl.Arc(pos);
            double ot1 = d1.EndTangent + Math.PI;
            double tf = d2.StartTangent;
            double crossAngle = Calc.AngularDifferance(ot1, tf, Direction.CW);
            return crossAngle > miter + Math.PI;
        }

        /// <summary>
        /// Same test as IsInsideCorner measured counterclockwise; the clockwise and
        /// counterclockwise angles add up to a full turn, so with a CornerAngle that is not
        /// negative a vertex passes at most one of the two tests.
        /// </summary>
        bool IsOutsideCorner(Poly2d pl, int pos)
        {
            double miter = CamAPI.SystemVariables.CornerAngle;
            Arc2d d1 = pl.Arc(pos - 1);
            Arc2d d2 = pl.Arc(pos);
            double ot1 = d1.EndTangent + Math.PI;
            double tf = d2.StartTangent;
            double crossAngle = Calc.AngularDifferance(ot1, tf, Direction.CCW);
            return crossAngle > miter + Math.PI;
        }

        private void SaveSettings()
        {
            using (UserConfig ucfg = new UserConfig(cm.AM, false))
            {
                // Textures whose save string equals the cm.nn constant are left out; the rest are
                // joined with a separator constant into one setting.
                List<string> ltex = new List<string>();
                foreach (InlayTexture t in textures)
                {
                    string sn = t.SaveString();
                    if (sn != cm.nn)
                        ltex.Add(sn);
                }
                ucfg[cm.AE] = string.Join(cm.qj, ltex);
                ucfg[cm.oE] = TextHeight.Value;
                ucfg[cm.Um] = checkBox1.Checked;
                ucfg[cm.Nt] = checkBox2.Checked;
            }
        }

        /// <summary>
        /// Places the label at the region's centroid, or at the point FindBestPos finds when the
        /// centroid lies outside the region, such as in a ring or an L shape.
        /// </summary>
        private EntityText AddText(string txt, Region2d r, double h, int color)
        {
            Point2d c = r.Centroid;
            if (!r.Contains(c))
            {
                c = FindBestPos(r, h);
            }
            EntityText ret = new EntityText("100<C>", txt, c, 0, h);
            ret.XJustify = TextJustify.Center;
            ret.YJustify = TextJustify.Center;
            // Moves the text so the centre of its actual extents lands on c.
            Point2d eext = ret.Extents.Center;
            ret.Transform(Matrix2d.CreateTranslation(c.x - eext.x, c.y - eext.y));
            ret.Color = color;
            return ret;
        }
        /// <summary>
        /// Tests a 40 x 40 grid over the region's extents, edges included (step = width / 39). A
        /// point inside beats any point outside; between points on the same side, the one farther
        /// from the boundary wins when more than 1e-6 farther, and on an equal distance the one
        /// nearer the centroid wins. If no grid point is inside, the best outside point is
        /// returned, and if none beats the start point, the first contour's start is.
        /// </summary>
        private Point2d FindBestPos(Region2d r, double h)
        {
            //Get mesh test to find the best point. 
            int disparr = 40;
            Point2d ct = r.Centroid;
            Point2d a = r[0].Start;
            double mindist = r.Distance(a);
            double mindistc = a.Distance(ct);
            bool inside = false;
            Extents2d ext2 = r.Extents;
            Point2d tp2 = new Point2d();
            for (int i = 0; i < disparr; ++i)
            {
                tp2.x = ext2.Left + (double)i / (disparr - 1) * ext2.Width;
                for (int j = 0; j < disparr; ++j)
                {
                    tp2.y = ext2.Bottom + (double)j / (disparr - 1) * ext2.Height;
                    bool cin = r.Contains(tp2);
                    double dist = r.Distance(tp2);
                    double distc = tp2.Distance(ct);
                    if (cin && !inside)
                    {
                        inside = true;
                        mindist = dist;
                        mindistc = distc;
                        a = new Point2d(tp2);
                    }
                    else if (cin == inside)
                    {
                        if ((Calc.Equals(dist, mindist) && distc < mindistc)
                            || dist > mindist + 1e-6)
                        {
                            mindist = dist;
                            mindistc = distc;
                            a = new Point2d(tp2);
                        }
                    }
                }
            }
            return a;
        }

        void InlayForm_VisibleChanged(object sender, EventArgs e)
        {
            // Each time the form is shown again, the Parts are rebuilt from texdict as it is at
            // that moment.
            if (Visible)
            {
                UpdateParts();
                Refresh();
            }
        }

        /// <summary>
        /// Groups entities by texture: for texture i, each InlayPart with entities mapped to it
        /// gives one Part named by ColorName(i) plus a running number, so the second group of the
        /// third texture is C2. Parts are then sorted by shared region area, largest first, and the
        /// Part holding selected is reselected, else the first one.
        /// </summary>
        private void UpdateParts()
        {
            iparts.Clear();
            for (int i = 0; i < textures.Count; ++i)
            {
                InlayTexture t = textures[i];
                List<Part> lp = new List<Part>();
                foreach (InlayPart p in ip)
                {
                    List<int> m = new List<int>();
                    for (int j = 0; j < p.ents.Count; ++j)
                    {
                        if (texdict[p.ents[j]] == t)
                            m.Add(j);
                    }
                    if (m.Count > 0)
                    {
                        Part tp = new Part(p, ColorName(i) + (lp.Count + 1).ToString(), t);
                        foreach (int id in m)
                        {
                            tp.Add(id);
                        }
                        lp.Add(tp);
                    }
                }
                iparts.AddRange(lp);
            }
            // List.Sort is not stable, so Parts with equal areas may change order between
            // rebuilds.
            iparts.Sort((a, b) => b.parent.part.Area.CompareTo(a.parent.part.Area));
            listBox1.Items.Clear();
            int sel = -1;
            foreach (Part p in iparts)
            {
                foreach (int id in p.ids)
                {
                    LinkListNode<Entity> el = p.parent.ents[id];
                    if (el == selected)
                    {
                        sel = listBox1.Items.Count;
                        // Only leaves the inner loop; a later Part holding the same entity would
                        // overwrite sel.
                        break;
                    }
                }
                listBox1.Items.Add(p);
            }
            if (sel < 0 && listBox1.Items.Count > 0)
                sel = 0;
            listBox1.SelectedIndex = sel;
            // Called directly so the label and selected are refreshed even when SelectedIndex did
            // not change.
            ListBox1Changed();
            Refresh();
        }

        /// <summary>
        /// Turns a texture index into letters like spreadsheet columns: 0 is A, 25 is Z, 26 is AA.
        /// For 27, num = 28: rem = 1 gives B and num becomes 1; then rem = 0 gives A, so the result
        /// is AB.
        /// </summary>
        private string ColorName(int col)
        {
            int num = col + 1;
            string res = string.Empty;
            while (num > 0)
            {
                int rem = (num - 1) % 26;
                res = Convert.ToChar(65 + rem).ToString() + res;
                num = (num - rem) / 26;
            }
            return res;
        }

        void InlayForm_Resize(object sender, EventArgs e)
        {
            UpdateImage();
            listBox1.Refresh();
        }

        void button3_Click(object sender, EventArgs e)
        {
            // The system variable chooses between the dataset-based report and the older report
            // engine.
            if (CoreAPI.SystemVariables.NewReports)
            {
                RunReportNewReport();
            }
            else
            {
                RunReportNew();
            }
        }

        /// <summary>
        /// Fills the older report with totals, one block per texture used and one per Part, then
        /// lets the user pick a template and runs it. Areas are multiplied by 1e-6 and labelled
        /// square metres, so drawing areas are taken as square millimetres.
        /// </summary>
        void RunReportNew()
        {
            Drawing d = CoreAPI.CurrentDrawing;
            using (DORROTRAReport2 report = new DORROTRAReport2())
            {
                report.AddString(cm.hil, CoreAPI.CurrentDrawing.FileName, cm.him);
                report.AddString(cm.hin, Path.GetFileName(CoreAPI.CurrentDrawing.FileName), cm.hio);
                var usys = d.Variables.UnitSystem;
                report.AddInt(cm.dx, iparts.Count, cm.nn);
                double totalGeoLen = 0d;
                double totalGeoArea = 0d;
                int partCount = 0;
                Set<InlayTexture> texs = new Set<InlayTexture>();
                var totalGeoLenDict = new Dictionary<InlayTexture, double>();
                var totalGeoAreaDict = new Dictionary<InlayTexture, double>();
                foreach (Part p in iparts)
                {
                    // Each entity of a Part shares its region, so length and area are the region's
                    // values times the entity count.
                    double totalGeoLenPart = p.parent.part.Length * p.ids.Count();
                    double totalGeoAreaPart = p.parent.part.Area * p.ids.Count();
                    totalGeoLen += totalGeoLenPart;
                    totalGeoArea += totalGeoAreaPart;
                    partCount += p.ids.Count;
                    if (!texs.Contains(p.tex))
                        texs.Add(p.tex);
                    if (!totalGeoLenDict.ContainsKey(p.tex))
                        totalGeoLenDict[p.tex] = 0;
                    if (!totalGeoAreaDict.ContainsKey(p.tex))
                        totalGeoAreaDict[p.tex] = 0;
                    totalGeoLenDict[p.tex] += totalGeoLenPart;
                    totalGeoAreaDict[p.tex] += totalGeoAreaPart;
                }
                report.AddInt(cm.yx, texs.Count, cm.nn);
                report.AddInt(cm.Dx, partCount, cm.nn);
                foreach (InlayTexture r in texs)
                {
                    // The texture's position in textures gives the same letter code as the Part
                    // names; it stays 0 if not found.
                    int texpos = 0;
                    for (int i = 0; i < textures.Count; ++i)
                    {
                        if (r == textures[i])
                        {
                            texpos = i;
                            break;
                        }
                    }
                    report.AddString(cm.Ax, ColorName(texpos), cm.nn);
                    report.AddString(cm.bx, r.name, cm.nn);
                    report.AddDouble(cm.Cx, totalGeoLenDict[r], UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                    report.AddDouble(cm.dy, totalGeoAreaDict[r] * 1e-6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, cm.nn);
                }
                ImageDumper2 dumper = new ImageDumper2();

                List<Entity> ents = new List<Entity>();
                Extents2d extall = new Extents2d();
                foreach (InlayPart ipp in ip)
                {
                    foreach (var lln in ipp.ents)
                    {
                        ents.Add(lln.Data);
                        extall.Append(lln.Data.Extents);
                    }
                }
                double scale = 640 / extall.Width;
                // Overview image of every source entity, 640 x 640 pixels, shown at 400 x 400.
                Image bmp = dumper.CreateImage(ents, 640, 640, 5, Color.White, true, true);
                report.AddImage(cm.Hx, bmp, 400, 400, cm.nn);
                report.AddDouble(cm.ix, extall.Width, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                report.AddDouble(cm.jx, extall.Height, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);

                double totalArea = 0d;
                double totalLocalGeoLen = 0d;
                Drawing nd = new Drawing();
                foreach (Part part in iparts)
                {
                    report.AddString(cm.fM, part.Name, cm.nn);
                    report.AddString(cm.kx, part.tex.name, cm.nn);
                    report.AddInt(cm.JN, part.ids.Count, cm.nn);
                    ents.Clear();
                    // The sample image and the width and height come from the Part's first entity;
                    // length and area come from the shared region.
                    ents.Add(part.parent.ents[part.ids[0]].Data);
                    Region2d p = part.parent.part;
                    extall = part.parent.ents[part.ids[0]].Data.Extents;
                    Image img1 = dumper.CreateImage(ents, 100, 100, 1, Color.White, true, true);
                    report.AddImage(cm.fx, img1, 100, 100, cm.nn);
                    report.AddDouble(cm.Ix, extall.Width, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                    report.AddDouble(cm.Jx, extall.Height, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                    report.AddDouble(cm.Kx, p.Length, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                    report.AddDouble(cm.Lx, p.Area * 1e-6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, cm.nn);
                    report.AddDouble(cm.Nx, extall.Area * 1e-6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, cm.nn);
                    totalArea += (p.Area) * part.ids.Count;
                    totalLocalGeoLen += p.Length * part.ids.Count;
                }
                report.AddDouble(cm.lx, totalArea * 1e-6, UnitType.SquareMeter, UnitType.SquareFoot, 2, 2, true, true, cm.nn);
                report.AddDouble(cm.mx, totalLocalGeoLen, UnitType.Millimeter, UnitType.Inch, 3, 4, true, true, cm.nn);
                string filenameFull = cm.nx;
                // The template folder is created and a resource file copied into the shared path
                // before the picker opens.
                Directory.CreateDirectory(CoreAPI.PathShared + cm.gyc);
                File.Copy(CoreAPI.PathRes + cm.ido, CoreAPI.PathShared + cm.ido, true);
                using (UserConfig ucfg = new UserConfig(cm.gkh, false))
                {
                    // The last template used is remembered in the config and offered as the
                    // default; cancelling the picker ends without running.
                    filenameFull = ucfg.String(cm.AM, cm.nx);
                }
                if (!report.SelectReport(CoreAPI.PathShared + cm.gyc, ref filenameFull))
                    return;
                // Remember the report we used.
                using (UserConfig ucfg = new UserConfig(cm.gkh, false))
                {
                    ucfg[cm.AM] = Path.GetFileName(filenameFull);
                }
                report.Run(filenameFull, cm.nn, true, false, cm.nn);
            }
        }

        /// <summary>
        /// Builds the same figures as RunReportNew into dataset tables: one summary row, one row
        /// per texture used and one per Part. Lengths are converted from millimetres to metres or
        /// inches, and areas are scaled by 1e-6 to square metres or converted to square feet,
        /// depending on the drawing's unit system.
        /// </summary>
        void RunReportNewReport()
        {
            CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);
            var ds = Report3.RunReport3.CreateDataset(out var foundmerges);
            Report3.RunReport3.RegisterReport(ds, null);
            Report3.RunReport3.RegisterMaterial(ds);
            Report3.RunReport3.RegisterMachine(ds);
            bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            var part = ds.Tables[cm.gdQ].Rows.Add();
            part[cm.gdO] = iparts.Count;
            double totalGeoLen = 0d;
            double totalGeoArea = 0d;
            int partCount = 0;
            Set<InlayTexture> texs = new Set<InlayTexture>();
            var totalGeoLenDict = new Dictionary<InlayTexture, double>();
            var totalGeoAreaDict = new Dictionary<InlayTexture, double>();
            foreach (Part p in iparts)
            {
                double totalGeoLenPart = p.parent.part.Length * p.ids.Count();
                double totalGeoAreaPart = p.parent.part.Area * p.ids.Count();
                totalGeoLen += totalGeoLenPart;
                totalGeoArea += totalGeoAreaPart;
                partCount += p.ids.Count;
                if (!texs.Contains(p.tex))
                    texs.Add(p.tex);
                if (!totalGeoLenDict.ContainsKey(p.tex))
                    totalGeoLenDict[p.tex] = 0;
                if (!totalGeoAreaDict.ContainsKey(p.tex))
                    totalGeoAreaDict[p.tex] = 0;
                totalGeoLenDict[p.tex] += totalGeoLenPart;
                totalGeoAreaDict[p.tex] += totalGeoAreaPart;
            }
            part[cm.xPN] = texs.Count;
            part[cm.gdP] = partCount;
            var table = ds.Tables[cm.gdR];
            foreach (InlayTexture r in texs)
            {
                int texpos = 0;
                for (int i = 0; i < textures.Count; ++i)
                {
                    if (r == textures[i])
                    {
                        texpos = i;
                        break;
                    }
                }

                var rw = table.Rows.Add();
                rw[cm.gdS] = ColorName(texpos);
                rw[cm.COLOR_NAME] = r.name;
                rw[cm.gdT] = UnitConverter.Convert(totalGeoLenDict[r], UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);
                rw[cm.COLOR_AREA] = UnitConverter.Convert(totalGeoAreaDict[r] * 1e-6, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            }
            List<Entity> ents = new List<Entity>();
            Extents2d extall = new Extents2d();
            foreach (InlayPart ipp in ip)
            {
                foreach (var lln in ipp.ents)
                {
                    ents.Add(lln.Data);
                    extall.Append(lln.Data.Extents);
                }
            }
            part[cm.gdM] = Report3.RunReport3.ReportImage(ents, 2000);
            part[cm.tM] = UnitConverter.Convert(extall.Width, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);
            part[cm.cF] = UnitConverter.Convert(extall.Height, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);

            double totalArea = 0d;
            double totalLocalGeoLen = 0d;
            Drawing nd = new Drawing();
            table = ds.Tables[cm.gdU];
            foreach (Part p in iparts)
            {
                var rw = table.Rows.Add();
                Region2d reg = p.parent.part;
                extall = p.parent.ents[p.ids[0]].Data.Extents;
                ents.Clear();
                ents.Add(p.parent.ents[p.ids[0]].Data);
                rw[cm.gdM] = Report3.RunReport3.ReportImage(ents, 500);

                rw[cm.COLOR_NAME] = p.Name;
                rw[cm.eQU] = p.tex.name;
                rw[cm.gdV] = p.ids.Count;
                rw[cm.tM] = UnitConverter.Convert(extall.Width, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);
                rw[cm.cF] = UnitConverter.Convert(extall.Height, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);
                rw[cm.gdT] = UnitConverter.Convert(reg.Length, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);
                rw[cm.COLOR_AREA] = UnitConverter.Convert(reg.Area * 1e-6, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
                rw[cm.userAREATOT] = UnitConverter.Convert(extall.Area * 1e-6, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);

                totalArea += (reg.Area) * p.ids.Count;
                totalLocalGeoLen += reg.Length * p.ids.Count;
            }
            part[cm.COLOR_AREA] = UnitConverter.Convert(totalArea * 1e-6, UnitType.SquareMeter, metric ? UnitType.SquareMeter : UnitType.SquareFoot);
            part[cm.gdT] = UnitConverter.Convert(totalLocalGeoLen, UnitType.Millimeter, metric ? UnitType.Meter : UnitType.Inch);

            // The report runs only when a template was chosen, that is when the result differs
            // from the cm.nn constant.
            string filenameFull = Report3.RunReport3.SelectTemplate(cm.gdQ);
            if(filenameFull != cm.nn)
                Report3.RunReport3.RunReport(cm.gdQ, filenameFull, cm.nn, ds, foundmerges, false, false, false);
        }

        /// <summary>
        /// Formats an area given in square millimetres: metric gives square metres with 2 decimals
        /// (2,500,000 becomes 2.50), otherwise square feet; the unit symbol is added only when unit
        /// is true.
        /// </summary>
        private string Area(double mm2, bool unit)
        {
            string suffix;
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric)
            {
                double sq = mm2 * 1e-6;
                suffix = unit ? UnitConverter.GetLogic(UnitType.SquareMeter).Symbol : cm.nn;
                return Format.RealToString(sq, 2, true) + suffix;
            }
            else
            {
                double sq = UnitConverter.Convert(mm2, UnitType.SquareMillimeter, UnitType.SquareFoot);
                suffix = unit ? UnitConverter.GetLogic(UnitType.SquareFoot).Symbol : cm.nn;
                return Format.RealToString(sq, 2, true) + suffix;
            }
        }

        /// <summary>
        /// Formats a length given in millimetres as metres with 3 decimals, or as feet with 4
        /// decimals; 1234 mm gives 1.234 in metric.
        /// </summary>
        private string Length(double mm, bool unit)
        {
            string suffix;
            if (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric)
            {
                double sq = mm * 1e-3;
                suffix = unit ? UnitConverter.GetLogic(UnitType.Meter).Symbol : cm.nn;
                return Format.RealToString(sq, 3, true) + suffix;
            }
            else
            {
                double sq = UnitConverter.Convert(mm, UnitType.Millimeter, UnitType.Foot);
                suffix = unit ? UnitConverter.GetLogic(UnitType.Foot).Symbol : cm.nn;
                return Format.RealToString(sq, 4, true) + suffix;
            }
        }

        void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int pos = listBox1.SelectedIndex;
            if (pos < 0)
                return;
            // Double-clicking a Part selects its texture in the list view, so button5 and button16
            // act on it.
            InlayTexture t = iparts[pos].tex;
            SelectTexture(t);
        }

        /// <summary>
        /// The caller owns and disposes the returned brush. Transparent textures give white; solid
        /// colours are converted with GFXUtil.InvertAlpha; images are scaled to a 64 x 64 bitmap
        /// that the TextureBrush tiles.
        /// </summary>
        internal static Brush CreateBrushFromTexture(Texture t)
        {
            if (t.IsTransparent)
                return new SolidBrush(Color.White);
            if (t.IsSolidColor)
            {
                return new SolidBrush(Color.FromArgb(GFXUtil.InvertAlpha(t.SolidColor)));
            }

            //It is a texture or image
            using (PictureGDIPlus g = new PictureGDIPlus(t.TexImage.ToSoftPicture()))
            {
                Bitmap loadbimg = new Bitmap(64, 64);
                using (Graphics gr = Graphics.FromImage(loadbimg))
                {
                    gr.DrawImage(g.Image, new Rectangle(0, 0, 64, 64), new Rectangle(0, 0, g.Width, g.Height), GraphicsUnit.Pixel);
                }
                TextureBrush loadb = new TextureBrush(loadbimg);
                loadbimg.Dispose();
                return loadb;
            }
        }

        void button4_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Multiselect = true;
            openFileDialog1.Filter = cm.dUi;
            openFileDialog1.InitialDirectory = CoreAPI.PathRes + cm.iea;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Several files may be picked; a file whose Texture cannot be built is skipped
                // without a message, and each texture is named after its file without the
                // extension.
                int pos = textures.Count;
                foreach (string fn in openFileDialog1.FileNames)
                {
                    InlayTexture ds = null;
                    try
                    {
                        ds = new InlayTexture(new Texture(fn), Path.GetFileNameWithoutExtension(fn));
                    }
                    catch
                    {
                        continue;
                    }
                    textures.Add(ds);
                    AddTexture(ds);
                }
            }
        }

        /// <summary>
        /// Copies the single screen pixel at (x, y) into a 1 x 1 bitmap and returns its colour.
        /// </summary>
        private Color GetColorAt(int x, int y)
        {
            Bitmap screenPixel = new Bitmap(1, 1);
            var xy = new Rectangle(x, y, 1, 1);
            using (Graphics gdest = Graphics.FromImage(screenPixel))
            {
                gdest.CopyFromScreen(xy.Location, Point.Empty, xy.Size);
            }
            return screenPixel.GetPixel(0, 0);
        }

        void button7_Click(object sender, EventArgs e)
        {
            int col = CadColor.Foreground;
            if (ColorForm.SelectColor(LTF.Color, true, true, ref col))
            {
                // The new texture is first named after the colour's number; it is added only if
                // the user confirms a name.
                InlayTexture t = new InlayTexture(new Texture(ColorUtil.DORROTRAIntToColor(col)), col.ToString());
                if (EditName(t))
                {
                    textures.Add(t);
                    AddTexture(t);
                }
            }
        }

        void button8_Click(object sender, EventArgs e)
        {
        }

        bool EditName(InlayTexture t)
        {
            // t.name is passed by ref, so a confirmed edit renames the texture in place.
            return InputStringForm.Show(LTF.Edit, LTF.Name, ref t.name);
        }

        void button6_Click(object sender, EventArgs e)
        {
        }

        void button9_Click(object sender, EventArgs e)
        {
            // Gives every Part one random texture for all its entities; each entity must be an
            // EntityHatch, or the as-cast yields null and the assignment throws.
            Random r = new Random();
            foreach (Part p in iparts)
            {
                var t = textures[r.Next(textures.Count)];
                foreach (int id in p.ids)
                {
                    (p.parent.ents[id].Data as EntityHatch).Texture = t.tex;
                    texdict[p.parent.ents[id]] = t;
                }
            }
            UpdateParts();
        }

        /// <summary>
        /// Multiplies the selected Part's texture scale by s and reassigns it to the Part's
        /// hatches; 1.5 then 2/3 returns to the first scale.
        /// </summary>
        private void ScaleTexture(double s)
        {
            int pos = listBox1.SelectedIndex;
            if (pos < 0)
                return;
            Part p = iparts[pos];
            InlayTexture t = p.tex;
            t.tex.Scale *= s;
            foreach (int id in p.ids)
            {
                (p.parent.ents[id].Data as EntityHatch).Texture = t.tex;
                texdict[p.parent.ents[id]] = t;
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            UpdateImage();
        }

        /// <summary>
        /// Handled on MouseDown, so the scale changes as soon as the button is pressed.
        /// </summary>
        void button10_MouseDown(object sender, MouseEventArgs e)
        {
            ScaleTexture(1.5);
        }

        void button11_MouseDown(object sender, MouseEventArgs e)
        {
            ScaleTexture(2.0 / 3);
        }

        void button12_Click(object sender, EventArgs e)
        {
            Action = 4;
            this.Visible = false;
        }

        internal void SelectTexture(InlayTexture selt)
        {
            // Finds the texture's list position, which matches its list view item, and selects
            // that item; an unknown texture changes nothing.
            int pos = -1;
            for (int i = 0; i < textures.Count; ++i)
            {
                if (textures[i] == selt)
                {
                    pos = i;
                    break;
                }
            }
            if (pos >= 0)
            {
                listView1.Items[pos].Selected = true;
                listView1.Refresh();
            }
        }

        void button13_Click(object sender, EventArgs e)
        {
            TestClose();
        }

        /// <summary>
        /// Closes like a layout with no nest parts: the selection set is erased, and the source
        /// entities are moved unchanged into a new block inserted with an identity matrix, so they
        /// stay where they were. Sets Action 2.
        /// </summary>
        private void TestClose()
        {
            BlockDefinition newbdef = new BlockDefinition(cm.fg);
            LinkListNode<BlockDefinition> newbdeflln = CoreAPI.CurrentDrawing.AddBlock(newbdef);
            Matrix2d translate2 = Matrix2d.CreateTranslation(0, bb.Height * 1.1);
            if (ss != null)
            {
                CoreAPI.CurrentDrawing.EraseEntities(ss);
            }
            foreach (InlayPart ip in ip)
            {
                CoreAPI.CurrentDrawing.EraseEntities(ip.ents);
                foreach (LinkListNode<Entity> lln in ip.ents)
                {
                    CoreAPI.AddEntity(newbdeflln, lln.Data);
                }
            }
            EntityInsert newbref = new EntityInsert(newbdeflln, new Matrix2d());
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, newbref);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            Action = 2;
            this.Visible = false;
        }

        /// <summary>
        /// Custom item drawing: a 68-pixel band highlighted when selected, the 64 x 64 swatch
        /// centred in it, and the texture name in a 30-pixel strip below, looked up in textures by
        /// item index.
        /// </summary>
        void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawBackground();
            RectangleF re = new RectangleF(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, 68);
            if (e.Item.Selected)
                e.Graphics.FillRectangle(Brushes.DodgerBlue, re);
            else
                e.Graphics.FillRectangle(Brushes.White, re);
            int x0 = e.Bounds.X + (e.Bounds.Width - 64) / 2;
            e.Graphics.DrawImage(listView1.LargeImageList.Images[e.ItemIndex], new Rectangle(x0, e.Bounds.Y + 2, 64, 64));
            RectangleF txtr = new RectangleF(e.Bounds.X, e.Bounds.Y + 68, e.Bounds.Width, 30);
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            format.Alignment = StringAlignment.Center;
            e.Graphics.DrawString(textures[e.ItemIndex].name, listView1.Font, Brushes.Black, txtr, format);
        }

        void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The clicked item's position is its index in textures, whose texture is then applied
            // to the selected Part.
            var hit = (sender as ListView).HitTest(e.Location);
            var clickedItem = hit.Item;
            if (clickedItem != null)
            {
                for (int i = 0; i < listView1.Items.Count; ++i)
                {
                    if (listView1.Items[i] == clickedItem)
                    {
                        ApplyTexture(textures[i]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every entity of the selected Part the texture, in both the hatch and texdict;
        /// UpdateParts then regroups, so the Part may merge with another Part of the same texture
        /// and change name and position.
        /// </summary>
        private void ApplyTexture(InlayTexture t)
        {
            int pos = listBox1.SelectedIndex;
            if (pos < 0)
                return;
            Part p = iparts[pos];
            foreach (int id in p.ids)
            {
                (p.parent.ents[id].Data as EntityHatch).Texture = t.tex;
                texdict[p.parent.ents[id]] = t;
            }
            UpdateParts();
        }

        void button14_Click(object sender, EventArgs e)
        {
            // Creates one new colour texture per Part; the three discarded GetNextColor calls skip
            // ahead so neighbouring Parts get colours further apart in the sequence.
            var st = new ColorSmooth(new Random().NextDouble(), 0.5, 0.8);
            CoreAPI.SystemVariables.ColoredParts = true;
            foreach (Part p in iparts)
            {
                var t = new InlayTexture(new Texture(st.GetNextColor()), cm.nn);
                st.GetNextColor();
                st.GetNextColor();
                st.GetNextColor();
                textures.Add(t);
                AddTexture(t);
                foreach (int id in p.ids)
                {
                    (p.parent.ents[id].Data as EntityHatch).Texture = t.tex;
                    texdict[p.parent.ents[id]] = t;
                }
            }
            UpdateParts();
        }

        /// <summary>
        /// Turns the border drawing on or off for every hatch of every Part.
        /// </summary>
        private void SetBorderStyle(bool on)
        {
            foreach (Part p in iparts)
            {
                foreach (int id in p.ids)
                {
                    EntityHatch th = (p.parent.ents[id].Data as EntityHatch);
                    th.DrawBorder = on;
                }
            }
            UpdateParts();
        }

        void button15_Click(object sender, EventArgs e)
        {
            // Gives every Part the first texture; textures must not be empty.
            var t = textures[0];
            foreach (Part p in iparts)
            {
                foreach (int id in p.ids)
                {
                    (p.parent.ents[id].Data as EntityHatch).Texture = t.tex;
                    texdict[p.parent.ents[id]] = t;
                }
            }
            UpdateParts();
        }

        void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        void button16_Click(object sender, EventArgs e)
        {
            listView1.Focus();
            if (listView1.SelectedItems.Count <= 0)
                return;
            int pos = listView1.SelectedIndices[0];
            if (pos < 0)
                return;
            // The first texture cannot be removed. After a removal the item at the same position
            // is selected, or the previous one when the last item was removed.
            if (pos == 0)
            {
                MessageBox.Show(LTF.NotPossible);
                return;
            }
            textures.RemoveAt(pos);
            listView1.Items.RemoveAt(pos);
            if (pos >= listView1.Items.Count)
                pos--;
            if (pos >= 0)
                listView1.Items[pos].Selected = true;
            listView1.Focus();
        }

        void InlayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close attempt while the pipette is active only ends the pipette and keeps the form
            // open.
            if (Pipette)
            {
                panel5.BackColor = SystemColors.Control;

                Pipette = false;
                this.Cursor = Cursors.Default;
                e.Cancel = true;
                return;
            }
            // While Action is still 0, closing needs a Yes; a No keeps the form open.
            if (Action == 0 && MessageBox.Show(this, LTF.AreYouSure, LTF.Cancel, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                return;
            }
            SaveSettings();
        }

        void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            RoundCornersDimeter.Enabled = checkBox1.Checked;
        }

        void InlayForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (Pipette)
            {
                this.Cursor = Cursors.Default;
                Pipette = false;
                var pt = Cursor.Position;
                // Samples at the same offset from the cursor as the MouseMove preview, so the
                // stored colour matches the one panel5 showed.
                InlayTexture t = new InlayTexture(new Texture(GetColorAt(pt.X - 7, pt.Y + 7)), cm.nn);
                if (EditName(t))
                {
                    textures.Add(t);
                    AddTexture(t);
                }
                panel5.BackColor = SystemColors.Control;
            }
        }

        void InlayForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (Pipette)
            {
                var pt = Cursor.Position;
                var c = GetColorAt(pt.X - 7, pt.Y + 7);
                panel5.BackColor = c;
                panel5.Refresh();
            }

        }

        void button17_Click(object sender, EventArgs e)
        {
            // Capture sends mouse events to the form even outside its bounds, so a colour can be
            // picked anywhere on the screen.
            this.Cursor = new Cursor(Glyphs.pipette.GetHicon());
            Pipette = true;
            this.Capture = true;
        }

        void ShowBorder_CheckedChanged(object sender, EventArgs e)
        {
            SetBorderStyle(ShowBorder.Checked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls; button1 is the accept button and button2 the cancel button with
        /// DialogResult Cancel, listBox1 is owner drawn through listBox1_DrawItem, and the form's
        /// Shown, VisibleChanged, FormClosing, mouse and Resize events are wired to the handlers
        /// above.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InlayForm));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.button13 = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button12 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.ShowBorder = new System.Windows.Forms.CheckBox();
            this.RoundCornersDimeter = new UniEdit();
            this.button15 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.button14 = new System.Windows.Forms.Button();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.TextHeight = new UniEdit();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button11 = new System.Windows.Forms.Button();
            this.button10 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.button16 = new System.Windows.Forms.Button();
            this.button17 = new System.Windows.Forms.Button();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.button1, cm.dlc);
            this.button1.Name = cm.dlc;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);

            resources.ApplyResources(this.button2, cm.dky);
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = cm.dky;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);

            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button13);
            resources.ApplyResources(this.panel1, cm.dkr);
            this.panel1.Name = cm.dkr;

            resources.ApplyResources(this.button3, cm.dku);
            this.button3.Name = cm.dku;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);

            resources.ApplyResources(this.button13, cm.dxv);
            this.button13.Name = cm.dxv;
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new EventHandler(this.button13_Click);

            resources.ApplyResources(this.listBox1, cm.dxp);
            this.listBox1.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Name = cm.dxp;
            this.listBox1.DrawItem += new DrawItemEventHandler(this.listBox1_DrawItem);
            this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.MouseDoubleClick += new MouseEventHandler(this.listBox1_MouseDoubleClick);

            this.panel2.Controls.Add(this.button12);
            this.panel2.Controls.Add(this.button8);
            resources.ApplyResources(this.panel2, cm.dle);
            this.panel2.Name = cm.dle;

            this.button12.Image = Glyphs.Pick;
            resources.ApplyResources(this.button12, cm.dtb);
            this.button12.Name = cm.dtb;
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new EventHandler(this.button12_Click);

            this.button8.Image = Glyphs.stdbtn_edit;
            resources.ApplyResources(this.button8, cm.fyr);
            this.button8.Name = cm.fyr;
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new EventHandler(this.button8_Click);

            resources.ApplyResources(this.button7, cm.flm);
            this.button7.Image = Glyphs.Color;
            this.button7.Name = cm.flm;
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new EventHandler(this.button7_Click);

            resources.ApplyResources(this.button5, cm.dti);
            this.button5.Name = cm.dti;
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);

            this.button6.Image = Glyphs.stdbtn_remove;
            resources.ApplyResources(this.button6, cm.dks);
            this.button6.Name = cm.dks;
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new EventHandler(this.button6_Click);

            resources.ApplyResources(this.button4, cm.dkt);
            this.button4.Image = StdBtnIcons.add1;
            this.button4.Name = cm.dkt;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);

            this.panel3.Controls.Add(this.ShowBorder);
            this.panel3.Controls.Add(this.RoundCornersDimeter);
            this.panel3.Controls.Add(this.button15);
            this.panel3.Controls.Add(this.button5);
            this.panel3.Controls.Add(this.checkBox2);
            this.panel3.Controls.Add(this.button14);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.progressBar1);
            this.panel3.Controls.Add(this.TextHeight);
            this.panel3.Controls.Add(this.checkBox1);
            this.panel3.Controls.Add(this.listBox1);
            resources.ApplyResources(this.panel3, cm.dla);
            this.panel3.Name = cm.dla;

            resources.ApplyResources(this.ShowBorder, cm.ieb);
            this.ShowBorder.Name = cm.ieb;
            this.ShowBorder.UseVisualStyleBackColor = true;
            this.ShowBorder.CheckedChanged += new EventHandler(this.ShowBorder_CheckedChanged);

            this.RoundCornersDimeter.DecimalMode = DecimalMode.LinearUnits;
            this.RoundCornersDimeter.DefaultColor = Color.Blue;
            this.RoundCornersDimeter.EditUnit = UnitType.Millimeter;
            this.RoundCornersDimeter.EditValue = 1.5;
            resources.ApplyResources(this.RoundCornersDimeter, cm.iec);
            this.RoundCornersDimeter.MaxValueEnabled = true;
            this.RoundCornersDimeter.MinValue = 0d;
            this.RoundCornersDimeter.MinValueEnabled = true;
            this.RoundCornersDimeter.Name = cm.iec;
            this.RoundCornersDimeter.TextBackColor = SystemColors.Window;
            this.RoundCornersDimeter.TextForeColor = SystemColors.WindowText;
            this.RoundCornersDimeter.USDecimalPlaces = 3;
            this.RoundCornersDimeter.USEditUnit = UnitType.Inch;
            this.RoundCornersDimeter.USSymbolText = cm.hts;
            this.RoundCornersDimeter.Value = 1.5;
            this.RoundCornersDimeter.ValueUnit = UnitType.Millimeter;

            resources.ApplyResources(this.button15, cm.dxj);
            this.button15.Name = cm.dxj;
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new EventHandler(this.button15_Click);

            resources.ApplyResources(this.checkBox2, cm.dkv);
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = CheckState.Checked;
            this.checkBox2.Name = cm.dkv;
            this.checkBox2.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.button14, cm.dyr);
            this.button14.Name = cm.dyr;
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new EventHandler(this.button14_Click);

            this.panel4.Controls.Add(this.label1);
            resources.ApplyResources(this.panel4, cm.dxm);
            this.panel4.Name = cm.dxm;

            resources.ApplyResources(this.label1, cm.dlb);
            this.label1.Name = cm.dlb;

            resources.ApplyResources(this.progressBar1, cm.eme);
            this.progressBar1.Name = cm.eme;
            this.progressBar1.Style = ProgressBarStyle.Continuous;

            this.TextHeight.DecimalMode = DecimalMode.LinearUnits;
            this.TextHeight.DefaultColor = Color.Blue;
            this.TextHeight.EditUnit = UnitType.Millimeter;
            this.TextHeight.EditValue = 1.5;
            resources.ApplyResources(this.TextHeight, cm.htr);
            this.TextHeight.MaxValueEnabled = true;
            this.TextHeight.MinValue = 0d;
            this.TextHeight.MinValueEnabled = true;
            this.TextHeight.Name = cm.htr;
            this.TextHeight.TextBackColor = SystemColors.Window;
            this.TextHeight.TextForeColor = SystemColors.WindowText;
            this.TextHeight.USDecimalPlaces = 3;
            this.TextHeight.USEditUnit = UnitType.Inch;
            this.TextHeight.USSymbolText = cm.hts;
            this.TextHeight.Value = 1.5;
            this.TextHeight.ValueUnit = UnitType.Millimeter;

            resources.ApplyResources(this.checkBox1, cm.dkw);
            this.checkBox1.Name = cm.dkw;
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);

            resources.ApplyResources(this.button11, cm.dtc);
            this.button11.Name = cm.dtc;
            this.button11.UseVisualStyleBackColor = true;
            this.button11.MouseDown += new MouseEventHandler(this.button11_MouseDown);

            resources.ApplyResources(this.button10, cm.ghs);
            this.button10.Name = cm.ghs;
            this.button10.UseVisualStyleBackColor = true;
            this.button10.MouseDown += new MouseEventHandler(this.button10_MouseDown);

            resources.ApplyResources(this.button9, cm.dxw);
            this.button9.Name = cm.dxw;
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new EventHandler(this.button9_Click);

            resources.ApplyResources(this.listView1, cm.edp);
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1, this.columnHeader2, this.columnHeader3 });
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = cm.edp;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.DrawItem += new DrawListViewItemEventHandler(this.listView1_DrawItem);
            this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.MouseDoubleClick += new MouseEventHandler(this.listView1_MouseDoubleClick);

            resources.ApplyResources(this.columnHeader1, cm.ici);
            resources.ApplyResources(this.columnHeader2, cm.icj);
            resources.ApplyResources(this.columnHeader3, cm.ick);

            resources.ApplyResources(this.button16, cm.dzv);
            this.button16.Image = StdBtnIcons.remove1;
            this.button16.Name = cm.dzv;
            this.button16.UseVisualStyleBackColor = true;
            this.button16.Click += new EventHandler(this.button16_Click);

            resources.ApplyResources(this.button17, cm.dxx);
            this.button17.Name = cm.dxx;
            this.button17.UseVisualStyleBackColor = true;
            this.button17.Click += new EventHandler(this.button17_Click);

            resources.ApplyResources(this.panel5, cm.dux);
            this.panel5.Name = cm.dux;

            this.AcceptButton = this.button1;
            resources.ApplyResources(this, cm.dlf);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button17);
            this.Controls.Add(this.button16);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.button11);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button10);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button4);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = cm.ied;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.InlayForm_FormClosing);
            this.Shown += new EventHandler(this.InlayForm_Shown);
            this.VisibleChanged += new EventHandler(this.InlayForm_VisibleChanged);
            this.MouseDown += new MouseEventHandler(this.InlayForm_MouseDown);
            this.MouseMove += new MouseEventHandler(this.InlayForm_MouseMove);
            this.Resize += new EventHandler(this.InlayForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One row of the list box: the entities of one InlayPart that share one texture. ids holds
        /// positions into parent.ents, parent.ids and parent.mirrored, and all these entities share
        /// parent.part as their region.
        /// </summary>
        internal class Part
        {
            public InlayPart parent;
            public InlayTexture tex;
            public string Name = cm.nn;
            /// <summary>
            /// Filled in ascending order by UpdateParts; the first id gives the entity used for
            /// selection, the area label and report images.
            /// </summary>
            public List<int> ids = new List<int>();

            public Part(InlayPart p, string Name, InlayTexture tex)
            {
                parent = p;
                this.Name = Name;
                this.tex = tex;
            }

            public void Add(int id)
            {
                ids.Add(id);
            }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
