/*
 * A straight polygon edge with an index, a stationary flag and a link to the previous edge. Its
 * bounds are padded by 0.001, and its side tests use a 0.0001 tolerance that counts on-line points
 * as both left and right.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.Nest2
{
    class Edge : IExtents2d
    {
        public int Idx;
        public Line2d L;
        Extents2d bb;
        public bool Used;
        public bool Stationary;
        public Edge Prev;
        public bool Corner;

        public Edge(Line2d l, int idx, bool stationary)
        {
            Idx = idx;
            Stationary = stationary;
            L = l;
            bb = l.Extents;
            bb.Offset(0.001);
        }
        // IExtents2d Members

        public Extents2d Extents
        {
            get { return bb; }
        }

        // Edge Members

        public Point2d Start
        {
            get { return L.Start; }
        }
        public Point2d End
        {
            get { return L.End; }
        }

        public Side SideOf(Point2d pt)
        {
            return L.Side(pt, 0.0001);
        }
        public bool Left (Point2d pt)
        {
            return L.Side(pt, 0.0001) != Side.Right;
        }
        public bool Right (Point2d pt)
        {
            return L.Side(pt, 0.0001) != Side.Left;
        }

        internal void RegisterPrev(Edge prev)
        {
            Prev = prev;
            // Corner is true when the previous edge's start lies left of this edge's line or on
            // it.
            Corner = Left(prev.Start);
        }
    }
}
