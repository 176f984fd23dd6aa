/*
 * Finds closed planar edge loops on Brep faces and surfaces and pairs each loop with an
 * extrusion-like axis, so the user can pick one by hovering and clicking. Startup builds the tubes
 * list once, measuring each loop's axis against the owning entity's triangles. Mouse moves choose
 * the nearest loop on screen, and its precomputed axis goes into Axis. A click ends the command
 * with the current SelectedCurve and Axis, both null if nothing was under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Cam2d2.Bev5xV2 {
    using System.Linq;
    using System.Windows.Forms;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using Point2d = DALVEREX.Genamo.Point2d;
    using Point = System.Drawing.Point;
    using Entity = devDept.Eyeshot.Entities.Entity;

    internal class SelectExtrude : Event3d5x {
        public Line Axis = new Line(0, 0, 0, 0, 0, 1);
        /// <summary>
        /// Each entry holds a merged edge loop and its axis. The list is built once in Startup and
        /// read by index in ClosestSegment.
        /// </summary>
        List<KeyValuePair<ICurve, Line>> tubes = new List<KeyValuePair<ICurve, Line>>();
        public ICurve SelectedCurve = null;

        public SelectExtrude(string Caption) : base(Caption) {

        }

        protected override void Startup() {
            foreach (Entity it in vp.Entities) {
                if(it is Brep) {
                    List<Triangle3d> triangles = null;
                    Brep b = it as Brep;
                    foreach (var it2 in b.Faces) {
                        // A Brep is rebuilt when any face lacks parametric surfaces, before those
                        // surfaces are read.
                        if(it2.Parametric == null)
                            b.Rebuild(0, true);
                        foreach(Surface it3 in it2.Parametric) {
                            List<ICurve> list = new List<ICurve>();
                            foreach(var it4 in it3.ExtractEdges()) {
                                list.Add(it4);
                            }

                            foreach(var curve in SelectFaces.MergeCurves(list)) {
                                // Triangles are fetched lazily, once per entity, and only if it
                                // has at least one loop.
                                if(triangles == null)
                                    triangles = BevAPI.GetTriangles(it);

                                var axis = GetAxis(curve, triangles);
                                if(axis != null)
                                tubes.Add(new KeyValuePair<ICurve, Line>(curve, axis));
                            }
                        }
                    }
                }
                else if(it is Surface) {
                    Surface s = it as Surface;
                    List<Triangle3d> triangles = null;

                    foreach(var curve in SelectFaces.MergeCurves(new List<ICurve>(s.ExtractEdges()))) {
                        if (triangles == null)
                            triangles = BevAPI.GetTriangles(it);

                        var axis = GetAxis(curve, triangles);
                        if (axis != null)
                            tubes.Add(new KeyValuePair<ICurve, Line>(curve, axis));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for loops that are not planar within 0.1 or cannot be projected. Otherwise
        /// returns a line along the loop's plane normal, starting at the end nearer the loop
        /// centroid.
        /// </summary>
        private Line GetAxis(CompositeCurve c, List<Triangle3d> triangles) {
            Plane pl;
            if (!c.IsPlanar(0.1, out pl))
                return null;

            DALVEREX.Genamo.Poly2d poly = CommandExport.Project(c, pl, pl.AxisZ, 0.01);
            if (poly == null)
                return null;

            var centroid = poly.Centroid;
            var centroid2 = pl.PointAt(centroid.x, centroid.y);
            // This plane passes through the centroid with the loop's normal and is used to measure
            // signed heights.
            var centroidv = new Plane3d(new Point3d(centroid2.X, centroid2.Y, centroid2.Z), new Vector3d(pl.AxisZ.X, pl.AxisZ.Y, pl.AxisZ.Z));

            // near and far become the lowest and highest signed distances of all triangle vertices
            // from the plane. They span the whole entity, not only the part next to the loop.
            double near = double.MaxValue, far = double.MinValue;
            foreach (var it in triangles) {
                double p1 = centroidv.ClosestPoint(it.p1).Distance(it.p1);
                double p2 = centroidv.ClosestPoint(it.p2).Distance(it.p2);
                double p3 = centroidv.ClosestPoint(it.p3).Distance(it.p3);

                // Points on the negative side get negative distances, so the sign tells which way
                // the body extends.
                if (centroidv.Side(it.p1) == Side.Negative)
                    p1 = -p1;

                if (centroidv.Side(it.p2) == Side.Negative)
                    p2 = -p2;

                if (centroidv.Side(it.p3) == Side.Negative)
                    p3 = -p3;

                double min = Math.Min(p1, Math.Min(p2, p3));
                double max = Math.Max(p1, Math.Max(p2, p3));

                if (min < near)
                    near = min;
                if (max > far)
                    far = max;
            }

            var normal = new Vector3d(centroidv.Normal);
            normal.Normalize();
            var min1 = centroidv.Origo + normal * near;
            var max1 = centroidv.Origo + normal * far;
            Line l = new Line(min1.x, min1.y, min1.z, max1.x, max1.y, max1.z);
            // The line is oriented to start at the centroid end. For example, with near -25 and
            // far 0, min1 lies 25 units below and max1 at the centroid, so the points are swapped
            // and the axis points along the negative normal.
            if (l.EndPoint.DistanceTo(centroid2) < l.StartPoint.DistanceTo(centroid2))
                l = new Line(max1.x, max1.y, max1.z, min1.x, min1.y, min1.z);
            return l;
        }

        public override void DrawOverlayFull(DrawSceneParams myParams) {
            if (Axis != null)
                vp.Draw(Axis, 2, Color.Blue, true);

            if(SelectedCurve != null) {
                vp.Draw(SelectedCurve, 3, Color.MediumPurple);
                if(Axis != null) {
                    // A copy of the loop shifted by Axis.Direction is drawn too, as a preview of
                    // where the loop would be moved.
                    Entity e = (Entity)((SelectedCurve as Entity).Clone());
                    e.Translate(Axis.Direction);
                    vp.Draw((ICurve)e, 3, Color.MediumPurple);
                }
            }
        }

        public override void OnMouseMove(Point point) {
            Axis = null;
            SelectedCurve = null;
            // The state is cleared on each move, so nothing stays selected once the cursor leaves
            // every loop.
            var selectedcurve = ClosestSegment(point);
            if (selectedcurve >= 0) {
                Axis = tubes[selectedcurve].Value;
                SelectedCurve = tubes[selectedcurve].Key;
            }
            vp.Redraw();
        }

        /// <summary>
        /// Picks the loop whose point nearest the camera ray falls closest to the mouse on screen,
        /// within vp.PickBoxSize, and returns -1 otherwise.
        /// </summary>
        private int ClosestSegment(Point point) {
            var near = Double.MaxValue;
            int ent = -1;
            Segment3D cameraRay = BevAPI.GetCamRay(point);

            for (int i = 0; i < tubes.Count; i++) {
                Point3D pnt = BevAPI.ClosestPointOnCurve(tubes[i].Key, cameraRay);
                Point3D pnt1 = vp.WorldToScreen(pnt);
                Point2D pnt2 = new Point2D(point.X, vp.Height - point.Y);

                double dist = Point2D.Distance(pnt1, pnt2);
                if (dist < vp.PickBoxSize) {
                    // On equal screen distances, such as two loops sharing an edge, the loop whose
                    // axis segment lies nearer to the 3D hit point wins. ent is already valid
                    // here, because near was set by an earlier match.
                    if (Calc.Equals(dist, near)) {
                        var segment = new Segment3D(tubes[i].Value.StartPoint, tubes[i].Value.EndPoint);
                        var segment1 = new Segment3D(tubes[ent].Value.StartPoint, tubes[ent].Value.EndPoint);
                        var dist0 = pnt.DistanceTo(segment);
                        var dist1 = pnt.DistanceTo(segment1);
                        if (dist0 < dist1) {
                            near = dist;
                            ent = i;
                        }
                    } else if (dist < near) {
                        near = dist;
                        ent = i;
                    }
                }
            }
            return ent;
        }

        public override void OnMouseDown(Point point, MouseEventArgs e) {
            // Any click ends the command, keeping the last hover result.
            End();
        }
    }
}
