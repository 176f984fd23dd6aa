using System;
using System.Collections.Generic;
using System.Drawing;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A raster of square cells (Gridsize wide) kept as runs: row y holds intervals of occupied
    /// cells x1..x2 (inclusive), counted from Pos, the grid's first cell in whole cells from the
    /// world origin. Used to nest parts: a part's grid is laid on a sheet's grid at a cell offset.
    /// </summary>
    public class SpanGrid
    {
        /// <summary>A run of occupied cells, x1 to x2 inclusive.</summary>
        public class Interval
        {
            public int x1, x2;

            public Interval(int x1, int x2)
            {
                this.x1 = x1;
                this.x2 = x2;
            }
        }

        private List<Interval>[] rows;
        private int width;
        private double gridsize;

        public Point Pos;

        /// <summary>The centroid cell, relative to Pos (see Centroid).</summary>
        public Point cg;

        /// <summary>An empty w by h grid at pos.</summary>
        public SpanGrid(int w, int h, Point pos, double gridsize)
        {
            width = Math.Max(0, w);
            this.gridsize = gridsize;
            Pos = pos;
            rows = new List<Interval>[Math.Max(0, h)];
            for (int i = 0; i < rows.Length; i++)
                rows[i] = new List<Interval>();
        }

        public SpanGrid(SpanGrid g)
            : this(g.width, g.Height, g.Pos, g.gridsize)
        {
            for (int y = 0; y < rows.Length; y++)
                foreach (Interval iv in g.rows[y])
                    rows[y].Add(new Interval(iv.x1, iv.x2));
            cg = g.cg;
        }

        /// <summary>
        /// The cells the polygons cover: every cell an outline passes through, and the cells whose
        /// centres lie inside (even-odd over all outlines, so a loop inside another is a hole).
        /// </summary>
        public SpanGrid(List<Poly2d> polys, double gridsize)
        {
            this.gridsize = gridsize;
            List<Point2d[]> edges = new List<Point2d[]>();
            Extents2d ext = new Extents2d();
            foreach (Poly2d p in polys)
            {
                if (p.NodeCount == 0)
                    continue;
                Poly2d flat = p.Flatten(gridsize / 4, FlattenMode.Arc);
                List<Point2d> pts = flat.ToPoints();
                if (pts.Count == 0)
                    continue;
                foreach (Point2d pt in pts)
                    ext.Append(pt);
                int n = p.Closed ? pts.Count : pts.Count - 1;
                for (int i = 0; i < n; i++)
                    edges.Add(new[] { pts[i], pts[(i + 1) % pts.Count] });
                if (pts.Count == 1)
                    edges.Add(new[] { pts[0], pts[0] });
            }
            if (!ext.Valid)
            {
                rows = new List<Interval>[0];
                return;
            }
            Pos = new Point((int)Math.Floor(ext.Left / gridsize), (int)Math.Floor(ext.Bottom / gridsize));
            width = (int)Math.Floor(ext.Right / gridsize) - Pos.X + 1;
            int h = (int)Math.Floor(ext.Top / gridsize) - Pos.Y + 1;
            bool[,] cells = new bool[h, width];

            // Outline cells, by walking each edge in steps under a quarter cell.
            foreach (Point2d[] e in edges)
            {
                double len = e[0].Distance(e[1]);
                int steps = Math.Max(1, (int)Math.Ceiling(len / (gridsize / 4)));
                for (int s = 0; s <= steps; s++)
                {
                    double t = (double)s / steps;
                    Mark(cells, e[0].x + (e[1].x - e[0].x) * t, e[0].y + (e[1].y - e[0].y) * t);
                }
            }
            // Inside cells, by a scan line through each row's cell centres.
            for (int y = 0; y < h; y++)
            {
                double sy = (Pos.Y + y + 0.5) * gridsize;
                List<double> xs = new List<double>();
                foreach (Point2d[] e in edges)
                    if ((e[0].y > sy) != (e[1].y > sy))
                        xs.Add(e[0].x + (sy - e[0].y) / (e[1].y - e[0].y) * (e[1].x - e[0].x));
                xs.Sort();
                for (int i = 0; i + 1 < xs.Count; i += 2)
                    for (int x = 0; x < width; x++)
                    {
                        double sx = (Pos.X + x + 0.5) * gridsize;
                        if (sx >= xs[i] && sx <= xs[i + 1])
                            cells[y, x] = true;
                    }
            }
            rows = new List<Interval>[h];
            for (int y = 0; y < h; y++)
            {
                rows[y] = new List<Interval>();
                for (int x = 0; x < width; x++)
                    if (cells[y, x])
                    {
                        int x1 = x;
                        while (x + 1 < width && cells[y, x + 1])
                            x++;
                        rows[y].Add(new Interval(x1, x));
                    }
            }
            cg = Centroid();
        }

        private void Mark(bool[,] cells, double wx, double wy)
        {
            int x = (int)Math.Floor(wx / gridsize) - Pos.X, y = (int)Math.Floor(wy / gridsize) - Pos.Y;
            if (x >= 0 && y >= 0 && y < cells.GetLength(0) && x < cells.GetLength(1))
                cells[y, x] = true;
        }

        public int Width { get { return width; } }
        public int Height { get { return rows.Length; } }
        public double Gridsize { get { return gridsize; } }
        public int Left { get { return Pos.X; } }
        public int Bottom { get { return Pos.Y; } }

        public int Count(int row)
        {
            return rows[row].Count;
        }

        public Interval GetInterval(int row, int i)
        {
            return rows[row][i];
        }

        /// <summary>World position of the lower left corner of cell (gx, gy).</summary>
        public void GridToWorld(int gx, int gy, out double x, out double y)
        {
            x = (Pos.X + gx) * gridsize;
            y = (Pos.Y + gy) * gridsize;
        }

        /// <summary>Number of occupied cells.</summary>
        public int Area()
        {
            int a = 0;
            foreach (List<Interval> r in rows)
                foreach (Interval iv in r)
                    a += iv.x2 - iv.x1 + 1;
            return a;
        }

        /// <summary>The mean occupied cell, relative to Pos.</summary>
        public Point Centroid()
        {
            double sx = 0, sy = 0;
            int n = 0;
            for (int y = 0; y < rows.Length; y++)
                foreach (Interval iv in rows[y])
                {
                    int c = iv.x2 - iv.x1 + 1;
                    n += c;
                    sx += (iv.x1 + iv.x2) * 0.5 * c;
                    sy += y * c;
                }
            return n == 0 ? new Point(0, 0) : new Point((int)Math.Round(sx / n), (int)Math.Round(sy / n));
        }

        /// <summary>Marks the cells of g laid at cell offset (dx, dy); what falls outside this grid is dropped.</summary>
        public void Insert(SpanGrid g, int dx, int dy)
        {
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                {
                    int a = Math.Max(0, iv.x1 + dx), b = Math.Min(width - 1, iv.x2 + dx);
                    if (a <= b)
                        AddRun(rows[ty], a, b);
                }
            }
        }

        private static void AddRun(List<Interval> row, int a, int b)
        {
            List<Interval> res = new List<Interval>();
            bool placed = false;
            foreach (Interval iv in row)
            {
                if (iv.x2 < a - 1)
                    res.Add(iv);
                else if (iv.x1 > b + 1)
                {
                    if (!placed)
                    {
                        res.Add(new Interval(a, b));
                        placed = true;
                    }
                    res.Add(iv);
                }
                else
                {
                    a = Math.Min(a, iv.x1);
                    b = Math.Max(b, iv.x2);
                }
            }
            if (!placed)
                res.Add(new Interval(a, b));
            row.Clear();
            row.AddRange(res);
        }

        public bool Overlap(SpanGrid g, int dx, int dy)
        {
            int step = 1;
            return Overlap(g, dx, dy, ref step);
        }

        /// <summary>
        /// True when a cell of g laid at (dx, dy) meets an occupied cell here (cells off this grid are
        /// free); step then gets how far g must move right before the runs met can clear.
        /// </summary>
        public bool Overlap(SpanGrid g, int dx, int dy, ref int step)
        {
            bool hit = false;
            int skip = 1;
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                    foreach (Interval mine in rows[ty])
                        if (iv.x1 + dx <= mine.x2 && iv.x2 + dx >= mine.x1)
                        {
                            hit = true;
                            skip = Math.Max(skip, mine.x2 - (iv.x1 + dx) + 1);
                        }
            }
            step = hit ? skip : 1;
            return hit;
        }

        /// <summary>Cells both grids occupy, each at its own Pos.</summary>
        public int OverlapArea(SpanGrid g)
        {
            int dx = g.Pos.X - Pos.X, dy = g.Pos.Y - Pos.Y, area = 0;
            for (int y = 0; y < g.rows.Length; y++)
            {
                int ty = y + dy;
                if (ty < 0 || ty >= rows.Length)
                    continue;
                foreach (Interval iv in g.rows[y])
                    foreach (Interval mine in rows[ty])
                    {
                        int a = Math.Max(iv.x1 + dx, mine.x1), b = Math.Min(iv.x2 + dx, mine.x2);
                        if (a <= b)
                            area += b - a + 1;
                    }
            }
            return area;
        }

        /// <summary>
        /// Finds the first free offset for g inside window (g wholly inside), row by row from the
        /// bottom and left to right in each row, starting at start; pos gets it. minstep is the
        /// least move along a row.
        /// </summary>
        public bool Nest(SpanGrid g, Point start, Rectangle window, ref Point pos, int minstep)
        {
            int x0 = window.Left, x1 = window.Right - g.Width, y1 = window.Bottom - g.Height;
            for (int y = Math.Max(start.Y, window.Top); y <= y1; y++)
            {
                int x = y == start.Y ? Math.Max(start.X, x0) : x0;
                while (x <= x1)
                {
                    int step = 1;
                    if (!Overlap(g, x, y, ref step))
                    {
                        pos = new Point(x, y);
                        return true;
                    }
                    x += Math.Max(step, Math.Max(1, minstep));
                }
            }
            return false;
        }
    }
}
