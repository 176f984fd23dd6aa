/*
 * Unbalanced 3D k-d tree over IPosition3d items, cycling the split axis through x, y and z with
 * depth. Insert and Range share Coord and the same tie rule, with equal values going High, so box
 * queries can skip whole subtrees. The list constructor inserts in the given order, and that order
 * fixes the tree's shape.
 */
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>A k-d tree of positions (split on x, y, z in turn) for box queries.</summary>
    public class KDTree3d<T> where T : IPosition3d
    {
        private class Node
        {
            public T Item;
            public Node Low, High;
        }

        private Node root;

        public KDTree3d() { }

        public KDTree3d(IEnumerable<T> items)
        {
            foreach (T item in items)
                Insert(item);
        }

        /// <summary>
        /// Axis 0 is X, 1 is Y, and any other value is Z.
        /// </summary>
        private static double Coord(T p, int axis)
        {
            return axis == 0 ? p.X : axis == 1 ? p.Y : p.Z;
        }

        public void Insert(T item)
        {
            Node n = new Node { Item = item };
            if (root == null)
            {
                root = n;
                return;
            }
            Node cur = root;
            for (int depth = 0; ; depth++)
            {
                // A coordinate equal to the node's goes High, matching the hi[a] >= v test in
                // Range.
                bool low = Coord(item, depth % 3) < Coord(cur.Item, depth % 3);
                Node next = low ? cur.Low : cur.High;
                if (next == null)
                {
                    if (low) cur.Low = n; else cur.High = n;
                    return;
                }
                cur = next;
            }
        }

        /// <summary>Every position inside the box (faces included).</summary>
        public List<T> GetRange(Extents3d e)
        {
            List<T> res = new List<T>();
            double[] lo = { e.MinPoint.x, e.MinPoint.y, e.MinPoint.z }, hi = { e.MaxPoint.x, e.MaxPoint.y, e.MaxPoint.z };
            Range(root, 0, lo, hi, res);
            return res;
        }

        private static void Range(Node n, int depth, double[] lo, double[] hi, List<T> res)
        {
            if (n == null)
                return;
            int a = depth % 3;
            double v = Coord(n.Item, a);
            if (n.Item.X >= lo[0] && n.Item.X <= hi[0] && n.Item.Y >= lo[1] && n.Item.Y <= hi[1] && n.Item.Z >= lo[2] && n.Item.Z <= hi[2])
                res.Add(n.Item);
            // Example: a box from 3 to 5 on an axis split at 3 skips Low, because Low holds only
            // values below 3.
            if (lo[a] < v)
                Range(n.Low, depth + 1, lo, hi, res);
            if (hi[a] >= v)
                Range(n.High, depth + 1, lo, hi, res);
        }
    }
}
