/*
 * Builds the candidate placements that a nesting pass chooses from, for one part or a pair of
 * parts, and ranks finished sheets and whole runs. A group collects its allowed orientations from
 * CalcOrientation. For each one it makes a variant for a single tool and, when ToolSeparation
 * finds a spacing within limits, variants with several tool copies offset along the tool
 * direction. Each variant keeps a SpanGrid2 of its region and the matrices that map the source
 * parts into it. Sheet and total results add up counts and areas as parts are placed, and their
 * CompareTo methods order them so that complete, fuller and shorter results come first.
 */
using DALVEREX.Genamo;
using DALVEREX.Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DALVEREX.DORROTRA.Nest2
{
    /// <summary>
    /// Holds every placement variant of one part or of a pair treated as one unit, together with
    /// the summed area, nest area and outline length of its parts.
    /// </summary>
    public class NE2GroupNEW
    {
        /// <summary>
        /// Eight lists indexed by tool count minus one, so the tool counts in a ToolSetup must lie
        /// from 1 to 8 to fit. A slot above 1 stays empty for any orientation where ToolSeparation
        /// fails.
        /// </summary>
        private List<List<NE2Variant>> Variants = new List<List<NE2Variant>>();
        public List<NE2Part> Parts = new List<NE2Part>();
        public int Priority = -1;
        public double Area;
        public double NestArea;
        public double Length;
        public NE2GroupNEW() { }
        /// <summary>
        /// For each orientation, the region is either the part geometry or its mirrored copy,
        /// rotated by the angle. The part matrix is then followed by the same mirror and rotation,
        /// so the variant can map placements back to the part.
        /// </summary>
        public NE2GroupNEW(NE2Part p, ToolSetup tools)
        {
            Priority = p.Priority;
            Area = p.Area;
            NestArea = p.NestArea;
            Length = p.Geometry.Length;
            // All eight lists exist before any variant is added, so VariantCount works for any
            // head index up to 7 even when it has no entries.
            for (int i = 0; i < 8; i++)
            {
                Variants.Add(new List<NE2Variant>());
            }
            Parts.Add(p);
            var rot = CalcOrientation(p.Geometry, p.Rotation, p.Mirror);

            // The mirror is made once, outside the loop. Reversing the polygons restores their
            // winding after the reflection flips it.
            var mg = new Region2d(p.Geometry);
            mg.Mirror(Point2d.Origo, new Point2d(1, 0));
            mg.ReversePolys();
            for (int i = 0; i < rot.Count; i++)
            {
                Matrix2d tm = new Matrix2d();
                if (rot[i].Second)
                {
                    tm = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
                }
                var r = new Region2d(p.Geometry);
                if (rot[i].Second)
                    r = new Region2d(mg);
                r.Transform(Matrix2d.CreateRotation(rot[i].First));
                List<Matrix2d> mats = new List<Matrix2d>();
                mats.Add(p.Matrix * tm * Matrix2d.CreateRotation(rot[i].First));
                // The spacing vector depends on the rotated region, so it is computed again for
                // each orientation.
                bool separated = ToolSeparation(r, tools.Direction, tools.MinDist, tools.MaxDist, out var tr);
                for (int tn = tools.MinQty; tn <= tools.MaxQty; tn++)
                {
                    if (tn == 1)
                    {
                        Variants[tn - 1].Add(new NE2Variant(new Region2d(r), NE2Part.GridSize, Parts, mats, 1, 0));
                    }
                    else
                    {
                        // Copies j = 0..tn-1 are shifted by tr*j. For example, with tn = 3 and a
                        // spacing of 30 along the x axis, the copies sit at x offsets 0, 30 and
                        // 60, and the variant records 30 as its tool distance.
                        if (separated)
                        {
                            Region2d rr = new Region2d();
                            for (int j = 0; j < tn; j++)
                            {
                                Region2d rt = new Region2d(r);
                                rt.Translate(tr * j);
                                rr.Add(rt);
                            }
                            Variants[tn - 1].Add(new NE2Variant(rr, NE2Part.GridSize, Parts, mats, tn, tr.Length));
                        }
                    }
                }
            }
        }

        static Random rnd = new Random();

        /// <summary>
        /// Joins the two parts into one cluster region by CalcCluster, which also moves p2m so it
        /// holds p2's place in the cluster. The pair then gets the same orientation and multi-tool
        /// variants as a single part, with one matrix per part.
        /// </summary>
        public NE2GroupNEW(NE2Part p1, NE2Part p2, ToolSetup tools, PairType type = PairType.MinBox, Matrix2d p1m = null, Matrix2d p2m = null)
        {
            // The pair takes the higher priority and the summed areas and lengths, so it competes
            // as one larger part.
            Priority = Math.Max(p1.Priority, p2.Priority);
            Area = p1.Area + p2.Area;
            NestArea = p1.NestArea + p2.NestArea;
            Length = p1.Geometry.Length + p2.Geometry.Length;
            for (int i = 0; i < 8; i++)
            {
                Variants.Add(new List<NE2Variant>());
            }
            Parts.Add(p1);
            Parts.Add(p2);

            if (p1m == null)
                p1m = new Matrix2d();
            if (p2m == null)
                p2m = new Matrix2d();

            var clust = CalcCluster(p1, p2, p1m, ref p2m, type);
            // The pair may be mirrored only if both parts allow it.
            bool mir = p1.Mirror && p2.Mirror;
            int rk;
            // A rotation code of 1 gives a single fixed orientation and wins if either part has
            // it. Otherwise the larger code is used; for example, codes 2 and 3 give 3, which is
            // steps of 180 degrees.
            if (p1.Rotation == 1 || p2.Rotation == 1)
                rk = 1;
            else
                rk = Math.Max(p1.Rotation, p2.Rotation);

            var rot = CalcOrientation(clust, rk, mir);
            var mg = new Region2d(clust);
            mg.Mirror(Point2d.Origo, new Point2d(1, 0));
            mg.ReversePolys();
            for (int i = 0; i < rot.Count; i++)
            {
                Matrix2d tm = new Matrix2d();
                if (rot[i].Second)
                {
                    tm = Matrix2d.CreateMirroring(Point2d.Origo, new Point2d(1, 0));
                }
                var r = new Region2d(clust);
                if (rot[i].Second)
                    r = new Region2d(mg);
                r.Transform(Matrix2d.CreateRotation(rot[i].First));

                List<Matrix2d> mats = new List<Matrix2d>();
                // p2m now includes the cluster translation set by CalcCluster, so each matrix
                // places its own part within the rotated cluster.
                mats.Add(p1.Matrix * p1m * tm * Matrix2d.CreateRotation(rot[i].First));
                mats.Add(p2.Matrix * p2m * tm * Matrix2d.CreateRotation(rot[i].First));
                bool separated = ToolSeparation(r, tools.Direction, tools.MinDist, tools.MaxDist, out var tr);
                for (int tn = tools.MinQty; tn <= tools.MaxQty; tn++)
                {
                    if (tn == 1)
                    {
                        Variants[tn - 1].Add(new NE2Variant(new Region2d(r), NE2Part.GridSize, Parts, mats, 1, 0));
                    }
                    else
                    {
                        if (separated)
                        {
                            Region2d rr = new Region2d();
                            for (int j = 0; j < tn; j++)
                            {
                                Region2d rt = new Region2d(r);
                                rt.Translate(tr * j);
                                rr.Add(rt);
                            }
                            Variants[tn - 1].Add(new NE2Variant(rr, NE2Part.GridSize, Parts, mats, tn, tr.Length));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the distinct (angle, mirrored) pairs to try. Code 1 gives angle 0 only, 2 gives
        /// steps of 90 degrees and 3 gives steps of 180 degrees. Code 0 uses 90-degree steps from
        /// both 0 and the negated AlignMER angle, plus one random angle. Any other code gives angle
        /// 0 only. With mirror on, each angle also appears mirrored; for example, code 3 with
        /// mirror gives four pairs.
        /// </summary>
        public static List<Pair<double, bool>> CalcOrientation(Region2d reg, int rotation, bool mirror)
        {

            // step stays 0 for rotation code 1 and for unknown codes, so the loops below add angle
            // 0 once and then break instead of looping forever.
            bool MerOnly = false;
            int step = 0;
            if (rotation == 0)
            {
                step = 90;
                MerOnly = true;
            }
            else if (rotation == 1)
                step = 0;
            else if (rotation == 2)
                step = 90;
            else if (rotation == 3)
                step = 180;

            var rot = new List<Pair<double, bool>>();

            for (int i = 0; i < 360; i += step)
            {

                AddRot((double)i / 180.0 * Math.PI, false, rot);
                if (mirror)
                    AddRot((double)i / 180.0 * Math.PI, true, rot);
                if (step <= 0)
                    break;
            }

            // The list from the first loop is discarded here, because code 0 builds its own set
            // aligned to the minimum enclosing rectangle.
            if (MerOnly)
            {
                rot.Clear();
                var ang = Calc.AlignMER(reg);
                for (int i = 0; i < 360; i += step)
                {
                    var ai = (double)i / 180.0 * Math.PI;
                    AddRot(ai - ang, false, rot);
                    AddRot(ai, false, rot);
                    if (mirror)
                    {
                        AddRot(ai - ang, true, rot);
                        AddRot(ai, true, rot);
                    }
                    if (step <= 0)
                        break;
                }
            }

            // When the first polygon counts as circular, rotation gains nothing, so the list is
            // cleared and falls back to angle 0 unmirrored. The random extra angle is therefore
            // added only to non-circular code-0 regions.
            if (reg[0].IsCircular(0.9))
                rot.Clear();
            else if (rotation == 0)
                rot.Add(new Pair<double, bool>(rnd.NextDouble() * Math.PI * 2, false));

            if (rot.Count <= 0)
                rot.Add(new Pair<double, bool>(0.0, false));

            return rot;
        }
        /// <summary>
        /// Normalizes the angle and adds it unless an entry with the same mirror flag lies within 3
        /// degrees. For example, 1° is dropped if 0° is already present, but 4° is kept.
        /// </summary>
        private static void AddRot(double r, bool m, List<Pair<double, bool>> rot)
        {
            var rdang = Calc.NormalizeAngle(r);
            for (int i = 0; i < rot.Count; i++)
            {
                if (m != rot[i].Second)
                    continue;
                if (Calc.Equals(rot[i].First, rdang, 3.0 / 180.0 * Math.PI) == false)
                    continue;
                return;
            }
            var pair = new Pair<double, bool>(rdang, m);
            rot.Add(pair);
        }

        /// <summary>
        /// Finds how far apart repeated copies of r must sit along dir. It shifts a copy by the
        /// extents diagonal, which clears the original, and measures how far that copy can travel
        /// back. Shift minus travel is the spacing. For example, diagonal 100 and travel 70 give
        /// spacing 30. The method fails if the spacing exceeds maxdist and raises it to mindist if
        /// it is smaller.
        /// </summary>
        bool ToolSeparation(Region2d r, Vector2d dir, double mindist, double maxdist, out Vector2d res)
        {
            res = new Vector2d(dir);
            res.Normalize();

            List<Poly2d> a = new List<Poly2d>();
            List<Poly2d> b = new List<Poly2d>();
            var ext = r.Extents;
            // The diagonal of the bounding box is at least as long as any extent of r along any
            // direction, so a shift of this size moves the copy clear of the original.
            double rr = ext.BottomLeft.Distance(ext.TopRight);
            foreach (var i in r)
            {
                Poly2d pr = new Poly2d(i);

                pr.Translate(res * rr);

                a.Add(pr);
                b.Add(new Poly2d(i));
            }

            // The measurement runs opposite to dir, from the shifted copies back toward the
            // originals, with the diagonal as the search limit.
            var ds = BumpDistance.Distance(a, b, dir.Angle + Math.PI, rr);

            rr -= ds;

            if (rr > maxdist)
                return false;

            // Spacing below the minimum is raised rather than rejected; only a spacing above the
            // maximum makes the method fail.
            if (rr < mindist)
                rr = mindist;

            res = res * (rr);
            return true;
        }

        public void ResetLastRow()
        {
            for (int i = 0; i < Variants.Count; i++)
            {

                foreach (NE2Variant v in Variants[i])
                {
                    v.Grid.LastRow = 0;
                }
            }
        }
        /// <summary>
        /// headidx is the tool count minus one, matching the slot layout of Variants.
        /// </summary>
        public int VariantCount(int headidx)
        {
            return Variants[headidx].Count;
        }
        public NE2Variant Variant(int idx, int headidx)
        {
            return Variants[headidx][idx];
        }

        internal void ReGrid(double gridsize)
        {
            for (int i = 0; i < Variants.Count; i++)
            {
                foreach (NE2Variant v in Variants[i])
                {
                    v.ReGrid(gridsize);
                }
            }
        }

        /// <summary>
        /// Returns the smallest remaining quantity (Quantity minus NestedQty) over all parts in the
        /// variants for the given head count. It returns int.MaxValue if that slot has no variants.
        /// </summary>
        internal int MinQty(int heads)
        {
            int minnq = int.MaxValue;
            for (int i = 0; i < VariantCount(heads - 1); i++)
            {
                foreach (var p in Variant(i, heads - 1).Parts)
                {
                    int nq = p.Quantity - p.NestedQty;
                    if (nq < minnq)
                        minnq = nq;

                }
            }
            return minnq;
        }

        /// <summary>
        /// Places p2 next to p1 by pairing their span grids and returns both regions as one region.
        /// The pairing offset is appended to p2m through ref, so the caller's matrix then puts p2
        /// where it sits in the cluster.
        /// </summary>
        public static Region2d CalcCluster(NE2Part p1, NE2Part p2, Matrix2d p1m, ref Matrix2d p2m, DALVEREX.Nest.PairType type)
        {
            var reg1 = new Region2d(p1.Geometry);
            var reg2 = new Region2d(p2.Geometry);
            reg1.Transform(p1m);
            reg2.Transform(p2m);

            // A mirroring matrix flips polygon winding, so it is reversed back to keep the regions
            // consistent for grid creation.
            if (p1m.IsMirroring())
                reg1.ReversePolys();
            if (p2m.IsMirroring())
                reg2.ReversePolys();

            double grid = 100;
            var bb1 = reg1.Extents;
            var bb2 = reg2.Extents;
            double w = (bb1.Height + bb2.Height) * 0.5;
            var c1 = reg1.Centroid;
            var c2 = reg2.Centroid;
            var a1 = reg1.Area;
            var a2 = reg2.Area;

            // The cell size is the mean of the two heights divided by 100. For example, heights 40
            // and 60 give cells of 0.5, about a hundred cells across the mean height whatever the
            // part size.
            var gridf = w / grid;
            var g1 = SpanGrid2.Create(reg1, gridf, false);
            var g2 = SpanGrid2.Create(reg2, gridf, false);
            var res1 = g1.Pair(g2, type);
            reg2.Translate(res1);
            p2m = p2m * Matrix2d.CreateTranslation(res1.x, res1.y);
            reg1.Add(reg2);


            return reg1;
        }
    }
    /// <summary>
    /// One placeable shape for a group: its region is moved to the origin and rasterized, and each
    /// Trans matrix maps one source part into that shifted frame.
    /// </summary>
    public class NE2Variant
    {
        public SpanGrid2 Grid;
        public List<NE2Part> Parts;
        public List<Matrix2d> Trans;
        public int Tools;
        public double ToolDist;
        /// <summary>
        /// The matrices are copied, so later changes here do not reach the caller's list. The
        /// region, however, is translated in place, which is why callers pass new copies.
        /// </summary>
        public NE2Variant(Region2d r, double gridsize, List<NE2Part> parts, List<Matrix2d> trans, int tools, double tooldist)
        {
            Parts = parts;
            Trans = new List<Matrix2d>();
            foreach (var t in trans)
            {
                Trans.Add(new Matrix2d(t));
            }
            Tools = tools;
            ToolDist = tooldist;
            var cent = r.Centroid;
            var ext = r.Extents;
            // Moving the bounding box to the origin puts the lower-left corner of the grid at
            // (0,0). Each matrix gets the same translation so it still lands the part on the moved
            // region.
            r.Translate(-ext.Left, -ext.Bottom);
            var mt = Matrix2d.CreateTranslation(-ext.Left, -ext.Bottom);
            for (int i = 0; i < Trans.Count; i++)
            {
                Trans[i] = Trans[i] * mt;
            }
            Grid = SpanGrid2.Create(r, gridsize, false);
        }

        /// <summary>
        /// Rebuilds the grid from its own stored region at a new cell size; the matrices are
        /// unchanged because the region is not moved again.
        /// </summary>
        public void ReGrid(double gridsize)
        {
            Grid = SpanGrid2.Create(Grid.region, gridsize, false);
        }
    }
    /// <summary>
    /// The placement of one part on a sheet: its matrix, how many tool copies it represents, their
    /// spacing and direction, and whether it came from a pair.
    /// </summary>
    public class NE2PartResult
    {
        public NE2Part p;
        public Matrix2d mat;
        public int Tools;
        public double ToolDist;
        public Vector2d ToolDir;
        public bool Paired;
    }
    /// <summary>
    /// Totals for one sheet. Add updates them per placement and SetHeight sets the used height that
    /// box utilization needs.
    /// </summary>
    public class NE2SheetResult : IComparable
    {
        public List<NE2PartResult> Parts = new List<NE2PartResult>();
        public Extents2d Extents;
        public int Count;
        public int FillerCount;
        public double Util;
        public double SheetUtil;
        public double Area;
        public double NestedArea;
        public double Height;
        public Matrix2d SheetMatrix;
        public int TotalParts;
        public int SheetIdx;
        public SpanGrid2 Grid;
        public NE2SheetResult(int idx, double area, Extents2d bb, Matrix2d sm, int totalparts)
        {
            SheetIdx = idx;
            Area = area;
            Extents = bb;
            SheetMatrix = sm;
            TotalParts = totalparts;
        }
        /// <summary>
        /// Filler placements count only toward FillerCount. Others add tools times part area, so a
        /// part of area 50 placed with 2 tools on a sheet of area 1000 adds 100 and gives SheetUtil
        /// 0.1.
        /// </summary>
        public void Add(NE2Part p, Matrix2d m, bool filler, int tools, double tooldist, Vector2d tooldir, bool paired)
        {
            NE2PartResult pr = new NE2PartResult();
            pr.p = p;
            pr.mat = m;
            pr.Tools = tools;
            pr.ToolDist = tooldist;
            pr.ToolDir = tooldir;
            pr.Paired = paired;
            Parts.Add(pr);
            if (filler == false)
            {
                Count += tools;
                NestedArea += p.Area * tools;
                SheetUtil = NestedArea / Area;
            }
            else
                FillerCount += tools;
        }
        /// <summary>
        /// Util is nested area over the used box, height times sheet width. With nested area 100,
        /// width 50 and height 4, Util is 0.5; a zero height divides by zero.
        /// </summary>
        public void SetHeight(double h)
        {
            Height = h;
            Util = NestedArea / (Height * Extents.Width);
        }

        /// <summary>
        /// A sheet holding all required parts comes before one that does not. Otherwise the sheet
        /// with higher SheetUtil comes first.
        /// </summary>
        public int CompareTo(object obj)
        {
            NE2SheetResult s2 = obj as NE2SheetResult;
            if (Count < this.TotalParts && s2.Count >= TotalParts)
                return 1;
            if (Count >= TotalParts && s2.Count < TotalParts)
                return -1;
            return s2.SheetUtil.CompareTo(SheetUtil);
        }

        public void RegisterGrid(SpanGrid2 grid)
        {
            Grid = grid;
        }
    }
    /// <summary>
    /// Collects sheets in order and keeps running totals plus the average utilizations across them
    /// for ranking whole nesting runs.
    /// </summary>
    public class NE2TotalResult : IComparable
    {
        public List<NE2SheetResult> Res = new List<NE2SheetResult>();
        /// <summary>
        /// The height of the last sheet counts as the run's height. An empty run reports
        /// double.MaxValue, so it ranks last on height.
        /// </summary>
        public double Height
        {
            get
            {
                if (Res.Count <= 0)
                    return double.MaxValue;
                return Res.Last().Height;
            }
        }
        public int TotalParts;
        public int Count;
        public int FillerCount;
        public int SheetCount
        {
            get
            {
                return Res.Count;
            }
        }
        public double AvgBoxUtil;
        public double AvgSheetUtil;
        public double Area;
        public double NestedArea;

        public NE2TotalResult(int totalparts)
        {
            TotalParts = totalparts;
        }
        /// <summary>
        /// Copies the totals and the sheet list. The new list holds the same sheet objects, so
        /// changes to a sheet show in both copies.
        /// </summary>
        public NE2TotalResult(NE2TotalResult r)
        {
            Count = r.Count;
            FillerCount = r.FillerCount;
            AvgBoxUtil = r.AvgBoxUtil;
            AvgSheetUtil = r.AvgSheetUtil;
            Area = r.Area;
            NestedArea = r.NestedArea;
            TotalParts = r.TotalParts;
            Res.AddRange(r.Res);
        }
        public void Add(NE2SheetResult r)
        {
            Res.Add(r);
            Count += r.Count;
            FillerCount += r.FillerCount;
            Area += r.Area;
            NestedArea += r.NestedArea;

            // The averages are recomputed over all sheets on every Add rather than updated
            // incrementally, so each sheet counts equally.
            AvgBoxUtil = 0;
            AvgSheetUtil = 0;
            foreach (NE2SheetResult trr in Res)
            {
                AvgBoxUtil += trr.Util;
                AvgSheetUtil += trr.SheetUtil;
            }
            AvgBoxUtil /= Res.Count;
            AvgSheetUtil /= Res.Count;
        }
        /// <summary>
        /// Complete runs come before incomplete ones. Among complete runs, fewer sheets come first.
        /// Among incomplete runs, the higher average sheet utilization wins, and box utilization
        /// decides when the two are within 0.01.
        /// </summary>
        public int CompareTo(object obj)
        {
            NE2TotalResult s2 = obj as NE2TotalResult;
            if (Count < this.TotalParts && s2.Count >= TotalParts)
                return 1;
            if (Count >= TotalParts && s2.Count < TotalParts)
                return -1;
            //ha elegendo
            if (Count >= TotalParts && s2.Count >= TotalParts)
            {
                //a legkevesebb tablaba
                if (SheetCount < s2.SheetCount)
                    return -1;
                if (SheetCount > s2.SheetCount)
                    return 1;
            }
            //ha nem
            if (Count < TotalParts && s2.Count < TotalParts)
            {
                //utilizacio szerint
                if (Calc.Equals(s2.AvgSheetUtil, AvgSheetUtil, 0.01))
                    return s2.AvgBoxUtil.CompareTo(AvgBoxUtil);
                else
                    return s2.AvgSheetUtil.CompareTo(AvgSheetUtil);
            }
            // Reached only when both runs are complete and use the same number of sheets; the
            // lower last-sheet height then wins.
            return Height.CompareTo(s2.Height);
        }
    }
}
