/*
 * Turns 2D regions into a grid of horizontal rows, where each row holds the x-intervals that are
 * occupied, and uses that grid to place, pair and cluster part shapes. Create turns a region into
 * such a grid. A sheet grid and the shape grids share one GridSize, so a shape's rows lay over
 * sheet rows one to one. BLF and BRF look for a position where Overlap finds no clash, jumping
 * ahead by the clearances that OverlapInterval computes. Stamp then writes the shape's spans, or
 * its exact region after a downward bump, into the grid. Pair, Cluster and the Pair* helpers stamp
 * one shape into a temporary grid, slide the other around it and return the second shape's
 * translation relative to the first.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Nest2;
using Cam2d2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.DORROTRA.Nest2 {
    /// <summary>
    /// In grid coordinates x runs from 0 to Width, measured from BasePoint.x, and row i covers y
    /// from BasePoint.y + i * GridSize up one GridSize, as Plot and GetExtents draw it.
    /// </summary>
    public class SpanGrid2 {
        /// <summary>
        /// Geometry added so far: the shape's own region from Create, plus regions passed to
        /// Insert(Region2d) or stamped. Pair reads extents, centroid and area from it, and Stamp
        /// copies it.
        /// </summary>
        public Region2d region = new Region2d();
        /// <summary>
        /// Each row is a flat list of pairs [left0, right0, left1, right1, ...]. Insert keeps the
        /// pairs ascending and disjoint and merges gaps narrower than about one GridSize. The
        /// single forward walks in OverlapInterval, OverlapArea and IsOccupied depend on that
        /// order.
        /// </summary>
        public List<List<double>> rows = new List<List<double>>();
        /// <summary>
        /// Widest single span written into each row so far. Spans only grow or merge and Insert
        /// only raises this value.
        /// </summary>
        List<double> max_occupied = new List<double>();
        /// <summary>
        /// Widest free gap per row: before the first span, between spans, or after the last.
        /// UpdateFree refreshes it, and a row with no spans keeps its starting value of Width.
        /// </summary>
        List<double> max_free = new List<double>();
        /// <summary>
        /// Row indices 0..Count-1, in the order Overlap tests them when this grid is the moving
        /// shape.
        /// </summary>
        List<int> TestPos = new List<int>();
        /// <summary>
        /// World position of grid x = 0 on row 0. Stamp and the Pair methods turn grid positions
        /// into world translations through it.
        /// </summary>
        public Point2d BasePoint = new Point2d(0, 0);
        public Point2d Centroid = new Point2d(0, 0);
        /// <summary>
        /// Height of one row, and the gap below which Insert merges neighbouring spans.
        /// </summary>
        public double GridSize = 1.0;
        /// <summary>
        /// Exact Stamp asks this how far a translated region may drop, then adds the region to it.
        /// The default constructor leaves it null, and Create sets it only when issheet is true.
        /// </summary>
        NE2Bump bump = null;

        /// <summary>
        /// World extents of stamped shapes, keyed by the caller's box index. HotSpotIndexes reports
        /// the keys whose box touches a hot spot.
        /// </summary>
        public Dictionary<int, Extents2d> Boxes = new Dictionary<int, Extents2d>();
        /// <summary>
        /// Union of the boxes appended in Stamp. NestedLength is its height.
        /// </summary>
        public Extents2d NestedExtents = new Extents2d();
        /// <summary>
        /// For each shape grid object, the row where BLF or BRF last placed it. The next search for
        /// the same object starts at that row.
        /// </summary>
        Dictionary<SpanGrid2, int> LastRowDict = new Dictionary<SpanGrid2, int>();
        /// <summary>
        /// Largest max_occupied over all rows. BLF and BRF compare it against each row's max_free
        /// to find the first row worth testing.
        /// </summary>
        double MaxOccupied;

        public double Area {
            get {
                return region.Area;
            }
        }

        public double Width {
            get;
            set;
        }

        /// <summary>
        /// Row count times GridSize, so Row(Height) gives Count.
        /// </summary>
        public double Height {
            get;
            set;
        }

        public int Count {
            get {
                return rows.Count;
            }
        }

        /// <summary>
        /// Absolute row number of row 0, as the rasterizer reports it. Insert(Region2d) subtracts
        /// it to map another region's rows onto these. Grids made by the size constructor keep 0.
        /// </summary>
        public int BottomRow;
        /// <summary>
        /// Row at which this grid was last placed, written on the moving shape by BLF and BRF.
        /// </summary>
        public int LastRow;
        /// <summary>
        /// Highest row into which Insert has written a span. Create resets it to 0, so for a sheet
        /// it counts only later stamps, and HotSpot searches below it.
        /// </summary>
        public int TopNestedRow;

        /// <summary>
        /// Ceiling means a y exactly on a grid line maps to that line's row, and anything above it
        /// maps up to the next row; a y a rounding error above its line (7 * 1.2 / 1.2) stays on it.
        /// </summary>
        public int Row(double y) {
            return (int)Math.Ceiling(y / GridSize - 1e-9);
        }

        /// <summary>
        /// Sum of span lengths times row height, which is the raster's estimate of the area.
        /// Example: spans of 3 and 4 at GridSize 2 give 14.
        /// </summary>
        public double GridArea {
            get {
                double a = 0;
                for(int i = 0; i < Count; i++) {
                    for(int j = 0; j < rows[i].Count; j += 2) {
                        double x1 = rows[i][j];
                        double x2 = rows[i][j + 1];
                        a += x2 - x1;
                    }
                }
                return a * GridSize;
            }
        }

        /// <summary>
        /// flood fill area, including overlapping 
        /// </summary>
        public double FloodFillArea(SpanGrid2 g, Point2d pos, bool plot = false) {
            // Without g the grid's own rows are measured. With g the rows are copied first, so
            // merging g's rows at pos leaves this grid unchanged.
            List<List<double>> rr = rows;
            if (g != null) {
                rr = new List<List<double> >();
                foreach(List<double> l in rows) {
                    rr.Add(new List<double>(l));
                }
                FloodFill.MergeRows(rr, g.rows, pos, GridSize);
            }
            FloodFill ff = new FloodFill(rr, Width);
            double a = ff.Measure(2) * GridSize;
            if (plot) {
                ff.Plot();
            }
            return a;
        }

        /// <summary>
        /// Area where g covers this grid's spans when g's row 0 sits at Row(pos.y) and its x values
        /// are shifted by pos.x. Rows of g that land outside this grid are ignored. Example: g span
        /// [2, 5] with pos.x = 1 becomes [3, 6]; against row spans [0, 4] and [5, 10] it adds 1 + 1
        /// = 2, which is then multiplied by GridSize.
        /// </summary>
        public double OverlapArea(SpanGrid2 g, Point2d pos) {
            int at = Row(pos.y);
            double pl = pos.x;
            double r = 0;
            for(int i = 0; i < g.Count; i++) {
                int ai = at + i;
                if (ai >= rows.Count) {
                    break;
                }
                if (ai < 0) {
                    continue;
                }
                for (int j = 0; j < g.rows[i].Count; j += 2) {
                    double g0 = g.rows[i][j] + pl;
                    double g1 = g.rows[i][j + 1] + pl;
                    for(int k = 0; k < rows[ai].Count; k += 2) {
                        double a0 = rows[ai][k];
                        double a1 = rows[ai][k + 1];
                        // Row spans are ascending, so once one starts at or past g1, no later span
                        // can overlap.
                        if (a0 >= g1) {
                            break;
                        }
                        if (a1 <= g0) {
                            continue;
                        }
                        r += Math.Min(g1, a1) - Math.Max(g0, a0);
                    }
                }                
            }
            return r * GridSize;
        }

        public double NestedLength {
            get {
                return NestedExtents.Height;
            }
        }

        public SpanGrid2() {
        }

        /// <summary>
        /// Deep copy of the raster, region, bump and row statistics. Boxes, NestedExtents, Centroid
        /// and LastRowDict start at their defaults.
        /// </summary>
        public SpanGrid2(SpanGrid2 g) {
            bump = new NE2Bump(g.bump);
            region = new Region2d(g.region);
            MaxOccupied = g.MaxOccupied;
            BasePoint = new Point2d(g.BasePoint);
            BottomRow = g.BottomRow;
            LastRow = g.LastRow;
            Width = g.Width;
            Height = g.Height;
            GridSize = g.GridSize;
            TopNestedRow = g.TopNestedRow;
            foreach (List<double> r in g.rows) {
                rows.Add(new List<double>());
                rows[rows.Count - 1].AddRange(r);
            }

            max_occupied.AddRange(g.max_occupied);
            max_free.AddRange(g.max_free);
            TestPos.AddRange(g.TestPos);
        }


        /// <summary>
        /// Empty grid of height rows and width w, with BasePoint and BottomRow at 0. Every row
        /// starts fully free, and a bump over the whole extents is created so that exact stamps
        /// work.
        /// </summary>
        public SpanGrid2(int height, double w, double gridsize) {
            GridSize = gridsize;
            Width = w;
            Height = height * GridSize;
            BasePoint = new Point2d(0, 0);
            Centroid = new Point2d(0, 0);

            for (int i = 0; i < height; i++) {
                TestPos.Add(i);
                rows.Add(new List<double>());
                max_occupied.Add(0);
                max_free.Add(Width);
            }
            MaxOccupied = 0;
            Extents2d e = new Extents2d(0, 0, Width, Height);
            bump = new NE2Bump(e);
        }

        /// <summary>
        /// Sheet grid for a rectangle. The region is the box offset by one grid cell plus bb's
        /// outline, reversed, as a second loop, and it goes through the region overload with
        /// issheet set.
        /// </summary>
        static public SpanGrid2 Create(Extents2d bb, double gridsize, bool issheet = true) {
            Extents2d box = new Extents2d(bb);
            box.Offset(gridsize);
            Region2d r = new Region2d();
            r.Add(box.ToPoly());
            Poly2d p = bb.ToPoly();
            p.Reverse();
            r.Add(p);
            return SpanGrid2.Create(r, gridsize, issheet);
        }

        static public SpanGrid2 Create(Poly2d pl, double gridsize, bool issheet = false) {
            return Create(new Region2d(pl), gridsize, issheet);
        }

        /// <summary>
        /// Arcs are split first. CreateSpanGrid then fills per-row scanleft and scanright lists,
        /// and each left/right pair becomes a span. When a row's two lists differ in length they
        /// cannot be paired, so that row gets one span from the first left to the last right. With
        /// issheet set, the region also seeds the bump.
        /// </summary>
        static public SpanGrid2 Create(Region2d reg, double gridsize, bool issheet = false) {
            SpanGrid2 g = new SpanGrid2();
            CreateGrid3 c = new CreateGrid3();
            reg = c.SplitArcs(reg);

            g.region.Add(reg);
            if (issheet) {
                g.bump = new NE2Bump(reg.Extents);
                g.bump.Add(reg);
            }
            c.CreateSpanGrid(reg, gridsize, false);
            g.GridSize = gridsize;
            g.Width = c.width;
            g.Height = c.height * gridsize;
            g.BasePoint = new Point2d(c.left, c.bottom * gridsize);
            g.Centroid = reg.Centroid;
            // Row 0 of this grid is absolute row c.bottom, and BasePoint.y is that row's y.
            g.BottomRow = c.bottom;

            for (int i = 0; i < c.height; i++) {
                g.rows.Add(new List<double>());
                g.max_occupied.Add(0);
                g.max_free.Add(g.Width);
                g.TestPos.Add(i);
                if(c.scanleft[i].Count != c.scanright[i].Count) {
                    g.Insert(i, c.scanleft[i][0], c.scanright[i][c.scanright[i].Count - 1]);
                } else {
                    for (int j = 0; j < c.scanleft[i].Count; j++) {
                        g.Insert(i, c.scanleft[i][j], c.scanright[i][j]);
                    }
                }
                if (g.max_occupied[i] > g.MaxOccupied) {
                    g.MaxOccupied = g.max_occupied[i];
                }
            }
            // max_free is computed once each row has all its spans, because Insert does not
            // refresh it.
            for (int i = 0; i < g.rows.Count; i++) {
                g.UpdateFree(i);
            }
            // Overlap stops at the first clashing row in this order and takes dx from that row, so
            // the shuffle also changes how far a search jumps.
            Genamo.Calc.RandomShuffle(g.TestPos, new Random());
            // Insert raised TopNestedRow for the shape's own rows; resetting it means it counts
            // only later stamps.
            g.TopNestedRow = 0;
            return g;
        }

        /// <summary>
        /// Adds r to the region, rasterizes it with this grid's GridSize, and maps its rows and x
        /// values into this grid. Example: if r's bottom row is 12 and BottomRow is 10, r's row 0
        /// lands on row 2. Rows that map outside 0..Count-1 are dropped, and each row that is
        /// touched gets UpdateFree.
        /// </summary>
        public void Insert(Region2d r) {
            region.Add(r);
            CreateGrid3 c = new CreateGrid3();
            c.CreateSpanGrid(r, GridSize, false);
            int btm = c.bottom - BottomRow;
            double off = c.left - BasePoint.x;
            for(int j = 0; j < c.height; j++) {
                if(j + btm >= 0 && j + btm < Count) {
                    if (c.scanleft[j].Count != c.scanright[j].Count) {
                        Insert(j + btm, c.scanleft[j][0] + off, c.scanright[j][c.scanright[j].Count - 1] + off);
                    } else {
                        for (int i = 0; i < c.scanleft[j].Count; i++) {
                            Insert(j + btm, c.scanleft[j][i] + off, c.scanright[j][i] + off);
                        }
                    }
                    UpdateFree(j + btm);
                }
            }
        }

        /// <summary>
        /// Hot spots. Free circular areas below the top nested row, searched from large to small radius.
        /// </summary>
        public List<Circle2d> HotSpot() {
            // The radius runs from r2, 30% of the smaller side, down to r1 in 21 steps; r1 is two
            // cells or 5% of that side, whichever is less. Example: 1000 by 2000 at GridSize 5
            // gives r1 = 10 and r2 = 300, and iter 10 tries 155.
            double minwh = Math.Min(Width, Height);
            double r1 = Math.Min(GridSize * 2, minwh * .05);
            double r2 = minwh * .3;
            List<Circle2d> r = new List<Circle2d>();
            Boolean found = false;
            Extents2d area = null;
            for (int iter = 20; iter >= 0; iter--) {
                var rad = r1 + (r2 - r1) * (iter / 20.0);                
                // Until a first circle fits, the search window is the full width, up to three
                // radii below the top nested row.
                if (!found) {
                    area = new Extents2d(0, 0, Width, TopNestedRow * GridSize - (3 * rad));
                }
                Circle2d rg = new Circle2d(0, 0, rad);
                SpanGrid2 g = SpanGrid2.Create(rg.ToPoly(), GridSize);

                Point2d pos;
                if (BLF(g, out pos, area)) {
                    // The circle is centred at the origin, so pos is its lower-left corner; the
                    // centre lies rad further along both axes, moved to world coordinates by
                    // BasePoint.
                    r.Add(new Circle2d(BasePoint.x + pos.x + rad, BasePoint.y + pos.y + rad, rad));
                    found = true;
                    // After a hit the window starts one row above it, and iter++ retries the same
                    // radius. Several circles of one size can be found this way, each higher than
                    // the last.
                    area = new Extents2d(0, pos.y + GridSize, Width, TopNestedRow * GridSize - (3 * rad));
                    iter++;
                } else if (found) {
                    break;
                }
            }
            return r;
        }

        /// <summary>
        /// Indices of nests which overlap Hot Spots
        /// </summary>
        public List<int> HotSpotIndexes() {
            List<Circle2d> circles = HotSpot();
            List<int> ret = new List<int>();
            foreach (var kvp in Boxes) {
                foreach(var circle in circles) {
                    Extents2d ce = circle.Extents;
                    // Each circle's box is grown by 10% of its height plus NE2Part.GridSize before
                    // the test. A key is added once for each circle it touches, so a key can
                    // appear more than once.
                    ce.Offset(ce.Height * 0.10 + NE2Part.GridSize);
                    if (kvp.Value.Overlaps(ce)) {
                        ret.Add(kvp.Key);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Spans are ascending: an x before a span's start lies in a gap, and both ends of a span
        /// count as occupied.
        /// </summary>
        public bool IsOccupied(int row, double x) {
            for(int i = 0; i < rows[row].Count; i += 2) {
                if(x < rows[row][i]) {
                    return false;
                }
                if(x <= rows[row][i + 1]) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Places g with its lower-left at grid position pos and returns the world translation
        /// basediff = BasePoint + pos - g.BasePoint. In exact mode the translated region is moved
        /// down by what bump reports within five cells, rasterized itself and recorded in bump, and
        /// the returned y includes that drop. Otherwise g's rows are copied directly. With boxidx,
        /// the region's extents, taken before any drop, go into Boxes and NestedExtents.
        /// </summary>
        public Vector2d Stamp(SpanGrid2 g, Point2d pos, bool exact, int boxidx = -1) {
            Vector2d basediff = new Vector2d(BasePoint + pos - g.BasePoint);

            Region2d r = new Region2d(g.region);
            r.Translate(basediff);
            Extents2d ext = r.Extents;
            if (exact) {                
                double r1 = GridSize * 5;
                double bump = this.bump.Bump(r, r1);
                r.Translate(0, -bump);
                Insert(r);
                this.bump.Add(r);
                basediff.y -= bump;
            } else {
                Stamp(g, Row(pos.y), pos.x);
            }
            region.Add(r);

            if (boxidx >= 0) {
                Boxes[boxidx] = ext;
                NestedExtents.Append(Boxes[boxidx]);
            }
            return basediff;
        }

        /// <summary>
        /// Copies g's spans, shifted by x, into rows row..row+g.Count-1. Insert clips anything that
        /// falls outside the grid.
        /// </summary>
        void Stamp(SpanGrid2 g, int row, double x) {
            for(int i = 0; i < g.Count; i++) {
                for(int j = 0; j < g.rows[i].Count; j += 2) {
                    Insert(row + i, g.rows[i][j] + x, g.rows[i][j + 1] + x);
                }
                UpdateFree(row + i);
            }
        }

        /// <summary>
        /// Draws one solid rectangle per span through CadAPI.AddSolidPoly with col and returns the
        /// created entities.
        /// </summary>
        public List<LinkListNode<Entity>> Plot(int col) {
            List<LinkListNode<Entity>> ret = new List<LinkListNode<Entity>>();
            for (int i = 0; i < rows.Count; i++) {
                Extents2d extents = new Extents2d();
                List<double> list = new List<double>();
                list.Add(0);
                for (int j = 0; j < rows[i].Count; j += 2) {
                    list.Add(rows[i][j]);
                    list.Add(rows[i][j + 1]);
                    Point2d p1 = new Point2d(BasePoint.x + rows[i][j], BasePoint.y + i * GridSize);
                    Point2d p2 = new Point2d(BasePoint.x + rows[i][j + 1], BasePoint.y + i * GridSize + GridSize);
                    Extents2d rect = new Extents2d(p1, p2);
                    ret.Add(CadAPI.AddSolidPoly(rect.ToPoly(), col));
                    if (extents.Valid == false || rect.Width > extents.Width) {
                        extents = rect;
                    }
                }
                list.Add(Width);
            }
            return ret;
        }

        /// <summary>
        /// The same per-span world rectangles as Plot, returned without drawing.
        /// </summary>
        public List<Extents2d> GetExtents() {
            List<Extents2d> rects = new List<Extents2d>();

            for (int i = 0; i < rows.Count; i++) {
                Extents2d extents = new Extents2d();
                List<double> list = new List<double>();
                list.Add(0);
                for (int j = 0; j < rows[i].Count; j += 2) {
                    list.Add(rows[i][j]);
                    list.Add(rows[i][j + 1]);
                    Point2d p1 = new Point2d(BasePoint.x + rows[i][j], BasePoint.y + i * GridSize);
                    Point2d p2 = new Point2d(BasePoint.x + rows[i][j + 1], BasePoint.y + i * GridSize + GridSize);
                    Extents2d rect = new Extents2d(p1, p2);
                    rects.Add(rect);
                }
            }
            return rects;
        }

        /// <summary>
        /// Adds [left, right] to a row and keeps the spans ascending, after clipping the span to
        /// 0..Width. A span that ends more than one GridSize before an existing span is inserted
        /// ahead of it; otherwise the first span it reaches within a cell absorbs it. Example at
        /// GridSize 1: row [0, 10], [20, 30] plus [9.5, 19.5] merges into [0, 19.5], then pulls in
        /// [20, 30], which starts less than a cell later, leaving [0, 30].
        /// </summary>
        void Insert(int row, double left, double right) {
            // Rows outside the grid, and spans with right <= 0 or left >= Width, are ignored and
            // do not raise TopNestedRow.
            if (row < 0 || row >= rows.Count || left >= Width || right <= 0) {
                return;
            }
            if(row > TopNestedRow) {
                TopNestedRow = row;
            }
            if (left < 0) {
                left = 0;
            }
            if (right > Width) {
                right = Width;
            }
            double gs = GridSize;
            double dist = right - left;
            for (int j = 0; j < rows[row].Count; j += 2) {
                double a0 = rows[row][j];
                double a1 = rows[row][j + 1];
                if (right < a0 - gs) {
                    rows[row].Insert(j, right);
                    rows[row].Insert(j, left);
                    if (dist > max_occupied[row]) {
                        max_occupied[row] = dist;
                        if (dist > MaxOccupied) {
                            MaxOccupied = dist;
                        }
                    }
                    return;
                } else if (left < a1 + gs) {
                    a0 = Math.Min(left, a0);
                    a1 = Math.Max(right, a1);
                    rows[row][j] = a0;
                    rows[row][j + 1] = a1;

                    // After widening, later spans that are now fully covered are dropped, and at
                    // most one more span that starts within a cell of the new right end is joined.
                    for (int j2 = j + 2; j2 < rows[row].Count; ) {
                        if (rows[row][j2 + 1] <= a1) {
                            rows[row].RemoveRange(j2, 2);
                            continue;
                        }
                        if (rows[row][j2] >= a1 + gs) {
                            break;
                        }
                        rows[row][j + 1] = rows[row][j2 + 1];
                        a1 = rows[row][j + 1];
                        rows[row].RemoveRange(j2, 2);
                        break;
                    }

                    dist = a1 - a0;
                    if (dist > max_occupied[row]) {
                        max_occupied[row] = dist;
                        if (dist > MaxOccupied) {
                            MaxOccupied = dist;
                        }
                    }
                    return;
                }
            }
            // No existing span lies within reach to the right, so the new span goes at the end.
            rows[row].Add(left);
            rows[row].Add(right);
            if (dist > max_occupied[row]) {
                max_occupied[row] = dist;
                if (dist > MaxOccupied) {
                    MaxOccupied = dist;
                }
            }
        }

        /// <summary>
        /// Example: Width 100 with spans [10, 20] and [50, 60] gives gaps of 10, 30 and 40, so
        /// max_free is 40. An empty row is left untouched.
        /// </summary>
        void UpdateFree(int row) {
            if (rows[row].Count <= 0) {
                return;
            }
            double f = rows[row][0];
            for (int j = 1; j < rows[row].Count - 1; j += 2) {
                double dist = rows[row][j + 1] - rows[row][j];
                if (dist > f) {
                    f = dist;
                }
            }
            double dist2 = Width - rows[row][rows[row].Count - 1];
            if (dist2 > f) {
                f = dist2;
            }
            max_free[row] = f;
        }

        /// <summary>
        /// Tests g with its row 0 on row, shifted by x, against this grid's rows in g.TestPos order
        /// and returns at the first clash. dx then holds that row's shift: rightward, or leftward
        /// when right is set. A row whose widest gap is narrower than g's span gives
        /// double.MaxValue, which ends the caller's sweep of that row. With no clash, dx is the
        /// smallest clearance measured. Callers keep row + g.Count within Count.
        /// </summary>
        bool Overlap(SpanGrid2 g, double x, int row, out double dx, bool right = false) {
            dx = double.MaxValue;
            if (right) {
                foreach (int r in g.TestPos) {
                    if (OverlapIntervalRight(row, r, g, x, ref dx)) {
                        return true;
                    }
                }
            } else {
                foreach (int r in g.TestPos) {
                    if (OverlapInterval(row, r, g, x, ref dx)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks g's row r, shifted by x, and this grid's row row + r together in one pass over
        /// both sorted lists. Example: row spans [10, 20] and [22, 40] with g span [12, 17] give dx
        /// = 8, moving it to [20, 25]; that still hits [22, 40], so dx grows by 40 - 20 to 28,
        /// placing it at [40, 45].
        /// </summary>
        bool OverlapInterval(int row, int r, SpanGrid2 g, double x, ref double dx) {
            // A span wider than every free gap in the row cannot fit at any x.
            if(max_free[row + r] < g.max_occupied[r]) {
                dx = double.MaxValue;
                return true;
            }
            int j = 0;
            int j2 = 0;

            while (j2 + 1 < rows[row + r].Count && j + 1 < g.rows[r].Count) {
                double a0 = rows[row + r][j2];
                double a1 = rows[row + r][j2 + 1];
                double x0 = g.rows[r][j] + x;
                double x1 = g.rows[r][j + 1] + x;
                
                // g's span lies wholly left of this row span, so the clearance is recorded and the
                // walk moves to g's next span.
                if (x1 <= a0) {
                    if ((a0 - x1) < dx) {
                        dx = a0 - x1;
                    }
                    j = j + 2;
                } else if (x0 >= a1) {
                    j2 += 2;
                } else {
                    // On a clash, g's span is pushed to the end of this row span, and then past
                    // each following span it still hits.
                    dx = a1 - x0;
                    for (int k = j2 + 2; k < rows[row + r].Count; k += 2) {
                        a0 = g.rows[r][j] + x + dx;
                        a1 = g.rows[r][j + 1] + x + dx;
                        double r0 = rows[row + r][k];
                        double r1 = rows[row + r][k + 1];
                        if (a1 <= r0) {
                            break;
                        } else {
                            dx = dx + (r1 - a0);
                        }
                    }
                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of OverlapInterval that walks both lists from their right ends, with dx as a
        /// leftward shift. Example: g span [12, 17] against row span [10, 15] gives dx = 17 - 10 =
        /// 7, moving it to [5, 10].
        /// </summary>
        bool OverlapIntervalRight(int row, int r, SpanGrid2 g, double x, ref double dx) {
            if (max_free[row + r] < g.max_occupied[r]) {
                dx = double.MaxValue;
                return true;
            }

            int j = g.rows[r].Count - 1;
            int j2 = rows[row + r].Count - 1;

            while (j2 - 1 >= 0 && j - 1 >= 0) {
                double r0 = rows[row + r][j2 - 1];
                double r1 = rows[row + r][j2];
                double a0 = g.rows[r][j - 1] + x;
                double a1 = g.rows[r][j] + x;
                if (a0 >= r1) {
                    if (a0 - r1 < dx) {
                        dx = a0 - r1;
                    }
                    j -= 2;
                } else if (a1 <= r0) {
                    j2 -= 2;
                } else {
                    dx = a1 - r0;
                    for (int k = j2 - 2; k > 0; k -= 2) {
                        a0 = g.rows[r][j - 1] + x - dx;
                        a1 = g.rows[r][j] + x - dx;
                        r0 = rows[row + r][k - 1];
                        r1 = rows[row + r][k];
                        if (a0 >= r1) {
                            break;
                        } else {
                            dx = dx + (a1 - r0);
                        }
                    }
                    return true;
                }
            }            
            return false;
        }

        /// <summary>
        /// Bottom-left fill: finds the lowest row, then the leftmost x in that row, where g fits
        /// without a clash, optionally inside area. pos is g's lower-left in grid coordinates. On
        /// success the row is stored in LastRowDict and g.LastRow. Returns false if g is larger
        /// than the grid or nothing fits.
        /// </summary>
        public bool BLF(SpanGrid2 g, out Point2d pos, Extents2d area = null) {
            pos = new Point2d(0, 0);
            if (g.Height > Height || g.Width > Width) {
                return false;
            }
            // Searches for the same g object resume from the row it was last placed on, and rows
            // below are not searched again.
            if (!LastRowDict.ContainsKey(g)) {
                LastRowDict[g] = 0;
            }
            int minRow = LastRowDict[g];
            int lastRow = Count - g.Count;
            double minLeft = 0;
            double lastLeft = Width - g.Width;
            if (minRow > lastRow) {
                return false;
            }
            if (area != null) {
                minRow = Math.Max(minRow, Row(area.Bottom));
                // g must end below area.Top, so its bottom row is at most Row(area.Top) - g.Count.
                lastRow = Math.Min(lastRow, Row(area.Top) - g.Count);
                minLeft = Math.Max(minLeft, area.Left);
                lastLeft = Math.Min(lastLeft, area.Right - g.Width);
            }
            bool found = false;
            // Finds the first row whose widest gap can hold g's widest span. The start then backs
            // off g.Count rows, but not below minRow, since g's widest row may sit above its
            // bottom row.
            for (int i = minRow; i < lastRow; i++) {
                if (max_free[i] >= g.MaxOccupied) {
                    minRow = Math.Max(i - g.Count, minRow);
                    found = true;
                    break;
                }
            }
            if (!found) {
                return false;
            }

            for(int i = minRow; i < lastRow; i++) {
                double dx = 0;
                double left = minLeft;
                while(left <= lastLeft) {
                    if(!Overlap(g, left, i, out dx)) {
                        pos = new Point2d(left, i * GridSize);
                        g.LastRow = i;
                        LastRowDict[g] = i;
                        // After a fit, the row above is also tried. A fit there further left
                        // replaces pos, while LastRowDict keeps the lower row.
                        i++;
                        if (i < lastRow) {
                            dx = 0;
                            double left2 = minLeft;
                            while (left2 <= lastLeft) {
                                if (!Overlap(g, left2, i, out dx)) {
                                    if (left2 < pos.x) {
                                        pos = new Point2d(left2, i * GridSize);
                                    }
                                    return true;
                                }
                                left2 += dx;
                            }
                        }
                        return true;
                    }
                    left += dx;
                }
            }
            return false;
        }

        /// <summary>
        /// Bottom-right counterpart of BLF, with the same row limits and resume rule. x is swept
        /// from the right edge leftward using OverlapIntervalRight distances, the first fit in the
        /// lowest fitting row is taken, and the row above is not checked.
        /// </summary>
        public bool BRF(SpanGrid2 g, out Point2d pos, Extents2d area = null) {
            pos = new Point2d(0, 0);
            if (g.Height > Height || g.Width > Width) {
                return false;
            }
            if (!LastRowDict.ContainsKey(g)) {
                LastRowDict[g] = 0;
            }
            int minRow = LastRowDict[g];
            int lastRow = Count - g.Count;
            double minLeft = 0;
            double lastLeft = Width - g.Width;
            if (minRow > lastRow) {
                return false;
            }
            if (area != null) {
                minRow = Math.Max(minRow, Row(area.Bottom));
                lastRow = Math.Min(lastRow, Row(area.Top) - g.Count);
                minLeft = Math.Max(minLeft, area.Left);
                lastLeft = Math.Min(lastLeft, area.Right - g.Width);
            }
            bool found = false;
            for (int i = minRow; i < lastRow; i++) {
                if (max_free[i] >= g.MaxOccupied) {
                    minRow = Math.Max(i - g.Count, minRow);
                    found = true;
                    break;
                }
            }
            if (!found) {
                return false;
            }

            for (int i = minRow; i < lastRow; i++) {
                double dx = 0;
                double left = lastLeft;
                while (left >= minLeft) {
                    if (!Overlap(g, left, i, out dx, true)) {
                        pos = new Point2d(left, i * GridSize);
                        g.LastRow = i;
                        LastRowDict[g] = i;
                        return true;
                    }
                    left -= dx;
                }
            }
            return false;
        }

        /// <summary>
        /// Stamps this shape at the origin of a temporary grid and finds the lowest row where g
        /// fits with its left end in this shape's left half. It then slides g in from the right
        /// along that row and returns origin + BasePoint - g.BasePoint. If no row fits it returns
        /// -BasePoint; if the right-hand sweep finds nothing it returns a zero vector.
        /// </summary>
        public Vector2d PairStaggered(SpanGrid2 g) {
            Vector2d r = null;
            SpanGrid2 pair = new SpanGrid2(g.Count + Count + 10, g.Width + Width - 10, GridSize);
            Point2d origin = new Point2d(0, 0);
            pair.Stamp(this, origin, false);
            
            Vector2d offs = new Vector2d(pair.BasePoint + origin - BasePoint);
            int row = -1;
            double dx = GridSize;
            for(int i = 0; i <= pair.Count - g.Count; i++) {
                for(double left = 0; left < Width * 0.5; left += dx) {
                    if(!pair.Overlap(g, left, i, out dx)) {
                        row = i;
                        break;
                    }
                }
                if (row >= 0) {
                    break;
                }
            }
            if(row < 0) {
                return offs;
            }
            r = new Vector2d();
            dx = GridSize;
            for (double left = pair.Width - g.Width; left >= 0 ; left -= dx) {
                if (!pair.Overlap(g, left, row, out dx, true)) {
                    origin = new Point2d(left, row * GridSize);
                    Vector2d offs2 = new Vector2d(pair.BasePoint + origin - g.BasePoint);
                    r = offs2 - offs;
                    break;
                }                
            }

            
            return r;
        }

        /// <summary>
        /// Stamps this shape at row 0, x 0 of a temporary grid and slides g along row 0 from the
        /// left until it stops clashing. Returns g's translation relative to this shape, or zero if
        /// g never fits.
        /// </summary>
        public Vector2d PairX(SpanGrid2 g) {
            Vector2d r = null;
            SpanGrid2 pair = new SpanGrid2(Math.Max(g.Count, Count) + 10, g.Width + Width + 1, GridSize);
            pair.Stamp(this, 0, 0);
            Point2d origin = new Point2d(0, 0);
            Vector2d offs = new Vector2d(pair.BasePoint + origin - BasePoint);
            Vector2d r0 = new Vector2d();
            double dx = GridSize;
            for (double left = 0; left < pair.Width - g.Width; left += dx) {
                if (!pair.Overlap(g, left, 0, out dx)) {
                    origin = new Point2d(left, 0 * GridSize);
                    r = new Vector2d(pair.BasePoint + origin - g.BasePoint);
                    r = r - offs;
                    return r;
                }
            }            
            return r0;
        }

        /// <summary>
        /// Like PairX, but with g at x = 0 moving up row by row, and it throws if no row fits.
        /// Stamping g into the temporary grid returns the same translation as r, and that stamp's
        /// result is what is returned.
        /// </summary>
        public Vector2d PairY(SpanGrid2 g) {
            Vector2d r = null;
            SpanGrid2 pair = new SpanGrid2(g.Count + Count + 10, Math.Max(g.Width, Width) + 1, GridSize);
            Point2d origin = new Point2d(0, 0);
            pair.Stamp(this, origin, false);

            Vector2d offs = new Vector2d(pair.BasePoint + origin - BasePoint);
            for(int i = 0; i < pair.Count - g.Count; i++) {
                double dx;
                if (!pair.Overlap(g, 0, i, out dx)) {
                    origin = new Point2d(0, i * GridSize);
                    r = new Vector2d(pair.BasePoint + origin - g.BasePoint);
                    r = r - offs;
                    break;
                }
            }
            if (r == null) {
                throw new Exception("bad");
            }
            Vector2d offs2 = pair.Stamp(g, origin, false);
            r = offs2 - offs;
            return r;
        }

        /// <summary>
        /// Tries g at every free position around this shape and keeps the one the chosen
        /// PairCompare rates best. The temporary grid leaves g's width and height of room on each
        /// side: this shape sits at (g.Width, g.Height), which Row maps to row g.Count. X, Y and
        /// Staggered go to their own methods, and other types fall back to MinBox.
        /// </summary>
        public Vector2d Pair(SpanGrid2 g, DALVEREX.Nest.PairType type) {
            Extents2d r1 = this.region.Extents;
            Extents2d r2 = g.region.Extents;
            Point2d c1 = this.region.Centroid;
            Point2d c2 = g.region.Centroid;
            double area1 = this.region.Area;
            double area2 = g.region.Area;
            SpanGrid2 pair = new SpanGrid2(g.Count + g.Count + Count + 1, g.Width + g.Width + Width + 1, GridSize);
            pair.Stamp(this, new Point2d(g.Width, g.Height), false);
            DALVEREX.Nest.PairCompare pc;
            switch(type) {
                case DALVEREX.Nest.PairType.CGDist:
                    pc = new DALVEREX.Nest.PairCompareCGDist(r1, r2, c1, c2, area1, area2);
                    break;
                case DALVEREX.Nest.PairType.MaxOverlap:
                    pc = new DALVEREX.Nest.PairCompareMaxOverlap(r1, r2, c1, c2, area1, area2);
                    break;
                case DALVEREX.Nest.PairType.MinBox:
                    pc = new DALVEREX.Nest.PairCompareMinBox(r1, r2, c1, c2, area1, area2);
                    break;
                case DALVEREX.Nest.PairType.MinLength:
                    pc = new DALVEREX.Nest.PairCompareMinLength(r1, r2, c1, c2, area1, area2);
                    break;
                case DALVEREX.Nest.PairType.X:
                    return PairX(g);
                case DALVEREX.Nest.PairType.Y:
                    return PairY(g);
                case DALVEREX.Nest.PairType.Staggered:
                    return PairStaggered(g);
                case DALVEREX.Nest.PairType.MinWaste:
                    // MinWaste also gets a grid of the convex hull of this shape's first loop,
                    // stamped exactly at the same offset, for the comparer to use.
                    Poly2d convexhull = ConvexHull2d.GrahamScan(this.region[0]);
                    SpanGrid2 hull = new SpanGrid2(g.Count + g.Count + Count + 1, g.Width + g.Width + Width + 1, GridSize);
                    hull.Stamp(SpanGrid2.Create(convexhull, GridSize), new Point2d(g.Width, g.Height), true);
                    pc = new DALVEREX.Nest.PairCompareMinWaste(r1, r2, c1, c2, area1, area2, pair, g, hull);
                    break;
                default:
                    pc = new DALVEREX.Nest.PairCompareMinBox(r1, r2, c1, c2, area1, area2);
                    break;
            }

            Point2d pos = new Point2d(g.Width, g.Count * GridSize);
            // originDiff is this shape's translation into the pair grid. Subtracting it from g's
            // translation gives g's offset relative to this shape.
            Vector2d originDiff = new Vector2d(pair.BasePoint + pos - BasePoint);
            Vector2d best = new Vector2d();
            {
                for (int i = 0; i < pair.Count - g.Count; i++) {
                    double dx;
                    // Steps one cell after a skipped or accepted position and by Overlap's dx
                    // after a clash; a dx of double.MaxValue ends the row.
                    for (double left = 0; left < pair.Width - g.Width; left += (dx == 0) ? GridSize : dx) {
                        pos = new Point2d(left, i * GridSize);
                        Vector2d offs = new Vector2d(pair.BasePoint + pos - g.BasePoint) - originDiff;
                        if (pc.Skip(offs.x, offs.y)) {
                            dx = GridSize;
                            continue;
                        }
                        if (pair.Overlap(g, left, i, out dx)) {
                            continue;
                        }
                        // The last clash-free position that IsBetter accepts is returned, or a
                        // zero vector if it accepts none.
                        if (pc.IsBetter(offs.x, offs.y, pos)) {
                            best = offs;
                        }
                        dx = GridSize;
                    }
                }
            }
            
            return best;

        }


        /// <summary>
        /// Static form of Pair using the MinWaste comparer on two regions. The cell size is their
        /// average height divided by grid: heights 300 and 100 with grid 150 give d = 200 / 150 ≈
        /// 1.33. The first region and its arc convex hull are both stamped exactly. g2 is stamped
        /// exactly at the best position, so the returned offset includes any shift that the stamp
        /// applies.
        /// </summary>
        static public Vector2d Cluster(Region2d rr1, Region2d rr2, double grid = 150) {
            Region2d r1 = new Region2d(rr1);
            Region2d r2 = new Region2d(rr2);
            Extents2d e1 = r1.Extents;
            Extents2d e2 = r2.Extents;
            Point2d c1 = r1.Centroid;
            Point2d c2 = r2.Centroid;
            double a1 = r1.Area;
            double a2 = r2.Area;

            
            double d = (e1.Height + e2.Height) * 0.5 / grid;
            SpanGrid2 g1 = SpanGrid2.Create(r1, d);
            SpanGrid2 g2 = SpanGrid2.Create(r2, d);
            Poly2d p1 = Cam2d2.ConvexHullArcs.Hull(new List<Poly2d>() { r1[0] });

            SpanGrid2 pair = new SpanGrid2(g2.Count + g2.Count + g1.Count + 1, g2.Width + g2.Width + g1.Width + 1, d);
            SpanGrid2 chull = new SpanGrid2(g2.Count + g2.Count + g1.Count + 1, g2.Width + g2.Width + g1.Width + 1, d);
            pair.Stamp(g1, new Point2d(g2.Width, g2.Height), true);
            chull.Stamp(SpanGrid2.Create(p1, d), new Point2d(g2.Width, g2.Height), true);
            DALVEREX.Nest.PairCompare pc = new DALVEREX.Nest.PairCompareMinWaste(e1, e2, c1, c2, a1, a2, pair, g2, chull);

            Point2d pos = new Point2d(g2.Width, g2.Count * d);
            Vector2d originDiff = new Vector2d(pair.BasePoint + pos - g1.BasePoint);
            // Stays at (0, 0) if no position is accepted.
            Point2d bestpos = new Point2d();
            for(int i = 0; i < pair.Count - g2.Count; i++) {
                double dx;
                for(double left = 0; left < pair.Width - g2.Width; left += (dx == 0) ? d : dx) {
                    pos = new Point2d(left, i * d);
                    Vector2d offs = new Vector2d(pair.BasePoint + pos - g2.BasePoint) - originDiff;
                    if (pc.Skip(offs.x, offs.y)) {
                        dx = d;
                        continue;
                    }
                    if (pair.Overlap(g2, left, i, out dx)) {
                        continue;
                    }
                    if (pc.IsBetter(offs.x, offs.y, pos)) {
                        bestpos = pos;
                    }
                    dx = d;
                }
            }
            return (pair.Stamp(g2, bestpos, true) - originDiff);
        }

        /// <summary>
        /// Same search as Cluster, but with the MinBox comparer and no hull grid.
        /// </summary>
        static public Vector2d ClusterMinBox(Region2d rr1, Region2d rr2, double grid = 150) {
            Region2d r1 = new Region2d(rr1);
            Region2d r2 = new Region2d(rr2);
            Extents2d e1 = r1.Extents;
            Extents2d e2 = r2.Extents;
            Point2d c1 = r1.Centroid;
            Point2d c2 = r2.Centroid;
            double a1 = r1.Area;
            double a2 = r2.Area;


            double d = (e1.Height + e2.Height) * 0.5 / grid;
            SpanGrid2 g1 = SpanGrid2.Create(r1, d);
            SpanGrid2 g2 = SpanGrid2.Create(r2, d);
            SpanGrid2 pair = new SpanGrid2(g2.Count + g2.Count + g1.Count + 1, g2.Width + g2.Width + g1.Width + 1, d);
            pair.Stamp(g1, new Point2d(g2.Width, g2.Height), true);
            DALVEREX.Nest.PairCompare pc = new DALVEREX.Nest.PairCompareMinBox(e1, e2, c1, c2, a1, a2);

            Point2d pos = new Point2d(g2.Width, g2.Count * d);
            Vector2d originDiff = new Vector2d(pair.BasePoint + pos - g1.BasePoint);
            Point2d bestpos = new Point2d();
            for (int i = 0; i < pair.Count - g2.Count; i++) {
                double dx;
                for (double left = 0; left < pair.Width - g2.Width; left += (dx == 0) ? d : dx) {
                    pos = new Point2d(left, i * d);
                    Vector2d offs = new Vector2d(pair.BasePoint + pos - g2.BasePoint) - originDiff;
                    if (pc.Skip(offs.x, offs.y)) {
                        dx = d;
                        continue;
                    }
                    if (pair.Overlap(g2, left, i, out dx)) {
                        continue;
                    }
                    if (pc.IsBetter(offs.x, offs.y, pos)) {
                        bestpos = pos;
                    }
                    dx = d;
                }
            }
            return (pair.Stamp(g2, bestpos, true) - originDiff);
        }

        /// <summary>
        /// Returns a fill score for r2 placed beside r1. Both outer loops are flattened to 1/500 of
        /// their larger side. ConcaveParts pieces of p1 that meet p2 are collected, where meeting
        /// means crossing it, containing its first vertex, or lying within 0.0001 of it. With no
        /// such piece, the score is the two areas over their joint hull's area; otherwise the
        /// fraction of the pieces' raster area that p2 covers is added. Example: areas 40 and 30
        /// under a hull of 100 give 0.7, plus 0.5 if p2 covers half the pieces.
        /// </summary>
        internal static double CalcPairUtil(Region2d r1, Region2d r2, double grid = 300) {
            Extents2d e1 = r1.Extents;
            Extents2d e2 = r2.Extents;
            Poly2d p1 = r1[0].Flatten(Math.Max(e1.Height, e1.Width) / 500.0, FlattenMode.Standard);
            Poly2d p2 = r2[0].Flatten(Math.Max(e2.Height, e2.Width) / 500.0, FlattenMode.Standard);
            Poly2d hull = ConvexHull2d.GrahamScan(new Region2d(p1, p2));
            Poly2d p = ConvexHull2d.GrahamScan(p1);
            Extents2d ep2 = p2.Extents;
            Extents2d eh = hull.Extents;

            List<Poly2d> polys = ConvexHull2d.ConcaveParts(p, p1);
            Region2d r = new Region2d();
            double magicnumber = 0;
            foreach(var poly in polys) {
                bool overlapped = false;
                if (poly.Extents.Overlaps(ep2)) {
                    if (Intersect2d.PolyPoly(poly, p2).Count > 0) {
                        overlapped = true;
                    } else if (poly.Contains(p2[0])) {
                        overlapped = true;
                    } else if(poly.Distance(p2[0]) < 0.0001) {
                        overlapped = true; // coincident shared point
                    }
                }
                if (overlapped) {
                    poly.Direction = Direction.CCW;
                    r.Add(poly);
                    magicnumber += poly.Area;
                }
            }
            if (r.Count <= 0) {
                return (p1.Area + p2.Area) / hull.Area;
            } else {
                SpanGrid2 g1 = SpanGrid2.Create(r, eh.Height / grid, false);
                SpanGrid2 g2 = SpanGrid2.Create(p2, eh.Height / grid);
                // Both grids use the same cell size, so the offset between their base points puts
                // p2's raster at its true position relative to the pieces.
                Point2d pos = new Point2d(g2.BasePoint.x - g1.BasePoint.x, g2.BasePoint.y - g1.BasePoint.y);
                double s0 = g1.GridArea;
                double magicnumber2 = g1.OverlapArea(g2, pos) / s0;
                double magicnumber3 = (p1.Area + p2.Area) / hull.Area;
                return magicnumber2 + magicnumber3;
            }
        }
    }
}
