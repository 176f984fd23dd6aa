/*
 * Edits the settings of the toolpath selected in listBox1 and the rapid moves between toolpaths.
 * Most control handlers read the selected ToolpathItem's toolpath, copy the control value into its
 * Settings, and then call Recalculate unless skiprecalc is set. Recalculate recomputes that
 * toolpath and repaints the owner-drawn list through listBox1_DrawItem. The rapid buttons go
 * through RapidBefore or straight to EditRapid, which runs a point-picking loop on a temporary
 * sketch plane; the result is stored as a RapidPoly on a toolpath or in Rapids.EndRapid, and then
 * UpdateRapids runs. Handlers that pick in the viewport hide the form while the pick runs and show
 * it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Configuration;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolpathForm : NonModalForm , DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// Every quality entry in the block that still holds the old Settings.Quality is switched
        /// to the new value before Settings is overwritten, because the comparison needs the old
        /// value.
        /// </summary>
        void Quality_SelectedQualityChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;
            ToolPathBlock block = p.GetBlock(null);

            // For example, with an old quality A and block qualities [A, B, A], choosing N gives
            // [N, B, N], and the B entry is left alone.
            for (int i = 0; i < block.Qualities.Count; i++)
            {
                if (block.Qualities[i].Second == p.Settings.Quality)
                {
                    block.Qualities[i].Second = Quality.SelectedQuality;
                }
            }

            p.Settings.Quality = Quality.SelectedQuality;

            // skiprecalc lets code fill the controls without each change starting a recalculation.
            if (!skiprecalc)
                Recalculate();
        }
        void Kerf_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // The combo index is cast straight to KerfType, so the order of the items must match
            // the order of the enum values.
            p.Settings.Kerf = (KerfType)Kerf.SelectedIndex;

            if (!skiprecalc)
                Recalculate();

        }
        void Engagement_SelectedIndexChanged(object sender, EventArgs e)
        {
            EngagementType engage = GetEngagement();
            // This is set before the selection check, so the plane button follows the chosen mode
            // even when no toolpath is selected.
            EditEngagementPlane.Enabled = (engage == EngagementType.ToolToPlane || engage == EngagementType.TopToPlane || engage == EngagementType.ToolToStock);

            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            p.Settings.Engagement.Mode = GetEngagement();

            // The constant-length field and its edit button are usable only in Constant mode.
            EngagementConstant.Enabled = (p.Settings.Engagement.Mode == EngagementType.Constant);
            EditConstant.Enabled = (p.Settings.Engagement.Mode == EngagementType.Constant);


            if (!skiprecalc)
                Recalculate();
        }
        /// <summary>
        /// Recalculate repeats the skiprecalc check because some callers, such as
        /// ToolPosPlaneBtn_Click and button3_Click_1, call it unguarded. The list is repainted even
        /// when the recalculation is skipped, as long as a toolpath is selected.
        /// </summary>
        void Recalculate()
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            if (!skiprecalc)
                p.Recalculate();
            // ListBox.Invalidate is called through reflection (public or not) to force an
            // owner-draw repaint of every row after settings change.
            typeof(ListBox).InvokeMember("Invalidate", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, listBox1, new object[0]);
        }
        void CutType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SixAxisToCenter is enabled only when six-axis is available and checked and the
            // cut-type index is 1.
            SixAxisToCenter.Enabled = SixAxis.Enabled && SixAxis.Checked && (CutType.SelectedIndex == 1);

            CuttingType type = GetCutType();

            Loops.Enabled = (type == CuttingType.Ruled || type == CuttingType.Dynamic);

            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // The old cut type is captured before it is overwritten so that the Ruled to Dynamic
            // switch can be detected below.
            CuttingType ct = p.Settings.CutType;
            p.Settings.CutType = GetCutType();

            // Only this transition asks the question, and the default button is No. On Yes, the
            // dynamic connections are replaced by ones built from each ruled connection, and the
            // ruled list itself is kept.
            if (ct == CuttingType.Ruled && p.Settings.CutType == CuttingType.Dynamic)
            {
                if (MessageBox.Show("Do you wish to clear cutting lines?", "Bevcam", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                {
                    ToolPathBlock block = p.GetBlock(null);
                    block.ConnectionsDynamic.Clear();

                    foreach (ConnectionVector design in block.ConnectionsRuled)
                    {
                        // Each ruled vector is passed to a new ConnectionVector, and only the new
                        // object gets Ruled cleared.
                        ConnectionVector test = new ConnectionVector(design);
                        test.Ruled = false;
                        block.ConnectionsDynamic.Add(test);
                    }
                }
            }

            RecalcNormals.Enabled = hascam5x && !BevAPI.MainForm.FlatMode;

            if (!skiprecalc)
                Recalculate();
        }
        void ToolPos_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // The index is cast to ToolPosType, so the item order must match the enum order.
            p.Settings.ToolPos.Position = (ToolPosType)ToolPos.SelectedIndex;

            ToolPosPlaneBtn.Enabled = (p.Settings.ToolPos.Position == ToolPosType.Plane || p.Settings.ToolPos.Position == ToolPosType.Stock);

            // The offset box shows the stored offset that belongs to the mode: FollowOffset for
            // Follow, and PlaneOffset shared by Plane and Stock, both labelled Standoff. Any other
            // mode shows FixedOffset and is labelled Height. ToolOffset_Validated must use the
            // same mapping.
            if(p.Settings.ToolPos.Position == ToolPosType.Follow)
            {
                ToolOffset.Value = p.Settings.ToolPos.FollowOffset;
                label15.Text = LTF.Standoff;
            }
            else if(p.Settings.ToolPos.Position == ToolPosType.Plane)
            {
                ToolOffset.Value = p.Settings.ToolPos.PlaneOffset;
                label15.Text = LTF.Standoff;
            }
            else if (p.Settings.ToolPos.Position == ToolPosType.Stock)
            {
                ToolOffset.Value = p.Settings.ToolPos.PlaneOffset;
                label15.Text = LTF.Standoff;
            }
            else
            {
                ToolOffset.Value = p.Settings.ToolPos.FixedOffset;
                label15.Text = DALVEREX.DORROTRA.LTF.Height;
            }


            if (!skiprecalc)
                Recalculate();
        }
        void ToolOffset_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // The value is written back to the same field that ToolPos_SelectedIndexChanged read
            // for this mode, so Plane and Stock share PlaneOffset.
            if (p.Settings.ToolPos.Position == ToolPosType.Follow)
            {
                p.Settings.ToolPos.FollowOffset = ToolOffset.Value;
            }
            else if (p.Settings.ToolPos.Position == ToolPosType.Plane)
            {
                p.Settings.ToolPos.PlaneOffset = ToolOffset.Value;
            }
            else if (p.Settings.ToolPos.Position == ToolPosType.Stock)
            {
                p.Settings.ToolPos.PlaneOffset = ToolOffset.Value;
            }
            else
                p.Settings.ToolPos.FixedOffset = ToolOffset.Value;

            // Changing the offset rebuilds the rapids as well as the toolpath.
            if (!skiprecalc)
            {
                Recalculate();
                UpdateRapids();
            }
        }
        private void textBox1_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // A name change triggers no recalculation; only the list is repainted.
            p.Settings.Name = TName.Text;

            typeof(ListBox).InvokeMember("Invalidate", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, listBox1, new object[0]);
        }

        private void EditLeadin_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // The form stays hidden while the lead-in editor runs, and the Leadin control is then
            // reloaded from Settings so that it shows the value the editor left.
            Visible = false;

            p.EditLeadin(true);

            Leadin.Value = p.Settings.Leads.Leadin;

            UpdateRapids();

            Visible = true;
        }

        private void EditLeadout_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            Visible = false;

            // Mirrors EditLeadin_Click, but for the lead-out length.
            p.EditLeadout(true);

            Leadout.Value = p.Settings.Leads.Leadout;

            UpdateRapids();

            Visible = true;
        }


        private void ToolPosPlaneBtn_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // In Stock mode no plane is picked, and the button does nothing.
            if(p.Settings.ToolPos.Position == ToolPosType.Stock)
            {
                return;
            }

            Visible = false;
            try
            {
                // If the pick is cancelled, BreakCommandException skips the assignment, so
                // OffsetPlane keeps its old value and the form is still shown again below.
                p.Settings.ToolPos.OffsetPlane = BevAPI.SelectPlane(false);
                // The picked plane is taken through the inverse of the toolpath's transformation,
                // so it is stored in the toolpath's own coordinates. Origin and Z axis are cloned
                // first so that the picked plane's objects are not moved.
                Transformation i = (Transformation)p.Transformation.Clone();
                i.Invert();

                Plane l = p.Settings.ToolPos.OffsetPlane;
                Point3D origin = (Point3D)l.Origin.Clone();
                Vector3D axis = (Vector3D)l.AxisZ.Clone();
                origin.TransformBy(i);
                axis.TransformBy(i);
                // Only the origin and the normal are carried into the stored plane.
                l = new Plane(origin, axis);
                p.Settings.ToolPos.OffsetPlane = l;

                ToolPosPlane = null;

                Recalculate();
            }
            catch (BreakCommandException)
            {

            }
            Visible = true;
        }

        /// <summary>
        /// Row colours are the highlight colour when selected, light gray for slave toolpaths and
        /// white otherwise. The text is the name and the attribute, separated by three spaces.
        /// </summary>
        private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            int index = e.Index;

            // Index is -1 when there is nothing to draw; only the background is painted.
            if (index < 0)
                return;

            ToolpathItem item = listBox1.Items[index] as ToolpathItem;

            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush((e.State & DrawItemState.Selected) > 0 ? System.Drawing.SystemColors.Highlight : (item.tp.Slave ? System.Drawing.Color.LightGray : System.Drawing.Color.White));
            e.Graphics.FillRectangle(brush, e.Bounds);

            System.Drawing.Brush tb = System.Drawing.SystemBrushes.ControlText;

            if ((e.State & DrawItemState.Selected) > 0)
                tb = System.Drawing.SystemBrushes.HighlightText;

            String text = item.tp.Name + "   " + item.tp.Settings.Attribute;

            bool disposeBrush = false;
            // The text turns red and bold when MaxTilt exceeds mac.HeadMaxTilt by more than 0.1.
            // With a limit of 45, a tilt of 45.05 draws normally and 45.2 draws red. disposeBrush
            // records that the brush was created here rather than being a shared system brush.
            if (item.tp.Settings.Vectors.MaxTilt > mac.HeadMaxTilt + 0.1)
            {
                tb = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
                disposeBrush = true;
            }

            System.Drawing.Font font1 = new System.Drawing.Font(listBox1.Font, System.Drawing.FontStyle.Bold);

            // The text is bold when the item has DrawDot or the tilt limit is exceeded.
            if (item.DrawDot | disposeBrush)
            {
                e.Graphics.DrawString(text, font1, tb, e.Bounds);
                font1.Dispose();
            }
            else
                e.Graphics.DrawString(text, listBox1.Font, tb, e.Bounds);

            // The dots have a diameter of the row height minus 4. The blue DrawDot marker, for
            // non-slave items only, sits 10 px from the right edge, and the red stop marker sits
            // 20 px from it.
            if (!item.tp.Slave && item.DrawDot)
            {
                int dia = e.Bounds.Height;
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                e.Graphics.FillEllipse(System.Drawing.Brushes.Blue, new System.Drawing.Rectangle(e.Bounds.Right - 10, e.Bounds.Top + 2, dia - 4, dia - 4));
            }
            if (item.tp.GetBlock(null).IsStop)
            {
                int dia = e.Bounds.Height;
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                e.Graphics.FillEllipse(System.Drawing.Brushes.Red, new System.Drawing.Rectangle(e.Bounds.Right - 20, e.Bounds.Top + 2, dia - 4, dia - 4));
            }
            if (disposeBrush)
            {
                tb.Dispose();
            }
        }


        /// <summary>
        /// Only slave toolpaths can be converted. A master built from the slave takes its Position
        /// and list slot, and the slave leaves the viewport.
        /// </summary>
        private void DivorceBtn_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (!p.Slave)
                return;

            object data = listBox1.SelectedItem;


            EntityToolPath m = EntityToolPath.ConvertToMaster(p);
            m.Position = p.Position;
            BevAPI.Viewport.Add(m, false);
            int index = listBox1.SelectedIndex;
            // Inserting at the selected index pushes the old item down by one, and removing it by
            // reference puts the new item back at that index. At index 2, the new item goes to 2
            // and the old one moves to 3; after the removal the new item is at 2 and is
            // reselected.
            listBox1.Items.Insert(listBox1.SelectedIndex, new ToolpathItem(m));
            listBox1.Items.Remove(data);
            BevAPI.Viewport.Remove(p);
            listBox1.SelectedIndex = index;

            if (!skiprecalc)
            {
                Recalculate();
                UpdateRapids();
            }
        }

        private void LeadinCalc_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            // Only direct piercing gets an automatic lead-in; other piercing types leave
            // everything unchanged.
            if (Piercing.SelectedPiercingType == PiercingType.Direct)
            {
                ToolPathBlock block = p.GetBlock(null);
                // The lead-in is 15% of the first cut's length, so a 40-unit first cut gives 6.
                Leadin.Value = block.mFirstCut.Length() * 0.15;
                p.Settings.Leads.Leadin = Leadin.Value;

                if(!skiprecalc)
                {
                    Recalculate();
                    UpdateRapids();
                }
            }
        }

        private void EngagementConstant_Validated(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            p.Settings.Engagement.Length = EngagementConstant.Value;

            if (!skiprecalc)
            {
                Recalculate();
            }

        }

        private void KerfSwitch_Click(object sender, EventArgs e)
        {
            // Left and Right swap; any other kerf index is left as it is. Storing the value in
            // Settings is left to the kerf selection-change handling.
            if (Kerf.SelectedIndex == (int)KerfType.Left)
            {
                Kerf.SelectedIndex = (int)KerfType.Right;
                return;
            }
            if (Kerf.SelectedIndex == (int)KerfType.Right)
            {
                Kerf.SelectedIndex = (int)KerfType.Left;
                return;
            }
        }

        /// <summary>
        /// Edits the rapid that leaves the selected toolpath. With three items, selecting index 1
        /// edits the rapid before index 2. Selecting the last index edits the end rapid, which
        /// starts at that toolpath's lead-out.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
            {
                return;
            }
            int last = listBox1.SelectedIndex;

            if (last < listBox1.Items.Count - 1)
            {
                RapidBefore(last + 1);
            }
            else
            {
                Point3D p = (listBox1.Items[last] as ToolpathItem).tp.LeadoutPos();

                Visible = false;

                List<Point3D> pts = EditRapid(p, null, false);

                // An empty result, as from a cancelled edit, removes the end rapid.
                if (pts.Count > 0)
                {
                    Rapids.EndRapid = new RapidPoly(pts);
                }
                else
                    Rapids.EndRapid = null;

                UpdateRapids();

                Visible = true;
            }
        }
        /// <summary>
        /// Picks a rapid polyline starting at p1, optionally aiming at p2. Picked points are
        /// appended, and the plane options change the sketch plane and keep looping. The height
        /// option replaces all picks and stops, and any other option stops the loop.
        /// </summary>
        private List<Point3D> EditRapid(Point3D p1, Point3D p2, bool first)
        {
            List<Point3D> pts = new List<Point3D>();

            // The caller's sketch plane is saved so that the finally block can restore it, even
            // after a cancel.
            Plane s = BevAPI.Viewport.SketchPlane;
            try
            {
                EventOption OptionChangePlane = new EventOption(BevAPI.AllocateShortCut(), LTF.SelectPlane, new ShortKey(Keys.S), true, true, false, null , true);
                EventOption OptionHorizontal = new EventOption(BevAPI.AllocateShortCut(), LTF.HorizontalPlane, new ShortKey(Keys.H), true, true, false, null, true);
                EventOption OptonLift = new EventOption(BevAPI.AllocateShortCut(), LTF.LiftPlane, new ShortKey(Keys.L), true, true, false, null, true);
                EventOption OptionVertical = new EventOption(BevAPI.AllocateShortCut(), LTF.VerticalPlane, new ShortKey(Keys.V), true,  true, false, null, true);
                EventOption OptionRotateX = new EventOption(BevAPI.AllocateShortCut(), LTF.RotatePlaneX, new ShortKey(Keys.X), true,  true, false, null, true);
                EventOption OptionRotateY = new EventOption(BevAPI.AllocateShortCut(), LTF.RotatePlaneY, new ShortKey(Keys.Y), true,  true, false, null, true);
                EventOption OptionHeight = new EventOption(BevAPI.AllocateShortCut(), LTF.SpecifyHeight, new ShortKey(Keys.W), true,  true, false, null, true);
              
                // Seeding LastPoint with p1 makes picking continue from the start of the rapid.
                GetPoint.LastPoint = p1;

                Plane p = null; 

                // Without p2, both arguments are p1, so the direction and the cross product are
                // zero and the three points coincide. This is the degenerate case for which
                // CreateVPlane's length check and catch return a plane through p1 with the YZ
                // normal.
                if(p2 != null)
                {
                    p = CreateVPlane(p1, p2);
                }
                else
                    p = CreateVPlane(p1, p1);

                BevAPI.SetSketchPlane(p);


                Point3D proj1 = new Point3D(p1.X, p1.Y, p1.Z);

                pts.Add(p1);

                while (true)
                {
                    EventOption o;
                    // The preview draws the picks so far in blue. When p2 is set, it also draws a
                    // dotted red line from the mouse to p2 and a blue line from the last pick to
                    // p2.
                    Point3D pt = BevAPI.GetPoint(LTF.SpecifyPoint, out o, pts[pts.Count - 1] , (Point2D ptt , Point3D mouse) =>
                        {
                            LinearPath path = new LinearPath(pts);
                            BevAPI.Viewport.Draw(path, 2, System.Drawing.Color.Blue);

                            if (p2 != null)
                            {
                                Line l = new Line(mouse, p2);
                                BevAPI.Viewport.DrawDottedLine(l, 1, System.Drawing.Color.Red);

                                Line l2 = new Line(path.EndPoint, p2);
                                BevAPI.Viewport.Draw(l2, 1, System.Drawing.Color.Blue);

                            }
                        }

                        , BevAPI.ConvertToList(OptionChangePlane,  OptionHorizontal, OptonLift, OptionVertical, OptionRotateX, OptionRotateY, OptionHeight), 
                        GetPointAccept.Ends, true, "Done");

                    // A null point means an option or Done was chosen instead of a point.
                    if (pt == null)
                    {
                        if (o.id == OptionChangePlane.id)
                        {
                            p = BevAPI.SelectPlane(false);
                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if(o.id == OptionHorizontal.id)
                        {
                            // The horizontal plane passes through the last pick. With p2 it also
                            // contains the segment to p2; without p2 it is parallel to XY.
                            Point3D start = (Point3D)pts[pts.Count - 1].Clone();
                            if (p2 != null)
                            {
                                p = CreateHPlane(start, p2);
                            }
                            else
                                p = new Plane(start, new Vector3D(0, 0, 1));

                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if(o.id == OptonLift.id)
                        {
                            Material2 mat;
                            Machine2 m;
                            CamAPI.GetMatMacOrDefault(out mat, out m);
                            // The lift plane is horizontal at ZMaxMovement above the last pick. A
                            // last pick of (10,5,2) with ZMaxMovement 50 gives a plane through
                            // (10,5,50) with a Z normal.
                            double height = BevAPI.ZMaxMovement;

                            Point3D start = (Point3D)pts[pts.Count - 1].Clone();
                            start.Z = height;

                            p = new Plane(start, new Vector3D(0, 0, 1));
                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if (o.id == OptionVertical.id)
                        {
                            // Without p2, the vertical plane through the last pick has a Y normal.
                            Point3D start = (Point3D)pts[pts.Count - 1].Clone();
                            if (p2 != null)
                            {
                                p = CreateVPlane(start, p2);
                            }
                            else
                                p = new Plane(start, new Vector3D(0, 1, 0));
                            
                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if (o.id == OptionRotateX.id)
                        {
                            // The current plane object p is changed in place: it moves to the last
                            // pick and turns 90 degrees about its own X axis.
                            p.Origin = (Point3D)pts[pts.Count - 1].Clone();
                            p.Rotate(System.Math.PI / 2, p.AxisX, p.Origin);
                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if(o.id == OptionRotateY.id)
                        {
                            // As above, but the turn is about the plane's Y axis.
                            p.Origin = (Point3D)(pts[pts.Count - 1]).Clone();
                            p.Rotate(System.Math.PI / 2, p.AxisY, p.Origin);
                            BevAPI.SetSketchPlane(p);
                            BevAPI.Invalidate();
                            continue;
                        }
                        if (o.id == OptionHeight.id)
                        {
                            // The default height is the lift from p1 up to the top travel height;
                            // OK replaces every pick with up, and across to above p2 at that
                            // height when there is a p2.
                            double height = BevAPI.ZMaxMovement - p1.Z;
                            // With p1 = (0,0,3) and ZMaxMovement 50, the default is 47. Accepting
                            // it with p2 = (20,0,1) gives (0,0,3), (0,0,50), (20,0,50). If the
                            // height is not accepted, the loop keeps picking.
                            if (CoreAPI.GetDouble(ref height , LTF.Height ) == InputResult.OK)
                            {
                                pts.Clear();
                                pts.Add(p1);
                                pts.Add(new Point3D(p1.X, p1.Y, p1.Z + height));
                                if (p2 != null)
                                    pts.Add(new Point3D(p2.X, p2.Y, p1.Z + height));
                                break;
                            }
                        }
                        else
                            break;
                    }
                    else
                    {
                        pts.Add(pt);
                    }
                }
                // Without p2 (the end rapid), p1 is dropped, so [p1, a, b] becomes [a, b]. With
                // p2, p1 is dropped only when more than one point exists and first is false, so a
                // first rapid keeps its raised start point.
                if (p2 == null)
                {
                    if (pts.Count > 0)
                        pts.RemoveAt(0);
                }
                else
                if (pts.Count > 1 && !first)
                {
                    pts.RemoveAt(0);
                }
            }
            catch (BreakCommandException)
            {
                // A cancel empties the list, so callers store a null rapid.
                pts.Clear();
            }
            finally
            {
                BevAPI.Viewport.SketchPlane = s;
                BevAPI.SetSketchPlane(s);

            }
            return pts;
        }
        private void button2_Click_1(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
            {
                return;
            }
            // Edits the rapid that leads into the selected toolpath.
            RapidBefore(listBox1.SelectedIndex);
        }
        /// <summary>
        /// The rapid ends at the target's lead-in. It starts at the previous toolpath's lead-out,
        /// or, for the first item, directly above the lead-in at ZMaxMovement. The first flag keeps
        /// that raised point in the result.
        /// </summary>
        void RapidBefore(int idx1)
        {
            Material2 mat;
            Machine2 m;
            CamAPI.GetMatMacOrDefault(out mat, out m);

            double height = BevAPI.ZMaxMovement;

            int last = idx1 - 1;
            EntityToolPath p1 = (listBox1.Items[idx1] as ToolpathItem).tp;

            Point3D start = p1.LeadinPos();
            Point3D firstpoint = (Point3D)start.Clone();
            firstpoint.Z = height;

            if (last >= 0)
            {
                firstpoint = (listBox1.Items[last] as ToolpathItem).tp.LeadoutPos();
            }

            CoreAPI.IsControlDown();

            Visible = false;

            List<Point3D> pts = EditRapid(firstpoint, start, idx1 == 0);

            if (pts.Count > 0)
            {
                // An empty result clears the toolpath's rapid instead of storing an empty
                // polyline.
                p1.Rapid = new RapidPoly(pts);
            }
            else
                p1.Rapid = null;

            UpdateRapids();

            Visible = true;
        }

        /// <summary>
        /// Builds the plane that holds the segment p1 to p2 and the horizontal direction across it.
        /// For p1 = (0,0,0) and p2 = (10,0,0), dir × Z = (0,-10,0), so the plane is XY. A vertical
        /// segment gives a zero cross product and falls back to an XY-normal plane through p1.
        /// </summary>
        Plane CreateHPlane(Point3D p1, Point3D p2)
        {
            Vector3D dir = new Vector3D(p1, p2);
            Vector3D upz = new Vector3D(0, 0, 1);
            Vector3D dir1 = Vector3D.Cross(dir, upz);
            Point3D p3 = p1 + dir1;

            try
            {
                Plane plane = new Plane(p1, p2, p3);


                if (plane != null &&  plane.AxisZ.Length > 0)
                    return plane;


                return new Plane(p1, Plane.XY.AxisZ);
            }
            catch
            {
                return new Plane(p1, Plane.XY.AxisZ);
            }
        }

        /// <summary>
        /// Builds the plane that holds the segment and the direction dir × Y. For p1 = (0,0,0) and
        /// p2 = (10,0,0), that is (0,0,10), giving the vertical XZ plane. A segment along Y falls
        /// back to a plane through p1 with the normal of Plane.YZ.
        /// </summary>
        Plane CreateVPlane(Point3D p1, Point3D p2)
        {
            Vector3D dir = new Vector3D(p1, p2);
            Vector3D upz = new Vector3D(0, 1, 0);
            Vector3D dir1 = Vector3D.Cross(dir, upz);
            Point3D p3 = p1 + dir1;

            try
            {
                Plane plane = new Plane(p1, p2, p3);


                if (plane != null && plane.AxisZ.Length > 0)
                    return plane;


                return new Plane(p1, Plane.YZ.AxisZ);
            }
            catch
            {
                return new Plane(p1, Plane.YZ.AxisZ);
            }
        }

        private void label11_MouseDown(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// The ToolStock entry is offered only outside flat mode. The picker opens at the current
        /// engagement cast to int, so the list order must follow the EngagementType values. The
        /// choice is applied through SetEngagement.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            List<System.Drawing.Image> images = new List<System.Drawing.Image>();

            images.Add(Glyphs.Constant);
            images.Add(Glyphs.ToolLower);
            images.Add(Glyphs.ToolTable);
            images.Add(Glyphs.UpperLower);
            images.Add(Glyphs.UpperTable);
            if(!BevAPI.MainForm.FlatMode)            
                images.Add(Glyphs.ToolStock);

            List<string> names = new List<string>();
            names.Add(LTF.Constant);
            names.Add(LTF.ToolLower);
            names.Add(LTF.ToolTable);
            names.Add(LTF.UpperLower);
            names.Add(LTF.UpperTable);
            if (!BevAPI.MainForm.FlatMode)
                names.Add(LTF.ToolStock);

            using (EngagementForm dialog = new EngagementForm(names, images, LTF.Engagement, (int)GetEngagement()))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    EngagementType mode = (EngagementType)dialog.mode;
                    SetEngagement(mode);
                }
            }
        }

        /// <summary>
        /// The picker opens at the current cut type's integer value, and the choice is cast back to
        /// CuttingType and applied through SetCutType.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CuttingType mode = GetCutType();

            List<System.Drawing.Image> images = new List<System.Drawing.Image>();

            images.Add(Glyphs.RuledType);
            images.Add(Glyphs.Fixed1);
            images.Add(Glyphs.Variable);
            if (!BevAPI.MainForm.FlatMode)
                images.Add(Glyphs.Normal);

            List<string> names = new List<string>();
            names.Add(LTF.Ruled);
            names.Add(LTF.Fixed);
            names.Add(LTF.Variable);

            using (EngagementForm dialog = new EngagementForm(names, images, LTF.CutType, (int)mode))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    CuttingType alt = (CuttingType)dialog.mode;
                    SetCutType(alt);
                }
            }
        }
        /// <summary>
        /// The four entries follow the ToolPos item order, because the chosen index is written
        /// straight to ToolPos.SelectedIndex.
        /// </summary>
        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            List<System.Drawing.Image> images = new List<System.Drawing.Image>();

            images.Add(Glyphs.Follow);
            images.Add(Glyphs.FixedZ);
            images.Add(Glyphs.Plane);
            images.Add(Glyphs.StockToolPos);

            List<string> names = new List<string>();
            names.Add(LTF.Follow);
            names.Add(LTF.FixedZ);
            names.Add(LTF.Plane);
            names.Add(LTF.Stock);


            using (EngagementForm dialog = new EngagementForm(names, images, LTF.ToolPosition, ToolPos.SelectedIndex))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ToolPos.SelectedIndex = dialog.mode;
                }
            }
        }

        /// <summary>
        /// Picks the engagement plane with the form hidden. A cancel leaves the old plane in place,
        /// and the form is shown again either way.
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            if (listBox1.SelectedItem == null)
                return;

            EntityToolPath p = (listBox1.SelectedItem as ToolpathItem).tp;

            if (p == null)
                return;

            Visible = false;
            try
            {
                p.Settings.Engagement.Plane = BevAPI.SelectPlane(false);

                Recalculate();
            }
            catch (BreakCommandException)
            {

            }
            Visible = true;
        }

    }
}
