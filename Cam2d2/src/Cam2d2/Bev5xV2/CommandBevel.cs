/*
 * Starts the Bevel command, chooses which bevel part to edit and runs a modeless edit form for it,
 * alongside three mouse-driven pickers for bevel surfaces. Apply gathers every BevelSurface in the
 * viewport. A selected one goes straight to Edit, surfaces that all share one Name are edited
 * directly, and otherwise SelectBevelPart lets the user click a part. Edit runs EventBevel, which
 * shows BevelForm and copies its bevcut flag and polygons back once the form closes. Each picker
 * keeps a filter of candidate surfaces and a Permanent list of SelectedFacesData2 records; the
 * Highlighted flag follows the cursor, and a click sets Selected and ends the event with
 * SelectedSurfaces filled.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Newtonsoft.Json.Linq;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Cam2d2.Bev5xV2
{
    #region Command start code

    class CommandBevel
    {
        /// <summary>
        /// This entry point is called when the Bevel command runs.
        /// </summary>
        [Command("Bevel")]
        public static void Bevel()
        {
            bool bevcut;
            // bevcut and the returned polygons are discarded here, and the form is run with
            // showcutbtn false.
            Apply(out bevcut,false);
        }
        
        /// <summary>
        /// Returns the edit form's polygons, or null when no part exists or none is picked; bevcut
        /// is set from the form only when Edit runs and stays false on every null path.
        /// </summary>
        public static List<PartPoly> Apply(out bool bevcut,bool showcutbtn)
        {
            bevcut = false;

            Material2 mat;
            Machine2 mac;

            CamAPI.GetMatMacOrDefault(out mat, out mac);

            BevAPI.SetCommand(LTF.Bevel);
            List<BevelSurface> surfs = new List<BevelSurface>();
            
            foreach(Entity e in BevAPI.Viewport.Entities)
            {
                // The first selected BevelSurface met in viewport order wins at once, so an
                // existing selection skips both the same-part check and the picker.
                if(e.Selected && e is BevelSurface)
                {
                    return Edit(e as BevelSurface, out bevcut,showcutbtn);
                }

                if(e is BevelSurface)
                {
                    surfs.Add(e as BevelSurface);
                }
            }   

            BevelSurface valid = null; // this is something that will hold a verified surface, if all surfs are the same

            // Example: surfaces named P, P, P leave valid on the first P, while P, P, Q reset it
            // to null and stop the loop, which sends the user to the picker.
            foreach(BevelSurface s in surfs)
            {
                if(s != null)
                {
                    if(valid == null)
                    {
                        valid = s; // if it's the first valid one we found, save it as valid
                    }
                    else
                    {
                        if(s.Name != valid.Name)
                        {
                            valid = null; // if any of them aren't the same part, just force this not to be valid
                            break;
                        }
                    }
                }
            }

            if(surfs.Count > 0)
            {
                // et starts as the shared part's first surface, and stays null if the names
                // differed and the picker returns nothing.
                Entity et = valid;

                if(valid == null)
                {
                    SelectBevelPart sbev = new SelectBevelPart(DORROTRATools.Translate("Choose a piece to edit"),surfs);
                
                    sbev.Run();

                    // SelectedSurfaces stays null if the picker ends without its Done method
                    // running, hence the null check.
                    if(sbev.SelectedSurfaces != null && sbev.SelectedSurfaces.Count > 0)
                    {
                        // Only the first surface of the picked part is passed on to Edit.
                        et = sbev.SelectedSurfaces[0];
                    }    
                }

                if(et == null)
                {
                    return null;
                }
                if(et is BevelSurface)
                {
                    return Edit(et as BevelSurface, out bevcut,showcutbtn);
                }
                else
                {
                    MessageBox.Show(LTF.NotPossible);
                }
            }
            else
            {
                // Reached when the viewport holds no BevelSurface at all.
                MessageBox.Show(LTF.NoBevelPartFound);
            }
            return null;
        }

        /// <summary>
        /// Clears the viewport selection, runs EventBevel for the surface, then copies the form's
        /// bevcut flag out and returns its polygons as read after Run returns.
        /// </summary>
        public static List<PartPoly> Edit(BevelSurface s, out bool bevcut,bool showcutbtn)
        {
            bevcut = false;
            BevAPI.ClearSelection();

            EventBevel bev = new EventBevel(DORROTRATools.Translate("Edit Bevel"), s, showcutbtn);

            bev.Run();

            bevcut = bev.bevcut;

            return bev.GetPolys();
        }
    }

    #endregion

    #region Event code

    /// <summary>
    /// This event shows the bevel form for a surface and ends when the form is closed.
    /// </summary>
    class EventBevel : Event3d5x
    {
        /// <summary>
        /// Created in Startup; GetPolys and frm_FormClosed both read it, so Startup must have run
        /// before either is used.
        /// </summary>
        BevelForm frm;
        BevelSurface bs;
        /// <summary>
        /// Copied from the form when it closes; false until then.
        /// </summary>
        public bool bevcut;
        /// <summary>
        /// Passed unchanged to the BevelForm constructor.
        /// </summary>
        public bool showcutbtn;
        public List<PartPoly> GetPolys()
        {
            return frm.Polys;
        }

        public EventBevel(string Caption, BevelSurface s = null, bool showcutbtn = false) : base(Caption)
        {            
            bs = s;
            this.showcutbtn = showcutbtn;
        }

        protected override void Startup()
        {
            // The form is shown modeless with the main window as owner, and the event stays active
            // until the form closes.
            frm = new BevelForm(this.bs, this.showcutbtn);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            frm.Show();
        }

        /// <summary>
        /// Closing the form raises FormClosed, so a cancel still copies bevcut and ends the event
        /// through frm_FormClosed.
        /// </summary>
        public override void OnCancel()
        {
            if (frm != null)
                frm.Close();
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// The only path in this class that calls End; it runs for both user closes and cancel
        /// closes.
        /// </summary>
        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            bevcut = frm.bevcut;
            End();
        }
    }

    /// <summary>
    /// Picker that highlights candidate surfaces matching the hovered one by PolyIndex and
    /// ArcIndex, and ends with the clicked ones in SelectedSurfaces.
    /// </summary>
    class SelectBevelSurfaces : Event3d5x
    {
        /// <summary>
        /// Null until Done runs; then holds the surfs of every Selected record, in Permanent order.
        /// </summary>
        public List<BevelSurface> SelectedSurfaces;
        System.Drawing.Point mpos;
        /// <summary>
        /// Candidate surfaces; hovering anything outside this list highlights nothing.
        /// </summary>
        List<Entity> filter = new List<Entity>();
        /// <summary>
        /// Records for surfaces that are highlighted, selected or both; records that are only
        /// highlighted are dropped each time the highlight is cleared.
        /// </summary>
        List<SelectedFacesData2> Permanent = new List<SelectedFacesData2>();
        /// <summary>
        /// When false, hovering picks only surfaces with the hovered PolyIndex and ArcIndex, and
        /// Ctrl has no effect.
        /// </summary>
        bool multiselect = true;
        public SelectBevelSurfaces(string Caption, List<BevelSurface> surfs, bool multiselect = true) : base(Caption)
        {
            this.multiselect = multiselect;
            // Accept ends the event with the current selection through Done.
            AddOption(Accept);

            foreach(BevelSurface s in surfs)
            {
                filter.Add(s);
            }
        }

        protected override void Startup()
        {
            // Clears entity and Brep face selection so selection from earlier commands does not
            // mix with this picker's records.
            vp.Entities.ClearSelection();
            foreach (Entity ent in vp.Entities)
            {
                if (ent is Brep)
                {
                    (ent as Brep).ClearFacesSelectionForAllInstances();
                }
            }
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == Accept)
            {
                Done();
            }
            // Done runs first so SelectedSurfaces is filled before the base class handles the
            // option.
            base.OptionSelected(o, byshortkey);
        }

        /// <summary>
        /// Flattens the surfs of each selected record into SelectedSurfaces and ends the event;
        /// records that are only highlighted are left out.
        /// </summary>
        void Done()
        {
            SelectedSurfaces = new List<BevelSurface>();
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.Selected)
                {
                    foreach (BevelSurface s in d.surfs)
                    {
                        SelectedSurfaces.Add(s);
                    }
                }

            }
            End();
        }

        public override void Cleanup()
        {
            vp.Entities.ClearSelection();
            // Resets every candidate's colour to the main form's surface colour when the event
            // ends.
            foreach (Entity ent in filter)
            {
                ent.Color = BevAPI.MainForm.GetSurfaceColor();
            }
        }

        /// <summary>
        /// With Shift, a hovered record that is already selected is dropped; without Shift, a
        /// hovered unselected record becomes selected. Done then runs on every click, so one click
        /// ends the picker with whatever is selected at that moment.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            bool shift = CoreAPI.IsShiftDown();
            List<SelectedFacesData2> remove = new List<SelectedFacesData2>();

            foreach (SelectedFacesData2 p in Permanent)
            {
                if (shift && p.Selected && p.Highlighted)
                { remove.Add(p); }
                else if (!shift && !p.Selected && p.Highlighted)
                {
                    p.Selected = true;
                    p.Highlighted = false;
                }
            }

            // Removal happens after the loop because a List cannot be changed while a foreach is
            // enumerating it.
            foreach (SelectedFacesData2 p in remove)
            {
                Permanent.Remove(p);
            }

            Done();

        }
        /// <summary>
        /// Clears every Highlighted flag, drops records that were only highlighted, and returns
        /// true if anything had been highlighted, so the caller knows to redraw even when the
        /// cursor is over nothing.
        /// </summary>
        bool RemoveHighlighted()
        {
            List<SelectedFacesData2> remove = new List<SelectedFacesData2>();
            bool removed = false;


            foreach (SelectedFacesData2 p in Permanent)
            {
                if (p.Highlighted) { removed = true; }
                if (!p.Selected) { if (p.Highlighted) { remove.Add(p); } }
                p.Highlighted = false;
            }

            foreach (SelectedFacesData2 p in remove)
            {
                Permanent.Remove(p);
            }
            return removed;
        }

        /// <summary>
        /// Replays the last mouse position so pressing or releasing Ctrl updates the highlight
        /// without moving the mouse.
        /// </summary>
        public override void KeyDown(ShortKey sk)
        {
            base.KeyDown(sk);
            OnMouseMove(mpos);
        }

        public override void KeyUp(ShortKey sk)
        {
            base.KeyUp(sk);
            OnMouseMove(mpos);

        }

        /// <summary>
        /// Rebuilds the highlight from scratch on each move: old highlights go first, then every
        /// candidate that matches the hovered surface is found or added in Permanent and marked.
        /// </summary>
        public override void OnMouseMove(System.Drawing.Point point)
        {
            mpos = point;

            bool control = CoreAPI.IsControlDown();

            bool removed = RemoveHighlighted();

            int n = vp.GetEntityUnderMouseCursor(point, true);

            // Only a non-negative entity index is treated as a hit.
            if (n >= 0)
            {
                Entity e = vp.Entities[n];
                if (e is BevelSurface && filter.Contains(e))
                {
                    BevelSurface bev = e as BevelSurface;

                    int index = bev.PolyIndex;
                    int arc = bev.ArcIndex;

                    foreach (Entity fent in filter)
                    {
                        BevelSurface bfent = fent as BevelSurface;


                        // Example: hovering a surface with PolyIndex 2 and ArcIndex 5 uses every
                        // candidate with 2 and 5; with Ctrl held, it uses every candidate with
                        // PolyIndex 2 whatever its ArcIndex.
                        bool use = (!control && bfent.PolyIndex == index && bfent.ArcIndex == arc);

                        if (control && bfent.PolyIndex == index) // always use entire part if ctrl is down.
                        {
                            use = true;
                        }

                        // A negative index on the hovered surface marks every candidate as usable,
                        // but the PolyIndex test below still keeps out candidates whose own
                        // PolyIndex is negative.
                        if(index< 0  || arc< 0) // this means it's flat..
                        {
                            use = true;
                        }

                        // Single-select mode overrides all the rules above. It keeps only surfaces
                        // sharing the hovered PolyIndex and ArcIndex, and a flat hover (negative
                        // index) uses nothing.
                        if(multiselect == false)
                        {
                            if(index >=0 && arc >=0 && bfent.PolyIndex == index && bfent.ArcIndex == arc)
                            {
                                use = true;
                            }
                            else
                            {
                                use = false;
                            }
                        }




                        if (use && bfent.PolyIndex >= 0)
                        {
                            SelectedFacesData2 ne = new SelectedFacesData2(bfent);
                            // Reusing an existing record keeps its Selected flag, so a selected
                            // surface is highlighted again rather than added twice.
                            SelectedFacesData2 p = IsInPermanent(ne);
                            if (p == null)
                            {
                                p = ne;
                                Permanent.Add(p);
                            }
                            p.Highlighted = true;
                        }
                    }
                }
                // Redraws on every hit, even on a non-candidate, because RemoveHighlighted may
                // already have cleared earlier highlights.
                vp.Invalidate();
            }
            else
            {
                if (removed) { vp.Invalidate(); }
            }
        }

        /// <summary>
        /// Linear search by IsEqual that returns the stored record, not the argument, so flag
        /// changes land on the record kept in Permanent.
        /// </summary>
        SelectedFacesData2 IsInPermanent(SelectedFacesData2 p)
        {
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.IsEqual(p))
                {
                    return d;
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Same picker as SelectBevelSurfaces, except that only the surface directly under the cursor
    /// can be highlighted, and callers may add their own options.
    /// </summary>
    class SelectBevelSurfaces2 : Event3d5x
    {
        public List<BevelSurface> SelectedSurfaces;
        System.Drawing.Point mpos;
        List<Entity> filter = new List<Entity>();
        List<SelectedFacesData2> Permanent = new List<SelectedFacesData2>();
        bool multiselect = true;
        public SelectBevelSurfaces2(string Caption,List<BevelSurface> surfs, bool multiselect = true,List<EventOption> extraoptions = null) : base(Caption)
        {
            this.multiselect = multiselect;
            AddOption(Accept);
            // Extra options are added after Accept, in list order; OptionSelected handles only
            // Accept itself and passes every option to the base class.
            if(extraoptions != null)
            {
                foreach(EventOption eo in extraoptions)
                {
                    AddOption(eo);
                }
            }

            foreach(BevelSurface s in surfs)
            {
                filter.Add(s);
            }
        }

        protected override void Startup()
        {
            vp.Entities.ClearSelection();
            foreach (Entity ent in vp.Entities)
            {
                if (ent is Brep)
                {
                    (ent as Brep).ClearFacesSelectionForAllInstances();
                }
            }
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == Accept)
            {
                Done();
            }
            base.OptionSelected(o, byshortkey);
        }

        void Done()
        {
            SelectedSurfaces = new List<BevelSurface>();
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.Selected)
                {
                    foreach (BevelSurface s in d.surfs)
                    {
                        SelectedSurfaces.Add(s);
                    }
                }

            }
            End();
        }

        public override void Cleanup()
        {
            vp.Entities.ClearSelection();
            foreach (Entity ent in filter)
            {
                ent.Color = BevAPI.MainForm.GetSurfaceColor();
            }
        }

        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            bool shift = CoreAPI.IsShiftDown();
            List<SelectedFacesData2> remove = new List<SelectedFacesData2>();

            foreach (SelectedFacesData2 p in Permanent)
            {
                if (shift && p.Selected && p.Highlighted)
                { remove.Add(p); }
                else if (!shift && !p.Selected && p.Highlighted)
                {
                    p.Selected = true;
                    p.Highlighted = false;
                }
            }

            foreach (SelectedFacesData2 p in remove)
            {
                Permanent.Remove(p);
            }

            // As in SelectBevelSurfaces, every click ends the event.
            Done();

        }
        bool RemoveHighlighted()
        {
            List<SelectedFacesData2> remove = new List<SelectedFacesData2>();
            bool removed = false;


            foreach (SelectedFacesData2 p in Permanent)
            {
                if (p.Highlighted) { removed = true; }
                if (!p.Selected) { if (p.Highlighted) { remove.Add(p); } }
                p.Highlighted = false;
            }

            foreach (SelectedFacesData2 p in remove)
            {
                Permanent.Remove(p);
            }
            return removed;
        }

        public override void KeyDown(ShortKey sk)
        {
            base.KeyDown(sk);
            OnMouseMove(mpos);
        }

        public override void KeyUp(ShortKey sk)
        {
            base.KeyUp(sk);
            OnMouseMove(mpos);

        }

        public override void OnMouseMove(System.Drawing.Point point)
        {
            mpos = point;

            bool control = CoreAPI.IsControlDown();

            bool removed = RemoveHighlighted();

            int n = vp.GetEntityUnderMouseCursor(point, true);

            if (n >= 0)
            {
                Entity e = vp.Entities[n];
                if (e is BevelSurface && filter.Contains(e))
                {
                    BevelSurface bev = e as BevelSurface;

                    int index = bev.PolyIndex;
                    int arc = bev.ArcIndex;

                    foreach (Entity fent in filter)
                    {
                        BevelSurface bfent = fent as BevelSurface;

                        if (bfent == bev) // only use the specific surface under the cursor
                        {
                            // Only the hovered surface reaches here, so its PolyIndex and ArcIndex
                            // always match and use ends up true in multi-select mode whether or
                            // not Ctrl is held.
                            bool use = (!control && bfent.PolyIndex == index && bfent.ArcIndex == arc);

                            if (control && bfent.PolyIndex == index) // always use entire part if ctrl is down.
                            {
                                use = true;
                            }

                            if (index < 0 || arc < 0) // this means it's flat..
                            {
                                use = true;
                            }

                            // Single-select keeps the hovered surface only when both its indices
                            // are non-negative, so a flat surface is never picked in this mode.
                            if (multiselect == false)
                            {
                                if (index >= 0 && arc >= 0 && bfent.ArcIndex == arc)
                                {
                                    use = true;
                                }
                                else
                                {
                                    use = false;
                                }
                            }




                            // A surface with a negative PolyIndex is never recorded, even in
                            // multi-select mode.
                            if (use && bfent.PolyIndex >= 0)
                            {
                                SelectedFacesData2 ne = new SelectedFacesData2(bfent);
                                SelectedFacesData2 p = IsInPermanent(ne);
                                if (p == null)
                                {
                                    p = ne;
                                    Permanent.Add(p);
                                }
                                p.Highlighted = true;
                            }
                        }

                        
                    }
                }
                vp.Invalidate();
            }
            else
            {
                if (removed) { vp.Invalidate(); }
            }
        }

        SelectedFacesData2 IsInPermanent(SelectedFacesData2 p)
        {
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.IsEqual(p))
                {
                    return d;
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Picker that highlights whole parts: hovering any candidate highlights every candidate with
    /// the same Name, and a click selects them and ends the event.
    /// </summary>
    class SelectBevelPart : Event3d5x
    {
        public List<BevelSurface> SelectedSurfaces;
        System.Drawing.Point mpos;
        List<Entity> filter = new List<Entity>();
        List<SelectedFacesData2> Permanent = new List<SelectedFacesData2>();
        public SelectBevelPart(string Caption, List<BevelSurface> surfs) : base(Caption)
        {
            AddOption(Accept);

            foreach (BevelSurface s in surfs)
            {
                filter.Add(s);
            }
        }

        protected override void Startup()
        {
            vp.Entities.ClearSelection();
            foreach (Entity ent in vp.Entities)
            {
                if (ent is Brep)
                {
                    (ent as Brep).ClearFacesSelectionForAllInstances();
                }
            }
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            if (o == Accept)
            {
                Done();
            }
            base.OptionSelected(o, byshortkey);
        }

        void Done()
        {
            SelectedSurfaces = new List<BevelSurface>();
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.Selected)
                {
                    foreach (BevelSurface s in d.surfs)
                    {
                        SelectedSurfaces.Add(s);
                    }
                }

            }
            End();
        }

        public override void Cleanup()
        {
            vp.Entities.ClearSelection();
            foreach (Entity ent in filter)
            {
                ent.Color = BevAPI.MainForm.GetSurfaceColor();
            }
        }

        /// <summary>
        /// There is no Shift handling here; hovered records become selected and Done ends the event
        /// at once.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            foreach (SelectedFacesData2 p in Permanent)
            {
                if (!p.Selected && p.Highlighted)
                {
                    p.Selected = true;
                    p.Highlighted = false;
                }
            }

            Done();

        }
        bool RemoveHighlighted()
        {
            List<SelectedFacesData2> remove = new List<SelectedFacesData2>();
            bool removed = false;


            foreach (SelectedFacesData2 p in Permanent)
            {
                if (p.Highlighted) { removed = true; }
                if (!p.Selected) { if (p.Highlighted) { remove.Add(p); } }
                p.Highlighted = false;
            }

            foreach (SelectedFacesData2 p in remove)
            {
                Permanent.Remove(p);
            }
            return removed;
        }

        public override void KeyDown(ShortKey sk)
        {
            base.KeyDown(sk);
            OnMouseMove(mpos);
        }

        public override void KeyUp(ShortKey sk)
        {
            base.KeyUp(sk);
            OnMouseMove(mpos);

        }

        public override void OnMouseMove(System.Drawing.Point point)
        {
            mpos = point;

            // Ctrl is not read here, so KeyDown and KeyUp only repeat the same highlight.
            bool removed = RemoveHighlighted();

            int n = vp.GetEntityUnderMouseCursor(point, true);

            if (n >= 0)
            {
                Entity e = vp.Entities[n];
                if (e is BevelSurface && filter.Contains(e))
                {
                    BevelSurface bev = e as BevelSurface;

                    int index = bev.PolyIndex;
                    int arc = bev.ArcIndex;

                    foreach (Entity fent in filter)
                    {
                        BevelSurface bfent = fent as BevelSurface;

                        if(bfent.Name == bev.Name) // use the part that we're editing.
                        {
                            // Example: hovering a surface named P highlights every candidate named
                            // P, whatever its PolyIndex or ArcIndex.
                            SelectedFacesData2 ne = new SelectedFacesData2(bfent);
                            SelectedFacesData2 p = IsInPermanent(ne);
                            if (p == null)
                            {
                                p = ne;
                                Permanent.Add(p);
                            }
                            p.Highlighted = true;
                        }
                    }
                }
                vp.Invalidate();
            }
            else
            {
                if (removed) { vp.Invalidate(); }
            }
        }

        SelectedFacesData2 IsInPermanent(SelectedFacesData2 p)
        {
            foreach (SelectedFacesData2 d in Permanent)
            {
                if (d.IsEqual(p))
                {
                    return d;
                }
            }
            return null;
        }

    }

    #endregion

}
