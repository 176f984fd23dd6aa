/*
 * Lets a command read one point from the drawing area, by a mouse pick, a typed entry, a two-pick
 * coordinate filter or a snap-from base. A pick goes from TriggerMouseDown through
 * ComputeSnapPoint (object snap) and then ComputeAnchorPoint (angle anchoring), and reaches
 * OnMouseDown, which stores SelectedPoint, writes the drawing's global last point and ends the
 * input with OK. The live preview and running text use the same anchoring against LastPoint, so
 * what is shown matches what a pick gives. A snap mode chosen from the options lasts for one pick
 * and then reverts to the system default.
 */
using DALVEREX.Genamo;
using System;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{

	/// <summary>
	/// command responsible for handling reading a single point
	/// from a visible drawing area. The SelectedPoint property can hold the
	/// picked point after a successful run.
	/// </summary>
	[Obsolete("Remove this class when not used anymore. Its replaced by the new InputPoint class")]
	public class InputPointOld : EventSink
    {
        /// <summary>
        /// Holds a copy of the picked position, set only in OnMouseDown; it stays null until a pick
        /// succeeds.
        /// </summary>
        private Point2d selectedpoint;
        /// <summary>
        /// Filled only by the numeric entry dialog and cleared on each activation, so a mouse pick
        /// leaves it null.
        /// </summary>
        private Vector2d relativepoint; // Used when the point is defined by distance and angle (px py + dd<aa)
        /// <summary>
        /// Base for anchoring, snapping and running text; the constructors always copy it so the
        /// caller's point is never aliased.
        /// </summary>
        private Point2d lastpoint = null;
        private double lastangle = 0;
        /// <summary>
        /// When true, every pick and every LastPoint assignment also overwrites the current
        /// drawing's last point.
        /// </summary>
        public bool SetLastPoint = true;
        /// <summary>
        /// Flag set: the Point bit means plain picks, any other bit asks ObjectSnap for that kind
        /// of object point.
        /// </summary>
        public ObjectSnapType SnapMode = ObjectSnapType.Point;
        /// <summary>
        /// Result of the most recent TriggerMouseDown; None there means the click was rejected.
        /// </summary>
        public ObjectSnapType SnappedType;
        public Entity SnappedObject;
        public bool ObeyAnchor = true;
        private bool nulltangent;
        /// <summary>
        /// This field and the next only decide whether GetCmdOptions offers the point filter and
        /// snap-from entries.
        /// </summary>
        private bool EnablePointFilter = true;
        private bool EnableSnapFrom = true;

        /// <summary>
        /// Constructor for InputPoint. Takes into account last point's and anchors.
        /// </summary>
        /// <param name="lastpoint">current last point</param>
        /// <param name="lastangle">current last angle</param>
        public InputPointOld(Point2d lastpoint, double lastangle)
        {
            // Starts from the system default; ComputeSnapPoint also returns SnapMode to this value
            // after each pick.
            this.SnapMode = CoreAPI.SystemVariables.DefaultSnapMode;
            this.relativepoint = null;
            if (lastpoint != null)
            {
                this.lastpoint = new Point2d(lastpoint);
            }
            else
            {
                // This branch assigns through the LastPoint property, so the drawing's last point
                // is also written back to itself (or to the origin) when SetLastPoint is true.
                if (CoreAPI.CurrentDrawing != null)
                    this.LastPoint = new Point2d(CoreAPI.CurrentDrawing.Variables.LastPoint);
                else
                    this.LastPoint = Point2d.Origo;
            }
            this.lastangle = lastangle;
        }

        /// <summary>
        /// Constructor for InputPoint where last angle is set to 0. Takes into account last point and anchors. 
        /// </summary>
        /// <param name="lastpoint">current last point</param>
        public InputPointOld(Point2d lastpoint)
        {
            this.SnapMode = CoreAPI.SystemVariables.DefaultSnapMode;
            this.relativepoint = null;
            if (lastpoint != null)
            {
                this.lastpoint = new Point2d(lastpoint);
            }
            else
            {
                if (CoreAPI.CurrentDrawing != null)
                    this.LastPoint = new Point2d(CoreAPI.CurrentDrawing.Variables.LastPoint);
                else
                    this.LastPoint = Point2d.Origo;
            }
            this.lastangle = 0;
        }

        /// <summary>
        /// Sets the globals last point to the passed in point if SetLastPoint is enabled and point is not null.
        /// </summary>
        /// <param name="pt">global last point</param>
        private void SetGlobalLastPoint(Point2d pt)
        {
            // A null point never clears the global last point, and with no open drawing nothing is
            // stored.
            if (SetLastPoint && pt != null)
            {
                Drawing dr = CoreAPI.CurrentDrawing;
                if (dr != null)
                    dr.Variables.LastPoint = new Point2d(pt); //pt set global last point
            }
        }

        public bool NullTangent
        {
            get { return this.nulltangent; }
            set { this.nulltangent = value; }
        }

        protected override void OnMouseDown(Point2d pos)
        {
            // Copied so that later changes to the caller's point object do not change
            // SelectedPoint.
            this.selectedpoint = new Point2d(pos);
            SetGlobalLastPoint(pos); //set global last point
            // Setting InputResult ends the input; this line is reached for mouse picks, numeric
            // entry and the point filter alike.
            this.InputResult = InputResult.OK;
        }

        /// <summary>
        /// Builds the distance and angle text from basept to the cursor after anchoring, so the
        /// reported values equal what a pick would produce.
        /// </summary>
        protected string CalcRunningTextAngleDist(Point2d basept, Point2d cursorpos)
        {
            Point2d pos = new Point2d(cursorpos);
            ComputeAnchorPoint(ref pos, basept);
            double dist = basept.Distance(pos);
            double ang = basept.Angle(pos);
            Drawing dr = CoreAPI.CurrentDrawing;
            return DALVEREX.DORROTRA.Format.DistToString(dr, dist, true, true) +
                /*lt*/ad.ajm.xjj() + Format.AngleToString(dr, ang, true, true);
        }

        public override void OnActivate(bool active)
        {
            if (active)
            {
                // Cleared so a relative value from an earlier activation cannot be read after a
                // plain mouse pick.
                this.relativepoint = null;
            }
            base.OnActivate(active);
        }

        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            bool snapobj = this.SnapsToPoints;
            bool snappt = this.SnapsToObjects;
            this.DrawHairCross(s, true, false);
        }

        /// <summary>
        /// Shows the cursor coordinates after anchoring against LastPoint; with no drawing it
        /// returns a fixed string.
        /// </summary>
        public override string GetRunningText(Point2d cursorpos)
        {
            Drawing dr = CoreAPI.CurrentDrawing;
            if (dr == null) return /*lt*/ad.ajm.dkb();
            this.ComputeAnchorPoint(ref cursorpos, this.LastPoint);
            return DALVEREX.DORROTRA.Format.PointToString(dr, cursorpos, true);
        }

        public Point2d SelectedPoint
        {
            get { return this.selectedpoint; }
        }

        public Vector2d RelativePoint
        {
            get { return this.relativepoint; }
        }

        private bool IsNumericKey(char c)
        {
            // The key counts as numeric if it is one of the characters in this string.
            string s = /*lt*/ad.ajm.xit();
            return s.IndexOf(c) >= 0;
        }

        protected virtual void ShowNumericEntryWin(char ch)
        {
            Point2d pos;
            Vector2d relpos;

            // The dialog returns an absolute point and, for relative entry, the offset; the offset
            // is stored before OnMouseDown so it is already set when the input completes.
            if (EnterPointForm.EnterPoint(this, ch, this.LastAngle, out pos, out relpos))
            {
                this.relativepoint = relpos;
                this.OnMouseDown(pos);
            }
        }



        public override void OnKeyDown(KeyEventArgs ke)
        {

            // Escape cancels and the default key returns Default; both repaint the overlay to
            // remove the preview, and every other key goes to the base class.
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

        public override void OnKeyPress(char c)
        {
            // Characters outside the numeric set are ignored here, so typing a digit opens the
            // entry dialog instead of being passed on.
            if (this.IsNumericKey(c))
            {
                this.ShowNumericEntryWin(c);
            }
        }


        /// <summary>
        /// Runs a nested InputPointOld modally to pick a new base point; on OK that point becomes
        /// the drawing's last point, and this input keeps waiting for its own pick.
        /// </summary>
        private void SnapFrom()
        {
            /*lt*/
            CoreAPI.Echo(CoreAPI.NotifyString(LTF.SnapFrom));
            InputPointOld ip = new InputPointOld(LastPoint, LastAngle);
            if (ip.Activate() == InputResult.OK)
            {
                /*lt*/
                CoreAPI.Echo(CoreAPI.NotifyString(Format.PointToString(CoreAPI.CurrentDrawing, ip.SelectedPoint, false)));
                CoreAPI.CurrentDrawing.Variables.LastPoint = ip.SelectedPoint;
            }
            else
                /*lt*/
                CoreAPI.Echo(CoreAPI.NotifyString(LTF.Cancel));
        }

        /// <summary>
        /// Builds a point from two picks: X is taken from the first, Y from the second. For
        /// example, picks at (3,7) and then (5,2) give (3,2). Cancelling either pick leaves without
        /// setting a point.
        /// </summary>
        private void PointFilter()
        {
            /*lt*/
            CoreAPI.Echo(CoreAPI.NotifyString(LTF.PointFilter));
            InputPointOld ip = new InputPointOld(this.LastPoint, this.LastAngle);
            // Without this the picks would be bent onto anchor lines, changing the X and Y
            // coordinates being read.
            ip.ObeyAnchor = false; // Dont want to obey anchor when making point filter
            /*lt*/
            CoreAPI.Echo(ad.ajm.xjh());
            double sel;
            if (ip.Activate() == InputResult.OK)
            {
                sel = ip.SelectedPoint.X;
                CoreAPI.Echo(DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, sel, true, false));
            }
            else
                return;
            /*lt*/
            CoreAPI.Echo(ad.ajm.jqb());
            double sel2;
            // The same nested input is activated a second time, keeping its settings and last
            // point.
            if (ip.Activate() == InputResult.OK)
            {
                sel2 = ip.SelectedPoint.Y;
                CoreAPI.Echo(DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, sel2, true, false));
            }
            else
                return;
            /*lt*/
            CoreAPI.Echo(ad.ajm.xji());
            // Ends this input as if (sel, sel2) had been clicked, so SelectedPoint and the global
            // last point are both set.
            this.OnMouseDown(new Point2d(sel, sel2));
        }


        /// <summary>
        /// Each snap option sets SnapMode for the next pick only and repaints the overlay;
        /// snap-from and point filter run nested picks. IDs not matched here go to the base class.
        /// </summary>
        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == ad.ajm.xiu()) //point
            {
                this.SnapMode = ObjectSnapType.Point;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.xiv()) //endpoint
            {
                this.SnapMode = ObjectSnapType.EndPoint;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }


            if (opt.ID == ad.ajm.xiw()) //midpoint
            {
                this.SnapMode = ObjectSnapType.MidPoint;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.nvh()) //center
            {
                this.SnapMode = ObjectSnapType.Center;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.xix()) //intersection
            {
                this.SnapMode = ObjectSnapType.Intersection;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }


            if (opt.ID == ad.ajm.xiy()) //nearest
            {
                this.SnapMode = ObjectSnapType.Nearest;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }


            if (opt.ID == ad.ajm.xiz()) //perpendicular
            {
                this.SnapMode = ObjectSnapType.Perpendicular;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }


            if (opt.ID == ad.ajm.xja()) //quadrant
            {
                this.SnapMode = ObjectSnapType.Quadrant;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }


            if (opt.ID == ad.ajm.xjb()) //tangent
            {
                this.SnapMode = ObjectSnapType.Tangent;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.xjc()) //grip
            {
                this.SnapMode = ObjectSnapType.Grip;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.xjd()) //centroid
            {
                this.SnapMode = ObjectSnapType.Centroid;
                CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
                return;
            }

            if (opt.ID == ad.ajm.xje())//snapfrom
            {
                this.SnapFrom();
                return;
            }

            if (opt.ID == ad.ajm.xjf()) // Point filter
            {
                PointFilter();
                return;
            }

            // Check super class..
            base.OnCmdOption(opt);

        }

        public override void GetCmdOptions(System.Collections.Generic.List<CmdOption> res)
        {

            res.Add(new CmdOption(ad.ajm.xiv(), LTF.Endpoint, Glyphs.snap_endpoint, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.EndPoint)));
            res.Add(new CmdOption(ad.ajm.xiw(), LTF.Midpoint, Glyphs.snap_midpoint, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.MidPoint)));
            res.Add(new CmdOption(ad.ajm.nvh(), LTF.Center, Glyphs.snap_center, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.CenterPoint)));
            res.Add(new CmdOption(ad.ajm.xix(), LTF.Intersection, Glyphs.snap_intersection, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.IntersectionPoint)));
            res.Add(new CmdOption(ad.ajm.xiy(), LTF.Nearest, Glyphs.snap_nearest, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.NearestPoint)));
            res.Add(new CmdOption(ad.ajm.xiz(), LTF.Perpendicular, Glyphs.snap_perpendicular, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.PerpendicularPoint)));
            res.Add(new CmdOption(ad.ajm.xja(), LTF.Quadrant, Glyphs.snap_quadrant, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.QuadrantPoint)));
            res.Add(new CmdOption(ad.ajm.xjb(), LTF.Tangent, Glyphs.snap_tangent, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.TangentPoint)));
            res.Add(new CmdOption(ad.ajm.xjc(), LTF.Grip, Glyphs.snap_grip, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.Grip)));
            res.Add(new CmdOption(ad.ajm.xjd(), LTF.Centroid, Glyphs.snap_centroid, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.Centroid)));

            // Snap-off is offered only while a snap other than plain Point is active and a last
            // point exists.
            if (this.LastPoint != null)
            {
                if (SnapMode != ObjectSnapType.Point)
                    res.Add(new CmdOption(ad.ajm.xiu(), LTF.SnapOff, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.SnapOff)));
            }

            // Separator
            if (EnableSnapFrom || EnablePointFilter)
                res.Add(null);

            if (EnablePointFilter)
                res.Add(new CmdOption(ad.ajm.xjf(), LTF.PointFilter, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.PointFilter)));

            if (EnableSnapFrom)
                res.Add(new CmdOption(ad.ajm.xje(), LTF.SnapFrom, null, CommandOptionFlag.RightMenu, new ShortCutEx(ShortKeys.SnapFrom)));
        }

        /// <summary>
        /// Bends pt onto the nearest line from lastpoint at a whole multiple of the anchor step
        /// angle. For example, with a step of 0.785 (pi/4) and a cursor angle of 0.9, 0.9/0.785 is
        /// about 1.15 and rounds to 1, so pt is projected onto the line at 0.785. It returns false
        /// and leaves pt unchanged when anchoring is disabled on this input or in the system, or
        /// when lastpoint is null.
        /// </summary>
        public virtual bool ComputeAnchorPoint(ref Point2d pt, Point2d lastpoint)
        {
            if (!this.ObeyAnchor)
            {
                return false;
            }
            if (lastpoint == null || !CoreAPI.SystemVariables.AnchorOn)
                return false;

            double ang = lastpoint.Angle(pt) / CoreAPI.SystemVariables.AnchorStepAngle;
            // Math.Round with no mode rounds halfway values to the even step.
            double anglestep = Math.Round(ang, 0);
            double snapang = CoreAPI.SystemVariables.AnchorStepAngle * anglestep;
            // The length 100 only fixes the direction, because the projection below uses the
            // infinite line.
            Line2d anchorline = new Line2d(lastpoint, lastpoint.Polar(snapang, 100));
            pt = anchorline.ClosestPointInfinite(pt);

            return true;
        }

		protected bool SnapsToPoints
		{
			get
			{
				// Bitwise test, so this is true whenever the Point bit is set, even if other snap
				// bits are set too.
				return ((this.SnapMode & ObjectSnapType.Point) != 0);
			}
		}

		/// <summary>
		/// None never snaps; a mode without the Point bit always snaps to objects; a mode that
		/// mixes Point with other bits snaps to objects only while running object snap is on.
		/// </summary>
		protected bool SnapsToObjects
		{
			get
			{
				if (this.SnapMode == ObjectSnapType.None)
					return false;

				if (!SnapsToPoints)
					return true;

				return (((this.SnapMode & ~ObjectSnapType.Point) != 0) && CoreAPI.SystemVariables.RunningObjectSnap);
			}
		}

		private string SnapTypeToString(ObjectSnapType st)
		{
			switch (st)
			{
				case ObjectSnapType.Center: return /*lt*/LTF.Center;
				case ObjectSnapType.EndPoint: return /*lt*/LTF.Endpoint;
				case ObjectSnapType.Intersection: return /*lt*/LTF.Intersection;
				case ObjectSnapType.MidPoint: return/*lt*/ LTF.Midpoint;
				case ObjectSnapType.Nearest: return /*lt*/LTF.Nearest;
				case ObjectSnapType.Perpendicular: return /*lt*/LTF.Perpendicular;
				case ObjectSnapType.Quadrant: return /*lt*/LTF.Quadrant;
                case ObjectSnapType.Tangent: return/*lt*/LTF.Tangent;
                case ObjectSnapType.Grip: return LTF.Grip;
                case ObjectSnapType.Centroid: return LTF.Centroid;
                default: return ad.ajm.xjk();
			}
		}

        /// <summary>
        /// Returns false and leaves pt unchanged only when ObjectSnap finds nothing. When object
        /// snapping is off, stype becomes Point and pt is kept as it is, which also returns true. A
        /// found snap replaces pt with a copy and echoes the snap type by name.
        /// </summary>
        protected bool ComputeSnapPoint(ref Point2d pt, Point2d lastpoint, bool restoresnapmode, ref ObjectSnapType stype, ref LinkListNode<Entity> snappedent)
		{
			Point2d snpt = pt;

			ObjectSnap snap = new ObjectSnap(CoreAPI.CurrentDrawing, lastpoint);
			// Passes the tangent setting of this input on to the snap search.
			snap.NullTangent = this.nulltangent;
			bool retval = true;
			if (this.SnapsToObjects)
			{
				stype = snap.Snap(this.SnapMode, ref snpt, out snappedent);
			}
			else
			{
				stype = ObjectSnapType.Point;
				retval = false;
			}

			if (stype != ObjectSnapType.None)
			{
				if (stype != ObjectSnapType.Point)
				{
					CoreAPI.Echo(CoreAPI.NotifyString(SnapTypeToString(stype)));
				}

				pt = new Point2d(snpt);
				retval = true;
			}
			else
				retval = false;

			// With restoresnapmode, a one-shot snap chosen from the options is reset to the
			// default after a single pick.
			if (restoresnapmode && this.SnapMode != CoreAPI.SystemVariables.DefaultSnapMode)
			{
				this.SnapMode = CoreAPI.SystemVariables.DefaultSnapMode;
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			}
			return retval;
		}

        /// <summary>
        /// Anchors the tracking point before the base draws it, so the preview follows the same
        /// anchoring as a real pick.
        /// </summary>
        public override void TriggerTempGraphics(XORDrawer s)
		{
            Point2d pp = s.TrackingPoint;
			ComputeAnchorPoint(ref pp, this.lastpoint);
			s.TrackingPoint = pp;
			base.TriggerTempGraphics(s);

		}

		/// <summary>
		/// The click is dropped when no snap matches, so the base is not called. Anchoring is
		/// applied only to plain Point results, so snapped object points are never moved.
		/// </summary>
		public override void TriggerMouseDown(Point2d pt)
		{
            this.SnappedType = ObjectSnapType.None;
            this.SnappedObject = null;

            LinkListNode<Entity> snappedent = null;
            // A ref to a public field: SnappedType is written directly by ComputeSnapPoint.
            ComputeSnapPoint(ref pt, lastpoint, true, ref this.SnappedType, ref snappedent);
            if (snappedent != null) SnappedObject = snappedent.Data;

			if (this.SnappedType == ObjectSnapType.None)
				return;

			if (this.SnappedType == ObjectSnapType.Point)
				ComputeAnchorPoint(ref pt, lastpoint);

			base.TriggerMouseDown(pt);

		}


        public Point2d LastPoint
        {
            get { return this.lastpoint; }
            // Setting this also updates the drawing's global last point, subject to SetLastPoint.
            set
            {
                this.lastpoint = value;
                SetGlobalLastPoint(value); //set global last point
            }
        }

        public double LastAngle
        {
            get { return this.lastangle; }
            set { this.lastangle = value; }
        }

    }
}
