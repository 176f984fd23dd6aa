using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest2 {
    /// <summary>
    /// Interval grid of the beam nest: like SpanGrid2, each row holds sorted occupied x spans
    /// relative to BasePoint, but positions are given as (x, row index).
    /// </summary>
    public class SpanGrid3 {
        public Region2d Region = new Region2d();
        List<List<double>> rows = new List<List<double>>();
        public Point2d BasePoint = new Point2d(0, 0);
        public double GridSize = 1.0;
        public double Width;
        int BottomRow;

        public SpanGrid3() {
        }

        public SpanGrid3(SpanGrid3 g) {
            Region = new Region2d(g.Region);
            BasePoint = new Point2d(g.BasePoint);
            GridSize = g.GridSize;
            Width = g.Width;
            BottomRow = g.BottomRow;
            foreach (List<double> r in g.rows) rows.Add(new List<double>(r));
        }

        public int Count { get { return rows.Count; } }

        public int Row(double y) {
            return (int)Math.Ceiling(y / GridSize);
        }

        /// <summary>
        /// Free width of each row.
        /// </summary>
        public List<double> free {
            get {
                List<double> f = new List<double>();
                foreach (List<double> r in rows) {
                    double w = Width;
                    for (int j = 0; j < r.Count; j += 2) w -= r[j + 1] - r[j];
                    f.Add(w);
                }
                return f;
            }
        }

        /// <summary>
        /// A sheet: a frame one cell wider than bb around bb, so parts cannot cross the edge.
        /// </summary>
        static public SpanGrid3 Create(Extents2d bb, double gridsize) {
            Extents2d box = new Extents2d(bb);
            box.Offset(gridsize);
            Region2d r = new Region2d();
            r.Add(box.ToPoly());
            Poly2d p = bb.ToPoly();
            p.Reverse();
            r.Add(p);
            return Create(r, gridsize);
        }

        static public SpanGrid3 Create(Poly2d pl, double gridsize) {
            return Create(new Region2d(pl), gridsize);
        }

        static public SpanGrid3 Create(Region2d reg, double gridsize) {
            SpanGrid3 g = new SpanGrid3();
            CreateGrid3 c = new CreateGrid3();
            reg = c.SplitArcs(reg);
            g.Region.Add(reg);
            c.CreateSpanGrid(reg, gridsize, false);
            g.GridSize = gridsize;
            g.Width = c.width;
            g.BasePoint = new Point2d(c.left, c.bottom * gridsize);
            g.BottomRow = c.bottom;
            for (int i = 0; i < c.height; i++) {
                g.rows.Add(new List<double>());
                g.AddScan(c, i, i, 0);
            }
            return g;
        }

        void AddScan(CreateGrid3 c, int j, int row, double off) {
            if (c.scanleft[j].Count != c.scanright[j].Count) {
                Insert(row, c.scanleft[j][0] + off, c.scanright[j][c.scanright[j].Count - 1] + off);
            } else {
                for (int i = 0; i < c.scanleft[j].Count; i++) {
                    Insert(row, c.scanleft[j][i] + off, c.scanright[j][i] + off);
                }
            }
        }

        /// <summary>
        /// Rasterises r into this grid; rows outside the grid are dropped.
        /// </summary>
        public void Insert(Region2d r) {
            Region.Add(r);
            CreateGrid3 c = new CreateGrid3();
            c.CreateSpanGrid(r, GridSize, false);
            int btm = c.bottom - BottomRow;
            double off = c.left - BasePoint.x;
            for (int j = 0; j < c.height; j++) {
                if (j + btm >= 0 && j + btm < Count) AddScan(c, j, j + btm, off);
            }
        }

        /// <summary>
        /// Adds the span x1..x2 to a row, merging it with the spans it touches.
        /// </summary>
        void Insert(int row, double x1, double x2) {
            if (row < 0 || row >= Count) return;
            List<double> r = rows[row];
            List<double> n = new List<double>();
            int i = 0;
            while (i < r.Count && r[i + 1] < x1) { n.Add(r[i]); n.Add(r[i + 1]); i += 2; }
            while (i < r.Count && r[i] <= x2) { x1 = Math.Min(x1, r[i]); x2 = Math.Max(x2, r[i + 1]); i += 2; }
            n.Add(x1); n.Add(x2);
            for (; i < r.Count; i++) n.Add(r[i]);
            rows[row] = n;
        }

        /// <summary>
        /// Copies g's spans in with g's row 0 at row and its x 0 at x.
        /// </summary>
        public void Stamp(SpanGrid3 g, int row, double x) {
            for (int i = 0; i < g.Count; i++) {
                for (int j = 0; j < g.rows[i].Count; j += 2) {
                    Insert(row + i, g.rows[i][j] + x, g.rows[i][j + 1] + x);
                }
            }
        }

        public double GridArea() {
            double a = 0;
            foreach (List<double> r in rows)
                for (int j = 0; j < r.Count; j += 2) a += r[j + 1] - r[j];
            return a * GridSize;
        }

        /// <summary>
        /// Area where g, placed at (pos.x, row pos.y), overlaps this grid's spans.
        /// </summary>
        public double OverlapArea(SpanGrid3 g, Point2d pos) {
            int at = (int)pos.y;
            double r = 0;
            for (int i = 0; i < g.Count; i++) {
                int ai = at + i;
                if (ai < 0 || ai >= Count) continue;
                for (int j = 0; j < g.rows[i].Count; j += 2) {
                    double g0 = g.rows[i][j] + pos.x, g1 = g.rows[i][j + 1] + pos.x;
                    for (int k = 0; k < rows[ai].Count; k += 2) {
                        double a0 = rows[ai][k], a1 = rows[ai][k + 1];
                        if (a0 >= g1) break;
                        if (a1 <= g0) continue;
                        r += Math.Min(g1, a1) - Math.Max(g0, a0);
                    }
                }
            }
            return r * GridSize;
        }

        /// <summary>
        /// The world translation that moves g's region to (x, row) on this grid.
        /// </summary>
        public Vector2d GetTranslation(double x, double row, SpanGrid3 g) {
            return new Vector2d(BasePoint.x + x - g.BasePoint.x, BasePoint.y + row * GridSize - g.BasePoint.y);
        }

        bool Fits(SpanGrid3 g, int row, double x) {
            if (row < 0 || row + g.Count > Count || x < 0 || x + g.Width > Width + 1e-9) return false;
            return OverlapArea(g, new Point2d(x, row)) <= 0;
        }

        // Candidate x positions in a row: against the left wall, and g's spans touching the ends
        // of this grid's spans on either side.
        List<double> Candidates(SpanGrid3 g, int row) {
            List<double> xs = new List<double> { 0, Width - g.Width };
            for (int i = 0; i < g.Count; i++) {
                List<double> sr = rows[row + i];
                for (int j = 0; j < g.rows[i].Count; j += 2)
                    for (int k = 0; k < sr.Count; k += 2) {
                        xs.Add(sr[k + 1] - g.rows[i][j]);
                        xs.Add(sr[k] - g.rows[i][j + 1]);
                    }
            }
            return xs;
        }

        bool Fill(SpanGrid3 g, out Point2d pos, int lasty, bool left) {
            pos = null;
            for (int row = Math.Max(0, lasty); row + g.Count <= Count; row++) {
                bool found = false;
                double best = 0;
                foreach (double x in Candidates(g, row)) {
                    if ((!found || (left ? x < best : x > best)) && Fits(g, row, x)) {
                        best = x;
                        found = true;
                    }
                }
                if (found) {
                    pos = new Point2d(best, row);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bottom-left fill from row lasty up: the lowest row where g fits, leftmost there.
        /// </summary>
        public bool BLF(SpanGrid3 g, out Point2d pos, int lasty) {
            return Fill(g, out pos, lasty, true);
        }

        /// <summary>
        /// Bottom-right fill: the lowest row from lasty up, rightmost there.
        /// </summary>
        public bool BRF(SpanGrid3 g, out Point2d pos, int lasty) {
            return Fill(g, out pos, lasty, false);
        }

        /// <summary>
        /// The bottom-left and bottom-right positions found from row lasty.
        /// </summary>
        public List<Point2d> BF(SpanGrid3 g, int lasty) {
            List<Point2d> ret = new List<Point2d>();
            Point2d p;
            if (BLF(g, out p, lasty)) ret.Add(p);
            if (BRF(g, out p, lasty) && (ret.Count == 0 || p.x != ret[0].x || p.y != ret[0].y)) ret.Add(p);
            return ret;
        }

        /// <summary>
        /// Translation of rr2 that sets it beside rr1 without overlap. For each row offset rr2 is
        /// pushed right until clear of rr1. X and Row keep the rows aligned; MinBox takes the
        /// smallest common box, MinLength the shortest one, MaxOverlap and BestOverlap the
        /// largest overlap of the two boxes (ties: the smaller common box).
        /// </summary>
        static public Vector2d Pair(Region2d rr1, Region2d rr2, PairType3 type, double gridsize) {
            SpanGrid3 g1 = Create(rr1, gridsize), g2 = Create(rr2, gridsize);
            Extents2d b1 = rr1.Extents, b2 = rr2.Extents;
            Vector2d best = null;
            double bestv = 0, besta = 0;
            int lo = -(g2.Count - 1), hi = g1.Count - 1;
            if (type == PairType3.X || type == PairType3.Row) lo = hi = g2.BottomRow - g1.BottomRow;
            for (int d = lo; d <= hi; d++) {
                // smallest x of g2 (relative to g1's base) so each of its spans ends up right of g1's
                double x = double.MinValue;
                for (int i = 0; i < g2.Count; i++) {
                    int r1 = i + d;
                    if (r1 < 0 || r1 >= g1.Count || g1.rows[r1].Count == 0 || g2.rows[i].Count == 0) continue;
                    x = Math.Max(x, g1.rows[r1][g1.rows[r1].Count - 1] - g2.rows[i][0]);
                }
                if (x == double.MinValue) continue;
                Vector2d v = new Vector2d(g1.BasePoint.x + x - g2.BasePoint.x, g1.BasePoint.y + d * gridsize - g2.BasePoint.y);
                Extents2d m = new Extents2d(b2);
                m.Translate(v);
                Extents2d u = new Extents2d(b1);
                u.Append(m);
                double val;
                switch (type) {
                    case PairType3.MinBox: val = -u.Area; break;
                    case PairType3.MinLength: val = -u.Width; break;
                    case PairType3.MaxOverlap:
                    case PairType3.BestOverlap:
                        val = Math.Max(0, Math.Min(b1.Right, m.Right) - Math.Max(b1.Left, m.Left)) * Math.Max(0, Math.Min(b1.Top, m.Top) - Math.Max(b1.Bottom, m.Bottom));
                        break;
                    default: val = 0; break;
                }
                if (best == null || val > bestv || (val == bestv && u.Area < besta)) {
                    best = v;
                    bestv = val;
                    besta = u.Area;
                }
            }
            return best ?? new Vector2d(b1.Right - b2.Left, 0);
        }

        /// <summary>
        /// The x step at which copies of r stand side by side, on a grid of a hundredth of its
        /// height.
        /// </summary>
        static public double XSeparation(Region2d r) {
            return Pair(r, r, PairType3.X, r.Extents.Height / 100).x;
        }

        static public Vector2d XSeparation(Region2d r0, Region2d r1, double gridsize) {
            return Pair(r0, r1, PairType3.X, gridsize);
        }
    }
}
