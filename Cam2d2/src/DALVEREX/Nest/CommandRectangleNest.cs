/*
 * Nests the bounding rectangles of the selected parts, either onto sheets picked from the drawing
 * or onto a rectangle dragged out with two corner points, and keeps improving the layout until
 * Escape is pressed. Execute builds one RectPart per copy still to be placed, reads spacing,
 * rotation and target options from a dialog, and passes the list to SingleNest for one sheet or
 * Nest for several. Every search runs an ordered list through RectangleTestNest.Calculate, keeps
 * the order or sheet that scores better, and perturbs it with Mutate. The allowrotate field is
 * written from the dialog and read by every RectangleTestNest built afterwards.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Cam2d2;

namespace DALVEREX.Nest
{
    class CommandRectangleNest : DALVEREX.DORROTRA.IUserCommand
    {
        /// <summary>
        /// Set from the dialog in Execute before any nesting runs, and passed to each
        /// RectangleTestNest, so the preview and every search share one rotation setting.
        /// </summary>
        private bool allowrotate = true;

        /// <summary>
        /// Fills only the name and id; shortkey is left as the caller passed it.
        /// </summary>
        public void GetCommandInfo(
          out string name,
          out string unique_id,
          ref DALVEREX.DORROTRA.ShortCutEx shortkey)
        {
            name = LTF.Rectangle;
            unique_id = ad.ajm.wws();
        }

        public void Execute()
        {
            Point2d p1;
            bool demo = true;
            if (!CoreAPI.clu(ad.ajm.fnv(), true, false, true) && !demo)
            {
                CoreAPI.clu(ad.ajm.fnv());
            }
            else
            {
                Material2 m;
                Machine2 mach;
                // The command stops when no material and machine pair is returned.
                if (!CamAPI.GetMatMac(out m, out mach))
                    return;
                Drawing drw = CoreAPI.GetDrawingOrExcept();
                InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
                // Only part entities whose part is not a void part can be selected, which lets the
                // loop below cast each selection to EntityPart.
                inputSelect.Filter += e =>
                {
                    if (!(e is EntityPart))
                        return false;
                    return !(e as EntityPart).Part.Part.VoidPart;
                };
                if (inputSelect.Activate() != InputResult.OK)
                    return;
                List<RectPart> parts = new List<RectPart>();
                // Maps a part guid to how many copies already sit on sheets, so only the remainder
                // gets nested.
                var available = Cam2d2.CamAPI.CountPartsOnSheets();
                // A PartDef chosen through several selected entities is expanded only once, from
                // the first entity met.
                Set<PartDef> processed = new Set<PartDef>();

                foreach (LinkListNode<DALVEREX.DORROTRA.Entity> selectedEntite in inputSelect.SelectedEntites)
                {
                    var ep = (selectedEntite.Data as EntityPart);
                    if (!ep.Part.Part.VoidPart && !processed.Contains(ep.Part.Part))
                    {
                        // Only the extents of this region are used, so each part is nested as its
                        // axis-aligned bounding box.
                        Region2d region = new Region2d((selectedEntite.Data as EntityPart).CollisionGeometry(true, true, true, false));
                        processed.Add(ep.Part.Part);

                        // Example: quantity 10 with 4 already on sheets gives 6 RectParts; a
                        // result of zero or less adds none.
                        int quantity = ep.Part.Part.Quantity;
                        if (available.ContainsKey(ep.Part.Part.guid))
                            quantity -= available[ep.Part.Part.guid];

                        for (int i = 0; i < quantity; i++)
                            parts.Add(new RectPart(region.Extents, selectedEntite, 1, ad.ajm.dkb()));
                    }
                }
                // Ends here when all copies are already placed or the selection held only void
                // parts.
                if (parts.Count <= 0)
                    return;

                var dlg = new RectangleNestForm(m);
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                double partdist = dlg.dist;
                allowrotate = dlg.rotate;

                List<RectSheet> rectSheetList = new List<RectSheet>();
                if (dlg.sheet)
                {
                    if (demo)
                    {
                        InputSelect inputSelect2 = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
                        inputSelect2.Filter += e => e is Cam2d2.EntitySheet;
                        if (inputSelect2.Activate() != InputResult.OK)
                            return;
                        foreach (LinkListNode<DALVEREX.DORROTRA.Entity> selectedEntite in inputSelect2.SelectedEntites)
                        {
                            // The clamped sheet extents are shrunk on every side by the collar
                            // width, so parts stay out of the collar.
                            Extents2d ext = (selectedEntite.Data as EntitySheet).GetClampedExtents();
                            ext.Offset(-(selectedEntite.Data as EntitySheet).CollarWidth);
                            rectSheetList.Add(new RectSheet(ext));
                        }
                    } else
                    {
                        LinkListNode<DALVEREX.DORROTRA.Entity> ppsheets;
                        if (CoreAPI.SelectEntity(out ppsheets, LTF.SelectSheet, null, new EntityFilterDelegate[1] { se => se is Cam2d2.EntitySheet }) != InputResult.OK)
                            return;
                        Extents2d ext = (ppsheets.Data as Cam2d2.EntitySheet).GetClampedExtents();
                        ext.Offset(-(ppsheets.Data as Cam2d2.EntitySheet).CollarWidth);
                        rectSheetList.Add(new RectSheet(ext));
                    }
                }
                else
                {
                    if (CoreAPI.GetPoint(out p1, null, LTF.SpecifyCorner, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                        return;
                    Point2d p2;
                    // The preview delegate runs a full DynamicNest for each tracked cursor
                    // position and draws the count, length and box utilisation together with each
                    // placed rectangle.
                    if (CoreAPI.GetPoint(out p2, null, LTF.SpecifyCorner, s =>
                    {
                        // Each drawn part rectangle is inset by this margin so that parts placed
                        // side by side show separate outlines.
                        double margin = 1.0 * DirectDrawUtil.WorldScale;
                        s.DrawWorldRectangle(s.TrackingPoint.x, s.TrackingPoint.y, p1.x, p1.y);
                        RectSheet rectSheet = DynamicNest(parts, p1, s.TrackingPoint, partdist);
                        double length = rectSheet.Length;
                        int count = rectSheet.Count;
                        CoreAPI.TemporaryInfoText = count.ToString() + ad.ajm.dox() + parts.Count.ToString() + ad.ajm.dne() + Format.DistToString(drw, length, true, true) + ad.ajm.dne() + Format.RealToString(rectSheet.UtilBox * 100.0, 2, true) + ad.ajm.drf();
                        foreach (RectPart part in rectSheet.parts)
                        {
                            Extents2d extents2d = new Extents2d(part.part);
                            extents2d.Offset(-margin);
                            // The part's own transform is applied first and the sheet transform
                            // second, which takes the rectangle into drawing coordinates.
                            extents2d.Transform(part.mat * rectSheet.mat);
                            s.DrawWorldRectangle(extents2d.Left, extents2d.Bottom, extents2d.Right, extents2d.Top);
                        }
                    }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                        return;
                    // The preview runs leave the active flags changed, so they are reset before
                    // the real search.
                    foreach (RectPart rectPart in parts)
                        rectPart.active = true;
                    Extents2d ext = new Extents2d(p1, p2);
                    rectSheetList.Add(new RectSheet(ext));
                }
                if (rectSheetList.Count <= 0)
                    return;

                // One sheet gets the open-ended order search; several sheets go to the multi-sheet
                // search.
                if (rectSheetList.Count == 1)
                    SingleNest(parts, rectSheetList[0], partdist);
                else
                    Nest(parts, rectSheetList, partdist);

                // With the remove option, every part entity in the drawing is collected and handed
                // to CleanNestedParts together with the original selection.
                if (dlg.sheet && dlg.remove)
                {
                    List<LinkListNode<DALVEREX.DORROTRA.Entity>> cprogs = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
                    CoreAPI.TraverseEntities(ent =>
                    {
                        if (!(ent.Data is EntityPart))
                            return;
                        cprogs.Add(ent);
                    });
                    Cam2d2.PartBrowserForm.CleanNestedParts(cprogs, inputSelect.SelectedEntites);
                }
            }
        }

        /// <summary>
        /// Nests the parts once onto a sheet spanning the two points. Building the extents with
        /// Append means either corner can come first, and all active flags are reset beforehand so
        /// earlier runs do not hide parts.
        /// </summary>
        private RectSheet DynamicNest(List<RectPart> parts, Point2d p1, Point2d p2, double partdist)
        {
            foreach (RectPart part in parts)
                part.active = true;
            Extents2d extents2d = new Extents2d();
            extents2d.Append(p1);
            extents2d.Append(p2);
            RectSheet rectSheet = new RectSheet(extents2d);
            RectangleTestNest rectangleTestNest = new RectangleTestNest(allowrotate);
            List<RectPart> rectPartList = rectangleTestNest.Calculate(rectSheet, parts, partdist);
            rectSheet.parts = rectPartList;
            rectSheet.Update();
            return rectSheet;
        }

        /// <summary>
        /// Searches part orders on one sheet until Escape is pressed. Parts are first sorted by
        /// their longer side, largest first; for example, 30x10 (key 30) comes before 20x25 (key
        /// 25). Each round nests the current order, keeps it when it beats the best so far, and
        /// then rebuilds the list from the best order and mutates it. Each trial is therefore a
        /// small change of the best order, not of the last rejected one.
        /// </summary>
        private void SingleNest(List<RectPart> parts, RectSheet sheet, double partdist)
        {
            Drawing currentDrawing = CoreAPI.CurrentDrawing;
            Random rnd = new Random();
            double bestLength = 0.0;
            int bestCount = 0;
            parts.Sort((p1, p2) => Math.Max(p2.part.Width, p2.part.Height).CompareTo(Math.Max(p1.part.Width, p1.part.Height)));
            Mutate(parts, rnd);
            List<RectPart> bestOrder = new List<RectPart>(parts);
            RectangleTestNest rectangleTestNest = new RectangleTestNest(allowrotate);
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            int iteration = 0;
            int pulse = 0;
            long lastPulse = 0;
            while (!CoreAPI.IsEscapeDown())
            {
                List<RectPart> placed = rectangleTestNest.Calculate(sheet, parts, partdist);
                sheet.parts = placed;
                sheet.Update();
                // An order is accepted on the first round, when it places more parts, or when it
                // places the same number in a shorter length. Example: best 12 parts at length
                // 800; a trial with 12 at 790 is accepted, one with 11 at 500 is not.
                if (bestLength == 0.0 || sheet.Length < bestLength && sheet.Count == bestCount || sheet.Count > bestCount)
                {
                    bestOrder.Clear();
                    foreach (RectPart rectPart in parts)
                        bestOrder.Add(rectPart);
                    bestLength = sheet.Length;
                    bestCount = sheet.Count;
                    sheet.PlotSheet(CadColor.Red);
                    CoreAPI.TemporaryInfoText = bestCount.ToString() + ad.ajm.dox() + parts.Count.ToString() + ad.ajm.dne() + Format.DistToString(currentDrawing, bestLength, true, true) + ad.ajm.dne() + Format.RealToString(sheet.UtilBox * 100.0, 2, true) + ad.ajm.drf();
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }
                // The progress value cycles from 0.00 to 1.00 in steps of 0.01, one step every 300
                // ms, to show that the search is still running, not how far it has got.
                if (stopwatch.ElapsedMilliseconds - lastPulse > 300L)
                {
                    lastPulse = stopwatch.ElapsedMilliseconds;
                    CoreAPI.SetProgress((double)pulse / 100.0);
                    ++pulse;
                    if (pulse > 100)
                        pulse = 0;
                }
                ++iteration;
                parts.Clear();
                foreach (RectPart rectPart in bestOrder)
                {
                    // Flags are reset before the next Calculate so that every part in the best
                    // order can be placed again.
                    rectPart.active = true;
                    parts.Add(rectPart);
                }
                Mutate(parts, rnd);
            }
        }

        /// <summary>
        /// Fills the sheets in order from one shared parts list, and each Calculate sees the active
        /// flags left by the calls before it. Sheets that get no parts become spares. With one
        /// filled sheet the single-sheet search takes over. Otherwise the first filled sheet after
        /// sorting becomes the last sheet: its parts and any still-active parts form a pool that
        /// Improve tries to move onto the other sheets.
        /// </summary>
        private void Nest(List<RectPart> parts, List<RectSheet> sheets, double partdist)
        {
            Drawing currentDrawing = CoreAPI.CurrentDrawing;
            Random rnd = new Random();
            parts.Sort((p1, p2) => Math.Max(p2.part.Width, p2.part.Height).CompareTo(Math.Max(p1.part.Width, p1.part.Height)));
            Mutate(parts, rnd);
            RectangleTestNest rectangleTestNest = new RectangleTestNest(allowrotate);
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            List<RectSheet> filled = new List<RectSheet>();
            List<RectSheet> spares = new List<RectSheet>();
            Set<LinkListNode<DALVEREX.DORROTRA.Entity>> set = new Set<LinkListNode<DALVEREX.DORROTRA.Entity>>();
            for (int index = 0; index < sheets.Count; ++index)
            {
                if (CoreAPI.IsEscapeDown())
                    return;
                List<RectPart> rectPartList = rectangleTestNest.Calculate(sheets[index], parts, partdist);
                foreach (RectPart rectPart in rectPartList)
                    set.Add(rectPart.ent);
                sheets[index].parts = rectPartList;
                sheets[index].Update();
                if (rectPartList.Count > 0)
                    filled.Add(sheets[index]);
                else
                    spares.Add(sheets[index]);
            }

            if (filled.Count <= 0)
                return;
            if (filled.Count == 1)
            {
                SingleNest(parts, filled[0], partdist);
            }
            else
            {
                // Average time per filled sheet for the first pass; Improve multiplies it by 40 to
                // get its time limit per attempt.
                double msPerSheet = stopwatch.Elapsed.TotalMilliseconds / (double)filled.Count;
                // Ordering comes from RectSheet's own comparison; whichever sheet ends up at index
                // 0 is the one chosen to be emptied.
                filled.Sort();
                for (int index = 0; index < filled.Count; ++index)
                    filled[index].PlotSheet(CadColor.Red);
                // The pool joins the parts on the last sheet with the parts no sheet took, which
                // the code marks by active still being true.
                List<RectPart> pool = new List<RectPart>();
                foreach (RectPart part in filled[0].parts)
                    pool.Add(part);
                foreach (RectPart rectPart in parts)
                {
                    if (rectPart.active)
                        pool.Add(rectPart);
                }
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                RectSheet last = filled[0];
                filled.RemoveAt(0);
                // The solution holds copies of the remaining sheets, so the info text and the
                // final plot show a snapshot and not the sheets Improve changes.
                List<RectSheet> solution = new List<RectSheet>();
                foreach (RectSheet sheet in filled)
                    solution.Add(new RectSheet(sheet));
                Improve(solution, filled, pool, ref last, rnd, msPerSheet, partdist, spares);
                foreach (RectSheet rectSheet in solution)
                    rectSheet.PlotSheet(CadColor.Red);
                CoreAPI.SetProgress(0.0);
                // The sheet count adds one for the last sheet, which is kept outside the solution
                // list.
                CoreAPI.TemporaryInfoText = LTF.Sheets + ad.ajm.dki() + (solution.Count + 1).ToString() + ad.ajm.dne() + LTF.Util + ad.ajm.dki() + Format.RealToString(AverageUtil(solution) * 100.0, 2, true) + ad.ajm.dqk() + LTF.Last + ad.ajm.dki() + last.Count.ToString() + ad.ajm.dox() + pool.Count.ToString() + ad.ajm.dne() + LTF.Util + ad.ajm.dki() + Format.RealToString(last.UtilBox * 100.0, 2, true) + ad.ajm.drf();
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Loops until Escape. Each pass offers the pool to every sheet from last to first through
        /// ImproveSheet. If no sheet took any part, it re-nests the pool on the last sheet, and it
        /// repeats until some sheet improves. When the pool empties, the last sheet becomes a spare
        /// and the first sheet after sorting takes its place, with its parts as the new pool. Blue
        /// and yellow outlines added to the drawing are tracked in entityList and erased on exit.
        /// </summary>
        private void Improve(List<RectSheet> solution, List<RectSheet> sheets, List<RectPart> pool, ref RectSheet last, Random rnd, double ms, double partdist, List<RectSheet> sheetpool)
        {
            CoreAPI.TemporaryInfoText = LTF.Sheets + ad.ajm.dki() + (solution.Count + 1).ToString() + ad.ajm.dne() + LTF.Util + ad.ajm.dki() + Format.RealToString(AverageUtil(solution) * 100.0, 2, true) + ad.ajm.dqk() + LTF.Last + ad.ajm.dki() + pool.Count.ToString();
            // Example: a first pass of 600 ms over 3 filled sheets gives 200 ms each, so every
            // ImproveSheet or SingleNest2 attempt may run up to 8000 ms.
            double limit = ms * 40.0;
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            int pulse = 1;
            List<LinkListNode<DALVEREX.DORROTRA.Entity>> entityList = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
            entityList.Add(CadAPI.AddPoly(last.Poly(), CadColor.Blue));
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            while (true)
            {
                bool improved;
                do
                {
                    improved = false;
                    if (CoreAPI.IsEscapeDown())
                    {
                        CoreAPI.CurrentDrawing.EraseEntities(entityList);
                        return;
                    }
                    for (int index = sheets.Count - 1; index >= 0; --index)
                    {
                        CoreAPI.SetProgress((double)pulse * 0.01);
                        // Modulo 101 keeps the pulse in 0..100, so the progress value stays
                        // between 0.00 and 1.00.
                        pulse = (pulse + 1) % 101;
                        if (CoreAPI.IsEscapeDown())
                        {
                            CoreAPI.CurrentDrawing.EraseEntities(entityList);
                            return;
                        }
                        if (ImproveSheet(sheets[index], pool, limit, rnd, partdist))
                        {
                            improved = true;
                            sheets[index].PlotSheet(CadColor.Yellow);
                            entityList.Add(CadAPI.AddPoly(sheets[index].Poly(), CadColor.Yellow));
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        }
                        if (pool.Count <= 0)
                            break;
                    }
                    // A pool of two or fewer parts is not re-nested on the last sheet here.
                    if (!improved && pool.Count > 2 && SingleNest2(pool, last, partdist, limit, rnd))
                    {
                        last.PlotSheet(CadColor.Yellow);
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                }
                while (!improved);
                sheets.Sort();
                // With the pool empty, the last sheet no longer holds anything that still needs
                // moving, so it is cleared and kept as the first spare.
                if (pool.Count <= 0)
                {
                    foreach (RectPart part in sheets[0].parts)
                    {
                        part.active = true;
                        pool.Add(part);
                    }
                    last.Clear();
                    last.PlotSheet(CadColor.Yellow);
                    sheetpool.Insert(0, last);
                    last = sheets[0];
                    sheets.RemoveAt(0);
                }
                else
                {
                    last.Clear();
                    SingleNest2(pool, last, partdist, limit, rnd);
                    last.PlotSheet(CadColor.Yellow);
                }
                // When the last sheet holds fewer parts than the pool and a spare exists, the last
                // sheet is first refilled from the pool. Any leftovers go onto the first spare,
                // which becomes the new last sheet, while the old last sheet joins the front of
                // the sheet list.
                if (last.Count < pool.Count && sheetpool.Count > 0)
                {
                    last.Clear();
                    ImproveSheet(last, pool, limit, rnd, partdist);
                    if (pool.Count > 0)
                    {
                        sheetpool[0].Clear();
                        SingleNest2(pool, sheetpool[0], partdist, limit, rnd);
                        sheets.Insert(0, last);
                        sheets[0].PlotSheet(CadColor.Yellow);
                        last = sheetpool[0];
                        sheetpool.RemoveAt(0);
                    }
                    else
                        pool = new List<RectPart>(last.parts);
                    last.PlotSheet(CadColor.Yellow);
                }
                // The snapshot is refreshed only after a full round, so the info text counts
                // sheets as they stood at its end.
                solution.Clear();
                foreach (RectSheet sheet in sheets)
                    solution.Add(new RectSheet(sheet));
                CoreAPI.CurrentDrawing.EraseEntities(entityList);
                entityList.Clear();
                entityList.Add(CadAPI.AddPoly(last.Poly(), CadColor.Blue));
                CoreAPI.TemporaryInfoText = LTF.Sheets + ad.ajm.dki() + (solution.Count + 1).ToString() + ad.ajm.dne() + LTF.Util + ad.ajm.dki() + Format.RealToString(AverageUtil(solution) * 100.0, 2, true) + ad.ajm.dqk() + LTF.Last + ad.ajm.dki() + last.Count.ToString() + ad.ajm.dox() + pool.Count.ToString();
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Tries, within lim milliseconds, to beat the sheet's current count or length by mutating
        /// the given order. It returns true on the first better result, which it writes into the
        /// sheet. It returns false when a run places nothing or the time runs out. A cleared sheet
        /// reports length 0, so its first non-empty result is accepted.
        /// </summary>
        private bool SingleNest2(List<RectPart> parts, RectSheet sheet, double partdist, double lim, Random rnd)
        {
            double bestLength = sheet.Length;
            int bestCount = sheet.Count;
            List<RectPart> startOrder = new List<RectPart>(parts);
            RectangleTestNest test = new RectangleTestNest(allowrotate);
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            while (stopwatch.ElapsedMilliseconds < lim)
            {
                List<RectPart> placed = test.Calculate(sheet, parts, partdist);
                if (placed.Count <= 0) return false;
                RectSheet rectSheet = new RectSheet(sheet.sheet);
                rectSheet.parts = placed;
                rectSheet.Update();
                if (bestLength == 0.0 || rectSheet.Length < bestLength && rectSheet.Count == bestCount || rectSheet.Count > bestCount)
                {
                    // The active flags of all parts in the list are set back to true before
                    // returning.
                    foreach (RectPart rectPart in parts)
                        rectPart.active = true;
                    bestLength = rectSheet.Length;
                    bestCount = rectSheet.Count;
                    sheet.parts = rectSheet.parts;
                    sheet.Update();
                    return true;
                }
                // Each retry starts again from the starting order, so every trial is one to three
                // swaps away from it and not a chain of changes.
                parts.Clear();
                foreach (RectPart rectPart in startOrder)
                {
                    rectPart.active = true;
                    parts.Add(rectPart);
                }
                Mutate(parts, rnd);
            }
            return false;
        }

        /// <summary>
        /// Tries to raise the sheet's utilisation by nesting its parts and the pool together,
        /// working on copies so that the sheet and the pool stay unchanged until an improvement is
        /// found. On success the sheet takes the placed copies and the pool is refilled with the
        /// copies still active, which are the ones left unplaced.
        /// </summary>
        private bool ImproveSheet(
          RectSheet sheet,
          List<RectPart> pool,
          double lim,
          Random rnd,
          double partdist)
        {
            List<RectPart> trial = new List<RectPart>();
            foreach (RectPart part in sheet.parts)
                trial.Add(new RectPart(part));
            foreach (RectPart rectPart in pool)
                trial.Add(new RectPart(rectPart));
            List<RectPart> startOrder = new List<RectPart>(trial);
            RectangleTestNest test = new RectangleTestNest(allowrotate);
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            while (stopwatch.ElapsedMilliseconds < lim)
            {
                List<RectPart> placed = test.Calculate(sheet, trial, partdist);
                double area = 0.0;
                foreach (RectPart placedPart in placed)
                    area += placedPart.area;
                // Needs a gain above 1E-09 to count. Example: sheet area 1000 at utilisation 0.60;
                // placed area 650 gives 0.65, which is accepted.
                if (area / sheet.sheet.Area > sheet.UtilSheet + 1E-09)
                {
                    sheet.parts = placed;
                    sheet.Update();
                    pool.Clear();
                    foreach (RectPart trialPart in trial)
                    {
                        if (trialPart.active)
                            pool.Add(trialPart);
                    }
                    return true;
                }
                // Resets to the starting order with all flags active before the next mutation, the
                // same way SingleNest2 retries.
                trial.Clear();
                foreach (RectPart rectPart in startOrder)
                {
                    rectPart.active = true;
                    trial.Add(rectPart);
                }
                Mutate(trial, rnd);
            }
            return false;
        }

        /// <summary>
        /// Plain mean of sheet utilisation, and 0 for an empty list; for example, 0.8 and 0.6 give
        /// 0.7.
        /// </summary>
        private double AverageUtil(List<RectSheet> sheets)
        {
            if (sheets.Count <= 0)
                return 0.0;
            double sum = 0.0;
            foreach (RectSheet sheet in sheets)
                sum += sheet.UtilSheet;
            return sum / (double)sheets.Count;
        }

        /// <summary>
        /// Makes one swap with probability 0.5, two with 0.3 and three with 0.2. A list of fewer
        /// than two entries is left as it is, because Swap needs two different entries.
        /// </summary>
        private void Mutate(List<RectPart> tonest, Random rnd)
        {
            if (tonest.Count <= 1)
                return;
            double roll = rnd.NextDouble();
            if (roll < 0.5)
            {
                Swap(tonest, rnd);
            }
            else
            {
                if (roll < 0.8)
                {
                    Swap(tonest, rnd);
                    Swap(tonest, rnd);
                }
                else
                {
                    Swap(tonest, rnd);
                    Swap(tonest, rnd);
                    Swap(tonest, rnd);
                }
            }
        }

        private void Swap(List<RectPart> tonest, Random rnd)
        {
            int index1 = rnd.Next(tonest.Count);
            int index2;
            // Keeps drawing the second index until its entry differs from the first, so each call
            // exchanges two different parts.
            for (index2 = rnd.Next(tonest.Count); tonest[index2] == tonest[index1]; index2 = rnd.Next(tonest.Count)) ;
            RectPart rectPart = tonest[index1];
            tonest[index1] = tonest[index2];
            tonest[index2] = rectPart;
        }
    }
}
