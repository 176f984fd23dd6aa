/*
 * Runs an interactive prompt that gets one 2D point in the current drawing, with object snaps,
 * anchor angles, numeric entry and command options. On each temp-graphics paint it draws a
 * rubber-band line from the base point and, after a short delay, the marker found by
 * SolveSnapPoint. A click runs the same solver and accepts the snapped point through OnMouseDown;
 * only a raw cursor point is also moved onto an anchor line. Snap state lives in shared fields
 * (autosnapon, snaptype, pendingsnap, AnchorAngles) that option picks, numeric entry and clicks
 * change, and ResetSnapMode restores it after each accepted point. Helper commands run nested
 * InputPoint prompts to set the drawing's last point or to build a point from separate
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Turtle;
using DALVEREX.Genamo;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// After the prompt ends, callers read SelectedPoint, SnappedObject, SnappedType,
    /// SelectedOption and RelativePoint; this class sets InputResult itself for Escape, the default
    /// key and extra options.
    /// </summary>
    public class InputPoint : EventSink
    {
        /// <summary>
        /// Number of temp-graphics paints to skip before snapping; with 10 the counter reads 9 down
        /// to 1 on the first nine paints, and snapping first runs on the tenth.
        /// </summary>
        private const int autosnap_delay = 10;

        /// <summary>
        /// basept may be null, as in the nested helper prompts; then no rubber-band line is drawn
        /// and anchoring does nothing. extraoptions are appended to the option menu, and picking
        /// one ends the prompt with InputResult.OK.
        /// </summary>
        public InputPoint(Point2d basept, GetPointFlags flags, List<CmdOption> extraoptions = null)
        {            
            this.BasePoint = basept;
            this.flags = flags;
            this.extraoptions = extraoptions;
        }

        public InputPoint(Point2d basept) : this(basept, GetPointFlags.None)
        {
        }

        /// <summary>
        /// Each activation clears the result, any pending intersection and any relative entry, so a
        /// reused instance starts clean. Point is ORed into the system default so the raw cursor
        /// can serve as a fallback snap until an option narrows snaptype. AnchorAngles is not
        /// cleared here.
        /// </summary>
        public override void OnActivate(bool active)
        {
            if (active)
            {
                selectedpoint = null;
                this.snaptype = CoreAPI.SystemVariables.DefaultSnapMode | ObjectSnapType.Point;
                snappedobject = null;
                snappedtype = ObjectSnapType.None;
                pendingsnap = null;
                autosnap_delay_count = autosnap_delay;
                relativepoint = null;
                autosnapon = SnapMode.BySystem;
            }
            base.OnActivate(active);
        }

        /// <summary>
        /// Runs after each accepted point: it drops any one-shot snap picked from the options and
        /// turns object anchoring off, so the next point uses the system settings again.
        /// </summary>
        private void ResetSnapMode()
        {
            autosnapon = SnapMode.BySystem;
            this.snaptype = CoreAPI.SystemVariables.DefaultSnapMode | ObjectSnapType.Point;
            AnchorAngles = null;
        }

        /// <summary>
        /// BySystem follows the RunningObjectSnap setting. On marks a snap chosen from the options,
        /// which makes SolveSnapPoint search entities even when running snaps are off.
        /// </summary>
        protected enum SnapMode { BySystem, On };

        Point2d basepoint;
        protected SnapMode autosnapon;
        /// <summary>
        /// The snap kinds to search, as flags. OnActivate and ResetSnapMode set it to the system
        /// default plus Point; OnCmdOption and TriggerMouseDown narrow it to a single kind.
        /// </summary>
        protected ObjectSnapType snaptype = ObjectSnapType.Point;
        public Point2d SelectedPoint { get { return selectedpoint; } }
        public Entity SnappedObject { get { return snappedobject; } }
        public ObjectSnapType SnappedType { get { return snappedtype; } set { snappedtype = value; } }

        /// <summary>
        /// First click of a two-step intersection, stored by TriggerMouseDown and read by
        /// SolveSnapPointPendingIntersect while snaptype is PendingIntersection.
        /// </summary>
        private SnapResult pendingsnap;
        /// <summary>
        /// Decremented once per temp-graphics paint. It is reset to autosnap_delay on activation
        /// and on every world redraw.
        /// </summary>
        private int autosnap_delay_count;
        /// <summary>
        /// SetLastPoint, the Tan flags and PendingPerpendicular change which snaps are searched and
        /// whether an accepted point updates the drawing's last point.
        /// </summary>
        private GetPointFlags flags;

        private Point2d selectedpoint;
        private ObjectSnapType snappedtype;
        private Entity snappedobject;

        //for relative entry:
        private Vector2d relativepoint;
        public Vector2d RelativePoint { get { return relativepoint; } }

        /// <summary>
        /// Always reads 0 and discards assignments; NullTangent below likewise always reads false.
        /// </summary>
        public double LastAngle { get { return 0; } set { } }
        public bool NullTangent { get { return false; } set { } }

        /// <summary>
        /// Holds one snap search. FromPoint is the cursor in world units; Position, both entities
        /// and SnapType are overwritten by UpdateSnapResult whenever a closer candidate arrives.
        /// </summary>
        protected class SnapResult
        {
            public bool Valid;
            public readonly Point2d FromPoint;
            public Point2d Position;
            public LinkListNode<Entity> Entity;
            public LinkListNode<Entity> SecondaryEntity;
            public ObjectSnapType SnapType;
            public SnapResult(Point2d frompoint)
            {
                // FromPoint is a new Point2d, so later changes to the caller's point don't move
                // it. Position starts equal to it, which is the value the Point fallback reports.
                FromPoint = new Point2d(frompoint);
                Position = FromPoint;
                Entity = null;
                SecondaryEntity = null;
                SnapType = ObjectSnapType.None;
                Valid = false;
            }
        }

        /// <summary>
        /// Moves pt onto a line through anchorbase and returns true when a constraint was applied.
        /// Object anchor angles take priority over the system step angle, and a null anchorbase
        /// turns both off.
        /// </summary>
        public virtual bool ComputeAnchorPoint(ref Point2d pt, Point2d anchorbase)
        {
            if (anchorbase == null)
                return false;

            //check custom anchor angles:
            if (AnchorAngles != null && AnchorAngles.Count > 0)
            {
                double dangle = anchorbase.Angle(pt);
                double mindangle = double.MaxValue;
                Point2d mindpt = new Point2d(pt);

                // Projects pt onto the infinite line at each angle and keeps the projection with
                // the smallest squared distance, which is the nearest guide. mindangle holds that
                // squared distance, not an angle. The length 100 only sets the line's direction,
                // so angles a and a+π give the same line.
                foreach (double a in AnchorAngles)
                {
                    Line2d l = new Line2d(anchorbase, anchorbase.Polar(a, 100));
                    Point2d pa = l.ClosestPointInfinite(pt);
                    double d = pa.SquaredDistance(pt);
                    if (d < mindangle)
                    {
                        mindangle = d;
                        mindpt = pa;
                    }
                }

                pt = mindpt;
                return true;
            }

            if (CoreAPI.SystemVariables.AnchorOn)
            {
                // Rounds the direction to the nearest multiple of the step. With a 15 degree step
                // and the cursor at 40 degrees, 40/15 = 2.67 rounds to 3, so pt lands on the 45
                // degree line. Math.Round rounds an exact half to even, so 2.5 steps gives 2.
                double n = Math.Round(anchorbase.Angle(pt) / CoreAPI.SystemVariables.AnchorStepAngle, 0);
                double angle = CoreAPI.SystemVariables.AnchorStepAngle * n;
                Line2d anchor = new Line2d(anchorbase, anchorbase.Polar(angle, 100));
                pt = anchor.ClosestPointInfinite(pt);
                return true;
            }
            return false;
        }

        public GetPointFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        private List<double> AnchorAngles;
        private List<CmdOption> extraoptions;
        public CmdOption SelectedOption;
        /// <summary>
        /// Puts the anchored position into TrackingPoint before the base class paints, so later
        /// paint code that reads TrackingPoint sees the constrained point.
        /// </summary>
        public override void TriggerTempGraphics(XORDrawer s)
        {
            Point2d pt = s.TrackingPoint;
            if (ComputeAnchorPoint(ref pt, basepoint))
            {
                s.TrackingPoint = pt;
            }

            base.TriggerTempGraphics(s);
        }

        /// <summary>
        /// Each paint draws the hair cross, the rubber-band line, faint anchor guides, and then the
        /// snap marker once the delay has run out.
        /// </summary>
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            DrawHairCross(s, true);
            Painter p = s.GetPainter();

            if (BasePoint != null)
            {
                // Anchoring is applied to a copy here, so this paint leaves TrackingPoint itself
                // unchanged.
                Point2d pt = new Point2d(s.TrackingPoint);
                ComputeAnchorPoint(ref pt, basepoint);

                p.Color = CoreAPI.DefaultJigRGB;
                p.DrawLineT(BasePoint.x, BasePoint.y, pt.x, pt.y);

                if (AnchorAngles != null)
                {
                    Extents2d scre = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
                    // Each guide is as long as the screen diagonal plus the distance from the
                    // screen center to BasePoint, so it reaches past the visible area even when
                    // BasePoint is off screen.
                    double dist = scre.BottomLeft.Distance(scre.TopRight) + scre.Center.Distance(BasePoint);                        

                    // The guides are drawn at 0.2 opacity, and opacity is set back to 1 afterwards
                    // so the snap marker is drawn fully opaque.
                    p.Opacity = 0.2;
                    foreach (double a in AnchorAngles)
                    {
                        Point2d p2 = BasePoint.Polar(a, dist);
                        p.DrawLineT(BasePoint.x, BasePoint.y, p2.x, p2.y);
                    }
                    p.Opacity = 1;
                }
            }
                

            // Math.Max holds the counter at 0, so after the delay every paint snaps until
            // OnRedrawWorld or OnActivate resets it.
            autosnap_delay_count = Math.Max(autosnap_delay_count - 1, 0);
            if (autosnap_delay_count > 0)
                return; //delay snapping

            // The search uses the raw cursor converted to world coordinates, not the anchored
            // tracking point; TriggerMouseDown applies anchoring only to plain Point results.
            SnapResult snapres = new SnapResult(DirectDrawUtil.ToWorld(CoreAPI.CurrentDrawing, s.CursorPosition.X, s.CursorPosition.Y));
            if (SolveSnapPoint(ref snapres))
            {
                DrawSnapMark(p, snapres.SnapType, snapres.Position);
            }
        }

        /// <summary>
        /// Escape and the default key end the prompt by setting InputResult and refreshing the
        /// overlay. Any other key goes to the base class.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs ke)
        {
            if (ke.KeyCode == Keys.Escape)
            {
                this.InputResult = InputResult.Cancel;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (CoreAPI.IsDefaultKey(ke))
            {
                this.InputResult = InputResult.Default;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            base.OnKeyDown(ke);
        }

        /// <summary>
        /// A character listed by Info.GetPolarFlags opens the numeric entry form with that
        /// character typed. Other characters are not passed on.
        /// </summary>
        public override void OnKeyPress(char c)
        {
            if (IsNumericKey(c))
                ShowNumericEntryWin(c);            
        }

        private bool IsNumericKey(char c)
        {
            return Info.GetPolarFlags().IndexOf(c) >= 0;
        }

        /// <summary>
        /// A full redraw restarts the snap delay, so snap searches pause for several paints after
        /// every world redraw.
        /// </summary>
        public override void OnRedrawWorld(Painter p)
        {
            autosnap_delay_count = autosnap_delay;
        }

        /// <summary>
        /// Keeps the candidate nearest to FromPoint. The first non-null position is taken as is,
        /// and later ones only if strictly closer, so on a tie the earlier snap type wins. For
        /// example, from (0,0) an end point at (3,4) (squared distance 25) is replaced by a
        /// midpoint at (1,1) (squared distance 2).
        /// </summary>
        private void UpdateSnapResult(ref SnapResult res, Point2d pos, LinkListNode<Entity> entity, LinkListNode<Entity> secondaryentity, ObjectSnapType type)
        {
            if (pos == null)
                return;
            if (res.Valid)
            {
                if (res.FromPoint.SquaredDistance(pos) < (res.FromPoint.SquaredDistance(res.Position)))
                {
                    res.Valid = true;
                    res.Position = pos;
                    res.Entity = entity;
                    res.SecondaryEntity = secondaryentity;
                    res.SnapType = type;
                }
            }
            else
            {
                res.Valid = true;
                res.Position = pos;
                res.Entity = entity;
                res.SecondaryEntity = secondaryentity;
                res.SnapType = type;
            }
        }

        /// <summary>
        /// A confirmed entry is accepted directly through OnMouseDown, without SolveSnapPoint or
        /// ComputeAnchorPoint. rel is kept as RelativePoint, and SetLastPoint copies the typed
        /// point into the drawing before acceptance.
        /// </summary>
        protected virtual void ShowNumericEntryWin(char ch)
        {
            if (EnterPointForm.EnterPoint(this, ch, 0, out Point2d pos, out Vector2d rel))
            {
                relativepoint = rel;

                if (Flags.HasFlag(GetPointFlags.SetLastPoint))
                    SetGlobalLastPoint(pos);

                ResetSnapMode();
                OnMouseDown(pos);
            }
        }

        /// <summary>
        /// Second step of a two-step intersection. For each entity in the pick box at the cursor,
        /// it asks the entity from the first click for intersections, passing both click positions,
        /// and keeps the one nearest the cursor. It returns false when no first click is pending or
        /// nothing intersects.
        /// </summary>
        private bool SolveSnapPointPendingIntersect(ref SnapResult snapres)
        {
            if (pendingsnap == null || pendingsnap.SnapType != ObjectSnapType.PendingIntersection)
                return false;

            Point2d pt = snapres.FromPoint;
            Drawing d = CoreAPI.CurrentDrawing;
            Extents2d ext = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing, pt);
            
            InputSelect.FindEntsInBox(true, ext, out List<LinkListNode<Entity>> objs2, CoreAPI.CurrentDrawing);
            foreach (LinkListNode<Entity> he2 in objs2)
            {
                Entity e2 = he2.Data;
                List<Point2d> pts = new List<Point2d>();

                if (pendingsnap.Entity.Data.ResolveIntersectionSnap(e2, pendingsnap.FromPoint, snapres.FromPoint, pts))
                {
                    foreach (Point2d pt2 in pts)
                    {
                        UpdateSnapResult(ref snapres, pt2, pendingsnap.Entity, he2, ObjectSnapType.Intersection);
                    }
                }
            }
            return snapres.Valid;
        }

        /// <summary>
        /// True when the caller set any of the four Tan flags. Then ordinary tangent snaps are
        /// skipped, and a Tangent-only search falls back to the pending tangent geometry.
        /// </summary>
        private bool HasPendingTangentSnapFlag
        {
            get
            {
                return (Flags & (GetPointFlags.TanCircular | GetPointFlags.TanElliptical | GetPointFlags.TanLinear | GetPointFlags.TanPoint)) != 0;
            }
        }

        /// <summary>
        /// Fills snapres with the best snap near FromPoint and reports whether one was found. The
        /// order is: pending intersection mode, per-entity snaps for each enabled kind, pairwise
        /// intersections, nearest, pending tangent and perpendicular, and finally the raw point.
        /// Each candidate competes by distance through UpdateSnapResult.
        /// </summary>
        protected bool SolveSnapPoint(ref SnapResult snapres)
        {
            // With no override and running object snap off, no entities are searched, and the
            // cursor itself is the only possible result.
            if (autosnapon == SnapMode.BySystem && (CoreAPI.SystemVariables.RunningObjectSnap == false))
            {
                if (snaptype.HasFlag(ObjectSnapType.Point))
                {
                    UpdateSnapResult(ref snapres, snapres.FromPoint, null, null, ObjectSnapType.Point);
                    return true;
                }
                return false;
            }

            // An exact match: only TriggerMouseDown sets this value, after the first click of an
            // intersection.
            if (snaptype == ObjectSnapType.PendingIntersection)
                return SolveSnapPointPendingIntersect(ref snapres);

            Point2d pt = snapres.FromPoint;
            Drawing drawing = CoreAPI.CurrentDrawing;
            Extents2d ext = DirectDrawUtil.GetWorldPickBox(CoreAPI.CurrentDrawing, pt);

            // Only entities in the pick box around the cursor are considered. With none, a Point
            // fallback is the only possible result.
            InputSelect.FindEntsInBox(true, ext, out List<LinkListNode<Entity>> objs, CoreAPI.CurrentDrawing);
            if (objs.Count == 0)
            {
                if (snaptype.HasFlag(ObjectSnapType.Point))
                {
                    UpdateSnapResult(ref snapres, snapres.FromPoint, null, null, ObjectSnapType.Point);
                    return true;
                }
                return false;
            }

            // The drawing's last point is passed to every ResolveSnap call. SnapFrom and prompts
            // with SetLastPoint change it.
            Point2d last_point = drawing.Variables.LastPoint;

            //resolve all objects
            foreach (LinkListNode<Entity> he in objs)
            {
                Entity e = he.Data;
                Point2d temppoint = null;

                if (snaptype.HasFlag(ObjectSnapType.EndPoint) && e.ResolveSnap(ObjectSnapType.EndPoint, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.EndPoint);

                if (snaptype.HasFlag(ObjectSnapType.MidPoint) && e.ResolveSnap(ObjectSnapType.MidPoint, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.MidPoint);

                if (snaptype.HasFlag(ObjectSnapType.Center) && e.ResolveSnap(ObjectSnapType.Center, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Center);

                if (snaptype.HasFlag(ObjectSnapType.Quadrant) && e.ResolveSnap(ObjectSnapType.Quadrant, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Quadrant);

                if (snaptype.HasFlag(ObjectSnapType.Grip) && e.ResolveSnap(ObjectSnapType.Grip, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Grip);

                // Tangent is skipped while a Tan flag is set, and perpendicular below while
                // PendingPerpendicular is set. Those cases are handled after every other candidate
                // has failed.
                if (!HasPendingTangentSnapFlag && snaptype.HasFlag(ObjectSnapType.Tangent) && e.ResolveSnap(ObjectSnapType.Tangent, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Tangent);

                if (snaptype.HasFlag(ObjectSnapType.Centroid) && e.ResolveSnap(ObjectSnapType.Centroid, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Centroid);

                if (!Flags.HasFlag(GetPointFlags.PendingPerpendicular) && snaptype.HasFlag(ObjectSnapType.Perpendicular) && e.ResolveSnap(ObjectSnapType.Perpendicular, pt, last_point, ref temppoint))
                    UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Perpendicular);

                
            }

            //intersections:
            if (snaptype.HasFlag(ObjectSnapType.Intersection))
            {
                // Each unordered pair is tested once, so 4 entities give 6 calls; the cursor
                // serves as both reference points.
                int cnt = objs.Count;
                for (int i = 0; i < cnt; i++)
                {
                    for (int j = i + 1; j < cnt; j++)
                    {
                        List<Point2d> pts = new List<Point2d>();
                        if (objs[i].Data.ResolveIntersectionSnap(objs[j].Data, pt, pt, pts))
                        {
                            foreach (Point2d pt2 in pts)
                            {
                                UpdateSnapResult(ref snapres, pt2, objs[i], objs[j], ObjectSnapType.Intersection);
                            }
                        }
                    }
                }
            }


            //nearest
            if ((!(snapres.Valid && snapres.Position.Distance(snapres.FromPoint) < CoreAPI.SystemVariables.AperturePixels * DirectDrawUtil.WorldScale) && snaptype.HasFlag(ObjectSnapType.Nearest)) ||
                 (!snapres.Valid && snaptype == ObjectSnapType.Intersection))
            {
                // Runs when Nearest is enabled and no snap lies within AperturePixels times
                // WorldScale of the cursor (10 × 0.5 gives 5), or when Intersection alone is
                // enabled and nothing intersects. In the second case the nearest point is tagged
                // PendingIntersection, so clicking there starts a two-step intersection. Nearest
                // candidates still replace a farther snap found earlier.
                foreach (LinkListNode<Entity> he in objs)
                {
                    Point2d temppoint = null;
                    if (he.Data.ResolveSnap(ObjectSnapType.Nearest, pt, last_point, ref temppoint))
                    {
                        if (snaptype == ObjectSnapType.Intersection)
                            UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.PendingIntersection);
                        else
                            UpdateSnapResult(ref snapres, temppoint, he, null, ObjectSnapType.Nearest);
                    }
                }
            }

            //get tangent
            if (!snapres.Valid && HasPendingTangentSnapFlag && snaptype == ObjectSnapType.Tangent)
            {
                // Runs only when nothing else matched, a Tan flag is set and Tangent alone is
                // chosen. Each entity supplies geometry for those flags, and the closest point on
                // it becomes a PendingTangent snap.
                foreach (LinkListNode<Entity> he in objs)
                {
                    Geometry2d geom = he.Data.GetPendingTangentObject(flags, pt);
                    if (GetPendingTangentClosestPoint(geom, pt, out Point2d closest))
                        UpdateSnapResult(ref snapres, closest, he, null, ObjectSnapType.PendingTangent);                    
                }
            }

            //get perpend:
            if (!snapres.Valid && Flags.HasFlag(GetPointFlags.PendingPerpendicular) && snaptype == ObjectSnapType.Perpendicular)
            {
                // The same fallback for perpendicular: it needs PendingPerpendicular and
                // Perpendicular alone, and the closest point on each entity's geometry becomes a
                // PendingPerpendicular snap.
                foreach (LinkListNode<Entity> he in objs)
                {
                    Geometry2d geom = he.Data.GetPendingPerpendObject(pt);
                    if (GetPendingPerpendClosestPoint(geom, pt, out Point2d closest))
                        UpdateSnapResult(ref snapres, closest, he, null, ObjectSnapType.PendingPerpendicular);
                }
            }               
            
            // As a last resort the raw cursor is used, so with Point enabled a search that found
            // nothing still succeeds.
            if (!snapres.Valid && snaptype.HasFlag(ObjectSnapType.Point))
            {
                UpdateSnapResult(ref snapres, snapres.FromPoint, null, null, ObjectSnapType.Point);
                return true;
            }

            return snapres.Valid;
        }

        /// <summary>
        /// Gives the point on the pending tangent geometry closest to the cursor. Point2d geometry
        /// yields a copy of the cursor itself, and null inputs or other types return false.
        /// </summary>
        private bool GetPendingTangentClosestPoint(Geometry2d geom, Point2d worldpt, out Point2d closest)
        {
            closest = null;
            if (geom == null || worldpt == null)
                return false;

            if (geom is Arc2d)
                closest = ((Arc2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Circle2d)
                closest = ((Circle2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Line2d)
                closest = ((Line2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Point2d)
                closest = new Point2d(worldpt);
            else
            if (geom is Ellipse2d)
                closest = ((Ellipse2d)geom).ClosestPoint(worldpt);
            else
                return false;

            return true;
        }

        /// <summary>
        /// Works like the tangent version but has no Point2d case, so point geometry gives no
        /// perpendicular snap.
        /// </summary>
        private bool GetPendingPerpendClosestPoint(Geometry2d geom, Point2d worldpt, out Point2d closest)
        {
            closest = null;
            if (geom == null || worldpt == null)
                return false;

            if (geom is Arc2d)
                closest = ((Arc2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Circle2d)
                closest = ((Circle2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Line2d)
                closest = ((Line2d)geom).ClosestPoint(worldpt);
            else
            if (geom is Ellipse2d)
                closest = ((Ellipse2d)geom).ClosestPoint(worldpt);
            else
                return false;

            return true;
        }

        /// <summary>
        /// Returns shape, center, radius
        /// </summary>
        public Genamo.Geometry2d PendingTangentGeometry
        {
            // Meant to be read after a click: it uses the snapped entity and the selected point.
            // Circles, ellipses and points are returned unchanged, an arc becomes the full circle
            // with its center and radius, and any other result, such as a line, gives null.
            get
            {
                if (SnappedObject == null)
                    return null;

                Geometry2d geom = SnappedObject.GetPendingTangentObject(flags, SelectedPoint); ;
                if (geom == null)
                    return null;

                if (geom is Circle2d || geom is Ellipse2d || geom is Point2d)
                    return geom;

                if (geom is Arc2d)
                {
                    Arc2d a = geom as Arc2d;
                    Point2d pt = a.Center;
                    return new Circle2d(pt.x, pt.Y, a.Radius);
                }

                return null;
            }
        }


        /// <summary>
        /// Each snap pick replaces snaptype with that single kind and sets SnapMode.On, so it
        /// applies even with running snaps off. It lasts until a point is accepted or a pending
        /// snap fails. SnapOff leaves only Point, so a click gives the raw cursor.
        /// </summary>
        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == Info.GetSnapOff())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Point;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }                        

            if (opt.ID == Info.GetEndPoint())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.EndPoint;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetMidPoint())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.MidPoint;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetCenter())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Center;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetIntersection())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Intersection;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetNearestPoint())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Nearest;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetPerpend())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Perpendicular;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetQuadrant())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Quadrant;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetTangent())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Tangent;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetGrip())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Grip;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == Info.GetCentroid())
            {
                autosnapon = SnapMode.On;
                snaptype = ObjectSnapType.Centroid;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            // SnapFrom, PointFilter and ObjectAnchor run helper actions without accepting a point,
            // so this prompt keeps waiting afterwards.
            if (opt.ID == Info.GetSnapFrom())
            {
                SnapFrom();
                return;
            }

            if (opt.ID == Info.GetPointFilter())
            {
                PointFilter();
                return;
            }

            if (opt.ID == Info.GetObjectAnchor())
            {
                ObjectAnchor();
                return;
            }

            // Only options passed to the constructor end the prompt here; SelectedOption records
            // which one. Unknown options go to the base class.
            if (extraoptions != null && extraoptions.Contains(opt))
            {
                this.SelectedOption = opt;
                this.InputResult = InputResult.OK;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            base.OnCmdOption(opt);
        }

        /// <summary>
        /// Toggles object anchoring: when angles exist they are cleared. Otherwise it collects the
        /// tangent directions at basepoint of the entities under the pick box and adds each one
        /// turned by 0, 90, 180 and 270 degrees; a tangent at 30 degrees gives 30, 120, 210 and 300
        /// before normalizing. With no base point nothing changes, and with no entity the angles
        /// stay null.
        /// </summary>
        private void ObjectAnchor()
        {
            if (AnchorAngles != null)
            {
                AnchorAngles = null;
            }
            else
            {
                
                if (basepoint == null)
                    return;

                List<LinkListNode<Entity>> ents = DirectDrawUtil.GetEntsUnderPickBox(CoreAPI.CurrentDrawing, basepoint);
                if (ents.Count > 0)
                {
                    AnchorAngles = new List<double>();
                    List<double> tan = new List<double>();

                    foreach (LinkListNode<Entity> l in ents)
                    {
                        tan.AddRange(l.Data.GetTangentAtPoint(basepoint));
                    }

                    for (int i = 0; i < tan.Count; i++)
                    {
                        AnchorAngles.Add(Calc.NormalizeAngle(tan[i]));
                        AnchorAngles.Add(Calc.NormalizeAngle(tan[i] + Math.PI / 2));
                        AnchorAngles.Add(Calc.NormalizeAngle(tan[i] + Math.PI));
                        AnchorAngles.Add(Calc.NormalizeAngle(tan[i] + Math.PI * 1.5));
                    }

                    // The angles are sorted before Calc.Unique with a 0.0001 tolerance, so nearly
                    // equal angles from several entities end up next to each other.
                    AnchorAngles.Sort();
                    AnchorAngles = Calc.Unique(AnchorAngles, 0.0001);

                    if (AnchorAngles.Count <= 0)
                        AnchorAngles = null;
                }
            }

            // The overlay is refreshed in every case, so guides appear or vanish at once.
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
        }

        /// <summary>
        /// Fills the option menu in this order: the snap overrides, a null entry, the point filter,
        /// snap-from and tracking, then another null entry and the extra options when there are
        /// any. The IDs used here must match the ones OnCmdOption checks.
        /// </summary>
        public override void GetCmdOptions(List<CmdOption> res)
        {
            res.Add(new CmdOption(Info.GetEndPoint(), LTF.Endpoint, Glyphs.snap_endpoint, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.EndPoint)));
            res.Add(new CmdOption(Info.GetMidPoint(), LTF.Midpoint, Glyphs.snap_midpoint, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.MidPoint)));
            res.Add(new CmdOption(Info.GetCenter(), LTF.Center, Glyphs.snap_center, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CenterPoint)));
            res.Add(new CmdOption(Info.GetIntersection(), LTF.Intersection, Glyphs.snap_intersection, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.IntersectionPoint)));
            res.Add(new CmdOption(Info.GetNearestPoint(), LTF.Nearest, Glyphs.snap_nearest, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.NearestPoint)));
            res.Add(new CmdOption(Info.GetPerpend(), LTF.Perpendicular, Glyphs.snap_perpendicular, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.PerpendicularPoint)));
            res.Add(new CmdOption(Info.GetQuadrant(), LTF.Quadrant, Glyphs.snap_quadrant, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.QuadrantPoint)));
            res.Add(new CmdOption(Info.GetTangent(), LTF.Tangent, Glyphs.snap_tangent, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.TangentPoint)));
            res.Add(new CmdOption(Info.GetGrip(), LTF.Grip, Glyphs.snap_grip, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.Grip)));
            res.Add(new CmdOption(Info.GetCentroid(), LTF.Centroid, Glyphs.snap_centroid, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.Centroid)));
            res.Add(new CmdOption(Info.GetSnapOff(), LTF.SnapOff, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.SnapOff)));
            res.Add(null);
            res.Add(new CmdOption(Info.GetPointFilter(), LTF.PointFilter, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.PointFilter)));
            res.Add(new CmdOption(Info.GetSnapFrom(), LTF.SnapFrom, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.SnapFrom)));
            res.Add(new CmdOption(Info.GetObjectAnchor(), LTF.Tracking, null, CommandOptionFlag.RightMenu, new ShortCutEx(Info.GetTracking())));

            if (extraoptions != null && extraoptions.Count > 0)
            {
                res.Add(null);
                foreach (CmdOption opt in extraoptions)
                    res.Add(opt);
            }
        }

        /// <summary>
        /// Runs a nested prompt with no base point and SetLastPoint, so the point picked there
        /// becomes the drawing's last point, which later ResolveSnap calls here receive. This
        /// prompt's own result is not set.
        /// </summary>
        private void SnapFrom()
        {
            CoreAPI.Echo(CoreAPI.NotifyString(LTF.SnapFrom));

            InputPoint cmd = new InputPoint(null, GetPointFlags.SetLastPoint);
            if (cmd.Activate() == InputResult.OK)
            {                
                CoreAPI.Echo(CoreAPI.NotifyString(Format.PointToString(CoreAPI.CurrentDrawing, cmd.SelectedPoint)));
                return;
            }

            CoreAPI.Echo(CoreAPI.NotifyString(LTF.Cancel));
        }

        /// <summary>
        /// Builds a point from two nested picks on one helper instance: X from the first, Y from
        /// the second. Cancelling either pick returns without accepting anything. The result also
        /// becomes the drawing's last point and is accepted through OnMouseDown with no snap or
        /// anchor.
        /// </summary>
        private void PointFilter()
        {
            CoreAPI.Echo(CoreAPI.NotifyString(LTF.PointFilter));

            InputPoint cmd = new InputPoint(null, GetPointFlags.None);
            
            CoreAPI.Echo(Info.GetPointFilterX());
            double x, y;
            if (cmd.Activate() == InputResult.OK)
            {
                x = cmd.SelectedPoint.X;
                CoreAPI.Echo(Format.DistToString(CoreAPI.CurrentDrawing, x, true));
            }
            else
                return;

            CoreAPI.Echo(Info.GetPointFilterY());
            if (cmd.Activate() == InputResult.OK)
            {
                y = cmd.SelectedPoint.Y;
                CoreAPI.Echo(Format.DistToString(CoreAPI.CurrentDrawing, y, true));
            }
            else
                return;

            CoreAPI.Echo(Info.GetPointFilterZ());

            CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(x, y);
            OnMouseDown(new Point2d(x, y));            
        }

        /// <summary>
        /// Draws the marker for a snap kind at its screen position in yellow, width 2 and solid
        /// style, then restores the painter's color, width and style. Plain Point snaps draw
        /// nothing.
        /// </summary>
        public static void DrawSnapMark(Painter p, ObjectSnapType type, Point2d pt)
        {
            if (type == ObjectSnapType.Point)
                return;

            Point2i scrpt = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, pt);
            int sz = 8;
            int oldc = p.Color;
            double oldlw = p.LineWidth;
            p.Color = 0xFFFF00;
            p.LineWidth = 2;
            LineStyle oldls = p.LineStyle;
            p.LineStyle = LineStyle.Solid;

            switch (type)
            {
                case ObjectSnapType.Grip:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.SquareCorners, sz);
                    break;
                case ObjectSnapType.EndPoint:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.LShapedCorners, sz);
                    break;
                case ObjectSnapType.MidPoint:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.TriangleMidpoint, sz);
                    break;
                case ObjectSnapType.Center:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.NSEWMidpoints, sz);
                    break;
                case ObjectSnapType.Quadrant:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.DiamondMidpoint, sz);
                    break;
                case ObjectSnapType.Intersection:
                case ObjectSnapType.PendingIntersection:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.Diagonals, sz);
                    break;
                case ObjectSnapType.Tangent:
                case ObjectSnapType.PendingTangent:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.CircleCorners, sz);
                    break;
                case ObjectSnapType.Nearest:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.CrossCenter, sz);
                    break;
                case ObjectSnapType.Centroid:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.SquareMidpoints, sz);
                    break;
                case ObjectSnapType.Perpendicular:
                case ObjectSnapType.PendingPerpendicular:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.HalfCircleWithCorner, sz);
                    break;
                default: //ObjectSnapType.Point:
                    p.DrawMark(scrpt.X, scrpt.Y, MarkType.Cross, sz);
                    break;
            }

            // Pending snaps also get a warning mark to the right: with sz 8 it is drawn 16 + 2.64
            // = 18.64 pixels right of the snap point.
            if (type == ObjectSnapType.PendingIntersection || type == ObjectSnapType.PendingTangent || type == ObjectSnapType.PendingPerpendicular)
                p.DrawMark(scrpt.X + sz * 2 + (sz * 0.33), scrpt.Y, MarkType.WarningMark, sz);

            p.Color = oldc;
            p.LineWidth = oldlw;
            p.LineStyle = oldls;
        }


        /// <summary>
        /// Stores a copy, so the drawing's last point is not the caller's object. Does nothing for
        /// a null point or when there is no current drawing.
        /// </summary>
        private void SetGlobalLastPoint(Point2d pt)
        {
            if (pt == null)
                return;

            Drawing drw = CoreAPI.CurrentDrawing;
            if (drw == null)
                return;

            drw.Variables.LastPoint = new Point2d(pt);
        }

        /// <summary>
        /// Handles a click with the same search the marker uses. A PendingIntersection result
        /// stores the click and waits for a second one. Any other success records the point, entity
        /// and snap type, may update the last point, clears one-shot snap settings and accepts the
        /// point. A failure in pending mode reports an invalid value and restores the default mode;
        /// any other failure ignores the click.
        /// </summary>
        public override void TriggerMouseDown(Point2d pos)
        {
            SnapResult res = new SnapResult(pos);
            if (SolveSnapPoint(ref res))
            {                
                // Object snap results are not moved onto anchor lines; only a raw cursor point is
                // constrained.
                if (res.SnapType == ObjectSnapType.Point)
                    ComputeAnchorPoint(ref res.Position, basepoint);

                if (res.SnapType == ObjectSnapType.PendingIntersection)
                {
                    pendingsnap = res;
                    snaptype = ObjectSnapType.PendingIntersection;
                    CoreAPI.EchoLine(LTF.Intersection + Info.ClickSecondObject());
                    CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
                    return;
                }
                else
                if (res.SnapType == ObjectSnapType.PendingIntersection || res.SnapType == ObjectSnapType.PendingTangent)
                {
                    snaptype = res.SnapType;
                }

                // These values back SelectedPoint, SnappedObject, SnappedType and
                // PendingTangentGeometry for the caller.
                selectedpoint = res.Position;
                snappedobject = res.Entity != null ? res.Entity.Data : null;
                snappedtype = res.SnapType;

                if (Flags.HasFlag(GetPointFlags.SetLastPoint))
                    SetGlobalLastPoint(selectedpoint);
                
                ResetSnapMode();

                OnMouseDown(selectedpoint);
            }
            else
            if (snaptype == ObjectSnapType.PendingIntersection || snaptype == ObjectSnapType.PendingTangent)
            {
                CoreAPI.EchoLine(LTF.InvalidValue);                
                pendingsnap = null;
                autosnapon = SnapMode.BySystem;
                snaptype = CoreAPI.SystemVariables.DefaultSnapMode | ObjectSnapType.Point;
            }
        }

        /// <summary>
        /// Every accepted point, whether clicked, typed or filtered, passes through here and
        /// becomes SelectedPoint before the base class handles it.
        /// </summary>
        protected override void OnMouseDown(Point2d pos)
        {
            selectedpoint = pos;
            base.OnMouseDown(pos);
        }

        /// <summary>
        /// Formats the distance and angle from basept to the anchored cursor, so the running text
        /// matches the end of the rubber-band line.
        /// </summary>
        protected string CalcRunningTextAngleDist(Point2d basept, Point2d cursorpos)
        {
            Point2d pt = new Point2d(cursorpos);
            ComputeAnchorPoint(ref pt, basept);

            double dist = basept.Distance(pt);
            double ang = basept.Angle(pt);

            Drawing d = CoreAPI.CurrentDrawing;

            return Format.DistToString(d, dist, true, true) + Info.RunningSnapDist2Ang() + Format.AngleToString(d, ang, true, true);
        }   
        
        /// <summary>
        /// Origin of the rubber-band line, anchoring and object anchor angles; when it is null, all
        /// three do nothing.
        /// </summary>
        public Point2d BasePoint
        { 
            get
            {
                return basepoint;
            }
            set
            {
                basepoint = value;
            }
        }
    }
}
