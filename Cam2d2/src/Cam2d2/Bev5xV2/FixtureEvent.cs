/*
 * Runs an interactive mode for placing fixture bars in the viewport. Startup turns off selection
 * on every existing entity, loads an existing non-user fixture into a FixtureProp and removes that
 * fixture from the scene, then opens FixtureForm. While the form is open, hovering picks a preview
 * bar, mouse down starts a drag, moving the mouse shifts the bar and its stored coordinate, and
 * mouse up re-sorts the coordinates together with their bars. Closing the form removes the
 * preview, adds a new EntityFixture if calculation produced results, and ends the event; Cleanup
 * then restores each entity's saved selectability.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    class FixtureEvent : Event3d5x
    {
        FixtureForm frm;
        public FixtureProp prop;
        /// <summary>
        /// Bar under the cursor, highlighted on hover; it is also the entity that moves while
        /// dragging.
        /// </summary>
        Entity Selected;
        bool dragging = false;
        Segment3D dragline;
        Point3D dragpos;
        bool dragx;
        int dragidx;
        /// <summary>
        /// Preview bars for the X coordinates; bar i pairs with xpos[i + 1], so xpos[0] has no bar.
        /// </summary>
        List<Entity> xblocks = new List<Entity>();
        List<Entity> yblocks = new List<Entity>();
        /// <summary>
        /// Each entity's original Selectable flag, saved in Startup and written back in Cleanup.
        /// </summary>
        Dictionary<Entity, bool> dict = new Dictionary<Entity, bool>();
        public FixtureEvent(string caption) : base(caption)
        {
        }
        public void Calculate()
        {
            prop.Calculate();
        }
        protected override void Startup()
        {
            EntityFixture uFix = null;
            foreach(var e in vp.Entities)
            {
                // If several entities match, the last one found is loaded.
                if (e is EntityFixture && !((e as EntityFixture).UserFixture)) uFix = e as EntityFixture;
                dict[e] = e.Selectable;
                e.Selectable = false;
            }
            prop = new FixtureProp(this);
            if(uFix!=null)
            {
                uFix.Visible = true;
                prop.CopyFromEntity(uFix);
                // Its block is removed too, so on close the fixture is rebuilt only from prop.
                vp.Remove(uFix.GetBlock());
                vp.Remove(uFix);
            }
            frm = new FixtureForm(this, prop);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += Frm_FormClosed;
            // Mode 0 means no fixture was loaded, so Reset builds a preview; mode 1 recalculates
            // the loaded one.
            frm.mode = uFix == null ? 0 : 1;
            frm.Show();
            Reset();
            base.Startup();
        }

        public void Reset()
        {
            if (frm.mode == 0)
            {
                dragging = false;
                prop.CreatePreview(xblocks, yblocks);
            }
            else
            {
                dragging = false;
                prop.Calculate();
            }
        }
        public void ToDorrotra()
        {
            prop.ToDorrotra();
            frm.Close();
        }

        public override void Cleanup()
        {
            foreach(var kv in dict) kv.Key.Selectable = kv.Value;
            base.Cleanup();
        }
        private void Frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            prop.RemovePreview();
            // When calc is empty, no fixture is added, and the one removed in Startup stays gone.
            if (prop.calc.Count>0)
            {
                EntityFixture fix = EntityFixture.Create(prop);
                vp.Add(fix,false);
                prop.RemoveCalc();
            }
            End();
        }

        public override void DrawOverlay(DrawSceneParams myParams)
        {
            base.DrawOverlay(myParams);
        }

        public override void OnMouseMove(Point point)
        {
            if(dragging)
            {
                // Movement is applied in steps: with dragpos.X = 10 and dragpt.X = 14, xpos grows
                // by 4, the bar moves 4, and dragpos becomes 14.
                Point3D dragpt = CalcPos(dragline, point);
                Vector3D mv = new Vector3D(dragpos, dragpt);
                if(dragx)
                {
                    prop.xpos[dragidx] += mv.X;
                }
                else
                {
                    prop.ypos[dragidx] += mv.Y;
                }
                Selected.Translate(mv);
                dragpos = dragpt;
                vp.Entities.Regen();
                vp.Invalidate();
            }
            else
            {
                int idx = vp.GetEntityUnderMouseCursor(point,true);
                // With nothing under the cursor, the highlight and the viewport selection are both
                // cleared.
                if (idx < 0)
                {
                    if (Selected != null) Selected.Selected = false;
                    vp.Entities.ClearSelection();
                    vp.Invalidate();
                    return;
                }
                Entity e = vp.Entities[idx];
                if (Selected != null) Selected.Selected = false;
                if (xblocks.Contains(e))
                {
                    Selected = null;
                    for (int i = 0; i < xblocks.Count; i++) if (xblocks[i] == e)
                        {
                            // Stored with a +1 offset to match the bar-to-position pairing used by
                            // SortWithBars.
                            dragidx = (i + 1);
                            dragx = true;
                            Selected = e;
                            // The drag line starts at the bar's X on the grid's lowest Y and runs
                            // 100 units in +X; only mv.X is written back to xpos.
                            dragline = new Segment3D(prop.xpos[i], prop.bbgrid.MinPoint.Y, 0, prop.xpos[i] + 100, prop.bbgrid.MinPoint.Y, 0);
                            dragpos = CalcPos(dragline, point);
                        }
                }
                else if (yblocks.Contains(e))
                {
                    Selected = null;
                    for (int i = 0; i < yblocks.Count; i++) if (yblocks[i] == e)
                        {
                            dragx = false;
                            dragidx = (i + 1);
                            Selected = e;
                            dragline = new Segment3D( prop.bbgrid.MinPoint.X, prop.ypos[i], 0, prop.bbgrid.MinPoint.X, prop.ypos[i] + 100, 0);
                            dragpos = CalcPos(dragline, point);
                        }
                }
                else
                {
                    Selected = null;
                }
                if (Selected != null) Selected.Selected = true;
                vp.Invalidate();
            }
        }
        Point3D CalcPos(Segment3D dragline, Point point)
        {
            // Uses the P0 end of the segment that ClosestSegment returns for the drag line and the
            // cursor's camera ray.
            Segment3D ray = BevAPI.GetCamRay(point);
            Segment3D sub = BevAPI.ClosestSegment(dragline, ray);
            return sub.P0;
        }
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            // A drag starts only if hovering has already picked a bar; otherwise the press does
            // nothing.
            if (!dragging && Selected != null)
            {
                dragging = true;
                return;
            }
        }
        public override void OnMouseUp(Point point)
        {
            if (dragging)
            {
                // Dragging can carry a bar past its neighbours, so both lists are re-sorted on
                // release together with their bars; the bar index picked on the next hover refers
                // to the sorted order.
                SortWithBars(prop.xpos, xblocks);
                SortWithBars(prop.ypos, yblocks);
            }
            dragging = false;
        }
        /// <summary>
        /// Sorts pos and carries each bar with its slot. Example: pos [0, 50, 30] with bars [A, B]
        /// gives items [null, A, B]; sorting gives [0, 30, 50] and [null, B, A], so bars becomes
        /// [B, A].
        /// </summary>
        private static void SortWithBars<T>(List<T> pos, List<Entity> bars)
        {
            T[] keys = pos.ToArray();
            Entity[] items = new Entity[keys.Length];
            for (int i = 0; i < bars.Count && i + 1 < items.Length; i++) items[i + 1] = bars[i];
            Array.Sort(keys, items);
            pos.Clear();
            pos.AddRange(keys);
            int k = 0;
            // The empty slot for the first position is skipped, and bars keeps its original count.
            foreach (Entity b in items) if (b != null && k < bars.Count) bars[k++] = b;
        }
    }
}
