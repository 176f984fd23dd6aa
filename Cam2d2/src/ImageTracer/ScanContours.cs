using DALVEREX.Genamo;
using System.Collections.Generic;

namespace ImageTracer
{
    /// <summary>
    /// The outlines of the set pixels of a grid, along the pixel edges: pixel (x, y) is the square
    /// (x, y)-(x+1, y+1). Each outline is closed, with the set pixels on its left, so outer
    /// outlines run counter-clockwise and holes clockwise; its nodes are the corners only.
    /// </summary>
    public static class ScanContours
    {
        public static List<Poly2d> Scan(BitGrid grid)
        {
            // Every pixel side that borders an unset pixel, directed with the pixel on its left,
            // keyed by its start corner.
            var edges = new Dictionary<long, List<long>>();
            for (int x = 0; x < grid.Width; x++)
            {
                for (int y = 0; y < grid.Height; y++)
                {
                    if (!grid[x, y])
                        continue;
                    if (!grid[x, y - 1]) AddEdge(edges, x, y, x + 1, y);
                    if (!grid[x + 1, y]) AddEdge(edges, x + 1, y, x + 1, y + 1);
                    if (!grid[x, y + 1]) AddEdge(edges, x + 1, y + 1, x, y + 1);
                    if (!grid[x - 1, y]) AddEdge(edges, x, y + 1, x, y);
                }
            }

            var result = new List<Poly2d>();
            var starts = new List<long>(edges.Keys);
            starts.Sort();
            foreach (long start in starts)
            {
                while (edges.ContainsKey(start))
                {
                    var corners = new List<long>();
                    long at = start, prev = -1;
                    do
                    {
                        corners.Add(at);
                        long next = TakeEdge(edges, prev, at);
                        prev = at;
                        at = next;
                    } while (at != start);
                    result.Add(ToPoly(corners));
                }
            }
            return result;
        }

        private static long Key(int x, int y)
        {
            return ((long)x << 32) | (uint)y;
        }

        private static void AddEdge(Dictionary<long, List<long>> edges, int x1, int y1, int x2, int y2)
        {
            List<long> outs;
            long k = Key(x1, y1);
            if (!edges.TryGetValue(k, out outs))
                edges[k] = outs = new List<long>();
            outs.Add(Key(x2, y2));
        }

        /// <summary>
        /// Where two pixels touch only at a corner, two edges leave it: the one turning left is
        /// taken, so pixels touching diagonally get separate outlines.
        /// </summary>
        private static long TakeEdge(Dictionary<long, List<long>> edges, long prev, long at)
        {
            List<long> outs = edges[at];
            int pick = 0;
            if (outs.Count > 1 && prev >= 0)
            {
                int dx = X(at) - X(prev), dy = Y(at) - Y(prev);
                for (int i = 0; i < outs.Count; i++)
                {
                    int ex = X(outs[i]) - X(at), ey = Y(outs[i]) - Y(at);
                    if (dx * ey - dy * ex > 0)
                        pick = i;
                }
            }
            long next = outs[pick];
            outs.RemoveAt(pick);
            if (outs.Count == 0)
                edges.Remove(at);
            return next;
        }

        private static int X(long k) { return (int)(k >> 32); }

        private static int Y(long k) { return (int)(uint)k; }

        private static Poly2d ToPoly(List<long> corners)
        {
            Poly2d poly = new Poly2d();
            int n = corners.Count;
            for (int i = 0; i < n; i++)
            {
                long a = corners[(i + n - 1) % n], b = corners[i], c = corners[(i + 1) % n];
                // Corners on a straight run are dropped.
                if ((X(b) - X(a)) * (Y(c) - Y(b)) - (Y(b) - Y(a)) * (X(c) - X(b)) != 0)
                    poly.Add(X(b), Y(b));
            }
            poly.Closed = true;
            return poly;
        }
    }
}
