/*
 * Defines a user command whose Execute asks CoreAPI for permission, then runs GNest: the user
 * picks a sheet entity and some polylines, and each polyline's bounding box goes to a
 * GuillotineNest built on the sheet's extents. The class also holds other interactive nesting
 * routines. One nests random-rotation polygon copies and reports utilization, and one is an
 * interactive bumping test. Two shorten a strip, either single-threaded or with four worker
 * threads. One loads sheets and parts from XML, and two rectangle or engine-based multi-sheet
 * improvers try to empty the least useful sheet into the others. The long loops share one pattern:
 * Application.DoEvents keeps the window responsive, Escape aborts, and results are drawn as
 * entities whose nodes are kept in a list so the next redraw can erase them first. Mutate, Mutate2
 * and their Swap helpers supply the random reordering that the improvement loops retry with.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DALVEREX;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using Cam2d2;

namespace DALVEREX.Nest
{
    /// <summary>
    /// Implements IUserCommand: the host reads its name and id through GetCommandInfo and runs it
    /// through Execute.
    /// </summary>
    class CommandStripNest : DALVEREX.DORROTRA.IUserCommand
    {
        #region Command
        /// <summary>
        /// Best strip width found so far by MultiThreadTest. It is static, so it is shared across
        /// instances and survives between calls until MultiThreadTest resets it to the starting
        /// sheet width.
        /// </summary>
        static double bestw;
        /// <summary>
        /// Fills the display name and the unique id from localized strings. It also registers the
        /// id with CommandCustom each time it is called. The ref shortkey is left exactly as passed
        /// in.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = IGL.GetString("LNG_CmdStripNest");
            unique_id = IGL.GetString("LNG_CMD_NAME_STRIPNEST");
            CommandCustom.Add(unique_id, true);
        }
        #endregion
        #region Execute
        public void Execute()
        {
            // The permission check uses the same localized id string as GetCommandInfo, so both
            // keys must stay identical for the command to run.
            if (!CoreAPI.CanExecuteCommand(IGL.GetString("LNG_CMD_NAME_STRIPNEST")))
                return;
            GNest();
        }

        /// <summary>
        /// Copies the primary screen, starting at its top-left corner, into a bitmap of the same
        /// size and saves it as a PNG at filename. Other monitors are not captured.
        /// </summary>
        private void PrintScreen(string filename)
        {
            Size s = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            Bitmap bitmap = new Bitmap(s.Width, s.Height);
            Graphics graphis = Graphics.FromImage(bitmap);
            graphis.CopyFromScreen(0, 0, 0, 0, bitmap.Size);
            bitmap.Save(filename, ImageFormat.Png);
        }

        /// <summary>
        /// The user picks closed polylines as reference shapes and one polyline as the boundary.
        /// The method nests 50 copies of every reference, each copy with one random rotation, in
        /// shuffled order. It then draws the result in cyan and echoes the area utilization.
        /// </summary>
        private void TestIce()
        {
            Random rnd = new Random();
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_REFERENCE_POLYGON"), null, InputSelectStyle.UseExisting);
            // Only closed polylines can be picked as references, because nesting needs enclosed
            // areas.
            isel.Filter += (Entity e) => e is EntityPoly && (e as EntityPoly).Poly.Closed;
            if (isel.Activate() == InputResult.Cancel)
                return;

            List<Poly2d> orig = new List<Poly2d>();
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                Poly2d p = (l.Data as EntityPoly).Poly;
                // References are forced clockwise, matching the orientation given to the boundary
                // below.
                p.Direction = Direction.CW;
                orig.Add(p);
            }

            if (CoreAPI.SelectEntity(out LinkListNode<Entity> node, IGL.GetString("LNG_SELECT_NESTABLE_POLYGONS"), null, e => e is EntityPoly) != InputResult.OK)
                return;
            // The boundary is built from a copy of the picked entity and is then forced closed and
            // clockwise, so an open polyline is also accepted as a boundary.
            Poly2d bound = new Poly2d((node.Data.Copy() as EntityPoly).Poly);
            bound.Closed = true;
            bound.Direction = Direction.CW;
            NestEngine ne = new NestEngine(new Random());
            ne.ExactNesting = false;
            // The grid step scales with the boundary: a boundary 2000 units high gives a grid of
            // 2.
            double griddist = bound.Extents.Height / 1000;
            ne.GridSize = griddist;
            ne.PartDistance = 0;
            ne.Corner = StartCorner.BottomLeft;
            ne.Direction = NestDirection.Vertical;
            List<Poly2d> sheetpoly = new List<Poly2d>();
            // The sheet outline is flattened with a tolerance of one fifth of the grid step: with
            // a grid of 2, the tolerance is 0.4.
            sheetpoly.Add(bound.Flatten(ne.GridSize * 0.2, FlattenMode.KeepOriginal));
            Sheet sheet = new Sheet(ne, sheetpoly, 1, 0);
            ne.SetSheet(sheet);
            ne.PartDistance = 0;
            List<NestPart> tonest = new List<NestPart>();
            foreach (Poly2d p in orig)
            {
                // Every reference gets 50 separate NestPart instances; three references give 150
                // parts in tonest.
                for (int i = 0; i < 50; i++)
                {
                    NestPart nestp = new NestPart(ne, p);
                    // Each copy is allowed exactly one rotation, drawn uniformly from 0 to 2π.
                    // Different copies of the same shape therefore try different angles.
                    nestp.Rotation.Add(rnd.NextDouble() * Constant.TwoPI);
                    ne.AddPart(nestp);
                    tonest.Add(nestp);
                }
            }
            // Shuffling mixes copies of different references so the input order is not grouped by
            // shape. Prepare runs only after all parts are added and before Nest is called.
            Calc.RandomShuffle(tonest, rnd);
            ne.Prepare();

            SheetResult sr = ne.Nest(tonest);
            double totpartarea = 0;
            double totpartarealargish = 0;
            double totpartareasmall = 0;
            // Every placed piece's area counts toward the total and also toward one of two bins
            // split at an area of 1000. An area of exactly 1000 falls into the small bin.
            foreach (Result r in sr.Result)
            {
                foreach (ExactPoly ep in r.prt.Geometry)
                {
                    double area = ep.Area;
                    totpartarea += area;
                    if (area > 1000)
                        totpartarealargish += area;
                    else
                        totpartareasmall += area;
                    // The area is measured on the untransformed geometry. A separate ExactPoly is
                    // moved by the result matrix for display, so the part's own geometry is left
                    // as it was.
                    ExactPoly nestedpoly = new ExactPoly(ep);
                    nestedpoly.Transform(r.m);
                    CadAPI.AddPoly(nestedpoly, CadColor.Cyan);
                }
            }
            CoreAPI.EchoLine(IGL.GetString("LNG_RESULTS"));
            // Percentages are truncated by the int cast: part area 876 on a boundary of 1000 gives
            // 87.6, shown as 87.
            CoreAPI.EchoLine(IGL.GetString("LNG_UTILIZATION_ALL_PIECES") + ((int)(totpartarea / bound.Area * 100.0)).ToString() + IGL.GetString("LNG_PERCENT"));
            CoreAPI.EchoLine(IGL.GetString("LNG_UTILIZATION_LARGER_PIECES_THAN_1000MM2") + ((int)(totpartarealargish / bound.Area * 100.0)).ToString() + IGL.GetString("LNG_PERCENT"));
            CoreAPI.EchoLine(IGL.GetString("LNG_UTILIZATION_SMALLER_PIECES_THAN_1000MM2") + ((int)(totpartareasmall / bound.Area * 100.0)).ToString() + IGL.GetString("LNG_PERCENT"));

            return;
        }

        /// <summary>
        /// Interactive bumping test. The selected parts are replaced by copies and turned into
        /// regions, and an enclosing rectangle is added. The user then repeatedly picks a part and
        /// a target point. Bumping decides how far the part may actually travel toward that point,
        /// and the drawing is rebuilt after every move.
        /// </summary>
        private void TestBumping()
        {
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_PARTS"), null, InputSelectStyle.UseExisting);
            isel.Filter += (Entity e) => e is EntityPart;
            if (isel.Activate() != InputResult.OK)
                return;

            var cd = CoreAPI.CurrentDrawing;
            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            List<LinkListNode<Entity>> toerase = new List<LinkListNode<Entity>>();
            Bumping bumping = new Bumping();
            List<Region2d> regions = new List<Region2d>();
            Extents2d extents = new Extents2d();
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                EntityPart ap = l.Data as EntityPart;
                // The drawing node now holds the copy. The same node goes into both parts (kept as
                // template) and toerase (cleared on the first redraw).
                ap = (EntityPart)ap.Copy();
                CoreAPI.ReplaceEntity(cd, l, ap);
                parts.Add(l);
                toerase.Add(l);
                // The regions and the bumping parts are appended in the same order. An index
                // returned by SelectPart into regions therefore addresses the same part inside
                // bumping.
                Region2d reg = ap.ToRegion();
                regions.Add(reg);
                bumping.Add(new BumpPart(reg));
                extents.Append(reg.Extents);
            }
            // The combined extents become a red rectangle. It is reversed and added after all
            // parts, so its bumping index equals the part count and no pickable region maps to it.
            Poly2d bounds = extents.ToPoly();
            CadAPI.AddPoly(bounds, CadColor.Red);
            bounds.Reverse();
            Region2d bounds2 = new Region2d();
            bounds2.Add(bounds);
            bumping.Add(new BumpPart(bounds2));
            while(true)
            { 
                Point2d st = new Point2d();
                // A cancel, or a click that is outside every region, gives a negative index and
                // ends the test.
                int ind = SelectPart(regions, ref st);
                if (ind < 0)
                    return;
                Point2d en;
                if (CoreAPI.GetPoint(out en, null, "Transfer to...", xs => xs.DrawWorldLine(st, xs.TrackingPoint), st) != InputResult.OK)
                    return;

                // The drag gives a direction and a length. Bump returns the travel actually used
                // and writes a side angle into outang. A 50-unit drag that Bump limits to 30 moves
                // the part 30 units along the same direction.
                double dir = st.Angle(en);
                double dist = st.Distance(en);
                double outang = 0;
                double res = bumping.Bump(ind, dir, dist, ref outang);
                CoreAPI.EchoLine(res.ToString());
                Point2d useen = st.Polar(dir, res);
                // The same offset is applied to the bumping part and to its region, so later hit
                // tests in SelectPart see the new position.
                bumping.Translate(ind, useen.x - st.x, useen.y - st.y);
                regions[ind].Translate(useen.x - st.x, useen.y - st.y);
                // Each pass erases what the previous pass drew; on the first pass that is the
                // copied parts themselves. It then adds fresh copies of every template transformed
                // by that part's bumping matrix.
                cd.EraseEntities(toerase);
                toerase.Clear();
                for (int i = 0; i < parts.Count; i++)
                {
                    EntityPart ent = new EntityPart(parts[i].Data as EntityPart);
                    ent.Transform(bumping.Parts[i].mat);
                    toerase.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ent));
                }
                CadAPI.AddLine(new Line2d(useen, useen.Polar(outang, 100)), CadColor.Green);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Asks for a point, which is returned through pt even when nothing is hit. The result is
        /// the index of the first region containing that point, so overlapping regions resolve to
        /// the lower index. The result is -1 on cancel or on a miss.
        /// </summary>
        private int SelectPart(List<Region2d> regs, ref Point2d pt)
        {
            int ind = -1;
            if (CoreAPI.GetPoint(out pt, null, "Pick part", null) != InputResult.OK)
                return ind;
            for (int i = 0; i < regs.Count; i++)
            { 
                if (regs[i].Contains(pt))
                    return i;
            }
            return ind;
        }

        /// <summary>
        /// Runs four StripNest copies on worker threads and polls them from the UI thread. When any
        /// worker finishes, a narrower width is plotted and recorded in bestw. All workers are then
        /// stopped, shortened to bestw and restarted on new threads. The loop only ends on Escape.
        /// </summary>
        private void MultiThreadTest(StripNest sn)
        {
            bestw = sn.sheet.Width;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The shared static stop flag is cleared before any worker starts.
            StripNest.done = false;

            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            PlotSolution(sn, parts);

            int maxthreads = 4;
            List<Thread> threads = new List<Thread>();
            List<StripNest> snns = new List<StripNest>();
            int ctr = 0;
            while(true)
            {
                // The elapsed time is formatted as hh:mm:ss and shown on every 100th poll.
                if(ctr % 100 == 0)
                    CoreAPI.TemporaryInfoText = sw.Elapsed.Hours.ToString("D2") + ":" +
                    sw.Elapsed.Minutes.ToString("D2") + ":" +
                    sw.Elapsed.Seconds.ToString("D2");
                ctr++;

                Application.DoEvents();
                // Escape raises the stop flag and returns at once, without waiting for the
                // workers.
                if (CoreAPI.IsEscapeDown())
                {
                    StripNest.done = true;
                    return;
                }
                // The thread list never shrinks, so this fills four slots only on the first poll.
                // Each slot gets its own StripNest built from sn by the copy constructor.
                while (threads.Count < maxthreads)
                {
                    Thread t = new Thread(new ParameterizedThreadStart(RunNest));
                    threads.Add(t);
                    StripNest sn2 = new StripNest(sn);
                    snns.Add(sn2);
                    t.Start(sn2);
                }
                for(int i = 0; i< threads.Count; i++)
                {
                    if(!threads[i].IsAlive)
                    {
                        // A finished worker only replaces the best if it is strictly narrower:
                        // with bestw 1000, a width of 980 becomes the new best and is plotted,
                        // while 1000 is ignored.
                        if (snns[i].sheet.Width < bestw)
                        {
                            bestw = snns[i].sheet.Width;
                            PlotSolution(snns[i], parts);
                            CoreAPI.EchoLine(sw.Elapsed.Hours.ToString("D2") + ":" + 
                                sw.Elapsed.Minutes.ToString("D2") + ":" + 
                                sw.Elapsed.Seconds.ToString("D2") + " Found new best solution: " + Format.RealToString(snns[i].sheet.Width, 4) + " using " + Format.RealToString(snns[i].Utilization*100.0, 4));
                        }
                        // Any finished worker triggers a full restart. The flag is raised, then
                        // the loop spins until no thread is alive, and then the flag is cleared.
                        // Every StripNest, including those that had not finished, is shortened to
                        // bestw and run again on a new Thread in the same slot.
                        StripNest.done = true;
                        do
                        {
                        } while (AnyAlive(threads));
                        StripNest.done = false;
                        for (int j = 0; j < snns.Count; j++)
                        {
                            snns[j].SetLength(bestw);
                            threads[j] = new Thread(new ParameterizedThreadStart(RunNest));
                            threads[j].Start(snns[j]);
                        }
                    }
                }
                // A one-millisecond sleep between polls keeps the UI thread from spinning at full
                // speed.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Returns true as soon as one thread is alive. An empty list gives false.
        /// </summary>
        bool AnyAlive(List<Thread> threads)
        {
            foreach(Thread t in threads)
            {
                if (t.IsAlive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same check as AnyAlive, written over the custom LinkList by walking the Next links from
        /// First.
        /// </summary>
        bool AnyAliveOld(LinkList<Thread> threads)
        {
            for(LinkListNode<Thread> l = threads.First; l != null; l = l.Next)
            {
                if (l.Data.IsAlive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Thread entry point. The object passed to Start must be a StripNest, since its Run method
        /// is called on the cast result.
        /// </summary>
        private void RunNest(object sn)
        {
            (sn as StripNest).Run();
        }

        /// <summary>
        /// Visits every entity in the drawing and returns the last EntitySheet whose extents
        /// overlap bb. It returns null when none overlaps.
        /// </summary>
        private EntitySheet SelectSheet(Extents2d bb)
        {
            EntitySheet sht = null;
            CoreAPI.TraverseEntities(e =>
                {
                    if (e.Data is EntitySheet)
                    {
                        EntitySheet es = e.Data as EntitySheet;
                        if (es.Extents.Overlaps(bb))
                        {
                            sht = es;
                        }
                    }
                });
            return sht;
        }

        /// <summary>
        /// Reads sheets and parts from XML and lays them out left to right in one row, sheets first
        /// in red and then parts in yellow, with a gap of 10 between neighbors.
        /// </summary>
        private void LoadXML()
        {
            List<Region2d> sheets = new List<Region2d>();
            List<Region2d> polys = new List<Region2d>();
            List<List<int>> rots = new List<List<int>>();
            List<int> qtys = new List<int>();
            ReadXML(IGL.GetString("LNG_CHOOSE_XML"), sheets, polys, rots, qtys);
            Extents2d ext = new Extents2d(0, 0, 0, 0);
            for (int i = 0; i < sheets.Count; i++)
            {
                Region2d s = sheets[i];
                Extents2d ext2 = s.Extents;
                // Each region is shifted so its left edge sits 10 past the current right edge of
                // the row. Starting from an empty row at 0, a sheet whose left edge is -50 moves
                // by 60 and starts at x = 10.
                s.Translate(ext.Right - ext2.Left + 10, 0);
                CadAPI.AddRegion(s, CadColor.Red);
                ext.Append(s.Extents);
            }
            for (int i = 0; i < polys.Count; i++)
            {
                Region2d s = polys[i];
                // One Region2d object per part type is moved and added once for each unit of its
                // quantity, so a quantity of 3 draws the same outline at three successive
                // positions.
                for (int j = 0; j < qtys[i]; j++)
                {
                    Extents2d ext2 = s.Extents;
                    s.Translate(ext.Right - ext2.Left + 10, 0);
                    CadAPI.AddRegion(s, CadColor.Yellow);
                    ext.Append(s.Extents);
                }
            }
        }

        /// <summary>
        /// Strip packing by overlap reduction. In each outer pass, the sheet's right edge is
        /// snapped to the parts and the layout is plotted. The length is then cut by 1%, with total
        /// part area divided by height as the floor. The inner loop keeps moving active parts until
        /// Overlap reaches zero. It stops at 99.999% utilization, on Escape, or when the inner loop
        /// is quit.
        /// </summary>
        private void ProperLoop(StripNest sn)
        {
            Random rnd = new Random();
            List<int> indices = new List<int>();
            for(int i = 0; i < sn.parts.Count; i++)
            {
                indices.Add(i);
            }
            List<LinkListNode<Entity>> parts = new List<LinkListNode<Entity>>();
            sn.parts.Sort();
            int sz = sn.parts.Count;
            // Both pass limits grow with the square of the part count: 10 parts give 500 passes
            // between penalty resets and 1000 passes before the length step is reduced.
            int ctrmax = 5 * sz * sz;
            int ctrmax2 = 10 * sz * sz;
            bool quit = false;
            double usarea = 0;
            foreach (StripPart s in sn.parts)
                usarea += s.area;
            double sheetarea = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The lower bound on length is what 100% utilization would need: a part area of 50000
            // on a strip 100 high cannot be shorter than 500.
            double minlen = usarea / sn.sheet.Height;
            // sheetarea is still 0 at this point, so this message always reports a sheet area of
            // 0.
            CoreAPI.EchoLine(IGL.GetString("LNG_SEEKING_SOLUTION")
                + sn.sheet.Height.ToString() 
                + IGL.GetString("LNG_SEEKING_WITH_MIN_WIDTH")
                + minlen.ToString() 
                + IGL.GetString("LNG_SEEKING_SHEETAREA") 
                + sheetarea.ToString() 
                + IGL.GetString("LNG_SEEKING_USEDAREA")
                + usarea.ToString());
            int count = 0;
            int movsum = 0;
            while (!quit)
            {
                // The strip is trimmed to the rightmost part, so width and utilization describe
                // the current layout: part area 40000 on a 100 by 500 strip gives 80%.
                sn.sheet.Right = sn.PartExtents().Right;
                sheetarea = sn.sheet.Area;
                double utilization = usarea / sheetarea*100;
                PlotSolution(sn, parts);
                CoreAPI.EchoLine(IGL.GetString("LNG_MOVEMENT_MADE_FOR_SOLUTION_WITH_UTILIZATION") + 
                    Format.RealToString(utilization, 4) + 
                    IGL.GetString("LNG_MOVEMENT_MADE_FOR_SOLUTION_WITH_LENGTH") + 
                    Format.RealToString(sn.sheet.Width, 8) +
                    IGL.GetString("LNG_MOVEMENT_MADE_FOR_SOLUTION") +
                    sw.Elapsed.ToString());
                // Near-full utilization ends the search. An Escape at the check after it returns
                // without the final statistics.
                if (utilization >= 99.999)
                    break;
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown())
                    return;

                // The shrink step restarts at 1% each outer pass: a width of 1000 asks for 990,
                // unless that is below minlen.
                double removal = 0.01;
                double cwidth = sn.sheet.Width;
                // Penalties are cleared before the new length is set, and LengthDecreased is
                // called after SetLength, so the new length is in place when it runs.
                sn.ResetPenalties();
                double nlen = cwidth * (1.0 - removal);
                if (nlen < minlen)
                    nlen = minlen;
                sn.SetLength(nlen);
                sn.LengthDecreased();

                Line2d l = new Line2d(sn.sheet.TopRight, sn.sheet.BottomRight);
                parts.Add(CadAPI.AddLine(l, CadColor.Blue));
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

                // Progress is judged on AugmentedOverlap, while the loop condition uses plain
                // Overlap. The inner loop therefore ends only when Overlap reports no overlap at
                // all.
                double lastover = sn.AugmentedOverlap();
                int ctr = 0;
                int ctr2 = 0;
                int ctr3 = 0;

                sn.ActivateAll();
                while (sn.Overlap() > 0)
                {
                    Application.DoEvents();
                    if (CoreAPI.IsEscapeDown())
                    {
                        quit = true;
                        break;
                    }
                    // Penalties are reset after more than ctrmax passes since the last reset, or
                    // at random with a chance of 1 in 1000 per pass, and all parts are
                    // reactivated.
                    if(ctr2 > ctrmax || rnd.NextDouble() < 0.001)
                    {
                        ctr2 = 0;
                        sn.ResetPenalties();
                        sn.ActivateAll();
                    }
                    // After more than ctrmax2 passes without a reset of ctr3, the shrink fraction
                    // is multiplied by 0.7: 1% becomes 0.7% and then 0.49%. The target is
                    // recomputed from the width before this round, e.g. 1000 becomes 993, and a
                    // magenta line marks it.
                    if(ctr3 > ctrmax2)
                    {
                        ctr3 = 0;
                        removal *= 0.7;
                        nlen = cwidth * (1.0 - removal);
                        if (nlen < minlen)
                            nlen = minlen;
                        sn.SetLength(nlen);
                        sn.ActivateAll();
                        
                        Line2d l2 = new Line2d(sn.sheet.TopRight, sn.sheet.BottomRight);
                        parts.Add(CadAPI.AddLine(l2, CadColor.Magenta));
                        CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    }
                    int movesmade = 0;
                    if (rnd.NextDouble() < 0.001)
                        sn.ActivateAll();
                    //Shuffle heuristic
                    Calc.RandomShuffle(indices, rnd);
                    foreach (int i in indices)
                    {
                        if (sn.parts[i].active)
                        {
                            Application.DoEvents();
                            sn.MovePart(i);
                            movesmade++;
                        }
                    }
                    movsum += movesmade;
                    double nextover = sn.AugmentedOverlap();
                    // imp is the old overlap divided by the new one. A pass counts as stalled when
                    // nothing moved or imp lies in [1, 1.001): 100 to 99.95 gives about 1.0005,
                    // which is stalled, so penalties are raised. A rise to 101 gives imp below 1,
                    // which simply becomes the new baseline.
                    double imp = lastover / nextover;
                    if (nextover > lastover)
                        imp = lastover / nextover;
                    if (movesmade == 0 || (imp >= 1.0 && imp < 1.001))
                    {
                        lastover = sn.AugmentedOverlap();
                        sn.Penalize();
                    }
                    else
                    {
                        lastover = nextover;
                    }
                    ctr++;
                    ctr2++;
                    ctr3++;
                    count++;
                    // ctr counts inner passes for the current target length; a forced garbage
                    // collection runs every 50000 of them.
                    if (ctr % 50000 == 0)
                        GC.Collect();
                    // The status line refreshes every 300 passes or while Ctrl is held. Holding
                    // Ctrl also replots the layout on every pass.
                    if (ctr % 300 == 0 || CoreAPI.IsControlDown())
                        CoreAPI.TemporaryInfoText = sw.Elapsed.ToString() + " Overlap=" + lastover.ToString()
                            + " Overlap2=" + sn.Overlap().ToString() + " MovesMadeAverage=" + ((double)movsum / (double)count).ToString();
                    if (CoreAPI.IsControlDown())
                        PlotSolution(sn, parts);
                }
            }

            // Final rates: eltime is inner passes per second, segtime times 1000 is StripNest
            // evaluations per second, and avgmoves is the average number of part moves per pass.
            double eltime = (double)count / ((double)sw.ElapsedMilliseconds * 0.001);
            double segtime = (double)sn.totcount / ((double)sw.ElapsedMilliseconds);
            double avgmoves = (double)movsum / (double)count;

            CoreAPI.EchoLine(IGL.GetString("LNG_OVERLAP_COEFFS_PER_SECOND") + count.ToString() + 
                IGL.GetString("LNG_COEFFS_PER_SECOND") + eltime.ToString() +
                IGL.GetString("LNG_EVALUATIONS") + sn.totcount.ToString() +
                IGL.GetString("LNG_EVALUATIONS_PER_SEC") + (segtime * 1000.0).ToString() +
                IGL.GetString("LNG_MOVES_MADE") + movsum.ToString() +
                IGL.GetString("LNG_MOVES_AVERAGE_PER_OVERLAP") + avgmoves.ToString());
        }

        /// <summary>
        /// Erases every entity whose node is in the list, including the blue and magenta limit
        /// lines that ProperLoop appends. It then refills the list with fresh part plots and a
        /// yellow line at the strip's right edge, so the next call erases exactly what this one
        /// drew.
        /// </summary>
        private void PlotSolution(StripNest sn, List<LinkListNode<Entity>> parts)
        {
            CoreAPI.CurrentDrawing.EraseEntities(parts);
            parts.Clear();
            foreach (StripPart p in sn.parts)
                parts.Add(p.Plot());
            Line2d l = new Line2d(sn.sheet.TopRight, sn.sheet.BottomRight);
            parts.Add(CadAPI.AddLine(l, CadColor.Yellow));
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Parses the assembly XML into sheet regions, part regions, per-part rotation angle lists
        /// and per-part quantities. Element and attribute names come from the localized string
        /// table, except the POLYGON tag.
        /// </summary>
        private void ReadXML(string p, List<Region2d> sheets, List<Region2d> polys, List<List<int>> rots, List<int> qtys)
        {
            XmlDocument d = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external resources that the
            // document references.
            d.XmlResolver = null;
            d.Load(p);
            var polys2 = d.GetElementsByTagName("POLYGON");
            Point2d orig = new Point2d(0, 0);
            // Only the first assembly element is read; its flipped text decides whether every
            // polygon is mirrored in y.
            XmlNode assembly = d.GetElementsByTagName(IGL.GetString("LNG_LOAD_ASSEMBLY"))[0];
            string asm_name = assembly[IGL.GetString("LNG_NAME")].InnerText;
            string asm_stamp = assembly[IGL.GetString("LNG_LOAD_STAMP_POS")].InnerText;
            string asm_flipped = assembly[IGL.GetString("LNG_LOAD_FLIPPED")].InnerText;
            XmlNode parts = assembly[IGL.GetString("LNG_LOAD_PARTS")];
            XmlNode geomlist = assembly[IGL.GetString("LNG_LOAD_GEOMETRY_LIST")];
            XmlNode sheetl = parts[IGL.GetString("LNG_LOAD_SHEET_LIST")];
            XmlNode polyl = parts[IGL.GetString("LNG_LOAD_POLY_LIST")];
            // Each sheet entry becomes one region. Its polygon children are looked up by id in the
            // geometry list, and each polygon is reversed unless its direction text equals the
            // localized CW value.
            foreach (XmlNode k in sheetl.ChildNodes)
            {
                if (k.Name != IGL.GetString("LNG_LOAD_SHEET"))
                    continue;
                Region2d useshtreg = new Region2d();
                foreach (XmlNode l in k.ChildNodes)
                {
                    if (l.Name == IGL.GetString("LNG_LOAD_POLYGON"))
                    {
                        Poly2d usepoly = new Poly2d();
                        string id = l.Attributes[IGL.GetString("LNG_LOAD_POLY_ID")].InnerText;
                        string dir = l.Attributes[IGL.GetString("LNG_LOAD_POLY_DIR")].InnerText;
                        ReadPoly(usepoly, id, geomlist, asm_flipped == IGL.GetString("LNG_LOAD_UP"));
                        if (dir != IGL.GetString("LNG_LOAD_CW"))
                            usepoly.Reverse();
                        useshtreg.Add(usepoly);
                    }
                }
                sheets.Add(useshtreg);
            }
            // Part entries are recognized by the same sheet element name as sheet entries. Each
            // accepted entry adds exactly one item to qtys, rots and polys, so the three lists
            // stay aligned by index.
            foreach (XmlNode k in polyl.ChildNodes)
            {
                if (k.Name != IGL.GetString("LNG_LOAD_SHEET"))
                    continue;
                qtys.Add(int.Parse(k.Attributes[IGL.GetString("LNG_LOAD_QUANTITY")].InnerText));
                XmlElement rotl = k[IGL.GetString("LNG_LOAD_ROT_LIST")];
                List<int> rot = new List<int>();
                foreach (XmlNode l in rotl.ChildNodes)
                {
                    if (l.Name != IGL.GetString("LNG_LOAD_ROTATION"))
                        continue;
                    rot.Add(int.Parse(l.Attributes[IGL.GetString("LNG_LOAD_ANGLE")].InnerText));
                }
                rots.Add(rot);
                Region2d useshtreg = new Region2d();
                foreach (XmlNode l in k.ChildNodes)
                {
                    if (l.Name == IGL.GetString("LNG_LOAD_POLYGON"))
                    {
                        Poly2d usepoly = new Poly2d();
                        string id = l.Attributes[IGL.GetString("LNG_LOAD_POLY_ID")].InnerText;
                        string dir = l.Attributes[IGL.GetString("LNG_LOAD_POLY_DIR")].InnerText;
                        ReadPoly(usepoly, id, geomlist, asm_flipped == IGL.GetString("LNG_LOAD_UP"));
                        if (dir != IGL.GetString("LNG_LOAD_CW"))
                            usepoly.Reverse();
                        useshtreg.Add(usepoly);
                    }
                }
                polys.Add(useshtreg);
            }
            
            return;
        }

        /// <summary>
        /// Finds the first POLYGON child whose id attribute matches and reads its first geometry
        /// child into pl. Line start and end y values are multiplied by -1 when flip is set, so y
        /// 20 becomes -20. pl stays empty when no id matches.
        /// </summary>
        private void ReadPoly(Poly2d pl, string id, XmlNode polygons, bool  flip)
        {
            double neg = 1;
            if(flip)
                neg = -1;
            foreach (XmlNode k in polygons.ChildNodes)
            {
                if (k.Name != "POLYGON")
                    continue;
                if (k.Attributes[IGL.GetString("LNG_LOAD_POLYGON_ID")].InnerText != id)
                    continue;
                foreach(XmlNode l in k.ChildNodes)
                {
                    if(l.Name != IGL.GetString("LNG_LOAD_POLY_GEOM"))
                        continue;
                    foreach(XmlNode m in l.ChildNodes)
                    {
                        if(m.Name == IGL.GetString("LNG_LOAD_LINE"))
                        {
                            double sx = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_STARTX")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double ex = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_ENDX")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double sy = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_STARTY")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double ey = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_ENDY")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            Line2d tmp = new Line2d(sx, sy * neg, ex, ey * neg);
                            pl.Add(tmp);
                        }else if(m.Name == IGL.GetString("LNG_LOAD_ARC"))
                        {
                            double sx = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_STARTX")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double ex = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_ENDX")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double sy = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_STARTY")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double ey = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_LINE_ENDY")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double cx = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_ARC_CENTERX")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double cy = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_ARC_CENTERY")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double r = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_ARC_RADIUS")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double sa = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_ARC_STARTANGLE")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double ea = double.Parse(m.Attributes[IGL.GetString("LNG_LOAD_ARC_ENDANGLE")].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            System.Windows.Forms.MessageBox.Show(IGL.GetString("LNG_FULL_CIRCLE_WARNING"));
                        }
                    }
                    // When the end of the outline lies within 0.001 of its start, Pop is called on
                    // the polyline before it is marked closed.
                    if(pl.Start.Distance(pl.End) <= 0.001)
                    {
                        pl.Pop();
                    }
                    pl.Closed = true;
                    // Returning here means only the first geometry element of the matching polygon
                    // is ever read.
                    return;
                }
            }
        }

        /// <summary>
        /// Nests the selected load entities onto each selected sheet entity with an exact
        /// NestEngine. Every load may take rotations of 0, 90, 180 and 270 degrees. The sheets that
        /// receive parts are sorted and handed to ImproveNormal.
        /// </summary>
        private void TestNormalNest()
        {
            NestEngine ne = new NestEngine(new Random());
            ne.ExactNesting = true;
            double griddist = 0.1;
            ne.GridSize = griddist;
            ne.PartDistance = 0;
            ne.Corner = StartCorner.BottomLeft;
            ne.Direction = NestDirection.Horizontal;
            List<NormalSheet> nesheets = new List<NormalSheet>();
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_NORMAL_SHEETS"), null, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            if (isel.SelectedEntites.Count <= 0)
                return;
            Extents2d ext = isel.SelectedEntites[0].Data.Extents;
            // The grid step is replaced by the first selected sheet's height divided by 1000, e.g.
            // 1500 gives 1.5.
            ne.GridSize = ext.Height / 1000;
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                Region2d r = l.Data.ToRegion();
                Sheet s = new Sheet(ne, r.Polys, 1, 0);
                nesheets.Add(new NormalSheet(s));
            }

            isel = new InputSelect(IGL.GetString("LNG_SELECT_NORMAL_LOADS"), null, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<NestPart> tonest = new List<NestPart>();
            Dictionary<NestPart, LinkListNode<Entity>> load = new Dictionary<NestPart, LinkListNode<Entity>>();
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                Region2d r = l.Data.ToRegion();
                NestPart np = new NestPart(ne, r.Polys);
                np.Rotation.Clear();
                np.Rotation.Add(0);
                np.Rotation.Add(Constant.PIby2);
                np.Rotation.Add(Constant.PI);
                np.Rotation.Add(Constant.PIby2 + Constant.PI);
                ne.AddPart(np);
                load[np] = l;
                tonest.Add(np);
            }
            // The part list is sorted with NestPart's own ordering before any sheet is nested.
            tonest.Sort();

            List<NormalSheet> goodsheets = new List<NormalSheet>();
            foreach (NormalSheet ns in nesheets)
            {
                ne.SetSheet(ns.sheet);
                SheetResult res = ne.Nest(tonest);
                // A sheet is kept only if Nest returned a result with at least one placement. Its
                // placed parts are recorded, and it is drawn in red.
                if (res != null && res.Count > 0)
                {
                    List<NestPart> temp = new List<NestPart>();
                    foreach (Result r in res.Result)
                    {
                        temp.Add(r.prt);
                    }
                    ns.res = res;
                    ns.parts = temp;
                    ns.PlotSheet(CadColor.Red);
                    goodsheets.Add(ns);
                }
            }
            if (goodsheets.Count > 0)
            {
                goodsheets.Sort();
                ImproveNormal(ne, goodsheets);
            }
            return;
        }

        /// <summary>
        /// Repeats while at least two sheets remain: the first sheet after sorting is the
        /// reference, and its parts form a pool. The pool is pushed into the other sheets until at
        /// least one of them improves. An empty pool means the reference sheet is cleared and
        /// dropped; otherwise the remaining pool is nested back onto it.
        /// </summary>
        private void ImproveNormal(NestEngine engine, List<NormalSheet> sheets)
        {
            while (true)
            {
                for (int i = 1; i < sheets.Count; i++)
                    sheets[i].PlotSheet(CadColor.Green);
                if (sheets.Count < 2)
                    return;
                NormalSheet refsheet = sheets[0];
                refsheet.PlotSheet(CadColor.Blue);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                List<NestPart> pool = new List<NestPart>(refsheet.parts);
                bool goodsolution = false;
                // The inner loop runs until some sheet accepts an improvement, so it keeps
                // retrying every other sheet until then or until Escape.
                while (!goodsolution)
                {
                    for (int i = 1; i < sheets.Count; i++)
                    {
                        if (CoreAPI.IsEscapeDown())
                            return;
                        Application.DoEvents();
                        if (ImproveNormalSheet(engine, sheets[i], pool))
                        {
                            goodsolution = true;
                            sheets[i].PlotSheet(CadColor.Yellow);
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        }
                        if (pool.Count <= 0)
                            break;
                    }
                }
                if (pool.Count > 0)
                {
                    if (goodsolution)
                    {
                        // The leftover pool is nested on the reference sheet again. If that yields
                        // no placement, the whole improvement ends.
                        refsheet.parts = pool;
                        refsheet.Activate();
                        engine.SetSheet(refsheet.sheet);
                        SheetResult res = engine.Nest(pool);
                        if (res == null || res.Count <= 0)
                            return;
                        List<NestPart> temp = new List<NestPart>();
                        foreach (Result r in res.Result)
                            temp.Add(r.prt);
                        refsheet.res = res;
                        refsheet.parts = temp;
                    }
                } else
                {
                    refsheet.Clear();
                    refsheet.PlotSheet(CadColor.Blue);
                    sheets.RemoveAt(0);
                }
                sheets.Sort();
            }
        }

        /// <summary>
        /// Pools the sheet's parts with the waiting parts, resetting every Nested counter, and
        /// tries up to 10 orders. The first order that raises the sheet's utilization by more than
        /// 1e-9 splits the parts by Nested into sheet parts and pool, and the method returns true.
        /// </summary>
        private bool ImproveNormalSheet(NestEngine engine, NormalSheet sheet, List<NestPart> pool)
        {
            List<NestPart> all = new List<NestPart>();
            foreach (NestPart np in sheet.parts)
            {
                np.Nested = 0;
                all.Add(np);
            }
            foreach (NestPart np in pool)
            {
                np.Nested = 0;
                all.Add(np);
            }

            List<NestPart> origorder = new List<NestPart>(all);
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown())
                    return false;
                engine.SetSheet(sheet.sheet);
                SheetResult sr = engine.Nest(all);
                if (sr.UtilSheet > sheet.res.UtilSheet + 1e-9)
                {
                    sheet.res = sr;
                    pool.Clear();
                    sheet.parts.Clear();
                    foreach (NestPart pt in all)
                    {
                        if (pt.Nested <= 0)
                            pool.Add(pt);
                        else
                            sheet.parts.Add(pt);
                    }
                    return true;
                }
                // Each retry starts again from the original order plus one to three random swaps,
                // so swaps do not pile up across attempts.
                all.Clear();
                foreach (NestPart np in origorder)
                {
                    np.Nested = 0;
                    all.Add(np);
                }
                Mutate2(all, engine.rnd);
            }
            return false;
        }

        /// <summary>
        /// Rectangle nesting on one sheet: the sheet and the parts are taken from the extents of
        /// the picked entities, with zero distance between parts.
        /// </summary>
        private void TestRectNest()
        {
            LinkListNode<Entity> selsheet;
            if (CoreAPI.SelectEntity(out selsheet, IGL.GetString("LNG_SELECT_RECTNEST_SHEET")) != InputResult.OK)
                return;
            RectSheet sheet = new RectSheet(selsheet.Data.Extents);
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_REFERENCE_POLYGON"), null, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<RectPart> parts = new List<RectPart>();
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                parts.Add(new RectPart(l.Data.Extents, l, 1, IGL.GetString("LNG_REFERENCE")));
            }
            SingleSheetNest(sheet, parts, 0);
        }

        /// <summary>
        /// Rectangle search on one sheet until Escape. Each try places the parts in their current
        /// order and keeps the best order. The next try restores that order, reactivates all parts
        /// and applies one to three random swaps.
        /// </summary>
        private void SingleSheetNest(RectSheet sheet, List<RectPart> rects, double partdist)
        {
            Random rnd = new Random();
            double usarea = 0;
            int count = 0;
            int ctr = 0;
            // The initial order puts the longest side first: a 100 by 30 part (100) comes before a
            // 60 by 60 part (60).
            rects.Sort(delegate (RectPart p1, RectPart p2) { return Math.Max(p2.part.Width, p2.part.Height).CompareTo(Math.Max(p1.part.Width, p1.part.Height)); });
            List<RectPart> toplot = new List<RectPart>(rects);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            RectangleTestNest trn = new RectangleTestNest(true);
            while (true)
            {
                if (CoreAPI.IsEscapeDown())
                    break;
                Application.DoEvents();
                List<RectPart> res = trn.Calculate(sheet, rects, partdist);
                sheet.parts = res;
                sheet.Update();
                if (ctr % 1000 == 0)
                {
                    double pps = 0.0;
                    // pps is elapsed milliseconds per iteration: 1000 iterations in 2000 ms give
                    // 2.
                    if (ctr > 0)
                        pps = 1.0 / ((double)ctr / (double)sw.ElapsedMilliseconds);
                    CoreAPI.TemporaryInfoText = ctr.ToString() + IGL.GetString("LNG_ITERATIONS_WITH_BEST") + res.Count.ToString() + IGL.GetString("LNG_ITERATIONS_IN") + sw.Elapsed.TotalSeconds.ToString() + IGL.GetString("LNG_ITERATIONS_AVERAGE") + (pps).ToString() + IGL.GetString("LNG_ITERATIONS_EXACT");
                }
                ctr++;
                // The first result is always accepted (usarea 0). After that, a result wins if it
                // places more parts, or the same number with a shorter sheet Length: 5 parts at
                // 800, then 5 at 780, then 6 at 900 are each accepted.
                if (usarea == 0 || (sheet.Length < usarea && sheet.Count == count) || sheet.Count > count)
                {
                    toplot.Clear();
                    // toplot records the order that produced the accepted result, i.e. the mutated
                    // order tried in this iteration.
                    foreach (RectPart r in rects)
                        toplot.Add(r);
                    usarea = sheet.Length;
                    count = sheet.Count;
                    sheet.PlotSheet(CadColor.Red);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                }

                rects.Clear();
                foreach (RectPart r in toplot)
                {
                    r.active = true;
                    rects.Add(r);
                }
                Mutate(rects, rnd);
            }
        }

        /// <summary>
        /// Asks for material and machine, then for the minimum part distance, starting from the
        /// material's value. A single selected sheet goes to SingleSheetNest, several go to the
        /// multi-sheet path.
        /// </summary>
        private void TestMultiRectNest()
        {
            if (!CamAPI.GetMatMac(out Material2 mat, out Machine2 mac))
                return;
            double partdist = mat.PartDistance;
            if (CoreAPI.GetDouble(ref partdist, IGL.GetString("LNG_SPECIFY_MIN_PART_DISTANCE"), 0) != InputResult.OK)
                return;
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_SHEET_BOUNDS"), null, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<RectSheet> usesheets = new List<RectSheet>();
            foreach(LinkListNode<Entity> l in isel.SelectedEntites)
            {
                usesheets.Add(new RectSheet(l.Data.Extents));
            }
            isel = new InputSelect(IGL.GetString("LNG_SELECT_REFERENCE_POLYGON"), null, InputSelectStyle.Reselect);
            if (isel.Activate() != InputResult.OK)
                return;
            List<RectPart> useparts = new List<RectPart>();
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                useparts.Add(new RectPart(l.Data.Extents, l, 1, IGL.GetString("LNG_REFERENCE")));
            }
            if(usesheets.Count == 1)
            {
                SingleSheetNest(usesheets[0], useparts, partdist);
                return;
            }
            TestMultiRectNest(usesheets, useparts, partdist);
        }

        /// <summary>
        /// Fills the sheets in turn from one shared, sorted and once-mutated part list. Each sheet
        /// that receives parts is drawn green before CoreAPI.Halt is called, and the filled sheets
        /// are then improved.
        /// </summary>
        private void TestMultiRectNest(List<RectSheet> sheets, List<RectPart> parts, double partdist)
        {
            Random rnd = new Random();
            foreach (RectPart r in parts)
                r.active = true;
            parts.Sort(delegate (RectPart p1, RectPart p2) { return Math.Max(p2.part.Width, p2.part.Height).CompareTo(Math.Max(p1.part.Width, p1.part.Height)); });
            Mutate(parts, rnd);
            List<RectSheet> usesheets = new List<RectSheet>();
            RectangleTestNest trn = new RectangleTestNest(true);
            foreach(RectSheet s in sheets)
            {
                List<RectPart> res = trn.Calculate(s, parts, partdist);
                s.parts = res;
                s.Update();
                if(s.Count > 0)
                {
                    usesheets.Add(s);
                    s.PlotSheet(CadColor.Green);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    CoreAPI.Halt();
                }
            }
            Improve(usesheets, rnd, partdist);
        }

        /// <summary>
        /// Rectangle version of ImproveNormal. Other sheets are tried from last to second with a
        /// 100 ms budget each. A leftover pool is nested back onto the reference sheet with a 300
        /// ms budget, aiming for its previous Length. The totals are refreshed after every round.
        /// </summary>
        private void Improve(List<RectSheet> sheets, Random rnd, double partdist)
        {
            if (sheets.Count <= 0)
                return;
            sheets.Sort();
            CalcTotal(sheets, 0);
            double limit = 100;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (true)
            {
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                if (sheets.Count < 2)
                    return;
                RectSheet refsheet = sheets[0];
                // The reference sheet's Length is saved before its parts are moved to the pool and
                // is passed to NestSheet as its target.
                double usarea = refsheet.Length;
                for (int i = 1; i < sheets.Count; i++)
                    sheets[i].PlotSheet(CadColor.Green);
                refsheet.PlotSheet(CadColor.Blue);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                List<RectPart> pool = new List<RectPart>(refsheet.parts);
                bool goodsolution = false;
                while (!goodsolution)
                {
                    for (int i = sheets.Count - 1; i > 0; i--)
                    {
                        if (CoreAPI.IsEscapeDown())
                            return;
                        Application.DoEvents();
                        if (ImproveSheet(sheets[i], pool, limit, rnd, partdist))
                        {
                            goodsolution = true;
                            sheets[i].PlotSheet(CadColor.Yellow);
                            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                        }
                        if (pool.Count <= 0)
                            break;
                    }
                }
                if (pool.Count > 0)
                {
                    if (goodsolution)
                    {
                        refsheet.Clear();
                        // If the reference sheet cannot take back all pooled parts within the time
                        // budget, the improvement stops.
                        if (!NestSheet(refsheet, pool, usarea, 300, rnd, partdist))
                            return;
                    }
                }
                else
                {
                    refsheet.Clear();
                    refsheet.PlotSheet(CadColor.Blue);
                    sheets.RemoveAt(0);
                }
                sheets.Sort();
                CalcTotal(sheets, sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Copies the parts as new single-quantity RectParts, sorts them, and tries orders until
        /// lim milliseconds pass. A result replaces the sheet's current result if it places more
        /// parts, or the same number with a smaller height of the placed parts' union. The method
        /// returns true early once all parts fit within util, or when the only part is placed.
        /// </summary>
        private bool NestSheet(RectSheet sheet, List<RectPart> parts, double util, double lim, Random rnd, double partdist)
        {
            sheet.Clear();
            List<RectPart> mutatedparts = new List<RectPart>();
            foreach(RectPart r in parts)
            {
                mutatedparts.Add(new RectPart(r.part, r.ent, 1, IGL.GetString("LNG_REFERENCE")));
            }
            mutatedparts.Sort();
            List<RectPart> origorder = new List<RectPart>();
            foreach (RectPart r in mutatedparts)
                origorder.Add(r);
            RectangleTestNest trn = new RectangleTestNest(true);
            double maxy = 0;
            int maxcount = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < lim)
            {
                Application.DoEvents();
                List<RectPart> results = trn.Calculate(sheet, mutatedparts, partdist);
                double usarea = 0;
                Extents2d ext = new Extents2d();
                foreach (RectPart r in results)
                {
                    usarea += r.area;
                    ext.Append(r.part);
                }
                if (results.Count > maxcount || (ext.Height < maxy && results.Count == maxcount))
                {
                    maxcount = results.Count;
                    maxy = ext.Height;
                    sheet.parts = results;
                    sheet.Update();
                    // util is a length from the caller, compared here with the height of the
                    // placed parts' bounding box.
                    if (maxy <= util && maxcount >= parts.Count)
                        return true;
                    if (maxcount == parts.Count && maxcount == 1)
                        return true;
                }
                mutatedparts.Clear();
                foreach (RectPart r in origorder)
                {
                    r.active = true;
                    mutatedparts.Add(r);
                }
                Mutate(mutatedparts, rnd);
            }
            // When time runs out, success means the sheet ended up holding at least as many parts
            // as were requested.
            if (sheet.Count < parts.Count)
                return false;
            return true;
        }

        /// <summary>
        /// Pools copies of the sheet's parts with the waiting parts and tries orders for lim
        /// milliseconds. The first result whose area utilization beats the sheet's by more than
        /// 1e-9 is kept. parts is then refilled with the entries still flagged active, which become
        /// the new pool.
        /// </summary>
        private bool ImproveSheet(RectSheet sheet, List<RectPart> parts, double lim, Random rnd, double partdist)
        {
            List<RectPart> mutatedparts = new List<RectPart>();
            foreach (RectPart r in sheet.parts)
                mutatedparts.Add(new RectPart(r.part, r.ent, 1, IGL.GetString("LNG_REFERENCE")));
            foreach (RectPart r in parts)
                mutatedparts.Add(new RectPart(r.part, r.ent, 1, IGL.GetString("LNG_REFERENCE")));
            List<RectPart> origorder = new List<RectPart>();
            foreach (RectPart r in mutatedparts)
                origorder.Add(r);
            RectangleTestNest trn = new RectangleTestNest(true);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // No DoEvents runs in this loop, so the window stays unresponsive for up to lim
            // milliseconds per call.
            while (sw.ElapsedMilliseconds < lim)
            {
                List<RectPart> results = trn.Calculate(sheet, mutatedparts, partdist);
                double usarea = 0;
                foreach (RectPart r in results)
                {
                    usarea += r.area;
                }
                if (usarea / sheet.sheet.Area > sheet.UtilSheet + 1e-9)
                {
                    sheet.parts = results;
                    sheet.Update();
                    parts.Clear();
                    foreach (RectPart p in mutatedparts)
                    {
                        if (p.active)
                            parts.Add(p);
                    }
                    return true;
                }
                mutatedparts.Clear();
                foreach (RectPart r in origorder)
                {
                    r.active = true;
                    mutatedparts.Add(r);
                }
                Mutate(mutatedparts, rnd);
            }
            return false;
        }

        /// <summary>
        /// Shows the mean sheet utilization, as a percentage, with part and sheet counts and the
        /// elapsed time. Every sheet's UtilSheet is summed, but only sheets with parts are counted:
        /// sheets at 0.8 and 0.6 give 0.7, shown as 70.
        /// </summary>
        private double CalcTotal(List<RectSheet> sheets, long ms)
        {
            double tot = 0;
            int countsheets = 0;
            int countparts = 0;
            foreach (RectSheet s in sheets)
            {
                tot += s.UtilSheet;
                if (s.Count > 0)
                    countsheets++;
                countparts += s.Count;
            }
            tot /= countsheets;
            CoreAPI.TemporaryInfoText = Format.RealToString(tot * 100.0, 6) + IGL.GetString("LNG_CALC_TOTAL_FOR")
                                + countparts.ToString() + IGL.GetString("LNG_CALC_TOTAL_PARTS_IN")
                                + countsheets.ToString() + IGL.GetString("LNG_CALC_TOTAL_SHEETS_IN")
                                + ms.ToString() + IGL.GetString("LNG_CALC_TOTAL_MILLISECONDS");
            return tot;
        }

        /// <summary>
        /// Applies one swap with probability 0.5, two with 0.3 and three with 0.2.
        /// </summary>
        private void Mutate(List<RectPart> tonest, Random rnd)
        {
            double rand = rnd.NextDouble();
            if (rand < 0.5)
            {
                Swap(tonest, rnd);
            }
            else if (rand < 0.8)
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

        /// <summary>
        /// Swaps two random positions. The second index is redrawn until its entry differs by ==
        /// from the first, so one call never swaps an entry with itself. Lists with fewer than two
        /// entries are left as they are.
        /// </summary>
        private static void Swap(List<RectPart> tonest, Random rnd)
        {
            if (tonest.Count < 2)
                return;
            int a = rnd.Next(tonest.Count);
            int b = rnd.Next(tonest.Count);
            while (tonest[b] == tonest[a])
                b = rnd.Next(tonest.Count);
            RectPart old = tonest[a];
            tonest[a] = tonest[b];
            tonest[b] = old;
        }

        /// <summary>
        /// Mutate for NestPart lists, with the same odds of one, two or three swaps.
        /// </summary>
        private void Mutate2(List<NestPart> tonest, Random rnd)
        {
            double rand = rnd.NextDouble();
            if (rand < 0.5)
            {
                Swap2(tonest, rnd);
            }
            else if (rand < 0.8)
            {
                Swap2(tonest, rnd);
                Swap2(tonest, rnd);
            }
            else
            {
                Swap2(tonest, rnd);
                Swap2(tonest, rnd);
                Swap2(tonest, rnd);
            }
        }

        /// <summary>
        /// Swap for NestPart lists, with the same redraw rule.
        /// </summary>
        private static void Swap2(List<NestPart> tonest, Random rnd)
        {
            if (tonest.Count < 2)
                return;
            int a = rnd.Next(tonest.Count);
            int b = rnd.Next(tonest.Count);
            while (tonest[b] == tonest[a])
                b = rnd.Next(tonest.Count);
            NestPart old = tonest[a];
            tonest[a] = tonest[b];
            tonest[b] = old;
        }

        /// <summary>
        /// Requires the picked entity to be an EntitySheet and otherwise returns silently. Each
        /// selected polyline is copied, and only its extents are added as a part with quantity 1
        /// before Compute runs.
        /// </summary>
        private void GNest()
        {
            LinkListNode<Entity> sel;
            if (CoreAPI.SelectEntity(out sel, IGL.GetString("LNG_SELECT_RECTNEST_SHEET")) != InputResult.OK)
                return;
            if (!(sel.Data is EntitySheet))
                return;
            GuillotineNest gn = new GuillotineNest((sel.Data as EntitySheet).Extents);
            InputSelect isel = new InputSelect(IGL.GetString("LNG_SELECT_REFERENCE_POLYGONS"), null, InputSelectStyle.UseExisting);
            isel.Filter += e => e is EntityPoly;
            if (isel.Activate() != InputResult.OK)
                return;
            foreach (LinkListNode<Entity> l in isel.SelectedEntites)
            {
                Poly2d p = new Poly2d((l.Data as EntityPoly).Poly);
                gn.AddPart(p.Extents, 1, true);
            }
            gn.Compute();
        }
        #endregion 

    }
}
