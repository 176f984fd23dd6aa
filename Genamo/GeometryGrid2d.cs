using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// A regular nx by ny cell grid over Extents for finding items by position: each item is listed
    /// in every cell its box touches; items outside the grid go to the border cells.
    /// </summary>
    public class GeometryGrid2d<T> where T : IExtents2d
    {
        private Extents2d ext;
        private int nx, ny;
        private double sx, sy;
        private List<Pair<Extents2d, T>>[,] cells;
        private List<T> items = new List<T>();

        public GeometryGrid2d(Extents2d extents, int nx, int ny)
        {
            ext = new Extents2d(extents);
            this.nx = Math.Max(1, nx);
            this.ny = Math.Max(1, ny);
            sx = ext.Width / this.nx;
            sy = ext.Height / this.ny;
            cells = new List<Pair<Extents2d, T>>[this.nx, this.ny];
        }

        /// <summary>A copy listing the same items.</summary>
        public GeometryGrid2d(GeometryGrid2d<T> g)
            : this(g.ext, g.nx, g.ny)
        {
            foreach (T item in g.items)
                Add(item);
        }

        public Extents2d Extents { get { return ext; } }

        private static int Cell(double v, double min, double size, int cnt)
        {
            if (size <= 0)
                return 0;
            return Math.Max(0, Math.Min(cnt - 1, (int)Math.Floor((v - min) / size)));
        }

        public void Add(T item)
        {
            Extents2d e = item.Extents;
            items.Add(item);
            Pair<Extents2d, T> entry = new Pair<Extents2d, T>(e, item);
            for (int x = Cell(e.Left, ext.Left, sx, nx); x <= Cell(e.Right, ext.Left, sx, nx); x++)
                for (int y = Cell(e.Bottom, ext.Bottom, sy, ny); y <= Cell(e.Top, ext.Bottom, sy, ny); y++)
                {
                    if (cells[x, y] == null)
                        cells[x, y] = new List<Pair<Extents2d, T>>();
                    cells[x, y].Add(entry);
                }
        }

        /// <summary>Each item whose box overlaps e (touching counts), once, in the order added.</summary>
        public List<T> Collect(Extents2d e)
        {
            HashSet<object> seen = new HashSet<object>();
            List<T> res = new List<T>();
            for (int x = Cell(e.Left, ext.Left, sx, nx); x <= Cell(e.Right, ext.Left, sx, nx); x++)
                for (int y = Cell(e.Bottom, ext.Bottom, sy, ny); y <= Cell(e.Top, ext.Bottom, sy, ny); y++)
                    if (cells[x, y] != null)
                        foreach (Pair<Extents2d, T> p in cells[x, y])
                            if (p.First.Overlaps(e) && seen.Add(p.Second))
                                res.Add(p.Second);
            return res;
        }

        public List<T> ToList()
        {
            return new List<T>(items);
        }
    }
}
