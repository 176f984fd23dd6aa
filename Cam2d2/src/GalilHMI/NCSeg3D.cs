/*
 * Holds one toolpath segment with its feed settings and works out the feeds at its ends for corner
 * blending. CalcCornerNC builds a blend arc at each joint with the previous and next segment and
 * records how much of this segment each blend takes. It then caps Feed1, Feed2, EntryFeed and
 * ExitFeed by the speed whose centripetal acceleration the radius allows, never below the LowFeed
 * floors. Acc, Dec, Feed1, Feed2 and the LowFeed values must be set before the call.
 */
using System;
using System.Linq;
using DALVEREX.Genamo;

namespace GalilHMI
{
    class NCSeg3D
    {
        public Arc3d Arc;
        public Vector3d CutDir1;
        public Vector3d CutDir2;

        public double Acc;
        public double Dec;

        public double Feed1;
        public double Feed2;

        public double LowFeed1;
        public double LowFeed2;

        public double EntryFeed;
        public double ExitFeed;

        /// <summary>
        /// Length of this segment taken by the blend arc at its start and at its end.
        /// </summary>
        public double CornerDist1;
        public double CornerDist2;

        public double SegmentRadius;

        public double Length { get { return Arc.Length; } }
        /// <summary>
        /// Length left after both blends, never negative.
        /// </summary>
        public double TLength { get { return Math.Max(0, Length - CornerDist1 - CornerDist2); } }

        public bool Outer1;
        public bool Outer2;

        public double TurnAngle1;
        public double TurnAngle2;
        public override string ToString()
        {
            return ("Radius:" + SegmentRadius.ToString("f1") +" Length:"+Length.ToString("f3")+" V1:"+EntryFeed.ToString("f1")+" V2:"+ExitFeed.ToString("f1"));
        }

        /// <summary>
        /// err is the largest allowed distance between a blend arc and its sharp corner.
        /// </summary>
        internal void CalcCornerNC(Arc3d prev, Arc3d next, double err)
        {
            // A degenerate segment gets every feed set to 0, so motion stops here.
            if (Arc.Length < 1e-09)
            {
                Feed1 = 0;
                Feed2 = 0;
                EntryFeed = 0;
                ExitFeed = 0;
                LowFeed1 = 0;
                LowFeed2 = 0;
                return;
            }

            // Either arc is null at a path end or when no blend circle fits.
            Arc3d iprev = CalcCornerArc(prev, Arc, err);
            Arc3d inext = CalcCornerArc(Arc, next, err);

            double ipr = iprev != null ? iprev.Radius : 0;
            double ipn = inext != null ? inext.Radius : 0;

            if (iprev != null)
            {
                CornerDist1 = Arc.StartPoint.Distance(iprev.EndPoint);
            }
            if (inext != null)
            {
                CornerDist2 = Arc.EndPoint.Distance(inext.StartPoint);
            }

            if (!Arc.Linear)
            {
                SegmentRadius = Arc.Radius;
            }

            // This is for very small segments
            if (TLength <= 0.001 && Arc.Linear)
            {
                // A linear segment almost consumed by its blends takes the largest adjacent blend
                // radius, so its feed is limited like the corners.
                SegmentRadius = 0;
                if (iprev != null)
                    SegmentRadius = Math.Max(SegmentRadius, iprev.Radius);
                if (inext != null)
                    SegmentRadius = Math.Max(SegmentRadius, inext.Radius);
            }

            if (SegmentRadius > 0)
            {
                // f is the speed at which v*v/R equals Acc, and f2 = f*sqrt(2). Example: Acc = 2
                // and R = 8 give f = 4 and f2 = 5.657.
                double f = Math.Sqrt(Acc * SegmentRadius);
                double f2 = Math.Sqrt(f * f + f * f);
                Feed1 = Math.Max(Math.Min(Feed1, f2), LowFeed1);

                f = Math.Sqrt(Dec * SegmentRadius);
                f2 = Math.Sqrt(f * f + f * f);
                Feed2 = Math.Max(Math.Min(Feed2, f2), LowFeed2);
            }

            EntryFeed = Feed1;
            ExitFeed = Feed2;

            // The corner feed is optionally further reduced
            if (ipr > 0)
            {
                // The end feeds are also capped by the blend radii, still not below the floors.
                double f = Math.Sqrt(Acc * ipr);
                double f2 = Math.Sqrt(f * f + f * f);
                EntryFeed = Math.Max(Math.Min(f2, Feed1), LowFeed1);
            }
            if (ipn > 0)
            {
                double f = Math.Sqrt(Dec * ipn);
                double f2 = Math.Sqrt(f * f + f * f);
                ExitFeed = Math.Max(Math.Min(f2, Feed2), LowFeed2);
            }

            // Check if prev or next have zero length
            if (prev != null)
                if (prev.Length < 1e-09)
                {
                    // A zero-length neighbour forces a full stop at that joint, floor included.
                    EntryFeed = 0;  //Stop if prev is zero length!
                    LowFeed1 = 0;
                }
            if (next != null)
                if (next.Length < 1e-09)
                {
                    ExitFeed = 0;// Stop if next is zero length!
                    LowFeed2 = 0;
                }

        }


        /// <summary>
        /// Returns 0 when either arc is missing; otherwise the angle between the end tangent of a1
        /// and the start tangent of a2.
        /// </summary>
        private double TurnAngle(Arc3d a1, Arc3d a2)
        {
            if (a1 == null || a2 == null)
                return 0;
            Vector3d t1 = a1.Tangent(1.0);
            Vector3d t2 = a2.Tangent(0.0);
            return t1.Angle(t2);
        }

        /// <summary>
        /// Works in a flat frame: the first line runs along +x and the second leaves at the angle
        /// between the reversed incoming tangent and the outgoing tangent.
        /// </summary>
        private Arc3d CalcCornerArc(Arc3d a13d, Arc3d a23d, double err)
        {
            if (a13d == null || a23d == null)
                return null;

            Vector3d inTan = -a13d.Tangent(1.0);
            Vector3d outTan = a23d.Tangent(0.0);
            inTan.Normalize();
            outTan.Normalize();

            // Create a new Corner Arc. It goes from p1 to p2.

            // Calc angles between direction vector 
            double angle = inTan.Angle(outTan);

            Vector2d t = new Vector2d(1, 0);
            Vector2d outDir = Vector2d.CreateFromAngle(angle);

            //Lines representing the two lines in and out of corner
            Line2d l1 = new Line2d(Point2d.Origo, Point2d.Origo + t);
            Line2d l2 = new Line2d(Point2d.Origo, Point2d.Origo + outDir);

            // Example: lengths 10 and 4 give 5, which is capped to 4; lengths 4 and 4 give 2.
            double maxTravel = Math.Max(a13d.Length, a23d.Length) * 0.5;
            if (maxTravel > a13d.Length)
                maxTravel = a13d.Length;
            if (maxTravel > a23d.Length)
                maxTravel = a23d.Length;

            Point2d o = Point2d.Origo;

            // po lies at distance err from the corner along the bisector, so the blend circle
            // comes no closer to the corner than err.
            Point2d p = Calc.Bisect(o, o + t, o + outDir);
            // Make unit vector
            Vector2d v = new Vector2d(o, p);
            v.Normalize();
            //Min Radius circle
            Point2d po = o + v * err;

            Circle2d bc = null;
            // Find a circle which is tangent to the two lines
            // and goes through the po point.
            foreach (Circle2d cc in Apollonius2d.ComputeTanTanTan(l1, l2, po))
            {

                // Keeps the candidate circle whose distance from the corner equals err.
                if (Calc.Equals(cc.Distance(o), err))
                {
                    //Check that it goes through po
                    bc = cc;
                    break;
                }
            }

            if (bc == null)
                return null;

            // The distance from the corner to the circle's tangent point on the first line is how
            // far the blend reaches along each segment.
            double distSqr = o.Distance(l1.ClosestPointInfinite(bc.Center));
            double cornerDist = Math.Min(distSqr, maxTravel);

            // inTan points back along the incoming segment, so p1 is before the corner and p2 is
            // after it on the outgoing segment.
            Point3d p1 = a13d.EndPoint + (inTan * cornerDist);
            Point3d p2 = a13d.EndPoint + (outTan * cornerDist);

            Arc3d ar = new Arc3d(p1, p2, -inTan);
            return ar;

        }

    }
}
