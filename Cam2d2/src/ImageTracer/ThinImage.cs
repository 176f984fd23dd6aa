using DALVEREX.Genamo;
using System.Collections.Generic;

namespace ImageTracer
{
    /// <summary>
    /// Thins the set pixels of a grid in place to lines one pixel wide (Zhang-Suen), the input of
    /// ExtractSkeleton in centre-line tracing.
    /// </summary>
    public static class ThinImage
    {
        public static void Compute(BitGrid grid)
        {
            var clear = new List<System.Drawing.Point>();
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (int pass = 0; pass < 2; pass++)
                {
                    clear.Clear();
                    for (int x = 0; x < grid.Width; x++)
                    {
                        for (int y = 0; y < grid.Height; y++)
                        {
                            if (grid[x, y] && Removable(grid, x, y, pass))
                                clear.Add(new System.Drawing.Point(x, y));
                        }
                    }
                    foreach (var p in clear)
                        grid[p.X, p.Y] = false;
                    changed |= clear.Count > 0;
                }
            }
        }

        /// <summary>
        /// The neighbours P2..P9 run round the pixel from north, clockwise. A pixel goes when it
        /// has 3 to 6 set neighbours (with 2, a stroke 2 pixels thick on the diagonal is erased),
        /// exactly one unset-to-set step round them, and (first pass) P2*P4*P6 = 0 and
        /// P4*P6*P8 = 0, (second pass) P2*P4*P8 = 0 and P2*P6*P8 = 0.
        /// </summary>
        private static bool Removable(BitGrid g, int x, int y, int pass)
        {
            bool[] p =
            {
                g[x, y + 1], g[x + 1, y + 1], g[x + 1, y], g[x + 1, y - 1],
                g[x, y - 1], g[x - 1, y - 1], g[x - 1, y], g[x - 1, y + 1]
            };
            int count = 0, steps = 0;
            for (int i = 0; i < 8; i++)
            {
                if (p[i])
                    count++;
                if (!p[i] && p[(i + 1) % 8])
                    steps++;
            }
            if (count < 3 || count > 6 || steps != 1)
                return false;
            bool p2 = p[0], p4 = p[2], p6 = p[4], p8 = p[6];
            if (pass == 0)
                return !(p2 && p4 && p6) && !(p4 && p6 && p8);
            return !(p2 && p4 && p8) && !(p2 && p6 && p8);
        }
    }
}
