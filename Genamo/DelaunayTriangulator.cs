using System;

namespace DALVEREX.Genamo
{
    /// <summary>Holder of the triangulation's records: triangles (Triad) and their edges (TEdge).</summary>
    public class DelaunayTriangulator
    {
        /// <summary>
        /// A triangle by corner indices a, b, c and, for its edges ab, bc and ac (edge 0, 1, 2), the
        /// index of the triangle across, negative on the outside.
        /// </summary>
        public class Triad
        {
            public int a, b, c;
            public int ab, bc, ac;

            public int Edge(int i)
            {
                return i == 0 ? ab : i == 1 ? bc : ac;
            }

            /// <summary>Corner i (0 a, 1 b, 2 c).</summary>
            public int Vertex(int i)
            {
                return i == 0 ? a : i == 1 ? b : c;
            }

            /// <summary>Which corner (0, 1, 2) the point index v is; -1 when none.</summary>
            public int IndexOfVertex(int v)
            {
                return v == a ? 0 : v == b ? 1 : v == c ? 2 : -1;
            }
        }

        /// <summary>Edge EIdx of triangle TIdx with its length; sorted longest first.</summary>
        public class TEdge : IComparable
        {
            public int TIdx, EIdx;
            public double length;

            public TEdge(int tidx, int eidx, double length)
            {
                TIdx = tidx;
                EIdx = eidx;
                this.length = length;
            }

            public int CompareTo(object obj)
            {
                return ((TEdge)obj).length.CompareTo(length);
            }
        }
    }
}
