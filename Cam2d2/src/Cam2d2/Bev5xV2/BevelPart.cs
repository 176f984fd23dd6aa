/*
 * Builds the 3D faces of a beveled plate from 2D outlines whose edges carry chamfer data. Each
 * edge is offset or shifted to its shape at a set of Z levels (0, -thickness and every chamfer
 * break height), the arcs of each level are trimmed to meet their neighbours, and the results are
 * stacked as regions[level][poly][edge]. CreateBevelPart makes flat caps from the lowest and
 * highest levels, lofts each edge through the levels between its own break heights, and patches
 * corners that trimming left open. CreatePolys only offsets and trims the top and bottom outline
 * of one part.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    internal class BevelPart
    {
        /// <summary>
        /// Returns two outlines, the one at z = 0 first and the one at z = -thickness second, with
        /// each edge taken at that height by GetAtZ and joined to its neighbours by TrimArcs. The
        /// part's Closed flag is passed on, so an open outline keeps its first start and last end
        /// untouched.
        /// </summary>
        public static List<Poly2d> CreatePolys(PartPoly pp, double thickness)
        {
            List<double> zs = new List<double>();
            zs.Add(0);
            zs.Add(-thickness);
            List<Poly2d> polys = new List<Poly2d>();

            bool isclosed = pp.Closed;
            foreach (double z in zs)
            {
                List<Arc2d> arcs = new List<Arc2d>();
                for (int i = 0; i < pp.EdgeCount; i++)
                {
                    Arc2d arc = pp.Arc(i);
                    ChamferInfo chamfer = pp[i].Chamfer;
                    Arc2d allArc = GetAtZ(arc, chamfer, z, thickness);
                    arcs.Add(allArc);
                }
                TrimArcs(arcs, thickness, isclosed);
                Poly2d poly = new Poly2d();
                foreach (Arc2d arc in arcs)
                {
                    poly.Add(arc);
                }
                polys.Add(poly);
            }
            return polys;
        }

        /// <summary>
        /// Returns the cap faces first (top, then bottom), then one lofted face per edge and
        /// chamfer band, then the filler patches. With addtodrawing, every face gets the same new
        /// GUID as its Name and is added to the viewport. All Z values are shifted by -zs[0], so
        /// the lowest level lies at z = 0.
        /// </summary>
        public static List<BevelSurface> CreateBevelPart(double thickness, List<PartPoly> polys, bool addtodrawing = true)
        {
            // The list is sorted ascending, so zs[0] is the lowest level and the last entry is the
            // highest.
            List<double> zs = GetZ(polys, thickness);
            List<List<List<Arc2d>>> regions = new List<List<List<Arc2d>>>();

            foreach (double z in zs)
            {
                List<List<Arc2d>> newRegion = new List<List<Arc2d>>();
                foreach (PartPoly pp in polys)
                {
                    List<Arc2d> arcs = new List<Arc2d>();
                    for (int i = 0; i < pp.EdgeCount; i++)
                    {
                        Arc2d arc = pp.Arc(i);
                        ChamferInfo chamfer = pp[i].Chamfer;
                        Arc2d allArc = GetAtZ(arc, chamfer, z, thickness);
                        arcs.Add(allArc);
                    }
                    // Here outlines are always trimmed as closed loops, unlike in CreatePolys.
                    TrimArcs(arcs, thickness);
                    newRegion.Add(arcs);
                }
                regions.Add(newRegion);
            }
            List<BevelSurface> faces = new List<BevelSurface>();
            Region2d reg0 = GetRegion(regions, 0);
            // The lowest layer becomes the bottom cap and its loops are reversed, while the top
            // cap keeps the original loop direction, so the two caps are built with opposite
            // orientation.
            reg0.ReversePolys();
            // zs[0]-zs[0] is 0, so the bottom cap sits on the origin plane and every other level
            // is placed relative to it.
            List<ICurve> icurves = BevAPI.RegionToPlane(reg0, new Plane(new Point3D(0,0,zs[0]-zs[0]), new Vector3D(0,0,1)));
            Region region0 = new Region(BevAPI.RegionToPlane(GetRegion(regions,regions.Count-1), new Plane(new Point3D(0,0,zs[zs.Count-1]-zs[0]), new Vector3D(0,0,1))));
            Region region1 = new Region(icurves);
            
            // Only the top cap carries the source outlines and thickness; the bottom cap is built
            // without them.
            faces.Add(new BevelSurface(region0.ConvertToSurface(),polys,thickness));
            faces.Add(new BevelSurface(region1.ConvertToSurface()));
            for (int pp = 0; pp < polys.Count; pp++)
            {
                PartPoly polypart = polys[pp];
                for (int edge = 0; edge < polypart.EdgeCount; edge++)
                {

                    ChamferInfo chamfer = polypart[edge].Chamfer;
                    // These are the break heights of this edge alone. They come from the same
                    // expressions as the global list, so IndexOf finds them by exact equality; if
                    // the two GetZ methods disagreed, IndexOf would return -1.
                    List<double> zs2 = GetZ(chamfer, thickness);
                    for (int i = 1; i < zs2.Count; i++)
                    {
                        double z0 = zs2[i - 1];
                        double z1 = zs2[i];
                        int iz0 = zs.IndexOf(z0);
                        int iz1 = zs.IndexOf(z1);
                        List<ICurve> icurves2 = new List<ICurve>();
                        // The loop covers every global level between z0 and z1, so the loft also
                        // passes through break heights of other edges, where the trimmed
                        // neighbouring arcs may have moved.
                        for (int z = iz0; z <= iz1; z++)
                        {
                            ICurve icurve = BevAPI.Arc2dToEntity(regions[z][pp][edge], zs[z] - zs[0]) as ICurve;
                            icurves2.Add(icurve);
                        }
                        foreach(Surface qurf in Surface.Loft(icurves2, 1))
                        {
                            qurf.FlipNormal();
                            // The band is classified at its mid-height; for example, a band from
                            // -2 to 0 is tested at -1.
                            BevelEnum bevelEnum = GetBevelEnum(chamfer, thickness, (z0 + z1) * 0.5);
                            faces.Add(new BevelSurface(qurf,pp,edge,bevelEnum));

                        }

                    }
                }
            }
            faces.AddRange(HandleGaps(zs,regions));
            string name = Guid.NewGuid().ToString();
            if (addtodrawing)
            {
                foreach (BevelSurface srf in faces)
                {
                    srf.Name = name;
                    BevAPI.Viewport.Add(srf, BevAPI.MainForm.GetSurfaceColor(), false);
                }
            }
            return faces;
        }

        /// <summary>
        /// Classifies a height against the top break -HeightTop and the bottom break -thickness +
        /// HeightBottom; a directional chamfer wins regardless of z. Example: thickness 10,
        /// HeightTop 2 and HeightBottom 3 give breaks at -2 and -7, so z = -1 is Top, -8.5 is
        /// Bottom and -4.5 is Straight.
        /// </summary>
        private static BevelEnum GetBevelEnum(ChamferInfo chamfer, double thickness, double z)
        {
            double z1 = -chamfer.HeightTop;
            double z2 = -thickness + chamfer.HeightBottom;
            if (chamfer.Directional)
                return BevelEnum.Directional;
            if (z > z1)
                return BevelEnum.Top;
            if (z < z2)
                return BevelEnum.Bottom;
            return BevelEnum.Straight;
        }

        /// <summary>
        /// Closes corners where trimming found no meeting point. For each edge it draws, at every
        /// level, a line from the edge's end to the next edge's start, wrapping to the first edge.
        /// If any level has a gap over 0.001, the lines of consecutive levels are joined by a quad,
        /// or by a triangle when one of the two lines has collapsed to a point; two collapsed lines
        /// give no patch. Patches are flagged as filler and have their normals flipped.
        /// </summary>
        private static List<BevelSurface> HandleGaps(List<double> layers, List<List<List<Arc2d>>> regions)
        {
            List<BevelSurface> holes = new List<BevelSurface>();
            // Every layer has the same polygons and edges, so one pass covers them; the inner loop
            // walks the layers.
            for (int region = 0; region < Math.Min(regions.Count, 1); region++)
            {
                for (int polyi = 0; polyi < regions[region].Count; polyi++)
                {
                    List<Arc2d> regionr = regions[region][polyi];
                    for (int arci = 0; arci < regionr.Count; arci++)
                    {
                        List<ICurve> gaps = new List<ICurve>();
                        bool doit = false;
                        for (int reg = 0; reg < layers.Count; reg++)
                        {
                            int arci1 = Calc.Mod(arci + 1, regionr.Count);
                            Arc2d arc0 = regions[reg][polyi][arci];
                            Arc2d arc1 = regions[reg][polyi][arci1];
                            gaps.Add(new Line(arc0.End.x, arc0.End.y, layers[reg] - layers[0], arc1.Start.x, arc1.Start.y, layers[reg] - layers[0]));

                            if (arc0.End.Distance(arc1.Start) > 0.001)
                                doit = true;

                        }
                        if (doit)
                        {
                            for (int c = 1; c < gaps.Count; c++)
                            {
                                Line gap0 = gaps[c - 1] as Line;
                                Line gap1 = gaps[c] as Line;

                                if(gap0.Length()>0.001 && gap1.Length()>0.001)
                                {
                                    Region newRegion = new Region(new LinearPath(gap0.StartPoint, gap0.EndPoint, gap1.EndPoint, gap1.StartPoint, gap0.StartPoint));
                                    holes.Add(new BevelSurface(newRegion.ConvertToSurface(), polyi, arci));
                                }
                                else if(gap0.Length() > 0.001)
                                {
                                    Region newRegion = new Region(new LinearPath(gap0.StartPoint, gap0.EndPoint, gap1.StartPoint, gap0.StartPoint));
                                    holes.Add(new BevelSurface(newRegion.ConvertToSurface(), polyi, arci));
                                }
                                else if (gap1.Length() > 0.001)
                                {
                                    Region newRegion = new Region(new LinearPath(gap0.StartPoint, gap1.StartPoint, gap1.EndPoint, gap0.StartPoint));
                                    holes.Add(new BevelSurface(newRegion.ConvertToSurface(), polyi, arci));
                                }
                            }
                        }
                    }
                }

            }
            foreach (BevelSurface surf in holes)
            {
                surf.FillerSurface = true;
                surf.FlipNormal();
            }
            return holes;
        }

        /// <summary>
        /// Turns one level of the regions array into a Region2d, marking each loop closed and
        /// calling Clean on it before adding it.
        /// </summary>
        private static Region2d GetRegion(List<List<List<Arc2d>>> regions, int v)
        {
            Region2d region = new Region2d();
            foreach (List<Arc2d> polar in regions[v])
            {
                Poly2d poly = new Poly2d();
                foreach (Arc2d arc in polar)
                {
                    poly.Add(arc);
                }
                poly.Closed = true;
                poly.Clean();
                region.Add(poly);
            }
            return region;

        }
        /// <summary>
        /// Joins each arc to the next one in place by moving the arc's end and the next arc's start
        /// to a common point. Ends closer than 0.01 are snapped. Otherwise the one of up to two arc
        /// intersections nearest the arc's end is used (a tie picks the first), and with no
        /// intersection FilletArcs extends both curves. If that also fails, the pair stays apart
        /// and HandleGaps later patches the opening. For an open outline, the last-to-first pair is
        /// skipped.
        /// </summary>
        static void TrimArcs(List<Arc2d> arcs, double thickness,bool isclosed=true)
        {
            int arccount = arcs.Count;
            if (!isclosed)
                arccount -= 1;
            for (int index = 0; index < arccount; index++)
            {
                int nextIndex = Calc.Mod(index + 1, arcs.Count);
                Arc2d arc = arcs[index];
                Arc2d next = arcs[nextIndex];
                if (arc.End.Distance(next.Start) < 0.01)
                {
                    next.SetStart(arc.End);
                }
                else
                {

                    List<Point2d> point2dList = Intersect2d.ArcArc(arc, next);
                    if (point2dList.Count > 1)
                    {
                        Point2d point2d = point2dList[1];
                        if (arc.End.Distance(point2dList[0]) <= arc.End.Distance(point2dList[1]))
                            point2d = point2dList[0];
                        arc.SetEnd(point2d);
                        next.SetStart(point2d);

                    }
                    else if (point2dList.Count > 0)
                    {
                        Point2d point2d = point2dList[0];
                        arc.SetEnd(point2d);
                        next.SetStart(point2d);
                    }
                    else
                    {
                        Point2d point2d = FilletArcs(arc, next);
                        if (point2d != null)
                        {
                            arc.SetEnd(point2d);
                            next.SetStart(point2d);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Intersects the full lines or circles under the two arcs, choosing the call by their
        /// Linear flags. It returns the candidate nearest a1's end (the first on a tie), or null
        /// when there is none, as with parallel lines.
        /// </summary>
        public static Point2d FilletArcs(Arc2d a1, Arc2d a2)
        {
            List<Point2d> list = new List<Point2d>();
            if (a1.Linear && a2.Linear)
                list = Intersect2d.LineLine(Line2d.CreateFromArc(a1), Line2d.CreateFromArc(a2));
            else if (a1.Linear)
                list = Intersect2d.CircleLine(a2, Line2d.CreateFromArc(a1));
            else if (a2.Linear)
                list = Intersect2d.CircleLine(a1, Line2d.CreateFromArc(a2));
            else
                list = Intersect2d.CircleCircle(a1, a2);

            if (list.Count > 0)
            {
                Point2d point = list[0];
                if (list.Count > 1 && a1.End.Distance(list[0]) > a1.End.Distance(list[1]))
                    point = list[1];
                return point;
            }

            return null;
        }

        /// <summary>
        /// Levels for one edge in ascending order: 0 and -thickness, plus the two break heights for
        /// a non-directional chamfer. Example: thickness 10, HeightTop 2 and HeightBottom 3 give
        /// [-10, -7, -2, 0]. A directional chamfer gives [-10, 0], so it is lofted as a single
        /// band.
        /// </summary>
        private static List<double> GetZ(ChamferInfo chamfer, double thickness)
        {
            List<double> val = new List<double>();
            val.Add(0);
            val.Add(-thickness);
            if (!chamfer.Directional)
            {
                double bot = chamfer.HeightBottom;
                double top = chamfer.HeightTop;

                double z2 = -thickness+bot;
                double z3 = -top;
                val.Add(z2);
                val.Add(z3);
            }
            val.Sort();
            val = Calc.Unique(val);
            return val;
        }
        /// <summary>
        /// Returns the edge as it lies at height z. A directional chamfer moves the whole arc by -d
        /// along the angle DirectionalDir (through Polar), where d = (z -
        /// z1)·tan(DirectionalAngle), so the arc is unmoved at z1. Otherwise, above z1 the arc is
        /// offset by -(z - z1)·tan(AngleTop), below z2 by -(z2 - z)·tan(AngleBottom), and between
        /// the two breaks it comes back unchanged as a new Arc2d. Example: HeightTop 2 with a top
        /// angle of π/4 gives an offset of -2 at z = 0. Angles go to Math.Tan, so they are in
        /// radians.
        /// </summary>
        public static Arc2d GetAtZ(Arc2d arc, ChamferInfo chamfer, double z, double thickness)
        {
            // z from 0 to -thickness
            double z1 = -chamfer.HeightTop;
            double z2 = -thickness + chamfer.HeightBottom;

            if (chamfer.Directional)
            {
                double angleDir = chamfer.DirectionalDir;
                double angle = chamfer.DirectionalAngle;
                double d = (z - z1) * Math.Tan(angle);

                Point2d z1pt = arc.Start.Polar(angleDir, -d);
                double x = z1pt.x - arc.Start.x;
                double y = z1pt.y - arc.Start.y;
                Arc2d newArc = new Arc2d(arc);
                newArc.Translate(x, y);
                return newArc;
            }
            else if (z > z1)
            {

                double d = (z - z1) * Math.Tan(chamfer.AngleTop);
                return arc.Offset(-d);
            }
            else if (z < z2)
            {
                double d = (z2 - z) * Math.Tan(chamfer.AngleBottom);
                return arc.Offset(-d);
            }
            else
            {
                return new Arc2d(arc);
            }
        }
        /// <summary>
        /// The union of all edges' levels across every outline, sorted ascending; these are the
        /// layers CreateBevelPart builds and lofts through.
        /// </summary>
        static List<double> GetZ(List<PartPoly> polys, double thickness)
        {
            List<double> val = new List<double>();
            val.Add(0);
            val.Add(-thickness);

            foreach (PartPoly pp in polys)
            {
                for (int edge = 0; edge < pp.EdgeCount; edge++)
                {
                    ChamferInfo chamfer = pp[edge].Chamfer;
                    if (!chamfer.Directional)
                    {
                        double bot = chamfer.HeightBottom;
                        double top = chamfer.HeightTop;

                        double z2 = -thickness + bot;
                        double z3 = -top;

                        val.Add(z2);
                        val.Add(z3);
                    }
                }
            }
            val.Sort();
            val = Calc.Unique(val);
            return val;
        }
    }

}
