/*
 * Bins line segments into a fixed 2D grid by walking the cells each segment crosses. Traverse
 * clips the segment to the grid box with the Liang–Barsky test and finds the first and last cells.
 * It then steps one cell at a time toward whichever border the segment reaches first. Add uses
 * that walk to store the same Line2d in every visited cell.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>Straight segments in an nx by ny cell grid over an area, with a walk of the cells a segment passes.</summary>
    public class SegmentGrid
    {
        private Extents2d ext;
        private int nx, ny;
        private double sx, sy;
        private List<Line2d>[,] cells;

        public SegmentGrid(Extents2d extents, int nx, int ny)
        {
            ext = new Extents2d(extents);
            this.nx = Math.Max(1, nx);
            this.ny = Math.Max(1, ny);
            sx = ext.Width / this.nx;
            sy = ext.Height / this.ny;
            cells = new List<Line2d>[this.nx, this.ny];
        }

        public Extents2d GetBox(int x, int y)
        {
            double x0 = ext.Left + x * sx, y0 = ext.Bottom + y * sy;
            return new Extents2d(x0, y0, x0 + sx, y0 + sy);
        }

        /// <summary>Lists the segment in each cell it passes through.</summary>
        public void Add(Line2d l)
        {
            Traverse(l, (x, y) =>
            {
                if (cells[x, y] == null)
                    cells[x, y] = new List<Line2d>();
                cells[x, y].Add(l);
            });
        }

        /// <summary>Calls visit for each grid cell the segment passes through, from its start (a grid walk).</summary>
        public void Traverse(Line2d l, Action<int, int> visit)
        {
            double x0 = l.Start.x, y0 = l.Start.y, dx = l.End.x - x0, dy = l.End.y - y0;
            // Clip the segment to the grid box (parameters 0..1 along it).
            double t0 = 0, t1 = 1;
            // Each Clip call handles one edge: p is the outward rate and q the inside distance at
            // t 0. Example: grid 0..10 and a segment from x -5 to 15 give t0 0.25 from the left
            // edge and t1 0.75 from the right.
            if (!Clip(-dx, x0 - ext.Left, ref t0, ref t1) || !Clip(dx, ext.Right - x0, ref t0, ref t1)
                || !Clip(-dy, y0 - ext.Bottom, ref t0, ref t1) || !Clip(dy, ext.Top - y0, ref t0, ref t1))
                return;
            int cx = Cell(x0 + dx * t0, ext.Left, sx, nx), cy = Cell(y0 + dy * t0, ext.Bottom, sy, ny);
            int ex = Cell(x0 + dx * t1, ext.Left, sx, nx), ey = Cell(y0 + dy * t1, ext.Bottom, sy, ny);
            int stx = Math.Sign(dx), sty = Math.Sign(dy);
            // tmx and tmy are the parameters where the segment meets the next vertical and
            // horizontal cell border; tdx and tdy are the spacing between borders.
            double tmx = stx == 0 || sx <= 0 ? double.MaxValue : ((ext.Left + (cx + (stx > 0 ? 1 : 0)) * sx) - x0) / dx;
            double tmy = sty == 0 || sy <= 0 ? double.MaxValue : ((ext.Bottom + (cy + (sty > 0 ? 1 : 0)) * sy) - y0) / dy;
            double tdx = stx == 0 ? double.MaxValue : sx / Math.Abs(dx), tdy = sty == 0 ? double.MaxValue : sy / Math.Abs(dy);
            // Caps the walk at nx + ny + 3 visits, so it ends even if rounding keeps it from
            // landing exactly on the end cell.
            for (int guard = 0; guard <= nx + ny + 2; guard++)
            {
                visit(cx, cy);
                if (cx == ex && cy == ey)
                    return;
                // On a tie the walk steps in y.
                if (tmx < tmy) { cx += stx; tmx += tdx; }
                else { cy += sty; tmy += tdy; }
                if (cx < 0 || cy < 0 || cx >= nx || cy >= ny)
                    return;
            }
        }

        private static bool Clip(double p, double q, ref double t0, ref double t1)
        {
            // p 0 means the segment runs parallel to this edge, and it survives only on the inner
            // side.
            if (p == 0)
                return q >= 0;
            double r = q / p;
            // With p < 0 the segment enters across the edge and can only raise t0; with p > 0 it
            // leaves and can only lower t1. An empty range rejects the segment.
            if (p < 0) { if (r > t1) return false; if (r > t0) t0 = r; }
            else { if (r < t0) return false; if (r < t1) t1 = r; }
            return true;
        }

        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            return Math.Max(0, Math.Min(cnt - 1, (int)Math.Floor((v - min) / size)));
        }
    }
}
