/*
 * Fills closed areas with solid hatches in a loop that runs until a prompt is cancelled. A mode
 * flag passed by reference lets SelectObjects switch between picking a point inside a boundary and
 * selecting entities whose closed outlines become the fill. Each pass returns either a boundary
 * region or a selection, and Test turns it into a hatch. The Color option changes the color used
 * for point picks, while selected entities supply their own color.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Creates a new Hatch with sold fill-in.
    /// </summary>
    class CommandSolid : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Solid;
            unique_id = "COMMAND_SOLID";
        }
        public void Execute()
        {
            Test();
        }
        private void Test()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            // Both values live across loop passes, so a color or mode change made in one pass
            // applies to the next.
            int colorindex = CadColor.Foreground;
            bool pickpoint = false;
            while (true)
            {
                if (!SelectObjects(ref pickpoint, ref colorindex,
                  out List<LinkListNode<Entity>> sel, out Region2d reg))
                {
                    break; //  abort job
                }
                // A pass that only changed the mode or color returns no region or selection, and
                // the checks below skip straight to the next prompt.
                if (pickpoint)
                {
                    if (reg == null)
                        continue;
                    if (reg.Count <= 0)
                        continue;
                    CreateSolid(drw, reg, colorindex);
                }
                else
                {
                    if (sel == null)
                        continue;
                    if (sel.Count <= 0)
                        continue;
                    // Every selected entity is flattened to a region; its closed polygons are kept
                    // as they are and its open ones are sent to the joiner.
                    Region2d big = new Region2d();
                    Join2d leftovers = new Join2d();
                    int rcolor = colorindex;
                    foreach (LinkListNode<Entity> item in sel)
                    {
                        // Each entity overwrites rcolor, so the last entity that yields a color
                        // decides the hatch color.
                        rcolor = item.Data.Color;
                        Region2d r = item.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
                        if (r == null)
                            continue;
                        foreach (Poly2d p in r.Polys)
                        {
                            if (p.Closed)
                            {
                                big.Polys.Add(p);
                            }
                            else
                            {
                                leftovers.Add(p);
                            }
                        }
                    }
                    // The source entities are erased only when a closed area comes out of them.
                    big.Add(leftovers.Compute(0));
                    // Anything the join left open is dropped, so only closed loops remain before
                    // normalizing.
                    big.Polys.RemoveAll(p => !p.Closed);
                    big.Normalize();
                    if (big.Count <= 0)
                        continue;
                    drw.EraseEntities(sel);
                    CreateSolid(drw, big, rcolor);
                }
                // The redraw runs after a pass in either mode.
                CoreAPI.Redraw();
            }
        }
        /// <summary>
        /// An entity selection that adds a PickPoints option with shortcut P ahead of the base
        /// options. Choosing that option ends the prompt with OK and sets pick, so the caller
        /// switches to point picking.
        /// </summary>
        class SolidSelect : InputSelect
        {
            public bool pick;
            public SolidSelect()
              : base(LTF.SelectObjects, null, InputSelectStyle.Reselect)
            {

            }
            public override void GetCmdOptions(List<CmdOption> res)
            {
                res.Add(new CmdOption(LTF.PickPoints, LTF.PickPoints, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx("P")));
                // A null entry is placed between the added option and the inherited ones.
                res.Add(null);
                base.GetCmdOptions(res);
            }
            public override void OnCmdOption(CmdOption opt)
            {
                if (opt.ID == LTF.PickPoints)
                {
                    pick = true;
                    InputResult = InputResult.OK;
                }
                else
                {
                    base.OnCmdOption(opt);
                }
            }
        }
        /// <summary>
        /// Returns false to end the loop and true to run another pass. On true, sel or reg can
        /// still be null when only the mode or color changed.
        /// </summary>
        private bool SelectObjects(ref bool pickpoint, ref int color,
          out List<LinkListNode<Entity>> sel, out Region2d reg)
        {
            Drawing drw = CoreAPI.CurrentDrawing;
            sel = null;
            reg = null;
            if (pickpoint)
            {
                Point2d pp;
                List<CmdOption> opts = new List<CmdOption>();
                opts.Add(new CmdOption(LTF.Color, LTF.Color, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, CommandHatch.HotKey_Color));
                opts.Add(new CmdOption(LTF.SelectObjects, LTF.SelectObjects, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx("S")));
                ObjectSnapType pressedsnapkey;
                CmdOption cancelopt;
                // A result other than OK falls through to the final return false and ends the
                // command.
                if (CoreAPI.GetPoint(out pp, null, LTF.SpecifyPoint, null, null, GetPointFlags.None, out pressedsnapkey, opts, out cancelopt) == InputResult.OK)
                {
                    // pressed right mouse button:
                    if (cancelopt != null)
                    {
                        // Choosing Color stores the new color as the drawing's current color,
                        // refreshes the property combos, and returns without a region.
                        if (cancelopt.ID == LTF.Color)
                        {
                            ColorForm.SelectColor(LTF.Color, true, true, ref color, false);
                            drw.Variables.CurrentColor = color;
                            Program.MainForm.UpdateObjectPropertyCombos();
                            return true;
                        }
                        else if (cancelopt.ID == LTF.SelectObjects)
                        {
                            // Switching to selection returns without a region, so the next pass
                            // prompts for entities.
                            pickpoint = false;
                            return true;
                        }
                    }
                    // The boundary sources come from the visible rectangle tripled about its
                    // center. The view is zoomed out to that rectangle while the entities inside
                    // are collected, then the previous view is restored.
                    Genamo.BoundaryPoly2d bpoly = new BoundaryPoly2d();
                    Extents2d wr, prevwr;
                    wr = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
                    prevwr = new Extents2d(wr);
                    wr.Scale(3, wr.Center);
                    DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, wr);
                    List<LinkListNode<Entity>> ents;
                    InputSelect.FindEntsInBox(true, wr, out ents, CoreAPI.CurrentDrawing, null);
                    DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, prevwr);
                    foreach (LinkListNode<Entity> ent in ents)
                    {
                        // Dimensions, hatches and texts are left out of the boundary, the same
                        // entity types the selection filter rejects.
                        if (ent.Data is EntityDim || ent.Data is EntityHatch || ent.Data is EntityText)
                            continue;
                        bpoly.Add(ent.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
                    }
                    // The callbacks draw points and arcs through CadAPI during the computation,
                    // and Progress is passed in so Escape can be checked.
                    bpoly.DrawArc = DrawArc;
                    bpoly.DrawPoint = DrawPoint;
                    Region2d rr = bpoly.Compute(pp, Progress, true);
                    // A null boundary ends the loop instead of asking for another point.
                    if (rr == null)
                        return false;
                    reg = rr;
                    return true;
                }
            }
            else
            {
                SolidSelect smpl = new SolidSelect();
                smpl.Filter += delegate (Entity e)
                {
                    if (e is EntityHatch || e is EntityDim || e is EntityText)
                        return false;
                    return true;
                };
                if (smpl.Activate() == InputResult.OK)
                {
                    if (smpl.pick)
                    {
                        // Switching to point picking returns with nothing selected, so the next
                        // pass asks for a point.
                        pickpoint = true;
                        sel = null;
                        reg = null;
                        return true;
                    }
                    sel = smpl.SelectedEntites;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Like DrawArc below, this adds the item through CadAPI and then calls RedrawHalt.
        /// </summary>
        void DrawPoint(Point2d pt, int colorindex)
        {
            CadAPI.AddPoint(pt, colorindex);
            CoreAPI.RedrawHalt();
        }
        void DrawArc(Arc2d a, int colorindex)
        {
            CadAPI.AddArc(a, colorindex);
            CoreAPI.RedrawHalt();
        }
        /// <summary>
        /// Returns false while Escape is held; it is handed to bpoly.Compute as its progress
        /// callback.
        /// </summary>
        bool Progress(int cnt)
        {
            if (CoreAPI.IsEscapeDown())
                return false;
            return true;
        }
        /// <summary>
        /// An empty region adds nothing. Otherwise one solid hatch is built over the whole region,
        /// with its extents center as the last constructor argument, then colored and added.
        /// </summary>
        private static void CreateSolid(Drawing drw, Region2d rr, int color)
        {
            if (rr.Count <= 0)
                return;
            EntityHatch eeh = new EntityHatch(rr, HatchStyle.Solid, 0, 0, rr.Extents.Center);
            eeh.Color = color;
            CoreAPI.AddEntity(drw, eeh);
            // The region is cleared after the hatch is added, so the caller's Region2d is empty
            // afterwards.
            rr.Clear();
        }
    }
}
