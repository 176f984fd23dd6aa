/*
 * Packs the bounding rectangles of selected parts onto picked sheets or onto an area the user
 * drags out, as an interactive command. Execute loads the chosen parts into the dialog with their
 * remaining quantities, then loops on the dialog's Action to add parts, nest into a dragged area,
 * or nest onto sheets. Each nest path turns every part into qty SWRect copies grown by half the
 * part distance. NestSheet then runs the greedy placer ActionNestSheet over orderings, sorted by
 * penalty or made by random swaps of the best order, and keeps the best result on the sheet. With
 * several sheets, MultiNest fills them, frees the sheet that sorts first, and Improve keeps trying
 * to push its parts into the others until Escape.
 */
namespace DALVEREX.Nest
{
    using Cam2d2;
    using Genamo;
    using DORROTRA;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using Turtle;
    using CAD = DALVEREX.DORROTRA.CAD;

    /// <summary>
    /// This class is the command that uses rectangle approxmation nesting to nest parts.
    /// </summary>
    internal class CommandRectangleNestR11 : DALVEREX.DORROTRA.IUserCommand
    {
        /// <summary>
        /// The random generator used by the nesting.
        /// </summary>
        private Random rnd = new Random();

        /// <summary>
        /// Gets the command info.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="unique_id">The unique Id.</param>
        /// <param name="shortkey">The shortcut.</param>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            // shortkey is not assigned here, so the caller's shortcut value is kept as passed in.
            name = LTF.Rectangle;
            unique_id = ad.ajm.wwt();
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // With this flag set, action 3 lets the user pick sheets through a multi-selection
            // rather than a single-entity prompt.
            bool ignoreSelection = true;

            if (!CoreAPI.SelectPart(ad.ajm.fnv(), true, false, true) && !ignoreSelection) { CoreAPI.SelectPart(ad.ajm.fnv()); return; }

            Material2 mat = null;
            Machine2 tm = null;
            // The command ends without any message when no material and machine pair is obtained.
            if (!CamAPI.GetMatMac(out mat, out tm)) { return; }

            CoreAPI.GetDrawingOrExcept();
            InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            // Only part entities whose part is not a void part can be picked for the initial
            // selection.
            sel.Filter += e => {
                if ((e is EntityPart) == false) { return false; }
                if ((e as EntityPart).Part.Part.VoidPart) { return false; }
                return true;
            };
            if (sel.Activate() != InputResult.OK) { return; }

            // A selected part carrying more than one tool counts as a tool sequence; the command
            // then shows a message and stops instead of nesting.
            bool istoolseq = false;
            foreach (LinkListNode<Entity> sele in sel.SelectedEntites)
            {
                if ((sele.Data is EntityPart) && ((sele.Data as EntityPart).Tools.Count > 1))
                {
                    istoolseq = true;
                }
            }

            if (istoolseq)
            {
                MessageBox.Show(ad.ajm.wwu());
                return;
            }

            // Counts, per part guid, how many copies already sit on sheets; AddPart subtracts
            // these from each part's quantity.
            Dictionary<Guid, int> NestedPartsCount = CamAPI.CountPartsOnSheets();

            using (var dlg = new RectangleNestR11Form())
            {
                // Every selected entity is added to the dialog with its collision extents and
                // remaining count before the dialog first opens.
                foreach (LinkListNode<Entity> sele in sel.SelectedEntites) { this.AddPart(NestedPartsCount, dlg, sele); }

                {
                    // The non-modal dialog returns OK each time the user triggers an action, and
                    // dlg.Action says which one: negative ends, 1 adds parts, 2 nests into a
                    // dragged area, 3 nests onto picked sheets; any other value simply reopens the
                    // dialog.
                    var dlgi = new InputNonModalDialog(dlg);
                    while (dlgi.Activate() == InputResult.OK)
                    {
                        if (dlg.Action < 0) { break; }
                        else if (dlg.Action == 1)
                        {
                            // select
                            sel = new InputSelect(LTF.SelectParts, null, InputSelectStyle.Reselect);
                            // This reselect filter admits every part entity, including void parts;
                            // AddPart skips void parts on its own.
                            sel.Filter += e =>
                            {
                                if ((e is EntityPart) == false)
                                {
                                    return false;
                                }

                                return true;
                            };
                            if (sel.Activate() == InputResult.OK)
                            {
                                foreach (LinkListNode<Entity> sele in sel.SelectedEntites)
                                {
                                    this.AddPart(NestedPartsCount, dlg, sele);
                                }

                                // The dialog's list is refreshed only once, after all newly picked
                                // parts have been added.
                                dlg.UpdatePartList();
                            }
                        }
                        else if (dlg.Action == 2)
                        {
                            // A cancelled corner pick or an empty rectangle list reopens the
                            // dialog; a completed corner nest ends the command.
                            if (!SelectCornerNest(dlg.parts, dlg.partdist, dlg.corner, dlg.direction))
                            {
                                continue;
                            }

                            break;
                        }
                        else if (dlg.Action == 3)
                        {
                            List<SWRectSheet> sh = new List<SWRectSheet>();

                            if (ignoreSelection)
                            {
                                var ssel = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
                                ssel.EnableSinglePick = true;
                                ssel.Filter += e => { return e is EntitySheet; };
                                // Cancelling the sheet pick returns to the dialog rather than
                                // ending the command.
                                if (ssel.Activate() != InputResult.OK) { continue; }

                                foreach (var r in ssel.SelectedEntites)
                                {
                                    // The usable area is the sheet's clamped extents shrunk by its
                                    // collar width on every side; the part distance is passed with
                                    // 1e-06 added, as for every SWRectSheet built here.
                                    Extents2d clampedExt = (r.Data as EntitySheet).GetClampedExtents();
                                    clampedExt.Offset(-(r.Data as EntitySheet).CollarWidth);
                                    sh.Add(new SWRectSheet(clampedExt.BottomLeft, clampedExt.TopRight, dlg.partdist + 1e-06, dlg.corner, dlg.direction));
                                }
                            }
                            else
                            {
                                LinkListNode<Entity> sele;
                                if (CoreAPI.SelectEntity(out sele, LTF.SelectSheet, null, new EntityFilterDelegate[] { se => { return se is EntitySheet; } }) != InputResult.OK) { continue; }
                                Extents2d clampedExt = (sele.Data as EntitySheet).GetClampedExtents();
                                clampedExt.Offset(-(sele.Data as EntitySheet).CollarWidth);
                                sh.Add(new SWRectSheet(clampedExt.BottomLeft, clampedExt.TopRight, dlg.partdist + 1e-06, dlg.corner, dlg.direction));
                            }

                            // One sheet gets a single NestSheet run that only Escape stops;
                            // several sheets go through MultiNest and its Improve loop.
                            if (sh.Count > 0)
                            {
                                if (sh.Count == 1)
                                {
                                    this.SingleNest(dlg.parts, sh[0], dlg.partdist);
                                }
                                else
                                {
                                    MultiNest(dlg.parts, sh, dlg.partdist);
                                }

                                // Parts stay in the drawing unless the dialog asks for removal;
                                // then every part entity is collected and handed to
                                // CleanNestedParts together with the current selection, which
                                // action 1 may have replaced.
                                if (dlg.removeparts == false) { break; }

                                List<LinkListNode<Entity>> cprogs = new List<LinkListNode<Entity>>();
                                CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> ent)
                                {
                                    if (ent.Data is EntityPart)
                                    {
                                        cprogs.Add(ent);
                                    }
                                });
                                PartBrowserForm.CleanNestedParts(cprogs, sel.SelectedEntites);
                                break;
                            }
                        }
                    }
                }
            }
            // Focus goes back to the main window however the dialog loop ended.
            Program.MainForm.Focus();
        }

        /// <summary>
        /// Performs a nest onto multiple sheets.
        /// </summary>
        /// <param name="parts">The rectangles.</param>
        /// <param name="sheets">The sheets.</param>
        /// <param name="partdist">The part distance.</param>
        private void MultiNest(List<R11Rect> parts, List<SWRectSheet> sheets, double partdist)
        {
            // Each box is grown by half the part distance on every side, so two touching rects end
            // up a full part distance apart; one SWRect is added per unit of quantity. Example: a
            // 100x50 box with part distance 4 becomes 104x54.
            List<SWRect> rects = new List<SWRect>();
            foreach (var tonest in parts)
            {
                Extents2d size = new Extents2d(tonest.bb);
                size.Offset(partdist * 0.5);
                for (int i = 0; i < tonest.qty; i++) { rects.Add(new SWRect(size, tonest.rotate, tonest.n)); }
            }

            if (rects.Count <= 0)
            {
                return;
            }

            // Shuffling makes the first fill use a random order rather than the dialog's order.
            Calc.RandomShuffle<SWRect>(rects, rnd);

            // The time the first fill takes, averaged over the sheets that received parts, sets
            // Improve's time budget.
            Stopwatch timeout = new Stopwatch();
            timeout.Start();

            List<SWRectSheet> active = new List<SWRectSheet>();
            List<SWRectSheet> pool = new List<SWRectSheet>();

            foreach (SWRectSheet s in sheets)
            {
                // Each sheet gets one quick unsorted pass (a limit of 0 stops NestSheet after its
                // first attempt) that takes parts from rects and leaves the leftovers there;
                // sheets that take nothing, or come after rects is empty, go to pool as spares.
                if (rects.Count > 0 && NestSheet(s, rects, 0, true, true, false, false)) { active.Add(s); }
                else { pool.Add(s); }
            }

            // Example: a first fill of 300 ms over 3 active sheets gives 100 ms, so Improve allows
            // 4 s per sheet attempt and 8 s for refilling the last sheet.
            double mstoimprovement = (double)timeout.ElapsedMilliseconds / active.Count;

            for (int i = 0; i < active.Count; i++) { active[i].PlotSheet(CadColor.Red); }
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

            if (active.Count <= 0) { return; }

            if (active.Count == 1)
            {
                // With only one sheet used there is nothing to shift between sheets, so that sheet
                // is re-nested with the leftovers, sorted and visible, until Escape.
                NestSheet(active[0], rects, -1, false, false, false, true);
                return;
            }

            // After sorting, the first sheet becomes last, the one Improve tries to empty; its
            // parts are added to the unplaced list while it still holds them, and the remaining
            // sheets become the targets.
            active.Sort();

            SWRectSheet last = active[0];
            foreach (SWRect r in last.parts) { rects.Add(r); }
            active.RemoveAt(0);

            DrawMultiInfo(active, last, rects);
            Improve(active, rects, last, mstoimprovement, pool);
        }

        /// <summary>
        /// Draw information about the nest.
        /// </summary>
        /// <param name="active">The active sheets.</param>
        /// <param name="last">The last sheet.</param>
        /// <param name="pool">The pool of unplaced parts.</param>
        private void DrawMultiInfo(List<SWRectSheet> active, SWRectSheet last, List<SWRect> pool)
        {
            // The utilization shown is the mean SheetUtil of the target sheets only; the sheet
            // count adds one for last.
            double otherutil = 0;
            int placedparts = 0;
            int totalparts = 0;
            if (active.Count > 0)
            {
                foreach (SWRectSheet s in active)
                {
                    otherutil += s.SheetUtil;
                    placedparts += s.Count;
                    totalparts += s.Count;
                }

                otherutil /= active.Count;
            }

            totalparts += last.Count;
            placedparts += pool.Count;
            CoreAPI.TemporaryInfoText = LTF.Sheets + ad.ajm.dki() + (active.Count + 1).ToString() + ad.ajm.dne() + LTF.Parts + ad.ajm.dki() + totalparts.ToString() + ad.ajm.dox() + placedparts.ToString() + ad.ajm.dne() + LTF.Util + ad.ajm.dki() + Format.RealToString(otherutil * 100, 2, true) + ad.ajm.drf();
        }

        /// <summary>
        /// Improve the sheet.
        /// </summary>
        /// <param name="sheets">The sheets.</param>
        /// <param name="pool">The part pool.</param>
        /// <param name="last">The last sheet.</param>
        /// <param name="ms">The milliseconds improvement time.</param>
        /// <param name="sheetpool">A pool of unplaceable sheets.</param>
        private void Improve(List<SWRectSheet> sheets, List<SWRect> pool, SWRectSheet last, double ms, List<SWRectSheet> sheetpool)
        {
            // The per-sheet limit is 40 times and the refill limit 80 times the average first-fill
            // time per sheet.
            double timelimit = ms * 40;
            double finaltimelim = ms * 80;

            Stopwatch timer = new Stopwatch();
            timer.Start();

            // i runs through 0 to 100 and drives the progress bar in percent steps.
            int i = 1;

            List<LinkListNode<Entity>> ents =  new List<LinkListNode<Entity>>();
            // The last sheet's outline is drawn blue and kept in ents, so it can be erased every
            // round and on Escape.
            ents.Add(CAD.CadAPI.AddPoly(last.Poly, CadColor.Blue));
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

            // The loop has no normal exit; only the two Escape checks leave it, after erasing the
            // temporary outlines.
            for (; ; )
            {
                bool changed = false;
                bool plot = false;

                // Sweeps the target sheets, last-sorted first, trying to absorb pool parts until
                // one sheet improves or last itself is tightened.
                while (!changed)
                {
                    if (CoreAPI.IsEscapeDown())
                    {
                        CoreAPI.CurrentDrawing.EraseEntities(ents);
                        return;
                    }

                    for (int j = sheets.Count - 1; j >= 0; j--)
                    {
                        CoreAPI.SetProgress(i * 0.01);
                        i = (i + 1) % 101;

                        if (CoreAPI.IsEscapeDown())
                        {
                            CoreAPI.CurrentDrawing.EraseEntities(ents);
                            return;
                        }

                        // This call stops at the first improvement, merges the pool into the
                        // sheet's own parts, and rewrites pool with the parts still unplaced.
                        if (NestSheet(sheets[j], pool, timelimit, true, true, true, true))
                        {
                            changed = true;
                            plot = true;
                            ents.Add(CAD.CadAPI.AddPoly(sheets[j].Poly, CadColor.Yellow));
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        }

                        // Once the pool is empty the remaining targets are not tried in this
                        // sweep.
                        if (pool.Count <= 0)
                        {
                            break;
                        }
                    }

                    // When no target improved, last is re-nested with only its own parts (null
                    // pool) to tighten it; success leaves the inner loop with changed still false,
                    // so the pool handling below is skipped.
                    if (!changed && last.Count > 2 && NestSheet(last, null, timelimit, true, true, false, true))
                    {
                        ents.Add(CAD.CadAPI.AddPoly(last.Poly, CadColor.Yellow));
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        plot = true;
                        break; // call DrawInfo
                    }
                }

                // Targets are sorted again so that index 0 is the next candidate to become last.
                if (changed) { sheets.Sort(); }

                if (pool.Count <= 0)
                {
                    // All parts placed on existing sheets, remove current sheet.
                    last.Clear();
                    last.PlotSheet(CadColor.Yellow);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

                    // The emptied sheet goes to the front of the spare pool; the first sorted
                    // target becomes the new last, and its parts join the pool so the next round
                    // tries to empty it.
                    sheetpool.Insert(0, last);

                    last = sheets[0];
                    sheets.RemoveAt(0);
                    foreach (SWRect r in last.parts) { pool.Add(r); }
                }
                else if (changed)
                {
                    // Some parts moved but not all: last is cleared and refilled from the pool
                    // with the longer limit, and any leftovers go onto spare sheets, each spare
                    // becoming the new last while the old last joins the targets.
                    last.Clear();
                    NestSheet(last, pool, finaltimelim, false, true, false, true);

                    while (pool.Count > 0 && sheetpool.Count > 0)
                    {
                        NestSheet(sheetpool[0], pool, timelimit, true, true, false, true);
                        sheets.Insert(0, last);
                        last = sheetpool[0];
                        sheetpool.RemoveAt(0);
                    }

                    // The parts of whichever sheet is now last go back into the pool, while that
                    // sheet still holds them, so the next round again tries to move them
                    // elsewhere.
                    foreach (SWRect r in last.parts) { pool.Add(r); }
                }

                // Temporary outlines are erased every round, but sheets are redrawn in red and the
                // info text refreshed only after some sheet changed.
                CoreAPI.CurrentDrawing.EraseEntities(ents);
                ents.Clear();
                if (plot)
                {
                    foreach (SWRectSheet s in sheets) { s.PlotSheet(CadColor.Red); }
                    last.PlotSheet(CadColor.Red);
                }

                ents.Add(CAD.CadAPI.AddPoly(last.Poly, CadColor.Blue));
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                if (plot) { DrawMultiInfo(sheets, last, pool); }
            }
        }

        /// <summary>
        /// Nest parts on a single sheet.
        /// </summary>
        /// <param name="parts">The parts.</param>
        /// <param name="sheet">The sheet region.</param>
        /// <param name="partdist">The part distance.</param>
        private void SingleNest(List<R11Rect> parts, SWRectSheet sheet, double partdist)
        {
            // The expansion is the same as in MultiNest: each box grows by half the part distance,
            // and there is one rect per unit of quantity.
            List<SWRect> rects = new List<SWRect>();
            foreach (var tonest in parts)
            {
                Extents2d size = new Extents2d(tonest.bb);
                size.Offset(partdist * 0.5);
                for (int i = 0; i < tonest.qty; i++) { rects.Add(new SWRect(size, tonest.rotate, tonest.n)); }
            }

            if (rects.Count <= 0)
            {
                return;
            }

            // A limit of -1 with halting off means the sorted, visible optimisation runs until
            // Escape.
            NestSheet(sheet, rects, -1, false, false, false, true);
        }

        /// <summary>
        /// Add a part to the nest.
        /// </summary>
        /// <param name="pcnt">The dictionary of nested parts.</param>
        /// <param name="frm">The nest dialog.</param>
        /// <param name="e">The entity to add.</param>
        private void AddPart(Dictionary<Guid, int> pcnt, RectangleNestR11Form frm, LinkListNode<Entity> e)
        {
            // Void parts are skipped here, since the reselect filter lets them through.
            EntityPart r = e.Data as EntityPart;
            if (r.Part.Part.VoidPart) { return; }
            Region2d rA = new Region2d((e.Data as EntityPart).CollisionGeometry(true, true, true, false));

            // The count offered is the ordered quantity minus the copies already nested. Example:
            // a quantity of 10 with 3 on sheets offers 7.
            int c = r.Part.Part.Quantity;
            if (pcnt.ContainsKey(r.Part.Part.guid)) { c -= pcnt[r.Part.Part.guid]; }
            frm.AddPart(e, rA.Extents, c);
        }

        /// <summary>
        /// Lets the user drag a nesting area and nests the parts into it.
        /// </summary>
        /// <param name="parts">The parts to nest.</param>
        /// <param name="partdist">The part distance.</param>
        /// <param name="corner">The nest corner.</param>
        /// <param name="dir">The nest direction.</param>
        /// <returns>True if a nest was made.</returns>
        private bool SelectCornerNest(List<R11Rect> parts, double partdist, StartCorner corner, NestDirection dir)
        {
            Point2d p1;
            // The first corner is stored as the last point, which anchors the rubber band drawn
            // for the second pick.
            if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyCorner, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return false;
            }

            Point2d p2;
            // While the second corner is tracked, the rectangle is drawn and a quick preview nest
            // is run on every update.
            if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyCorner, s =>
            {
                s.DrawWorldRectangle(s.TrackingPoint.x, s.TrackingPoint.y, p1.x, p1.y);
                this.DynamicNest(parts, p1, s.TrackingPoint, partdist, s, corner, dir);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return false;
            }

            // The sheet spans both picked corners and uses the dialog's start corner and
            // direction, like the preview.
            SWRectSheet sheet = new SWRectSheet(p1, p2, partdist + 1e-06, corner, dir);
            List<SWRect> rects = new List<SWRect>();

            foreach (var tonest in parts)
            {
                Extents2d size = new Extents2d(tonest.bb);
                size.Offset(partdist * 0.5);
                for (int i = 0; i < tonest.qty; i++) { rects.Add(new SWRect(size, tonest.rotate, tonest.n)); }
            }

            if (rects.Count <= 0)
            {
                return false;
            }

            // A temporary frame marks the area during the full nest, which runs sorted and visible
            // until Escape, and is erased afterwards.
            LinkListNode<Entity> frame = CAD.CadAPI.AddPoly(new Extents2d(p1, p2).ToPoly(), CadColor.Foreground);
            NestSheet(sheet, rects, -1, false, false, false, true);
            CoreAPI.CurrentDrawing.EraseEntity(frame);
            return true;
        }

        /// <summary>
        /// Nests rectangles on a sheet and keeps the best result found.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="parts">The parts to nest, receives the unplaced parts.</param>
        /// <param name="lim">The time limit in milliseconds.</param>
        /// <param name="haltonimprove">Whether to stop at the first improvement.</param>
        /// <param name="silent">Whether to suppress progress and drawing.</param>
        /// <param name="right_magnet">Whether to use the right magnet.</param>
        /// <param name="sort">Whether to sort the rectangles before each pass.</param>
        /// <returns>True if the nest was improved.</returns>
        private bool NestSheet(SWRectSheet sheet, List<SWRect> parts, double lim, bool haltonimprove, bool silent, bool right_magnet, bool sort = true)
        {
            // Right-magnet placement is turned off for every call, whatever the caller passes.
            right_magnet = false;
            // The working list holds copies of the sheet's own parts followed by the incoming
            // ones, so a re-nest can rearrange parts already placed without touching the caller's
            // lists before UpdateBest.
            List<SWRect> rects = new List<SWRect>();

            if (sheet.parts != null)
            {
                foreach (SWRect r in sheet.parts) { rects.Add(new SWRect(r)); }
            }

            if (parts != null)
            {
                foreach (SWRect r in parts) { rects.Add(new SWRect(r)); }
            }

            double totarea = 0;
            foreach (SWRect r in rects)
            {
                // Rects are moved into the sheet's working frame with SheetTransform; UpdateBest
                // maps results back with the inverse.
                r.Transform(sheet.SheetTransform);
                totarea += r.area;
            }

            int totcount = rects.Count;
            // lowerbound is the height the parts would reach if their total area filled the full
            // sheet width. Example: 5000 units of area on a 100-wide sheet with bottom 0 gives 50.
            double lowerbound = sheet.sheet.Bottom + totarea / sheet.sheet.Width;
            int count = sheet.Count;
            // The score to beat starts from the sheet's stored result: when it already holds every
            // part, utilization is measured against the used strip (width times nested length);
            // otherwise against the whole sheet area.
            double util = count >= totcount ? sheet.NestedArea / (sheet.sheet.Width * sheet.Nestedlength) : sheet.NestedArea / sheet.sheet.Area;
            double nestedarea = 0;
            double nestedlength = 0;
            List<SWRect> best = new List<SWRect>();
            // best starts in the working order, so mutation has a base even before any
            // improvement.
            best.AddRange(rects);

            Stopwatch timer = new Stopwatch();
            timer.Start();

            bool improved = false;
            int progress = 0;
            int iteration = 0;
            int improvements = 0;

            for (; ; )
            {
                if (!silent)
                {
                    // In visible mode the progress bar advances once every ten iterations.
                    if (iteration % 10 == 0)
                    {
                        CoreAPI.SetProgress(progress * 0.01);
                        progress = (progress + 1) % 101;
                    }

                    iteration++;
                }

                if (sort)
                {
                    // Rects are ordered by higher penalty first, then larger area, then longer
                    // side; penalties grow across passes, so parts that keep failing move to the
                    // front.
                    rects.Sort(delegate (SWRect a, SWRect b)
                    {
                        if (Calc.Equals(a.Pen, b.Pen))
                        {
                            if (Calc.Equals(a.area, b.area)) { return Math.Max(b.Width, b.Height).CompareTo(Math.Max(a.Width, a.Height)); }
                            return b.area.CompareTo(a.area);
                        }

                        return b.Pen.CompareTo(a.Pen);
                    });
                }

                // Every rect left unplaced or sticking out above lowerbound gains its share of the
                // total area as penalty. Example: a rect holding 10% of the total area gains 0.1
                // per such pass.
                double top = ActionNestSheet(rects, sheet.sheet, lowerbound, right_magnet);
                double na = 0;
                int cnt = 0;
                foreach (SWRect r in rects)
                {
                    if (r.placed)
                    {
                        na += r.area;
                        cnt++;
                    }

                    if (!r.placed || r.pos.y + r.Height > lowerbound) { r.Pen += r.area / totarea; }
                }

                // u measures placed area against the used strip and u2 against the whole sheet.
                // Example: 6000 placed on a 100x100 sheet with top 80 above the bottom gives u
                // 0.75 and u2 0.6.
                double u = na / (sheet.sheet.Width * (top - sheet.sheet.Bottom));
                double u2 = na / sheet.sheet.Area;
                if (CompareNest(totcount, count, util, cnt, u, u2))
                {
                    improvements++;
                    improved = true;
                    UpdateBest(sheet, parts, silent, rects, totcount, ref count, ref util, ref nestedarea, ref nestedlength, best, top, na, cnt, u, u2, improvements);
                    if (haltonimprove) { break; }
                }

                // A positive limit is a time budget in milliseconds; a limit of 0 ends the run
                // after the first sorted attempt, and a negative limit leaves only Escape to stop
                // it.
                if (lim > 0 && timer.ElapsedMilliseconds > lim) { break; }

                // Pumping window messages keeps the UI and the Escape check responsive during long
                // runs.
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown() || lim == 0) { break; }

                List<SWRect> mutated = new List<SWRect>();
                // mutated holds the same SWRect objects as best and rects, so placing it
                // overwrites their pos, placed and Rotated values.
                mutated.AddRange(best);
                Mutate(mutated, rnd);
                top = ActionNestSheet(mutated, sheet.sheet, lowerbound, right_magnet);
                na = 0;
                cnt = 0;
                foreach (SWRect r in mutated)
                {
                    if (r.placed)
                    {
                        na += r.area;
                        cnt++;
                    }
                }

                u = na / (sheet.sheet.Width * (top - sheet.sheet.Bottom));
                u2 = na / sheet.sheet.Area;
                if (CompareNest(totcount, count, util, cnt, u, u2))
                {
                    improvements++;
                    improved = true;
                    UpdateBest(sheet, parts, silent, rects, totcount, ref count, ref util, ref nestedarea, ref nestedlength, best, top, na, cnt, u, u2, improvements);
                    if (haltonimprove) { break; }
                }
            }

            // The progress bar is reset only if this run moved it.
            if (!silent) { CoreAPI.SetProgress(0); }

            return improved;
        }

        /// <summary>
        /// Stores a better nest on the sheet.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="parts">The list receiving unplaced parts.</param>
        /// <param name="silent">Whether to suppress drawing.</param>
        /// <param name="rects">The nested rectangles.</param>
        /// <param name="totcount">The total count.</param>
        /// <param name="count">The best count.</param>
        /// <param name="util">The best utilization.</param>
        /// <param name="nestedarea">The best nested area.</param>
        /// <param name="nestedlength">The best nested length.</param>
        /// <param name="bestrects">The best rectangle order.</param>
        /// <param name="top">The top of the nest.</param>
        /// <param name="na">The nested area.</param>
        /// <param name="cnt">The nested count.</param>
        /// <param name="u">The nest utilization.</param>
        /// <param name="u2">The sheet utilization.</param>
        /// <param name="improvements">The number of improvements.</param>
        private static void UpdateBest(SWRectSheet sheet, List<SWRect> parts, bool silent, List<SWRect> rects, int totcount, ref int count, ref double util, ref double nestedarea, ref double nestedlength, List<SWRect> bestrects, double top, double na, int cnt, double u, double u2, int improvements)
        {
            // The nested length is the height used above the sheet bottom.
            nestedarea = na;
            nestedlength = top - sheet.sheet.Bottom;
            // The stored score follows NestSheet's baseline rule: strip utilization when every
            // part fits, full-sheet utilization otherwise.
            util = cnt >= totcount ? u : u2;
            count = cnt;

            bestrects.Clear();
            foreach (SWRect r in rects) { bestrects.Add(r); }

            // Both the sheet's part list and the caller's list are rebuilt from copies mapped back
            // through SheetTransformInv: placed copies go onto the sheet, unplaced ones back to
            // the caller.
            sheet.parts.Clear();
            if (parts != null) { parts.Clear(); }

            foreach (SWRect r in bestrects)
            {
                SWRect placedRect = new SWRect(r);
                placedRect.Transform(sheet.SheetTransformInv);
                if (placedRect.placed) { sheet.parts.Add(placedRect); }
                else if (parts != null) { parts.Add(placedRect); }
            }

            // These summary fields become the baseline that the next NestSheet call on this sheet
            // has to beat.
            sheet.NestedArea = nestedarea;
            sheet.Nestedlength = nestedlength;
            sheet.Count = sheet.parts.Count;

            if (!silent)
            {
                CoreAPI.TemporaryInfoText = ad.ajm.dql() + improvements.ToString() + ad.ajm.dne() + sheet.Count.ToString() + ad.ajm.dox() + bestrects.Count.ToString() + ad.ajm.dne() + Format.DistToString(CoreAPI.CurrentDrawing, sheet.Nestedlength, true, true) + ad.ajm.dne() + Format.RealToString(sheet.BoxUtil * 100, 2, true) + ad.ajm.drf();
                sheet.PlotSheet(CadColor.Red);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Comnpute the nest in a dynamic index.
        /// </summary>
        /// <param name="parts">The parts to nest.</param>
        /// <param name="p1">The first corner of nesting area.</param>
        /// <param name="p2">The opposite corner of the nesting area.</param>
        /// <param name="partdist">The part distance to nest oby.</param>
        /// <param name="s">the output.</param>
        /// <param name="corner">The nest corner.</param>
        /// <param name="dir">The nest direction.</param>
        private void DynamicNest(List<R11Rect> parts, Point2d p1, Point2d p2, double partdist, XORDrawer s, StartCorner corner, NestDirection dir)
        {
            // A fresh sheet is built from the tracked corners on every update and given a single
            // silent pass (limit 0), so the preview shows only the sorted greedy fill.
            SWRectSheet sheet = new SWRectSheet(p1, p2, partdist + 1e-06, corner, dir);
            List<SWRect> rects = new List<SWRect>();

            foreach (var tonest in parts)
            {
                Extents2d size = new Extents2d(tonest.bb);
                size.Offset(partdist * 0.5);
                for (int i = 0; i < tonest.qty; i++) { rects.Add(new SWRect(size, tonest.rotate, tonest.n)); }
            }

            if (rects.Count <= 0)
            {
                return;
            }

            int tot = rects.Count;
            NestSheet(sheet, rects, 0, true, true, false, true);

            CoreAPI.TemporaryInfoText = sheet.Count.ToString() + ad.ajm.dox() + tot.ToString() + ad.ajm.dne() + Format.DistToString(CoreAPI.CurrentDrawing, sheet.Nestedlength, true, true) + ad.ajm.dne() + Format.RealToString(sheet.BoxUtil * 100, 2, true) + ad.ajm.drf();

            Painter sp = s.GetPainter();
            sp.ResetAttributes();

            // Each placed box is taken into the sheet frame and moved to its position there; a
            // rotated box is turned a quarter turn about its bottom-left and shifted right by its
            // height so its lower-left lands on pos. It is then mapped back out and shrunk by half
            // the part distance to show the real part size.
            foreach (SWRect r in sheet.parts)
            {
                Extents2d size = new Extents2d(r.bb);
                size.Transform(sheet.SheetTransform);
                Matrix2d mat;
                if (r.Rotated) { mat = Matrix2d.CreateRotation(Math.PI / 2, size.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - size.Left + size.Height, r.pos.y - size.Bottom) * sheet.SheetTransformInv; }
                else { mat = Matrix2d.CreateTranslation(r.pos.x - size.Left, r.pos.y - size.Bottom) * sheet.SheetTransformInv; }
                size.Transform(mat);
                size.Offset(-partdist * 0.5);

                // The world box is converted to screen pixels, then filled and outlined through
                // the XOR painter, so the preview is not added to the drawing.
                Rectangle2i ext = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, size);
                sp.Color = 5005209;
                sp.FillRectangle(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                sp.Color = 11393254;
                sp.DrawRectangleT(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
            }
        }

        /// <summary>
        /// Adds a copy of the part entity, or the rect's outline polygon when no entity is set, at
        /// r.pos; the entity copy is first taken into the sheet frame with st, while the outline
        /// starts from r.bb as it is.
        /// </summary>
        private void PlotRect(List<LinkListNode<Entity>> ents, SWRect r, Matrix2d st, Matrix2d stinv)
        {
            if (r.ent != null)
            {
                Entity e = r.ent.Data.Copy();
                Matrix2d mat;
                // The quarter turn about the box's bottom-left moves the box to the left of that
                // corner; adding the height to the x shift brings its lower-left corner back onto
                // pos.
                if (r.Rotated) { mat = st * Matrix2d.CreateRotation(Math.PI / 2, r.bb.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - r.bb.Left + r.bb.Height, r.pos.y - r.bb.Bottom) * stinv; }
                else { mat = st * Matrix2d.CreateTranslation(r.pos.x - r.bb.Left, r.pos.y - r.bb.Bottom) * stinv; }
                e.Transform(mat);
                ents.Add(CoreAPI.CurrentDrawing.AddEntity(e));
            }
            else
            {
                Poly2d pol = r.bb.ToPoly();
                Matrix2d mat;
                if (r.Rotated) { mat = Matrix2d.CreateRotation(Math.PI / 2, r.bb.BottomLeft) * Matrix2d.CreateTranslation(r.pos.x - r.bb.Left + r.bb.Height, r.pos.y - r.bb.Bottom) * stinv; }
                else { mat = Matrix2d.CreateTranslation(r.pos.x - r.bb.Left, r.pos.y - r.bb.Bottom) * stinv; }
                pol.Transform(mat);
                ents.Add(CAD.CadAPI.AddPoly(pol, CadColor.Yellow));
            }
        }

        /// <summary>
        /// Computes a comparison between if nest configurations.
        /// </summary>
        /// <param name="totcount">The total counts.</param>
        /// <param name="count">The nest count.</param>
        /// <param name="util">The nest utilization.</param>
        /// <param name="cnt">The new nest count.</param>
        /// <param name="u">The new nest utilization.</param>
        /// <param name="u2">The sheet utilization.</param>
        /// <returns>True if the nests are better.</returns>
        private bool CompareNest(int totcount, int count, double util, int cnt, double u, double u2)
        {
            // cannot do same with same size, but different counts.

            if (count >= totcount && cnt < totcount) { return false; }

            // Once a nest holds all parts, a partial one never wins. Partial candidates compare on
            // full-sheet utilization and complete ones on strip utilization, and a win needs a
            // strict gain beyond the Calc.Equals tolerance. Example: 0.6 against 0.6 is not
            // better.
            if (cnt < totcount)
            {
                if (u2 > util && !Calc.Equals(u2, util)) { return true; }
            }
            else if (u > util && !Calc.Equals(u, util)) { return true; }

            return false;
        }

        /// <summary>
        /// Swap rectangle locations.
        /// </summary>
        /// <param name="tonest">The nest to change.</param>
        /// <param name="rnd">The random seed to generate from.</param>
        private void Mutate(List<SWRect> tonest, Random rnd)
        {
            // With fewer than two rects there is nothing to reorder.
            if (tonest.Count <= 1) { return; }
            // One swap is chosen with probability 0.4, two with 0.3, three with 0.2 and four with
            // 0.1.
            double r = rnd.NextDouble();

            if (r < 0.4) { Swap(tonest, rnd); }
            else if (r < 0.7)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else if (r < 0.9)
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
            else
            {
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
                Swap(tonest, rnd);
            }
        }

        /// <summary>
        /// Swap random locations in a list.
        /// </summary>
        /// <param name="n">The list to change.</param>
        /// <param name="rnd">The random seed.</param>
        private void Swap(List<SWRect> n, Random rnd)
        {
            // The second index is redrawn up to 20 times while both rects have the same shape,
            // since swapping them would not change the placement; when the indices coincide
            // nothing is swapped.
            int p = rnd.Next(n.Count);
            int p2 = rnd.Next(n.Count);
            for (int i = 0; i < 20; i++)
            {
                if (this.RectEqual(n[p], n[p2])) { p2 = rnd.Next(n.Count); }
            }

            if (p is var pInt && p2 is var p2Int && pInt == p2Int) { return; }

            var t = n[p];
            n[p] = n[p2];
            n[p2] = t;
        }

        /// <summary>
        /// Whether rectangles are equal.
        /// </summary>
        /// <param name="r1">The first rectangle.</param>
        /// <param name="r2">The second rectangle.</param>
        /// <returns>True, if so.</returns>
        private bool RectEqual(SWRect r1, SWRect r2)
        {
            // Shapes match on equal sides within tolerance, or on transposed sides when either
            // rect may rotate. Example: 20x10 and 10x20 match only if one of them allows rotation.
            if (Calc.Equals(r1.Width, r2.Width) && Calc.Equals(r1.Height, r2.Height)) { return true; }
            else if ((r1.AllowRotate || r2.AllowRotate) && Calc.Equals(r1.Width, r2.Height) && Calc.Equals(r1.Height, r2.Width)) { return true; }
            return false;
        }

        /// <summary>
        /// Place rectangles on a sheet while using action points.
        /// </summary>
        /// <param name="rects">The list of rectangles to place.</param>
        /// <param name="sheet">The sheet region.</param>
        /// <param name="lowerbound">The maximum top boundary.</param>
        /// <param name="right_magnet">Whether to use the right magnet.</param>
        /// <returns>The height of the nested top boundary.</returns>
        private double ActionNestSheet(List<SWRect> rects, Extents2d sheet, double lowerbound, bool right_magnet)
        {
            // top starts at the sheet bottom, so a pass that places nothing reports zero used
            // height.
            double top = sheet.Bottom;

            // Two sorted lists hold every rect's area and shorter side; each rect keeps its own
            // nodes so it can remove itself when its turn comes, leaving the smallest remaining
            // values at First.
            LinkList<double> area = new LinkList<double>();
            LinkList<double> whm = new LinkList<double>();
            foreach (SWRect r in rects)
            {
                LinkListNode<double> a = area.AddLast(r.Width * r.Height);
                r.ap = a;
                a = whm.AddLast(Math.Min(r.Width, r.Height));
                r.whp = a;
            }

            area.Sort();
            whm.Sort();

            List<SWAction> actions = new List<SWAction>();
            // Placement starts from one free region covering the sheet, with the bottom edge
            // across the full width and the left edge up to lowerbound added to it.
            actions.Add(new SWAction(sheet));
            actions[0].AddBottom(sheet.Left, sheet.Right);
            actions[0].AddLeft(sheet.Bottom, lowerbound);
            if (right_magnet)
            {
                actions[0].AddRight(sheet.Bottom, lowerbound);
            }

            double ma = 0;
            double mwh = 0;
            int prev = 0;

            foreach (SWRect r in rects)
            {
                // ma and mwh become the smallest area and shorter side among the rects still to
                // place, so regions too small for all of them can be dropped; when none remain the
                // earlier values stay.
                area.Erase(r.ap);
                whm.Erase(r.whp);

                if (area.First != null) { ma = area.First.Data; }

                if (whm.First != null) { mwh = whm.First.Data; }

                // placed is reset on every pass because the same rect objects are reused across
                // passes.
                r.placed = false;
                SWCorner c = this.FindBestCorner(actions, r, ma, mwh);

                if (c != null)
                {
                    r.pos = c.pos;
                    // The corner's rotation toggles the rect relative to its current orientation,
                    // so a rect already rotated by an earlier pass turns back.
                    if (c.rot) { r.Rotated = !r.Rotated; }

                    r.placed = true;
                    // top tracks the highest placed edge, which NestSheet uses for the strip
                    // utilization.
                    if (r.pos.y + r.Height > top) { top = r.pos.y + r.Height; }

                    SplitActions(ref actions, r, ma, mwh);

                    if (actions.Count > prev) { prev = actions.Count; }
                }
            }

            return top;
        }

        /// <summary>
        /// Find the best action for a rectangle.
        /// </summary>
        /// <param name="actions">The action points to test.</param>
        /// <param name="r">The rectangle.</param>
        /// <param name="ma">The min rectangle area.</param>
        /// <param name="mwh">The min rectangle width/height.</param>
        /// <returns>The best action.</returns>
        private SWCorner FindBestCorner(List<SWAction> actions, SWRect r, double ma, double mwh)
        {
            SWCorner best = null;
            Extents2d ext = r.Extents;

            SWCorner c = null;
            SWAction a = null;
            SWAction b = null;
            // a becomes the fitting region with the lowest BottomLeft for the upright rect, and b
            // the same for the rotated rect when rotation is allowed; the 1e-06 tolerance lets
            // exact fits count.
            foreach (SWAction s in actions)
            {
                if (s.Width >= ext.Width - 1e-06 && s.Height >= ext.Height - 1e-06)
                {
                    if (a == null || s.BottomLeft.CompareTo(a.BottomLeft) < 0) { a = s; }
                }

                if (r.AllowRotate && s.Width >= ext.Height - 1e-06 && s.Height >= ext.Width - 1e-06)
                {
                    if (b == null || s.BottomLeft.CompareTo(b.BottomLeft) < 0) { b = s; }
                }
            }

            // About 5% of the time when both orientations fit, one of them is dropped at random,
            // so repeated passes try other orientations.
            if (a != null && b != null && this.rnd.NextDouble() > 0.95)  // to get diversity.
            {
                if (this.rnd.NextDouble() > 0.5) { a = null; }
                else { b = null; }
            }

            // Each chosen region offers four corner positions (0 to 3) per orientation; the
            // smallest corner by SWCorner ordering wins, and null means the rect fits nowhere.
            if (a != null)
            {
                c = a.Corner(ext, 0, false, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = a.Corner(ext, 1, false, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = a.Corner(ext, 2, false, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = a.Corner(ext, 3, false, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }
            }

            if (b != null)
            {
                c = b.Corner(ext, 0, true, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = b.Corner(ext, 1, true, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = b.Corner(ext, 2, true, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }

                c = b.Corner(ext, 3, true, ma, mwh);
                if (c != null)
                {
                    if (best == null || c.CompareTo(best) < 0) { best = c; }
                }
            }

            return best;
        }

        /// <summary>
        /// Splits actions on a rect.
        /// </summary>
        /// <param name="action">The actions to split.</param>
        /// <param name="r">The rectangle to split at.</param>
        /// <param name="minarea">The minimum rectangle area.</param>
        /// <param name="minwh">The minimum rectangle width/height.</param>
        private void SplitActions(ref List<SWAction> action, SWRect r, double minarea, double minwh)
        {
            List<SWAction> add = new List<SWAction>();
            List<SWAction> rem = new List<SWAction>();
            Extents2d ext = r.Extents;

            foreach (SWAction a in action)
            {
                // A region the placed rect does not overlap is kept only while it can still hold
                // the smallest remaining part, after UpdateIntervals adjusts its edges to the new
                // rect.
                if (!a.Overlaps(ext, 1e-06))
                {
                    if (a.Area < minarea || a.Width < minwh || a.Height < minwh) { continue; }
                    a.UpdateIntervals(ext);
                    rem.Add(a);
                    continue;
                }

                // An overlapping region is replaced by the pieces left after cutting out the rect,
                // filtered by the same size rule.
                foreach (SWAction s in a.Split(ext))
                {
                    if (s.Area < minarea || s.Width < minwh || s.Height < minwh) { continue; }
                    add.Add(s);
                }
            }

            // Both lists are sorted by area, largest first, so the containment checks below meet
            // the larger regions first.
            rem.Sort(delegate (SWAction a, SWAction b) { return b.Area.CompareTo(a.Area); });
            add.Sort(delegate (SWAction a, SWAction b) { return b.Area.CompareTo(a.Area); });

            int rc = rem.Count;

            for (int i = 0; i < add.Count; i++)
            {
                SWAction t = add[i];
                bool ins = false;
                // A new piece is dropped when a kept region contains it, and the scan stops at the
                // first kept region smaller than the piece, since a smaller one cannot contain it;
                // rc limits this check to the regions kept before the loop.
                for (int j = 0; j < rc; j++) { SWAction rj = rem[j]; if (rj.Area < t.Area) { break; } if (rj.Contains(t, 1e-06)) { ins = true; break; } }

                if (!ins)
                {
                    // A piece is also dropped when an earlier, no smaller new piece contains it,
                    // so only maximal free regions remain.
                    for (int j = i - 1; j >= 0; j--) { if (add[j].Contains(t, 1e-06)) { ins = true; break; } }
                }

                if (!ins) { rem.Add(t); }
            }

            // The caller's list is replaced, which is why the parameter is passed by ref.
            action = rem;
        }
    }
}
