/*
 * Lets the user assign cutting quality values to the edges of part contours, and draws those
 * qualities as coloured overlays while the command runs. Execute hooks the world-redraw event,
 * shows a colour legend and has the user pick a part. It then reopens a quality dialog until it is
 * dismissed, and passes each chosen action to one of the Do methods. Those methods edit a copy
 * built by FullCopyPart and put it into the drawing with SmartReplace; after each action,
 * UpdateOtherPartsToSamePartdef moves every other part whose definition has the same guid onto the
 * edited definition. Partial edits split a contour at two parameters into three pieces and rebuild
 * it with the chosen stretch requalified, after SnapParameters has moved each parameter onto a
 * nearby inner corner. The workpart and original_part fields carry the current part between the
 * dialog loop, the paint loop and the redraw handler, while the static qcnt and bbdict are shared
 * by every redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Linq;

namespace Cam2d2
{
    /// <summary>
    /// Execute reloads the machine and material and clears the current part each time it starts, so
    /// only the static members carry anything over from an earlier run.
    /// </summary>
    public class CommandQuality : IUserCommand
    {
        /// <summary>
        /// When true, the redraw handler draws qualities for every visible part instead of only the
        /// current one; Execute sets it back to false each time it starts.
        /// </summary>
        static public bool showall = false;

        /// <summary>
        /// Drawing node of the part being edited. While it is null, which is the case during part
        /// selection, the redraw handler draws every visible part. DoPaint moves it to another part
        /// when the user starts painting there. SmartReplace calls in ApplyQuality and DoPaintLead
        /// replace this node's entity rather than one passed in.
        /// </summary>
        private LinkListNode<Entity> workpart = null;
        /// <summary>
        /// Entity read from workpart when the part was picked, or when DoPaint switched parts;
        /// DoPaint reads its definition's VoidPart flag to decide whether every part can be
        /// painted.
        /// </summary>
        private EntityPart original_part = null;

        /// <summary>
        /// Filled by CamAPI.GetMatMac on each Execute. Its tool diameters size the lead zones in
        /// DoPaintLead and the corner snapping in SnapParameters, and its Type selects the legend's
        /// quality names.
        /// </summary>
        Machine2 mac;
        Material2 mat;
        /// <summary>
        /// Reports the name from LTF.Quality and a fixed identifier; the shortcut argument is left
        /// as passed in.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Quality;
            unique_id = "f37da4bb-b2aa-499c-a483-1e067d760ad8";
        }
        /// <summary>
        /// Every contour in the new part's Geometry list is cleaned before the node's entity is
        /// replaced in the current drawing; OtherObjects are passed on as they are.
        /// </summary>
        void SmartReplace(LinkListNode<Entity> node,EntityPart newpart)
        {
            foreach (PartPoly poly in newpart.Part.Part.Geometry)
                poly.Clean();

            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, newpart);
        }

        public void Execute()
        {
            // Nothing happens unless the core is ready and a material and a machine can be read.
            if (!CoreAPI.IsReady()) return;
             
            showall = false;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            // Both fields are cleared before selection, so the redraw handler falls back to
            // drawing all visible parts while the user chooses.
            workpart = null;
            original_part = null;
           
            Form qualityhintform = null;
            try
            {
                // The finally block removes the handler with a new delegate of the same method and
                // target, which C# delegate equality treats as the one added here.
                SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
                // The legend is shown only during part selection: it is closed right after a part
                // is picked, or in finally if the pick is cancelled.
                qualityhintform = ShowQualityHintForm(mac);
                // Only part entities can be picked. Any result other than OK leaves the command,
                // and the finally block still undoes the event hook.
                if (CoreAPI.SelectEntity(out workpart, LTF.SelectPart, null, delegate(Entity e)
                {
                    if (e is EntityPart) return true; else return false;
                }) != InputResult.OK)
                    return;

                qualityhintform.Close();
                // Set to null so the finally block does not close the form a second time.
                qualityhintform = null;

                original_part = workpart.Data as EntityPart;
                // Redraws so the overlay changes from all visible parts to only the chosen part.
                CoreAPI.UpdateGFX();
                using (QualityForm qual_form = new QualityForm(mac))
                {
                    // Each OK runs one action and then reopens the dialog; any other result ends
                    // the command. The dialog's Action and SelectedQuality decide what runs.
                    while (qual_form.ShowDialog() == DialogResult.OK)
                    {
                        switch (qual_form.Action)
                        {
                            case QualityFormAction.Fence:
                                DoFence(workpart, qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.Paint:
                                DoPaint(workpart, qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.PaintLead:
                                DoPaintLead(workpart, qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.OnPart:
                                DoOnPart(workpart, qual_form.SelectedQuality, -1,true);
                                break;

                            case QualityFormAction.OtherParts:
                                DoOnOtherParts(qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.InObject:
                                DoInObject(workpart, qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.Holes:
                                DoHoles(workpart, qual_form.SelectedQuality);
                                break;

                            case QualityFormAction.Clone:
                                DoClone(workpart);
                                break;

                            case QualityFormAction.Filter:
                                DoFilter(workpart, qual_form.SelectedQuality);
                                break;
                        }
                        // Runs after every action, including ones the user cancelled partway. It
                        // uses workpart as it stands afterwards, which DoPaint may have moved to
                        // another part.
                        UpdateOtherPartsToSamePartdef(workpart, original_part);
                        CoreAPI.Redraw();
                    }
                }

                
            }
            finally
            {
                SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

                if (qualityhintform != null)
                {
                    qualityhintform.Close();
                    qualityhintform = null;
                }
            }
        }

        /// <summary>
        /// Copies the qualities of one picked contour onto all selected contours of the same shape,
        /// in any part. Each target gets a copy of the template rotated by the matched angle and
        /// moved onto the target's extents.
        /// </summary>
        void DoClone(LinkListNode<Entity> workpart)
        {
            // polys holds the part's contours as GetGeometry returns them, and invdict maps each
            // one back to its index, so the picked outline can be found again in the part's own
            // Geometry list.
            List<Poly2d> polys = new List<Poly2d>();

            EntityPart ep = (workpart.Data as EntityPart);
            Dictionary<Poly2d, int> invdict = new Dictionary<Poly2d, int>();
            List<Poly2d> geoms = ep.GetGeometry();
            for (int i = 0; i < geoms.Count; i++)
            {
                Poly2d poly = geoms[i];
                invdict[poly] = i;
                polys.Add(poly);
            }

            // A part without contours leaves nothing to clone from.
            if (polys.Count <= 0) return;
            Poly2d filter = null;
            Point2d spt;
            if (CoreAPI.GetPoint(out spt, null, LTF.SelectFilter, delegate(XORDrawer s)
            {
                // Runs on each mouse move: the contour nearest the cursor becomes the filter and
                // is highlighted, so after an OK pick filter holds the last highlighted contour.
                filter = polys[0];
                double closest_distance = polys[0].Distance(s.TrackingPoint);
                for (int i = 1; i < polys.Count; i++)
                {
                    double dist = polys[i].Distance(s.TrackingPoint);
                    if (dist < closest_distance)
                    {
                        filter = polys[i];
                        closest_distance = dist;
                    }
                }
                s.SetPen(false, 6, ColorUtil.ColorToRGB(Color.Yellow), true);
                s.DrawWorldPoly(filter);
            }) != InputResult.OK)
                return;

            List<MultiObject> objs;
            // Only contours that GeometryMatcher accepts as the same shape as the filter, at any
            // rotation since the grain is free, can be selected. Cancelling ends the clone.
            if (CamAPI.SelectMultiplePartObjects(true, true, false, false, false, false, out objs, delegate(Poly2d pl, MultiObject multiobj)
            {
                double diff;
                if (GeometryMatcher.IsSamePoly(filter, pl, GrainType.Free, out diff)) return true;
                return false;
            },true,true,false) != InputResult.OK)
                return;

            // The lookup uses the same Poly2d instance the preview stored in filter, so it finds
            // the index of the picked contour.
            PartPoly modify = ep.Part.Part.Geometry[invdict[filter]];
            foreach (MultiObject re in objs)
            {
                // Each target part is copied and edited separately; re.Index addresses the matched
                // contour in that copy's Geometry list.
                EntityPart edited = FullCopyPart(re.Part);
                PartPoly part = edited.Part.Part.Geometry[re.Index];
                double diff;
                // The match is repeated on each target to obtain the rotation between template and
                // target, both in their parts' coordinates (the picked outline is in the drawing's).
                if (GeometryMatcher.IsSamePoly(modify.ToPoly(), part.ToPoly(), GrainType.Free, out diff))
                {
                    // The new contour keeps the template's node qualities; only its orientation
                    // and position change.
                    PartPoly newpoly = new PartPoly(modify, true);
                    newpoly.Transform(Matrix2d.CreateRotation(-diff));
                    // Placed as the matcher matched them, by the extents' lower-left corners (its
                    // rotation need not take the start onto the start).
                    newpoly.Translate(part.Extents.Left - newpoly.Extents.Left, part.Extents.Bottom - newpoly.Extents.Bottom);

                    // For a target whose extents start at (10, 5) and a rotated copy whose extents
                    // start at (2, 1), the Translate above moves the copy by (8, 4) before it
                    // takes the target contour's place.
                    edited.Part.Part.Geometry[re.Index] = newpoly;
                    SmartReplace(re.Part, edited);
                }
            }
            // One graphics update after all targets have been replaced.
            CoreAPI.UpdateGFX();
        }

        /// <summary>
        /// Sets the quality on every node of chosen holes of the current part, where a hole is a
        /// closed contour with inward direction.
        /// </summary>
        void DoHoles(LinkListNode<Entity> workpart, Quality selectedQuality)
        {
            {
                List<Poly2d> polys = new List<Poly2d>();

                EntityPart ep = (workpart.Data as EntityPart);
                foreach (var geom in ep.GetGeometry())
                {
                    // Only holes are offered as the shape filter.
                    if (geom.Closed && geom.Direction == Direction.Inwards)
                        polys.Add(geom);
                }

                // A part without holes leaves nothing to do.
                if (polys.Count <= 0) return;

                Poly2d filter = null;
                Point2d spt;
                // Same nearest-contour preview as in DoClone, restricted to the holes.
                if (CoreAPI.GetPoint(out spt, null, LTF.SelectFilter, delegate(XORDrawer s)
                {
                    filter = polys[0];
                    double closest_distance = polys[0].Distance(s.TrackingPoint);
                    for (int i = 1; i < polys.Count; i++)
                    {
                        double dist = polys[i].Distance(s.TrackingPoint);
                        if (dist < closest_distance)
                        {
                            filter = polys[i];
                            closest_distance = dist;
                        }
                    }
                    s.SetPen(false, 6, ColorUtil.ColorToRGB(Color.Yellow), true);
                    s.DrawWorldPoly(filter);
                }) != InputResult.OK)
                    filter = null;

                List<MultiObject> objs;
                // With a filter, only contours matching its shape at any rotation can be picked.
                if (CamAPI.SelectMultiplePartObjects(false, true, false, false,false,false, out objs, delegate(Poly2d pl, MultiObject multiobj)
                {
                    if (filter == null) return true;
                    double diff;
                    if (GeometryMatcher.IsSamePoly(filter, pl, GrainType.Free, out diff)) return true;
                    return false;
                },true,true,false) != InputResult.OK)
                    return;

                // The copy is made only after the selection succeeds, so cancelling leaves the
                // part untouched.
                ep = this.FullCopyPart(workpart);
                foreach (MultiObject mobj in objs)
                {
                    // Each selected object's Index addresses a contour in the copy's Geometry
                    // list, and all of its nodes get the quality, so the whole outline changes.
                    PartPoly part = ep.Part.Part.Geometry[mobj.Index];
                    for(int i=0;i<part.NodeCount;i++)
                    {
                        part[i].Quality = selectedQuality;
                    }
                }
                SmartReplace(workpart,ep);
                CoreAPI.UpdateGFX();
            }
        }

        /// <summary>
        /// Builds a borderless legend in the info colour at the top-left of the working area of the
        /// screen that shows the main form. It has one coloured swatch and name per quality, and
        /// the form sizes itself inside its own Paint handler.
        /// </summary>
        private Form ShowQualityHintForm(Machine2 mac)
        {
            Rectangle rect = Screen.FromControl(Program.MainForm).WorkingArea;

            Form qf = new Form();
            qf.FormBorderStyle = FormBorderStyle.None;
            qf.BackColor = SystemColors.Info;
            qf.StartPosition = FormStartPosition.Manual;
            qf.Left = rect.Left + 4;
            qf.Top = rect.Top + 4;
            // The form starts at 1×1; the first paint measures the content and sets the real size.
            qf.AutoSize = true;
            qf.Width = 1;
            qf.Height = 1;
          
            // Names come from QualityCombo for the machine type; the paint loop reads the first
            // five.
            string[] quals = QualityCombo.GetQualityStrings(mac.Type);

            int ypos = 8;
            int xpos=8;
            qf.Paint += delegate(object s, PaintEventArgs e)
            {
                e.Graphics.DrawRectangle(Pens.Black, new Rectangle(0, 0, qf.Width - 1, qf.Height - 1));

                const int xypos = 16;

                // The first glyph's height h is the row height used to place each label and centre
                // it vertically.
                int h = Glyphs.Qual0.Height;
                xpos = xypos;
                ypos = xypos;

                int olen = 0;
                int tot = 0;
                // The loop variable is cast to Quality for values 0 to 4. Each value picks a glyph
                // whose size sets the swatch rectangle, filled with that quality's overlay colour;
                // the bitmap itself is not drawn.
                for (int http = 0; http < 5; http++)
                {
                    Bitmap b;
                    switch ((Quality)http)
                    {
                        case Quality.XRough:
                            b = Glyphs.Qual0;
                            break;

                        case Quality.Rough:
                            b = Glyphs.Qual1;
                            break;

                        case Quality.Fine:
                            b = Glyphs.Qual2;
                            break;

                        case Quality.XFine:
                            b = Glyphs.Qual3;
                            break;

                        // Any value outside the listed cases shares Medium's glyph.
                        default:
                        case Quality.Medium:
                            b = Glyphs.Qual4;
                            break;
                    }

                    Brush qbrush = new SolidBrush(ColorUtil.RGBToColor(GetQualityRGB((Quality)http)));
                    e.Graphics.FillRectangle(qbrush, xpos, ypos, b.Width, b.Height);

                    string str = quals[http];

                    SizeF sze = e.Graphics.MeasureString(str, qf.Font);
                    // Each label starts 1.5 row heights to the right of its swatch.
                    e.Graphics.DrawString(quals[http], qf.Font, Brushes.Black, xpos + h * 1.5f, ypos + h / 2f - sze.Height / 2, StringFormat.GenericTypographic);
                    // tot ends as the bottom of the last row. Rows start at 16 and are 24 pixels
                    // apart, so the last row's top is 16 + 4 × 24 = 112 and tot becomes 112 + h.
                    tot = ypos + h;

                    olen = (int)Math.Max(olen, xpos + h * 1.5f + sze.Width);
                    ypos = ypos + 24;
                }

                // Adds a 16-pixel margin on the right and at the bottom; with h = 16 the form
                // height becomes 112 + 16 + 16 = 144.
                olen = olen + xypos;
                tot = tot + xypos;

                // The form is resized only when the measured size differs, which ends the
                // invalidate–paint cycle once the form fits. SetBounds puts it at the working
                // area's corner itself, without the 4-pixel offset used at creation.
                if (qf.Width != olen ||
                    qf.Height != tot)
                {
                    qf.SetBounds(rect.Left, rect.Top, olen, tot);
                    qf.Invalidate();
                }
            };
            // Focus is handed straight back to the main form so that input for the part selection
            // goes to the drawing, not to the legend.
            qf.GotFocus += delegate(object s, EventArgs e)
            {
                Program.MainForm.Focus();
            };
            // These values are overwritten at the start of every paint.
            xpos = 30;
            ypos = 8;
            // As an owned form, the legend stays in front of the main form.
            qf.Owner = Program.MainForm;
            qf.Show();

            return qf;
        }

        /// <summary>
        /// Sets the quality on all contours and other objects of each part the user picks, then
        /// brings the other instances of each edited definition up to date.
        /// </summary>
        private void DoOnOtherParts(Quality quality)
        {
            InputSelect insel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
            insel.Filter += delegate(Entity e)
            {
                if (e is EntityPart) return true; else return false;
            };

            if (insel.Activate() == InputResult.OK)
            {
                // Picked parts are reduced to the first one per PartDef, since editing one and
                // then updating its siblings covers the rest. For example, three picked instances
                // of one definition and one of another give two edits.
                Set<PartDef> defs = new Set<PartDef>();
                List<LinkListNode<Entity>> unique = new List<LinkListNode<Entity>>();
                foreach (var ent in insel.SelectedEntites)
                {
                    PartDef p = (ent.Data as EntityPart).Part.Part;
                    if (!defs.Contains(p))
                    {
                        defs.Add(p);
                        unique.Add(ent);
                    }
                }

                foreach (LinkListNode<Entity> ent in unique)
                {
                    // The entity from before the edit is kept for the sync call, because DoOnPart
                    // replaces the node's entity.
                    EntityPart original = ent.Data as EntityPart;
                    DoOnPart(ent, quality, -1,true);
                    UpdateOtherPartsToSamePartdef(ent, original);
                }
            }
        }

        /// <summary>
        /// Finds every other part in the drawing whose definition has the same guid as workpart's,
        /// and gives it a new instance that uses workpart's current definition. Parts are matched
        /// by the guid, not by the definition reference.
        /// </summary>
        void UpdateOtherPartsToSamePartdef(LinkListNode<Entity> workpart,EntityPart original_part)
        {
            PartDef orgpartdef = (workpart.Data as EntityPart).Part.Part;

            List<LinkListNode<Entity>> partstoreplace = new List<LinkListNode<Entity>>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                EntityPart ep = e.Data as EntityPart;
                if (ep != null)
                    if (e != workpart)
                        if (ep.Part.Part.guid == orgpartdef.guid)
                            partstoreplace.Add(e);
            });

            // Keyed by the old PartInstance, so parts that shared an instance before still share
            // one new instance afterwards.
            Dictionary<PartInstance, PartInstance> insts = new Dictionary<PartInstance, PartInstance>();
            PartDef definition = (workpart.Data as EntityPart).Part.Part;
            foreach (LinkListNode<Entity> allpart in partstoreplace)
            {
                EntityPart ep = allpart.Data as EntityPart;

                PartInstance pi = null;
                if (!insts.TryGetValue(ep.Part, out pi))
                {
                    // The new instance is built from the old one. Its definition and each
                    // operation's definition are then pointed at the edited one, so its operations
                    // refer to the same geometry the part shows.
                    pi = new PartInstance(ep.Part, true);
                    pi.Part = definition;

                    insts[ep.Part] = pi;
                    foreach (PrepBase op in pi.Operations)
                        op.Part = definition;
                }

                // The new entity is built from the old one and differs only in its instance.
                EntityPart newent = new EntityPart(ep);
                newent.Part = pi;

                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, allpart, newent);
            }
        }

        /// <summary>
        /// Uses any drawing object that is not a part, sheet or cut order as a fence for the
        /// current part.
        /// </summary>
        void DoInObject(LinkListNode<Entity> workpart, Quality quality)
        {
            LinkListNode<Entity> enty;
            if (CoreAPI.SelectEntity(out enty, LTF.SelectObject, null, delegate(Entity e)
            {
                if (e is EntityPart || e is EntitySheet || e is EntityCutOrder) return false;
                return true;
            }) != InputResult.OK)
                return;

            // The outline is forced closed and cleaned so it can serve as a containment region in
            // ApplyQualityInsidePoly, even when the object is an open polyline.
            Poly2d ply = enty.Data.ToPoly();
            ply.Closed = true;
            ply.Clean();

            ApplyQualityInsidePoly(workpart, ply, quality);
            CoreAPI.UpdateGFX();
        }

        /// <summary>
        /// Returns a copy of the node's part with its own instance, definition and operations.
        /// Edits to it don't touch the entity in the drawing until SmartReplace puts the copy
        /// there.
        /// </summary>
        EntityPart FullCopyPart(LinkListNode<Entity> workpart)
        {
            EntityPart ep = workpart.Data as EntityPart;
            EntityPart newep = new EntityPart(ep);
            newep.Part = new PartInstance(ep.Part, true);
            newep.Part.Part = new PartDef(ep.Part.Part);

            // The operations list is cleared and refilled with copies of the source operations,
            // each pointed at the copied definition, so every operation in the copy refers to the
            // copy's geometry.
            newep.Part.OperationsClear();
            foreach (PrepBase op in ep.Part.Operations)
            {
                PrepBase newpb = op.Copy();
                newep.Part.OperationsAdd(newpb);
                newpb.Part = newep.Part.Part;
            }

            return newep;
        }

        /// <summary>
        /// Sets the quality on every node of the addressed contours in a copy of the part, then
        /// replaces the part. A negative ctrindex covers all contours in both lists; otherwise
        /// other_object picks whether ctrindex addresses Geometry or OtherObjects. For example,
        /// with ctrindex 2 and other_object false, the first loop changes only Geometry[2], and the
        /// second test is false | false, so OtherObjects are skipped.
        /// </summary>
        void DoOnPart(LinkListNode<Entity> workpart, Quality quality, int ctrindex, bool other_object)
        {
            EntityPart ep = FullCopyPart(workpart);

            int ctr = 0;

            if (ctrindex < 0 || !other_object)
                foreach (PartPoly pp in ep.Part.Part.Geometry)
                {
                    if (ctrindex < 0 || ctr == ctrindex)
                        for (int n = 0; n < pp.NodeCount; n++)
                        {
                            pp[n].Quality = quality;
                        }
                    ctr++;
                }
            ctr = 0;
            // The non-short-circuit | gives the same result as || here, since both operands are
            // plain bools.
            if (ctrindex < 0 | other_object)
                foreach (PartPoly pp in ep.Part.Part.OtherObjects)
                {
                    if (ctrindex < 0 || ctr == ctrindex)
                        for (int n = 0; n < pp.NodeCount; n++)
                        {
                            pp[n].Quality = quality;
                        }
                    ctr++;
                }

            SmartReplace(workpart, ep);

            CoreAPI.UpdateGFX();
        }

        // Render whole drawing

        void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            // The counter is reset before and after, so each redraw has its own budget of about
            // 10000 edges, shared by all parts drawn in it.
            qcnt = 0;

            // Once a part is chosen, only that part is drawn unless showall is set; otherwise
            // every part whose extents overlap the visible world rectangle is drawn.
            if (workpart != null && !showall)
            {
                DrawPartQualities(e, workpart.Data as EntityPart);
            }
            else
            {
                Extents2d bb = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
                CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> entit)
                {
                    EntityPart ep = entit.Data as EntityPart;
                    if (ep != null)
                    {
                        // Extents are cached per entity object the first time a part is seen.
                        // Edited parts arrive as new entity objects and so get entries of their
                        // own.
                        if (!bbdict.ContainsKey(ep)) bbdict[ep] = ep.Extents;
                        if (bbdict[ep].Overlaps(bb))
                            DrawPartQualities(e, ep);
                    }
                });
            }

            qcnt = 0;
        }

        /// <summary>
        /// Part extents keyed by entity. This class only adds entries and never removes them.
        /// </summary>
        static Dictionary<EntityPart, Extents2d> bbdict = new Dictionary<EntityPart, Extents2d>();

        /// <summary>
        /// Number of edges drawn in the current redraw; DrawPartQualities stops once it passes
        /// 10000.
        /// </summary>
        static public int qcnt = 0;

        /// <summary>
        /// Overlay colour for each quality, as an int in the r &lt;&lt; 16 | g &lt;&lt; 8 | b
        /// layout that ComposeColor builds. None and any unlisted value give a pale yellow. The
        /// legend swatches use the same colours.
        /// </summary>
        public static int GetQualityRGB(Quality qual)
        {
            switch (qual)
            {
                case Quality.XRough:
                    return 0xFE0000;

                case Quality.Rough:
                    return 0x0000FE;

                case Quality.Fine:
                    return 0x00FEFE;

                case Quality.XFine:
                    return 0xFE00FE;

                case Quality.Medium:
                    return 0x00FE00;

                default:
                case Quality.None:
                    return 0xFFFFAA;
            }
        }

        // part render
        public static void DrawPartQualities(RedrawEventArgs e, EntityPart part)
        {
            // Draws each edge of the part's Geometry and OtherObjects in the colour of its start
            // node's quality. It then draws, on top, the cutting paths of cut operations that
            // carry a quality override, in that override's colour. It returns as soon as the
            // shared counter passes 10000, which can leave a part half drawn.
            if (qcnt > 10000) return;

            int oldrgb = -1;
            foreach (PartPoly pp2 in part.Part.Part.Geometry)
            {
                for (int n = 0; n < pp2.EdgeCount; n++)
                {
                    // Node n's quality belongs to edge n, the edge that starts at that node.
                    int rgb = GetQualityRGB(pp2[n].Quality);
                    // The pen is changed only when the colour changes, and oldrgb carries over
                    // from Geometry into OtherObjects.
                    if (rgb != oldrgb)
                    {
                        e.Drawer.SetPen(false, 3, rgb);
                        oldrgb = rgb;
                    }

                    Arc2d arc = pp2.Arc(n);
                    // Edges are stored in part coordinates; the part's matrix places them in the
                    // world.
                    arc.Transform(part.Matrix);
                    e.Drawer.DrawWorldArc(arc.X1, arc.Y1, arc.X2, arc.Y2, arc.Bulge);

                    qcnt++;
                    if (qcnt > 10000) return;
                }
            }
            foreach (PartPoly pp2 in part.Part.Part.OtherObjects)
            {
                for (int n = 0; n < pp2.EdgeCount; n++)
                {
                    int rgb = GetQualityRGB(pp2[n].Quality);
                    if (rgb != oldrgb)
                    {
                        e.Drawer.SetPen(false, 3, rgb);
                        oldrgb = rgb;
                    }

                    Arc2d arc = pp2.Arc(n);
                    arc.Transform(part.Matrix);
                    e.Drawer.DrawWorldArc(arc.X1, arc.Y1, arc.X2, arc.Y2, arc.Bulge);

                    qcnt++;
                    if (qcnt > 10000) return;
                }
            }

            foreach (PrepBase pb in part.Part.Operations)
            {
                PrepCut cut = pb as PrepCut;
                if (cut != null && cut.QualityOverride != Quality.None)
                {
                    Poly2d cutting;
                    Poly2d leadin;

                    // Only the returned PartPoly's edges are drawn; the cutting and lead-in
                    // outputs go unused here.
                    PartPoly cp = cut.Cutting(out cutting, out leadin);
                    int nc = cp.EdgeCount;

                    int rgb = GetQualityRGB(cut.QualityOverride);
                    e.Drawer.SetPen(false, 3, rgb);

                    for (int n = 0; n < nc; n++)
                    {
                        Arc2d arc = cp.Arc(n);
                        arc.Transform(part.Matrix);
                        e.Drawer.DrawWorldArc(arc.X1, arc.Y1, arc.X2, arc.Y2, arc.Bulge);

                        qcnt++;
                        if (qcnt > 10000) return;
                    }
                }
            }
        }

        public static int ComputeMediumBackColor()
        {
            // Background colour that DoPaint's rubber-band lines are XORed against. It is the top
            // gradient colour, or the mean of top and bottom when the background is a gradient.
            int rgbback = CoreAPI.SystemVariables.RGBGradientTop;
            if (!CoreAPI.SystemVariables.GradientBackground) return rgbback;

            int rgbback2 = CoreAPI.SystemVariables.RGBGradientBottom;

            return MeanColor(rgbback, rgbback2);
        }

        private static int MeanColor(int rgb1, int rgb2)
        {
            // Averages each channel with integer division. For example, 0xFF0000 and 0x000000 give
            // red (255 + 0) / 2 = 127, so the result is 0x7F0000.
            int r1, g1, b1;
            GetComponents(rgb1, out r1, out g1, out b1);

            int r2, g2, b2;
            GetComponents(rgb2, out r2, out g2, out b2);

            return ComposeColor((r1 + r2) / 2, (g1 + g2) / 2, (b1 + b2) / 2);
        }

        private static int ComposeColor(int r, int g, int b)
        {
            // Expects each channel to be 0 to 255; a larger value would spill into the next
            // channel's bits.
            return (r << 16) + (g << 8) + b;
        }

        private static void GetComponents(int rgb, out int r, out int g, out int b)
        {
            // Red is taken from bits 16 to 23 only, so any higher bits are dropped.
            r = (rgb & (255 << 16)) >> 16;
            g = (rgb & (255 << 8)) >> 8;
            b = (rgb & 255);
        }

        void DoPaintLead(LinkListNode<Entity> entit, Quality quality)
        {
            // Gives the quality to a stretch of the entered distance at the start and at the end
            // of every contour cut in the part. The default distance is five tool diameters, and
            // only Cancel aborts.
            double dist = mac.ToolDiameter * 5;
            if (CoreAPI.GetDist(out dist, null, LTF.Distance, dist) == InputResult.Cancel)
                return;
           

            EntityPart ep = entit.Data as EntityPart;
            PartInstance pi = ep.Part;
            PartDef pd = ep.Part.Part;

            // Each contour's length is stored by index, so the distance can be turned into a
            // parameter width per contour.
            Dictionary<int, double> plens = new Dictionary<int, double>();
            for(int tel=0;tel<pd.Geometry.Count;tel++)
            {
                plens[tel] = pd.Geometry[tel].Length;
            }

            
            Dictionary<int, List<Pair<double,double>>> outdict= new Dictionary<int, List<Pair<double, double>>>();
            for (int tel=0;tel<pi.OperationsCount;tel++)
            {
                PrepBase op = pi.OperationsGet(tel);
                // Only PrepCut operations cut along a contour; op.Index names that contour.
                if (op is PrepCut && op.Source == CuttingSource.Contour)
                {
                    var cut = op as PrepCut;
                    if (!outdict.ContainsKey(op.Index))
                        outdict[op.Index] = new List<Pair<double, double>>();
            
                    // A distance of 10 on a contour 200 long gives t = 0.05.
                    double t = dist / plens[op.Index];
                    // The end parameter is wrapped into 0 to 1. For example, a start of 0.3 with
                    // length -0.5 gives -0.2, which becomes 0.8.
                    double endp = cut.Start + cut.ParametricLength;

                    while (endp < 0) endp += 1;
                    while (endp > 1) endp -= 1;

                    // A forward cut with start 0.3, length 0.5 and t 0.05 gives ranges [0.3, 0.35]
                    // and [0.75, 0.8]. The reverse cut from the example above gives [0.25, 0.3]
                    // and [0.8, 0.85], so both ranges lie on the cut side of start and end.
                    if (cut.ParametricLength >= 0)
                    {
                        outdict[op.Index].Add(new Pair<double, double>(cut.Start, cut.Start + t));
                        outdict[op.Index].Add(new Pair<double, double>((endp - t), endp));
                    }
                    else
                    {
                        outdict[op.Index].Add(new Pair<double, double>(cut.Start - t, cut.Start));
                        outdict[op.Index].Add(new Pair<double, double>(endp, endp + t));
                    }
                }
            }

            // One copy is edited for all contours and replaced once at the end.
            EntityPart editpart = FullCopyPart(entit);

            double reallen = pd.Geometry.Count;
            for (int n = 0; n < pd.Geometry.Count; n++)
            {
                CoreAPI.SetProgress((n/reallen));
                Application.DoEvents();
                // Escape stops the loop early. Ranges applied up to that point are still kept,
                // because the copy is replaced afterwards anyway.
                if (CoreAPI.IsEscapeDown()) break;

                if (outdict.ContainsKey(n))
                {
                    // The ranges are applied one after another to the same copy, each seeing the
                    // contour as rebuilt by the previous one.
                    foreach (var chp in outdict[n])
                     ApplyQuality2(editpart, chp.First, chp.Second, n, quality);
                }

                CoreAPI.UpdateGFX();
            }
            CoreAPI.SetProgress(0);
            // The replaced node is the one held in the workpart field, which is also what Execute
            // passes in as entit.
            SmartReplace(workpart, editpart);
        }

        void ApplyQuality2(EntityPart part, double par1, double par2, int ctrindex, Quality quality)
        {
            // Requalifies the stretch of Geometry[ctrindex] from par1 to par2 in the given part,
            // without replacing anything in the drawing. Both parameters are snapped to nearby
            // inner corners and then wrapped into 0 to 1, so ranges from DoPaintLead such as
            // [-0.05, 0] are accepted.
            PartPoly pp = part.Part.Part.Geometry[ctrindex];

            SnapParameters(ref par1, pp);
            SnapParameters(ref par2, pp);

            while (par1 < 0) par1++;
            while (par1 > 1) par1--;
            while (par2 < 0) par2++;
            while (par2 > 1) par2--;

            PartPoly pp1;
            PartPoly pp2;
            PartPoly pp3;

            bool reverse;
            // A par2 below par1 means the stretch runs through parameter 0. The contour is cut at
            // both parameters into the pieces [0, low], [low, high] and [high, 1].
            if (par2 < par1)
            {
                reverse = true;
                pp1 = pp.SubPoly(0, par2);
                pp2 = pp.SubPoly(par2, par1 - par2);
                pp3 = pp.SubPoly(par1, 1 - par1);
            }
            else
            {
                reverse = false;
                pp1 = pp.SubPoly(0, par1);
                pp2 = pp.SubPoly(par1, par2 - par1);
                pp3 = pp.SubPoly(par2, 1 - par2);
            }


            PartPoly newware = new PartPoly();
            newware.CopyProperties(pp);
            if (!reverse)
            {
                // The last node of pp1 lies where pp2 begins, so it is dropped when pp2 has nodes;
                // the same holds between pp2 and pp3. Only pp2's nodes get the quality, which by
                // the node-per-edge rule covers the edges from par1 to par2.
                for (int n = 0; n < pp1.NodeCount - ((pp2.NodeCount > 0) ? 1 : 0); n++)
                    newware.AddRaw(pp1[n]);
                for (int n = 0; n < pp2.NodeCount - ((pp3.NodeCount > 0) ? 1 : 0); n++)
                {
                    PartPoint pt = new PartPoint(pp2[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
                for (int n = 0; n < pp3.NodeCount; n++)
                    newware.AddRaw(pp3[n]);
            }
            else
            {
                // The stretch wraps through the start, so the outer pieces get the quality and the
                // middle keeps its own. For example, par1 0.9 and par2 0.1 requalify [0, 0.1] and
                // [0.9, 1].
                for (int n = 0; n < pp1.NodeCount - 1; n++)
                {
                    PartPoint pt = new PartPoint(pp1[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
                for (int n = 0; n < pp2.NodeCount - 1; n++)
                {
                    newware.AddRaw(pp2[n]);
                }
                for (int n = 0; n < pp3.NodeCount; n++)
                {
                    PartPoint pt = new PartPoint(pp3[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
            }

            // The rebuilt contour takes over the closed flag and, through CopyProperties, the
            // other properties of the original.
            newware.Closed = pp.Closed;

            // The caller must still put the part into the drawing.
            part.Part.Part.Geometry[ctrindex] = newware;
        }

        #region Paint

        void DoPaint(LinkListNode<Entity> entit, Quality quality)
        {
            // Repeats a loop in which the user clicks a start and an end on one contour, then
            // picks which way round for closed contours, and the stretch gets the quality. The
            // loop ends when any point pick is not OK.
            Point2d startpt;

            // If the current part is not a void part, every part with non-empty original geometry
            // can be painted; otherwise only the current part can.
            bool onpart = !original_part.Part.Part.VoidPart;

            // Rubber-band lines are drawn XOR with the inverse of the background colour so they
            // stay visible.
            int backRGB = ComputeMediumBackColor();

            List<Pair<Region2d, int>> AllRegs = new List<Pair<Region2d, int>>();
            List<LinkListNode<Entity>> AllParts = new List<LinkListNode<Entity>>();

            CreateRegs(AllRegs, AllParts, onpart);

            EntityPart part = null;
            Region2d reg = null;
            int other_objects_startindex = -1;

            while (true)
            {
                Poly2d ply;
                LinkListNode<Entity> oldentit = entit;
               
                if (CoreAPI.GetPoint(out startpt, null, LTF.SpecifyStart, delegate(XORDrawer s)
                {
                    // On each mouse move the nearest region is found, and entit, part, reg and
                    // other_objects_startindex are updated through ref, so the hovered part
                    // becomes the target.
                    Point2d closestpt = ClosestPoint(s.TrackingPoint, AllRegs, AllParts, ref entit, ref part, ref reg, ref other_objects_startindex);

                    s.SetPen(true, 2, backRGB ^ 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, closestpt);
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                {
                     return;
                }

                CoreAPI.Redraw();

                // A click nearest a different part only switches the current part and restarts the
                // loop; painting begins with the next click on that part.
                if (entit != oldentit)
                {
                    workpart = entit;
                    original_part = entit.Data as EntityPart;
                    continue;
                }

                int arc_index, seg_index;
                // The segment's polygon index, arc_index, says which contour of the region was hit
                // and is used below to find that contour in the part.
                reg.ClosestSegment(startpt,  out arc_index, out seg_index);
                startpt = reg.ClosestPoint(startpt);
                ply = reg.Polys[arc_index];

                Point2d endpt;
                if (CoreAPI.GetPoint(out endpt, null, LTF.SpecifyEnd, delegate(XORDrawer s)
                {
                    // The end preview is limited to the contour the start lies on, and a 5-pixel
                    // circle marks the start.
                    Point2d endpt2 = ply.ClosestPoint(s.TrackingPoint);

                    s.SetPen(true, 1, backRGB ^ 0xFFFFFF);
                    s.DrawWorldLine(s.TrackingPoint, endpt2);

                    Point2d ss = s.WorldToScreen(startpt);
                    s.DrawBresenCircle((int)ss.x, (int)ss.y, 5);

                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                {
                    return;
                }

                endpt = ply.ClosestPoint(endpt);

                bool forward;
                // If the side choice is cancelled or the split fails, nothing is edited and the
                // loop asks for a new start.
                if (SelectSide(ply, startpt, endpt, out forward))
                {
                    // The points are moved back into part coordinates, where contour parameters
                    // are measured.
                    startpt.Transform(part.Matrix.Inverse);
                    endpt.Transform(part.Matrix.Inverse);

                    // Swapped so that going from startpt to endpt follows the contour's own
                    // direction along the chosen side.
                    if (!forward)
                    {
                        Point2d x = startpt;
                        startpt = endpt;
                        endpt = x;
                    }

                    bool other_object;
                    PartPoly pp;
                    // Region indices at or past other_objects_startindex refer to OtherObjects and
                    // are rebased to that list, counting the empty ones the region leaves out.
                    if (arc_index >= other_objects_startindex)
                    {
                        // For example, with 3 Geometry contours and OtherObjects [empty, A, B],
                        // the region holds 5 polys and the start index is 3. Hitting index 4 gives
                        // 1, the empty entry at 0 raises it to 2, and OtherObjects[2] is B.
                        arc_index -= other_objects_startindex;
                        for (int k = 0; k <= arc_index; k++)
                            if (part.Part.Part.OtherObjects[k].NodeCount == 0) arc_index++;
                        pp = part.Part.Part.OtherObjects[arc_index];
                        other_object = true;
                    }
                    else
                    {
                        pp = part.Part.Part.Geometry[arc_index];
                        other_object = false;
                    }

                    // Coincident start and end give the same parameter, which ApplyQuality turns
                    // into a whole-contour edit.
                    ApplyQuality(entit, pp.Param(startpt), pp.Param(endpt), arc_index, other_object, quality);
                    UpdateOtherPartsToSamePartdef(workpart, original_part);
                    CoreAPI.Redraw();
                }
            }
        }

        /// <summary>
        /// Scans all regions by squared distance. The nearest one's index selects the part, region
        /// and other-object start index returned through ref, and its closest point is returned. At
        /// least one region must exist, since besti stays -1 otherwise.
        /// </summary>
        private Point2d ClosestPoint(Point2d trackingPoint, List<Pair<Region2d, int>> allRegs, List<LinkListNode<Entity>> allParts, ref LinkListNode<Entity> entit, ref EntityPart part, ref Region2d reg, ref int other_objects_startindex)
        {
            int besti = -1;
            double closest_dist = double.MaxValue;
            Point2d closest_pt = null;
            for (int i = 0; i < allRegs.Count; i++)
            {
                Point2d pt = allRegs[i].First.ClosestPoint(trackingPoint);
                double dist = pt.SquaredDistance(trackingPoint);

                if (dist < closest_dist)
                {
                    closest_dist = dist;
                    closest_pt = pt;
                    besti = i;
                }
            }

            entit = allParts[besti];
            part = entit.Data as EntityPart;
            reg = allRegs[besti].First;
            other_objects_startindex = allRegs[besti].Second;
            return closest_pt;
        }

        private void CreateRegs(List<Pair<Region2d, int>> AllRegs, List<LinkListNode<Entity>> AllParts, bool allow)
        {
            // Builds one world-coordinate region per candidate part, holding Geometry contours
            // first and then non-empty OtherObjects. The int in each pair is the count before the
            // other objects.
            if (allow)
            {
                List<LinkListNode<Entity>> parts = CamAPI.FindAllParts(true);
                foreach (var pp in parts)
                {
                    EntityPart inst = pp.Data as EntityPart;
                   // Parts whose definition's Original length is below 1e-6 are skipped.
                   if (inst.Part.Part.Original.Length < 1e-6)
                        continue;

                    AllParts.Add(pp);
                }
            }
            else
            {
                AllParts.Add(workpart);
            }


            foreach (LinkListNode<Entity> pt in AllParts)
            {
                EntityPart part = pt.Data as EntityPart;
                Region2d reg = new Region2d();
                foreach (PartPoly xpp in part.Part.Part.Geometry)
                {
                    Poly2d pp = xpp.ToPoly();
                    reg.AddRaw(pp);
                }
                int oth_obj_index = reg.Count;
                foreach (PartPoly xpp in part.Part.Part.OtherObjects)
                {
                    Poly2d pp = xpp.ToPoly();
                    if (pp.NodeCount > 0)
                    {
                        reg.AddRaw(pp);
                    }
                }

                reg.Transform(part.Matrix);
                // Only non-empty regions are recorded.
                if (reg.Count > 0)
                    AllRegs.Add(new Pair<Region2d, int>(reg, oth_obj_index));
            }
        }

        private bool SelectSide(Poly2d ply, Point2d startpt, Point2d endpt, out bool forward)
        {
            // Decides which way from startpt to endpt the stretch runs; forward means along the
            // contour's own direction. It returns false when the choice is cancelled or cannot be
            // made.
            forward = true;

            // Coincident points count as forward without a prompt.
            if (startpt.Distance(endpt) < 0.001)
            {
                forward = true;
                return true;
            }

            // An open contour has only one path between the points, so the direction follows the
            // parameter order.
            if (!ply.Closed)
            {
                double par1 = ply.Param(startpt);
                double par2 = ply.Param(endpt);

                forward = (par1 < par2);
                return true;
            }
            // A closed contour is split at both points into the two possible paths; any count
            // other than two gives up.
            List<Poly2d> plys = ply.Split(new double[] { ply.Param(startpt), ply.Param(endpt) });
            if (plys.Count != 2) return false;

            // Ensures that plys[0] is the piece beginning at startpt, so choosing it means
            // forward.
            if (startpt.Distance(plys[0].Start) > 0.001)
            {
                Poly2d x = plys[0];
                plys[0] = plys[1];
                plys[1] = x;
            }

            bool fwd = forward;

            Point2d dum;
            // The preview highlights the piece nearer the cursor, and fwd tracks the last
            // highlighted one.
            if (CoreAPI.GetPoint(out dum, null, LTF.SelectPath, delegate(XORDrawer s)
            {
                s.SetPen(false, 6, ColorUtil.ColorToRGB(Color.Yellow), true);
                if (plys[0].Distance(s.TrackingPoint) < plys[1].Distance(s.TrackingPoint))
                {
                    s.DrawWorldPoly(plys[0]);
                    fwd = true;
                }
                else
                {
                    s.DrawWorldPoly(plys[1]);
                    fwd = false;
                }

            }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return false;
            }
            forward = fwd;
            return true;
        }

        void ApplyQuality(LinkListNode<Entity> partit, double par1, double par2, int ctrindex, bool other_object, Quality quality)
        {
            // Does the same split and rebuild as ApplyQuality2, but on Geometry or OtherObjects of
            // a fresh copy, and then replaces workpart's node. The parameters are not wrapped
            // here, so they must already lie within 0 to 1.
            EntityPart part = FullCopyPart(partit);

            PartPoly pp;
            if (other_object)
            {
                pp = part.Part.Part.OtherObjects[ctrindex];
            }
            else
            {
                pp = part.Part.Part.Geometry[ctrindex];
            }

            // Start and end at the same point, such as the (0, 0) chunks from
            // ApplyQualityInsidePoly or a single click in DoPaint, make DoOnPart requalify the
            // whole addressed contour of workpart.
            if (pp.Eval(par1).Distance(pp.Eval(par2)) < 0.001)
            {
                this.DoOnPart(workpart,quality, ctrindex, other_object);
                return;
            }

            SnapParameters(ref par1, pp);
            SnapParameters(ref par2, pp);

            PartPoly pp1;
            PartPoly pp2;
            PartPoly pp3;

            bool reverse;
            if (par2 < par1)
            {
                reverse = true;
                pp1 = pp.SubPoly(0, par2);
                pp2 = pp.SubPoly(par2, par1 - par2);
                pp3 = pp.SubPoly(par1, 1 - par1);
            }
            else
            {
                reverse = false;
                pp1 = pp.SubPoly(0, par1);
                pp2 = pp.SubPoly(par1, par2 - par1);
                pp3 = pp.SubPoly(par2, 1 - par2);
            }


            PartPoly newware = new PartPoly();
            newware.CopyProperties(pp);
            if (!reverse)
            {
                for (int n = 0; n < pp1.NodeCount - ((pp2.NodeCount > 0) ? 1 : 0); n++)
                    newware.AddRaw(pp1[n]);
                for (int n = 0; n < pp2.NodeCount - ((pp3.NodeCount > 0) ? 1 : 0); n++)
                {
                    PartPoint pt = new PartPoint(pp2[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
                for (int n = 0; n < pp3.NodeCount; n++)
                    newware.AddRaw(pp3[n]);
            }
            else
            {
                for (int n = 0; n < pp1.NodeCount - 1; n++)
                {
                    PartPoint pt = new PartPoint(pp1[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
                for (int n = 0; n < pp2.NodeCount - 1; n++)
                {
                    newware.AddRaw(pp2[n]);
                }
                for (int n = 0; n < pp3.NodeCount; n++)
                {
                    PartPoint pt = new PartPoint(pp3[n]);
                    pt.Quality = quality;
                    newware.AddRaw(pt);
                }
            }

            newware.Closed = pp.Closed;

            if (other_object)
                part.Part.Part.OtherObjects[ctrindex] = newware;
            else
                part.Part.Part.Geometry[ctrindex] = newware;

            SmartReplace(workpart,part);
        }

        private bool IsInnerCorner(Arc2d first, Arc2d second)
        {
            // Compares the direction at the end of first with the direction at the start of
            // second. A signed turn below -0.0001 counts as inner; straight continuations and
            // turns the other way do not.
            Vector2d a = Vector2d.CreateFromAngle(first.EndTangent);
            Vector2d b = Vector2d.CreateFromAngle(second.StartTangent);

            double ang = a.DifferentialAngle(b);

            return ang < -0.0001;
        }

        void SnapParameters(ref double par, PartPoly geom)
        {
            // Moves par onto the end of its segment when it lies within a tool radius's reach of
            // an inner corner there, so a quality change starts at the corner rather than just
            // beside it. The work is done on an arc-fitted, cleaned copy; reassigning geom leaves
            // the caller's contour untouched.
            Poly2d p2 = geom.ToPoly().ArcFit(1e-6);
            p2.Clean(1e-6);
            geom = new PartPoly(p2, null);

            Point2d intsec = geom.Eval(par);
            int n = geom.ToPoly().ClosestSegment(intsec);

            // The segments before and after the hit segment supply the two corners that are
            // tested.
            Arc2d ap = geom.Arc(n - 1);
            Arc2d me = geom.Arc(n);
            Arc2d an = geom.Arc(n + 1);

            double pred = 0;
            double prep = 0;

            bool anh = IsInnerCorner(me, an);
            bool prh = IsInnerCorner(ap, me);

            if (anh)
            {
                // prep is how far before the segment end a tool of the largest radius stops at the
                // next inner corner.
                prep = IntersectDist(me, an, mac.MaxToolDiameter / 2);
            }

            if (prh)
            {
                pred = IntersectDist(ap, me, mac.MaxToolDiameter / 2);
            }

            // The end corner is checked first, so it wins when both apply. For example, with a
            // reach of 2 and the point 1.5 before the end, par becomes the end's parameter.
            // Otherwise par stays unchanged.
            if (anh && ArcLengthAfterPoint(me, intsec) <= prep)
            {
                par = geom.Param(me.End);
                return;
            }

            if (prh && ArcLengthBeforePoint(me, intsec) <= pred)
            {
                par = geom.Param(me.Start);
                return;
            }
        }

        public double ArcLengthAfterPoint(Arc2d a, Point2d pt)
        {
            // Length of a from pt to its end, found by splitting a at pt's parameter.
            Arc2d s1, s2;
            a.Split(a.Param(pt), out s1, out s2);

            return s2.Length;
        }
        public double ArcLengthBeforePoint(Arc2d a, Point2d pt)
        {
            // Length of a from its start to pt, found by splitting a at pt's parameter.
            Arc2d s1, s2;
            a.Split(a.Param(pt), out s1, out s2);

            return s1.Length;
        }

        public double IntersectDist(Arc2d e1, Arc2d e2, double off)
        {
            // Offsets both edges by off and intersects the offsets to find how far from the shared
            // corner that point lies along each original edge, returning the larger distance; no
            // intersection gives 0. For straight edges of length 10 whose offsets meet at ef1
            // parameter 0.8 and ef2 parameter 0.2, r1 = 10 × 0.2 = 2 and r2 = 10 × 0.2 = 2.
            Arc2d ef1 = e1.Offset(off);
            Arc2d ef2 = e2.Offset(off);

            List<Point2d> pts = Intersect2d.ArcArc(ef1, ef2);
            double r1 = 0.0, r2 = 0.0;
            if (pts.Count == 0)
            {
                return 0;
            }
            else if (pts.Count == 1)
            {
                r1 = e1.Length * (1 - ef1.Param(pts[0]));
                r2 = e2.Length * ef2.Param(pts[0]);
            }
            else if (pts.Count >= 2)
            {
                // With two intersections, the one earlier along the second edge is used.
                if (ef2.Param(pts[0]) < ef2.Param(pts[1]))
                {
                    r1 = e1.Length * (1 - ef1.Param(pts[0]));
                    r2 = e2.Length * ef2.Param(pts[0]);
                }
                else
                {
                    r1 = e1.Length * (1 - ef1.Param(pts[1]));
                    r2 = e2.Length * ef2.Param(pts[1]);
                }
            }
            return Math.Max(r1, r2);
        }

        #endregion
        #region Filter

        void DoFilter(LinkListNode<Entity> partit, Quality quality)
        {
            
            // Offers each element of each contour as a template. Every Geometry edge of the part
            // whose length (for a straight template) or radius (for a curved one) matches within
            // 0.01 can then be selected, and each selected edge gets the quality.
            List<Poly2d> polys = new List<Poly2d>();

            // Reads the workpart field rather than partit.
            EntityPart ep = workpart.Data as EntityPart;
            foreach (var p in ep.GetGeometry())
            {
                foreach (var obj in p)
                {
                    polys.Add(obj.ToPoly());
                }
            }

            if (polys.Count <= 0) return;

            Poly2d filter = null;
            Point2d spt;
            if(CoreAPI.GetPoint(out spt, null, LTF.SelectFilter, delegate(XORDrawer s)
            {
                filter = polys[0];
                double closest_distance = polys[0].Distance(s.TrackingPoint);
                for (int i = 1; i < polys.Count; i++)
                {
                    double dist = polys[i].Distance(s.TrackingPoint);
                    if (dist < closest_distance)
                    {
                        filter = polys[i];
                        closest_distance = dist;
                    }
                }
                s.SetPen(false, 6, ColorUtil.ColorToRGB(Color.Yellow), true);
                s.DrawWorldPoly(filter);
            })!=InputResult.OK)
                filter=null;

            // Cancelling the template pick ends the command.
            if (filter == null) return;

            // Only the first edge of the picked element serves as the template.
            Arc2d filterarc = filter.Arc(0);

            List<Region2d> polystoselect = new List<Region2d>();
            ep = FullCopyPart(workpart);
            // invdict maps each candidate region back to its contour n and edge m.
            Dictionary<Region2d, Pair<int, int>> invdict = new Dictionary<Region2d, Pair<int, int>>();
            for (int n = 0; n < ep.Part.Part.Geometry.Count; n++)
            {
                PartPoly pp = ep.Part.Part.Geometry[n];
                for (int m = 0; m < pp.EdgeCount; m++)
                {
                    Arc2d arc = pp.Arc(m);
                    // Edges are moved into world coordinates so they are compared in the same
                    // frame as the template.
                    arc.Transform(ep.Matrix);

                    if (filterarc.Linear)
                    {
                        if (Calc.Equals(arc.Length, filterarc.Length, 0.01))
                        {
                            Region2d reg = arc.ToRegion(0.1);
                            invdict[reg] = new Pair<int, int>(n,m);
                            polystoselect.Add(reg);
                          
                        }
                    }
                    else
                    {
                        if (Calc.Equals(arc.Radius, filterarc.Radius, 0.01))
                        {
                            Region2d reg = arc.ToRegion(0.1);
                            invdict[reg] = new Pair<int, int>(n, m);
                            polystoselect.Add(reg);
                            
                        }
                    }
                }
            }


            List<Region2d> sel;
            if (CamAPI.SelectRegions(polystoselect, out sel,true, LTF.SelectObjects, null) != InputResult.OK)
                return;

            // An empty selection changes nothing.
            if (sel.Count <= 0) return;
            
            foreach (Region2d r in sel)
            {
                Pair<int, int> h = invdict[r];
                
                int n = h.First;
                int m = h.Second;
                ep.Part.Part.Geometry[n].Arc(m);
                // Node m carries edge m's quality, so exactly the selected edge changes.
                ep.Part.Part.Geometry[n][m].Quality = quality;
            }
            this.SmartReplace(workpart,ep);
            CoreAPI.UpdateGFX();
        }

#endregion

        #region Fence
        void DoFence(LinkListNode<Entity> partit, Quality quality)
        {
            Point2d pt;
            // The user gives a first point, then draws a polygon from it. Edges of the part inside
            // that polygon get the quality.
            if (CoreAPI.GetPoint(out pt, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return;

            InputPoly ipl = new InputPoly(pt,false,true,true,0);
            if (ipl.Activate() != InputResult.OK) return;

            ApplyQualityInsidePoly(partit,ipl.SelectedPoly,quality);
        }

        static PlaneSweepResult ArcSweepCallback(IExtents2d _a, IExtents2d _b, int ida, int idb, ref List<PlaneSweepIntersection> res)
        {
            // Plane-sweep callback; ids 0 and 1 mark which poly an edge came from, and pairs from
            // the same poly are ignored, so only crossings between the two polys are reported.
            if (ida == idb) return PlaneSweepResult.Ignore;

            Point2d pt1, pt2;

            Arc2d a = (Arc2d)_a;
            Arc2d b = (Arc2d)_b;

            int ty = Intersect2d.ArcArc(a, b, out pt1, out pt2);

            if (pt1 != null)
            {
                res.Add(new PlaneSweepIntersection(pt1, ida, idb));
            }
            if (pt2 != null)
            {
                res.Add(new PlaneSweepIntersection(pt2, ida, idb));
            }

            // Endpoints lying on the other arc within 1e-12 are added as extra points, so a
            // contour that merely ends on the fence still counts as crossing it. The same point
            // can be recorded twice; ApplyQualityInsidePoly drops the resulting zero-length spans.
            if (a.Distance(b.Start) < 1e-12)
                res.Add(new PlaneSweepIntersection(b.Start, ida, idb));

            if (a.Distance(b.End) < 1e-12)
                res.Add(new PlaneSweepIntersection(b.End, ida, idb));

            if (b.Distance(a.Start) < 1e-12)
                res.Add(new PlaneSweepIntersection(a.Start, ida, idb));

            if (b.Distance(a.End) < 1e-12)
                res.Add(new PlaneSweepIntersection(a.End, ida, idb));

            // Result is returned only if ArcArc reported a non-zero type; points added for
            // touching ends are in res either way.
            if (ty != 0) return PlaneSweepResult.Result;

            return PlaneSweepResult.Ignore;
        }
        private List<Point2d> Intersect(Poly2d a, Poly2d b)
        {
            // Collects all crossing points between a and b, tagging a's edges 0 and b's edges 1.
            // The points come unordered and may repeat.
            PlaneSweep2d ss = new PlaneSweep2d();
            List<Point2d> ress = new List<Point2d>();

            int edgeCount = a.EdgeCount;

            for (int n = 0; n < edgeCount; n++)
            {
                ss.Add(a.Arc(n), 0);

            }
            edgeCount = b.EdgeCount;
            for (int n = 0; n < edgeCount; n++)
            {
                ss.Add(b.Arc(n), 0 + 1);
            }
            List<PlaneSweepIntersection> res = new List<PlaneSweepIntersection>();
            ss.Sweep(ArcSweepCallback, ref res);

            
            foreach (PlaneSweepIntersection pit in res)
            {
                ress.Add(pit.Point);
            }
            return ress;
        }

        void ApplyQualityInsidePoly(LinkListNode<Entity> partit, Poly2d ply, Quality quality)
        {
            // For each contour of the part, finds the stretches lying inside the fence and gives
            // them the quality.
            EntityPart part = partit.Data as EntityPart;

            // The fence is moved into part coordinates; this changes the poly the caller passed
            // in.
            ply.Transform(part.Matrix.Inverse);

            // params
            List<Tripple<double, double, int>> chunks = new List<Tripple<double, double, int>>();
            int ctr = 0;

            // Geometry and OtherObjects go into one list; split marks where OtherObjects begin, so
            // each chunk's index can be mapped back.
            List<PartPoly> xctr = new List<PartPoly>();
            xctr.AddRange(part.Part.Part.Geometry);
            int split = xctr.Count;
            xctr.AddRange(part.Part.Part.OtherObjects);

            foreach (PartPoly ppr in xctr)
            {
                {
                    List<Point2d> ips = Intersect(ply, ppr.ToPoly());
                    List<double> lp = new List<double>();
                    foreach (Point2d pp in ips)
                    {
                        lp.Add(ppr.Param(pp));
                    }
                    lp.Sort();

                    // With fewer than two crossings, the contour is wholly in or wholly out,
                    // decided by its point at parameter 0.1. An inside contour is recorded as (0,
                    // 0), which ApplyQuality turns into a whole-contour edit.
                    if (lp.Count < 2)
                    {
                        if (ply.Contains(ppr.Eval(0.1)))
                        {
                            ppr.ToPoly().Transform(part.Matrix);
                            chunks.Add(new Tripple<double, double, int>(0, 0, ctr));
                        }
                    }
                    else
                    {
                        // Consecutive sorted crossings bound the spans, and the last pairs with
                        // the first across parameter 0. For crossings at 0.2, 0.5 and 0.9, the
                        // spans are [0.2, 0.5], [0.5, 0.9] and [0.9, 1.2]. The last is stored as
                        // (0.9, 0.2), which ApplyQuality's reverse branch treats as a wrapped
                        // span.
                        for (int tel = 0; tel < lp.Count; tel++)
                        {
                            double p1 = lp[tel];
                            double p2 = lp[(tel + 1) % lp.Count];
                            while (p2 < p1) p2++;

                            Poly2d diff = ppr.SubPoly(p1, p2 - p1).ToPoly();
                            // A span is kept only if it is longer than 0.001, which drops spans
                            // between duplicate crossings, and its midpoint lies inside the fence.
                            if (diff.IsLongerThan(0.001) && ply.Contains(diff.Midpoint()))
                                chunks.Add(new Tripple<double, double, int>(lp[tel], lp[(tel + 1) % lp.Count], ctr));

                        }
                    }
                    ctr++;
                }
            }

            double max = chunks.Count;
            double cur = 1;
            foreach (var chp in chunks)
            {
                bool onobject = false;
                int index = chp.Third;
                // Indexes at or past split are rebased to OtherObjects.
                if (index >= split)
                {
                    index = index - split;
                    onobject = true;
                }

                // Progress advances per chunk; with 4 chunks it shows 0.25, 0.5, 0.75 and 1.
                CoreAPI.SetProgress(cur / max);

                // Each chunk goes through ApplyQuality separately, which copies the part and
                // replaces the drawing entity each time.
                ApplyQuality(partit, chp.First, chp.Second, index, onobject, quality);
                cur++;
            }
            CoreAPI.SetProgress(0);
            CoreAPI.UpdateGFX();

        }
        #endregion




    }
}
