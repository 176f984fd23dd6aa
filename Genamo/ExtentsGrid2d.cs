using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// An unbounded grid of square cells of the given size, for items that are added and removed
    /// as they move: each item is listed in every cell its box touched when it was added.
    /// </summary>
    public class ExtentsGrid2d<T> where T : IExtents2d
    {
        private double size;
        private Dictionary<long, List<T>> cells = new Dictionary<long, List<T>>();
        private Dictionary<T, Extents2d> placed = new Dictionary<T, Extents2d>();

        public ExtentsGrid2d(double cellsize)
        {
            size = cellsize > 0 && !double.IsInfinity(cellsize) ? cellsize : 1;
        }

        private IEnumerable<long> Keys(Extents2d e)
        {
            if (!e.Valid)
                yield break;
            long x1 = (long)Math.Floor(e.Left / size), x2 = (long)Math.Floor(e.Right / size);
            long y1 = (long)Math.Floor(e.Bottom / size), y2 = (long)Math.Floor(e.Top / size);
            for (long x = x1; x <= x2; x++)
                for (long y = y1; y <= y2; y++)
                    yield return (x << 32) ^ (y & 0xFFFFFFFFL);
        }

        public void Add(T item)
        {
            Extents2d e = new Extents2d(item.Extents);
            placed[item] = e;
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (!cells.TryGetValue(k, out l))
                    cells[k] = l = new List<T>();
                l.Add(item);
            }
        }

        public void Remove(T item)
        {
            Extents2d e;
            if (!placed.TryGetValue(item, out e))
                return;
            placed.Remove(item);
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (cells.TryGetValue(k, out l))
                    l.Remove(item);
            }
        }

        /// <summary>The items whose box (as added) overlaps e.</summary>
        public Set<T> FindOverlapping(Extents2d e)
        {
            Set<T> res = new Set<T>();
            foreach (long k in Keys(e))
            {
                List<T> l;
                if (cells.TryGetValue(k, out l))
                    foreach (T item in l)
                        if (placed[item].Overlaps(e))
                            res.Add(item);
            }
            return res;
        }
    }
}
