/*
 * Test and experiment routines for the 5-axis bevel form, mostly geometry helpers driven from the
 * viewport. Line chaining starts with Join3d, which repeatedly calls FindNextAndRemove to grow
 * polylines from a shared list it consumes. SortLinesUpperLower splits projected lines by whether
 * another line covers them from above in Z. The two TrimLine overloads remove the parts of a 2D
 * line that overlap collinear polygon edges. The Test* methods prompt the user through
 * BevAPI/CoreAPI, transform or project the picked geometry, and draw results back into
 * BevAPI.Viewport.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using DALVEREX.Genamo;
using Vector3D = devDept.Geometry.Vector3D;
using Point3D = devDept.Geometry.Point3D;
using Plane = devDept.Geometry.Plane;
using DALVEREX.DORROTRA;
using Interval = devDept.Geometry.Interval;
using Transformation = devDept.Geometry.Transformation;
using Align3D = devDept.Geometry.Align3D;
using Segment3D = devDept.Geometry.Segment3D;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{

    public partial class B3D5XV2Form : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        /// <summary>
        /// Groups lines into connected polylines; the input list is emptied as lines are consumed,
        /// and an empty input gives an empty result.
        /// </summary>
        private static List<Poly3d> Join3d(List<Line3d> upper)
        {
            List<Poly3d> res = new List<Poly3d>();

            // Each pass seeds a new polyline with whatever line is first in the remaining list.
            while (upper.Count > 0)
            {
                Poly3d pl = new Poly3d();
                pl.Add(upper[0]);
                upper.RemoveAt(0);
                while (FindNextAndRemove(upper, pl));
                res.Add(pl);
            }

            return res;
        }


        /// <summary>
        /// Appends to pl the remaining line whose endpoint lies nearest either end of pl, removing
        /// it from lines; returns false when the list is empty or nothing is within 0.1. Because pl
        /// may be reversed before appending, the final direction of a polyline is not tied to its
        /// seed line.
        /// </summary>
        private static bool FindNextAndRemove(List<Line3d> lines, Poly3d pl)
        {
            if (lines.Count <= 0) return false;

            int closest_index = -1;

            double closest_dist = double.MaxValue;

            for (int i = 0; i < lines.Count; i++)
            {
                Line3d l = lines[i];

                // The search measures distances in XY only, so lines that touch in plan but differ
                // in Z can still be joined.
                Point2d pl_p1 = new Point2d(pl.Start.x, pl.Start.y);
                Point2d pl_p2 = new Point2d(pl.End.x, pl.End.y);
                Point2d l_p1 = new Point2d(l.Start.x, l.Start.y);
                Point2d l_p2 = new Point2d(l.End.x, l.End.y);


                double d1 = pl_p1.Distance(l_p1), d2 = pl_p1.Distance(l_p2), d3 = pl_p2.Distance(l_p1), d4 = pl_p2.Distance(l_p2);


                double dist = Calc.Min(d1, d2, d3, d4);


                if (dist < closest_dist)
                {
                    closest_index = i;
                    closest_dist = dist;
                }
            }

            // Example: pl ends at (10,0) and a line starts at (10,0.05); the XY gap is 0.05, which
            // is within 0.1, so it is joined; a gap of 0.2 would end the chain.
            if (closest_index < 0 || closest_dist > 0.1) return false;


            Line3d o = lines[closest_index];


            // Orientation is chosen by full 3D distance, unlike the XY selection above; on ties
            // the earlier branch wins.
            double c1 = pl.Start.Distance(o.Start), c2 = pl.Start.Distance(o.End), c3 = pl.End.Distance(o.Start), c4 = pl.End.Distance(o.End);

            // Line start meets polyline start: pl is reversed so that its old start becomes the
            // end, then the line is appended unchanged.
            if (c1 <= c2 && c1 <= c3 && c1 <= c4)
            {
                pl.Reverse();
                pl.Add(o);
                lines.RemoveAt(closest_index);
            }


            else if (c2 <= c1 && c2 <= c3 && c2 <= c4)
            {
                // Line end meets polyline start: both are reversed so the line's old end lands on
                // pl's new end.
                pl.Reverse();
                o.Reverse();
                pl.Add(o);
                lines.RemoveAt(closest_index);
            }
            else if (c3 <= c1 && c3 <= c2 && c3 <= c4)
            {
                // Line start meets polyline end: this is already the right orientation, so it is
                // appended as-is.
                pl.Add(o);
                lines.RemoveAt(closest_index);
            }


            else
            {
                // Only the line's end meets the polyline end, so just the line is reversed before
                // appending.
                o.Reverse();
                pl.Add(o);
                lines.RemoveAt(closest_index);
            }
            return true;
        }

        /// <summary>
        ///   Decides if a point on a plane is 'above' another planar entity if seen by the Z-axis.
        ///   A better solution would be to do rayshooting against polygons
        /// </summary>
        private static void SortLinesUpperLower(List<Line3d> projected_lines, List<Line3d> upper, List<Line3d> lower)
        {
            // Calculate if line is upper line or down line
            for (int i = 0; i < projected_lines.Count; i++)
            {
                Line3d line = projected_lines[i];
                Point3d pos = line.MidPoint;
                Point2d pos2d = new Point2d(pos.x, pos.y);

                // A line stays upper unless some other line passes under its midpoint in XY at a
                // strictly greater Z; lines lying at equal heights do not demote each other. This
                // is a pairwise O(n²) test.
                bool found_none_higher = true;

                for (int j = 0; j < projected_lines.Count; j++)
                {
                    if (j != i)
                    {
                        Line3d line2 = projected_lines[j];
                        Line2d line2_2d = new Line2d(line2.Start.x, line2.Start.y, line2.End.x, line2.End.y);

                        double dist_2d = line2_2d.Distance(pos2d);


                        // 0.001 is the XY tolerance for treating the other line as passing through
                        // this midpoint; param in [0,1] keeps the hit within that segment rather
                        // than on its extension.
                        if (dist_2d <= 0.001)
                        {
                            double param = line2_2d.Param(pos2d);

                            if (param >= 0 && param <= 1)
                            {
                                // The other line's height at this XY is found, snapped to its
                                // closest point and checked again against its own 3D parameter
                                // range before the heights are compared.
                                double z = line2.GetZ(pos.x, pos.y);
                                Point3d p2 = new Point3d(pos.x, pos.y, z);
                                p2 = line2.ClosestPointInfinite(p2);
                                double param2 = line2.Param(p2);
                                if (param2 >= 0 && param2 <= 1 && p2.Z > pos.Z)
                                {
                                    found_none_higher = false;
                                    break;
                                }
                            }
                        }
                    }

                }

                if (found_none_higher) upper.Add(line);
                else lower.Add(line);
            }
        }

        /// <summary>
        /// Returns the pieces of l1 that are not overlapped by any polygon edge lying on l1's
        /// infinite line, using 0.001 as the collinearity tolerance. Arcs are tested by their
        /// chords. With no overlap, l1 itself is returned; if it is fully covered, the list is
        /// empty.
        /// </summary>
        private static List<Line2d> TrimLine(Line2d l1, Poly2d pl)
        {
            List<Line2d> res = new List<Line2d>();
            double d = 0.001;
            List<Interval> trim_params = new List<Interval>();

            foreach (Arc2d arc in pl)
            {
                Line2d l2 = new Line2d(arc.Start, arc.End);
                // Both endpoints of the edge must lie on the line through l1; otherwise the edge
                // only crosses l1 and does not cover any of it.
                if (l1.DistanceInfinite(l2.Start) <= d && l1.DistanceInfinite(l2.End) <= d)
                {
                    Interval trim_param = TrimLine(l1, l2);
                    // Zero-length intervals, including the (-1,-1) result for edges outside l1,
                    // are dropped here.
                    if (trim_param.Length > 0) trim_params.Add(trim_param);
                }
            }

            // Sorting by the left parameter lets the pass below merge overlapping or touching
            // intervals in one sweep.
            trim_params.Sort((a, b) => a.Left.CompareTo(b.Left));



            if (trim_params.Count <= 0)
            {
                res.Add(l1);
                return res;
            }


            List<Interval> cleand_params = new List<Interval>();

            cleand_params.Add(trim_params[0]);

            // Example: [0.2,0.4] and [0.3,0.6] merge into [0.2,0.6]; a following [0.7,0.8] starts
            // a new interval.
            for (int i = 1; i < trim_params.Count; i++)
            {
                if (trim_params[i].Left <= cleand_params[cleand_params.Count - 1].Right)
                {
                    cleand_params[cleand_params.Count - 1] = new Interval(cleand_params[cleand_params.Count - 1].Left, Math.Max(cleand_params[cleand_params.Count - 1].Right, trim_params[i].Right));
                }
                else
                {
                    cleand_params.Add(trim_params[i]);
                }
            }


            // The uncovered gaps are emitted from start to end. For l1 = (0,0)-(10,0) covered over
            // [0.2,0.6], the result is (0,0)-(2,0) and (6,0)-(10,0). A gap at either end exists
            // only if coverage stops short of 0 or 1.
            if (cleand_params[0].Left > 0)
            {
                res.Add(new Line2d(l1.Start, l1.Eval(cleand_params[0].Left)));

            }

            for (int i = 1; i < cleand_params.Count; i++)
            {
                res.Add(new Line2d(l1.Eval(cleand_params[i - 1].Right), l1.Eval(cleand_params[i].Left)));
            }


            if (cleand_params[cleand_params.Count - 1].Right < 1)
            {
                res.Add(new Line2d(l1.Eval(cleand_params[cleand_params.Count - 1].Right), l1.End));
            }

            return res;

        }

        /// <summary>
        /// Maps l2 onto l1's parameter space and clamps it to [0,1], giving the part of l1 that l2
        /// covers; (-1,-1) means no overlap.
        /// </summary>
        private static Interval TrimLine(Line2d l1, Line2d l2)
        {
            double i = l1.Param(l2.Start);
            double j = l1.Param(l2.End);

            // Parameters within Calc.Equals tolerance of 0 or 1 are snapped, so an edge ending
            // exactly at l1's endpoint does not leave a tiny sliver.
            if (Calc.Equals(i, 0)) i = 0;
            if (Calc.Equals(i, 1)) i = 1;
            if (Calc.Equals(j, 0)) j = 0;
            if (Calc.Equals(j, 1)) j = 1;


            // The parameters are ordered so that i <= j, which the range cases below rely on.
            if (j < i)
            {
                l2.Reverse();
                Calc.Swap(ref i, ref j);
            }
            

            // Both parameters lie on the same side outside l1, so the segments do not overlap.
            if (i < 0 && j < 0) return new Interval(-1, -1);
            if (i > 1 && j > 1) return new Interval(-1, -1);

            // Example: i = -0.5, j = 0.3 clamps to (0, 0.3); an l2 spanning past both ends falls
            // through to (0, 1).
            if (i < 0 && j <= 1) return new Interval(0, j);
            if (i >= 0 && j > 1) return new Interval(i, 1);

            if (i >= 0 && j <= 1) return new Interval(i, j);
            if (i <= 0 && j >= 1) return new Interval(0, 1);




            return new Interval(-1, -1);

        }

        /// <summary>
        /// Draws count red radius lines from the centre of a picked circle, spaced evenly around
        /// the circle's plane. For example, count 4 gives 0°, 90°, 180° and 270°, starting along
        /// the plane's X axis.
        /// </summary>
        private static void TestCirclePoints()
        {
            Circle circle = BevAPI.GetEntity(L.b3d5xv2form.testcirclepoints.selectcircle_xcap) as Circle;
            double r = circle.Radius;

            int count = 4;

            CoreAPI.GetInt(ref count, L.b3d5xv2form.testcirclepoints.nrofpoints_xcap);

            Plane pl = circle.Plane;

            double angle = 360.0 / count;

            for (int i = 0; i < count; i++)
            {
                double a = i * angle;

                Vector3D vec = pl.AxisX.Clone() as Vector3D;
                Vector3d dir = new Vector3d(vec.X, vec.Y, vec.Z);


                dir.Length = r;

                // The radius vector is rotated about the circle plane's normal, so the spokes stay
                // in the circle's plane even when it is tilted.
                dir = dir.GetRotated(a * Math.PI / 180, new Vector3d(pl.AxisZ.X, pl.AxisZ.Y, pl.AxisZ.Z), true);

                Point3D p = new Point3D(circle.Center.X + dir.x, circle.Center.Y + dir.y, circle.Center.Z + dir.z);

                BevAPI.Viewport.Add(new Line(circle.Center, p), Color.Red);
            }


        }

        /// <summary>
        /// Builds a part from the current 3D scene and a 2D region, wraps it in a one-entry cut
        /// order at the viewport zero point, and runs CommandProcess2 on it.
        /// </summary>
        private static void TestProcess()
        {
            EntityPart part = CommandCreatePart.CreatePart4Internal(true, false);

            using (MemoryStream ms = new MemoryStream())
            {
                // The whole viewport is serialized into memory and stored on the part as
                // Bev5XData, together with the current stock.
                SaveLoad.Save(BevAPI.Viewport ,ms);
                ms.Position = 0;

                part.Part.Part.Bev5XData = ms.ToArray();
                part.Part.Part.Bev5XStock  = StockForm.GetStock();
            }

            Region2d r = CommandCreatePart.Create2DPart(true);

            // The part's geometry is replaced by one PartPoly per polygon of the new 2D region,
            // each with no contour flags.
            part.Part.Part.Geometry.Clear();

            part.Part.Part.Original = r;
            part.Part.Part.Bev5XCurves = false;


            foreach (Poly2d pl in r)
            {
                PartPoly pt = new PartPoly(pl) {ContourFlags = ContourFlags.None};
                part.Part.Part.Geometry.Add(pt);
            }



            EntityCutOrder cutOrder = new EntityCutOrder();

            // A lone list node with no neighbours holds the part, because the cut order is built
            // from linked nodes.
            DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> node = new LinkListNode<DALVEREX.DORROTRA.Entity>();
            node.Prev = null;
            node.Next = null;
            node.Data = part;

            cutOrder.Add(node);
            cutOrder.ZeroPoint = new ZeroPoint(BevAPI.Viewport.ZeroPoint.X, BevAPI.Viewport.ZeroPoint.Y, (BevAPI.Viewport.ZeroPoint.Z));


            CommandProcess2 cmd2 = new CommandProcess2();
            cmd2.Apply(cutOrder, null, null);


        }

        /// <summary>
        /// Wraps picked planar curves onto a tube whose profile is a picked planar body and whose
        /// length comes from a picked axis. The scene is moved into a local frame, each curve is
        /// wrapped with TubeFeatureWrap, and the resulting 3D paths are mapped back and drawn as
        /// blue contours.
        /// </summary>
        private static void TestWrap()
        {


            SelectExtrude e = new SelectExtrude(L.b3d5xv2form.testwrap.selectaxis_xcap);

            e.Run();

            Line axis = e.Axis.Clone() as Line;
            ICurve body = e.SelectedCurve;

            if (body == null) return;

            Plane p;

            // The profile body must be planar within 0.1; its plane p becomes the base of the
            // tube's cross-section.
            if (!body.IsPlanar(0.1, out p))
            {
                MessageBox.Show(L.b3d5xv2form.notplanar);
                return;
            }

            Poly2d project = CommandExport.Project(body, p, p.AxisZ, 0.001);

            if (project == null)
            {
                MessageBox.Show(L.b3d5xv2form.projectionfailed);
                return;
            }


            // The curves to wrap are picked only after the axis and body, because GetCurves starts
            // a new selection.
            List<ICurve> curves = GetCurves();

            CompositeCurve compositeCurve = new CompositeCurve(curves, true);

            Plane axis_plane;


            // A single straight curve has no plane of its own, so one is built through its ends
            // and the foot of its start on p. This fails and is reported when the three points are
            // collinear.
            if (compositeCurve.IsLinear(0.1, out Segment3D seg))
            {
                Point3D p2 = p.PointAt(p.Project(seg.P0));

                try
                {
                    axis_plane = new Plane(seg.P0, seg.P1, p2);
                }
                catch
                {
                    MessageBox.Show(L.b3d5xv2form.notplanar);
                    return;
                }
            }
            else if (!compositeCurve.IsPlanar(0.1, out axis_plane))
            {
                MessageBox.Show(L.b3d5xv2form.notplanar);
                return;
            }

            // The curve plane has to stand perpendicular to the profile plane, to within 0.01 rad.
            if (!Calc.Equals(Vector3D.AngleBetween(p.AxisZ, axis_plane.AxisZ),  Math.PI/2 , 0.01)) // lämplighetsprövning av knattet :)
            {
                MessageBox.Show(L.b3d5xv2form.notnormal);
                return;
            }



            // The profile centroid becomes p's origin, so the tube's cross-section is centred on
            // the world origin after alignment.
            Point2d ppts = project.Centroid;
            p.Origin = p.PointAt(ppts.x, ppts.y);

            Transformation transformation = new Align3D(p, Plane.XY);
            axis.Project(compositeCurve.StartPoint, out double _);
            axis.TransformBy(transformation);


            // If the aligned axis points below Z = 0, p is flipped so the axis runs along +Z.
            if (axis.EndPoint.Z < 0)
            {
                p.Flip();
                transformation = new Align3D(p, Plane.XY);
               
            }

            // The axis is re-cloned from the selection so that it gets the final transformation
            // only once.
            axis = e.Axis.Clone() as Line;

            axis.TransformBy(transformation);


            axis_plane.TransformBy(transformation);

            Transformation t_rot = new Transformation();
            Vector3D vec = new Vector3D(Point3D.Origin, axis_plane.Origin);

            // Rotating about Z by -(angle + π/2) moves the curve plane's origin onto the −Y
            // direction. For example, an origin on +X (angle 0) is turned by −90°.
            t_rot.Rotation(-(vec.AngleInXY + Math.PI / 2), Vector3D.AxisZ, Point3D.Origin);
            transformation = t_rot * transformation;

            // From here on, wrap curves are projected onto world XZ in the aligned frame.
            axis_plane = Plane.XZ;



            compositeCurve = compositeCurve.Clone() as CompositeCurve;
            compositeCurve.TransformBy(transformation);
            axis.Project(compositeCurve.StartPoint, out double _);


            // The body is cloned before transforming so that the user's entity stays in place.
            body = (body as Entity).Clone() as ICurve;
            (body as Entity).TransformBy(transformation);

         


            // This projection onto XY is the tube's cross-section profile; it is forced closed and
            // clockwise before the tube is built.
            project = CommandExport.Project(body, Plane.XY, Plane.XY.AxisZ, 0.001);

            if (project == null)
            {
                MessageBox.Show(L.b3d5xv2form.projectionfailed);
                return;
            }

            project.Closed = true;



            project.Direction = Direction.Clockwise;

            // The tube length is the picked axis length, with its section placed at the origin.
            Cam2d2.Tube.EntityTube et = new Cam2d2.Tube.EntityTube(project, axis.Length(), Point2d.Origo, true);
            Cam2d2.Tube.Tube3d tube3d = new Cam2d2.Tube.Tube3d(et, true);

            // The inverse is used later to carry the wrapped paths back into model coordinates.
            Transformation invert_trans = transformation.Clone() as Transformation;
            invert_trans.Invert();

            CamAPI.GetMatMacOrDefault(out Material2 _, out Machine2 mach);
            mach.TubeDirection = 0;

            // find start point


            Point2d start = null;

            // Splitting arcs into Y-monotone pieces makes the piece endpoints include every Y
            // extreme, so the lowest-Y endpoint is the profile's lowest point.
            foreach (Arc2d arc in project)
            {
                foreach (Arc2d monotone_arc in arc.MakeYMonotone())
                {
                    if (start == null || monotone_arc.Start.y < start.y) start = monotone_arc.Start;
                    if (start == null || monotone_arc.End.y < start.y) start = monotone_arc.End;
                }
            }

            // The start point receives the same rotate-and-mirror mapping as the projected curves
            // below, so both are in one unrolled frame.
            Point2d wrap_start = new Point2d(start);
            wrap_start.Rotate(-Math.PI / 2, et.pos);
            wrap_start.Mirror(Point2d.Origo, Point2d.XAxis);


            Vector2d vec2 = new Vector2d(Point2d.Origo, start);
            double wrap_angle = vec2.Angle;

            double len = 0, seamlen = 0;

            List<ICurve> wrap_center_curves = new List<ICurve>();

            // Each curve is cloned, transformed, projected onto XZ, mapped into the unrolled frame
            // and turned into a wrap feature on the tube.
            foreach (ICurve curve_temp in curves)
            {
                ICurve curve = curve_temp.Clone() as ICurve;
                (curve as Entity).TransformBy(transformation);

                Poly2d curve_projected = CommandExport.Project(curve, axis_plane, axis_plane.AxisZ, 0.001);

                if (curve_projected != null)
                {
                    curve_projected.Rotate(-Math.PI / 2, et.pos);
                    curve_projected.Mirror(Point2d.Origo, Point2d.XAxis);


                    len += curve_projected.Length;

                    Cam2d2.Tube.TubeFeatureWrap wrap = new Cam2d2.Tube.TubeFeatureWrap(curve_projected, wrap_start.x - et.pos.x, wrap_angle, wrap_start, false, 0.001);



                    et.Features.Add(wrap);


                    // The feature geometry is a chain of 3D segments; the first start plus every
                    // end gives the polyline's points in order.
                    List<Cam2d2.Tube.FeatureGeometry> lst = wrap.GetGeometry(et, tube3d, out _, Cam2d2.Tube.GeometryFlags.None);

                    List<Point3D> pts = new List<Point3D>();
                    
                    
                    
                    pts.Add(new Point3D(lst[0].Start.X, lst[0].Start.Y, lst[0].Start.Z));

                    foreach (Cam2d2.Tube.FeatureGeometry feature in lst)
                        pts.Add(new Point3D(feature.End.x, feature.End.y, feature.End.z));


                   



                    LinearPath path = new LinearPath(pts.ToArray());

                    // The path is mapped back from the local frame into model space.
                    path.TransformBy(invert_trans);

                    wrap_center_curves.Add(path);


                    seamlen += path.Length();



                }

            }






            // Wrapped paths from separate curves are merged into continuous composite curves
            // before they are drawn.
            List<CompositeCurve> center = SelectFaces.MergeCurves(wrap_center_curves);


            foreach (CompositeCurve comp_curve in center)
            {

                
                CompCurve c = new CompCurve(comp_curve);

                List<Point3D> p_pts = c.Flatten2(0.0001);


               // Ends within 0.001 of each other are closed exactly by repeating the first point.
               if (   p_pts[0].DistanceTo(p_pts[p_pts.Count - 1]) < 0.001 )    
                    p_pts.Add(p_pts[0]);


                LinearPath path = new LinearPath(p_pts);

                EntityContour contour = new EntityContour(BevAPI.CreateCompositeCurve(path));
                // The flattened polyline is arc-fitted at 0.001 and then closed within 0.1 before
                // being shown in blue with weight 2.
                contour = contour.ArcFit(0.001);
                BevAPI.CloseCurve(contour, 0.1);
                contour.Visible = true;
                contour.LineWeight = 2;
                contour.LineWeightMethod = colorMethodType.byLayer;
                contour.Color = Color.Blue;


                BevAPI.Viewport.Add(contour, Color.Blue);

            }


           


 

        }

        /// <summary>
        /// Prompts for curve entities and returns their individual curves; composite curves are
        /// split into their members. Returns an empty list if nothing is picked.
        /// </summary>
        private static List<ICurve> GetCurves()
        {

            List<ICurve> curves = new List<ICurve>();

            List<Entity> entities = BevAPI.SelectEntitites(LTF.SelectCurves, ent => ent is ICurve);

            if (entities.Count <= 0) return curves;

            foreach (Entity e in entities)
            {
                if (e is CompositeCurve)
                {
                    foreach (ICurve c in (e as CompositeCurve).GetIndividualCurves())
                        curves.Add(c);
                }
                else
                    curves.Add(e as ICurve);
            }


            return curves;

        }


        private static void TestTriangles()
        {
        }


        /// <summary>
        /// Intersects the first two selected entities as Breps and draws the intersection loops in
        /// red. It expects at least two selected entities, both of which are Breps.
        /// </summary>
        private static void TestIntersect()
        {
            SelectEntities2 se2 = new SelectEntities2(LTF.SelectSurfaces);

            se2.Run();

            List<Brep> breps = new List<Brep>();

            foreach (Entity e in BevAPI.Viewport.Entities)
            {
                if (e.Selected) breps.Add(e as Brep);
            }


            Brep.IntersectionLoops(breps[0], breps[1], out ICurve[] res);

            foreach (ICurve c in res)
            {
                BevAPI.Viewport.Add((Entity)c, Color.Red);
            }

        }

        /// <summary>
        /// Moves the whole scene so that a plane through three picked points is aligned with a
        /// plane through three typed target points.
        /// </summary>
        private static void Test3PAlign()
        {

            double x = 0, y = 0, z = 0;

            Point3D p1 = BevAPI.GetPoint(L.b3d5xv2form.test3paling.getp1);
            // x, y and z are passed by ref and reused, so each later prompt starts with the
            // previously typed values.
            CoreAPI.GetDouble(ref x, L.b3d5xv2form.test3paling.x_xcap);
            CoreAPI.GetDouble(ref y, L.b3d5xv2form.test3paling.y_xcap);
            CoreAPI.GetDouble(ref z, L.b3d5xv2form.test3paling.z_xcap);

            Point3D p1_t = new Point3D(x, y, z);
            
            
            Point3D p2 = BevAPI.GetPoint(L.b3d5xv2form.test3paling.getp2);
            CoreAPI.GetDouble(ref x, L.b3d5xv2form.test3paling.x2_xcap);
            CoreAPI.GetDouble(ref y, L.b3d5xv2form.test3paling.y2_xcap);
            CoreAPI.GetDouble(ref z, L.b3d5xv2form.test3paling.z2_xcap);



            Point3D p2_t = new Point3D(x, y, z);


            Point3D p3 = BevAPI.GetPoint(L.b3d5xv2form.test3paling.getp3);
            CoreAPI.GetDouble(ref x, L.b3d5xv2form.test3paling.x3_xcap);
            CoreAPI.GetDouble(ref y, L.b3d5xv2form.test3paling.y3_xcap);
            CoreAPI.GetDouble(ref z, L.b3d5xv2form.test3paling.z3_xcap);

            Point3D p3_t = new Point3D(x, y, z);


            Plane pl1 = new Plane(p1, p2, p3);
            Plane pl2 = new Plane(p1_t, p2_t, p3_t);


            // Align3D maps one plane frame onto the other without scaling. p2 and p3 land exactly
            // on their targets only when both point triangles have the same shape and size.
            BevAPI.TransformAll(new Align3D(pl1, pl2));


        }



        private static void TestSurfaceNormalToolpaths()
        {
           
        }

        /// <summary>
        /// Times a visibility test over every triangle in a 3D grid, shows the hidden ones in red
        /// and reports the counts.
        /// </summary>
        private static void TestGridTraversal()
        {

            Stopwatch s = Stopwatch.StartNew();


            GeometryGrid3d<Triangle3d> grid = BevAPI.CollectTriangles(out Extents3d _, null, 20);

            Random rnd = new Random();

            

            int cnt = 0;
            int cnt_hidden = 0;

            List<Triangle3d> triangles = grid.ToList();
            List<Triangle3d> hidden = new List<Triangle3d>();

            foreach (Triangle3d t in triangles)
            {
                // Progress is written to Self.Text before each test, so the count shown lags the
                // work by one triangle.
                Self.Text = s.Elapsed.TotalSeconds + " s. Triangles: " + cnt + " out of " + triangles.Count + " hidden: " + cnt_hidden;
                cnt++;
                if (IsHidden(t, grid, 5, 20, rnd))
                {
                    cnt_hidden++;
                    hidden.Add(t);
                }

            }

            foreach (Triangle3d t in hidden)
            {
           
                    devDept.Eyeshot.Entities.Triangle tr = new devDept.Eyeshot.Entities.Triangle(new Point3D(t.p1.x, t.p1.y, t.p1.z), new Point3D(t.p2.x, t.p2.y, t.p2.z), new Point3D(t.p3.x, t.p3.y, t.p3.z));


                BevAPI.Viewport.Entities.Add(tr, 0, Color.Red);
            }

           

            MessageBox.Show(s.Elapsed.TotalSeconds + " s. Triangles: " + triangles.Count + " visbile: " + (triangles.Count - cnt_hidden) + "  hidden: " + cnt_hidden);
        }

        /// <summary>
        /// Treats a triangle as hidden only if every sampled ray from its centroid and three
        /// vertices hits another triangle. The first unblocked ray returns false at once.
        /// </summary>
        private static bool IsHidden(Triangle3d tr, GeometryGrid3d<Triangle3d> grid, int cnt, int cnt2, Random rnd)
        {
            List<Point3d> test_points = new List<Point3d>();

            test_points.Add(tr.Centroid);
            test_points.Add(tr.p1);
            test_points.Add(tr.p2);
            test_points.Add(tr.p3);


            int added = 0;

            foreach (Point3d p in test_points)
            {

                List<Point3d> points = new List<Point3d>();
                
                // The centroid gets twice as many rays as each vertex; with cnt2 = 20 that is 40 +
                // 3 × 20 = 100 rays in total.
                if (added == 0)
                {
                    points = Calc.PointsVector(p, tr.Normal, cnt2 * 2, rnd);
                    added++;
                }
                else
                    points = Calc.PointsVector(p, tr.Normal, cnt2, rnd);

                foreach (Point3d np in points)
                {
                    Line3d l = new Line3d(p, np);
                    bool intersects = false;

 

                    // The grid is walked along each ray's direction from its start point, and each
                    // triangle in the visited cells is tested.
                    grid.Traverse(l.Start, l.DirectionNormalized, (Triangle3d t, int gx, int gy, int gz) =>
                    {
                        // The triangle under test is skipped so that a ray is not counted as
                        // blocked by its own face.
                        if (t == tr) return false;

                        if (Intersect3d.TriangleLineParametric(t, l, out double _p))
                        {
                            // Requiring a positive parameter ignores hits at the start point
                            // itself, such as neighbours that share the vertex being tested.
                            if (_p > 0)
                            {
                                intersects = true;
                                return true;
                            }
                        }


   
                        return false;

                        
                    });


                    if (!intersects) return false;
                }



            }

            return true;

        }



        /// <summary>
        /// Samples a point uniformly over the triangle. The square root of e1 keeps the density
        /// even instead of clustering near p1. Example: e1 = 0.25 and e2 = 0.5 give weights 0.5,
        /// 0.25 and 0.25, which sum to 1.
        /// </summary>
        private static Point3d RandomPoint(Triangle3d tr, Random rnd)
        {
            // Generate random barycentric coordinates
            double e1 = rnd.NextDouble();
            double e2 = rnd.NextDouble();

            Point3d p = new Point3d
            {
                x = (1 - Math.Sqrt(e1)) * tr.p1.x +
                    Math.Sqrt(e1) * (1 - e2) * tr.p2.x +
                    Math.Sqrt(e1) * (e2) * tr.p3.x,

                y = (1 - Math.Sqrt(e1)) * tr.p1.y +
                    Math.Sqrt(e1) * (1 - e2) * tr.p2.y +
                    Math.Sqrt(e1) * (e2) * tr.p3.y,

                z = (1 - Math.Sqrt(e1)) * tr.p1.z +
                    Math.Sqrt(e1) * (1 - e2) * tr.p2.z +
                    Math.Sqrt(e1) * (e2) * tr.p3.z
            };


            return p;


        }

        /// <summary>
        /// Returns a short line from a random point in the triangle, with each end coordinate
        /// offset by a value in [-0.5, 0.5).
        /// </summary>
        private static Line3d RandomLine(Triangle3d tr, Random rnd)
        {
            Point3d start = RandomPoint(tr, rnd);
            return new Line3d(start, new Point3d(start.x + rnd.NextDouble() - 0.5, start.y + rnd.NextDouble() - 0.5, start.z + rnd.NextDouble() - 0.5));
        }
    }
}
