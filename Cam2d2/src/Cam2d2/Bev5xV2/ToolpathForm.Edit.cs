/*
 * Implements the edit actions of the toolpath form. On hover, the engagement or tool position
 * plane is previewed in the viewport. With the form hidden, the user picks distances and points,
 * and the results go into the selected toolpath's Settings. The list order can be changed, which
 * renumbers Position and clears the affected rapids. Fixed-vector toolpaths are built from
 * circular contours that have a connection segment at their start. Handlers share listBox1
 * (ToolpathItem entries), the EngagementPlane and ToolPosPlane preview fields, Rapids, and
 * skiprecalc, which when set suppresses the Recalculate call after a settings change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Drawing;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Drawing.Drawing2D;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolpathForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Shows a preview for the selected toolpath. The preview is the stock mesh when engagement
        /// is tool-to-stock and a stock mode is active; otherwise it is a translucent quad on the
        /// engagement plane. The entity is kept in EngagementPlane so MouseLeave can remove it.
        /// </summary>
        private void EditEngagementPlane_MouseEnter(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }


            if (EngagementPlane != null)
            {
                // The old preview is removed first, so a second Enter without a Leave still leaves
                // only one preview entity in the viewport.
                BevAPI.Viewport.Entities.Remove(EngagementPlane);
            }
            // Both conditions are needed for the stock mesh; in tool-to-stock mode with StockMode
            // 0 the plane quad is shown instead.
            if (tp.Settings.Engagement.Mode == EngagementType.ToolToStock&&StockForm.StockMode>0)
            {
                EngagementPlane = StockForm.GetStockMesh();
                BevAPI.Viewport.Entities.Add(EngagementPlane);
                BevAPI.Invalidate();
                return;
            }


             Plane p = tp.Settings.Engagement.Plane;

            Point2D isopoint = p.Project(tp.LeadinPos());

            // The quad's size comes from the model extents projected into plane p plus a margin,
            // as computed in CreateQuad.
            EngagementPlane = CreateQuad(p, isopoint,0.2);

            BevAPI.Viewport.Entities.Add(EngagementPlane);
            BevAPI.Invalidate();
            return;
        }

        /// <summary>
        /// Projects each point of ModelExtents.Points into the plane's 2D coordinates and
        /// accumulates a 2D box. It then calls Offset with 10% of the box diagonal and builds the
        /// quad from the corners in the order bottom-left, bottom-right, top-right, top-left.
        /// Example: a projected 30 by 40 box has diagonal 50, so Offset receives 5.
        /// </summary>
        private Quad CreateQuad(Plane p, Point2D p1, double v)
        {

             Extents2d ext = new Extents2d();
            foreach (Point3D pp in ModelExtents.Points)

            {
                Point2D frompoint = p.Project(pp);


                ext.Append(new Point2d(frompoint.X, frompoint.Y));

            }

            // The diagonal is measured before the offset is applied, so the margin scales with the
            // part size.
            ext.Offset(ext.BottomLeft.Distance(ext.TopRight) * 0.1);

            Quad q = new Quad(p, new Point2D(ext.BottomLeft.x, ext.BottomLeft.y),
                new Point2D(ext.BottomRight.x, ext.BottomRight.y),
                                 new Point2D(ext.TopRight.x, ext.TopRight.y),
                                    new Point2D(ext.TopLeft.x, ext.TopLeft.y));

            q.ColorMethod = colorMethodType.byLayer;
            // Alpha 75 out of 255 gives a red that leaves the model visible behind the plane.
            q.Color = Color.FromArgb(75, Color.Red);
            return q;
        }

        /// <summary>
        /// Removes the preview added on MouseEnter and clears the field, so the next Enter does not
        /// try to remove an entity that is already gone.
        /// </summary>
        private void EditEngagementPlane_MouseLeave(object sender, EventArgs e)
        {

            if (EngagementPlane != null)
            {
                BevAPI.Viewport.Entities.Remove(EngagementPlane);
            }
            EngagementPlane = null;
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Same preview logic as the engagement plane but for tool position: the stock mesh is used
        /// in Stock mode with an active stock mode, and otherwise a quad is built on OffsetPlane.
        /// </summary>
        private void ToolPosPlaneBtn_MouseEnter(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            if (ToolPosPlane != null)
            {

                BevAPI.Viewport.Entities.Remove(ToolPosPlane);

            }
            if (tp.Settings.ToolPos.Position == ToolPosType.Stock && StockForm.StockMode > 0)
            {
                ToolPosPlane = StockForm.GetStockMesh();
                BevAPI.Viewport.Entities.Add(ToolPosPlane);
                BevAPI.Invalidate();
                return;
            }

            Plane p = tp.Settings.ToolPos.OffsetPlane;

            Point2D isopoint = p.Project(tp.LeadinPos());
            
            ToolPosPlane = CreateQuad(p, isopoint, 0.2);
             // Unlike the engagement preview, this quad is moved by the toolpath's Transformation
             // before it is added.
             ToolPosPlane.TransformBy(tp.Transformation);
            BevAPI.Viewport.Entities.Add(ToolPosPlane);
            BevAPI.Invalidate();
            return;

        }

        private void ToolPosPlaneBtn_MouseLeave(object sender, EventArgs e)
        {
            if (ToolPosPlane != null)
            {

                BevAPI.Viewport.Entities.Remove(ToolPosPlane);

            }
            ToolPosPlane = null;
            BevAPI.Invalidate();

        }

        /// <summary>
        /// Hides the form while the user picks a distance in the viewport; the finally block shows
        /// it again even if the pick throws. The distance becomes the constant engagement length,
        /// is mirrored in EngagementConstant, and triggers Recalculate regardless of skiprecalc.
        /// </summary>
        private void EditConstant_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }


            this.Visible = false;
            try
            {
                tp.Settings.Engagement.Length = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
                EngagementConstant.Value = tp.Settings.Engagement.Length;
                Recalculate();
            }
            finally { this.Visible = true; }
        }

        /// <summary>
        /// Which setting receives the picked value depends on the tool position mode. Follow writes
        /// FollowOffset, Plane and Stock both write PlaneOffset, and any other mode asks for a
        /// point instead of a distance. The ToolOffset control always shows the value just written.
        /// </summary>
        private void EditToolPosOffset_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            this.Visible = false;
            try
            {
                if (tp.Settings.ToolPos.Position == ToolPosType.Follow)
                {
                    tp.Settings.ToolPos.FollowOffset = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
                    ToolOffset.Value = tp.Settings.ToolPos.FollowOffset;
                }
                else if (tp.Settings.ToolPos.Position == ToolPosType.Plane)
                {
                    tp.Settings.ToolPos.PlaneOffset = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
                    ToolOffset.Value = tp.Settings.ToolPos.PlaneOffset;
                }
                else if (tp.Settings.ToolPos.Position == ToolPosType.Stock)
                {
                    tp.Settings.ToolPos.PlaneOffset = BevAPI.GetDist(LTF.SpecifyDistance, null, null, null);
                    ToolOffset.Value = tp.Settings.ToolPos.PlaneOffset;
                }
                else
                {
                    // Only the Z coordinate of the picked point is kept, as the fixed height.
                    Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint);
                    tp.Settings.ToolPos.FixedOffset = p.Z;
                    ToolOffset.Value = tp.Settings.ToolPos.FixedOffset;
                }
                Recalculate();
            }
            finally { this.Visible = true; }

        }

        /// <summary>
        /// Moves the selected toolpath one place up; no selection (-1) or the first item (0)
        /// returns early because of the i &lt; 1 test.
        /// </summary>
        private void UpBtn_Click(object sender, EventArgs e)
        {

            {
                var i = listBox1.SelectedIndex;
                if (i < 1)
                    return;
                ToolpathItem pp = listBox1.Items[i] as ToolpathItem;
                // Rapids are cleared for every toolpath whose predecessor changes so UpdateRapids
                // rebuilds them. Example: moving index 3 up puts it at 2; the former item 2 now
                // sits at 3 (cleared at i); item 4 now follows it (cleared at i + 1).
                pp.tp.Rapid = null;
                listBox1.Items.RemoveAt(i);
                listBox1.Items.Insert(i - 1, pp);
                listBox1.SelectedIndex = i - 1;
                // Position is rewritten for all items so it matches the new list order.
                for (int j = 0; j < listBox1.Items.Count; j++)
                {
                    (listBox1.Items[j] as ToolpathItem).tp.Position = j;
                }
                if (i < listBox1.Items.Count)
                {
                    (listBox1.Items[i] as ToolpathItem).tp.Rapid = null;
                }
                if (i + 1 < listBox1.Items.Count)
                {
                    (listBox1.Items[i + 1] as ToolpathItem).tp.Rapid = null;
                }
                UpdateRapids();


            }
        }

        /// <summary>
        /// Moves the selected toolpath one place down; the last item or no selection returns early.
        /// Example: with i = 1 the item goes to 2, the former item 2 moves to 1 (cleared at i), and
        /// item 3 (i + 2) gets a new predecessor, so its rapid is cleared too.
        /// </summary>
        private void DwnBtn_Click(object sender, EventArgs e)
        {
            var i = listBox1.SelectedIndex;
            if (i >= listBox1.Items.Count - 1 || i < 0)
                return;
            ToolpathItem pp = listBox1.Items[i] as ToolpathItem;
            pp.tp.Rapid = null;
            listBox1.Items.RemoveAt(i);
            listBox1.Items.Insert(i + 1, pp);
            listBox1.SelectedIndex = i + 1;
            for (int j = 0; j < listBox1.Items.Count; j++)
            {
                (listBox1.Items[j] as ToolpathItem).tp.Position = j;
            }
            if (i < listBox1.Items.Count)
            {
                (listBox1.Items[i] as ToolpathItem).tp.Rapid = null;
            }
            if (i + 2 < listBox1.Items.Count)
            {
                (listBox1.Items[i + 2] as ToolpathItem).tp.Rapid = null;
            }
            UpdateRapids();


        }

        /// <summary>
        /// Switches the tool diameter between the machine value and the toolpath's own value. When
        /// checked, the field shows mac.ToolDiameter and is disabled; the stored
        /// Settings.ToolDiameter is left as it was, so unchecking shows it again.
        /// </summary>
        private void UseMachineToolDiameter_CheckedChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.ToolDiameterByMachine = UseMachineToolDiameter.Checked;
            ToolDiameter.Enabled = !tp.Settings.ToolDiameterByMachine;
            if (UseMachineToolDiameter.Checked)
            {
                ToolDiameter.Value = mac.ToolDiameter;
            }
            else
            {
                ToolDiameter.Value = tp.Settings.ToolDiameter;
            }
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// Validated runs after the control loses focus with an accepted value; the value is stored
        /// even when the machine diameter checkbox is set.
        /// </summary>
        private void ToolDiameter_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.ToolDiameter = ToolDiameter.Value;
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// The optional loops button is enabled only while the Loops checkbox is both enabled and
        /// checked.
        /// </summary>
        private void Loops_CheckedChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.Loops = Loops.Checked;
            {
                OptionalLoopsBtn.Enabled = Loops.Enabled && Loops.Checked;
            }
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// Stores the maximum vector length for the selected toolpath.
        /// </summary>
        private void VectorLength_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.Vectors.MaxLength = VectorLength.Value;
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// Creates fixed-vector toolpaths from contours the user picks. Connection segments are
        /// indexed in a grid. For each contour, FindAxis looks for a segment starting at the
        /// contour's start point. The contour is projected onto a plane normal to that segment, and
        /// only projections that pass IsCircular get a center, a size and an axis. All other
        /// contours are hidden and excluded from picking. Each pick builds one toolpath, until the
        /// user breaks the command.
        /// </summary>
        private void button3_Click_2(object sender, EventArgs e)
        {
            EntityToolPath current = null;
            var pp = listBox1.SelectedItem as ToolpathItem;
            if (pp != null)
                current = pp.tp;
            {
                List<Segment3D> conset = BevAPI.CollectConnectionSegments();
                List<Line3d> lines = new List<Line3d>();
                DALVEREX.Genamo.Extents3d ext = new DALVEREX.Genamo.Extents3d();
                foreach (Segment3D seg in conset)
                {
                    Line3d line = new Line3d(seg.P0.X, seg.P0.Y, seg.P0.Z, seg.P1.X, seg.P1.Y, seg.P1.Z);
                    ext.Append(line.Extents);
                    lines.Add(line);
                }
                // The grid lets FindAxis query only the segments near one contour instead of every
                // segment.
                var grid = new GeometryGrid3d<Line3d>(ext, 100);
                grid.Add(lines);


                {
                    List<Solid> bodies = new List<Solid>();
                    Dictionary<EntityContour, Vector3D> axisDict = new Dictionary<EntityContour, Vector3D>();
                    List<EntityContour> invcont = new List<EntityContour>();
                    Dictionary<EntityContour, double> diameterDict = new Dictionary<EntityContour, double>();
                    Dictionary<EntityContour, Point3D> centerDict = new Dictionary<EntityContour, Point3D>();
                    foreach (var ent in BevAPI.Viewport.Entities)
                    {
                        if (ent is EntityContour)
                        {
                            List<Point3D> allpoints = new List<Point3D>((ent as EntityContour).Vertices);
                            //has an axis?
                            var axis = FindAxis(ent as EntityContour, grid);

                            // Contours without an axis go into invcont, which both hides them and
                            // is passed to GetContour as the list of contours that cannot be
                            // picked.
                            if (axis == null)
                            {
                                invcont.Add(ent as EntityContour);
                                continue;
                            }

                            var axisv = new Vector3D(axis.StartPoint, axis.EndPoint);
                            // The plane normal is the axis direction, so projecting the vertices
                            // gives the contour's outline as seen along the axis.
                            Plane p = new Plane(axis.StartPoint, axisv);
                            List<Point2D> projectedpoints = new List<Point2D>();
                            Poly2d poly = new Poly2d();
                            foreach (Point3D pp3 in allpoints)
                            {
                                Point2D pp2 = p.Project(pp3);
                                poly.Add(new Point2d(pp2.X, pp2.Y));
                            }
                            if (poly.IsCircular(0.95))
                            {
                                Extents2d ext2 = poly.Extents;
                                // The stored value is half the projected width; for a width of 10
                                // it is 5. This value is later compared against the tool diameter
                                // to limit the leads.
                                var diameter = ext2.Width * 0.5;
                                diameterDict[ent as EntityContour] = diameter;
                                Point2d c = poly.Centroid;
                                // The 2D centroid is mapped back into 3D on the axis plane, giving
                                // the center used for the cylinder and the lead vectors.
                                var cent = p.PointAt(c.x, c.y);
                                centerDict[ent as EntityContour] = cent;
                                p.Origin = cent;
                                Solid sol = Solid.CreateCylinder(diameter, cent, cent + axisv, 32);
                                bodies.Add(sol);
                                axisDict[ent as EntityContour] = axisv;
                            }
                            else
                            {
                                // Contours that have an axis but are not circular are treated like
                                // contours without an axis.
                                invcont.Add(ent as EntityContour);
                                continue;
                            }

                        }
                    }
                    foreach (EntityContour ent in invcont)
                    {
                        ent.Visible = false;
                    }
                    try
                    {
                        this.Visible = false;
                        BevAPI.ShowContours(true);
                        // The loop has no exit condition of its own; it ends when the user breaks
                        // the command and BreakCommandException is caught below, and the finally
                        // block restores contours and the form.
                        while (true)
                        {

                            Point3D selp;
                            EntityContour c = BevAPI.GetContour(LTF.SelectCurve, false, invcont, out selp);
                            // Picks of contours without a recorded axis do nothing. A used contour
                            // is added to invcont and hidden, so it cannot be picked a second
                            // time.
                            if (axisDict.ContainsKey(c))
                            {
                                invcont.Add(c);
                                c.Visible = false;
                                // A best-fit plane through the contour's vertices becomes the
                                // lead-in plane, the lead-out plane and the tool offset plane.
                                Plane dpp = BevAPI.FindBestPlane(new List<Point3D>(c.Vertices));
                                EntityContour cc = (EntityContour)c.Clone();

                                var name = "A" + listBox1.Items.Count.ToString();
                                ToolPathSettings local = new ToolPathSettings();
                                local.Leads.LeadinPlane = (Plane)dpp.Clone();
                                local.Leads.LeadoutPlane = (Plane)dpp.Clone();
                                // GetSetting runs with the selected toolpath (null if none) before
                                // the assignments below. Those assignments therefore override
                                // whatever it writes for the same fields.
                                GetSetting(current, local);
                                local.TiltedPiercing = true;
                                local.ToolPos.FixedOffset = ModelExtents.MaxPoint.Z;

                                local.ToolPos.Position = ToolPosType.Plane;
                                local.ToolPos.FollowOffset = 0;
                                local.ToolPos.PlaneOffset = 0;
                                local.ToolPos.OffsetPlane = (Plane)dpp.Clone();
                                // Fixed cut type along the axis vector, with a constant engagement
                                // length equal to the axis segment's length.
                                local.CutType = CuttingType.Fixed;
                                local.FixedVector = axisDict[c];
                                local.Engagement.Mode = EngagementType.Constant;
                                local.Engagement.Length = axisDict[c].Length;
                                var tp = EntityToolPath.Create(name, cc, c, null, local);
                                var index = listBox1.Items.Add(new ToolpathItem(tp));
                                tp.Position = index;
                                BevAPI.Viewport.Add(tp, false);
                                BevAPI.Viewport.Invalidate();
                                double tooldiameter = tp.Settings.ToolDiameterByMachine ? mac.ToolDiameter : tp.Settings.ToolDiameter;
                                // Lead limit is the stored half-width minus the tool diameter.
                                // Example: 5 - 2 = 3, so a lead-in of 4 is cut to 3. With a tool
                                // of 6 the result is -1, which is replaced by 0.1.
                                double lead = diameterDict[c] - tooldiameter;
                                if (lead < 0)
                                    lead = 0.1;
                                var cp = centerDict[c];
                                Segment3D axis = new Segment3D(cp, cp + local.FixedVector);

                                // cp is overwritten with the point where the axis line meets plane
                                // dpp; both lead vectors point from the contour start to that
                                // point.
                                axis.IntersectWith(dpp, true, out cp);
                                tp.Settings.Leads.LeadinVector = new Vector3D(c.StartPoint, cp);
                                tp.Settings.Leads.LeadoutVector = new Vector3D(c.StartPoint, cp);
                                if (tp.Settings.Leads.Leadin > lead)
                                    tp.Settings.Leads.Leadin = lead;
                                if (tp.Settings.Leads.Leadout > lead)
                                    tp.Settings.Leads.Leadout = lead;
                                // The toolpath is recalculated before AutoKerf, and AutoKerf runs
                                // only when a kerf type is set.
                                tp.Recalculate(false, null);
                                if (tp.Settings.Kerf != KerfType.None)
                                    tp.AutoKerf();



                                // The shared rapid entity is created on first use and added to the
                                // viewport once.
                                if (Rapids == null)
                                {
                                    Rapids = EntityRapid.Create();
                                    BevAPI.Viewport.Add(Rapids, false);
                                }
                                listBox1.ClearSelected();
                                listBox1.SelectedIndex = index;
                                UpdateRapids();
                            }


                        }
                    }
                    catch (BreakCommandException) { }
                    finally { BevAPI.ShowContours(true); this.Visible = true; }

                    BevAPI.Invalidate();
                    return;
                }
            }

        }


        /// <summary>
        /// Builds a CompCurve from the contour with 0.001 as its argument and grows its extents by
        /// 0.1 to query the grid. It returns the first collected segment whose start point lies
        /// within 0.1 of the curve's start point, or null if none does. Only the segment's start is
        /// tested, so the returned line runs from the contour outward.
        /// </summary>
        private devDept.Eyeshot.Entities.Line FindAxis(EntityContour c, GeometryGrid3d<Line3d> grid)
        {
            var cc = new CompCurve(c,0.001);
            DALVEREX.Genamo.Extents3d ext = new DALVEREX.Genamo.Extents3d(cc.Extents.MinPoint.X, cc.Extents.MinPoint.Y, cc.Extents.MinPoint.Z,
              cc.Extents.MaxPoint.X, cc.Extents.MaxPoint.Y, cc.Extents.MaxPoint.Z);
            ext.Offset(0.1);
            List<Line3d> l = grid.Collect(ext);
            foreach (Line3d l1 in l)
            {
                Point3D p1 = new Point3D(l1.Start.x, l1.Start.y, l1.Start.z);
                Point3D p2 = new Point3D(l1.End.x, l1.End.y, l1.End.z);
                if (cc.StartPoint.DistanceTo(p1) < 0.1)
                    return new devDept.Eyeshot.Entities.Line(p1, p2);
            }
            return null;
        }

        /// <summary>
        /// Stores the display length of the vectors for the selected toolpath.
        /// </summary>
        private void DisplayVector_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.Vectors.DisplayLength = DisplayVector.Value;
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// Recomputes tool normals for the selected toolpath. If surfaces are picked, normals come
        /// from those surfaces while the toolpath is hidden. With an empty selection,
        /// AutoNormalCut(null) runs behind an info window; block connections are then updated and
        /// duplicates within 0.1 are removed before recalculating.
        /// </summary>
        private void RecalcNormals_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath pp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (pp == null)
            {
                return;
            }

            this.Visible = false;
            EventOption event_original_state;
            List<devDept.Eyeshot.Entities.Entity> surfaceset = new List<devDept.Eyeshot.Entities.Entity>();

            List<Surface> surfaces = BevAPI.SelectSurfaces(LTF.SelectSurfaces, out event_original_state, null);

            foreach (var ss in surfaces)
            {
                surfaceset.Add(ss);
            }

            if (surfaceset.Count > 0)
            {
                pp.Visible = false;
                pp.AutoNormalCutNew(surfaceset);
                pp.Visible = true;
                this.Visible = true;
                Recalculate();
            }
            else
            {

                var window = BevAPI.ShowNonModalInfo(@this.processcollisions, @this.pleasewait);
                pp.AutoNormalCut(null);
                ToolPathBlock block = pp.GetBlock(null);
                block.UpdateConnections();
                block.RemoveDuplicates(0.1);
                Recalculate();


                window.Dispose();
                this.Visible = true;
            }
        }



        /// <summary>
        /// For each non-slave toolpath, bakes its Transformation into the block geometry and then
        /// resets it to identity. Every toolpath, slaves included, is then recalculated. Transform
        /// must run before Identity, otherwise the geometry would not move.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            foreach (ToolpathItem tpItem in listBox1.Items)
            {
                if (tpItem != null)
                {
                    if (!tpItem.tp.Slave)
                    {
                        tpItem.tp.GetBlock(null).Transform(tpItem.tp.Transformation);
                        tpItem.tp.Transformation.Identity();
                    }
                }
            }
            foreach (var ent in listBox1.Items)
            {
                (ent as ToolpathItem).tp.Recalculate(false, null);
            }
        }

        /// <summary>
        /// Same pattern as the tool diameter checkbox, for accuracy: the machine's VectorizingAcc
        /// is shown while checked, and Settings.Accuracy is left untouched.
        /// </summary>
        private void UseMachineAccuracy_CheckedChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.AccuracyByMachine = UseMachineAccuracy.Checked;
            Accuracy.Enabled = !tp.Settings.AccuracyByMachine;
            if (UseMachineAccuracy.Checked)
            {
                Accuracy.Value = mac.VectorizingAcc;
            }
            else
            {
                Accuracy.Value = tp.Settings.Accuracy;
            }
            if (!skiprecalc)
                Recalculate();
        }

        /// <summary>
        /// Stores the accuracy field for the selected toolpath; this also runs while the machine
        /// accuracy checkbox is set.
        /// </summary>
        private void Accuracy_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.Accuracy = Accuracy.Value;
            if (!skiprecalc)
                Recalculate();
        }

        private void listBox1_MouseEnter(object sender, EventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Runs the simulation with the form hidden; exceptions from the simulation are swallowed,
        /// and the form is shown again in finally.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }


            try
            {
                this.Visible = false;
                SimEvent sim = new SimEvent(LTF.Simulate, tp);
                sim.Run();
            }
            catch
            {
            }
            finally { this.Visible = true; }
        }

        /// <summary>
        /// Reads CAM5X availability, clears the cached ConSegs and TGrid, and restores the ShowAll
        /// checkbox from user config, defaulting to checked.
        /// </summary>
        private void ToolpathForm_Load(object sender, EventArgs e)
        {
            hascam5x = BevAPI.HasCAM5X();
            ConSegs = null;
            TGrid = null;

            using (UserConfig cfg = new UserConfig(UserParam.Data.Param_ToolpathForm_panel1_ShowAll_Checked, false, false))
            {
                ShowAll.Checked = cfg.Bool(UserParam.Data.Param_ToolpathForm_panel1_ShowAll_Title, true);
            }


        }

        /// <summary>
        /// Moves the selected item to the top. The moved item, the former first item (now at 1),
        /// and the item at i + 1 get their rapids cleared. Example: with i = 3, items 0 to 2 shift
        /// to 1 to 3, and item 4 now follows the former item 2, so it is cleared.
        /// </summary>
        private void TopBtn_Click(object sender, EventArgs e)
        {
            {
                var i = listBox1.SelectedIndex;
                if (i < 1)
                    return;
                ToolpathItem pp = listBox1.Items[i] as ToolpathItem;
                pp.tp.Rapid = null;
                listBox1.Items.RemoveAt(i);
                listBox1.Items.Insert(0, pp);
                listBox1.SelectedIndex = 0;
                (listBox1.Items[1] as ToolpathItem).tp.Rapid = null;
                for (int j = 0; j < listBox1.Items.Count; j++)
                {
                    (listBox1.Items[j] as ToolpathItem).tp.Position = j;
                }
                if (i + 1 < listBox1.Items.Count)
                {
                    (listBox1.Items[i + 1] as ToolpathItem).tp.Rapid = null;
                }

                UpdateRapids();


            }
        }


        /// <summary>
        /// Moves the selected item to the end. The item now at i, formerly at i + 1, has its rapid
        /// cleared because its predecessor changed; the moved item's rapid is cleared too.
        /// </summary>
        private void BotBtn_Click(object sender, EventArgs e)
        {
            var i = listBox1.SelectedIndex;
            if (i >= listBox1.Items.Count - 1 || i < 0)
                return;
            ToolpathItem pp = listBox1.Items[i] as ToolpathItem;
            pp.tp.Rapid = null;
            listBox1.Items.RemoveAt(i);
            listBox1.Items.Add(pp);
            listBox1.SelectedIndex = listBox1.Items.Count - 1;
            for (int j = 0; j < listBox1.Items.Count; j++)
            {
                (listBox1.Items[j] as ToolpathItem).tp.Position = j;
            }
            (listBox1.Items[i] as ToolpathItem).tp.Rapid = null;

            UpdateRapids();


        }

        private void button7_Click(object sender, EventArgs e)
        {
            // Runs AddCut with true as its argument.
            AddCut(true);
        }

        /// <summary>
        /// Runs the microjoint event for the selected toolpath with the form hidden; exceptions are
        /// swallowed and the form is always shown again.
        /// </summary>
        private void TabBtn_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;

            this.Visible = false;
            try
            {

                MicrojointEvent makeTabs = new MicrojointEvent(@this.ascent2, tp);
                makeTabs.Run();
            }
            catch
            {
            }
            finally
            {
                this.Visible = true;
            }

        }

        /// <summary>
        /// Control states are updated before the selection check, so they follow the checkbox even
        /// with nothing selected. ToCenter needs six-axis mode and cut type index 1. The rotation
        /// index needs both automatic rotation and six axis off. A change also rebuilds rapids.
        /// </summary>
        private void SixAxis_CheckedChanged(object sender, EventArgs e)
        {
            SixAxisMinimizeTilt.Enabled = SixAxis.Checked;
            SixAxisToCenter.Enabled = SixAxis.Checked && CutType.SelectedIndex == 1;
            SixAxisAutomaticRotation.Enabled = !SixAxis.Checked;
            SixAxisRotationIndex.Enabled = !SixAxisAutomaticRotation.Checked && !SixAxis.Checked;
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            tp.Settings.SixAxis = SixAxis.Checked;
            if (!skiprecalc)
            {
                Recalculate();
                UpdateRapids();
            }
        }

        /// <summary>
        /// Runs the quality event with the overlay handler detached. The handler is reattached in
        /// finally, so it is present again after an exception.
        /// </summary>
        private void PaintQuality_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            BevAPI.Viewport.OverlayEventFull -= Viewport_OverlayEventFull;
            this.Visible = false;
            try
            {
                Quality5xEvent createQuality = new Quality5xEvent(@this.ascent2, tp);
                createQuality.Run();
                this.Quality.SelectedQuality = tp.Settings.Quality;
            }
            catch
            {
            }
            finally
            {
                BevAPI.Viewport.OverlayEventFull += Viewport_OverlayEventFull;
                this.Visible = true;
            }

            // The button returns to its default look and turns light red only when the block holds
            // more than one quality.
            button8.UseVisualStyleBackColor = true;
            if (tp.GetBlock(null).QualityCount > 1)
                button8.BackColor = Color.FromArgb(255, 192, 192);
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
        }

        /// <summary>
        /// Copies the loop options into locals, passes them by reference to the dialog, writes
        /// whatever comes back into Settings, and recalculates regardless of skiprecalc.
        /// </summary>
        private void button9_Click_1(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (tp == null)
            {
                return;
            }

            double tilt = tp.Settings.LoopsTilt;
            double angle = tp.Settings.LoopsAngle;
            bool tiltbymachine = tp.Settings.LoopsTiltByMachine;
            bool loopminimal = tp.Settings.LoopsMinimal;
            int looptype = tp.Settings.LoopsType;
            double minradius = tp.Settings.LoopsMinRadius;
            OptionalLoopsForm.ShowOptionalLoops(ref loopminimal, ref tilt, ref tiltbymachine, ref angle, ref looptype, ref minradius, tp);
            tp.Settings.LoopsTilt = tilt;
            tp.Settings.LoopsAngle = angle;
            tp.Settings.LoopsTiltByMachine = tiltbymachine;
            tp.Settings.LoopsMinimal = loopminimal;
            tp.Settings.LoopsType = looptype;
            tp.Settings.LoopsMinRadius = minradius;
            Recalculate();
        }

        /// <summary>
        /// Runs the data points event with the form hidden; it recalculates only when skiprecalc is
        /// clear, and exceptions are swallowed.
        /// </summary>
        private void button9_Click_2(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;
            EntityToolPath tp = (listBox1.SelectedItem as ToolpathItem).tp;

            this.Visible = false;
            try
            {

                DataPointsEvent makeTabs = new DataPointsEvent(@this.ascent2, tp);
                makeTabs.Run();
                if (!skiprecalc)
                    Recalculate();
            }
            catch
            {
            }
            finally
            {
                this.Visible = true;
            }

        }
    }
}
