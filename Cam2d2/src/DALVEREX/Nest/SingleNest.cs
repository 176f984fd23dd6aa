/*
 * Lays copies of parts onto sheets and measures the resulting layouts. SheetResult collects
 * placement results for one sheet and rebuilds the placed polygons, area, extents, count and used
 * length only after new results arrive. The simulated-annealing types keep rotated and mirrored
 * variants of a part, each with its own flattened grid region. SingleNest works out a horizontal
 * step u and a row offset v in CalcUV. Nest then calls Count once per row for 30 starting offsets
 * and keeps the offset whose SingleNestResult sorts first under CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DALVEREX.Nest
{
    #region SheetResult
    /// <summary>
    /// Holds the placement results for one sheet. The lists it returns are live, so callers should
    /// change results only through Add, which marks every cached figure for recalculation.
    /// </summary>
    public class SheetResult
    {
        /// <summary>
        /// nestedheight is how far the placed parts reach from the start edge along the nesting
        /// direction; Calc sets it from the start corner and direction.
        /// </summary>
        double totarea, nestedheight;
        int count;
        public Sheet sht;
        StartCorner corner;
        NestDirection direction;
        ToolSetup tools;
        Extents2d bbox = new Extents2d();
        List<Result> result = new List<Result>();
        List<ExactPoly> polys = new List<ExactPoly>();
        /// <summary>
        /// When set, the next property read runs Calc before returning a value.
        /// </summary>
        bool needcalc = true;
        public NestMethod method;
        public TimeSpan time;
        public SheetResult(Sheet sht, StartCorner corner, NestDirection direction, ToolSetup tools)
        {
            this.sht = sht;
            this.corner = corner;
            this.direction = direction;
            this.tools = tools;
        }
        /// <summary>
        /// Adding a result only marks the cache as stale, so several results can be added before
        /// one Calc does the rebuild.
        /// </summary>
        public void Add(Result r)
        {
            result.Add(r);
            needcalc = true;
        }

        /// <summary>
        /// Expands every result into placed polygons, then sums their area, count and bounding box
        /// before deriving the nested height from the sheet's first geometry.
        /// </summary>
        public void Calc()
        {
            bbox = new Extents2d();
            totarea = 0;
            polys.Clear();
            needcalc = false;
            count = 0;
            foreach (Result r in result)
            {
                count += r.tools;
                // A result stands for r.tools copies placed r.sep apart along the tool direction.
                // For example, sep 30 and tools 3 give offsets 0, 30 and 60.
                for (int i = 0; i < r.tools; i++)
                {
                    double dist = r.sep * i;
                    Vector2d delta = tools.Direction * dist;
                    Matrix2d m2 = Matrix2d.CreateTranslation(delta.x, delta.y);
                    foreach (ExactPoly pll in r.prt.GeometryFlat)
                    {
                        ExactPoly pl = new ExactPoly(pll);
                        // The part copy gets the result matrix combined with the per-copy
                        // translation, and is then reset after the transform.
                        pl.Transform(r.m * m2);
                        pl.Reset();
                        polys.Add(pl);
                        bbox.Append(pl.Extents);
                        // Only closed polygons add area, and their signed area is summed.
                        if (pl.Closed)
                            totarea += pl.SignedArea;
                    }
                }
            }
            Extents2d ext = sht.Geometry[0].Extents;
            // The start corner decides which sheet edge the height is measured from. Nesting
            // horizontally from a bottom corner gives the top of the parts minus the sheet bottom.
            // Nesting vertically from a right corner gives the sheet right minus the left of the
            // parts.
            if (corner == StartCorner.BottomLeft || corner == StartCorner.BottomRight)
            {
                if (direction == NestDirection.Horizontal)
                    nestedheight = bbox.Top - ext.Bottom;
            }
            if (corner == StartCorner.BottomLeft || corner == StartCorner.TopLeft)
            {
                if (direction == NestDirection.Vertical)
                    nestedheight = bbox.Right - ext.Left;
            }
            if (corner == StartCorner.BottomRight || corner == StartCorner.TopRight)
            {
                if (direction == NestDirection.Vertical)
                    nestedheight = ext.Right - bbox.Left;
            }
            if (corner == StartCorner.TopRight || corner == StartCorner.TopLeft)
            {
                if (direction == NestDirection.Horizontal)
                    nestedheight = ext.Top - bbox.Bottom;
            }
        }
        public double NestedArea { get { if (needcalc) { Calc(); } return totarea; } }
        public Extents2d Extents { get { if (needcalc) { Calc(); } return new Extents2d(bbox); } }
        public double SheetArea { get { if (needcalc) { Calc(); } return sht.Area; } }
        public double UtilBox { get { if (needcalc) { Calc(); } return NestedArea / bbox.Area; } }
        public double UtilSheet { get { if (needcalc) { Calc(); } return NestedArea / SheetArea; } }
        /// <summary>
        /// The unused fraction of the sheet along the nesting direction. For example, a sheet 1000
        /// high with a nested height of 250 gives 0.75.
        /// </summary>
        public double UtilLength { get { if (needcalc) { Calc(); } return 1 - NestedHeight / (direction == NestDirection.Vertical ? sht.BBox.Width : sht.BBox.Height); } }
        /// <summary>
        /// Returns the internal list after any needed Calc, not a copy.
        /// </summary>
        public List<ExactPoly> Polys { get { if (needcalc) { Calc(); } return polys; } }
        public List<Result> Result { get { if (needcalc) { Calc(); } return result; } }
        public double NestedHeight { get { if (needcalc) { Calc(); } return nestedheight; } }
        public int Count { get { if (needcalc) { Calc(); } return count; } }

        /// <summary>
        /// Gives each result a box from its part geometry mapped back through the sheet's inverse
        /// transform, then sorts the results with their own comparison. The Result property runs
        /// Calc first if it is stale.
        /// </summary>
        internal void SortResult()
        {
            foreach (Result r in Result)
            {
                Extents2d bba = new Extents2d();
                foreach (ExactPoly pl in r.prt.Geometry)
                {
                    Poly2d p = new Poly2d(pl);
                    p.Transform(r.m * r.prt.nest.SheetTransformInverse);
                    bba.Append(p.Extents);
                }
                r.bb = bba;
            }
            Result.Sort();
        }



    }

    #endregion

    #region Simulated annealing

    /// <summary>
    /// Holds the temperature and weights for an annealing search. T has to be nonzero before
    /// Metropolis is called.
    /// </summary>
    public class SimulatedAnnealing
    {
        public double TInitial = 1000, TEnd = 20;
        public double WLength = 1;
        public double WOverlap = 1;
        public double WRowCol = 1;
        public double T;
        /// <summary>
        /// Gives the acceptance probability exp(-f/T). For example, f = 100 and T = 1000 give about
        /// 0.905, and a lower T makes the same f less likely to be accepted.
        /// </summary>
        public double Metropolis(double f)
        {
            return Math.Exp(-f / T);
        }
    }


    /// <summary>
    /// One placement choice of a part: a rotation, a mirror flag, a side and a weight. Its geometry
    /// comes from the shared SAPart.
    /// </summary>
    public class SAInstance
    {
        public SAPart Part;
        public double rot;
        public bool mirror;
        public int side;
        public double weight;

        /// <summary>
        /// Each of these properties asks the part for the variant matching the current rot and
        /// mirror, and the part creates that variant on first use.
        /// </summary>
        public SpanGrid grid { get { return Part.grid(rot, mirror); } }
        public Region2d pl { get { return Part.Poly(rot, mirror); } }
        public Region2d gridpl { get { return Part.GridRegion(rot, mirror); } }
        public int LastRow { get { return Part.LastRow(rot, mirror); } set { Part.SetLastRow(rot, mirror, value); } }

        public Dictionary<double, int> rots = new Dictionary<double, int>();


        /// <summary>
        /// Copies the part reference and the placement fields. The rots dictionary of the copy
        /// starts empty.
        /// </summary>
        public SAInstance(SAInstance si)
        {
            Part = si.Part;
            rot = si.rot;
            mirror = si.mirror;
            side = si.side;
            weight = si.weight;
        }

        public SAInstance(SAPart p)
        {
            Part = p;
        }

    }

    /// <summary>
    /// A part shape at one rotation, with or without mirroring, together with its flattened region
    /// and a span grid built at gridsize.
    /// </summary>
    public class SAVariant
    {
        public SAPart part;
        public SpanGrid grid;
        public Region2d pl;
        public int LastRow;
        public Region2d gridpl = new Region2d();


        public SAVariant(Region2d poly, double rot, bool mirror, double gridsize)
        {
            pl = new Region2d(poly);
            // Mirrors about the line through the origin and (1,0). The polygons are then reversed
            // because mirroring flips their winding.
            if (mirror)
            {
                pl.Mirror(Point2d.Origo, new Point2d(1, 0));
                pl.ReversePolys();
            }
            pl.Rotate(rot);
            // Both regions are shifted by the flattened extents, so the flattened region's lower
            // left lands at the origin and the exact shape keeps the same offset from it.
            Region2d pl2 = pl.Flatten(gridsize);
            Extents2d ee = pl2.Extents;
            pl.Translate(-ee.Left, -ee.Bottom);
            pl2.Translate(-ee.Left, -ee.Bottom);
            foreach (Poly2d pll in pl2)
            {
                gridpl.Add(pll);
            }
            grid = new SpanGrid(gridpl.Polys, gridsize);
        }
    }


    /// <summary>
    /// Caches one variant per rotation value, with separate dictionaries for mirrored and
    /// unmirrored shapes, all built from a private copy of the input region.
    /// </summary>
    public class SAPart
    {
        Region2d pl;
        /// <summary>
        /// Keys are exact double values, so two rotations that differ by rounding create two
        /// separate variants.
        /// </summary>
        Dictionary<double, SAVariant> Variants = new Dictionary<double, SAVariant>();
        Dictionary<double, SAVariant> VariantsMirrored = new Dictionary<double, SAVariant>();

        public double gridsize;
        public double area;

        /// <summary>
        /// Sets LastRow only on variants that already exist. Variants created later start at 0.
        /// </summary>
        public void ResetLastRow(int r)
        {
            foreach (var v in Variants)
            {
                v.Value.LastRow = r;
            }
            foreach (var v in VariantsMirrored)
            {
                v.Value.LastRow = r;
            }
        }
        public void SetLastRow(double rot, bool mirror, int r)
        {
            CreateVariant(rot, mirror);
            if (mirror)
            {
                VariantsMirrored[rot].LastRow = r;
            }
            else
            {
                Variants[rot].LastRow = r;
            }
        }
        public int LastRow(double rot, bool mirror)
        {
            CreateVariant(rot, mirror);
            if (mirror)
            {
                return VariantsMirrored[rot].LastRow;
            }
            else
            {
                return Variants[rot].LastRow;
            }
        }


        public Region2d GridRegion(double rot, bool mirror)
        {
            CreateVariant(rot, mirror);
            if (mirror)
            {
                return VariantsMirrored[rot].gridpl;
            }
            else
            {
                return Variants[rot].gridpl;
            }
        }

        public Region2d Poly(double rot, bool mirror)
        {
            CreateVariant(rot, mirror);
            if (mirror)
            {
                return VariantsMirrored[rot].pl;
            }
            else
            {
                return Variants[rot].pl;
            }
        }

        public SpanGrid grid(double rot, bool mirror)
        {
            CreateVariant(rot, mirror);
            if (mirror)
            {
                return VariantsMirrored[rot].grid;
            }
            else
            {
                return Variants[rot].grid;
            }
        }

        /// <summary>
        /// Builds a variant only when its key is missing, so every accessor can call this first and
        /// then index the dictionary without a check.
        /// </summary>
        private void CreateVariant(double rot, bool mirror)
        {
            if (mirror)
            {
                if (!VariantsMirrored.ContainsKey(rot))
                {
                    VariantsMirrored[rot] = new SAVariant(pl, rot, mirror, gridsize);
                }
            }
            else
            {
                if (!Variants.ContainsKey(rot))
                {
                    Variants[rot] = new SAVariant(pl, rot, mirror, gridsize);
                }
            }
        }

        /// <summary>
        /// Copies the region so later changes to the caller's region do not reach the variants.
        /// Area is taken from the input region as it is.
        /// </summary>
        public SAPart(Region2d pl, double gridsize)
        {
            this.pl = new Region2d(pl);
            area = pl.Area;
            this.gridsize = gridsize;
        }
    }

    /// <summary>
    /// A group of placed regions with a running bounding box and total area.
    /// </summary>
    public class SAResult : IComparable
    {
        public List<Region2d> polys = new List<Region2d>();
        public Extents2d box = new Extents2d();
        public double area;

        public void Add(Region2d pl)
        {
            polys.Add(pl);
            box.Append(pl.Extents);
            area += pl.Area;
        }

        /// <summary>
        /// Orders results by box height, smaller first. A result whose box is invalid sorts after a
        /// valid one, and -1 is returned when both boxes are invalid.
        /// </summary>
        public int CompareTo(object obj)
        {
            SAResult r = obj as SAResult;
            if (!r.box.Valid) return -1;
            if (!box.Valid) return 1;
            return box.Height.CompareTo(r.box.Height);
        }
    }
    #endregion


    #region SingleNest
    /// <summary>
    /// A lattice layout of one part: Polys is the part geometry, and Parts holds one placement
    /// matrix per copy. Extents covers the placed copies, and U and V are the lattice vectors.
    /// </summary>
    public class SingleNestResult : IComparable
    {
        public double Angle;
        public Extents2d PolyBox;
        public List<Poly2d> Polys;
        public List<Poly2d> PairPolys;
        public List<Matrix2d> Parts = new List<Matrix2d>();
        public Extents2d Extents = new Extents2d();
        public double Area;
        public int VariantIndex = -1;
        public Variant var;
        public Vector2d U;
        public Vector2d V;
        public int PairType;
        public Extents2d sheet;
        public SingleNestResult(Extents2d sheet, double area)
        {
            this.sheet = sheet;
            this.Area = area;
        }
        /// <summary>
        /// The lists are new, but they still refer to the same Poly2d objects. The variant
        /// reference is shared.
        /// </summary>
        public SingleNestResult(SingleNestResult r)
        {
            this.Angle = r.Angle;
            this.PolyBox = new Extents2d(r.PolyBox);
            this.Polys = new List<Poly2d>(r.Polys);
            this.PairPolys = new List<Poly2d>(r.PairPolys);
            this.Parts = new List<Matrix2d>(r.Parts);
            this.Area = r.Area;
            this.var = r.var;
            this.Extents = new Extents2d(r.Extents);
            this.U = r.U;
            this.V = r.V;
            this.PairType = r.PairType;
            this.VariantIndex = r.VariantIndex;
            this.sheet = new Extents2d(r.sheet);
        }

        /// <summary>
        /// Keeps the qty placements that come first under the Point2d ordering of the top-left
        /// corners of their boxes. It then rebuilds Extents from the kept copies.
        /// </summary>
        public void SetQuantity(int qty)
        {
            // A quantity of zero or less, or one not below the current count, leaves the layout as
            // it is.
            if (qty >= Count || qty <= 0) return;
            List<Pair<Matrix2d, Point2d>> l = new List<Pair<Matrix2d, Point2d>>();
            foreach (Matrix2d m in Parts)
            {
                Extents2d box = new Extents2d();
                foreach (Poly2d p in Polys)
                {
                    Poly2d p2 = new Poly2d(p);
                    p2.Transform(m);
                    box.Append(p2.Extents);
                }
                l.Add(new Pair<Matrix2d, Point2d>(m, box.TopLeft));
            }
            l.Sort(delegate (Pair<Matrix2d, Point2d> a, Pair<Matrix2d, Point2d> b)
            {
                return a.Second.CompareTo(b.Second);
            });
            // After sorting, everything from index qty onward is dropped. For example, 12
            // placements with qty 8 remove 4.
            l.RemoveRange(qty, l.Count - qty);
            Parts.Clear();
            Extents = new Extents2d();
            foreach (Pair<Matrix2d, Point2d> p in l)
            {
                foreach (Poly2d pl in Polys)
                {
                    Poly2d p2 = new Poly2d(pl);
                    p2.Transform(p.First);
                    Extents.Append(p2.Extents);
                }
                Parts.Add(p.First);
            }
        }
        /// <summary>
        /// Reorders the placements by the bottom-left corners of their boxes and rebuilds Extents.
        /// The count does not change.
        /// </summary>
        public void Sort()
        {
            List<Pair<Matrix2d, Point2d>> l = new List<Pair<Matrix2d, Point2d>>();
            foreach (Matrix2d m in Parts)
            {
                Extents2d box = new Extents2d();
                foreach (Poly2d p in Polys)
                {
                    Poly2d p2 = new Poly2d(p);
                    p2.Transform(m);
                    box.Append(p2.Extents);
                }
                l.Add(new Pair<Matrix2d, Point2d>(m, box.BottomLeft));
            }
            l.Sort(delegate (Pair<Matrix2d, Point2d> a, Pair<Matrix2d, Point2d> b)
            {
                return a.Second.CompareTo(b.Second);
            });
            Parts.Clear();
            Extents = new Extents2d();
            foreach (Pair<Matrix2d, Point2d> p in l)
            {
                foreach (Poly2d pl in Polys)
                {
                    Poly2d p2 = new Poly2d(pl);
                    p2.Transform(p.First);
                    Extents.Append(p2.Extents);
                }
                Parts.Add(p.First);
            }
        }

        public int Count { get { return Parts.Count; } }

        /// <summary>
        /// Ranks by density Area × Count ÷ Extents.Area, higher first. For example, area 50 × 10
        /// copies in 1000 gives 0.5. It never returns 0.
        /// </summary>
        public int CompareTo2(object obj)
        {
            SingleNestResult that = obj as SingleNestResult;

            double areafact = Area * Count / Extents.Area;
            double areafact2 = that.Area * that.Count / that.Extents.Area;
            return areafact >= areafact2 ? -1 : 1;
        }
        /// <summary>
        /// Ranks more copies first. When counts are equal, a wide sheet prefers a narrower layout
        /// and a tall sheet prefers a lower one. A square sheet compares extents areas.
        /// </summary>
        public int CompareTo(object obj)
        {
            SingleNestResult that = obj as SingleNestResult;
            if (Count > that.Count)
                return -1;
            if (Count < that.Count)
                return 1;
            // Equal widths or heights return 1, so in Nest an equal candidate does not replace the
            // earlier best.
            if (sheet.Width > sheet.Height)
            {
                if (Extents.Width < that.Extents.Width)
                    return -1;
                else
                    return 1;
            }
            else if (sheet.Height > sheet.Width)
            {
                if (Extents.Height < that.Extents.Height)
                    return -1;
                else
                    return 1;
            }
            else
            {
                return Extents.Area.CompareTo(that.Extents.Area);
            }
        }
        /// <summary>
        /// Uses the same density formula as CompareTo2.
        /// </summary>
        public int CompareToAuto(object obj)
        {
            SingleNestResult that = obj as SingleNestResult;
            double areafact = Area * Count / Extents.Area;
            double areafact2 = that.Area * that.Count / that.Extents.Area;
            return areafact >= areafact2 ? -1 : 1;
        }
    }





    public class SingleNest
    {

        /// <summary>
        /// Fills a sheet of the given size with a lattice of the part and, when pairpoly is not
        /// empty, a paired copy placed with pm. It tries 30 start offsets and returns the best
        /// layout. It returns null if Escape stops the search before the first layout is built.
        /// </summary>
        public static SingleNestResult Nest(List<Poly2d> inpoly, List<Poly2d> pairpoly, double gridsize, double sheetwidth, double sheetheight, Matrix2d pm)
        {
            // The small padding keeps parts that fit the sheet exactly from being lost in the
            // floating-point fit tests in Count.
            sheetwidth += 0.000001;
            sheetheight += 0.000001;
            SingleNestResult bestres = null;
            Extents2d ext = new Extents2d();
            Extents2d ext2 = new Extents2d();
            Extents2d ext3 = new Extents2d();
            Matrix2d m2 = new Matrix2d();
            double area = 0;
            List<Poly2d> poly = new List<Poly2d>();
            foreach (Poly2d pll in inpoly)
            {
                poly.Add(new Poly2d(pll));
                ext2.Append(pll.Extents);
                // Only the main polygons add to the area used for ranking. The pair polygons only
                // widen the extents.
                area += pll.Area;
            }
            foreach (Poly2d pll in pairpoly)
            {
                poly.Add(new Poly2d(pll));
                ext3.Append(pll.Extents);
            }
            ext.Append(ext2);
            ext.Append(ext3);
            Vector2d u, v;
            CalcUV(poly, gridsize, ext, out u, out v, true);
            // Each step moves the start of the row by a fraction of u.x. For example, with u.x =
            // 40, step 15 starts at x = 20.
            int Angles = 30;
            for (int angleindex = 0; angleindex < Angles; angleindex++)
            {
                Application.DoEvents();
                if (CoreAPI.IsEscapeDown())
                    break;
                SingleNestResult currres = new SingleNestResult(new Extents2d(0, 0, sheetwidth, sheetheight), area);
                double x = u.x * ((double)angleindex / (double)Angles);
                int row = 0;
                while (true)
                {
                    Application.DoEvents();
                    if (CoreAPI.IsEscapeDown())
                        break;
                    List<Matrix2d> locres = new List<Matrix2d>();
                    Extents2d locext = new Extents2d();
                    // The main part is placed with a default-constructed matrix and the pair with
                    // pm. Both use the same row index, so they share the lattice rows.
                    Count(x + ext2.Left - ext.Left, ext2.Bottom - ext.Bottom, ext2, u, v, sheetwidth, sheetheight, ref locres, ref locext, m2, row);
                    if (pairpoly.Count > 0)
                        Count(x + ext3.Left - ext.Left, ext3.Bottom - ext.Bottom, ext3, u, v, sheetwidth, sheetheight, ref locres, ref locext, pm, row);
                    // The first row in which nothing fits ends this offset.
                    if (locres.Count <= 0)
                        break;
                    foreach (Matrix2d m in locres)
                    {
                        currres.Parts.Add(new Matrix2d(m));
                    }
                    currres.Extents.Append(locext);
                    row++;
                }
                // CompareTo decides the winner, so more copies always beat a tighter fit.
                if (bestres == null || currres.CompareTo(bestres) < 0)
                    bestres = currres;
            }
            if (bestres != null)
            {
                bestres.U = u;
                bestres.V = v;
            }
            return bestres;
        }

        /// <summary>
        /// Adds the copies of one lattice row that fit inside dx by dy. It appends their translated
        /// boxes to resbb and their matrices, each mat combined with a translation, to res.
        /// </summary>
        public static void Count(double x, double y, Extents2d box, Vector2d u, Vector2d v, double dx, double dy, ref List<Matrix2d> res, ref Extents2d resbb, Matrix2d mat, int row)
        {
            double ddx = box.Width;
            // A row offset with no upward step would never leave the sheet, so nothing is placed.
            if (v.y <= 0) return;
            // The row fits only if its height offset plus the box height plus y stays within dy.
            if ((v.y * row + box.Height + y) > dy)
                return;
            double x2 = x + v.x * row;
            // Brings the row's start back into the range [0, u.x). For example, x = 5, v.x = 30,
            // row 2 and u.x = 40 give 65, which wraps to 25.
            x2 -= Math.Floor(x2 / u.x) * u.x;
            // The number of steps that still fit. Continuing the example, dx = 200 and a width of
            // 50 give floor(125/40) + 1 = 4 copies, and the last one ends at 195.
            int xcols = (int)Math.Floor((dx - x2 - ddx) / u.x) + 1;
            for (int i = 0; i < xcols; i++)
            {
                Matrix2d m1 = Matrix2d.CreateTranslation(x2 - x + u.x * i, v.y * row);
                Extents2d b = new Extents2d(box);
                b.Transform(m1);
                resbb.Append(b);
                res.Add(mat * m1);
            }
        }

        /// <summary>
        /// Works out the horizontal pitch u and a row vector v so that rows of the polygons nest
        /// against each other. With highacc set, the horizontal shift of v is refined.
        /// </summary>
        public static void CalcUV(List<Poly2d> poly, double gridsize, Extents2d box, out Vector2d u, out Vector2d v, bool highacc)
        {
            // Counting stops at two. More than one clockwise polygon selects pair-based separation
            // for both u and v.
            int horcount = 0;
            foreach (Poly2d p in poly)
            {
                if (p.Direction == Direction.CWise)
                    horcount++;
                if (horcount > 1) break;
            }
            double ux;
            if (horcount > 1)
                ux = Pair.PairSeparationX(poly, 250);
            else
                ux = NestPart.SeparationDistance(poly, new Vector2d(1, 0));
            u = new Vector2d(ux, 0);


            List<Poly2d> all = new List<Poly2d>();
            foreach (Poly2d p in poly)
            {
                all.Add(p);
            }
            // Builds a row of neighbours on both sides out to at least twice the box width. For
            // example, width 100 and ux 40 add copies at ±40, ±80, ±120, ±160 and ±200.
            for (double x = ux; x < 2 * box.Width + ux; x += ux)
            {
                foreach (Poly2d p in poly)
                {
                    Application.DoEvents();
                    if (CoreAPI.IsEscapeDown())
                        break;
                    Poly2d tmp = new Poly2d(p);
                    tmp.Translate(x, 0);
                    all.Add(tmp);
                    tmp = new Poly2d(p);
                    tmp.Translate(-x, 0);
                    all.Add(tmp);
                }
            }
            if (horcount > 1)
            {
                v = new Vector2d(0, NestPart.SeparationDistance(all, new Vector2d(0, 1)));
            }
            else
            {
                // Each candidate copy starts with its bottom one unit above the top of the row, so
                // it begins clear of the row before being dropped.
                double entryraise = box.Top + 1;
                double ddy = -1;
                double xadj = 0;
                for (double x = 0; x <= box.Width; x += gridsize)
                {
                    List<Poly2d> npoly = new List<Poly2d>();
                    foreach (Poly2d p in poly)
                    {
                        Application.DoEvents();
                        if (CoreAPI.IsEscapeDown())
                            break;
                        Poly2d tmp = new Poly2d(p);
                        tmp.Translate(x, entryraise - box.Bottom);
                        npoly.Add(tmp);
                    }
                    // The distance the raised copy can move straight down (angle 1.5π) before
                    // touching the row, limited to the box height plus one.
                    double dy = BumpDistance.Distance(npoly, all, Math.PI * 1.5, box.Height + 1);
                    // Only a gain larger than 1e-6 counts, so among equal drops the first x wins.
                    if (dy > ddy && !Calc.Equals(dy, ddy, 0.000001))
                    {
                        ddy = dy;
                        xadj = x;
                    }
                }
                // Pulls the chosen shift back toward one pitch, since the lattice repeats every
                // ux.
                while (xadj > ux)
                    xadj -= ux;
                double xadj2 = xadj;
                // Searches around the coarse best shift in steps of a fifth of gridsize. For
                // example, gridsize 5 and shift 12 test 8, 9, up to 16.
                double xfact = gridsize * 0.2, x1 = xadj2 - gridsize + xfact, x2 = xadj2 + gridsize;
                if (highacc)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        double ddy2 = ddy;
                        double x = x1;
                        while (x < x2)
                        {
                            List<Poly2d> npoly = new List<Poly2d>();
                            foreach (Poly2d p in poly)
                            {
                                Application.DoEvents();
                                if (CoreAPI.IsEscapeDown())
                                    break;
                                Poly2d tmp = new Poly2d(p);
                                tmp.Translate(x, entryraise - box.Bottom);
                                npoly.Add(tmp);
                            }
                            double dy = BumpDistance.Distance(npoly, all, Math.PI * 1.5, box.Height + 1);
                            if (dy > ddy && !Calc.Equals(dy, ddy, 0.000001))
                            {
                                ddy = dy;
                                xadj = x;
                            }
                            x += xfact;
                        }
                        // Stops once a round gains no more than 1e-6. Otherwise the window narrows
                        // to ±xfact around the new best shift and the step shrinks by a factor of
                        // five.
                        if ((ddy - ddy2) <= 0.000001) break;
                        double xadj_loc = xadj;
                        x1 = xadj_loc - xfact + xfact * 0.2;
                        x2 = xadj_loc + xfact;
                        xfact *= 0.2;
                    }
                }

                // v.y is the height of the dropped copy's bottom above the original bottom. For
                // example, bottom 0, top 50, start at 51 and a drop of 21 give 30.
                v = new Vector2d(xadj, entryraise - ddy - box.Bottom);
            }
        }


    }

    #endregion
}
