using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>The free cells of a SpanGrid, to be filled with free rectangles (sheet remnants).</summary>
    public class BinGrid
    {
        private bool[,] free;
        private int w, h;
        private SpanGrid grid;

        public BinGrid(SpanGrid sg)
        {
            grid = sg;
            w = sg.Width;
            h = sg.Height;
            free = new bool[h, w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                    free[y, x] = true;
                for (int i = 0; i < sg.Count(y); i++)
                {
                    SpanGrid.Interval iv = sg.GetInterval(y, i);
                    for (int x = Math.Max(0, iv.x1); x <= Math.Min(w - 1, iv.x2); x++)
                        free[y, x] = false;
                }
            }
        }

        /// <summary>
        /// Fills the free cells with rectangles, largest area first: first those with both sides at
        /// least large, then at least medium, then at least small (world units); each rectangle
        /// taken is no longer free.
        /// </summary>
        public List<Extents2d> NestRectangles(double small, double medium, double large)
        {
            List<Extents2d> res = new List<Extents2d>();
            double gs = grid.Gridsize;
            foreach (double limit in new[] { large, medium, small })
            {
                int min = Math.Max(1, (int)Math.Ceiling(limit / gs - 1e-9));
                while (true)
                {
                    int bx, by, bw, bh;
                    if (!Largest(min, out bx, out by, out bw, out bh))
                        break;
                    for (int y = by; y < by + bh; y++)
                        for (int x = bx; x < bx + bw; x++)
                            free[y, x] = false;
                    double x0, y0;
                    grid.GridToWorld(bx, by, out x0, out y0);
                    res.Add(new Extents2d(x0, y0, x0 + bw * gs, y0 + bh * gs));
                }
            }
            return res;
        }

        /// <summary>The free rectangle of largest area with both sides at least min cells (histogram scan, row by row).</summary>
        private bool Largest(int min, out int bx, out int by, out int bw, out int bh)
        {
            bx = by = bw = bh = 0;
            long best = 0;
            int[] height = new int[w + 1];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                    height[x] = free[y, x] ? height[x] + 1 : 0;
                height[w] = 0;
                Stack<int> st = new Stack<int>();
                for (int x = 0; x <= w; x++)
                {
                    while (st.Count > 0 && height[st.Peek()] >= height[x])
                    {
                        int hh = height[st.Pop()];
                        int left = st.Count == 0 ? 0 : st.Peek() + 1;
                        int ww = x - left;
                        if (hh >= min && ww >= min && (long)hh * ww > best)
                        {
                            best = (long)hh * ww;
                            bx = left; bw = ww; bh = hh; by = y - hh + 1;
                        }
                    }
                    st.Push(x);
                }
            }
            return best > 0;
        }
    }
}
