/*
 * Lets the user choose an axis, stored in Axis, by hovering over candidates and clicking, or
 * through options for two points, a face of the model's bounding box, or a point on the sketch
 * plane. Startup reduces every straight or planar curve to an axis segment kept at the same index
 * as the curve. Each mouse move resets the state, then tries those curves within the pick box
 * first and the surface under the cursor second. DrawOverlayFull shows the result. A mouse click
 * ends the command with whatever the last move left. The flags boxselection and pointselection
 * report which option produced the axis.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Cam2d2.Bev5xV2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREXReader;
using Turtle;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2 {
    internal class SelectAxis2 : Event3d5x {
        /// <summary>
        /// Set only by the bounding-box option, so callers can tell a box face axis from a picked
        /// one.
        /// </summary>
        public bool boxselection = false;
        /// <summary>
        /// Set by the two-point and sketch-point options.
        /// </summary>
        public bool pointselection = false;
        EventOption xy = new EventOption("xy", LTF.TwoPoints, new ShortKey(Keys.P), true, true, false, null);
        EventOption bb = new EventOption("bb", LTF.BoundingBox, new ShortKey(Keys.B), true, true, false, null);
        /// <summary>
        /// Added in the constructor only when a sketch plane exists at that time.
        /// </summary>
        EventOption sp = new EventOption("sk", LTF.Sketch, new ShortKey(Keys.S), true, true, false, null);
        /// <summary>
        /// curveaxis[i] is the axis segment of curves[i]. The two lists are filled together, and
        /// ClosestSegment's index is used in both.
        /// </summary>
        List<Segment3D> curveaxis = new List<Segment3D>();
        List<ICurve> curves = new List<ICurve>();

        public SelectAxis2(string Caption, IEnumerable<EventOption> extraOptions = null) : base(Caption) {
            AddOption(xy);
            AddOption(bb);
            if(vp.SketchPlane != null)
                AddOption(sp);
            if (extraOptions != null) {
                foreach (var it in extraOptions)
                    AddOption(it);
            }
        }

        protected override void Startup() {
            Segment3D seg = null;
            foreach (ICurve it in BevAPI.GetAllCurves(false, true)) {
                // A straight curve is its own axis. A planar but non-straight curve, such as a
                // circle, gets a segment from the plane origin along the plane normal.
                if(it.IsLinear(0.1, out seg)) {
                    curveaxis.Add(seg);
                    curves.Add(it);
                } else {
                    Plane plane;
                    if(it.IsPlanar(0.1, out plane)) {
                        curveaxis.Add(new Segment3D(plane.Origin, plane.Origin + plane.AxisZ));
                        curves.Add(it);
                    }
                }
            }

            BevAPI.Viewport.ZoomIn(1);
        }

        public Line Axis = new Line(0, 0, 0, 0, 0, 1);

        public override void OptionSelected(EventOption o, bool byshortkey) {
            if (o == xy) {
                var point = BevAPI.GetPoint(LTF.SpecifyFirstPoint, null, null, GetPointAccept.None, true, LTF.MouseLeftToUseCurrent);
                var point1 = BevAPI.GetPoint(LTF.SpecifySecondPoint, point);
                Axis = new Line(point, point1);
                pointselection = true;
                End();
            } else if (o == bb) {
                // The quads are the faces of the model extents box. The axis starts at the middle
                // of the picked quad's box diagonal and points against the quad's normal, which is
                // into the box when the normal faces outward.
                List<Quad> quads = BevAPI.CreateBoxQuads(BevAPI.ModelExtents);
                PickQuad q = new PickQuad(LTF.SelectPlane, quads, true);
                q.Run();

                var axis = new Line(q.SelectedQuad.BoxMin, q.SelectedQuad.BoxMax);
                Axis = new Line(axis.MidPoint, axis.MidPoint - q.SelectedQuad.Normal);
                boxselection = true;
                End();
            } else if(o == sp) {
                // While the point is being placed, the callback previews the red axis through it
                // along the sketch plane's Z direction.
                var point1 = BevAPI.GetPoint(LTF.SpecifyPoint, null,
                    (Point2D p, Point3D pt) => {
                        Line axis = new Line(pt, pt + vp.SketchPlane.AxisZ);
                        vp.DrawScreenAxis(axis, Color.Red);
                    });
                Axis = new Line(point1, point1 + vp.SketchPlane.AxisZ);
                pointselection = true;
                End();
            } else
                base.OptionSelected(o, byshortkey);
        }

        /// <summary>
        /// The highlight state is reset on every mouse move. At most one of these two fields is
        /// non-null after a move.
        /// </summary>
        private devDept.Eyeshot.Entities.Surface SelectedSurface = null;
        private ICurve SelectedCurve = null;

        public override void DrawOverlayFull(devDept.Eyeshot.DrawSceneParams myParams) {
            if (Axis != null)
                vp.DrawScreenAxis(Axis, Color.Blue);

            if(SelectedSurface != null) {
                // A surface is highlighted by drawing its extracted edges in purple.
                foreach(var it in SelectedSurface.ExtractEdges()) {
                    vp.Draw(it, 3, Color.MediumPurple);
                }
            } else if(SelectedCurve != null) {
                vp.Draw(SelectedCurve, 3, Color.MediumPurple);
            }
        }

        public override void OnMouseMove(Point point) {
            // All three fields are cleared first, so a move over empty space leaves no axis and a
            // click then ends with Axis null.
            Axis = null;
            SelectedCurve = null;
            SelectedSurface = null;
            var selectedcurve = ClosestSegment(point);
            if (selectedcurve >= 0) {
                Axis = new Line(curveaxis[selectedcurve]);
                // The curve's axis is moved to the spot nearest the mouse along it, as in
                // CalcAxes.
                Axis = FixLine(Axis);
                SelectedCurve = curves[selectedcurve];
            }
            else {
                // Surfaces are tried only when no curve lies within the pick box, so curves take
                // priority.
                var ent = vp.GetEntityUnderMouseCursor(point, true);
                if (ent >= 0) {
                    Entity et = vp.Entities[ent];
                    if (et is RevolvedSurface || et is CylindricalSurface || et is ConicalSurface || et is Brep || et is Surface)
                        Axis = CalcAxes(et);
                }
            }
            vp.Redraw();
        }

        public override void OnMouseDown(Point point, MouseEventArgs e) {
            // Any click ends the command. The current hover result stays in Axis.
            End();
        }

        /// <summary>
        /// Projects the mouse onto the line and restarts it there with the same direction. If the
        /// projection fails, the line is returned unchanged.
        /// </summary>
        private Line FixLine(Line axis) {
            double paramT;
            if (BevAPI.PointOnCurve(axis, BevAPI.Viewport.currentMousePos, out paramT)) {
                return new Line(axis.PointAt(paramT), axis.PointAt(paramT) + axis.Direction);
            }
            return axis;
        }

        private Line CalcAxes(Entity ent) {
            Segment3D closestseg = null;

            if (ent is Brep) {
                Point point = vp.currentMousePos;
                Brep el = ent as Brep;

                // Brep faces are resolved by the triangle under the mouse, rebuilding parametric
                // data when it is missing. With no triangle found, ent stays a Brep and no axis is
                // produced.
                var d = vp.FindClosestTriangle(el, point);
                if (d.Count > 0) {
                    if (el.Faces[d[0].FaceIndex].Parametric == null)
                        el.Rebuild(0, true);
                    ent = el.Faces[d[0].FaceIndex].Parametric[0];
                }
            }

            if (ent is RevolvedSurface) {
                RevolvedSurface rotsurf = ent as RevolvedSurface;
                closestseg = new Segment3D(rotsurf.Center, rotsurf.Center + rotsurf.Axis);
            } else if (ent is CylindricalSurface) {
                CylindricalSurface cylsurf = ent as CylindricalSurface;
                closestseg = new Segment3D(cylsurf.Center, cylsurf.Center + cylsurf.Axis);
            } else if (ent is ConicalSurface) {
                ConicalSurface coneSurf = ent as ConicalSurface;
                closestseg = new Segment3D(coneSurf.Center, coneSurf.Center + coneSurf.Axis);
            } else if (ent is TabulatedSurface) {
                Surface cylinV1;
                if (((ent as TabulatedSurface).TryGetCylindrical(out cylinV1))) {
                    CylindricalSurface cyl1 = cylinV1 as CylindricalSurface;
                    if (cyl1 != null) {
                        closestseg = new Segment3D(cyl1.Center, cyl1.Center + cyl1.Axis);
                    }
                }
            } else if (ent is Surface) {
                Surface surface = ent as Surface;
                Surface surface2 = surface.Promote();
                if (surface2 != null)
                    surface = surface2;

                Plane plane;
                if(surface.IsPlanar(0.1, out plane)) {
                    Point3D pnt;
                    var ray = BevAPI.GetCamRay(BevAPI.Viewport.currentMousePos);
                    if(ray.IntersectWith(plane, out pnt))
                        closestseg = new Segment3D(pnt, pnt + plane.AxisZ);
                }
                else if(surface is TabulatedSurface) {
                    Surface surfa;
                    if (((surface) as TabulatedSurface).TryGetCylindrical(out surfa)) {
                        CylindricalSurface cyl1 = surfa as CylindricalSurface;
                        if (cyl1 != null) {
                            closestseg = new Segment3D(cyl1.Center, cyl1.Center + cyl1.Axis);
                        }
                    }
                }
                else if(surface is RevolvedSurface) {
                    RevolvedSurface rotsurf = surface as RevolvedSurface;
                    closestseg = new Segment3D(rotsurf.Center, rotsurf.Center + rotsurf.Axis);
                }
            }

            if (closestseg == null)
                return null;

            // The highlight is set before the closest-segment check, so a surface can stay
            // highlighted while null is returned. For a Brep this is the resolved face, not the
            // whole body.
            SelectedSurface = ent as Surface;
            var cameraRay = BevAPI.GetCamRay(BevAPI.Viewport.currentMousePos);
            var closest = BevAPI.ClosestSegment(cameraRay, closestseg);

            if (closest == null)
                return null;

            var axis2 = new Line(closestseg);
            // The start is P1 of the closest segment between the camera ray and the axis, and the
            // direction comes from the axis segment.
            return new Line(closest.P1, closest.P1 + axis2.Direction);
        }

        /// <summary>
        /// Returns the index of the curve whose point nearest the camera ray lands closest to the
        /// mouse on screen, or -1 when none is within vp.PickBoxSize. On an exact tie the lower
        /// index wins.
        /// </summary>
        private int ClosestSegment(Point point) {
            var near = Double.MaxValue;
            int ent = -1;
            Segment3D cameraRay = BevAPI.GetCamRay(point);

            for (int i = 0; i < curveaxis.Count; i++) {
                Point3D pnt = BevAPI.ClosestPointOnCurve(curves[i], cameraRay);
                Point3D pnt1 = vp.WorldToScreen(pnt);
                // The mouse Y is flipped to match WorldToScreen's coordinates. For example, with a
                // height of 600, mouse Y 100 becomes 500.
                Point2D pnt2 = new Point2D(point.X, vp.Height - point.Y);

                double dist = Point2D.Distance(pnt1, pnt2);
                if (dist < vp.PickBoxSize && dist < near) {
                    near = dist;
                    ent = i;
                }
            }
            return ent;
        }
    }
}
