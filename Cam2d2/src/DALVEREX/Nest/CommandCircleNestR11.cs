/*
 * Packs the selected non-void parts, each reduced to a circle around its collision geometry, onto
 * chosen sheets or onto a rectangle dragged by the user. Execute fills a CircleNestForm and then
 * loops a non-modal dialog, acting on frm.Action to add parts, to nest into a corner rectangle, or
 * to nest onto picked sheets. Layouts come from a greedy placer: Nest passes each circle in
 * sequence order to NestCircle, which keeps a list of candidate centres per radius, and
 * AddPositions rebuilds those lists from tangencies with the sheet edges and with circles already
 * placed. Search repeatedly reorders the sequence (Mutate), re-nests, and keeps a layout only when
 * its sheet is BetterThan the best so far; SingleSheetNest and Improve run until Escape is held.
 * The rnd generator, the improving list read by the redraw handler, the static msw stopwatch and
 * the improvements counter are shared across these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Nest;
using System.Diagnostics;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Windows.Forms;
using Cam2d2;

namespace DALVEREX.Nest
{
    /// <summary>
    /// Host command; GetCommandInfo supplies its name and id, and Execute runs the whole
    /// interactive nest.
    /// </summary>
    class CommandCircleNestR11 : IUserCommand
    {
        /// <summary>
        /// Reseeded at the start of each Execute; it drives the mutation choices and the random
        /// flags passed to Nest.
        /// </summary>
        Random rnd = new Random();
        /// <summary>
        /// Sheet extents highlighted while Improve runs: entry 0 is the sheet being refilled from
        /// the pool, and later entries are sheets improved in the current pass.
        /// </summary>
        List<Extents2d> improving = new List<Extents2d>();

        #region IUserCommand Members

        /// <summary>
        /// Only name and unique_id are set; shortkey is passed through unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Circle;
            unique_id = "COMMAND_ID_PLACEHOLDER";
        }

        /// <summary>
        /// Validates the context, takes the part selection, then loops the dialog until the user
        /// closes it or a nest finishes; any cancelled sub-step returns to the dialog.
        /// </summary>
        public void Execute()
        {
            rnd = new Random();

            bool cdistest = true;
            if (!CoreAPI.CheckLicense(DD_MODE.FIGURE_NEST, true, false, true) && !cdistest)
            {
                CoreAPI.CheckLicense(DD_MODE.FIGURE_NEST);
                return;
            }

            // Check for suitable material being open.
            Material2 mat;
            Machine2 mac;
            // Without a usable material and machine nothing can be nested, so the command ends.
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            CoreAPI.GetDrawingOrExcept();

            InputSelect sel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);

            // Allow selection of only parts that are not void parts.
            sel.Filter += delegate(Entity e)
            {
                // Only EntityPart objects are accepted, and void parts are excluded because they
                // are not nested.
                if (!(e is EntityPart))
                    return false;

                if ((e as EntityPart).Part.Part.VoidPart)
                    return false;

                return true;
            };

            if (sel.Activate() != InputResult.OK)
                return;

            bool multiplepunchcheck = false;

            // Any selected part that carries more than one tool makes the command show a message
            // and stop before the dialog opens.
            foreach (LinkListNode<Entity> eln in sel.SelectedEntites)
            {
                if ((eln.Data is EntityPart) && (eln.Data as EntityPart).Tools.Count > 1)
                {
                    multiplepunchcheck = true;
                }
            }

            if (multiplepunchcheck)
            {
                MessageBox.Show("MULTIPLE_TOOLS_MESSAGE_PLACEHOLDER");
                return;
            }

            // Counts per part guid of copies already on sheets; AddPart subtracts these from each
            // part's required quantity.
            Dictionary<Guid, int> pcnt = CamAPI.CountPartsOnSheets();

            using (CircleNestForm frm = new CircleNestForm())
            {

                // Add seleced parts into the dialog.
                foreach (LinkListNode<Entity> eln in sel.SelectedEntites)
                {
                    AddPart(pcnt, frm, eln);
                }

                // Each OK from the dialog handles one action; continue shows the dialog again, and
                // break ends the command.
                InputNonModalDialog dlg = new InputNonModalDialog(frm);
                while (dlg.Activate() == InputResult.OK)
                {
                    // If the user clicked close, bail out.
                    if (frm.Action < 0)
                        break;

                    if (frm.Action == 1)
                    {
                        // Add more parts
                        sel = new InputSelect(LTF.SelectParts,null,InputSelectStyle.Reselect);

                        // This reselection accepts every EntityPart, void or not; AddPart drops
                        // void parts itself.
                        sel.Filter += delegate(Entity e)
                        {
                            return e is EntityPart;
                        };

                        if (sel.Activate() == InputResult.OK)
                        {
                            // Add seleced parts into the dialog.
                            foreach (LinkListNode<Entity> eln in sel.SelectedEntites)
                            {
                                AddPart(pcnt, frm, eln);
                            }

                            // Update the form.
                            frm.UpdatePartList();
                        }
                    }
                    else if (frm.Action == 2)
                    {
                        // Attempt to nest in sheet corner.
                        if (!SelectCornerNest(frm.parts, frm.partdist, frm.corner, frm.direction))
                            continue;

                        // We're done so get out.
                        break;
                    }
                    else if (frm.Action == 3)
                    {
                        // Get the sheets the parts should be nested on.
                        List<SWCircleSheet> sheets = new List<SWCircleSheet>();

                        // multiselect takes the value of cdistest, which picks between picking
                        // several sheets and picking one.
                        bool multiselect = cdistest;
                        if (multiselect)
                        {
                            InputSelect sheetsel = new InputSelect(LTF.SelectSheets, null, InputSelectStyle.UseExisting);
                            sheetsel.EnableSinglePick = true;
                            sheetsel.Filter += delegate(Entity e)
                                {
                                    return e is EntitySheet;
                                };

                            // Cancelling the sheet pick returns to the dialog without nesting.
                            if (sheetsel.Activate() != InputResult.OK)
                                continue;

                            foreach (LinkListNode<Entity> eln in sheetsel.SelectedEntites)
                            {
                                // The clamped sheet extents are shrunk by the collar width, so
                                // circles are kept out of the collar band; the corner and
                                // direction come from the form.
                                Extents2d sheet = (eln.Data as EntitySheet).GetClampedExtents();
                                sheet.Offset(-(eln.Data as EntitySheet).CollarWidth);
                                sheets.Add(new SWCircleSheet(sheet.BottomLeft, sheet.TopRight,
                                    frm.partdist, frm.corner, frm.direction));
                            }
                        }
                        else
                        {
                            LinkListNode<Entity> eln;
                            if (CoreAPI.SelectEntity(out eln, LTF.SelectSheet, null, delegate(Entity se)
                                {
                                    return se is EntitySheet;
                                }) != InputResult.OK)
                                continue;

                            Extents2d sheet = (eln.Data as EntitySheet).GetClampedExtents();
                            sheet.Offset(-(eln.Data as EntitySheet).CollarWidth);
                            sheets.Add(new SWCircleSheet(sheet.BottomLeft, sheet.TopRight,
                                frm.partdist, frm.corner, frm.direction));
                        }

                        // An empty sheet list leaves the loop running so the dialog shows again.
                        if (sheets.Count > 0)
                        {
                            // A single sheet gets the single-sheet search; several sheets go
                            // through the distribute-then-improve path.
                            if (sheets.Count == 1)
                                SingleNest(frm.parts, sheets[0], frm.partdist);
                            else
                                MultiNest(frm.parts, sheets, frm.partdist);

                            // All part entities in the drawing are gathered and passed with
                            // sel.SelectedEntites, which is whichever selection ran last (the
                            // first pick or the latest "add more" pick).
                            if (frm.removeparts)
                            {
                                List<LinkListNode<Entity>> cprogs = new List<LinkListNode<Entity>>();
                                CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
                                {
                                    if (ent.Data is EntityPart)
                                        cprogs.Add(ent);
                                });
                                PartBrowserForm.CleanNestedParts(cprogs,sel.SelectedEntites);
                            }

                            // We're done so get out.
                            break;
                        }
                    }
                }
            }
            // Returns keyboard focus to the main window once the dialog is disposed.
            Program.MainForm.Focus();
        }

        /// <summary>
        /// Reduces one part to a circle and hands it to the form with its remaining quantity.
        /// </summary>
        void AddPart(Dictionary<Guid, int> pcnt, CircleNestForm frm, LinkListNode<Entity> e)
        {
            EntityPart ep = e.Data as EntityPart;
            if (!ep.Part.Part.VoidPart)
            {
                // The collision geometry becomes a region; its loops decide how the circle is
                // built.
                Region2d reg = new Region2d((e.Data as EntityPart).CollisionGeometry(true, true, true, false));
                Circle2d circ = null;

                // A region of one loop that passes IsCircular at 0.999 is taken as a circle
                // centred on its extents with half the extents width as radius.
                if ((reg.Count == 1) && reg[0].IsCircular(0.999))
                {
                    circ = new Circle2d(reg[0].Extents.Center, reg[0].Extents.Width * 0.5);
                }
                else
                {
                    // Other shapes are flattened to points at a 0.0001 absolute tolerance, and
                    // BoundingCircle.Calculate gives a circle over all their vertices.
                    List<Point2d> regpts = new List<Point2d>();
                    foreach (Poly2d pl in reg)
                    {
                        Poly2d fpl = pl.Flatten(0.0001, FlattenMode.Absolute);
                        for (int i = 0; i < fpl.NodeCount; ++i)
                        {
                            regpts.Add(new Point2d(fpl[i]));
                        }
                    }
                    circ = BoundingCircle.Calculate(regpts);
                }

                // Remaining quantity is the part quantity minus the copies already on sheets; e.g.
                // quantity 10 with 3 counted in pcnt gives 7.
                int cntleft = ep.Part.Part.Quantity;
                if (pcnt.ContainsKey(ep.Part.Part.guid))
                {
                    cntleft -= pcnt[ep.Part.Part.guid];
                }

                frm.AddPart(e, circ, cntleft);
            }
        }

        /// <summary>
        /// Expands each form entry into qty circles and nests them across several sheets.
        /// </summary>
        void MultiNest(List<R11Rect> parts, List<SWCircleSheet> sheets, double partdist)
        {
            // Convert the parts into circles for nesting.
            List<MyCircle> circles = new List<MyCircle>();
            int pid = 0;
            foreach (R11Rect rt in parts)
            {
                for (int i = 0; i < rt.qty; ++i)
                {
                    // Half the part distance is added to every radius, so two touching circles
                    // leave exactly partdist between the real parts; e.g. radius 10 with partdist
                    // 2 gives 11, and centres at least 22 apart. pid numbers the entries in order
                    // and becomes the id that InitialMultiNest compares.
                    circles.Add(new MyCircle(rt.c.Center.x, rt.c.Center.y, rt.c.Radius + partdist * 0.5, pid,rt.area,rt.n));
                }
                ++pid;
            }

            MultiNestSheets(sheets, circles);
        }

        /// <summary>
        /// Fills the sheets in order with InitialMultiNest, then either runs the single-sheet
        /// search or the multi-sheet improvement loop.
        /// </summary>
        void MultiNestSheets(List<SWCircleSheet> sheets, List<MyCircle> circles)
        {
            // Restarts the shared stopwatch whose elapsed time UpdateBest and Improve display.
            msw.Restart();

            // Largest area first, so each sheet is offered its biggest parts before smaller ones.
            circles.Sort(delegate(MyCircle a, MyCircle b)
            {
                return b.Area.CompareTo(a.Area);
            });

            // A copy of the full sorted list, kept for the case where only one sheet ends up
            // holding parts.
            List<MyCircle> pool = new List<MyCircle>(circles);

            List<SWCircleSheet> active = new List<SWCircleSheet>();
            List<SWCircleSheet> surplus = new List<SWCircleSheet>();

            // Distribute parts into the available sheets.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Each sheet takes what the previous sheets left over; once nothing is left, or a
            // sheet gets nothing, that sheet goes to surplus.
            for (int i = 0; i < sheets.Count; ++i)
            {
                SWCircleSheet sheet = sheets[i];
                if (circles.Count <= 0)
                {
                    surplus.Add(sheet);
                    continue;
                }

                circles = InitialMultiNest(circles, ref sheet);

                if (sheet.Count > 0)
                    active.Add(sheet);
                else
                    surplus.Add(sheet);
            }

            double avgutil = 0;

            // Average milliseconds that the first fill spent per used sheet, raised to at least 5;
            // Improve allows five times this per sheet attempt.
            double avgtime = (double)sw.ElapsedMilliseconds / (double)active.Count;

            if (avgtime < 5)
                avgtime = 5;


            // If no parts could be nested then return.
            if (active.Count <= 0)
                return;

            // With one used sheet the multi-sheet loop has nothing to balance, so that sheet gets
            // the single-sheet search with every circle.
            if (active.Count == 1)
            {
                SingleSheetNest(active[0], pool);
                return;
            }

            // Iterate over each of the sheets not containing parts.
            int lastidx = active.Count - 1;
            active.AddRange(surplus);

            // Starting from avgutil 0 means the first layout with any utilisation is reported and
            // plotted.
            improvements = 0;
            UpdateBest(ref avgutil, active, circles, lastidx);

            Improve(active, circles, avgtime, lastidx, avgutil);

            CoreAPI.SetProgress(0, "");
        }

        static int improvements = 0;

        /// <summary>
        /// Scores the current multi-sheet layout and, when it beats avgutil (or Control is held),
        /// stores the score, updates the status text and plots every sheet.
        /// </summary>
        void UpdateBest(ref double avgutil, List<SWCircleSheet> active, List<MyCircle> pool, int lastidx)
        {
            double util = 0;
            int empty = 0;
            int a = 0;
            int c = 0;
            // Scoring stops at the first empty sheet. The last used sheet counts by BBOxUtil and
            // the others by SheetUtil; e.g. 0.8 and 0.7 plus 0.6 for the last gives util 0.7 over
            // c = 3.
            for (int i = 0; i < active.Count; ++i)
            {
                if (active[i].Count <= 0)
                    break;

                ++c;

                util += (i==lastidx)?active[i].BBOxUtil:active[i].SheetUtil;
                empty += active[i].Count;
                a += active[i].Count;
            }
            util /= (double)c;

            // empty ends up as the parts on sheets plus those still in the pool, shown as the
            // total after the nested count a.
            empty += pool.Count;

            if ((util > avgutil) || CoreAPI.IsControlDown())
            {
                ++improvements;

                // Save the new best.
                avgutil = util;

                // Elapsed time since MultiNestSheets started, formatted as hours, minutes and
                // seconds.
                TimeSpan ts = msw.Elapsed;
                string time = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                CoreAPI.TemporaryInfoText = "Nest " + improvements.ToString() + ": " + LTF.Sheets + ": " + c.ToString() + " " + LTF.Parts + ": " + a.ToString() + " / " + empty.ToString() + " " + LTF.Util + ": " + Format.RealToString(avgutil * 100.0, 2, true) + " Time: "+ time;

                // Plot the new best.
                foreach (SWCircleSheet sheet in active)
                {
                    sheet.Plot(CadColor.Red);
                }

                CoreAPI.Redraw();
            }
        }

        /// <summary>
        /// Endless refinement of a multi-sheet layout: each pass empties the last used sheet into
        /// the pool and lets every sheet try to take pool parts, until Escape is held.
        /// </summary>
        private void Improve(List<SWCircleSheet> active, List<MyCircle> pool, double avgtime, int lastidx, double avgutil)
        {
            // Adds the highlight drawing for the duration of the loop; removing it at the end with
            // a new delegate of the same target and method works because delegates compare by
            // target and method.
            SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);

            // Time to spend optimising the parts in the sheet.
            double timelim = avgtime * 5.0;

            int progress = 1;

            // Carry on looping until the user breaks out.
            while (true)
            {
                improving.Clear();
                // Marks the sheet being emptied so the redraw handler highlights it.
                improving.Add(active[lastidx].OriginalSheet);
                CoreAPI.Redraw();
                // Move the parts from the last sheet into the pool to allow it to be optimised.
                pool.AddRange(active[lastidx].parts);
                // The last sheet's parts move to the pool, so they must find room on earlier
                // sheets or on that sheet again.
                active[lastidx].Clear();

                // Mutate the pool parts.
                pool = Mutate(pool);

                // Iterate over each of the sheets with parts in.
                for (int i = 0; i < active.Count; ++i)
                {
                    if (CoreAPI.IsEscapeDown())
                        break;

                    // Sheets before lastidx stop at their first improvement and may use the
                    // second-position rule; the last and surplus sheets use the whole time limit
                    // with that rule off. ImproveSheet replaces the pool contents with whatever
                    // did not fit.
                    if (ImproveSheet(active[i], pool, timelim, (i < lastidx),(i< lastidx)))
                    {
                        if (i != lastidx)
                            improving.Add(active[i].OriginalSheet);

                        CoreAPI.Redraw();
                    }
                    Application.DoEvents();
                }

                if (CoreAPI.IsEscapeDown())
                    break;

                TimeSpan ts = msw.Elapsed;
                CoreAPI.SetProgress(0, LTF.Working + ": " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00"));

                progress = (progress + 1) % 101;

                // Look for the last sheet with parts on it.
                for (int i = 0; i < active.Count; ++i)
                {
                    if (active[i].Count <= 0)
                        break;

                    lastidx = i;
                }

                UpdateBest(ref avgutil, active, pool, lastidx);
            }

            SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
        }

        /// <summary>
        /// Shared by MultiNestSheets, UpdateBest and Improve for the elapsed-time display.
        /// </summary>
        static Stopwatch msw = new Stopwatch();

        /// <summary>
        /// Draws the improving extents as translucent fills with opaque outlines, the first entry
        /// in one colour and the rest in another.
        /// </summary>
        void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            if (improving.Count <= 0)
                return;

            Painter p = e.painter;
            p.Color = 0x0000ff;
            p.Opacity = 0.2;
            p.FillRectangleT(improving[0].Left, improving[0].Bottom, improving[0].Right, improving[0].Top);
            p.Opacity = 1;
            p.DrawRectangleT(improving[0].Left, improving[0].Bottom, improving[0].Right, improving[0].Top);
            p.Color = 0xffff00;
            for (int i = 1; i < improving.Count; ++i)
            {
                p.Opacity = 0.2;
                p.FillRectangleT(improving[i].Left, improving[i].Bottom, improving[i].Right, improving[i].Top);
                p.Opacity = 1;
                p.DrawRectangleT(improving[i].Left, improving[i].Bottom, improving[i].Right, improving[i].Top);
            }
        }

        /// <summary>
        /// Tries random reorderings of this sheet's parts plus the pool. Whenever a trial layout is
        /// BetterThan the current one, the sheet takes its parts and the pool becomes the trial's
        /// leftovers.
        /// </summary>
        private bool ImproveSheet(SWCircleSheet sheet, List<MyCircle> parts, double lim, bool haltonimprove, bool secondrule = true)
        {
            // Get the current list of parts from the sheet and redistribute into the sheets.
            List<MyCircle> opts = new List<MyCircle>();

            // New MyCircle objects are built from the sheet parts first and then from the pool
            // parts, so trials do not move the originals.
            if (sheet.parts != null)
            {
                foreach (MyCircle mc in sheet.parts)
                {
                    opts.Add(new MyCircle(mc));
                }
            }

            if (parts != null)
            {
                // Add the parts from the pool to give them a chance to get nested.
                foreach (MyCircle mc in parts)
                {
                    opts.Add(new MyCircle(mc));
                }
            }

            // Nothing to place means no change is possible.
            if (opts.Count <= 0)
                return false;


            Stopwatch sw = new Stopwatch();
            sw.Start();
            bool improved = false;
            // Each round mutates the previous round's order rather than the best order, so the
            // sequence drifts further with every round.
            do
            {
                // Mutate the parts.
                opts = Mutate(opts);

                // Iterate over each sheet and repeatedly nest the parts with some mutation to see if it will improve.
                SWCircleSheet bestsheet = null;

                // A fresh copy of the sheet for each trial keeps the current layout unchanged
                // until a trial beats it.
                bestsheet = new SWCircleSheet(sheet);

                // Nest the shifted circles into the sheets to see if they improve on the previous approach.
                List<MyCircle> opseqres = Nest(opts, bestsheet, rnd.NextDouble() < 0.7, secondrule ? (rnd.NextDouble() < 0.7) : false);

                if (bestsheet.BetterThan(sheet))
                {
                    // The pool list is changed in place, so the caller's pool changes with it.
                    parts.Clear();
                    if ((opseqres != null))
                    {
                        if (opseqres.Count > 0)
                            parts.AddRange(opseqres);
                    }
                    sheet.CopyParts(bestsheet);
                    improved = true;
                }

            } while ((lim > 0) && (sw.ElapsedMilliseconds <= lim) && (!CoreAPI.IsEscapeDown()) && (!(haltonimprove & improved)));
            return improved;
        }

        /// <summary>
        /// Fills sheet s from the front of circles and returns the circles left over. The callers
        /// pass a non-empty list sorted by area.
        /// </summary>
        List<MyCircle> InitialMultiNest(List<MyCircle> circles, ref SWCircleSheet s)
        {
            // Count how many circles in the pile.
            int cntcircs = 1;
            // Counts the leading run of circles sharing the first circle's id, i.e. how many
            // copies of the first part type are queued.
            for (int i = 1; i < circles.Count; ++i)
            {
                if (circles[i].id != circles[0].id)
                    break;

                ++cntcircs;
            }

            // Regular packing positions for the first radius within the sheet size; they are
            // shifted by the sheet's bottom-left corner when used.
            List<Point2d> circs = CircleNest.Calculate(s.sheet.Width, s.sheet.Height, circles[0].Radius, -1, true);

            SWCircleSheet ohbs = new SWCircleSheet(s);

            List<MyCircle> remaining = new List<MyCircle>(circles);

            // This case tries to fit all the parts of type 1 into the sheet, and if they fit the
            // rest are nested later.  If they do not fit then a full nest is run.
            {
                // Nest the shifted circles into the sheets to see if they improve on the previous approach.
                if (circs.Count <= cntcircs)
                {
                    for (int i = 0; i < circs.Count; ++i)
                    {
                        remaining[i].Center = new Point2d(circs[i].x + ohbs.sheet.Left, circs[i].y + ohbs.sheet.Bottom);
                        ohbs.AddCircle(remaining[i]);
                    }

                    remaining.RemoveRange(0, circs.Count);
                }
            }

            // A full greedy nest into s for comparison; its leftovers replace circles.
            circles = Nest(circles, s, true,true);

            // Set the sheet to this one if it is better.
            if (!s.BetterThan(ohbs))
            {
                s = ohbs;
                return remaining;
            }
            return circles;
        }

        /// <summary>
        /// Same circle expansion as MultiNest, then the single-sheet search.
        /// </summary>
        private void SingleNest(List<R11Rect> parts, SWCircleSheet sheet, double partdist)
        {
            // Convert the parts into circles for nesting.
            List<MyCircle> circles = new List<MyCircle>();
            int pid = 0;
            foreach (R11Rect rt in parts)
            {
                for (int i = 0; i < rt.qty; ++i)
                {
                    circles.Add(new MyCircle(rt.c.Center.x, rt.c.Center.y, rt.c.Radius + partdist * 0.5, pid,rt.area,rt.n));
                }
                ++pid;
            }

            SingleSheetNest(sheet, circles);
        }

        /// <summary>
        /// Single-sheet search: takes the best of four initial nests, then each round mutates the
        /// best order 12 times, nests each copy and keeps the winner if it beats the best. It ends
        /// only when Escape is held.
        /// </summary>
        private void SingleSheetNest(SWCircleSheet sheet, List<MyCircle> circles)
        {
            Stopwatch msw = new Stopwatch();

            msw.Start();

            // Radii are cut to a 0.00001 step, e.g. 12.3456789 becomes 12.34567, because radii
            // serve as dictionary keys and are compared for equality in Nest, Swap, JoinAll and
            // MixAll.
            foreach (MyCircle mc in circles)
            {
                int intr=(int)(mc.Radius*100000);
                mc.Radius=intr*0.00001;
            }

            int seqGen = 0;
            const int numberOfSequences = 12;

            // Create a list of mutation sequences and sheets for each one so that we can nest them in parallel.
            List<List<MyCircle>> opsequences = new List<List<MyCircle>>();
            List<SWCircleSheet> sheets = new List<SWCircleSheet>();
            for (int i = 0; i < numberOfSequences; ++i)
            {
                opsequences.Add(new List<MyCircle>());
                sheets.Add(new SWCircleSheet(sheet));
            }

            // Sorts circles by area in place, so bestop starts in descending area order.
            SWCircleSheet bestsheet = InitialNests(sheet, circles);

            bestsheet.Plot(CadColor.Red);
            CoreAPI.Redraw();

            int improved = 1;
            CoreAPI.TemporaryInfoText = "Nest " + improved.ToString() + ": " + bestsheet.Count.ToString() + "/" + circles.Count.ToString() + " " + Format.DistToString(CoreAPI.CurrentDrawing, bestsheet.Nestedlength, true, true) + " " + Format.RealToString(bestsheet.BoxUtil * 100.0, 2, true) + "";

            List<MyCircle> bestop = new List<MyCircle>(circles);

            // Determine how often to update the progress out - we want to avoid this happening
            // too frequently, so we just update every so often.
            int progress = 0;
            int r = 0;
            while (true)
            {
                ++r;
                // The progress bar advances once every ten rounds and wraps from 100 back to 0.
                if ((r % 10) == 0)
                {
                    CoreAPI.SetProgress(progress * 0.01);
                    progress = (progress + 1) % 101;
                    r = 0;
                }

                // Allow the user to press escape to abort.
                if (CoreAPI.IsEscapeDown())
                    break;
                Application.DoEvents();

                // Mutate the parts.
                for (int i = 0; i < numberOfSequences; ++i)
                {
                    opsequences[i] = Mutate(bestop);
                    sheets[i].Clear();

                    ++seqGen;
                }

                // Nest the shifted circles into the sheets to see if they improve on the previous approach.
                for (int i = 0; i < numberOfSequences; ++i)
                {
                    // Each sequence gets its own pair of random flags, each true about 70% of the
                    // time.
                    Nest(opsequences[i], sheets[i], rnd.NextDouble() < 0.7, rnd.NextDouble() < 0.7);
                }

                // Find the best answer
                SWCircleSheet bestseqsheet = null;
                for (int i = 0; i < numberOfSequences; ++i)
                {
                    // The first sheet is compared against null; later ones must beat the best of
                    // this round.
                    if (sheets[i].BetterThan(bestseqsheet))
                    {
                        bestseqsheet = sheets[i];
                        circles = opsequences[i];
                    }
                }

                // Set the sheet to this one if it is better.
                if (!bestseqsheet.BetterThan(bestsheet) && !CoreAPI.IsControlDown())
                    continue;

                bestsheet.Clear();
                bestsheet = new SWCircleSheet(bestseqsheet);

                {
                    // Save the new best.
                    bestop.Clear();
                    // bestop now holds the winning order, and the next round mutates from it.
                    bestop.AddRange(circles);

                    ++improved;
                    CoreAPI.TemporaryInfoText = "Nest " + improved.ToString() + ": " + bestsheet.Count.ToString() + "/" + circles.Count.ToString() + " " + Format.DistToString(CoreAPI.CurrentDrawing, bestsheet.Nestedlength, true, true) + " " + Format.RealToString(bestsheet.BoxUtil * 100.0, 2, true) + "";

                    // Plot the new best.
                    bestsheet.Plot(CadColor.Red);

                    CoreAPI.Redraw();
                }
            }

            CoreAPI.SetProgress(0);
        }

        /// <summary>
        /// Builds new MyCircle objects from the sequence and applies one random reordering to them,
        /// leaving the input list unchanged.
        /// </summary>
        private List<MyCircle> Mutate(List<MyCircle> n)
        {
            // Copy the input sequence.
            List<MyCircle> opers = n.Select(c => new MyCircle(c)).ToList();
            Mutate2(opers);
            return opers;
        }

        private void Mutate2(List<MyCircle> n)
        {
            // Cumulative weights 80, 100, 120, 125, 135, 145; a draw in 0..144 gives one cut
            // 80/145, two cuts 20/145, one swap 20/145, two swaps 5/145, JoinAll 10/145 and MixAll
            // 10/145.
            int[] r = new int[6];
            int g = 0;
            r[g++] = 80;
            r[g] = r[g - 1] + 20; ++g;
            r[g] = r[g - 1] + 20; ++g;
            r[g] = r[g - 1] + 5; ++g;
            r[g] = r[g - 1] + 10; ++g;
            r[g] = r[g - 1] + 10; ++g;

            int rnum = rnd.Next(r[g - 1]);

            if (rnum < r[0])
            {
                Cut(n);
            }
            else if (rnum < r[1])
            {
                Cut(n);
                Cut(n);
            }
            else if (rnum < r[2])
            {
                Swap(n);
            }
            else if (rnum < r[3])
            {
                Swap(n);
                Swap(n);
            }
            else if (rnum < r[4])
            {
                JoinAll(n);
            }
            else if (rnum < r[5])
            {
                MixAll(n);
            }
        }

        /// <summary>
        /// Moves one random circle to a random position; the insert index is drawn from the
        /// shortened list, e.g. with 5 items it is 0 to 3, so the moved circle never lands last.
        /// </summary>
        private void Cut(List<MyCircle> n)
        {
            int t1 = rnd.Next(n.Count);
            MyCircle mc = n[t1];
            n.RemoveAt(t1);
            n.Insert(rnd.Next(n.Count), mc);
        }

        /// <summary>
        /// Swaps two random positions. Across 20 tries the second index is redrawn while the radii
        /// match, since swapping equal radii leaves the layout unchanged; with all radii equal the
        /// swap still has no effect.
        /// </summary>
        private void Swap(List<MyCircle> n)
        {
            int t1 = rnd.Next(n.Count);
            int t2 = rnd.Next(n.Count);
            for (int i = 0; i < 20; ++i)
            {
                if (n[t1].Radius == n[t2].Radius)
                {
                    t2 = rnd.Next(n.Count);
                }
            }
            MyCircle tp = n[t1];
            n[t1] = n[t2];
            n[t2] = tp;
        }

        /// <summary>
        /// Groups equal radii together, in order of first appearance, keeping the order within each
        /// group; e.g. radii 5, 3, 5, 2, 3 become 5, 5, 3, 3, 2.
        /// </summary>
        private void JoinAll(List<MyCircle> n)
        {
            List<MyCircle> op = new List<MyCircle>(n);
            Set<double> rst = new Set<double>();
            n.Clear();
            for (int i = 0; i < op.Count; ++i)
            {
                MyCircle c = op[i];
                double t = c.Radius;
                // rst records the radii already gathered, so each group is emitted once starting
                // at its first occurrence.
                if (!rst.Contains(c.Radius))
                {
                    rst.Add(c.Radius);
                    for (int j = i; j < op.Count; ++j)
                    {
                        if (op[j].Radius == t)
                            n.Add(op[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Interleaves the radius groups: each pass takes the front circle of every non-empty group
        /// in the dictionary's key order, until all groups are empty; e.g. groups 5,5 / 3,3 / 2
        /// give 5, 3, 2, 5, 3 when the keys enumerate in that order.
        /// </summary>
        private void MixAll(List<MyCircle> n)
        {
            Dictionary<double, List<MyCircle>> qu = new Dictionary<double, List<MyCircle>>();
            foreach (MyCircle c in n)
            {
                if (!qu.ContainsKey(c.Radius))
                {
                    qu[c.Radius] = new List<MyCircle>();
                }

                qu[c.Radius].Add(c);
            }

            n.Clear();
            while (true)
            {
                bool complete = true;
                foreach (double key in qu.Keys)
                {
                    if (qu[key].Count > 0)
                    {
                        n.Add(qu[key][0]);
                        qu[key].RemoveAt(0);
                        complete = false;
                    }
                }
                if (complete)
                    break;
            }
        }

        /// <summary>
        /// Sorts the caller's list by area, nests it with each of the four flag combinations on
        /// separate sheet copies, and returns the best sheet.
        /// </summary>
        private SWCircleSheet InitialNests(SWCircleSheet sheet, List<MyCircle> circles)
        {
            circles.Sort(delegate(MyCircle a, MyCircle b)
            {
                return b.Area.CompareTo(a.Area);
            });

            SWCircleSheet bestsheet = new SWCircleSheet(sheet);
            SWCircleSheet t1sheet = new SWCircleSheet(sheet);

            Nest(circles, bestsheet, true, true);
            Nest(circles, t1sheet, true, false);

            if (t1sheet.BetterThan(bestsheet))
                bestsheet = t1sheet;

            t1sheet = new SWCircleSheet(sheet);
            Nest(circles, t1sheet, false, false);
            if (t1sheet.BetterThan(bestsheet))
                bestsheet = t1sheet;

            t1sheet = new SWCircleSheet(sheet);
            Nest(circles, t1sheet, false, true);
            if (t1sheet.BetterThan(bestsheet))
                bestsheet = t1sheet;

            return bestsheet;
        }

        /// <summary>
        /// Seeds the candidate list for this radius with the bottom-left and top-left corners of
        /// the region where its centre may lie (the box shrunk by the radius); e.g. a 0..100 by
        /// 0..50 box and radius 5 give (5,5) and (5,45). Tag at MaxValue marks unlimited clearance.
        /// </summary>
        private static void InitialPos(Extents2d bb, Dictionary<double, LinkList<Point2d>> cach, MyCircle c)
        {
            LinkList<Point2d> l = new LinkList<Point2d>();
            Extents2d ext = new Extents2d(bb);
            ext.Offset(-c.Radius);
            Point2d bl = ext.BottomLeft;
            bl.Tag = double.MaxValue;
            Point2d tl = ext.TopLeft;
            tl.Tag = double.MaxValue;
            l.AddLast(bl);
            l.AddLast(tl);
            cach[c.Radius] = l;
        }

        /// <summary>
        /// Greedily places circles on a cleared sheet in sequence order and returns new MyCircle
        /// objects for those that did not fit; the order alone decides the layout, which is why the
        /// searches reorder it.
        /// </summary>
        private List<MyCircle> Nest(List<MyCircle> circles, SWCircleSheet sheet, bool compx, bool secondrule)
        {
            List<MyCircle> res = new List<MyCircle>();

            Extents2d board = sheet.sheet;
            sheet.Clear();

            // Create a list of sorted positions for each of the different circle sizes.
            Dictionary<double, LinkList<Point2d>> cach = new Dictionary<double, LinkList<Point2d>>();

            // For each circle in the sequence, find a place to put it.
            List<MyCircle> restmp = new List<MyCircle>();

            // Initialise the cache
            foreach (MyCircle mc in circles)
            {
                // One candidate list per distinct radius, all shared by every circle of that size.
                if (!cach.ContainsKey(mc.Radius))
                    InitialPos(board, cach, mc);
            }

            // lmax tracks the rightmost edge of the placed circles, starting at the board's left
            // edge.
            double lmax = board.Left;
            foreach (MyCircle c in circles)
            {
                if (NestCircle(c, board, restmp, cach, ref lmax, compx, secondrule))
                {
                    // Tag records the outcome: 1 for placed, 0 for left over.
                    c.Tag = 1;
                    sheet.AddCircle(c);
                }
                else
                {
                    c.Tag = 0;
                    res.Add(new MyCircle(c));
                }
            }

            return res;
        }

        /// <summary>
        /// Picks a centre from the cached candidates for this radius, places the circle there and
        /// refreshes all candidate lists; returns false only when no candidate is left.
        /// </summary>
        private bool NestCircle(MyCircle c, Extents2d bb, List<MyCircle> res, Dictionary<double, LinkList<Point2d>> cach, ref double lmax, bool compx, bool secondrule)
        {
            LinkList<Point2d> nest = cach[c.Radius];

            // If the cache is empty, then the circle does not fit.
            if (nest.Count <= 0)
                return false;

            // Find the best place to put it among the cached positions.
            LinkListNode<Point2d> nbest = nest.First;
            LinkListNode<Point2d> nopt = nbest.Next;

            compx = true;
            // csel is drawn once per circle: about one call in ten ranks candidates bottom-first
            // (ComparePosY) instead of left-first (ComparePosX).
            bool csel = (rnd.NextDouble() < 0.1);
            while (nopt != null)
            {
                // The first circle on the board goes leftmost and then lowest, which from the
                // seeded corners is the bottom-left one.
                if (res.Count <= 0)
                {
                    if (ComparePosFirst(nbest.Data, nopt.Data, c.Radius, lmax))
                    {
                        nbest = nopt;
                    }
                }
                else if (secondrule && (res.Count == 1))
                {
                    if (ComparePosSecond(nbest.Data, nopt.Data, c.Radius, lmax))
                    {
                        nbest = nopt;
                    }
                }
                else if (compx)
                {
                    if (csel)
                    {
                        if (ComparePosY(nbest.Data, nopt.Data, c.Radius, lmax))
                        {
                            nbest = nopt;
                        }
                    }
                    else
                    {
                        if (ComparePosX(nbest.Data, nopt.Data, c.Radius, lmax))
                        {
                            nbest = nopt;
                        }
                    }
                }
                else
                {
                    if (ComparePosDX(nbest.Data, nopt.Data, c.Radius, lmax))
                    {
                        nbest = nopt;
                    }
                }

                nopt = nopt.Next;
            }

            c.Center = nbest.Data;
            // e.g. a centre x of 30 with radius 5 raises lmax to 35 if it was lower.
            double cu = c.Center.x + c.Radius;
            if (cu > lmax)
            {
                lmax = cu;
            }
            res.Add(new MyCircle(c));

            // Placing this circle blocks some candidates and creates new tangent ones for every
            // radius.
            AddPositions(bb, c, res, cach, compx);

            return true;
        }

        /// <summary>
        /// Ranks by Tag plus x, smaller first, with ties going to ComparePosX; e.g. Tag 2 at x 10
        /// (12) loses to Tag 0 at x 11 (11).
        /// </summary>
        private bool ComparePosDX(Point2d best, Point2d pt, double r, double lmax)
        {
            double tdx = (double)best.Tag + best.x;
            double tdy = (double)pt.Tag + pt.x;

            if (tdy < tdx) return true;
            if (tdy > tdx) return false;

            return ComparePosX(best, pt, r, lmax);
        }

        /// <summary>
        /// True when pt should replace best: smaller x wins, and on equal x, smaller y.
        /// </summary>
        private bool ComparePosX(Point2d best, Point2d pt, double r, double lmax)
        {
            if (pt.x < best.x) return true;

            if (pt.x > best.x) return false;

            if (pt.y < best.y) return true;

            return false;
        }

        /// <summary>
        /// True when pt should replace best: smaller y wins, and on equal y, smaller x.
        /// </summary>
        private bool ComparePosY(Point2d best, Point2d pt, double r, double lmax)
        {
            if (pt.y < best.y) return true;

            if (pt.y > best.y) return false;

            if (pt.x < best.x) return true;

            return false;
        }

        /// <summary>
        /// Same ordering as ComparePosX: leftmost, then lowest.
        /// </summary>
        private bool ComparePosFirst(Point2d best, Point2d pt, double r, double lmax)
        {
            if (pt.x < best.x) return true;

            if (pt.x > best.x) return false;

            if (pt.y < best.y) return true;

            return false;
        }

        /// <summary>
        /// Highest first, then leftmost; the &lt;= lets a later candidate at the same point replace
        /// the earlier one.
        /// </summary>
        private bool ComparePosSecond(Point2d best, Point2d pt, double r, double lmax)
        {
            if (pt.y > best.y) return true;

            if (pt.y < best.y) return false;

            if (pt.x <= best.x) return true;


            return false;
        }

        /// <summary>
        /// Updates the candidate list of every radius after c is placed: erases candidates now
        /// blocked by c, then adds points where a circle of that radius touches c and a box edge,
        /// or touches c and an earlier circle.
        /// </summary>
        private void AddPositions(Extents2d bb, MyCircle c, List<MyCircle> res, Dictionary<double, LinkList<Point2d>> cach, bool compx)
        {
            foreach (double radius in cach.Keys)
            {
                LinkList<Point2d> nest = cach[radius];

                LinkListNode<Point2d> ln = nest.First;

                while (ln != null)
                {
                    Point2d p = ln.Data;

                    // Gap between a circle of this radius at p and c; a negative or near-zero gap
                    // (below 1e-9) erases the candidate, so candidates merely touching c are
                    // dropped too.
                    double dist = c.Center.Distance(p) - radius - c.Radius;
                    if (dist < 1e-9)
                    {
                        ln = nest.Erase(ln);
                    }
                    else
                    {
                        ln = ln.Next;
                    }

                    // When compx is false, each visited candidate's Tag is lowered to its gap from
                    // c, keeping Tag as the smallest clearance seen.
                    if (!compx)
                    {
                        // Update the distance from the edge of the sheet for the hole.
                        double d = (double)p.Tag;
                        if (dist < d)
                        {
                            p.Tag = dist;
                        }
                    }
                }

                // ring is the region where centres of this radius may lie.
                Extents2d ring = new Extents2d(bb);
                ring.Offset(-radius);

                // Create an enlarged circle for comparison.
                MyCircle dst = new MyCircle(c);
                // A circle of this radius touches c exactly when its centre lies on c enlarged by
                // that radius; e.g. c radius 10 and key radius 5 give a 15 radius circle.
                dst.Radius += radius;

                foreach (Point2d pnt in IntersectCircleBox(
                    dst.Center.x, dst.Center.y, dst.Radius,
                    ring.Left, ring.Bottom, ring.Right, ring.Top
                    ))
                {
                    if (CheckValid(pnt, ring, res, radius))
                    {
                        if (!compx)
                        {
                            // A new candidate's Tag is its clearance, ignoring c (index res.Count
                            // - 1) because it touches c by construction.
                            pnt.Tag = HoleDegree(pnt, ring, res, res.Count - 1, -1, radius);
                        }
                        cach[radius].AddLast(pnt);
                    }
                }

                // The last entry of res is c itself, so it is skipped; each other circle, enlarged
                // the same way, is crossed with dst to get points touching both.
                for (int i = 0; i < res.Count - 1; ++i)
                {
                    MyCircle c2 = new MyCircle(res[i]);
                    c2.Radius += radius;

                    foreach (Point2d pnt in Intersect2d.CircleCircle(dst, c2))
                    {
                        if (CheckValid(pnt, ring, res, radius))
                        {
                            if (!compx)
                            {
                                pnt.Tag = HoleDegree(pnt, ring, res, res.Count - 1, i, radius);
                            }
                            cach[radius].AddLast(pnt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearance of a candidate centre: its distance to the box sides it does not already
        /// touch, then the smaller gap to any placed circle other than c1 and c2. Only left, bottom
        /// and top are measured; e.g. touching the left side with 4 below and 30 above gives 4, and
        /// a circle gap of 2.5 lowers it to 2.5.
        /// </summary>
        private double HoleDegree(Point2d pt, Extents2d rect, List<MyCircle> res, int c1, int c2, double radius)
        {
            double dist = double.MaxValue;

            // Get the distance from the edge of the sheet for the hole.
            double dleft = pt.x - rect.Left;
            double dbottom = pt.y - rect.Bottom;
            double dtop = rect.Top - pt.y;
            if ((dleft < 1e-9) && (dbottom < 1e-9))
            {
                dist = dtop;
            }
            else if ((dleft < 1e-9) && (dtop < 1e-9))
            {
                dist = dbottom;
            }
            else if ((dbottom < 1e-9) && (dtop < 1e-9))
            {
                dist = dleft;
            }
            else if (dleft < 1e-9)
            {
                dist = Math.Min(dbottom, dtop);
            }
            else if (dbottom < 1e-9)
            {
                dist = Math.Min(dleft, dtop);
            }
            else if (dtop < 1e-9)
            {
                dist = Math.Min(dleft, dbottom);
            }
            else
            {
                dist = Math.Min(dleft, Math.Min(dbottom, dtop));
            }

            // Get the distance from other circles.
            for (int i = 0; i < res.Count; ++i)
            {
                if ((i != c1) && (i != c2))
                {
                    double dx = pt.Distance(res[i].Center);
                    double d0 = dx - radius - res[i].Radius;
                    if (d0 < dist)
                        dist = d0;

                    // At a gap of 1e-6 or less the spot is treated as fully enclosed, and 0 is
                    // returned at once.
                    if (dist <= 1e-6)
                        return 0;
                }
            }

            if (dist == double.MaxValue)
                dist = 0;

            return dist;
        }

        /// <summary>
        /// Accepts a centre inside rect within 1e-9 that overlaps no placed circle.
        /// </summary>
        private bool CheckValid(Point2d pt, Extents2d rect, List<MyCircle> res, double radius)
        {
            if ((pt.x < rect.Left - 1e-9) || ((pt.x > rect.Right + 1e-9))
                || (pt.y < rect.Bottom - 1e-9) || ((pt.y > rect.Top + 1e-9)))
            {
                return false;
            }

            // Shrinking the radius by 1e-9 lets exactly tangent positions pass despite rounding,
            // which is how tangent candidates survive.
            radius -= 1e-9;
            foreach (MyCircle c in res)
            {
                double px = pt.x - c.Center.x;
                double py = pt.y - c.Center.y;
                if (px * px + py * py < (c.Radius + radius) * (c.Radius + radius))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Crosses the circle with the bottom, right, top and left sides of the box, in that order,
        /// keeping points that lie within each side's span. The test is strict (r greater than the
        /// distance), so a circle that only grazes a side adds nothing; e.g. centre (20,20), r 15
        /// and ymin 11 give half-chord 12 and points at x 8 and 32.
        /// </summary>
        private List<Point2d> IntersectCircleBox(double cx, double cy, double r, double xmin, double ymin, double xmax, double ymax)
        {
            List<Point2d> res = new List<Point2d>();
            double y;
            double x;

            double m = r * r;

            double dymin = Math.Abs(ymin - cy);

            if (r > dymin)
            {
                y = Math.Sqrt(m - dymin * dymin);

                x = cx - y;
                if ((x <= xmax) && (x >= xmin)) res.Add(new Point2d(x, ymin));

                x = cx + y;
                if ((x <= xmax) && (x >= xmin)) res.Add(new Point2d(x, ymin));
            }

            double dxmax = Math.Abs(xmax - cx);

            if (r > dxmax)
            {
                x = Math.Sqrt(m - dxmax * dxmax);

                y = cy - x;
                if ((y <= ymax) && (y >= ymin)) res.Add(new Point2d(xmax, y));

                y = cy + x;
                if ((y <= ymax) && (y >= ymin)) res.Add(new Point2d(xmax, y));
            }

            // dymin and dxmax are reused here for the top and left distances.
            dymin = Math.Abs(ymax - cy);

            if (r > dymin)
            {
                y = Math.Sqrt(m - dymin * dymin);

                x = cx + y;
                if ((x <= xmax) && (x >= xmin)) res.Add(new Point2d(x, ymax));

                x = cx - y;
                if ((x <= xmax) && (x >= xmin)) res.Add(new Point2d(x, ymax));
            }

            dxmax = Math.Abs(xmin - cx);

            if (r > dxmax)
            {
                x = Math.Sqrt(m - dxmax * dxmax);

                y = cy + x;
                if ((y <= ymax) && (y >= ymin)) res.Add(new Point2d(xmin, y));

                y = cy - x;
                if ((y <= ymax) && (y >= ymin)) res.Add(new Point2d(xmin, y));
            }

            return res;
        }

        /// <summary>
        /// Takes two corner points from the user, previews a nest live while the second is tracked,
        /// then runs the single-sheet search in that rectangle until Escape. Returns false when
        /// either pick is cancelled or there is nothing to nest, so the dialog returns.
        /// </summary>
        private bool SelectCornerNest(List<R11Rect> parts, double partdist, StartCorner corner, NestDirection dir)
        {
            Point2d sp;
            if (CoreAPI.GetPoint(out sp, null, LTF.SpecifyCorner, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;

            List<MyCircle> circles = new List<MyCircle>();

            // Convert the parts into circles for nesting.
            int pid = 0;
            foreach (R11Rect rt in parts)
            {
                for (int i = 0; i < rt.qty; ++i)
                {
                    circles.Add(new MyCircle(rt.c.Center.x, rt.c.Center.y, rt.c.Radius + partdist * 0.5, pid, rt.area, rt.n));
                }
                ++pid;
            }

            if (circles.Count <= 0)
                return false;

            // Largest first, matching the order that the other nests start from.
            circles.Sort(delegate(MyCircle a, MyCircle b)
            {
                return b.area.CompareTo(a.area);
            });

            Point2d ep;
            if (CoreAPI.GetPoint(out ep, null, LTF.SpecifyCorner, delegate(XORDrawer s)
            {
                s.DrawWorldRectangle(s.TrackingPoint.x, s.TrackingPoint.y, sp.x, sp.y);
                // Every tracking update runs one full greedy nest into the dragged rectangle as a
                // preview.
                DynamicNest(circles, sp, s.TrackingPoint, partdist, s, corner, dir);
            }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                return false;

            SWCircleSheet sheet = new SWCircleSheet(sp, ep, partdist, corner, dir);

            // A temporary outline shows the rectangle while the search runs, and is erased
            // afterwards.
            LinkListNode<Entity> eln = CadAPI.AddPoly(new Extents2d(sp, ep).ToPoly(), CadColor.Foreground);

            SingleSheetNest(sheet, circles);

            CoreAPI.CurrentDrawing.EraseEntity(eln);

            return true;
        }

        /// <summary>
        /// Draws one greedy nest of parts in the rectangle p1 to p2 as filled, outlined circles on
        /// the XOR tracking painter.
        /// </summary>
        void DynamicNest(List<MyCircle> parts, Point2d p1, Point2d p2, double partdist, XORDrawer s, StartCorner corner, NestDirection dir)
        {
            SWCircleSheet sheet = new SWCircleSheet(p1, p2, partdist, corner, dir);

            // Nest moves the centres of the shared circle objects; SingleSheetNest later re-nests
            // them from scratch.
            Nest(parts, sheet, true, true);

            Painter p = s.GetPainter();

            // Iterate over each of the circles in the bin.
            foreach (MyCircle mc in sheet.parts)
            {
                Circle2d c = new Circle2d(mc);
                // Removing the half part distance draws each circle at the part's own size rather
                // than its spacing size.
                c.Radius -= partdist * 0.5;

                // Transform the circle into World coordinates.
                c.Transform(sheet.SheetTransformInv);

                GFXPath path0 = DirectDrawUtil.ToPath(c.ToPoly());

                p.Color = 0x4c5f99;
                p.FillPathT(path0);
                p.Color = 0xadd8e6;
                p.DrawCircleT(c.Center.x, c.Center.y, c.Radius);
            }
        }

        #endregion
    }
}
