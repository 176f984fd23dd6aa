/*
 * Wraps flat curves onto a tube whose cross-section is a picked planar profile and whose length
 * comes from a picked axis, then adds the results as blue contours. TestWrap checks the geometry
 * and builds one transformation that centres the profile at the origin in XY, with the axis end on
 * the +Z side and the curve plane turned to a fixed side. It then projects the profile and each
 * curve in that frame. Each projected curve becomes a TubeFeatureWrap, and its 3D geometry is
 * mapped back with the inverse transformation and merged into closed, arc-fitted contours.
 * GetCurves supplies the curves as single segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using DALVEREX.Genamo;
using Cam2d2.Tube;
using devDept.Eyeshot.Entities;

namespace Cam2d2.Bev5xV2
{
    class CommandWrap
    {
        [Command("Wrap")]
        public static void Wrap()
        {
            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Wrap);
            TestWrap();
        }
        static void TestWrap()
        {
            // SelectExtrude supplies both the axis line and the profile curve; without either one
            // there is nothing to wrap.
            SelectExtrude se = new SelectExtrude(ad.ajm.jkp());
            se.Run();
            if (se.Axis == null || se.SelectedCurve == null)
                return;
            var Axis = (devDept.Eyeshot.Entities.Line)se.Axis.Clone();

            var c = se.SelectedCurve;
            if (c == null)
                return;
            // The profile must be planar within 0.1, and its plane cplane defines the working
            // frame.
            if(!c.IsPlanar(0.1, out var cplane))
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.jkq());
                return;
            }
            // Projecting the profile into its own plane gives the 2D polygon whose centroid later
            // becomes the frame origin.
            var originalPoly = CommandExport.Project(c, cplane, cplane.AxisZ, 0.001);
            if (originalPoly == null)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.frh());
                return;
            }
            var curves = GetCurves();
            if (curves == null || curves.Count <= 0)
                return;
            var compCurve = new devDept.Eyeshot.Entities.CompositeCurve(curves, true);
            devDept.Geometry.Plane plane;
            // A straight selection does not define a plane by itself, so a plane is built through
            // its segment and a point offset along the axis direction. When that plane cannot be
            // built, the exception is reported and the command ends.
            if (compCurve.IsLinear(0.1, out var seg))
            {
                var p = cplane.PointAt(cplane.Project(seg.P0));
                try
                {
                    plane = new Plane(seg.P0, seg.P1, seg.P0 + Axis.Direction);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(DALVEREX.DORROTRA.Strings.Bev_Types_RalleriaWarp_025);
                    return;
                }
            }
            else if (!compCurve.IsPlanar(0.1, out plane))
            {
                System.Windows.Forms.MessageBox.Show(DALVEREX.DORROTRA.Strings.Bev_Types_RalleriaWarp_025);
                return;
            }
            // The curve plane must stand at right angles to the profile plane, within 0.01 radians
            // of π/2.
            if (!Calc.Equals(Vector3D.AngleBetween(cplane.AxisZ, plane.AxisZ), Math.PI / 2, 0.01))
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.jkr());
                return;
            }

            var pos = originalPoly.Centroid;

            // Moving the plane origin to the centroid makes the alignment to XY put the profile
            // around the world origin.
            cplane.Origin = cplane.PointAt(pos.x, pos.y);
            devDept.Geometry.Transformation trans = new devDept.Geometry.Align3D(cplane, Plane.XY);

            var stp = 0.0;
            
            Axis.Project(compCurve.StartPoint, out stp);
            Axis.TransformBy(trans);
            // If the axis ends below XY, the profile plane is flipped and the alignment rebuilt;
            // the axis is then cloned again and moved with the final transformation.
            if (Axis.EndPoint.Z < 0)
            {
                cplane.Flip();
                trans = new devDept.Geometry.Align3D(cplane, Plane.XY);
            }
            Axis = (devDept.Eyeshot.Entities.Line)se.Axis.Clone();
            Axis.TransformBy(trans);

  
            plane.TransformBy(trans);

            var rot = new Transformation();
            // pt runs from the origin to the foot of the perpendicular on the curve plane.
            // Rotating by minus its XY angle minus π/2 turns that foot onto −Y; for example, a
            // foot at angle π/4 is rotated by −3π/4 and ends at −π/2. After that, the curve plane
            // is projected as XZ.
            var pt = new Vector3D(Point3D.Origin, plane.PointAt(plane.Project(Point3D.Origin)));
            rot.Rotation(-pt.AngleInXY - Math.PI / 2, Vector3D.AxisZ, Point3D.Origin);
            trans = rot * trans;

            plane = Plane.XZ;
            // The inverse carries the wrapped 3D paths back to the original position at the end.
            var invtrans = (Transformation)trans.Clone();
            invtrans.Invert();
            compCurve = (devDept.Eyeshot.Entities.CompositeCurve)compCurve.Clone();
            compCurve.TransformBy(trans);
            ((devDept.Eyeshot.Entities.Entity)c).TransformBy(trans);
            
            // The profile is projected again in the working frame, then closed and set clockwise
            // to serve as the tube cross-section.
            originalPoly = CommandExport.Project(c, Plane.XY, Plane.XY.AxisZ, 0.001);
            if (originalPoly == null)
            {
                System.Windows.Forms.MessageBox.Show(ad.ajm.frh());
                return;
            }
            originalPoly.Closed = true;
            originalPoly.Direction = Direction.Clockwise;
            var tube = new Cam2d2.Tube.EntityTube(originalPoly, Axis.Length(), Point2d.Origo, true);
            var trace = new Cam2d2.Tube.Tube3d(tube, true);
            Material2 mat;
            Machine2 mcn;
            CamAPI.GetMatMacOrDefault(out mat, out mcn);
            mcn.TubeDirection = 0;
            var fr = false;
            Point2d xst = null;
            // xst ends up as the lowest-y end point among the y-monotone pieces of the profile,
            // and it is the start reference for every wrap feature.
            foreach(var polya in originalPoly)
            {
                foreach(var polyb in polya.MakeYMonotone())
                {
                    if (xst == null || polyb.Start.y < xst.y)
                        xst = polyb.Start;
                    if (xst == null || polyb.End.y < xst.y)
                        xst = polyb.End;
                }
            }
            // xstp gets the same rotation by −π/2 about tube.pos and the same mirror about the X
            // axis that each projected curve gets below, so both share one 2D frame. xState is
            // taken from the untransformed point.
            var xstp = new Point2d(xst);
            xstp.Rotate(-Math.PI / 2, tube.pos);
            xstp.Mirror(Point2d.Origo, Point2d.XAxis);
            var xstV = new Vector2d(Point2d.Origo, xst);
            var xState = xstV.Angle;
            var dst = 0.0;
            var volume = 0.0;
            var wrapped = new List<devDept.Eyeshot.Entities.ICurve>();
            foreach (var enta in curves)
            {
                // Each curve is cloned, moved into the working frame and projected onto XZ; curves
                // that do not project are skipped.
                var ent = (devDept.Eyeshot.Entities.ICurve)((devDept.Eyeshot.Entities.Entity)enta).Clone();
                ((devDept.Eyeshot.Entities.Entity)ent).TransformBy(trans);
                var poly = CommandExport.Project(ent, plane, plane.AxisZ, 0.001);
                if (poly != null)
                {
                    poly.Rotate(-Math.PI / 2, tube.pos);
                    poly.Mirror(Point2d.Origo, Point2d.XAxis);
                    dst += poly.Length;
                    var tubefeature = new Cam2d2.Tube.TubeFeatureWrap(poly, xstp.x - tube.pos.x, xState, xstp, false, 0.001);
                    tube.Features.Add(tubefeature);
                    // The feature geometry is a chain of segments, so the path is the first
                    // segment's start followed by every segment's end.
                    var feats = tubefeature.GetGeometry(tube, trace, out fr, GeometryFlags.None, 0);
                    List<devDept.Geometry.Point3D> pts = new List<Point3D>();
                    pts.Add(new devDept.Geometry.Point3D(feats[0].Start.X, feats[0].Start.Y, feats[0].Start.Z));
                    foreach (var feat in feats)
                    {
                        pts.Add(new devDept.Geometry.Point3D(feat.End.x, feat.End.y, feat.End.z));
                    }
                    var path = new devDept.Eyeshot.Entities.LinearPath(pts.ToArray());
                    path.TransformBy(invtrans);
                    wrapped.Add(path);
                    volume += path.Length();
                }
            }

            // MergeCurves joins the wrapped paths. Each merged curve is flattened, gets a closing
            // vertex when its ends are within 0.001, is arc-fitted within 0.001 and is closed with
            // tolerance 0.1 before being added.
            var scurves = SelectFaces.MergeCurves(wrapped);
            foreach (var sc in scurves)
            {
                var bface = new CompCurve(sc, 0.001);
                var vectices = bface.Flatten2(0.0001);
                if (vectices[0].DistanceTo(vectices.Last()) < 0.001)
                    vectices.Add(vectices[0]);
                var path = new LinearPath(vectices);
                var contour = new Bev5xV2.EntityContour(BevAPI.CreateCompositeCurve(path));
                contour = contour.ArcFit(0.001);
                BevAPI.CloseCurve(contour, 0.1);
                contour.Visible = true;
                contour.LineWeight = 2;
                contour.LineWeightMethod = colorMethodType.byLayer;
                contour.Color = System.Drawing.Color.Blue;
                BevAPI.Viewport.Add(contour, System.Drawing.Color.Blue, false);
            }


        }
        /// <summary>
        /// Asks the user to pick curves and returns them as single curves, with each composite
        /// broken into its individual segments. It returns an empty list when nothing is picked.
        /// </summary>
        private static List<devDept.Eyeshot.Entities.ICurve> GetCurves()
        {
            List<devDept.Eyeshot.Entities.ICurve> curves = new List<devDept.Eyeshot.Entities.ICurve>();
            var list = BevAPI.SelectEntitites(DALVEREX.DORROTRA.LTF.SelectCurves, (ent) => ent is devDept.Eyeshot.Entities.ICurve);
            if(list == null || list.Count <= 0)
            {
                return curves;
            }
            foreach (var ent in list)
            {
                if (ent is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    foreach (var curve in (ent as devDept.Eyeshot.Entities.CompositeCurve).GetIndividualCurves())
                    {
                        curves.Add(curve);
                    }
                }
                else
                {
                    curves.Add(ent as devDept.Eyeshot.Entities.ICurve);
                }
            }
            return curves;
        }
    }
}
