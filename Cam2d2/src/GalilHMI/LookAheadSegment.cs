/*
 * Plans feeds along a chain of 3D path segments so that the speed at each joint can be reached
 * with the segment's acceleration and deceleration. Calculate copies each LookAheadSegment into an
 * NCSeg3D, and PlanNC fills in corner data from the neighbouring arcs. PlanNC then runs Balance,
 * Angular and Balance again, and Calculate writes the results back by index. StartFeed and EndFeed
 * receive the planned entry and exit feeds, and the commanded feeds are overwritten with the
 * possibly lowered Feed1 and Feed2. The list must hold at least one segment, because Balance
 * indexes its first element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using ad;
namespace GalilHMI
{
    public class LookAheadSegment
    {
        public Arc3d Arc;
        public double CommandedStartFeed;
        public double CommandedEndFeed;
        public Vector3d StartDir;
        public Vector3d EndDir;
        public double Acceleration;
        public double Deacceleration;

        /// <summary>
        /// Output
        /// </summary>
        public double StartFeed;
        /// <summary>
        /// Output
        /// </summary>
        public double EndFeed;
        public object Source;

        public LookAheadSegment(object Source, Arc3d arc, double f0, double f1, Vector3d dir0, Vector3d dir1, double acc, double dec)
        {
            Arc = arc;
            CommandedStartFeed = f0;
            CommandedEndFeed = f1;
            StartDir = dir0;
            EndDir = dir1;
            Acceleration = acc;
            Deacceleration = dec;
            this.Source = Source;
        }

        /// <summary>
        /// A null Source gives the text from ajm.ffp().
        /// </summary>
        public override string ToString()
        {
            if (Source != null)
                return Source.ToString();

            return ajm.ffp();
        }
    }

    public static class LookAhead
    {
        /// <summary>
        /// jerk caps the low feeds: each LowFeed is the smaller of the commanded feed and jerk.
        /// Angular never lowers a feed below its low feed, and Balance starts the first entry and
        /// the last exit from these values.
        /// </summary>
        public static void Calculate(List<LookAheadSegment> ncsegs, double jerk, double err)
        {
            List<NCSeg3D> segs = new List<NCSeg3D>();
            foreach (LookAheadSegment lookseg in ncsegs)
            {
                NCSeg3D ns = new NCSeg3D() 
                {
                    Arc = lookseg.Arc, 
                    CutDir1 = lookseg.StartDir, 
                    CutDir2 = lookseg.EndDir, 
                    Acc = lookseg.Acceleration, 
                    Dec = lookseg.Deacceleration, 
                    Feed1 = lookseg.CommandedStartFeed, 
                    Feed2 = lookseg.CommandedEndFeed,
                    LowFeed1 = Math.Min(lookseg.CommandedStartFeed, jerk), 
                    LowFeed2 = Math.Min(lookseg.CommandedEndFeed, jerk),
                    EntryFeed = lookseg.CommandedStartFeed,
                    ExitFeed = lookseg.CommandedEndFeed,
                    CornerDist1 = 0, CornerDist2 = 0, SegmentRadius = 0,
                    Outer1 = true, Outer2 = true, TurnAngle1 = 0, TurnAngle2 = 0
                };
                segs.Add(ns);
            }

            segs = PlanNC(segs, err);

            // Matching by index works because PlanNC returns the list it was given, in the same
            // order.
            for (int i = 0; i < segs.Count; i++)
            {
                ncsegs[i].StartFeed = segs[i].EntryFeed;
                ncsegs[i].EndFeed = segs[i].ExitFeed;
                ncsegs[i].CommandedStartFeed = segs[i].Feed1;
                ncsegs[i].CommandedEndFeed = segs[i].Feed2;
            }
        }

        /// <summary>
        /// Plan the corner and feed data of the segments
        /// </summary>
        /// <param name="segs">NC segments</param>
        /// <param name="err">chord error. In mm, e.g. 0.01</param>
        private static List<NCSeg3D> PlanNC(List<NCSeg3D> segs, double err)
        {
            for (int i = 0; i < segs.Count; i++)
            {
                Arc3d prev = (i == 0) ? null : segs[i - 1].Arc;
                Arc3d next = (i == segs.Count - 1) ? null : segs[i + 1].Arc;
                segs[i].CalcCornerNC(prev, next, err);
            }

            Balance(segs);
            // Angular scales the entry and exit feeds of each segment on its own. The second
            // Balance therefore makes the feeds at each joint match again and reapplies the
            // reachability limits.
            Angular(segs);
            Balance(segs);

            return segs;
        }

        private static void Angular(List<NCSeg3D> segs)
        {
            foreach (NCSeg3D seg in segs)
            {
                Arc3d arc = seg.Arc;

                // Segments shorter than 1E-9 are skipped and keep their feeds.
                if (arc.Length < 1E-9)
                    continue;

                Vector3d middir = arc.InterpolateVectors(seg.CutDir1, seg.CutDir2, 0.5, false, false);
                // arcout runs through the points found by subtracting the cut direction at the
                // start, middle and end. Feeds are scaled only when arcout is longer than the
                // programmed arc.
                Arc3d arcout = new Arc3d(
                    arc.StartPoint - seg.CutDir1, arc.MidPoint - middir, arc.EndPoint - seg.CutDir2);

                if (arcout.Length > arc.Length)
                {
                    Vector3d v = new Vector3d(arc.StartPoint, arcout.StartPoint);
                    Triangle3d t1 = new Triangle3d(arc.StartPoint, arc.EndPoint, arcout.StartPoint);
                    Triangle3d t2 = new Triangle3d(arcout.StartPoint, arc.EndPoint, arcout.EndPoint);

                    double a = t1.Area + t2.Area;

                    // The ratio is clamped to 1, so it never raises a feed, although the low-feed
                    // floor can still lift an entry or exit that Balance set lower. Example: an
                    // arc length of 10, an offset vector length of 2 and a triangle area of 40
                    // give 0.5, so a Feed1 of 800 becomes 400 unless LowFeed1 is higher.
                    double corrFeed = arc.Length * v.Length / a;

                    if (corrFeed > 1)
                        corrFeed = 1;

                    seg.Feed1 = Math.Max(seg.Feed1 * corrFeed, seg.LowFeed1);
                    seg.Feed2 = Math.Max(seg.Feed2 * corrFeed, seg.LowFeed2);
                    seg.EntryFeed = Math.Max(seg.EntryFeed * corrFeed, seg.LowFeed1);
                    seg.ExitFeed = Math.Max(seg.ExitFeed * corrFeed, seg.LowFeed2);
                }
            }
        }

        /// <summary>
        /// Enforces v² = u² + 2·a·s on each segment. The backward pass caps each entry by what
        /// deceleration over the segment allows from its exit, and by the previous segment's Feed2.
        /// It then passes that entry back to the previous segment as its exit. Example: an exit of
        /// 0, Dec of 100 and length of 2 allow an entry of at most 20.
        /// </summary>
        private static void Balance(List<NCSeg3D> segs)
        {
            segs[0].EntryFeed = segs[0].LowFeed1;
            segs[segs.Count - 1].ExitFeed = segs[segs.Count - 1].LowFeed2;

            for (int i = segs.Count - 1; i >= 0; i--)
            {
                NCSeg3D s = segs[i];
                s.EntryFeed = Math.Min(s.EntryFeed, Math.Sqrt(s.ExitFeed * s.ExitFeed + 2 * s.Dec * s.Length));

                if (i > 0)
                {
                    s.EntryFeed = Math.Min(s.EntryFeed,
                        segs[i - 1].Feed2);
                    segs[i - 1].ExitFeed = s.EntryFeed;
                }
            }

            // The forward pass touches only accelerating segments. It caps each exit by what
            // acceleration allows from the entry and by the next segment's Feed1, then passes that
            // exit on as the next segment's entry.
            for (int i = 0; i < segs.Count; i++)
            {
                NCSeg3D s = segs[i];

                if (s.EntryFeed < s.ExitFeed)
                {
                    s.ExitFeed = Math.Min(s.ExitFeed, Math.Sqrt(s.EntryFeed * s.EntryFeed + 2 * s.Acc * s.Length));

                    if (i < segs.Count - 1)
                    {
                        s.ExitFeed = Math.Min(s.ExitFeed, segs[i + 1].Feed1);
                        segs[i + 1].EntryFeed = s.ExitFeed;
                    }
                }
            }
        }
    }
}
