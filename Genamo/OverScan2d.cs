using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Finds the pairs of items from different sets whose boxes (grown by each item's margin)
    /// overlap, sweeping along X.
    /// </summary>
    public class OverScan2d<T> where T : IExtents2d
    {
        private List<Tripple<Extents2d, int, T>> items = new List<Tripple<Extents2d, int, T>>();

        public void Add(T item, int set, double margin)
        {
            Extents2d e = new Extents2d(item.Extents);
            e.Offset(margin);
            items.Add(new Tripple<Extents2d, int, T>(e, set, item));
        }

        /// <summary>Calls found for each such pair; the scan stops when it returns true.</summary>
        public void FindOverlaps(Func<T, T, bool> found)
        {
            items.Sort((a, b) => a.First.Left.CompareTo(b.First.Left));
            List<Tripple<Extents2d, int, T>> active = new List<Tripple<Extents2d, int, T>>();
            foreach (Tripple<Extents2d, int, T> it in items)
            {
                active.RemoveAll(a => a.First.Right < it.First.Left);
                foreach (Tripple<Extents2d, int, T> a in active)
                    if (a.Second != it.Second && a.First.Overlaps(it.First) && found(a.Third, it.Third))
                        return;
                active.Add(it);
            }
        }
    }
}
