/*
 * Places lead-ins and lead-outs on part contours, either by hand or automatically, and records
 * each result as a contour cut operation. Execute shows the dialog over and over, and each pass
 * goes to one of three modes. The free and single modes work on click positions. The auto mode
 * sorts the contours of the selected parts and plans their cuts. Before placing leads, the command
 * builds a collision grid from every part's geometry under each ghost transform. A placement is
 * kept only if the lead passes that grid, and automatic placements then add their own geometry to
 * it. A Lisp engine exposes SetLead, and SetContourData writes contour facts into engine
 * variables, so an optional script can swap the lead used for each contour. Shared state is the
 * material and machine, the collision grid, the static point-in-polygon grid and the list of uncut
 * contour paths that the redraw handler highlights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DORROTRA.ILISP;

namespace Cam2d2
{
    /// <summary>
    /// User command that registers the contour-cut action and keeps per-run state in instance
    /// fields (engine, grids, material, machine, escape flag) that its methods read and reset.
    /// </summary>
    public class CommandContourCut : IUserCommand
    {
        /// <summary>
        /// Supplies the display name and unique id; the shortcut is passed by ref and left
        /// unchanged.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ContourCut;
            unique_id = ad.ajm.smj();
        }

        /// <summary>
        /// Lisp builtin registered in Init: builds a Lead from script arguments and stores it in
        /// one of four engine variables, which AutoOnPart reads back after running the user script.
        /// </summary>
        private object SetLead(LispEngine l, DORROTRA.ILISP.Cons args)
        {
            int SetWhat = 0;
            string Name = ad.ajm.dkb();
            double InLength = 4.00;
            double Overcut = 4.00;
            double InAngle = 0.00;
            double OutAngle = 0.00;
            double OutLength = 4.00;
            double InRadius = 0.00;
            double OutRadius = 0.00;
            double DynMax = 0.00;
            int Piercing = 0;


            // Arguments are read positionally in this order: slot, name, in length, overcut, out
            // length, in angle, out angle, in radius, out radius, dynamic max, piercing, which
            // differs from the order the locals are declared in. Each ref call starts from the
            // local's initial value.
            l.GetIntArg(ref args, ref SetWhat);
            l.GetStringArg(ref args, ref Name);
            l.GetNumberArg(ref args, ref InLength);
            l.GetNumberArg(ref args, ref Overcut);
            l.GetNumberArg(ref args, ref OutLength);
            l.GetNumberArg(ref args, ref InAngle);
            l.GetNumberArg(ref args, ref OutAngle);
            l.GetNumberArg(ref args, ref InRadius);
            l.GetNumberArg(ref args, ref OutRadius);
            l.GetNumberArg(ref args, ref DynMax);
            l.GetIntArg(ref args, ref Piercing);
            l.CheckArgSentinel(args);

            // Script angles are in degrees and converted to radians, e.g. 90 becomes PI/2, about
            // 1.5708.
            InAngle *= (Math.PI / 180.0);
            OutAngle *= (Math.PI / 180.0);

            Lead L = null;

            // SetWhat selects the target variable below; a value outside 0..3 is reported, and if
            // Errors.Error returns, no branch matches and nothing is stored.
            if (SetWhat < 0 || SetWhat > 3)
            {
                Errors.Error(l, ad.ajm.smk());
            }

            // Piercing must fit the PiercingType range 0..6 before it is cast below.
            if (Piercing < 0 || Piercing > 6)
            {
                Errors.Error(l, ad.ajm.sml());
            }

            // The overcut argument is not passed to the constructor; it only takes effect below as
            // the dynamic minimum length.
            L = new Lead(Name, InLength, InRadius, InAngle, OutLength, OutRadius, OutAngle, DynMax, (PiercingType)Piercing);
            // An overcut shorter than the in length turns the lead dynamic, with the overcut as
            // its shortest in length. Example: in length 4 with overcut 2 gives a dynamic lead
            // shortening to 2; the defaults 4 and 4 leave it static.
            if (Overcut < InLength)
            {
                L.Dynamic = true;
                L.DynamicMinLength = Overcut;
            }
            // Slots map to the variables AutoOnPart reads as external (0), internal (1), corner
            // (2) and alternative (3) lead.
            if (SetWhat == 0)
                l[ad.ajm.smm()] = L;
            else if (SetWhat == 1)
                l[ad.ajm.smn()] = L;
            else if (SetWhat == 2)
                l[ad.ajm.smo()] = L;
            else if (SetWhat == 3)
                l[ad.ajm.smp()] = L;

            // The builtin yields nil to the script; its effect is the engine variable set above.
            return null;
        }

        /// <summary>
        /// Publishes one contour's properties and the dialog settings as engine variables for the
        /// user script. It must run before L.DoString in AutoOnPart. The nested-hole flag depends
        /// on PIPGrid, which PartGrid builds whenever a script is in use.
        /// </summary>
        public static void SetContourData(LispEngine l, DALVEREX.Genamo.Poly2d pl, Quality q, double gap, int gapmode, int leadfac, bool tabx, bool taby, double tabxsize, double tabysize, bool preferblind)
        {
            // Cleared first because engine variables persist between contours, so a flag from the
            // previous contour would otherwise remain.
            l[ad.ajm.smq()] = null;
            if (pl.Closed)
            {
                l[ad.ajm.smr()] = TypeT.T;
                // Clockwise closed contours count as holes here, matching AutoOnPart, which treats
                // counter-clockwise contours as outer.
                bool hole = pl.Direction == Direction.Clockwise;
                if (hole)
                    l[ad.ajm.sms()] = TypeT.T;
                else
                    l[ad.ajm.sms()] = null;

                if (hole)
                {
                    // Candidates come from the point-in-polygon grid by this contour's extents;
                    // the flag is raised when another contour starts inside this hole.
                    var holes = PIPGrid.Collect(pl.Extents);
                    foreach (Poly2d ph in holes)
                    {
                        // A zero start distance is taken as the contour itself and skipped; break
                        // stops at the first match, since one enclosed start is enough.
                        if (ph.Start.Distance(pl.Start) > 0 && pl.Contains(ph.Start))
                        {
                            l[ad.ajm.smq()] = TypeT.T;
                            break;
                        }
                    }
                }
            }
            else
            {
                l[ad.ajm.smr()] = null;
                l[ad.ajm.sms()] = null;
            }

            l[ad.ajm.smt()] = pl.Length;
            l[ad.ajm.smu()] = pl.Area;
            l[ad.ajm.smv()] = pl.Extents.Width;
            l[ad.ajm.smw()] = pl.Extents.Height;
            // Circularity is tested with a 0.999 tolerance; the flag is T or nil like the other
            // booleans.
            l[ad.ajm.smx()] = pl.IsCircular(0.999) ? TypeT.T : null;

            // Quality is shifted by one and wrapped at 6: enum value 0 gives 1, 4 gives 5, and 5
            // gives 0.
            l[ad.ajm.smy()] = ((int)q + 1) % 6;
            l[ad.ajm.smz()] = gap;
            l[ad.ajm.sna()] = gapmode;
            l[ad.ajm.snb()] = leadfac;
            l[ad.ajm.snc()] = preferblind ? TypeT.T : null;

            l[ad.ajm.snd()] = tabx ? TypeT.T : null;
            l[ad.ajm.sne()] = taby ? TypeT.T : null;

            l[ad.ajm.snf()] = tabxsize;
            l[ad.ajm.sng()] = tabysize;
        }

        /// <summary>
        /// Loads material and machine (or defaults), registers SetLead in the engine under its Lisp
        /// name and runs the engine's setup string. Execute calls it on every run, before any
        /// script is evaluated.
        /// </summary>
        public void Init()
        {
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            L.Defun(ad.ajm.snh(), SetLead);
            L.DoString(ad.ajm.sni(), ad.ajm.snj());
        }

        /// <summary>
        /// Runs the command loop: checks the command may run and that a material and machine are
        /// set, then shows the dialog until the user cancels, presses escape in an interactive
        /// mode, or the auto algorithm succeeds on all parts.
        /// </summary>
        public void Execute()
        {
            if (!CoreAPI.clu(ad.ajm.ksa()))
                return;

            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            ContourCutForm form = new ContourCutForm(false);
            Init();

            // While the command runs, uncut contours are drawn on each world redraw; the finally
            // block unsubscribes with an equal delegate, which removes this same handler even on
            // early return or exception.
            SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
            try
            {
            escPressed = false;
            // Each pass refreshes the uncut-contour list before showing the dialog so the
            // highlight reflects cuts made in the previous pass.
            while (!escPressed)
            {
                CollectAllUncut();
                // Closing the dialog with anything but OK ends the command; the finally block
                // still restores the redraw handler.
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                connecttopart = form.ConnectToPart;
                CoreAPI.Redraw();

                CollisionDetect = form.CollisionDetect;
                if (form.Free)
                {
                    PerformFree(form);
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                }
                else
                {
                    if (form.Single)
                    {
                        PerformSingle(form);
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }
                    else
                    {
                        List<LinkListNode<Entity>> selection = null;
                        List<MultiObject> multi = null;
                        // Contour mode 3 selects individual contours, reduced to a deduplicated
                        // part list; the other modes select whole parts and pass no contour list.
                        if (form.Contour == 3)
                        {
                            multi = SelectPartContours();
                            if (multi != null)
                                selection = CreateSelection(multi);
                        }
                        else
                        {
                            selection = SelectParts();
                        }

                        // An empty or null selection ends the command rather than reopening the
                        // dialog.
                        if (selection == null || selection.Count <= 0)
                            return;

                        // A true result (every contour got a cut) ends the loop; otherwise the
                        // dialog reopens, with failed parts left selected by PerformAutoAlgorithm.
                        bool done = PerformAutoAlgorithm(form, selection, multi);
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        if (done)
                            break;
                    }
                }
            }
            }
            finally
            {
                SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
                CoreAPI.Redraw();
            }
        }

        /// <summary>
        /// Collects every contour of every non-void part in drawing coordinates and hands them to
        /// the free-placement input, which does the placement itself using the engine.
        /// </summary>
        private void PerformFree(ContourCutForm form)
        {
            List<SinglePoly> allparts = new List<SinglePoly>();
            Dictionary<EntityPart, LinkListNode<DALVEREX.DORROTRA.Entity>> pmap = new Dictionary<EntityPart, LinkListNode<Entity>>();
            CoreAPI.TraverseEntities((n) => {
                if (n.Data is EntityPart)
                {
                    EntityPart prt = n.Data as EntityPart;
                    if (!prt.Part.Part.VoidPart)
                    {
                        for(int i = 0; i < prt.Part.Part.Geometry.Count; i++)
                        {
                            Poly2d p = prt.Part.Part.Geometry[i].ToPoly();
                            p.Transform(prt.Matrix);
                            SinglePoly sp = new SinglePoly();
                            pmap[prt] = n;
                            sp.prt = prt;
                            sp.pl = p;
                            sp.idx = i;
                            sp.box = p.Extents;
                            allparts.Add(sp);
                        }
                    }
                }
            });

            if (allparts.Count <= 0)
                return;

            InputFree input = new InputFree(allparts, form, L);

            // Default from the first activation returns to the dialog; OK activates again, where
            // OK repeats the loop and Default returns; any other result sets escPressed, which
            // stops Execute's loop.
            while (true)
            {
                InputResult input_result = input.Activate();
                if (input_result == InputResult.Default)
                    return;
                else if (input_result == InputResult.OK)
                {
                    input_result = input.Activate();
                    if (input_result == InputResult.Default)
                        return;
                    else if (input_result == InputResult.OK)
                        continue;
                    else
                        escPressed = true;
                    break;
                }
                else
                {
                    escPressed = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Copied from the dialog before each placement run; when false, TryPlaceLead skips grid
        /// checks and grid updates.
        /// </summary>
        bool CollisionDetect = true;

        /// <summary>
        /// One engine per command instance, so functions registered in Init and variables set by
        /// scripts survive across contours and dialog passes.
        /// </summary>
        DORROTRA.ILISP.LispEngine L = new DORROTRALispEngine();

        /// <summary>
        /// Drawing-coordinate paths of contours lacking a contour-source operation, rebuilt by
        /// CollectAllUncut and painted by SystemEvents_OnRedrawWorld.
        /// </summary>
        List<Turtle.GFXPath> alluncut = new List<Turtle.GFXPath>();
        List<Pair<Arc2d, int>> qualityarcs = new List<Pair<Arc2d, int>>();

        /// <summary>
        /// Rebuilds the highlight list: for each non-void part, indexes with a contour-source
        /// operation are gathered first, and every other geometry index is transformed by the part
        /// matrix and turned into a path.
        /// </summary>
        private void CollectAllUncut()
        {
            alluncut.Clear();
            qualityarcs.Clear();
            CoreAPI.TraverseEntities((ent) =>
            {
                if (ent.Data is EntityPart)
                {
                    EntityPart part = ent.Data as EntityPart;
                    if (!part.Part.Part.VoidPart)
                    {
                        Set<int> cuts = new Set<int>();
                        for (int i = 0; i < part.Part.OperationsCount; i++)
                        {
                            PrepBase op = part.Part.OperationsGet(i);
                            if (op.Source == CuttingSource.Contour)
                                cuts.Add(op.Index);
                        }

                        for (int i = 0; i < part.Part.Part.Geometry.Count; i++)
                        {
                            if (!cuts.Contains(i))
                            {
                                Poly2d pl = part.Part.Part.Geometry[i].ToPoly();
                                pl.Transform(part.Matrix);
                                alluncut.Add(DirectDrawUtil.ToPath(pl));
                            }
                        }
                    }
                }
            });
            CoreAPI.Redraw();
        }

        /// <summary>
        /// Mirrors the dialog's connect-to-part option; the uncut highlight is only painted while
        /// it is true.
        /// </summary>
        private bool connecttopart = true;
        private void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            if (!connecttopart)
                return;

            e.painter.Color = 0xFFFF00;
            foreach (var pair in alluncut)
                e.painter.DrawPathT(pair);
        }

        /// <summary>
        /// Lets the user pick existing entities, filtered to non-void parts, and returns the picked
        /// list nodes.
        /// </summary>
        private static List<LinkListNode<DALVEREX.DORROTRA.Entity>> SelectParts()
        {
            InputSelect pick_parts = new InputSelect(LTF.SelectParts, null, InputSelectStyle.UseExisting);
            pick_parts.Filter += new EntityFilterDelegate((e) => { return e is EntityPart && !(e as EntityPart).Part.Part.VoidPart; });
            pick_parts.Activate();
            return pick_parts.SelectedEntites;
        }

        /// <summary>
        /// Picks individual part contours; returns null unless the pick ended with OK.
        /// </summary>
        private static List<MultiObject> SelectPartContours()
        {
            List<MultiObject> selection;
            if (CamAPI.SelectMultiplePartObjects(true, true, false, false, false, false, out selection, null, false, false, true) == InputResult.OK)
            {
                return selection;
            }
            else
                return null;
        }

        /// <summary>
        /// Reduces picked contours to their parts in first-seen order, once each. Example: contours
        /// on A, A, B give [A, B].
        /// </summary>
        private List<LinkListNode<Entity>> CreateSelection(List<MultiObject> multi)
        {
            List<LinkListNode<Entity>> ret = new List<LinkListNode<Entity>>();
            Set<LinkListNode<Entity>> set = new Set<LinkListNode<Entity>>();
            foreach (MultiObject m in multi)
            {
                if (!set.Contains(m.Part))
                {
                    set.Add(m.Part);
                    ret.Add(m.Part);
                }
            }
            return ret;
        }

        /// <summary>
        /// Click-to-place mode. It builds the collision grid and the point-in-polygon grid as
        /// needed, then places one cut per click on the contour picked by the input. Cuts go either
        /// onto a replaced copy of the part or onto a shared void part.
        /// </summary>
        private void PerformSingle(ContourCutForm form)
        {
            CollisionDetect = form.CollisionDetect;

            if (CollisionDetect)
                collisionGrid = CreateCollisionGrid(form);

            if (form.UseScript)
                PIPGrid = PartGrid();

            List<SinglePoly> allparts = new List<SinglePoly>();
            Dictionary<EntityPart, LinkListNode<DALVEREX.DORROTRA.Entity>> pmap = new Dictionary<EntityPart, LinkListNode<Entity>>();
            CoreAPI.TraverseEntities((n) => {
                if (n.Data is EntityPart)
                {
                    EntityPart prt = n.Data as EntityPart;
                    if (!prt.Part.Part.VoidPart)
                    {
                        for (int i = 0; i < prt.Part.Part.Geometry.Count; i++)
                        {
                            Poly2d p = prt.Part.Part.Geometry[i].ToPoly();
                            p.Transform(prt.Matrix);
                            SinglePoly sp = new SinglePoly();
                            pmap[prt] = n;
                            sp.prt = prt;
                            sp.pl = p;
                            sp.idx = i;
                            sp.box = p.Extents;
                            allparts.Add(sp);
                        }
                    }
                }
            });

            if (allparts.Count <= 0)
                return;

            // Each SinglePoly holds a part, a contour index, the contour in drawing coordinates
            // and its box; the input reports the clicked part, index, position, direction,
            // compensation and lead choice.
            InputSingle input = new InputSingle(allparts, form, L);

            EntityPart rest = null;
            while (true)
            {
                InputResult input_result = input.Activate();
                if (input_result == InputResult.Default)
                    break;
                else if (input_result != InputResult.OK)
                {
                    escPressed = true;
                    break;
                }

                Point2d pos = input.pos;
                Poly2d pl = input.best.Part.Part.Geometry[input.idx].ToPoly();
                pl.Transform(input.best.Matrix);
                // The click position is turned into the contour parameter where the lead will
                // attach.
                double lidpos = pl.Param(pos);
                Circle2d plc;
                // plc receives the fitted circle when the contour is near-circular at 0.95, so
                // TryPlaceLead can shorten dynamic leads on small circles.
                pl.IsCircular(out plc, 0.95);

                PrepCut prep = null;
                if (input.SelectedLead != null)
                {
                    double dmax = input.SelectedLead.DynamicMax;
                    double dmin = input.SelectedLead.DynamicMin;
                    // Ten dynamic steps i/9 run from 0 to 1, longest in length first. Example: max
                    // 10 and min 4 give 10, about 9.33, and down to 4. A static lead only gets the
                    // first step, because TryPlaceLead rejects a nonzero step for it. Placed leads
                    // are not added to the collision grid here.
                    for (int i = 0; i < 10; i++)
                    {
                        prep = TryPlaceLead(input.best.Part.Part, input.idx, pl, input.best.Tools, lidpos, input.SelectedLead, input.dir, input.comp, i / 9.0, false, plc, null, dmax, dmin);
                        if (prep != null)
                            break;
                    }
                }

                // The alternative lead gets a single try at full length, only after the selected
                // lead found no valid placement.
                if (prep == null && input.LeadAlternative != null)
                {
                    prep = TryPlaceLead(input.best.Part.Part, input.idx, pl, input.best.Tools, lidpos, input.LeadAlternative, input.dir, input.comp, 0, false, plc, null, input.LeadAlternative.DynamicMax, input.LeadAlternative.DynamicMin);
                }

                if (prep != null)
                {
                    string tag = ad.ajm.snk();
                    if (pl.Direction == Direction.Clockwise)
                        tag = ad.ajm.snl();
                    prep.Name = ad.ajm.snm() + tag;
                
                    // The part is copied with its own PartInstance before editing, so other
                    // entities sharing the old instance keep their operations.
                    if (form.ConnectToPart)
                    {
                        EntityPart newpart = (EntityPart)input.best.Copy();
                        newpart.Part = new PartInstance(newpart.Part);

                        // RemovePrep drops the existing non-bevel contour cut on this index and
                        // returns its position; inserting there keeps the operation order, and a
                        // negative result means none was found, so the cut is appended.
                        int oldi = newpart.Part.RemovePrep(CuttingSource.Contour, input.idx, (p) => { return (p is PrepCut && (p as PrepCut).bevel == BevelMode.None); });
                        if (oldi >= 0)
                        {
                            newpart.Part.OperationsInsert(oldi, prep);
                        }
                        else
                        {
                            newpart.Part.OperationsAdd(prep);
                        }

                        // References to the old entity are updated in pmap and in every
                        // SinglePoly, so later clicks on the same part act on the replacement.
                        pmap[newpart] = CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, pmap[input.best], newpart);

                        foreach (var spo in allparts)
                        {
                            if (spo.prt == input.best)
                            {
                                spo.prt = newpart;
                            }
                        }

                        CollectAllUncut();
                    }
                    else
                    {
                        PartPoly pp = new PartPoly(input.best.Part.Part.Geometry[input.idx], true);
                        pp.Transform(input.best.Matrix);
                        if (rest == null)
                        {
                            PartDef pd = new PartDef(new Region2d(new Poly2d[] { pp.ToPoly() }), ad.ajm.fjt(), 1, 0, ContourFlags.None);
                            // The polygon built by the region constructor is replaced by the
                            // PartPoly copy, so the stored geometry is the part's own contour.
                            pd.Geometry[0] = pp;
                            pd.VoidPart = true;
                            rest = new EntityPart(pd, new Matrix2d());
                            prep.Index = 0;
                            prep.Part = pd;
                            rest.Part.OperationsAdd(prep);
                            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, rest);
                        }
                        else
                        {
                            Region2d reg = new Region2d(new Poly2d[] { pp.ToPoly() });
                            rest.Part.Part.Geometry.Add(pp);
                            rest.Part.Part.Original.Add(reg[0]);
                            // Each cut brings exactly one new contour, so the operation count
                            // before adding equals the new geometry index: the second cut gets
                            // index 1.
                            prep.Index = rest.Part.OperationsCount;
                            prep.Part = rest.Part.Part;
                            rest.Part.OperationsAdd(prep);
                        }
                    }
                }
            }

            // Moves the void part's geometry so its box starts at the origin and puts that offset
            // in the matrix instead, leaving the drawing position unchanged. Example: box left
            // 100, bottom 50 shifts geometry by (-100, -50) with a (100, 50) translation.
            if (rest != null)
            {
                Extents2d ext = new Extents2d();
                foreach (var p in rest.Part.Part.Geometry)
                    ext.Append(p.Extents);

                foreach (var p in rest.Part.Part.Geometry)
                    p.Translate(-ext.Left, -ext.Bottom);

                rest.Part.Part.Original.Translate(-ext.Left, -ext.Bottom);
                rest.Matrix = Matrix2d.CreateTranslation(ext.Left, ext.Bottom);

                // Geometry was changed in place, so cached cut paths and part data are discarded
                // at every level.
                foreach (PrepBase prep in rest.Part.Operations)
                {
                    prep.InvalidateCache();
                }

                rest.Part.Part.Uncache();
                rest.Part.Uncache();
                rest.Uncache();

            }
        }

        /// <summary>
        /// Auto mode over the selected parts: returns true only when every processed part had all
        /// its requested contours cut without an exception, and true at once for an empty
        /// selection.
        /// </summary>
        public bool PerformAutoAlgorithm(ContourCutForm form, List<LinkListNode<Entity>> selection, List<MultiObject> multi)
        {
            // Material and machine are refreshed here because AutoOnPart and TryPlaceLead read
            // them.
            CamAPI.GetMatMac(out mat, out mac);

            List<EntitySheet> allSheets = CamAPI.FindAllSheets();

            CollisionDetect = form.CollisionDetect;

            if (CollisionDetect)
                collisionGrid = CreateCollisionGrid(form);

            if (form.UseScript)
                PIPGrid = PartGrid();

            bool done = true;

            int cnt = 1;

            if (selection.Count <= 0)
                return true;

            // Test-point density comes from the user config, defaulting to 100; CutContour first
            // tries 30% of it.
            double testcnt = 100;
            using (UserConfig config = new UserConfig(ad.ajm.snn(), false, false))
            {
                testcnt = config.Real(ad.ajm.sno(), 100);
            }

            // Holes-first without connection joins all selected parts into one temporary void
            // entity so contours are ordered across parts instead of part by part.
            if (!form.ConnectToPart && form.HolesFirst)
            {

                List<EntityPart> parts = selection.Select((n1) => { return n1.Data as EntityPart; }).ToList();
                EntityPart top = parts[0];
                parts.RemoveAt(0);
                EntityPart unite = CamAPI.JoinParts(top, parts);
                unite.Part.Part.VoidPart = true;
                LinkListNode<Entity> add = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, unite);
                Point2d lastpos = Point2d.Origo;
                List<Region2d> rs = FindSheet(unite, allSheets);
                Dictionary<int, Point2d> pos = new Dictionary<int, Point2d>();
                // With picked contours, no pick refers to the new joined node, so this returns no
                // indexes and no positions, and the indexes come from the loop below. Without
                // picks it returns every contour of the joined part.
                List<int> idxs = GetIndexes(add, multi, pos);
                // Picked contours name their own part: in the joined copy each part's contours
                // follow those of the parts before it (JoinParts put the first part last).
                foreach (MultiObject mo in multi ?? new List<MultiObject>())
                {
                    // Example: with parts [B with 3 contours, C with 2] after the first part A,
                    // contour 1 of C maps to 3 + 1 = 4, and contour 0 of A maps to 5 + 0 = 5.
                    int first = parts.TakeWhile(p => p != mo.Part.Data).Sum(p => p.Part.Part.Geometry.Count);
                    idxs.Add(first + mo.Index);
                }
                if (!AutoOnPart(unite, form, ref lastpos, rs, idxs, testcnt, true, pos))
                    done = false;
                // The cuts went onto a void part of their own; the joined copy (with copies of the
                // parts' cuts) only served the sort.
                CoreAPI.CurrentDrawing.EraseEntity(add);
            }
            else
            {
                // Per-part path: each part is copied with its own instance and swapped into the
                // drawing before AutoOnPart edits it, so an exception still leaves the copy in
                // place and only marks the run not done.
                foreach (var n in selection)
                {
                    // cnt starts at 1 and increases after reporting, so with 4 parts progress
                    // shows 0.25, 0.5, 0.75 and 1.0.
                    CoreAPI.SetProgress((double)cnt / (double)selection.Count, LTF.Working);
                    if (CoreAPI.IsEscapeDown())
                        break;

                    Point2d lastpos = Point2d.Origo;

                    cnt++;

                    EntityPart org = n.Data as EntityPart;

                    EntityPart part = (EntityPart)org.Copy();
                    part.Part = new PartInstance(part.Part);

                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, n, part);

                    List<Region2d> rs = FindSheet(part, allSheets);
                    Dictionary<int, Point2d> pos = new Dictionary<int, Point2d>();
                    List<int> idxs = GetIndexes(n, multi, pos);
                    try
                    {
                        if (!AutoOnPart(part, form, ref lastpos, rs, idxs, testcnt, false, pos))
                        {
                            // Parts that could not be fully cut are left selected when the dialog
                            // reopens.
                            part.Selected = true;
                            done = false;
                        }
                    }
                    catch (Exception)
                    {
                        done = false;
                    }
                }

                CoreAPI.SetProgress(0, ad.ajm.dkb());

            }

            return done;
        }

        /// <summary>
        /// Chooses which contour indexes of one part to cut: all of them when no contours were
        /// picked, otherwise the picked ones on this node, recording each pick position by index. A
        /// contour picked twice appears twice.
        /// </summary>
        private List<int> GetIndexes(LinkListNode<Entity> n, List<MultiObject> multi, Dictionary<int, Point2d> positions)
        {
            List<int> idxs = new List<int>();
            if (multi == null)
            {
                for (int m = 0; m < (n.Data as EntityPart).Part.Part.Geometry.Count; m++)
                    idxs.Add(m);
            }
            else
            {
                foreach (MultiObject mo in multi)
                {
                    if (mo.Part == n)
                    {
                        idxs.Add(mo.Index);
                        if (mo.selpos != null)
                            positions[mo.Index] = mo.selpos;
                    }
                }
            }

            return idxs;
        }

        /// <summary>
        /// Finds the sheets a part lies on by testing one probe point under each ghost transform.
        /// Returns null when the part has no original contours or no sheet contains any probe.
        /// </summary>
        private List<Region2d> FindSheet(EntityPart part, List<EntitySheet> sheets)
        {
            if (part.Part.Part.Original.Count <= 0)
                return null;

            Poly2d p = part.Part.Part.Original[0];
            Point2d pos = p.Start;
            if (p.EdgeCount > 0)
            {
                // The probe is the midpoint of the first edge offset by 0.001 rather than a point
                // on the contour itself, then moved into drawing coordinates.
                pos = p.Arc(0).Offset(-0.001).MidPoint;
            }
            
            pos.Transform(part.Matrix);

            Set<EntitySheet> besta = new Set<EntitySheet>();
            foreach (Matrix2d ga in part.Tools.ComputeGhostTransforms())
            {
                Point2d pp = new Point2d(pos);
                pp.Transform(ga);
                foreach (var s in sheets)
                {
                    if (s.Geometry.Contains(pp))
                        besta.Add(s);
                }
            }

            if (besta.Count <= 0)
                return null;
            else
            {
                List<Region2d> list = new List<Region2d>();
                foreach (var l in besta)
                {
                    list.Add(l.Geometry);
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the part's contours in drawing coordinates for each ghost transform, applying
        /// the part matrix first. For void parts, only contours that carry a contour cut are
        /// included.
        /// </summary>
        private Region2d GetRegion(EntityPart prt)
        {
            Region2d reg = new Region2d();
            List<Matrix2d> toolcfg = prt.Tools.ComputeGhostTransforms();
            for(int i =0; i < toolcfg.Count; i++)
            {
                for (int j = 0; j < prt.Part.Part.Geometry.Count; j++)
                {
                    if(!prt.Part.Part.VoidPart || HasOperation(prt, j))
                    {
                        Poly2d p = prt.Part.Part.Geometry[j].ToPoly();
                        p.Transform(prt.Matrix);
                        p.Transform(toolcfg[i]);
                        reg.Add(p);
                    }
                }
            }
            return reg;
        }

        /// <summary>
        /// Builds a 100 by 100 lookup grid over all parts' extents holding the first contour of
        /// every part under each ghost transform, forced closed; SetContourData queries it for the
        /// nested-hole flag.
        /// </summary>
        private GeometryGrid2d<Poly2d> PartGrid()
        {
            List<EntityPart> res = new List<EntityPart>();
            CoreAPI.TraverseEntities((e) => { if (e.Data is EntityPart) res.Add(e.Data as EntityPart); });
            Extents2d ext = new Extents2d();
            foreach (EntityPart prt in res)
            {
                ext.Append(prt.Extents);
            }

            GeometryGrid2d<Poly2d> grid = new GeometryGrid2d<Poly2d>(ext, 100, 100);
            foreach (EntityPart prt in res)
            {
                PartPoly pp = prt.Part.Part.Geometry[0];
                List<Matrix2d> gt = prt.Tools.ComputeGhostTransforms();
                foreach (Matrix2d m in gt)
                {
                    Poly2d p = new Poly2d(pp);
                    p.Closed = true;
                    p.Transform(prt.Matrix);
                    p.Transform(m);
                    grid.Add(p);
                }
            }

            return grid;
        }

        /// <summary>
        /// Builds the collision grid from every part's region. The extents are widened by the lead
        /// margin so leads near the outside still fall in the grid. Pressing escape stops early,
        /// leaving a partial grid. The margin is also stored in mls.
        /// </summary>
        private CollisionGrid2d CreateCollisionGrid(ContourCutForm form)
        {
            List<EntityPart> res = new List<EntityPart>();
            CoreAPI.TraverseEntities((e) => { if (e.Data is EntityPart) res.Add(e.Data as EntityPart); });
            Extents2d ext = new Extents2d();
            foreach (EntityPart prt in res)
            {
                ext.Append(prt.Extents);
            }

            // Multiply by 3 in order to encompass all the leads that go in or out
            // Add 10 for safety
            mls = MaxLeadSize(form) * 3.0 + 10.0;

            // Example: a largest lead size of 6 gives a margin of 6 * 3 + 10 = 28 on every side.
            ext.Offset(mls);

            CollisionGrid2d grid = new CollisionGrid2d(ext, res.Count);
            for (int i = 0; i < res.Count; i++)
            {
                if (CoreAPI.IsEscapeDown())
                    break;

                CoreAPI.SetProgress((double)i / (double)res.Count, LTF.Preparing);

                EntityPart prt = res[i];
                foreach (Poly2d p in GetRegion(prt))
                {
                    p.Clean();
                    grid.Add(p);
                }
            }

            CoreAPI.SetProgress(0, ad.ajm.dkb());

            return grid;
        }

        /// <summary>
        /// Largest lead reach over the four dialog leads, taken as in or out length plus its
        /// radius; a dynamic maximum above the running value replaces it with ten times that
        /// maximum.
        /// </summary>
        private static double MaxLeadSize(ContourCutForm a)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            double mls = 0;
            if (a.LeadExternal != null)
            {
                if (a.LeadExternal.InLength + a.LeadExternal.InRadius > mls)
                    mls = a.LeadExternal.InLength + a.LeadExternal.InRadius;
                if (a.LeadExternal.OutLength + a.LeadExternal.OutRadius > mls)
                    mls = a.LeadExternal.OutLength + a.LeadExternal.OutRadius;
            }

            if (a.LeadInternal != null)
            {
                if (a.LeadInternal.InLength + a.LeadInternal.InRadius > mls)
                    mls = a.LeadInternal.InLength + a.LeadInternal.InRadius;
                if (a.LeadInternal.OutLength + a.LeadInternal.OutRadius > mls)
                    mls = a.LeadInternal.OutLength + a.LeadInternal.OutRadius;
            }

            if (a.LeadCorner != null)
            {
                if (a.LeadCorner.InLength + a.LeadCorner.InRadius > mls)
                    mls = a.LeadCorner.InLength + a.LeadCorner.InRadius;
                if (a.LeadCorner.OutLength + a.LeadCorner.OutRadius > mls)
                    mls = a.LeadCorner.OutLength + a.LeadCorner.OutRadius;
            }

            if(a.LeadAlternative != null)
            {
                if (a.LeadAlternative.InLength + a.LeadAlternative.InRadius > mls)
                    mls = a.LeadAlternative.InLength + a.LeadAlternative.InRadius;
                if (a.LeadAlternative.OutLength + a.LeadAlternative.OutRadius > mls)
                    mls = a.LeadAlternative.OutLength + a.LeadAlternative.OutRadius;
            }

            // Each check compares against the value so far, including an earlier tenfold one.
            // Example: reach 5 and external DynamicMax 8 give 80; an internal DynamicMax of 10 is
            // then below 80 and changes nothing.
            if (a.LeadExternal.DynamicMax > mls)
            {
                mls = a.LeadExternal.DynamicMax * 10.0;
            }

            if (a.LeadInternal.DynamicMax > mls)
            {
                mls = a.LeadInternal.DynamicMax * 10.0;
            }

            if (a.LeadCorner.DynamicMax > mls)
            {
                mls = a.LeadCorner.DynamicMax * 10.0;
            }

            if (a.LeadAlternative.DynamicMax > mls)
            {
                mls = a.LeadAlternative.DynamicMax * 10.0;
            }

            return mls;
        }

        /// <summary>
        /// Plans cuts for one part. Its contours are sorted from the machine's zero corner, then
        /// walked in reverse so each lead is placed near the cut that follows it. Replaced cuts are
        /// dropped, and the new cuts are stored on the part or on a new void part. Returns false if
        /// any eligible contour got no cut.
        /// </summary>
        private bool AutoOnPart(EntityPart part, ContourCutForm form, ref Point2d lastpos, List<Region2d> sheetreg, List<int> idxs, double testcnt, bool allholesfirst, Dictionary<int, Point2d> positions)
        {
            // Disabled lead kinds are null; a null external or internal lead excludes outer or
            // hole contours from cutting below.
            Lead def = form.EnableExternal ? form.LeadExternal : null;
            Lead inner = form.EnableInternal ? form.LeadInternal : null;
            Lead corner = form.EnableCorner ? form.LeadCorner : null;
            Lead alt = form.EnableAlternative ? form.LeadAlternative : null;
            Direction outerdir = form.ExternalDirection();
            bool outercomp = form.CompensateOnExternals();
            Direction innerdir = form.InternalDirection();
            bool innercomp = form.CompensateOnInternals();

            Extents2d ext = new Extents2d();
            List<Poly2d> polys = new List<Poly2d>();
            Dictionary<Poly2d, int> idmap = new Dictionary<Poly2d, int>();
            for (int i = 0; i < part.Part.Part.Geometry.Count; i++)
            {
                Poly2d p = part.Part.Part.Geometry[i].ToPoly();
                p.Transform(part.Matrix);
                ext.Append(p.Extents);
                polys.Add(p);
                idmap[p] = i;
            }

            // Sorting starts at the part-extents corner matching the machine zero corner and ends
            // at the opposite one. Example: lower-right starts bottom-right and ends top-left; the
            // default is bottom-left to top-right.
            lastpos = new Point2d(ext.BottomLeft);
            Point2d endpos = ext.TopRight;
            if (mac.DefaultZeroCorner == SheetCorner.UpperLeft)
            {
                lastpos = new Point2d(ext.TopLeft);
                endpos = ext.BottomRight;
            }
            else if (mac.DefaultZeroCorner == SheetCorner.LowerRight)
            {
                lastpos = new Point2d(ext.BottomRight);
                endpos = ext.TopLeft;
            }
            else if (mac.DefaultZeroCorner == SheetCorner.UpperRight)
            {
                lastpos = new Point2d(ext.TopRight);
                endpos = ext.BottomLeft;
            }

            // Both refs are endpos, so for a fixed outer position it becomes that point of the
            // part box; Auto and Longest leave it unchanged.
            SetPositions(ref endpos, ref endpos, form.PosOuter, false, ext.ToPoly());

            var toSort = SortPart(form, lastpos, allholesfirst, ext, polys, endpos);

            // Sorted polygons are mapped back to geometry indexes through the reference-keyed map
            // built above.
            List<int> idxs2 = new List<int>();
            foreach (var p in toSort)
            {
                idxs2.Add(idmap[p]);
            }

            // Sort mode 5 with picked contours keeps the user's pick order instead of the computed
            // one.
            if (form.Sort == 5 && form.Contour == 3)
                idxs2 = idxs;

            lastpos = endpos;
            // Planning runs from the last cut to the first, with each found cut's end feeding the
            // next lead's position; toAdd is reversed afterwards to restore cutting order.
            idxs2.Reverse();
            List<PrepBase> toAdd = new List<PrepBase>();
            List<PrepBase> keepOps = new List<PrepBase>();

            // Contour mode 2 keeps every existing operation, since contours that already have a
            // cut are skipped below.
            if (form.Contour == 2)
            {
                foreach (PrepBase p in part.Part.Operations)
                {
                    keepOps.Add(p);
                }
            }
            else
            {
                // Otherwise an existing contour cut is dropped when its index is both requested
                // and present in the sorted list. Bevel contour cuts and non-contour operations
                // are always kept, because beveled contours are never recut below.
                Set<int> idxss = new Set<int>(idxs);
                Set<int> org = new Set<int>();
                foreach (PrepBase p in part.Part.Operations)
                {
                    if (p.Source == CuttingSource.Contour)
                        org.Add(p.Index);
                }
                Set<int> keeps = new Set<int>();
                foreach (int i in idxs2)
                {
                    if (idxss.Contains(i) && org.Contains(i))
                    {
                        keeps.Add(i);
                    }
                }

                foreach (PrepBase p in part.Part.Operations)
                {
                    if (p.Source == CuttingSource.Contour && part.Part.Part.Geometry[p.Index].HasBevel)
                    {
                        keepOps.Add(p);
                    }
                    else if(!(p.Source == CuttingSource.Contour && keeps.Contains(p.Index)))
                        keepOps.Add(p);
                }
            }



            // Finds the second contour eligible under the same rules as the main loop and starts
            // planning from its centroid, so the first lead planned is placed toward the contour
            // cut just before it; with fewer than two, lastpos stays at endpos.
            Poly2d first = null;
            foreach (int idx in idxs2)
            {
                Poly2d pl = part.Part.Part.Geometry[idx].ToPoly();
                pl.Transform(part.Matrix);

                bool hasCut = HasOperation(part, idx);
                bool outer_cw = pl.Direction == Direction.CounterClockwise;

                if (!(form.Contour == 2 && hasCut))
                {
                    if (!(form.Contour == 1 && !hasCut))
                    {
                        {
                            if (!outer_cw || def != null)
                            {
                                if (outer_cw || inner != null)
                                {
                                    if (first != null)
                                    {
                                        lastpos = pl.Centroid;
                                        break;
                                    }
                                    else
                                        first = pl;
                                }
                            }
                        }
                    }
                }
            }



            bool alldone = true;
            foreach (int idx in idxs2)
            {
                // Leads are reset each iteration because a script may have swapped them for the
                // previous contour.
                def = form.EnableExternal ? form.LeadExternal : null;
                inner = form.EnableInternal ? form.LeadInternal : null;
                corner = form.EnableCorner ? form.LeadCorner : null;
                alt = form.EnableAlternative ? form.LeadAlternative : null;
                if (CoreAPI.IsEscapeDown())
                    break;

                // Every sorted contour is visited, but only requested indexes are cut.
                bool doit = HasIndex(idx, idxs);

                Poly2d pl = part.Part.Part.Geometry[idx].ToPoly();

                if (!part.Part.Part.Geometry[idx].HasBevel)
                {
                    pl.Transform(part.Matrix);

                    bool hasCut = HasOperation(part, idx);

                    // Counter-clockwise contours are outer ones: they need the external lead, and
                    // clockwise holes need the internal one.
                    bool cw = pl.Direction == Direction.CounterClockwise;

                    if (!(form.Contour == 2 && hasCut))
                    {
                        if (!(form.Contour == 1 && !hasCut))
                        {
                            {
                                Point2d cutstart = null;
                                // In contour mode 1, only contours that already have a cut are
                                // redone, and the old cut's start is tried first.
                                if (form.Contour == 1 && hasCut)
                                    cutstart = GetCutStart(part, idx);

                                if (doit)
                                {
                                    if (!cw || def != null)
                                    {
                                        if (cw || inner != null)
                                        {
                                            if (form.UseScript)
                                            {
                                                // Quality comes from the contour's first edge. After
                                                // the script runs, each engine slot replaces a lead
                                                // only if that lead kind is enabled.
                                                SetContourData(L, pl, part.Part.Part.Geometry[idx][0].Quality, mat.LeadGap, form.GapMode, form.LeadFac, form.TabX, form.TabY, form.TabXSize, form.TabYSize, form.PreferBlind);

                                                L.DoString(form.Script, ad.ajm.snq());

                                                if (L[ad.ajm.smm()] != null && def != null)
                                                    def = (Lead)L[ad.ajm.smm()];

                                                if (L[ad.ajm.smn()] != null && inner != null)
                                                    inner = (Lead)L[ad.ajm.smn()];

                                                if (L[ad.ajm.smo()] != null && corner != null)
                                                    corner = (Lead)L[ad.ajm.smo()];

                                                if (L[ad.ajm.smp()] != null && alt != null)
                                                    alt = (Lead)L[ad.ajm.smp()];
                                            }

                                            // Type is set on the lead objects themselves, which
                                            // are the dialog's leads unless the script supplied
                                            // new ones.
                                            if (def != null) def.Type = LeadType.External;
                                            if (inner != null) inner.Type = LeadType.Internal;
                                            if (corner != null) corner.Type = LeadType.Corner;
                                            if (alt != null) alt.Type = LeadType.Alternative;

                                            Point2d pos = null;
                                            if (positions.ContainsKey(idx))
                                                pos = positions[idx];

                                            PrepCut prep = null;
                                            if (cw)
                                            {
                                                // A quick try with 30% of the test density comes
                                                // first; the full density is tried only if that
                                                // fails.
                                                prep = CutContour(part.Part.Part, idx, pl, part.Tools, def, corner, alt, outerdir, outercomp, lastpos, form.OuterPlacement, testcnt * 0.3, cutstart, sheetreg, form.PosOuter, form.PosAlignOuter, pos,form.PrefCorner);
                                                if (prep == null)
                                                    prep = CutContour(part.Part.Part, idx, pl, part.Tools, def, corner, alt, outerdir, outercomp, lastpos, form.OuterPlacement, testcnt, cutstart, sheetreg, form.PosOuter, form.PosAlignOuter, pos, form.PrefCorner);
                                            }
                                            else
                                            {
                                                prep = CutContour(part.Part.Part, idx, pl, part.Tools, inner, corner, alt, innerdir, innercomp, lastpos, 0, testcnt * 0.3, cutstart, sheetreg, form.PosHole, form.PosAlignHole, pos, form.PrefCorner);
                                                if (prep == null)
                                                    prep = CutContour(part.Part.Part, idx, pl, part.Tools, inner, corner, alt, innerdir, innercomp, lastpos, 0, testcnt, cutstart, sheetreg, form.PosHole, form.PosAlignHole, pos, form.PrefCorner);
                                            }

                                            if (prep != null)
                                            {
                                                toAdd.Add(prep);
                                                // CutEnd is in part coordinates, so it is moved into
                                                // drawing coordinates before guiding the next lead.
                                                lastpos = new Point2d(prep.CutEnd);
                                                lastpos.Transform(part.Matrix);
                                            }
                                            else
                                            {
                                                alldone = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Puts cuts back into cutting order after the reverse planning.
            toAdd.Reverse();

            if (!form.ConnectToPart)
            {
                // Without connection the cuts go to a new void part holding copies of only the cut
                // contours, placed with the part's own matrix so they overlay it.
                PartDef pdef = new PartDef();
                pdef.Name = ad.ajm.hdq();
                pdef.Quantity = 1;
                pdef.OptimizeDiameter = CamAPI.MaxToolDiameter();
                pdef.VoidPart = true;
                PartInstance inst = new PartInstance(pdef);
                Dictionary<int, int> idmap2 = new Dictionary<int, int>();
                foreach (PrepBase p in toAdd)
                {
                    PrepBase pp = p.Copy();
                    pp.Part = pdef;
                    // Each source index gets one new geometry entry, so repeated cuts on the same
                    // contour share it.
                    if (idmap2.ContainsKey(p.Index))
                        pp.Index = idmap2[p.Index];
                    else
                    {
                        PartPoly pa = new PartPoly(part.Part.Part.Geometry[p.Index], true);
                        pdef.Geometry.Add(pa);
                        idmap2[p.Index] = pdef.Geometry.Count - 1;
                        pp.Index = pdef.Geometry.Count - 1;
                    }
                    inst.OperationsAdd(pp);
                }

                EntityPart prt = new EntityPart(inst, part.Matrix);
                CoreAPI.AddEntity(CoreAPI.CurrentDrawing, prt);
            }
            else
            {
                // With connection, kept operations come first, followed by the new cuts in cutting
                // order.
                keepOps.AddRange(toAdd);
                part.Part.OperationsSet(keepOps);
            }
            return alldone;
        }

        /// <summary>
        /// Selects the sort strategy from the dialog and orders the contours from lastpos toward
        /// endpos. The holes-first path uses the level-only sort.
        /// </summary>
        private List<Poly2d> SortPart(ContourCutForm form, Point2d lastpos, bool allholesfirst, Extents2d box, List<Poly2d> polys, Point2d endpos)
        {

            PointSort s = null;

            if (form.Sort == 0)
            {
                s = new PointSortClosest();
            }
            else if (form.Sort == 1)
            {
                // Zig-zag options are read from a per-machine config section, with the defaults
                // given inline.
                using (UserConfig config = new UserConfig(ad.ajm.hdp() + mac.Name, false, false))
                    s = new PointSortZigZag(config.Bool(ad.ajm.hct(), true), config.Bool(ad.ajm.heu(), true), (SheetCorner)config.Int(ad.ajm.hev(), 0), config.Bool(ad.ajm.hcw(), false), config.Real(ad.ajm.hcx(), 3));
            }
            else if (form.Sort == 2)
            {
                // Side sorts use a tolerance of 0.1% of the box width, e.g. 0.5 on a 500 wide
                // part.
                s = new PointSortSide(true, box.Width * 0.001);
            }
            else if (form.Sort == 3)
            {
                s = new PointSortSide(false, box.Width * 0.001);
            }
            else if (form.Sort == 4)
            {
                s = new PointSortSpread();
            }
            else
            {
                s = new PointSortClosest();
            }

            if (!allholesfirst)
                return LevSort.Sort(polys, s, lastpos, endpos);
            else
                return LevSort.SortLevOnly(polys, s, lastpos, endpos);
        }

        /// <summary>
        /// Linear membership test over the index list.
        /// </summary>
        private static bool HasIndex(int i, IEnumerable<int> idxs)
        {
            foreach (int a in idxs)
            {
                if (a == i)
                    return true;
            }

            return false;
        }

        

        /// <summary>
        /// Finds a valid lead for one contour. It ranks test points by tag and by distance to a
        /// reference point, then tries them with the normal leads for ten dynamic steps, and
        /// finally with the alternative lead. Returns null if nothing fits.
        /// </summary>
        private PrepCut CutContour(PartDef pdef, int idx, Poly2d pl, ToolConfig toolConfig, Lead def, Lead corner, Lead alt, Direction dir, bool comp, Point2d lastpoint, int OuterPlacement, double testcnt, Point2d curpt, List<Region2d> sheetreg, LeadPosEnum position, bool posalign, Point2d fencepos, bool prefercorner)
        {
            // Points tagged 1 are outer corners, tag 2 marks the longest edge's midpoint, and
            // untagged points are spread along the edges.
            List<Point2d> testPoints = GenerateTestPoints(pl, corner, testcnt);
            Point2d cornerpos = new Point2d(pl.Extents.TopRight);

            // The alignment argument is overridden, so SetPositions uses the axis-aligned contour
            // box here.
            posalign = false;

            SetPositions(ref cornerpos, ref lastpoint, position, posalign, pl);

            // A position picked by the user overrides both reference points.
            if(fencepos != null)
            {
                cornerpos = new Point2d(fencepos);
                lastpoint = new Point2d(fencepos);
            }

            // Longest ranks only the longest-edge point first and otherwise behaves as Auto.
            LeadPosEnum oldpos = position;
            if (position == LeadPosEnum.Longest)
                position = LeadPosEnum.Auto;

            Direction pldir = pl.Direction;

            // The comparator also clears tags above 1 outside Longest mode, so tag 2 loses its
            // meaning for every later use of these points, including lead choice.
            testPoints.Sort((p1,p2) => { 

                double dist1, dist2;

                if (oldpos == LeadPosEnum.Longest)
                {
                    int seg1 = 0;
                    int seg2 = 0;
                    if (p1.Tag is int)
                        seg1 = (int)p1.Tag;
                    if (p2.Tag is int)
                        seg2 = (int)p2.Tag;

                    // In Longest mode the longest-edge midpoint sorts before everything else.
                    if (seg1 == 2)
                        return -1;
                    if (seg2 == 2)
                        return 1;
                }
                else
                {
                    // Convert segment tags  > 1 to null, ie not applicable
                    if (p1.Tag is int && (int)p1.Tag > 1)
                        p1.Tag = null;
                    if (p2.Tag is int && (int)p2.Tag > 1)
                        p2.Tag = null;
                }

                // When corners are preferred, tagged points come before untagged ones regardless
                // of distance.
                if(prefercorner)
                {
                    // Return -1 if first one has corner tag
                    if (p1.Tag is int && !(p2.Tag is int))
                        return -1;
                    if (p2.Tag is int && !(p1.Tag is int))
                        return 1;
                }

                dist1 = p1.SquaredDistance(lastpoint);
                dist2 = p2.SquaredDistance(lastpoint);

                // For a fixed position on outer contours, ranking is purely by distance to the
                // chosen box point; Auto already covers the former Longest here.
                if (position != LeadPosEnum.Auto && pldir == Direction.CounterClockwise)
                {
                    dist1 = p1.SquaredDistance(cornerpos);
                    dist2 = p2.SquaredDistance(cornerpos);
                    return dist1.CompareTo(dist2);
                }

                // Tag 1 doubles the squared distance and tag 0 multiplies it by 0.4. Example:
                // squared distances 10 and 30 rank as 20 and 12 when the first is a corner and the
                // second is tagged 0.
                if (p1.Tag is int)
                {
                    if ((int)p1.Tag > 0)
                        dist1 *= 2.0;
                    else
                        dist1 *= 0.4;
                }

                if (p2.Tag is int)
                {
                    if ((int)p2.Tag > 0)
                        dist2 *= 2.0;
                    else
                        dist2 *= 0.4;
                }

                // In Auto, tagged points precede untagged ones, and the weighting above only
                // orders points within each group.
                if (position == LeadPosEnum.Auto)
                {
                    if (p1.Tag is int && !(p2.Tag is int))
                        return -1;

                    if (p2.Tag is int && !(p1.Tag is int))
                        return 1;
                }

                return dist1.CompareTo(dist2);
            });


            // The existing cut's start point, when given, is tried before any sorted point.
            if (curpt != null)
                testPoints.Insert(0, curpt);

            Circle2d plc;
            pl.IsCircular(out plc, 0.95);

            PrepCut prep = null;
            // The outer loop is the dynamic step, so every point is tried at full length before
            // any shorter lead is tried at the best-ranked point.
            for (int j = 0; j < 10; j++)
            {
                if (CoreAPI.IsEscapeDown())
                    break;

                foreach (Point2d p in testPoints)
                {
                    if (CoreAPI.IsEscapeDown())
                        break;

                    double globalp = pl.Param(p);
                    if(p.Tag is int && (int)p.Tag == 1)
                    {
                        // Tag 1 points exist only when a corner lead was passed, and they get that
                        // lead; all other points use the main lead.
                        prep = TryPlaceLead(pdef, idx, pl, toolConfig, globalp, corner, dir, comp, j / 9.0, true, plc, sheetreg, corner.DynamicMax, corner.DynamicMin);
                    }
                    else
                    {
                        prep = TryPlaceLead(pdef, idx, pl, toolConfig, globalp, def, dir, comp, j / 9.0, true, plc, sheetreg, def.DynamicMax, def.DynamicMin);
                    }
                    if (prep != null)
                        break;
                }

                if (prep != null)
                    break;
            }

            // The alternative lead, when enabled, is only tried after every point failed with the
            // normal leads on all ten passes.
            if (prep == null && alt != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (CoreAPI.IsEscapeDown())
                        break;

                    foreach (Point2d p in testPoints)
                    {
                        if (CoreAPI.IsEscapeDown())
                            break;

                        double globalp = pl.Param(p);
                        prep = TryPlaceLead(pdef, idx, pl, toolConfig, globalp, alt, dir, comp, i / 9.0, true, plc, sheetreg, alt.DynamicMax, alt.DynamicMin);
                        if (prep != null)
                            break;
                    }

                    if (prep != null)
                        break;
                }
            }

            return prep;
        }

        /// <summary>
        /// Lead margin computed by CreateCollisionGrid; the collision grid itself is rebuilt at
        /// each placement run when collision detection is on.
        /// </summary>
        private double mls = 0;
        private CollisionGrid2d collisionGrid;
        /// <summary>
        /// Set by Init, Execute and PerformAutoAlgorithm; AutoOnPart reads the machine's zero
        /// corner and TryPlaceLead uses both for the pierce diameter.
        /// </summary>
        private Material2 mat;
        private Machine2 mac;

        /// <summary>
        /// For a fixed lead position, moves both reference points to one of eight points on the
        /// contour's box (corners and edge midpoints); Auto and Longest leave them untouched.
        /// </summary>
        private void SetPositions(ref Point2d cornerpos, ref Point2d lastpoint, LeadPosEnum position, bool posalign, Poly2d pl)
        {
            if (position == LeadPosEnum.Auto || position == LeadPosEnum.Longest)
                return;

            List<Point2d> ext = new List<Point2d>();

            double alignangle = 0;
            Extents2d box = pl.Extents;

            if (posalign)
            {
                Poly2d p1 = new Poly2d(pl);
                p1 = p1.Flatten(0.1, FlattenMode.Chordal);
                // The minimum-rectangle angle is folded to a rotation of at most a quarter turn
                // either way. Example: 0.3 gives -0.3, and 1.2 gives PI/2 - 1.2, about 0.371.
                alignangle = Calc.AlignMER(p1);

                while (alignangle > Math.PI / 2.0) alignangle -= Math.PI / 2.0;
                if (alignangle < Math.PI / 4.0)
                    alignangle = -alignangle;
                else
                    alignangle = Math.PI / 2.0 - alignangle;

                p1.Rotate(alignangle);

                box = p1.Extents;
            }

            ext.Add(box.BottomLeft);
            ext.Add(box.BottomMid);
            ext.Add(box.BottomRight);
            ext.Add(box.MidLeft);
            ext.Add(box.MidRight);
            ext.Add(box.TopLeft);
            ext.Add(box.TopMid);
            ext.Add(box.TopRight);

            for (int i = 0; i < ext.Count; i++)
            {
                // Box points are rotated back by the same angle so they line up with the unrotated
                // contour.
                ext[i].Rotate(-alignangle);
            }

            // A position value outside the eight listed cases keeps the bottom-left point.
            Point2d candidate = ext[0];
            switch (position)
            {
                case LeadPosEnum.BotLeft:
                    candidate = ext[0];
                    break;
                case LeadPosEnum.BotMid:
                    candidate = ext[1];
                    break;
                case LeadPosEnum.BotRight:
                    candidate = ext[2];
                    break;
                case LeadPosEnum.MidLeft:
                    candidate = ext[3];
                    break;
                case LeadPosEnum.MidRight:
                    candidate = ext[4];
                    break;
                case LeadPosEnum.TopLeft:
                    candidate = ext[5];
                    break;
                case LeadPosEnum.TopMid:
                    candidate = ext[6];
                    break;
                case LeadPosEnum.TopRight:
                    candidate = ext[7];
                    break;
            }

            cornerpos = new Point2d(candidate);
            lastpoint = new Point2d(candidate);
        }

        /// <summary>
        /// Builds a PrepCut at one contour parameter if the lead fits. Null leads fail, and so does
        /// a static lead at a nonzero dynamic step. With collision detection on, the lead must pass
        /// every ghost check, and may then add its own geometry to the grid.
        /// </summary>
        private PrepCut TryPlaceLead(PartDef pdef, int idx, Poly2d contour, ToolConfig toolConfig, double leadParam, Lead lead, Direction dir, bool comp, double dynParam, bool addtocollision, Circle2d plc, List<Region2d> sheetreg, double dmax, double dmin)
        {
            if (lead == null)
                return null;

            if (!lead.Dynamic && dynParam > 0)
                return null;

            double pierce = CamAPI.DeterminePierceDiameter(mac, mat, lead.Piercing);
            Lead leadCopy = CreateLeadCopy(mat, lead, dynParam);
            if(plc != null && lead.Dynamic)
            {
                // On a near-circular contour, a dynamic lead longer than the radius is cut to the
                // radius, but not below its minimum. Example: radius 3, in length 8, minimum 2
                // gives 3.
                if (plc.Radius < leadCopy.InLength)
                    leadCopy.InLength = Math.Max(plc.Radius, leadCopy.DynamicMinLength);
            }

            double cntlen = contour.Length;
            double cutLen = leadCopy.Overcut;
            // Cutting against the contour's own direction flips the sign, so the overcut end moves
            // backwards along the contour.
            int sign = contour.Direction != dir ? -1 : 1;

            // The overcut becomes a parameter offset by dividing by the contour length: overcut 4
            // on length 200 moves it by 0.02.
            double par2 = leadParam + cutLen * sign / cntlen;

            double padding = 0;
            if (CollisionDetect)
            {
                // The pierce diameter is used as the clearance, since padding is zero and so never
                // larger.
                if (!ValidPosition(leadCopy, contour, toolConfig, leadParam, par2, contour.Direction != dir,  Math.Max(pierce, padding), sheetreg))
                    return null;

                if (addtocollision)
                    AddNewCollGeomFromLead(contour, toolConfig, leadParam, par2, contour.Direction != dir, pierce, leadCopy);
            }

            // Side is -1 when cutting against the contour direction; it is stored on the cut and
            // decides compensation below.
            double side = 1;
            if (contour.Direction != dir)
                side = -1;

            // Compensation side follows the cut side: same direction as the contour puts the tool
            // on the right (outside), the reverse on the left.
            Compensation comper = Compensation.Off;
            if (comp)
                comper = side > 0 ? Compensation.ToolOnRight : Compensation.ToolOnLeft;

            string tag = ad.ajm.snk();
            if (contour.Direction == Direction.Clockwise)
                tag = ad.ajm.snl();

            // The cut's name ends in the same hole-or-outer tag as PerformSingle uses, based on
            // the contour's own direction.
            return new PrepCut(pdef, CuttingSource.Contour, idx, leadParam, side, leadCopy, comper, ad.ajm.snr() + tag);
        }

        /// <summary>
        /// A position is valid only if the lead passes the collision grid for every ghost copy of
        /// the contour; one failing ghost rejects it.
        /// </summary>
        private bool ValidPosition(Lead lead, Poly2d contour, ToolConfig toolConfig, double leadPosParam, double par2, bool reversed, double pierce, List<Region2d> sheetreg)
        {
            List<Matrix2d> ghosts = toolConfig.ComputeGhostTransforms();
            foreach (Matrix2d gt in ghosts)
            {
                Poly2d poly = new Poly2d(contour);
                poly.Transform(gt);
                if (!lead.ValidPosition(collisionGrid, poly, leadPosParam, par2, reversed, CamAPI.MaxToolDiameter(), pierce, sheetreg))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the lead's collision geometry for every ghost copy so later leads avoid it; an
        /// exception from one Add is ignored and the remaining polygons are still added.
        /// </summary>
        private void AddNewCollGeomFromLead(Poly2d contour, ToolConfig toolConfig, double leadPosParam, double par2, bool reversed, double pierce, Lead leadCopy)
        {
            LeadResult res = LeadResult.LeadOk;

            List<Matrix2d> ghosts = toolConfig.ComputeGhostTransforms();
            foreach (Matrix2d gt in ghosts)
            {
                Poly2d pl = new Poly2d(contour);
                pl.Transform(gt);
                Point2d validPoint = null;
                foreach (Poly2d p in leadCopy.GetCollisionGeometry(pl, leadPosParam, par2, reversed, CamAPI.MaxToolDiameter(), pierce, ref res, ref validPoint))
                { 
                    try
                    {
                        collisionGrid.Add(p);
                    }
                    catch { }
                }
            }
        }

        private List<Point2d> GenerateTestPoints(Poly2d pl, Lead corner, double testcnt)
        {
            List<Point2d> testPoints = new List<Point2d>();
            // Spacing between subdivision points works out to the extents length divided by
            // testcnt, capped at 20% of the contour length. Example: extents length 150 gives 1.5
            // at density 100, and 5 at the quick density 30.
            double maxEdgeSplit = (pl.Extents.Length / testcnt) / pl.Length;
            if (maxEdgeSplit > 0.2)
                maxEdgeSplit = 0.2;
            double maxEdgeDist = pl.Length * maxEdgeSplit;

            Point2d large = null;
            double maxarc = 0;
            // The longest edge is tracked for the tag 2 point added after the loop.
            for (int i = 0; i < pl.EdgeCount; i++)
            {
                Arc2d e = pl.Arc(i);
                if (e.Length > maxarc)
                {
                    maxarc = e.Length;
                    large = e.MidPoint;
                }

                bool iscorner = pl.IsOuterCorner(i, CamAPI.SystemVariables.CornerAngle, true);

                // Corner points are the edge start points, tagged 1, and only when a corner lead
                // exists.
                if (corner != null & iscorner)
                {
                    Point2d p= new Point2d(e.Start);
                    p.Tag = 1;
                    testPoints.Add(p);
                }

                // Edge ends are trimmed by a little over half the largest tool diameter, so points
                // near corners, where the tool would not fit, are skipped; an edge fully consumed
                // yields null.
                e = ClipToCorner(e, pl.Arc(i - 1), pl.Arc(i + 1), CamAPI.MaxToolDiameter() * 0.51);

                if (e != null)
                {
                    if (e.Length > CamAPI.MaxToolDiameter())
                        testPoints.Add(e.MidPoint);

                    // Only edges longer than three spacings are subdivided. Example: an edge of 20
                    // with spacing 5 gives parts 4 and points at 0.25, 0.5 and 0.75; the 0.9999
                    // bound stops the end point from being added through rounding.
                    if (e.Length > 3 * maxEdgeDist)
                    {
                        int parts = (int)Math.Ceiling(e.Length / maxEdgeDist);
                        double icnt = 1.0 / parts;
                        double val = icnt;
                        while (val < 0.9999)
                        {
                            testPoints.Add(e.Eval(val));
                            val += icnt;
                        }
                    }
                }
            }

            // A contour with no usable point falls back to its start, so the list is never empty.
            if (testPoints.Count <= 0)
                testPoints.Add(pl.Start);

            if (large != null)
            {
                large.Tag = 2;
                testPoints.Add(large);
            }
            return testPoints;
        }


        /// <summary>
        /// Returns the middle piece of an edge after trimming the clearance needed at each corner.
        /// Example: length 10 with trims 2 and 3 gives fractions 0.2 and 0.7 and keeps that span.
        /// Returns null when the trims overlap, and the whole edge when neither end needs trimming.
        /// </summary>
        private Arc2d ClipToCorner(Arc2d a, Arc2d prev, Arc2d next, double dist)
        {
            double db = IntersectDist(a, next, dist);
            double da = IntersectDist(prev, a, dist);

            if (db <= 0 && da <= 0)
                return a;

            double e1 = da / a.Length;
            double e2 = 1 - db / a.Length;

            if (e2 <= e1)
                return null;

            return a.Split(e1, e2)[1];
        }

        /// <summary>
        /// Offsets both edges by the clearance and intersects them. The result is the larger of two
        /// lengths: from the crossing to e1's end and from e2's start to the crossing, measured
        /// with the original edge lengths. Example: param 0.9 on a length-10 e1 gives 1.0, and
        /// param 0.05 on a length-20 e2 also gives 1.0. Returns 0 when the offsets do not meet.
        /// </summary>
        public double IntersectDist(Arc2d e1, Arc2d e2, double off)
        {
            Arc2d o1 = e1.Offset(off);
            Arc2d o2 = e2.Offset(off);
            
            var pnts = Intersect2d.ArcArc(o1, o2);

            double dist1 = 0;
            double dist2 = 0;
            if (pnts.Count == 0)
            {
                return 0;
            }
            else if (pnts.Count == 1)
            {
                dist1 = e1.Length * (1.0 - o1.Param(pnts[0]));
                dist2 = e2.Length * o2.Param(pnts[0]);
            }
            else if (pnts.Count >= 2)
            {
                // With two crossings, the one nearer the start of the second offset edge is used.
                if (o2.Param(pnts[0]) < o2.Param(pnts[1]))
                {
                    dist1 = e1.Length * (1.0 - o1.Param(pnts[0]));
                    dist2 = e2.Length * o2.Param(pnts[0]);
                }
                else
                {
                    dist1 = e1.Length * (1.0 - o1.Param(pnts[1]));
                    dist2 = e2.Length * o2.Param(pnts[1]);
                }
            }

            return Math.Max(dist1, dist2);
        }

        /// <summary>
        /// Copies a lead and, for a dynamic one, sets the in length by interpolating from the
        /// maximum down to the minimum. Example: max 10, min 4 and step 0.5 give 7. A maximum below
        /// the minimum leaves the in length at the maximum.
        /// </summary>
        public static Lead CreateLeadCopy(Material2 mat, Lead sourceLead, double dynParam)
        {
            // Create a copy, and
            // adjust dynamic leadin

            double dmax = sourceLead.DynamicMax;
            double dmin = sourceLead.DynamicMin;

            Lead leadCopy = new Lead(sourceLead);
            leadCopy.Overcut = sourceLead.Overcut;
            if (leadCopy.Dynamic)
            {
                double dyn = dmax - dmin;
                if (dyn < 0)
                    dyn = 0.0;
                leadCopy.InLength = dmax - dyn * dynParam;
                leadCopy.DynamicMinLength = dmin;
            }
            return leadCopy;
        }

        /// <summary>
        /// Set by the free and single modes when their input ends without OK or Default; Execute's
        /// loop stops on it.
        /// </summary>
        private bool escPressed = false;

        /// <summary>
        /// Start point of the first PrepCut on this index, of any source, in drawing coordinates;
        /// null when there is none.
        /// </summary>
        private Point2d GetCutStart(EntityPart part, int idx)
        {
            foreach (PrepBase p in part.Part.Operations)
            {
                if (p is PrepCut && p.Index == idx)
                {
                    PrepCut q = p as PrepCut;
                    Point2d pos = q.GetPoly().Eval(q.Start);
                    pos.Transform(part.Matrix);
                    return pos;
                }
            }

            return null;
        }

        /// <summary>
        /// True when a contour-source operation exists for this geometry index; other sources are
        /// ignored.
        /// </summary>
        private bool HasOperation(EntityPart part, int idx)
        {
            foreach (PrepBase p in part.Part.Operations)
            {
                if (p.Source == CuttingSource.Contour && p.Index == idx)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Static, so it is shared by all command instances and replaced whenever a placement run
        /// uses a script.
        /// </summary>
        private static GeometryGrid2d<Poly2d> PIPGrid = null;
    }
}
