using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using Newtonsoft.Json;
using System.Security.Policy;
using devDept.Geometry;
using Color = System.Drawing.Color;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Holds the fixture settings and the geometry built from them. Entities added to the viewport
    /// are tracked in preview and calc so that each rebuild can remove them first.
    /// </summary>
    class FixtureProp
    {
        /// <summary>
        /// Triangles of the part, filled once in the constructor; every projection intersects all
        /// of them with vertical planes.
        /// </summary>
        GeometryGrid3d<Triangle3d> grid;
        /// <summary>
        /// Bounds of the collected triangles. Every layout rectangle is derived from it, inset by 1
        /// on each side.
        /// </summary>
        public Extents3d bbgrid;
        /// <summary>
        /// Slab positions along x, including both border positions. Only the entries from index 1
        /// to Count-2 get a slab; the borders only bound the base cut-out cells.
        /// </summary>
        public List<double> xpos = new List<double>();
        public List<double> ypos = new List<double>();
        /// <summary>
        /// Notified by every property setter through Reset.
        /// </summary>
        FixtureEvent evt;

        /// <summary>
        /// Translucent entities added by CreatePreview, removed by RemovePreview.
        /// </summary>
        List<Entity> preview = new List<Entity>();
        /// <summary>
        /// Solids added by Calculate, removed by RemoveCalc.
        /// </summary>
        public List<Entity> calc = new List<Entity>();

        List<Poly2d> xpolys = new List<Poly2d>();
        List<Poly2d> ypolys = new List<Poly2d>();
        /// <summary>
        /// Closed loops for the base plate: the outer rectangle at index 0, then reversed cut-out
        /// and slot rectangles.
        /// </summary>
        List<ICurve> holes = new List<ICurve>();

        double mThickness = 3.0;
        int mHoldersX = 3;
        int mHoldersY = 3;
        SlotMode mSlots = SlotMode.XDir;
        int mSlotLength = 50;
        double mInternalHeight = 15;
        double mBaseOffX = 30;
        double mBaseOffY = 30;
        double mCutoutOffX = 5;
        double mCutoutOffY = 5;
        bool mCutoutUse = true;
        double mExternalHeight = 15.0;
        double mInternalEdgeX = 5.0;
        double mInternalEdgeY = 5.0;
        double mInternalGap = 0.1;
        bool mInternalClamp = true;
        double mExternalEdgeX = 5.0;
        double mExternalEdgeY = 5.0;
        double mExternalGap = 0.1;
        bool mExternalClamp = true;
        double mSlotGap = 0.2;
        double mToolDiameter = 1.0;

        /// <summary>
        /// Collects the part triangles and spaces the slabs evenly from the default holder counts;
        /// evt must be non-null before any property is set.
        /// </summary>
        public FixtureProp(FixtureEvent evt)
        {
            this.evt = evt;
            grid = BevAPI.CollectTriangles(out bbgrid, null, 20);
            CalcPositions();
        }

        /// <summary>
        /// Uses the holes and profiles left by the last Calculate. The slab profiles are translated
        /// in place, so they keep their laid-out positions afterwards.
        /// </summary>
        public void ToDorrotra()
        {
            PlotDORROTRA(holes, xpolys, ypolys);
        }

        void CalcPositions()
        {
            CalcPositionsX();
            CalcPositionsY();
        }

        /// <summary>
        /// Spreads HoldersX + 2 positions evenly from the left to the right edge of the inset
        /// bounds.
        /// </summary>
        void CalcPositionsX()
        {
            DALVEREX.Genamo.Extents3d bb = bbgrid;
            // The inset of 1 keeps the outer positions just inside the part's bounds.
            Extents2d bb1 = new Extents2d(bb.MinPoint.x + 1, bb.MinPoint.y + 1, bb.MaxPoint.x - 1, bb.MaxPoint.y - 1);
            // For example, with bounds x 0..102 the inset width is 100. With HoldersX 3 the
            // spacing is 25 and xpos becomes 1, 26, 51, 76, 101. A count of 0 leaves only the two
            // borders and no slab.
            double spacing = bb1.Width / (HoldersX + 1);
            xpos = new List<double>();
            for (int i = 0; i <= HoldersX + 1; i++)
                xpos.Add(bb1.Left + spacing * i);
        }

        /// <summary>
        /// Same as CalcPositionsX, but along y using HoldersY.
        /// </summary>
        void CalcPositionsY()
        {
            DALVEREX.Genamo.Extents3d bb = bbgrid;
            Extents2d bb1 = new Extents2d(bb.MinPoint.x + 1, bb.MinPoint.y + 1, bb.MaxPoint.x - 1, bb.MaxPoint.y - 1);
            double spacing = bb1.Height / (HoldersY + 1);
            ypos = new List<double>();
            for (int i = 0; i <= HoldersY + 1; i++)
                ypos.Add(bb1.Bottom + spacing * i);
        }

        /// <summary>
        /// Takes everything CreatePreview put into the viewport back out.
        /// </summary>
        public void RemovePreview()
        {
            foreach (var it in preview)
                BevAPI.Viewport.Entities.Remove(it);
            preview.Clear();
        }

        /// <summary>
        /// Takes every solid added by Calculate back out of the viewport.
        /// </summary>
        public void RemoveCalc()
        {
            foreach (var it in calc)
                BevAPI.Viewport.Entities.Remove(it);
            calc.Clear();
        }

        public void Calculate()
        {
            var col = Color.FromArgb(68, 138, 255);
            var colc = Color.FromArgb(146, 153, 146);
            RemovePreview();
            RemoveCalc();

            DALVEREX.Genamo.Extents3d bb = bbgrid;
            Extents2d bb1 = new Extents2d(bb.MinPoint.x + 1, bb.MinPoint.y + 1, bb.MaxPoint.x - 1, bb.MaxPoint.y - 1);

            // The returned rectangle is not kept.
            CreateRect(bb1);

            // The base plate is the inset bounds grown by BaseOffX and BaseOffY on each side.
            Extents2d bb2 = new Extents2d(bb.MinPoint.x + 1-BaseOffX, bb.MinPoint.y + 1 - BaseOffY, bb.MaxPoint.x - 1 + BaseOffX, bb.MaxPoint.y - 1 + BaseOffY);
            var baseply = CreateRect(bb2);

            // Half the slab thickness; each slab is centred on its position.
            double thick2 = Thickness * 0.5;
            xpolys = new List<Poly2d>();
            ypolys = new List<Poly2d>();
            holes = new List<ICurve>();
            // The slab at xpos[i] lands in xpolys[i - 1]. Later loops rely on this, for example
            // xpolys[j] with xpos[j + 1].
            for (int i = 1; i < xpos.Count - 1; i++)
            {
                var pos = xpos[i];
                // The maxz of 1 above the part's top lets ModifySlab tell points with no part
                // under them from real surface points.
                xpolys.Add(ProjectLine2(grid, pos, bb1.Bottom, pos, bb1.Top, thick2,bb.MaxPoint.z+1,i));
            }
            for (int i = 1; i < ypos.Count - 1; i++)
            {
                var pos = ypos[i];
                ypolys.Add(ProjectLine2(grid, bb1.Left, pos, bb1.Right, pos, thick2, bb.MaxPoint.z + 1, i));
            }

            // cut-out
            for (int i = 0; i < ypolys.Count; i++)
                for (int j = 0; j < xpolys.Count; j++)
                {
                    var yply = ypolys[i];
                    var xply = xpolys[j];
                    // The slab family named by the slot mode gets its notch from the bottom and
                    // the other family from the top, so the two lap together. Each crossing adds
                    // to the cuts of earlier crossings on the same profiles.
                    if (Slots == SlotMode.YDir)
                        CutOut(ref yply, ref xply, xpos[j + 1], ypos[i + 1]);
                    else
                        CutOut(ref xply, ref yply, ypos[i + 1], xpos[j + 1]);

                    // CutOut replaces its ref arguments with new polygons, so they must be written
                    // back to the lists.
                    ypolys[i] = yply;
                    xpolys[j] = xply;
                }

            // Each profile is placed in the vertical plane x = pos and moved back by half the
            // thickness. Extruding by Thickness in x then spans pos ± Thickness/2, matching the
            // offset planes used by ProjectLine2.
            for (int i = 1; i < xpos.Count - 1; i++)
            {
                var pos = xpos[i];
                var lp = ConvertPoly(xpolys[i - 1], false, pos, bb1.Bottom);

                if (lp == null) continue;
                lp.Translate(-thick2, 0, 0);
                Solid block = new Region(lp).ExtrudeAsSolid(new Vector3D(Thickness, 0, 0), 0.1);
                BevAPI.Viewport.Add(block, Color.FromArgb(0xff, col), false);
                calc.Add(block);
            }
            for (int i = 1; i < ypos.Count - 1; i++)
            {
                var pos = ypos[i];
                var lp = ConvertPoly(ypolys[i - 1], true, bb1.Left, pos);

                if (lp == null) continue;
                lp.Translate(0, -thick2, 0);
                Solid block = new Region(lp).ExtrudeAsSolid(new Vector3D(0, Thickness, 0), 0.1);
                BevAPI.Viewport.Add(block, Color.FromArgb(0xff, col), false);
                calc.Add(block);
            }

            // Cuts one pocket per grid cell between neighbouring positions. Every side is inset by
            // at least Thickness + 0.1 so a pocket stays clear of the slab standing on that line.
            // Sides on the outer border are not inset.
            if (CutoutUse)
                for (int i = 0; i < xpos.Count - 1; i++)
                {
                    var offxStart = Math.Max(Thickness + 0.1, CutoutOffX);
                    var offxEnd = Math.Max(Thickness + 0.1, CutoutOffX);
                    if (i == 0)
                        offxStart = 0;
                    if (i == xpos.Count - 2)
                        offxEnd = 0;
                    for (int j = 0; j < ypos.Count - 1; j++)
                    {

                        var offyStart = Math.Max(Thickness + 0.1, CutoutOffY);
                        var offyEnd = Math.Max(Thickness + 0.1, CutoutOffY);
                        if (j == 0)
                            offyStart = 0;
                        if (j == ypos.Count - 2)
                            offyEnd = 0;
                        // For example, with xpos 1, 26, 51… and a Thickness of 3, the inset is
                        // max(3.1, 5) = 5. The first cell spans x 1 to 21 and the second 31 to 46.
                        Extents2d bbhole = new Extents2d(xpos[i] + offxStart, ypos[j] + offyStart, xpos[i + 1] - offxEnd, ypos[j + 1] - offyEnd);
                        var poly3 = CreateRect(bbhole);
                        // Reversed so that the region treats the loop as a hole in the outer
                        // rectangle.
                        poly3.Reverse();

                        holes.Add(poly3);
                    }
                }

            if (Slots != SlotMode.None)
                holes.AddRange(CalcBaseSlotHoles(xpos, ypos, bb1));

            // The outer outline goes first, so the region reads every later loop as a hole in it.
            holes.Insert(0, baseply);

            // Extrudes the pierced base plate from z 0 up by Thickness, the height that the slab
            // profiles start from.
            Solid ents = new Region(holes).ExtrudeAsSolid(Thickness, 0.1);

            BevAPI.Viewport.Add(ents, colc, false);
            calc.Add(ents);

            BevAPI.Viewport.Invalidate();
        }

        /// <summary>
        /// Appends the base outline to the right of everything already drawn. Each slab outline
        /// follows 10 units further right, bottom-aligned with the base and labelled, and every
        /// added node is collected in PolysToMove.
        /// </summary>
        void PlotDORROTRA(List<ICurve> holes, List<Poly2d> xpolys, List<Poly2d> ypolys)
        {
            // Replaced, not cleared, so PolysToMove afterwards holds only this call's entities.
            BevAPI.MainForm.PolysToMove = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
            Region2d reg = new Region2d();
            // The loops in holes are all rectangles from CreateRect, which the cast relies on.
            foreach (LinearPath lp in holes)
            {
                Poly2d pl = new Poly2d();
                foreach (var v in lp.Vertices)
                    pl.Add(new Point2d(v.X, v.Y));
                pl.Closed = true;

                reg.Add(pl);
            }

            // Moves the region's lower-left corner to the origin, then shifts it right by the
            // right edge of the whole existing drawing.
            Extents2d ext = reg.Extents;
            reg.Translate(-ext.Left, -ext.Bottom);
            ext = DirectDrawUtil.ExtentsAll(false, false);
            reg.Translate(ext.Right, 0);
            BevAPI.MainForm.PolysToMove.AddRange(CadAPI.AddRegion(reg, CadColor.Red));
            ext = reg.Extents;
            // This gap of 10 units separates each laid-out piece from the next.
            ext.Right += 10;

            for (int i = 0; i < xpolys.Count; i++)
            {
                var p = xpolys[i];
                var tr = p.Extents;
                // Aligns the left of the slab with the running right edge and its bottom with the
                // base outline's bottom.
                p.Translate(ext.Right - tr.Left, ext.Bottom - tr.Bottom);
                BevAPI.MainForm.PolysToMove.Add(CadAPI.AddPoly(p, CadColor.Yellow));
                Point2d pos = p.Extents.BottomLeft;
                pos.x += 5;
                // The label goes 5 units in from the slab's lower left and Thickness higher, above
                // the bottom band of the slab.
                pos.y += 5 + Thickness;
                BevAPI.MainForm.PolysToMove.Add(CadAPI.AddText("Slab V" + (i + 1), pos, 10, CadColor.Yellow));
                ext.Append(p.Extents);
                ext.Right += 10;
            }
            for (int i = 0; i < ypolys.Count; i++)
            {
                var p = ypolys[i];
                var tr = p.Extents;
                p.Translate(ext.Right - tr.Left, ext.Bottom - tr.Bottom);
                BevAPI.MainForm.PolysToMove.Add(CadAPI.AddPoly(p, CadColor.Green));
                Point2d pos = p.Extents.BottomLeft;
                pos.x += 5;
                pos.y += 5 + Thickness;
                BevAPI.MainForm.PolysToMove.Add(CadAPI.AddText("Slab H" + (i + 1), pos, 10, CadColor.Green));
                ext.Append(p.Extents);
                ext.Right += 10;
            }
        }

        /// <summary>
        /// Builds the base plate slots that receive the slab tabs, one per slab of the family named
        /// by the slot mode. Each slot is centred on the inset bounds and is SlotLength percent of
        /// their span long, plus ToolDiameter at each end.
        /// </summary>
        List<ICurve> CalcBaseSlotHoles(List<double> xpos, List<double> ypos, Extents2d bb)
        {
            List<ICurve> loops = new List<ICurve>();
            double lengthx = bb.Width;
            // SlotLength is a percentage. With a width of 100 and a SlotLength of 50, slotlen is
            // 50 and rem is 25, so the slot runs from Left + 25 − ToolDiameter to Right − 25 +
            // ToolDiameter.
            double slotlen = lengthx * SlotLength * 0.01;
            var rem = (lengthx - slotlen) * 0.5;

            // The slot is SlotGap wider than the slab thickness, half of it on each side.
            double thick2 = Thickness * 0.5 + SlotGap * 0.5;
            if (Slots == SlotMode.XDir)
            {
                for (int i = 1; i < ypos.Count - 1; i++)
                {
                    double xStart = bb.Left + rem - ToolDiameter;
                    double xEnd = bb.Right - rem + ToolDiameter;
                    Extents2d bb1 = new Extents2d(xStart, ypos[i] - thick2, xEnd, ypos[i] + thick2);
                    var poly3 = CreateRect(bb1);
                    poly3.Reverse();

                    loops.Add(poly3);
                }
            }
            else
            {
                double lengthy = bb.Height;
                slotlen = lengthy * SlotLength * 0.01;
                rem = (lengthy - slotlen) * 0.5;

                for (int i = 1; i < xpos.Count - 1; i++)
                {
                    double yStart = bb.Bottom + rem - ToolDiameter;
                    double yEnd = bb.Top - rem + ToolDiameter;
                    Extents2d bb1 = new Extents2d(xpos[i] - thick2, yStart, xpos[i] + thick2, yEnd);
                    var poly3 = CreateRect(bb1);
                    poly3.Reverse();

                    loops.Add(poly3);
                }
            }

            return loops;
        }

        /// <summary>
        /// Cuts a half-lap joint where two slabs cross. pl1 loses a notch from its bottom up to
        /// just over half its height at pos1, and pl2 loses one from its top down to just under
        /// that height at pos2. The two notches overlap by twice ToolDiameter.
        /// </summary>
        void CutOut(ref Poly2d pl1, ref Poly2d pl2, double pos1, double pos2)
        {
            // The probe line runs from z 0 to 1 above the slab top, so the full slab height is seen
            // when finding the height at the crossing.
            Line2d ln = new Line2d(pos1, 0, pos1, pl1.Extents.Top + 1);
            List<Point2d> inters = new List<Point2d>();
            Intersect2d.PolyLine(pl1, ln, inters);
            // The highest crossing point is the slab's top at pos1. If the probe misses the
            // profile, maxY stays 0.
            double maxY = 0;
            foreach (var pt in inters)
                if (pt.y > maxY)
                    maxY = pt.y;

            // The notch is Thickness + SlotGap wide, centred on the crossing.
            var thick2 = Thickness * 0.5 + SlotGap * 0.5;
            // The bottom notch starts at −1 so it also clears the tab below the slab.
            Extents2d bb1 = new Extents2d(pos1 - thick2, -1, pos1 + thick2, maxY*0.5+ToolDiameter);
            var reg1 = new Region2d(new Poly2d[] { pl1 });
            var reg2 = new Region2d(new Poly2d[] { bb1.ToPoly() });
            var reg3 = ClipperBoolean.Subtract(reg1, reg2);

            // Only the first polygon of the subtraction result is kept.
            pl1 = reg3[0];

            // The notch in the other slab uses the same maxY measured on pl1.
            Extents2d bb2 = new Extents2d(pos2 - thick2,maxY * 0.5 - ToolDiameter, pos2 + thick2, pl2.Extents.Top + 1);
            var reg12 = new Region2d(new Poly2d[] { pl2 });
            var reg22 = new Region2d(new Poly2d[] { bb2.ToPoly() });
            var reg32 = ClipperBoolean.Subtract(reg12, reg22);

            pl2 = reg32[0];
        }

        /// <summary>
        /// Single-plane variant of the slab projection. It keeps runs of the surface profile with z
        /// between 2 and maxz − 0.5 and joins neighbouring runs with a bridge InternalHeight below
        /// the lower end, never below 2. It then closes the outline down to z 0 and returns null
        /// when no run survives.
        /// </summary>
        LinearPath ProjectLine(GeometryGrid3d<Triangle3d> grid, double x1, double y1, double x2, double y2,double maxz)
        {
            List<LinearPath> loops = new List<LinearPath>();

            Point3d p1 = new Point3d(x1, y1, 0);
            Point3d p2 = new Point3d(x2, y2, 0);
            Point3d p3 = new Point3d(x1, y1, 1);

            Vector3d v1 = new Vector3d(p1, p2);
            Vector3d v2 = new Vector3d(p2, p3);

            // v2 is v1 reversed plus a unit rise, so v1 × v2 is horizontal and perpendicular to
            // the line. The plane is therefore the vertical plane through the line. It is
            // degenerate when both points coincide.
            Plane3d plane1 = new Plane3d(p1, v1.Cross(v2));

            // Decides whether the profile's first coordinate is x (line along x) or y.
            bool hor = y1 == y2;

            // The flat line at maxz is added first so the profile spans the full line even where
            // no triangle is cut.
            Skyline sk = new Skyline(Math.PI);
            if (hor)
                sk.Add(new Line2d(x1, maxz, x2, maxz));
            else
                sk.Add(new Line2d(y1, maxz, y2, maxz));

            foreach (var tr in grid.ToList())
            {
                Line3d rsp;
                if (Intersect3d.PlaneTriangle(tr, plane1, out rsp))
                {
                    if (hor)
                        sk.Add(new Line2d(rsp.Start.x, rsp.Start.z, rsp.End.x, rsp.End.z));
                    else
                        sk.Add(new Line2d(rsp.Start.y, rsp.Start.z, rsp.End.y, rsp.End.z));
                }
            }

            Poly2d skp = sk.Compute();
            List<Point3D> xylist = new List<Point3D>();
            for (int i = 0; i < skp.NodeCount; i++)
            {
                Point3D pt= null;
                if (hor)
                    pt = new Point3D(skp[i].x, y1, skp[i].y);
                else
                    pt = new Point3D(x1, skp[i].x, skp[i].y);

                // Points at the cap height or below 2 end the current run. A run needs at least
                // two points to be kept.
                if (pt.Z>= maxz-0.5 || pt.Z<2.0)
                {
                    if (xylist.Count > 1)
                    {
                        loops.Add(new LinearPath(xylist));
                    }
                    xylist.Clear();
                    continue;
                }

                xylist.Add(pt);
            }

            if (xylist.Count > 1)
            {
                loops.Add(new LinearPath(xylist));
            }

            if (loops.Count <= 0)
                return null;

            xylist.Clear();
            for (int i = 0; i < loops.Count; i++)
            {
                for (int j = 0; j < loops[i].Vertices.Length; j++)
                    xylist.Add(loops[i].Vertices[j]);
                if (i < loops.Count - 1)
                {
                    var ptEnd = loops[i].Vertices[loops[i].Vertices.Length - 1];
                    var ptStart = loops[i + 1].Vertices[0];
                    // The bridge height is taken from both run ends, raised to at least 2, and the
                    // lower one is used.
                    var ptY1 = ptEnd.Z - InternalHeight;
                    var ptY2 = ptStart.Z - InternalHeight;
                    if (ptY1 < 2.0) ptY1 = 2;
                    if (ptY2 < 2.0) ptY2 = 2.0;
                    var ptY = Math.Min(ptY1, ptY2);
                    xylist.Add(new Point3D(ptEnd.X, ptEnd.Y, ptY));
                    xylist.Add(new Point3D(ptStart.X, ptStart.Y, ptY));
                }
            }
            // Drops to z 0 under the last and first points and repeats the first point to close
            // the loop.
            xylist.Add(new Point3D(xylist[xylist.Count - 1].X, xylist[xylist.Count - 1].Y, 0));
            xylist.Add(new Point3D(xylist[0].X, xylist[0].Y, 0));
            xylist.Add(new Point3D(xylist[0].X, xylist[0].Y, xylist[0].Z));

            return new LinearPath(xylist);
        }

        /// <summary>
        /// Lifts a 2D (along, z) profile into the vertical plane x = x1, or into y = y1 when hor is
        /// set. The last vertex is forced onto the first so the path is closed for the region.
        /// </summary>
        LinearPath ConvertPoly(Poly2d pl, bool hor, double x1, double y1)
        {
            List<Point3D> xylist = new List<Point3D>();

            if (hor)
                xylist.Add(new Point3D(pl[0].x, y1, pl[0].y));
            else
                xylist.Add(new Point3D(x1, pl[0].x, pl[0].y));
            // Iterating the poly yields its edges. Taking each edge end after the first node gives
            // every vertex in order.
            foreach (var ed in pl)
            {
                if (hor)
                    xylist.Add(new Point3D(ed.End.x, y1, ed.End.y));
                else
                    xylist.Add(new Point3D(x1, ed.End.x, ed.End.y));
            }

            LinearPath ret = new LinearPath(xylist);
            if (!ret.IsClosed)
                ret.Vertices[ret.Vertices.Length - 1] = new Point3D(ret.Vertices[0].X, ret.Vertices[0].Y, ret.Vertices[0].Z);
            return ret;
        }

        /// <summary>
        /// Builds a slab profile for the line from its centre plane and two planes offset by off on
        /// either side. The outline therefore follows the part across the slab's whole thickness,
        /// not just its centre.
        /// </summary>
        Poly2d ProjectLine2(GeometryGrid3d<Triangle3d> grid, double x1, double y1, double x2, double y2, double off, double maxz,int idx)
        {
            bool hor = y1 == y2;

            Plane3d plane1 = CreatePlane(x1, y1, x2, y2);
            // A horizontal line is offset in y and a vertical one in x, so each offset plane stays
            // parallel to the centre one.
            Plane3d plane2 = hor ? CreatePlane(x1, y1-off, x2, y2-off) : CreatePlane(x1-off, y1, x2-off, y2);
            Plane3d plane3 = hor ? CreatePlane(x1, y1+off, x2, y2+off) : CreatePlane(x1+off, y1, x2+off, y2);

            Skyline sk = new Skyline(Math.PI);
            if (hor)
                sk.Add(new Line2d(x1, maxz, x2, maxz));
            else
                sk.Add(new Line2d(y1, maxz, y2, maxz));

            // Every triangle is tested against all three planes, and each cut segment is projected
            // to (along, z).
            foreach (var tr in grid.ToList())
            {
                Line3d rsp;
                if (Intersect3d.PlaneTriangle(tr, plane1, out rsp))
                {
                    if (hor)
                        sk.Add(new Line2d(rsp.Start.x, rsp.Start.z, rsp.End.x, rsp.End.z));
                    else
                        sk.Add(new Line2d(rsp.Start.y, rsp.Start.z, rsp.End.y, rsp.End.z));
                }

                if (Intersect3d.PlaneTriangle(tr, plane2, out rsp))
                {
                    if (hor)
                        sk.Add(new Line2d(rsp.Start.x, rsp.Start.z, rsp.End.x, rsp.End.z));
                    else
                        sk.Add(new Line2d(rsp.Start.y, rsp.Start.z, rsp.End.y, rsp.End.z));
                }

                if (Intersect3d.PlaneTriangle(tr, plane3, out rsp))
                {
                    if (hor)
                        sk.Add(new Line2d(rsp.Start.x, rsp.Start.z, rsp.End.x, rsp.End.z));
                    else
                        sk.Add(new Line2d(rsp.Start.y, rsp.Start.z, rsp.End.y, rsp.End.z));
                }
            }

            Poly2d skp = sk.Compute();

            // Passing maxz − 0.5 as the limit makes ModifySlab treat only cap-line points as gaps,
            // since every part point lies at least 1 below maxz.
            return ModifySlab(skp, maxz - 0.5, hor);
        }

        /// <summary>
        /// Reshapes the raw profile from the part surface into a slab outline. It splits the
        /// profile at gaps, adds end supports and gap bridges, and closes the outline down to z =
        /// Thickness. An optional tab reaches almost to z 0 to fit the base slot.
        /// </summary>
        Poly2d ModifySlab(Poly2d pl, double maxz,bool hor)
        {
            var edgx = hor ? ExternalEdgeX : ExternalEdgeY;
            var edgxi = hor ? InternalEdgeX : InternalEdgeY;
            // With a clamp flag set, the height is negated, so later subtractions raise the
            // support above the part instead of lowering it below.
            var edgz = ExternalClamp?-ExternalHeight : ExternalHeight;
            var edgzi = InternalClamp?-InternalHeight : InternalHeight;

            // sl is the span of the raw profile, kept for the tab length before the outline is
            // widened.
            double sl = Math.Abs(pl.End.x - pl.Start.x);
            Poly2d pl1 = new Poly2d();
            List<Poly2d> segments = new List<Poly2d>();
            // Any point at or above maxz breaks the profile into separate runs over the part. A
            // run is kept only if it has at least one edge.
            for (int i = 0; i < pl.NodeCount; i++)
            {
                var pt = pl[i];
                if (pt.y >= maxz)
                {
                    if(pl1.EdgeCount>0)
                        segments.Add(pl1);
                    pl1 = new Poly2d();
                }
                else
                    pl1.Add(pt);
            }
            if (pl1.EdgeCount > 0)
                segments.Add(pl1);
            // If the part covers the whole line, the raw profile is used as a single run.
            if (segments.Count <= 0)
                segments.Add(pl);

            Skyline sk = new Skyline(Math.PI);
            // dir is +1 when the profile runs toward increasing x, so the offsets below extend
            // outward at either end.
            var dir = pl.End.x > pl.Start.x ? 1 : -1;
            // External clamp mode adds, at each end, a line ExternalHeight above the outermost
            // surface point reaching ExternalEdge beyond the profile's end. It also adds a step
            // ExternalGap wide at the surface height.
            if (ExternalClamp)
            {
                var pos1 = segments[0].Start.y - edgz;
                var pos2 = segments[segments.Count - 1].End.y - edgz;
                sk.Add(new Line2d(pl.Start.x - edgx * dir, pos1, segments[0].Start.x, pos1));
                sk.Add(new Line2d(segments[0].Start.x, segments[0].Start.y, segments[0].Start.x - ExternalGap*dir, segments[0].Start.y));
                sk.Add(new Line2d(pl.End.x + edgx * dir, pos2, segments[segments.Count - 1].End.x, pos2));
                sk.Add(new Line2d(segments[segments.Count - 1].End.x, segments[segments.Count - 1].End.y, segments[segments.Count - 1].End.x + ExternalGap * dir, segments[segments.Count - 1].End.y));
            }
            else
            {
                // Without the clamp, each end gets a shelf ExternalHeight below the lowest surface
                // point within ExternalEdge of that end. The shelf reaches from the profile end to
                // ExternalEdge inside the run.
                var pos1 = GetMin(segments[0], edgx, true, dir) - edgz;
                sk.Add(new Line2d(pl.Start.x, pos1, segments[0].Start.x + edgx * dir, pos1));
                var pos2 = GetMin(segments[segments.Count - 1], edgx, false, dir) - edgz;
                sk.Add(new Line2d(pl.End.x, pos2, segments[segments.Count - 1].End.x - edgx * dir, pos2));
            }

            // Bridges each gap between runs. The bridge is InternalHeight above the lower run end
            // in clamp mode, with InternalGap steps at both sides. Otherwise it sits
            // InternalHeight below and extends InternalEdge over each run.
            for (int i = 0; i < segments.Count - 1; i++)
            {
                var x1 = segments[i].End.x;
                var x2 = segments[i + 1].Start.x;
                var y1 = segments[i].End.y;
                var y2 = segments[i + 1].Start.y;
                var y = Math.Min(y1, y2);
                y -= edgzi;
                if (InternalClamp)
                {
                    sk.Add(new Line2d(x1, y1, x1 + InternalGap * dir, y1));
                    sk.Add(new Line2d(x2 - InternalGap * dir, y2, x2, y2));
                    sk.Add(new Line2d(x1 + InternalGap * dir, y, x2 - InternalGap * dir, y));
                }
                else
                {
                    sk.Add(new Line2d(x1 - edgxi * dir, y, x2 + edgxi * dir, y));
                }
            }

            // The surface runs are added last, so the computed outline combines them with the
            // supports and bridges.
            for (int k = 0; k < segments.Count; k++)
            {
                foreach (var ed in segments[k])
                    sk.Add(new Line2d(ed.Start, ed.End));
            }

            pl = sk.Compute();
            pl.Clean();
            dir = pl.End.x > pl.Start.x ? 1 : -1;

            // The tab bottom sits 0.1 above z 0, or a tenth of Thickness when that is smaller.
            double thick = 0.1;
            if (thick > Thickness * 0.1)
                thick = Thickness * 0.1;

            // Only slabs of the family named by the slot mode get a tab, matching the slots cut by
            // CalcBaseSlotHoles.
            if ((hor && Slots == SlotMode.XDir) || (!hor && Slots == SlotMode.YDir))
            {
                var sl1 = Math.Abs(pl.End.x - pl.Start.x);
                // The tab length comes from the raw span and is centred on the new span. With sl
                // 100 and SlotLength 50, len is 50. If the outline grew to 110, rem is 30 and the
                // tab runs from end − 30 to end − 80.
                double len = sl * SlotLength * 0.01;
                var rem = (sl1 - len) * 0.5;

                var end = pl.End.x;
                // Traces from the outline's end down to Thickness, along the bottom with the tab
                // notch dipping to its bottom height, and back to the start.
                pl.Add(new Point2d(end, Thickness));
                pl.Add(new Point2d(end - rem * dir, Thickness));
                pl.Add(new Point2d(end - rem * dir, thick));
                pl.Add(new Point2d(end - (rem + len) * dir, thick));
                pl.Add(new Point2d(end - (rem + len) * dir, Thickness));
                pl.Add(new Point2d(pl.Start.x, Thickness));
                pl.Add(pl.Start);
            }
            else
            {
                pl.Add(new Point2d(pl.End.x, Thickness));
                pl.Add(new Point2d(pl.Start.x, Thickness));
                pl.Add(pl.Start);
            }
            return pl;
        }

        /// <summary>
        /// Returns the lowest y of the poly within dx of its start (or its end when fromstart is
        /// false). Whole edges inside that range count directly. The first edge crossing the limit
        /// is split at it and only its inner part counts.
        /// </summary>
        double GetMin(Poly2d pl, double dx, bool fromstart, double dir)
        {
            var ret = fromstart ? pl.Start.y : pl.End.y;
            var xx = fromstart ? pl.Start.x : pl.End.x;

            if (fromstart)
            {
                for (int i = 0; i < pl.EdgeCount; i++)
                {
                    var ed = pl.Arc(i);
                    // An edge whose far end lies within dx of the start is wholly in range.
                    if (Math.Abs(ed.End.x - xx) < dx)
                    {
                        var y = ed.Extents.Bottom;
                        if (y < ret)
                            ret = y;
                    }
                    else
                    {
                        // Splits at the point dx from the start in the direction of travel and
                        // keeps the piece before it. The scan always stops after this edge.
                        ed = ed.Split(ed.Param(new Point2d(xx + dx * dir, ed.GetY(xx + dx * dir))))[0];
                        var y = ed.Extents.Bottom;
                        if (y >= ret)
                        {
                            break;
                        }
                        ret = y;
                        break;
                    }
                }
            }
            else
            {
                // Mirrors the start case, walking edges backward from the end and keeping the
                // piece after the split.
                for (int i = pl.EdgeCount - 1; i >= 0; i--)
                {
                    var ed = pl.Arc(i);
                    var x2 = ed.Start.x;

                    if (Math.Abs(xx - x2) < dx)
                    {
                        var y = ed.Extents.Bottom;
                        if (y < ret)
                            ret = y;
                    }
                    else
                    {
                        ed = ed.Split(ed.Param(new Point2d(xx - dx * dir, ed.GetY(xx - dx * dir))))[1];
                        var y = ed.Extents.Bottom;
                        if (y >= ret)
                        {
                            break;
                        }
                        ret = y;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the vertical plane through the given line, built the same way as in ProjectLine.
        /// </summary>
        Plane3d CreatePlane(double x1, double y1, double x2, double y2)
        {
            Point3d p1 = new Point3d(x1, y1, 0);
            Point3d p2 = new Point3d(x2, y2, 0);
            Point3d p3 = new Point3d(x1, y1, 1);

            Vector3d v1 = new Vector3d(p1, p2);
            Vector3d v2 = new Vector3d(p2, p3);

            return new Plane3d(p1, v1.Cross(v2));
        }

        /// <summary>
        /// Returns a closed rectangle on the XY plane ordered left-bottom, right-bottom, right-top,
        /// left-top. Callers reverse it to make hole loops.
        /// </summary>
        LinearPath CreateRect(Extents2d bb)
        {
            Point2D p1 = new Point2D(bb.Left, bb.Bottom);
            Point2D p2 = new Point2D(bb.Right, bb.Bottom);
            Point2D p3 = new Point2D(bb.Right, bb.Top);
            Point2D p4 = new Point2D(bb.Left, bb.Top);
            List<Point2D> pts = new List<Point2D>();
            pts.Add(p1);
            pts.Add(p2);
            pts.Add(p3);
            pts.Add(p4);
            pts.Add(p1);

            return new LinearPath(Plane.XY, new Point2D[] { p1, p2, p3, p4, p1 });
        }

        /// <summary>
        /// Shows a quick layout without projecting the part. It draws the base plate plus
        /// full-height rectangular slabs from z = Thickness to 1 above the part. The slab solids go
        /// into the caller's lists and into preview.
        /// </summary>
        public void CreatePreview(List<Entity> xblocks, List<Entity> yblocks)
        {
            var col = Color.FromArgb(68, 138, 255);
            var colc = Color.FromArgb(146, 153, 146);
            xblocks.Clear();
            yblocks.Clear();
            RemovePreview();
            RemoveCalc();

            DALVEREX.Genamo.Extents3d bb = bbgrid;
            Extents2d bb1 = new Extents2d(bb.MinPoint.x + 1, bb.MinPoint.y + 1, bb.MaxPoint.x - 1, bb.MaxPoint.y - 1);

            var poly1 = CreateRect(bb1);

            Extents2d bb2 = new Extents2d(bb.MinPoint.x + 1 - BaseOffX, bb.MinPoint.y + 1 - BaseOffY, bb.MaxPoint.x - 1 + BaseOffX, bb.MaxPoint.y - 1 + BaseOffY);
            var baseply = CreateRect(bb2);
            // Unlike the base in Calculate, this one is made unselectable.
            Solid baseply2 = new Region(baseply).ExtrudeAsSolid(new Vector3D(0, 0, Thickness), 0.1);
            baseply2.Selectable = false;
            BevAPI.Viewport.Entities.Add(baseply2, colc);
            preview.Add(baseply2);

            double thick2 = Thickness * 0.5;
            List<Poly2d> xpolys = new List<Poly2d>();
            List<Poly2d> ypolys = new List<Poly2d>();
            for (int i = 1; i < xpos.Count - 1; i++)
            {
                var pos = xpos[i];
                // Each x slab spans the inset y range; its first coordinate is along y, matching
                // ConvertPoly with hor false.
                Extents2d bbx = new Extents2d(bb1.Bottom, Thickness, bb1.Top, bb.MaxPoint.z + 1);
                xpolys.Add(bbx.ToPoly());

            }
            for (int i = 1; i < ypos.Count - 1; i++)
            {
                var pos = ypos[i];
                Extents2d bby = new Extents2d(bb1.Left, Thickness, bb1.Right, bb.MaxPoint.z + 1);
                ypolys.Add(bby.ToPoly());
            }

            for (int i = 1; i < xpos.Count - 1; i++)
            {
                var pos = xpos[i];
                var lp = ConvertPoly(xpolys[i - 1], false, pos, bb1.Bottom);

                if (lp == null) continue;
                lp.Translate(-thick2, 0, 0);
                Solid block = new Region(lp).ExtrudeAsSolid(new Vector3D(Thickness, 0, 0), 0.1);
                xblocks.Add(block);
                BevAPI.Viewport.Entities.Add(block, 0, Color.FromArgb(150, col));
                preview.Add(block);
            }
            for (int i = 1; i < ypos.Count - 1; i++)
            {
                var pos = ypos[i];
                var lp = ConvertPoly(ypolys[i - 1], true, bb1.Left, pos);

                if (lp == null) continue;
                lp.Translate(0, -thick2, 0);
                Solid block = new Region(lp).ExtrudeAsSolid(new Vector3D(0, Thickness, 0), 0.1);
                yblocks.Add(block);
                BevAPI.Viewport.Entities.Add(block, 0, Color.FromArgb(150, col));
                preview.Add(block);
            }

            BevAPI.Invalidate();
        }

        /// <summary>
        /// Loads every setting and the position lists from a stored fixture through the backing
        /// fields. Setters are skipped, so evt.Reset is not called and the copied positions are not
        /// recalculated from the holder counts.
        /// </summary>
        internal void CopyFromEntity(EntityFixture et)
        {
            mThickness = et.Thickness;
            mHoldersX = et.HoldersX;
            mHoldersY = et.HoldersY;
            mSlots = et.Slots;
            mSlotLength = et.SlotLength;
            mInternalHeight = et.InternalHeight;
            mBaseOffX = et.BaseOffX;
            mBaseOffY = et.BaseOffY;
            mCutoutOffX = et.CutoutOffX;
            mCutoutOffY = et.CutoutOffY;
            mCutoutUse = et.CutoutUse;
            mExternalHeight = et.ExternalHeight;
            mInternalEdgeX = et.InternalEdgeX;
            mInternalEdgeY = et.InternalEdgeY;
            mExternalEdgeX = et.ExternalEdgeX;
            mExternalEdgeY = et.ExternalEdgeY;
            mExternalGap = et.ExternalGap;
            mInternalGap = et.InternalGap;
            mExternalClamp = et.ExternalClamp;
            mInternalClamp = et.InternalClamp;
            mSlotGap = et.SlotGap;
            mToolDiameter = et.ToolDiameter;
            // Values are copied into the existing lists, so this object never shares the stored
            // fixture's lists.
            xpos.Clear();
            ypos.Clear();
            foreach (var it in et.xpos)
                xpos.Add(it);
            foreach (var it in et.ypos)
                ypos.Add(it);
        }

        public double Thickness
        { 
            // Reads never go below 0.01, even if a smaller or negative value was stored.
            get { return Math.Max(mThickness, 0.01) ; }
            set { mThickness = value; evt.Reset(); }
        }
        public int HoldersX
        {
            get { return mHoldersX; }
            // Changing the count respaces xpos evenly, discarding any positions copied in by
            // CopyFromEntity.
            set { mHoldersX = value; CalcPositionsX(); evt.Reset(); }
        }
        public int HoldersY
        {
            get { return mHoldersY; }
            set { mHoldersY = value; CalcPositionsY(); evt.Reset(); }
        }
        public SlotMode Slots
        {
            get { return mSlots; }
            set { mSlots = value; evt.Reset(); }
        }
        public int SlotLength
        {
            get { return mSlotLength; }
            set { mSlotLength = value; evt.Reset(); }
        }
        public double InternalHeight
        {
            get { return mInternalHeight; }
            set { mInternalHeight = value; evt.Reset(); }
        }
        public double BaseOffX
        {
            get { return mBaseOffX; }
            set { mBaseOffX = value; evt.Reset(); }
        }
        public double BaseOffY
        {
            get { return mBaseOffY; }
            set { mBaseOffY = value; evt.Reset(); }
        }
        public double CutoutOffX
        {
            get { return mCutoutOffX; }
            set { mCutoutOffX = value; evt.Reset(); }
        }
        public double CutoutOffY
        {
            get { return mCutoutOffY; }
            set { mCutoutOffY = value; evt.Reset(); }
        }
        public bool CutoutUse
        {
            get { return mCutoutUse; }
            set { mCutoutUse = value; evt.Reset(); }
        }
        public double ExternalHeight
        {
            get { return mExternalHeight; }
            set { mExternalHeight = value; evt.Reset(); }
        }
        public double InternalEdgeX
        {
            get { return mInternalEdgeX; }
            set { mInternalEdgeX = value; evt.Reset(); }
        }
        public double InternalEdgeY
        {
            get { return mInternalEdgeY; }
            set { mInternalEdgeY = value; evt.Reset(); }
        }
        public double InternalGap
        {
            get { return mInternalGap; }
            set { mInternalGap = value; evt.Reset(); }
        }
        public bool InternalClamp
        {
            get { return mInternalClamp; }
            set { mInternalClamp = value; evt.Reset(); }
        }
        public double ExternalEdgeX
        {
            get { return mExternalEdgeX; }
            set { mExternalEdgeX = value; evt.Reset(); }
        }
        public double ExternalEdgeY
        {
            get { return mExternalEdgeY; }
            set { mExternalEdgeY = value; evt.Reset(); }
        }
        public double ExternalGap
        {
            get { return mExternalGap; }
            set { mExternalGap = value; evt.Reset(); }
        }
        public bool ExternalClamp
        {
            get { return mExternalClamp; }
            set { mExternalClamp = value; evt.Reset(); }
        }
        public double SlotGap
        {
            get { return mSlotGap; }
            set { mSlotGap = value; evt.Reset(); }
        }
        public double ToolDiameter
        {
            get { return mToolDiameter; }
            set { mToolDiameter = value; evt.Reset(); }
        }
    }
}
