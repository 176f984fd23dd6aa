/*
 * Runs interactive entity picking for CAD commands through two event sinks: InputSelect for
 * selections and InputYesNo for yes/no answers. When InputSelect is activated, its style decides
 * whether it clears the selection and prompts, adopts the existing selection, replays a click at
 * ShellBoxPoint, or selects everything. Each mouse click in the current mode (pick or box,
 * crossing or window polygon, fence, freeform) calls a static finder, which first tests entity
 * extents and then hit-tests candidates in screen pixels by drawing them through a PainterHitTest.
 * The results pass the Filter chain, get their Selected flag set or cleared, and get a pick
 * sequence number in selectorder. Deactivation gathers the flagged nodes into SelectedEntites,
 * sorts them by that sequence, records them as the drawing's PreviousSelection and, for most
 * styles, clears the flags. InputYesNo echoes a prompt and completes with a boolean, falling back
 * to its default on the default key.
 */
namespace DALVEREX.DORROTRA
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA.CAD;
    using Turtle;

    /// <summary>
    /// Event sink that collects a set of entities. Callers set the public fields before activation
    /// and read SelectedEntites or SelectionGeometry after deactivation.
    /// </summary>
    public class InputSelect : EventSink
    {
        /// <summary>
        /// Current picking mode. It chooses the branch taken in OnMouseDown, the hair cross that is
        /// drawn, and which mode options are offered.
        /// </summary>
        protected InputSelectMode mode;
        protected string prompt;
        /// <summary>
        /// Combined with prompt by MakePrompt to build the text echoed to the console.
        /// </summary>
        protected string defaulttext;

        /// <summary>
        /// Running pick sequence number written into selectorder. It is reset to zero on each
        /// activation and only grows during one session.
        /// </summary>
        private int selectcount;

        /// <summary>
        /// When non-null, the finders search this list instead of model space, and deactivation
        /// gathers selected entities from it. The PreviousSel, LastObject and SelectAll options are
        /// hidden. The UseExisting and ShellBoxSelection styles throw if it is set.
        /// </summary>
        public List<LinkListNode<Entity>> CustomEnts;
        private InputSelectStyle style;
        /// <summary>
        /// Start point for ShellBoxSelection, which replays a mouse down here when activated.
        /// </summary>
        public Point2d ShellBoxPoint;
        /// <summary>
        /// When true, a successful pick ends the input with OK and sets SinglePicked.
        /// </summary>
        public bool EnableSinglePick = false;

        public bool SinglePicked = false;

        /// <summary>
        /// Filled only when the sink is deactivated. It stays empty while picking is in progress.
        /// </summary>
        private List<LinkListNode<Entity>> selected = new List<LinkListNode<Entity>>();

        private Genamo.Poly2d selpts = new Genamo.Poly2d();

        /// <summary>
        /// Pick sequence number of each node selected by a click or region. Nodes missing from it
        /// sort first on deactivation.
        /// </summary>
        private Dictionary<LinkListNode<Entity>, int> selectorder = new Dictionary<LinkListNode<Entity>, int>();

        /// <summary>
        /// One dialog instance reused across QSelect calls. QuickSelect_Filter reads its current
        /// state on every call, so later dialog changes alter the active filter.
        /// </summary>
        private QSelectForm QuickForm = new QSelectForm();

        /// <summary>
        /// World geometry of every pick region since activation, in click order: the pick box
        /// polygon, the window rectangle, or the drawn polygon or fence.
        /// </summary>
        private List<Genamo.Poly2d> lastgeometry = new List<Genamo.Poly2d>();
        public bool DeselectObjectAfter = true;

        /// <summary>
        /// Multicast chain of predicates. An entity passes only if every handler returns true (see
        /// FilterEntity).
        /// </summary>
        public event EntityFilterDelegate Filter;

        /// <summary>
        /// Always installs the lock filter, so entities on locked layers can't be picked.
        /// </summary>
        public InputSelect(string prompt, string defaulttext, InputSelectStyle style)
        {
            this.style = style;
            this.prompt = prompt;
            this.defaulttext = defaulttext;
            this.AddLockFilter();
        }

        public InputSelect(string prompt, string defaulttext, InputSelectStyle style, bool allow_locked)
        {
            this.style = style;
            this.prompt = prompt;
            this.defaulttext = defaulttext;
            // Locked-layer entities are rejected unless allow_locked is true.
            if (!allow_locked)
                this.AddLockFilter();
        }

        private void AddLockFilter()
        {
            // Entities with no layer pass. Only a layer flagged Locked rejects an entity.
            this.Filter += delegate (Entity e)
            {
                if (e.Layer != null && e.Layer.Data.Locked)
                    return false;
                return true;
            };
        }

        /// <summary>
        /// Most recent pick region, or null when nothing has been picked since activation.
        /// </summary>
        public Genamo.Poly2d LastGeometry
        {
            get
            {
                if (this.lastgeometry.Count > 0)
                    return this.lastgeometry[this.lastgeometry.Count - 1];
                return null;
            }
        }

        public List<Genamo.Poly2d> SelectionGeometry
        {
            get { return this.lastgeometry; }
        }

        private string RealPrompt
        {
            get
            {
                return MakePrompt(this.prompt, this.defaulttext);
            }
        }

        /// <summary>
        /// Box mode and the other modes pass opposite flag pairs to DrawHairCross.
        /// </summary>
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            if (this.mode == InputSelectMode.Box)
                this.DrawHairCross(s, (false), true);
            else
                this.DrawHairCross(s, (true), false);
        }

        /// <summary>
        /// Clears flags on the custom list first, then returns whatever CoreAPI.UnselectAll
        /// reports.
        /// </summary>
        private bool Unselect()
        {
            if (CustomEnts != null)
            {
                foreach (var i in CustomEnts)
                {
                    if (i != null && i.Data != null)
                        i.Data.Selected = false;
                }
            }
            return CoreAPI.UnselectAll();
        }

        // True if custom display list actiated
        private bool CustomDisplayLists
        {
            get { return CustomEnts != null;}
        }

        /// <summary>
        /// Activation resets all per-session state and then acts by style. Deactivation collects
        /// the result and sorts it.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (active)
            {
                this.selected.Clear();
                this.selectorder.Clear();
                this.selectcount = 0;
                this.lastgeometry.Clear();

                // Reselect discards whatever was selected before and waits for the user.
                if (style == InputSelectStyle.Reselect)
                {
                    this.Unselect();
                    CoreAPI.Echo(this.RealPrompt);
                }
                else if (this.style == InputSelectStyle.UseExisting)
                {
                    // The existing selection is read from model space, which cannot be reconciled
                    // with a custom list.
                    if (CustomDisplayLists)
                        throw new Exception("CustomDisplayLists is not allowed in UseExisting mode");
                    var count = 0;
                    for (var entry = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First; entry != null;
                         entry = entry.Next)
                    {
                        var entity = entry.Data;
                        // Hidden-layer entities are ignored, and entities without a layer count as
                        // visible. Selected entities the filters reject are deselected so they
                        // don't reach the result.
                        if (entity.Layer == null || entity.Layer.Data.Visible)
                        {
                            if (entity.Selected)
                            {
                                if (this.FilterEntity(entity))
                                    count++;
                                else
                                    entity.Selected = false;
                            }
                        }
                    }
                    // If anything survives, the input finishes without user interaction. For
                    // example, three selected entities with one on a locked layer gives count 2
                    // and OK, and the locked one is deselected.
                    if (count > 0)
                        this.InputResult = InputResult.OK;
                    else
                        CoreAPI.Echo(this.RealPrompt);
                }
                else if (this.style == InputSelectStyle.ShellBoxSelection)
                {
                    if (CustomDisplayLists)
                        throw new Exception("CustomDisplayLists is not allowed in ShellBoxSelection mode");
                    if (this.ShellBoxPoint == null)
                        throw new Exception("ShellBoxPoint is null");

                    // Replays a click at ShellBoxPoint so the pick or box input starts at once;
                    // the style then ends with OK.
                    this.OnMouseDown(this.ShellBoxPoint);
                    this.InputResult = InputResult.OK;                    
                }
                else if (this.style == InputSelectStyle.SelectAll)
                {
                    // SelectAll honours CanSelect, so locked, hidden and filtered entities stay
                    // unselected.
                    this.SelectAll();
                    this.InputResult = InputResult.OK;
                    CoreAPI.EchoLine("");
                }
            }
            else
            {
                // Walks model space for visible selected nodes. cl keeps model-space order for
                // PreviousSelection, because selected is sorted afterwards. An empty result leaves
                // the earlier PreviousSelection in place.
                if (!CustomDisplayLists)
                {
                    var entry = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.First;
                    List<LinkListNode<Entity>> cl = new List<LinkListNode<Entity>>();
                    while (entry != null)
                    {
                        if (entry.Data.Layer == null || entry.Data.Layer.Data.Visible)
                        {
                            if (entry.Data.Selected)
                            {
                                this.selected.Add(entry);
                                cl.Add(entry);
                            }
                        }
                        entry = entry.Next;
                    }

                    if (cl.Count > 0)
                    {
                        CoreAPI.CurrentDrawing.PreviousSelection = cl;
                    }
                }
                else
                {
                    // With a custom list only its selected nodes are gathered, and
                    // PreviousSelection is not updated.
                    if (CustomEnts != null)
                    {
                        foreach (var i in CustomEnts)
                        {
                            if (i != null && i.Data != null && i.Data.Selected)
                                this.selected.Add(i);
                        }
                    }
                }

                // Orders the result by pick sequence. Entities never given a number (SelectAll,
                // PreviousSel, LastObject, an existing selection) get -1 and come first. For A
                // picked as 0, B as 1 and C from SelectAll, the result is C, A, B. List.Sort is
                // not stable, so the order among the -1 entries is not preserved.
                this.selected.Sort(
                    (a, b) =>
                    {
                        var ia = this.GetOrder(a);
                        var ib = this.GetOrder(b);
                        return ia.CompareTo(ib);
                    });

                // ShellBoxSelection leaves the entities flagged after input ends. Other styles
                // clear the drawing's selection when DeselectObjectAfter is set, and redraw only
                // if UnselectAll reports a change.
                if (this.style != InputSelectStyle.ShellBoxSelection)
                {
                    if (DeselectObjectAfter && CoreAPI.CurrentDrawing.UnselectAll())
                    {
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the recorded pick number, or -1 for nodes never recorded.
        /// </summary>
        private int GetOrder(LinkListNode<Entity> a)
        {
            int ord;
            if (this.selectorder.TryGetValue(a, out ord))
                return ord;
            return -1;
        }

        // Return - List of Selected Entities
        public List<LinkListNode<Entity>> SelectedEntites
        {
            get { return this.selected; }
        }

        // Return Number Entities Selected
        public virtual int Count
        {
            get
            {
                var count = 0;
                foreach (Entity e in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
                {
                    if (e.Selected)
                        count++;
                }
                return count;
            }
        }

        // Prints count of selected object and redisplay the prompt
        private void PrintNumberOfSelectedObjects()
        {
            // ShellBoxSelection prints only the count. Other styles print a notification and then
            // repeat the prompt.
            var count = this.Count;
            if (this.style == InputSelectStyle.ShellBoxSelection)
            {
                CoreAPI.EchoLine(LTF.NumberOfObjectsSelected + ": " + count.ToString());
            }
            else
            {
                CoreAPI.EchoLine("");
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.NumberOfObjectsSelected + ": " + count.ToString()));
                CoreAPI.Echo(this.RealPrompt);
            }
        }

        /// <summary>
        /// Each delegate is invoked on its own because invoking a multicast delegate directly
        /// yields only the last handler's result. The loop stops at the first rejection.
        /// </summary>
        private bool FilterEntity(Entity e)
        {
            if (this.Filter == null)
                return true;
            foreach (var d in this.Filter.GetInvocationList())
            {
                if (!((EntityFilterDelegate)d)(e))
                    return false;
            }
            return true;
        }

        public override void OnKeyDown(KeyEventArgs ke)
        {
            // The default key accepts the current selection. Escape cancels and refreshes the
            // overlay.
            if (CoreAPI.IsDefaultKey(ke))
            {
                this.InputResult = InputResult.OK;
                CoreAPI.EchoLine("");
            }
            else if (ke.KeyCode == Keys.Escape)
            {
                this.InputResult = InputResult.Cancel;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            }
            else
                base.OnKeyDown(ke);
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // These options work on model space, so they are offered only without a custom list.
            if (!CustomDisplayLists)
            {
                res.Add(new CmdOption("PreviousSel", LTF.PreviousSelection, null, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectPrevious)));
                res.Add(new CmdOption("LastObject", LTF.LastObject, null, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectLastObject)));
                res.Add(new CmdOption("SelectAll", LTF.SelectAll, null, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectAll)));
            }
            // The option for the mode already active is omitted, since choosing it would be a
            // no-op in SetMode.
            if (this.mode != InputSelectMode.Box)
                res.Add(new CmdOption("Box", LTF.Box, null, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectBox)));
            if (this.mode != InputSelectMode.CrossingPoly)
                res.Add(new CmdOption("CrossingPoly", LTF.CrossingPolygon, Glyphs.Crossing_polygon,
                                      CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectCrossingPoly)));
            if (this.mode != InputSelectMode.WindowPoly)
                res.Add(new CmdOption("WindowPoly", LTF.WindowPolygon, Glyphs.Window_polygon, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectWindowPoly)));
            if (this.mode != InputSelectMode.Fence)
                res.Add(new CmdOption("Fence", LTF.Fence, Glyphs.Fence, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectFence)));
            if (this.mode != InputSelectMode.Freeform)
                res.Add(new CmdOption("Freeform", LTF.Freeform, Glyphs.Freeform1, CommandOptionFlag.RightMenu,
                                      new ShortCutEx(ShortKeys.SelectFreeform)));

            res.Add(new CmdOption("QSelect", LTF.QuickFilter, Glyphs.QSelect, CommandOptionFlag.RightMenu,
                                  new ShortCutEx("QSELECT")));

        }

        public void SetMode(InputSelectMode newmode, string prompt)
        {
            // Re-selecting the current mode neither redraws nor echoes the prompt.
            if (newmode == this.mode)
                return;
            this.mode = newmode;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
            if (prompt != null)
                CoreAPI.Echo(CoreAPI.NotifyString(prompt));
        }

        public void SetMode(InputSelectMode newmode)
        {
            SetMode(newmode, null);
        }

        /// <summary>
        /// Reselects nodes from the drawing's previous selection that belong to the current drawing
        /// and pass CanSelect. They get no pick number, so they sort first.
        /// </summary>
        private void MakePrevSelection()
        {
            var cd = CoreAPI.CurrentDrawing;
            if (CoreAPI.CurrentDrawing.PreviousSelection != null)
            {
                foreach (var mosData in CoreAPI.CurrentDrawing.PreviousSelection)
                {
                    if (mosData.Data.Drawing == cd)
                    {

                        if (this.CanSelect(mosData.Data))
                        {
                            mosData.Data.Selected = true;
                            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        }
                    }
                }
            }
            this.PrintNumberOfSelectedObjects();
        }

        private void SelectLastObject()
        {
            // Takes the last node of the model-space list and selects it if CanSelect allows.
            var last = CoreAPI.CurrentDrawing.ModelSpace.Data.Entities.Last;
            if (last != null && this.CanSelect(last.Data))
            {
                last.Data.Selected = true;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
            this.PrintNumberOfSelectedObjects();
        }

        public override void OnCmdOption(CmdOption opt)
        {
            // Mode options switch the picking mode. The others select at once and print the new
            // count.
            if (opt.ID == "Box")
                this.SetMode(InputSelectMode.Box, LTF.Box);
            else if (opt.ID == "CrossingPoly")
                this.SetMode(InputSelectMode.CrossingPoly, LTF.CrossingPolygon);
            else if (opt.ID == "WindowPoly")
                this.SetMode(InputSelectMode.WindowPoly, LTF.WindowPolygon);
            else if (opt.ID == "Fence")
                this.SetMode(InputSelectMode.Fence, LTF.Fence);
            else if (opt.ID == "Freeform")
                this.SetMode(InputSelectMode.Freeform, LTF.Freeform);
            else if (opt.ID == "PreviousSel")
                this.MakePrevSelection();
            else if (opt.ID == "LastObject")
                this.SelectLastObject();
            else if (opt.ID == "SelectAll")
                this.SelectAll();
            else if (opt.ID == "QSelect")
                this.QSelect();
            else
                base.OnCmdOption(opt);
        }

        private void QSelect()
        {
            // OK adds the quick-select predicate to Filter. Any other result removes one
            // registration of it.
            if (this.QuickForm.ShowDialog() == DialogResult.OK)
                this.Filter += this.QuickSelect_Filter;
            else
                this.Filter -= this.QuickSelect_Filter;
        }

        /// <summary>
        /// Each enabled criterion in the dialog must match. The entity's type name is compared with
        /// a leading "Entity" removed, so a type named EntityLine is compared as "Line".
        /// </summary>
        private bool QuickSelect_Filter(Entity e)
        {
            QSelectForm qs = this.QuickForm;
            var name = e.GetType().UnderlyingSystemType.Name;
            if (name.StartsWith("Entity"))
                name = name.Substring(6);
            if (!qs.SelectedAll && qs.SelectedEntity != name)
                return false;
            // Part names are compared with the entity's ToString text.
            if (qs.UseSelectedPartName && name == "Part" && qs.SelectedPartName != e.ToString())
                return false;
            // An empty block name disables the block check for inserts.
            if (e is EntityInsert && qs.BlockName != "" && (e as EntityInsert).ReferencedBlock.Data.Name != qs.BlockName)
                return false;
            if (!qs.LayerAll && qs.SelectedLayer != e.Layer.Data.Name)
                return false;
            var co = e.Color;
            if (qs.FilterByColor && co != qs.SelectedColor)
                return false;

            // Check Linear length
            if (qs.FilterByLonger || qs.FilterByShorter)
            {
                // Uses the length of the first region. For example, with longer 10 and shorter 15,
                // a length of 12 passes and a length of 8 fails. Entities with no region are
                // rejected whenever a length bound is on.
                var reg = e.ToRegion();
                if (reg != null && reg.Count > 0)
                {
                    var len = reg[0].Length;
                    if (qs.FilterByLonger && len < qs.SelectedLonger)
                        return false;
                    if (qs.FilterByShorter && len > qs.SelectedShorter)
                        return false;
                }
                else
                    return false;
            }

            ///// Check Dia and rad length
            if (qs.FilterByLongerRadius || qs.FilterByShorterRadius)
            {
                var pol = e.ToPoly();
                if (pol != null)
                {
                    // dsize stays -1 for shapes that are not a single arc or a two-edge circle, so
                    // such entities skip the radius bounds and pass. Entities with no poly are
                    // rejected.
                    double dsize = -1;
                    if (pol.EdgeCount == 1 && !pol.Arc(0).Linear)
                    {
                        dsize = pol.Arc(0).Radius;
                    }
                    else if (pol.EdgeCount == 2 && pol.IsCircular(1 - 1.0e-6))
                    {
                        dsize = pol.Arc(0).Radius;
                    }

                    if (dsize > 0)
                    {
                        if (qs.FilterByLongerRadius && dsize < qs.SelectedLongerRadius)
                            return false;
                        if (qs.FilterByShorterRadius && dsize > qs.SelectedShorterRadius)
                            return false;
                    }
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Selected entities get no pick number here, so they sort first on deactivation.
        /// </summary>
        private void SelectAll()
        {
            foreach (Entity du in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
            {
                if (this.CanSelect(du))
                {
                    du.Selected = true;
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                }
            }
        }

        /// <summary>
        /// Stricter than the finders: an entity without a layer is rejected, and so is one already
        /// selected.
        /// </summary>
        private bool CanSelect(Entity e)
        {
            return e != null && e.Layer != null && e.Layer.Data.Locked == false && e.Layer.Data.Visible == true &&
                   (e.Selected == false) && this.FilterEntity(e);
        }

        /// <summary>
        /// Sets or clears the flag on entities that pass the filters. When adding, every node gets
        /// the next pick number, even one the filters rejected. For example, with selectcount 5,
        /// [A, B] gives A=5, B=6 and leaves selectcount at 7. Removal leaves numbers alone.
        /// </summary>
        private void SelectEntitiesFiltered(List<LinkListNode<Entity>> sel, bool unselect)
        {
            foreach (LinkListNode<Entity> du in sel)
            {
                if (this.FilterEntity(du.Data))
                    du.Data.Selected = !unselect;
                if (!unselect)
                {
                    this.selectorder[du] = this.selectcount;
                    this.selectcount++;
                }
            }
        }

        private void SelectEntitiesFiltered(List<LinkListNode<Entity>> sel)
        {
            this.SelectEntitiesFiltered(sel, false);
        }

        /// <summary>
        /// Two-stage search. Entities whose selection extents lie fully inside the box are taken
        /// directly. In crossing mode, those whose extents only overlap are queued for a pixel hit
        /// test. A custom list takes precedence over drw, and its entries skip the visibility check
        /// in the first stage.
        /// </summary>
        public static void FindEntsInBox(bool crossing, Genamo.Extents2d box, out List<LinkListNode<Entity>> found,
                                         Drawing drw, List<LinkListNode<Entity>> customEnts = null)
        {
            found = new List<LinkListNode<Entity>>();
            var slowochecks = new List<LinkListNode<Entity>>();
            if (customEnts != null)
            {
                foreach (var r in customEnts)
                {
                    var rext = r.Data.SelectionExtents;
                    if (box.Contains(rext))
                        found.Add(r);
                    else if (crossing && box.Overlaps(rext))
                        slowochecks.Add(r);
                }
            }
            else if (drw != null)
            {
                for (var entry = drw.ModelSpace.Data.Entities.First; entry != null; entry = entry.Next)
                {
                    if (entry.Data.Layer == null || entry.Data.Layer.Data.Visible)
                    {
                        var rext = entry.Data.SelectionExtents;
                        if (box.Contains(rext))
                            found.Add(entry);
                        else if (crossing && box.Overlaps(rext))
                            slowochecks.Add(entry);
                    }
                }
            }
            if (slowochecks.Count > 0)
            {
                // The hit test uses screen coordinates of the current drawing's view and the main
                // panel size, whatever drawing was passed. Each candidate is drawn between
                // BeginObject and EndObject, and HitFound reports whether its output touched the
                // box.
                var size = Program.MainForm.MainPanel.ClientSize;
                var hplist = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, box);
                var ht = new PictureHitTest(HitTestMode.BoundBox, hplist, size.Width, size.Height);
                var regdata = CoreAPI.CurrentDrawing.CreateRegenData();
                using (var pnt = new PainterHitTest(ht))
                {
                    pnt.Transform = CoreAPI.CurrentDrawing.CurrentViewTransform;
                    foreach (var r in slowochecks)
                    {
                        var layer = r.Data.Layer;
                        if (layer == null || layer.Data == null || layer.Data.Visible)
                        {
                            ht.BeginObject(r);
                            r.Data.DirectDraw(pnt, regdata, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                            ht.EndObject();
                            if (ht.HitFound)
                                found.Add(r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A crossing box over the polygon's extents gathers every candidate, including ones inside
        /// the extents. All of them are then drawn against the screen polygon in Crossing or Window
        /// mode.
        /// </summary>
        public static void FindEntsInPoly(bool crossing, Genamo.Poly2d poly, out List<LinkListNode<Entity>> found,
                                          Drawing drw, List<LinkListNode<Entity>> customEnts = null)
        {
            found = new List<LinkListNode<Entity>>();
            List<LinkListNode<Entity>> slowchecks;
            FindEntsInBox(true, poly.Extents, out slowchecks, drw, customEnts);
            if (slowchecks.Count > 0)
            {
                var size = Program.MainForm.MainPanel.ClientSize;
                var hplist = new List<Point2i>();
                foreach (var p in poly.Points)
                    hplist.Add(DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, p));

                var ht = new PictureHitTest(crossing ? HitTestMode.Crossing : HitTestMode.Window, hplist, size.Width,
                                            size.Height);
                var regdata = CoreAPI.CurrentDrawing.CreateRegenData();
                using (var pnt = new PainterHitTest(ht))
                {
                    pnt.Transform = CoreAPI.CurrentDrawing.CurrentViewTransform;
                    foreach (var r in slowchecks)
                    {
                        ht.BeginObject(r);
                        r.Data.DirectDraw(pnt, regdata, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                        ht.EndObject();
                        if (ht.HitFound)
                            found.Add(r);
                    }
                }
            }
        }

        /// <summary>
        /// Picks entities the fence polyline touches, ordered by FenceParameter (their position
        /// along the fence). The view is zoomed first if the fence extends off screen, because the
        /// hit test works in screen pixels and needs the fence on screen. The view is restored
        /// afterwards.
        /// </summary>
        public static void FindEntsOnFence(Genamo.Poly2d poly, out List<LinkListNode<Entity>> found, Drawing drw,
                                           List<LinkListNode<Entity>> customEnts = null)
        {
            found = new List<LinkListNode<Entity>>();
            var ext = poly.Extents;
            var visib = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
            bool zoomed = false;
            if (!visib.Contains(ext))
            {
                DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, ext);
                zoomed = true;
            }

            List<LinkListNode<Entity>> slowchecks;
            FindEntsInBox(true, poly.Extents, out slowchecks, drw, customEnts);
            if (slowchecks.Count > 0)
            {
                var size = Program.MainForm.MainPanel.ClientSize;
                var hplist = new List<Point2i>();
                foreach (var p in poly.Points)
                    hplist.Add(DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, p));
                var ht = new PictureHitTest(HitTestMode.Fence, hplist, size.Width, size.Height);
                var regdata = CoreAPI.CurrentDrawing.CreateRegenData();
                var fencedEnts = new List<Tuple<double, LinkListNode<Entity>>>();
                using (var pnt = new PainterHitTest(ht))
                {
                    pnt.Transform = CoreAPI.CurrentDrawing.CurrentViewTransform;
                    foreach (var r in slowchecks)
                    {
                        ht.BeginObject(r);
                        r.Data.DirectDraw(pnt, regdata, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                        ht.EndObject();
                        if (ht.HitFound)
                            fencedEnts.Add(new Tuple<double, LinkListNode<Entity>>(ht.FenceParameter, r));
                    }
                }

                // Sorting by fence parameter gives the order in which the fence meets the
                // entities.
                fencedEnts.Sort((a, b) => { return a.Item1.CompareTo(b.Item1); });
                foreach (var x in fencedEnts)
                {
                    found.Add(x.Item2);
                }
            }

            if (zoomed)
            {
                DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, visib);
            }
        }

        /// <summary>
        /// Box mode first tries a direct pick at the click point, and starts a rubber-band box only
        /// if nothing filtered is hit there. Holding Shift makes the box remove entities instead of
        /// adding them.
        /// </summary>
        protected override void OnMouseDown(Point2d pos)
        {
            if (this.mode == InputSelectMode.Box)
            {
                var pickx = pos.x;
                var add = !CoreAPI.IsShiftDown();
                var picksize = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing, pos);
                DirectDrawUtil.GetPickBox(CoreAPI.CurrentDrawing, pos);
                this.lastgeometry.Add(picksize.ToPoly());

                List<LinkListNode<Entity>> reslist;
                // Enum entities based on pixel + pickbox rule
                InputSelect.FindEntsInBox(true, picksize, out reslist, CoreAPI.CurrentDrawing, this.CustomEnts);

                if (reslist.Count > 0)
                {
                    var tmpreslist = new List<LinkListNode<Entity>>();
                    
                    foreach(var i in reslist)
                    {
                        if (this.FilterEntity(i.Data))
                            tmpreslist.Add(i);
                    }

                    // Only the nodes CycleSelection returns get pick numbers. Control held changes
                    // the last argument passed to it.
                    var cycle = CoreUtil.CycleSelection(tmpreslist, true, !CoreAPI.IsControlDown());


                    if (cycle.Count > 0)
                    {
                        foreach (LinkListNode<Entity> v in cycle)
                        {
                            this.selectorder[v] = this.selectcount;
                            this.selectcount++;
                        }

                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                        this.PrintNumberOfSelectedObjects();

                        // A direct pick ends input at once when single-pick is enabled.
                        if (this.EnableSinglePick)
                        {
                            this.SinglePicked = true;
                            this.InputResult = InputResult.OK;
                        }
                        return;
                    }
                }

                var box = new InputBox(pos, InputBoxMode.CrossingWindow);

                // The shell style shows grips on the box it drags.
                if (style == InputSelectStyle.ShellBoxSelection)
                    box.DrawGrips = true;

                if (box.Activate() == InputResult.OK)
                {
                    var visib = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
                    bool zoomed = false;
                    // The box must be on screen for the pixel hit test, so the view is zoomed to
                    // it temporarily.
                    if (!visib.Contains(box.SelectedBox))
                    {
                        DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, box.SelectedBox);
                        zoomed = true;
                    }

                    List<LinkListNode<Entity>> efound;
                    // Dragging leftward selects crossing and rightward selects window. For
                    // example, a box started at x=10 and finished at x=4 selects crossing.
                    InputSelect.FindEntsInBox((box.SelectedPoint.x < pickx), box.SelectedBox, out efound,
                                              CoreAPI.CurrentDrawing, this.CustomEnts);
                    this.lastgeometry.Add(box.SelectedBox.ToRegion()[0]);
                    this.SelectEntitiesFiltered(efound, !add);
                    if (zoomed)
                    {
                        DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, visib);
                    }

                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    this.PrintNumberOfSelectedObjects();

                    if (this.SinglePickBreak())
                    {
                        this.SinglePicked = true;
                        this.InputResult = InputResult.OK;
                    }
                }
                else
                {
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                }
            }
            else if (this.mode == InputSelectMode.CrossingPoly || this.mode == InputSelectMode.WindowPoly)
            {
                // Polygon modes select crossing or window contents and then drop back to Box mode
                // after one use.
                var crossing = this.mode == InputSelectMode.CrossingPoly;
                var pol =
                    new InputPoly(pos, false, true, true, (crossing ? 32768 : 255));
                if (pol.Activate() == InputResult.OK)
                {
                    this.lastgeometry.Add(pol.SelectedPoly);
                    List<LinkListNode<Entity>> efound;
                    InputSelect.FindEntsInPoly(crossing, pol.SelectedPoly, out efound, CoreAPI.CurrentDrawing,
                                               this.CustomEnts);
                    this.SelectEntitiesFiltered(efound);

                    this.PrintNumberOfSelectedObjects();

                    // The null prompt keeps the console quiet while returning to Box mode.
                    this.SetMode(InputSelectMode.Box, null);
                }
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
            else if (this.mode == InputSelectMode.Fence || this.mode == InputSelectMode.Freeform)
            {
                // The first flag marks freeform drawing. Fence returns to Box mode after one use,
                // while Freeform stays active.
                var pol = new InputPoly(pos, (this.mode == InputSelectMode.Freeform), false, !(this.mode == InputSelectMode.Freeform), 0);
                if (pol.Activate() == InputResult.OK)
                {
                    this.lastgeometry.Add(pol.SelectedPoly);
                    List<LinkListNode<Entity>> efound;
                    InputSelect.FindEntsOnFence(pol.SelectedPoly, out efound, CoreAPI.CurrentDrawing, this.CustomEnts);
                    this.SelectEntitiesFiltered(efound);

                    this.PrintNumberOfSelectedObjects();
                    if (this.mode == InputSelectMode.Fence)
                        this.SetMode(InputSelectMode.Box, null);
                }
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            }
        }

        /// <summary>
        /// Only true when single-pick is enabled and some entry of the custom list is selected.
        /// Without a custom list a box never ends the input this way.
        /// </summary>
        private bool SinglePickBreak()
        {
            if (!EnableSinglePick)
            {
                return false;
            }
            else
            {
                if (this.CustomEnts != null)
                {
                    foreach (var i in this.CustomEnts)
                    {
                        if (i != null && i.Data != null && i.Data.Selected)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Unwraps the nodes in their sorted order.
        /// </summary>
        public List<Entity> SelectedEntitiesToList()
        {
            List<Entity> lst = new List<Entity>();
            if (this.SelectedEntites != null)
            {
                foreach (var i in this.SelectedEntites)
                {
                    lst.Add(i.Data);
                }
            }
            return lst;
        }
    }

    /// <summary>
    /// Console and menu prompt for a yes or no answer. result stays unchanged on cancel.
    /// </summary>
    internal class InputYesNo : EventSink
    {
        public bool result;

        private bool def;
        private string prompt;

        public InputYesNo(string prompt, bool def)
        {
            this.def = def;
            this.prompt = prompt;
        }

        public override void GetCmdOptions(List<CmdOption> res)
        {
            // The localized text serves as both ID and label, so OnCmdOption compares IDs against
            // it.
            res.Add(new CmdOption(LTF.Yes, LTF.Yes, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                                  new ShortCutEx(ShortKeys.Yes)));
            res.Add(new CmdOption(LTF.No, LTF.No, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console,
                                  new ShortCutEx(ShortKeys.No)));
        }

        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == LTF.Yes)
            {
                this.result = true;
                this.InputResult = InputResult.OK;
            }
            else if (opt.ID == LTF.No)
            {
                this.result = false;
                this.InputResult = InputResult.OK;
            }
        }

        public override void OnKeyDown(KeyEventArgs ke)
        {
            if (CoreAPI.IsDefaultKey(ke))
            {
                // The default key answers with the default given to the constructor.
                this.result = this.def;
                this.InputResult = InputResult.OK;
            }
            else if (ke.KeyCode == Keys.Escape)
                this.InputResult = InputResult.Cancel;
            else
                base.OnKeyDown(ke);
        }

        public override void OnActivate(bool active)
        {
            // On activation the prompt shows the default answer. On deactivation the chosen result
            // is echoed, including after a cancel.
            if (active)
                CoreAPI.Echo(MakePrompt(this.prompt, this.def ? LTF.Yes : LTF.No));
            else
                CoreAPI.EchoLine(this.result ? LTF.Yes : LTF.No);
            base.OnActivate(active);
        }
    }
}
