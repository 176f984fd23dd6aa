/*
 * Finds cheapest routes: Add registers nodes, Connect appends one-way edges, and FindShortestPath
 * resets Distance and Previous, then settles nodes in order of distance from start, writing
 * results onto the nodes. A caller follows Previous back from end; end keeps a null Previous when
 * it is start or unreachable.
 */
using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>Shortest paths over a graph of DijkstraNodes joined by directed, weighted edges.</summary>
    public class Dijkstra
    {
        private List<DijkstraNode> nodes = new List<DijkstraNode>();

        public void Add(DijkstraNode n)
        {
            nodes.Add(n);
        }

        /// <summary>An edge from a to b (one way) with the given cost.</summary>
        public void Connect(DijkstraNode a, DijkstraNode b, double cost)
        {
            a.Edges.Add(new KeyValuePair<DijkstraNode, double>(b, cost));
        }

        /// <summary>Sets Previous on every node reached from start, along the cheapest paths; stops once end is settled.</summary>
        public void FindShortestPath(DijkstraNode start, DijkstraNode end)
        {
            HashSet<DijkstraNode> all = new HashSet<DijkstraNode>(nodes);
            all.Add(start);
            all.Add(end);
            foreach (DijkstraNode n in all)
            {
                n.Distance = double.MaxValue;
                n.Previous = null;
            }
            start.Distance = 0;
            SortedSet<KeyValuePair<double, long>> queue = new SortedSet<KeyValuePair<double, long>>(
                Comparer<KeyValuePair<double, long>>.Create((x, y) => x.Key != y.Key ? x.Key.CompareTo(y.Key) : x.Value.CompareTo(y.Value)));
            Dictionary<long, DijkstraNode> byId = new Dictionary<long, DijkstraNode>();
            long next = 0;
            byId[next] = start;
            queue.Add(new KeyValuePair<double, long>(0, next++));
            HashSet<DijkstraNode> done = new HashSet<DijkstraNode>();
            while (queue.Count > 0)
            {
                KeyValuePair<double, long> top = queue.Min;
                queue.Remove(top);
                DijkstraNode u = byId[top.Value];
                // A node can sit in the queue several times; only its first, cheapest entry is
                // processed and later stale ones are skipped.
                if (!done.Add(u))
                    continue;
                if (u == end)
                    return;
                foreach (KeyValuePair<DijkstraNode, double> e in u.Edges)
                {
                    DijkstraNode v = e.Key;
                    // Nodes reached only through edges, never added, are reset on first sight so
                    // values left from an earlier run cannot block updates.
                    if (!all.Contains(v))
                    {
                        all.Add(v);
                        v.Distance = double.MaxValue;
                        v.Previous = null;
                    }
                    double d = u.Distance + e.Value;
                    if (d < v.Distance)
                    {
                        v.Distance = d;
                        v.Previous = u;
                        // Rather than updating v's old entry, a new one is queued under a fresh
                        // id; for example, u at 2 with edge cost 3 queues v at 5.
                        long id = next++;
                        byId[id] = v;
                        queue.Add(new KeyValuePair<double, long>(d, id));
                    }
                }
            }
        }
    }
}
