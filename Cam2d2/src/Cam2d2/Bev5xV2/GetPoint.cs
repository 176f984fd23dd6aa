/*
 * Lets the user pick one 3D point with the mouse, by keyboard or through menu options. Each mouse
 * move runs CalcPoints, which casts a ray from the cursor onto the sketch plane or a plane facing
 * the view. Object snaps on the curves and mesh triangles under the cursor can then replace that
 * point, and after them an optional constraint axis. Startup adds the curves from
 * BevAPI.GetAllCurves and any visible rapid moves to vp.Entities so they can be snapped to, and
 * saves cursor and selectability state; Cleanup removes and restores all of it. A pick copies the
 * result into the static LastPoint, shared by all instances, and ends through End, unless
 * snap-from mode is on, in which case End only stores the point and the command keeps running.
 * DrawOverlayFull draws the snap marker, the helper lines and any caller drawing each frame from
 * the state CalcPoints leaves.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// FinalPos is public and holds the picked point once the command ends; it is null when an
    /// option not handled here was passed on to the base class.
    /// </summary>
    class GetPoint : Event3d5x
    {
        /// <summary>
        /// CurrentSnap is the mode chosen through the snap options. It lasts for the rest of this
        /// command and, unless it is None, replaces the global object snap in GetSnapPoints.
        /// SelectedSnap is the mode of the candidate that won the last closest-point search, and it
        /// chooses the marker shape.
        /// </summary>
        SnapEnum CurrentSnap, SelectedSnap;
        /// <summary>
        /// Optional drawing supplied by the caller. It is called on every overlay frame with the
        /// cursor's screen position and the current FinalPos, which may be null.
        /// </summary>
        Action<Point2D, Point3D> DrawFunc;
        /// <summary>
        /// The raw hit of the cursor ray on the working plane, or the point on SnapAxis when an
        /// axis is set. It is null when neither exists, and that also stops DrawFunc from being
        /// called.
        /// </summary>
        Point3D MousePos;
        /// <summary>
        /// Rebuilt from scratch on every CalcPoints call; whatever it holds when End runs is the
        /// result.
        /// </summary>
        public Point3D FinalPos;
        /// <summary>
        /// The snapped point before any sketch-plane projection, so the overlay can put the marker
        /// on the geometry and draw a dashed line to the projected FinalPos.
        /// </summary>
        Point3D SnapPos;
        /// <summary>
        /// Kept so that OptionSelected can rerun CalcPoints at the last cursor position right after
        /// a mode change, without waiting for a mouse move.
        /// </summary>
        Point LastMousePoint;
        /// <summary>
        /// Optional reference point. It enables the Axis option, ortho snapping, Projected snaps,
        /// the blue base line and the relative coordinates in the info text.
        /// </summary>
        protected Point3D BasePoint;
        /// <summary>
        /// The vp.CursorShowPickBox value that Startup saves and Cleanup writes back.
        /// </summary>
        bool old;
        /// <summary>
        /// When set, CalcPoints forces FinalPos onto this line, whatever snaps or ortho produced.
        /// </summary>
        Segment3D SnapAxis;
        /// <summary>
        /// Set by the SnapFrom option; it makes the next End store a reference point instead of
        /// finishing the command.
        /// </summary>
        bool SnapFrom = false;
        /// <summary>
        /// The curve that owns the winning snap; the overlay draws it in yellow.
        /// </summary>
        ICurve SnapCurve = null;
        /// <summary>
        /// vp.SketchPlane as it was when the command was created. It decides which level option is
        /// offered, and it lets Cleanup restore a plane that the PlaneLVL toggle switched off.
        /// </summary>
        Plane SketchPlane;
        /// <summary>
        /// Created only in Lastpoint accept mode. End rewrites its caption when snap-from stores a
        /// new point.
        /// </summary>
        EventOption LastPointEventOption = null;
        const int snapSymbolSize = 12;
        /// <summary>
        /// Helper box lines that the Box and Stock options add to vp.Entities. A non-empty list
        /// means the box is shown, so the next Box or Stock press clears it instead of building
        /// another.
        /// </summary>
        List<Entity> boxents = new List<Entity>();
        /// <summary>
        /// Each entity's Selectable flag as it was at Startup, written back in Cleanup.
        /// </summary>
        Dictionary<Entity, bool> selectable = new Dictionary<Entity, bool>();
        /// <summary>
        /// Shared by every instance and every command. It is read and written only through
        /// LastPoint.
        /// </summary>
        static Point3D lastpoint = new Point3D(0, 0, 0);
        /// <summary>
        /// get the last point
        /// </summary>
        public static Point3D LastPoint
        {
            // Returns a fresh copy, so a caller that edits the returned point cannot change the
            // stored one.
            get
            {
                return new Point3D(lastpoint.X, lastpoint.Y, lastpoint.Z);
            }
            // Stores a copy of value. Value must not be null, because its coordinates are read.
            set
            {
                lastpoint = new Point3D(value.X, value.Y, value.Z);
            }
        }

        /// <summary>
        /// Every entity that Startup adds to vp.Entities for snapping, so that Cleanup removes
        /// exactly those.
        /// </summary>
        List<Entity> allcurves = new List<Entity>();
        /// <summary>
        /// Options go into the menu in this order: base options, then the accept option, then
        /// extraOptions. startoption is the id of an option that Startup fires at once; the empty
        /// string means none. BasePoint and DrawFunc may be null.
        /// </summary>
        public GetPoint(string Caption, Point3D BasePoint = null, Action<Point2D, Point3D> DrawFunc = null, IEnumerable<EventOption> extraOptions = null, GetPointAccept acceptmode = GetPointAccept.None, string startoption = "")
            : base(Caption)
        {
            // SketchPlane and BasePoint must be assigned before AddBaseOptions, which reads both:
            // one decides between PlaneLVL and SurfaceLVL, the other whether Axis is offered.
            SketchPlane = vp.SketchPlane;

            this.DrawFunc = DrawFunc;
            this.BasePoint = BasePoint;
            AddBaseOptions();
            // In Lastpoint mode, Enter accepts the stored LastPoint, and the caption shows its
            // coordinates formatted for the current drawing. In Ends mode the inherited Accept
            // option is added instead; None adds neither.
            if (acceptmode == GetPointAccept.Lastpoint)
            {
                LastPointEventOption = new EventOption(LTF.Lastpoint, "[" + LTF.LastPointWasSet + "] " + DALVEREX.DORROTRA.Format.PointToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, new DALVEREX.Genamo.Point3d(LastPoint.X, LastPoint.Y, LastPoint.Z), false) + "[" + LTF.Press_ENTER_to_accept + "]", new ShortKey(Keys.Enter, false, false, false), true, true, false, null, true);
                AddOption(LastPointEventOption);
            }
            else if (acceptmode == GetPointAccept.Ends)
                AddOption(Accept);

            // Extra options are appended after the built-in ones. One whose id matches a case in
            // OptionSelected is handled by that case; any other goes to the default branch.
            if (extraOptions != null)
                foreach (EventOption eo in extraOptions)
                {
                    AddOption(eo);
                }

            // Only stored here. Startup acts on it after the entities are added and the first
            // CalcPoints has run.
            this.startoption = startoption;
                
        }
        string startoption = "";
        /// <summary>
        /// When false, picks leave the shared LastPoint alone. Every branch that copies FinalPos
        /// into LastPoint checks it, except the snap-from branch of End.
        /// </summary>
        public bool SetLastPoint = true;
        /// <summary>
        /// The order matters. Selectable flags are saved before any temporary entity is added, so
        /// only entities that already existed are restored later. CalcPoints then runs once, so a
        /// FinalPos and a snap exist before the first mouse move.
        /// </summary>
        protected override void Startup()
        {
            BevAPI.MainForm.ShowLastPoint(true);

            // The pick box stays hidden while the point is being picked; old keeps the previous
            // value for Cleanup.
            old = vp.CursorShowPickBox;
            vp.CursorShowPickBox = false;

            // This snapshot is taken before the temporary curves go in, so Cleanup touches only
            // entities that existed before this command.
            foreach (var e in vp.Entities)
            {
                selectable[e] = e.Selectable;
            }

            // GetSnapPoints only considers entities in vp.Entities. Adding the curves here in
            // black, and recording them in allcurves, is what makes them snap targets.
            foreach (var c in BevAPI.GetAllCurves(true, true))
            {
                Entity e = c as Entity;
                vp.Entities.Add(e, 0, Color.Black);
                allcurves.Add(e);
            }

            // Rapid moves are added only when a rapid set exists and is visible. Clearing
            // LineTypeName draws them as plain lines in blue, and they become snap targets like
            // the curves.
            EntityRapid rapids = BevAPI.GetRapids();
            if (rapids != null && rapids.Visible)
            {
                foreach (var rl in rapids.GetEntities())
                {
                    rl.LineTypeName = null;
                    vp.Entities.Add(rl, 0, Color.Blue);
                    allcurves.Add(rl);
                }
            }
            CalcPoints(vp.currentMousePos);

            // The first option whose id equals startoption is run as if it had been clicked
            // (byshortkey false), and the return stops the search there. If nothing matches,
            // nothing happens.
            if (startoption != "")
            {
                foreach (var o in Options)
                {
                    if (o.id == startoption)
                    {
                        OptionSelected(o, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what Startup and the helper options did: temporary curves, info text, pick box,
        /// box lines, selectability and the sketch plane.
        /// </summary>
        public override void Cleanup()
        {
            SnapCurve = null;
            foreach (var e in allcurves)
                vp.Entities.Remove(e);

            // Clears the coordinate text that OnMouseMove wrote.
            BevAPI.SetInfo("");
            vp.CursorShowPickBox = old;
            ClearBoxEnts();
            BevAPI.MainForm.ShowLastPoint(false);

            // Puts back each flag saved in Startup. Entities added during the command are not in
            // the dictionary and are left as they are.
            foreach (var kv in selectable)
            {
                kv.Key.Selectable = kv.Value;
            }

            // If PlaneLVL switched the sketch plane off during this command, the plane captured by
            // the constructor is restored. A plane that is currently on is left untouched.
            if (vp.SketchPlane == null && SketchPlane != null)
            {
                BevAPI.SetSketchPlane(SketchPlane);
            }
        }



        /// <summary>
        /// Every snap mode gets a one-key shortcut, and Axis appears only when BasePoint exists.
        /// Stock passes StockForm.StockMode &gt; 0 as its last argument where the others pass true.
        /// The digit, minus and decimal keys, on both the main row and the numeric keypad, all map
        /// to the single id LTF.Numpad and differ only in caption, which OptionSelected passes to
        /// NumericInput.
        /// </summary>
        void AddBaseOptions()
        {
            AddOption(new EventOption(LTF.preferences, LTF.None, new ShortKey(Keys.O, false, false, false), false, true, false, null, true));
            AddOption(new EventOption(LTF.Endpoint, LTF.Endpoint, new ShortKey(Keys.E, false, false, false), false, true, false, Glyphs.snap_endpoint, true));
            AddOption(new EventOption(LTF.Midpoint, LTF.Midpoint, new ShortKey(Keys.M, false, false, false), false, true, false, Glyphs.snap_midpoint, true));
            AddOption(new EventOption(LTF.Center, LTF.Center, new ShortKey(Keys.C, false, false, false), false, true, false, Glyphs.snap_center, true));
            AddOption(new EventOption(LTF.Nearest, LTF.Nearest, new ShortKey(Keys.N, false, false, false), false, true, false, Glyphs.snap_nearest, true));
            AddOption(new EventOption(LTF.Project, LTF.Project, new ShortKey(Keys.P, false, false, false), false, true, false, Glyphs.snap_perpendicular, true));
            AddOption(new EventOption(LTF.Quadrant, LTF.Quadrant, new ShortKey(Keys.Q, false, false, false), false, true, false, Glyphs.snap_quadrant, true));
            AddOption(new EventOption(LTF.Box, LTF.Box, new ShortKey(Keys.B, false, false, false), false, true, false, Glyphs.rectanglebb, true));
            AddOption(new EventOption(LTF.Stock, LTF.Stock, new ShortKey(Keys.T, false, false, false), false, true, false, null, StockForm.StockMode > 0));
            AddOption(new EventOption(LTF.Intersection, LTF.Intersection, new ShortKey(Keys.I, false, false, false), false, true, false, Glyphs.snap_intersection, true));
            if (BasePoint != null)
                AddOption(new EventOption(LTF.Axis, LTF.Axis, null, false, true, false, null, true));
            AddOption(new EventOption(LTF.SnapFrom, LTF.SnapFrom, null, false, true, false, null, true));
            // The same S shortcut is bound in both branches. Which option it triggers depends on
            // whether a sketch plane existed when the command was created.
            if (SketchPlane != null)
            {
                AddOption(new EventOption(LTF.PlaneLVL, LTF.PlaneLevel, new ShortKey(Keys.S, false, true, false), false, true, false, null, true));
            }
            else
            {
                AddOption(new EventOption(LTF.SurfaceLVL, LTF.SelectSurface, new ShortKey(Keys.S, false, true, false), false, true, false, null, true));
            }
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS0, new ShortKey(Keys.D0, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS1, new ShortKey(Keys.D1, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS2, new ShortKey(Keys.D2, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS3, new ShortKey(Keys.D3, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS4, new ShortKey(Keys.D4, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS5, new ShortKey(Keys.D5, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS6, new ShortKey(Keys.D6, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS7, new ShortKey(Keys.D7, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS8, new ShortKey(Keys.D8, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS9, new ShortKey(Keys.D9, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.minusbtn, new ShortKey(Keys.OemMinus, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS0, new ShortKey(Keys.NumPad0, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS1, new ShortKey(Keys.NumPad1, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS2, new ShortKey(Keys.NumPad2, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS3, new ShortKey(Keys.NumPad3, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS4, new ShortKey(Keys.NumPad4, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS5, new ShortKey(Keys.NumPad5, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS6, new ShortKey(Keys.NumPad6, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS7, new ShortKey(Keys.NumPad7, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS8, new ShortKey(Keys.NumPad8, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.PLUS9, new ShortKey(Keys.NumPad9, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.minusbtn, new ShortKey(Keys.Subtract, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.dotbtn, new ShortKey(Keys.OemPeriod, false, false, false), false, false, false, null, true));
            AddOption(new EventOption(LTF.Numpad, LTF.dotbtn, new ShortKey(Keys.Decimal, false, false, false), false, false, false, null, true));


        }

        /// <summary>
        /// Cancel only matters when we are on a snapfrom state change 1.6.8.7
        /// </summary>
        public override void OnCancel()
        {
            // SnapFrom is cleared before the base handling, so a later End finishes normally.
            SnapFrom = false;
            base.OnCancel();
        }
        /// <summary>
        /// In snap-from mode End does not finish the command. It stores FinalPos as LastPoint,
        /// shows it, updates the Lastpoint option's caption and its menu item text when there is
        /// one, clears SnapFrom and returns with the command still running. The next pick then ends
        /// normally, and in Lastpoint accept mode the stored point can be taken with Enter.
        /// Otherwise base.End finishes the command.
        /// </summary>
        public override void End()
        {
            if (SnapFrom)
            {
                LastPoint = new Point3D(FinalPos.X, FinalPos.Y, FinalPos.Z);
                BevAPI.MainForm.ShowLastPoint(true);
                if (LastPointEventOption != null)
                {
                    string LastPoint_str = DALVEREX.DORROTRA.Format.PointToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, new DALVEREX.Genamo.Point3d(LastPoint.X, LastPoint.Y, LastPoint.Z), false);
                    LastPointEventOption.caption = LastPoint_str;
                    if (LastPointEventOption.itm != null)
                    {
                        LastPointEventOption.itm.Text = LastPoint_str;
                    }
                }
                SnapFrom = false;
                return;
            }
            base.End();
        }

        /// <summary>
        /// Cases that produce a point set FinalPos, copy it into LastPoint when SetLastPoint is
        /// true, call End and return. Cases that change a mode, the axis or the box break and fall
        /// through to CalcPoints at LastMousePoint, so the change shows at once. Unknown ids go to
        /// the base class with FinalPos cleared.
        /// </summary>
        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            switch (o.id)
            {
                // A toggle: it switches the sketch plane off if one is active, or otherwise
                // restores the one captured at construction, then requests a repaint.
                case string id when id == LTF.PlaneLVL:
                    if (vp.SketchPlane == null)
                        BevAPI.SetSketchPlane(SketchPlane);
                    else
                        BevAPI.SetSketchPlane(null);
                    BevAPI.Viewport.Invalidate();
                    break;
                case string id when id == LTF.SurfaceLVL:
                    Point3D p;
                    EventOption option;
                    Vector3D normal;
                    // If BevAPI.SelectSurface returns null, the command keeps running and snaps
                    // are refreshed. Otherwise the picked surface point becomes the result.
                    if (BevAPI.SelectSurface(LTF.SelectSurface, out option, this.Options, out p, out normal) == null) break;
                    FinalPos = p;
                    if (SetLastPoint && FinalPos != null)
                    {
                        LastPoint = new Point3D(FinalPos.X, FinalPos.Y, FinalPos.Z);
                    }
                    End();
                    return;
                // Only sets the flag. The next click still goes through OnMouseDown, and its End
                // call takes the snap-from branch.
                case string id when id == LTF.SnapFrom:
                    SnapFrom = true;
                    break;
                // Resets CurrentSnap to None, so GetSnapPoints falls back to the global object
                // snap settings.
                case string id when id == LTF.preferences:
                    CurrentSnap = SnapEnum.None;
                    break;
                case string id when id == LTF.Endpoint:
                    CurrentSnap = SnapEnum.Endpoint;
                    break;
                case string id when id == LTF.Midpoint:
                    CurrentSnap = SnapEnum.Midpoint;
                    break;
                case string id when id == LTF.Center:
                    CurrentSnap = SnapEnum.Center;
                    break;
                // A second press clears the axis. With a BasePoint the axis runs through it along
                // the picked line's direction: base (10,0,0) and a picked line from (0,0,0) to
                // (0,0,5) give an axis from (10,0,0) to (10,0,5). Without one, the picked line
                // itself is used.
                case string id when id == LTF.Axis:
                    if (SnapAxis != null)
                    {
                        SnapAxis = null;
                        break;
                    }
                    Line l = BevAPI.GetAxis(LTF.SpecifyAxis);
                    if (BasePoint != null)
                        SnapAxis = new Segment3D(BasePoint, BasePoint + l.Direction);
                    else
                        SnapAxis = new Segment3D(l.StartPoint, l.EndPoint);
                    break;
                case string id when id == LTF.Intersection:
                    // The user picks two curves in turn. The first returned intersection point
                    // becomes the result. If there are none, the command keeps running and snaps
                    // are refreshed.
                    Entity e1 = BevAPI.GetEntity(LTF.SpecifyFirstObject, e => e is ICurve);
                    Entity e2 = BevAPI.GetEntity(LTF.SpecifySecondObject, e => e is ICurve);
                    var points = (e1 as ICurve).IntersectWith(e2 as ICurve, 0);
                    if (points.Length == 0)
                        break;
                    FinalPos = points[0];
                    if (SetLastPoint && FinalPos != null)
                    {
                        LastPoint = new Point3D(FinalPos.X, FinalPos.Y, FinalPos.Z);
                    }
                    End();
                    return;
                case string id when id == LTF.Nearest:
                    CurrentSnap = SnapEnum.Nearest;
                    break;
                case string id when id == LTF.Project:
                    CurrentSnap = SnapEnum.Projected;
                    break;
                case string id when id == LTF.Quadrant:
                    CurrentSnap = SnapEnum.Quadrant;
                    break;
                case string id when id == LTF.Tangent:
                    CurrentSnap = SnapEnum.Tangent;
                    break;
                // The caption of the pressed key goes to NumericInput. A null result, meaning the
                // dialog was not confirmed, shows the InvalidValue message and keeps the command
                // running.
                case string id when id == LTF.Numpad:
                    Point3D pos = NumericInput(o.caption);
                    if (pos != null)
                    {
                        FinalPos = pos;
                        if (SetLastPoint && FinalPos != null)
                        {
                            LastPoint = new Point3D(FinalPos.X, FinalPos.Y, FinalPos.Z);
                        }
                        End();
                        return;
                    }
                    MessageBox.Show(LTF.InvalidValue);
                    break;
                // Takes the stored point and drops it onto the current sketch plane through
                // Project and PointAt, so the result lies in the plane: on the XY plane, (3,4,7)
                // becomes (3,4,0). LastPoint itself is not rewritten.
                case string id when id == LTF.Lastpoint:
                    FinalPos = LastPoint;
                    if (vp.SketchPlane != null)
                    {
                        Point2D onplane = vp.SketchPlane.Project(FinalPos);
                        FinalPos = vp.SketchPlane.PointAt(onplane);
                    }

                    End();
                    return;
                // A toggle. It shows a wireframe box with two midlines as snap geometry, or clears
                // it if one is already shown. Both options share this code and differ only in the
                // source of the extents.
                case string id when id == LTF.Box || id == LTF.Stock:
                    {
                        if (boxents.Count > 0)
                        {
                            ClearBoxEnts();
                            break;
                        }
                        // The default box is BevAPI.ModelExtents. Stock replaces it with the stock
                        // mesh's bounding box, regenerating the mesh first when BoxMin is unset;
                        // if BoxMin is still unset, the model extents stay.
                        Extents3d e = BevAPI.ModelExtents;
                        if (o.id == LTF.Stock)
                        {
                            Entity stockm = StockForm.GetStockMesh();
                            if (stockm.BoxMin == null)
                                stockm.Regen(vp.GetVisualRefinementDeviation());
                            if (stockm.BoxMin != null)
                                e = new Extents3d(stockm.BoxMin, stockm.BoxMax);
                        }
                        // Lines over corners 0 to 3 and 4 to 7 close two four-corner loops, and
                        // the last four join corner i to corner i+4. That makes twelve edges from
                        // the eight corners of e.Points.
                        var points1 = e.Points;
                        List<Line> boxlines = new List<Line>();
                        boxlines.Add(new Line(points1[0], points1[1]));
                        boxlines.Add(new Line(points1[1], points1[2]));
                        boxlines.Add(new Line(points1[2], points1[3]));
                        boxlines.Add(new Line(points1[3], points1[0]));

                        boxlines.Add(new Line(points1[4], points1[5]));
                        boxlines.Add(new Line(points1[5], points1[6]));
                        boxlines.Add(new Line(points1[6], points1[7]));
                        boxlines.Add(new Line(points1[7], points1[4]));

                        boxlines.Add(new Line(points1[0], points1[4]));
                        boxlines.Add(new Line(points1[1], points1[5]));
                        boxlines.Add(new Line(points1[2], points1[6]));
                        boxlines.Add(new Line(points1[3], points1[7]));



                        // Each extra line joins the midpoints of edges 0 and 2, or 4 and 6, of one
                        // loop. These lines become entities, so their midpoints snap to the middle
                        // of each loop. For corners (0,0), (10,0), (10,6), (0,6), edge 0 has
                        // midpoint (5,0), edge 2 has (5,6), and the line's midpoint is (5,3).
                        Line l57 = new Line(boxlines[0].MidPoint, boxlines[2].MidPoint);
                        Line l58 = new Line(boxlines[4].MidPoint, boxlines[6].MidPoint);
                        boxlines.Add(l57);
                        boxlines.Add(l58);

                        foreach (var boxline in boxlines)
                            AddLineToBox(boxline);

                        vp.Invalidate();
                    }
                    break;
                default:
                    // FinalPos is cleared before the base handling, so a caller that reads it
                    // after an option sees null rather than a stale cursor point.
                    FinalPos = null;
                    base.OptionSelected(o, byshortkey);
                    return;
            }
            // Re-evaluates at the last cursor position, so a new snap mode, axis or box takes
            // effect without a mouse move.
            CalcPoints(LastMousePoint);
        }
        /// <summary>
        /// Colours the line white on a dark background and black otherwise, and records it in
        /// boxents so ClearBoxEnts can remove it.
        /// </summary>
        void AddLineToBox(Line l1)
        {
            l1.ColorMethod = colorMethodType.byLayer;
            l1.Color = BevAPI.IsDarkBackground ? Color.White : Color.Black;


            boxents.Add(l1);
            vp.Entities.Add(l1);
        }
        /// <summary>
        /// Called by the Box/Stock toggle and by Cleanup. With an empty list it only requests a
        /// repaint.
        /// </summary>
        void ClearBoxEnts()
        {
            foreach (Entity e in boxents)
                vp.Entities.Remove(e);

            boxents.Clear();
            vp.Invalidate();
        }

        /// <summary>
        /// Virtual, so derived classes may supply their own input. The dialog receives the current
        /// FinalPos, LastPoint, the key caption, the current sketch plane and the axis. It returns
        /// Pos on OK and null otherwise, and the using block disposes the dialog in both cases.
        /// </summary>
        protected virtual Point3D NumericInput(string str)
        {
            Plane sketchPlane = vp.SketchPlane;
            using (PointInput pointInput = new PointInput(FinalPos, LastPoint, str, sketchPlane, SnapAxis))
            {
                if (pointInput.ShowDialog() == DialogResult.OK)
                {
                    return pointInput.Pos;
                }

            }
            return null;
        }

        /// <summary>
        /// Saves the depth/stencil state and the shader, sets its own, and pops both at the end, so
        /// later scene drawing is unaffected.
        /// </summary>
        public override void DrawOverlayFull(DrawSceneParams myParams)
        {
            // False while only the right or only the middle button is held. That hides the marker,
            // the dashed line and the base line; the yellow curve highlight and DrawFunc still
            // draw.
            bool drawline = (Control.MouseButtons == MouseButtons.Right || Control.MouseButtons == MouseButtons.Middle) ? false : true;

            vp.RenderContext.PushDepthStencilState();
            vp.RenderContext.PushShader();
            // reset to default
            vp.RenderContext.SetState(devDept.Graphics.depthStencilStateType.lessWithStencilTest);

            vp.RenderContext.SetShader(devDept.Graphics.shaderType.PhongMaterials);
            vp.RenderContext.SetColorWireframe(Color.Red);
            // Draws the red marker with thick lines at the snap's screen position, then a dashed
            // gray line from SnapPos to FinalPos. The two differ when a sketch plane moved the
            // snapped point or an axis replaced it.
            if (SnapPos != null && drawline)
            {
                Point2D snap2d = vp.WorldToScreen(SnapPos);
                vp.RenderContext.SetLineSize(2, true);
                vp.RenderContext.EnableThickLines();
                DrawSnap(snap2d, SelectedSnap);
                vp.RenderContext.SetColorWireframe(Color.Gray);
                vp.RenderContext.SetLineSize(1f);
                // Stippling is switched on only for the dashed line and off again right after, so
                // the lines drawn later are solid.
                vp.RenderContext.SetLineStipple(1, 0x0303, vp.ActiveViewport.Camera);
                vp.RenderContext.EnableLineStipple(true);
                vp.RenderContext.DrawLine(vp.WorldToScreen(SnapPos), vp.WorldToScreen(FinalPos));
                vp.RenderContext.EnableLineStipple(false);
            }
            // Highlights the curve that owns the current snap; SnapCurve is null when nothing
            // snapped.
            if (SnapCurve != null)
                vp.Draw(SnapCurve, 0, Color.Yellow, true);

            // draw the base line
            if (FinalPos != null && BasePoint != null && drawline)
            {
                vp.RenderContext.SetColorWireframe(Color.Blue);
                vp.RenderContext.SetLineSize(1f);
                Point2D basepos = vp.WorldToScreen(FinalPos);
                Point2D mousepos = vp.WorldToScreen(BasePoint);
                vp.RenderContext.DrawLine(basepos, mousepos);
            }
            // DrawFunc gets the screen position of MousePos, the raw plane hit or axis point
            // rather than the snap, together with FinalPos.
            if (DrawFunc != null && MousePos != null)
            {
                vp.RenderContext.SetColorWireframe(Color.Blue);
                DrawFunc(vp.WorldToScreen(MousePos), FinalPos);
            }
            vp.RenderContext.PopShader();   
            vp.RenderContext.PopDepthStencilState();
        }

        /// <summary>
        /// Recomputes at the click position, so the result matches the click even without a
        /// preceding move. With no plane hit, no snap and no axis, FinalPos stays null and the
        /// click is ignored.
        /// </summary>
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            CalcPoints(point);
            if (FinalPos != null)
            {
                if (SetLastPoint && FinalPos != null)
                {
                    LastPoint = new Point3D(FinalPos.X, FinalPos.Y, FinalPos.Z);
                }
                End();
            }
        }
        /// <summary>
        /// Each stage can override the one before: plane hit, then ortho, then snap, then axis. So
        /// an axis beats a snap, and a snap beats ortho. Every output field is reset first, so a
        /// stage that finds nothing leaves null rather than an old value. Redraw at the end shows
        /// the result.
        /// </summary>
        protected void CalcPoints(Point point)
        {
            LastMousePoint = point;
            MousePos = null;
            FinalPos = null;
            SnapPos = null;
            // With a parallel projection the ray starts at the camera location. With perspective
            // it starts at the cursor's point on the near plane. The direction comes from
            // BevAPI.CalcDir.
            Point3D camerapos = vp.ActiveViewport.Camera.Location;
            if (vp.ActiveViewport.Camera.ProjectionMode == projectionType.Perspective)
                vp.ScreenToPlane(point, vp.ActiveViewport.Camera.NearPlane, out camerapos);
            Vector3D dir = BevAPI.CalcDir(point);


            // The fallback plane is normal to the view, through a point Near plus half of (Far −
            // Near) from camerapos, against ViewNormal. With Near 1 and Far 101, that distance is
            // 51.
            Vector3D viewnormal = vp.ActiveViewport.Camera.ViewNormal;
            double targetdistance = vp.ActiveViewport.Camera.Far - vp.ActiveViewport.Camera.Near;
            viewnormal.Length = vp.ActiveViewport.Camera.Near + targetdistance * 0.5;

            Plane plane = new Plane(camerapos - viewnormal, viewnormal);
            // An active sketch plane replaces the fallback, so the raw point lies in the sketch
            // plane.
            if (vp.SketchPlane != null)
            {
                plane = vp.SketchPlane;
            }
            Segment3D sray = new Segment3D(camerapos, camerapos + dir);
            SnapCurve = null;

            // insert snap pointer stuff
            Point3D intersectionpoint;
            var snaps = GetSnapPoints(point, sray);

            // A hit sets MousePos and a separate copy in FinalPos, so ortho or a snap can move
            // FinalPos while MousePos keeps the raw hit. Ortho applies only with a BasePoint and
            // BevAPI.Ortho on.
            if (sray.IntersectWith(plane, true, out intersectionpoint))
            {
                MousePos = intersectionpoint;
                FinalPos = new Point3D(intersectionpoint.X, intersectionpoint.Y, intersectionpoint.Z);
                if (BasePoint != null && BevAPI.Ortho)
                {
                    CalcOrthoPos(plane);
                }
            }

            // When candidates exist, the one nearest on screen wins and replaces any plane or
            // ortho result. With a sketch plane, FinalPos is its projection while SnapPos keeps
            // the 3D snap: an endpoint at (2,3,5) on the XY plane gives FinalPos (2,3,0) and
            // SnapPos (2,3,5).
            if (snaps.Count > 0)
            {
                var closest = FindClosestPoint2(snaps, point);
                intersectionpoint = closest.Item1;
                SnapCurve = closest.Item3;
                SelectedSnap = closest.Item2;
                if (vp.SketchPlane != null)
                {
                    Point2D onplane = vp.SketchPlane.Project(intersectionpoint);
                    FinalPos = vp.SketchPlane.PointAt(onplane);
                }
                else
                    FinalPos = new Point3D(intersectionpoint.X, intersectionpoint.Y, intersectionpoint.Z);
                SnapPos = new Point3D(intersectionpoint.X, intersectionpoint.Y, intersectionpoint.Z);
            }

            // The axis step runs last. P1 of BevAPI.ClosestSegment(sray, SnapAxis) replaces both
            // MousePos and FinalPos, with no sketch-plane projection, while SnapPos and SnapCurve
            // keep any snap found earlier.
            if (SnapAxis != null)
            {
                intersectionpoint = BevAPI.ClosestSegment(sray, SnapAxis).P1;
                MousePos = intersectionpoint;
                FinalPos = new Point3D(intersectionpoint.X, intersectionpoint.Y, intersectionpoint.Z);
            }
            vp.Redraw();
        }

        /// <summary>
        /// Works in plane p's 2D coordinates. For 0, 45, 90 and 135 degrees it builds a segment
        /// from the base to BevAPI.Polar(basePos, angle, 1), projects the mouse onto it, and keeps
        /// the projected point nearest the mouse; a tie keeps the earlier angle because of the
        /// strict &lt;. The winner is mapped back to 3D as FinalPos. MousePos must be set, and
        /// CalcPoints calls this right after setting it.
        /// </summary>
        void CalcOrthoPos(Plane p)
        {
            Point2D basePos = p.Project(BasePoint);
            Point2D mousePos = p.Project(MousePos);
            Point2D bestpoint = null;
            double bestdistance = Double.MaxValue;
            for (int i = 0; i < 180; i += 45)
            {
                var p1 = BevAPI.Polar(basePos, Utility.DegToRad(i), 1f);
                var sg = new Segment2D(basePos, p1);
                double t = sg.Project(mousePos);
                p1 = sg.PointAt(t);
                double dist = p1.DistanceTo(mousePos);
                if (dist < bestdistance)
                {
                    bestdistance = dist;
                    bestpoint = p1;
                }
            }
            if (bestpoint != null)
            {
                FinalPos = p.PointAt(bestpoint);
            }
        }

        /// <summary>
        /// With a BasePoint, the info text shows FinalPos, its offset from BasePoint and the
        /// distance: base (10,0,0) and FinalPos (13,4,0) give offset (3,4,0) and distance 5.
        /// Without one, only FinalPos is shown. Text is written only when there is no DrawFunc, and
        /// nothing is written when FinalPos is null.
        /// </summary>
        public override void OnMouseMove(Point point)
        {
            CalcPoints(point);
            if (FinalPos != null && BasePoint != null)
            {
                DALVEREX.Genamo.Point3d finalPos = new DALVEREX.Genamo.Point3d(FinalPos.X, FinalPos.Y, FinalPos.Z);
                string finalPos_str = DALVEREX.DORROTRA.Format.PointToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, finalPos, true);
                DALVEREX.Genamo.Point3d value = new DALVEREX.Genamo.Point3d(FinalPos.X - BasePoint.X, FinalPos.Y - BasePoint.Y, FinalPos.Z - BasePoint.Z);
                string finalPos_str_dir = DALVEREX.DORROTRA.Format.PointToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, value, true);
                string dist = DALVEREX.DORROTRA.Format.DistToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, FinalPos.DistanceTo(BasePoint), true, false);
                if (DrawFunc == null)
                {
                    BevAPI.SetInfo(finalPos_str + LTF.Basepoint + finalPos_str_dir + " [" + $"{LTF.Dist}: {dist}");
                }
            }
            else if (FinalPos != null)
            {
                DALVEREX.Genamo.Point3d finalPos = new DALVEREX.Genamo.Point3d(FinalPos.X, FinalPos.Y, FinalPos.Z);
                string finalPos_str = DALVEREX.DORROTRA.Format.PointToString(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, finalPos, true);
                if (DrawFunc == null)
                {
                    BevAPI.SetInfo($"{finalPos_str}");
                }
            }
        }



        /// <summary>
        /// The same screen-distance search as FindClosestPoint2, over KeyValuePair entries,
        /// returning only the point. It also sets SelectedSnap as a side effect. The list must not
        /// be empty, since it returns entry bestindex, which starts at 0.
        /// </summary>
        Point3D FindClosestPoint(List<KeyValuePair<Point3D, SnapEnum>> snapPoints, Point mousepos)
        {
            double bestdistance = Double.MaxValue;
            int index = 0;
            int bestindex = 0;
            foreach (var sp in snapPoints)
            {
                Point3D onScreen = vp.WorldToScreen(sp.Key);

                // The mouse Y is flipped with vp.Height so it can be compared with the
                // WorldToScreen result: with a height of 600, mouse Y 100 becomes 500.
                Point2D mousepos2 = new Point2D(mousepos.X, vp.Height - mousepos.Y);
                double distance = Point2D.Distance(onScreen, mousepos2);
                if (distance < bestdistance)
                {
                    bestindex = index;
                    bestdistance = distance;
                    SelectedSnap = sp.Value;
                }
                index++;
            }


            return snapPoints[bestindex].Key;
        }
        /// <summary>
        /// Measures each candidate's on-screen distance to the flipped mouse position. The strict
        /// &lt; makes the first of equally close candidates win. It returns the whole tuple, so the
        /// caller gets the point, the mode and the curve, and it also sets SelectedSnap. The list
        /// must not be empty; CalcPoints checks Count first.
        /// </summary>
        Tuple<Point3D, SnapEnum, ICurve> FindClosestPoint2(List<Tuple<Point3D, SnapEnum, ICurve>> snapPoints, Point mousepos)
        {
            double bestdistance = Double.MaxValue;
            int index = 0;
            int bestindex = 0;
            foreach (var sp in snapPoints)
            {
                Point3D onScreen = vp.WorldToScreen(sp.Item1);

                Point2D mousepos2 = new Point2D(mousepos.X, vp.Height - mousepos.Y);
                double distance = Point2D.Distance(onScreen, mousepos2);
                if (distance < bestdistance)
                {
                    bestindex = index;
                    bestdistance = distance;
                    SelectedSnap = sp.Item2;
                }
                index++;
            }


            return snapPoints[bestindex];
        }

        /// <summary>
        /// The mode comes from the global object snap when that is enabled, and CurrentSnap
        /// overrides it unless it is None. A mode of None returns an empty list at once.
        /// Overlapping entities can contribute the same point twice, which is harmless because only
        /// the nearest candidate is used.
        /// </summary>
        public List<Tuple<Point3D, SnapEnum, ICurve>> GetSnapPoints(Point mouseLocation, Segment3D sray)
        {
            List<Tuple<Point3D, SnapEnum, ICurve>> snapPoints = new List<Tuple<Point3D, SnapEnum, ICurve>>();
            var usesnap = SnapEnum.None;
            if (BevAPI.UseObjectSnap)
            {
                usesnap = BevAPI.ObjectSnap;
            }
            if (CurrentSnap != SnapEnum.None)
            {
                usesnap = CurrentSnap;
            }

            // Reset before the search, so an empty result leaves no stale marker mode.
            SelectedSnap = SnapEnum.None;
            if (usesnap == SnapEnum.None)
                return snapPoints;

            // The pick box is widened to 20 for the search under the cursor and restored before
            // returning.
            int oldpicksize = vp.PickBoxSize;
            vp.PickBoxSize = 20;

            foreach (int id in vp.GetAllEntitiesUnderMouseCursor(mouseLocation, true))
            {
                // Entries of -1 are skipped before vp.Entities is indexed.
                if (id == -1)
                    continue;

                vp.ScreenToWorld(mouseLocation);

                // Curves are handled directly. For a mesh, the closest triangle under the cursor
                // becomes a three-vertex LinearPath, which GetSnapsFromEntity splits into the
                // segments V1–V2 and V2–V3, so their endpoints and midpoints become candidates.
                // Other entity types add nothing.
                Entity ent = vp.Entities[id];
                if (ent is ICurve)
                {
                    GetSnapsFromEntity(ent as ICurve, snapPoints, sray, usesnap, null);
                }
                else if (ent is Mesh)
                {
                    Mesh m = ent as Mesh;
                    var ht = vp.FindClosestTriangle(m, mouseLocation);
                    if (ht != null && ht.Count > 0)
                    {
                        int i = ht[0].TriangleIndex;
                        IndexTriangle t = m.Triangles[i];
                        LinearPath l = new LinearPath(new[] { m.Vertices[t.V1], m.Vertices[t.V2], m.Vertices[t.V3] });
                        GetSnapsFromEntity(l, snapPoints, sray, usesnap, null);
                    }
                }
            }
            vp.PickBoxSize = oldpicksize;
            return snapPoints;
        }
        /// <summary>
        /// Handles only Projected mode: it adds BasePoint's projection onto the plane, found
        /// through its (u, v) and PointAt. Without a BasePoint it adds nothing.
        /// </summary>
        void GetSnapsFromPlane(Plane ent, List<KeyValuePair<Point3D, SnapEnum>> snapPoints, Segment3D sray, SnapEnum usesnap, Point3D mousePosWorld)
        {
            #region projection
            if (usesnap.HasFlag(SnapEnum.Projected))
            {
                if (BasePoint != null)
                {
                    ent.Project(BasePoint, out double u, out double v);
                    snapPoints.Add(new KeyValuePair<Point3D, SnapEnum>(ent.PointAt(u, v), SnapEnum.Projected));
                }
            }
            #endregion
        }
        /// <summary>
        /// usesnap is a flag set, and a branch adds candidates for every flag it supports, so
        /// Endpoint|Midpoint on a line adds three points. Each type branch from Line on ends in
        /// return, so only one applies per entity, and polylines, composite curves and promotable
        /// curves recurse into their parts. mousePosWorld is only passed along. Types with no
        /// branch add nothing.
        /// </summary>
        void GetSnapsFromEntity(ICurve ent, List<Tuple<Point3D, SnapEnum, ICurve>> snapPoints, Segment3D sray, SnapEnum usesnap, Point3D mousePosWorld)
        {
            if (ent is devDept.Eyeshot.Entities.Point)
            {
                var p = (devDept.Eyeshot.Entities.Point)ent;
                #region endpoint
                // A point entity offers only Endpoint, namely its single vertex.
                if (usesnap.HasFlag(SnapEnum.Endpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p.Vertices[0], SnapEnum.Endpoint, ent));
                    return;
                }
                #endregion
            }
            if (ent is Line)
            {
                var l = (Line)ent;

                #region endpoint
                if (usesnap.HasFlag(SnapEnum.Endpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.StartPoint, SnapEnum.Endpoint, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.EndPoint, SnapEnum.Endpoint, ent));
                }
                #endregion
                #region midpoint
                if (usesnap.HasFlag(SnapEnum.Midpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.MidPoint, SnapEnum.Midpoint, ent));
                }
                #endregion
                #region projection
                // Needs a BasePoint. Adds the point on the line at the parameter u that Project
                // returns for BasePoint.
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        l.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                // Adds the point that BevAPI.ClosestPointOnCurve finds between this curve and the
                // cursor ray; a null result adds nothing.
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                        return;
                    }
                }
                #endregion
                return;
            }

            // Each consecutive vertex pair becomes a temporary Line and recurses. A polyline with
            // 4 vertices gives 3 segments, and in Endpoint mode 6 candidates, with the inner
            // vertices appearing twice. The candidates carry the temporary Line, so SnapCurve
            // highlights just that segment.
            if (ent is LinearPath)
            {
                var l = (LinearPath)ent;
                for (int i = 1; i < l.Vertices.Length; i++)
                {
                    GetSnapsFromEntity(new Line(l.Vertices[i - 1], l.Vertices[i]), snapPoints, sray, usesnap, mousePosWorld);
                }
                return;
            }

            // Recurses into each individual curve. The candidates reference the sub-curve, not the
            // composite.
            if (ent is CompositeCurve)
            {
                foreach (var curve in (ent as CompositeCurve).GetIndividualCurves())
                {
                    GetSnapsFromEntity(curve, snapPoints, sray, usesnap, mousePosWorld);
                }
                return;
            }

            // Arcs offer endpoints, midpoint, center, quadrants, projection and nearest.
            if (ent is Arc)
            {
                var l = (Arc)ent;

                #region endpoint
                if (usesnap.HasFlag(SnapEnum.Endpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.StartPoint, SnapEnum.Endpoint, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.EndPoint, SnapEnum.Endpoint, ent));
                }
                #endregion
                #region midpoint
                if (usesnap.HasFlag(SnapEnum.Midpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.MidPoint, SnapEnum.Midpoint, ent));
                }
                #endregion
                #region centerpoint
                if (usesnap.HasFlag(SnapEnum.Center))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.Center, SnapEnum.Center, ent));
                }
                #endregion
                #region quadrant
                // The quadrants are the center ± AxisX·R and ± AxisY·R of the arc's plane, taken
                // from the full circle rather than limited to the arc's span. With center (0,0,0),
                // R 5 and the XY plane they are (5,0,0), (0,5,0), (−5,0,0) and (0,−5,0).
                if (usesnap.HasFlag(SnapEnum.Quadrant))
                {
                    Plane p = l.Plane;
                    Point3D p1 = l.Center + p.AxisX * l.Radius;
                    Point3D p2 = l.Center + p.AxisY * l.Radius;

                    Point3D p3 = l.Center - p.AxisX * l.Radius;
                    Point3D p4 = l.Center - p.AxisY * l.Radius;

                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p1, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p2, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p3, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p4, SnapEnum.Quadrant, ent));
                }
                #endregion
                #region projection
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        l.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                        return;
                    }
                }
                #endregion
                return;
            }

            // Full circles have no endpoints or midpoint; they offer center, the four quadrant
            // points, projection and nearest.
            if (ent is Circle)
            {
                var l = (Circle)ent;
                #region centerpoint
                if (usesnap.HasFlag(SnapEnum.Center))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.Center, SnapEnum.Center, ent));
                }
                #endregion
                #region quadrant
                if (usesnap.HasFlag(SnapEnum.Quadrant))
                {
                    Plane p = l.Plane;
                    Point3D p1 = l.Center + p.AxisX * l.Radius;
                    Point3D p2 = l.Center + p.AxisY * l.Radius;

                    Point3D p3 = l.Center - p.AxisX * l.Radius;
                    Point3D p4 = l.Center - p.AxisY * l.Radius;

                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p1, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p2, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p3, SnapEnum.Quadrant, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p4, SnapEnum.Quadrant, ent));
                }
                #endregion
                #region projection
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        l.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                        return;
                    }
                }
                #endregion
                return;
            }
            // If Promote returns an entity, that entity is handled instead through recursion.
            // Otherwise the generic rules below apply.
            if (ent is Curve)
            {
                var c = (Curve)ent;
                var promote = c.Promote();
                if (promote != null)
                {
                    GetSnapsFromEntity(promote, snapPoints, sray, usesnap, mousePosWorld);
                    return;
                }

                #region endpoint
                if (usesnap.HasFlag(SnapEnum.Endpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(c.StartPoint, SnapEnum.Endpoint, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(c.EndPoint, SnapEnum.Endpoint, ent));
                }
                #endregion
                #region midpoint
                // The midpoint is taken at the middle of the parameter Domain, which need not be
                // halfway along the curve's length.
                if (usesnap.HasFlag(SnapEnum.Midpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(c.PointAt(c.Domain.Mid), SnapEnum.Midpoint, ent));
                }
                #endregion
                #region projection
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        c.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(c.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                    }
                    #endregion
                }
                #region center
                // For a generic curve the center is the middle of its bounding box, after
                // regenerating when BoxMin is unset: BoxMin (0,0,0) and BoxMax (10,4,0) give
                // (5,2,0). The Nearest block above does not return, so one curve can yield both
                // candidates.
                if (usesnap.HasFlag(SnapEnum.Center))
                {
                    Curve c2 = ent as Curve;
                    if (c2.BoxMin == null)
                        c2.Regen(vp.GetVisualRefinementDeviation());
                    Vector3D boundingboxsize = new Vector3D((ent as Curve).BoxMin, (ent as Curve).BoxMax);
                    Point3D p = (ent as Curve).BoxMin + boundingboxsize * 0.5;
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Center, ent));
                        return;
                    }
                }
                #endregion
                return;
            }
            // Elliptical arcs offer endpoints, the midpoint at the middle of the parameter domain,
            // center, projection and nearest, but no quadrants.
            if (ent is EllipticalArc)
            {
                var l = (EllipticalArc)ent;
                #region endpoint
                if (usesnap.HasFlag(SnapEnum.Endpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.StartPoint, SnapEnum.Endpoint, ent));
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.EndPoint, SnapEnum.Endpoint, ent));
                }
                #endregion
                #region midpoint
                if (usesnap.HasFlag(SnapEnum.Midpoint))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(l.Domain.Mid), SnapEnum.Midpoint, ent));
                }
                #endregion
                #region centerpoint
                if (usesnap.HasFlag(SnapEnum.Center))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.Center, SnapEnum.Center, ent));
                }
                #endregion
                #region projection
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        l.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                        return;
                    }
                }
                #endregion
                return;
            }
            // Full ellipses offer only center, projection and nearest.
            if (ent is Ellipse)
            {
                var l = (Ellipse)ent;
                #region centerpoint
                if (usesnap.HasFlag(SnapEnum.Center))
                {
                    snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.Center, SnapEnum.Center, ent));
                }
                #endregion
                #region projection
                if (usesnap.HasFlag(SnapEnum.Projected))
                {
                    if (BasePoint != null)
                    {
                        l.Project(BasePoint, out double u);
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(l.PointAt(u), SnapEnum.Projected, ent));
                    }
                }
                #endregion
                #region nearest
                if (usesnap.HasFlag(SnapEnum.Nearest))
                {
                    Point3D p = BevAPI.ClosestPointOnCurve(ent, sray);
                    if (p != null)
                    {
                        snapPoints.Add(new Tuple<Point3D, SnapEnum, ICurve>(p, SnapEnum.Nearest, ent));
                        return;
                    }
                }
                #endregion
                return;
            }

        }
        /// <summary>
        /// The first matching flag, in a fixed order, decides the shape. SelectedSnap normally
        /// holds the single mode of one candidate. Intersection, and any mode not listed, draw a
        /// cross.
        /// </summary>
        void DrawSnap(Point2D a, SnapEnum s)
        {
            if (s.HasFlag(SnapEnum.Endpoint))
            {
                DrawBox(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Midpoint))
            {
                DrawTriangle(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Center))
            {
                DrawCircle(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Quadrant))
            {
                DrawRhombus(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Nearest))
            {
                DrawNearest(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Projected))
            {
                DrawProjected(a);
                return;
            }
            if (s.HasFlag(SnapEnum.Intersection))
            {
                DrawCross(a);
                return;
            }
            DrawCross(a);
            return;
        }
        /// <summary>
        /// All shapes are in screen coordinates, 6 units around the center. DrawLines takes point
        /// pairs: two pairs form an L along the left and bottom edges, and two more a small corner
        /// from mid-left to center to mid-bottom.
        /// </summary>
        private void DrawProjected(Point2D onScreen)
        {
            double right = onScreen.X + 6;
            double top = onScreen.Y + 6;
            double left = onScreen.X - 6;
            double bottom = onScreen.Y - 6;
            Point3D topLeft = new Point3D(left, top);
            Point3D bottomRight = new Point3D(right, bottom);
            Point3D bottomLeft = new Point3D(left, bottom);
            Point3D midLeft = new Point3D(left, onScreen.Y);
            Point3D midBottom = new Point3D(onScreen.X, bottom);
            Point3D center = new Point3D(onScreen.X, onScreen.Y);
            vp.RenderContext.DrawLines(new Point3D[]
            {
                topLeft,
                bottomLeft,
                bottomLeft,
                bottomRight,
                midLeft,
                center,
                center,
                midBottom
            });
        }
        /// <summary>
        /// The loop order TL, TR, BL, BR gives a top edge, a diagonal from TR to BL, a bottom edge
        /// and a closing diagonal from BR to TL, which draws an hourglass.
        /// </summary>
        private void DrawNearest(Point2D onScreen)
        {
            double right = onScreen.X + 6;
            double top = onScreen.Y + 6;
            double left = onScreen.X - 6;
            double bottom = onScreen.Y - 6;
            Point3D topLeft = new Point3D(left, top);
            Point3D topRight = new Point3D(right, top);
            Point3D bottomRight = new Point3D(right, bottom);
            Point3D bottomLeft = new Point3D(left, bottom);
            vp.RenderContext.DrawLineLoop(new Point3D[4]
            {
                topLeft,
                topRight,
                bottomLeft,
                bottomRight
            });
        }
        /// <summary>
        /// The pairs BL–TR and TL–BR draw an X, 12 units across.
        /// </summary>
        public void DrawCross(Point2D onScreen)
        {
            double right = onScreen.X + 6;
            double top = onScreen.Y + 6;
            double left = onScreen.X - 6;
            double bottom = onScreen.Y - 6;
            Point3D topLeft = new Point3D(left, top);
            Point3D topRight = new Point3D(right, top);
            Point3D bottomRight = new Point3D(right, bottom);
            Point3D bottomLeft = new Point3D(left, bottom);
            vp.RenderContext.DrawLines(new Point3D[4]
            {
                bottomLeft,
                topRight,
                topLeft,
                bottomRight
            });
        }

        /// <summary>
        /// 36 points, one every 10 degrees at radius 6, closed by DrawLineLoop.
        /// </summary>
        public void DrawCircle(Point2D onScreen)
        {
            double radius = 6;
            double y = 0.0;
            List<Point3D> list = new List<Point3D>();
            for (int i = 0; i < 360; i += 10)
            {
                double angle = Utility.DegToRad(i);
                double x = onScreen.X + radius * Math.Cos(angle);
                y = onScreen.Y + radius * Math.Sin(angle);
                Point3D point = new Point3D(x, y);
                list.Add(point);
            }
            vp.RenderContext.DrawLineLoop(list.ToArray());
        }
        /// <summary>
        /// A closed square 12 units wide, centred on the point.
        /// </summary>
        public void DrawBox(Point2D onScreen)
        {
            double right = onScreen.X + 6;
            double top = onScreen.Y + 6;
            double left = onScreen.X - 6;
            double bottom = onScreen.Y - 6;
            Point3D topLeft = new Point3D(left, top);
            Point3D topRight = new Point3D(right, top);
            Point3D bottomRight = new Point3D(right, bottom);
            Point3D bottomLeft = new Point3D(left, bottom);
            vp.RenderContext.DrawLineLoop(new Point3D[4]
            {
                bottomLeft,
                bottomRight,
                topRight,
                topLeft
            });
        }
        /// <summary>
        /// Apex at the top middle, base along the bottom, 12 units wide.
        /// </summary>
        private void DrawTriangle(Point2D onScreen)
        {
            double right = onScreen.X + 6;
            double top = onScreen.Y + 6;
            double left = onScreen.X - 6;
            double bottom = onScreen.Y - 6;
            Point3D topPoint = new Point3D(onScreen.X, top);
            Point3D bottomRight = new Point3D(right, bottom);
            Point3D bottomLeft = new Point3D(left, bottom);
            vp.RenderContext.DrawLineLoop(new Point3D[3]
            {
                bottomLeft,
                bottomRight,
                topPoint
            });
        }
        /// <summary>
        /// Uses ±8 instead of ±6, so the diamond is a little larger. Its vertices lie on the
        /// horizontal and vertical through the point.
        /// </summary>
        private void DrawRhombus(Point2D onScreen)
        {
            double right = onScreen.X + 8;
            double top = onScreen.Y + 8;
            double left = onScreen.X - 8;
            double bottom = onScreen.Y - 8;
            Point3D topPoint = new Point3D(onScreen.X, top);
            Point3D bottomPoint = new Point3D(onScreen.X, bottom);
            Point3D rightPoint = new Point3D(right, onScreen.Y);
            Point3D leftPoint = new Point3D(left, onScreen.Y);
            vp.RenderContext.DrawLineLoop(new Point3D[4]
            {
                bottomPoint,
                rightPoint,
                topPoint,
                leftPoint
            });
        }
    }
}
