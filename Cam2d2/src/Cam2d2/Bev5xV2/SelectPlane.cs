/*
 * Runs a command that lets the user get a plane in one of several ways, storing it in
 * `SelectedPlane` before calling `End`. The built-in ways are the fixed XY, YZ and ZX planes, a
 * picked surface, a planar curve, three points, a face of the model's box and a plane normal to an
 * axis. Two more appear only when available: the current sketch plane, and a menu of recent planes
 * with a hover preview on grid 2 of the active viewport. `Startup` opens with either a point
 * prompt or a surface pick. When either prompt ends with an option chosen instead of a pick, that
 * option is passed on to `OptionSelected`. `Cleanup` disposes the recent-planes menu, hides the
 * preview grid and removes the entities held in `planes`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace Cam2d2.Bev5xV2
{
    class SelectPlane : Event3d5x
    {
        /// <summary>
        /// The command's result; each path that succeeds sets it just before `End`.
        /// </summary>
        public Plane SelectedPlane;

        /// <summary>
        /// Each option's id is matched in `OptionSelected`; the sketch and previous options have no
        /// shortcut key.
        /// </summary>
        EventOption xy = new EventOption(ad.ajm.wqv(), DALVEREX.DORROTRA.LTF.XYPlane, new ShortKey(Keys.X, false, false, false), true, true, false, null);
        EventOption yz = new EventOption(ad.ajm.wqw(), DALVEREX.DORROTRA.LTF.YZPlane, new ShortKey(Keys.Y, false, false, false), true, true, false, null);
        EventOption zx = new EventOption(ad.ajm.wqx(), DALVEREX.DORROTRA.LTF.ZXPlane, new ShortKey(Keys.Z, false, false, false), true, true, false, null);
        EventOption pick = new EventOption(ad.ajm.mcb(), DALVEREX.DORROTRA.LTF.SelectSurface, new ShortKey(Keys.S, false, false, false), true, true, false, null);
        EventOption curve = new EventOption(ad.ajm.wnn(), DALVEREX.DORROTRA.LTF.SelectCurve, new ShortKey(Keys.C, false, false, false), true, true, false, null);
        EventOption p3 = new EventOption(ad.ajm.wqy(), DALVEREX.DORROTRA.LTF.ThreePoints, new ShortKey(Keys.L, false, false, false), true, true, false, null);
        EventOption bb = new EventOption(ad.ajm.wqz(), DALVEREX.DORROTRA.LTF.Box, new ShortKey(Keys.B, false, false, false), true, true, false, null);
        EventOption normal = new EventOption(ad.ajm.kmg(), DALVEREX.DORROTRA.LTF.PlaneNormal, new ShortKey(Keys.P, false, false, false), true, true, false, null);
        EventOption sketch = new EventOption(ad.ajm.wra(), DALVEREX.DORROTRA.LTF.SketchPlane, null, true, true, false, null);
        EventOption mru = new EventOption(ad.ajm.wes(), DALVEREX.DORROTRA.LTF.Previous, null, true, true, false, null);

        /// <summary>
        /// Taken from the viewport in the constructor; when the viewport has no sketch plane it
        /// stays null and the sketch option is not offered.
        /// </summary>
        Plane SketchPlane;

        /// <summary>
        /// Chooses the first prompt in `Startup`: the point prompt when true, the surface pick
        /// otherwise.
        /// </summary>
        bool startwithpickpoint = true;

        /// <summary>
        /// `Cleanup` removes each entity in this list from the viewport.
        /// </summary>
        List<Entity> planes = new List<Entity>();

        /// <summary>
        /// Extra options are added after the built-in ones; their ids match no branch in
        /// `OptionSelected` and so reach the base handler.
        /// </summary>
        public SelectPlane(string Caption, IEnumerable<EventOption> extraOptions = null, bool startwithpickpoint = true) : base(Caption)
        {
            this.startwithpickpoint = startwithpickpoint;

            AddOption(xy);
            AddOption(yz);
            AddOption(zx);
            AddOption(pick);
            AddOption(curve);
            AddOption(p3);
            AddOption(bb);
            AddOption(normal);

            if (BevAPI.Viewport.SketchPlane != null)
            {
                AddOption(sketch);
                SketchPlane = (Plane)BevAPI.Viewport.SketchPlane.Clone();
            }


            // Previous planes are offered only when the recent-planes list is not empty.
            if (BevAPI.MainForm.MRUPlanes.Count > 0)
            {
                AddOption(mru);
            }

            if (extraOptions != null)
            {
                foreach (EventOption o in extraOptions)
                {
                    AddOption(o);
                }
            }
        }

        protected override void Startup()
        {
            if (startwithpickpoint)
            {
                OneOption();
            }
            else
            {
                PickOption();
            }
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            // Either of two ids yields the XY plane.
            if (o.id == ad.ajm.wqv() || o.id == ad.ajm.jqf())
            {
                SelectedPlane = Plane.XY;
                End();
            }
            else if (o.id == ad.ajm.wqw())
            {
                SelectedPlane = Plane.YZ;
                End();
            }
            else if (o.id == ad.ajm.wqx())
            {
                SelectedPlane = Plane.ZX;
                End();
            }
            else if (o.id == ad.ajm.wqy())
            {
                P3Option();
            }
            else if (o.id == ad.ajm.mcb())
            {
                PickOption();
            }
            else if (o.id == ad.ajm.wnn())
            {
                CurveOption();
            }
            else if (o.id == ad.ajm.wqz())
            {
                BoxOption();
            }
            else if (o.id == ad.ajm.kmg())
            {
                NormalOption();
            }
            else if (o.id == ad.ajm.wes())
            {
                // Opens a menu without ending the command; `mruclicked` ends it.
                SelectMRUPlane();
            }
            else if (o.id == ad.ajm.wra())
            {
                SelectedPlane = SketchPlane;
                End();
            }
            else
                base.OptionSelected(o, byshortkey);

        }

        ContextMenuStrip strip;

        /// <summary>
        /// Shows the recent planes as a menu at the cursor, one item for each key. Hovering an item
        /// previews its plane and clicking one picks it.
        /// </summary>
        void SelectMRUPlane()
        {
            strip = new ContextMenuStrip();
            strip.ShowCheckMargin = true;
            strip.ShowImageMargin = false;

            List<ToolStripItem> items = new List<ToolStripItem>();


            foreach (var v in BevAPI.MainForm.MRUPlanes)
            {
                ToolStripMenuItem tt = new ToolStripMenuItem(v.Key, null, new EventHandler(mruclicked));
                tt.MouseEnter += M_MouseEnter;
                tt.MouseLeave += M_MouseLeave;
                items.Add(tt);
            }

            foreach (ToolStripItem t in items)
            {
                strip.Items.Add(t);
            }

            strip.Show(Cursor.Position, ToolStripDropDownDirection.AboveRight);
        }

        private void M_MouseLeave(object sender, EventArgs e)
        {
            // Leaving an item hides the preview that `M_MouseEnter` showed.
            vp.ActiveViewport.Grids[2].Visible = false;
            vp.Invalidate();
        }

        private void M_MouseEnter(object sender, EventArgs e)
        {
            ToolStripMenuItem it = sender as ToolStripMenuItem;
            if (it != null)
            {
                // The item text is the recent-planes key, so it is used to look the plane up.
                Plane p = BevAPI.MainForm.MRUPlanes[it.Text];
                if (p != null)
                {
                    vp.ActiveViewport.Grids[2].Plane = p;
                    vp.ActiveViewport.Grids[2].Visible = true;
                    vp.Invalidate();
                }
            }
        }

        void mruclicked(object sender, EventArgs e)
        {
            ToolStripMenuItem it = sender as ToolStripMenuItem;
            if (it != null)
            {
                Plane p = BevAPI.MainForm.MRUPlanes[it.Text];
                if (p != null)
                {
                    SelectedPlane = p;
                    End();
                }
            }
        }

        public override void OnCancel()
        {
            // While the menu is open, a cancel closes it and hides the preview but keeps the
            // command running; since `strip` becomes null, the next cancel reaches the base
            // handler.
            if (strip != null)
            {
                strip.Dispose();
                strip = null;

                vp.ActiveViewport.Grids[2].Visible = false;
            }
            else
                base.OnCancel();
        }

        public override void Cleanup()
        {
            if (strip != null)
            {
                strip.Dispose();
            }
            vp.ActiveViewport.Grids[2].Visible = false;

            foreach (var v in planes)
            {
                vp.Entities.Remove(v);
            }
        }

        void NormalOption()
        {
            devDept.Eyeshot.Entities.Line l = BevAPI.GetAxis(DALVEREX.DORROTRA.LTF.SelectAxis);
            // The plane passes through the axis start point, with its normal along the axis
            // direction.
            SelectedPlane = new Plane(l.StartPoint, l.Direction);
            End();
        }

        void BoxOption()
        {
            // Offers the faces of a box built from the model extents; the plane passes through the
            // picked point with the picked normal.
            List<Quad> quads = BevAPI.CreateBoxQuads(BevAPI.ModelExtents);

            PickQuad p = new PickQuad(DALVEREX.DORROTRA.LTF.SelectPlane, quads);
            p.Run();

            SelectedPlane = new Plane(p.SelectedPoint, p.SelectedNormal);
            End();
        }

        void P3Option()
        {
            Point3D P1 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyFirstPoint);
            Point3D P2 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifySecondPoint, P1);
            // While the third point moves, the preview draws the triangle P1, P2 and the cursor
            // point in blue.
            Point3D P3 = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyThirdPoint, null, (a, b) => { devDept.Eyeshot.Entities.Line l1 = new devDept.Eyeshot.Entities.Line(P1, P2), l2 = new devDept.Eyeshot.Entities.Line(P2, b), l3 = new devDept.Eyeshot.Entities.Line(P1, b); vp.Draw(l1, 1, Color.Blue); vp.Draw(l2, 1, Color.Blue); vp.Draw(l3, 1, Color.Blue); });

            var v1 = new Vector3D(P1, P2);
            var v2 = new Vector3D(P1, P3);

            // The normal is P1→P2 × P1→P3. For example, (0,0,0), (1,0,0) and (0,1,0) give (0,0,1),
            // which is the XY plane through the origin.
            var s = Vector3D.Cross(v1, v2);
            SelectedPlane = new Plane(P1, s);
            End();
        }

        void OneOption()
        {
            EventOption nextop;
            Point3D p = BevAPI.GetPoint(DALVEREX.DORROTRA.LTF.SpecifyPoint, out nextop, null, null, Options, GetPointAccept.Lastpoint);
            // A null point means the user chose an option during the prompt; that option is
            // handled instead, and the command stays open unless the option ends it.
            if (p == null)
            {
                OptionSelected(nextop, false);
                return;
            }
            // A picked point gives the orthogonal plane that `ClosestOrtoPlane` judges closest to
            // it.
            SelectedPlane = BevAPI.ClosestOrtoPlane(p);
            End();
        }

        void CurveOption()
        {
            // The filter accepts only curves that are planar within 0.01; the plane of the chosen
            // curve is then computed again into `SelectedPlane`. If nothing is chosen, the command
            // does not end.
            Entity e = BevAPI.GetEntity(DALVEREX.DORROTRA.LTF.SelectCurve, (ent) =>
            {
                Plane p;
                return ent is ICurve && (ent as ICurve).IsPlanar(0.01, out p);
            });

            if (e != null)
            {
                (e as ICurve).IsPlanar(0.01, out SelectedPlane);
                End();
            }
        }

        void PickOption()
        {
            EventOption nextop;
            Entity e = BevAPI.SelectSurface(DALVEREX.DORROTRA.LTF.SelectSurface, out nextop, Options, out Point3D P, out Vector3D V);

            // A null entity means an option was chosen during the pick; otherwise the plane passes
            // through the hit point `P` with the normal `V`.
            if (e == null)
            {
                OptionSelected(nextop, false);
                return;
            }

            SelectedPlane = new Plane(P, V);
            End();
        }

    }
}
