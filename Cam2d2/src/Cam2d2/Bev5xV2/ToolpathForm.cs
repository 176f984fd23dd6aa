/*
 * The toolpath dialog: a list box of the drawing's toolpath entities, controls that edit the
 * selected toolpath's settings, and commands that add, remove and re-aim cuts. When the form is
 * shown it gathers the rapid entity and the toolpaths, orders them by their stored Position and
 * fills the list; selecting an entry then runs UpdateSelectionStatus, UpdateEdits and UpdateRapids
 * in that order. UpdateEdits fills the controls with skiprecalc set, so the change handlers only
 * store values; afterwards each handler writes its control's value into the selected toolpath's
 * settings and calls Recalculate. List order is cut order: Position is rewritten from the list
 * index at several points, and the rapid entity is refreshed from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolpathForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// Fills s for a new cut. With an existing toolpath its settings are copied; otherwise the
        /// dialog's controls are read. Lead planes are not assigned here, so planes the caller has
        /// already put into s (as CalcSettings does) survive.
        /// </summary>
        private void GetSetting(EntityToolPath cur, ToolPathSettings s)
        {
            if (null != cur)
            {
                s.Engagement.Length = cur.Settings.Engagement.Length;
                s.Engagement.Mode = cur.Settings.Engagement.Mode;
                // FixedVector and OffsetPlane are cloned so that the new settings do not share
                // these objects with cur's settings; editing one toolpath's vector later leaves
                // the other unchanged.
                s.FixedVector = (Vector3D)cur.Settings.FixedVector.Clone();
                s.Overcut = cur.Settings.Overcut;
                s.Vectors.MaxLength = cur.Settings.Vectors.MaxLength;
                s.Vectors.DisplayLength = cur.Settings.Vectors.DisplayLength;
                s.UseOvercut = cur.Settings.UseOvercut;
                s.ToolDiameter = cur.Settings.ToolDiameter;
                s.ToolDiameterByMachine = cur.Settings.ToolDiameterByMachine;
                s.Accuracy = cur.Settings.Accuracy;
                s.AccuracyByMachine = cur.Settings.AccuracyByMachine;
                s.Piercing = cur.Settings.Piercing;
                s.TiltedPiercing = cur.Settings.TiltedPiercing;
                s.TiltedStandoff = cur.Settings.TiltedStandoff;
                s.Leads.Leadin = cur.Settings.Leads.Leadin;
                s.Leads.Leadout = cur.Settings.Leads.Leadout;
                s.Quality = cur.Settings.Quality;
                s.ToolPos.FollowOffset = cur.Settings.ToolPos.FollowOffset;
                s.ToolPos.FixedOffset = cur.Settings.ToolPos.FixedOffset;
                s.ToolPos.PlaneOffset = cur.Settings.ToolPos.PlaneOffset;
                s.ToolPos.OffsetPlane = (Plane)cur.Settings.ToolPos.OffsetPlane.Clone();
                s.ToolPos.Position = cur.Settings.ToolPos.Position;
                s.Loops = cur.Settings.Loops;
                s.LoopsTilt = cur.Settings.LoopsTilt;
                s.LoopsAngle = cur.Settings.LoopsAngle;
                s.LoopsMinimal = cur.Settings.LoopsMinimal;
                s.LoopsTiltByMachine = cur.Settings.LoopsTiltByMachine;
                s.CutType = cur.Settings.CutType;
                s.Kerf = cur.Settings.Kerf;
                s.TACOn = cur.Settings.TACOn;
                s.VOCOn = cur.Settings.VOCOn;
                s.LAGOn = cur.Settings.LAGOn;
                s.Attribute = cur.Settings.Attribute;
                s.SixAxisAutomaticRotation = cur.Settings.SixAxisAutomaticRotation;
                // The manual rotation index is taken over only when automatic rotation is off;
                // with automatic rotation s keeps whatever SixAxisRot it already had.
                if (!s.SixAxisAutomaticRotation)
                {
                    s.SixAxisRot = cur.Settings.SixAxisRot;
                }
            }
            else
            {
                GetFromDialog(s);
            }
        }
        /// <summary>
        /// Reads every editable control into s. It is used for new cuts when no toolpath is
        /// selected and when the form closes with nothing selected, so the defaults follow the
        /// dialog.
        /// </summary>
        private void GetFromDialog(ToolPathSettings s)
        {
            s.Piercing = Piercing.SelectedPiercingType;
            s.TiltedPiercing = TiltedPiercing.Checked;
            s.TiltedStandoff = TiltedStandoff.Checked;
            s.Leads.Leadin = Leadin.Value;
            s.Leads.Leadout = Leadout.Value;
            s.Overcut = Overcut.Value;
            s.Vectors.MaxLength = VectorLength.Value;
            s.Vectors.DisplayLength = DisplayVector.Value;
            s.UseOvercut = UseOvercut.Checked;
            // When the machine's diameter is used, the edit box shows the machine value (see
            // UpdateEdits), so it is not stored and s keeps its previous ToolDiameter.
            if (!UseMachineToolDiameter.Checked)
            {
                s.ToolDiameter = ToolDiameter.Value;
            }
            s.ToolDiameterByMachine = UseMachineToolDiameter.Checked;
            if (!UseMachineAccuracy.Checked)
            {
                s.Accuracy = Accuracy.Value;
            }
            s.AccuracyByMachine = UseMachineAccuracy.Checked;
            s.Quality = Quality.SelectedQuality;
            // Kerf is always set to Left here, whatever the Kerf combo shows.
            s.Kerf = Cam2d2.Bev5xV2.KerfType.Left;
            s.Loops = Loops.Checked;
            s.SupressTilt = SupressTilt.Checked;
            s.ToggleStart = FlipWindup.Checked;
            s.TACOn = Tac.Checked;
            s.VOCOn = Voc.Checked;
            s.LAGOn = Lag.Checked;
            s.Attribute = Attributes.Text;
            s.SixAxis = SixAxis.Checked;
            s.SixAxisMinimizeTilt = SixAxisMinimizeTilt.Checked;
            s.SixAxisRot = SixAxisRotationIndex.Value;
            s.SixAxisAutomaticRotation = SixAxisAutomaticRotation.Checked;
            s.Engagement.Mode = GetEngagement();
            s.Engagement.Length = EngagementConstant.Value;
            s.CutType = GetCutType();
            // The cast relies on the ToolPos combo items being in the same order as the
            // ToolPosType values; UpdateEdits writes the index back with the reverse cast.
            s.ToolPos.Position = (ToolPosType)ToolPos.SelectedIndex;
            // The single ToolOffset box feeds one of three offset fields depending on the position
            // type. Plane and Stock share PlaneOffset, and every other type goes to FixedOffset.
            // UpdateEdits reads the offset back from the same field.
            if (s.ToolPos.Position == ToolPosType.Follow)
            {
                s.ToolPos.FollowOffset = ToolOffset.Value;
            }
            else if (s.ToolPos.Position == ToolPosType.Plane)
            {
                s.ToolPos.PlaneOffset = ToolOffset.Value;
            }
            else if (s.ToolPos.Position == ToolPosType.Stock)
            {
                s.ToolPos.PlaneOffset = ToolOffset.Value;
            }
            else
            {
                s.ToolPos.FixedOffset = ToolOffset.Value;
            }
        }
        /// <summary>
        /// Renumbers every toolpath's Position from its list index and then refreshes the rapid
        /// entity. The renumbering happens even when there is no rapid entity.
        /// </summary>
        private void UpdateRapids()
        {
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                (listBox1.Items[i] as ToolpathItem).tp.Position = i;
            }

            if (null == Rapids)
            {
                return;
            }
            // With Show All checked the rapids are updated with -1, the value also used on
            // closing. Otherwise a refresh happens only when exactly one entry is selected; with
            // several or none selected, the rapids are left as they were.
            if (ShowAll.Checked)
            {
                Rapids.Update(-1);
            }
            else if (1 == listBox1.SelectedItems.Count)
            {
                var tp = (listBox1.SelectedItem as ToolpathItem).tp;
                if (null == tp)
                {
                    return;
                }
                Rapids.Update(tp.Position);
            }
        }
        /// <summary>
        /// Re-aims the selected toolpath. A Fixed cut gets a new tool vector picked in the
        /// viewport; any other cut type runs the connect event on it. Only a single selection is
        /// handled.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (1 != listBox1.SelectedItems.Count)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }

            try
            {
                // The form is hidden while the user picks in the viewport. Whatever happens, the
                // finally block shows it again, restores rapids and recalculates. An exception
                // from the pick or the connect event is swallowed by the empty catch.
                Visible = false;
                if (tp.Settings.CutType == CuttingType.Fixed)
                {
                    // FixedVector is kept in the toolpath's own coordinates. It is moved into
                    // model space with tp.Transformation for the picker, and the result is moved
                    // back through the inverse before it is stored.
                    var current = (Vector3D)tp.Settings.FixedVector.Clone();
                    current.TransformBy(tp.Transformation);
                    // The extra event option, bound to the A key, lets the user ask for an
                    // automatic direction instead of picking one.
                    var result = BevAPI.SelectVector(LTF.SpecifyDirection, current, out EventOption ev, BevAPI.ConvertToList(new EventOption(ad.ajm.laz(), LTF.Auto, new ShortKey(System.Windows.Forms.Keys.A, false, false, false), true, true, true, null, true)));
                    // When that option was chosen, the direction becomes the normal of the plane
                    // fitted to the toolpath's subcurve, replacing whatever SelectVector returned.
                    if (ev != null && ev.id == ad.ajm.laz())
                    {
                        result = tp.GetSubcurve().Plane().AxisZ;
                    }
                    if (result != null)
                    {
                        // this might flip it
                        if (null != Tube5XForm.Axis)
                        {
                            // Two test points, one a vector-length ahead of the stop position and
                            // one behind it, are projected onto the tube axis. Example: axis along
                            // X through the origin, StopPos (0,10,0), result (0,1,0) gives front
                            // (0,11,0) at distance 11 and back (0,9,0) at distance 9, so the
                            // vector is negated to (0,-1,0) and points toward the axis.
                            Point3D front = tp.StopPos + result;
                            Point3D back = tp.StopPos - result;
                            Tube5XForm.Axis.Project(front, out double frontT);
                            Tube5XForm.Axis.Project(back, out double backT);
                            // if away from axis is forward -> flip
                            if (Tube5XForm.Axis.PointAt(frontT).DistanceTo(front)
                                > Tube5XForm.Axis.PointAt(backT).DistanceTo(back))
                            {
                                result.Negate();
                            }
                        }
                        else if (result.Z > 0.1) // there is a z -> always flip
                        {
                            result.Negate();
                        }

                        var trans = (Transformation)tp.Transformation.Clone();
                        trans.Invert();
                        result.TransformBy(trans);
                        tp.Settings.FixedVector = result;
                    }
                }
                else
                {
                    // Rapids are hidden while the connect event runs; the finally block turns them
                    // back on.
                    BevAPI.ShowRapids(false);
                    var ev = new ConnectEvent(ad.ajm.dkb(), tp);
                    ev.Run();
                }
            }
            catch { }
            finally
            {
                BevAPI.ShowRapids(true);
                Visible = true;
                UpdateSelectionStatus();
                Recalculate();
            }
        }

        /// <summary>
        /// Prepares the dialog each time it is shown: enables controls by machine and mode,
        /// collects the rapid entity and the toolpaths from the viewport, fills the list and the
        /// attribute combo, and selects an entry.
        /// </summary>
        private void ToolpathForm_Shown(object sender, EventArgs e)
        {
            // signal CalcToolpaths not do anything because these are already set
            Tac.Checked = false;
            Voc.Checked = false;
            Lag.Checked = false;
            NoSpeedRamping.Checked = false;

            // mat and mac are loaded here and used later; UpdateEdits shows mac's tool diameter
            // and accuracy when the machine values are chosen.
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            // Six-axis options need a tube axis, and a machine with manual six-axis rotation
            // disables the six-axis checkbox even then.
            SixAxis.Enabled = (null != Tube5XForm.Axis);
            if (SixAxis.Enabled && mac.SixAxisManualRotation)
            {
                SixAxis.Enabled = false; // no 6 axis in manual
            }
            SixAxisMinimizeTilt.Enabled = false;
            SixAxisToCenter.Enabled = false;
            SixAxisAutomaticRotation.Enabled = (null != Tube5XForm.Axis);
            SixAxisRotationIndex.Enabled = false;

            PopulateCutType();
            PopulateEngagement();
            // Tool position choices are unavailable in flat mode, matching PopulateEngagement,
            // which leaves out the stock engagement there.
            ToolPosPanel.Enabled = !BevAPI.MainForm.FlatMode;
            MinMaxTilt.Text = ad.ajm.dkb();
            MinMaxEng.Text = MinMaxTilt.Text;
            MinMaxZ.Text = MinMaxTilt.Text;

            int selectIndex = 0;
            ModelExtents = BevAPI.ModelExtents; // force the update
            List<ToolpathItem> tps = new List<ToolpathItem>();
            // The last EntityRapid found becomes Rapids. Toolpaths with a MeasurePoint are not
            // listed.
            foreach (var e2 in BevAPI.Viewport.Entities)
            {
                if (e2 is EntityRapid)
                {
                    Rapids = (EntityRapid)(e2);
                }
                else if (e2 is EntityToolPath)
                {
                    EntityToolPath tp = (EntityToolPath)(e2);
                    if (null == tp.MeasurePoint)
                    {
                        var ti = new ToolpathItem(tp);
                        tps.Add(ti);
                    }
                }
            }

            // Entries are listed in their stored cut order, and each then takes its list index as
            // its Position, closing any gaps in the numbering.
            tps.Sort((a, b) => a.Position.CompareTo(b.Position));

            BevAPI.Viewport.OverlayEventFull += Viewport_OverlayEventFull;
            string lastAttr = ad.ajm.dkb();
            var attrlist = new List<string>();
            // Previously used attributes come from the user configuration as one ';'-separated
            // string, together with the last chosen attribute.
            using (var uc = new UserConfig(ad.ajm.hym(), false, false))
            {
                var attrs = uc.String(ad.ajm.hyo(), ad.ajm.dkb()).Split(';');
                attrlist.AddRange(attrs);
                lastAttr = uc.String(ad.ajm.grx(), ad.ajm.dkb()).Trim();
            }
            foreach (var ti in tps)
            {
                // Attributes used by existing toolpaths are offered as well, unless they equal the
                // dkb() value.
                if (ti.tp.Settings.Attribute != ad.ajm.dkb())
                {
                    attrlist.Add(ti.tp.Settings.Attribute);
                }

                int i = listBox1.Items.Add(ti);
                ti.Position = i;
                // The toolpath flagged Selected in the drawing becomes the initial list selection,
                // and its flag is cleared so the drawing's own selection highlight goes away. If
                // several are flagged, the last one wins.
                if (ti.tp.Selected)
                {
                    selectIndex = i;
                    ti.tp.Selected = false;
                }
            }
            
            attrlist.Add(ad.ajm.dkb());
            // Entries are trimmed before sorting, so " A" and "A" end up equal and are sorted next
            // to each other.
            for (int i = 0; i < attrlist.Count; i++)
            {
                attrlist[i] = attrlist[i].Trim();
            }
            attrlist.Sort();
            // can't use the attrlist directly due to design bug
            object[] list = Calc.Unique<string>(attrlist).ToArray();
            Attributes.Items.AddRange(list);
            // If the last attribute is not in the list, IndexOf gives -1 and the combo is left
            // with no selection.
            Attributes.SelectedIndex = Attributes.Items.IndexOf(lastAttr);

            // Setting SelectedIndex raises SelectedIndexChanged, which fills the controls from
            // that toolpath. With an empty list, default settings are loaded into the controls
            // directly.
            if (listBox1.Items.Count > 0)
            {
                listBox1.SelectedIndex = selectIndex;
            }
            else
            {
                var ts = new ToolPathSettings();
                ts.LoadDefault();
                UpdateEdits(ts);
            }

            CutType.Enabled = hascam5x;
            EditVectors.Enabled = hascam5x;
            RecalcNormals.Enabled = hascam5x && !BevAPI.MainForm.FlatMode;
            OptionalLoopsBtn.Enabled = Loops.Checked;
        }

        /// <summary>
        /// The item order matters: the fallback in SetEngagement picks the third item.
        /// </summary>
        void PopulateEngagement()
        {
            Engagement.Items.Clear();
            Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.Constant, EngagementType.Constant));
            Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.ToolLower, EngagementType.ToolToBottom));
            Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.ToolTable, EngagementType.ToolToPlane));
            Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.UpperLower, EngagementType.TopToBottom));
            Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.UpperTable, EngagementType.TopToPlane));
            // The stock engagement is offered only outside flat mode.
            if (!BevAPI.MainForm.FlatMode)
            {
                Engagement.Items.Add(new ComboBoxItem<EngagementType>(LTF.ToolStock, EngagementType.ToolToStock));
            }
        }

        /// <summary>
        /// Selects the combo item holding t. A mode missing from the combo, such as ToolToStock in
        /// flat mode, falls back to index 2, the ToolToPlane item.
        /// </summary>
        void SetEngagement(EngagementType t)
        {
            foreach (ComboBoxItem<EngagementType> i in Engagement.Items)
            {
                if (i.value == t)
                {
                    Engagement.SelectedItem = i;
                    return;
                }
            }
            // never should happen
            Engagement.SelectedIndex = 2;
        }

        /// <summary>
        /// Expects an item to be selected, because SelectedItem is cast and dereferenced without a
        /// check.
        /// </summary>
        EngagementType GetEngagement()
        {
            return (Engagement.SelectedItem as ComboBoxItem<EngagementType>).value;
        }

        void PopulateCutType()
        {
            CutType.Items.Clear();
            CutType.Items.Add(new ComboBoxItem<CuttingType>(LTF.Ruled, CuttingType.Ruled));
            CutType.Items.Add(new ComboBoxItem<CuttingType>(LTF.Fixed, CuttingType.Fixed));
            CutType.Items.Add(new ComboBoxItem<CuttingType>(LTF.Variable, CuttingType.Dynamic));
        }

        /// <summary>
        /// As SetEngagement. The index-2 fallback is the Dynamic item, shown as Variable.
        /// </summary>
        void SetCutType(CuttingType t)
        {
            foreach (ComboBoxItem<CuttingType> i in CutType.Items)
            {
                if (i.value == t)
                {
                    CutType.SelectedItem = i;
                    return;
                }
            }
            // never should happen
            CutType.SelectedIndex = 2;
        }

        CuttingType GetCutType()
        {
            return (CutType.SelectedItem as ComboBoxItem<CuttingType>).value;
        }

        /// <summary>
        /// Each full viewport redraw draws the selected toolpath's display curve, in light green
        /// with width 4.
        /// </summary>
        private void Viewport_OverlayEventFull(DrawSceneParams obj)
        {
            var item = listBox1.SelectedItem as ToolpathItem;
            if (null == item)
            {
                return;
            }
            var p = item.tp.GetBlock(null).DisplayCurve;
            // A missing display curve is computed on demand, but only while the form is visible
            // and only for a toolpath that is not a slave; a slave with no curve stays undrawn.
            if (Visible && null == p)
            {
                if (!item.tp.Slave)
                {
                    item.tp.Recalculate(false, null);
                }
                p = item.tp.GetBlock(null).DisplayCurve;
            }
            if (null != p && Visible)
            {
                // The curve is cloned before the toolpath's transformation is applied, so the
                // stored curve stays in the toolpath's own coordinates.
                p = (LinearPath)p.Clone();
                p.TransformBy(item.tp.Transformation);
                BevAPI.Viewport.Draw(p, 4, Color.LightGreen, true);
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The status runs first so the right toolpaths are visible, then the edits are filled,
            // and the rapids are updated last.
            UpdateSelectionStatus();
            UpdateEdits();
            UpdateRapids();
        }

        public string HelpID => ad.ajm.wrn();

        public bool OpenCurves { get; set; }

        /// <summary>
        /// Copies settings into the controls: s when given (defaults in Shown), otherwise the
        /// selected toolpath's settings. skiprecalc is held for the whole fill so the change
        /// handlers triggered here only store values.
        /// </summary>
        void UpdateEdits(ToolPathSettings s = null)
        {
            // do not calc when setting UI
            button8.UseVisualStyleBackColor = true;
            if (null == s)
            {
                var item = listBox1.SelectedItem as ToolpathItem;
                if (null == item)
                {
                    return;
                }
                // Slave toolpaths and stop blocks cannot be edited, so the whole panel is disabled
                // for them. Panel state is left alone when explicit settings are passed in.
                panel1.Enabled = !item.tp.Slave;
                if (item.tp.GetBlock(null).IsStop)
                {
                    panel1.Enabled = false;
                }
                s = item.tp.Settings;
                if (item.tp.GetBlock(null).QualityCount > 1)
                {
                    button8.BackColor = Color.FromArgb(255, 192, 192);
                }
            }
            skiprecalc = true;
            TName.Text = s.Name;
            Piercing.SelectedPiercingType = s.Piercing;
            TiltedPiercing.Checked = s.TiltedPiercing;
            TiltedStandoff.Checked = s.TiltedStandoff;
            Leadin.Value = s.Leads.Leadin;
            Leadout.Value = s.Leads.Leadout;
            LeadinRadius.Value = s.Leads.LeadinRadius;
            LeadoutRadius.Value = s.Leads.LeadoutRadius;
            UseOvercut.Checked = s.UseOvercut;
            Overcut.Value = s.Overcut;
            VectorLength.Value = s.Vectors.MaxLength;
            DisplayVector.Value = s.Vectors.DisplayLength;
            Overcut.Enabled = s.UseOvercut;
            UseMachineToolDiameter.Checked = s.ToolDiameterByMachine;
            // In machine mode the box shows the machine's value, and GetFromDialog then skips it.
            // Accuracy below follows the same rule.
            if (UseMachineToolDiameter.Checked)
            {
                ToolDiameter.Value = mac.ToolDiameter;
            }
            else
            {
                ToolDiameter.Value = s.ToolDiameter;
            }
            ToolDiameter.Enabled = !s.ToolDiameterByMachine;
            UseMachineAccuracy.Checked = s.AccuracyByMachine;
            if (UseMachineAccuracy.Checked)
            {
                Accuracy.Value = mac.VectorizingAcc;
            }
            else
            {
                Accuracy.Value = s.Accuracy;
            }
            Accuracy.Enabled = !s.AccuracyByMachine;
            Quality.SelectedQuality = s.Quality;
            Kerf.SelectedIndex = (int)s.Kerf;
            Loops.Checked = s.Loops;
            SupressTilt.Checked = s.SupressTilt;
            FlipWindup.Checked = s.ToggleStart;
            Tac.Checked = s.TACOn;
            Voc.Checked = s.VOCOn;
            Lag.Checked = s.LAGOn;
            NoSpeedRamping.Checked = s.NoSpeedRamping;
            // A stored attribute missing from the combo is added and selected, unless it equals
            // the dkb() value; in that case the combo stays unselected.
            Attributes.SelectedIndex = Attributes.Items.IndexOf(s.Attribute.Trim());
            // 10.5.3 - BEV-192
            if (Attributes.SelectedIndex < 0 && s.Attribute.Trim() != ad.ajm.dkb())
            {
                Attributes.SelectedIndex = Attributes.Items.Add(s.Attribute.Trim());
            }
            SixAxis.Checked = s.SixAxis;
            SixAxisMinimizeTilt.Checked = s.SixAxisMinimizeTilt;
            SixAxisToCenter.Checked = s.SixAxisToCenter;
            SixAxisRotationIndex.Value = s.SixAxisRot;
            SixAxisAutomaticRotation.Checked = s.SixAxisAutomaticRotation;

            // 11.1 - BEV-216 - Engagement and CutType
            SetEngagement(s.Engagement.Mode);
            EngagementConstant.Value = s.Engagement.Length;
            EngagementConstant.Enabled = (s.Engagement.Mode == EngagementType.Constant);
            EditConstant.Enabled = (s.Engagement.Mode == EngagementType.Constant);
            SetCutType(s.CutType);

            // 11.1 - BEV-215 - tool position/type
            ToolPos.SelectedIndex = (int)s.ToolPos.Position;
            ToolPosPlaneBtn.Enabled = (s.ToolPos.Position == ToolPosType.Plane || s.ToolPos.Position == ToolPosType.Stock);
            RecalcNormals.Enabled = hascam5x && !BevAPI.MainForm.FlatMode;

            // disable if marking points
            bool mark = s.Marking;
            Engagement.Enabled = !mark;
            linkLabel1.Enabled = !mark;
            Piercing.Enabled = !mark;
            TiltedPiercing.Enabled = !mark;
            if (Piercing.SelectedPiercingType == PiercingType.Drilling)
            {
                TiltedPiercing.Enabled = false;
            }
            Leadin.Enabled = !mark;
            Leadout.Enabled = !mark;
            Overcut.Enabled = !mark && UseOvercut.Checked;
            UseOvercut.Enabled = !mark;
            LeadinCalc.Enabled = !mark && Piercing.SelectedPiercingType == PiercingType.Direct;
            EditLeadin.Enabled = !mark;
            EditLeadout.Enabled = !mark;
            Quality.Enabled = !mark;
            Kerf.Enabled = !mark;
            KerfSwitch.Enabled = !mark;
            ToolDiameter.Enabled = !mark && !UseMachineToolDiameter.Checked;
            UseMachineToolDiameter.Enabled = !mark;
            Loops.Enabled = !mark;
            OptionalLoopsBtn.Enabled = Loops.Enabled && Loops.Checked;
            // The offset box shows the field that GetFromDialog writes for the same position type.
            // Plane and Stock both read PlaneOffset, and every other type reads FixedOffset with a
            // different label.
            if (s.ToolPos.Position == ToolPosType.Follow)
            {
                ToolOffset.Value = s.ToolPos.FollowOffset;
                label15.Text = LTF.Standoff;
            }
            else if (s.ToolPos.Position == ToolPosType.Plane)
            {
                ToolOffset.Value = s.ToolPos.PlaneOffset;
                label15.Text = LTF.Standoff;
            }
            else if (s.ToolPos.Position == ToolPosType.Stock)
            {
                ToolOffset.Value = s.ToolPos.PlaneOffset;
                label15.Text = LTF.Standoff;
            }
            else
            {
                ToolOffset.Value = s.ToolPos.FixedOffset;
                label15.Text = ad.ajm.fge();
            }
            skiprecalc = false;
        }

        /// <summary>
        /// Sets visibility and highlighting in the viewport and the range labels for the current
        /// selection. Every toolpath is first hidden (unless Show All is checked) and
        /// unhighlighted; then the selected one is shown and highlighted.
        /// </summary>
        void UpdateSelectionStatus()
        {
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                (listBox1.Items[i] as ToolpathItem).DrawDot = false;
                (listBox1.Items[i] as ToolpathItem).tp.Visible = ShowAll.Checked;
                (listBox1.Items[i] as ToolpathItem).tp.DrawSelected(false);
            }
            MinMaxTilt.Text = ad.ajm.dkb();
            MinMaxEng.Text = MinMaxTilt.Text;
            MinMaxZ.Text = MinMaxTilt.Text;
            int index = listBox1.SelectedIndex;
            if (index >= 0)
            {
                var item = listBox1.Items[index] as ToolpathItem;
                // Stored tilt limits are in degrees and are converted to radians for the angle
                // formatter.
                string tiltLimit1 = DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MaxTilt * BevAPI.DegToRad, 2, true, true, UnitType.DegreesCCW);
                string tiltLimit2 = DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MinTilt * BevAPI.DegToRad, 2, true, true, UnitType.DegreesCCW);

                string zmin = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MinZ, true, false, 2, 3);
                string zmax = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MaxZ, true, true, 2, 3);
                string engmin = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MinEng, true, false, 2, 3);
                string engmax = DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, item.tp.Settings.Vectors.MaxEng, true, true, 2, 3);
                // Suppressed tilt shows a single zero angle. A Fixed cut shows the angle between
                // +Z and the negated FixedVector as both limits: a stored (0,0,-1) becomes (0,0,1)
                // and reads 0. Other cut types show MinTilt to MaxTilt.
                if (SupressTilt.Checked)
                {
                    MinMaxTilt.Text = ad.ajm.wro()
                        + DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, 0, 2, true, true, UnitType.DegreesCCW);
                }
                else if (item.tp.Settings.CutType == CuttingType.Fixed)
                {
                    var dv = (Vector3D)item.tp.Settings.FixedVector.Clone();
                    dv.Negate();
                    dv.Normalize();
                    var a = Vector3D.AngleBetween(Vector3D.AxisZ, dv);
                    tiltLimit1 = DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, a, 2, true, true, UnitType.DegreesCCW);
                    tiltLimit2 = DALVEREX.DORROTRA.Format.AngleToString(CoreAPI.CurrentDrawing, a, 2, true, true, UnitType.DegreesCCW);
                    MinMaxTilt.Text = ad.ajm.wro() + tiltLimit2 + ad.ajm.ieq() + tiltLimit1;
                }
                else
                {
                    MinMaxTilt.Text = ad.ajm.wro() + tiltLimit2 + ad.ajm.ieq() + tiltLimit1;
                }
                MinMaxZ.Text = ad.ajm.wrp() + zmin + ad.ajm.ieq() + zmax;
                MinMaxEng.Text = ad.ajm.wrq() + engmin + ad.ajm.ieq() + engmax;

                item.tp.Visible = true;
                item.tp.DrawSelected(true);
                // For a slave, the dot marks the first non-slave entry with the same block name;
                // at most one entry gets it.
                if (item.tp.Slave)
                {
                    for (int i = 0; i < listBox1.Items.Count; i++)
                    {
                        var other = listBox1.Items[i] as ToolpathItem;
                        if (!other.tp.Slave && other.tp.BlockName == item.tp.BlockName)
                        {
                            other.DrawDot = true;
                            break;
                        }
                    }
                }
            }
            // The list box is repainted so the DrawDot changes show up, and the viewport so the
            // visibility changes do.
            listBox1.Invalidate();
            BevAPI.Viewport.Invalidate();
        }

        /// <summary>
        /// On closing, rapids are updated with -1 as for Show All, and the selected toolpath's
        /// settings (or the dialog's when nothing is selected) become the defaults for new cuts.
        /// The overlay handler is detached, positions are fixed to list order, and the attribute
        /// list and current attribute text are written to user configuration.
        /// </summary>
        private void ToolpathForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (null != Rapids)
            {
                Rapids.Update(-1);
            }
            var item = listBox1.SelectedItem as ToolpathItem;
            if (null != item)
            {
                item.tp.Settings.SaveDefault();
            }
            else
            {
                ToolPathSettings ts = new ToolPathSettings();
                GetFromDialog(ts);
                ts.SaveDefault();
            }
            BevAPI.Viewport.OverlayEventFull -= Viewport_OverlayEventFull;
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                item = listBox1.Items[i] as ToolpathItem;
                item.tp.Position = i;
            }
            using (var uc = new UserConfig(ad.ajm.hym(), false, false))
            {
                string[] attributes = new string[Attributes.Items.Count];
                for (int i = 0; i < Attributes.Items.Count; i++)
                {
                    attributes[i] = Attributes.Items[i].ToString();
                }
                string value = string.Join(ad.ajm.ejy(), attributes);
                uc[ad.ajm.hyo()] = value;
                uc[ad.ajm.grx()] = Attributes.Text;
            }
        }

        /// <summary>
        /// Show All is persisted in user configuration, and then visibility and rapids are
        /// refreshed for the new state.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            using (var uc = new UserConfig(ad.ajm.jfm(), false, false))
            {
                uc[ad.ajm.wrr()] = ShowAll.Checked;
            }
            UpdateSelectionStatus();
            UpdateRapids();
        }

        /// <summary>
        /// Removes the selected toolpath from the list and the viewport, then keeps a nearby entry
        /// selected.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            var item = listBox1.SelectedItem as ToolpathItem;
            if (null == item)
            {
                return;
            }
            var index = listBox1.SelectedIndex;
            // BEV-164.  Move Rapid from removed to next (if any)
            if (index + 1 < listBox1.Items.Count)
            {
                var next = (listBox1.Items[index + 1] as ToolpathItem).tp;
                next.Rapid = null;
            }
            listBox1.Items.Remove(item);
            BevAPI.Viewport.Remove(item.tp);
            // Removing a master makes BevAPI re-link master and slave toolpaths; removing a slave
            // needs no re-link.
            if (!item.tp.Slave)
            {
                BevAPI.UpdateMasterSlaves();
            }
            // The same index now names the following entry. If the removed entry was last, the
            // previous one is selected instead: removing index 2 of 3 leaves 2 entries, so index 1
            // is selected.
            if (listBox1.Items.Count <= index)
            {
                index = listBox1.Items.Count - 1;
            }
            if (index >= 0)
            {
                listBox1.SelectedIndex = index;
            }
            else
            {
                UpdateSelectionStatus();
                UpdateRapids();
            }
        }

        /// <summary>
        /// Collects a property grid's items depth-first into gridItems. Root and category items are
        /// only walked through; property items are added, and their children are visited only while
        /// they are expanded.
        /// </summary>
        void FindItems(GridItem item, List<GridItem> gridItems)
        {
            switch (item.GridItemType)
            {
                case GridItemType.Category:
                case GridItemType.Root:
                    foreach (GridItem subItem in item.GridItems)
                    {
                        FindItems(subItem, gridItems);
                    }
                    break;
                case GridItemType.Property:
                    gridItems.Add(item);
                    if (item.Expanded)
                    {
                        foreach (GridItem subItem in item.GridItems)
                        {
                            FindItems(subItem, gridItems);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The enable states are updated even when nothing is selected. Lead-in calculation needs
        /// direct piercing, and tilted piercing is not offered for drilling.
        /// </summary>
        private void Piercing_SelectedIndexChanged(object sender, EventArgs e)
        {
            LeadinCalc.Enabled = (Piercing.SelectedPiercingType == PiercingType.Direct);
            if (Piercing.SelectedPiercingType == PiercingType.Drilling)
            {
                TiltedPiercing.Enabled = false;
            }
            else
            {
                TiltedPiercing.Enabled = true;
            }

            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.Piercing = Piercing.SelectedPiercingType;
            if (!skiprecalc)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Like every setting handler below: the value goes into the selected toolpath's settings,
        /// and Recalculate runs unless UpdateEdits is filling the controls.
        /// </summary>
        private void TiltedPiercing_CheckedChanged(object sender, EventArgs e)
        {
            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.TiltedPiercing = TiltedPiercing.Checked;
            if (!skiprecalc)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// These run on Validated, after the edit box loses focus. Lead changes also refresh the
        /// rapids, which the other setting handlers do not.
        /// </summary>
        private void Leadin_Validated(object sender, EventArgs e)
        {
            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.Leads.Leadin = Leadin.Value;
            if (!skiprecalc)
            {
                Recalculate();
                UpdateRapids();
            }
        }

        private void Leadout_Validated(object sender, EventArgs e)
        {
            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.Leads.Leadout = Leadout.Value;
            if (!skiprecalc)
            {
                Recalculate();
                UpdateRapids();
            }
        }

        private void Overcut_Validated(object sender, EventArgs e)
        {
            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.Overcut = Overcut.Value;
            if (!skiprecalc)
            {
                Recalculate();
            }
        }

        private void UseOvercut_CheckedChanged(object sender, EventArgs e)
        {
            if (null == listBox1.SelectedItem)
            {
                return;
            }
            var tp = (listBox1.SelectedItem as ToolpathItem).tp;
            if (null == tp)
            {
                return;
            }
            tp.Settings.UseOvercut = UseOvercut.Checked;
            // The overcut length can only be edited while overcut is in use.
            Overcut.Enabled = tp.Settings.UseOvercut;
            if (!skiprecalc)
            {
                Recalculate();
            }
        }

        // skiprecalc is set while UpdateEdits fills the controls, so their change handlers store
        // the values without recalculating.
        bool skiprecalc;
        /// <summary>
        /// hascam5x gates cut type, vector editing and normal recalculation.
        /// </summary>
        bool hascam5x;
        /// <summary>
        /// The drawing's single rapid entity. Shown finds it, AddCut creates it for the first cut
        /// when none exists, and it may stay null.
        /// </summary>
        EntityRapid Rapids;
        Material2 mat;
        Machine2 mac;
        Extents3d ModelExtents;
        // The quads shown while the pointer is over the engagement and tool position plane buttons.
        devDept.Eyeshot.Entities.Entity EngagementPlane;
        devDept.Eyeshot.Entities.Entity ToolPosPlane;
        double BridgeWidth;
        List<Segment3D> ConSegs;
        GeometryGrid3d<Triangle3d> TGrid;

        /// <summary>
        /// Adds cuts from picked closed contours: each pick is paired with its lower contour through
        /// the connection segments and gets a toolpath with the dialog's (or the selected toolpath's)
        /// settings and automatic leads and kerf. With loop set, picking goes on until it is ended.
        /// </summary>
        void AddCut(bool loop)
        {
            // The new cut copies the selected toolpath's settings, or the dialog's when nothing is
            // selected.
            EntityToolPath cur = null;
            if (listBox1.SelectedItem != null)
            {
                cur = (listBox1.SelectedItem as ToolpathItem).tp;
            }
            // Connection segments and the triangle grid are collected once, before picking starts,
            // and are reused for every cut in the loop.
            var connection = BevAPI.CollectConnectionSegments();
            var triangles = BevAPI.CollectTriangles(out var extents, null, 20);
            try
            {
                // The form is hidden while picking, with contours shown; finally makes the form
                // visible again.
                Visible = false;
                BevAPI.ShowContours(true);
                List<ICurve> cs = new List<ICurve>();
                // Only closed contours are offered for picking.
                foreach (var ent in BevAPI.Viewport.Entities)
                {
                    if (ent is EntityContour && (ent as EntityContour).IsClosed)
                    {
                        cs.Add(ent as ICurve);
                    }
                }
                do
                {
                    // GetCurves returning false (for example when picking ends) leaves the loop
                    // before anything is created.
                    if (!GetCurves(out Point3D r, out int seg, cs, out EntityContour top, out EntityContour bot, out EntityContour sub,
                            connection, null, out bool isundo, null))
                    {
                        break;
                    }
                    CalcSettings(cur, sub, out ToolPathSettings s, out string name);
                    AutoLeadsAndKerf(sub, s, triangles);
                    EntityToolPath tp = EntityToolPath.Create(name, sub, top, bot, s);
                    // The new entry goes to the end of the list, and its index becomes its
                    // Position.
                    int pos = listBox1.Items.Add(new ToolpathItem(tp));
                    tp.Position = pos;
                    BevAPI.Viewport.Add(tp, false);
                    // The rapid entity is created with the first cut when the drawing has none
                    // yet.
                    if (Rapids == null)
                    {
                        Rapids = EntityRapid.Create();
                        BevAPI.Viewport.Add(Rapids, false);
                    }
                    // Selecting the new entry raises SelectedIndexChanged, so the controls show
                    // its settings.
                    listBox1.ClearSelected();
                    listBox1.SelectedIndex = pos;
                    BevAPI.Invalidate();
                }
                while (loop && cs.Count > 0);
            }
            finally
            {
                BevAPI.ShowContours(true);
                Visible = true;
            }
        }

        /// <summary>
        /// Settings for a new cut along contour c: those of cur, or the dialog's when cur is null,
        /// with the lead planes on the contour's best-fit plane; the name numbers the new list entry.
        /// </summary>
        void CalcSettings(EntityToolPath cur, EntityContour c, out ToolPathSettings s, out string name)
        {
            s = new ToolPathSettings();
            // The lead-in and lead-out planes are the contour's best-fit plane, each a separate
            // clone. GetSetting assigns no lead planes, so both survive the copy that follows.
            Plane p = BevAPI.FindBestPlane(new List<Point3D>(c.Vertices));
            s.Leads.LeadinPlane = (Plane)p.Clone();
            s.Leads.LeadoutPlane = (Plane)p.Clone();
            GetSetting(cur, s);
            // The count is taken before the new entry is added, so with three entries the name is
            // "T3", which is also the new entry's index.
            name = "T" + listBox1.Items.Count.ToString();
        }

        void AutoLeadsAndKerf(EntityContour sub, ToolPathSettings s, GeometryGrid3d<Triangle3d> grid)
        {
            // Leads and kerf for the new cut are derived from the contour and the collected
            // triangle grid.
            AutoToolpaths.LeadsAndKerf(sub, s, grid);
        }

        /// <summary>
        /// The index in curves of the contour that top is joined to by the connection segments,
        /// or -1.
        /// </summary>
        int FindConnectedContour(EntityContour top, List<Segment3D> cons, List<ICurve> curves)
        {
            // Curves that are not EntityContour enter this list as null; IndexOf then searches the
            // original curves list.
            List<EntityContour> cntrs = new List<EntityContour>();
            foreach (ICurve c in curves)
            {
                cntrs.Add(c as EntityContour);
            }
            var bot = AutoToolpaths.ConnectedContour(top, cons, cntrs);
            return bot == null ? -1 : curves.IndexOf(bot);
        }
    }
}
