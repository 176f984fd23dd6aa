/*
 * Models toolpath motion blocks for feed planning. NCBlock2 holds a straight move with entry, exit
 * and commanded feeds. It rounds the corner it forms with the following block to set that block's
 * entry feed, and it splits itself into ramp and cruise sub-blocks. NCBlock holds either a line or
 * a fifth-degree Bezier move with a feed; it can draw itself and can test whether its length is
 * enough for the feed changes to its neighbours. Bezier2dQ evaluates the curve in Bernstein form
 * and flattens it to a polyline by recursive bisection. NCBlock2.Split reads the feeds and the
 * trimmed length, so the corner values from CalcCorner have to be in place before it runs.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;

namespace Cam2d2
{
    /// <summary>
    /// A straight move with its feeds, a corner tolerance (err) and an acceleration (acc).
    /// CalcCorner writes TEnd on this block and EntryFeed on the next block.
    /// </summary>
    internal class NCBlock2
    {
        public Line2d l;

        public double EntryFeed;
        public double ExitFeed;
        public double CommandedFeed;
        /// <summary>
        /// Lengths cut from the start and end of the line by corner rounding; TLength subtracts
        /// them.
        /// </summary>
        public double TStart, TEnd;
        public double err = .01;
        public double acc = 10;

        public NCBlock2(Point2d p0, Point2d p1, double f, double err, double acc)
        {
            l = new Line2d(p0, p1);
            EntryFeed = f;
            ExitFeed = f;
            CommandedFeed = f;
            this.err = err;
            this.acc = acc;
        }

        /// <summary>
        /// Usable straight length once both corner cuts are removed, clamped at 0. For example,
        /// Length 10 with TStart 2 and TEnd 9 gives 0, not -1.
        /// </summary>
        public double TLength { get { return Math.Max(0, Length - TStart - TEnd); } }
        public double Length { get { return l.Length; } }

        public override string ToString()
        {
            return Length.ToString() + ",entering:" + EntryFeed.ToString() + ",commanded:" + CommandedFeed.ToString();
        }

        /// <summary>
        /// Rounds the joint between this block's end and the next block's start. A circle from
        /// Apollonius2d is chosen that lies err from the corner point, and its tangent distance,
        /// capped at half the shorter line, becomes this block's TEnd. The next block's EntryFeed
        /// comes from the speed allowed on the resulting arc.
        /// </summary>
        internal void CalcCorner(NCBlock2 next)
        {
            Line2d l1 = l;
            Line2d l2 = next.l;
            double max = Math.Min(l1.Length, l2.Length) * .5;

            Point2d s1 = l1.Start;
            Point2d p = l1.End;
            Point2d e2 = l2.End;
            Vector2d v1 = new Vector2d(p, s1);
            Vector2d v2 = new Vector2d(p, e2);
            v1.Normalize();
            v2.Normalize();

            // Angle between the two legs seen from the corner: near π is almost straight, and
            // below π/2 is a sharp reversal.
            double ang = Math.Abs(v1.DifferentialAngle(v2));

            Point2d bisect = Calc.Bisect(p, s1, e2);
            Vector2d v = new Vector2d(p, bisect);
            v.Normalize();
            // Seed point err away from the corner, along the direction from the corner toward the
            // point returned by Calc.Bisect.
            Point2d center = p + v * err;
            Circle2d circle1 = null;

            // The first candidate circle whose distance from the corner equals err is used; if
            // none matches, nothing is changed.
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

            // Turns within 3° of straight leave both feeds and TEnd untouched.
            if (ang > Math.PI * 177 / 180)
                return;

            // The arc's end points lie this far from the corner along each leg, and this is never
            // more than half the shorter line, so the arcs cut into a line from its two ends can't
            // overlap.
            double dist = Math.Min(p.Distance(l1.ClosestPoint(circle1.Center)), max);

            Point2d pc = p + v1 * dist;
            Point2d pe = p + v2 * dist;

            Arc2d arc = Arc2d.CreateSED(pc, pe, s1.Angle(p));

            // A corner feed of sqrt(2·acc·R). For example, acc 10 and radius 0.5 give V = sqrt(5)
            // ≈ 2.24 and VMax = sqrt(10) ≈ 3.16.
            double V = Math.Sqrt(acc * arc.Radius);
            double VMax = Math.Sqrt(V * V + V * V);

            // A turn sharper than 90° forces a stop at the joint. Otherwise the next block enters
            // at the arc feed, but never above its own commanded feed.
            if (ang < Math.PI / 2)
                next.EntryFeed = 0;
            else
                next.EntryFeed = Math.Min(VMax, next.CommandedFeed);

            TEnd = dist;
        }

        /// <summary>
        /// Splits the line into feed pieces. If the ramps from EntryFeed up to CommandedFeed and
        /// from CommandedFeed down to ExitFeed fit within TLength, three blocks are made:
        /// accelerate, cruise, decelerate. If they don't fit, two halves are made that meet at a
        /// reduced peak feed.
        /// </summary>
        internal List<NCBlock2> Split()
        {
            List<NCBlock2> res = new List<NCBlock2>();

            // Times and distances to ramp at constant acc. For example, EntryFeed 0, CommandedFeed
            // 10 and acc 10 give t1 = 1 and d1 = 0 + 0.5·10·1 = 5.
            double t1 = (CommandedFeed - EntryFeed) / acc;
            double t2 = (CommandedFeed - ExitFeed) / acc;

            double d1 = EntryFeed * t1 + .5 * acc * t1 * t1;
            double d2 = ExitFeed * t2 + .5 * acc * t2 * t2;

            Vector2d v = new Vector2d(l.Start, l.End);
            v.Normalize();

            if (d1 + d2 < TLength)
            {
                // The cruise length is taken from the full Length, so b3 runs from d1 + d3 to the
                // line end and covers exactly d2.
                double d3 = Length - d1 - d2;

                NCBlock2 b1 = new NCBlock2(l.Start, l.Start + v * d1, EntryFeed, err, acc);
                NCBlock2 b2 = new NCBlock2(l.Start + v * d1, l.Start + v * (d1 + d3), CommandedFeed, err, acc);
                NCBlock2 b3 = new NCBlock2(l.Start + v * (d1 + d3), l.End, CommandedFeed, err, acc);

                b1.ExitFeed = CommandedFeed;
                b3.ExitFeed = ExitFeed;

                res.Add(b1);
                res.Add(b2);
                res.Add(b3);
            }
            else
            {
                // Peak reachable by ramping over half of TLength from the lower of the entry and
                // exit feeds. For example, feeds 0, acc 10 and TLength 2 give sqrt(0 + 2·10·1) ≈
                // 4.47.
                double maxfeed = Math.Sqrt(EntryFeed * EntryFeed + 2 * acc * TLength * .5);
                if (EntryFeed > ExitFeed)
                    maxfeed = Math.Sqrt(ExitFeed * ExitFeed + 2 * acc * TLength * .5);

                double d3 = this.Length * .5;

                NCBlock2 b1 = new NCBlock2(l.Start, l.Start + v * d3, EntryFeed, err, acc);
                NCBlock2 b3 = new NCBlock2(l.Start + v * d3, l.End, maxfeed, err, acc);

                b1.ExitFeed = maxfeed;
                b3.ExitFeed = ExitFeed;

                res.Add(b1);
                res.Add(b3);
            }

            return res;
        }
    }

    /// <summary>
    /// A line or Bezier move with its planned Feed and a MaxFeed that starts equal to it. Exactly
    /// one of l and b is set, depending on the constructor used.
    /// </summary>
    internal class NCBlock
    {
        private Line2d l;
        private Bezier2dQ b;
        public double Feed;
        public double Length;

        public double MaxFeed;
        public bool Frozen;

        public NCBlock(Line2d l, double f)
        {
            this.l = l;
            this.Feed = f;
            this.MaxFeed = f;
            Length = l.Length;
        }
        public NCBlock(Bezier2dQ b, double f, double length)
        {
            this.b = b;
            this.Feed = f;
            this.MaxFeed = f;
            this.Length = length;
        }

        public override string ToString()
        {
            return Length.ToString() + ",feed:" + Feed.ToString() + ",maxfeed" + MaxFeed.ToString();
        }

        /// <summary>
        /// Draws the move in colour col. A curve is drawn as 100 points sampled at t = i/99, so
        /// both end points are included.
        /// </summary>
        internal void Plot(int col)
        {
            if (l != null)
            {
                CadAPI.AddLine(l, col);
            }
            else
            {
                Poly2d p = new Poly2d();
                for (int i = 0; i < 100; i++)
                {
                    double t = (double)i / 99;
                    p.Add(b.Eval(t));
                }

                CadAPI.AddPoly(p, col);
            }
        }

        /// <summary>
        /// Checks whether this block is long enough to change feed from bprev's feed to its own and
        /// from its own to bnext's. Each change takes the larger of a time limited by amax and a
        /// time limited by jmax, and is covered at the mean of the two feeds. The block is valid
        /// when the two distances together fit within Length.
        /// </summary>
        internal bool IsValid(NCBlock bprev, NCBlock bnext, double amax, double jmax)
        {
            double f3 = bnext.Feed - this.Feed;
            double t1 = 1.875 * (f3 / amax);
            double t_1 = Math.Sqrt(5.625 * (f3 / jmax));
            double t2 = Math.Max(t1, t_1);

            double f2 = this.Feed - bprev.Feed;
            double t3 = 1.875 * (f2 / amax);
            double t_2 = Math.Sqrt(5.625 * (f2 / jmax));
            double t4 = Math.Max(t3, t_2);

            // For example, with feeds 0, 10 and 10, amax 10 and jmax 100, t4 = max(1.875, 0.75) =
            // 1.875, d = 5·1.875 ≈ 9.38 and t2 = 0, so Length must be at least about 9.38.
            double d = 0;
            d += (bprev.Feed + this.Feed) * .5 * t4;
            d += (this.Feed + bnext.Feed) * .5 * t2;

            return d <= Length;
        }
    }

    /// <summary>
    /// A fifth degree cartesian Bezier curve.
    /// </summary>
    public class Bezier2dQ
    {
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p0;
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p1;
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p2;
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p3;
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p4;
        /// <summary>
        /// The guiding points. 
        /// </summary>
        private Point2d p5;

        public Bezier2dQ()
        {
            p0 = Point2d.Origo;
            p1 = Point2d.Origo;
            p2 = Point2d.Origo;
            p3 = Point2d.Origo;
            p4 = Point2d.Origo;
            p5 = Point2d.Origo;
        }

        public Bezier2dQ(Bezier2dQ b)
        {
            p0 = new Point2d(b.p0);
            p1 = new Point2d(b.p1);
            p2 = new Point2d(b.p2);
            p3 = new Point2d(b.p3);
            p4 = new Point2d(b.p4);
            p5 = new Point2d(b.p5);
        }

        public Bezier2dQ(Point2d p0, Point2d p1, Point2d p2, Point2d p3, Point2d p4, Point2d p5)
        {
            this.p0 = new Point2d(p0);
            this.p1 = new Point2d(p1);
            this.p2 = new Point2d(p2);
            this.p3 = new Point2d(p3);
            this.p4 = new Point2d(p4);
            this.p5 = new Point2d(p5);
        }

        public Point2d P0 { get { return p0; } set { p0 = value; } }
        public Point2d P1 { get { return p1; } set { p1 = value; } }
        public Point2d P2 { get { return p2; } set { p2 = value; } }
        public Point2d P3 { get { return p3; } set { p3 = value; } }
        public Point2d P4 { get { return p4; } set { p4 = value; } }
        public Point2d P5 { get { return p5; } set { p5 = value; } }

        public Point2d Start { get { return p0; } set { p0 = value; } }
        public Point2d End { get { return p5; } set { p5 = value; } }

        /// <summary>
        /// Degree-5 Bernstein form with weights 1, 5, 10, 10, 5, 1: t = 0 returns p0 and t = 1
        /// returns p5.
        /// </summary>
        public Point2d Eval(double t)
        {
            double t1 = 1.0 - t;

            return t1 * t1 * t1 * t1 * t1 * p0 + 5 * t * t1 * t1 * t1 * t1 * p1 + 10 * t * t * t1 * t1 * t1 * p2 + 10 * t * t * t * t1 * t1 * p3 + 5 * t * t * t * t * t1 * p4 + t * t * t * t * t * p5;
        }

        /// <summary>
        /// Seeds the list with the two end points and refines it with the recursive overload until
        /// every span lies within tol of its chord.
        /// </summary>
        public Poly2d Flatten(double tol)
        {
            Poly2d p = new Poly2d();
            LinkList<Point2d> res = new LinkList<Point2d>();
            res.AddLast(Eval(0));
            res.AddLast(Eval(1));
            Flatten(0, 1, tol, res, res.Last);

            foreach (Point2d pt in res)
            {
                p.Add(pt);
            }

            return p;
        }

        /// <summary>
        /// Refines the parameter span [par1, par2]. pos is always the list node holding the point
        /// at par2: the first call passes the last node (t = 1), and each split passes the new
        /// midpoint node for the left half and keeps pos for the right half.
        /// </summary>
        private void Flatten(double par1, double par2, double acc, LinkList<Point2d> res, LinkListNode<Point2d> pos)
        {
            double par = (par1 + par2) / 2;
            Point2d pStart = Eval(par1);
            Point2d pEnd = Eval(par2);
            Point2d pMid = Eval(par);
            Line2d l = new Line2d(pStart, pEnd);
            // A span is flat enough only when both its midpoint and its quarter point lie within
            // acc of the chord, so an S-shaped span whose midpoint falls on the chord is still
            // split.
            if (l.Distance(pMid) <= acc && l.Distance(Eval(par1 + (par2 - par1) * .25)) <= acc)
                return;

            LinkListNode<Point2d> p = res.Insert(pos, pMid);
            Flatten(par1, par, acc, res, p);
            Flatten(par, par2, acc, res, pos);
        }
    }
}
