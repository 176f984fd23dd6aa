/*
 * Lets the user place part shapes onto sheets, one sheet per tab, and writes the result back as
 * new parts in the current drawing. The constructor wraps each part in a StoneShape and gives
 * duplicate StoneGUIDs fresh values. It then rebuilds each tab's shape list from parts already on
 * that sheet, storing each shape's move as its trans. The left viewport shows the selected tab's
 * sheet and handles hover, box selection, dragging with snapping, and rotation. The right viewport
 * shows every shape at its original position with its sheet texture, and supports dragging and
 * double-click transfer. Placement stays in trans and the tab lists until the OK button erases the
 * old parts and adds transformed copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DALVEREX.Genamo;
using Cam2d2;
using Cam2d2.Bev5xV2;
using Turtle;
using IceCreamCalculator;
using Debug = System.Diagnostics.Debug;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA
{
    public class StoneForm : Form
    {
        /// <summary>
        /// Custom part distance that survives switching the combo box between modes; it starts as
        /// the material's part distance and changes only when the edit field is enabled and
        /// validated.
        /// </summary>
        double partdist;
        Material2 mat;
        Machine2 mac;
        /// <summary>
        /// One StoneShape per input part, in input order. Tabs hold references to these same
        /// objects, so changing a shape's trans moves it in both viewports.
        /// </summary>
        List<StoneShape> shapes = new List<StoneShape>();
        List<EntityPart> parts = new List<EntityPart>();
        /// <summary>
        /// Union of all input part extents; its top-left corner is the anchor used whenever a shape
        /// is dropped onto a sheet without a position.
        /// </summary>
        Extents2d partsbb = new Extents2d();
        /// <summary>
        /// Tab colors are kept as packed RGB ints so that tab.Color can be compared with them
        /// directly when a tab is selected.
        /// </summary>
        int Blue = ColorUtil.ColorToRGB(Color.FromArgb(90, 90, 255));
        int Red = ColorUtil.ColorToRGB(Color.FromArgb(255, 90, 90));
        int Green = ColorUtil.ColorToRGB(Color.FromArgb(90, 255, 90));
        int Cyan = ColorUtil.ColorToRGB(Color.FromArgb(90, 255, 255));
        /// <summary>
        /// Last tracked cursor position in world coordinates; the right viewport's tracking
        /// overwrites it with a point mirrored about movepos.
        /// </summary>
        Point2d curpos = new Point2d();
        Point2d movepos = new Point2d(0, 0);
        /// <summary>
        /// mouseover and mouseovershape hold the shape under the cursor in the left viewport.
        /// Moving marks a left-viewport drag, BoxSelection a rubber-band selection and Moving2 a
        /// right-viewport drag.
        /// </summary>
        bool mouseover;
        StoneShape mouseovershape;
        bool Moving;
        bool BoxSelection;
        bool Moving2;

        /// <summary>
        /// Shape transform captured when a right-viewport drag starts; each tracking event rebuilds
        /// trans from it, so offsets never accumulate.
        /// </summary>
        Transform2 movetrans = Transform2.Identity;

        private System.ComponentModel.IContainer components;
        private TrippleBufferViewport trippleBufferViewport1;
        private TrippleBufferViewport trippleBufferViewport2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private MyTabControl myTabControl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private MyTrackBar OpacityTrackbar;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private ColorRadioButton colorRadioButton2;
        private ColorRadioButton colorRadioButton1;
        private ColorRadioButton colorRadioButton4;
        private ColorRadioButton colorRadioButton3;
        private System.Windows.Forms.Button button5;
        private UniEdit PartDistance;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        public StoneForm(List<EntityPart> parts, List<EntitySheet> sheets)
        {
            InitializeComponent();
            Translator.TranslateControl(this);

            // The material and machine supply the part distances used by the combo box's first two
            // modes.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            this.partdist = mat.PartDistance;


            colorRadioButton1.BackColor = ColorUtil.RGBToColor(Blue);
            colorRadioButton2.BackColor = ColorUtil.RGBToColor(Red);
            colorRadioButton3.BackColor = ColorUtil.RGBToColor(Green);
            colorRadioButton4.BackColor = ColorUtil.RGBToColor(Cyan);
            colorRadioButton1.Checked = true;
            // Opacity is a percentage; the left viewport's redraw divides it by 100.
            OpacityTrackbar.Value = 20;

            this.parts = parts;
            // A later part that repeats an earlier StoneGUID gets a new Guid, which keeps every
            // shape's GUID unique. For example, if parts A and B both carry G, A keeps G and B
            // gets a fresh value. Placed copies are matched back to shapes by this GUID.
            Set<Guid> check = new Set<Guid>();
            foreach (EntityPart prt in parts)
            {
                if (check.Contains(prt.StoneGUID))
                {
                    prt.StoneGUID = Guid.NewGuid();
                }
                check.Add(prt.StoneGUID);
                StoneShape shape = new StoneShape(prt);
                shapes.Add(shape);
                partsbb.Append(prt.Extents);
            }


            // Setting the index to -1 first means the tab-change handler returns early while the
            // buttons are rebuilt.
            myTabControl1.SelectedIndex = -1;
            myTabControl1.TabButtons.Clear();
            foreach (EntitySheet sheet in sheets)
            {
                StoneTab tab = new StoneTab(sheet);
                tab.Color = Blue;
                MyTabButton tb = new MyTabButton(sheet.Name);
                tb.Tag = tab;
                myTabControl1.AddButton(tb);

                List<EntityPart> sheetparts = new List<EntityPart>();
                // Each part on the sheet is matched to a shape by StoneGUID, and the shape's trans
                // becomes the inverse source matrix times the placed matrix. For example, a source
                // at translate(100,0) and a placed copy at translate(300,50) give a trans of
                // translate(200,50).
                CamAPI.FindAllPartsOnSheet(sheet, false, sheetparts);
                foreach (EntityPart part in sheetparts)
                {
                    foreach (StoneShape s in shapes)
                    {
                        if (s.prt.StoneGUID == part.StoneGUID)
                        {
                            Matrix2d m = s.prt.Matrix.Inverse * part.Matrix;
                            s.trans = DirectDrawUtil.MatrixToTransform(m);
                            tab.shapes.Add(s);
                        }
                    }
                }
            }
            // Choosing combo index 0 runs its handler, which loads the material distance and
            // computes every offset. Selecting tab 0 then loads that tab's color, opacity and view
            // into the controls.
            comboBox1.SelectedIndex = 0;
            myTabControl1.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the dialog modally and disposes it afterwards; changes reach the drawing only
        /// through the OK button's handler.
        /// </summary>
        public static void Apply(List<EntityPart> parts, List<EntitySheet> sheets)
        {
            using (StoneForm dlg = new StoneForm(parts, sheets))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Draws the selected sheet, then each shape on it. The shape's trans is prepended to the
        /// painter transform, so path coordinates stay in original part space. A shape is filled at
        /// the tab opacity, cross-hatched in white when selected, outlined in white, and its offset
        /// path is drawn in the tab color. The transform is restored after each shape so the
        /// transforms do not compound.
        /// </summary>
        private void trippleBufferViewport1_RedrawWorld(object sender, RedrawEventArgsUC e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;

            Painter pr = e.Painter;
            tab.sheet.DirectDraw(pr, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            // Clears any pattern left by the sheet drawing so that shape fills are plain color.
            e.Painter.Pattern = null;
            foreach (StoneShape shape in tab.shapes)
            {
                Transform2 oldTrans = e.Painter.Transform;
                e.Painter.Transform = shape.trans * e.Painter.Transform;



                pr.Color = tab.Color;

                // For example, a tab opacity of 20 fills at 0.2; the opacity is reset to 1 right
                // after so outlines are drawn opaque.
                pr.Opacity = tab.Opactiy / 100.0;
                pr.FillPathT(shape.path);
                pr.Opacity = 1;

                pr.LineWidth = 1;

                if (shape.Selected)
                {
                    pr.Hatch = Hatch.Cross;
                    pr.Opacity = 0.5;
                    pr.Color = ColorUtil.White;
                    pr.FillPathT(shape.path);
                    pr.FillStyle = FillStyle.Solid;
                    pr.Opacity = 1;
                }
                pr.Color = ColorUtil.White;
                pr.DrawPathT(shape.path);
                pr.Color = tab.Color;
                pr.DrawPathT(shape.offsetpath);
                pr.LineStyle = LineStyle.Solid;
                e.Painter.Transform = oldTrans;
            }
        }

        /// <summary>
        /// The hover highlight uses the same per-shape transform as the world drawing. The
        /// box-selection rectangle spans from the drag start to the current cursor.
        /// </summary>
        private void trippleBufferViewport1_RedrawOverlay(object sender, RedrawEventArgsUC e)
        {
            if (mouseover && mouseovershape != null)
            {
                Transform2 oldTrans = e.Painter.Transform;
                e.Painter.Transform = mouseovershape.trans * e.Painter.Transform;
                e.Painter.AntiGrain = true;
                e.Painter.Color = ColorUtil.Yellow;
                e.Painter.Opacity = 0.3;
                e.Painter.FillPathT(mouseovershape.path);
                e.Painter.Opacity = 1;
                e.Painter.LineWidth = 2;
                e.Painter.Color = ColorUtil.White;
                e.Painter.DrawPathT(mouseovershape.path);
                e.Painter.Transform = oldTrans;
            }
            if (BoxSelection)
            {
                e.Painter.Color = ColorUtil.Red;
                e.Painter.Opacity = 0.1;
                e.Painter.FillRectangleT(movepos.x, movepos.y, curpos.x, curpos.y);
                e.Painter.Opacity = 1;
                e.Painter.DrawRectangleT(movepos.x, movepos.y, curpos.x, curpos.y);
            }
        }

        /// <summary>
        /// Draws every shape in grey at its original position, without its trans. For a placed
        /// shape whose sheet has a texture, the shape region is moved into sheet space by trans and
        /// intersected with the sheet region. The result is then taken into pattern space and
        /// filled with the texture. This shows the piece of texture that lies under the placed
        /// shape, drawn inside its original outline.
        /// </summary>
        private void trippleBufferViewport2_RedrawWorld(object sender, RedrawEventArgsUC e)
        {
            Painter pr = e.Painter;
            pr.AntiGrain = true;
            foreach (StoneShape shape in shapes)
            {
                // For a shape on no tab, the texture test is made on a new EntitySheet instead of
                // a tab sheet.
                EntitySheet sheet = new EntitySheet();
                StoneTab tab = IsPlaced(shape);
                if (tab != null)
                {
                    sheet = tab.sheet;
                }
                Transform2 oldTrans = pr.Transform;

                pr.Color = ColorUtil.RGB(128, 128, 128);
                pr.LineWidth = 1;

                pr.DrawPathT(shape.path);

                if (sheet.Texture != null)
                {
                    pr.Pattern = sheet.Texture.TexImage;
                    Transform2 texturepatternT = DirectDrawUtil.MatrixToTransform(sheet.PatternTransform);
                    Region2d section = new Region2d(shape.region);
                    section.Transform(DirectDrawUtil.TransformToMatrix(shape.trans));
                    Region2d roi = ClipperBoolean.Intersect(section, tab.sheetregion);
                    if (roi.Count > 0)
                    {
                        roi.Transform(sheet.PatternTransform.Inverse);

                        GFXPath gfx = DirectDrawUtil.ToPath(roi);
                        // The roi is in pattern space. The pattern transform maps it back to sheet
                        // space, the inverse of trans maps the sheet back to original part space,
                        // and the view transform applies last, matching the left-to-right order
                        // used elsewhere.
                        pr.Transform = texturepatternT * shape.trans.Inverse * pr.Transform;
                        pr.FillPathT(gfx);
                    }
                    pr.Transform = oldTrans;
                }
            }
        }

        private void trippleBufferViewport2_RedrawOverlay(object sender, RedrawEventArgsUC e)
        {

        }

        /// <summary>
        /// Collects the first offset contour's points of every other shape on the tab, moved to
        /// sheet space, plus the sheet's collar points. For each offset point of s, the first other
        /// point within 10 screen pixels wins, and s is translated by the world difference. Only
        /// one snap happens per call. For example, p1 (10,10) and p2 (10.5,9.8) within range
        /// translate s by (0.5,-0.2). Because the threshold is in pixels, the world snap range
        /// shrinks as the view zooms in.
        /// </summary>
        void Snap(StoneShape s)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            List<Point2d> others = new List<Point2d>();
            foreach (StoneShape shape in tab.shapes)
            {
                if (shape == s) continue;

                foreach (PolyPoint2d pp in shape.offset[0].Points)
                {
                    Point2d p = shape.TransformPoint(pp);
                    others.Add(p);
                }
            }
            // Collar points are added as they are, already in sheet coordinates.
            List<Poly2d> collar = tab.sheet.CollarGeometry().Polys;
            foreach (Poly2d poly in collar) foreach (PolyPoint2d p in poly.Points) others.Add(p);
            foreach (PolyPoint2d pp in s.offset[0].Points)
            {
                Point2d p1 = s.TransformPoint(pp);
                Point2d sp1 = trippleBufferViewport1.WCSToPixel(p1);
                foreach (Point2d p2 in others)
                {

                    Point2d sp2 = trippleBufferViewport1.WCSToPixel(p2);
                    if (sp1.Distance(sp2) < 10)
                    {
                        double tx = p2.x - p1.x;
                        double ty = p2.y - p1.y;
                        s.Translate(tx, ty);


                        return;
                    }
                }
            }

        }

        /// <summary>
        /// A left press over a shape starts a drag, and a press elsewhere starts a box selection;
        /// both record the world start point. A right press over a shape passes the click point to
        /// Rotate90 and repaints both viewports.
        /// </summary>
        private void trippleBufferViewport1_MouseDown(object sender, MouseEventArgs e)
        {
            Point2d wp = trippleBufferViewport1.PixelToWCS(e.X, e.Y);
            if (e.Button == MouseButtons.Left)
            {
                if (mouseover)
                {
                    Moving = true;
                    movepos = wp;
                    // Snapshots the trans of each selected shape and of the hovered shape, because
                    // tracking rebuilds trans from these snapshots plus the cursor delta.
                    foreach (StoneShape s in shapes) if (s.Selected) s.movetrans = s.trans;
                    mouseovershape.movetrans = mouseovershape.trans;
                }
                else
                {
                    movepos = wp;
                    BoxSelection = true;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (mouseover)
                {
                    mouseovershape.Rotate90(wp);
                    trippleBufferViewport1.FlagRedraw();
                    trippleBufferViewport2.FlagRedraw();
                }
            }
        }

        /// <summary>
        /// A box selection selects every overlapping shape, or deselects them while Shift is held.
        /// At the end of a drag, a cursor movement under 2 pixels that is still over the hovered
        /// shape counts as a click and toggles its selection the same way. A longer drag leaves the
        /// selection unchanged.
        /// </summary>
        private void trippleBufferViewport1_MouseUp(object sender, MouseEventArgs e)
        {
            if (BoxSelection)
            {
                Extents2d ext = new Extents2d(movepos.x, movepos.y, curpos.x, curpos.y);
                foreach (StoneShape s in shapes)
                {
                    if (s.Overlaps(ext))
                    {
                        if (CoreAPI.IsShiftDown())
                        {
                            s.Selected = false;
                        }
                        else
                        {
                            s.Selected = true;
                        }
                    }
                }
                BoxSelection = false;
            }
            if (Moving)
            {
                Moving = false;
                Point2d sp1 = trippleBufferViewport1.WCSToPixel(movepos);
                Point2d sp2 = trippleBufferViewport1.WCSToPixel(curpos);
                if (sp1.Distance(sp2) < 2 && mouseovershape.IsIn(curpos))
                {
                    if (CoreAPI.IsShiftDown())
                    {
                        mouseovershape.Selected = false;
                    }
                    else
                    {
                        mouseovershape.Selected = true;
                    }
                }
            }
            trippleBufferViewport1.FlagRedraw();
        }

        /// <summary>
        /// Returns true as soon as any shape, on any tab, is selected.
        /// </summary>
        bool AnySelected()
        {
            foreach (StoneShape shape in shapes)
            {
                if (shape.Selected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first tab whose list holds this exact shape object, or null when no tab
        /// holds it.
        /// </summary>
        StoneTab IsPlaced(StoneShape s)
        {
            foreach (MyTabButton p in myTabControl1.TabButtons)
            {
                StoneTab tab = p.Tag as StoneTab;
                if (tab.shapes.Contains(s))
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// The first shape whose original-position region contains the click, and that is on some
        /// tab, starts a right-viewport drag. Shapes on no tab cannot be dragged here.
        /// </summary>
        private void trippleBufferViewport2_MouseDown(object sender, MouseEventArgs e)
        {
            StoneTab selectedtab = myTabControl1.SelectedButton.Tag as StoneTab;
            if (e.Button == MouseButtons.Left)
            {
                Point2d wp = trippleBufferViewport2.PixelToWCS(e.X, e.Y);
                for (int i = 0; i < shapes.Count; i++)
                {
                    if (shapes[i].region.Contains(wp))
                    {
                        if (IsPlaced(shapes[i]) != null)
                        {
                            mouseovershape = shapes[i];
                            Moving2 = true;
                            movepos = wp;
                            movetrans = mouseovershape.trans;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the double-clicked shape from its old tab onto the selected one, or does nothing
        /// if it is already there. Its trans is replaced by the translation from partsbb's top-left
        /// to the sheet's top-left, which drops any earlier rotation. For example, partsbb top-left
        /// (0,500) and sheet top-left (1000,1200) give translate(1000,700).
        /// </summary>
        private void trippleBufferViewport2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            StoneTab selectedtab = myTabControl1.SelectedButton.Tag as StoneTab;
            Point2d wp = trippleBufferViewport2.PixelToWCS(e.X, e.Y);
            foreach (StoneShape shape in shapes)
            {
                if (shape.region.Contains(wp))
                {
                    StoneTab tab = IsPlaced(shape);
                    if (tab == selectedtab)
                    {
                        return;
                    }
                    if (tab != null)
                    {
                        tab.shapes.Remove(shape);
                    }
                    //move to sheet in top left corner
                    Point2d tl = partsbb.TopLeft;
                    Point2d tl2 = selectedtab.sheet.Extents.TopLeft;
                    shape.trans = Transform2.Translate(tl2.x - tl.x, tl2.y - tl.y);
                    selectedtab.shapes.Add(shape);
                    trippleBufferViewport1.FlagRedraw();
                    trippleBufferViewport2.FlagRedraw();
                }
            }
        }

        /// <summary>
        /// Ends the right-viewport drag on any button release.
        /// </summary>
        private void trippleBufferViewport2_MouseUp(object sender, MouseEventArgs e)
        {
            Moving2 = false;
            trippleBufferViewport2.FlagRedraw();
        }

        private void trippleBufferViewport1_Tracking(object sender, PointEventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            curpos = e.Position;

            if (Moving)
            {
                // The delta is measured from the drag start, and each moving shape becomes its
                // snapshot times translate(delta). Returning the cursor to the start therefore
                // restores the original positions exactly.
                double dx = curpos.X - movepos.X;
                double dy = curpos.Y - movepos.Y;
                int k = 0;
                foreach (StoneShape shape in shapes)
                {
                    if (shape.Selected)
                    {
                        k++;
                        shape.trans = shape.movetrans * Transform2.Translate(dx, dy);
                    }
                }
                // The hovered shape moves with the drag even when it is not selected.
                if (!mouseovershape.Selected)
                {
                    k++;
                    mouseovershape.trans = mouseovershape.movetrans * Transform2.Translate(dx, dy);
                }

                // Snapping runs only when exactly one shape moves. For example, dragging an
                // unselected shape with nothing else selected gives k=1, while dragging it with
                // two other shapes selected gives k=3 and no snap.
                if (k == 1)
                {
                    Snap(mouseovershape);
                }


                trippleBufferViewport1.FlagRedraw();
                trippleBufferViewport2.FlagRedraw();
            }
            else if (BoxSelection)
            {
                trippleBufferViewport1.FlagRedraw();
            }
            else
            {
                // Hover detection scans the selected tab in list order, and the first shape under
                // the cursor wins. A repaint is requested only when the hover state changes, not
                // on every mouse move.
                bool oldmouseover = mouseover;
                StoneShape oldmouseovershape = mouseovershape;
                mouseover = false;
                mouseovershape = null;
                foreach (StoneShape shape in tab.shapes)
                {
                    if (shape.IsIn(e.Position))
                    {
                        mouseover = true;
                        mouseovershape = shape;
                        break;
                    }
                }
                if (mouseover != oldmouseover || mouseovershape != oldmouseovershape)
                {
                    trippleBufferViewport1.FlagRedraw(false, false);
                }
            }
        }

        /// <summary>
        /// The cursor is mirrored about the drag start, so the delta is the negated movement. For
        /// example, a start of (10,10) and a cursor at (13,10) give curpos (7,10) and a delta of
        /// (-3,0). The delta is rotated by the start transform's rotation before it is appended. As
        /// a result, the texture drawn through the inverse of trans moves with the cursor.
        /// </summary>
        private void trippleBufferViewport2_Tracking(object sender, PointEventArgs e)
        {
            curpos.x = 2 * movepos.x - e.Position.X;
            curpos.y = 2 * movepos.y - e.Position.Y;
            if (Moving2)
            {
                double dx = curpos.X - movepos.X;
                double dy = curpos.Y - movepos.Y;
                Vector2d v = new Vector2d(dx, dy);
                Matrix2d m = DirectDrawUtil.TransformToMatrix(movetrans);
                v.Transform(m.ExtractRotation());
                mouseovershape.trans = movetrans * Transform2.Translate(v.x, v.y);

                trippleBufferViewport1.FlagRedraw();
                trippleBufferViewport2.FlagRedraw();
            }
        }

        /// <summary>
        /// Zooms the left viewport to each sheet in turn and stores the resulting view in that tab,
        /// so switching tabs restores a view per sheet. The first tab's view is then applied, and
        /// the right viewport is fitted to all the parts.
        /// </summary>
        private void StoneForm_Shown(object sender, EventArgs e)
        {
            this.splitContainer1.SplitterDistance = this.splitContainer1.Width / 2;
            foreach (MyTabButton p in myTabControl1.TabButtons)
            {
                StoneTab tab = p.Tag as StoneTab;
                trippleBufferViewport1.ZoomBox(tab.sheet.Extents);
                tab.Transform = trippleBufferViewport1.Transform;
            }
            trippleBufferViewport1.Transform = (myTabControl1.TabButtons[0].Tag as StoneTab).Transform;


            Extents2d ext = new Extents2d();
            foreach (EntityPart part in parts)
            {
                ext.Append(part.Extents);
            }
            trippleBufferViewport2.ZoomBox(ext);
        }

        /// <summary>
        /// Clears the selection on all shapes and cancels any drag or box selection. It then copies
        /// the tab's opacity and color into the controls and restores the tab's stored view.
        /// </summary>
        private void myTabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (myTabControl1.SelectedIndex < 0)
                return;
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            foreach (StoneShape shape in shapes)
            {
                shape.Selected = false;
            }
            Moving = false;
            BoxSelection = false;
            // Assigning the trackbar raises Opacity_ValueChanged, which writes the same value back
            // to the tab.
            OpacityTrackbar.Value = tab.Opactiy;
            colorRadioButton1.Checked = tab.Color == Blue;
            colorRadioButton2.Checked = tab.Color == Red;
            colorRadioButton3.Checked = tab.Color == Green;
            colorRadioButton4.Checked = tab.Color == Cyan;

            trippleBufferViewport1.Transform = tab.Transform;
            trippleBufferViewport1.FlagRedraw();
        }

        /// <summary>
        /// Clearing the hover flag removes the highlight drawn by the overlay on the next repaint.
        /// </summary>
        private void trippleBufferViewport1_MouseLeave(object sender, EventArgs e)
        {
            mouseover = false;
            trippleBufferViewport1.FlagRedraw(true, true);
        }
        private void trippleBufferViewport1_MouseEnter(object sender, EventArgs e)
        {
        }

        private void trippleBufferViewport2_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// KeyPreview is set, so these keys reach the form before the focused control. Escape
        /// cancels the current gesture and clears the selection. Delete rebuilds the selected tab's
        /// list without its selected shapes, so those shapes become unplaced; the source parts are
        /// not touched.
        /// </summary>
        private void StoneForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    Moving = false;
                    BoxSelection = false;
                    foreach (StoneShape shape in shapes)
                    {
                        shape.Selected = false;
                    }
                    trippleBufferViewport1.FlagRedraw();
                    break;

                case Keys.Delete:
                    Moving = false;
                    BoxSelection = false;
                    mouseover = false;
                    StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;

                    List<StoneShape> list = new List<StoneShape>();
                    foreach (StoneShape s in tab.shapes)
                    {
                        if (s.Selected == false)
                            list.Add(s);
                    }
                    tab.shapes = list;
                    trippleBufferViewport1.FlagRedraw();
                    trippleBufferViewport2.FlagRedraw();
                    break;
            }
        }

        private void Opacity_ValueChanged(object sender, EventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            tab.Opactiy = OpacityTrackbar.Value;
            trippleBufferViewport1.FlagRedraw();
        }

        /// <summary>
        /// Moving focus away from a control raises its Validated event, so a pending PartDistance
        /// edit is applied before the transfer.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            panel2.Focus();
            TransferAll();

        }

        /// <summary>
        /// Moves every shape that is not on the selected tab onto it, placed at the
        /// partsbb-anchored position, and removes it from its old tab first. Shapes already on the
        /// tab keep their trans. The loop walks the shapes list, not the tab lists, so removing
        /// shapes from the tabs during the loop is allowed.
        /// </summary>
        void TransferAll()
        {
            StoneTab selectedtab = myTabControl1.SelectedButton.Tag as StoneTab;
            foreach (StoneShape shape in shapes)
            {
                StoneTab tab = IsPlaced(shape);
                if (tab != selectedtab)
                {
                    if (tab != null)
                    {
                        tab.shapes.Remove(shape);
                    }
                    //move to sheet in top left corner
                    Point2d tl = partsbb.TopLeft;
                    Point2d tl2 = selectedtab.sheet.Extents.TopLeft;
                    shape.trans = Transform2.Translate(tl2.x - tl.x, tl2.y - tl.y);
                    selectedtab.shapes.Add(shape);
                }
            }
            trippleBufferViewport1.FlagRedraw();
            trippleBufferViewport2.FlagRedraw();
        }

        /// <summary>
        /// Adds only shapes that are on no tab; shapes on other tabs stay where they are.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            panel2.Focus();
            StoneTab selectedtab = myTabControl1.SelectedButton.Tag as StoneTab;
            foreach (StoneShape shape in shapes)
            {
                if (IsPlaced(shape) == null)
                {
                    Point2d tl = partsbb.TopLeft;
                    Point2d tl2 = selectedtab.sheet.Extents.TopLeft;
                    shape.trans = Transform2.Translate(tl2.x - tl.x, tl2.y - tl.y);
                    selectedtab.shapes.Add(shape);
                }
            }
            trippleBufferViewport1.FlagRedraw();
            trippleBufferViewport2.FlagRedraw();
        }

        /// <summary>
        /// For every tab, erases the parts on its sheet whose StoneGUID matches a shape. It then
        /// adds a copy of each shape on the tab, transformed by the shape's trans. The button's
        /// DialogResult is OK, so the dialog closes after this handler runs.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            panel2.Focus();
     
            foreach (MyTabButton p in myTabControl1.TabButtons)
            {
                StoneTab tab = p.Tag as StoneTab;

                foreach (LinkListNode<Entity> lle in CamAPI.FindAllEntityPartsAndCutordersOnSheet(tab.sheet, false))
                {
                    EntityPart part = lle.Data as EntityPart;
                    if (part != null)
                    {
                        foreach (StoneShape shape in shapes)
                        {
                            if (shape.prt.StoneGUID == part.StoneGUID)
                            {
                                CoreAPI.CurrentDrawing.EraseEntity(lle);
                            }
                        }
                    }
                }

                foreach (StoneShape shape in tab.shapes)
                {
                    // The copy leaves the input part unchanged. Applying trans maps it from its
                    // original position to its place on the sheet.
                    EntityPart nep = new EntityPart(shape.prt);
                    nep.Transform(DirectDrawUtil.TransformToMatrix(shape.trans));
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, nep);
                }
            }
        }

        /// <summary>
        /// Each color handler sets all four buttons explicitly, so exactly one shows as checked,
        /// then stores its color in the selected tab.
        /// </summary>
        private void colorRadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            colorRadioButton1.Checked = true;
            colorRadioButton2.Checked = false;
            colorRadioButton3.Checked = false;
            colorRadioButton4.Checked = false;

            tab.Color = Blue;
            trippleBufferViewport1.FlagRedraw();
        }

        private void colorRadioButton2_CheckedChanged(object sender, EventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            colorRadioButton1.Checked = false;
            colorRadioButton2.Checked = true;
            colorRadioButton3.Checked = false;
            colorRadioButton4.Checked = false;
            tab.Color = Red;
            trippleBufferViewport1.FlagRedraw();
        }

        private void colorRadioButton3_CheckedChanged(object sender, EventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            colorRadioButton1.Checked = false;
            colorRadioButton2.Checked = false;
            colorRadioButton3.Checked = true;
            colorRadioButton4.Checked = false;
            tab.Color = Green;
            trippleBufferViewport1.FlagRedraw();
        }

        private void colorRadioButton4_CheckedChanged(object sender, EventArgs e)
        {
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            colorRadioButton1.Checked = false;
            colorRadioButton2.Checked = false;
            colorRadioButton3.Checked = false;
            colorRadioButton4.Checked = true;
            tab.Color = Cyan;
            trippleBufferViewport1.FlagRedraw();
        }

     

        /// <summary>
        /// After confirmation, nests the selected tab's source parts on its sheet. Each shape then
        /// takes its trans from the nested part with the same StoneGUID. Shapes with no match keep
        /// their current trans.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            panel2.Focus();
            if (CoreAPI.ConfirmOverwriteTools(LTF.NEST) == false)
            {
                return;
            }
            StoneTab tab = myTabControl1.SelectedButton.Tag as StoneTab;
            if (tab.shapes.Count > 0)
            {
                var working = BevAPI.ShowNonModalInfo(LTF.Working, LTF.NEST);
                NestCNSMelbelia.LISPMelbelia nestCNSMelbelia = new NestCNSMelbelia.LISPMelbelia(4.0);
                foreach (StoneShape shape in tab.shapes)
                {
                    LinkListNode<Entity> lln = new LinkListNode<Entity>();
                    lln.Data = shape.prt;
                    nestCNSMelbelia.AddPart(lln, 1, 0, NestCNSMelbelia.RotSteps.None, false, NestCNSMelbelia.PriorityEnum.None, true);
                }
                LinkListNode<Entity> lls = new LinkListNode<Entity>();
                lls.Data = tab.sheet;
                nestCNSMelbelia.AddSheet(lls);
                List<List<object>> result = nestCNSMelbelia.Run(1, 1);
                List<LinkListNode<Entity>> nested = new List<LinkListNode<Entity>>();
                foreach (List<Object> objs in result)
                {
                    foreach (object o in objs)
                    {
                        LinkListNode<Entity> lln = o as LinkListNode<Entity>;
                        if (lln.Data is EntityPart) nested.Add(lln);
                    }
                }
                // The nested entities are erased right after they are read, so only the shape
                // transforms keep the result.
                CoreAPI.CurrentDrawing.EraseEntities(nested);
                foreach (StoneShape shape in tab.shapes)
                {
                    Transform2 t = GetTransform(shape.prt, nested);
                    if (t != null)
                    {
                        shape.trans = t;
                    }
                }

                working.Dispose();
                trippleBufferViewport1.FlagRedraw();
                trippleBufferViewport2.FlagRedraw();
            }
        }

        /// <summary>
        /// Uses the first nested part with the same StoneGUID and computes the inverse source
        /// matrix times the nested matrix, the same derivation the constructor uses. Returns null
        /// when no part matches.
        /// </summary>
        Transform2 GetTransform(EntityPart prt, List<LinkListNode<Entity>> nested)
        {
            foreach (LinkListNode<Entity> lln in nested)
            {
                EntityPart p = lln.Data as EntityPart;
                if (prt.StoneGUID == p.StoneGUID)
                {
                    Matrix2d m = prt.Matrix.Inverse * p.Matrix;
                    return DirectDrawUtil.MatrixToTransform(m);
                }
            }
            return null;
        }
      
        /// <summary>
        /// Index 0 uses the material part distance, 1 the machine tool diameter and 2 the stored
        /// custom value. Only index 2 lets the user edit the field. The offsets are always
        /// recomputed afterwards.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

            PartDistance.Enabled = comboBox1.SelectedIndex == 2;
            if (comboBox1.SelectedIndex == 0) //as planned
            {
                PartDistance.Value = mat.PartDistance;
            }
            else if (comboBox1.SelectedIndex == 1) //as drivable
            {
                PartDistance.Value = mac.ToolDiameter;
            }
            else //custom
            {
                PartDistance.Value = partdist;
            }
            UpdateOffset();
        }

        /// <summary>
        /// The edit is stored as the custom distance only when the field is enabled, which happens
        /// only in custom mode.
        /// </summary>
        private void PartDistance_Validated(object sender, EventArgs e)
        {
            if (PartDistance.Enabled)
            {
                this.partdist = PartDistance.Value;
            }
            UpdateOffset();
        }

        /// <summary>
        /// Offsets every shape, placed or not, by half the distance. Two neighbours whose offsets
        /// just touch then keep the full distance between them; for example, a distance of 4 gives
        /// offsets of 2 each and a gap of 4.
        /// </summary>
        private void UpdateOffset()
        {
            foreach (StoneShape shape in shapes)
            {
                shape.Offset(PartDistance.Value * 0.5);
            }
            trippleBufferViewport1.FlagRedraw(false, true);
        }

        /// <summary>
        /// Load runs before Shown. With a single sheet and no shapes on it, every shape is
        /// transferred onto that sheet automatically.
        /// </summary>
        private void StoneForm_Load(object sender, EventArgs e)
        {
            if ((myTabControl1.TabButtons.Count == 1) && (myTabControl1.SelectedButton.Tag as StoneTab).shapes.Count <= 0)
            {
                TransferAll();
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

        /// <summary>
        /// Builds the split viewports, the tab strip and the side panel, and wires the events used
        /// above. Texts and layout come from resources. The OK and Cancel buttons close the dialog
        /// through their DialogResult, and the form opens maximized with KeyPreview set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoneForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button5 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.trippleBufferViewport1 = new TrippleBufferViewport();
            this.trippleBufferViewport2 = new TrippleBufferViewport();
            this.PartDistance = new UniEdit();
            this.colorRadioButton4 = new ColorRadioButton();
            this.colorRadioButton3 = new ColorRadioButton();
            this.colorRadioButton2 = new ColorRadioButton();
            this.colorRadioButton1 = new ColorRadioButton();
            this.OpacityTrackbar = new MyTrackBar();
            this.myTabControl1 = new MyTabControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OpacityTrackbar)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.trippleBufferViewport1);
            this.splitContainer1.Panel2.Controls.Add(this.trippleBufferViewport2);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.myTabControl1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.PartDistance);
            this.panel2.Controls.Add(this.button5);
            this.panel2.Controls.Add(this.colorRadioButton4);
            this.panel2.Controls.Add(this.colorRadioButton3);
            this.panel2.Controls.Add(this.colorRadioButton2);
            this.panel2.Controls.Add(this.colorRadioButton1);
            this.panel2.Controls.Add(this.button4);
            this.panel2.Controls.Add(this.button3);
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.OpacityTrackbar);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2")});
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.Name = "button5";
            this.toolTip1.SetToolTip(this.button5, resources.GetString("button5.ToolTip"));
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button4
            // 
            this.button4.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button4, "button4");
            this.button4.Name = "button4";
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.toolTip1.SetToolTip(this.button3, resources.GetString("button3.ToolTip"));
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.toolTip1.SetToolTip(this.button2, resources.GetString("button2.ToolTip"));
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.toolTip1.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // trippleBufferViewport1
            // 
            this.trippleBufferViewport1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.trippleBufferViewport1, "trippleBufferViewport1");
            this.trippleBufferViewport1.Name = "trippleBufferViewport1";
            this.trippleBufferViewport1.Tracking += new PointEventHandler(this.trippleBufferViewport1_Tracking);
            this.trippleBufferViewport1.RedrawWorld += new RedrawEventHandler(this.trippleBufferViewport1_RedrawWorld);
            this.trippleBufferViewport1.RedrawOverlay += new RedrawEventHandler(this.trippleBufferViewport1_RedrawOverlay);
            this.trippleBufferViewport1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport1_MouseDown);
            this.trippleBufferViewport1.MouseEnter += new System.EventHandler(this.trippleBufferViewport1_MouseEnter);
            this.trippleBufferViewport1.MouseLeave += new System.EventHandler(this.trippleBufferViewport1_MouseLeave);
            this.trippleBufferViewport1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport1_MouseUp);
            // 
            // trippleBufferViewport2
            // 
            this.trippleBufferViewport2.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.trippleBufferViewport2, "trippleBufferViewport2");
            this.trippleBufferViewport2.Name = "trippleBufferViewport2";
            this.trippleBufferViewport2.Tracking += new PointEventHandler(this.trippleBufferViewport2_Tracking);
            this.trippleBufferViewport2.RedrawWorld += new RedrawEventHandler(this.trippleBufferViewport2_RedrawWorld);
            this.trippleBufferViewport2.RedrawOverlay += new RedrawEventHandler(this.trippleBufferViewport2_RedrawOverlay);
            this.trippleBufferViewport2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport2_MouseDoubleClick);
            this.trippleBufferViewport2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport2_MouseDown);
            this.trippleBufferViewport2.MouseLeave += new System.EventHandler(this.trippleBufferViewport2_MouseLeave);
            this.trippleBufferViewport2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trippleBufferViewport2_MouseUp);
            // 
            // PartDistance
            // 
            this.PartDistance.DecimalPlaces = 2;
            this.PartDistance.DefaultColor = System.Drawing.Color.Blue;
            this.PartDistance.EditUnit = UnitType.Millimeter;
            this.PartDistance.EditValue = 0D;
            this.PartDistance.FixedDecimals = true;
            resources.ApplyResources(this.PartDistance, "PartDistance");
            this.PartDistance.MinValue = 0D;
            this.PartDistance.MinValueEnabled = true;
            this.PartDistance.Name = "PartDistance";
            this.PartDistance.TextBackColor = System.Drawing.SystemColors.Window;
            this.PartDistance.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.PartDistance.USDecimalPlaces = 3;
            this.PartDistance.USEditUnit = UnitType.Inch;
            this.PartDistance.ValueUnit = UnitType.Millimeter;
            this.PartDistance.Validated += new System.EventHandler(this.PartDistance_Validated);
            // 
            // colorRadioButton4
            // 
            this.colorRadioButton4.BackColor = System.Drawing.Color.Aqua;
            this.colorRadioButton4.Checked = false;
            resources.ApplyResources(this.colorRadioButton4, "colorRadioButton4");
            this.colorRadioButton4.Name = "colorRadioButton4";
            this.colorRadioButton4.CheckedChanged += new System.EventHandler(this.colorRadioButton4_CheckedChanged);
            // 
            // colorRadioButton3
            // 
            this.colorRadioButton3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.colorRadioButton3.Checked = false;
            resources.ApplyResources(this.colorRadioButton3, "colorRadioButton3");
            this.colorRadioButton3.Name = "colorRadioButton3";
            this.colorRadioButton3.CheckedChanged += new System.EventHandler(this.colorRadioButton3_CheckedChanged);
            // 
            // colorRadioButton2
            // 
            this.colorRadioButton2.BackColor = System.Drawing.Color.Red;
            this.colorRadioButton2.Checked = false;
            resources.ApplyResources(this.colorRadioButton2, "colorRadioButton2");
            this.colorRadioButton2.Name = "colorRadioButton2";
            this.colorRadioButton2.CheckedChanged += new System.EventHandler(this.colorRadioButton2_CheckedChanged);
            // 
            // colorRadioButton1
            // 
            this.colorRadioButton1.BackColor = System.Drawing.Color.Blue;
            this.colorRadioButton1.Checked = false;
            resources.ApplyResources(this.colorRadioButton1, "colorRadioButton1");
            this.colorRadioButton1.Name = "colorRadioButton1";
            this.colorRadioButton1.CheckedChanged += new System.EventHandler(this.colorRadioButton1_CheckedChanged);
            // 
            // OpacityTrackbar
            // 
            resources.ApplyResources(this.OpacityTrackbar, "OpacityTrackbar");
            this.OpacityTrackbar.LargeChange = 10;
            this.OpacityTrackbar.Maximum = 100;
            this.OpacityTrackbar.Name = "OpacityTrackbar";
            this.OpacityTrackbar.TickFrequency = 10;
            this.toolTip1.SetToolTip(this.OpacityTrackbar, resources.GetString("OpacityTrackbar.ToolTip"));
            this.OpacityTrackbar.Value = 20;
            this.OpacityTrackbar.ValueChanged += new System.EventHandler(this.Opacity_ValueChanged);
            // 
            // myTabControl1
            // 
            this.myTabControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.myTabControl1, "myTabControl1");
            this.myTabControl1.Name = "myTabControl1";
            this.myTabControl1.RightClickIndex = 0;
            this.myTabControl1.SelectedButton = null;
            this.myTabControl1.SelectedIndex = 3;
            this.myTabControl1.SelectedIndexChanged += new System.EventHandler(this.myTabControl1_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // StoneForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "StoneForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.StoneForm_Load);
            this.Shown += new System.EventHandler(this.StoneForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StoneForm_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OpacityTrackbar)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
