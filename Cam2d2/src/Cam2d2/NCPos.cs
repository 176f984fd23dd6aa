/*
 * Plans feeds along a path of points. Each NCPos holds the arc from its point onward and the feed
 * limits that apply at its start. CalcCorner and CalcCorner2 round the corner with the previous
 * point using a small arc found err from the corner point, then cap Feed and EntryFeed from the
 * limit sqrt(2·Acc·R) and the turn angle; CalcCorner also stores CornerDist. Split works in a
 * plane of distance against feed between this point and the next, and returns either the pair
 * unchanged or two or three new points where the acceleration, cruise and deceleration lines meet.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    internal class NCPos
    {
        public Arc2d Arc; //경로상 존재하는 점 사이의 실제 위치를 나타내는 객체
        public Point2d pt; //경로 상의 점
        public double Feed;
        public double LowFeed;
        public double EntryFeed;
        public double Acc, Dec;
        public bool Inner = false;
        /// <summary>
        /// Length cut from this point's arc by the corner rounding at this point. TLength subtracts
        /// it together with the next point's value.
        /// </summary>
        public double CornerDist;

        public double Length(NCPos p)
        {
            return pt.Distance(p.pt);
        }

        public double TLength(NCPos p)
        {
            double l = Length(p) - CornerDist - p.CornerDist;
            return Math.Max(0, l);
        }

        /// <summary>
        /// Applies curvature and corner limits. A curved arc caps Feed at sqrt(2·Acc·Radius), but
        /// never below LowFeed. The corner with prev then sets EntryFeed: LowFeed for turns under
        /// 90°, the corner-arc feed for turns up to 177°, and no change when nearly straight.
        /// </summary>
        internal void CalcCorner2(NCPos prev, double err)
        {
            if (!Arc.Linear)
            {
                double V = Math.Sqrt(Acc * Arc.Radius);
                double VMax = Math.Sqrt(V * V + V * V);
                Feed = Math.Min(Feed, Math.Max(VMax, LowFeed));
                EntryFeed = Math.Min(EntryFeed, Feed);
            }


            if (prev == null)
                return;

            Arc2d C1 = CalcCornerArc(prev, err);
            Arc2d a1 = prev.Arc;
            Arc2d a2 = Arc;
            // Turn angle between the reversed exit direction of prev and the entry direction here.
            // Straight travel gives π, and a full reversal gives 0.
            Vector2d v1 = Vector2d.CreateFromAngle(a1.EndTangent + Math.PI);
            Vector2d v2 = Vector2d.CreateFromAngle(a2.StartTangent);
            double ang = Math.Abs(v1.DifferentialAngle(v2));

            if (C1 != null)
            {
                double V = Math.Sqrt(Acc * C1.Radius);
                double VMax = Math.Sqrt(V * V + V * V);
                VMax = Math.Max(VMax, LowFeed);

                if (ang < Math.PI / 2)
                    EntryFeed = LowFeed;
                else if (!(ang > Math.PI * 177 / 180))
                {
                    EntryFeed = Math.Min(VMax, Feed);
                }

                // When the corner arc reaches half or more of a straight arc, the whole line is
                // treated as part of the corner, and its Feed is capped by the corner radius as
                // well.
                double d = C1.End.Distance(Arc.Start);
                if (Arc.Linear)
                {
                    if (d >= Arc.Length * .5)
                    {
                        V = Math.Sqrt(Acc * C1.Radius);
                        VMax = Math.Sqrt(V * V + V * V);
                        Feed = Math.Min(Feed, Math.Max(VMax, LowFeed));
                        EntryFeed = Math.Min(EntryFeed, Feed);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the rounding arc between prev's arc and this one, or returns null when no
        /// Apollonius circle lies err from the corner. Its tangent distance is capped at half the
        /// shorter of the two arcs.
        /// </summary>
        private Arc2d CalcCornerArc(NCPos prev, double err)
        {
            Arc2d a1 = prev.Arc;
            Arc2d a2 = Arc;
            Line2d l1 = new Line2d(prev.pt, prev.pt.Polar(a1.StartTangent, 1));
            Line2d l2 = new Line2d(pt, pt.Polar(a2.StartTangent, 1));
            double max = Math.Min(a1.Length, a2.Length) * .5;

            Point2d p = a1.End;
            Vector2d v1 = Vector2d.CreateFromAngle(a1.EndTangent + Math.PI);
            Vector2d v2 = Vector2d.CreateFromAngle(a2.StartTangent);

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

            // Tangent distance is the distance from the corner to the foot of the circle centre on
            // the infinite line l1.
            double dist = Math.Min(p.Distance(l1.ClosestPointInfinite(circle1.Center)), max);

            Point2d pc = p + v1 * dist;
            Point2d pe = p + v2 * dist;

            Arc2d arc = Arc2d.CreateSED(pc, pe, v1.Angle + Math.PI);
            return arc;
        }

        /// <summary>
        /// Like CalcCorner2, but it uses the straight chords to prev and next and takes the
        /// smallest of the corner-arc, prev-arc and own-arc radii for the feed limit. It also
        /// stores the tangent distance in CornerDist. It returns early without changes when no
        /// circle is found or the turn is within 3° of straight.
        /// </summary>
        internal void CalcCorner(NCPos prev, NCPos next, double err)
        {
            Arc2d a1 = prev.Arc;
            Arc2d a2 = Arc;
            Line2d l1 = new Line2d(prev.pt, pt);
            Line2d l2 = new Line2d(pt, next.pt);
            double max = Math.Min(a1.Length, a2.Length) * .5;

            Point2d s1 = a1.Start;
            Point2d p = a1.End;
            Point2d e2 = a2.End;
            Vector2d v1 = new Vector2d(p, s1);
            Vector2d v2 = new Vector2d(p, e2);
            v1.Normalize();
            v2.Normalize();

            double ang = Math.Abs(v1.DifferentialAngle(v2));

            Point2d bisect = Calc.Bisect(p, s1, e2);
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
                return;

            if (ang > Math.PI * 177 / 180)
                return;

            double dist = Math.Min(p.Distance(l1.ClosestPointInfinite(circle1.Center)), max);

            Point2d pc = p + v1 * dist;
            Point2d pe = p + v2 * dist;

            Arc2d arc = Arc2d.CreateSED(pc, pe, s1.Angle(p));

            double R = Math.Min(arc.Radius, Math.Min(a1.Radius, a2.Radius));
            double V = Math.Sqrt(Acc * R);
            double VMax = Math.Sqrt(V * V + V * V);
            VMax = Math.Max(VMax, LowFeed);

            // Any turn under 90° enters at LowFeed; otherwise the entry feed is the radius limit,
            // floored at LowFeed and capped by Feed.
            if (ang < Math.PI / 2)
                EntryFeed = LowFeed;
            else
                EntryFeed = Math.Min(VMax, Feed);

            CornerDist = dist;
        }

        /// <summary>
        /// Splits the stretch from this point to next by feed. The acceleration ramp from EntryFeed
        /// and the deceleration ramp back from next.EntryFeed are each drawn as straight lines over
        /// TL in a distance–feed plane, and their crossing is the peak.
        /// </summary>
        internal List<NCPos> Split(NCPos next)
        {
            List<NCPos> res = new List<NCPos>();

            double L = Length(next);
            double TL = TLength(next);
            // Stretches that corner rounding leaves almost nothing of are not split.
            if (TL <= .0001)
            {
                res.Add(this);
                res.Add(next);
                return res;
            }

            Point2d p1 = new Point2d(0, Feed);
            Point2d p2 = new Point2d(L, next.Feed);


            Point2d p3 = new Point2d(0, EntryFeed);
            Point2d p4 = new Point2d(L, next.EntryFeed);

            Point2d p31 = new Point2d(CornerDist, EntryFeed);
            Point2d p41 = new Point2d(L - next.CornerDist, next.EntryFeed);

            // Feeds reached after ramping the whole usable length. For example, EntryFeed 0, Acc
            // 10 and TL 5 give sqrt(100) = 10.
            double p5y = Math.Sqrt(EntryFeed * EntryFeed + 2 * Acc * TL);
            double p6y = Math.Sqrt(next.EntryFeed * next.EntryFeed + 2 * next.Dec * TL);

            Point2d p5 = new Point2d(CornerDist + TL, p5y);
            Point2d p6 = new Point2d(L - next.CornerDist - TL, p6y);

            Point2d xbusiness;
            Intersect2d.LineLine(new Line2d(p31, p5), new Line2d(p41, p6), out xbusiness);

            // A peak outside the usable span means the ramps don't cross there, so the pair is
            // returned unchanged.
            if (xbusiness.x <= CornerDist || xbusiness.x >= CornerDist + TL)
            {
                res.Add(this);
                res.Add(next);
                return res;
            }

            // Left of the line from (0, Feed) to (L, next.Feed) means above the commanded feed. In
            // that case the ramps are cut where they meet that line, which gives accelerate,
            // cruise and decelerate pieces.
            if (xbusiness.Side(p1, p2, 1e-6) == Side.Left)
            {
                Point2d p7;
                Intersect2d.LineLine(new Line2d(p3, p5), new Line2d(p1, p2), out p7);
                Point2d p8;
                Intersect2d.LineLine(new Line2d(p4, p6), new Line2d(p1, p2), out p8);

                Arc2d A1 = new Arc2d(this.Arc);
                Arc2d A2 = new Arc2d(this.Arc);
                Arc2d A3 = new Arc2d(this.Arc);

                // A distance along the stretch is turned into an arc parameter by dividing by L.
                Point2d pA2 = A1.Eval(p7.x / L);
                Point2d pA3 = A1.Eval(p8.x / L);

                A1.SetEnd(pA2);
                A2.SetStart(pA2);
                A2.SetEnd(pA3);
                A3.SetStart(pA3);

                // New points carry only pt, Arc and EntryFeed; Feed, Acc, Dec and CornerDist stay
                // at their default values.
                NCPos n = new NCPos() { pt = this.pt, Arc = A1, EntryFeed = this.EntryFeed };
                res.Add(n);

                n = new NCPos() { pt = pA2, Arc = A2, EntryFeed = p7.y };
                res.Add(n);

                n = new NCPos() { pt = pA3, Arc = A3, EntryFeed = p8.y };
                res.Add(n);

            }
            else
            {
                Arc2d A1 = new Arc2d(this.Arc);
                Arc2d A2 = new Arc2d(this.Arc);
                Point2d pA1 = A1.Eval(xbusiness.x / L);

                A1.SetEnd(pA1);
                A2.SetStart(pA1);

                NCPos n = new NCPos() { pt = this.pt, Arc = A1, EntryFeed = this.EntryFeed };
                res.Add(n);

                n = new NCPos() { pt = pA1, Arc = A2, EntryFeed = xbusiness.y };
                res.Add(n);
            }

            return res;
        }
    }
}
