/*
 * Lets the user build, edit and delete ruled bevels for one placed part, showing each bevel as a
 * 3D preview beside a list of bevels. The bevels live in the part definition's RuledBevels
 * collection, and the list box items and the ents preview lists are kept at the same indices as
 * that collection. Every add, edit and delete updates all three together. Adding hides the form,
 * runs drawing prompts to pick contours, points or regions, then converts the picked geometry from
 * drawing to part coordinates. On show, angles load from user settings and existing bevels are
 * previewed; on close, the angles are written back.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;
using DALVEREX.Genamo;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using EyeshotEntity = devDept.Eyeshot.Entities.Entity;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Control;
using System.Drawing;
using Point = DALVEREX.Genamo.Point2d;

namespace Cam2d2 {
    public class RuledBevelForm : Form
    {
        System.ComponentModel.IContainer components;
        Panel panel1;
        devDept.Eyeshot.Control.Design singleViewportLayout1;
        Button button2;
        Button button4;
        ListBox listBox1;
        Button button14;
        Button button13;
        Button button5;
        Button button1;
        Label label2;
        Label label1;
        Label label4;
        Label label3;
        Button button3;
        /// <summary>
        /// The placed part whose definition, part.Part.Part, owns the bevels; its Matrix maps part
        /// coordinates to drawing coordinates, and its Inverse maps picked drawing geometry back.
        /// </summary>
        EntityPart part;
        ToolTip toolTip1;
        /// <summary>
        /// Records how the form ended; the close handler sets it to Closing on every close.
        /// </summary>
        internal CutBevelFormAction Action;
        /// <summary>
        /// Material and machine read once in the constructor: the thickness gives the bevel depth
        /// and the grid plane, and the machine's HeadMaxTilt caps both angles.
        /// </summary>
        Material2 mat;
        Machine2 mac;
        /// <summary>
        /// Uniform bevel angle in degrees; loaded in the Shown handler, changed through GetAngles,
        /// saved on close.
        /// </summary>
        double Ang;
        /// <summary>
        /// Upper angle limit in degrees, kept at least as large as Ang and no larger than the head
        /// tilt when loaded.
        /// </summary>
        double MaxAng;
        /// <summary>
        /// One list of preview entities per bevel, at the same index as the bevel's list box item
        /// and its entry in RuledBevels; removing or replacing an entry must also update the
        /// viewport's entity list.
        /// </summary>
        List<List<EyeshotEntity>> ents = new List<List<EyeshotEntity>>(); 
        
        /// <summary>
        /// ent.Data must be an EntityPart; otherwise part is null and every later use of it fails.
        /// </summary>
        public RuledBevelForm(LinkListNode<DALVEREX.DORROTRA.Entity> ent) {
            InitializeComponent ();
            Translator.TranslateForm(this, true);
            part = ent.Data as EntityPart;
            CamAPI.GetMatMac(out mat, out mac);
            
            var v = singleViewportLayout1;
            v.MouseDoubleClick +=  v_MouseDoubleClick;
            // These bindings replace the viewport's mouse settings made in InitializeComponent,
            // which runs earlier in this constructor.
            v.Viewports[0].Pan.MouseButton = new MouseButton(MouseButtons.Middle, modifierKeys.None);
            v.Viewports[0].Rotate.MouseButton = new MouseButton(MouseButtons.Right, modifierKeys.None);
            v.Viewports[0].Zoom.MouseButton = new MouseButton(MouseButtons.Middle, modifierKeys.Ctrl);
            v.Viewports[0].ToolBar.Visible = false;
            v.Viewports[0].Grids[0].AutoSize = true;
            v.Viewports[0].Grids[0].AutoStep = true;
            // Wheel zoom direction follows the application-wide ReverseZoom setting.
            v.Viewports[0].Zoom.ReverseMouseWheel = CoreAPI.SystemVariables.ReverseZoom;
            v.Rendered.ShadowMode = shadowType.None;
            v.Rendered.PlanarReflections = false;
            v.ContextMenuStrip = new ContextMenuStrip ();
            // Items are cleared whenever the menu opens so the viewport shows no context menu
            // entries.
            v.ContextMenuStrip.Opening += (_, __) => v.ContextMenuStrip.Items.Clear ();
            
            // The grid lies at the bottom face, one material thickness below the top at z 0.
            singleViewportLayout1.Viewports[0].Grids[0].Plane.Origin = new Point3D(0, 0, -mat.Thickness);
            singleViewportLayout1.ActiveViewport.OriginSymbol.Visible = false;
            singleViewportLayout1.Rendered.SilhouettesDrawingMode = silhouettesDrawingType.None;
            singleViewportLayout1.Rendered.ShowEdges = false;
            singleViewportLayout1.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Only a middle-button double click reacts, fitting the whole scene into the viewport; the
        /// handler is attached only to singleViewportLayout1, so sender is that control.
        /// </summary>
        void v_MouseDoubleClick (object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Middle) {
                var v = sender as Model;
                v.ZoomFit ();
            }
        }

        internal void Highlight(Painter p) {
        }
        
        /// <summary>
        /// Clears every viewport entity, then shows the part's original contours as a translucent
        /// solid plus red outline curves. Bevel previews must be added after this call, because the
        /// clear would remove them.
        /// </summary>
        void ViewAdvanced() {
            var pd = part.Part.Part;
            singleViewportLayout1.Entities.Clear ();
            // When no solid can be built, only the red outlines are shown.
            var solid = Eyeshot.CreateSolid(pd.Original, null);
            if (solid != null) {
                // Alpha 150 of 255 keeps the solid see-through so bevel surfaces inside it stay
                // visible.
                solid.Color = Color.FromArgb (150, ColorUtil.DORROTRAIntToColor (117));
                solid.ColorMethod = colorMethodType.byLayer;
                singleViewportLayout1.Entities.Add (solid);
            }
            foreach (var p in pd.Original) {
                singleViewportLayout1.Entities.Add (Eyeshot.ToCurve (p.ToPoly (), 0, Color.Red));
            }
            singleViewportLayout1.Invalidate ();
        }

        /// <summary>
        /// Runs once when the form appears: loads and clamps the angles, redraws the part, then
        /// builds one preview per existing bevel. ents and listBox1 are filled in the same loop so
        /// their indices match RuledBevels.
        /// </summary>
        void RuledBevelForm_Shown(object sender, EventArgs e) {
            label3.Text = Messages.DegreeMark;
            label4.Text = Messages.DegreeMark;
            using (UserConfig uc = new UserConfig (Messages.RCBSect, false, false)) {
                // Default angle is 15 degrees or the machine's max tilt if smaller; stored values
                // are clamped to the head tilt, and the max angle is raised to at least the angle.
                // Example: tilt 10, stored angle 20, stored max 8 gives angle 10 and max 10.
                Ang = uc.Real(Messages.RCBAngle, Math.Min (15, mac.HeadMaxTilt));
                MaxAng = uc.Real(Messages.RCBMaxAngleCfg, mac.HeadMaxTilt);
                if (Ang > mac.HeadMaxTilt) {
                    Ang = mac.HeadMaxTilt;
                }
                if (MaxAng > mac.HeadMaxTilt) {
                    MaxAng = mac.HeadMaxTilt;
                }
                if (Ang > MaxAng)
                    MaxAng = Ang;
            }
            
            ViewAdvanced();
            // Each bevel's preview is appended to ents and to the list at the same position it has
            // in RuledBevels.
            foreach (RuledBevel rb in part.Part.Part.RuledBevels) {
                var ve = rb.CalcAdvBevel(mat.Thickness, 0.01);
                ents.Add(ve);
                singleViewportLayout1.Entities.AddRange(ve);
                listBox1.Items.Add (rb);
            }
            // Setting the index raises SelectedIndexChanged, which colours the first bevel as
            // selected and fills the angle labels; with no bevels the labels keep the plain degree
            // mark.
            if (listBox1.Items.Count > 0)
                listBox1.SelectedIndex = 0;
            // ZoomFit runs after all bevel entities are added so the fit covers them too.
            singleViewportLayout1.ZoomFit ();
            singleViewportLayout1.Refresh ();
            
        }
        
        /// <summary>
        /// Angles are saved on every close so the next session starts from them.
        /// </summary>
        void RuledBevelForm_FormClosing(object sender, FormClosingEventArgs e) {
            Action = CutBevelFormAction.Closing;
            using (UserConfig uc = new UserConfig (Messages.RCBSect, false, false)) {
                uc[Messages.RCBAngle] = Ang;
                uc[Messages.RCBMaxAngleCfg] = MaxAng;
            }
        }

        /// <summary>
        /// Builds a ruled bevel between two contours. The user picks the top contour, then the
        /// bottom one, then a first and a second connection point on each, and the stretches
        /// between the points become the bevel's two sides. Any cancelled prompt shows the form
        /// again and leaves the bevel list, ents and the part unchanged.
        /// </summary>
        void button13_Click (object sender, EventArgs e) {
            // The form is hidden while the user picks in the drawing and shown again on every exit
            // path.
            Visible = false;
            // Candidates are the part's own contours moved into drawing space plus every line,
            // poly, circle, arc, ellipse and spline in model space; indices into polys identify
            // the picks below.
            List<Poly2d> polys = new List<Poly2d>();
            foreach (PartPoly pp in part.Part.Part.Geometry) {
                var pl = pp.ToPoly();
                // Part contours are moved by the part matrix so they line up with drawing
                // entities, which already use drawing coordinates.
                pl.Transform(part.Matrix);
                polys.Add(pl);
            }
            foreach (PartPoly pp in part.Part.Part.OtherObjects) {
                var pl = pp.ToPoly();
                pl.Transform(part.Matrix);
                polys.Add(pl);
            }
            // Drawing entities are added untransformed; other entity types are ignored.
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) => {
                if (ent.Data is EntityPoly) {
                    polys.Add((ent.Data as EntityPoly).ToPoly());
                } else if (ent.Data is EntityLine) {
                    polys.Add((ent.Data as EntityLine).ToPoly());
                } else if (ent.Data is EntityCircle) {
                    polys.Add((ent.Data as EntityCircle).ToPoly());
                } else if (ent.Data is EntityArc) {
                    polys.Add((ent.Data as EntityArc).ToPoly());
                } else if (ent.Data is EntityEllipse) {
                    polys.Add((ent.Data as EntityEllipse).ToPoly());
                } else if (ent.Data is EntitySpline) {
                    polys.Add((ent.Data as EntitySpline).ToPoly());
                }
            });
            // Top contour is highlighted red and bottom blue in every following prompt.
            int fidx = SelectPoly(polys, 0xFF0000, LTF.Top);
            if (fidx < 0) {
                Visible = true;
                return;
            }
            // The same contour may be picked for top and bottom; the index is taken as is.
            int fidx2 = SelectPoly(polys, 0xFF, LTF.Bottom);
            if (fidx2 < 0) {
                Visible = true;
                return;
            }
            // Paths are built once here and reused by the preview callbacks, which redraw on every
            // cursor move.
            GFXPath path1 = polys[fidx].ToPath();
            GFXPath path2 = polys[fidx2].ToPath();
            Point p1;
            // The callback runs while the cursor moves, drawing a rubber line from the cursor to
            // its nearest point on the top contour, with that contour highlighted.
            if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyFirstConnection, (s) => {
                Point lp = polys[fidx].ClosestPoint(s.TrackingPoint);
                s.DrawWorldLine(s.TrackingPoint, lp);
                Painter p = s.GetPainter();
                p.Color = 0xFF0000;
                p.LineWidth = 4;
                p.DrawPathT(path1);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK) {
                Visible = true;
                return;
            }
            // The raw pick may lie off the contour, so it is snapped to the nearest point on it.
            p1 = polys[fidx].ClosestPoint(p1);
            Poly2d p1poly = polys[fidx];
            Point p2;
            if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyFirstConnection, (s) => {
                Point lp = polys[fidx2].ClosestPoint(s.TrackingPoint);
                s.DrawWorldLine(s.TrackingPoint, lp);
                Painter p = s.GetPainter();
                // The snapped first top point is marked with a circle and joined to the tracked
                // bottom point, previewing the first connection line.
                p.DrawMarkT(p1.x, p1.y, MarkType.Circle, 5);
                p.DrawLineT(p1.x, p1.y, lp.x, lp.y);
                p.Color = 0xFF;
                p.LineWidth = 4;
                p.DrawPathT(path2);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK) {
                Visible = true;
                return;
            }
            // Snapped like p1, so both connection endpoints lie exactly on their contours.
            p2 = polys[fidx2].ClosestPoint(p2);
            Poly2d p2poly = polys[fidx2];
            // For an open top contour the second point defaults to the end farther from the first
            // pick (param below 0.5 means near the start, so the end is offered); for a closed
            // contour it defaults to the first pick itself so pressing Close yields a full loop.
            Point bp = p1poly.Param(p1) < 0.5 ? p1poly.End : p1poly.Start;
            if (p1poly.Closed) {
                bp = new Point(p1);
            }
            Point p3;
            // Only Cancel aborts here; any other result, including Close, continues with the
            // default point bp.
            if (CoreAPI.GetPoint(out p3, bp, LTF.SpecifySecondConnection + Messages.MSKOr + LTF.Close + Messages.ESCToCancel,
                (s) => {
                    Point lp = p1poly.ClosestPoint(s.TrackingPoint);
                    s.DrawWorldLine(s.TrackingPoint, lp);
                    Painter p = s.GetPainter();
                    // The first connection line stays visible while the second top point is
                    // chosen.
                    p.DrawLineT(p1.x, p1.y, p2.x, p2.y);
                    p.Color = 0xFF0000;
                    p.LineWidth = 4;
                    p.DrawPathT(path1);
                }, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) {
                Visible = true;
                return;
            }
            // The result is snapped to the top contour whether it came from a pick or from the
            // default point.
            p3 = p1poly.ClosestPoint(p3);

            // Same default rule on the bottom contour. Example: p2 at param 0.8 is near the end,
            // so Start is offered; a closed bottom contour offers p2 itself.
            bp = p2poly.Param(p2) < 0.5 ? p2poly.End : p2poly.Start;
            if (p2poly.Closed) {
                bp = new Point(p2);
            }
            Point p4;
            if (CoreAPI.GetPoint(out p4, bp, LTF.SpecifySecondConnection + Messages.MSKOr + LTF.Close + Messages.ESCToCancel,
                (s) => {
                    Point lp = p2poly.ClosestPoint(s.TrackingPoint);
                    s.DrawWorldLine(s.TrackingPoint, lp);
                    Painter p = s.GetPainter();
                    p.DrawLineT(p1.x, p1.y, p2.x, p2.y);
                    // Both connection lines are previewed: p1 to p2 fixed, and p3 to the tracked
                    // bottom point.
                    p.DrawLineT(p3.x, p3.y, lp.x, lp.y);
                    p.DrawMarkT(p3.x, p3.y, MarkType.Circle, 5);
                    p.Color = 0xFF;
                    p.LineWidth = 4;
                    p.DrawPathT(path2);
                }, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) {
                Visible = true;
                return;
            }
            p4 = p2poly.ClosestPoint(p4);
            // A closed top contour has two stretches between p1 and p3, so the user chooses a
            // side; an open one takes the second piece returned by Split.
            if (p1poly.Closed) {
                p1poly = SelectPoly(p1poly, p1, p3);
            } else {
                p1poly = p1poly.Split(p1, p3)[1];
            }
            // Null here means the side prompt was cancelled.
            if (p1poly == null) {
                Visible = true;
                return;
            }
            if (p1.Distance(p3) > 0.0001) {
                // Orients the top piece so it starts at the first connection point; skipped when
                // both points coincide because then start-to-point distances cannot tell
                // direction.
                if (p1poly.Start.Distance(p1) > p1poly.Start.Distance(p3)) {
                    p1poly.Reverse();
                }
            }
            // Preview path for choosing the bottom side: first bottom point, the oriented top
            // piece, then the second bottom point, so the user sees which bottom side pairs with
            // it.
            Poly2d poly1 = new Poly2d ();
            poly1.Add(p2);
            poly1.Add(p1poly, false);
            poly1.Add(p4);
            // The blue preview poly1 is drawn while the bottom side is chosen, so the user can
            // match it against the top piece.
            if (p2poly.Closed) {
                p2poly = SelectPoly(p2poly, p2, p4, poly1.ToPath());
            } else {
                p2poly = p2poly.Split(p2, p4)[1];
            }
            if (p2poly == null) {
                Visible = true;
                return;
            }
            // The bottom piece is oriented to start at p2, so both pieces run from the first
            // connection to the second and node i of one faces node i of the other.
            if (p2.Distance(p4) > 0.0001) {
                if (p2poly.Start.Distance(p2) > p2poly.Start.Distance(p4)) {
                    p2poly.Reverse();
                }
            }
            
            // Contours were picked in drawing coordinates (geometry was moved by the part matrix);
            // the bevel is stored in part coordinates, so the inverse matrix is applied last.
            p1poly.Transform(part.Matrix.Inverse);
            p2poly.Transform(part.Matrix.Inverse);

            // Top contour sits at z 0 and bottom at minus the material thickness, matching the
            // grid plane set in the constructor.
            RuledBevel rb = new RuledBevel(p1poly, p2poly, 0, -mat.Thickness);
            // Must run after the bevel holds both oriented pieces, because it reads rb.p1 and
            // rb.p2.
            AutoConnect(rb);
            // The new bevel is appended to RuledBevels, listBox1 and ents together, keeping their
            // indices aligned.
            part.Part.Part.RuledBevels.Add(rb);            
            listBox1.Items.Add (rb);
            var ve = rb.CalcAdvBevel(mat.Thickness, 0.01);
            ents.Add(ve);
            singleViewportLayout1.Entities.AddRange(ve);
            // Selecting the new last item colours its preview as selected and shows its angles.
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            Visible = true;
        }

        /// <summary>
        /// Adds a connection pair for every interior node when both contours have the same edge
        /// count, pairing node i of the top with node i of the bottom by their parameters.
        /// Endpoints (param 0 or 1) are skipped, and pairs go before the last entry of con so its
        /// final element stays last.
        /// </summary>
        void AutoConnect(RuledBevel rb) {
            // rb.con must already hold at least one entry; with none the insert index is -1 and
            // Insert throws. Example: both pieces with three edges and params 0, 0.4, 0.7, 1 on
            // the top and 0, 0.5, 0.8, 1 on the bottom give pairs (0.4, 0.5) and (0.7, 0.8) before
            // the last entry.
            Poly2d p1 = rb.p1, p2 = rb.p2;
            if (p1.EdgeCount == p2.EdgeCount) {
                for (int i = 0; i < p1.NodeCount; i++) {
                    double p = p1.Param(p1[i]);
                    double p1p = p2.Param(p2[i]);
                    if (p > 0 && p < 1 && p1p > 0 && p1p < 1) {
                        rb.con.Insert(rb.con.Count - 1, new Pair<double,double>(p, p1p));
                    }
                }
            }
        }
        
        /// <summary>
        /// Opens the edit dialog modally, passing it the viewport, ents and idx. After it closes,
        /// the list text, the selection and the part cache are refreshed. A negative idx does
        /// nothing.
        /// </summary>
        void EditBevel (RuledBevel rb, int idx) {
            if (idx < 0)
                return;
            // The dialog is disposed when it closes, by the using block.
            using (RuledBevelEditForm rbf = new RuledBevelEditForm(rb, part.Part.Part, singleViewportLayout1, ents, idx)) {
                rbf.ShowDialog();
            }
            // Reinserting the same item forces the list box to redraw its text after the edit.
            object o = listBox1.Items[idx];
            listBox1.Items.RemoveAt(idx);
            listBox1.Items.Insert (idx, o);
            listBox1.SelectedIndex = idx;
            // The part cache is dropped so the main drawing reflects the edited bevel.
            part.Part.Part.Uncache ();
            CoreAPI.Redraw ();
        }
        
        /// <summary>
        /// Toggles polys in and out of the selection on each pick until the point prompt ends with
        /// anything but OK.
        /// </summary>
        List<int> SelectPolys(List<Poly2d> polys) {
            List<GFXPath> paths = new List<GFXPath> ();
            foreach (Poly2d pl in polys) {
                paths.Add (pl.ToPath());
            }
            List<int> sel = new List<int> ();
            
            for (;;) {
                Point pt;
                // idx is updated by the hover callback; after the pick it is recomputed from the
                // confirmed point so the toggled index matches where the user clicked.
                int idx = 0;
                if (CoreAPI.GetPoint (out pt, null, LTF.SelectObject, (s) => {
                    GetClosestPoint(s.TrackingPoint, polys, out idx);
                    Painter p = s.GetPainter();
                    p.Color = 0xFF;
                    p.LineWidth = 3;
                    foreach (int i in sel) {
                        p.DrawPathT (paths[i]);
                    }
                    p.Color = 0xFF0000;
                    p.LineWidth = 4;
                    p.DrawPathT (paths[idx]);
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK) {
                    break;
                }
                GetClosestPoint(pt, polys, out idx);
                if (sel.Contains(idx))
                    sel.Remove(idx);
                else
                    sel.Add(idx);
            }
            return sel;
        }
        
        /// <summary>
        /// Returns the index last hovered before the pick, or -1 when the prompt is not confirmed.
        /// </summary>
        int SelectPoly(List<Poly2d> polys, int col, string prompt) {
            List<GFXPath> paths = new List<GFXPath> ();
            foreach (Poly2d pl in polys) {
                paths.Add (pl.ToPath());
            }
            Point pt;
            int res = -1;
            if (CoreAPI.GetPoint (out pt, null, prompt, (s) => {
                int idx;
                GetClosestPoint (s.TrackingPoint, polys, out idx);
                Painter p = s.GetPainter();
                p.Color = col;
                p.LineWidth = 4;
                p.DrawPathT (paths[idx]);
                // res is overwritten on every cursor move, so it holds the contour under the
                // cursor at the last redraw.
                res = idx;
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK) {
                return -1;
            }
            return res;
        }
        
        /// <summary>
        /// Splits a closed contour at p1 and p2 and lets the user hover a side. Returns that side's
        /// full piece, or null when the prompt is cancelled. When given, dsp is drawn in blue as
        /// context.
        /// </summary>
        Poly2d SelectPoly(Poly2d poly, Point p1, Point p2, GFXPath dsp = null) {
            // The code below uses elements 0 and 1, so Split must return at least two pieces.
            List<Poly2d> polys = new List<Poly2d> (poly.Split (p1, p2));
            List<Poly2d> sel = new List<Poly2d> ();
            foreach (Poly2d pl in polys)
                sel.Add (pl);
            
            // When both split points coincide the closed contour yields one loop; it is cleaned,
            // copied and reversed so the two candidates are the same loop in opposite directions,
            // and only the first half of each is shown so the user can pick a side by hovering.
            if (p1.Distance(p2) < 0.0001) {
                polys[0].Clean ();
                polys[1] = new Poly2d (polys[0]);
                polys[1].Reverse ();
                sel.Clear ();
                // Each candidate shows only its first half, so the two opposite directions appear
                // as different curves leaving the same point.
                sel.Add (polys[0].SubPoly(0, 0.5));
                sel.Add (polys[1].SubPoly(0, 0.5));
            }
            Poly2d res = null;
            Point pt;
            if (CoreAPI.GetPoint (out pt, null, LTF.SpecifySide, (s) => {
                int idx;
                GetClosestPoint (s.TrackingPoint, sel, out idx);
                Painter p = s.GetPainter();
                GFXPath path = sel[idx].ToPath ();
                p.Color = 0xFF0000;
                p.LineWidth = 4;
                p.DrawPathT (path);
                // The returned poly is the full split piece (or full reversed loop) at the hovered
                // index, not the half-length preview drawn from sel.
                res = polys[idx];
                if (dsp != null) {
                    p.Color = 0xFF;
                    p.DrawPathT (dsp);
                }
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK) {

                return null;
            }
            return res;
        }
        
        /// <summary>
        /// Returns the nearest point over all polys and its index; idx stays -1 and the result null
        /// when the list is empty.
        /// </summary>
        Point GetClosestPoint(Point pt, List<Poly2d> polys, out int idx) {
            Point res = null;
            double mindist = double.MaxValue;
            idx = -1;
            for (int i = 0; i < polys.Count; i++) {
                var lp = polys[i].ClosestPoint(pt);
                double d = pt.Distance(lp);
                if (d < mindist) {
                    mindist = d;
                    res = lp;
                    idx = i;
                }
            }
            return res;
        }

        /// <summary>
        /// Also called directly with null arguments after connection editing, to recolour the
        /// previews and refresh the labels. The loop relies on ents and list items sharing indices.
        /// </summary>
        void listBox1_SelectedIndexChanged (object sender, EventArgs e) {
            // Selected bevel surfaces are drawn red, others yellow; lines and curves stay green
            // regardless of selection.
            for (int i = 0; i < ents.Count; i++) {
                // Alpha 175 for the selected bevel and 150 for the others leaves the surfaces
                // partly transparent.
                Color cl = i == listBox1.SelectedIndex ?
                    Color.FromArgb (175, Color.Red) : 
                    Color.FromArgb (150, Color.Yellow);
                foreach (EyeshotEntity ent in ents[i]) {
                    if ((ent is Line) || (ent is Curve)) {
                        ent.Color = Color.Green;
                    } else {
                        ent.Color = cl;
                    }
                }
            }
            if (listBox1.SelectedIndex < 0) {
                label3.Text = Messages.DegreeMark;
                label4.Text = Messages.DegreeMark;
            } else {
                RuledBevel rb = listBox1.SelectedItem as RuledBevel;
                // The selected bevel's mina and maxa are formatted as counter-clockwise degrees
                // for the drawing's unit settings.
                label3.Text = Format.AngleToString (CoreAPI.CurrentDrawing, rb.mina, 1, true, true, UnitType.DegreesCCW);
                label4.Text = Format.AngleToString(CoreAPI.CurrentDrawing, rb.maxa, 1, true, true, UnitType.DegreesCCW);
            }
            // Refresh repaints immediately so the colour change shows without waiting for another
            // event.
            singleViewportLayout1.Refresh ();
        }

        /// <summary>
        /// Edits the selected bevel; with nothing selected the click does nothing.
        /// </summary>
        void button14_Click (object sender, EventArgs e) {
            if (listBox1.SelectedIndex < 0)
                return;
            EditBevel (listBox1.SelectedItem as RuledBevel, listBox1.SelectedIndex);
        }

        /// <summary>
        /// Double-click is the same action as the edit button.
        /// </summary>
        void listBox1_DoubleClick (object sender, EventArgs e) {
            if (listBox1.SelectedIndex < 0)
                return;
            EditBevel (listBox1.SelectedItem as RuledBevel, listBox1.SelectedIndex);
        }

        void button5_Click (object sender, EventArgs e) {
            if (listBox1.SelectedIndex < 0)
                return;
            int idx = listBox1.SelectedIndex;
            // ents, RuledBevels and listBox1 items must stay index-aligned; all three are removed
            // at the same index.
            foreach (EyeshotEntity ent in ents[idx]) {
                singleViewportLayout1.Entities.Remove (ent);
            }
            ents.RemoveAt (idx);
            // Bevels are referenced by index in cut operations, so deleting one also removes every
            // ruled-bevel cut in parts of this definition that points at this index. Cuts with
            // higher indices are shifted down by one.
            part.Part.Part.RuledBevels.RemoveAt (idx);
            // Every instance in the drawing is checked, but only those sharing this exact
            // definition object, compared by reference, have their cuts changed.
            var parts = CamAPI.FindAllParts(false);
            foreach (LinkListNode<DALVEREX.DORROTRA.Entity> node in parts) {
                EntityPart ep = node.Data as EntityPart;
                if (ep.Part.Part != part.Part.Part)
                    continue;
                // Matching cuts are collected first and removed after the loop, because removing
                // while walking by index would skip the following operation.
                List<PrepBase> remove = new List<PrepBase> ();
                for (int i = 0; i < ep.Part.OperationsCount; i++) {
                    PrepBase pb = ep.Part.OperationsGet(i);
                    if (pb is PrepCut) {
                        PrepCut cut = pb as PrepCut;
                        // Example: deleting bevel 1 of three removes ruled cuts with Index 1,
                        // turns Index 2 into 1, and leaves Index 0 alone.
                        if (cut.bevel == BevelMode.Ruled && cut.Index == idx)
                            remove.Add (pb);
                        else if (cut.bevel == BevelMode.Ruled && cut.Index > idx)
                            cut.Index--;
                    }
                }
                foreach (PrepBase pb in remove) {
                    ep.Part.OperationsRemove (pb);
                }
            }
            // The list item is removed last; SelectedIndexChanged then recolours the remaining
            // previews through the aligned ents list.
            listBox1.Items.RemoveAt (idx);
            // After deleting the last item the selection moves to the new last item; with an empty
            // list it becomes -1, which clears the selection.
            if (idx >= listBox1.Items.Count)
                idx--;
            listBox1.SelectedIndex = idx;
        }

        /// <summary>
        /// Creates uniform bevels on whole closed regions. The angle dialog comes first, and
        /// cancelling it returns before the form is hidden. Then the user selects regions and a
        /// start point on each outer contour.
        /// </summary>
        void button1_Click (object sender, EventArgs e) {
            if (!GetAngles(ref Ang, ref MaxAng, mac.HeadMaxTilt))
                return;
            Visible = false;
            // The main window gets focus so the region selection prompts run there while this form
            // is hidden.
            Program.MainForm.Focus ();
            List<Region2d> polys = new List<Region2d> ();
            foreach (PartPoly pp in part.Part.Part.Geometry) {
                var pl = pp.ToPoly();
                pl.Transform(part.Matrix);
                polys.Add (new Region2d (pl));
            }
            foreach (PartPoly pp in part.Part.Part.OtherObjects) {
                var pl = pp.ToPoly();
                // Only closed contours can become regions, so open extra objects are skipped.
                if (pl.Closed) {
                    pl.Transform(part.Matrix);
                    polys.Add (new Region2d (pl));
                }
            }
            // Only polys, circles, ellipses and splines are checked here, and only closed ones
            // become regions; lines and arcs are ignored.
            CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (ent) => {
                                         Poly2d p = null;
                                         if (ent.Data is EntityPoly) {
                                             p = (ent.Data as EntityPoly).ToPoly();
                                         } else if (ent.Data is EntityCircle) {
                                             p = (ent.Data as EntityCircle).ToPoly();
                                         } else if (ent.Data is EntityEllipse) {
                                             p = (ent.Data as EntityEllipse).ToPoly();
                                         } else if (ent.Data is EntitySpline) {
                                             p = (ent.Data as EntitySpline).ToPoly();
                                         }
                                         if (p != null && p.Closed)
                                             polys.Add (new Region2d (p));
                                     });
            // With nothing to select the form is shown again at once.
            if (polys.Count <= 0) {
                Visible = true;
                Program.MainForm.Focus ();
                return;
            }
            List<Region2d> sel;
            if (CamAPI.SelectRegions (polys, out sel, false, LTF.SelectObjects, null) != InputResult.OK) {
                Visible = true;
                Program.MainForm.Focus ();
                return;
            }
            // Each selected region becomes a uniform bevel from its outer contour r[0], after the
            // user chooses its start point.
            foreach (Region2d r in sel) {

                Poly2d poly = FixStartpoint(r[0]);
                // Cancelling the start prompt ends the loop; bevels already made from earlier
                // regions stay added.
                if (poly == null)
                    break;
                // Clean runs in drawing coordinates with a 0.001 tolerance, before the move back
                // to part coordinates.
                poly.Clean (0.001);
                poly.Transform(part.Matrix.Inverse);
                // Angles are kept in degrees for the user and converted to radians here.
                RuledBevel rb = RuledBevel.Uniform(poly, mat.Thickness, Ang * Math.PI / 180.0, MaxAng * Math.PI / 180.0);
                part.Part.Part.RuledBevels.Add(rb);
                listBox1.Items.Add(rb);
                var ve = rb.CalcAdvBevel(mat.Thickness, 0.01);
                ents.Add(ve);
                singleViewportLayout1.Entities.AddRange(ve);
            }
            // Selects the last item in the list; with no items this sets -1 and clears the
            // selection.
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            Visible = true;
            Program.MainForm.Focus ();
        }

        /// <summary>
        /// The parameters shadow the fields of the same names and are passed by ref, so a confirmed
        /// dialog writes straight into the fields. p is the tilt limit given to the dialog. Returns
        /// false and changes nothing when the dialog is not confirmed.
        /// </summary>
        bool GetAngles (ref double Ang, ref double MaxAng, double p) {
            using (RuledBevelAnglesForm anglesForm = new RuledBevelAnglesForm(Ang, MaxAng, p)) {
                if (anglesForm.ShowDialog() != DialogResult.OK)
                    return false;
                Ang = anglesForm.ang;
                MaxAng = anglesForm.maxang;
            }
            return true;
        }

        Poly2d FixStartpoint (Poly2d pl) {
            Point p;
            // The preview draws the contour in red and a line from the cursor to its nearest node,
            // which is where the contour will start.
            if (CoreAPI.GetPoint(out p, null, LTF.SpecifyStart, (s) => {
                s.SetPen(false, 4, 0xFF0000);
                s.DrawWorldPoly(pl);
                int idx = pl.ClosestNode (s.TrackingPoint);
                s.DrawWorldLine(s.TrackingPoint, pl[idx]);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return null;
            // Rotates the closed contour so it starts at the node nearest the picked point; null
            // is returned when the prompt is not confirmed.
            pl = pl.Split (pl[pl.ClosestNode (p)])[0];
            // Closed is set again on the piece taken from Split, so later code treats it as a
            // loop.
            pl.Closed = true;
            return pl;
        }

        /// <summary>
        /// Edits the connection pairs of the selected bevel. The part geometry is passed in part
        /// coordinates, matching rb.p1 and rb.p2. After the dialog returns, the preview is rebuilt
        /// and the selection handler rerun so colours and labels match.
        /// </summary>
        void button3_Click (object sender, EventArgs e) {
            RuledBevel rb = listBox1.SelectedItem as RuledBevel;
            int idx = listBox1.SelectedIndex;
            if (idx < 0 || rb == null)
                return;
            PartDef pd = part.Part.Part;
            Region2d reg = new Region2d ();
            foreach (PartPoly pp in pd.Geometry) {
                reg.Add(pp.ToPoly());
            }
            BevelConnectForm.Show (reg, rb.p1, rb.p2, rb.con, rb.z1, rb.z2);
            Recalc (rb, idx);
            listBox1_SelectedIndexChanged (null, null);
        }

        /// <summary>
        /// Rebuilds one bevel's preview entities in place and colours them as selected.
        /// </summary>
        void Recalc(RuledBevel rb, int idx) {
            // Replaces the preview for one index only, so ents, the list and RuledBevels keep
            // their alignment.
            Design sv = singleViewportLayout1;
            // Old entities are removed from the viewport before ents[idx] is replaced; after the
            // replacement the old references would be gone.
            foreach (EyeshotEntity ent in ents[idx]) {
                sv.Entities.Remove (ent);
            }
            ents[idx] = rb.CalcAdvBevel(mat.Thickness, 0.01);
            foreach (EyeshotEntity ent in ents[idx]) {
                if ((ent is Line) || (ent is Curve)) {
                    ent.Color = Color.Green;
                } else {
                    ent.Color = Color.FromArgb (175, Color.Red);
                }
            }
            sv.Entities.AddRange (ents[idx]);
            sv.Invalidate ();
        }
        
        /// <summary>
        /// components holds the tooltip, so disposing it here also disposes toolTip1.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if (disposing) {
                if (components != null) 
                {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }
        
        /// <summary>
        /// Designer-style setup of the viewport and the side panel. Mouse bindings set here for the
        /// viewport are replaced later in the constructor, and layout text and sizes come from the
        /// form's resources.
        /// </summary>
        void InitializeComponent () {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuledBevelForm));
            devDept.Eyeshot.Control.ButtonSettings buttonSettings1 = new devDept.Eyeshot.Control.ButtonSettings(32, 0, 4, System.Drawing.Color.OrangeRed);
            devDept.Eyeshot.Control.BackgroundSettings backgroundSettings1 = new devDept.Eyeshot.Control.BackgroundSettings(devDept.Graphics.backgroundStyleType.CubicGradient, System.Drawing.Color.FromArgb(((int) (((byte) (46)))), ((int) (((byte) (82)))), ((int) (((byte) (103))))), System.Drawing.Color.White, System.Drawing.Color.FromArgb(((int) (((byte) (18)))), ((int) (((byte) (32)))), ((int) (((byte) (41))))), 0.75D, null);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new devDept.Geometry.Point3D(0D, 0D, 50D), 600D, new devDept.Geometry.Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Eyeshot.projectionType.Orthographic, 50D, 2D, false);
            devDept.Eyeshot.Control.ZoomWindowToolBarButton toolBarZoomWindow = new devDept.Eyeshot.Control.ZoomWindowToolBarButton(Messages.ZoomWindowButtonToolTip, devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomToolBarButton ZoomCamera = new devDept.Eyeshot.Control.ZoomToolBarButton(Messages.ZoomToolTip, devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.PanToolBarButton toolBarPan = new devDept.Eyeshot.Control.PanToolBarButton(Messages.PanButtonToolTip, devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.RotateToolBarButton toolBarTrackBall = new devDept.Eyeshot.Control.RotateToolBarButton(Messages.TrackballButtonToolTip, devDept.Eyeshot.Control.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.Control.ZoomFitToolBarButton toolBarZoomFit = new devDept.Eyeshot.Control.ZoomFitToolBarButton(Messages.ZoomFitButtonToolTip, devDept.Eyeshot.Control.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.Control.ToolBar toolBar1 = new devDept.Eyeshot.Control.ToolBar(devDept.Eyeshot.Control.ToolBar.positionType.HorizontalTopCenter, true, new devDept.Eyeshot.Control.ToolBarButton[] {
	toolBarZoomWindow,
	ZoomCamera,
	toolBarPan,
	toolBarTrackBall,
	toolBarZoomFit}); 
            devDept.Eyeshot.Control.Legend legend1 = new devDept.Eyeshot.Control.Legend(0D, 100D, Messages.ViewportLegendTitle1, Messages.ViewportLegendSubtitle1, new System.Drawing.Point(24, 24), new System.Drawing.Size(10, 30), true, false, false, Messages.LegendMinValueText1, System.Drawing.Color.Transparent, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, new System.Drawing.Font(Messages.LegendTitleFontName, 10.0F, System.Drawing.FontStyle.Bold), new System.Drawing.Font(Messages.LegendTitleFontName, 8.25F), new System.Drawing.Color[] {
	System.Drawing.Color.FromArgb(0, 0, 255),
	System.Drawing.Color.FromArgb(0, 63, 255),
	System.Drawing.Color.FromArgb(0, 127, 255),
	System.Drawing.Color.FromArgb(0, 191, 255),
	System.Drawing.Color.FromArgb(0, 255, 255),
	System.Drawing.Color.FromArgb(0, 255, 191),
	System.Drawing.Color.FromArgb(0, 255, 127),
	System.Drawing.Color.FromArgb(0, 255, 63),
	System.Drawing.Color.FromArgb(0, 255, 0),
	System.Drawing.Color.FromArgb(63, 255, 0),
	System.Drawing.Color.FromArgb(127, 255, 0),
	System.Drawing.Color.FromArgb(191, 255, 0),
	System.Drawing.Color.FromArgb(255, 255, 0),
	System.Drawing.Color.FromArgb(255, 191, 0),
	System.Drawing.Color.FromArgb(255, 127, 0),
	System.Drawing.Color.FromArgb(255, 63, 0),
	System.Drawing.Color.FromArgb(255, 0, 0)});
            devDept.Eyeshot.Control.Grid grid1 = new devDept.Eyeshot.Control.Grid(new devDept.Geometry.Point3D(-50D, -50D, 0D), new devDept.Geometry.Point3D(100D, 100D, 0D), 5D, new devDept.Geometry.Plane(new devDept.Geometry.Point3D(0D, 0D, 0D), new devDept.Geometry.Vector3D(0D, 0D, 1D)), System.Drawing.Color.FromArgb(((int) (((byte) (127)))), ((int) (((byte) (128))))
	, ((int) (((byte) (128))))
	, ((int) (((byte) (128))))), System.Drawing.Color.FromArgb(((int) (((byte) (127)))), ((int) (((byte) (255))))
	, ((int) (((byte) (255))))
	, ((int) (((byte) (255))))), System.Drawing.Color.FromArgb(((int) (((byte) (127)))), ((int) (((byte) (255))))
	, ((int) (((byte) (255))))
	, ((int) (((byte) (255))))), false, true, false, false, 10, 100, 5, System.Drawing.Color.FromArgb(((int) (((byte) (127)))), ((int) (((byte) (180))))
	, ((int) (((byte) (180))))
	, ((int) (((byte) (180))))), System.Drawing.Color.Transparent);
            devDept.Eyeshot.Control.OriginSymbol originSymbol1 = new devDept.Eyeshot.Control.OriginSymbol(10, devDept.Eyeshot.Control.originSymbolStyleType.Ball, new System.Drawing.Font(Messages.LegendTitleFontName, 8.25F), System.Drawing.Color.LightGray, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue, Messages.WorldSymbolX, Messages.WorldSymbolY, Messages.WorldSymbolZ, Messages.WorldSymbolNA, true);
            devDept.Eyeshot.Control.RotateSettings rotateSettings1 = new devDept.Eyeshot.Control.RotateSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.CursorLocation, new devDept.Geometry.Point3D(0D, 0D, 0D));
            devDept.Eyeshot.Control.ZoomSettings zoomSettings1 = new devDept.Eyeshot.Control.ZoomSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, System.Drawing.Color.DeepSkyBlue, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false, 10);
            devDept.Eyeshot.Control.PanSettings panSettings1 = new devDept.Eyeshot.Control.PanSettings(new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Middle, devDept.Eyeshot.Control.modifierKeys.Ctrl), 25, true);
            devDept.Eyeshot.Control.NavigationSettings navigationSettings1 = new devDept.Eyeshot.Control.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.Control.MouseButton(devDept.Eyeshot.Control.mouseButtonsZPR.Left, devDept.Eyeshot.Control.modifierKeys.None), new devDept.Geometry.Point3D(-1000D, -1000D, -1000D), new devDept.Geometry.Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Control.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.Control.CoordinateSystemIcon(new System.Drawing.Font(Messages.LegendTitleFontName, 8.25F), System.Drawing.Color.LightGray, System.Drawing.Color.Gray, System.Drawing.Color.Gray, System.Drawing.Color.OrangeRed, Messages.WorldSymbolX, Messages.WorldSymbolY, Messages.WorldSymbolZ, Messages.WorldSymbolNA, true, devDept.Eyeshot.Control.coordinateSystemPositionType.BottomLeft, 37);
            devDept.Eyeshot.Control.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.Control.ViewCubeIcon(devDept.Eyeshot.Control.coordinateSystemPositionType.TopRight, true, System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (69)))), ((int) (((byte) (0))))), true, 300, Messages.FrontViewToolTip, Messages.BackViewToolTip, Messages.TopViewToolTip, Messages.BottomViewToolTip, Messages.LeftViewToolTip, Messages.RightViewToolTip, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, System.Drawing.Color.LightGray, 'S', 'N', 'W', 'E', true, null, System.Drawing.Color.FromArgb(((int) (((byte) (33)))), ((int) (((byte) (33)))), ((int) (((byte) (33))))), System.Drawing.Color.FromArgb(((int) (((byte) (224)))), ((int) (((byte) (224)))), ((int) (((byte) (224))))), 120, true, true, null, null, null, null, null, null);
            devDept.Eyeshot.Control.Viewport viewport1 = new devDept.Eyeshot.Control.Viewport(new System.Drawing.Point(0, 0), new System.Drawing.Size(488, 480), backgroundSettings1, camera1, toolBar1, new devDept.Eyeshot.Control.Legend[] {
	legend1}, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Control.Grid[] {
	grid1}, originSymbol1, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, coordinateSystemIcon1, viewCubeIcon1, devDept.Eyeshot.viewType.Trimetric);
            panel1 = new System.Windows.Forms.Panel();
            label4 = new System.Windows.Forms.Label();
            button3 = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.Button();
            button14 = new System.Windows.Forms.Button();
            button13 = new System.Windows.Forms.Button();
            button5 = new System.Windows.Forms.Button();
            button4 = new System.Windows.Forms.Button();
            listBox1 = new System.Windows.Forms.ListBox();
            singleViewportLayout1 = new devDept.Eyeshot.Control.Design();
            button2 = new System.Windows.Forms.Button();
            // Passing components registers the tooltip with the container that Dispose cleans up.
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            // Layout is suspended while controls are added and resumed at the end, so the form
            // lays out once.
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.singleViewportLayout1)).BeginInit();
            this.SuspendLayout();
            panel1.Controls.Add(this.label4);
            panel1.Controls.Add(this.button3);
            panel1.Controls.Add(this.label1);
            panel1.Controls.Add(this.label3);
            panel1.Controls.Add(this.label2);
            panel1.Controls.Add(this.button1);
            panel1.Controls.Add(this.button14);
            panel1.Controls.Add(this.button13);
            panel1.Controls.Add(this.button5);
            panel1.Controls.Add(this.button4);
            panel1.Controls.Add(this.listBox1);
            // Control sizes, positions and texts come from the form's resources rather than code.
            resources.ApplyResources(this.panel1, "panel1");
            panel1.Name = "panel1";
            resources.ApplyResources(this.label4, "label4");
            label4.Name = "label4";
            resources.ApplyResources(this.button3, "button3");
            button3.Name = "button3";
            toolTip1.SetToolTip(this.button3, resources.GetString("button3.ToolTip"));
            button3.UseVisualStyleBackColor = true;
            button3.Click += new System.EventHandler(this.button3_Click);
            resources.ApplyResources(this.label1, "label1");
            label1.Name = "label1";
            resources.ApplyResources(this.label3, "label3");
            label3.Name = "label3";
            resources.ApplyResources(this.label2, "label2");
            label2.Name = "label2";
            resources.ApplyResources(this.button1, "button1");
            button1.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_add;
            button1.Name = "button1";
            toolTip1.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(this.button1_Click);
            resources.ApplyResources(this.button14, "button14");
            button14.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_edit;
            button14.Name = "button14";
            toolTip1.SetToolTip(this.button14, resources.GetString("button14.ToolTip"));
            button14.UseVisualStyleBackColor = true;
            button14.Click += new System.EventHandler(this.button14_Click);
            resources.ApplyResources(this.button13, "button13");
            button13.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_add;
            button13.Name = "button13";
            toolTip1.SetToolTip(this.button13, resources.GetString("button13.ToolTip"));
            button13.UseVisualStyleBackColor = true;
            button13.Click += new System.EventHandler(this.button13_Click);
            resources.ApplyResources(this.button5, "button5");
            button5.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_remove;
            button5.Name = "button5";
            toolTip1.SetToolTip(this.button5, resources.GetString("button5.ToolTip"));
            button5.UseVisualStyleBackColor = true;
            button5.Click += new System.EventHandler(this.button5_Click);
            resources.ApplyResources(this.button4, "button4");
            button4.BackColor = System.Drawing.SystemColors.Control;
            // A button with DialogResult set closes the form when it is shown modally, and that
            // close also runs FormClosing.
            button4.DialogResult = System.Windows.Forms.DialogResult.OK;
            button4.Name = "button4";
            toolTip1.SetToolTip(this.button4, resources.GetString("button4.ToolTip"));
            button4.UseVisualStyleBackColor = false;
            resources.ApplyResources(this.listBox1, "listBox1");
            listBox1.FormattingEnabled = true;
            listBox1.Name = "listBox1";
            listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
            this.singleViewportLayout1.ButtonStyle = buttonSettings1;
            this.singleViewportLayout1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.singleViewportLayout1, "singleViewportLayout1");
            this.singleViewportLayout1.Name = "singleViewportLayout1";
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Control.Legend[] {
	legend1};
            viewport1.ViewCubeIcon = viewCubeIcon1;
            // The viewport built above becomes the layout's only viewport, which the constructor
            // then addresses as Viewports[0].
            this.singleViewportLayout1.Viewports.Add(viewport1);
            resources.ApplyResources(this.button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(button2);
            this.Controls.Add(singleViewportLayout1);
            this.Controls.Add(panel1);
            MinimizeBox = false;
            this.Name = "RuledBevelForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            // FormClosing saves the angles and Shown fills the list; both are wired here, before
            // the form can be shown.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RuledBevelForm_FormClosing);
            this.Shown += new System.EventHandler(this.RuledBevelForm_Shown);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.singleViewportLayout1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
