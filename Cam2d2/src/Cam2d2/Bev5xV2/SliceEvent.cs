/*
 * Slices a triangle set with a movable plane and turns the slice into curves. SliceEvent starts on
 * the XY plane and shows a translucent red quad sized to the model extents. Moving the mouse
 * slides the plane along its normal and redraws the quad, and the overlay draws each triangle's
 * cut in red on every redraw. A click, a point pick or a typed offset fixes the plane and runs
 * ComputeSection, which joins the cut segments into regions, adds them as red curves and ends the
 * event. CommandSpline gathers picked points into a degree-3 curve with a live preview until the
 * pick returns null.
 */
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using System.Drawing;
using ad;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Linq;
using DrawSceneParams = devDept.Eyeshot.DrawSceneParams;
using Entity = devDept.Eyeshot.Entities.Entity;


namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Both drawing and sectioning move the triangles into a frame where the plane is horizontal,
    /// cut at a fixed Z there, and map the results back.
    /// </summary>
    internal class SliceEvent : Event3d5x
    {
        /// <summary>
        /// Captured in Startup; CreateQuad reads it, so it must be set before any quad is built.
        /// </summary>
        Extents3d ModelExtents;
        /// <summary>
        /// Base plane for typed offsets and the distance shown in SetInfo; only the constructor and
        /// the plane option set it, so mouse moves never shift it.
        /// </summary>
        Plane OrigPlane;
        /// <summary>
        /// Current cutting plane; each mouse move, point pick or offset replaces it with a new
        /// Plane that has the same normal.
        /// </summary>
        public Plane plane = Plane.XY;
        public List<ICurve> SectionCurves = new List<ICurve>();
        public List<Region2d> regs = new List<Region2d>();
        /// <summary>
        /// Preview quad in the viewport entities; it is removed and rebuilt whenever the plane
        /// changes.
        /// </summary>
        Quad pquad;
        /// <summary>
        /// Triangles that are cut; the overlay and ComputeSection both read this list, and neither
        /// changes it.
        /// </summary>
        List<Triangle3d> tris;
        public SliceEvent(string Caption, List<Triangle3d> tris) : base(Caption)
        {
            // Options matched by id in OptionSelected: one id for picking a point (P) and one for
            // picking a plane (S).
            AddOption(new EventOption(ajm.kku(), LTF.Point, new ShortKey(Keys.P), true, true, false, null, true));
            AddOption(new EventOption(ajm.jom(), LTF.Plane, new ShortKey(Keys.S), true, true, false, null, true));
            // Each option below has the same id, so each opens the distance dialog titled with its
            // own caption. The digit keys, the minus key and the period key all start it.
            AddOption(new EventOption(ajm.vzp(), ajm.dmw(), new ShortKey(Keys.D0), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.dmx(), new ShortKey(Keys.D1), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmp(), new ShortKey(Keys.D2), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fla(), new ShortKey(Keys.D3), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmq(), new ShortKey(Keys.D4), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmr(), new ShortKey(Keys.D5), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fms(), new ShortKey(Keys.D6), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmu(), new ShortKey(Keys.D7), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmv(), new ShortKey(Keys.D8), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmw(), new ShortKey(Keys.D9), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fis(), new ShortKey(Keys.OemMinus), false, false, false, null, true));
            // The numeric keypad keys are bound to the same captions as the digit row keys above.
            AddOption(new EventOption(ajm.vzp(), ajm.dmw(), new ShortKey(Keys.NumPad0), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.dmx(), new ShortKey(Keys.NumPad1), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmp(), new ShortKey(Keys.NumPad2), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fla(), new ShortKey(Keys.NumPad3), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmq(), new ShortKey(Keys.NumPad4), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmr(), new ShortKey(Keys.NumPad5), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fms(), new ShortKey(Keys.NumPad6), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmu(), new ShortKey(Keys.NumPad7), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmv(), new ShortKey(Keys.NumPad8), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fmw(), new ShortKey(Keys.NumPad9), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.fis(), new ShortKey(Keys.Subtract), false, false, false, null, true));
            AddOption(new EventOption(ajm.vzp(), ajm.dtz(), new ShortKey(Keys.OemPeriod), false, false, false, null, true));
            // OrigPlane starts as a copy of the initial XY plane, so offsets before any plane pick
            // are measured from it.
            OrigPlane = (Plane)plane.Clone();
            this.tris = tris;
        }
        public override void DrawOverlay(DrawSceneParams myParams)
        {
            // The target plane has the same origin with a +Z normal, so Align3D turns the cutting
            // plane horizontal while its origin stays where it is.
            Plane fromPlane = new Plane(plane.Origin, Vector3D.AxisZ);
            Transformation toZPlane = new Align3D(plane, fromPlane);
            Matrix3d m = BevAPI.ToMatrix3d(toZPlane);
            Transformation revToZPlane = (Transformation)toZPlane.Clone();
            revToZPlane.Invert();
            // Because the origin is fixed by the transform, the plane lies at the origin's own Z
            // after the transform, and that Z is the cut height.
            double z = plane.Origin.Z;
            // Line style is set once before the loop; each hit triangle adds one 2-pixel red
            // segment.
            vp.RenderContext.EnableThickLines();
            vp.RenderContext.SetLineSize(2, true, false);
            vp.RenderContext.SetColorWireframe(System.Drawing.Color.Red, false);
            // Every triangle is transformed and tested on every overlay draw, so the cost grows
            // with the triangle count each redraw.
            foreach (Triangle3d t in tris)
            {
                Point2d ip1, ip2;
                Point3d v1 = new Point3d(t.p1);
                Point3d v2 = new Point3d(t.p2);
                Point3d v3 = new Point3d(t.p3);
                v1.Transform(m);
                v2.Transform(m);
                v3.Transform(m);
                // Triangles are cut in the aligned frame, where the plane is z = const and a plain
                // Z test is enough.
                if (IntersectTriangleXYPlane(v1, v2, v3, z, out ip1, out ip2))
                {
                    Point3D p1 = new Point3D(ip1.x, ip1.y, z);
                    Point3D p2 = new Point3D(ip2.x, ip2.y, z);
                    // The inverse transform returns the cut endpoints to world space before they
                    // are projected to the screen.
                    p1.TransformBy(revToZPlane);
                    p2.TransformBy(revToZPlane);
                    vp.RenderContext.DrawLine(vp.WorldToScreen(p1), vp.WorldToScreen(p2));
                }
            }
        }
        /// <summary>
        /// Returns the XY point where segment p1-p2 reaches height z by linear interpolation. For
        /// example, p1.Z=0, p2.Z=10 and z=4 give t=0.4, 40% of the way from p1 to p2.
        /// IntersectTriangleXYPlane calls it only with endpoints on opposite sides of z, so the
        /// division there never has a zero denominator.
        /// </summary>
        static Point2d EvalZ(Point3d p1, Point3d p2, double z)
        {
            double t = (z - p1.Z) / (p2.Z - p1.Z);
            // If the two Z values are equal and differ from z, t is infinite, and p1's XY is
            // returned.
            if (double.IsInfinity(t))
            {
                return new Point2d(p1.X, p1.Y);
            }
            else
            {
                return new Point2d(p1.X + (p2.X - p1.X) * t, p1.Y + (p2.Y - p1.Y) * t);
            }
        }
        // z is Z-coordinate of desired plane
        // Return false if the triangle has no intersection with a horizontal plane at z
        // Return true if it does, and return the coordinates of intersection in ip1 and ip2
        static int AOVER = 0x1, AUNDER = 0x2, BOVER = 0x4, BUNDER = 0x8, COVER = 0x10, CUNDER = 0x20;
        /// <summary>
        /// Each vertex sets one bit for above or one for below, and none when it lies exactly on z.
        /// The switch maps each sign pattern to the edges that cross the plane.
        /// </summary>
        public static bool IntersectTriangleXYPlane(Point3d a, Point3d b, Point3d c, double z, out Point2d ip1, out Point2d ip2)
        {
            // The bit values are 1, 2, 4, 8, 16 and 32 for A over, A under, B over, B under, C
            // over and C under, so each case number is the sum of the bits listed beside it.
            int code = 0;
            if (a.Z > z)
                code |= AOVER;
            else if (a.Z < z)
                code |= AUNDER;
            if (b.Z > z)
                code |= BOVER;
            else if (b.Z < z)
                code |= BUNDER;
            if (c.Z > z)
                code |= COVER;
            else if (c.Z < z)
                code |= CUNDER;
            // Each pair of cases is the same split with above and below swapped, so both use the
            // same edges.
            switch (code)
            {
                // Here one vertex is alone on its side, and the two edges from it to the others
                // cross the plane.
                case 26:    //AUNDER, BUNDER, COVER
                case 37:    //AOVER, BOVER, CUNDER
                    ip1 = EvalZ(a, c, z);
                    ip2 = EvalZ(b, c, z);
                    return true;
                case 25:    //AOVER, BUNDER, COVER
                case 38:    //AUNDER, BOVER, CUNDER
                    ip1 = EvalZ(a, b, z);
                    ip2 = EvalZ(b, c, z);
                    return true;
                case 22:    //AUNDER, BOVER, COVER
                case 41:    //AOVER, BUNDER, CUNDER
                    ip1 = EvalZ(a, b, z);
                    ip2 = EvalZ(a, c, z);
                    return true;
                // One vertex lies on the plane and the other two are on opposite sides, so the
                // result runs from one edge crossing to the vertex on the plane.
                case 6:     //AUNDER, BOVER
                case 9:     //AOVER, BUNDER
                    ip1 = EvalZ(a, b, z);
                    ip2 = new Point2d(c.X, c.Y);
                    return true;
                case 18:    //AUNDER, COVER
                case 33:    //AOVER, CUNDER
                    ip1 = EvalZ(a, c, z);
                    ip2 = new Point2d(b.X, b.Y);
                    return true;
                case 24:    //BUNDER, COVER
                case 36:    //BOVER, CUNDER
                    ip1 = EvalZ(b, c, z);
                    ip2 = new Point2d(a.X, a.Y);
                    return true;
                // An edge lying in the plane is reported only when the third vertex is below.
                // Codes 16, 4 and 1 (third vertex above) fall to the default, so an edge shared by
                // a triangle above and a triangle below is emitted once.
                case 32:    //CUNDER, A and B on the plane
                    ip1 = new Point2d(a.X, a.Y);
                    ip2 = new Point2d(b.X, b.Y);
                    return true;
                case 8:     //BUNDER, A and C on the plane
                    ip1 = new Point2d(a.X, a.Y);
                    ip2 = new Point2d(c.X, c.Y);
                    return true;
                case 2:     //AUNDER, B and C on the plane
                    ip1 = new Point2d(b.X, b.Y);
                    ip2 = new Point2d(c.X, c.Y);
                    return true;
                // False when the triangle lies entirely on one side, touches the plane at only one
                // vertex, or lies flat in the plane (code 0); both outputs are null.
                default:
                    ip1 = ip2 = null;
                    return false;
            }
        }
        protected override void Startup()
        {
            // Extents must be stored before CreateQuad, which projects their corner points.
            ModelExtents = BevAPI.ModelExtents;
            pquad = CreateQuad(plane);
            BevAPI.Viewport.Entities.Add(pquad);
        }
        /// <summary>
        /// pquad may be null if the plane option's SelectPlane threw an exception other than
        /// BreakCommandException before the finally block rebuilt it.
        /// </summary>
        public override void Cleanup()
        {
            if (pquad != null)
            {
                vp.Entities.Remove(pquad);
            }
        }
        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            // The point pick moves the plane to the point's projection onto the plane's normal
            // line through its origin, then sections at once.
            if (o.id == ajm.kku())
            {
                // The sketch plane is cleared before the pick, so the pick is not limited to a
                // sketch plane.
                vp.SketchPlane = null;
                Point3D location = new Point3D();
                try
                {
                    location = BevAPI.GetPoint(LTF.SpecifyPoint, null, null, GetPointAccept.None, true, ajm.dkb());

                    // For example, with the plane at the origin and normal +Z, picking (3,4,7)
                    // puts the new origin at (0,0,7).
                    Segment3D axis = new Segment3D(plane.Origin, plane.Origin + plane.AxisZ);
                    plane = new Plane(axis.PointAt(axis.Project(location)), plane.AxisZ);
                    ComputeSection();

                }
                catch { }
            }
            else if (o.id == ajm.jom())
            {
                // The quad is removed before SelectPlane, so it is not in the viewport while a
                // plane is being chosen.
                vp.Entities.Remove(pquad);
                pquad = null;
                vp.Invalidate();
                try
                {
                    // A BreakCommandException from SelectPlane keeps the old plane and OrigPlane.
                    // Any other exception still runs the finally block and then propagates.
                    Plane p = BevAPI.SelectPlane(false);
                    plane = p;
                    // Resetting the base makes later offsets and the shown distance relative to
                    // the plane just picked.
                    OrigPlane = (Plane)plane.Clone();
                }
                catch (BreakCommandException) { }
                finally
                {
                    // The quad is rebuilt on whichever plane is current, whether or not the pick
                    // succeeded.
                    pquad = CreateQuad(plane);
                    vp.Entities.Add(pquad);
                    vp.Invalidate();
                }
            }

            else if (o.id == ajm.vzp())
            {
                // The dialog is disposed after use; only OK changes the plane.
                using (DistanceInput frm = new DistanceInput(o.caption))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // Offsets are always measured from OrigPlane, not from the current plane.
                        // For example, a base at (0,0,0) with normal +Z and a distance of 5 gives
                        // a plane at (0,0,5).
                        Vector3D v = (Vector3D)OrigPlane.AxisZ.Clone();
                        v.Length = frm.Distance;
                        Point3D p = OrigPlane.Origin + v;
                        plane = new Plane((p), (Vector3D)OrigPlane.AxisZ.Clone());
                        ComputeSection();
                    }
                }
            }
            else
            {
                base.OptionSelected(o, byshortkey);
            }
        }
        public override void OnMouseMove(System.Drawing.Point point)
        {
            // Tracking only moves the plane and its quad; the slice curves are built on click.
            SetPlane(point);
            vp.Entities.Remove(pquad);
            pquad = CreateQuad(plane);
            vp.Entities.Add(pquad);
            vp.Invalidate();
        }
        /// <summary>
        /// A click fixes the plane under the cursor and sections it, which also ends the event.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, MouseEventArgs e)
        {
            SetPlane(point);
            ComputeSection();
        }
        /// <summary>
        /// Uses the same aligned-frame cut as DrawOverlay, but collects the segments, builds
        /// regions from them, and ends the event after adding the curves.
        /// </summary>
        void ComputeSection()
        {
            regs.Clear();
            Plane fromPlane = new Plane(plane.Origin, Vector3D.AxisZ);
            Transformation toZPlane = new Align3D(plane, fromPlane);
            Matrix3d m = BevAPI.ToMatrix3d(toZPlane);
            Transformation revToZPlane = (Transformation)toZPlane.Clone();
            revToZPlane.Invert();
            double z = plane.Origin.Z;
            // Join2d collects the loose cut segments, and Compute links them into polylines.
            Join2d bag = new Join2d();
            foreach (Triangle3d t in tris)
            {
                Point2d ip1, ip2;
                Point3d v1 = new Point3d(t.p1);
                Point3d v2 = new Point3d(t.p2);
                Point3d v3 = new Point3d(t.p3);
                v1.Transform(m);
                v2.Transform(m);
                v3.Transform(m);
                if (IntersectTriangleXYPlane(v1, v2, v3, z, out ip1, out ip2))
                {
                    bag.Add(new Line2d(ip1, ip2));
                }
            }
            // Both steps use 0.1 as their tolerance: the segments are joined into a region, and
            // then the region is arc-fitted.
            Region2d region = bag.Compute(0.1);
            region = region.ArcFit(0.1);
            regs.Add(region);
            // Each polyline becomes a curve at height z in the aligned frame and is mapped back to
            // world space by the inverse transform.
            foreach (Poly2d p in region)
            {
                ICurve c = BevAPI.Poly2dToICurve(p, z, revToZPlane);
                BevAPI.Viewport.Add((Entity)c, System.Drawing.Color.Red, false);
            }
            // End is called even when no triangle was cut, so an empty section still finishes the
            // event.
            End();
        }
        void ComputeSectionOld()
        {
            SectionCurves.Clear();
            List<Surface> surfs = new List<Surface>();
            foreach (Entity e in vp.Entities)
            {
                if (e is Surface)
                {
                    surfs.Add(e as Surface);
                }
                else if (e is Mesh)
                {
                    foreach (ICurve c in (e as Mesh).Section(plane, 0.1))
                    {
                        SectionCurves.Add(c);
                    }
                }
                else if (e is Brep)
                {
                    foreach (ICurve c in (e as Brep).Section(plane, 0.1))
                    {
                        SectionCurves.Add(c);
                    }
                }
            }

            if (surfs.Count > 0)
            {
                foreach (ICurve c in Surface.Section(surfs, plane, 0.1))
                {
                    SectionCurves.Add(c);
                }
            }
            if (SectionCurves.Count <= 0)
            {

                return;
            }

            End();
        }
        /// <summary>
        /// Slides the plane along its own normal to the point given by ClosestSegment between the
        /// cursor's camera ray and the normal line; the normal stays the same.
        /// </summary>
        void SetPlane(System.Drawing.Point point)
        {
            Segment3D ray = BevAPI.GetCamRay(point);
            Segment3D pline = new Segment3D(plane.Origin, plane.Origin + plane.AxisZ);
            Segment3D closest = BevAPI.ClosestSegment(ray, pline);
            // A null result leaves the plane and the shown distance unchanged.
            if (closest == null)
            {
                return;
            }
            plane = new Plane(closest.P1, plane.AxisZ);
            // Shows how far the new origin is from OrigPlane, formatted as a distance for the
            // current drawing.
            double d = plane.Origin.DistanceTo(OrigPlane);
            BevAPI.SetInfo(DALVEREX.DORROTRA.Format.DistToString(CoreAPI.CurrentDrawing, d, false, true));
        }

        /// <summary>
        /// Builds a translucent rectangle on plane p that covers the model extents as seen in the
        /// plane's 2D coordinates.
        /// </summary>
        Quad CreateQuad(Plane p)
        {
            Extents2d ext = new Extents2d();
            // Each extents point is projected into p's 2D frame, and the 2D bounds are built from
            // those points.
            foreach (Point3D pt in ModelExtents.Points)
            {
                Point2D pp = p.Project(pt);
                ext.Append(new Point2d(pp.X, pp.Y));
            }
            // The bounds are offset by 30% of their diagonal; for 10 by 10 bounds the diagonal is
            // about 14.14, so the offset is about 4.24.
            ext.Offset(ext.BottomLeft.Distance(ext.TopRight) * 0.3);
            Quad r = new Quad(p, new Point2D(ext.BottomLeft.x, ext.BottomLeft.y),
                    new Point2D(ext.BottomRight.x, ext.BottomRight.y),
                    new Point2D(ext.TopRight.x, ext.TopRight.y),
                    new Point2D(ext.TopLeft.x, ext.TopLeft.y));
            r.ColorMethod = colorMethodType.byLayer;
            // Alpha 75 of 255 makes the quad partly transparent red.
            r.Color = System.Drawing.Color.FromArgb(75, System.Drawing.Color.Red);
            return r;
        }
    }

    /// <summary>
    /// Builds a degree-3 curve from picked points, drawing a preview as the cursor moves and a red
    /// curve after each confirmed point.
    /// </summary>
    internal class CommandSpline
    {
        [Command("Spline")]
        public static void Spline()
        {
            BevAPI.SetCommand(LTF.Spline);
            List<Point3D> pts = new List<Point3D>();
            devDept.Eyeshot.Entities.Curve csp = null;
            Point3D lp = null;
            // The loop ends only when GetPoint returns null; the last red curve stays in the
            // viewport.
            while (true)
            {
                // lp is the previous confirmed point, passed to each pick after the first.
                Point3D p = BevAPI.GetPoint(LTF.SpecifyPoint, lp, (pt, tp) =>
                {
                    // The tracking point is appended only for the preview, and the RemoveAt below
                    // takes it out again, so pts keeps only confirmed points between calls.
                    pts.Add(tp);
                    // A preview needs at least one confirmed point plus the tracking point.
                    if (pts.Count > 1)
                    {
                        // Only the last three pieces from Decompose, or fewer if fewer exist, are
                        // drawn.
                        devDept.Eyeshot.Entities.Curve[] cvlist = new devDept.Eyeshot.Entities.Curve(3, pts).Decompose();
                        if (cvlist.Length >= 1)
                        {
                            BevAPI.Viewport.Draw(cvlist[cvlist.Length - 1]);
                        }
                        if (cvlist.Length >= 2)
                        {
                            BevAPI.Viewport.Draw(cvlist[cvlist.Length - 2]);
                        }
                        if (cvlist.Length >= 3)
                        {
                            BevAPI.Viewport.Draw(cvlist[cvlist.Length - 3]);
                        }
                    }
                    pts.RemoveAt(pts.Count - 1);
                }, GetPointAccept.Ends, true, ajm.dkb());
                if (p == null)
                {
                    break;
                }
                else
                {
                    pts.Add(p);
                    lp = p;
                    if (pts.Count >= 2)
                    {
                        // The previous red curve is removed before its replacement is added, so
                        // only one curve through all points is shown.
                        if (csp != null)
                        {
                            BevAPI.Viewport.Remove(csp);
                        }
                        // A curve is built only once at least two points are confirmed.
                        csp = new devDept.Eyeshot.Entities.Curve(3, pts);
                        BevAPI.Viewport.Add(csp, System.Drawing.Color.Red, false);
                    }
                }
            }
        }

    }
}
