/*
 * Lets the user pick a point on one of several curves with the mouse, snapping to key points when
 * the cursor is near one. The constructor turns each non-null curve into a polyline, used to find
 * which curve the camera ray passes closest to, and into a list of candidate snap points. On every
 * mouse move, CalcPoints recomputes FinalPos, CurveIndex and the snapped flag, then redraws.
 * DrawOverlay reads that state to draw a marker and a rubber-band line. A mouse click calls End
 * only once a point has been found.
 */
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using DrawSceneParams = devDept.Eyeshot.DrawSceneParams;

namespace Cam2d2.Bev5xV2
{
    internal class SnapPointOnCurves : Event3d5x
    {
        /// <summary>
        /// Null until the cursor resolves to a curve point; DrawOverlay and OnMouseDown both test
        /// it.
        /// </summary>
        public Point3D FinalPos = null;
        protected Point3D BasePoint = null;
        private bool snapped = false;
        private Action<Point3D> DrawFunc;

        /// <summary>
        /// Indexes the list of non-null curves kept by the constructor, not the constructor's
        /// curves argument, so the two differ when any argument is null.
        /// </summary>
        public int CurveIndex = -1;
        private List<LinearPath> paths = new List<LinearPath>();
        private List<List<Point3D>> points = new List<List<Point3D>>();

        private List<ICurve> curves = new List<ICurve>();




        /// <summary>
        /// When snappts is given, it must have an entry for every index of curves, null curves
        /// included, because snappts[i] uses the argument index.
        /// </summary>
        public SnapPointOnCurves(string Caption, Point3D BasePoint, List<List<Point3D>> snappts, Action<Point3D> DrawFunc, IEnumerable<EventOption> extraOptions, params ICurve[] curves) : base(Caption)

        {

            this.DrawFunc = DrawFunc;
            this.BasePoint = BasePoint;
            for (int i = 0; i < curves.Length; i++)
            {
                ICurve c = curves[i];

                if (c != null)
                {
                    var pts = new List<Point3D>();

                    // Each sub-curve adds its start, end and parameter midpoint as snap
                    // candidates, so shared joints appear twice; FindSnap's strict comparison
                    // keeps the first one.
                    foreach (ICurve curve in c.GetIndividualCurves())
                    {
                        pts.Add((curve.StartPoint));
                        pts.Add((curve.EndPoint));
                        pts.Add((curve.PointAt(curve.Domain.Mid)));
                        if (curve is Arc)
                        {
                            Arc arc = curve as Arc;
                            Plane p = arc.Plane;
                            // Quadrant points lie at radius along ±AxisX and ±AxisY of the arc
                            // plane; each is kept only if its projected parameter falls inside the
                            // arc's domain, so a quarter arc from AxisX to AxisY keeps r0 and r1
                            // only.
                            Point3D r0 = arc.Center + p.AxisX * arc.Radius;
                            Point3D r1 = arc.Center + p.AxisY * arc.Radius;
                            Point3D r2 = arc.Center - p.AxisX * arc.Radius;
                            Point3D r3 = arc.Center - p.AxisY * arc.Radius;
                            double t;
                            if (arc.Project(r0, out t))
                            {
                                if (arc.Domain.Includes(t, true))
                                {
                                    pts.Add(r0);
                                }
                            }
                            if (arc.Project(r1, out t))
                            {
                                if (arc.Domain.Includes(t, true))
                                {
                                    pts.Add(r1);
                                }
                            }
                            if (arc.Project(r2, out t))
                            {
                                if (arc.Domain.Includes(t, true))
                                {
                                    pts.Add(r2);
                                }
                            }
                            if (arc.Project(r3, out t))
                            {
                                if (arc.Domain.Includes(t, true))
                                {
                                    pts.Add(r3);
                                }
                            }

                        }
                    }
                    if (snappts != null)
                    {
                        pts.AddRange(snappts[i]);
                    }
                    points.Add(pts);
                    this.curves.Add(c);
                    // paths, points and curves are appended together, so one index addresses the
                    // same curve in all three.
                    paths.Add(new LinearPath(BevAPI.Vertices(c)));
                }
            }

            if (extraOptions != null)
            {
                foreach (var o in extraOptions)
                {
                    AddOption(o);
                }
            }
        }

        public override void OptionSelected(EventOption o, bool byshortkey)
        {
            base.OptionSelected(o, byshortkey);
        }

        protected override void Startup()
        {
            // The pick box is hidden because the overlay draws its own marker.
            vp.CursorShowPickBox = false;
        }

        public override void Cleanup()
        {

        }

        public override void DrawOverlay(DrawSceneParams myParams)
        {
            // A caller-supplied DrawFunc replaces all default drawing once a point exists.
            if (DrawFunc != null && FinalPos != null)
            {
                DrawFunc(FinalPos);
            }
            else
            {

                // The pushed depth/stencil state and shader are popped at the end, so the
                // viewport's render state is restored after the overlay.
                vp.RenderContext.PushDepthStencilState();
                vp.RenderContext.PushShader();

                vp.RenderContext.SetState(depthStencilStateType.DepthTestLEqualStencilTestAlwaysPass);
                vp.RenderContext.SetShader(shaderType.Color, null, false);
                vp.RenderContext.SetColorWireframe(Color.Red);
                if (FinalPos != null && BasePoint != null)
                {
                    vp.RenderContext.SetColorWireframe(Color.Blue);
                    vp.RenderContext.SetLineSize(2, true, false);
                    vp.RenderContext.EnableThickLines();
                    Point2D p = vp.WorldToScreen(FinalPos), b = vp.WorldToScreen(BasePoint);
                    vp.RenderContext.DrawLine(p, b);

                }
                else if (FinalPos != null)
                {
                    vp.RenderContext.SetColorWireframe(Color.Blue);
                    vp.RenderContext.SetLineSize(2, true, false);
                    vp.RenderContext.EnableThickLines();
                    // Mouse Y counts down from the top, while render coordinates count up, so it
                    // is flipped: with Height 600 and mouse Y 100 the line ends at Y 500.
                    Point2D p = vp.WorldToScreen(FinalPos), b = new Point2D(vp.currentMousePos.X, vp.Height - vp.currentMousePos.Y);
                    vp.RenderContext.DrawLine(p, b);

                }
                if (FinalPos != null)
                {
                    if (snapped)
                    {
                        vp.RenderContext.SetColorWireframe(Color.Yellow);
                    }
                    else
                    {
                        vp.RenderContext.SetColorWireframe(Color.Red);
                    }
                    // The marker is yellow when snapped and red otherwise, drawn as an 8-pixel
                    // screen circle.
                    vp.DrawCircle(vp.WorldToScreen(FinalPos), 8);
                }

                vp.RenderContext.PopShader();
                vp.RenderContext.PopDepthStencilState();
            }
        }

        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            // A click away from every curve leaves FinalPos null, so the event keeps running.
            CalcPoints(point);
            if (FinalPos != null)
            {
                End();
            }

        }

        protected void CalcPoints(Point point)
        {
            // State is reset first so a miss clears the previous result instead of leaving it
            // stale.
            FinalPos = null;
            CurveIndex = -1;
           

            snapped = false;
            var cam = BevAPI.GetCamRay(point);
            int curveidx;
            var f = FindClosestCurve(cam, out curveidx);
            if (f == null)
            {
                return;
            }
           

           // The hit found on the polyline approximation is re-projected onto the exact curve
           // through its parameter, so the result lies on the true geometry rather than on a
           // chord.
           curves[curveidx].ClosestPointTo(f.P1, out double t);
           
                f.P1 = curves[curveidx].PointAt(t);
           


            FinalPos = (Point3D)f.P1.Clone();
            CurveIndex = curveidx;
            // Holding Control skips snapping and keeps the plain curve point.
            if (!BevAPI.IsControlDown)
            {
                int j;
                var h = FindSnap(cam, out j);
                // The 30 threshold is in screen pixels, so the snap reach stays the same at any
                // zoom level.
                if (ScreenDist(f.P1, h.P1) < 30)
                {
                    FinalPos = (Point3D)h.P1.Clone();
                    CurveIndex = j;
                    snapped = true;
                }
            }
            vp.Redraw();

        }

        /// <summary>
        /// Picks the polyline whose closest segment to the ray is shortest; a tie keeps the lower
        /// index, and an empty list returns null with idx -1.
        /// </summary>
        Segment3D FindClosestCurve(Segment3D s, out int idx)
        {
            idx = -1;
            double d = double.MaxValue;
            Segment3D line = null;
            for (int i = 0; i < paths.Count; i++)
            {
                LinearPath path = paths[i];

                Segment3D seg = BevAPI.ClosestSegment(s, path);

                var dist = seg.Length;
                if (dist < d)
                {
                    d = dist; line = seg; idx = i;
                }
            }
            return line;
        }

        private double ScreenDist(Point3D p1, Point3D p2)
        {
            Point2D a = vp.WorldToScreen(p2), b = vp.WorldToScreen(p1);
            return b.DistanceTo(a);
        }

        /// <summary>
        /// Measures each candidate's distance to the ray by projecting it onto the ray and returns
        /// the closest candidate as a segment from the ray point to the candidate, with idx set to
        /// the candidate's curve list.
        /// </summary>
        Segment3D FindSnap(Segment3D s, out int idx)
        {
            idx = -1;
            double dist = double.MaxValue;
            Segment3D snap = null;
            for (int i = 0; i < points.Count; i++)
            {

                foreach (Point3D p2 in points[i])
                {
                    var p1 = s.PointAt(s.Project(p2));
                    double dist1 = p1.DistanceTo(p2);
                    if (dist1 < dist)
                    {


                        idx = i;
                        dist = dist1;
                        snap = new Segment3D(p1, p2);
                    }
                }
            }

            return snap;
        }

        public override void OnMouseMove(Point point)
        {
            CalcPoints(point);
        }



    }
}
