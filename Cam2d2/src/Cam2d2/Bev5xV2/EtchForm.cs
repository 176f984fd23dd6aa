/*
 * Builds an etching toolpath by draping a 2D pattern over the model's triangles and turning depth
 * into feed rate. The constructor gathers all triangles. When the form is shown, CollectTriangles
 * rotates them by minus Angle into a spatial grid and records their extents in Box, which also
 * fills the Left, Right, Front, Back and Bottom fields. Calculate builds 2D paths inside the area,
 * either hatch rows from the pocketer or offset rings, optionally merged into a spiral. It drapes
 * each segment with DropFree and stores the 3D results in Rows and the preview entities in Ents.
 * Export turns Rows into part polylines whose node feeds run between MinFeed and MaxFeed by
 * height, so Calculate must run before Export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using devDept.Eyeshot.Entities;

using DALVEREX.Genamo;
using devDept.Geometry;
using devDept.Eyeshot.Control;
using devDept.Eyeshot;
using System.Drawing;
using DALVEREX.DORROTRA;
using Entity = devDept.Eyeshot.Entities.Entity;
using Region = devDept.Eyeshot.Entities.Region;
using ProgressBar = System.Windows.Forms.ProgressBar;


namespace Cam2d2.Bev5xV2
{
    public class EtchForm : NonModalForm
    {
        /// <summary>
        /// Every triangle gathered in the constructor, kept as collected so the grid can be rebuilt
        /// from it when Angle changes.
        /// </summary>
        List<Triangle3d> AllTriangles = new List<Triangle3d>();
        /// <summary>
        /// Extents of the rotated triangles, set when the form is shown and shrunk back by the grid
        /// padding. Its top Z is the start height of draped lines and the height that maps to
        /// MaxFeed on export.
        /// </summary>
        DALVEREX.Genamo.Extents3d Box;
        /// <summary>
        /// Area used for toolpath generation: either the typed box, in which case it is the same
        /// reference as BoxRegion, or a region built from picked contours.
        /// </summary>
        Region2d AreaRegion;
        /// <summary>
        /// Last region built from the typed box. Reference equality with AreaRegion tells
        /// Calculate_Click that no contour region is active.
        /// </summary>
        Region2d BoxRegion;
        /// <summary>
        /// Spatial grid over the triangles rotated by minus Angle. The drape methods query it, so
        /// segments must be rotated into the same frame before draping.
        /// </summary>
        GeometryGrid3d<Triangle3d> Triangles;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Spacing between hatch rows and between offset rings. Contour export also uses twice this
        /// value as the distance limit for linking loops.
        /// </summary>
        private UniEdit Stepover;
        private GroupBox groupBox1;
        private Button SpecifyArea;
        /// <summary>
        /// Left, Right and Bottom hide the inherited Control properties of the same names, so
        /// inside this class they always refer to the edit controls.
        /// </summary>
        private UniEdit Left;
        private UniEdit Bottom;
        private UniEdit Front;
        private UniEdit Back;
        private UniEdit Right;
        /// <summary>
        /// Preview entities added to the viewport by the last calculation. They are removed before
        /// each new calculation and on Close.
        /// </summary>
        List<Entity> Ents = new List<Entity>();
        /// <summary>
        /// Feed assigned to nodes at the Bottom height. MaxFeed is the feed at the top of Box, and
        /// heights in between interpolate linearly.
        /// </summary>
        private UniEdit MinFeed;
        private UniEdit MaxFeed;
        /// <summary>
        /// Pattern direction in degrees. The grid is built in a frame rotated by minus this angle,
        /// and every segment is rotated the same way before draping.
        /// </summary>
        private UniEdit Angle;
        /// <summary>
        /// One 3D polyline per 2D path, made of that path's draped segments in order. Both export
        /// methods read only this list.
        /// </summary>
        List<Poly3d> Rows = new List<Poly3d>();
        /// <summary>
        /// Translucent mesh that shows the area volume from Bottom up to the model top. UpdateBox
        /// rebuilds it.
        /// </summary>
        Mesh AreaBox = null;
        private Button Calculate;
        private Button ExportToolpath;
        /// <summary>
        /// Close hides Form.Close, so Close_Click calls base.Close to reach the method.
        /// </summary>
        private Button Close;
        private ProgressBar progressBar1;
        /// <summary>
        /// Length trimmed off the start of a loop before it is linked by a biarc in contour export.
        /// </summary>
        private UniEdit JoinDist;
        private GroupBox groupBox2;
        /// <summary>
        /// Limit on offset ring distance for Contour and Spiral. 0 fills the area and a negative
        /// value grows the region outward.
        /// </summary>
        private UniEdit Offset;
        private RadioButton PSpiral;
        private RadioButton PHatch;
        private RadioButton PContour;
        private RadioButton PCross;
        /// <summary>
        /// Tolerance shared by the static drape methods for line fitting and by offsetting and
        /// flattening. Calculate_Click copies Accuracy into it, and because it is static every form
        /// instance shares it.
        /// </summary>
        static double ACC = 0.001;
        private UniEdit Accuracy;

        /// <summary>
        /// Collects all triangles while an info window is shown, then sets the default pattern
        /// values. The grid is not built until the form is shown.
        /// </summary>
        public EtchForm()
        {
            InitializeComponent();
            var gWindow = BevAPI.ShowNonModalInfo(LTF.Working, "Collecting Triangles");
            AllTriangles = BevAPI.GetTriangles(null, true);
            gWindow.Dispose();

            Stepover.Value = 3;
            JoinDist.Value = 10;
            MinFeed.Value = 50;
            MaxFeed.Value = 300;
            Offset.Value = 0;
        }

        /// <summary>
        /// Returns a grid of the triangles rotated by rot radians about the Z axis through the
        /// origin, and the padded box around them in bb. The progress bar tracks both the rotation
        /// pass and the insertion pass and is reset to 0 at the end.
        /// </summary>
        public GeometryGrid3d<Triangle3d> CollectTriangles(List<Triangle3d> triangles, double rot, out DALVEREX.Genamo.Extents3d bb, int cnt = 20)
        {
            var grid = new GeometryGrid3d<Triangle3d>();
            bb = new Extents3d();

            List<Triangle3d> tris = new List<Triangle3d>();

            // Rotates a copy of each triangle about Z and builds the bounding box from the rotated
            // copies. The box is grown by 1 so the grid covers boundary triangles.
            progressBar1.Maximum = triangles.Count - 1;
            for (int i = 0; i < triangles.Count; i++)
            {
                progressBar1.Value = i;
                Triangle3d t = new Triangle3d(triangles[i]);
                t.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, rot));
                bb.Append(t.p1.x, t.p1.y, t.p1.z);
                bb.Append(t.p2.x, t.p2.y, t.p2.z);
                bb.Append(t.p3.x, t.p3.y, t.p3.z);
                tris.Add(t);
            }
            bb.Offset(1);

            // The grid is sized only after every triangle has been rotated and appended to the
            // box, so each triangle added afterwards lies inside it.
            grid.Reset(bb, cnt);
            progressBar1.Maximum = tris.Count - 1;
            for (int i = 0; i < tris.Count; i++)
            {
                progressBar1.Value = i;
                Triangle3d t = tris[i];
                grid.Add(t);
            }
            progressBar1.Value = 0;
            return grid;
        }

        /// <summary>
        /// Creates and runs an EtchEvent for this command.
        /// </summary>
        public static void Apply()
        {
            EtchEvent Event = new EtchEvent("Make Etch Toolpath");
            Event.Run();
        }


        /// <summary>
        /// Vertical plane through the two XY points. CreatePlane and CreatePlane2 differ only in
        /// the second cross-product vector, so their normals point opposite ways.
        /// </summary>
        static Plane3d CreatePlane(double x1, double y1, double x2, double y2)
        {
            Point3d p1 = new Point3d(x1, y1, 0);
            Point3d p2 = new Point3d(x2, y2, 0);
            Point3d p3 = new Point3d(x1, y1, 1);
            Vector3d v1 = new Vector3d(p1, p2);
            Vector3d v2 = new Vector3d(p2, p3);
            // Both vectors lie in the vertical plane through the line, so their cross product is a
            // horizontal normal perpendicular to the line.
            return new Plane3d(p1, v1.Cross(v2));
        }
        static Plane3d CreatePlane2(double x1, double y1, double x2, double y2)
        {
            Point3d p1 = new Point3d(x1, y1, 0);
            Point3d p2 = new Point3d(x2, y2, 0);
            Point3d p3 = new Point3d(x1, y1, 1);
            Vector3d v1 = new Vector3d(p1, p2);
            Vector3d v2 = new Vector3d(p1, p3);
            // For a line from (0,0) to (1,0), v1 is along X and v2 is along Z, so the normal lies
            // along the Y axis.
            return new Plane3d(p1, v1.Cross(v2));
        }

        /// <summary>
        /// Drapes a line that runs along X. It cuts the triangles with the vertical plane through
        /// the line, keeps the upper envelope of the sections in (x, z), and returns a 3D path at
        /// the line's start Y, or null when the skyline has no edges.
        /// </summary>
        static LinearPath Drop(Line l, GeometryGrid3d<Triangle3d> tris, double z)
        {
            Plane3d plane = CreatePlane(l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y);
            // The skyline keeps the highest of all sections at each position, which gives the
            // model's top profile along the line.
            var sky = new Skyline(0);
            // The line at height z seeds the skyline, so the upper envelope never drops below the
            // bottom limit.
            sky.Add(new Line2d(l.StartPoint.X, z,     l.EndPoint.X, z));
            // The clipping span is taken straight from the start and end X, so the line is
            // expected to run toward increasing X.
            double l1 = l.StartPoint.X, l2 = l.EndPoint.X;


            // The search box takes z as its far corner and is padded by 1, so triangles slightly
            // outside the line still get collected.
            Extents3d search = new Extents3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z, l.EndPoint.X, l.EndPoint.Y, z);
            search.Offset(1);
            foreach (var t in tris.Collect(search))
            {
                Line3d np;
                if (Intersect3d.PlaneTriangle(t, plane, out np, 0.001))
                {
                    // Sections are mapped to (x, z) and ordered left to right so the span tests
                    // below can compare X1 and X2 directly.
                    Line2d nn = new Line2d(np.Start.x, np.Start.z, np.End.x, np.End.z);
                    if (nn.X2 < nn.X1) nn.Reverse();
                    // Keeps only the part of each section inside the line's span [l1, l2]. Pieces
                    // are clipped with their own slope so the skyline keeps exact heights at the
                    // ends.
                    if (nn.X2 <= l1 || nn.X1 >= l2) continue;
                    if (nn.X1 < l1) nn.Start = new Point2d(l1, nn.GetY(l1));
                    if (nn.X2 > l2) nn.End = new Point2d(l2, nn.GetY(l2));

                    sky.Add(nn);
                }
            }
            var poly = sky.Compute();
            if (poly.EdgeCount > 0)
            {
                // The envelope is simplified with the shared ACC tolerance before it is turned
                // into 3D points.
                poly = poly.LineFit(ACC);
                List<Point3D> pln = new List<Point3D>();
                // Each skyline node, with x along the line and y as height, becomes a point at the
                // line's fixed Y.
                for (int i = 0; i < poly.NodeCount; i++) pln.Add(new Point3D(poly[i].X, l.StartPoint.Y, poly[i].y));

                return new LinearPath(pln);
            }

            return null;
        }

        /// <summary>
        /// Drapes a line of any XY direction to the model's top surface, bounded below by height z.
        /// It returns a 3D polyline mapped back through the vertical plane projDir, or null when
        /// the skyline has no edges.
        /// </summary>
        static LinearPath DropFree(Line l, GeometryGrid3d<Triangle3d> tris, double z)
        {
            
            // Here the vertical cut plane follows the line's real direction, so lines at any angle
            // can be draped.
            Plane3d plane = CreatePlane2(l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y);
            var projDir = new Plane( l.StartPoint, new Vector3D(plane.Normal.x, plane.Normal.y, plane.Normal.z ));
            Point3D pnt = new Point3D(l.StartPoint.X, l.StartPoint.Y, z);
            Point3D pnte = new Point3D(l.EndPoint.X, l.EndPoint.Y, z);
            // projDir is vertical, with its origin at the line start at height z, its X axis
            // toward the line end and its Y axis up. Projected points are therefore measured from
            // that origin along the line and upward.
            projDir = new Plane(pnt, new Vector3D(pnt, pnte), new Vector3D( 0,0,1));
            // The start projects to the plane origin, so pr is (0, 0) and eZ is 0. The end lies on
            // the plane's X axis, so pre has Y 0 and the seed line is the floor at height z.
            var pr = projDir.Project(new Point3D(l.StartPoint.X, l.StartPoint.Y, z));
            var pre = projDir.Project(new Point3D(l.EndPoint.X, l.EndPoint.Y, z));


            var sky = new Skyline(0);
            sky.Add(new Line2d(pr.X , pr.Y, pre.X , pre.Y));
            double l1 = pr.X, l2 = pre.X, eZ = pr.Y;
            // The swap guarantees l1 <= l2 for the span tests below.
            if (l2 < l1) Calc.Swap(ref l1, ref l2);

            Extents3d search = new Extents3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z, l.EndPoint.X, l.EndPoint.Y, z);
            search.Offset(1);
            // The search box spans the line in XY and from the start Z down to z, padded by 1, so
            // the grid returns only triangles near the line.
            foreach (var t in tris.Collect(search))
            {
                Line3d np;
                if (Intersect3d.PlaneTriangle(t, plane, out np, 0.001))
                {
                    var proj1 = projDir.Project(new Point3D(np.Start.x, np.Start.y, np.Start.z));
                    var proj2 = projDir.Project(new Point3D(np.End.x, np.End.y, np.End.z));
                    // Sections below the bottom limit are ignored whole, so dips under z follow
                    // the floor line instead of the model.
                    if(proj1.Y < eZ|| proj2.Y < eZ) continue;
                    // Sections are ordered by increasing along-line coordinate, so the span
                    // clipping compares X1 and X2 directly.
                    Line2d nn = new Line2d(proj1.X, proj1.Y, proj2.X, proj2.Y);
                    if (nn.X2 < nn.X1) nn.Reverse();
                    if (nn.X2 <= l1 || nn.X1 >= l2) continue;
                    if (nn.X1 < l1) nn.Start = new Point2d(l1, nn.GetY(l1));
                    if (nn.X2 > l2) nn.End = new Point2d(l2, nn.GetY(l2));

                    sky.Add(nn);
                }
            }
            var poly = sky.Compute();
            if (poly.EdgeCount > 0)
            {
                poly = poly.LineFit(ACC);
                List<Point3D> pln = new List<Point3D>();
                // Skyline coordinates are mapped back from the vertical plane (along-line, height)
                // to 3D.
                for (int i = 0; i < poly.NodeCount; i++) pln.Add( projDir.PointAt( poly[i].x, poly[i].y));

                return new LinearPath(pln);
            }

            return null;
        }

        /// <summary>
        /// Same as Drop for a line that runs along Y. It uses y as the along-line parameter and
        /// returns points at the line's start X.
        /// </summary>
        static LinearPath Drop90(Line l, GeometryGrid3d<Triangle3d> tris, double z)
        {
            Plane3d plane = CreatePlane(l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y);
            var sky = new Skyline(0);
            sky.Add(new Line2d(l.StartPoint.Y, z , l.EndPoint.Y, z));
            double l1 = l.StartPoint.Y, l2 = l.EndPoint.Y;


            Extents3d search = new Extents3d(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z, l.EndPoint.X, l.EndPoint.Y, z);
            search.Offset(1);
            foreach (var t in tris.Collect(search))
            {
                Line3d np;
                if (Intersect3d.PlaneTriangle(t, plane, out np, 0.001))
                {
                    Line2d nn = new Line2d(np.Start.y, np.Start.z, np.End.y, np.End.z);
                    if (nn.X2 < nn.X1) nn.Reverse();
                    if (nn.X2 <= l1 || nn.X1 >= l2) continue;
                    if (nn.X1 < l1) nn.Start = new Point2d(l1, nn.GetY(l1));
                    if (nn.X2 > l2) nn.End = new Point2d(l2, nn.GetY(l2));

                    sky.Add(nn);
                }
            }
            var poly = sky.Compute();
            if (poly.EdgeCount > 0)
            {
                poly = poly.LineFit(ACC);
                List<Point3D> pln = new List<Point3D>();
                for (int i = 0; i < poly.NodeCount; i++) pln.Add(new Point3D(l.StartPoint.X, poly[i].X, poly[i].y));

                return new LinearPath(pln);
            }

            return null;
        }

        /// <summary>
        /// Copies Accuracy into the shared ACC, removes the previous previews, settles which area
        /// to use, and dispatches. Contour and Spiral use offset rings limited by Offset, while
        /// Hatch and Cross Hatch use the pocketer.
        /// </summary>
        private void Calculate_Click(object sender, EventArgs e)
        {
            ACC = Accuracy.Value;
            Rows.Clear();
            foreach(var en in Ents)
                 BevAPI.Viewport.Entities.Remove(en);
               
            Ents.Clear();
            // Extents2d is built from Left, Front, Right and Back, and its polyline becomes the
            // typed region.
            Extents2d b = new Extents2d(Left.Value, Front.Value, Right.Value, Back.Value);
            var reg = new Region2d();
            reg.Add(b.ToPoly());
            // A region picked from contours overrides the Left/Right/Front/Back box and is reused
            // on later calculations until SpecifyArea clears it. The typed box is rebuilt each time.
            if (AreaRegion != null && !object.ReferenceEquals(AreaRegion, BoxRegion)) reg = AreaRegion;
            else AreaRegion = BoxRegion = reg;

            // Spiral goes through the offset path because it is built from the same offset rings.
            if (PContour.Checked || PSpiral.Checked)
            {
                CalculateOffsetMode(Offset.Value);
            }
            else
                CalculatePocketMode();
        }

        /// <summary>
        /// Hatch mode. The pocketer fills AreaRegion with parallel rows at Angle and Stepover
        /// spacing, and Cross Hatch appends a second set at Angle plus 90. Each row is flattened,
        /// and each segment is rotated into the grid frame, draped down to Bottom with DropFree,
        /// rotated back, drawn in red and appended to that row's 3D polyline. A row whose segments
        /// all fail to drape still adds an empty Poly3d to Rows.
        /// </summary>
        private void CalculatePocketMode()
        {
            Rows.Clear();
            foreach (var en in Ents)
                BevAPI.Viewport.Entities.Remove(en);

            Ents.Clear();

            // The pocketer takes the angle in radians, so the degree value is converted here.
            List<Poly2d> reg = DALVEREX.DORROTRA.CAD.Pocketing.Internal.Pocketer.Pocket(AreaRegion, Angle.Value * Math.PI / 180, Stepover.Value);
            if(PCross.Checked)
                reg.AddRange( DALVEREX.DORROTRA.CAD.Pocketing.Internal.Pocketer.Pocket(AreaRegion, (Angle.Value + 90) * Math.PI / 180, Stepover.Value));


            // Math.Max keeps the maximum at 0 when the pocketer returns no paths. A count of 0
            // would otherwise give -1.
            progressBar1.Maximum = Math.Max(reg.Count - 1, 0);


            for (int i = 0; i < reg.Count; i++)
            {
                Poly2d r = reg[i];
                r.Clean();
                progressBar1.Value = i;
                // Degenerate polylines with fewer than two nodes or near-zero length are skipped.
                if (r.NodeCount < 2 || r.Length < 0.000001) continue;
                // Arcs are split into line segments at a fifth of the accuracy, so each draped
                // piece is a straight cut-plane section.
                Poly2d rr = r.Flatten(ACC * 0.2);
                Poly3d np = new Poly3d();
                foreach (var a in rr)
                {
                    Line2d la = new Line2d(a.Start.X, a.Start.Y, a.End.X, a.End.Y);
                    // The grid triangles were rotated by -Angle in CollectTriangles, so each 2D
                    // segment is rotated the same way before draping and the result is rotated
                    // back.
                    var rot = Angle.Value * Math.PI / 180;
                    la.Rotate(-rot);

                    // Lines start at the top of the triangle box; the drop height comes from the
                    // skyline, not from this Z.
                    Line l = new Line(la.X1, la.Y1, Box.MaxPoint.z, la.X2, la.Y2, Box.MaxPoint.z);
                    LinearPath lp = DropFree(l, Triangles, Bottom.Value);
                    if (lp != null)
                    {
                        // Rotating by +rot about Z undoes the minus rotation applied to both the
                        // segment and the grid, so previews and Rows are in model coordinates.
                        lp.Rotate(rot, Vector3D.AxisZ);
                        lp.ColorMethod = colorMethodType.byEntity;
                        lp.Color = Color.Red;
                        BevAPI.Viewport.Entities.Add(lp);
                        Ents.Add(lp);
                        // Draped segments are appended in path order, so the row's 3D polyline
                        // follows its 2D path.
                        np.Add(BevAPI.LinearPathToPoly3d(lp),false);
                    }

                }
                Rows.Add(np);

            }
            progressBar1.Value = 0;
            BevAPI.Invalidate();
        }


        /// <summary>
        /// Contour and Spiral mode. OffReg produces rings inside AreaRegion at Stepover spacing, or
        /// outside it for a negative offset. With Spiral checked, the rings are replaced by one
        /// spiral path when SpiralPocket returns a usable one. Each path is then draped segment by
        /// segment as in hatch mode.
        /// </summary>
        private void CalculateOffsetMode(double offset)
        {
            Rows.Clear();
            foreach (var en in Ents)
                BevAPI.Viewport.Entities.Remove(en);

            Ents.Clear();
            List<Poly2d> reg = OffReg(AreaRegion, Stepover.Value,offset);
            if (PSpiral.Checked)
            {
                // The spiral replaces the rings only when it has edges and positive length.
                // Otherwise the separate rings are kept.
                var sp = SpiralPocket.Apply(new Region2d(reg), Stepover.Value);
                if (sp != null && sp.EdgeCount > 0 && sp.Length > 0) 
                {
                    reg = new List<Poly2d>();
                    reg.Add(sp);
                }
            }

            progressBar1.Maximum = Math.Max(reg.Count - 1, 0);


            for (int i = 0; i < reg.Count; i++)
            {
                Poly2d r = reg[i];
                r.Clean();
                progressBar1.Value = i;
                if (r.NodeCount < 2 || r.Length < 0.000001) continue;
                Poly2d rr = r.Flatten(ACC * 0.2);
                Poly3d np = new Poly3d();
                foreach (var a in rr)
                {
                    Line2d la = new Line2d(a.Start.X, a.Start.Y, a.End.X, a.End.Y);
                    // The Angle rotation is still needed here even though rings have no direction,
                    // because the triangle grid was built in the rotated frame.
                    var rot = Angle.Value * Math.PI / 180;
                    la.Rotate(-rot);

                    Line l = new Line(la.X1, la.Y1, Box.MaxPoint.z, la.X2, la.Y2, Box.MaxPoint.z);
                    LinearPath lp = DropFree(l, Triangles, Bottom.Value);
                    if (lp != null)
                    {
                        lp.Rotate(rot, Vector3D.AxisZ);
                        lp.ColorMethod = colorMethodType.byEntity;
                        lp.Color = Color.Red;
                        BevAPI.Viewport.Entities.Add(lp);
                        Ents.Add(lp);
                        np.Add(BevAPI.LinearPathToPoly3d(lp),false);
                    }

                }
                Rows.Add(np);

            }
            progressBar1.Value = 0;
            BevAPI.Invalidate();
        }
        /// <summary>
        /// Builds hatch lines over a region at angle ang and spacing spac by scanline. Every edge
        /// arc is rotated by minus ang about the first polyline's start so the hatch becomes
        /// horizontal. The crossings with each horizontal scanline are collected, sorted and paired
        /// into inside spans, and the spans are rotated back. The region needs at least one
        /// polyline because reg[0] is read first.
        /// </summary>
        public List<Line2d> GenerateHatch(double ang, double spac, Region2d reg)
        {
            List<Line2d> hatchLines = new List<Line2d>();
            List<Arc2d> rarcs = new List<Arc2d>();

            Extents2d exts = new Extents2d();
            var root = reg[0].Start;
            foreach (var pp in reg)
            {
                for (int i = 0; i < pp.EdgeCount; i++)
                {
                    Arc2d ea = pp.Arc(i);
                    ea.Rotate(-ang, root);
                    exts.Append(ea.Extents);
                    rarcs.Add(ea);
                }
            }



            // Phases the hatch lines so that one passes exactly through root. Example: root.Y 7,
            // bottom 0, spac 3 gives rootCnt 3 and offset 2, so lines run at -2, 1, 4, 7, and so
            // on.
            int rootCnt = (int)Math.Ceiling(((root.Y - exts.Bottom) / spac));
            double offset = (exts.Bottom + rootCnt * spac) - root.Y;

            double start = exts.Bottom - offset;

            // steps counts scanlines from start to the top, and intList gets steps + 1 lists so
            // index steps is valid. With start -2, top 10 and spac 3, steps is 5 and there are six
            // lists at -2, 1, 4, 7, 10 and 13.
            int steps = (int)((exts.Top - start) / spac) + 1;
            List<List<double>> intList = new List<List<double>>();

            {

                int i;
                for (i = 0; i <= steps; i++)
                    intList.Add(new List<double>());

                foreach (Arc2d ea in rarcs)
                {
                    var ext = ea.Extents;

                    // Each arc is tested only against scanlines within half a spacing of its
                    // extents. The list index i is the scanline number counted from start.
                    Double lower = ext.Bottom - spac * .5;

                    Double upper = ext.Top + spac * .5;

                    // start lies less than one spacing below the lowest extent, so first is never
                    // negative and last never passes steps. With lower 0.5, start -2 and spac 3,
                    // first is ceil(2.5 / 3) = 1.
                    int first = (int)Math.Ceiling((lower - start) / spac);
                    int last = (int)Math.Floor((upper - start) / spac);

                    for (i = first; i <= last; ++i)
                    {
                        double yy = start + i * spac;
                        // The scanline reaches 1 past the region on both sides, so every crossing
                        // falls inside the segment.
                        var lc = new Line2d(exts.Left - 1, yy, exts.Right + 1, yy);

                        Point2d back1 = new Point2d(), back2 = new Point2d();
                        int result = Intersect2d.ArcLine(ea, lc, ref back1, ref back2);

                        // Intersections at arc endpoints are skipped here and added once by the
                        // tangent tests below. This keeps a vertex shared by two arcs from being
                        // counted twice and breaking the in/out pairing.
                        if (result > 0)
                            if (!back1.Equals(ea.Start) && !back1.Equals(ea.End))
                                intList[i].Add(back1.X);

                        if (result > 1)
                            if (!back2.Equals(ea.Start) && !back2.Equals(ea.End))
                                intList[i].Add(back2.X);

                        // An arc start counts when the arc leaves upward or level, and an arc end
                        // counts when the arc arrives heading down. A vertex the boundary passes
                        // through is added once, a lowest vertex twice and a highest vertex not at
                        // all, which keeps the crossing count even.
                        if (Calc.Equals(ea.Start.Y, yy) && ea.StartTangent <= Math.PI)
                            intList[i].Add(ea.Start.X);
                        if (Calc.Equals(ea.End.Y, yy) && ea.EndTangent > Math.PI)
                            intList[i].Add(ea.End.X);

                    }
                }



                for (i = 0; i < intList.Count; i++)
                {

                    intList[i].Sort();

                    // yy is recomputed from the index with the same formula the collection loop
                    // used.
                    double yy = i * spac + start;
                    if (intList[i].Count != 0)
                    {
                        // Sorted crossings are paired as entry and exit. An odd count leaves the
                        // last crossing unused.
                        for (int j = 1; j < intList[i].Count; j = j + 2)
                        {
                            Line2d l = new Line2d(intList[i][j - 1], yy, intList[i][j], yy);
                            // Spans are rotated back by ang about root into the region's frame.
                            l.Rotate(ang, root);
                            hatchLines.Add(l);
                        }
                    }
                }

                return hatchLines;
            }
        }

        /// <summary>
        /// Returns closed offset rings of r at multiples of step, ordered from inside to outside,
        /// with each ring started near the previous ring's start. r is cleaned with a tenth of ACC
        /// before any offsetting.
        /// </summary>
        List<Poly2d> OffReg(Region2d r, double step, double offset)
        {
            double offs = step;
            double half = step * 0.5;
            
            // sig flips every offset direction. An offset of 0 counts as positive, so the rings go
            // inward.
            double sig = (offset < 0 ? -1 : 1);
            Region2d Result = new Region2d();
            r.Clean(ACC * 0.1);
            while (true)
            {
                // With offset 0 the loop stops only when an inward offset becomes empty. Otherwise
                // it stops once the step count passes |offset|, e.g. step 3 and offset 10 give
                // rings at 3, 6 and 9. A negative offset flips sig and grows the region outward.
                if (offset != 0 && Math.Abs(offs) > Math.Abs(offset)) break;
                // Shrinks by step plus a half step and then grows back by the half step, a
                // morphological opening that drops necks narrower than the step. If the deeper
                // shrink empties the region, the plain offset is used so thin areas still get a
                // last ring.
                var rg = r.OffsetUnion((-offs - half) * sig, OffsetGapType.jtRound, 10);
                if (rg.Count <= 0)
                    rg = r.OffsetUnion(-offs * sig, OffsetGapType.jtRound, 10);
                else
                    rg = rg.OffsetUnion(half * sig,OffsetGapType.jtRound , 100);
                if (rg.Count <= 0) break;
                if(rg.Count>1)
                {
                    Region2d nrg=new Region2d();
                    foreach(var p in rg)
                    {
                        // When an offset splits the region, pieces of 0.1 area or less are
                        // dropped.
                        if(p.Area>0.1)
                            nrg.Add(p);
                    }
                    rg = nrg;
                    if (rg.Count <= 0) break;
                }
                Result.Add(rg);
                offs += step;
            }

            // Rings are ordered from inside to outside. Each ring after the first is rotated to
            // start at the point closest to the previous ring's start, which keeps moves between
            // rings short.
            var res = LevSort.SortFromInToOut(Result.Polys);
            for(int i=0;i<res.Count;i++)
            {
                var p = res[i];
                if (i > 0)
                {
                    var ps = p.ClosestPoint(res[i - 1].Start);
                    // SubPoly from the closest point's parameter to 1 makes the ring begin at that
                    // point, and Closed is set on the result.
                    var psp = p.SubPoly(p.Param(ps), 1);
                    psp.Closed = true;
                    res[i] = psp;
                }
            }

            return res;
        }



        /// <summary>
        /// Lets the user define the area while the form is hidden, viewing down on a plane at the
        /// top of the box. Pressing R switches to picking closed contours, which are projected to
        /// XY and merged into AreaRegion. Otherwise two picked points set the box fields. Any
        /// exception during picking ends the pick without a message. The finally block restores the
        /// sketch plane, redraws the area box and shows the form again.
        /// </summary>
        private void SpecifyArea_Click(object sender, EventArgs e)
        {
            Point3D p;
            // The plane origin is the box's minimum XY corner at its top Z, with a Z normal.
            Plane pln = new Plane(new Point3D(Box.MinPoint.x, Box.MinPoint.y, Box.MaxPoint.z), Vector3D.AxisZ);
            var oldPlane = BevAPI.Viewport.SketchPlane;
            pln = B3D5XV2Form.SetSketchPlane(pln);
            // The sketch plane is restored in finally only if none existed before.
            if(oldPlane == null)
                BevAPI.SetSketchPlane(pln);
            try
            {
                Visible = false;
                BevAPI.Viewport.SetView(pln.AxisZ, pln.AxisY, false, 10, false);
                BevAPI.Invalidate();
                // Option bound to the R key. When it is chosen, GetPoint reports it through sel,
                // which the test below checks.
                EventOption opt1 = new EventOption(LTF.Region,LTF.SelectContour, new ShortKey(Keys.R, false, false, false), true, true);
                EventOption sel;
                p = BevAPI.GetPoint(LTF.SpecifyFirstPoint, out sel, options: new List<EventOption>() { opt1 });
                
                if (sel == opt1)
                {
                    Dictionary<Entity, Point3D> ignored;
                    // Only contour entities can be selected.
                    var ents = BevAPI.SelectEntitites(LTF.SelectObjects, ent => ent is EntityContour, false, out ignored);

                    AreaRegion = new Region2d();
                    foreach(Entity ent in ents)
                    {
                        EntityContour cont = ent as EntityContour;
                        // Open contours are skipped and add nothing to the region.
                        if(cont.IsClosed)
                        {
                            var poly = CommandExport.Project(cont, Plane.XY, pln.AxisZ, 0.001);
                            poly.Closed = true;
                            AreaRegion.Add(poly);
                        }
                    }
                    AreaRegion.Clean();
                    AreaRegion.Normalize();
                    // With no closed contours selected, AreaRegion is set to null and the area
                    // falls back to the typed box.
                    if (AreaRegion.Count <= 0)
                        AreaRegion = null;
                    
                }
                else
                {
                    // The callback draws the rubber-band rectangle from the first point to the
                    // cursor while the second point is picked.
                    Point3D p2 = BevAPI.GetPoint(LTF.SpecifySecondPoint, null, (pt, fp) =>
                    {
                        var r = CreateRect(pln, p, fp);
                        BevAPI.Viewport.Draw(r.ContourList[0], 0, Color.Red);
                    }, GetPointAccept.Ends, true);
                    // A two-point pick replaces any contour region with an axis-aligned box.
                    AreaRegion = null;
                    // Min and max make the box independent of pick order, and Calculate_Click
                    // rebuilds the typed region from these fields.
                    Left.Value = Math.Min(p.X, p2.X);
                    Right.Value = Math.Max(p.X, p2.X);
                    Front.Value = Math.Min(p.Y, p2.Y);
                    Back.Value = Math.Max(p.Y, p2.Y);
                }
            }
            catch
            {

            }
            finally
            {
                if(oldPlane == null)
                    BevAPI.SetSketchPlane(null);
                UpdateBox();
                Visible = true;

            }
        }

        /// <summary>
        /// Redraws the area preview from the current fields. It draws a nearly transparent box from
        /// Bottom up to the model top, a dimension of that height on its front-right edge, and the
        /// box edges as gray lines. All TempEntities are cleared first, so nothing else may rely on
        /// them.
        /// </summary>
        void UpdateBox()
        {
            BevAPI.Viewport.TempEntities.Clear();

            // The box is Right minus Left wide, Back minus Front deep and as tall as the distance
            // from Bottom to the model top. The translation then moves its corner to Left, Front,
            // Bottom.
            AreaBox = Mesh.CreateBox(Right.Value - Left.Value, Back.Value - Front.Value, Box.MaxPoint.z - Bottom.Value, Mesh.natureType.Smooth, Mesh.edgeStyleType.FeatureEdges);

            AreaBox.Translate(Left.Value, Front.Value, Bottom.Value);
            AreaBox.ColorMethod = colorMethodType.byEntity;
            // Alpha 5 out of 255 makes the box nearly transparent, so the model stays visible
            // through it.
            AreaBox.Color = Color.FromArgb(5, Color.Yellow);
            BevAPI.Viewport.TempEntities.Add(AreaBox);

            var p = Plane.XZ;
            Point3D p0 = new Point3D(Right.Value, Front.Value, Bottom.Value);
            Point3D p1 = new Point3D(Right.Value, Front.Value, Box.ZMax);

            // p1 is passed first, so the dimension runs from the top of the edge down to Bottom.
            var dim1 = AlignedDim(p, p1, p0, 10, 3.5);
            dim1.Regen(new RegenParams(0.1, BevAPI.Viewport));
            BevAPI.Viewport.TempEntities.Add(dim1, Color.SlateGray);
            foreach (var el in AreaBox.Edges)
            {
                var ml = new Line(AreaBox.Vertices[el.V1], AreaBox.Vertices[el.V2]);
                ml.ColorMethod = colorMethodType.byEntity;
                BevAPI.Viewport.TempEntities.Add(ml, Color.Gray);
            }
            BevAPI.Invalidate();

        }

        /// <summary>
        /// Builds a non-selectable linear dimension in a plane whose X axis runs from p0 to p1 and
        /// whose Y axis is the given plane's normal crossed with that direction. p0 projects to the
        /// origin, so the text sits offset units along Y at the midpoint. Values show 2 decimals.
        /// </summary>
        internal static LinearDim AlignedDim(Plane plane, Point3D p0, Point3D p1, double offset, double textheight)
        {
            Vector3D vx = new Vector3D(p0, p1);
            Vector3D vy = Vector3D.Cross(plane.AxisZ, vx);
            Plane pl = new Plane(p0, vx, vy);
            Point2D pp0 = pl.Project(p0);
            Point2D pp1 = pl.Project(p1);
            Point2D ppm = new Point2D((pp0.X + pp1.X) * 0.5, pp0.Y + offset);

            LinearDim ld = new LinearDim(pl, pp0, pp1, ppm, textheight);
            ld.Precision = 2;
            ld.Selectable = false;
            return ld;
        }

        /// <summary>
        /// Builds a rectangle region in plane p spanned by two points, normalized so the size is
        /// positive whichever corner came first. Projected points (5,2) and (1,6) give corner (1,2)
        /// and size 4 by 4.
        /// </summary>
        static Region CreateRect(Plane p, Point3D p1, Point3D p2)
        {
            Point2D pp1 = p.Project(p1);
            Point2D pp2 = p.Project(p2);

            Point2D lc = new Point2D(Math.Min(pp1.X, pp2.X), Math.Min(pp1.Y, pp2.Y));
            Point2D sz = new Point2D(Math.Max(pp1.X, pp2.X), Math.Max(pp1.Y, pp2.Y));

            return devDept.Eyeshot.Entities.Region.CreateRectangle(p, lc.X, lc.Y, sz.X - lc.X, sz.Y - lc.Y, 0, false);
        }



        /// <summary>
        /// Removes the temporary and preview entities, then closes the form through the base
        /// method.
        /// </summary>
        private void Close_Click(object sender, EventArgs e)
        {
            BevAPI.Viewport.TempEntities.Clear();
            foreach (var ent in Ents)
                BevAPI.Viewport.Entities.Remove(ent);

            base.Close();
        }

        /// <summary>
        /// Shared Validated handler for Left, Right, Front, Back and Bottom, which redraws the area
        /// box.
        /// </summary>
        private void Left_Validated(object sender, EventArgs e)
        {
            UpdateBox();
        }

        private void Angle_Validated(object sender, EventArgs e)
        {
            DALVEREX.Genamo.Extents3d bb;
            // Rebuilds the search grid in the new rotated frame. Box is not updated here and keeps
            // the extents from when the form was shown.
            Triangles = CollectTriangles(AllTriangles, -Angle.Value * Math.PI / 180.0, out bb, 20);
        }

        /// <summary>
        /// Builds the grid once the form is visible, then fills the area fields from the model
        /// extents. With Angle at its default 0, these are model coordinates.
        /// </summary>
        void EtchForm_Shown(object sender, EventArgs e)
        {
            // DoEvents lets the form paint before the grid build blocks the UI thread.
            Application.DoEvents();
            Triangles = CollectTriangles(AllTriangles, -Angle.Value * Math.PI / 180.0, out Box, 20);
            // Shrinks the box by the 1 added in CollectTriangles, so the default area matches the
            // model extents.
            Box.Offset(-1);
            Left.Value = Box.MinPoint.x;
            Right.Value = Box.MaxPoint.x;
            Front.Value = Box.MinPoint.y;
            Back.Value = Box.MaxPoint.y;
            Bottom.Value = Box.MinPoint.z;
            UpdateBox();
        }

        /// <summary>
        /// Refuses to export before a calculation. Contour and Spiral rows are linked into longer
        /// paths, while hatch rows each become their own cut.
        /// </summary>
        private void ExportToolpath_Click(object sender, EventArgs e)
        {
            if (Rows.Count <= 0)
            {
                MessageBox.Show("No Toolpath to export, Press Calculate!");
                return;
            }

            if (PContour.Checked || PSpiral.Checked)
            {
                ExportContourPath();
                return;
            }
            ExportPocket();
            
        }

        /// <summary>
        /// Converts Rows into cuts of a void part. Each loop gets node feeds from depth and is
        /// restarted near the end of the running path. A loop within two stepovers is joined to the
        /// running path by a biarc. A farther loop closes the running path as a cut and starts a
        /// new one. The part is added to the current drawing after all rows are processed.
        /// </summary>
        void ExportContourPath()
        {
            PartDef pd = new PartDef();
            PartInstance pi = new PartInstance(pd);

            PartPoly CurP = null;
            foreach (var p in Rows)
            {
                double btm = Bottom.Value;
                double dgg = Box.MaxPoint.Z - btm;
                PartPoly pp = new PartPoly();
                for (int i = 0; i < p.NodeCount; i++)
                {
                    // Points keep only X and Y with Z 0, so depth reaches the part only through
                    // the feeds.
                    PartPoint pnt = new PartPoint(p[i].x, p[i].y, 0);
                    // Maps the node's height linearly onto the feed range: z at Bottom gives
                    // MinFeed, z at the box top gives MaxFeed. With Bottom 0, top 20, MinFeed 50
                    // and MaxFeed 300, a node at z 5 gets 50 + 0.25 * 250 = 112.5. dgg is zero
                    // when Bottom equals the box top, and the division then gives NaN or infinity.
                    double feed = (p[i].z - btm) / dgg;
                    feed = MinFeed.Value + feed * (MaxFeed.Value - MinFeed.Value);
                    pnt.Feed = pnt.Feed2 = feed;
                    // Feed is the value at this node and Feed2 the value at the next node, so each
                    // segment carries both end feeds. The last node has no successor and keeps
                    // Feed2 equal to Feed.
                    if (i < p.NodeCount - 1)
                    {
                        feed = (p[i + 1].z - btm) / dgg;
                        feed = MinFeed.Value + feed * (MaxFeed.Value - MinFeed.Value);
                        pnt.Feed2 = feed;
                    }
                    pp.Add(pnt);
                }
                pp.RampingOn = false;
                if (CurP != null)
                {
                    // Rotates each later closed loop to start at the point nearest the end of the
                    // running path, which keeps the link between loops short.
                    pp = pp.SubPoly(pp.Param(pp.ClosestPoint(CurP.End)), 1);
                    pp.Closed = true;
                }
                if (CurP == null)
                {
                    // The first loop starts at the start of its longest segment.
                    var strt = StartOfLongestSeg(pp.ToPoly());
                    pp = pp.SubPoly(pp.Param(strt), 1);

                    pp.Closed = true;
                    CurP = pp;
                }
                else if (CurP.End.Distance(pp.Start) < Stepover.Value * 2)
                {
                    // Reached when the loop starts within two stepovers of the running path's end.
                    // A stepover of 3 gives a limit of 6.
                    double dist = JoinDist.Value;
                    var len = pp.Length;
                    // The new loop is trimmed by JoinDist along its length, so the biarc link has
                    // room and does not double back over the loop start. prm is a fraction of the
                    // length, e.g. 10 / 200 = 0.05. A JoinDist of at least the loop length leaves
                    // nothing of the loop.
                    var prm = dist / len;
                    pp = pp.SubPoly(prm, 1);
                    pp.Closed = true;
                    ///connect
                    Poly2d p1 = CurP.ToPoly();
                    Poly2d p2 = pp.ToPoly();
                    p1.Clean();
                    p2.Clean();
                    double ang1, ang2;
                    // Eval at parameter 1 and 0 gives the tangent angles at the running path's end
                    // and at the trimmed loop's start.
                    p1.Eval(1, out ang1);
                    p2.Eval(0, out ang2);
                    Arc2d a1 = default(Arc2d), a2 = default(Arc2d);
                    // The biarc joins the end tangent of the running path to the start tangent of
                    // the trimmed loop. If no biarc is found, the loop is appended directly.
                    if (Calc.Biarc(CurP.End, Vector2d.CreateFromAngle(ang1), pp.Start, Vector2d.CreateFromAngle(ang2), ref a1, ref a2))
                    {
                        CurP.Closed = false;
                        CurP.Add(a1);
                        // Arc nodes copy the feeds of the node before them, so the link keeps the
                        // feed the path had at its end.
                        CurP[CurP.NodeCount - 1].Feed = CurP[CurP.NodeCount - 2].Feed;
                        CurP[CurP.NodeCount - 1].Feed2 = CurP[CurP.NodeCount - 2].Feed2;
                        CurP.Add(a2);
                        CurP[CurP.NodeCount - 1].Feed = CurP[CurP.NodeCount - 2].Feed;
                        CurP[CurP.NodeCount - 1].Feed2 = CurP[CurP.NodeCount - 2].Feed2;
                    }
                    // The loop is appended whether or not a biarc was found, so the running path
                    // keeps growing until a distant loop flushes it.
                    CurP.Add(pp);
                }
                else
                {
                    // Flushes the running path as its own cut, then starts a new running path
                    // with the loop that triggered the flush.
                    pd.Geometry.Add(CurP);
                    // PrepCut refers to the geometry by index, so it is built right after the Add
                    // and uses Count - 1.
                    PrepCut pc = new PrepCut(pd, CuttingSource.Contour, pd.Geometry.Count - 1, 0, 1.0,
                        new Lead("Direct", 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour), Compensation.Off, "Etch");
                    pc.AWJRamping = false;
                    pi.OperationsAdd(pc);
                    CurP = pp;
                }
            }
            // The last running path still has to be emitted after the loop ends.
            if (CurP != null)
            {
                pd.Geometry.Add(CurP);
                PrepCut pc = new PrepCut(pd, CuttingSource.Contour, pd.Geometry.Count - 1, 0, 1.0,
                            new Lead("Direct", 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour), Compensation.Off, "Etch");
                pc.AWJRamping = false;
                pi.OperationsAdd(pc);
            }

            EntityPart part = new EntityPart(pi, new Matrix2d());
            pd.VoidPart = true;
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part);
            MessageBox.Show("Toolpath exported!");
        }

        /// <summary>
        /// Hatch export. Each row becomes its own cut with depth-based feeds, in the order the rows
        /// were calculated, with no linking or reordering.
        /// </summary>
        void ExportPocket()
        {
            PartDef pd = new PartDef();
            PartInstance pi = new PartInstance(pd);
            foreach (var p in Rows)
            {
                double btm = Bottom.Value;
                double dgg = Box.MaxPoint.Z - btm;
                PartPoly pp = new PartPoly();
                for (int i = 0; i < p.NodeCount; i++)
                {
                    PartPoint pnt = new PartPoint(p[i].x, p[i].y, 0);
                    // Same depth-to-feed mapping as the contour export: z at Bottom gives MinFeed
                    // and z at the box top gives MaxFeed.
                    double feed = (p[i].z - btm) / dgg;
                    feed = MinFeed.Value + feed * (MaxFeed.Value - MinFeed.Value);
                    pnt.Feed = pnt.Feed2 = feed;
                    if (i < p.NodeCount - 1)
                    {
                        feed = (p[i + 1].z - btm) / dgg;
                        feed = MinFeed.Value + feed * (MaxFeed.Value - MinFeed.Value);
                        pnt.Feed2 = feed;
                    }
                    pp.Add(pnt);
                }
                pp.RampingOn = false;
                pd.Geometry.Add(pp);
                PrepCut pc = new PrepCut(pd, CuttingSource.Contour, pd.Geometry.Count - 1, 0, 1.0,
                    new Lead("Direct", 0, 0, 0, 0, 0, 0, 0, PiercingType.OnContour), Compensation.Off, "Etch");
                pc.AWJRamping = false;
                pi.OperationsAdd(pc);
            }

            EntityPart part = new EntityPart(pi, new Matrix2d());
            pd.VoidPart = true;
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, part);
            MessageBox.Show("Toolpath exported!");
        }

        /// <summary>
        /// Returns the start of the first longest segment, or the polyline start when no segment is
        /// longer than zero. Segments of length 2, 5 and 5 return the start of the second, because
        /// the strict comparison keeps the earlier one.
        /// </summary>
        Point2d StartOfLongestSeg(Poly2d pl)
        {
            Point2d ret = pl.Start;
            double mx = 0;
            foreach (var p in pl)
            {
                var be = p.Length;
                if (be > mx)
                {
                    mx = be;
                    ret = p.Start;
                }
            }
            return ret;
        }

        /// <summary>
        /// Shared by all four pattern buttons. Offset is editable only for Contour and Spiral, the
        /// modes that read it.
        /// </summary>
        private void PSpiral_CheckedChanged(object sender, EventArgs e)
        {
            Offset.Enabled = PContour.Checked || PSpiral.Checked;
        }

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout that creates the controls, sets their units and limits, and wires the
        /// handlers above. Left, Right, Front, Back and Bottom share one Validated handler, and the
        /// four pattern buttons share one CheckedChanged handler. Accuracy starts at 0.01, Hatch
        /// starts checked and Offset starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.Stepover = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SpecifyArea = new System.Windows.Forms.Button();
            this.Left = new DALVEREX.DORROTRA.UniEdit();
            this.Bottom = new DALVEREX.DORROTRA.UniEdit();
            this.Front = new DALVEREX.DORROTRA.UniEdit();
            this.Back = new DALVEREX.DORROTRA.UniEdit();
            this.Right = new DALVEREX.DORROTRA.UniEdit();
            this.MinFeed = new DALVEREX.DORROTRA.UniEdit();
            this.MaxFeed = new DALVEREX.DORROTRA.UniEdit();
            this.Angle = new DALVEREX.DORROTRA.UniEdit();
            this.Calculate = new System.Windows.Forms.Button();
            this.ExportToolpath = new System.Windows.Forms.Button();
            this.Close = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.JoinDist = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.PSpiral = new System.Windows.Forms.RadioButton();
            this.Offset = new DALVEREX.DORROTRA.UniEdit();
            this.PHatch = new System.Windows.Forms.RadioButton();
            this.PContour = new System.Windows.Forms.RadioButton();
            this.PCross = new System.Windows.Forms.RadioButton();
            this.Accuracy = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Stepover
            // 
            this.Stepover.DefaultColor = System.Drawing.Color.Blue;
            this.Stepover.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Stepover.EditValue = 0D;
            this.Stepover.Location = new System.Drawing.Point(12, 12);
            this.Stepover.Name = "Stepover";
            this.Stepover.Size = new System.Drawing.Size(113, 36);
            this.Stepover.SymbolText = "Stepover";
            this.Stepover.TabIndex = 0;
            this.Stepover.TextBackColor = System.Drawing.SystemColors.Window;
            this.Stepover.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Stepover.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SpecifyArea);
            this.groupBox1.Controls.Add(this.Left);
            this.groupBox1.Controls.Add(this.Bottom);
            this.groupBox1.Controls.Add(this.Front);
            this.groupBox1.Controls.Add(this.Back);
            this.groupBox1.Controls.Add(this.Right);
            this.groupBox1.Location = new System.Drawing.Point(146, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(209, 150);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Area";
            // 
            // SpecifyArea
            // 
            this.SpecifyArea.Location = new System.Drawing.Point(110, 119);
            this.SpecifyArea.Name = "SpecifyArea";
            this.SpecifyArea.Size = new System.Drawing.Size(89, 23);
            this.SpecifyArea.TabIndex = 14;
            this.SpecifyArea.Text = "Specify Area";
            this.SpecifyArea.UseVisualStyleBackColor = true;
            this.SpecifyArea.Click += new System.EventHandler(this.SpecifyArea_Click);
            // 
            // Left
            // 
            this.Left.DecimalPlaces = 2;
            this.Left.DefaultColor = System.Drawing.Color.Blue;
            this.Left.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Left.EditValue = 0D;
            this.Left.Location = new System.Drawing.Point(6, 19);
            this.Left.Margin = new System.Windows.Forms.Padding(4);
            this.Left.MinValue = 0D;
            this.Left.MinValueEnabled = true;
            this.Left.Name = "Left";
            this.Left.Size = new System.Drawing.Size(89, 36);
            this.Left.SymbolText = "Left";
            this.Left.TabIndex = 8;
            this.Left.TextBackColor = System.Drawing.SystemColors.Window;
            this.Left.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Left.USDecimalPlaces = 3;
            this.Left.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Left.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Left.Validated += new System.EventHandler(this.Left_Validated);
            // 
            // Bottom
            // 
            this.Bottom.DecimalPlaces = 2;
            this.Bottom.DefaultColor = System.Drawing.Color.Blue;
            this.Bottom.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Bottom.EditValue = 0D;
            this.Bottom.Location = new System.Drawing.Point(6, 105);
            this.Bottom.Margin = new System.Windows.Forms.Padding(4);
            this.Bottom.MinValue = 0D;
            this.Bottom.MinValueEnabled = true;
            this.Bottom.Name = "Bottom";
            this.Bottom.Size = new System.Drawing.Size(89, 36);
            this.Bottom.SymbolText = "Bottom";
            this.Bottom.TabIndex = 13;
            this.Bottom.TextBackColor = System.Drawing.SystemColors.Window;
            this.Bottom.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Bottom.USDecimalPlaces = 3;
            this.Bottom.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Bottom.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Bottom.Validated += new System.EventHandler(this.Left_Validated);
            // 
            // Front
            // 
            this.Front.DecimalPlaces = 2;
            this.Front.DefaultColor = System.Drawing.Color.Blue;
            this.Front.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Front.EditValue = 0D;
            this.Front.Location = new System.Drawing.Point(6, 61);
            this.Front.Margin = new System.Windows.Forms.Padding(4);
            this.Front.MinValue = 0D;
            this.Front.MinValueEnabled = true;
            this.Front.Name = "Front";
            this.Front.Size = new System.Drawing.Size(89, 36);
            this.Front.SymbolText = "Front";
            this.Front.TabIndex = 9;
            this.Front.TextBackColor = System.Drawing.SystemColors.Window;
            this.Front.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Front.USDecimalPlaces = 3;
            this.Front.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Front.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Front.Validated += new System.EventHandler(this.Left_Validated);
            // 
            // Back
            // 
            this.Back.DecimalPlaces = 2;
            this.Back.DefaultColor = System.Drawing.Color.Blue;
            this.Back.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Back.EditValue = 0D;
            this.Back.Location = new System.Drawing.Point(110, 61);
            this.Back.Margin = new System.Windows.Forms.Padding(4);
            this.Back.MinValue = 0D;
            this.Back.MinValueEnabled = true;
            this.Back.Name = "Back";
            this.Back.Size = new System.Drawing.Size(89, 36);
            this.Back.SymbolText = "Back";
            this.Back.TabIndex = 12;
            this.Back.TextBackColor = System.Drawing.SystemColors.Window;
            this.Back.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Back.USDecimalPlaces = 3;
            this.Back.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Back.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Back.Validated += new System.EventHandler(this.Left_Validated);
            // 
            // Right
            // 
            this.Right.DecimalPlaces = 2;
            this.Right.DefaultColor = System.Drawing.Color.Blue;
            this.Right.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Right.EditValue = 0D;
            this.Right.Location = new System.Drawing.Point(110, 19);
            this.Right.Margin = new System.Windows.Forms.Padding(4);
            this.Right.MinValue = 0D;
            this.Right.MinValueEnabled = true;
            this.Right.Name = "Right";
            this.Right.Size = new System.Drawing.Size(89, 36);
            this.Right.SymbolText = "Right";
            this.Right.TabIndex = 11;
            this.Right.TextBackColor = System.Drawing.SystemColors.Window;
            this.Right.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Right.USDecimalPlaces = 3;
            this.Right.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Right.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Right.Validated += new System.EventHandler(this.Left_Validated);
            // 
            // MinFeed
            // 
            this.MinFeed.DecimalPlaces = 1;
            this.MinFeed.DefaultColor = System.Drawing.Color.Blue;
            this.MinFeed.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.MinFeed.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.MinFeed.EditValue = 0D;
            this.MinFeed.FixedDecimals = true;
            this.MinFeed.Location = new System.Drawing.Point(12, 141);
            this.MinFeed.Margin = new System.Windows.Forms.Padding(6);
            this.MinFeed.MaxValue = 99000D;
            this.MinFeed.MaxValueEnabled = true;
            this.MinFeed.MinValue = 0D;
            this.MinFeed.MinValueEnabled = true;
            this.MinFeed.Name = "MinFeed";
            this.MinFeed.Size = new System.Drawing.Size(113, 36);
            this.MinFeed.SymbolText = "Min Feed";
            this.MinFeed.TabIndex = 68;
            this.MinFeed.TextBackColor = System.Drawing.SystemColors.Window;
            this.MinFeed.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.MinFeed.USDecimalPlaces = 2;
            this.MinFeed.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.MinFeed.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            // 
            // MaxFeed
            // 
            this.MaxFeed.DecimalPlaces = 1;
            this.MaxFeed.DefaultColor = System.Drawing.Color.Blue;
            this.MaxFeed.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.MaxFeed.EditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            this.MaxFeed.EditValue = 0D;
            this.MaxFeed.FixedDecimals = true;
            this.MaxFeed.Location = new System.Drawing.Point(12, 189);
            this.MaxFeed.Margin = new System.Windows.Forms.Padding(6);
            this.MaxFeed.MaxValue = 99000D;
            this.MaxFeed.MaxValueEnabled = true;
            this.MaxFeed.MinValue = 0D;
            this.MaxFeed.MinValueEnabled = true;
            this.MaxFeed.Name = "MaxFeed";
            this.MaxFeed.Size = new System.Drawing.Size(113, 36);
            this.MaxFeed.SymbolText = "Max Feed";
            this.MaxFeed.TabIndex = 69;
            this.MaxFeed.TextBackColor = System.Drawing.SystemColors.Window;
            this.MaxFeed.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.MaxFeed.USDecimalPlaces = 2;
            this.MaxFeed.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.MaxFeed.USEditUnitPer = DALVEREX.DORROTRA.UnitType.Minute;
            // 
            // Angle
            // 
            this.Angle.DefaultColor = System.Drawing.Color.Blue;
            this.Angle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.Angle.EditValue = 0D;
            this.Angle.Location = new System.Drawing.Point(12, 96);
            this.Angle.Name = "Angle";
            this.Angle.Size = new System.Drawing.Size(113, 36);
            this.Angle.SymbolText = "Angle";
            this.Angle.TabIndex = 70;
            this.Angle.TextBackColor = System.Drawing.SystemColors.Window;
            this.Angle.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Angle.Validated += new System.EventHandler(this.Angle_Validated);
            // 
            // Calculate
            // 
            this.Calculate.Location = new System.Drawing.Point(152, 220);
            this.Calculate.Name = "Calculate";
            this.Calculate.Size = new System.Drawing.Size(75, 23);
            this.Calculate.TabIndex = 71;
            this.Calculate.Text = "Calculate";
            this.Calculate.UseVisualStyleBackColor = true;
            this.Calculate.Click += new System.EventHandler(this.Calculate_Click);
            // 
            // ExportToolpath
            // 
            this.ExportToolpath.Location = new System.Drawing.Point(262, 220);
            this.ExportToolpath.Name = "ExportToolpath";
            this.ExportToolpath.Size = new System.Drawing.Size(126, 23);
            this.ExportToolpath.TabIndex = 72;
            this.ExportToolpath.Text = "Export Toolpath";
            this.ExportToolpath.UseVisualStyleBackColor = true;
            this.ExportToolpath.Click += new System.EventHandler(this.ExportToolpath_Click);
            // 
            // Close
            // 
            this.Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close.Location = new System.Drawing.Point(419, 220);
            this.Close.Name = "Close";
            this.Close.Size = new System.Drawing.Size(75, 23);
            this.Close.TabIndex = 73;
            this.Close.Text = "Close";
            this.Close.UseVisualStyleBackColor = true;
            this.Close.Click += new System.EventHandler(this.Close_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(146, 168);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(342, 20);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 74;
            // 
            // JoinDist
            // 
            this.JoinDist.DefaultColor = System.Drawing.Color.Blue;
            this.JoinDist.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.JoinDist.EditValue = 0D;
            this.JoinDist.Location = new System.Drawing.Point(12, 54);
            this.JoinDist.Name = "JoinDist";
            this.JoinDist.Size = new System.Drawing.Size(113, 36);
            this.JoinDist.SymbolText = "Join Distance";
            this.JoinDist.TabIndex = 77;
            this.JoinDist.TextBackColor = System.Drawing.SystemColors.Window;
            this.JoinDist.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.JoinDist.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.PSpiral);
            this.groupBox2.Controls.Add(this.Offset);
            this.groupBox2.Controls.Add(this.PHatch);
            this.groupBox2.Controls.Add(this.PContour);
            this.groupBox2.Controls.Add(this.PCross);
            this.groupBox2.Location = new System.Drawing.Point(362, 13);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(126, 149);
            this.groupBox2.TabIndex = 78;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Pattern";
            // 
            // PSpiral
            // 
            this.PSpiral.AutoSize = true;
            this.PSpiral.Location = new System.Drawing.Point(8, 79);
            this.PSpiral.Name = "PSpiral";
            this.PSpiral.Size = new System.Drawing.Size(51, 17);
            this.PSpiral.TabIndex = 82;
            this.PSpiral.Text = "Spiral";
            this.PSpiral.UseVisualStyleBackColor = true;
            this.PSpiral.CheckedChanged += new System.EventHandler(this.PSpiral_CheckedChanged);
            // 
            // Offset
            // 
            this.Offset.DefaultColor = System.Drawing.Color.Blue;
            this.Offset.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Offset.EditValue = 0D;
            this.Offset.Enabled = false;
            this.Offset.Location = new System.Drawing.Point(6, 104);
            this.Offset.Name = "Offset";
            this.Offset.Size = new System.Drawing.Size(113, 36);
            this.Offset.SymbolText = "Offset";
            this.Offset.TabIndex = 78;
            this.Offset.TextBackColor = System.Drawing.SystemColors.Window;
            this.Offset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Offset.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // PHatch
            // 
            this.PHatch.AutoSize = true;
            this.PHatch.Checked = true;
            this.PHatch.Location = new System.Drawing.Point(8, 22);
            this.PHatch.Name = "PHatch";
            this.PHatch.Size = new System.Drawing.Size(54, 17);
            this.PHatch.TabIndex = 79;
            this.PHatch.TabStop = true;
            this.PHatch.Text = "Hatch";
            this.PHatch.UseVisualStyleBackColor = true;
            this.PHatch.CheckedChanged += new System.EventHandler(this.PSpiral_CheckedChanged);
            // 
            // PContour
            // 
            this.PContour.AutoSize = true;
            this.PContour.Location = new System.Drawing.Point(8, 60);
            this.PContour.Name = "PContour";
            this.PContour.Size = new System.Drawing.Size(62, 17);
            this.PContour.TabIndex = 81;
            this.PContour.Text = "Contour";
            this.PContour.UseVisualStyleBackColor = true;
            this.PContour.CheckedChanged += new System.EventHandler(this.PSpiral_CheckedChanged);
            // 
            // PCross
            // 
            this.PCross.AutoSize = true;
            this.PCross.Location = new System.Drawing.Point(8, 41);
            this.PCross.Name = "PCross";
            this.PCross.Size = new System.Drawing.Size(78, 17);
            this.PCross.TabIndex = 80;
            this.PCross.Text = "Cross Hatch";
            this.PCross.UseVisualStyleBackColor = true;
            this.PCross.CheckedChanged += new System.EventHandler(this.PSpiral_CheckedChanged);
            // 
            // Accuracy
            // 
            this.Accuracy.DecimalPlaces = 5;
            this.Accuracy.DefaultColor = System.Drawing.Color.Blue;
            this.Accuracy.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Accuracy.EditValue = 0.01D;
            this.Accuracy.Location = new System.Drawing.Point(12, 234);
            this.Accuracy.Name = "Accuracy";
            this.Accuracy.Size = new System.Drawing.Size(113, 36);
            this.Accuracy.SymbolText = "Accuracy";
            this.Accuracy.TabIndex = 79;
            this.Accuracy.TextBackColor = System.Drawing.SystemColors.Window;
            this.Accuracy.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Accuracy.USDecimalPlaces = 6;
            this.Accuracy.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Accuracy.Value = 0.01D;
            // 
            // EtchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 277);
            this.Controls.Add(this.Accuracy);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.JoinDist);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.Close);
            this.Controls.Add(this.ExportToolpath);
            this.Controls.Add(this.Calculate);
            this.Controls.Add(this.Angle);
            this.Controls.Add(this.MaxFeed);
            this.Controls.Add(this.MinFeed);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Stepover);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EtchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Etch";
            this.Shown += new System.EventHandler(this.EtchForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
