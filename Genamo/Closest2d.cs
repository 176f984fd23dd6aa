using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>Finds which of the added geometries lies closest to a point.</summary>
    public class Closest2d<T> where T : Geometry2d
    {
        private List<Pair<Extents2d, T>> items = new List<Pair<Extents2d, T>>();

        public void Add(T item)
        {
            if (item != null)
                items.Add(new Pair<Extents2d, T>(item.Extents, item));
        }

        /// <summary>The closest item (null when none was added); boxes further than the best so far are skipped.</summary>
        public T FromPoint(Point2d p)
        {
            T best = null;
            double bestd = double.MaxValue;
            foreach (Pair<Extents2d, T> it in items)
            {
                Extents2d e = it.First;
                double dx = p.x < e.Left ? e.Left - p.x : p.x > e.Right ? p.x - e.Right : 0;
                double dy = p.y < e.Bottom ? e.Bottom - p.y : p.y > e.Top ? p.y - e.Top : 0;
                if (dx * dx + dy * dy >= bestd * bestd)
                    continue;
                double d = it.Second.Distance(p);
                if (d < bestd)
                {
                    bestd = d;
                    best = it.Second;
                }
            }
            return best;
        }
    }
}
