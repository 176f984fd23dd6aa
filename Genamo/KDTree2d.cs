/*
 * Unbalanced 2D k-d tree: each point is placed by descending from the root, comparing x at even
 * depths and y at odd ones. Nothing rebalances it, so depth depends on insert order. Box queries
 * follow the same alternation and skip a side the box cannot reach.
 */
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>A k-d tree of points (split on x, then y, in turn) for box queries.</summary>
    public class KDTree2d<T> where T : Point2d
    {
        private class Node
        {
            public T Item;
            public Node Low, High;
        }

        private Node root;
        private int count;

        public int Count { get { return count; } }

        public void Insert(T item)
        {
            count++;
            Node n = new Node { Item = item };
            if (root == null)
            {
                root = n;
                return;
            }
            Node cur = root;
            for (int depth = 0; ; depth++)
            {
                // Ties go High, since only a strictly smaller coordinate goes Low; Range relies on
                // this when it decides which side to search.
                bool low = depth % 2 == 0 ? item.x < cur.Item.x : item.y < cur.Item.y;
                Node next = low ? cur.Low : cur.High;
                if (next == null)
                {
                    if (low) cur.Low = n; else cur.High = n;
                    return;
                }
                cur = next;
            }
        }

        /// <summary>Adds to res every point inside the box (edges included).</summary>
        public void GetRange(double x1, double y1, double x2, double y2, ref List<T> res)
        {
            // A null list is replaced, and the caller receives the new list through ref.
            if (res == null)
                res = new List<T>();
            Range(root, 0, x1, y1, x2, y2, res);
        }

        public List<T> GetRange(Extents2d e)
        {
            List<T> res = new List<T>();
            GetRange(e.Left, e.Bottom, e.Right, e.Top, ref res);
            return res;
        }

        private static void Range(Node n, int depth, double x1, double y1, double x2, double y2, List<T> res)
        {
            if (n == null)
                return;
            double v = depth % 2 == 0 ? n.Item.x : n.Item.y;
            double lo = depth % 2 == 0 ? x1 : y1, hi = depth % 2 == 0 ? x2 : y2;
            // Each node's point is tested on both axes, because the split orders only one.
            if (n.Item.x >= x1 && n.Item.x <= x2 && n.Item.y >= y1 && n.Item.y <= y2)
                res.Add(n.Item);
            // Low holds only values below v, so it can hold a hit only when the box starts below
            // v. High holds values of at least v and is searched whenever the box reaches v.
            if (lo < v)
                Range(n.Low, depth + 1, x1, y1, x2, y2, res);
            if (hi >= v)
                Range(n.High, depth + 1, x1, y1, x2, y2, res);
        }
    }
}
