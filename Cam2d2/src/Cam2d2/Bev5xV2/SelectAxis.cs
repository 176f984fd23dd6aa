/*
 * Lets the user choose an axis line, stored in Axis, by picking a straight edge, a cylindrical,
 * conical, revolved, planar or Brep face, or by entering two points. Startup adds every straight
 * piece of the existing curves to the viewport as a temporary Line, so that those pieces can be
 * picked, and then runs the pick at once. Cleanup removes those lines again. A picked line is
 * moved to the spot under the mouse, and a picked surface goes through CalcAxes. Choosing an
 * option instead sends control to OptionSelected.
 */
using Entity = devDept.Eyeshot.Entities.Entity;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2 {
    internal class SelectAxis : Event3d5x {
        /// <summary>
        /// Defaults to the unit Z axis from the origin. It is replaced on every successful pick and
        /// can end up null when CalcAxes finds no axis.
        /// </summary>
        public Line Axis = new Line(0, 0, 0, 0, 0, 1);
        EventOption xy = new EventOption("Specify Axis", LTF.TwoPoints, new ShortKey(Keys.P), true, true, false, null);
        /// <summary>
        /// Temporary lines added to vp.Entities in Startup. They are kept here so that Cleanup can
        /// remove exactly those lines.
        /// </summary>
        List<Line> temp = new List<Line>();

        public SelectAxis(string Caption, IEnumerable<EventOption> extraOptions = null) : base(Caption) {
            AddOption(xy);
            if (extraOptions != null) {
                foreach(EventOption a in extraOptions) {
                    AddOption(a);
                }
            }
        }

        protected override void Startup() {
            Segment3D line = null;
            // Each curve is split into its individual pieces, and a piece counts as straight when
            // IsLinear accepts it within 0.1.
            foreach(ICurve it in BevAPI.GetAllCurves(true, true)) {
                if (it != null) {
                    foreach(ICurve part in it.GetIndividualCurves()) {
                        if (part.IsLinear(0.1, out line)) {
                            var line2 = new Line(line);
                            vp.Entities.Add(line2);
                            temp.Add(line2);
                        }
                    }
                }
            }

            // Picking runs right away, inside Startup, after the temporary lines exist so that
            // they can be hit.
            PickEnt();
        }

        public override void Cleanup() {
            foreach(var it in temp) {
                vp.Entities.Remove(it);
            }
            // The temporary lines are removed before the base cleanup runs.
            base.Cleanup();
        }

        private void PickEnt() {
            PickEntity p = new PickEntity(LTF.SelectAxis, (e) => {
                // The filter accepts lines, the listed surface kinds, and Breps, whose face under
                // the mouse is resolved later in CalcAxes.
                return e is Line || e is CylindricalSurface || e is RevolvedSurface || e is ConicalSurface || e is Brep || e is Surface;
            }, Options, (et) => {
                if (et != null) {
                    if (et is Line) {
                        // Live preview: the same axis the final pick would produce is drawn in
                        // blue while the mouse hovers. Lines are cloned so that FixLine never
                        // alters the scene entity.
                        vp.DrawScreenAxis(FixLine((Line)et.Clone()), System.Drawing.Color.Blue);
                    }
                    else
                        vp.DrawScreenAxis(CalcAxes(et), System.Drawing.Color.Blue);
                }
            } );
            p.Run();

            var option = p.SelectedOption;
            var entity = p.SelectedEntity;

            // No entity means an option or key ended the pick, so the chosen option is handled as
            // if selected directly.
            if(entity == null) {
                OptionSelected(option, false);
                return;
            }
            else if (entity is Line) {
                Axis = FixLine((Line)entity.Clone());
                End();
                return;
            }

            Axis = CalcAxes(entity);
            End();
        }

        /// <summary>
        /// Projects the mouse onto the line, and if that succeeds, returns a line starting at the
        /// projected point and offset by axis.Direction. Otherwise the line comes back unchanged.
        /// </summary>
        private Line FixLine(Line axis) {
            double paramT;
            if(BevAPI.PointOnCurve(axis, BevAPI.Viewport.currentMousePos, out paramT)) {
                Point3D point = axis.PointAt(paramT);
                return new Line(point, point + axis.Direction);
            }
            return axis;
        }

        /// <summary>
        /// Resolves the axis of a surface as a segment, then moves its start to the point found by
        /// BevAPI.ClosestSegment between the camera ray under the mouse and that segment. Returns
        /// null when no axis is found.
        /// </summary>
        private Line CalcAxes(Entity ent) {
            Segment3D closestseg = null;

            if (ent is Brep) {
                Point point = vp.currentMousePos;
                Brep el = ent as Brep;

                // For a Brep, the face under the mouse is found through its closest triangle. The
                // face is rebuilt when it has no parametric surface, and its first parametric
                // surface is used. If no triangle is found, ent stays a Brep, matches no branch
                // below, and null is returned.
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
            } else {
                // Fallback for a planar surface: the camera ray meets the plane under the mouse,
                // and the axis runs from that point along the plane normal.
                Plane plane;
                Point3D pnt;
                if (ent is Surface && (ent as Surface).IsPlanar(0.1, out plane) && BevAPI.GetCamRay(BevAPI.Viewport.currentMousePos).IntersectWith(plane, out pnt))
                    closestseg = new Segment3D(pnt, pnt + plane.AxisZ);
            }

            if (closestseg == null)
                return null;

            var cameraRay = BevAPI.GetCamRay(BevAPI.Viewport.currentMousePos);
            var closest = BevAPI.ClosestSegment(cameraRay, closestseg);

            if (closest == null)
                return null;

            var axis = new Line(closestseg);
            // P1 of the closest segment becomes the start, and the direction is kept from the
            // surface axis.
            return new Line(closest.P1, closest.P1 + axis.Direction);
        }

        public override void OptionSelected(EventOption o, bool byshortkey) {
            // Options are matched by id. Every option other than the two-point one goes to the
            // base handler.
            if(o.id == xy.id) {
                var point = BevAPI.GetPoint(LTF.SpecifyFirstPoint);
                var point1 = BevAPI.GetPoint(LTF.SpecifySecondPoint, point);
                Axis = new Line(point, point1);
                End();
            } else
                base.OptionSelected(o, byshortkey);
        }
    }
}
