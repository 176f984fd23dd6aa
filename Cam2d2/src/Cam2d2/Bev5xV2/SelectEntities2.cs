/*
 * Runs an interactive selection command on the viewport `vp`, where each gesture selects or
 * deselects entities. A mouse press starts a gesture, unless the press is on the view cube. Mouse
 * moves then classify the gesture by its horizontal drag: a single pick, an enclosed window or a
 * crossing window. A release, or a second press, applies it. The surfaces option toggles a filter
 * under which only `Surface` and `Brep` entities can be picked, and a single pick on a `Brep`
 * selects one face. The constructor records each entity's `Selectable` flag in `DictSelectable`,
 * so that leaving the filter and `Cleanup` can put the flags back. After every gesture the info
 * field shows how many entities are selected and the extents of their boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = System.Drawing.Point;


namespace Cam2d2.Bev5xV2
{
    class SelectEntities2 : Event3d5x
    {
        /// <summary>
        /// `Pick` is a plain click, `Enclosed` is a window drag to the right and `Crossing` is a
        /// window drag to the left; `OnMouseMove` sets the value and `EndSelection` acts on it.
        /// </summary>
        enum pickState { Pick, Enclosed, Crossing }
        /// <summary>
        /// Toggled by the surfaces option; `Surfaces` restricts picking and makes a single pick on
        /// a `Brep` act on one face.
        /// </summary>
        enum selectState { All, Surfaces }
        private pickState currPickState;        
        /// <summary>
        /// True from the start of a gesture until it ends; `EndSelection` sets it back to true
        /// after a click that hits nothing, so the next press ends a gesture instead of starting
        /// one.
        /// </summary>
        private bool selecting;
        /// <summary>
        /// Screen coordinates of the press that started the gesture and of the latest mouse move;
        /// `EndSelection` builds its box and pick from these, not from the release point.
        /// </summary>
        private Point initialLocation, currentLocation;
        private selectState selstate;

        /// <summary>
        /// Snapshot of every entity's `Selectable` flag, taken in the constructor before any filter
        /// changes it.
        /// </summary>
        Dictionary<Entity, bool> DictSelectable = new Dictionary<Entity, bool>();

        /// <summary>
        /// True to select and false to deselect; fixed once per gesture in `StartSelection`.
        /// </summary>
        bool select = true;

        /// <summary>
        /// Starts from an empty selection, clearing the face selections of each `Brep` and
        /// resetting its selection mode, then records the flags that the surfaces filter later
        /// overwrites.
        /// </summary>
        public SelectEntities2(string Caption) : base(Caption)
        {
            vp.Entities.ClearSelection();            
            foreach (Entity e in vp.Entities)
            {
                if (e is Brep)
                {
                    (e as Brep).ClearFacesSelectionForAllInstances();
                    e.ClearSelectionForAllInstances();
                    (e as Brep).ResetSelectionMode();
                }
                DictSelectable[e] = e.Selectable;
            }


            AddOption(Event3d5x.Accept);
           
            // The ids registered here are the ones `OptionSelected` compares against.
            AddOption(new EventOption(ad.ajm.vrt(), DALVEREX.DORROTRA.LTF.SelectAll, new ShortKey(Keys.A, true, false, false), true, true, false, null));
            AddOption(new EventOption(ad.ajm.wqu(), DALVEREX.DORROTRA.LTF.Surfaces, new ShortKey(Keys.S, false, false, false), true, true, false, null));
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            // Selects every entity without changing `selstate`.
            if (o.id == ad.ajm.vrt())
            {
                vp.Entities.SelectAll();
                vp.Invalidate();
            }
            else if (o == Event3d5x.Accept)
            {
                End();
            }
            else if (o.id == ad.ajm.wqu())
            {
                // Leaving surfaces mode restores the recorded flags; entering it restricts picking
                // to surfaces and `Brep` entities.
                if (selstate == selectState.Surfaces)
                {
                    foreach (Entity e in vp.Entities)
                    {
                        // An entity added after the constructor has no recorded flag and becomes
                        // selectable.
                        e.Selectable = DictSelectable.TryGetValue(e, out bool wasSelectable) ? wasSelectable : true;
                    }

                    BevAPI.MainForm.SetPrompt(Caption);
                    selstate = selectState.All;
                }
                else
                {
                    foreach (Entity e in vp.Entities)
                    {
                        // Every other entity kind is excluded from picking until the mode is
                        // toggled back or the command ends.
                        e.Selectable = (e is Surface || e is Brep);
                    }
                    BevAPI.MainForm.SetPrompt(DALVEREX.DORROTRA.LTF.SelectSurface);
                    selstate = selectState.Surfaces;
                }
                
            }
            else
                base.OptionSelected(o, byshortkey);
        }

        /// <summary>
        /// Resets the info field and undoes the surfaces filter when the command ends.
        /// </summary>
        public override void Cleanup()
        {
            // restore info field
            BevAPI.SetInfo(ad.ajm.dkb(), Color.Black);

            foreach (Entity e in vp.Entities)
            {
                // Puts back the flags recorded by the constructor, undoing the surfaces-only
                // filter. An entity added since then has no recorded flag and keeps its own.
                if (DictSelectable.TryGetValue(e, out bool wasSelectable))
                    e.Selectable = wasSelectable;
            }
        }

        public override void OnCancel()
        {
            // Clears the whole selection, so a cancelled command leaves nothing picked.
            vp.Entities.ClearSelection();
            vp.Invalidate();
            base.OnCancel();
        }

        /// <summary>
        /// A press inside the view cube starts no gesture and leaves `selecting` false.
        /// </summary>
        private void StartSelection(Point point)
        {
            // Checks if the picking point falls inside the viewCube of the active viewport. 
            if (!vp.ActiveViewport.ViewCubeIcon.Contains(point))
            {
                selecting = true;
                initialLocation = new Point(point.X, point.Y);
                currentLocation = new Point(point.X, point.Y);
                currPickState = pickState.Pick;

                // Holding Shift when the gesture starts turns the whole gesture into a deselect;
                // the key is not read again at release.
                select = !Control.ModifierKeys.HasFlag(Keys.Shift);
            }
        }

        private void EndSelection(Point point)
        {
            selecting = false;
            int closest;
            int[] selectedIndices;
            int width = currentLocation.X - initialLocation.X;
            int height = currentLocation.Y - initialLocation.Y;
            Point left = initialLocation;
            Point right = currentLocation;
            // Orders the corners so that `left` is the top-left corner, which lets each
            // `Rectangle` start there with absolute sizes. For example, a start of (200,50) and a
            // current point of (80,120) give `left` (80,50) and `width` -120, so the size is
            // 120×70.
            NormalizeBox(ref left, ref right);

            switch (currPickState)
            {
                #region pickState.Pick
                case pickState.Pick:
                    {
                        // A negative result means no entity lies under the cursor.
                        closest = vp.GetEntityUnderMouseCursor(currentLocation, true);

                        if (closest >= 0)
                        {
                            Entity ent = vp.Entities[closest];

                            // In surfaces mode the face under the cursor is found by its closest
                            // triangle. The `Brep` is marked selected in simple mode, and only
                            // that face is selected or deselected.
                            if (selstate == selectState.Surfaces && ent is Brep)
                            {
                                Brep b = ent as Brep;

                                IList<devDept.Eyeshot.Entities.HitTriangle> hits = vp.FindClosestTriangle(b, point);
                                if (hits.Count > 0)
                                {
                                    b.SelectionMode = devDept.Eyeshot.selectionFilterType.Simple;
                                    b.Selected = true;
                                    b.SetFaceSelection(hits[0].FaceIndex, select);
                                }
                            }
                            else if (ent is Brep)
                            {
                                (ent as Brep).SelectionMode=devDept.Eyeshot.selectionFilterType.Edge;
                                ((Brep)ent).Selected = select;
                                // Outside surfaces mode a `Brep` is handled whole: the entity and
                                // every one of its faces get the same state.
                                for( int i=0;i<(ent as Brep).Faces.Length;i++)
                                    (ent as Brep).SetFaceSelection(i,select);

                                (ent as Brep).SelectionMode = devDept.Eyeshot.selectionFilterType.Edge;
                            }
                            else
                            { 
                                // Entities other than `Brep` only have their `Selected` flag set.
                                vp.Entities[closest].Selected = select;
                            }

                        }
                        else
                        {
                            // restore to wait next user's click
                            selecting = true;
                        }

                        break;
                    }
                #endregion

                #region pickState.Crossing
                case pickState.Crossing:
                    {
                        // A box with zero width or height is skipped, which leaves the selection
                        // unchanged.
                        if (width != 0 && height != 0)
                        {
                            // Crossing takes every entity that the rectangle touches or contains.
                            selectedIndices = vp.GetAllCrossingEntities(new Rectangle(left, new Size(Math.Abs(width), Math.Abs(height))), true);


                            for (int i = 0; i < selectedIndices.Length; i++)
                            {
                                Entity ent = vp.Entities[selectedIndices[i]];
                                if (ent is Brep)
                                {
                                    (ent as Brep).SelectionMode = devDept.Eyeshot.selectionFilterType.Edge;
                                    ((Brep)ent).Selected = select;
                                    // Each face is set along with the entity, matching the pick
                                    // case.
                                    for (int j = 0; j < (ent as Brep).Faces.Length; j++)
                                        (ent as Brep).SetFaceSelection(j, select);
                                }
                                else
                                {
                                    vp.Entities[selectedIndices[i]].Selected = select;
                                }
                            }

                        }
                        break;
                    }
                #endregion

                #region pickState.Enclosed
                case pickState.Enclosed:
                    {
                        // A box with zero width or height is skipped here as well.
                        if (width != 0 && height != 0)
                        {
                            // Enclosed takes only entities that lie entirely inside the rectangle.
                            selectedIndices = vp.GetAllEnclosedEntities(new Rectangle(left, new Size(Math.Abs(width), Math.Abs(height))));

                            for (int i = 0; i < selectedIndices.Length; i++)
                            {
                                Entity ent = vp.Entities[selectedIndices[i]];
                                if (ent is Brep)
                                {
                                    (ent as Brep).SelectionMode = devDept.Eyeshot.selectionFilterType.Edge;
                                    ((Brep)ent).Selected = select;
                                    for (int j = 0; j < (ent as Brep).Faces.Length; j++)
                                        (ent as Brep).SetFaceSelection(j, select);
                                }
                                else
                                {
                                    vp.Entities[selectedIndices[i]].Selected = select;
                                }
                            }
                        }
                        break;
                    }
                    #endregion
            }

            // display selections
            int count = 0;
            Extents3d bb = new Extents3d();


            // Counts all entities now selected, not only those from this gesture, and grows `bb`
            // by the box corners of each; an entity with no box adds to the count only.
            foreach (Entity ent in vp.Entities)
            {
                if (ent.Selected)
                {
                    count++;
                    if (ent.BoxMin != null)
                    {
                        bb.Append(ent.BoxMin);
                    }
                    if (ent.BoxMax != null)
                    {
                        bb.Append(ent.BoxMax);
                    }
                }
            }
            
            BevAPI.SetInfo( ad.ajm.dql() + count.ToString() + ad.ajm.dne() + bb.DXDYDZString());

            // Repaints so that the new selection and the removal of the overlay box show up.
            vp.Invalidate();
        }

        /// <summary>
        /// A press while a gesture is open ends it, so both press–drag–release and click–click
        /// gestures work, and a click that missed can be followed by a drag.
        /// </summary>
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            if (selecting)
                EndSelection(point);
            else
                StartSelection(point);
        }

        public override void OnMouseUp(Point point)
        {
            // Ends the gesture on release; after a miss, `EndSelection` reopens the gesture, so it
            // stays open until the next press.
            if (selecting)
                EndSelection(point);
        }

        public override void OnMouseMove(Point point)
        {
            // How it works: if the direction of the movement is positive x-axis direction, it sets enclosed-selection.
            //               othewise it set crossing-selection. It there is no movement in horizontal direction, it sets
            //               picking-selection.
            if (selecting)
            {
                // Only horizontal movement beyond 10 pixels changes the mode. For example, a
                // `deltaX` of 25 gives `Enclosed`, -11 gives `Crossing`, and 10 or any purely
                // vertical drag stays `Pick`.
                int deltaX = point.X - initialLocation.X;

                if (deltaX > 10)
                {
                    currPickState = pickState.Enclosed;
                }
                else if (deltaX < -10)
                {
                    currPickState = pickState.Crossing;
                }
                else
                {
                    currPickState = pickState.Pick;
                }

                currentLocation = new Point(point.X, point.Y);

                // Redraws so that `DrawOverlay` shows the box at its new size.
                vp.Redraw();
            }
        }

        /// <summary>
        /// Sorts each axis separately, so that `p1` holds the minimum X and Y and `p2` holds the
        /// maximum; the new corners can mix the inputs. For example, (5,30) and (20,10) become
        /// (5,10) and (20,30).
        /// </summary>
        internal static void NormalizeBox(ref Point p1, ref Point p2)
        {
            int minX = Math.Min(p1.X, p2.X);
            int minY = Math.Min(p1.Y, p2.Y);
            int maxX = Math.Max(p1.X, p2.X);
            int maxY = Math.Max(p1.Y, p2.Y);

            p1.X = minX;
            p1.Y = minY;
            p2.X = maxX;
            p2.Y = maxY;
        }

        public override void DrawOverlay(DrawSceneParams myParams)
        {
            // A pick gesture draws no box; a crossing draws dark blue with a dotted border, and an
            // enclosed window draws dark red with a solid border.
            if (selecting)
            {
                if (currPickState == pickState.Crossing)
                {
                    DrawSelectionBox(initialLocation, currentLocation, Color.DarkBlue, true, true);
                }
                else if (currPickState == pickState.Enclosed)
                {
                    DrawSelectionBox(initialLocation, currentLocation, Color.DarkRed, true, false);
                }
            }
        }

        /// <summary>
        /// Because `Point` is a struct, the flips and clamps below act on copies and leave
        /// `initialLocation` and `currentLocation` unchanged.
        /// </summary>
        void DrawSelectionBox(Point p1, Point p2, Color transparentColor, bool drawBorder, bool dottedBorder)
        {
            p1.Y = vp.Height - p1.Y; // value inverted in order to be used with Ortho

            p2.Y = vp.Height - p2.Y; // value inverted in order to be used with Ortho

            // Normalizes again because flipping Y reverses the order of the corners.
            NormalizeBox(ref p1, ref p2);

            // keep the box inside the active viewport frame
            int[] frame = vp.ActiveViewport.GetViewFrame();
            // The frame is read as x, y, width and height, with y at the bottom edge in the
            // flipped coordinates. For example, a frame of {0,0,800,600} clamps `p2` to at most
            // (799,599) and `p1` to at least (1,1).
            int frameLeft = frame[0];
            int frameTop = frame[1] + frame[3];
            int frameRight = frameLeft + frame[2];
            int frameBottom = frame[1];

            if (p2.X > frameRight - 1)
            {
                p2.X = frameRight - 1;
            }
            if (p2.Y > frameTop - 1)
            {
                p2.Y = frameTop - 1;
            }
            if (p1.X < frameLeft + 1)
            {
                p1.X = frameLeft + 1;
            }
            if (p1.Y < frameBottom + 1)
            {
                p1.Y = frameBottom + 1;
            }


            vp.RenderContext.SetState(blendStateType.BlendTransparent);
            // Alpha 40 of 255 makes the fill translucent; the blend state goes back to normal once
            // the quad is drawn.
            vp.RenderContext.SetColorWireframe(Color.FromArgb(40, transparentColor.R, transparentColor.G, transparentColor.B), false);
            vp.RenderContext.SetState(rasterizerStateType.CullNone, false);

            int w = p2.X - p1.X;
            int h = p2.Y - p1.Y;
            // The fill is inset one pixel from the border lines.
            vp.RenderContext.DrawQuad(new RectangleF(p1.X + 1, p1.Y + 1, w - 1, h - 1));

            vp.RenderContext.SetState(blendStateType.Normal);


            #region drawborder
            if (drawBorder)
            {
                // The border uses the same color at full opacity.
                vp.RenderContext.SetColorWireframe(Color.FromArgb(255, transparentColor.R,
                                                                        transparentColor.G,
                                                                        transparentColor.B), false);


                if (dottedBorder)
                {
                    // The stipple pattern makes the crossing border dashed; it is switched off
                    // again once the border is drawn, so later lines stay solid.
                    vp.RenderContext.SetLineStipple(1, 0b00001111_00001111, vp.Viewports[0].Camera);
                    vp.RenderContext.EnableLineStipple(true);
                }


                List<Point3D> ptsl = null;

                int p1x = p1.X;
                int p2x = p2.X;

                if (vp.RenderContext.IsDirect3D)
                {
                    // Under Direct3D the vertical sides are shifted one pixel to the right.
                    p1x++;
                    p2x++;
                }


                // The points are listed as start/end pairs, one pair for each side of the box.
                ptsl = new List<Point3D> {   new Point3D(p1x, p1.Y),
                                                   new Point3D(p2.X, p1.Y),
                                                    new Point3D(p2x,p1.Y),
                                                    new Point3D(p2x, p2.Y),

                                                    new Point3D(p2x, p2.Y),
                                                    new Point3D(p1x, p2.Y),
                                                    new Point3D(p1x,  p2.Y),
                                                    new Point3D(p1x, p1.Y),
                };

                vp.RenderContext.DrawLines(ptsl.ToArray());

                if (dottedBorder)
                {
                    vp.RenderContext.EnableLineStipple(false);
                }
            }

            #endregion
        }
    }
}
