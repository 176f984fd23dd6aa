using System;

namespace DALVEREX.Genamo
{
    /// <summary>Shortest distances in space.</summary>
    public static class Distance3d
    {
        public static double SegmentSegment(Line3d a, Line3d b)
        {
            double t1, t2;
            a.ClosestParams(b, out t1, out t2);
            if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
                return a.Eval(t1).Distance(b.Eval(t2));
            // The closest pair has an end of one segment in it.
            return Math.Min(Math.Min(a.Distance(b.Start), a.Distance(b.End)), Math.Min(b.Distance(a.Start), b.Distance(a.End)));
        }

        /// <summary>Distance between the infinite line l and the segment s.</summary>
        public static double LineSegment(Line3d l, Line3d s)
        {
            double t1, t2;
            l.ClosestParams(s, out t1, out t2);
            if (t2 >= 0 && t2 <= 1)
                return l.Eval(t1).Distance(s.Eval(t2));
            return Math.Min(l.DistanceInfinite(s.Start), l.DistanceInfinite(s.End));
        }
    }
}
