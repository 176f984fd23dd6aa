/*
 * Plans feed for one path segment, a line or an arc, that has corners at both ends. CalcCorner
 * fits a small arc at each end. It uses those radii and the turn angles to cap Feed1 and Feed2, to
 * set EntryFeed and ExitFeed, and to record how far each corner reaches into the segment. Split
 * then finds, in a distance–feed plane using squared-feed ramps, where accelerating from
 * EntryFeed, decelerating to ExitFeed and the line from Feed1 to Feed2 meet, and cuts the arc into
 * two or three new segments there. Split reads the feeds that CalcCorner sets.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    internal class NCSeg
    {
        public Arc2d Arc;

        public double Acc, Dec;
        public double Feed1, Feed2;
        public double LowFeed1, LowFeed2;
        public double EntryFeed, ExitFeed;

        public double CornerDist1, CornerDist2;
        /// <summary>
        /// Radius used for the curvature feed limit. It is 0 until CalcCorner sets it from a curved
        /// arc, or from the larger corner radius of a line that its corners almost fully consume.
        /// </summary>
        public double SegmentRadius;

        public bool Outer1 = false;
        public bool Outer2 = false;

        public double TurnAngle1 = 0;
        public double TurnAngle2 = 0;

        public Quality Q;

        public double Length { get { return Arc.Length; } }
        public double TLength { get { return Math.Max(0, Length - CornerDist1 - CornerDist2); } }

        public override string ToString()
        {
            return "R=" + SegmentRadius.ToString("F3") + "DIST1=" + CornerDist1.ToString("F3") + ",DIST2=" + CornerDist2.ToString("F3") +
                ",F1=" + Feed1.ToString("F3") + ",F2=" + Feed2.ToString("F3") + ",E=" + EntryFeed.ToString("F3") + ",X=" + ExitFeed.ToString("F3");
        }

        /// <summary>
        /// prev or next may be null at path ends. In that case the corner arc is null, its radius
        /// counts as 0 and the turn angle is 0, so the entry or exit at that end ends up at
        /// LowFeed1 or LowFeed2.
        /// </summary>
        internal void CalcCorner(Arc2d prev, Arc2d next, double err)
        {
            Arc2d C1 = CalcCornerArc(prev, Arc, err);
            Arc2d C2 = CalcCornerArc(Arc, next, err);

            double R1 = C1 != null ? C1.Radius : 0;
            double R2 = C2 != null ? C2.Radius : 0;

            if (C1 != null)
                CornerDist1 = Arc.Start.Distance(C1.End);
            if (C2 != null)
                CornerDist2 = Arc.End.Distance(C2.Start);

            if (!Arc.Linear)
                SegmentRadius = Arc.Radius;

            if (TLength <= .001 && Arc.Linear)
            {
                SegmentRadius = 0;
                if (C1 != null)
                {
                    SegmentRadius = Math.Max(SegmentRadius, C1.Radius);
                }

                if (C2 != null)
                {
                    SegmentRadius = Math.Max(SegmentRadius, C2.Radius);
                }
            }

            TurnAngle1 = TurnAngle(prev, Arc);
            TurnAngle2 = TurnAngle(Arc, next);

            // Start and end feeds are capped by sqrt(2·Acc·R) and sqrt(2·Dec·R), but never below
            // the low feeds. For example, Acc 10 and R 0.5 cap Feed1 at about 3.16.
            if (SegmentRadius > 0)
            {
                double V = Math.Sqrt(Acc * SegmentRadius);
                double VMax = Math.Sqrt(V * V + V * V);
                Feed1 = Math.Max(Math.Min(Feed1, VMax), LowFeed1);

                V = Math.Sqrt(Dec * SegmentRadius);
                VMax = Math.Sqrt(V * V + V * V);
                Feed2 = Math.Max(Math.Min(Feed2, VMax), LowFeed2);
            }

            EntryFeed = Feed1;
            ExitFeed = Feed2;

            // Sharp turns first drop to the low feeds. Any turn under 177° then passes the next
            // test too, and there the feed is replaced by the corner-arc limit, floored at the low
            // feed.
            if (TurnAngle1 < Math.PI / 2)
                EntryFeed = LowFeed1;
            if (TurnAngle2 < Math.PI / 2)
                ExitFeed = LowFeed2;

            if (TurnAngle1 < Math.PI * 177 / 180)
            {
                double V = Math.Sqrt(Acc * R1);
                double VMax = Math.Sqrt(V * V + V * V);
                EntryFeed = Math.Max(Math.Min(VMax, Feed1), LowFeed1);
            }
            if (TurnAngle2 < Math.PI * 177 / 180)
            {
                double V = Math.Sqrt(Dec * R2);
                double VMax = Math.Sqrt(V * V + V * V);
                ExitFeed = Math.Max(Math.Min(VMax, Feed2), LowFeed2);
            }
        }

        /// <summary>
        /// Returns π for straight travel and 0 for a full reversal; a missing neighbour returns 0.
        /// </summary>
        private double TurnAngle(Arc2d a1, Arc2d a2)
        {
            if (a1 == null || a2 == null)
                return 0;

            Vector2d v1 = Vector2d.CreateFromAngle(a1.EndTangent + Math.PI);
            Vector2d v2 = Vector2d.CreateFromAngle(a2.StartTangent);
            return Math.Abs(v1.DifferentialAngle(v2));
        }

        private Arc2d CalcCornerArc(Arc2d a1, Arc2d a2, double err)
        {
            if (a1 == null || a2 == null)
                return null;

            Vector2d v1 = Vector2d.CreateFromAngle(a1.EndTangent + Math.PI);
            Vector2d v2 = Vector2d.CreateFromAngle(a2.StartTangent);
            Line2d l1 = new Line2d(a1.End, a1.End + v1);
            Line2d l2 = new Line2d(a2.Start, a2.Start + v2);
            // Cap for the tangent distance: half the longer arc, then limited to each arc's
            // length. For example, lengths 4 and 10 give 5, which is then capped to 4.
            double max = Math.Max(a1.Length, a2.Length) * .5;
            if (max > a1.Length) max = a1.Length;
            if (max > a2.Length) max = a2.Length;

            Point2d p = a1.End;
            Point2d bisect = Calc.Bisect(p, p + v1, p + v2);
            Vector2d v = new Vector2d(p, bisect);
            v.Normalize();
            Point2d center = p + v * err;
            Circle2d circle1 = null;

            foreach (Circle2d c in Apollonius2d.ComputeTanTanTan(l1, l2, center))
            {
                if (Calc.Equals(c.Distance(p), err))
                {
                    circle1 = c;
                    break;
                }
            }

            if (circle1 == null)
                return null;

            double dist = Math.Min(p.Distance(l1.ClosestPointInfinite(circle1.Center)), max);

            Point2d pc = p + v1 * dist;
            Point2d pe = p + v2 * dist;

            Arc2d arc = Arc2d.CreateSED(pc, pe, v1.Angle + Math.PI);
            return arc;
        }

        /// <summary>
        /// Works with squared feed, which changes linearly with distance at constant acceleration.
        /// slope is the per-distance rise of the commanded line from Feed1 to Feed2. MaxExitFeed is
        /// the start feed from which decelerating over the whole length still ends at ExitFeed.
        /// </summary>
        internal List<NCSeg> Split()
        {
            List<NCSeg> res = new List<NCSeg>();

            Point2d p1 = new Point2d(0, Feed1);
            Point2d p2 = new Point2d(Length, Feed2);
            double slope = (Feed2 * Feed2 - Feed1 * Feed1) / (2 * Length);

            Point2d p3 = new Point2d(0, EntryFeed);
            Point2d p4 = new Point2d(Length, ExitFeed);
            double MaxExitFeed = Math.Sqrt(ExitFeed * ExitFeed + 2 * Dec * Length);

            // Crossing distances: t is where the acceleration curve meets the deceleration curve,
            // and t1 and t2 are where they meet the commanded line. For example, with EntryFeed 0,
            // ExitFeed 0, Acc and Dec 10, Length 10 and Feed1 = Feed2 = 5: MaxExitFeed ≈ 14.14, t
            // = 5 with a peak of 10, t1 = 1.25 and t2 = 8.75.
            double t = (MaxExitFeed * MaxExitFeed - EntryFeed * EntryFeed) / (2 * Acc + 2 * Dec);
            double t1 = (Feed1 * Feed1 - EntryFeed * EntryFeed) / (2 * Acc - 2 * slope);
            double t2 = (Feed1 * Feed1 - MaxExitFeed * MaxExitFeed) / (-2 * Dec - 2 * slope);
            double p5y = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * t);
            double p5y1 = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * t1);
            double p5y2 = Math.Sqrt(MaxExitFeed * MaxExitFeed - 2 * Dec * t2);

            Point2d p5 = new Point2d(t, p5y);

            // A peak above the commanded line gives three pieces: acceleration, cruise and
            // deceleration. Otherwise the segment is split at the peak into acceleration and
            // deceleration.
            if (p5.Side(p1, p2, 1e-6) == Side.Left)
            {
                Point2d p6 = new Point2d(t1, p5y1);
                Point2d p7 = new Point2d(t2, p5y2);

                Arc2d A1 = new Arc2d(this.Arc);
                Arc2d A2 = new Arc2d(this.Arc);
                Arc2d A3 = new Arc2d(this.Arc);

                Point2d pA2 = A1.Eval(p6.x / Length);
                Point2d pA3 = A1.Eval(p7.x / Length);

                A1.SetEnd(pA2);
                A2.SetStart(pA2);
                A2.SetEnd(pA3);
                A3.SetStart(pA3);

                // Pieces no longer than 1e-6 are dropped. New segments carry only Arc, EntryFeed,
                // ExitFeed and SegmentRadius.
                if (A1.Length > 1e-6)
                    res.Add(new NCSeg() { Arc = A1, EntryFeed = EntryFeed, ExitFeed = p6.y, SegmentRadius = this.SegmentRadius });

                if (A2.Length > 1e-6)
                    res.Add(new NCSeg() { Arc = A2, EntryFeed = p6.y, ExitFeed = p7.y, SegmentRadius = this.SegmentRadius });

                if (A3.Length > 1e-6)
                    res.Add(new NCSeg() { Arc = A3, EntryFeed = p7.y, ExitFeed = ExitFeed, SegmentRadius = this.SegmentRadius });
            }
            else
            {
                Arc2d A1 = new Arc2d(this.Arc);
                Arc2d A2 = new Arc2d(this.Arc);
                Point2d pA1 = A1.Eval(p5.x / Length);
                A1.SetEnd(pA1);
                A2.SetStart(pA1);

                if (A1.Length > 1e-6)
                    res.Add(new NCSeg() { Arc = A1, EntryFeed = EntryFeed, ExitFeed = p5.y, SegmentRadius = this.SegmentRadius });

                if (A2.Length > 1e-6)
                    res.Add(new NCSeg() { Arc = A2, EntryFeed = p5.y, ExitFeed = ExitFeed, SegmentRadius = this.SegmentRadius });
            }


            return res;
        }
    }
}
