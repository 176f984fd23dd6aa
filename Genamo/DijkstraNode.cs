using System.Collections.Generic;

namespace DALVEREX.Genamo
{
    /// <summary>A node of a Dijkstra graph; after a search Previous is the node before it on the shortest path (null at the start or when not reached).</summary>
    public class DijkstraNode
    {
        public DijkstraNode Previous;
        internal double Distance;
        internal List<KeyValuePair<DijkstraNode, double>> Edges = new List<KeyValuePair<DijkstraNode, double>>();
    }
}
