/*
 * Spatial index that lists each item in every cell of a uniform 3D grid its box overlaps, so box
 * and ray queries only look at nearby items. Reset fixes the bounds and cell sizes and clears all
 * items, so every Add must come after the last Reset. Add stores one box-and-item pair and shares
 * it across the covered cells. Collect and Traverse read those cells back, filter by box or ray
 * order, and drop repeats with a set.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A regular box grid over Extents for finding items by position: each item is listed (with
    /// its box) in every cell its box touches. Items outside the grid are listed in the border
    /// cells.
    /// </summary>
    public class GeometryGrid3d<T> where T : IExtents3d
    {
        /// <summary>
        /// Cell counts per axis; an axis whose extent has zero or negative length gets one cell.
        /// </summary>
        public int xcnt, ycnt, zcnt;
        private Extents3d ext;
        private double sx, sy, sz;
        /// <summary>
        /// Filled lazily: a cell stays null until Add puts an entry in it, and null means empty.
        /// </summary>
        private List<Pair<Extents3d, T>>[,,] cells;
        /// <summary>
        /// Every added item in add order, for Count and ToList; an item added twice is listed
        /// twice.
        /// </summary>
        private List<T> items = new List<T>();

        public GeometryGrid3d()
        {
            Reset(new Extents3d(0, 0, 0, 1, 1, 1), 1);
        }

        public GeometryGrid3d(Extents3d extents, int divisions)
        {
            Reset(extents, divisions);
        }

        /// <summary>Empties the grid and lays divisions cells along each axis over extents.</summary>
        public void Reset(Extents3d extents, int divisions)
        {
            ext = new Extents3d(extents);
            int n = Math.Max(1, divisions);
            xcnt = ext.DX > 0 ? n : 1;
            ycnt = ext.DY > 0 ? n : 1;
            zcnt = ext.DZ > 0 ? n : 1;
            // Example: DX 10 with divisions 5 gives sx 2; a flat axis divides by 1 and gets size
            // 0.
            sx = ext.DX / xcnt; sy = ext.DY / ycnt; sz = ext.DZ / zcnt;
            cells = new List<Pair<Extents3d, T>>[xcnt, ycnt, zcnt];
            items = new List<T>();
        }

        public int Count { get { return items.Count; } }

        public Extents3d Extents { get { return ext; } }

        /// <summary>
        /// Maps a coordinate to floor((v - min) / size), clamped into 0..cnt-1. Example with min 0,
        /// size 2, cnt 5: v 3.9 gives 1, v 10 gives 5 clamped to 4, v -1 gives 0. Size 0 on a flat
        /// axis always gives 0.
        /// </summary>
        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            int i = (int)Math.Floor((v - min) / size);
            return Math.Max(0, Math.Min(cnt - 1, i));
        }

        private void Range(Extents3d e, out int x1, out int y1, out int z1, out int x2, out int y2, out int z2)
        {
            x1 = Cell(e.MinPoint.x, ext.MinPoint.x, sx, xcnt); x2 = Cell(e.MaxPoint.x, ext.MinPoint.x, sx, xcnt);
            y1 = Cell(e.MinPoint.y, ext.MinPoint.y, sy, ycnt); y2 = Cell(e.MaxPoint.y, ext.MinPoint.y, sy, ycnt);
            z1 = Cell(e.MinPoint.z, ext.MinPoint.z, sz, zcnt); z2 = Cell(e.MaxPoint.z, ext.MinPoint.z, sz, zcnt);
        }

        public void Add(T item)
        {
            // The box is read once and stored with the item, so a later change to the item's
            // Extents is not seen until the grid is rebuilt.
            Extents3d e = item.Extents;
            items.Add(item);
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            Pair<Extents3d, T> entry = new Pair<Extents3d, T>(e, item);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                    {
                        if (cells[x, y, z] == null)
                            cells[x, y, z] = new List<Pair<Extents3d, T>>();
                        cells[x, y, z].Add(entry);
                    }
        }

        public void Add(IEnumerable<T> list)
        {
            foreach (T item in list)
                Add(item);
        }

        public List<T> ToList()
        {
            return new List<T>(items);
        }

        /// <summary>The box of cell (x,y,z).</summary>
        public Extents3d GetBox(int x, int y, int z)
        {
            double x0 = ext.MinPoint.x + x * sx, y0 = ext.MinPoint.y + y * sy, z0 = ext.MinPoint.z + z * sz;
            return new Extents3d(x0, y0, z0, x0 + sx, y0 + sy, z0 + sz);
        }

        /// <summary>The items listed in cell (x,y,z) with their boxes.</summary>
        public List<Pair<Extents3d, T>> GetTriangles(int x, int y, int z)
        {
            // A non-empty cell returns its own list, so changing it changes the grid; an empty
            // cell gets a fresh list that is not stored.
            return cells[x, y, z] ?? new List<Pair<Extents3d, T>>();
        }

        public bool IsEmpty(int x, int y, int z)
        {
            return cells[x, y, z] == null || cells[x, y, z].Count == 0;
        }

        /// <summary>The cells the box touches (none when it misses the grid).</summary>
        public List<Tripple<int, int, int>> CollectCells(Extents3d e)
        {
            List<Tripple<int, int, int>> res = new List<Tripple<int, int, int>>();
            // Unlike Collect, an invalid box or one that misses the grid returns no cells rather
            // than clamped border cells.
            if (!e.Valid || !e.Overlaps(ext))
                return res;
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                        res.Add(new Tripple<int, int, int>(x, y, z));
            return res;
        }

        /// <summary>Each item whose box overlaps e, once.</summary>
        public List<T> Collect(Extents3d e)
        {
            List<T> res = new List<T>();
            HashSet<object> seen = new HashSet<object>();
            int x1, y1, z1, x2, y2, z2;
            Range(e, out x1, out y1, out z1, out x2, out y2, out z2);
            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
                    for (int z = z1; z <= z2; z++)
                        if (cells[x, y, z] != null)
                            foreach (Pair<Extents3d, T> p in cells[x, y, z])
                                if (p.First.Overlaps(e) && seen.Add(p.Second))
                                    res.Add(p.Second);
            return res;
        }

        /// <summary>Each item whose box comes within d of the point (x,y,z).</summary>
        public List<T> Collect(double x, double y, double z, double d)
        {
            return Collect(new Extents3d(new Point3d(x, y, z), d));
        }

        /// <summary>
        /// Walks the cells along the ray from start in direction dir, nearest first, and calls visit
        /// once for each item met with the cell indices; the walk stops when visit returns true.
        /// </summary>
        public void Traverse(Point3d start, Vector3d dir, Func<T, int, int, int, bool> visit)
        {
            // Enter the grid box: the ray parameter interval inside it (slab test).
            double t0 = 0, t1 = double.MaxValue;
            double[] o = { start.x, start.y, start.z }, d = { dir.x, dir.y, dir.z };
            double[] lo = { ext.MinPoint.x, ext.MinPoint.y, ext.MinPoint.z }, hi = { ext.MaxPoint.x, ext.MaxPoint.y, ext.MaxPoint.z };
            double[] size = { sx, sy, sz };
            int[] cnt = { xcnt, ycnt, zcnt };
            for (int a = 0; a < 3; a++)
            {
                // A direction component this small counts as parallel: the ray misses unless its
                // start lies between the two faces, and this axis puts no limit on t.
                if (Math.Abs(d[a]) < 1e-300)
                {
                    if (o[a] < lo[a] || o[a] > hi[a])
                        return;
                    continue;
                }
                // ta and tb are where the ray meets the two faces, and [t0, t1] shrinks to the
                // part inside all slabs. t0 starts at 0, so only points ahead of start count.
                // Example: x 0..10, start -5, dir 1 gives ta 5, tb 15.
                double ta = (lo[a] - o[a]) / d[a], tb = (hi[a] - o[a]) / d[a];
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            if (t0 > t1)
                return;
            int[] c = new int[3], step = new int[3];
            double[] tmax = new double[3], tdelta = new double[3];
            for (int a = 0; a < 3; a++)
            {
                c[a] = Cell(o[a] + d[a] * t0, lo[a], size[a], cnt[a]);
                // tmax is the t of the next cell face on this axis and tdelta the t between faces.
                // Example: 5 cells of size 2 over 0..10, start -5, dir 1, cell 0: tmax (2 + 5) / 1
                // = 7, tdelta 2.
                if (d[a] > 0 && size[a] > 0) { step[a] = 1; tmax[a] = (lo[a] + (c[a] + 1) * size[a] - o[a]) / d[a]; tdelta[a] = size[a] / d[a]; }
                else if (d[a] < 0 && size[a] > 0) { step[a] = -1; tmax[a] = (lo[a] + c[a] * size[a] - o[a]) / d[a]; tdelta[a] = -size[a] / d[a]; }
                else { step[a] = 0; tmax[a] = double.MaxValue; tdelta[a] = double.MaxValue; }
            }
            // An item is visited only in the first cell where the walk meets it, even if its box
            // spans later cells.
            HashSet<object> seen = new HashSet<object>();
            while (true)
            {
                List<Pair<Extents3d, T>> cell = cells[c[0], c[1], c[2]];
                if (cell != null)
                    foreach (Pair<Extents3d, T> p in cell)
                        if (seen.Add(p.Second) && visit(p.Second, c[0], c[1], c[2]))
                            return;
                // Steps along the axis whose next face comes first; on a tie the later axis wins,
                // so one index changes per step.
                int a = tmax[0] < tmax[1] ? (tmax[0] < tmax[2] ? 0 : 2) : (tmax[1] < tmax[2] ? 1 : 2);
                // The walk ends when the chosen axis cannot step or its next face lies beyond the
                // exit parameter t1.
                if (step[a] == 0 || tmax[a] > t1)
                    return;
                c[a] += step[a];
                if (c[a] < 0 || c[a] >= cnt[a])
                    return;
                tmax[a] += tdelta[a];
            }
        }
    }
}
