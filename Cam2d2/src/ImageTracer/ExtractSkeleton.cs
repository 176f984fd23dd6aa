/*
 * Converts a one-pixel-wide skeleton bitmap into polylines. Compute scans every pixel column by
 * column, and each set pixel found starts FollowFrom, which clears pixels as FollowTail walks
 * along each branch, so later scan steps skip traced pixels. A crosses array shared by every trace
 * records junction pixels: they are restored in the grid so several branches can end on them. Each
 * traced branch is simplified with DouglasPeucker, and a branch whose ends meet becomes a closed
 * polygon.
 */
using DALVEREX.Genamo;
using System;

namespace ImageTracer
{
    public static class ExtractSkeleton
    {
        public static Region2d Compute(BitGrid grid)
        {
            int x, y;
            Point2d prev = new Point2d(10, 13);
            Point2d next = new Point2d(10, 13);
            bool[,] crosses = new bool[grid.Width, grid.Height];
            Region2d result = new Region2d();
            for (x = 0; x < grid.Width; x++)
            {
                for (y = 0; y < grid.Height; y++)
                {
                    if (grid[x, y])
                    {
                        result.Polys.AddRange(FollowFrom(grid, x, y, crosses));
                    }
                }
            }
            return result;
        }

        private static System.Collections.Generic.List<Poly2d> FollowFrom(BitGrid g, int x, int y, bool[,] crosses)
        {
            System.Collections.Generic.List<Poly2d> result = new System.Collections.Generic.List<Poly2d>();
            var neig = GetNeighbours(g, x, y);
            g[x, y] = false;
            // A start pixel with more than one neighbour is recorded as a junction, so traces that
            // come back to it stop there.
            if (neig.Count > 1)
            {
                crosses[x, y] = true;
            }

            foreach (System.Drawing.Point n in neig)
            {
                Poly2d res = new Poly2d();
                res.Add(x, y);
                FollowTail(g, res, n, crosses);
                result.Add(res);
            }

            // Exactly two branches are the two directions of one stroke. The first is reversed and
            // the second appended, so the start pixel ends up in the middle.
            if (result.Count == 2)
            {
                result[0].Reverse();
                result[0].Add(result[1], false);
                result.RemoveAt(1);
            }

            for (int i = 0; i < result.Count; i++)
            {
                // 0.9 pixel tolerance. Ends closer than 0.001 mean the trace came back to its own
                // start, so the duplicate end is popped and the polygon closed.
                Poly2d p = DouglasPeucker.Compute(result[i], 0.9);
                if (p.End.Distance(p.Start) < 0.001)
                {
                    p.Pop();
                    p.Closed = true;
                }
                result[i] = p;
            }
            return result;
        }

        /// <summary>
        /// Walks pixel by pixel while exactly one unvisited neighbour remains. Each pixel is
        /// cleared once it is added, so the walk never steps back.
        /// </summary>
        private static void FollowTail(BitGrid grid, Poly2d res, System.Drawing.Point pos, bool[,] crosses)
        {
            while (true)
            {
                res.Add(pos.X, pos.Y);
                grid[pos.X, pos.Y] = false;
                if (crosses[pos.X, pos.Y])
                {
                    // A junction pixel is ended on but set again, so other branches can still
                    // reach it.
                    grid[pos.X, pos.Y] = true;
                    return;
                }
                System.Collections.Generic.List<System.Drawing.Point> neig = GetNeighbours(grid, pos.X, pos.Y);
                if (neig.Count != 1)
                {
                    if (neig.Count == 0)
                        return;
                    // A branch point met for the first time is kept set and recorded in crosses.
                    grid[pos.X, pos.Y] = true;
                    crosses[pos.X, pos.Y] = true;
                    return;
                }
                pos = neig[0];
            }
        }

        /// <summary>
        /// Returns the four direct neighbours first. A diagonal is added only when neither direct
        /// neighbour that touches it is set, so with pixels at (x+1,y) and (x+1,y+1) only (x+1,y)
        /// is returned and a staircase line counts as a single path.
        /// </summary>
        public static System.Collections.Generic.List<System.Drawing.Point> GetNeighbours(BitGrid grid, int x, int y)
        {
            bool N = true, S = true, E = true, W = true;
            System.Collections.Generic.List<System.Drawing.Point> lst = new System.Collections.Generic.List<System.Drawing.Point>();
            if (grid[x + 1, y])
            {
                lst.Add(new System.Drawing.Point(x + 1, y));
                S = false; W = false;
            }
            if (grid[x - 1, y])
            {
                lst.Add(new System.Drawing.Point(x - 1, y));
                N = false; E = false;
            }
            if (grid[x, y + 1])
            {
                lst.Add(new System.Drawing.Point(x, y + 1));
                E = false;
                W = false;
            }
            if (grid[x, y - 1])
            {
                lst.Add(new System.Drawing.Point(x, y - 1));
                N = false;
                S = false;
            }
            if (N && grid[x - 1, y - 1])
            {
                lst.Add(new System.Drawing.Point(x - 1, y - 1));
            }
            if (E && grid[x - 1, y + 1])
            {
                lst.Add(new System.Drawing.Point(x - 1, y + 1));
            }
            if (S && grid[x + 1, y - 1])
            {
                lst.Add(new System.Drawing.Point(x + 1, y - 1));
            }
            if (W && grid[x + 1, y + 1])
            {
                lst.Add(new System.Drawing.Point(x + 1, y + 1));
            }
            return lst;
        }
    }
}
