using System;
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>
    /// Items with a closed interval [lo, hi], found by a value inside it. Construct builds the
    /// search structure; Find builds it too when items were added since.
    /// </summary>
    public class IntervalTree<T>
    {
        private List<Tripple<double, double, T>> items = new List<Tripple<double, double, T>>();
        private double[] maxhi;
        private bool built;

        public void Add(T item, double lo, double hi)
        {
            items.Add(new Tripple<double, double, T>(Math.Min(lo, hi), Math.Max(lo, hi), item));
            built = false;
        }

        /// <summary>Sorts by lower end; each middle element of a range keeps the range's highest upper end.</summary>
        public void Construct()
        {
            items.Sort((a, b) => a.First.CompareTo(b.First));
            maxhi = new double[items.Count];
            Build(0, items.Count - 1);
            built = true;
        }

        private double Build(int l, int r)
        {
            if (l > r)
                return double.MinValue;
            int m = (l + r) / 2;
            maxhi[m] = Math.Max(items[m].Second, Math.Max(Build(l, m - 1), Build(m + 1, r)));
            return maxhi[m];
        }

        /// <summary>The items whose interval holds v.</summary>
        public List<T> Find(double v)
        {
            if (!built)
                Construct();
            List<T> res = new List<T>();
            Find(0, items.Count - 1, v, res);
            return res;
        }

        private void Find(int l, int r, double v, List<T> res)
        {
            if (l > r)
                return;
            int m = (l + r) / 2;
            if (maxhi[m] < v)
                return;
            Find(l, m - 1, v, res);
            if (items[m].First > v)
                return;
            if (items[m].Second >= v)
                res.Add(items[m].Third);
            Find(m + 1, r, v, res);
        }
    }
}
