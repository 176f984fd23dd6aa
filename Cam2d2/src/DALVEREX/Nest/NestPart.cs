/*
 * Wraps one part for the nester: it keeps the part's exact contours, derives area, outer perimeter
 * and bounding box from arc-flattened copies, and turns them into placement variants. Prepare must
 * run after rotations are added and before Variants or NewSheet are used. For each rotation, and
 * its mirror when AllowMirror is set, and for each tool count, it packs copies along the tool
 * direction at a measured separation. NestEngine supplies the grid size, part distance, tool
 * limits and sheet transform. Nested and Count track the copies still to place, and the static
 * comparers order parts by size.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;
using static DALVEREX.Genamo.BumpDistance;

namespace DALVEREX.Nest
{
    public class NestPart : IComparable
    {
        internal NestEngine nest;
        public int Quantity = 1;
        public bool Holes = true;
        public List<double> Rotation = new List<double>();
        public List<ExactPoly> GeometryFlat;
        public List<ExactPoly> Geometry;
        public List<ExactPoly> OffsetGeometry;
        public List<Variant> Variants;
        /// <summary>
        /// Union of the flattened contours' extents, filled in Init; CompareDimMin and
        /// CompareDimMax sort on its sides.
        /// </summary>
        public Extents2d Box = new Extents2d();
        public int Nested;
        public int VariantIndex = -1;
        public int RotationIndex = -1;

        public bool Align;
        public bool AllowMirror;

        /// <summary>
        /// Positive area, outer contours only
        /// </summary>
        public double Area;
        public double Weight;

        /// <summary>
        /// Sum of positive signed areas and the lengths of those same flattened contours; CompareTo
        /// and CompareLength sort on them.
        /// </summary>
        public double OuterArea;
        public double OuterLength;

        public int GridType;

        public NestPart(NestEngine n, Poly2d poly, int Quantity)
        {
            List<Poly2d> l = new List<Poly2d>();
            l.Add(poly);
            Init(n, l, Quantity);
        }

        public NestPart(NestEngine n, List<Poly2d> polys, int Quantity)
        {
            Init(n, polys, Quantity);
        }

        /// <summary>
        /// Geometry keeps the exact input contours and GeometryFlat their flattened copies. Only
        /// closed contours give a signed area, so an open contour adds 0, and a contour with
        /// negative signed area lowers Area but not OuterArea.
        /// </summary>
        void Init(NestEngine n, List<Poly2d> polys, int Quantity)
        {
            nest = n;
            this.Quantity = Quantity;

            Geometry = new List<ExactPoly>();
            GeometryFlat = new List<ExactPoly>();
            OffsetGeometry = new List<ExactPoly>();

            Area = 0;
            OuterArea = 0;
            OuterLength = 0;

            foreach (var p in polys)
            {
                Geometry.Add(new ExactPoly(p));
                // The flattening tolerance is 30% of a grid cell, e.g. grid size 2 flattens with
                // 0.6.
                Poly2d flat = p.Flatten(n.GridSize * 0.3, FlattenMode.IncludeArcRadius);
                double area = 0;

                if (flat.Closed == true)
                {
                    area = flat.SignedArea;
                }

                Area += area;

                if (area > 0)
                {
                    OuterArea += area;
                    OuterLength += flat.Length;
                }

                GeometryFlat.Add(new ExactPoly(flat));

                // Adjust bounding box
                Box.Append(flat.Extents);
            }
        }

        /// <summary>
        /// Only clears the nested counter, so Count goes back to Quantity.
        /// </summary>
        public void Reset()
        {
            Nested = 0;
        }

        /// <summary>
        /// Needs Variants from Prepare and forwards the call to each variant.
        /// </summary>
        public void NewSheet()
        {
            foreach (Variant v in Variants)
            {
                v.NewSheet();
            }
        }

        public void AddRotation(double angle)
        {
            Rotation.Add(angle);
        }

        /// <summary>
        /// Draws each span as an outlined strip of cells in CAD color col. Cell (i, y) maps to ((i
        /// + Pos.X + dx) * Gridsize, (y + Pos.Y + dy) * Gridsize). x2 is inclusive, so the strip
        /// ends at h2 + Gridsize, and the two inner verticals mark the edges of its first and last
        /// cell.
        /// </summary>
        public static void PlotGrid(SpanGrid grid, int dx, int dy, int col)
        {
            for (int y = 0; y < grid.Height; y++)
            {
                int count = grid.Count(y);
                for (int i = 0; i < count; i++)
                {
                    SpanGrid.Interval iv = grid.GetInterval(y, i);
                    double v = y * grid.Gridsize + grid.Pos.Y * grid.Gridsize + dy*grid.Gridsize;
                    double h1 = iv.x1 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx*grid.Gridsize;
                    double h2 = iv.x2 * grid.Gridsize + grid.Pos.X * grid.Gridsize + dx*grid.Gridsize;
                    CadAPI.AddLine(new Line2d(h1, v, h2 + grid.Gridsize, v), col);
                    CadAPI.AddLine(new Line2d(h1, v + grid.Gridsize, h2 + grid.Gridsize, v + grid.Gridsize), col);
                    CadAPI.AddLine(new Line2d(h1, v, h1, v + grid.Gridsize), col);
                    CadAPI.AddLine(new Line2d(h2 + grid.Gridsize, v, h2 + grid.Gridsize, v + grid.Gridsize), col);
                    CadAPI.AddLine(new Line2d(h1 + grid.Gridsize, v, h1 + grid.Gridsize, v + grid.Gridsize), col);
                    CadAPI.AddLine(new Line2d(h2, v, h2, v + grid.Gridsize), col);
                }
            }
        }

        /// <summary>
        /// Builds one variant at rotation rot, with rotation index -1. The d-offset outline serves
        /// both to measure the separation and as the variant's offset geometry. Returns null when
        /// more than one tool is asked for and the clamped separation exceeds Tools.MaxDist.
        /// </summary>
        public Variant CreateRotVariant(double rot, int tools, double d)
        {
            List<ExactPoly> offset = new List<ExactPoly>();
            CreateOffset(offset, d);

            // The tool direction is taken into sheet space, so spacing is measured along the
            // direction in which copies are packed.
            Vector2d dir = new Vector2d(nest.Tools.Direction);
            dir.Transform(nest.SheetTransform);

            Matrix2d m = Matrix2d.CreateRotation(rot) * nest.SheetTransform;

            double sep = SeparationDistance(Transform(offset, m), dir);
            if (sep < nest.Tools.MinDist)
                sep = nest.Tools.MinDist;

            // A single copy needs no spacing, so it is accepted whatever sep is.
            if (tools == 1 || (sep <= nest.Tools.MaxDist))
            {
                return CreateVariant(GeometryFlat, offset, m, tools, sep, dir, -1);
            }
            else
                return null;
        }

        /// <summary>
        /// Adds rotation 0 when none is given, then rebuilds Variants from scratch, so a second
        /// call discards earlier variants.
        /// </summary>
        public void Prepare()
        {
            if (Rotation.Count <= 0)
                Rotation.Add(0);

            Variants = new List<Variant>();

            OffsetGeometry = new List<ExactPoly>();
            // Variants carry the full-distance offset, while separation is measured on a
            // half-distance offset. Two copies each grown by half then sit PartDistance apart.
            CreateOffset(OffsetGeometry, nest.PartDistance);

            List<ExactPoly> offset = new List<ExactPoly>();
            CreateOffset(offset, nest.PartDistance * 0.5);

            Vector2d dir = new Vector2d(nest.Tools.Direction);
            dir.Transform(nest.SheetTransform);
            for (int i = 0; i < Rotation.Count; i++)
            {
                Matrix2d m = Matrix2d.CreateRotation(Rotation[i]) * nest.SheetTransform;

                double sep = SeparationDistance(
                    Transform(offset, m),
                    dir);
                if (sep < nest.Tools.MinDist)
                    sep = nest.Tools.MinDist;


                // One variant per tool count from MinQty to MaxQty. Counts above one are dropped
                // once sep exceeds MaxDist: with MinQty 1, MaxQty 3 and sep above MaxDist, only
                // the one-tool variant is made.
                for (int tools = nest.Tools.MinQty; tools <= nest.Tools.MaxQty; tools++)
                {
                    if (tools == 1 || (sep <= nest.Tools.MaxDist))
                    {
                        Variants.Add(
                            CreateVariant(GeometryFlat, OffsetGeometry, m, tools, sep, dir, i)
                            );
                    }
                }
                // Mirrored variants keep rotation index i, so RotIndex alone does not tell them
                // from the unmirrored ones.
                if (AllowMirror)
                {
                    m = Matrix2d.CreateRotation(Rotation[i]) *
                        Matrix2d.CreateMirroring(new Point2d(0, 0), new Point2d(1, 0)) * nest.SheetTransform;
                    sep = SeparationDistance(
                        Transform(offset, m),
                        dir);
                    if (sep < nest.Tools.MinDist)
                        sep = nest.Tools.MinDist;

                    for (int tools = nest.Tools.MinQty; tools <= nest.Tools.MaxQty; tools++)
                    {
                        if (tools == 1 || (sep <= nest.Tools.MaxDist))
                        {
                            Variants.Add(
                                CreateVariant(GeometryFlat, OffsetGeometry, m, tools, sep, dir, i)
                                );
                        }
                    }
                }
            }
            // Ordered by Variant's own comparison.
            Variants.Sort();
        }

        /// <summary>
        /// Ratio of summed polygon area to the area of their common bounding box, e.g. two 10x10
        /// squares side by side in a 20x10 box give 1.0.
        /// </summary>
        double Utilization(List<ExactPoly> polys)
        {
            Extents2d ext = new Extents2d();
            double area = 0;
            foreach (ExactPoly p in polys)
            {
                ext.Append(p.Extents);
                area += p.Area;
            }
            return area / ext.Area;
        }

        public List<Poly2d> Convert(List<ExactPoly> polys)
        {
            List<Poly2d> res = new List<Poly2d>();
            foreach (Poly2d ep in polys)
            {
                res.Add(new Poly2d(ep));
            }
            return res;
        }

        /// <summary>
        /// Transforms the part and offset outlines by m, then makes tools copies, copy i shifted by
        /// i*sep along the unit tool direction; for tools 3 and sep 12 the shifts are 0, 12 and 24.
        /// mlist holds one matrix per copy, in copy order: m combined with that copy's shift.
        /// Variant.Prepare runs before the variant is returned.
        /// </summary>
        Variant CreateVariant(
            List<ExactPoly> polys, 
            List<ExactPoly> offset, 
            Matrix2d m, 
            int tools, 
            double sep, 
            Vector2d dir, 
            int rotindex)
        {
            List<ExactPoly> rot = Transform(polys, m);
            List<ExactPoly> roffset = Transform(offset, m);

            List<Matrix2d> mlist = new List<Matrix2d>();
            List<ExactPoly> packed_geometry = new List<ExactPoly>();
            List<ExactPoly> packed_offset_geometry = new List<ExactPoly>();

            // Create quantity > 1 packs
            for (int i = 0; i < tools; i++)
            {
                Vector2d v = new Vector2d(dir);
                v.Normalize();
                v = v * sep * i;

                foreach(ExactPoly pl in rot)
                {
                    ExactPoly pl2 = new ExactPoly(pl);
                    pl2.Translate(v);
                    pl2.Reset();
                    packed_geometry.Add(pl2);
                }
                foreach(ExactPoly pl in roffset)
                {
                    ExactPoly pl2 = new ExactPoly(pl);
                    pl2.Translate(v);
                    pl2.Reset();
                    packed_offset_geometry.Add(pl2);
                }
                mlist.Add(m * Matrix2d.CreateTranslation(v.x, v.y));
            }

            Variant var = new Variant(this, packed_geometry, packed_offset_geometry, mlist);
            var.Tools = tools;
            var.Sep = sep;
            var.RotIndex = rotindex;
            var.Prepare();
            return var;
        }

        /// <summary>
        /// Each polygon goes through ExactPoly's copy constructor before Transform and Reset, and
        /// the results go into a new list.
        /// </summary>
        static List<ExactPoly> Transform(List<ExactPoly> polys, Matrix2d m)
        {
            List<ExactPoly> res = new List<ExactPoly>();
            foreach (ExactPoly p in polys)
            {
                ExactPoly pl = new ExactPoly(p);
                pl.Transform(m);
                pl.Reset();
                res.Add(pl);
            }
            return res;
        }

        void DrawArc(Arc2d a, int c)
        {
            CadAPI.AddArc(a, c);
        }

        /// <summary>
        /// Copies still to place: Quantity minus Nested.
        /// </summary>
        public int Count
        {
            get { return Quantity - Nested; }
        }

        /// <summary>
        /// Grows each exact contour by d and flattens the result with the same 0.3-grid tolerance:
        /// open contours go through Swell, closed ones through Offset with round corners. Null or
        /// edgeless contours are skipped, and results with area up to 1e-6 are dropped, so the
        /// output can hold fewer polygons than Geometry.
        /// </summary>
        void CreateOffset(List<ExactPoly> offset, double d)
        {
            ExactPoly newpoly;

            foreach (ExactPoly poly in Geometry)
            {
                if ((object)poly == null || poly.EdgeCount < 1)
                    continue;
                if (poly.Closed == false)
                {
                    newpoly = new ExactPoly(poly.Swell(d).Flatten(nest.GridSize * 0.3, FlattenMode.IncludeArcRadius));
                    if (newpoly.Area > 1e-6)
                    {
                        offset.Add(newpoly);
                    }
                }
                else
                {
                    newpoly = new ExactPoly(poly.Offset(d, OffsetGapType.ROUND, 0.0, true).Flatten(nest.GridSize * 0.3, FlattenMode.IncludeArcRadius));
                    if (newpoly.Area > 1e-6)
                    {
                        offset.Add(newpoly);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the nesting "distance"
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="dir"></param>
        /// <returns>Placement distance</returns>
        public static double SeparationDistance(List<ExactPoly> pl, Vector2d dir)
        {
            // Finds how far apart two copies of the set must sit along dir. A copy is pushed out
            // by mag, twice the larger extent, so it starts clear of the original, then bumped
            // back toward it over up to 3*mag. With extents 50x20, mag is 100; if the copy travels
            // 60 before touching, the result is 40.
            dir.Normalize();
            List<Poly2d> placed = new List<Poly2d>();
            List<Poly2d> moved = new List<Poly2d>();
            Extents2d ext = new Extents2d();
            foreach (ExactPoly poly in pl)
            {
                ext.Append(poly.Extents);
            }
            double mag = Math.Max(ext.Width, ext.Height) * 2;
            foreach (ExactPoly poly in pl)
            {
                Poly2d p = new Poly2d(poly);
                placed.Add(new Poly2d(p));
                p.Translate(dir * mag);
                moved.Add(p);
            }
            double res = DALVEREX.Genamo.BumpDistance.Distance(moved, placed, dir.Angle + Math.PI, mag * 3, null);
            return mag - res;
        }

        /// <summary>
        /// Same measurement for plain polylines; the input list itself is the stationary set.
        /// </summary>
        public static double SeparationDistance(List<Poly2d> pl, Vector2d dir)
        {
            dir.Normalize();
            List<Poly2d> moved = new List<Poly2d>();
            Extents2d ext = new Extents2d();
            foreach (Poly2d poly in pl)
            {
                ext.Append(poly.Extents);
            }
            double mag = Math.Max(ext.Width, ext.Height) * 2;
            foreach (Poly2d poly in pl)
            {
                Poly2d p = new Poly2d(poly);
                p.Translate(dir * mag);
                moved.Add(p);
            }
            double res = DALVEREX.Genamo.BumpDistance.Distance(moved, pl, dir.Angle + Math.PI, mag * 3, null);
            return mag - res;
        }

        /// <summary>
        /// Sorts by descending OuterArea, because the argument is compared against this part.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ((NestPart)obj).OuterArea.CompareTo(OuterArea);
        }

        /// <summary>
        /// Descending outer perimeter.
        /// </summary>
        public static int CompareLength(NestPart p1, NestPart p2)
        {
            return (p2.OuterLength).CompareTo(p1.OuterLength);
        }

        /// <summary>
        /// Descending shorter side of Box, e.g. a 30x80 part comes before a 20x200 one.
        /// </summary>
        public static int CompareDimMin(NestPart p1, NestPart p2)
        {
            double d1 = Math.Min(p1.Box.Width, p1.Box.Height);
            double d2 = Math.Min(p2.Box.Width, p2.Box.Height);
            return d2.CompareTo(d1);
        }

        /// <summary>
        /// Descending longer side of Box.
        /// </summary>
        public static int CompareDimMax(NestPart p1, NestPart p2)
        {
            double d1 = Math.Max(p1.Box.Width, p1.Box.Height);
            double d2 = Math.Max(p2.Box.Width, p2.Box.Height);
            return d2.CompareTo(d1);
        }


        /// <summary>
        /// One copy of the part.
        /// </summary>
        public NestPart(NestEngine n, Poly2d poly) : this(n, poly, 1)
        {
        }

        public NestPart(NestEngine n, List<Poly2d> polys) : this(n, polys, 1)
        {
        }
    }

}
